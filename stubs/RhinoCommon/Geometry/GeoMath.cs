// Plain stand-in of RhinoCommon (the host's geometry library): small numeric helpers of the stand-in
// (integration, linear solves, polygon tests) shared by curves, surfaces, meshes and breps.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    internal static class GeoMath
    {
        // 5-point Gauss-Legendre on [-1, 1]
        internal static readonly double[] GaussX = { -0.9061798459386640, -0.5384693101056831, 0, 0.5384693101056831, 0.9061798459386640 };
        internal static readonly double[] GaussW = { 0.2369268850561891, 0.4786286704993665, 0.5688888888888889, 0.4786286704993665, 0.2369268850561891 };

        /// <summary>Solves A x = b for several right-hand sides (Gauss elimination with partial pivoting).</summary>
        internal static bool Solve(double[,] a, double[][] b)
        {
            int n = a.GetLength(0), m = b.Length;
            for (int c = 0; c < n; c++)
            {
                int piv = c; for (int r = c + 1; r < n; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[piv, c])) piv = r;
                if (Math.Abs(a[piv, c]) < 1e-14) return false;
                if (piv != c)
                {
                    for (int j = 0; j < n; j++) { var t = a[c, j]; a[c, j] = a[piv, j]; a[piv, j] = t; }
                    for (int k = 0; k < m; k++) { var t = b[k][c]; b[k][c] = b[k][piv]; b[k][piv] = t; }
                }
                for (int r = c + 1; r < n; r++)
                {
                    double f = a[r, c] / a[c, c]; if (f == 0) continue;
                    for (int j = c; j < n; j++) a[r, j] -= f * a[c, j];
                    for (int k = 0; k < m; k++) b[k][r] -= f * b[k][c];
                }
            }
            for (int k = 0; k < m; k++)
                for (int r = n - 1; r >= 0; r--)
                {
                    double s = b[k][r]; for (int j = r + 1; j < n; j++) s -= a[r, j] * b[k][j];
                    b[k][r] = s / a[r, r];
                }
            return true;
        }

        /// <summary>Solves for points: A X = B where X and B are point lists.</summary>
        internal static Point3d[] SolvePoints(double[,] a, IList<Point3d> rhs)
        {
            int n = rhs.Count; var b = new double[3][];
            for (int k = 0; k < 3; k++) { b[k] = new double[n]; for (int i = 0; i < n; i++) b[k][i] = rhs[i][k]; }
            if (!Solve(a, b)) return null;
            var res = new Point3d[n]; for (int i = 0; i < n; i++) res[i] = new Point3d(b[0][i], b[1][i], b[2][i]);
            return res;
        }

        /// <summary>Signed area of a polygon seen in a plane (counter-clockwise positive).</summary>
        internal static double SignedArea(IList<Point3d> poly, Plane plane)
        {
            double a = 0; int n = poly.Count;
            for (int i = 0; i < n; i++)
            {
                plane.ClosestParameter(poly[i], out double x0, out double y0);
                plane.ClosestParameter(poly[(i + 1) % n], out double x1, out double y1);
                a += x0 * y1 - x1 * y0;
            }
            return a / 2;
        }

        /// <summary>The area vector of a closed 3D polygon (its length is the area for planar polygons).</summary>
        internal static Vector3d AreaVector(IList<Point3d> poly)
        {
            var v = new Vector3d(); int n = poly.Count; if (n == 0) return v;
            var o = poly[0];
            for (int i = 1; i + 1 < n; i++) v += Vector3d.CrossProduct(poly[i] - o, poly[i + 1] - o);
            return v * 0.5;
        }

        /// <summary>Winding test of a point against a polygon in plane coordinates.</summary>
        internal static bool InsidePolygon(IList<Point3d> poly, Plane plane, Point3d p)
        {
            plane.ClosestParameter(p, out double px, out double py);
            bool inside = false; int n = poly.Count;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                plane.ClosestParameter(poly[i], out double xi, out double yi);
                plane.ClosestParameter(poly[j], out double xj, out double yj);
                if ((yi > py) != (yj > py) && px < (xj - xi) * (py - yi) / (yj - yi) + xi) inside = !inside;
            }
            return inside;
        }

        /// <summary>Ear-clipping triangulation of a simple polygon (indices into poly), seen in the plane.</summary>
        internal static List<int[]> Triangulate(IList<Point3d> poly, Plane plane)
        {
            var tris = new List<int[]>(); int n = poly.Count; if (n < 3) return tris;
            var x = new double[n]; var y = new double[n];
            for (int i = 0; i < n; i++) plane.ClosestParameter(poly[i], out x[i], out y[i]);
            var idx = new List<int>(); for (int i = 0; i < n; i++) idx.Add(i);
            double area = 0; for (int i = 0; i < n; i++) { int j = (i + 1) % n; area += x[i] * y[j] - x[j] * y[i]; }
            if (area < 0) idx.Reverse();
            int guard = 0;
            while (idx.Count > 3 && guard++ < 10 * n)
            {
                bool clipped = false;
                for (int k = 0; k < idx.Count; k++)
                {
                    int a = idx[(k + idx.Count - 1) % idx.Count], b = idx[k], c = idx[(k + 1) % idx.Count];
                    double cross = (x[b] - x[a]) * (y[c] - y[a]) - (y[b] - y[a]) * (x[c] - x[a]);
                    if (cross <= 1e-14) continue;
                    bool empty = true;
                    foreach (int q in idx)
                    {
                        if (q == a || q == b || q == c) continue;
                        if ((x[q] == x[a] && y[q] == y[a]) || (x[q] == x[b] && y[q] == y[b]) || (x[q] == x[c] && y[q] == y[c])) continue;
                        if (InTri(x[q], y[q], x[a], y[a], x[b], y[b], x[c], y[c])) { empty = false; break; }
                    }
                    if (!empty) continue;
                    tris.Add(new[] { a, b, c }); idx.RemoveAt(k); clipped = true; break;
                }
                if (!clipped) break;
            }
            if (idx.Count == 3) tris.Add(new[] { idx[0], idx[1], idx[2] });
            else for (int k = 1; k + 1 < idx.Count; k++) tris.Add(new[] { idx[0], idx[k], idx[k + 1] });
            return tris;
        }
        private static bool InTri(double px, double py, double ax, double ay, double bx, double by, double cx, double cy)
        {
            double d1 = (px - bx) * (ay - by) - (ax - bx) * (py - by);
            double d2 = (px - cx) * (by - cy) - (bx - cx) * (py - cy);
            double d3 = (px - ax) * (cy - ay) - (cx - ax) * (py - ay);
            // strictly inside or on an edge (points on the ear's diagonal block it)
            return (d1 >= 0 && d2 >= 0 && d3 >= 0) || (d1 <= 0 && d2 <= 0 && d3 <= 0);
        }

        /// <summary>Golden-section minimum of f on [a, b].</summary>
        internal static double Minimize(Func<double, double> f, double a, double b, int iterations = 60)
        {
            const double g = 0.6180339887498949;
            double c = b - g * (b - a), d = a + g * (b - a), fc = f(c), fd = f(d);
            for (int i = 0; i < iterations; i++)
            {
                if (fc < fd) { b = d; d = c; fd = fc; c = b - g * (b - a); fc = f(c); }
                else { a = c; c = d; fc = fd; d = a + g * (b - a); fd = f(d); }
            }
            return (a + b) / 2;
        }
    }
}
