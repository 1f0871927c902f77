// Plain stand-in of RhinoCommon (the host's geometry library): splitting breps and faces. A face is cut along the
// iso-parameter line where the cutter meets it: exact where the meeting follows an iso line (a lofted body cut
// across its sections), the nearest iso line otherwise. Planar cutters only; trimmed planar faces stay whole.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Brep
    {
        /// <summary>Pieces of the brep between planar cutters, ordered along the first cutter's normal; none when no face is cut.</summary>
        internal Brep[] SplitByBreps(IEnumerable<Brep> cutters)
        {
            var parts = CutFaces(cutters, out var planes, out bool any);
            if (!any) return new Brep[0];
            var groups = parts.GroupBy(x => string.Concat(planes.Select(pl => pl.DistanceTo(PieceMid(x)) < 0 ? '-' : '+')))
                .OrderBy(g => g.Average(x => planes[0].DistanceTo(PieceMid(x))));
            return groups.Select(g => Assemble(g)).ToArray();
        }
        /// <summary>The faces cut by the planar faces of the cutters (each face paired with its pieces' surfaces).</summary>
        private List<KeyValuePair<BrepFace, Surface>> CutFaces(IEnumerable<Brep> cutters, out List<Plane> planes, out bool any)
        {
            var cuts = cutters.Where(c => c != null).SelectMany(c => c.m_faces).Where(f => f.TryGetPlane(out _, 1e-6)).ToList();
            var pls = cuts.Select(f => { f.TryGetPlane(out Plane p, 1e-6); return p; }).ToList(); planes = pls;
            var finders = cuts.Select((f, i) => (Func<Surface, List<Point2d>>)(s => PlaneCut(s, pls[i], f))).ToList();
            var parts = new List<KeyValuePair<BrepFace, Surface>>(); any = false;
            foreach (var f in m_faces)
            {
                var pieces = f.m_loops == null && finders.Count > 0 ? CutSurface(f.m_srf, finders) : new List<Surface> { f.m_srf };
                any |= pieces.Count > 1;
                parts.AddRange(pieces.Select(s => new KeyValuePair<BrepFace, Surface>(f, s)));
            }
            return parts;
        }
        /// <summary>A point of the piece: the middle of its surface, or the middle of a trimmed face's outer loop.</summary>
        private static Point3d PieceMid(KeyValuePair<BrepFace, Surface> x)
        {
            if (x.Key.m_loops != null) { var pts = x.Key.m_loops[0].Samples(4); return new Point3d(pts.Average(p => p.X), pts.Average(p => p.Y), pts.Average(p => p.Z)); }
            return x.Value.PointAt(x.Value.Dom(0).Mid, x.Value.Dom(1).Mid);
        }
        private static Brep Assemble(IEnumerable<KeyValuePair<BrepFace, Surface>> parts)
        {
            var b = new Brep();
            foreach (var x in parts) b.AddFace(x.Value.DuplicateSurfaceCore(), x.Key.m_rev, x.Key.m_loops?.Select(c => c.DuplicateCurve()).ToList());
            return b;
        }
        /// <summary>
        /// The brep less a convex cutter of planar faces (a box): its faces cut by the cutter's planes, the pieces
        /// inside the cutter dropped, the openings capped. Null for other cutters (the caller keeps a plain result).
        /// </summary>
        internal Brep[] DifferenceConvex(Brep cutter, double tol)
        {
            if (!cutter.IsSolid) return null;
            var pts = new List<Point3d>(); cutter.CollectPoints(pts); var centre = new BoundingBox(pts).Center;
            var planes = new List<Plane>();
            foreach (var f in cutter.m_faces)
            {
                if (!f.TryGetPlane(out Plane pl, 1e-6)) return null;
                if (pl.DistanceTo(centre) > 0) pl.Flip();
                if (pts.Any(p => pl.DistanceTo(p) > Math.Max(tol, cutter.DefaultTol() * 10))) return null;
                planes.Add(pl);
            }
            var parts = CutFaces(new[] { cutter }, out _, out bool any);
            var keep = parts.Where(x => planes.Any(pl => pl.DistanceTo(PieceMid(x)) > 0)).ToList();
            if (keep.Count == 0) return new Brep[0];
            var res = Assemble(keep);
            return new[] { keep.Count < parts.Count ? res.CapPlanarHoles(tol) : res };
        }
        /// <summary>Each piece of the faces cut along the curves, as its own brep; none when no face is cut.</summary>
        internal Brep[] SplitByCurves(IEnumerable<Curve> cutters)
        {
            var res = new List<Brep>(); bool any = false; var finders = CurveCuts(cutters);
            foreach (var f in m_faces)
            {
                var pieces = f.m_loops == null ? CutSurface(f.m_srf, finders) : new List<Surface> { f.m_srf };
                any |= pieces.Count > 1;
                foreach (var s in pieces) { var b = new Brep(); b.AddFace(s.DuplicateSurfaceCore(), f.m_rev, f.m_loops?.Select(c => c.DuplicateCurve()).ToList()); res.Add(b); }
            }
            return any ? res.ToArray() : new Brep[0];
        }
        /// <summary>A grid of (u, v) samples of the surface and its points.</summary>
        private static void Grid(Surface s, out double[] us, out double[] vs, out Point3d[,] pts)
        {
            int Per(int dir) => Math.Max(1, 64 / Math.Max(1, s.BreaksOf(dir).Length - 1));
            us = s.Samples(0, Per(0)).ToArray(); vs = s.Samples(1, Per(1)).ToArray(); pts = new Point3d[us.Length, vs.Length];
            for (int i = 0; i < us.Length; i++) for (int j = 0; j < vs.Length; j++) pts[i, j] = s.PointAt(us[i], vs[j]);
        }
        /// <summary>Where the plane crosses the grid lines of the surface, inside the cutter face.</summary>
        private static List<Point2d> PlaneCut(Surface s, Plane pl, BrepFace cutter)
        {
            Grid(s, out var us, out var vs, out var pts); var res = new List<Point2d>();
            void Edge(int i0, int j0, int i1, int j1)
            {
                double a = pl.DistanceTo(pts[i0, j0]), b = pl.DistanceTo(pts[i1, j1]);
                if ((a < 0) == (b < 0) || a == b) return;
                // bisection along the grid line for the exact crossing
                double lo = 0, hi = 1; Point2d At(double x) => new Point2d(us[i0] + (us[i1] - us[i0]) * x, vs[j0] + (vs[j1] - vs[j0]) * x);
                for (int k = 0; k < 40; k++) { double m = (lo + hi) / 2, d = pl.DistanceTo(s.PointAt(At(m).X, At(m).Y)); if ((d < 0) == (a < 0)) lo = m; else hi = m; }
                var uv = At((lo + hi) / 2); var p = s.PointAt(uv.X, uv.Y);
                cutter.ClosestPoint(p, out double cu, out double cv);
                if (cutter.PointAt(cu, cv).DistanceTo(p) <= 1e-6 * Math.Max(1, s.GetBoundingBox(false).Diagonal.Length) && cutter.IsPointOnFace(cu, cv) == PointFaceRelation.Interior) res.Add(uv);
            }
            for (int i = 0; i < us.Length; i++) for (int j = 0; j < vs.Length; j++)
                {
                    if (i + 1 < us.Length) Edge(i, j, i + 1, j);
                    if (j + 1 < vs.Length) Edge(i, j, i, j + 1);
                }
            return res;
        }
        /// <summary>For each curve: the (u, v) of its samples that lie on the surface (nearest grid point, then Newton steps).</summary>
        internal static List<Func<Surface, List<Point2d>>> CurveCuts(IEnumerable<Curve> curves) =>
            curves.Where(c => c != null).Select(c => (Func<Surface, List<Point2d>>)(s =>
            {
                Grid(s, out var us, out var vs, out var pts); var res = new List<Point2d>();
                double near = 1e-3 * Math.Max(1e-9, s.GetBoundingBox(false).Diagonal.Length);
                for (int k = 0; k <= 32; k++)
                {
                    var p = c.PointAt(c.Domain.ParameterAt(k / 32.0)); double best = double.MaxValue; double u = 0, v = 0;
                    for (int i = 0; i < us.Length; i++) for (int j = 0; j < vs.Length; j++) { double d = pts[i, j].DistanceToSquared(p); if (d < best) { best = d; u = us[i]; v = vs[j]; } }
                    for (int it = 0; it < 20; it++)
                    {
                        s.Evaluate(u, v, out var q, out var du, out var dv); var r = p - q;
                        double a11 = du * du, a12 = du * dv, a22 = dv * dv, det = a11 * a22 - a12 * a12; if (Math.Abs(det) < 1e-30) break;
                        u = RhinoMath.Clamp(u + ((du * r) * a22 - (dv * r) * a12) / det, s.Dom(0).Min, s.Dom(0).Max);
                        v = RhinoMath.Clamp(v + (a11 * (dv * r) - a12 * (du * r)) / det, s.Dom(1).Min, s.Dom(1).Max);
                    }
                    if (s.PointAt(u, v).DistanceTo(p) <= near) res.Add(new Point2d(u, v));
                }
                return res;
            })).ToList();
        /// <summary>The surface cut once per cutter, each time along the iso line its meeting points follow most closely.</summary>
        internal static List<Surface> CutSurface(Surface srf, List<Func<Surface, List<Point2d>>> cutters)
        {
            var pieces = new List<Surface> { srf };
            foreach (var find in cutters)
            {
                var next = new List<Surface>();
                foreach (var s in pieces)
                {
                    var uv = find(s); var U = s.Dom(0); var V = s.Dom(1);
                    if (uv.Count < 2) { next.Add(s); continue; }
                    int dir = (uv.Max(p => p.Y) - uv.Min(p => p.Y)) / V.Length <= (uv.Max(p => p.X) - uv.Min(p => p.X)) / U.Length ? 1 : 0;
                    var D = dir == 0 ? U : V; double c = dir == 0 ? uv.Average(p => p.X) : uv.Average(p => p.Y);
                    if (c <= D.T0 + 1e-6 * D.Length || c >= D.T1 - 1e-6 * D.Length) { next.Add(s); continue; }
                    var ns = s as NurbsSurface ?? s.ToNurbsSurface();
                    next.Add(Collections.Kinks.SubSurface(ns, dir, D.T0, c)); next.Add(Collections.Kinks.SubSurface(ns, dir, c, D.T1));
                }
                pieces = next;
            }
            return pieces;
        }
    }

    public partial class BrepFace
    {
        /// <summary>The face's brep with this face cut along the curves (the nearest iso lines).</summary>
        internal Brep SplitFace(IEnumerable<Curve> curves)
        {
            var b = new Brep(); var finders = Brep.CurveCuts(curves);
            foreach (var f in m_brep.m_faces)
            {
                var pieces = f == this && m_loops == null ? Brep.CutSurface(m_srf, finders) : new List<Surface> { f.m_srf };
                foreach (var s in pieces) b.AddFace(s.DuplicateSurfaceCore(), f.m_rev, f.m_loops?.Select(c => c.DuplicateCurve()).ToList());
            }
            return b;
        }
    }
}
