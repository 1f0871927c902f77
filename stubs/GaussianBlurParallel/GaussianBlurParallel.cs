// Replacement of the GaussianBlurParallel class: a Gaussian blur approximated by three box-blur passes,
// computed in parallel over rows and columns. The constructor copies the source's ARGB channels once, and
// every Process call blurs that original again (results do not accumulate).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

public class GaussianBlurParallel
{
    readonly int width, height;
    readonly int[][] channels;   // A, R, G, B planes of the original

    public GaussianBlurParallel(Bitmap image)
    {
        width = image.Width; height = image.Height;
        var data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        var px = new int[width * height];
        try { for (int y = 0; y < height; y++) Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), px, y * width, width); }
        finally { image.UnlockBits(data); }
        channels = new int[4][];
        for (int c = 0; c < 4; c++)
        {
            var ch = channels[c] = new int[px.Length];
            int shift = 24 - 8 * c;
            for (int i = 0; i < px.Length; i++) ch[i] = (px[i] >> shift) & 0xFF;
        }
    }

    /// <summary>A new 32bppArgb bitmap: the original blurred with a Gaussian whose standard deviation is radius.</summary>
    public Bitmap Process(int radius)
    {
        var result = new int[width * height];
        var planes = new int[4][];
        Parallel.For(0, 4, c =>
        {
            var src = (int[])channels[c].Clone();
            if (radius > 0)
            {
                var tmp = new int[src.Length];
                foreach (var box in Boxes(radius, 3))
                {
                    int r = (box - 1) / 2;
                    BoxHorizontal(src, tmp, r);
                    BoxVertical(tmp, src, r);
                }
            }
            planes[c] = src;
        });
        Parallel.For(0, height, y =>
        {
            for (int x = 0, i = y * width; x < width; x++, i++)
                result[i] = (planes[0][i] << 24) | (planes[1][i] << 16) | (planes[2][i] << 8) | planes[3][i];
        });
        var bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        var data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        try { for (int y = 0; y < height; y++) Marshal.Copy(result, y * width, IntPtr.Add(data.Scan0, y * data.Stride), width); }
        finally { bmp.UnlockBits(data); }
        return bmp;
    }

    /// <summary>Sizes of n box filters whose succession approximates a Gaussian of the given sigma.</summary>
    static int[] Boxes(double sigma, int n)
    {
        double ideal = Math.Sqrt(12 * sigma * sigma / n + 1);
        int wl = (int)Math.Floor(ideal);
        if (wl % 2 == 0) wl--;
        int wu = wl + 2;
        double mIdeal = (12 * sigma * sigma - n * wl * wl - 4 * n * wl - 3 * n) / (-4 * wl - 4);
        int m = (int)Math.Round(mIdeal);
        var sizes = new int[n];
        for (int i = 0; i < n; i++) sizes[i] = i < m ? wl : wu;
        return sizes;
    }

    // Running-sum box blur of radius r; the edge pixels are repeated beyond the border.
    void BoxHorizontal(int[] src, int[] dst, int r)
    {
        if (r <= 0) { Array.Copy(src, dst, src.Length); return; }
        double scale = 1.0 / (r + r + 1);
        Parallel.For(0, height, y =>
        {
            int row = y * width;
            long sum = 0;
            for (int k = -r - 1; k < r; k++) sum += src[row + Clamp(k, width)];
            for (int x = 0; x < width; x++)
            {
                sum += src[row + Clamp(x + r, width)] - src[row + Clamp(x - r - 1, width)];
                dst[row + x] = (int)Math.Round(sum * scale);
            }
        });
    }

    void BoxVertical(int[] src, int[] dst, int r)
    {
        if (r <= 0) { Array.Copy(src, dst, src.Length); return; }
        double scale = 1.0 / (r + r + 1);
        Parallel.For(0, width, x =>
        {
            long sum = 0;
            for (int k = -r - 1; k < r; k++) sum += src[Clamp(k, height) * width + x];
            for (int y = 0; y < height; y++)
            {
                sum += src[Clamp(y + r, height) * width + x] - src[Clamp(y - r - 1, height) * width + x];
                dst[y * width + x] = (int)Math.Round(sum * scale);
            }
        });
    }

    static int Clamp(int i, int n) => i < 0 ? 0 : i >= n ? n - 1 : i;
}
