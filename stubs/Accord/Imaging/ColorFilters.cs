// Replacement of Accord.NET: colour and point filters (Accord.Imaging.Filters) that the plug-in calls.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Accord.Imaging
{
    internal static class Ops
    {
        /// <summary>Applies a look-up table per channel; lut(k) gets the channel (0 R, 1 G, 2 B, -1 gray).</summary>
        public static Img Lut(Img s, Func<int, byte[]> lut)
        {
            var r = s.Copy();
            var l = new byte[s.C][];
            for (int k = 0; k < s.C; k++) l[k] = lut(s.C == 1 ? -1 : k);
            for (int i = 0; i < s.W * s.H; i++)
                for (int k = 0; k < s.C; k++) r.P[i * s.C + k] = l[k][s.P[i * s.C + k]];
            return r;
        }

        public static byte[] LinearLut(IntRange inR, IntRange outR)
        {
            var l = new byte[256];
            for (int v = 0; v < 256; v++)
            {
                double t = inR.Max <= inR.Min ? (v >= inR.Max ? 1 : 0) : (v - inR.Min) / (double)(inR.Max - inR.Min);
                t = System.Math.Max(0, System.Math.Min(1, t));
                l[v] = Img.Clamp(outR.Min + t * (outR.Max - outR.Min));
            }
            return l;
        }

        /// <summary>Channel values of a pixel as 0..255 doubles (R, G, B; gray replicated).</summary>
        public static void Rgb(Img s, int i, out int r, out int g, out int b)
        {
            if (s.C == 1) r = g = b = s.P[i];
            else { r = s.P[3 * i]; g = s.P[3 * i + 1]; b = s.P[3 * i + 2]; }
        }

        public static void Set(Img d, int i, int r, int g, int b)
        {
            if (d.C == 1) d.P[i] = Img.Lum(r, g, b);
            else { d.P[3 * i] = (byte)r; d.P[3 * i + 1] = (byte)g; d.P[3 * i + 2] = (byte)b; }
        }
    }
}

namespace Accord.Imaging.Filters
{
    /// <summary>Weighted sum of R, G and B into an 8bpp gray image.</summary>
    public class Grayscale : BaseFilter
    {
        readonly double cr, cg, cb;
        public Grayscale(double cr, double cg, double cb) { this.cr = cr; this.cg = cg; this.cb = cb; }

        public static class CommonAlgorithms
        {
            public static readonly Grayscale BT709 = new Grayscale(0.2125, 0.7154, 0.0721);
        }

        internal override PixelFormat OutFormat(PixelFormat source) => PixelFormat.Format8bppIndexed;

        internal override Img Process(Img s)
        {
            var r = new Img(s.W, s.H, 1, false);
            for (int i = 0; i < s.W * s.H; i++)
            {
                Ops.Rgb(s, i, out int R, out int G, out int B);
                // This stub copies an already gray (one-channel) source unchanged, whereas
                // Accord's Grayscale rejects 8bpp input with an UnsupportedImageFormatException.
                r.P[i] = s.C == 1 ? s.P[i] : Img.Clamp(cr * R + cg * G + cb * B);
            }
            return r;
        }
    }

    /// <summary>v -> 255 - v in every colour channel; alpha is kept.</summary>
    public class Invert : BaseInPlaceFilter
    {
        internal override Img Process(Img s)
        {
            var r = s.Copy();
            for (int i = 0; i < r.P.Length; i++) r.P[i] = (byte)(255 - r.P[i]);
            return r;
        }
    }

    /// <summary>Linear remap of each channel from its input range to 0..255.</summary>
    public class LevelsLinear : BaseInPlaceFilter
    {
        public IntRange InRed { get; set; } = new IntRange(0, 255);
        public IntRange InGreen { get; set; } = new IntRange(0, 255);
        public IntRange InBlue { get; set; } = new IntRange(0, 255);
        public IntRange InGray { get; set; } = new IntRange(0, 255);

        internal override Img Process(Img s)
        {
            // The output range is fixed at 0..255 for every channel in this stub; Accord's
            // LevelsLinear also has OutRed, OutGreen, OutBlue and OutGray to set it.
            var o = new IntRange(0, 255);
            return Ops.Lut(s, k => Ops.LinearLut(k == 0 ? InRed : k == 1 ? InGreen : k == 2 ? InBlue : InGray, o));
        }
    }

    /// <summary>Linear remap of HSL luminance and saturation ranges.</summary>
    public class HSLLinear : BaseInPlaceFilter
    {
        public Range InLuminance { get; set; } = new Range(0, 1);
        public Range OutLuminance { get; set; } = new Range(0, 1);
        public Range InSaturation { get; set; } = new Range(0, 1);
        public Range OutSaturation { get; set; } = new Range(0, 1);

