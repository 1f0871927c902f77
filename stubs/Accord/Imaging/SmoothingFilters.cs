// Replacement of Accord.NET: smoothing and artistic filters (Accord.Imaging.Filters): adaptive, conservative
// and bilateral smoothing, oil painting, pixellate, Kuwahara, local variance, Bayer demosaicing.
using System;
using System.Drawing.Imaging;

namespace Accord.Imaging.Filters
{
    /// <summary>Edge-preserving smoothing: 3x3 average weighted by exp(-gradient^2 / (2 factor^2)).</summary>
    public class AdaptiveSmoothing : BaseInPlaceFilter
    {
        readonly double factor;
        public AdaptiveSmoothing(double factor) { this.factor = factor; }

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            int C = s.C, W = s.W, H = s.H;
            double f2 = -1.0 / (2 * factor * factor);
            var wgt = new double[W * H * C];
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    for (int c = 0; c < C; c++)
                    {
                        int xl = System.Math.Max(0, x - 1), xr = System.Math.Min(W - 1, x + 1), yt = System.Math.Max(0, y - 1), yb = System.Math.Min(H - 1, y + 1);
                        double gx = s.P[(y * W + xr) * C + c] - s.P[(y * W + xl) * C + c];
                        double gy = s.P[(yb * W + x) * C + c] - s.P[(yt * W + x) * C + c];
                        wgt[(y * W + x) * C + c] = System.Math.Exp((gx * gx + gy * gy) * f2);
                    }
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    for (int c = 0; c < C; c++)
                    {
                        double a = 0, ws = 0;
                        for (int yy = System.Math.Max(0, y - 1); yy <= System.Math.Min(H - 1, y + 1); yy++)
                            for (int xx = System.Math.Max(0, x - 1); xx <= System.Math.Min(W - 1, x + 1); xx++)
                            {
                                int j = (yy * W + xx) * C + c;
                                a += wgt[j] * s.P[j]; ws += wgt[j];
                            }
                        if (ws > 1e-12) r.P[(y * W + x) * C + c] = Img.Clamp(a / ws);
                    }
            return r;
        }
    }

    /// <summary>Clamps each pixel to the minimum and maximum of its neighbours (size x size window).</summary>
    public class ConservativeSmoothing : BaseInPlaceFilter
    {
        readonly int size;
        public ConservativeSmoothing(int size) { size = System.Math.Max(3, System.Math.Min(25, size)); this.size = size % 2 == 0 ? size + 1 : size; }

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            int C = s.C, rad = size / 2;
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                    for (int c = 0; c < C; c++)
                    {
                        int min = 255, max = 0; bool any = false;
                        for (int yy = System.Math.Max(0, y - rad); yy <= System.Math.Min(s.H - 1, y + rad); yy++)
                            for (int xx = System.Math.Max(0, x - rad); xx <= System.Math.Min(s.W - 1, x + rad); xx++)
                            {
                                if (xx == x && yy == y) continue;
                                int v = s.P[(yy * s.W + xx) * C + c];
                                if (v < min) min = v;
                                if (v > max) max = v;
                                any = true;
                            }
                        int i = (y * s.W + x) * C + c;
                        if (any) r.P[i] = (byte)System.Math.Max(min, System.Math.Min(max, (int)s.P[i]));
                    }
            return r;
        }
    }

    /// <summary>Bilateral smoothing: weights fall off with distance (SpatialFactor) and colour difference (ColorFactor).</summary>
    public class BilateralSmoothing : BaseInPlaceFilter
    {
        int kernelSize = 9;
        public int KernelSize { get => kernelSize; set { int k = System.Math.Max(3, System.Math.Min(255, value)); kernelSize = k % 2 == 0 ? k + 1 : k; } }
        public double SpatialFactor { get; set; } = 10;
        public double ColorFactor { get; set; } = 50;
        public double ColorPower { get; set; } = 2;
        const double spatialPower = 2;

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            int C = s.C, rad = kernelSize / 2;
            var sw = new double[kernelSize, kernelSize];
            for (int m = -rad; m <= rad; m++)
                for (int n = -rad; n <= rad; n++)
                    sw[m + rad, n + rad] = System.Math.Exp(-0.5 * System.Math.Pow(System.Math.Sqrt(m * m + n * n) / SpatialFactor, spatialPower));
            var cw = new double[256];
            for (int d = 0; d < 256; d++) cw[d] = System.Math.Exp(-0.5 * System.Math.Pow(d / ColorFactor, ColorPower));
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                    for (int c = 0; c < C; c++)
                    {
                        int v0 = s.P[(y * s.W + x) * C + c];
                        double a = 0, ws = 0;
                        for (int yy = System.Math.Max(0, y - rad); yy <= System.Math.Min(s.H - 1, y + rad); yy++)
                            for (int xx = System.Math.Max(0, x - rad); xx <= System.Math.Min(s.W - 1, x + rad); xx++)
                            {
                                int v = s.P[(yy * s.W + xx) * C + c];
                                double wgt = sw[yy - y + rad, xx - x + rad] * cw[System.Math.Abs(v - v0)];
                                a += wgt * v; ws += wgt;
                            }
                        r.P[(y * s.W + x) * C + c] = Img.Clamp(a / ws);
                    }
            return r;
        }
    }

    /// <summary>Oil painting: each pixel takes the mean colour of the most frequent intensity in its brush window.</summary>
    public class OilPainting : BaseInPlaceFilter
    {
        int brushSize = 5;
        public int BrushSize { get => brushSize; set => brushSize = System.Math.Max(3, System.Math.Min(21, value)); }

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            var g = s.GrayPlane();
            int C = s.C, rad = brushSize / 2;
            var count = new int[256]; var sums = new long[256, 3];
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                {
                    Array.Clear(count, 0, 256); Array.Clear(sums, 0, sums.Length);
                    int best = 0;
                    for (int yy = System.Math.Max(0, y - rad); yy <= System.Math.Min(s.H - 1, y + rad); yy++)
                        for (int xx = System.Math.Max(0, x - rad); xx <= System.Math.Min(s.W - 1, x + rad); xx++)
                        {
                            int j = yy * s.W + xx, v = g[j];
                            count[v]++;
                            for (int c = 0; c < C; c++) sums[v, c] += s.P[j * C + c];
                            if (count[v] > count[best]) best = v;
                        }
                    int i = y * s.W + x;
                    for (int c = 0; c < C; c++) r.P[i * C + c] = (byte)(sums[best, c] / count[best]);
                }
            return r;
        }
    }

    /// <summary>Replaces each pixelWidth x pixelHeight block by its average.</summary>
    public class Pixellate : BaseInPlaceFilter
    {
        readonly int pw, ph;
        public Pixellate(int pixelWidth, int pixelHeight) { pw = System.Math.Max(2, System.Math.Min(32, pixelWidth)); ph = System.Math.Max(2, System.Math.Min(32, pixelHeight)); }

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            int C = s.C;
            var sum = new long[C];
            for (int by = 0; by < s.H; by += ph)
                for (int bx = 0; bx < s.W; bx += pw)
                {
                    Array.Clear(sum, 0, C);
                    int ex = System.Math.Min(s.W, bx + pw), ey = System.Math.Min(s.H, by + ph), n = (ex - bx) * (ey - by);
                    for (int y = by; y < ey; y++) for (int x = bx; x < ex; x++) for (int c = 0; c < C; c++) sum[c] += s.P[(y * s.W + x) * C + c];
                    for (int y = by; y < ey; y++) for (int x = bx; x < ex; x++) for (int c = 0; c < C; c++) r.P[(y * s.W + x) * C + c] = (byte)(sum[c] / n);
                }
            return r;
        }
    }

    /// <summary>Kuwahara filter: mean of the least-varying of the four quadrants around each pixel.</summary>
    public class Kuwahara : BaseInPlaceFilter
    {
        int size = 5;
        public int Size { get => size; set { int k = System.Math.Max(3, value); size = k % 2 == 0 ? k + 1 : k; } }

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            var g = s.GrayPlane();
            int C = s.C, q = size / 2;
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                {
                    double bestVar = double.MaxValue; var bestMean = new double[C];
                    for (int quad = 0; quad < 4; quad++)
                    {
                        int x0 = quad % 2 == 0 ? x - q : x, y0 = quad < 2 ? y - q : y;
                        double sum = 0, sum2 = 0; int n = 0; var mean = new double[C];
                        for (int yy = System.Math.Max(0, y0); yy <= System.Math.Min(s.H - 1, y0 + q); yy++)
                            for (int xx = System.Math.Max(0, x0); xx <= System.Math.Min(s.W - 1, x0 + q); xx++)
                            {
                                int j = yy * s.W + xx; double v = g[j];
                                sum += v; sum2 += v * v; n++;
                                for (int c = 0; c < C; c++) mean[c] += s.P[j * C + c];
                            }
                        if (n == 0) continue;
                        double var = sum2 / n - (sum / n) * (sum / n);
                        if (var < bestVar) { bestVar = var; for (int c = 0; c < C; c++) bestMean[c] = mean[c] / n; }
                    }
                    for (int c = 0; c < C; c++) r.P[(y * s.W + x) * C + c] = Img.Clamp(bestMean[c]);
                }
            return r;
        }
    }

    internal static class Windowed
    {
        /// <summary>Local variance of each channel in a (2 radius + 1)^2 window, by summed-area tables; clamped to 255.</summary>
        public static Img Variance(Img s, int radius)
        {
            int C = s.C, W = s.W, H = s.H;
            var r = s.Copy();
            var s1 = new double[(W + 1) * (H + 1)]; var s2 = new double[(W + 1) * (H + 1)];
            for (int c = 0; c < C; c++)
            {
                for (int y = 0; y < H; y++)
                    for (int x = 0; x < W; x++)
                    {
                        double v = s.P[(y * W + x) * C + c];
                        int i = (y + 1) * (W + 1) + x + 1;
                        s1[i] = v + s1[i - 1] + s1[i - W - 1] - s1[i - W - 2];
                        s2[i] = v * v + s2[i - 1] + s2[i - W - 1] - s2[i - W - 2];
                    }
                for (int y = 0; y < H; y++)
                    for (int x = 0; x < W; x++)
                    {
                        Box(s1, s2, W, H, x, y, radius, out double mean, out double var);
                        r.P[(y * W + x) * C + c] = Img.Clamp(var);
                    }
            }
            return r;
        }

        /// <summary>Mean and variance of a window from summed-area tables of v and v^2 ((W+1) x (H+1)).</summary>
        public static void Box(double[] s1, double[] s2, int W, int H, int x, int y, int radius, out double mean, out double var)
        {
            int x0 = System.Math.Max(0, x - radius), y0 = System.Math.Max(0, y - radius), x1 = System.Math.Min(W - 1, x + radius) + 1, y1 = System.Math.Min(H - 1, y + radius) + 1;
            int n = (x1 - x0) * (y1 - y0), a = y0 * (W + 1) + x0, b = y0 * (W + 1) + x1, c = y1 * (W + 1) + x0, d = y1 * (W + 1) + x1;
            mean = (s1[d] - s1[b] - s1[c] + s1[a]) / n;
            var = System.Math.Max(0, (s2[d] - s2[b] - s2[c] + s2[a]) / n - mean * mean);
        }
    }

    /// <summary>Local variance image (radius 2), computed with summed-area tables.</summary>
    public class FastVariance : BaseInPlaceFilter
    {
        internal override Img Process(Img s) => Windowed.Variance(s, 2);
    }

    /// <summary>Local variance image (radius 2), computed directly over each window.</summary>
    public class Variance : BaseInPlaceFilter
    {
        internal override Img Process(Img s)
        {
            const int rad = 2;
            var r = s.Copy();
            int C = s.C;
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                    for (int c = 0; c < C; c++)
                    {
                        double sum = 0, sum2 = 0; int n = 0;
                        for (int yy = System.Math.Max(0, y - rad); yy <= System.Math.Min(s.H - 1, y + rad); yy++)
                            for (int xx = System.Math.Max(0, x - rad); xx <= System.Math.Min(s.W - 1, x + rad); xx++)
                            { double v = s.P[(yy * s.W + xx) * C + c]; sum += v; sum2 += v * v; n++; }
                        r.P[(y * s.W + x) * C + c] = Img.Clamp(sum2 / n - (sum / n) * (sum / n));
                    }
            return r;
        }
    }

    /// <summary>Demosaicing of a gray Bayer image (pattern G R / B G) into 24bpp RGB.</summary>
    public class BayerFilter : BaseFilter
    {
        static readonly int[,] pattern = { { 1, 0 }, { 2, 1 } };   // channel per (y % 2, x % 2): 0 R, 1 G, 2 B

        internal override PixelFormat OutFormat(PixelFormat source) => PixelFormat.Format24bppRgb;

        internal override Img Process(Img s)
        {
            var g = s.GrayPlane();
            var r = new Img(s.W, s.H, 3, false);
            var sum = new int[3]; var n = new int[3];
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                {
                    Array.Clear(sum, 0, 3); Array.Clear(n, 0, 3);
                    for (int yy = System.Math.Max(0, y - 1); yy <= System.Math.Min(s.H - 1, y + 1); yy++)
                        for (int xx = System.Math.Max(0, x - 1); xx <= System.Math.Min(s.W - 1, x + 1); xx++)
                        { int c = pattern[yy % 2, xx % 2]; sum[c] += g[yy * s.W + xx]; n[c]++; }
                    int own = pattern[y % 2, x % 2], i = y * s.W + x;
                    for (int c = 0; c < 3; c++) r.P[i * 3 + c] = c == own ? g[i] : n[c] > 0 ? (byte)(sum[c] / n[c]) : (byte)0;
                }
            return r;
        }
    }
}
