// Replacement of the Potrace tracing class: settings, binarisation, tracing by the native libpotrace
// (Debian libpotrace0, `libpotrace.so.0`), and the traced curves as lists, GDI+ bitmap or SVG text.
// Coordinates are image pixels, x to the right and y down; pixel (x, y) covers [x, x+1] x [y, y+1].
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Rhino.Geometry;

public static class Potrace
{
    /// <summary>Paths enclosing this many pixels or fewer are dropped (speckles).</summary>
    public static int turdsize = 2;
    /// <summary>Corner threshold: 0 gives a polygon, larger values give smoother curves (4/3 and up: no corners).</summary>
    public static double alphamax = 1.0;
    /// <summary>Joins neighbouring Bezier segments when this is on.</summary>
    public static bool curveoptimizing = true;
    /// <summary>Error allowed when joining segments.</summary>
    public static double opttolerance = 0.2;

    public enum CurveKind { Line, Bezier }

    /// <summary>A point of a traced curve, in pixels.</summary>
    public struct dPoint
    {
        public double X, Y;
        public dPoint(double x, double y) { X = x; Y = y; }
        public Point3d ToPoint3d() => new Point3d(X, Y, 0);
    }

    /// <summary>One segment of a closed traced path: a line A-B, or a cubic Bezier A, ControlPointA, ControlPointB, B.</summary>
    public struct Curve
    {
        public CurveKind Kind;
        public dPoint A, ControlPointA, ControlPointB, B;
        public Curve(CurveKind kind, dPoint a, dPoint ca, dPoint cb, dPoint b) { Kind = kind; A = a; ControlPointA = ca; ControlPointB = cb; B = b; }
    }

    /// <summary>Foreground map [x, y] of a bitmap: true where the brightness (over white) is below the threshold.</summary>
    public static bool[,] BitMapToBinary(Bitmap bmp, int threshold)
    {
        int w = bmp.Width, h = bmp.Height;
        var result = new bool[w, h];
        var data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        try
        {
            var row = new byte[4 * w];
            for (int y = 0; y < h; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                for (int x = 0; x < w; x++)
                {
                    double a = row[4 * x + 3] / 255.0;
                    double lum = 0.114 * row[4 * x] + 0.587 * row[4 * x + 1] + 0.299 * row[4 * x + 2];
                    result[x, y] = lum * a + 255 * (1 - a) < threshold;
                }
            }
        }
        finally { bmp.UnlockBits(data); }
        return result;
    }

    /// <summary>
    /// Traces the map with the current settings. Adds one ArrayList per filled region: its outer path first,
    /// then its holes, each path as a Curve[]; islands inside holes follow as regions of their own.
    /// </summary>
    public static void potrace_trace(bool[,] bm, ArrayList listOfCurveArrays)
    {
        if (IntPtr.Size != 8) throw new PlatformNotSupportedException("The libpotrace wrapper packs 64-bit words.");
        int w = bm.GetLength(0), h = bm.GetLength(1), dy = (w + 63) / 64;
        var words = new long[Math.Max(1, dy * h)];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                if (bm[x, y]) words[y * dy + x / 64] |= (long)(1UL << (63 - x % 64)); // leftmost pixel = most significant bit
        IntPtr map = Marshal.AllocHGlobal(8 * words.Length), param = IntPtr.Zero, state = IntPtr.Zero;
        try
        {
            Marshal.Copy(words, 0, map, words.Length);
            param = potrace_param_default();
            if (param == IntPtr.Zero) throw new OutOfMemoryException("potrace_param_default failed.");
            var p = Marshal.PtrToStructure<Param>(param);
            p.turdsize = turdsize; p.alphamax = alphamax; p.opticurve = curveoptimizing ? 1 : 0; p.opttolerance = opttolerance;
            Marshal.StructureToPtr(p, param, false);
            var bitmap = new NativeBitmap { w = w, h = h, dy = dy, map = map };
            state = potrace_trace(param, ref bitmap);
            if (state == IntPtr.Zero) throw new InvalidOperationException("potrace_trace failed (error " + Marshal.GetLastWin32Error() + ").");
            var st = Marshal.PtrToStructure<State>(state);
            if (st.status != 0) throw new InvalidOperationException("potrace_trace did not complete.");
            for (IntPtr q = st.plist; q != IntPtr.Zero; q = Marshal.PtrToStructure<NativePath>(q).sibling) AddRegion(q, listOfCurveArrays);
        }
        finally
        {
            if (state != IntPtr.Zero) potrace_state_free(state);
            if (param != IntPtr.Zero) potrace_param_free(param);
            Marshal.FreeHGlobal(map);
        }
    }

