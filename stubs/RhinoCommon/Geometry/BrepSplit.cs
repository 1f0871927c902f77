// Plain stand-in of RhinoCommon (the host's geometry library): splitting a brep by flat cutters, and the difference
// with a convex cutter of flat faces (a box) made from that split.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Brep
    {
        public Brep[] Split(Brep cutter, double intersectionTolerance) => Split(new[] { cutter }, intersectionTolerance);
        /// <summary>Cuts the faces where they cross the planes of the cutters' flat faces (taken unbounded; curved
        /// cutter faces are not used): an untrimmed face along the iso-lines nearest the crossings, a trimmed flat face
        /// by clipping its loops. Pieces on the same sides of all planes make one brep; none when nothing is cut.</summary>
        public Brep[] Split(IEnumerable<Brep> cutters, double intersectionTolerance)
        {
            double tol = Math.Max(intersectionTolerance, DefaultTol());
            var planes = new List<Plane>();
            foreach (var c in cutters.Where(c => c != null)) foreach (var f in c.m_faces) if (f.TryGetPlane(out Plane pl, Math.Max(tol, 1e-6))) planes.Add(pl);
            var pieces = m_faces.Select(f => new BrepFace(null, f.m_srf.DuplicateSurfaceCore(), f.m_rev, f.m_loops?.Select(l => l.DuplicateCurve()).ToList())).ToList();
            bool cut = false;
            foreach (var pl in planes)
            {
                var next = new List<BrepFace>();
                foreach (var p in pieces) { var parts = p.m_loops == null ? CutSurface(p, pl, tol) : CutLoops(p, pl, tol); cut |= parts.Count > 1; next.AddRange(parts); }
                pieces = next;
            }
            if (!cut) return new Brep[0];
            var groups = new Dictionary<string, Brep>();
            foreach (var p in pieces)
            {
                var pts = new List<Point3d>(); p.CollectPoints(pts); var c = new Point3d(); foreach (var q in pts) c += q; c /= pts.Count;
                string key = string.Concat(planes.Select(pl => pl.DistanceTo(c) > 0 ? '+' : '-'));
                if (!groups.TryGetValue(key, out var b)) groups[key] = b = new Brep();
                b.AddFace(p.m_srf, p.m_rev, p.m_loops);
            }
            return groups.Values.ToArray();
        }

        /// <summary>
        /// The brep less a convex cutter of flat faces: the brep split by the cutter's planes, the pieces inside the
        /// cutter dropped, the openings capped. Null for other cutters (the caller keeps a plain result).
        /// </summary>
        internal Brep[] DifferenceConvex(Brep cutter, double tol)
        {
            if (!cutter.IsSolid) return null;
            var pts = new List<Point3d>(); cutter.CollectPoints(pts); var centre = new BoundingBox(pts).Center; var planes = new List<Plane>();
            foreach (var f in cutter.m_faces)
            {
                if (!f.TryGetPlane(out Plane pl, 1e-6)) return null;
                if (pl.DistanceTo(centre) > 0) pl.Flip();
                if (pts.Any(p => pl.DistanceTo(p) > Math.Max(tol, cutter.DefaultTol() * 10))) return null;
                planes.Add(pl);
            }
            bool Outside(Brep b) { var q = new List<Point3d>(); b.CollectPoints(q); var c = new Point3d(q.Average(p => p.X), q.Average(p => p.Y), q.Average(p => p.Z)); return planes.Any(pl => pl.DistanceTo(c) > 0); }
            var pieces = Split(new[] { cutter }, tol);
            if (pieces.Length == 0) return Outside(this) ? new[] { DuplicateBrep() } : new Brep[0];
            var keep = pieces.Where(Outside).ToList();
            if (keep.Count == 0) return new Brep[0];
            var res = new Brep(); foreach (var b in keep) foreach (var f in b.m_faces) res.AddFace(f.m_srf, f.m_rev, f.m_loops);
            return new[] { res.CapPlanarHoles(tol) };
        }

        /// <summary>An untrimmed face cut at the mean parameters where its iso-lines of one direction cross the plane.</summary>
        private static List<BrepFace> CutSurface(BrepFace f, Plane pl, double tol)
        {
            var s = f.m_srf as NurbsSurface ?? f.m_srf.ToNurbsSurface(); const int n = 16;
            var U = s.Dom(0); var V = s.Dom(1);
            double D(double u, double v) => pl.DistanceTo(s.PointAt(u, v));
            double At(int dir, int i, int j) => dir == 0 ? D(U.ParameterAt((double)i / n), V.ParameterAt((double)j / n)) : D(U.ParameterAt((double)j / n), V.ParameterAt((double)i / n));
            var best = new List<double>(); double bestSpread = double.MaxValue; int bestDir = 0;
            for (int dir = 0; dir < 2; dir++)
            {
                var dom = dir == 0 ? U : V; var lines = new List<List<double>>();
                for (int j = 0; j <= n; j++)
                {
                    var xs = new List<double>();
                    for (int i = 0; i < n; i++)
                    {
                        double d0 = At(dir, i, j), d1 = At(dir, i + 1, j);
                        if ((d0 < -tol && d1 >= -tol) || (d0 > tol && d1 <= tol))
                        {
                            // bisection along the iso-line
                            double a = dom.ParameterAt((double)i / n), b = dom.ParameterAt((double)(i + 1) / n), o = (dir == 0 ? V : U).ParameterAt((double)j / n);
                            for (int k = 0; k < 40; k++) { double m = (a + b) / 2, dm = dir == 0 ? D(m, o) : D(o, m); if (Math.Sign(dm) == Math.Sign(d0)) a = m; else b = m; }
                            xs.Add((a + b) / 2);
                        }
                    }
                    if (xs.Count > 0) lines.Add(xs);
                }
                if (lines.Count == 0) continue;
                int k0 = lines.GroupBy(l => l.Count).OrderByDescending(g => g.Count()).First().Key;
                var same = lines.Where(l => l.Count == k0).ToList();
                var means = Enumerable.Range(0, k0).Select(k => same.Average(l => l[k])).ToList();
                double spread = Enumerable.Range(0, k0).Max(k => same.Max(l => l[k]) - same.Min(l => l[k])) / dom.Length + (n + 1 - same.Count);
                if (spread < bestSpread) { bestSpread = spread; best = means; bestDir = dir; }
            }
            if (best.Count == 0) return new List<BrepFace> { f };
            var bd = bestDir == 0 ? U : V; var bounds = new List<double> { bd.T0 };
            bounds.AddRange(best.Where(x => x > bd.T0 + 1e-9 * bd.Length && x < bd.T1 - 1e-9 * bd.Length)); bounds.Add(bd.T1);
            if (bounds.Count == 2) return new List<BrepFace> { f };
            var res = new List<BrepFace>();
            for (int i = 0; i + 1 < bounds.Count; i++) res.Add(new BrepFace(null, Collections.Kinks.SubSurface(s, bestDir, bounds[i], bounds[i + 1]), f.m_rev, null));
            return res;
        }

        /// <summary>A trimmed flat face: its loops clipped by the plane on each side (loops that are cut become polylines).</summary>
        private static List<BrepFace> CutLoops(BrepFace f, Plane pl, double tol)
        {
            // a face lying in the plane is not cut
            if (f.m_loops.All(l => l.Samples().All(p => Math.Abs(pl.DistanceTo(p)) <= tol))) return new List<BrepFace> { f };
            var res = new List<BrepFace>();
            foreach (int side in new[] { 1, -1 })
            {
                var loops = new List<Curve>();
                for (int i = 0; i < f.m_loops.Count; i++)
                {
                    var l = f.m_loops[i]; var pts = l.Samples(); var d = pts.Select(p => side * pl.DistanceTo(p)).ToList();
                    if (d.All(x => x >= -tol)) { loops.Add(l.DuplicateCurve()); continue; }
                    if (d.All(x => x <= tol)) { if (i == 0) break; continue; }
                    var clip = new List<Point3d>();
                    for (int k = 0; k + 1 < pts.Count; k++)
                    {
                        if (d[k] >= 0) clip.Add(pts[k]);
                        if ((d[k] >= 0) != (d[k + 1] >= 0)) clip.Add(pts[k] + (pts[k + 1] - pts[k]) * (d[k] / (d[k] - d[k + 1])));
                    }
                    if (clip.Count < 3) { if (i == 0) break; continue; }
                    clip.Add(clip[0]); loops.Add(new PolylineCurve(clip));
                }
                if (loops.Count > 0) res.Add(new BrepFace(null, f.m_srf.DuplicateSurfaceCore(), f.m_rev, loops));
            }
            // the outer loop wholly on one side: nothing was cut
            return res.Count == 2 ? res : new List<BrepFace> { f };
        }
    }
}
