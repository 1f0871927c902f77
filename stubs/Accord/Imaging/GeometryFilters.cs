// Replacement of Accord.NET: resampling and geometric filters (Accord.Imaging.Filters): resize, crop, canvas
// move/fill, mirror, rotation, quadrilateral and polar transforms.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Accord.Imaging.Filters
{
    /// <summary>Resize to exactly width x height by bilinear interpolation.</summary>
    public class ResizeBilinear : BaseFilter
    {
        readonly int w, h;
        public ResizeBilinear(int newWidth, int newHeight) { w = System.Math.Max(1, newWidth); h = System.Math.Max(1, newHeight); }

        internal override Img Process(Img s)
        {
            var r = s.Like(w, h);
            var v = new double[s.C + 1];
            double fx = (double)s.W / w, fy = (double)s.H / h;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    s.Bilinear((x + 0.5) * fx - 0.5, (y + 0.5) * fy - 0.5, v);
                    r.Put(y * w + x, v);
                }
            return r;
        }
    }

    /// <summary>Resize to exactly width x height taking the nearest source pixel.</summary>
    public class ResizeNearestNeighbor : BaseFilter
    {
        readonly int w, h;
        public ResizeNearestNeighbor(int newWidth, int newHeight) { w = System.Math.Max(1, newWidth); h = System.Math.Max(1, newHeight); }

        internal override Img Process(Img s)
        {
            var r = s.Like(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int sx = System.Math.Min(s.W - 1, (int)((long)x * s.W / w)), sy = System.Math.Min(s.H - 1, (int)((long)y * s.H / h));
                    Geo.CopyPixel(s, sy * s.W + sx, r, y * w + x);
                }
            return r;
        }
    }

    /// <summary>Cuts a rectangle out of the image; parts of the rectangle outside the image stay black.</summary>
    public class Crop : BaseFilter
    {
        readonly Rectangle rect;
        public Crop(Rectangle rect) { this.rect = rect; }

        internal override Img Process(Img s)
        {
            var r = s.Like(System.Math.Max(1, rect.Width), System.Math.Max(1, rect.Height));
            for (int y = 0; y < r.H; y++)
                for (int x = 0; x < r.W; x++)
                {
                    int sx = rect.X + x, sy = rect.Y + y;
                    if (sx >= 0 && sy >= 0 && sx < s.W && sy < s.H) Geo.CopyPixel(s, sy * s.W + sx, r, y * r.W + x);
                }
            return r;
        }
    }

    /// <summary>Shifts the content by a vector; the uncovered area gets the fill colour.</summary>
    public class CanvasMove : BaseInPlaceFilter
    {
        readonly IntPoint move; readonly Color fill;
        public CanvasMove(IntPoint movePoint, Color fillColor) { move = movePoint; fill = fillColor; }

        internal override Img Process(Img s)
        {
            var r = s.Like(s.W, s.H);
            r.Fill(fill);
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                {
                    int tx = x + move.X, ty = y + move.Y;
                    if (tx >= 0 && ty >= 0 && tx < s.W && ty < s.H) Geo.CopyPixel(s, y * s.W + x, r, ty * s.W + tx);
                }
            return r;
        }
    }

    /// <summary>Fills a rectangle of the image with a colour.</summary>
    public class CanvasFill : BaseInPlaceFilter
    {
        readonly Rectangle region; readonly Color fill;
        public CanvasFill(Rectangle region, Color fillColor) { this.region = region; fill = fillColor; }

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            var rc = Rectangle.Intersect(region, new Rectangle(0, 0, s.W, s.H));
            for (int y = rc.Top; y < rc.Bottom; y++)
                for (int x = rc.Left; x < rc.Right; x++) r.SetPixel(x, y, fill);
            return r;
        }
    }

    /// <summary>Mirroring: mirrorY swaps left and right, mirrorX swaps top and bottom.</summary>
    public class Mirror : BaseInPlaceFilter
    {
        readonly bool mx, my;
        public Mirror(bool mirrorX, bool mirrorY) { mx = mirrorX; my = mirrorY; }

        internal override Img Process(Img s)
        {
            var r = s.Like(s.W, s.H);
            for (int y = 0; y < s.H; y++)
                for (int x = 0; x < s.W; x++)
                    Geo.CopyPixel(s, (mx ? s.H - 1 - y : y) * s.W + (my ? s.W - 1 - x : x), r, y * s.W + x);
            return r;
        }
    }

    /// <summary>Counter-clockwise rotation in degrees; keepSize false grows the canvas to hold the whole image.</summary>
    public abstract class BaseRotateFilter : BaseFilter
    {
        readonly double angle; readonly bool keepSize;
        internal BaseRotateFilter(double angle, bool keepSize) { this.angle = angle; this.keepSize = keepSize; }

        internal abstract bool Sample(Img s, double x, double y, double[] v);

        internal override Img Process(Img s)
        {
            double a = angle * System.Math.PI / 180, c = System.Math.Cos(a), sn = System.Math.Sin(a);
            int w = s.W, h = s.H;
            if (!keepSize)
            {
                w = (int)System.Math.Round(System.Math.Abs(s.W * c) + System.Math.Abs(s.H * sn));
                h = (int)System.Math.Round(System.Math.Abs(s.W * sn) + System.Math.Abs(s.H * c));
                w = System.Math.Max(1, w); h = System.Math.Max(1, h);
            }
            var r = s.Like(w, h);
            if (r.A != null) for (int i = 0; i < r.A.Length; i++) r.A[i] = 255;   // black opaque fill
            double scx = (s.W - 1) / 2.0, scy = (s.H - 1) / 2.0, cx = (w - 1) / 2.0, cy = (h - 1) / 2.0;
            var v = new double[s.C + 1];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    double ox = x - cx, oy = y - cy;
                    // inverse of a counter-clockwise turn on screen (y grows downwards)
                    double sx = scx + ox * c - oy * sn, sy = scy + ox * sn + oy * c;
                    if (Sample(s, sx, sy, v)) r.Put(y * w + x, v);
                }
            return r;
        }
    }

    public class RotateNearestNeighbor : BaseRotateFilter
    {
        public RotateNearestNeighbor(double angle, bool keepSize) : base(angle, keepSize) { }
        internal override bool Sample(Img s, double x, double y, double[] v) => Geo.Nearest(s, x, y, v);
    }

    public class RotateBilinear : BaseRotateFilter
    {
        public RotateBilinear(double angle, bool keepSize) : base(angle, keepSize) { }
        internal override bool Sample(Img s, double x, double y, double[] v) => s.Bilinear(x, y, v);
    }

    public class RotateBicubic : BaseRotateFilter
    {
        public RotateBicubic(double angle, bool keepSize) : base(angle, keepSize) { }
        internal override bool Sample(Img s, double x, double y, double[] v) => Geo.Bicubic(s, x, y, v);
    }

    /// <summary>Maps the quadrilateral given by four corners (in order) onto a width x height image.</summary>
    public class SimpleQuadrilateralTransformation : BaseFilter
    {
        readonly List<IntPoint> quad; readonly int w, h;
        public SimpleQuadrilateralTransformation(List<IntPoint> sourceQuadrilateral, int newWidth, int newHeight)
        {
            quad = sourceQuadrilateral; w = System.Math.Max(1, newWidth); h = System.Math.Max(1, newHeight);
        }

        internal override Img Process(Img s)
        {
            if (quad == null || quad.Count != 4) throw new ArgumentException("The quadrilateral must have four corners.");
            var r = s.Like(w, h);
            var v = new double[s.C + 1];
            IntPoint p0 = quad[0], p1 = quad[1], p2 = quad[2], p3 = quad[3];
            for (int y = 0; y < h; y++)
            {
                double t = h == 1 ? 0 : (double)y / (h - 1);
                for (int x = 0; x < w; x++)
                {
                    double u = w == 1 ? 0 : (double)x / (w - 1);
                    double sx = (1 - t) * ((1 - u) * p0.X + u * p1.X) + t * ((1 - u) * p3.X + u * p2.X);
                    double sy = (1 - t) * ((1 - u) * p0.Y + u * p1.Y) + t * ((1 - u) * p3.Y + u * p2.Y);
                    if (s.Bilinear(sx, sy, v)) r.Put(y * w + x, v);
                }
            }
            return r;
        }
    }

    /// <summary>Shared settings of the polar transforms.</summary>
    public abstract class BasePolarFilter : BaseFilter
    {
        public bool UseOriginalImageSize { get; set; } = true;
        public Size NewSize { get; set; } = new Size(200, 200);
        /// <summary>Angle (degrees) at which the image's left edge starts, measured clockwise from the top.</summary>
        public double OffsetAngle { get; set; }
        /// <summary>Depth of the ring the image fills, as a fraction of the radius (0..1).</summary>
        public double CirlceDepth { get; set; } = 1.0;
        public bool MapBackwards { get; set; }
        public bool MapFromTop { get; set; } = true;

        internal Size Out(Img s) => UseOriginalImageSize ? new Size(s.W, s.H) : new Size(System.Math.Max(1, NewSize.Width), System.Math.Max(1, NewSize.Height));
        internal double Depth => System.Math.Max(0.0, System.Math.Min(1.0, CirlceDepth));
    }

    /// <summary>Wraps a rectangular image into a disc (x becomes the angle, y the radius).</summary>
    public class TransformToPolar : BasePolarFilter
    {
        public Color FillColor { get; set; } = Color.White;

        internal override Img Process(Img s)
        {
            var size = Out(s);
            var r = s.Like(size.Width, size.Height);
            r.Fill(FillColor);
            var v = new double[s.C + 1];
            double cx = size.Width / 2.0, cy = size.Height / 2.0, maxR = System.Math.Min(cx, cy), d = Depth;
            if (d <= 0) return r;
            for (int y = 0; y < size.Height; y++)
                for (int x = 0; x < size.Width; x++)
                {
                    double dx = x + 0.5 - cx, dy = y + 0.5 - cy, rr = System.Math.Sqrt(dx * dx + dy * dy) / maxR;
                    if (rr > 1 || rr < 1 - d) continue;
                    double a = System.Math.Atan2(dx, -dy) * 180 / System.Math.PI - OffsetAngle;   // clockwise from the top
                    a = ((a % 360) + 360) % 360 / 360;
                    if (MapBackwards) a = 1 - a;
                    double t = (rr - (1 - d)) / d;                                     // 0 inner, 1 outer
                    double sy = (MapFromTop ? 1 - t : t) * s.H - 0.5, sx = a * s.W - 0.5;
                    if (s.Bilinear(sx, sy, v)) r.Put(y * size.Width + x, v);
                }
            return r;
        }
    }

    /// <summary>Unwraps a disc into a rectangular image (the inverse of TransformToPolar).</summary>
    public class TransformFromPolar : BasePolarFilter
    {
        internal override Img Process(Img s)
        {
            var size = Out(s);
            var r = s.Like(size.Width, size.Height);
            var v = new double[s.C + 1];
            double cx = s.W / 2.0, cy = s.H / 2.0, maxR = System.Math.Min(cx, cy), d = Depth;
            for (int y = 0; y < size.Height; y++)
                for (int x = 0; x < size.Width; x++)
                {
                    double a = (x + 0.5) / size.Width;
                    if (MapBackwards) a = 1 - a;
                    a = (a * 360 + OffsetAngle) * System.Math.PI / 180;
                    double t = (y + 0.5) / size.Height;
                    if (MapFromTop) t = 1 - t;
                    double rr = ((1 - d) + t * d) * maxR;
                    double sx = cx + rr * System.Math.Sin(a) - 0.5, sy = cy - rr * System.Math.Cos(a) - 0.5;
                    if (s.Bilinear(sx, sy, v)) r.Put(y * size.Width + x, v);
                }
            return r;
        }
    }

    internal static class Geo
    {
        public static void CopyPixel(Img s, int i, Img r, int j)
        {
            for (int k = 0; k < s.C; k++) r.P[j * s.C + k] = s.P[i * s.C + k];
            if (s.A != null) r.A[j] = s.A[i];
        }

        public static bool Nearest(Img s, double x, double y, double[] v)
        {
            int xi = (int)System.Math.Round(x), yi = (int)System.Math.Round(y);
            if (xi < 0 || yi < 0 || xi >= s.W || yi >= s.H) return false;
            int i = yi * s.W + xi;
            for (int k = 0; k < s.C; k++) v[k] = s.P[i * s.C + k];
            if (s.A != null) v[s.C] = s.A[i];
            return true;
        }

        static double Cubic(double t)
        {
            t = System.Math.Abs(t);
            if (t <= 1) return (1.5 * t - 2.5) * t * t + 1;
            if (t < 2) return ((-0.5 * t + 2.5) * t - 4) * t + 2;
            return 0;
        }

        public static bool Bicubic(Img s, double x, double y, double[] v)
        {
            if (x < -0.5 || y < -0.5 || x > s.W - 0.5 || y > s.H - 0.5) return false;
            int x0 = (int)System.Math.Floor(x), y0 = (int)System.Math.Floor(y);
            Array.Clear(v, 0, v.Length);
            for (int m = -1; m <= 2; m++)
            {
                double wy = Cubic(y - (y0 + m));
                int yy = System.Math.Max(0, System.Math.Min(s.H - 1, y0 + m));
                for (int n = -1; n <= 2; n++)
                {
                    double wgt = wy * Cubic(x - (x0 + n));
                    int i = yy * s.W + System.Math.Max(0, System.Math.Min(s.W - 1, x0 + n));
                    for (int k = 0; k < s.C; k++) v[k] += wgt * s.P[i * s.C + k];
                    if (s.A != null) v[s.C] += wgt * s.A[i];
                }
            }
            return true;
        }
    }
}
