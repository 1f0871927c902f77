// Replacement of the CPSD reader of Photoshop (.psd) files: reads the flattened composite image (raw or
// PackBits-RLE image data; grayscale, indexed and RGB colour modes, 8 or 16 bits per channel, with the
// merged transparency channel when present) and hands it out as a GDI bitmap handle.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

public class CPSD
{
    Bitmap image;

    /// <summary>Reads a PSD file. Returns 0 on success; -1 not a PSD file, -2 unsupported version,
    /// -3 unsupported colour mode or depth, -4 unsupported compression, -5 truncated or unreadable file.</summary>
    public int Load(FileStream stream)
    {
        image = null;
        try
        {
            var r = new BinaryReader(stream);
            var sig = r.ReadBytes(4);
            if (sig.Length < 4 || sig[0] != '8' || sig[1] != 'B' || sig[2] != 'P' || sig[3] != 'S') return -1;
            if (U16(r) != 1) return -2;
            r.ReadBytes(6);
            int channels = U16(r), height = (int)U32(r), width = (int)U32(r), depth = U16(r), mode = U16(r);
            if (depth != 8 && depth != 16 || mode != 1 && mode != 2 && mode != 3 || width <= 0 || height <= 0) return -3;
            byte[] palette = r.ReadBytes((int)U32(r));                         // colour mode data (indexed palette)
            stream.Seek(U32(r), SeekOrigin.Current);                          // image resources
            stream.Seek(U32(r), SeekOrigin.Current);                          // layer and mask information
            int compression = U16(r);
            if (compression != 0 && compression != 1) return -4;
            int bpc = depth / 8, rowBytes = width * bpc;
            int[] counts = null;
            if (compression == 1)
            {
                counts = new int[channels * height];
                for (int i = 0; i < counts.Length; i++) counts[i] = U16(r);
            }
            int baseChannels = mode == 3 ? 3 : 1;
            int used = Math.Min(channels, baseChannels + 1);                  // colour channels plus merged alpha
            if (channels < baseChannels) return -3;
            var planes = new byte[used][];
            for (int c = 0; c < used; c++)
            {
                var plane = planes[c] = new byte[width * height];
                var row = new byte[rowBytes];
                for (int y = 0; y < height; y++)
                {
                    if (compression == 0) { if (r.Read(row, 0, rowBytes) != rowBytes) return -5; }
                    else UnpackBits(r.ReadBytes(counts[c * height + y]), row);
                    for (int x = 0; x < width; x++) plane[y * width + x] = row[x * bpc];   // high byte of 16-bit values
                }
            }
            image = ToBitmap(planes, width, height, mode, palette, used > baseChannels);
            return 0;
        }
        catch (EndOfStreamException) { return -5; }
        catch (IOException) { return -5; }
    }

    /// <summary>A GDI bitmap handle of the loaded image (IntPtr.Zero when nothing was loaded).</summary>
    public IntPtr GetHBitmap() => image == null ? IntPtr.Zero : image.GetHbitmap();

    static int U16(BinaryReader r) { var b = r.ReadBytes(2); if (b.Length < 2) throw new EndOfStreamException(); return b[0] << 8 | b[1]; }
    static uint U32(BinaryReader r) { var b = r.ReadBytes(4); if (b.Length < 4) throw new EndOfStreamException(); return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]); }

    /// <summary>PackBits: n in 0..127 copies n + 1 literal bytes, n in -127..-1 repeats the next byte 1 - n times.</summary>
    static void UnpackBits(byte[] src, byte[] dst)
    {
        int i = 0, o = 0;
        while (i < src.Length && o < dst.Length)
        {
            int n = (sbyte)src[i++];
            if (n >= 0) { for (int k = 0; k <= n && i < src.Length && o < dst.Length; k++) dst[o++] = src[i++]; }
            else if (n != -128 && i < src.Length) { byte v = src[i++]; for (int k = 0; k < 1 - n && o < dst.Length; k++) dst[o++] = v; }
        }
    }

    static Bitmap ToBitmap(byte[][] planes, int w, int h, int mode, byte[] palette, bool alpha)
    {
        var px = new int[w * h];
        for (int i = 0; i < px.Length; i++)
        {
            int r, g, b, a = alpha ? planes[planes.Length - 1][i] : 255;
            if (mode == 3) { r = planes[0][i]; g = planes[1][i]; b = planes[2][i]; }
            else if (mode == 2 && palette.Length >= 768) { int v = planes[0][i]; r = palette[v]; g = palette[256 + v]; b = palette[512 + v]; }
            else r = g = b = planes[0][i];
            px[i] = a << 24 | r << 16 | g << 8 | b;
        }
        var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
        var d = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        try { for (int y = 0; y < h; y++) Marshal.Copy(px, y * w, IntPtr.Add(d.Scan0, y * d.Stride), w); }
        finally { bmp.UnlockBits(d); }
        return bmp;
    }
}
