// Replacement of Accord.NET: shared image plumbing. Every filter reads its bitmap into an Img (gray or
// R,G,B bytes plus optional alpha), works on it, and writes it back. Accepted: 8bpp indexed (gray by
// palette), 24bpp RGB and 32bpp (A)RGB; under Mono a Clone(.., Format8bppIndexed) stays 32bppArgb, so a
// gray-only filter given a colour image works on its luminance and writes gray into R, G and B.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Accord.Imaging
{
    internal sealed class Img
    {
        public int W, H, C;      // C = 1 (gray) or 3 (R, G, B interleaved)
        public byte[] P;         // W*H*C bytes
        public byte[] A;         // alpha (W*H) or null (opaque)

        public Img(int w, int h, int c, bool alpha)
        {
            W = w; H = h; C = c; P = new byte[w * h * c];
            if (alpha) A = new byte[w * h];
        }

        public Img Like(int w, int h) => new Img(w, h, C, A != null);

        public Img Copy()
        {
            var r = Like(W, H);
            Buffer.BlockCopy(P, 0, r.P, 0, P.Length);
            if (A != null) Buffer.BlockCopy(A, 0, r.A, 0, A.Length);
            return r;
        }

        public static byte Clamp(double v) => v <= 0 ? (byte)0 : v >= 255 ? (byte)255 : (byte)(v + 0.5);
        public static byte Lum(int r, int g, int b) => Clamp(0.2125 * r + 0.7154 * g + 0.0721 * b);
        public byte Gray(int i) => C == 1 ? P[i] : Lum(P[3 * i], P[3 * i + 1], P[3 * i + 2]);

        /// <summary>The luminance plane (W*H).</summary>
        public byte[] GrayPlane()
        {
            if (C == 1) return (byte[])P.Clone();
            var g = new byte[W * H];
            for (int i = 0; i < g.Length; i++) g[i] = Gray(i);
            return g;
        }

        /// <summary>A gray plane put into this image's layout (replicated into R, G, B), alpha kept.</summary>
        public Img FromGray(byte[] g)
        {
            var r = Like(W, H);
            if (A != null) Buffer.BlockCopy(A, 0, r.A, 0, A.Length);
            if (C == 1) Buffer.BlockCopy(g, 0, r.P, 0, g.Length);
            else for (int i = 0; i < g.Length; i++) r.P[3 * i] = r.P[3 * i + 1] = r.P[3 * i + 2] = g[i];
            return r;
        }

        /// <summary>This image with c channels (1 = luminance, 3 = gray replicated).</summary>
        public Img WithChannels(int c)
        {
            if (c == C) return this;
            var r = new Img(W, H, c, A != null);
            if (A != null) Buffer.BlockCopy(A, 0, r.A, 0, A.Length);
            if (c == 1) r.P = GrayPlane();
            else for (int i = 0; i < W * H; i++) r.P[3 * i] = r.P[3 * i + 1] = r.P[3 * i + 2] = P[i];
            return r;
        }

        /// <summary>Channel values of a colour in this image's layout.</summary>
        public byte[] ColorBytes(Color c) => C == 1 ? new[] { Lum(c.R, c.G, c.B) } : new[] { c.R, c.G, c.B };

        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= W || y >= H) return;
            int i = y * W + x;
            var b = ColorBytes(c);
            for (int k = 0; k < C; k++) P[i * C + k] = b[k];
            if (A != null) A[i] = c.A;
        }

        // ---- reading and writing bitmaps

        static PixelFormat LockFormat(PixelFormat f) =>
            f == PixelFormat.Format8bppIndexed || f == PixelFormat.Format24bppRgb ? f : PixelFormat.Format32bppArgb;

        public static Img Read(Bitmap b)
        {
            var f = b.PixelFormat;
            var d = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, LockFormat(f));
            try
            {
                byte[] lut = null;
                if (f == PixelFormat.Format8bppIndexed)
                {
                    var e = b.Palette.Entries;
                    lut = new byte[256];
                    for (int i = 0; i < 256; i++) lut[i] = i < e.Length ? Lum(e[i].R, e[i].G, e[i].B) : (byte)i;
                }
                var img = Read(d, lut);
                if (img.A != null && !Image.IsAlphaPixelFormat(f)) img.A = null;
                return img;
            }
            finally { b.UnlockBits(d); }
        }

        public static Img Read(BitmapData d, byte[] lut = null)
        {
            int w = d.Width, h = d.Height;
            var f = d.PixelFormat;
            int bpp = f == PixelFormat.Format8bppIndexed ? 1 : f == PixelFormat.Format24bppRgb ? 3 :
                f == PixelFormat.Format32bppArgb || f == PixelFormat.Format32bppPArgb || f == PixelFormat.Format32bppRgb ? 4 :
                throw new ArgumentException("Unsupported pixel format of the source image: " + f);
            var img = new Img(w, h, bpp == 1 ? 1 : 3, bpp == 4 && f != PixelFormat.Format32bppRgb);
            var row = new byte[w * bpp];
            for (int y = 0; y < h; y++)
            {
                Marshal.Copy(IntPtr.Add(d.Scan0, y * d.Stride), row, 0, row.Length);
                int o = y * w;
                if (bpp == 1)
                    for (int x = 0; x < w; x++) img.P[o + x] = lut != null ? lut[row[x]] : row[x];
                else
                    for (int x = 0; x < w; x++)
                    {
                        int s = x * bpp, t = (o + x) * 3;
                        img.P[t] = row[s + 2]; img.P[t + 1] = row[s + 1]; img.P[t + 2] = row[s];
                        if (img.A != null) img.A[o + x] = row[s + 3];
                    }
            }
            return img;
        }

        public void Write(BitmapData d)
        {
            var f = d.PixelFormat;
            int bpp = f == PixelFormat.Format8bppIndexed ? 1 : f == PixelFormat.Format24bppRgb ? 3 : 4;
            int w = System.Math.Min(W, d.Width), h = System.Math.Min(H, d.Height);
            var row = new byte[d.Width * bpp];
            for (int y = 0; y < h; y++)
            {
                var p = IntPtr.Add(d.Scan0, y * d.Stride);
                Marshal.Copy(p, row, 0, row.Length);
                int o = y * W;
                for (int x = 0; x < w; x++)
                {
                    int i = o + x, s = x * bpp;
                    if (bpp == 1) { row[s] = Gray(i); continue; }
                    byte r, g, b;
                    if (C == 1) r = g = b = P[i]; else { r = P[3 * i]; g = P[3 * i + 1]; b = P[3 * i + 2]; }
                    row[s] = b; row[s + 1] = g; row[s + 2] = r;
                    if (bpp == 4) row[s + 3] = A != null ? A[i] : (byte)255;
                }
                Marshal.Copy(row, 0, p, row.Length);
            }
        }

        public void Write(Bitmap b)
        {
            var f = b.PixelFormat;
            if (f == PixelFormat.Format8bppIndexed) SetGrayPalette(b);
            var d = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadWrite, LockFormat(f));
            try { Write(d); } finally { b.UnlockBits(d); }
        }

        /// <summary>A new bitmap of this image: 8bpp indexed (gray palette), 24bpp RGB or 32bpp ARGB.</summary>
        public Bitmap ToBitmap(PixelFormat f)
        {
            f = f == PixelFormat.Format8bppIndexed || f == PixelFormat.Format24bppRgb ? f : PixelFormat.Format32bppArgb;
            var b = new Bitmap(System.Math.Max(1, W), System.Math.Max(1, H), f);
            Write(b);
            return b;
        }

        static void SetGrayPalette(Bitmap b)
        {
            var pal = b.Palette;
            if (pal.Entries.Length < 256) return;
            for (int i = 0; i < 256; i++) pal.Entries[i] = Color.FromArgb(i, i, i);
            b.Palette = pal;
        }

        // ---- sampling helpers used by the geometric filters

        /// <summary>Bilinear sample of channel k (k == C means alpha) at (x, y); false outside the image.</summary>
        public bool Bilinear(double x, double y, double[] outv)
        {
            if (x < -0.5 || y < -0.5 || x > W - 0.5 || y > H - 0.5) return false;
            x = System.Math.Max(0, System.Math.Min(W - 1, x)); y = System.Math.Max(0, System.Math.Min(H - 1, y));
            int x0 = (int)x, y0 = (int)y, x1 = System.Math.Min(W - 1, x0 + 1), y1 = System.Math.Min(H - 1, y0 + 1);
            double fx = x - x0, fy = y - y0;
            int i00 = y0 * W + x0, i10 = y0 * W + x1, i01 = y1 * W + x0, i11 = y1 * W + x1;
            for (int k = 0; k < C; k++)
                outv[k] = (P[i00 * C + k] * (1 - fx) + P[i10 * C + k] * fx) * (1 - fy) + (P[i01 * C + k] * (1 - fx) + P[i11 * C + k] * fx) * fy;
            if (A != null)
                outv[C] = (A[i00] * (1 - fx) + A[i10] * fx) * (1 - fy) + (A[i01] * (1 - fx) + A[i11] * fx) * fy;
            return true;
        }

        public void Put(int i, double[] v)
        {
            for (int k = 0; k < C; k++) P[i * C + k] = Clamp(v[k]);
            if (A != null) A[i] = Clamp(v[C]);
        }

        /// <summary>Fills every pixel with a colour (alpha from the colour).</summary>
        public void Fill(Color c)
        {
            var b = ColorBytes(c);
            for (int i = 0; i < W * H; i++) { for (int k = 0; k < C; k++) P[i * C + k] = b[k]; if (A != null) A[i] = c.A; }
        }
    }
}

namespace Accord.Imaging.Filters
{
    /// <summary>Filters that give a new image (Apply).</summary>
    public abstract class BaseFilter
    {
        internal abstract Img Process(Img src);
        internal virtual PixelFormat OutFormat(PixelFormat source) => source;

        public Bitmap Apply(Bitmap image) => Process(Img.Read(image)).ToBitmap(OutFormat(image.PixelFormat));
    }

    /// <summary>Filters that keep the image size and may also change the given image (ApplyInPlace).</summary>
    public abstract class BaseInPlaceFilter : BaseFilter
    {
        public void ApplyInPlace(Bitmap image) => Process(Img.Read(image)).Write(image);
        public void ApplyInPlace(BitmapData imageData) => Process(Img.Read(imageData)).Write(imageData);
    }
}
