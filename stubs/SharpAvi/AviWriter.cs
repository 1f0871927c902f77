// Replacement of SharpAvi: a plain RIFF-AVI 1.0 writer with one uncompressed video stream (BI_RGB DIB frames
// stored as given, `00db` chunks, optional idx1 index); Close writes the headers. One RIFF, so files stay < 2 GB.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SharpAvi
{
    /// <summary>Bits per pixel of an uncompressed video frame.</summary>
    public enum BitsPerPixel { Bpp32 = 32 }
}

namespace SharpAvi.Codecs
{
    /// <summary>FourCC codes the writer puts in its headers.</summary>
    public static class CodecIds
    {
        /// <summary>Uncompressed DIB frames: zero as stream handler and as BITMAPINFOHEADER compression (BI_RGB).</summary>
        public const uint Uncompressed = 0;
    }
}

namespace SharpAvi.Output
{
    using SharpAvi.Codecs;

    /// <summary>A video stream of an <see cref="AviWriter"/>.</summary>
    public interface IAviVideoStream
    {
        int Width { get; set; }
        int Height { get; set; }
        BitsPerPixel BitsPerPixel { get; set; }
        /// <summary>Writes one frame: <paramref name="count"/> bytes of a bottom-up DIB from <paramref name="startIndex"/>.</summary>
        void WriteFrame(bool isKeyFrame, byte[] frameData, int startIndex, int count);
    }

    /// <summary>Writes an AVI file with one uncompressed video stream.</summary>
    public class AviWriter
    {
        // RIFF 12 + LIST hdrl 12 + avih 8+56 + LIST strl 12 + strh 8+56 + strf 8+40 + LIST movi 12
        const int HeaderSize = 12 + 12 + 64 + 12 + 64 + 48 + 12;
        const long MoviStart = HeaderSize - 4; // position of the 'movi' FourCC: idx1 offsets count from it
        readonly FileStream file;
        readonly BinaryWriter w;
        readonly List<(bool key, uint offset, uint size)> index = new List<(bool, uint, uint)>();
        VideoStream stream;
        uint maxFrame;
        bool closed;

        public AviWriter(string fileName)
        {
            file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            w = new BinaryWriter(file, Encoding.ASCII);
            w.Write(new byte[HeaderSize]); // headers are written at Close, once sizes are known
        }

        /// <summary>Frames per second; stored as the ratio rate/scale of two integers.</summary>
        public decimal FramesPerSecond { get; set; } = 1;
        /// <summary>Whether Close appends the idx1 index chunk.</summary>
        public bool EmitIndex1 { get; set; }

        public IAviVideoStream AddVideoStream(int width = 1, int height = 1, BitsPerPixel bitsPerPixel = BitsPerPixel.Bpp32)
        {
            if (stream != null) throw new InvalidOperationException("This writer holds a single video stream.");
            return stream = new VideoStream(this) { Width = width, Height = height, BitsPerPixel = bitsPerPixel };
        }

        void WriteFrame(bool key, byte[] data, int start, int count)
        {
            if (closed) throw new ObjectDisposedException(nameof(AviWriter));
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (start < 0 || count < 0 || start + count > data.Length) throw new ArgumentOutOfRangeException(nameof(count));
            index.Add((key, (uint)(file.Position - MoviStart), (uint)count));
            Chunk("00db", (uint)count);
            w.Write(data, start, count);
            if ((count & 1) != 0) w.Write((byte)0);
            maxFrame = Math.Max(maxFrame, (uint)count);
        }

        /// <summary>Appends the index, writes the headers and closes the file.</summary>
        public void Close()
        {
            if (closed) return;
            closed = true;
            long moviEnd = file.Position;
            if (EmitIndex1)
            {
                Chunk("idx1", (uint)(16 * index.Count));
                foreach (var e in index) { FourCC("00db"); w.Write(e.key ? 0x10u : 0u); w.Write(e.offset); w.Write(e.size); }
            }
            long end = file.Position;

            int width = stream?.Width ?? 1, height = stream?.Height ?? 1, bpp = (int)(stream?.BitsPerPixel ?? BitsPerPixel.Bpp32);
            uint frameSize = (uint)(((width * bpp + 31) / 32) * 4 * Math.Abs(height));
            uint frames = (uint)index.Count, buffer = Math.Max(maxFrame, frameSize);
            Rate(FramesPerSecond, out uint rate, out uint scale);

            file.Position = 0;
            FourCC("RIFF"); w.Write((uint)(end - 8)); FourCC("AVI ");
            FourCC("LIST"); w.Write((uint)(4 + 64 + 12 + 64 + 48)); FourCC("hdrl");
            Chunk("avih", 56);
            w.Write((uint)Math.Round(1000000m * scale / rate)); // microseconds per frame
            w.Write((uint)Math.Min(uint.MaxValue, (decimal)buffer * rate / scale)); // max bytes per second
            w.Write(0u);                                        // padding granularity
            w.Write(EmitIndex1 ? 0x10u : 0u);                   // AVIF_HASINDEX
            w.Write(frames); w.Write(0u); w.Write(stream == null ? 0u : 1u); w.Write(buffer);
            w.Write((uint)width); w.Write((uint)Math.Abs(height));
            w.Write(new byte[16]);
            FourCC("LIST"); w.Write((uint)(4 + 64 + 48)); FourCC("strl");
            Chunk("strh", 56);
            FourCC("vids"); w.Write(CodecIds.Uncompressed); w.Write(0u); // type, handler, flags
            w.Write((ushort)0); w.Write((ushort)0); w.Write(0u);       // priority, language, initial frames
            w.Write(scale); w.Write(rate); w.Write(0u); w.Write(frames); // scale, rate, start, length
            w.Write(buffer); w.Write(uint.MaxValue); w.Write(0u);        // suggested buffer, quality (default), sample size
            w.Write((short)0); w.Write((short)0); w.Write((short)width); w.Write((short)Math.Abs(height)); // rcFrame
            Chunk("strf", 40);                                           // BITMAPINFOHEADER
            w.Write(40u); w.Write(width); w.Write(height); w.Write((ushort)1); w.Write((ushort)bpp);
            w.Write(CodecIds.Uncompressed); w.Write(frameSize); w.Write(0); w.Write(0); w.Write(0u); w.Write(0u);
            FourCC("LIST"); w.Write((uint)(moviEnd - MoviStart)); FourCC("movi");
            w.Flush();
            file.Dispose();
        }

        // Frame rate as rate/scale: the smallest power-of-ten scale that makes the rate whole (up to 10^6).
        static void Rate(decimal fps, out uint rate, out uint scale)
        {
            if (fps <= 0) throw new ArgumentOutOfRangeException(nameof(FramesPerSecond), "Frame rate must be positive.");
            scale = 1;
            while (decimal.Truncate(fps * scale) != fps * scale && scale < 1000000 && fps * scale * 10 <= uint.MaxValue) scale *= 10;
            rate = (uint)Math.Max(1, Math.Round(fps * scale));
        }

        void FourCC(string s) => w.Write(Encoding.ASCII.GetBytes(s));
        void Chunk(string id, uint size) { FourCC(id); w.Write(size); }

        sealed class VideoStream : IAviVideoStream
        {
            readonly AviWriter owner;
            public VideoStream(AviWriter owner) { this.owner = owner; }
            public int Width { get; set; }
            public int Height { get; set; }
            public BitsPerPixel BitsPerPixel { get; set; }
            public void WriteFrame(bool isKeyFrame, byte[] frameData, int startIndex, int count) => owner.WriteFrame(isKeyFrame, frameData, startIndex, count);
        }
    }
}