    // A region: the path, then its children (holes); the children's children start regions of their own.
    static void AddRegion(IntPtr path, ArrayList list)
    {
        var p = Marshal.PtrToStructure<NativePath>(path);
        var region = new ArrayList { Segments(p) };
        list.Add(region);
        for (IntPtr c = p.childlist; c != IntPtr.Zero; )
        {
            var hole = Marshal.PtrToStructure<NativePath>(c);
            region.Add(Segments(hole));
            for (IntPtr g = hole.childlist; g != IntPtr.Zero; g = Marshal.PtrToStructure<NativePath>(g).sibling) AddRegion(g, list);
            c = hole.sibling;
        }
    }

    // potrace_curve_t: segment i runs from the end point of segment i-1 to c[i][2]; a corner is two lines through c[i][1].
    static Curve[] Segments(NativePath p)
    {
        int n = p.n;
        var tags = new int[n];
        var c = new double[n * 6];
        if (n > 0) { Marshal.Copy(p.tag, tags, 0, n); Marshal.Copy(p.c, c, 0, n * 6); }
        dPoint P(int i, int k) => new dPoint(c[i * 6 + 2 * k], c[i * 6 + 2 * k + 1]);
        var list = new System.Collections.Generic.List<Curve>();
        for (int i = 0; i < n; i++)
        {
            dPoint a = P((i + n - 1) % n, 2), b = P(i, 2);
            if (tags[i] == 1) list.Add(new Curve(CurveKind.Bezier, a, P(i, 0), P(i, 1), b)); // POTRACE_CURVETO
            else
            {
                dPoint v = P(i, 1);
                list.Add(new Curve(CurveKind.Line, a, a, v, v));
                list.Add(new Curve(CurveKind.Line, v, v, b, b));
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// The traced regions filled black on white (even-odd, pixel centres) in a width x height 32bppArgb bitmap.
    /// Filled by scanlines here: libgdiplus' FillPath also strokes the outline, one pixel too wide.
    /// </summary>
    public static Bitmap ExportCurve2GDIPlus(ArrayList paths, int width, int height)
    {
        var edges = new System.Collections.Generic.List<(double x0, double y0, double x1, double y1)>();
        foreach (ArrayList region in paths)
            foreach (Curve[] curves in region)
                foreach (var s in curves)
                {
                    if (s.Kind == CurveKind.Line) { edges.Add((s.A.X, s.A.Y, s.B.X, s.B.Y)); continue; }
                    double len = Dist(s.A, s.ControlPointA) + Dist(s.ControlPointA, s.ControlPointB) + Dist(s.ControlPointB, s.B);
                    int n = Math.Max(4, Math.Min(64, (int)Math.Ceiling(len)));
                    dPoint prev = s.A;
                    for (int i = 1; i <= n; i++)
                    {
                        double t = (double)i / n, u = 1 - t;
                        double bx = u * u * u * s.A.X + 3 * u * u * t * s.ControlPointA.X + 3 * u * t * t * s.ControlPointB.X + t * t * t * s.B.X;
                        double by = u * u * u * s.A.Y + 3 * u * u * t * s.ControlPointA.Y + 3 * u * t * t * s.ControlPointB.Y + t * t * t * s.B.Y;
                        edges.Add((prev.X, prev.Y, bx, by));
                        prev = new dPoint(bx, by);
                    }
                }
        // Crossings of each edge with the rows' centre lines, then even-odd spans per row.
        var rows = new System.Collections.Generic.List<double>[height];
        foreach (var e in edges)
        {
            double lo = Math.Min(e.y0, e.y1), hi = Math.Max(e.y0, e.y1);
            for (int y = Math.Max(0, (int)Math.Ceiling(lo - 0.5)); y < height && y + 0.5 < hi; y++)
                (rows[y] ?? (rows[y] = new System.Collections.Generic.List<double>())).Add(e.x0 + (y + 0.5 - e.y0) * (e.x1 - e.x0) / (e.y1 - e.y0));
        }
        var px = new int[width * height];
        for (int i = 0; i < px.Length; i++) px[i] = -1; // white
        for (int y = 0; y < height; y++)
        {
            var xs = rows[y];
            if (xs == null) continue;
            xs.Sort();
            for (int k = 0; k + 1 < xs.Count; k += 2)
                for (int x = Math.Max(0, (int)Math.Ceiling(xs[k] - 0.5)), x1 = Math.Min(width, (int)Math.Ceiling(xs[k + 1] - 0.5)); x < x1; x++)
                    px[y * width + x] = unchecked((int)0xFF000000); // black
        }
        var bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        var data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        for (int y = 0; y < height; y++) Marshal.Copy(px, y * width, data.Scan0 + y * data.Stride, width);
        bmp.UnlockBits(data);
        return bmp;
    }

    /// <summary>SVG text of the traced regions: one black even-odd path per region on a width x height canvas.</summary>
    public static string ExportCurve2SVG(ArrayList paths, int width, int height)
    {
        var sb = new StringBuilder();
        sb.AppendFormat(CultureInfo.InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {0} {1}\">\n", width, height);
        foreach (ArrayList region in paths)
        {
            sb.Append("<path fill=\"black\" fill-rule=\"evenodd\" d=\"");
            foreach (Curve[] curves in region)
            {
                if (curves.Length == 0) continue;
                sb.Append('M').Append(S(curves[0].A));
                foreach (var s in curves)
                    if (s.Kind == CurveKind.Bezier) sb.Append(" C").Append(S(s.ControlPointA)).Append(' ').Append(S(s.ControlPointB)).Append(' ').Append(S(s.B));
                    else sb.Append(" L").Append(S(s.B));
                sb.Append(" Z ");
            }
            sb.Append("\"/>\n");
        }
        return sb.Append("</svg>\n").ToString();
    }

    static double Dist(dPoint a, dPoint b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    static string S(dPoint p) => p.X.ToString("0.###", CultureInfo.InvariantCulture) + "," + p.Y.ToString("0.###", CultureInfo.InvariantCulture);

    // potracelib.h (1.16) structures, x86-64 layout.
    [StructLayout(LayoutKind.Sequential)]
    struct Param { public int turdsize, turnpolicy; public double alphamax; public int opticurve; public double opttolerance; public IntPtr callback, data; public double min, max, epsilon; }
    [StructLayout(LayoutKind.Sequential)]
    struct NativeBitmap { public int w, h, dy; public IntPtr map; }
    [StructLayout(LayoutKind.Sequential)]
    struct State { public int status; public IntPtr plist, priv; }
    [StructLayout(LayoutKind.Sequential)]
    struct NativePath { public int area, sign, n; public IntPtr tag, c, next, childlist, sibling, priv; }

    const string Lib = "libpotrace.so.0";
    [DllImport(Lib)] static extern IntPtr potrace_param_default();
    [DllImport(Lib)] static extern void potrace_param_free(IntPtr p);
    [DllImport(Lib, SetLastError = true)] static extern IntPtr potrace_trace(IntPtr param, ref NativeBitmap bm);
    [DllImport(Lib)] static extern void potrace_state_free(IntPtr st);
}
