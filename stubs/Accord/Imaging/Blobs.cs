// Replacement of Accord.NET: blob counting (Accord.Imaging), pointed flood fill, corner and rectangle markers
// (Accord.Imaging.Filters) and the SUSAN corner detector (Accord.Imaging).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Accord.Imaging.Filters;

namespace Accord.Imaging
{
    /// <summary>One object found by BlobCounter.</summary>
    public class Blob
    {
        /// <summary>
        /// ID and Rectangle are internal here, so only this assembly can read them, while Accord
        /// exposes both as public. Accord's Blob also carries Area, Fullness and colour mean and
        /// deviation, which this stub never computes.
        /// </summary>
        internal int ID;
        internal Rectangle Rectangle;
        public FloatPoint CenterOfGravity { get; internal set; }
    }

    /// <summary>Finds objects: 8-connected groups of pixels that are not black.</summary>
    public class BlobCounter
    {
        /// <summary>
        /// This stub filters only by minimum size. Accord's BlobCounter also has MaxWidth,
        /// MaxHeight and CoupledSizeFiltering, none of which exist here.
        /// </summary>
        public bool FilterBlobs { get; set; }
        public int MinWidth { get; set; } = 1;
        public int MinHeight { get; set; } = 1;

        int[] labels; int width;
        readonly List<Blob> blobs = new List<Blob>();

        public void ProcessImage(Bitmap image) => Process(Img.Read(image));
        public void ProcessImage(BitmapData imageData) => Process(Img.Read(imageData));

        void Process(Img s)
        {
            width = s.W;
            // The background test is fixed at pure black here, whereas Accord takes it from the
            // BackgroundThreshold property, whose default is also black.
            labels = Components.Label(Components.NonBlack(s), s.W, s.H, true, out var boxes);
            var sx = new double[boxes.Count + 1]; var sy = new double[boxes.Count + 1]; var n = new int[boxes.Count + 1];
            for (int i = 0; i < labels.Length; i++)
            {
                int l = labels[i];
                if (l == 0) continue;
                sx[l] += i % width; sy[l] += i / width; n[l]++;
            }
            var keep = new int[boxes.Count + 1];
            blobs.Clear();
            for (int l = 1; l <= boxes.Count; l++)
            {
                var b = boxes[l - 1];
                var rect = new Rectangle(b[0], b[1], b[2] - b[0] + 1, b[3] - b[1] + 1);
                if (FilterBlobs && (rect.Width < MinWidth || rect.Height < MinHeight)) continue;
                var blob = new Blob { ID = blobs.Count + 1, Rectangle = rect, CenterOfGravity = new FloatPoint((float)(sx[l] / n[l]), (float)(sy[l] / n[l])) };
                blobs.Add(blob);
                keep[l] = blob.ID;
            }
            for (int i = 0; i < labels.Length; i++) labels[i] = keep[labels[i]];
        }

        public Blob[] GetObjectsInformation() => blobs.ToArray();

        /// <summary>Edge points of a blob: the left- and rightmost pixel of each row and the top- and
        /// bottommost pixel of each column.</summary>
        public List<IntPoint> GetBlobsEdgePoints(Blob blob)
        {
            var set = new HashSet<long>();
            var pts = new List<IntPoint>();
            void AddPt(int x, int y) { if (set.Add((long)y * width + x)) pts.Add(new IntPoint(x, y)); }
            var r = blob.Rectangle;
            for (int y = r.Top; y < r.Bottom; y++)
            {
                int first = -1, last = -1;
                for (int x = r.Left; x < r.Right; x++)
                    if (labels[y * width + x] == blob.ID) { if (first < 0) first = x; last = x; }
                if (first >= 0) { AddPt(first, y); AddPt(last, y); }
            }
            for (int x = r.Left; x < r.Right; x++)
            {
                int first = -1, last = -1;
                for (int y = r.Top; y < r.Bottom; y++)
                    if (labels[y * width + x] == blob.ID) { if (first < 0) first = y; last = y; }
                if (first >= 0) { AddPt(x, first); AddPt(x, last); }
            }
            return pts;
        }
    }

    /// <summary>A corner detector.</summary>
    public interface ICornersDetector
    {
        List<IntPoint> ProcessImage(Bitmap image);
    }

    /// <summary>SUSAN corners: pixels whose similar-brightness area (USAN) inside a radius-3.4 disc is below the
    /// geometrical threshold, with its centroid away from the nucleus; local maxima of the response are kept.</summary>
    public class SusanCornersDetector : ICornersDetector
    {
        public int DifferenceThreshold { get; set; } = 25;
        public int GeometricalThreshold { get; set; } = 18;

