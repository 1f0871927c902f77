// Plain stand-in of RhinoCommon (the host's geometry library): meshes keep vertices and faces; closedness,
// normals' orientation, welding, hole filling and subdivision are computed from that data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public struct MeshFace
    {
        public int A, B, C, D;
        public MeshFace(int a, int b, int c) { A = a; B = b; C = c; D = c; }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public bool IsTriangle => C == D;
        internal int[] Corners => IsTriangle ? new[] { A, B, C } : new[] { A, B, C, D };
        public override string ToString() => IsTriangle ? string.Format("T({0},{1},{2})", A, B, C) : string.Format("Q({0},{1},{2},{3})", A, B, C, D);
    }

    public class MeshingParameters
    {
        public static MeshingParameters Default => new MeshingParameters();
        public static MeshingParameters DefaultAnalysisMesh => new MeshingParameters { m_density = 24 };
        internal int m_density = 16;
        public double Tolerance { get; set; }
        public bool JaggedSeams { get; set; }
        public bool ClosedObjectPostProcess { get; set; }
    }

    public partial class Mesh
    {
        internal List<Point3f> m_v = new List<Point3f>();
        internal List<MeshFace> m_f = new List<MeshFace>();
        public Mesh() { }
        public MeshVertexList Vertices => new MeshVertexList(this);
        public MeshFaceList Faces => new MeshFaceList(this);
        public override bool IsValid => m_v.Count > 0 && m_f.Count > 0 && m_f.All(f => f.Corners.All(i => i >= 0 && i < m_v.Count));
        internal override void CollectPoints(List<Point3d> pts) { foreach (var v in m_v) pts.Add(v); }
        internal override void ApplyTransform(Transform xf) { for (int i = 0; i < m_v.Count; i++) m_v[i] = (Point3f)(xf * (Point3d)m_v[i]); }
        internal override GeometryBase DuplicateGeometry() => DuplicateMesh();
        public Mesh DuplicateMesh() => new Mesh { m_v = new List<Point3f>(m_v), m_f = new List<MeshFace>(m_f) };
        public void Append(Mesh other)
        {
            if (other == null) return; int b = m_v.Count; m_v.AddRange(other.m_v);
            foreach (var f in other.m_f) m_f.Add(new MeshFace(f.A + b, f.B + b, f.C + b, f.D + b));
        }
        public void Append(IEnumerable<Mesh> meshes) { foreach (var m in meshes) Append(m); }

        /// <summary>Vertex ids merged by position (so that faces meeting at a seam count as neighbours).</summary>
        private int[] PositionIds()
        {
            var ids = new int[m_v.Count]; var map = new Dictionary<(long, long, long), int>();
            double q = 1e5 / Math.Max(1, GetBoundingBox(false).Diagonal.Length);
            for (int i = 0; i < m_v.Count; i++)
            {
                var key = ((long)Math.Round(m_v[i].X * q), (long)Math.Round(m_v[i].Y * q), (long)Math.Round(m_v[i].Z * q));
                if (!map.TryGetValue(key, out int id)) map[key] = id = map.Count;
                ids[i] = id;
            }
            return ids;
        }
        private Dictionary<(int, int), List<int>> EdgeFaces(int[] ids)
        {
            var d = new Dictionary<(int, int), List<int>>();
            for (int fi = 0; fi < m_f.Count; fi++)
            {
                var c = m_f[fi].Corners;
                for (int k = 0; k < c.Length; k++)
                {
                    int a = ids[c[k]], b = ids[c[(k + 1) % c.Length]]; if (a == b) continue;
                    var key = a < b ? (a, b) : (b, a);
                    if (!d.TryGetValue(key, out var l)) d[key] = l = new List<int>();
                    l.Add(fi);
                }
            }
            return d;
        }
        /// <summary>Closed when every edge is shared by two faces.</summary>
        public bool IsClosed => m_f.Count > 0 && EdgeFaces(PositionIds()).Values.All(l => l.Count == 2);
        /// <summary>Turns faces so that neighbours agree (walks from the first face of each part); returns how many were turned.</summary>
        public int UnifyNormals()
        {
            var ids = PositionIds(); var ef = EdgeFaces(ids); var done = new bool[m_f.Count]; int flipped = 0;
            for (int s = 0; s < m_f.Count; s++)
            {
                if (done[s]) continue; done[s] = true; var queue = new Queue<int>(); queue.Enqueue(s);
                while (queue.Count > 0)
                {
                    int fi = queue.Dequeue(); var c = m_f[fi].Corners;
                    for (int k = 0; k < c.Length; k++)
                    {
                        int a = ids[c[k]], b = ids[c[(k + 1) % c.Length]]; if (a == b) continue;
                        foreach (var nb in ef[a < b ? (a, b) : (b, a)])
                        {
                            if (done[nb]) continue;
                            var nc = m_f[nb].Corners; bool same = false;
                            for (int j = 0; j < nc.Length; j++) if (ids[nc[j]] == a && ids[nc[(j + 1) % nc.Length]] == b) same = true;
                            if (same) { Flip(nb); flipped++; }
                            done[nb] = true; queue.Enqueue(nb);
                        }
                    }
                }
            }
            if (IsClosed && SignedVolume() < 0) { for (int i = 0; i < m_f.Count; i++) Flip(i); flipped = m_f.Count - flipped; }
            return flipped;
        }
        private void Flip(int fi) { var f = m_f[fi]; m_f[fi] = f.IsTriangle ? new MeshFace(f.A, f.C, f.B) : new MeshFace(f.A, f.D, f.C, f.B); }
        internal double SignedVolume()
        {
            double v = 0;
            foreach (var f in m_f)
            {
                var c = f.Corners;
                for (int k = 1; k + 1 < c.Length; k++)
                    v += new Vector3d(m_v[c[0]]) * Vector3d.CrossProduct(new Vector3d(m_v[c[k]]), new Vector3d(m_v[c[k + 1]])) / 6;
            }
            return v;
        }
        /// <summary>Merges vertices at the same place (the angle is not used: every coincident pair is merged).</summary>
        public void Weld(double angleToleranceRadians)
        {
            var ids = PositionIds(); var first = new Dictionary<int, int>(); var nv = new List<Point3f>(); var map = new int[m_v.Count];
            for (int i = 0; i < m_v.Count; i++) { if (!first.TryGetValue(ids[i], out int k)) { first[ids[i]] = k = nv.Count; nv.Add(m_v[i]); } map[i] = k; }
            m_v = nv; m_f = m_f.Select(f => new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D])).ToList();
        }
        /// <summary>Closes each loop of naked edges with a fan around its centre.</summary>
        public bool FillHoles()
        {
            var ids = PositionIds(); var ef = EdgeFaces(ids); var rep = new Dictionary<int, int>();
            for (int i = 0; i < ids.Length; i++) if (!rep.ContainsKey(ids[i])) rep[ids[i]] = i;
            // directed naked edges, reversed so the new faces agree with their neighbours
            var next = new Dictionary<int, int>();
            foreach (var fi in Enumerable.Range(0, m_f.Count))
            {
                var c = m_f[fi].Corners;
                for (int k = 0; k < c.Length; k++)
                {
                    int a = ids[c[k]], b = ids[c[(k + 1) % c.Length]]; if (a == b) continue;
                    if (ef[a < b ? (a, b) : (b, a)].Count == 1) next[b] = a;
                }
            }
            bool any = false;
            while (next.Count > 0)
            {
                int start = next.Keys.First(), cur = start; var loop = new List<int>();
                while (next.TryGetValue(cur, out int n)) { loop.Add(cur); next.Remove(cur); cur = n; if (cur == start) break; }
                if (loop.Count < 3 || cur != start) continue;
                var c = new Point3d(); foreach (var id in loop) c += (Point3d)m_v[rep[id]]; c /= loop.Count;
                int ci = m_v.Count; m_v.Add((Point3f)c);
                for (int k = 0; k < loop.Count; k++) m_f.Add(new MeshFace(rep[loop[k]], rep[loop[(k + 1) % loop.Count]], ci));
                any = true;
            }
            return any || IsClosed;
        }
        /// <summary>Plain stand-in: no self-intersection search is made; the outputs are empty.</summary>
        public bool GetSelfIntersections(double tolerance, out Polyline[] perforations, bool overlapsPolylines, out Polyline[] overlapsPolylinesResult, bool overlapsMesh, out Mesh overlapsMeshResult, Rhino.FileIO.TextLog textLog, System.Threading.CancellationToken cancel, IProgress<double> progress)
        {
            // triangles (quads split) that share no vertex position are crossed pairwise; the crossing segments are chained
            var ids = PositionIds(); var tris = new List<int[]>();
            foreach (var f in m_f) { tris.Add(new[] { f.A, f.B, f.C }); if (!f.IsTriangle) tris.Add(new[] { f.A, f.C, f.D }); }
            var boxes = tris.Select(t => new BoundingBox(t.Select(i => (Point3d)m_v[i]))).ToList();
            var order = Enumerable.Range(0, tris.Count).OrderBy(i => boxes[i].Min.X).ToList();
            double tol = Math.Max(tolerance, 1e-9); var segs = new List<Curve>();
            for (int a = 0; a < order.Count; a++)
            {
                if (cancel.IsCancellationRequested) break;
                int i = order[a]; var bi = boxes[i];
                for (int b = a + 1; b < order.Count && boxes[order[b]].Min.X <= bi.Max.X + tol; b++)
                {
                    int j = order[b]; var bj = boxes[j];
                    if (bj.Min.Y > bi.Max.Y + tol || bj.Max.Y < bi.Min.Y - tol || bj.Min.Z > bi.Max.Z + tol || bj.Max.Z < bi.Min.Z - tol) continue;
                    if (tris[i].Any(x => tris[j].Any(y => ids[x] == ids[y]))) continue;
                    var s = TriTri(tris[i].Select(k => (Point3d)m_v[k]).ToArray(), tris[j].Select(k => (Point3d)m_v[k]).ToArray(), tol);
                    if (s.HasValue) segs.Add(new LineCurve(s.Value));
                }
            }
            perforations = Curve.JoinCurves(segs, tol * 10, false).Select(c => c.TryGetPolyline(out Polyline pl) ? pl : new Polyline(new[] { c.PointAtStart, c.PointAtEnd })).ToArray();
            // The overlap outputs are never filled here: overlapsPolylinesResult is always an
            // empty array, and overlapsMeshResult is an empty mesh when overlapsMesh is true and
            // null otherwise. RhinoCommon computes the overlaps and returns them in these outputs
            // when they are asked for. textLog and progress are not read.
            overlapsPolylinesResult = new Polyline[0]; overlapsMeshResult = overlapsMesh ? new Mesh() : null;
            return perforations.Length > 0;
        }
        /// <summary>The segment where two triangles cross (none when they miss or lie in one plane).</summary>
        private static Line? TriTri(Point3d[] p, Point3d[] q, double tol)
        {
            var np = Vector3d.CrossProduct(p[1] - p[0], p[2] - p[0]); var nq = Vector3d.CrossProduct(q[1] - q[0], q[2] - q[0]);
            if (!np.Unitize() || !nq.Unitize()) return null;
            var dir = Vector3d.CrossProduct(np, nq); if (dir.Length < 1e-12) return null;
            // each triangle's stretch along the planes' common line
            bool Cut(Point3d[] t, Point3d o, Vector3d n, out Point3d s0, out Point3d s1)
            {
                var d = t.Select(x => (x - o) * n).ToArray(); var pts = new List<Point3d>(); s0 = s1 = Point3d.Unset;
                if (d.All(x => x > tol) || d.All(x => x < -tol)) return false;
                for (int k = 0; k < 3; k++)
                {
                    double da = d[k], db = d[(k + 1) % 3];
                    if (Math.Abs(da) <= tol) pts.Add(t[k]);
                    else if (Math.Abs(db) > tol && (da < 0) != (db < 0)) pts.Add(t[k] + (t[(k + 1) % 3] - t[k]) * (da / (da - db)));
                }
                if (pts.Count < 2) return false;
                s0 = pts.OrderBy(x => new Vector3d(x) * dir).First(); s1 = pts.OrderBy(x => new Vector3d(x) * dir).Last(); return true;
            }
            if (!Cut(p, q[0], nq, out var a0, out var a1) || !Cut(q, p[0], np, out var b0, out var b1)) return null;
            double ta0 = new Vector3d(a0) * dir, ta1 = new Vector3d(a1) * dir, tb0 = new Vector3d(b0) * dir, tb1 = new Vector3d(b1) * dir;
            var s = ta0 > tb0 ? a0 : b0; var e = ta1 < tb1 ? a1 : b1;
            if ((new Vector3d(e) - new Vector3d(s)) * dir < tol * dir.Length) return null;
            return new Line(s, e);
        }
        /// <summary>Plain stand-in of edge softening: a copy of the mesh.</summary>
        public Mesh WithEdgeSoftening(double softeningRadius, bool chamfer, bool faceted, bool force, double angleThreshold) => DuplicateMesh();

        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            if (brep == null) return new Mesh[0];
            // Only the internal density drives the tessellation here (16 by default, 24 for
            // DefaultAnalysisMesh). Tolerance, JaggedSeams and ClosedObjectPostProcess are
            // ignored, whereas RhinoCommon meshes according to the settings in its meshing
            // parameters.
            int density = meshingParameters?.m_density ?? 16;
            return brep.m_faces.Select(f =>
            {
                var v = new List<Point3d>(); var t = new List<int[]>(); f.Tessellate(v, t, density);
                var m = new Mesh(); m.m_v = v.Select(p => (Point3f)p).ToList(); m.m_f = t.Select(x => new MeshFace(x[0], x[1], x[2])).ToList(); return m;
            }).ToArray();
        }
        public static Mesh CreateFromPlane(Plane plane, Interval xInterval, Interval yInterval, int xCount, int yCount)
        {
            var m = new Mesh(); xCount = Math.Max(1, xCount); yCount = Math.Max(1, yCount);
            for (int j = 0; j <= yCount; j++) for (int i = 0; i <= xCount; i++) m.m_v.Add((Point3f)plane.PointAt(xInterval.ParameterAt((double)i / xCount), yInterval.ParameterAt((double)j / yCount)));
            for (int j = 0; j < yCount; j++) for (int i = 0; i < xCount; i++) { int a = j * (xCount + 1) + i; m.m_f.Add(new MeshFace(a, a + 1, a + xCount + 2, a + xCount + 1)); }
            return m;
        }
        /// <summary>The SubD's limit approximated by Catmull-Clark steps of its control mesh.</summary>
        public static Mesh CreateFromSubD(SubD subd, int displayDensity)
        {
            if (subd == null) return null;
            var m = subd.m_mesh.DuplicateMesh(); m.Weld(Math.PI);
            for (int i = 0; i < Math.Max(1, Math.Min(displayDensity, 4)); i++) m = m.CatmullClark();
            return m;
        }
        internal Mesh CatmullClark()
        {
            var fp = m_f.Select(f => { var c = new Point3d(); foreach (var i in f.Corners) c += (Point3d)m_v[i]; return c / f.Corners.Length; }).ToList();
            var edges = new Dictionary<(int, int), List<int>>();
            for (int fi = 0; fi < m_f.Count; fi++) { var c = m_f[fi].Corners; for (int k = 0; k < c.Length; k++) { int a = c[k], b = c[(k + 1) % c.Length]; var key = a < b ? (a, b) : (b, a); if (!edges.TryGetValue(key, out var l)) edges[key] = l = new List<int>(); l.Add(fi); } }
            var res = new Mesh(); var ep = new Dictionary<(int, int), int>();
            var vFaces = new List<int>[m_v.Count]; var vEdges = new List<(int, int)>[m_v.Count];
            for (int i = 0; i < m_v.Count; i++) { vFaces[i] = new List<int>(); vEdges[i] = new List<(int, int)>(); }
            for (int fi = 0; fi < m_f.Count; fi++) foreach (var i in m_f[fi].Corners) vFaces[i].Add(fi);
            foreach (var e in edges.Keys) { vEdges[e.Item1].Add(e); vEdges[e.Item2].Add(e); }
            for (int i = 0; i < m_v.Count; i++)
            {
                Point3d p = m_v[i]; int n = vFaces[i].Count;
                bool boundary = vEdges[i].Any(e => edges[e].Count < 2);
                if (n == 0) { res.m_v.Add(m_v[i]); continue; }
                if (boundary)
                {
                    var be = vEdges[i].Where(e => edges[e].Count < 2).ToList(); var s = p * 6;
                    foreach (var e in be) s += (Point3d)m_v[e.Item1 == i ? e.Item2 : e.Item1];
                    res.m_v.Add((Point3f)(s / (6 + be.Count))); continue;
                }
                var F = new Point3d(); foreach (var f in vFaces[i]) F += fp[f]; F /= n;
                var R = new Point3d(); foreach (var e in vEdges[i]) R += ((Point3d)m_v[e.Item1] + (Point3d)m_v[e.Item2]) / 2; R /= vEdges[i].Count;
                res.m_v.Add((Point3f)((F + R * 2 + p * (n - 3)) / n));
            }
            foreach (var kv in edges)
            {
                var e = kv.Key; var mid = ((Point3d)m_v[e.Item1] + (Point3d)m_v[e.Item2]);
                var pt = kv.Value.Count == 2 ? (mid + fp[kv.Value[0]] + fp[kv.Value[1]]) / 4 : mid / 2;
                ep[e] = res.m_v.Count; res.m_v.Add((Point3f)pt);
            }
            for (int fi = 0; fi < m_f.Count; fi++)
            {
                int fc = res.m_v.Count; res.m_v.Add((Point3f)fp[fi]); var c = m_f[fi].Corners;
                for (int k = 0; k < c.Length; k++)
                {
                    int a = c[k], prev = c[(k + c.Length - 1) % c.Length], nxt = c[(k + 1) % c.Length];
                    res.m_f.Add(new MeshFace(a, ep[a < nxt ? (a, nxt) : (nxt, a)], fc, ep[a < prev ? (a, prev) : (prev, a)]));
                }
            }
            return res;
        }

        internal override void Write(BinaryWriter w)
        {
            w.Write(m_v.Count); foreach (var v in m_v) { w.Write(v.X); w.Write(v.Y); w.Write(v.Z); }
            w.Write(m_f.Count); foreach (var f in m_f) { w.Write(f.A); w.Write(f.B); w.Write(f.C); w.Write(f.D); }
        }
        internal static Mesh Read(BinaryReader r)
        {
            var m = new Mesh(); int nv = r.ReadInt32();
            for (int i = 0; i < nv; i++) m.m_v.Add(new Point3f(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
            int nf = r.ReadInt32(); for (int i = 0; i < nf; i++) m.m_f.Add(new MeshFace(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));
            return m;
        }
        public override string ToString() => string.Format("Mesh ({0} vertices, {1} faces)", m_v.Count, m_f.Count);
    }

    public partial class SubD
    {
        internal Mesh m_mesh = new Mesh();
        public static SubD CreateFromMesh(Mesh mesh) => mesh == null ? null : new SubD { m_mesh = mesh.DuplicateMesh() };
        public override bool IsValid => m_mesh.IsValid;
        internal override void CollectPoints(List<Point3d> pts) => m_mesh.CollectPoints(pts);
        internal override void ApplyTransform(Transform xf) => m_mesh.ApplyTransform(xf);
        internal override GeometryBase DuplicateGeometry() => new SubD { m_mesh = m_mesh.DuplicateMesh() };
        /// <summary>A brep with one bilinear face per face of the limit mesh (one subdivision step).</summary>
        public Brep ToBrep() => ToBrep(SubDToBrepOptions.Default);
        public Brep ToBrep(SubDToBrepOptions options)
        {
            // options is never read in this stub, so Default, DefaultPacked and DefaultUnpacked
            // all give the same brep. RhinoCommon builds the brep from the SubD's limit surface
            // and uses the options to decide how faces are packed.
            var m = Mesh.CreateFromSubD(this, 1); var b = new Brep();
            foreach (var f in m.m_f)
            {
                Point3d P(int i) => m.m_v[i];
                b.AddFace(Brep.Bilinear(P(f.A), P(f.B), P(f.C), P(f.D)));
            }
            return b;
        }
        internal override void Write(BinaryWriter w) => m_mesh.Write(w);
        internal static SubD Read(BinaryReader r) => new SubD { m_mesh = Mesh.Read(r) };
        public override string ToString() => string.Format("SubD ({0} control vertices, {1} faces)", m_mesh.m_v.Count, m_mesh.m_f.Count);
    }

    public class SubDToBrepOptions
    {
        private readonly string m_name;
        private SubDToBrepOptions(string name) { m_name = name; }
        public static SubDToBrepOptions Default => new SubDToBrepOptions("Default");
        public static SubDToBrepOptions DefaultPacked => new SubDToBrepOptions("DefaultPacked");
        public static SubDToBrepOptions DefaultUnpacked => new SubDToBrepOptions("DefaultUnpacked");
        public override string ToString() => m_name;
    }
}

namespace Rhino.Geometry.Collections
{
    public partial class MeshVertexList
    {
        private readonly Mesh m_m;
        internal MeshVertexList(Mesh m) { m_m = m; }
        public int Count => m_m.m_v.Count;
        public Point3f this[int index] { get => m_m.m_v[index]; set => m_m.m_v[index] = value; }
        public int Add(double x, double y, double z) { m_m.m_v.Add(new Point3f((float)x, (float)y, (float)z)); return m_m.m_v.Count - 1; }
    }

    public class MeshFaceList
    {
        private readonly Mesh m_m;
        internal MeshFaceList(Mesh m) { m_m = m; }
        public int Count => m_m.m_f.Count;
        public int AddFace(int a, int b, int c) { m_m.m_f.Add(new MeshFace(a, b, c)); return m_m.m_f.Count - 1; }
        public int AddFace(int a, int b, int c, int d) { m_m.m_f.Add(new MeshFace(a, b, c, d)); return m_m.m_f.Count - 1; }
    }
}
