// Plain stand-in of RhinoCommon (the host's geometry library): intersections. Line/plane is exact; curves
// against planes and surfaces are found by sampling and bisection, curves against curves by sampling the
// polylines and refining; breps against planes and surfaces by cutting the brep's triangles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    public enum IntersectionEventType { Point = 1, Overlap = 2 }

    public class IntersectionEvent
    {
        public IntersectionEventType EventType { get; internal set; } = IntersectionEventType.Point;
        public bool IsPoint => EventType == IntersectionEventType.Point;
        public Point3d PointA { get; internal set; }
        public double ParameterA { get; internal set; }
        public double ParameterB { get; internal set; }
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "Intersection at {0} (t={1})", PointA, ParameterA);
    }

    public partial class CurveIntersections : IEnumerable<IntersectionEvent>
    {
        internal readonly List<IntersectionEvent> m_events = new List<IntersectionEvent>();
        public int Count => m_events.Count;
        public IntersectionEvent this[int index] => m_events[index];
        public IEnumerator<IntersectionEvent> GetEnumerator() => m_events.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        internal void AddPoint(Point3d a, double ta, double tb)
        {
            if (m_events.Any(e => Math.Abs(e.ParameterA - ta) < 1e-9 && e.PointA.DistanceTo(a) < 1e-9)) return;
            m_events.Add(new IntersectionEvent { PointA = a, ParameterA = ta, ParameterB = tb });
        }
    }

    public static partial class Intersection
    {
        public static bool LinePlane(Line line, Plane plane, out double lineParameter)
        {
            double d0 = plane.DistanceTo(line.From), d1 = plane.DistanceTo(line.To);
            lineParameter = RhinoMath.UnsetValue;
            if (Math.Abs(d0 - d1) < 1e-15) return false;
            lineParameter = d0 / (d0 - d1); return true;
        }
        private static double[] Dense(Curve c, int per = 32) => c.SampleParams(per).ToArray();
        /// <summary>Sign changes of a function along the curve, refined by bisection.</summary>
        private static List<double> Roots(Curve c, Func<double, double> f, double tol)
        {
            var ts = c.SampleParams(c.PerSpan(32)).ToArray(); var res = new List<double>(); double prev = f(ts[0]);
            if (Math.Abs(prev) <= tol) res.Add(ts[0]);
            for (int i = 1; i < ts.Length; i++)
            {
                double cur = f(ts[i]);
                if (Math.Abs(cur) <= tol) { if (res.Count == 0 || Math.Abs(res[res.Count - 1] - ts[i]) > 1e-12) res.Add(ts[i]); prev = cur; continue; }
                if (prev * cur < 0 && Math.Abs(prev) > tol)
                {
                    double a = ts[i - 1], b = ts[i], fa = prev;
                    for (int k = 0; k < 80; k++) { double m = (a + b) / 2, fm = f(m); if (fa * fm <= 0) b = m; else { a = m; fa = fm; } }
                    res.Add((a + b) / 2);
                }
                prev = cur;
            }
            return res;
        }
        /// <summary>
        /// Only point events come back here, so a curve lying in the plane yields a point at each
        /// sample within the tolerance, rather than the overlap event RhinoCommon reports.
        /// </summary>
        public static CurveIntersections CurvePlane(Curve curve, Plane plane, double tolerance)
        {
            var ci = new CurveIntersections(); if (curve == null) return ci;
            foreach (var t in Roots(curve, x => plane.DistanceTo(curve.PointAt(x)), tolerance * 1e-3))
            {
                var p = curve.PointAt(t); plane.ClosestParameter(p, out double u, out double v);
                ci.AddPoint(p, t, u);
            }
            return ci;
        }
        /// <summary>Curve against surface: sign changes of the distance to the surface along its normal, refined by bisection.</summary>
        public static CurveIntersections CurveSurface(Curve curve, Surface surface, double tolerance, double overlapTolerance)
        {
            var ci = new CurveIntersections(); if (curve == null || surface == null) return ci;
            double tol = Math.Max(tolerance, 1e-9);
            double Signed(double t)
            {
                var p = curve.PointAt(t); surface.ClosestPoint(p, out double u, out double v); var q = surface.PointAt(u, v);
                var d = p - q; double s = d * surface.NormalAt(u, v);
                // off the surface's edge: not a crossing
                return d.Length > Math.Abs(s) + 10 * tol + 1e-6 * d.Length ? (s >= 0 ? 1 : -1) * (d.Length + 1) : s;
            }
            foreach (var t in Roots(curve, Signed, tol))
            {
                var p = curve.PointAt(t); surface.ClosestPoint(p, out double u, out double v); var q = surface.PointAt(u, v);
                if (p.DistanceTo(q) <= Math.Max(tol * 100, 1e-6 * Math.Max(1, new Vector3d(p).Length))) ci.AddPoint(p, t, u);
            }
            return ci;
        }
        /// <summary>Crossings of the two curves' fine polylines, refined by a closest-point walk.</summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            var ci = new CurveIntersections(); if (curveA == null || curveB == null) return ci;
            Cross(curveA, curveB, Math.Max(tolerance, 1e-9), ci, false);
            return ci;
        }
        /// <summary>Self crossings: pairs of non-neighbouring polyline segments that meet.</summary>
        public static CurveIntersections CurveSelf(Curve curve, double tolerance)
        {
            var ci = new CurveIntersections(); if (curve == null) return ci;
            Cross(curve, curve, Math.Max(tolerance, 1e-9), ci, true);
            return ci;
        }
        private static void Cross(Curve a, Curve b, double tol, CurveIntersections ci, bool self)
        {
            var ta = Dense(a, 24); var tb = self ? ta : Dense(b, 24);
            var pa = ta.Select(a.PointAt).ToArray(); var pb = self ? pa : tb.Select(b.PointAt).ToArray();
            bool closed = self && a.IsClosed;
            for (int i = 0; i + 1 < pa.Length; i++)
                for (int j = self ? i + 2 : 0; j + 1 < pb.Length; j++)
                {
                    if (closed && i == 0 && j == pb.Length - 2) continue;
                    if (!SegSeg(pa[i], pa[i + 1], pb[j], pb[j + 1], out double s, out double r, out double dist)) continue;
                    if (dist > Math.Max(tol, 1e-3 * Math.Max(pa[i].DistanceTo(pa[i + 1]), pb[j].DistanceTo(pb[j + 1])))) continue;
                    double x = ta[i] + s * (ta[i + 1] - ta[i]), y = tb[j] + r * (tb[j + 1] - tb[j]);
                    for (int k = 0; k < 20; k++)
                    {
                        a.ClosestPoint(b.PointAt(y), out double nx); if (self && Math.Abs(nx - y) < Math.Abs(x - y) / 2) break; x = nx;
                        b.ClosestPoint(a.PointAt(x), out double ny); if (self && Math.Abs(ny - x) < Math.Abs(x - y) / 2) break; y = ny;
                    }
                    var p = a.PointAt(x); var q = b.PointAt(y);
                    if (p.DistanceTo(q) > Math.Max(tol, 1e-6) * 10) continue;
                    if (self && Math.Abs(x - y) < 1e-9) continue;
                    ci.AddPoint(p, Math.Min(x, self ? y : x), self ? Math.Max(x, y) : y);
                }
        }
        /// <summary>Closest approach of two segments: true when both parameters fall on the segments.</summary>
        private static bool SegSeg(Point3d p0, Point3d p1, Point3d q0, Point3d q1, out double s, out double t, out double dist)
        {
            var u = p1 - p0; var v = q1 - q0; var w = p0 - q0;
            double a = u * u, b = u * v, c = v * v, d = u * w, e = v * w, den = a * c - b * b;
            s = t = 0; dist = double.MaxValue;
            if (den < 1e-24 * a * c || a == 0 || c == 0) return false;
            s = (b * e - c * d) / den; t = (a * e - b * d) / den;
            if (s < -1e-9 || s > 1 + 1e-9 || t < -1e-9 || t > 1 + 1e-9) return false;
            s = RhinoMath.Clamp(s, 0, 1); t = RhinoMath.Clamp(t, 0, 1);
            dist = (p0 + u * s).DistanceTo(q0 + v * t); return true;
        }
        /// <summary>
        /// The tolerance is ignored and intersectionPoints is always empty here, whereas
        /// RhinoCommon can return isolated touch points.
        /// </summary>
        public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionPoints = new Point3d[0];
            intersectionCurves = brep == null ? new Curve[0] : Brep.CreateContourCurves(brep, plane);
            return brep != null;
        }
        /// <summary>Brep against surface: the brep's triangles cut by the surface's triangles, chained.</summary>
        public static bool BrepSurface(Brep brep, Surface surface, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionPoints = new Point3d[0]; intersectionCurves = new Curve[0];
            if (brep == null || surface == null) return false;
            // A planar surface is contoured against its whole infinite plane, so cuts outside the
            // surface's own extent are kept, unlike RhinoCommon, which returns only curves on the
            // surface.
            if (surface.TryGetPlane(out Plane pl, Math.Max(tolerance, 1e-9))) { intersectionCurves = Brep.CreateContourCurves(brep, pl); return true; }
            var va = new List<Point3d>(); var ta = new List<int[]>(); brep.Tessellate(va, ta, 16);
            var vb = new List<Point3d>(); var tb = new List<int[]>(); Brep.CreateFromSurface(surface).Tessellate(vb, tb, 16);
            var segs = new List<Curve>();
            foreach (var x in ta)
            {
                var pl2 = new Plane(va[x[0]], va[x[1]], va[x[2]]); if (!pl2.IsValid) continue;
                foreach (var y in tb)
                {
                    var cut = Brep.SectionMesh(vb, new List<int[]> { y }, pl2, 1e-12);
                    foreach (var c in cut)
                    {
                        // keep the part of the cut that lies inside the first triangle
                        var mid = c.PointAt(c.Domain.Mid);
                        if (GeoMath.InsidePolygon(new[] { va[x[0]], va[x[1]], va[x[2]] }, pl2, mid)) segs.Add(c);
                    }
                }
            }
            intersectionCurves = Curve.JoinCurves(segs, Math.Max(tolerance, 1e-6) * 10, false);
            return true;
        }
    }
}