        static double Map(double v, Range i, Range o)
        {
            if (v >= i.Max) return o.Max;
            if (v <= i.Min) return o.Min;
            return o.Min + (v - i.Min) / (i.Max - i.Min) * (o.Max - o.Min);
        }

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            for (int i = 0; i < s.W * s.H; i++)
            {
                Ops.Rgb(s, i, out int R, out int G, out int B);
                double rf = R / 255.0, gf = G / 255.0, bf = B / 255.0;
                double max = System.Math.Max(rf, System.Math.Max(gf, bf)), min = System.Math.Min(rf, System.Math.Min(gf, bf));
                double l = (max + min) / 2, h = 0, sat = 0, d = max - min;
                if (d > 0)
                {
                    sat = l <= 0.5 ? d / (max + min) : d / (2 - max - min);
                    h = max == rf ? (gf - bf) / d + (gf < bf ? 6 : 0) : max == gf ? (bf - rf) / d + 2 : (rf - gf) / d + 4;
                    h /= 6;
                }
                l = System.Math.Max(0, System.Math.Min(1, Map(l, InLuminance, OutLuminance)));
                sat = System.Math.Max(0, System.Math.Min(1, Map(sat, InSaturation, OutSaturation)));
                double q = l < 0.5 ? l * (1 + sat) : l + sat - l * sat, p = 2 * l - q;
                Ops.Set(r, i, Img.Clamp(255 * Hue(p, q, h + 1 / 3.0)), Img.Clamp(255 * Hue(p, q, h)), Img.Clamp(255 * Hue(p, q, h - 1 / 3.0)));
            }
            return r;
        }

