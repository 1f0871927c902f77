// Plain stand-in of RhinoCommon (the host's geometry library): boundary representations. A Brep keeps its faces
// (surfaces, planar ones with 3D trim loops) and finds its edges by matching face boundaries, so naked edges,
// solidity, orientation, area and volume come from the data. Kernel operations that cannot be rebuilt here
// (booleans, offsets, splits) give plain results made from their inputs, as noted at each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public partial class BrepFace
    {
        internal Surface m_srf; internal bool m_rev; internal Brep m_brep;
        /// <summary>3D trim loops of a planar face (outer first); null for an untrimmed face.</summary>
        internal List<Curve> m_loops;
        internal BrepFace(Brep brep, Surface srf, bool reversed, List<Curve> loops) { m_brep = brep; m_srf = srf; m_rev = reversed; m_loops = loops; }
        public Brep Brep => m_brep;
        public bool OrientationIsReversed { get => m_rev; set => m_rev = value; }
        public bool IsSurface => m_loops == null;
        public Surface UnderlyingSurface() => m_srf;
        public Surface DuplicateSurface() => m_srf.DuplicateSurfaceCore();
        public Brep DuplicateFace(bool duplicateMeshes)
        {
            var b = new Brep(); b.AddFace(m_srf.DuplicateSurfaceCore(), m_rev, m_loops?.Select(c => c.DuplicateCurve()).ToList()); return b;
        }
        /// <summary>Shrinks the surface of a trimmed face to the (u,v) box of its trim loops' samples.</summary>
        public bool ShrinkSurfaceToEdge()
        {
            if (m_loops == null) return true;
            // The loop samples are mapped to (u,v) by closest point, so the new domain is the box
            // of those samples, clipped to the old domain. The host shrinks to the trim curves
            // themselves.
            var uv = m_loops.SelectMany(l => l.Samples()).Select(p => { m_srf.ClosestPoint(p, out double u, out double v); return (u, v); }).ToList();
            if (uv.Count == 0) return false;
            var U = Dom(0); var V = Dom(1);
            double u0 = Math.Max(U.T0, uv.Min(x => x.u)), u1 = Math.Min(U.T1, uv.Max(x => x.u)), v0 = Math.Max(V.T0, uv.Min(x => x.v)), v1 = Math.Min(V.T1, uv.Max(x => x.v));
            if (u1 - u0 <= 1e-12 * U.Length || v1 - v0 <= 1e-12 * V.Length) return false;
            if (u1 - u0 >= U.Length * (1 - 1e-9) && v1 - v0 >= V.Length * (1 - 1e-9)) return true;
            if (m_srf is PlaneSurface ps)
                m_srf = new PlaneSurface(ps.m_plane, new Interval(ps.m_x.ParameterAt(ps.m_du.NormalizedParameterAt(u0)), ps.m_x.ParameterAt(ps.m_du.NormalizedParameterAt(u1))),
                    new Interval(ps.m_y.ParameterAt(ps.m_dv.NormalizedParameterAt(v0)), ps.m_y.ParameterAt(ps.m_dv.NormalizedParameterAt(v1))), new Interval(u0, u1), new Interval(v0, v1));
            else m_srf = Collections.Kinks.SubSurface(Collections.Kinks.SubSurface(m_srf.ToNurbsSurface(), 0, u0, u1), 1, v0, v1);
            m_brep?.Changed(); return true;
        }
        public override int Degree(int direction) => m_srf.Degree(direction);
        internal override Interval Dom(int dir) => m_srf.Dom(dir);
        internal override void SetDom(int dir, Interval d) => m_srf.SetDom(dir, d);
        internal override double[] BreaksOf(int dir) => m_srf.BreaksOf(dir);
        internal override void Evaluate(double u, double v, out Point3d p, out Vector3d du, out Vector3d dv) => m_srf.Evaluate(u, v, out p, out du, out dv);
        public override Vector3d NormalAt(double u, double v) { var n = m_srf.NormalAt(u, v); return m_rev ? -n : n; }
        public override bool IsClosed(int direction) => m_srf.IsClosed(direction);
        public override NurbsSurface ToNurbsSurface() => m_srf.ToNurbsSurface();
        internal override Surface Transposed() => m_srf.Transposed();
        internal override Surface DuplicateSurfaceCore() => m_srf.DuplicateSurfaceCore();
        internal override void ApplyTransform(Transform xf) { m_srf.ApplyTransform(xf); if (m_loops != null) foreach (var c in m_loops) c.ApplyTransform(xf); }
        internal override void CollectPoints(List<Point3d> pts)
        {
            if (m_loops != null) foreach (var c in m_loops) c.CollectPoints(pts); else m_srf.CollectPoints(pts);
        }
        public override Brep ToBrep() => DuplicateFace(false);
        /// <summary>
        /// Only Interior or Exterior come back here. RhinoCommon also gives Boundary for a point on
        /// a trim, which here falls on either side by the polygon test of the loop samples.
        /// </summary>
        public PointFaceRelation IsPointOnFace(double u, double v)
        {
            var U = Dom(0); var V = Dom(1);
            if (!U.IncludesParameter(u) || !V.IncludesParameter(v)) return PointFaceRelation.Exterior;
            if (m_loops == null) return PointFaceRelation.Interior;
            var p = PointAt(u, v); var pl = LoopPlane();
            bool inside = GeoMath.InsidePolygon(m_loops[0].Samples(), pl, p);
            for (int i = 1; i < m_loops.Count && inside; i++) if (GeoMath.InsidePolygon(m_loops[i].Samples(), pl, p)) inside = false;
            return inside ? PointFaceRelation.Interior : PointFaceRelation.Exterior;
        }
        internal Plane LoopPlane() { FrameAt(Dom(0).Mid, Dom(1).Mid, out Plane pl); return pl; }
        /// <summary>Boundary curves: the trim loops split at kinks, or the four non-degenerate sides.</summary>
        internal List<Curve> Boundaries() => Boundaries(out _);
        /// <summary>The same, with the count of outer pieces (those of the first loop, or all sides).</summary>
        internal List<Curve> Boundaries(out int outer)
        {
            var res = new List<Curve>(); outer = -1;
            if (m_loops != null) { foreach (var l in m_loops) { res.AddRange(Curve.SplitAtKinks(l)); if (outer < 0) outer = res.Count; } return res; }
            var U = Dom(0); var V = Dom(1);
            var sides = new[] { m_srf.IsoCurve(0, V.T0), m_srf.IsoCurve(1, U.T1), m_srf.IsoCurve(0, V.T1), m_srf.IsoCurve(1, U.T0) };
            foreach (var s in sides) if (s != null && s.GetLength() > 1e-9) res.Add(s);
            outer = res.Count; return res;
        }
        /// <summary>Triangles of the face (oriented with the face normal).</summary>
        internal void Tessellate(List<Point3d> verts, List<int[]> tris, int density)
        {
            if (m_loops != null && m_srf.IsPlanar())
            {
                var pl = LoopPlane(); var outer = Ring(m_loops[0], pl, density, true);
                // holes are bridged into the outer ring at their nearest vertices, then the ring is ear-clipped
                foreach (var hole in m_loops.Skip(1).Select(h => Ring(h, pl, density, false)))
                {
                    int bi = 0, bo = 0; double bd = double.MaxValue;
                    for (int i = 0; i < hole.Count; i++) for (int k = 0; k < outer.Count; k++) { double d = hole[i].DistanceToSquared(outer[k]); if (d < bd) { bd = d; bi = i; bo = k; } }
                    var spliced = outer.Take(bo + 1).ToList();
                    for (int i = 0; i <= hole.Count; i++) spliced.Add(hole[(bi + i) % hole.Count]);
                    spliced.AddRange(outer.Skip(bo)); outer = spliced;
                }
                int b = verts.Count; verts.AddRange(outer);
                foreach (var t in GeoMath.Triangulate(outer, pl))
                    tris.Add(m_rev ? new[] { b + t[0], b + t[2], b + t[1] } : new[] { b + t[0], b + t[1], b + t[2] });
                return;
            }
            // flat directions (degree 1) need no subdivision inside a span
            int PerSpan(int dir) => m_srf.Degree(dir) <= 1 ? 1 : Math.Max(2, density / Math.Max(1, m_srf.BreaksOf(dir).Length - 1));
            var us = m_srf.Samples(0, PerSpan(0)).ToArray();
            var vs = m_srf.Samples(1, PerSpan(1)).ToArray();
            int b0 = verts.Count;
            foreach (var u in us) foreach (var v in vs) verts.Add(PointAt(u, v));
            for (int i = 0; i + 1 < us.Length; i++)
                for (int j = 0; j + 1 < vs.Length; j++)
                {
                    int a = b0 + i * vs.Length + j, c = a + vs.Length;
                    if (m_rev) { tris.Add(new[] { a, a + 1, c + 1 }); tris.Add(new[] { a, c + 1, c }); }
                    else { tris.Add(new[] { a, c, c + 1 }); tris.Add(new[] { a, c + 1, a + 1 }); }
                }
        }
        /// <summary>Loop samples without the closing point, counter-clockwise (outer) or clockwise (hole) in the plane.</summary>
        private static List<Point3d> Ring(Curve loop, Plane pl, int density, bool ccw)
        {
            var r = loop.Samples(Math.Max(4, density / 2)); r.RemoveAt(r.Count - 1);
            if ((GeoMath.SignedArea(r, pl) > 0) != ccw) r.Reverse();
            return r;
        }
        /// <summary>Area of the face (exact loop areas for trimmed planar faces).</summary>
        internal double Area()
        {
            if (m_loops != null)
            {
                var pl = LoopPlane(); double a = Math.Abs(m_loops[0].PlanarArea(pl));
                for (int i = 1; i < m_loops.Count; i++) a -= Math.Abs(m_loops[i].PlanarArea(pl));
                return a;
            }
            Integrate(out double area, out _); return area;
        }
        /// <summary>Gauss quadrature over the knot spans: the area and the divergence term (1/3) S.(Su x Sv) of the face
        /// (the latter with the face's own normal).</summary>
        internal void Integrate(out double area, out double volume)
        {
            area = 0; volume = 0;
            var bu = m_srf.BreaksOf(0); var bv = m_srf.BreaksOf(1); var X = GeoMath.GaussX; var W = GeoMath.GaussW;
            // three pieces a span, fewer on faces of many spans (about 24 pieces a direction at least)
            int subU = Math.Max(1, Math.Min(3, 24 / (bu.Length - 1))), subV = Math.Max(1, Math.Min(3, 24 / (bv.Length - 1)));
            for (int i = 0; i + 1 < bu.Length; i++)
                for (int si = 0; si < subU; si++)
                {
                    double u0 = bu[i] + (bu[i + 1] - bu[i]) * si / subU, u1 = bu[i] + (bu[i + 1] - bu[i]) * (si + 1) / subU, hu = (u1 - u0) / 2;
                    for (int j = 0; j + 1 < bv.Length; j++)
                        for (int sj = 0; sj < subV; sj++)
                        {
                            double v0 = bv[j] + (bv[j + 1] - bv[j]) * sj / subV, v1 = bv[j] + (bv[j + 1] - bv[j]) * (sj + 1) / subV, hv = (v1 - v0) / 2;
                            for (int a = 0; a < X.Length; a++)
                                for (int b = 0; b < X.Length; b++)
                                {
                                    m_srf.Evaluate((u0 + u1) / 2 + hu * X[a], (v0 + v1) / 2 + hv * X[b], out var p, out var du, out var dv);
                                    var n = Vector3d.CrossProduct(du, dv); double wgt = W[a] * W[b] * hu * hv;
                                    area += n.Length * wgt; volume += (new Vector3d(p) * n) / 3 * wgt;
                                }
                        }
                }
            if (m_rev) volume = -volume;
        }
        /// <summary>Binary form: the duplicated face (read back as a one-face brep).</summary>
        internal override void Write(BinaryWriter w) => DuplicateFace(false).Write(w);
        public override string ToString() => "BrepFace (" + m_srf + (m_loops != null ? ", trimmed" : "") + ")";
    }

    public partial class BrepEdge
    {
        internal Curve m_crv; internal List<int> m_faces = new List<int>(); internal bool m_inner;
        internal BrepEdge(Curve crv) { m_crv = crv; }
        public EdgeAdjacency Valence => m_faces.Count == 1 ? EdgeAdjacency.Naked : m_faces.Count == 2 ? EdgeAdjacency.Interior : m_faces.Count == 0 ? EdgeAdjacency.None : EdgeAdjacency.NonManifold;
        public Curve EdgeCurve => m_crv;
        public override int Degree => m_crv.Degree;
        internal override Interval GetDomain() => m_crv.GetDomain();
        internal override void SetDomainCore(Interval d) => m_crv.SetDomainCore(d);
        internal override Point3d Eval(double t) => m_crv.Eval(t);
        internal override Vector3d Deriv(double t) => m_crv.Deriv(t);
        internal override double[] Breaks() => m_crv.Breaks();
        internal override Curve TrimCore(double t0, double t1) => m_crv.TrimCore(t0, t1);
        internal override void ReverseCore() => m_crv.ReverseCore();
        internal override void ApplyTransform(Transform xf) => m_crv.ApplyTransform(xf);
        internal override Curve MemberwiseCloneDeep() => m_crv.DuplicateCurve();
        internal override void CopyFrom(Curve other) => m_crv.CopyFrom(other);
        public override bool TryGetPolyline(out Polyline polyline) => m_crv.TryGetPolyline(out polyline);
        public override NurbsCurve ToNurbsCurve() => m_crv.ToNurbsCurve();
        /// <summary>Binary form: its curve (read back as that curve).</summary>
        internal override void Write(BinaryWriter w) => WriteTagged(w, m_crv);
        public override string ToString() => "BrepEdge (" + Valence + ", " + m_crv + ")";
    }

    public partial class Brep
    {
        internal List<BrepFace> m_faces = new List<BrepFace>();
        private List<BrepEdge> m_edges; private double m_edgeTol = -1;
        /// <summary>The tolerance that JoinNakedEdges joined its edges at: they stay joined.</summary>
        private double m_joinTol = -1;
        public Brep() { }
        public BrepFaceList Faces => new BrepFaceList(this);
        public BrepEdgeList Edges => new BrepEdgeList(this);
        public BrepCurveList Curves3D => new BrepCurveList(this);
        internal BrepFace AddFace(Surface srf, bool reversed = false, List<Curve> loops = null)
        {
            var f = new BrepFace(this, srf, reversed, loops); m_faces.Add(f); m_edges = null; return f;
        }
        internal void Changed() => m_edges = null;
        internal double DefaultTol() => Math.Max(1e-7, 1e-7 * new BoundingBox(m_faces.SelectMany(HullPoints)).Diagonal.Length);
        /// <summary>Control points of NURBS faces (their hull holds the face; enough for a size), samples of the others.</summary>
        private static IEnumerable<Point3d> HullPoints(BrepFace f)
        {
            if (f.m_loops == null && f.m_srf is NurbsSurface ns) return ns.m_p.Cast<Point3d>();
            var pts = new List<Point3d>(); f.CollectPoints(pts); return pts;
        }
        internal List<BrepEdge> EdgeList(double tol = -1)
        {
            if (tol < 0) tol = Math.Max(DefaultTol(), m_joinTol);
            if (m_edges != null && m_edgeTol == tol) return m_edges;
            var edges = new List<BrepEdge>();
            for (int fi = 0; fi < m_faces.Count; fi++)
            {
                var bounds = m_faces[fi].Boundaries(out int outer);
                for (int k = 0; k < bounds.Count; k++)
                {
                    // A boundary joins an edge already found only when SameCurve matches it end to
                    // end within tol. A boundary that meets just part of another, such as a long
                    // side against two short ones, stays a separate naked edge.
                    var c = bounds[k]; var match = edges.FirstOrDefault(e => SameCurve(e.m_crv, c, tol));
                    if (match != null) { match.m_faces.Add(fi); continue; }
                    var e2 = new BrepEdge(c) { m_inner = k >= outer }; e2.m_faces.Add(fi); edges.Add(e2);
                }
            }
            m_edges = edges; m_edgeTol = tol; return edges;
        }
        internal static bool SameCurve(Curve a, Curve b, double tol)
        {
            var a0 = a.PointAtStart; var a1 = a.PointAtEnd; var b0 = b.PointAtStart; var b1 = b.PointAtEnd;
            bool same = a0.DistanceTo(b0) <= tol && a1.DistanceTo(b1) <= tol, rev = a0.DistanceTo(b1) <= tol && a1.DistanceTo(b0) <= tol;
            if (!same && !rev) return false;
            foreach (var s in new[] { 0.25, 0.5, 0.75 })
            {
                var p = a.PointAtNormalizedLength(s); b.ClosestPoint(p, out double t);
                if (b.Eval(t).DistanceTo(p) > Math.Max(tol, 1e-6 * a.GetLength())) return false;
            }
            return true;
        }

        /// <summary>
        /// True for any brep with a face. RhinoCommon's IsValid checks the whole topology and
        /// geometry.
        /// </summary>
        public override bool IsValid => m_faces.Count > 0;
        /// <summary>
        /// Edges shared by three or more faces count as closed here, so a non-manifold brep can be
        /// solid. RhinoCommon calls a brep solid only when it is a closed, oriented manifold.
        /// </summary>
        public bool IsSolid => m_faces.Count > 0 && EdgeList().All(e => e.m_faces.Count >= 2);
        public Brep DuplicateBrep()
        {
            var b = new Brep();
            foreach (var f in m_faces) b.AddFace(f.m_srf.DuplicateSurfaceCore(), f.m_rev, f.m_loops?.Select(c => c.DuplicateCurve()).ToList());
            b.m_joinTol = m_joinTol;
            return b;
        }
        internal override GeometryBase DuplicateGeometry() => DuplicateBrep();
        internal override void CollectPoints(List<Point3d> pts) { foreach (var f in m_faces) f.CollectPoints(pts); }
        internal override void ApplyTransform(Transform xf)
        {
            foreach (var f in m_faces) f.ApplyTransform(xf);
            // a mirror turns the faces inside out: keep the normals on the same side of the material
            if (Det(xf) < 0) foreach (var f in m_faces) f.m_rev = !f.m_rev;
            m_edges = null;
        }
        private static double Det(Transform m) => m.M00 * (m.M11 * m.M22 - m.M12 * m.M21) - m.M01 * (m.M10 * m.M22 - m.M12 * m.M20) + m.M02 * (m.M10 * m.M21 - m.M11 * m.M20);
        public void Flip() { foreach (var f in m_faces) f.m_rev = !f.m_rev; }

        // ---- meshing, orientation, mass ----
        internal void Tessellate(List<Point3d> v, List<int[]> t, int density = 16) { foreach (var f in m_faces) f.Tessellate(v, t, density); }
        /// <summary>For each face: does its normal point out of the closed body? (parity of ray crossings)</summary>
        private bool FacePointsOut(int fi, List<Point3d> v, List<int[]> t, int[] owner)
        {
            var f = m_faces[fi]; var U = f.Dom(0); var V = f.Dom(1);
            double u = U.ParameterAt(0.4321), w = V.ParameterAt(0.5678);
            // start on the face's own triangles (inside a trim; off a curved face's surface, where its mesh lies):
            // the centroid of the face's triangle nearest the sample point
            var target = f.PointAt(u, w); var p = target;
            var cs = t.Where((x, i) => owner[i] == fi).Select(x => (v[x[0]] + v[x[1]] + v[x[2]]) / 3).ToList();
            if (cs.Count > 0) { p = cs.OrderBy(c => c.DistanceToSquared(target)).First(); f.ClosestPoint(p, out u, out w); }
            var n = f.NormalAt(u, w);
            var dir = n; var o = p + n * DefaultTol();
            int hits = 0;
            for (int i = 0; i < t.Count; i++) if (RayHit(o, dir, v[t[i][0]], v[t[i][1]], v[t[i][2]])) hits++;
            return hits % 2 == 0;
        }
        internal static bool RayHit(Point3d o, Vector3d d, Point3d a, Point3d b, Point3d c)
        {
            var e1 = b - a; var e2 = c - a; var p = Vector3d.CrossProduct(d, e2); double det = e1 * p;
            if (Math.Abs(det) < 1e-20) return false;
            var s = o - a; double u = (s * p) / det; if (u < 0 || u > 1) return false;
            var q = Vector3d.CrossProduct(s, e1); double v = (d * q) / det; if (v < 0 || u + v > 1) return false;
            return (e2 * q) / det > 1e-12;
        }
        private void Mesh(out List<Point3d> v, out List<int[]> t, out int[] owner)
        {
            v = new List<Point3d>(); t = new List<int[]>(); var own = new List<int>();
            for (int i = 0; i < m_faces.Count; i++) { int before = t.Count; m_faces[i].Tessellate(v, t, 16); for (int k = before; k < t.Count; k++) own.Add(i); }
            owner = own.ToArray();
        }
        public BrepSolidOrientation SolidOrientation
        {
            get
            {
                if (!IsSolid) return BrepSolidOrientation.None;
                Mesh(out var v, out var t, out var owner);
                int outward = 0; for (int i = 0; i < m_faces.Count; i++) if (FacePointsOut(i, v, t, owner)) outward++;
                // The faces vote by the parity of ray crossings, and at least half pointing out
                // gives Outward. So a brep with mixed faces still reports Outward or Inward, never
                // the Unknown that RhinoCommon can return.
                return outward * 2 >= m_faces.Count ? BrepSolidOrientation.Outward : BrepSolidOrientation.Inward;
            }
        }
        /// <summary>Turns every face of a closed body so that its normal points out.</summary>
        internal void OrientOutward()
        {
            if (!IsSolid) return;
            Mesh(out var v, out var t, out var owner);
            var flip = Enumerable.Range(0, m_faces.Count).Where(i => !FacePointsOut(i, v, t, owner)).ToList();
            foreach (var i in flip) m_faces[i].m_rev = !m_faces[i].m_rev;
        }
        public double GetArea() => m_faces.Sum(f => f.Area());
        /// <summary>Volume by the divergence theorem over the faces, each taken with its normal pointing out.</summary>
        public double GetVolume()
        {
            if (!IsSolid) return 0;
            Mesh(out var v, out var t, out var owner);
            double vol = 0;
            for (int i = 0; i < m_faces.Count; i++)
            {
                double s = FacePointsOut(i, v, t, owner) ? 1 : -1; var f = m_faces[i];
                if (f.m_loops != null)
                {
                    var pl = f.LoopPlane(); var n = f.NormalAt(f.Dom(0).Mid, f.Dom(1).Mid);
                    vol += s * f.Area() * (new Vector3d(pl.Origin) * n) / 3; continue;
                }
                f.Integrate(out _, out double fv); vol += s * fv;
            }
            return Math.Abs(vol);
        }

        // ---- edges and joins ----
        public Curve[] DuplicateEdgeCurves(bool nakedOnly) => EdgeList().Where(e => !nakedOnly || e.m_faces.Count == 1).Select(e => e.m_crv.DuplicateCurve()).ToArray();
        public Curve[] DuplicateNakedEdgeCurves(bool nakedOuter, bool nakedInner)
        {
            return EdgeList().Where(e => e.m_faces.Count == 1 && (e.m_inner ? nakedInner : nakedOuter)).Select(e => e.m_crv.DuplicateCurve()).ToArray();
        }
        /// <summary>Adds the other brep's faces; true when some naked edges of the two meet.</summary>
        public bool Join(Brep otherBrep, double tolerance, bool compact)
        {
            if (otherBrep == null) return false;
            var mine = EdgeList().Where(e => e.m_faces.Count == 1).Select(e => e.m_crv).ToList();
            var theirs = otherBrep.EdgeList().Where(e => e.m_faces.Count == 1).Select(e => e.m_crv).ToList();
            double tol = Math.Max(tolerance, DefaultTol());
            bool joined = mine.Any(a => theirs.Any(b => SameCurve(a, b, tol)));
            foreach (var f in otherBrep.m_faces) AddFace(f.m_srf.DuplicateSurfaceCore(), f.m_rev, f.m_loops?.Select(c => c.DuplicateCurve()).ToList());
            if (joined) m_edgeTol = -1;
            m_edges = null;
            if (joined) EdgeList(tol);
            return joined;
        }
        /// <summary>Joins naked edges that meet within the tolerance; returns how many were joined.</summary>
        public int JoinNakedEdges(double tolerance)
        {
            int before = EdgeList().Count(e => e.m_faces.Count == 1);
            m_joinTol = Math.Max(m_joinTol, tolerance);
            m_edges = null; int after = EdgeList().Count(e => e.m_faces.Count == 1);
            return Math.Max(0, (before - after) / 2);
        }
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            var list = brepsToJoin.Where(b => b != null).ToList(); int n = list.Count; var parent = Enumerable.Range(0, n).ToArray();
            int Find(int x) { while (parent[x] != x) x = parent[x] = parent[parent[x]]; return x; }
            var naked = list.Select(b => b.EdgeList().Where(e => e.m_faces.Count == 1).Select(e => e.m_crv).ToList()).ToList();
            for (int i = 0; i < n; i++) for (int j = i + 1; j < n; j++)
                    if (Find(i) != Find(j) && naked[i].Any(a => naked[j].Any(b => SameCurve(a, b, Math.Max(tolerance, 1e-7))))) parent[Find(i)] = Find(j);
            var res = new List<Brep>();
            foreach (var g in Enumerable.Range(0, n).GroupBy(Find))
            {
                var b = new Brep(); foreach (var i in g) b.Join(list[i], tolerance, false); res.Add(b);
            }
            return res.ToArray();
        }
        /// <summary>Closes planar holes: each closed loop of naked edges that lies in a plane gets a planar face.</summary>
        public Brep CapPlanarHoles(double tolerance)
        {
            var naked = EdgeList().Where(e => e.m_faces.Count == 1).Select(e => e.m_crv).ToList();
            var loops = Curve.JoinCurves(naked, Math.Max(tolerance, DefaultTol()) * 10, false).Where(c => c.IsClosed && c.IsPlanar(Math.Max(tolerance, 1e-6))).ToList();
            var res = DuplicateBrep();
            if (loops.Count == 0) return res;
            // all loops at once: coplanar loops inside others become holes (a ring between two walls)
            foreach (var cap in CreatePlanarBreps(loops, tolerance) ?? new Brep[0]) foreach (var f in cap.m_faces) res.AddFace(f.m_srf, f.m_rev, f.m_loops);
            res.OrientOutward();
            return res;
        }

        // ---- construction ----
        public static Brep CreateFromSurface(Surface surface)
        {
            if (surface == null) return null;
            var b = new Brep();
            if (surface is BrepFace bf) b.AddFace(bf.m_srf.DuplicateSurfaceCore(), bf.m_rev, bf.m_loops?.Select(c => c.DuplicateCurve()).ToList());
            else b.AddFace(surface.DuplicateSurfaceCore());
            return b;
        }
        public static Brep CreateFromBox(Box box)
        {
            var c = box.GetCorners(); var b = new Brep();
            int[][] quads = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
            foreach (var q in quads) b.AddFace(Bilinear(c[q[0]], c[q[1]], c[q[2]], c[q[3]]));
            b.OrientOutward();
            return b;
        }
        internal static NurbsSurface Bilinear(Point3d a, Point3d b, Point3d c, Point3d d)
        {
            var p = new Point3d[2, 2]; p[0, 0] = a; p[1, 0] = b; p[1, 1] = c; p[0, 1] = d;
            double w = Math.Max(a.DistanceTo(b), d.DistanceTo(c)), h = Math.Max(a.DistanceTo(d), b.DistanceTo(c));
            if (w <= 0) w = 1; if (h <= 0) h = 1;
            return new NurbsSurface(1, 1, p, null, new[] { 0, 0, w, w }, new[] { 0, 0, h, h });
        }
        public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4, double tolerance)
        {
            var b = new Brep(); b.AddFace(Bilinear(corner1, corner2, corner3, corner4)); return b;
        }
        public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, double tolerance)
        {
            var b = new Brep(); b.AddFace(Bilinear(corner1, corner2, corner3, corner1)); return b;
        }
        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => CreatePlanarBreps(new[] { inputLoop }, tolerance);
        /// <summary>Planar faces from closed planar curves; curves inside others become holes.</summary>
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            var loops = inputLoops.Where(c => c != null && c.IsClosed).Select(c => c.DuplicateCurve()).ToList();
            var planes = new List<Plane>(); var keep = new List<Curve>();
            foreach (var c in loops) if (c.TryGetPlane(out Plane pl, Math.Max(tolerance, 1e-6))) { keep.Add(c); planes.Add(pl); }
            if (keep.Count == 0) return null;
            var areas = keep.Select((c, i) => Math.Abs(GeoMath.SignedArea(c.Samples(), planes[i]))).ToList();
            var order = Enumerable.Range(0, keep.Count).OrderByDescending(i => areas[i]).ToList();
            var depth = new int[keep.Count]; var parent = Enumerable.Repeat(-1, keep.Count).ToArray();
            foreach (var i in order)
                foreach (var j in order)
                {
                    if (j == i || areas[j] <= areas[i]) continue;
                    if (Math.Abs(planes[j].DistanceTo(keep[i].PointAtStart)) > Math.Max(tolerance, 1e-6) * 10) continue;
                    if (GeoMath.InsidePolygon(keep[j].Samples(), planes[j], keep[i].PointAt(keep[i].Domain.Mid)))
                    { depth[i]++; if (parent[i] < 0 || areas[j] < areas[parent[i]]) parent[i] = j; }
                }
            var res = new List<Brep>();
            foreach (var i in order.Where(k => depth[k] % 2 == 0))
            {
                var pl = planes[i];
                var holes = order.Where(k => depth[k] % 2 == 1 && parent[k] == i).Select(k => keep[k]).ToList();
                var pts = keep[i].Samples(); var bb = new BoundingBox(pts, Geometry.Transform.ChangeBasis(Plane.WorldXY, pl));
                var srf = new PlaneSurface(pl, new Interval(bb.Min.X, bb.Max.X), new Interval(bb.Min.Y, bb.Max.Y));
                var b = new Brep(); var ls = new List<Curve> { keep[i] }; ls.AddRange(holes);
                b.AddFace(srf, false, ls); res.Add(b);
            }
            return res.ToArray();
        }
        public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
        {
            var secs = curves.Where(c => c != null).ToList(); if (secs.Count == 0) return new Brep[0];
            var comp = NurbsSurface.MakeCompatible(secs);
            if (start.IsValid) { var s = (NurbsCurve)comp[0].DuplicateCurve(); for (int i = 0; i < s.N; i++) s.m_p[i] = start; comp.Insert(0, s); }
            if (end.IsValid) { var s = (NurbsCurve)comp[comp.Count - 1].DuplicateCurve(); for (int i = 0; i < s.N; i++) s.m_p[i] = end; comp.Add(s); }
            if (closed && comp.Count > 2) comp.Add((NurbsCurve)comp[0].DuplicateCurve());
            if (comp.Count < 2) return new Brep[0];
            var srf = NurbsSurface.Skin(comp, loftType); if (srf == null) return new Brep[0];
            return new[] { CreateFromSurface(srf) };
        }
        public static Brep CreateFromCylinder(Cylinder cylinder, bool capBottom, bool capTop)
        {
            var b = new Brep(); b.AddFace(cylinder.ToNurbsSurface());
            if (capBottom) foreach (var f in CreatePlanarBreps(new ArcCurve(cylinder.CircleAt(cylinder.Height1)), 1e-6)[0].m_faces) b.AddFace(f.m_srf, f.m_rev, f.m_loops);
            if (capTop) foreach (var f in CreatePlanarBreps(new ArcCurve(cylinder.CircleAt(cylinder.Height2)), 1e-6)[0].m_faces) b.AddFace(f.m_srf, f.m_rev, f.m_loops);
            b.OrientOutward();
            return b;
        }
        /// <summary>Plain stand-in: the face's surface offset along its normals (no trims, no side walls).</summary>
        public static Brep CreateFromOffsetFace(BrepFace face, double offsetDistance, double offsetTolerance, bool bothSides, bool createSolid)
        {
            // createSolid is not used, so no solid is made from the offsets, unlike RhinoCommon
            // when it is true.
            var b = new Brep(); var s = face.m_srf.Offset(face.m_rev ? -offsetDistance : offsetDistance, offsetTolerance);
            b.AddFace(s, face.m_rev, face.m_loops == null ? null : OffsetLoops(face, offsetDistance));
            if (bothSides) b.AddFace(face.m_srf.Offset(face.m_rev ? offsetDistance : -offsetDistance, offsetTolerance), !face.m_rev, face.m_loops == null ? null : OffsetLoops(face, -offsetDistance));
            return b;
        }
        private static List<Curve> OffsetLoops(BrepFace f, double d)
        {
            var n = f.NormalAt(f.Dom(0).Mid, f.Dom(1).Mid);
            return f.m_loops.Select(c => { var x = c.DuplicateCurve(); x.Transform(Geometry.Transform.Translation(n * d)); return x; }).ToList();
        }
        /// <summary>Plain stand-in: each face offset along its normals, gathered in one brep; no blends or walls are made.</summary>
        public static Brep[] CreateOffsetBrep(Brep brep, double distance, bool solid, bool extend, bool shrink, double tolerance, out Brep[] outBlends, out Brep[] outWalls)
        {
            // extend and shrink are not used, and both out arrays are always empty. RhinoCommon
            // returns the blends and walls it made.
            outBlends = new Brep[0]; outWalls = new Brep[0];
            var b = new Brep(); foreach (var f in brep.m_faces) b.Join(CreateFromOffsetFace(f, distance, tolerance, false, false), tolerance, false);
            if (solid) b.Join(brep.DuplicateBrep(), tolerance, false);
            return new[] { b };
        }
        /// <summary>The difference with a convex cutter of planar faces (BrepSplit.cs); plain stand-in for other cutters: the first brep, unchanged.</summary>
        public static Brep[] CreateBooleanDifference(Brep firstBrep, Brep secondBrep, double tolerance) =>
            firstBrep == null ? new Brep[0] : (secondBrep == null ? null : firstBrep.DifferenceConvex(secondBrep, tolerance)) ?? new[] { firstBrep.DuplicateBrep() };
        /// <summary>Splitting by curves: a closed curve that runs along an iso-parameter rectangle of an untrimmed face cuts
        /// out that rectangle (the exact sub-surface); the brep itself follows as the outer piece first (plain stand-in: its
        /// hole is not trimmed). Other cutters give no pieces (as when they miss).</summary>
        public Brep[] Split(IEnumerable<Curve> cutters, double intersectionTolerance)
        {
            var pieces = new List<Brep>(); double tol = Math.Max(intersectionTolerance, 1e-6) * 10;
            foreach (var f in m_faces.Where(x => x.m_loops == null))
            {
                var ns = f.m_srf.ToNurbsSurface(); var U = ns.Dom(0); var V = ns.Dom(1); double eu = 1e-5 * U.Length, ev = 1e-5 * V.Length;
                foreach (var c in cutters.Where(x => x != null && x.IsClosed))
                {
                    var sides = Curve.SplitAtKinks(c); if (sides.Count != 4) continue;
                    var uv = sides.SelectMany(x => Enumerable.Range(0, 5).Select(i => x.Eval(x.Domain.ParameterAt(i / 4.0))))
                        .Select(p => { ns.ClosestPoint(p, out double u, out double v); return (p, u, v); }).ToList();
                    if (uv.Any(x => ns.PointAt(x.u, x.v).DistanceTo(x.p) > tol)) continue;
                    double u0 = uv.Min(x => x.u), u1 = uv.Max(x => x.u), v0 = uv.Min(x => x.v), v1 = uv.Max(x => x.v);
                    if (u1 - u0 < 10 * eu || v1 - v0 < 10 * ev || (u1 - u0 > U.Length - eu && v1 - v0 > V.Length - ev)) continue;
                    if (!uv.All(x => Math.Min(Math.Abs(x.u - u0), Math.Abs(x.u - u1)) <= eu || Math.Min(Math.Abs(x.v - v0), Math.Abs(x.v - v1)) <= ev)) continue;
                    var piece = new Brep(); piece.AddFace(Kinks.SubSurface(Kinks.SubSurface(ns, 0, u0, u1), 1, v0, v1), f.m_rev); pieces.Add(piece);
                }
            }
            if (pieces.Count > 0) pieces.Insert(0, DuplicateBrep());
            return pieces.ToArray();
        }
        /// <summary>Splitting by curves projected along the direction onto each face (samples whose ray misses the face are
        /// left out, so a cutter that reaches past the face closes across the gap): the projected closed curves trim the
        /// face as the split by curves trims a flat one, and each face of the result is a piece. No pieces when nothing cuts.</summary>
        public Brep[] Split(IEnumerable<Curve> cutters, Vector3d direction, bool useDirection, double intersectionTolerance)
        {
            if (!useDirection || direction.IsTiny()) return Split(cutters, intersectionTolerance);
            var dir = direction; dir.Unitize(); double tol = Math.Max(intersectionTolerance, DefaultTol() * 10);
            var res = new Brep(); bool cut = false;
            foreach (var f in m_faces)
            {
                var onFace = new List<Curve>();
                foreach (var c in cutters.Where(x => x != null && x.IsClosed))
                {
                    var pts = new List<Point3d>();
                    foreach (var p in c.Samples())
                        if (Curve.RaySurface(f, p, dir, out Point3d q) && f.OnFace(q, tol) && (pts.Count == 0 || q.DistanceTo(pts[pts.Count - 1]) > tol * 1e-3)) pts.Add(q);
                    if (pts.Count > 1 && pts[pts.Count - 1].DistanceTo(pts[0]) <= tol * 1e-3) pts.RemoveAt(pts.Count - 1);
                    if (pts.Count < 3) continue;
                    pts.Add(pts[0]);
                    onFace.Add((Curve)NurbsCurve.Interpolate(pts, 3) ?? new PolylineCurve(pts));
                }
                var pieces = f.TrimPieces(onFace, tol); cut |= pieces.Count > 0;
                if (pieces.Count == 0) res.AddFace(f.m_srf.DuplicateSurfaceCore(), f.m_rev, f.m_loops?.Select(c => c.DuplicateCurve()).ToList());
                foreach (var p in pieces) res.AddFace(p.m_srf, p.m_rev, p.m_loops);
            }
            return cut ? res.m_faces.Select(f => f.DuplicateFace(false)).ToArray() : new Brep[0];
        }

        public Point3d ClosestPoint(Point3d testPoint)
        {
            var best = Point3d.Unset; double bd = double.MaxValue;
            foreach (var f in m_faces)
            {
                f.ClosestPoint(testPoint, out double u, out double v); var p = f.PointAt(u, v);
                if (f.m_loops != null && f.IsPointOnFace(u, v) != PointFaceRelation.Interior)
                    foreach (var l in f.m_loops) { l.ClosestPoint(testPoint, out double t); var q = l.PointAt(t); if (q.DistanceTo(testPoint) < p.DistanceTo(testPoint) || f.IsPointOnFace(u, v) != PointFaceRelation.Interior) p = q; }
                double d = p.DistanceTo(testPoint); if (d < bd) { bd = d; best = p; }
            }
            return best;
        }
        /// <summary>Sections by a plane, from the brep's triangles cut by the plane and chained into polylines.</summary>
        public static Curve[] CreateContourCurves(Brep brepToContour, Plane sectionPlane)
        {
            // The sections are polylines through a tessellation of 24 samples, so on curved faces
            // they follow chords. RhinoCommon cuts the surfaces themselves.
            var v = new List<Point3d>(); var t = new List<int[]>(); brepToContour.Tessellate(v, t, 24);
            return SectionMesh(v, t, sectionPlane, brepToContour.DefaultTol() * 10);
        }
        public static Curve[] CreateContourCurves(Brep brepToContour, Point3d contourStart, Point3d contourEnd, double interval)
        {
            var axis = contourEnd - contourStart; double len = axis.Length; if (len <= 0 || interval <= 0) return new Curve[0];
            axis.Unitize(); var res = new List<Curve>();
            for (double s = 0; s <= len + 1e-9; s += interval) res.AddRange(CreateContourCurves(brepToContour, new Plane(contourStart + axis * s, axis)));
            return res.ToArray();
        }
        internal static Curve[] SectionMesh(List<Point3d> v, List<int[]> tris, Plane plane, double tol)
        {
            var segs = new List<Line>();
            foreach (var tr in tris)
            {
                var d = tr.Select(i => plane.DistanceTo(v[i])).ToArray(); var pts = new List<Point3d>();
                for (int k = 0; k < 3; k++)
                {
                    int a = tr[k], b = tr[(k + 1) % 3]; double da = d[k], db = d[(k + 1) % 3];
                    if ((da < 0 && db >= 0) || (da >= 0 && db < 0)) pts.Add(v[a] + (v[b] - v[a]) * (da / (da - db)));
                }
                if (pts.Count == 2 && pts[0].DistanceTo(pts[1]) > tol) segs.Add(new Line(pts[0], pts[1]));
            }
            var curves = segs.Select(s => (Curve)new LineCurve(s)).ToList();
            return Curve.JoinCurves(curves, tol * 10, false).Select(c => c is PolyCurve pc && pc.TryGetPolyline(out Polyline pl) ? new PolylineCurve(pl) : c).ToArray();
        }

        internal override void Write(BinaryWriter w)
        {
            w.Write(m_faces.Count);
            foreach (var f in m_faces)
            {
                w.Write(f.m_rev); WriteTagged(w, f.m_srf); w.Write(f.m_loops?.Count ?? -1);
                if (f.m_loops != null) foreach (var l in f.m_loops) WriteTagged(w, l);
            }
        }
        internal static Brep Read(BinaryReader r)
        {
            var b = new Brep(); int n = r.ReadInt32();
            for (int i = 0; i < n; i++)
            {
                bool rev = r.ReadBoolean(); var s = (Surface)ReadTagged(r.ReadString(), r); int nl = r.ReadInt32();
                List<Curve> loops = null; if (nl >= 0) { loops = new List<Curve>(); for (int k = 0; k < nl; k++) loops.Add((Curve)ReadTagged(r.ReadString(), r)); }
                b.AddFace(s, rev, loops);
            }
            return b;
        }
        public override string ToString()
        {
            int naked = EdgeList().Count(e => e.m_faces.Count == 1);
            return string.Format("Brep ({0} face{1}, {2})", m_faces.Count, m_faces.Count == 1 ? "" : "s", IsSolid ? "closed" : naked + " naked edges");
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public partial class BrepFaceList : IEnumerable<BrepFace>
    {
        private readonly Brep m_b;
        internal BrepFaceList(Brep b) { m_b = b; }
        public int Count => m_b.m_faces.Count;
        public BrepFace this[int index] => m_b.m_faces[index];
        /// <summary>Splits faces at creases where the surface turns sharply across a knot line; true when the brep is left valid.</summary>
        public bool SplitKinkyFaces() => SplitKinkyFaces(RhinoMath.DefaultAngleTolerance, true);
        /// <summary>
        /// compact is not used, and only untrimmed NURBS faces are looked at, so trimmed or other
        /// faces stay whole. RhinoCommon splits kinky faces of any kind.
        /// </summary>
        public bool SplitKinkyFaces(double kinkTolerance, bool compact)
        {
            var faces = m_b.m_faces.ToList(); bool any = false;
            foreach (var f in faces)
            {
                if (f.m_loops != null || !(f.m_srf is NurbsSurface ns)) continue;
                var pieces = Kinks.SplitAtKinks(ns, kinkTolerance);
                if (pieces.Count <= 1) continue;
                int at = m_b.m_faces.IndexOf(f); m_b.m_faces.RemoveAt(at);
                foreach (var p in pieces) m_b.m_faces.Insert(at++, new BrepFace(m_b, p, f.m_rev, null));
                any = true;
            }
            if (any) m_b.Changed();
            return m_b.IsValid;
        }
        /// <summary>
        /// No face is split here; the result only reports whether the brep has a face. RhinoCommon
        /// splits the faces.
        /// </summary>
        public bool SplitFacesAtTangents() => m_b.IsValid;
        public bool ShrinkFaces() { bool ok = true; foreach (var f in m_b.m_faces) ok &= f.ShrinkSurfaceToEdge(); return ok && m_b.IsValid; }
        /// <summary>
        /// With onlyReversedFaces, a trimmed reversed face keeps its flag here, because only
        /// untrimmed surfaces are transposed. RhinoCommon clears the flag on every reversed face.
        /// </summary>
        public void Flip(bool onlyReversedFaces)
        {
            // onlyReversedFaces: the flag is cleared by transposing the surface, so the face keeps its direction
            foreach (var f in m_b.m_faces) if (!onlyReversedFaces) f.m_rev = !f.m_rev; else if (f.m_rev && f.m_loops == null) { f.m_srf = f.m_srf.Transposed(); f.m_rev = false; }
        }
        public IEnumerator<BrepFace> GetEnumerator() => m_b.m_faces.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal static class Kinks
    {
        /// <summary>Cuts a NURBS surface at full-multiplicity knot lines where the normal jumps by more than the angle.</summary>
        internal static List<Surface> SplitAtKinks(NurbsSurface s, double angle)
        {
            var res = new List<Surface> { s };
            for (int dir = 0; dir < 2; dir++)
            {
                var next = new List<Surface>();
                foreach (NurbsSurface piece in res)
                {
                    var cuts = new List<double>(); var D = piece.Dom(dir); var O = piece.Dom(1 - dir);
                    foreach (var b in piece.BreaksOf(dir).Skip(1).Reverse().Skip(1).Reverse())
                    {
                        double h = 1e-9 * D.Length; var o = O.Mid; // one-sided normals at the knot line
                        var n0 = dir == 0 ? piece.NormalAt(b - h, o) : piece.NormalAt(o, b - h); var n1 = dir == 0 ? piece.NormalAt(b + h, o) : piece.NormalAt(o, b + h);
                        if (Vector3d.VectorAngle(n0, n1) > Math.Max(angle, 1e-6)) cuts.Add(b);
                    }
                    if (cuts.Count == 0) { next.Add(piece); continue; }
                    var bounds = new List<double> { D.T0 }; bounds.AddRange(cuts); bounds.Add(D.T1);
                    for (int i = 0; i + 1 < bounds.Count; i++) next.Add(SubSurface(piece, dir, bounds[i], bounds[i + 1]));
                }
                res = next;
            }
            return res;
        }
        /// <summary>The part of the surface between two parameters of one direction (row-wise curve trims).</summary>
        internal static NurbsSurface SubSurface(NurbsSurface s, int dir, double a, double b)
        {
            var src = dir == 0 ? (NurbsSurface)s.Transposed() : s;
            // rows along V: trim each row curve in V
            int nu = src.CountU; var rows = new List<NurbsCurve>();
            for (int i = 0; i < nu; i++)
            {
                var pts = new Point3d[src.CountV]; var ws = new double[src.CountV];
                for (int j = 0; j < src.CountV; j++) { pts[j] = src.m_p[i, j]; ws[j] = src.m_w[i, j]; }
                rows.Add((NurbsCurve)new NurbsCurve(src.m_dv, pts, ws, (double[])src.m_kv.Clone()).TrimCore(a, b));
            }
            int nv = rows[0].N; var p = new Point3d[nu, nv]; var w = new double[nu, nv];
            for (int i = 0; i < nu; i++) for (int j = 0; j < nv; j++) { p[i, j] = rows[i].m_p[j]; w[i, j] = rows[i].m_w[j]; }
            var res = new NurbsSurface(src.m_du, src.m_dv, p, w, (double[])src.m_ku.Clone(), rows[0].m_k);
            return dir == 0 ? (NurbsSurface)res.Transposed() : res;
        }
    }

    public partial class BrepEdgeList : IEnumerable<BrepEdge>
    {
        private readonly Brep m_b;
        internal BrepEdgeList(Brep b) { m_b = b; }
        public int Count => m_b.EdgeList().Count;
        public BrepEdge this[int index] => m_b.EdgeList()[index];
        public IEnumerator<BrepEdge> GetEnumerator() => m_b.EdgeList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class BrepCurveList : IEnumerable<Curve>
    {
        private readonly Brep m_b;
        internal BrepCurveList(Brep b) { m_b = b; }
        public int Count => m_b.EdgeList().Count;
        public Curve this[int index] => m_b.EdgeList()[index].m_crv;
        public IEnumerator<Curve> GetEnumerator() => m_b.EdgeList().Select(e => e.m_crv).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Rhino.Geometry
{
    public partial class BrepLoop
    {
        private readonly Curve m_curve;
        internal BrepLoop(Curve curve) { m_curve = curve; }
        public Curve To3dCurve() => m_curve.DuplicateCurve();
    }

    public partial class BrepFace
    {
        /// <summary>The trim loops; an untrimmed face has one outer loop made of its sides.</summary>
        public Collections.BrepLoopList Loops
        {
            get
            {
                if (m_loops != null) return new Collections.BrepLoopList(m_loops.Select(c => new BrepLoop(c)).ToList());
                var sides = Boundaries(); var joined = Curve.JoinCurves(sides, 1e-6, false);
                return new Collections.BrepLoopList(joined.Select(c => new BrepLoop(c)).ToList());
            }
        }
        /// <summary>Splitting the face by closed curves lying on it; the brep comes back with the face replaced by its pieces.
        /// A flat face: each curve inside it trims out a piece, and the rest keeps the curves as holes. A curved untrimmed
        /// face: a curve along one iso-line cuts it there; any other curve cuts out the iso-rectangle around its (u,v)
        /// samples (plain stand-in of a trimmed piece), the rest following as the strips around it.</summary>
        public Brep Split(IEnumerable<Curve> curves, double tolerance)
        {
            double tol = Math.Max(tolerance, 1e-6) * 10; var res = new Brep(); int at = m_brep?.m_faces.IndexOf(this) ?? -1;
            var cs = (curves ?? Enumerable.Empty<Curve>()).Where(c => c != null && c.IsClosed).ToList();
            var pieces = new List<BrepFace>();
            if (m_srf.TryGetPlane(out Plane pl, tol) && (m_loops == null || m_loops.All(l => l.Samples().All(p => Math.Abs(pl.DistanceTo(p)) <= tol))))
                pieces = TrimPieces(cs.Where(c => c.Samples().All(p => Math.Abs(pl.DistanceTo(p)) <= tol && OnFace(p, tol))).ToList(), tol);
            else if (m_loops == null)
            {
                var ns = m_srf.ToNurbsSurface(); var U = ns.Dom(0); var V = ns.Dom(1); double eu = 1e-4 * U.Length, ev = 1e-4 * V.Length;
                var cells = new List<(double u0, double u1, double v0, double v1, bool inside)> { (U.T0, U.T1, V.T0, V.T1, false) };
                foreach (var c in cs)
                {
                    var uv = c.Samples(8).Select(p => { ns.ClosestPoint(p, out double u, out double v); return (p, u, v); }).ToList();
                    if (uv.Any(x => ns.PointAt(x.u, x.v).DistanceTo(x.p) > tol)) continue;
                    double u0 = uv.Min(x => x.u), u1 = uv.Max(x => x.u), v0 = uv.Min(x => x.v), v1 = uv.Max(x => x.v);
                    var next = new List<(double, double, double, double, bool)>();
                    foreach (var k in cells)
                    {
                        // an iso-line across the cell cuts it in two
                        if (u1 - u0 <= eu && u0 > k.u0 + eu && u0 < k.u1 - eu) { next.Add((k.u0, u0, k.v0, k.v1, k.inside)); next.Add((u0, k.u1, k.v0, k.v1, k.inside)); continue; }
                        if (v1 - v0 <= ev && v0 > k.v0 + ev && v0 < k.v1 - ev) { next.Add((k.u0, k.u1, k.v0, v0, k.inside)); next.Add((k.u0, k.u1, v0, k.v1, k.inside)); continue; }
                        // a loop inside the cell: its rectangle and the strips around it
                        if (u1 - u0 > eu && v1 - v0 > ev && u0 >= k.u0 - eu && u1 <= k.u1 + eu && v0 >= k.v0 - ev && v1 <= k.v1 + ev && (u1 - u0 < k.u1 - k.u0 - 2 * eu || v1 - v0 < k.v1 - k.v0 - 2 * ev))
                        {
                            double a0 = Math.Max(u0, k.u0), a1 = Math.Min(u1, k.u1), b0 = Math.Max(v0, k.v0), b1 = Math.Min(v1, k.v1);
                            next.Add((a0, a1, b0, b1, true));
                            if (a0 > k.u0 + eu) next.Add((k.u0, a0, k.v0, k.v1, k.inside));
                            if (a1 < k.u1 - eu) next.Add((a1, k.u1, k.v0, k.v1, k.inside));
                            if (b0 > k.v0 + ev) next.Add((a0, a1, k.v0, b0, k.inside));
                            if (b1 < k.v1 - ev) next.Add((a0, a1, b1, k.v1, k.inside));
                            continue;
                        }
                        next.Add(k);
                    }
                    cells = next;
                }
                if (cells.Count > 1)
                    foreach (var k in cells.OrderByDescending(k => k.inside))
                        pieces.Add(new BrepFace(null, Collections.Kinks.SubSurface(Collections.Kinks.SubSurface(ns, 0, k.u0, k.u1), 1, k.v0, k.v1), m_rev, null));
            }
            for (int i = 0; i < (m_brep?.m_faces.Count ?? 0); i++)
            {
                var f = m_brep.m_faces[i];
                if (i != at || pieces.Count == 0) res.AddFace(f.m_srf.DuplicateSurfaceCore(), f.m_rev, f.m_loops?.Select(c => c.DuplicateCurve()).ToList());
                else foreach (var p in pieces) res.AddFace(p.m_srf, p.m_rev, p.m_loops);
            }
            if (at < 0) { if (pieces.Count == 0) pieces.Add(this); foreach (var p in pieces) res.AddFace(p.m_srf.DuplicateSurfaceCore(), p.m_rev, p.m_loops); }
            return res;
        }
        /// <summary>The pieces that closed curves lying on the face trim out of it: each curve's inside, then the rest with
        /// the curves as holes; none without curves.</summary>
        internal List<BrepFace> TrimPieces(List<Curve> inner, double tol)
        {
            var pieces = new List<BrepFace>(); if (inner.Count == 0) return pieces;
            var loops = m_loops?.Select(c => c.DuplicateCurve()).ToList() ?? Curve.JoinCurves(Boundaries(), tol, false).Take(1).ToList();
            foreach (var c in inner) { pieces.Add(new BrepFace(null, m_srf.DuplicateSurfaceCore(), m_rev, new List<Curve> { c.DuplicateCurve() })); loops.Add(c.DuplicateCurve()); }
            pieces.Add(new BrepFace(null, m_srf.DuplicateSurfaceCore(), m_rev, loops));
            return pieces;
        }
        /// <summary>Whether a point near the face lies within its trim loops (or its domain when untrimmed).</summary>
        internal bool OnFace(Point3d p, double tol)
        {
            ClosestPoint(p, out double u, out double v);
            if (m_loops == null) return PointAt(u, v).DistanceTo(p) <= tol;
            bool Near(Curve l) { l.ClosestPoint(p, out double t); return l.PointAt(t).DistanceTo(p) <= tol; }
            var pl = LoopPlane(); if (!GeoMath.InsidePolygon(m_loops[0].Samples(), pl, p) && !Near(m_loops[0])) return false;
            return !m_loops.Skip(1).Any(h => GeoMath.InsidePolygon(h.Samples(), pl, p) && !Near(h));
        }
        /// <summary>Reverses the face's surface in one direction; the face keeps its side (its orientation flag turns).</summary>
        public Surface Reverse(int direction, bool inPlace)
        {
            var r = m_srf.Reversed(direction);
            if (!inPlace) return r;
            m_srf = r; m_rev = !m_rev; m_brep?.Changed(); return this;
        }
    }

    public abstract partial class Surface
    {
        internal virtual Surface Reversed(int direction) => ToNurbsSurface().Reversed(direction);
    }

    public partial class NurbsSurface
    {
        public Collections.NurbsSurfaceKnotList KnotsU => new Collections.NurbsSurfaceKnotList(m_ku);
        public Collections.NurbsSurfaceKnotList KnotsV => new Collections.NurbsSurfaceKnotList(m_kv);
        internal override Surface Reversed(int direction)
        {
            var s = (NurbsSurface)DuplicateSurfaceCore(); int nu = CountU, nv = CountV;
            for (int i = 0; i < nu; i++) for (int j = 0; j < nv; j++)
                {
                    int si = direction == 0 ? nu - 1 - i : i, sj = direction == 0 ? j : nv - 1 - j;
                    s.m_p[i, j] = m_p[si, sj]; s.m_w[i, j] = m_w[si, sj];
                }
            var k = direction == 0 ? m_ku : m_kv; var d = Dom(direction);
            var rk = k.Select(x => d.T0 + d.T1 - x).Reverse().ToArray();
            if (direction == 0) s.m_ku = rk; else s.m_kv = rk;
            return s;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public partial class BrepLoopList : IEnumerable<BrepLoop>
    {
        private readonly List<BrepLoop> m_l;
        internal BrepLoopList(List<BrepLoop> loops) { m_l = loops; }
        public BrepLoop this[int index] => m_l[index];
        public IEnumerator<BrepLoop> GetEnumerator() => m_l.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Knots as Rhino counts them (without the outermost end knot on each side).</summary>
    public partial class NurbsSurfaceKnotList
    {
        private readonly double[] m_k;
        internal NurbsSurfaceKnotList(double[] fullKnots) { m_k = fullKnots; }
        public int Count => m_k.Length - 2;
    }
}
