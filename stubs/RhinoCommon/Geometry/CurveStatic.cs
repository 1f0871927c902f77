// Plain stand-in of RhinoCommon (the host's geometry library): the curve functions that make new curves
// (joins, interpolation, fillets, pulling and projecting onto breps, text outlines).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Rhino.Geometry
{
    public abstract partial class Curve
    {
        /// <summary>Chains curves whose ends meet within the tolerance into poly curves (reversing pieces unless asked not to).</summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves) => JoinCurves(inputCurves, 0, false);
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance) => JoinCurves(inputCurves, joinTolerance, false);
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance, bool preserveDirection)
        {
            var left = inputCurves.Where(c => c != null).Select(c => c.DuplicateCurve()).ToList();
            double tol = joinTolerance > 0 ? joinTolerance : 2.1 * (RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 0.001);
            var res = new List<Curve>();
            while (left.Count > 0)
            {
                var chain = new List<Curve> { left[0] }; left.RemoveAt(0);
                bool grown = true;
                while (grown && !(chain.Count > 1 && chain[0].PointAtStart.DistanceTo(chain[chain.Count - 1].PointAtEnd) <= tol) && !chain[0].IsClosed)
                {
                    grown = false;
                    var end = chain[chain.Count - 1].PointAtEnd; var start = chain[0].PointAtStart;
                    for (int i = 0; i < left.Count && !grown; i++)
                    {
                        var c = left[i]; if (c.IsClosed) continue;
                        if (c.PointAtStart.DistanceTo(end) <= tol) { chain.Add(c); grown = true; }
                        else if (!preserveDirection && c.PointAtEnd.DistanceTo(end) <= tol) { c.Reverse(); chain.Add(c); grown = true; }
                        else if (c.PointAtEnd.DistanceTo(start) <= tol) { chain.Insert(0, c); grown = true; }
                        else if (!preserveDirection && c.PointAtStart.DistanceTo(start) <= tol) { c.Reverse(); chain.Insert(0, c); grown = true; }
                        if (grown) left.RemoveAt(i);
                    }
                }
                if (chain.Count == 1) { res.Add(chain[0]); continue; }
                var pc = new PolyCurve(); foreach (var c in chain) pc.Append(c);
                res.Add(pc);
            }
            return res.ToArray();
        }
        /// <summary>Pieces of a curve between its kinks.</summary>
        internal static List<Curve> SplitAtKinks(Curve c)
        {
            if (c is PolyCurve pc) return pc.Explode().SelectMany(SplitAtKinks).ToList();
            var b = c.Breaks(); var d = c.Domain; var cuts = new List<double>();
            for (int i = 1; i + 1 < b.Length; i++)
            {
                double h = 1e-7 * d.Length; var t0 = c.Deriv(b[i] - h); var t1 = c.Deriv(b[i] + h);
                if (Vector3d.VectorAngle(t0, t1) > 1e-3) cuts.Add(b[i]);
            }
            if (cuts.Count == 0) return new List<Curve> { c };
            var res = new List<Curve>(); var bounds = new List<double> { d.T0 }; bounds.AddRange(cuts); bounds.Add(d.T1);
            for (int i = 0; i + 1 < bounds.Count; i++) res.Add(c.TrimCore(bounds[i], bounds[i + 1]));
            return res;
        }
        public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree)
        {
            var pts = points.ToList();
            if (pts.Count == 2 || degree == 1) return new PolylineCurve(pts);
            return NurbsCurve.Interpolate(pts, degree);
        }
        /// <summary>A periodic curve through the control points of a closed curve's NURBS form.</summary>
        public static Curve CreatePeriodicCurve(Curve curve, bool smooth)
        {
            if (curve == null || !curve.IsClosed) return null;
            var n = curve.ToNurbsCurve().Clamped(); var pts = n.m_p.ToList();
            if (smooth) return NurbsCurve.Create(true, Math.Max(2, n.m_deg), pts);
            return NurbsCurve.Create(true, n.m_deg, pts);
        }
        /// <summary>Rounds the corners of a polyline-like curve with arcs of the radius; curves with no corners come back as they are.</summary>
        public static Curve CreateFilletCornersCurve(Curve curve, double radius, double tolerance, double angleTolerance)
        {
            if (curve == null) return null;
            // The tolerance argument is never used here, so corners are rounded with exact arcs
            // and straight joins; RhinoCommon uses that tolerance when building the fillets.
            if (!curve.TryGetPolyline(out Polyline pl) || pl.Count < 3 || radius <= 0) return curve.DuplicateCurve();
            bool closed = pl.IsClosed; var p = pl.ToList(); if (closed) p.RemoveAt(p.Count - 1);
            int n = p.Count; var res = new PolyCurve(); var pieces = new List<Curve>();
            var enter = new Point3d[n]; var leave = new Point3d[n]; var arcs = new Curve[n];
            for (int i = 0; i < n; i++)
            {
                enter[i] = leave[i] = p[i];
                if (!closed && (i == 0 || i == n - 1)) continue;
                var a = p[(i - 1 + n) % n]; var c = p[(i + 1) % n]; var va = a - p[i]; var vc = c - p[i];
                double la = va.Length, lc = vc.Length; if (la <= 0 || lc <= 0) continue;
                va.Unitize(); vc.Unitize(); double ang = Vector3d.VectorAngle(va, vc);
                if (ang > Math.PI - angleTolerance || ang < 1e-9) continue;
                double d = radius / Math.Tan(ang / 2); d = Math.Min(d, Math.Min(la, lc) / 2);
                enter[i] = p[i] + va * d; leave[i] = p[i] + vc * d;
                var arc = new Arc(enter[i], -va, leave[i]); if (arc.IsValid) arcs[i] = new ArcCurve(arc);
            }
            for (int i = 0; i < n; i++)
            {
                if (!closed && i == n - 1) break;
                int j = (i + 1) % n;
                if (arcs[i] != null) res.Append(arcs[i]);
                if (leave[i].DistanceTo(enter[j]) > 1e-12) res.Append(new Line(leave[i], enter[j]));
            }
            return res;
        }
        /// <summary>Pulls the curve onto the face: closest surface points of samples, interpolated.</summary>
        public static Curve[] PullToBrepFace(Curve curve, BrepFace face, double tolerance)
        {
            if (curve == null || face == null) return new Curve[0];
            // The tolerance argument is ignored: the curve is sampled and the closest face points
            // are fitted with a cubic interpolation, so the result only approximates the face;
            // RhinoCommon pulls the curve onto the face within the given tolerance.
            var pts = curve.Samples(16).Select(p => { face.ClosestPoint(p, out double u, out double v); return face.PointAt(u, v); }).ToList();
            if (curve.IsClosed) pts[pts.Count - 1] = pts[0];
            return new Curve[] { NurbsCurve.Interpolate(pts, 3) };
        }
        /// <summary>Projects the curve along the direction onto the brep's faces (ray-surface hits of samples within the
        /// face): each run of consecutive hits on a face becomes its own interpolated curve.</summary>
        public static Curve[] ProjectToBrep(Curve curve, Brep brep, Vector3d direction, double tolerance)
        {
            if (curve == null || brep == null || direction.IsTiny()) return new Curve[0];
            var dir = direction; dir.Unitize(); var res = new List<Curve>(); var samples = curve.Samples(16);
            double tol = Math.Max(tolerance, brep.DefaultTol() * 10);
            foreach (var f in brep.m_faces)
            {
                var hits = samples.Select(p => RaySurface(f, p, dir, out Point3d q) && f.OnFace(q, tol) ? q : Point3d.Unset).ToList();
                var runs = new List<List<Point3d>>(); List<Point3d> run = null;
                foreach (var q in hits)
                {
                    if (!q.IsValid) { run = null; continue; }
                    if (run == null) runs.Add(run = new List<Point3d>());
                    run.Add(q);
                }
                // a closed curve: a run through its seam is one run
                if (curve.IsClosed && runs.Count > 1 && hits[0].IsValid && hits[hits.Count - 1].IsValid)
                {
                    runs[runs.Count - 1].AddRange(runs[0].Skip(1)); runs.RemoveAt(0);
                }
                foreach (var r in runs.Where(r => r.Count > 1)) res.Add(NurbsCurve.Interpolate(r, 3));
            }
            return res.ToArray();
        }
        internal static bool RaySurface(Surface s, Point3d p, Vector3d d, out Point3d hit)
        {
            // Newton on S(u,v) - (p + t d) = 0 from the closest point
            s.ClosestPoint(p, out double u, out double v); double t = (s.PointAt(u, v) - p) * d;
            var U = s.Domain(0); var V = s.Domain(1); hit = Point3d.Unset;
            for (int it = 0; it < 40; it++)
            {
                s.Evaluate(u, v, out var q, out var su, out var sv); var r = q - (p + d * t);
                if (r.Length < 1e-10 * Math.Max(1, new Vector3d(q).Length)) { hit = q; return true; }
                var a = new double[3, 3] { { su.X, sv.X, -d.X }, { su.Y, sv.Y, -d.Y }, { su.Z, sv.Z, -d.Z } };
                var b = new[] { new[] { -r.X, -r.Y, -r.Z } };
                if (!GeoMath.Solve(a, b)) return false;
                u = RhinoMath.Clamp(u + b[0][0], U.Min, U.Max); v = RhinoMath.Clamp(v + b[0][1], V.Min, V.Max); t += b[0][2];
            }
            s.Evaluate(u, v, out var last, out _, out _);
            if (Vector3d.CrossProduct(last - p, d).Length < 1e-6 * Math.Max(1, (last - p).Length)) { hit = last; return true; }
            return false;
        }
        /// <summary>Outlines of the text in the font (the system's glyph outlines, flattened), on the plane.</summary>
        public static Curve[] CreateTextOutlines(string text, string font, double textHeight, int textStyle, bool closeLoops, Plane plane, double smallCapsScale, double tolerance)
        {
            var res = new List<Curve>(); if (string.IsNullOrEmpty(text)) return res.ToArray();
            FontFamily family; try { family = new FontFamily(font); } catch { family = FontFamily.GenericSansSerif; }
            // Only the bold and italic bits of the style are used, and the smallCapsScale and
            // tolerance arguments are never read; RhinoCommon applies both of them when it builds
            // the outlines.
            var style = (FontStyle)(textStyle & 3);
            using (var path = new GraphicsPath())
            {
                path.AddString(text, family, (int)style, 100f, new PointF(0, 0), StringFormat.GenericDefault);
                path.Flatten(new Matrix(), 0.25f);
                if (path.PointCount == 0) return res.ToArray();
                var pts = path.PathPoints; var types = path.PathTypes; double scale = textHeight / 100.0;
                var xf = Geometry.Transform.PlaneToPlane(Plane.WorldXY, plane);
                var cur = new List<Point3d>();
                for (int i = 0; i < pts.Length; i++)
                {
                    byte t = types[i];
                    if ((t & 0x7) == 0 && cur.Count > 0) { Flush(cur, res, closeLoops, xf); cur = new List<Point3d>(); }
                    cur.Add(new Point3d(pts[i].X * scale, (100 - pts[i].Y) * scale, 0));
                    if ((t & 0x80) != 0) { cur.Add(cur[0]); Flush(cur, res, closeLoops, xf); cur = new List<Point3d>(); }
                }
                if (cur.Count > 0) Flush(cur, res, closeLoops, xf);
            }
            return res.ToArray();
        }
        private static void Flush(List<Point3d> pts, List<Curve> res, bool close, Transform xf)
        {
            if (pts.Count < 2) return;
            if (close && pts[0].DistanceTo(pts[pts.Count - 1]) > 0) pts.Add(pts[0]);
            var c = new PolylineCurve(pts); c.Transform(xf); res.Add(c);
        }
    }
}