        static double Hue(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            if (t < 1 / 6.0) return p + (q - p) * 6 * t;
            if (t < 0.5) return q;
            if (t < 2 / 3.0) return p + (q - p) * (2 / 3.0 - t) * 6;
            return p;
        }
    }

    /// <summary>Stretches each channel so that its minimum becomes 0 and its maximum 255.</summary>
    public class ContrastStretch : BaseInPlaceFilter
    {
        internal override Img Process(Img s)
        {
            var min = new int[s.C]; var max = new int[s.C];
            for (int k = 0; k < s.C; k++) { min[k] = 255; max[k] = 0; }
            for (int i = 0; i < s.P.Length; i++)
            {
                int k = i % s.C, v = s.P[i];
                if (v < min[k]) min[k] = v;
                if (v > max[k]) max[k] = v;
            }
            return Ops.Lut(s, k => { int c = System.Math.Max(0, k); return Ops.LinearLut(new IntRange(min[c], max[c]), new IntRange(0, 255)); });
        }
    }

    /// <summary>Contrast change by a factor: positive values widen, negative values narrow the range.</summary>
    public class ContrastCorrection : BaseInPlaceFilter
    {
        readonly int factor;
        /// <summary>
        /// The factor can be set only through the constructor here; Accord also exposes it as the
        /// settable Factor property, with the same -127..127 clamp.
        /// </summary>
        public ContrastCorrection(int factor) { this.factor = System.Math.Max(-127, System.Math.Min(127, factor)); }

        internal override Img Process(Img s)
        {
            var lut = factor > 0
                ? Ops.LinearLut(new IntRange(factor, 255 - factor), new IntRange(0, 255))
                : Ops.LinearLut(new IntRange(0, 255), new IntRange(-factor, 255 + factor));
            return Ops.Lut(s, k => lut);
        }
    }

    /// <summary>Gamma correction (gamma 0.1..5; values above 1 brighten).</summary>
    public class GammaCorrection : BaseInPlaceFilter
    {
        double gamma = 2.2;
        public double Gamma { get => gamma; set => gamma = System.Math.Max(0.1, System.Math.Min(5.0, value)); }

        internal override Img Process(Img s)
        {
            var lut = new byte[256];
            for (int v = 0; v < 256; v++) lut[v] = Img.Clamp(255 * System.Math.Pow(v / 255.0, 1 / gamma));
            return Ops.Lut(s, k => lut);
        }
    }

    /// <summary>Per-channel histogram equalisation.</summary>
    public class HistogramEqualization : BaseInPlaceFilter
    {
        internal override Img Process(Img s)
        {
            int n = s.W * s.H;
            return Ops.Lut(s, k =>
            {
                int c = System.Math.Max(0, k);
                var hist = new int[256];
                for (int i = 0; i < n; i++) hist[s.P[i * s.C + c]]++;
                var lut = new byte[256];
                int cum = 0, first = 0;
                while (first < 255 && hist[first] == 0) first++;
                int c0 = hist[first];
                for (int v = 0; v < 256; v++)
                {
                    cum += hist[v];
                    lut[v] = n == c0 ? (byte)v : Img.Clamp(255.0 * (cum - c0) / (n - c0));
                }
                return lut;
            });
        }
    }

    /// <summary>Logarithmic scaling: 255 * log(1 + v) / log(256).</summary>
    public class Logarithm : BaseInPlaceFilter
    {
        internal override Img Process(Img s)
        {
            var lut = new byte[256];
            for (int v = 0; v < 256; v++) lut[v] = Img.Clamp(255 * System.Math.Log(1 + v) / System.Math.Log(256));
            return Ops.Lut(s, k => lut);
        }
    }

    /// <summary>Exponential scaling, the inverse of Logarithm: exp(v * log(256) / 255) - 1.</summary>
    public class Exponential : BaseInPlaceFilter
    {
        internal override Img Process(Img s)
        {
            var lut = new byte[256];
            for (int v = 0; v < 256; v++) lut[v] = Img.Clamp(System.Math.Exp(v * System.Math.Log(256) / 255) - 1);
            return Ops.Lut(s, k => lut);
        }
    }

    /// <summary>Keeps or fills pixels by whether R, G and B lie inside the given ranges.</summary>
    public class ColorFiltering : BaseInPlaceFilter
    {
        public IntRange Red { get; set; } = new IntRange(0, 255);
        public IntRange Green { get; set; } = new IntRange(0, 255);
        public IntRange Blue { get; set; } = new IntRange(0, 255);
        /// <summary>True: pixels outside the ranges are filled; false: pixels inside are filled.</summary>
        public bool FillOutsideRange { get; set; } = true;
        /// <summary>
        /// Filled pixels always become black in this stub; Accord's ColorFiltering has a FillColor
        /// property, black by default, to choose the colour.
        /// </summary>
        static readonly Color fill = Color.Black;

        static bool In(int v, IntRange r) => v >= r.Min && v <= r.Max;

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            for (int i = 0; i < s.W * s.H; i++)
            {
                Ops.Rgb(s, i, out int R, out int G, out int B);
                bool inside = In(R, Red) && In(G, Green) && In(B, Blue);
                if (inside != FillOutsideRange) Ops.Set(r, i, fill.R, fill.G, fill.B);
            }
            return r;
        }
    }

    /// <summary>Posterisation in intervals of 64: each value goes to the middle of its interval.</summary>
    public class SimplePosterization : BaseInPlaceFilter
    {
        /// <summary>
        /// The interval and the filling rule are fixed here. For example, v = 200 gives 200 / 64 *
        /// 64 + 32 = 224, the middle of 192..255. Accord's SimplePosterization sets these through
        /// PosterizationInterval (default 64) and FillingType, where Min, Max or Average choose the
        /// interval's low end, high end or middle.
        /// </summary>
        const int interval = 64;

        internal override Img Process(Img s)
        {
            var lut = new byte[256];
            for (int v = 0; v < 256; v++) lut[v] = (byte)System.Math.Min(255, v / interval * interval + interval / 2);
            return Ops.Lut(s, k => lut);
        }
    }

    /// <summary>White balance: each channel is scaled so that its maximum becomes 255.</summary>
    public class WhitePatch : BaseInPlaceFilter
    {
        internal override Img Process(Img s)
        {
            var max = new int[s.C];
            for (int i = 0; i < s.P.Length; i++) max[i % s.C] = System.Math.Max(max[i % s.C], s.P[i]);
            return Ops.Lut(s, k =>
            {
                int m = max[System.Math.Max(0, k)];
                var lut = new byte[256];
                for (int v = 0; v < 256; v++) lut[v] = m == 0 ? (byte)v : Img.Clamp(v * 255.0 / m);
                return lut;
            });
        }
    }

    /// <summary>Moves each pixel's colour from a random neighbour within radius 2.</summary>
    public class Jitter : BaseInPlaceFilter
    {
        /// <summary>
        /// The radius is fixed at 2 in this stub; Accord's Jitter has a Radius property, default 2,
        /// that can be changed.
        /// </summary>
        const int radius = 2;
        readonly Random rnd = new Random();

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                {
                    int sx = System.Math.Max(0, System.Math.Min(s.W - 1, x + rnd.Next(-radius, radius + 1)));
                    int sy = System.Math.Max(0, System.Math.Min(s.H - 1, y + rnd.Next(-radius, radius + 1)));
                    int i = y * s.W + x, j = sy * s.W + sx;
                    for (int k = 0; k < s.C; k++) r.P[i * s.C + k] = s.P[j * s.C + k];
                    if (s.A != null) r.A[i] = s.A[j];
                }
            return r;
        }
    }
}