        public List<IntPoint> ProcessImage(Bitmap image)
        {
            var s = Img.Read(image);
            int w = s.W, h = s.H;
            var g = s.GrayPlane();
            var offs = new List<Point>();
            for (int dy = -3; dy <= 3; dy++)
                for (int dx = -3; dx <= 3; dx++)
                    if (dx * dx + dy * dy <= 11.6) offs.Add(new Point(dx, dy));   // the 37-pixel disc
            var resp = new int[w * h];
            for (int y = 3; y < h - 3; y++)
                for (int x = 3; x < w - 3; x++)
                {
                    int c = g[y * w + x], n = 0, cx = 0, cy = 0;
                    foreach (var o in offs)
                        if (System.Math.Abs(g[(y + o.Y) * w + x + o.X] - c) <= DifferenceThreshold) { n++; cx += o.X; cy += o.Y; }
                    if (n >= GeometricalThreshold) continue;
                    double dist2 = ((double)cx * cx + (double)cy * cy) / ((double)n * n);
                    if (dist2 < 1) continue;
                    resp[y * w + x] = GeometricalThreshold - n;
                }
            var corners = new List<IntPoint>();
            for (int y = 3; y < h - 3; y++)
                for (int x = 3; x < w - 3; x++)
                {
                    int v = resp[y * w + x];
                    if (v == 0) continue;
                    bool max = true;
                    for (int dy = -2; dy <= 2 && max; dy++)
                        for (int dx = -2; dx <= 2; dx++)
                        {
                            int q = resp[(y + dy) * w + x + dx];
                            if (q > v || q == v && (dy < 0 || dy == 0 && dx < 0)) { max = false; break; }
                        }
                    if (max) corners.Add(new IntPoint(x, y));
                }
            return corners;
        }
    }
}

namespace Accord.Imaging.Filters
{
    /// <summary>Runs a corner detector and paints the found corners in a colour.</summary>
    public class CornersMarker : BaseInPlaceFilter
    {
        readonly ICornersDetector detector; readonly Color color;
        public CornersMarker(ICornersDetector detector, Color markerColor) { this.detector = detector; color = markerColor; }

        internal override Img Process(Img s)
        {
            var corners = detector.ProcessImage(s.ToBitmap(s.C == 1 ? PixelFormat.Format8bppIndexed : PixelFormat.Format32bppArgb));
            var r = s.Copy();
            foreach (var p in corners) r.SetPixel(p.X, p.Y, color);
            return r;
        }
    }

    /// <summary>Draws one-pixel rectangle outlines in a colour.</summary>
    public class RectanglesMarker : BaseInPlaceFilter
    {
        readonly IEnumerable<Rectangle> rects; readonly Color color;
        public RectanglesMarker(IEnumerable<Rectangle> rectangles, Color markerColor) { rects = rectangles ?? new Rectangle[0]; color = markerColor; }

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            foreach (var rc in rects)
            {
                for (int x = rc.Left; x < rc.Right; x++) { r.SetPixel(x, rc.Top, color); r.SetPixel(x, rc.Bottom - 1, color); }
                for (int y = rc.Top; y < rc.Bottom; y++) { r.SetPixel(rc.Left, y, color); r.SetPixel(rc.Right - 1, y, color); }
            }
            return r;
        }
    }

    /// <summary>4-connected flood fill from a starting point over pixels within Tolerance (per channel) of the
    /// starting pixel's colour. A starting point outside the image does nothing.</summary>
    public class PointedColorFloodFill : BaseInPlaceFilter
    {
        public Color Tolerance { get; set; } = Color.FromArgb(0, 0, 0);
        public Color FillColor { get; set; }
        public IntPoint StartingPoint { get; set; }
        public PointedColorFloodFill(Color fillColor) { FillColor = fillColor; }

        internal override Img Process(Img s)
        {
            var r = s.Copy();
            int x0 = StartingPoint.X, y0 = StartingPoint.Y, C = s.C;
            if (x0 < 0 || y0 < 0 || x0 >= s.W || y0 >= s.H) return r;
            var tol = C == 1 ? new int[] { Tolerance.R } : new int[] { Tolerance.R, Tolerance.G, Tolerance.B };
            var seed = new int[C];
            for (int k = 0; k < C; k++) seed[k] = s.P[(y0 * s.W + x0) * C + k];
            var done = new bool[s.W * s.H];
            var stack = new Stack<int>();
            stack.Push(y0 * s.W + x0); done[y0 * s.W + x0] = true;
            var fill = r.ColorBytes(FillColor);
            while (stack.Count > 0)
            {
                int p = stack.Pop(), x = p % s.W, y = p / s.W;
                for (int k = 0; k < C; k++) r.P[p * C + k] = fill[k];
                if (r.A != null) r.A[p] = FillColor.A;
                for (int d = 0; d < 4; d++)
                {
                    int nx = x + (d == 0 ? 1 : d == 1 ? -1 : 0), ny = y + (d == 2 ? 1 : d == 3 ? -1 : 0);
                    if (nx < 0 || ny < 0 || nx >= s.W || ny >= s.H) continue;
                    int q = ny * s.W + nx;
                    if (done[q]) continue;
                    bool near = true;
                    for (int k = 0; k < C && near; k++) near = System.Math.Abs(s.P[q * C + k] - seed[k]) <= tol[k];
                    if (near) { done[q] = true; stack.Push(q); }
                }
            }
            return r;
        }
    }
}
