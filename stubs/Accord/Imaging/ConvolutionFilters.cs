// Replacement of Accord.NET: convolution filters (Accord.Imaging.Filters): generic kernel, sharpen,
// high boost, Gaussian blur and sharpen, fast box blur. Colour channels are filtered, alpha is kept unless asked.
using System;

namespace Accord.Imaging.Filters
{
    /// <summary>Convolution with an integer kernel; the divisor is the kernel sum (1 when the sum is 0).</summary>
    public class Convolution : BaseInPlaceFilter
    {
        int[,] kernel;
        /// <summary>At the borders, divide by the sum of the kernel elements that were used.</summary>
        public bool DynamicDivisorForEdges { get; set; } = true;
        public bool ProcessAlpha { get; set; }

        public Convolution(int[,] kernel) { this.kernel = kernel; }
        internal Convolution() { }
        internal int[,] Kernel { set => kernel = value; }

        internal override Img Process(Img s)
        {
            int kh = kernel.GetLength(0), kw = kernel.GetLength(1), ry = kh / 2, rx = kw / 2, sum = 0;
            foreach (var k in kernel) sum += k;
            int div = sum == 0 ? 1 : sum;
            var r = s.Copy();
            int C = s.C;
            var acc = new long[C + 1];
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                {
                    Array.Clear(acc, 0, acc.Length);
                    int used = 0;
                    for (int m = 0; m < kh; m++)
                    {
                        int yy = y + m - ry;
                        if (yy < 0 || yy >= s.H) continue;
                        for (int n = 0; n < kw; n++)
                        {
                            int xx = x + n - rx;
                            if (xx < 0 || xx >= s.W) continue;
                            int kv = kernel[m, n], j = yy * s.W + xx;
                            used += kv;
                            for (int k = 0; k < C; k++) acc[k] += kv * s.P[j * C + k];
                            if (s.A != null) acc[C] += kv * s.A[j];
                        }
                    }
                    int d = DynamicDivisorForEdges ? (used == 0 ? 1 : used) : div;
                    int i = y * s.W + x;
                    for (int k = 0; k < C; k++) r.P[i * C + k] = Img.Clamp((double)acc[k] / d);
                    if (ProcessAlpha && s.A != null) r.A[i] = Img.Clamp((double)acc[C] / d);
                }
            return r;
        }
    }

    /// <summary>3x3 sharpening kernel.</summary>
    public class Sharpen : Convolution
    {
        public Sharpen() : base(new[,] { { 0, -1, 0 }, { -1, 5, -1 }, { 0, -1, 0 } }) { }
    }

    /// <summary>High-boost kernel: -1 around, Boost in the centre.</summary>
    public class HighBoost : Convolution
    {
        int boost;
        public int Boost { get => boost; set { boost = System.Math.Max(1, value); Kernel = new[,] { { -1, -1, -1 }, { -1, boost, -1 }, { -1, -1, -1 } }; } }
        public HighBoost() { Boost = 8; }
    }

    internal static class Sep
    {
        /// <summary>Separable convolution with a normalised 1-D kernel (renormalised at the borders).</summary>
        public static Img Convolve(Img s, double[] k)
        {
            int r = k.Length / 2, C = s.C;
            var tmp = new double[s.W * s.H * C];
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                    for (int c = 0; c < C; c++)
                    {
                        double a = 0, ws = 0;
                        for (int n = -r; n <= r; n++)
                        {
                            int xx = x + n;
                            if (xx < 0 || xx >= s.W) continue;
                            a += k[n + r] * s.P[(y * s.W + xx) * C + c]; ws += k[n + r];
                        }
                        tmp[(y * s.W + x) * C + c] = a / ws;
                    }
            var o = s.Copy();
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                    for (int c = 0; c < C; c++)
                    {
                        double a = 0, ws = 0;
                        for (int n = -r; n <= r; n++)
                        {
                            int yy = y + n;
                            if (yy < 0 || yy >= s.H) continue;
                            a += k[n + r] * tmp[(yy * s.W + x) * C + c]; ws += k[n + r];
                        }
                        o.P[(y * s.W + x) * C + c] = Img.Clamp(a / ws);
                    }
            return o;
        }

        public static double[] Gauss(double sigma, int size)
        {
            var k = new double[size];
            for (int i = 0; i < size; i++) { double x = i - size / 2; k[i] = System.Math.Exp(-x * x / (2 * sigma * sigma)); }
            return k;
        }

        public static int OddSize(int size) { size = System.Math.Max(3, System.Math.Min(21, size)); return size % 2 == 0 ? size + 1 : size; }
        public static double Sigma(double sigma) => double.IsNaN(sigma) ? 1.4 : System.Math.Max(0.5, System.Math.Min(5.0, sigma));
    }

    /// <summary>Gaussian blur (sigma 0.5..5, kernel size odd 3..21).</summary>
    public class GaussianBlur : BaseInPlaceFilter
    {
        readonly double sigma; readonly int size;
        public GaussianBlur(double sigma, int size) { this.sigma = Sep.Sigma(sigma); this.size = Sep.OddSize(size); }
        internal override Img Process(Img s) => Sep.Convolve(s, Sep.Gauss(sigma, size));
    }

    /// <summary>Gaussian sharpening: the image plus its difference from the Gaussian blur.</summary>
    public class GaussianSharpen : BaseInPlaceFilter
    {
        readonly double sigma; readonly int size;
        public GaussianSharpen(double sigma, int size) { this.sigma = Sep.Sigma(sigma); this.size = Sep.OddSize(size); }

        internal override Img Process(Img s)
        {
            var b = Sep.Convolve(s, Sep.Gauss(sigma, size));
            for (int i = 0; i < b.P.Length; i++) b.P[i] = Img.Clamp(2 * s.P[i] - b.P[i]);
            return b;
        }
    }

    /// <summary>Box blur by running sums, horizontal then vertical (kernel sizes 1..255).</summary>
    public class FastBoxBlur : BaseInPlaceFilter
    {
        public byte HorizontalKernelSize { get; set; } = 3;
        public byte VerticalKernelSize { get; set; } = 3;

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            Pass(r, HorizontalKernelSize, true);
            Pass(r, VerticalKernelSize, false);
            return r;
        }

        static void Pass(Img im, int size, bool horizontal)
        {
            if (size <= 1) return;
            int C = im.C, len = horizontal ? im.W : im.H, lines = horizontal ? im.H : im.W;
            int lo = (size - 1) / 2, hi = size - 1 - lo;
            var line = new int[len];
            for (int l = 0; l < lines; l++)
                for (int c = 0; c < C; c++)
                {
                    for (int t = 0; t < len; t++) line[t] = im.P[(horizontal ? l * im.W + t : t * im.W + l) * C + c];
                    long sum = 0; int count = 0;
                    for (int t = 0; t <= System.Math.Min(hi, len - 1); t++) { sum += line[t]; count++; }
                    for (int t = 0; t < len; t++)
                    {
                        im.P[(horizontal ? l * im.W + t : t * im.W + l) * C + c] = (byte)((sum + count / 2) / count);
                        int add = t + hi + 1, rem = t - lo;
                        if (add < len) { sum += line[add]; count++; }
                        if (rem >= 0) { sum -= line[rem]; count--; }
                    }
                }
        }
    }
}
