// Replacement of Accord.NET: filters that combine the image with an overlay or a mask (Accord.Imaging.Filters).
// The overlay is brought to the image's channel layout; images of different sizes combine over their overlap.
using System;
using System.Drawing;

namespace Accord.Imaging.Filters
{
    /// <summary>Per-pixel combination of the image with an overlay image.</summary>
    public abstract class BaseTwoSourceFilter : BaseInPlaceFilter
    {
        readonly Bitmap overlay;
        internal BaseTwoSourceFilter(Bitmap overlayImage) { overlay = overlayImage; }

        internal abstract byte Combine(byte source, byte overlay);

        internal override Img Process(Img s)
        {
            var o = Img.Read(overlay).WithChannels(s.C);
            var r = s.Copy();
            int w = System.Math.Min(s.W, o.W), h = System.Math.Min(s.H, o.H);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = y * s.W + x, j = y * o.W + x;
                    for (int k = 0; k < s.C; k++) r.P[i * s.C + k] = Combine(s.P[i * s.C + k], o.P[j * s.C + k]);
                }
            return r;
        }
    }

    /// <summary>Per-pixel maximum of image and overlay.</summary>
    public class Merge : BaseTwoSourceFilter
    {
        public Merge(Bitmap overlayImage) : base(overlayImage) { }
        internal override byte Combine(byte s, byte o) => System.Math.Max(s, o);
    }

    /// <summary>Saturating sum of image and overlay.</summary>
    public class Add : BaseTwoSourceFilter
    {
        public Add(Bitmap overlayImage) : base(overlayImage) { }
        internal override byte Combine(byte s, byte o) => (byte)System.Math.Min(255, s + o);
    }

    /// <summary>Per-pixel minimum of image and overlay.</summary>
    public class Intersect : BaseTwoSourceFilter
    {
        public Intersect(Bitmap overlayImage) : base(overlayImage) { }
        internal override byte Combine(byte s, byte o) => System.Math.Min(s, o);
    }

    /// <summary>Moves each value towards the overlay's value by at most one step (1).</summary>
    public class MoveTowards : BaseTwoSourceFilter
    {
        const int stepSize = 1;
        public MoveTowards(Bitmap overlayImage) : base(overlayImage) { }
        internal override byte Combine(byte s, byte o) =>
            (byte)(o > s ? System.Math.Min(o, s + stepSize) : System.Math.Max(o, s - stepSize));
    }

    /// <summary>Pixels whose mask value is 0 (black in every channel) become black; others are kept.</summary>
    public class ApplyMask : BaseInPlaceFilter
    {
        readonly Bitmap mask;
        public ApplyMask(Bitmap mask) { this.mask = mask; }

        internal override Img Process(Img s)
        {
            var m = Img.Read(mask);
            var r = s.Copy();
            int w = System.Math.Min(s.W, m.W), h = System.Math.Min(s.H, m.H);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = y * s.W + x, j = y * m.W + x;
                    bool zero = true;
                    for (int k = 0; k < m.C; k++) if (m.P[j * m.C + k] != 0) zero = false;
                    if (zero) for (int k = 0; k < s.C; k++) r.P[i * s.C + k] = 0;
                }
            return r;
        }
    }
}
