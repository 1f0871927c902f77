// Replacement of Accord.NET: binarisation filters (Accord.Imaging.Filters). They work on the gray values
// (luminance of a colour image) and write 0 or 255; a colour image gets the result in R, G and B.
using System;

namespace Accord.Imaging.Filters
{
    /// <summary>Gray-to-binary base: Binarize gets the gray plane and returns the thresholded plane.</summary>
    public abstract class BaseBinarization : BaseInPlaceFilter
    {
        internal abstract byte[] Binarize(byte[] g, int w, int h);
        internal override Img Process(Img s) => s.FromGray(Binarize(s.GrayPlane(), s.W, s.H));

        internal static byte[] Apply(byte[] g, int t)
        {
            var o = new byte[g.Length];
            for (int i = 0; i < g.Length; i++) o[i] = g[i] >= t ? (byte)255 : (byte)0;
            return o;
        }
    }

    /// <summary>Fixed threshold: values at or above it become white.</summary>
    public class Threshold : BaseBinarization
    {
        readonly int threshold;
        public Threshold(int threshold) { this.threshold = threshold; }
        internal override byte[] Binarize(byte[] g, int w, int h) => Apply(g, threshold);
    }

    /// <summary>Threshold with error carry along each row.</summary>
    public class ThresholdWithCarry : BaseBinarization
    {
        readonly byte threshold;
        public ThresholdWithCarry(byte threshold) { this.threshold = threshold; }

        internal override byte[] Binarize(byte[] g, int w, int h)
        {
            var o = new byte[g.Length];
            for (int y = 0; y < h; y++)
            {
                int carry = 0;
                for (int x = 0; x < w; x++)
                {
                    int i = y * w + x, v = g[i] + carry;
                    if (v >= threshold) { o[i] = 255; carry = v - 255; } else { o[i] = 0; carry = v; }
                }
            }
            return o;
        }
    }

    /// <summary>Otsu's threshold: maximises the between-class variance of the histogram.</summary>
    public class OtsuThreshold : BaseBinarization
    {
        internal override byte[] Binarize(byte[] g, int w, int h)
        {
            var hist = new double[256];
            foreach (var v in g) hist[v]++;
            double total = g.Length, sumAll = 0;
            for (int v = 0; v < 256; v++) sumAll += v * hist[v];
            double wB = 0, sumB = 0, best = -1; int t = 0;
            for (int v = 0; v < 256; v++)
            {
                wB += hist[v];
                if (wB == 0) continue;
                double wF = total - wB;
                if (wF == 0) break;
                sumB += v * hist[v];
                double mB = sumB / wB, mF = (sumAll - sumB) / wF, between = wB * wF * (mB - mF) * (mB - mF);
                if (between > best) { best = between; t = v; }
            }
            return Apply(g, t + 1);
        }
    }

    /// <summary>Simple image statistics threshold: gradient-weighted mean of the gray values.</summary>
    public class SISThreshold : BaseBinarization
    {
        internal override byte[] Binarize(byte[] g, int w, int h)
        {
            double ws = 0, sum = 0;
            for (int y = 1; y < h - 1; y++)
                for (int x = 1; x < w - 1; x++)
                {
                    int i = y * w + x;
                    double e = System.Math.Max(System.Math.Abs(g[i - 1] - g[i + 1]), System.Math.Abs(g[i - w] - g[i + w]));
                    ws += e; sum += e * g[i];
                }
            int t = ws == 0 ? 128 : (int)System.Math.Round(sum / ws);
            return Apply(g, t);
        }
    }

    /// <summary>Local thresholds from the mean and standard deviation of a window of the given radius.</summary>
    public abstract class BaseLocalThreshold : BaseBinarization
    {
        public int Radius { get; set; } = 15;
        public double K { get; set; } = 0.5;

        internal abstract double Local(double mean, double std, double minGray);

        internal override byte[] Binarize(byte[] g, int w, int h)
        {
            var s1 = new double[(w + 1) * (h + 1)]; var s2 = new double[(w + 1) * (h + 1)];
            double min = 255;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    double v = g[y * w + x]; min = System.Math.Min(min, v);
                    int i = (y + 1) * (w + 1) + x + 1;
                    s1[i] = v + s1[i - 1] + s1[i - w - 1] - s1[i - w - 2];
                    s2[i] = v * v + s2[i - 1] + s2[i - w - 1] - s2[i - w - 2];
                }
            var o = new byte[g.Length];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Windowed.Box(s1, s2, w, h, x, y, System.Math.Max(1, Radius), out double mean, out double var);
                    o[y * w + x] = g[y * w + x] > Local(mean, System.Math.Sqrt(var), min) ? (byte)255 : (byte)0;
                }
            return o;
        }
    }

    /// <summary>Niblack: t = mean + K std - C.</summary>
    public class NiblackThreshold : BaseLocalThreshold
    {
        public double C { get; set; }
        public NiblackThreshold() { K = 0.2; }
        internal override double Local(double mean, double std, double minGray) => mean + K * std - C;
    }

    /// <summary>Sauvola: t = mean (1 + K (std / R - 1)).</summary>
    public class SauvolaThreshold : BaseLocalThreshold
    {
        public double R { get; set; } = 128;
        internal override double Local(double mean, double std, double minGray) => mean * (1 + K * (std / R - 1));
    }

    /// <summary>Wolf-Jolion: t = (1 - K) mean + K min + K (std / R) (mean - min).</summary>
    public class WolfJolionThreshold : BaseLocalThreshold
    {
        public double R { get; set; } = 128;
        internal override double Local(double mean, double std, double minGray) =>
            (1 - K) * mean + K * minGray + K * (std / R) * (mean - minGray);
    }
}
