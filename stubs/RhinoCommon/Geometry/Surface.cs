// Plain stand-in of RhinoCommon (the host's geometry library): surfaces. NURBS surfaces keep their control-point
// grid, weights, knots and degrees and evaluate them; closest points, sizes, iso curves and frames are computed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public abstract partial class Surface
    {
        internal abstract Interval Dom(int dir);
        internal abstract void SetDom(int dir, Interval d);
        internal abstract void Evaluate(double u, double v, out Point3d p, out Vector3d du, out Vector3d dv);
        internal abstract double[] BreaksOf(int dir);
        public abstract NurbsSurface ToNurbsSurface();
        internal abstract Surface Transposed();
        internal abstract Surface DuplicateSurfaceCore();
        /// <summary>
        /// Surfaces that don't override this report degree 3 in both directions whatever their
        /// shape, while RhinoCommon reads the degree from the underlying surface. NurbsSurface and
        /// PlaneSurface override it here. The value also sets the ClosestPoint sample density.
        /// </summary>
        public virtual int Degree(int direction) => 3;

        internal override GeometryBase DuplicateGeometry() => DuplicateSurfaceCore();
        internal IEnumerable<double> Samples(int dir, int perSpan)
        {
            var b = BreaksOf(dir);
            for (int i = 0; i + 1 < b.Length; i++) for (int k = 0; k < perSpan; k++) yield return b[i] + (b[i + 1] - b[i]) * k / perSpan;
            yield return b[b.Length - 1];
        }
        internal override void CollectPoints(List<Point3d> pts)
        {
            var us = Samples(0, 6).ToArray(); var vs = Samples(1, 6).ToArray();
            foreach (var u in us) foreach (var v in vs) pts.Add(PointAt(u, v));
        }

        public Interval Domain(int direction) => Dom(direction);
        public bool SetDomain(int direction, Interval domain) { if (!domain.IsIncreasing) return false; SetDom(direction, domain); return true; }
        public Point3d PointAt(double u, double v) { Evaluate(u, v, out var p, out _, out _); return p; }
        public virtual Vector3d NormalAt(double u, double v)
        {
            Evaluate(u, v, out _, out var du, out var dv); var n = Vector3d.CrossProduct(du, dv);
            if (n.IsTiny(1e-20))
            {
                // singular point (a pole): look a little inside the domain
                var U = Dom(0); var V = Dom(1); double h = 1e-5;
                double u2 = RhinoMath.Clamp(u, U.T0 + h * U.Length, U.T1 - h * U.Length), v2 = RhinoMath.Clamp(v, V.T0 + h * V.Length, V.T1 - h * V.Length);
                Evaluate(u2, v2, out _, out du, out dv); n = Vector3d.CrossProduct(du, dv);
            }
            n.Unitize(); return n;
        }
        public bool FrameAt(double u, double v, out Plane frame)
        {
            Evaluate(u, v, out var p, out var du, out var dv);
            var n = NormalAt(u, v); if (du.IsTiny(1e-20)) du = Vector3d.CrossProduct(dv, n);
            frame = new Plane(p, du, Vector3d.CrossProduct(n, du)); return true;
        }
        public virtual bool IsClosed(int direction)
        {
            var D = Dom(direction); var O = Dom(1 - direction); var bb = GetBoundingBox(false); double tol = 1e-7 * Math.Max(1, bb.Diagonal.Length);
            for (int i = 0; i <= 8; i++)
            {
                double o = O.ParameterAt(i / 8.0);
                var a = direction == 0 ? PointAt(D.T0, o) : PointAt(o, D.T0); var b = direction == 0 ? PointAt(D.T1, o) : PointAt(o, D.T1);
                if (a.DistanceTo(b) > tol) return false;
            }
            return true;
        }
        public bool IsPlanar() => IsPlanar(1e-8);
        public bool IsPlanar(double tolerance) => TryGetPlane(out _, tolerance);
        public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, 1e-8);
        public bool TryGetPlane(out Plane plane, double tolerance)
        {
            var pts = new List<Point3d>(); CollectPoints(pts);
            Plane.FitPlaneToPoints(pts, out plane);
            var U = Dom(0); var V = Dom(1); var n = NormalAt(U.Mid, V.Mid);
            if (n * plane.ZAxis < 0) plane.Flip();
            var pl = plane; var bb = new BoundingBox(pts); double tol = Math.Max(tolerance, 1e-9 * bb.Diagonal.Length);
            return pts.All(p => Math.Abs(pl.DistanceTo(p)) <= tol);
        }
        /// <summary>Closest point: a grid search (about 64 samples a direction at most, one a span at least), then Gauss-Newton steps inside the domain.</summary>
        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            int Per(int dir) { int spans = BreaksOf(dir).Length - 1, per = Math.Max(6, 2 * Degree(dir)); return spans * per <= 64 ? per : Math.Max(1, 64 / spans); }
            var us = Samples(0, Per(0)).ToArray(); var vs = Samples(1, Per(1)).ToArray();
            double best = double.MaxValue; u = us[0]; v = vs[0];
            foreach (var a in us) foreach (var b in vs) { double d = PointAt(a, b).DistanceToSquared(testPoint); if (d < best) { best = d; u = a; v = b; } }
            var U = Dom(0); var V = Dom(1);
            for (int it = 0; it < 30; it++)
            {
                Evaluate(u, v, out var p, out var du, out var dv); var r = testPoint - p;
                double a11 = du * du, a12 = du * dv, a22 = dv * dv, b1 = du * r, b2 = dv * r, det = a11 * a22 - a12 * a12;
                if (Math.Abs(det) < 1e-30) break;
                double su = (b1 * a22 - b2 * a12) / det, sv = (a11 * b2 - a12 * b1) / det;
                double nu = RhinoMath.Clamp(u + su, U.Min, U.Max), nv = RhinoMath.Clamp(v + sv, V.Min, V.Max);
                if (PointAt(nu, nv).DistanceToSquared(testPoint) > r.SquareLength) { nu = RhinoMath.Clamp(u + su / 2, U.Min, U.Max); nv = RhinoMath.Clamp(v + sv / 2, V.Min, V.Max); if (PointAt(nu, nv).DistanceToSquared(testPoint) > r.SquareLength) break; }
                bool done = Math.Abs(nu - u) < 1e-14 * Math.Max(1, U.Length) && Math.Abs(nv - v) < 1e-14 * Math.Max(1, V.Length);
                u = nu; v = nv; if (done) break;
            }
            // This always reports success, even when refinement stops at once because the system
            // was singular or both trial steps increased the distance. RhinoCommon's ClosestPoint
            // can return false.
            return true;
        }
        /// <summary>The longest iso-curve lengths across and along the surface.</summary>
        public bool GetSurfaceSize(out double width, out double height)
        {
            width = 0; height = 0; var U = Dom(0); var V = Dom(1);
            for (int k = 0; k <= 4; k++)
            {
                double lu = 0, lv = 0; Point3d pu = PointAt(U.T0, V.ParameterAt(k / 4.0)), pv = PointAt(U.ParameterAt(k / 4.0), V.T0);
                for (int i = 1; i <= 64; i++)
                {
                    var qu = PointAt(U.ParameterAt(i / 64.0), V.ParameterAt(k / 4.0)); lu += pu.DistanceTo(qu); pu = qu;
                    var qv = PointAt(U.ParameterAt(k / 4.0), V.ParameterAt(i / 64.0)); lv += pv.DistanceTo(qv); pv = qv;
                }
                width = Math.Max(width, lu); height = Math.Max(height, lv);
            }
            return true;
        }
        /// <summary>Direction 0: the curve runs along U at v = c; direction 1: along V at u = c.</summary>
        public virtual Curve IsoCurve(int direction, double constantParameter)
        {
            var ns = ToNurbsSurface(); return ns.IsoCurve(direction, constantParameter);
        }
        public Surface Transpose() => Transposed();
        /// <summary>
        /// The inPlace flag is ignored: a transposed copy is always returned and this surface stays
        /// unchanged, whereas RhinoCommon modifies this surface when inPlace is true.
        /// </summary>
        public Surface Transpose(bool inPlace) => Transposed();
        public virtual Brep ToBrep() => Brep.CreateFromSurface(this);
        /// <summary>A curve on the surface: the (u, v) pairs are interpolated in parameter space, and the surface points
        /// along that parameter curve are interpolated in space.</summary>
        public NurbsCurve InterpolatedCurveOnSurfaceUV(IEnumerable<Point2d> points, double tolerance)
        {
            // The tolerance argument is never read. The result is always the interpolation of 16
            // surface samples per input span, while RhinoCommon fits the curve to the given
            // tolerance.
            var uv = points.Select(p => new Point3d(p.X, p.Y, 0)).ToList(); if (uv.Count < 2) return null;
            var c = NurbsCurve.Interpolate(uv, Math.Min(3, uv.Count - 1)); var d = c.GetDomain(); int n = 16 * (uv.Count - 1);
            var pts = Enumerable.Range(0, n + 1).Select(i => { var q = c.Eval(d.ParameterAt((double)i / n)); return PointAt(q.X, q.Y); }).ToList();
            return NurbsCurve.Interpolate(pts, 3);
        }
        /// <summary>Offset along the normals: exact for planes, control points moved along the normal at their Greville parameters otherwise.</summary>
        public virtual Surface Offset(double distance, double tolerance)
        {
            // The tolerance argument is never read, and for non-planar surfaces the moved control
            // points only approximate the offset, with no check of the deviation. RhinoCommon
            // builds its offset to within the given tolerance.
            var ns = ToNurbsSurface(); var gu = ns.Greville(0); var gv = ns.Greville(1);
            var moved = (NurbsSurface)ns.DuplicateSurfaceCore();
            for (int i = 0; i < gu.Length; i++) for (int j = 0; j < gv.Length; j++) moved.m_p[i, j] = ns.m_p[i, j] + NormalAt(gu[i], gv[j]) * distance;
            return moved;
        }
        public override string ToString()
        {
            GetSurfaceSize(out double w, out double h);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} (degree {1}x{2}, {3:0.###} x {4:0.###})", GetType().Name, Degree(0), Degree(1), w, h);
        }
    }

    public partial class NurbsSurface
    {
        internal int m_du, m_dv; internal Point3d[,] m_p; internal double[,] m_w; internal double[] m_ku, m_kv;
        internal NurbsSurface(int du, int dv, Point3d[,] p, double[,] w, double[] ku, double[] kv)
        {
            m_du = du; m_dv = dv; m_p = p; m_ku = ku; m_kv = kv;
            if (w == null) { w = new double[p.GetLength(0), p.GetLength(1)]; for (int i = 0; i < p.GetLength(0); i++) for (int j = 0; j < p.GetLength(1); j++) w[i, j] = 1; }
            m_w = w;
        }
        internal int CountU => m_p.GetLength(0);
        internal int CountV => m_p.GetLength(1);
        public NurbsSurfacePointList Points => new NurbsSurfacePointList(this);
        public override int Degree(int direction) => direction == 0 ? m_du : m_dv;
        internal override Interval Dom(int dir) => dir == 0 ? new Interval(m_ku[m_du], m_ku[CountU]) : new Interval(m_kv[m_dv], m_kv[CountV]);
        internal override void SetDom(int dir, Interval d)
        {
            var k = dir == 0 ? m_ku : m_kv; var old = Dom(dir); double s = d.Length / old.Length;
            for (int i = 0; i < k.Length; i++) k[i] = d.T0 + (k[i] - old.T0) * s;
        }
        internal override double[] BreaksOf(int dir)
        {
            var k = dir == 0 ? m_ku : m_kv; var D = Dom(dir); var res = new List<double> { D.T0 };
            foreach (var x in k) if (x > res[res.Count - 1] && x < D.T1) res.Add(x);
            res.Add(D.T1); return res.ToArray();
        }
        internal override void Evaluate(double u, double v, out Point3d p, out Vector3d du, out Vector3d dv)
        {
            int su = NurbsCurve.FindSpan(m_ku, m_du, CountU, u), sv = NurbsCurve.FindSpan(m_kv, m_dv, CountV, v);
            var Nu = new double[m_du + 1]; var dNu = new double[m_du + 1]; var Nv = new double[m_dv + 1]; var dNv = new double[m_dv + 1];
            NurbsCurve.Basis(m_ku, m_du, su, u, Nu, dNu); NurbsCurve.Basis(m_kv, m_dv, sv, v, Nv, dNv);
            var A = new Vector3d(); var Au = new Vector3d(); var Av = new Vector3d(); double W = 0, Wu = 0, Wv = 0;
            for (int a = 0; a <= m_du; a++)
                for (int b = 0; b <= m_dv; b++)
                {
                    int i = su - m_du + a, j = sv - m_dv + b; double w = m_w[i, j]; var h = new Vector3d(m_p[i, j]) * w;
                    A += Nu[a] * Nv[b] * h; Au += dNu[a] * Nv[b] * h; Av += Nu[a] * dNv[b] * h;
                    W += Nu[a] * Nv[b] * w; Wu += dNu[a] * Nv[b] * w; Wv += Nu[a] * dNv[b] * w;
                }
            var c = A / W; p = new Point3d(c); du = (Au - Wu * c) / W; dv = (Av - Wv * c) / W;
        }
        internal double[] Greville(int dir)
        {
            var k = dir == 0 ? m_ku : m_kv; int p = dir == 0 ? m_du : m_dv; int n = dir == 0 ? CountU : CountV; var D = Dom(dir);
            var g = new double[n]; for (int i = 0; i < n; i++) { double s = 0; for (int j = 1; j <= p; j++) s += k[i + j]; g[i] = RhinoMath.Clamp(s / p, D.T0, D.T1); }
            return g;
        }
        public override NurbsSurface ToNurbsSurface() => (NurbsSurface)DuplicateSurfaceCore();
        internal override Surface DuplicateSurfaceCore() => new NurbsSurface(m_du, m_dv, (Point3d[,])m_p.Clone(), (double[,])m_w.Clone(), (double[])m_ku.Clone(), (double[])m_kv.Clone());
        internal override void ApplyTransform(Transform xf) { for (int i = 0; i < CountU; i++) for (int j = 0; j < CountV; j++) m_p[i, j] = xf * m_p[i, j]; }
        internal override Surface Transposed()
        {
            var p = new Point3d[CountV, CountU]; var w = new double[CountV, CountU];
            for (int i = 0; i < CountU; i++) for (int j = 0; j < CountV; j++) { p[j, i] = m_p[i, j]; w[j, i] = m_w[i, j]; }
            return new NurbsSurface(m_dv, m_du, p, w, (double[])m_kv.Clone(), (double[])m_ku.Clone());
        }
        /// <summary>The exact iso curve: the control rows blended with the basis of the constant direction.</summary>
        public override Curve IsoCurve(int direction, double c)
        {
            int cdir = direction == 0 ? 1 : 0; var k = cdir == 0 ? m_ku : m_kv; int p = cdir == 0 ? m_du : m_dv; int n = cdir == 0 ? CountU : CountV;
            int s = NurbsCurve.FindSpan(k, p, n, c); var Nb = new double[p + 1]; NurbsCurve.Basis(k, p, s, c, Nb, null);
            int m = direction == 0 ? CountU : CountV; var pts = new Point3d[m]; var ws = new double[m];
            for (int r = 0; r < m; r++)
            {
                var h = new Vector3d(); double w = 0;
                for (int a = 0; a <= p; a++)
                {
                    int i = s - p + a; int iu = direction == 0 ? r : i, iv = direction == 0 ? i : r;
                    h += Nb[a] * m_w[iu, iv] * new Vector3d(m_p[iu, iv]); w += Nb[a] * m_w[iu, iv];
                }
                pts[r] = new Point3d(h / w); ws[r] = w;
            }
            return new NurbsCurve(direction == 0 ? m_du : m_dv, pts, ws, (double[])(direction == 0 ? m_ku : m_kv).Clone());
        }
        public static NurbsSurface CreateFromPlane(Plane plane, Interval uInterval, Interval vInterval, int uDegree, int vDegree, int uPointCount, int vPointCount)
        {
            uDegree = Math.Max(1, uDegree); vDegree = Math.Max(1, vDegree);
            uPointCount = Math.Max(uDegree + 1, uPointCount); vPointCount = Math.Max(vDegree + 1, vPointCount);
            var p = new Point3d[uPointCount, vPointCount];
            for (int i = 0; i < uPointCount; i++) for (int j = 0; j < vPointCount; j++)
                    p[i, j] = plane.PointAt(uInterval.ParameterAt((double)i / (uPointCount - 1)), vInterval.ParameterAt((double)j / (vPointCount - 1)));
            var s = new NurbsSurface(uDegree, vDegree, p, null, NurbsCurve.ClampedUniformKnots(uPointCount, uDegree), NurbsCurve.ClampedUniformKnots(vPointCount, vDegree));
            s.SetDom(0, new Interval(0, Math.Abs(uInterval.Length))); s.SetDom(1, new Interval(0, Math.Abs(vInterval.Length)));
            return s;
        }
        /// <summary>Makes NURBS curves share degree, domain and knots (elevation and knot insertion; shapes unchanged).</summary>
        internal static List<NurbsCurve> MakeCompatible(IEnumerable<Curve> curves)
        {
            var list = curves.Select(c => c.ToNurbsCurve().Clamped()).ToList();
            int p = list.Max(c => c.m_deg);
            for (int i = 0; i < list.Count; i++) { if (list[i].m_deg < p) list[i] = list[i].Elevated(p); list[i].SetDomainCore(new Interval(0, 1)); }
            var all = new List<double>();
            foreach (var c in list)
                foreach (var b in c.Breaks().Skip(1).Take(c.Breaks().Length - 2))
                {
                    int mult = c.m_k.Count(x => Math.Abs(x - b) < 1e-10);
                    int have = all.Count(x => Math.Abs(x - b) < 1e-10);
                    for (int r = have; r < mult; r++) all.Add(b);
                }
            foreach (var c in list)
                foreach (var b in all.Distinct())
                {
                    int target = all.Count(x => Math.Abs(x - b) < 1e-10);
                    var mi = c.m_k.Where(x => Math.Abs(x - b) < 1e-10).ToList();
                    // snap nearly equal knots then insert the missing ones
                    for (int i = 0; i < c.m_k.Length; i++) if (Math.Abs(c.m_k[i] - b) < 1e-10) c.m_k[i] = b;
                    c.InsertKnot(b, target);
                }
            return list;
        }
        /// <summary>Skins compatible sections: degree 1 (straight), the sections as control rows (loose), or interpolated.</summary>
        internal static NurbsSurface Skin(List<NurbsCurve> secs, LoftType type)
        {
            int m = secs.Count, n = secs[0].N; if (m < 2) return null;
            int dv = type == LoftType.Straight ? 1 : Math.Min(3, m - 1);
            Point3d[,] p; double[,] w; double[] kv;
            if (type == LoftType.Straight || type == LoftType.Loose || dv == 1)
            {
                p = new Point3d[n, m]; w = new double[n, m];
                for (int i = 0; i < n; i++) for (int j = 0; j < m; j++) { p[i, j] = secs[j].m_p[i]; w[i, j] = secs[j].m_w[i]; }
                kv = NurbsCurve.ClampedUniformKnots(m, dv);
            }
            else
            {
                p = new Point3d[n, m]; w = new double[n, m]; kv = null;
                // chord-length parameters averaged over the columns, the same knots for each column
                var u = new double[m];
                for (int i = 0; i < n; i++) { double tot = 0; var d = new double[m]; for (int j = 1; j < m; j++) { d[j] = secs[j].m_p[i].DistanceTo(secs[j - 1].m_p[i]); tot += d[j]; } double acc = 0; for (int j = 1; j < m; j++) { acc += tot > 0 ? d[j] / tot : 1.0 / (m - 1); u[j] += acc / n; } }
                u[m - 1] = 1;
                kv = new double[m + dv + 1];
                for (int i = 0; i <= dv; i++) { kv[i] = 0; kv[m + i] = 1; }
                for (int j = 1; j < m - dv; j++) { double s = 0; for (int i = j; i < j + dv; i++) s += u[i]; kv[j + dv] = s / dv; }
                var a = new double[m, m]; var Nb = new double[dv + 1];
                for (int r = 0; r < m; r++) { int s = NurbsCurve.FindSpan(kv, dv, m, u[r]); NurbsCurve.Basis(kv, dv, s, u[r], Nb, null); for (int j = 0; j <= dv; j++) a[r, s - dv + j] = Nb[j]; }
                for (int i = 0; i < n; i++)
                {
                    var rhs = new List<Point3d>(); for (int j = 0; j < m; j++) rhs.Add(new Point3d(new Vector3d(secs[j].m_p[i]) * secs[j].m_w[i]));
                    var wr = new[] { Enumerable.Range(0, m).Select(j => secs[j].m_w[i]).ToArray() };
                    var sol = GeoMath.SolvePoints((double[,])a.Clone(), rhs); GeoMath.Solve((double[,])a.Clone(), wr);
                    for (int j = 0; j < m; j++) { double ww = wr[0][j]; if (Math.Abs(ww) < 1e-12) ww = 1; w[i, j] = ww; p[i, j] = sol == null ? secs[j].m_p[i] : new Point3d(new Vector3d(sol[j]) / ww); }
                }
            }
            return new NurbsSurface(secs[0].m_deg, dv, p, w, (double[])secs[0].m_k.Clone(), kv);
        }
        public static NurbsSurface CreateRuledSurface(Curve curveA, Curve curveB)
        {
            if (curveA == null || curveB == null) return null;
            return Skin(MakeCompatible(new[] { curveA, curveB }), LoftType.Straight);
        }
        internal static NurbsSurface CreateExtrusion(Curve profile, Vector3d direction)
        {
            var b = profile.DuplicateCurve(); b.Transform(Geometry.Transform.Translation(direction));
            return CreateRuledSurface(profile, b);
        }
        /// <summary>The exact rational sphere: a half circle turned about the axis.</summary>
        public static NurbsSurface CreateFromSphere(Sphere sphere)
        {
            var pl = sphere.EquatorialPlane; double r = sphere.Radius;
            var meridianPlane = new Plane(pl.Origin, pl.XAxis, pl.ZAxis);
            var half = new ArcCurve(new Arc(new Circle(meridianPlane, r), new Interval(-Math.PI / 2, Math.PI / 2))).ToNurbsCurve();
            var circ = new ArcCurve(new Circle(new Plane(pl.Origin, pl.XAxis, pl.YAxis), 1)).ToNurbsCurve();
            int nu = circ.N, nv = half.N; var p = new Point3d[nu, nv]; var w = new double[nu, nv];
            for (int i = 0; i < nu; i++)
            {
                var dir = circ.m_p[i] - pl.Origin; // radial direction scaled (rational corners have length sqrt 2)
                for (int j = 0; j < nv; j++)
                {
                    var q = half.m_p[j] - pl.Origin; double rad = q * pl.XAxis, h = q * pl.ZAxis;
                    p[i, j] = pl.Origin + dir * rad + pl.ZAxis * h; w[i, j] = circ.m_w[i] * half.m_w[j];
                }
            }
            return new NurbsSurface(2, 2, p, w, (double[])circ.m_k.Clone(), (double[])half.m_k.Clone());
        }
        internal override void Write(BinaryWriter w)
        {
            w.Write(m_du); w.Write(m_dv); w.Write(CountU); w.Write(CountV);
            for (int i = 0; i < CountU; i++) for (int j = 0; j < CountV; j++) { WritePoint(w, m_p[i, j]); w.Write(m_w[i, j]); }
            WriteDoubles(w, m_ku); WriteDoubles(w, m_kv);
        }
        internal static NurbsSurface Read(BinaryReader r)
        {
            int du = r.ReadInt32(), dv = r.ReadInt32(), nu = r.ReadInt32(), nv = r.ReadInt32();
            var p = new Point3d[nu, nv]; var w = new double[nu, nv];
            for (int i = 0; i < nu; i++) for (int j = 0; j < nv; j++) { p[i, j] = ReadPoint(r); w[i, j] = r.ReadDouble(); }
            return new NurbsSurface(du, dv, p, w, ReadDoubles(r), ReadDoubles(r));
        }
        public override string ToString() { GetSurfaceSize(out double a, out double b); return string.Format(System.Globalization.CultureInfo.InvariantCulture, "NurbsSurface (degree {0}x{1}, {2}x{3} points, {4:0.###} x {5:0.###})", m_du, m_dv, CountU, CountV, a, b); }
    }

    public partial class PlaneSurface
    {
        internal Plane m_plane; internal Interval m_x, m_y, m_du, m_dv;
        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents) { m_plane = plane; m_x = xExtents; m_y = yExtents; m_du = xExtents; m_dv = yExtents; }
        internal PlaneSurface(Plane plane, Interval x, Interval y, Interval du, Interval dv) { m_plane = plane; m_x = x; m_y = y; m_du = du; m_dv = dv; }
        public override int Degree(int direction) => 1;
        internal override Interval Dom(int dir) => dir == 0 ? m_du : m_dv;
        internal override void SetDom(int dir, Interval d) { if (dir == 0) m_du = d; else m_dv = d; }
        internal override double[] BreaksOf(int dir) { var d = Dom(dir); return new[] { d.T0, d.T1 }; }
        internal override void Evaluate(double u, double v, out Point3d p, out Vector3d du, out Vector3d dv)
        {
            p = m_plane.PointAt(m_x.ParameterAt(m_du.NormalizedParameterAt(u)), m_y.ParameterAt(m_dv.NormalizedParameterAt(v)));
            du = m_plane.XAxis * (m_x.Length / m_du.Length); dv = m_plane.YAxis * (m_y.Length / m_dv.Length);
        }
        public override bool IsClosed(int direction) => false;
        public override NurbsSurface ToNurbsSurface()
        {
            var p = new Point3d[2, 2];
            for (int i = 0; i < 2; i++) for (int j = 0; j < 2; j++) p[i, j] = m_plane.PointAt(m_x[i], m_y[j]);
            return new NurbsSurface(1, 1, p, null, new[] { m_du.T0, m_du.T0, m_du.T1, m_du.T1 }, new[] { m_dv.T0, m_dv.T0, m_dv.T1, m_dv.T1 });
        }
        internal override Surface DuplicateSurfaceCore() => new PlaneSurface(m_plane, m_x, m_y, m_du, m_dv);
        internal override void ApplyTransform(Transform xf)
        {
            var o = xf * m_plane.Origin; var px = xf * (m_plane.Origin + m_plane.XAxis); var py = xf * (m_plane.Origin + m_plane.YAxis);
            double sx = o.DistanceTo(px), sy = o.DistanceTo(py);
            m_plane = new Plane(o, px - o, py - o); m_x = m_x * sx; m_y = m_y * sy;
        }
        internal override Surface Transposed()
        {
            var pl = new Plane(m_plane.Origin, m_plane.YAxis, m_plane.XAxis);
            return new PlaneSurface(pl, m_y, m_x, m_dv, m_du);
        }
        public override Surface Offset(double distance, double tolerance)
        {
            var s = (PlaneSurface)DuplicateSurfaceCore(); s.m_plane.Origin = m_plane.Origin + m_plane.ZAxis * distance; return s;
        }
        internal override void Write(BinaryWriter w)
        {
            WritePoint(w, m_plane.Origin); WritePoint(w, (Point3d)m_plane.XAxis); WritePoint(w, (Point3d)m_plane.YAxis);
            foreach (var i in new[] { m_x, m_y, m_du, m_dv }) { w.Write(i.T0); w.Write(i.T1); }
        }
        internal static PlaneSurface Read(BinaryReader r)
        {
            var o = ReadPoint(r); var x = new Vector3d(ReadPoint(r)); var y = new Vector3d(ReadPoint(r));
            Interval I() => new Interval(r.ReadDouble(), r.ReadDouble());
            return new PlaneSurface(new Plane(o, x, y), I(), I(), I(), I());
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public partial class NurbsSurfacePointList
    {
        private readonly NurbsSurface m_s;
        internal NurbsSurfacePointList(NurbsSurface s) { m_s = s; }
        public int CountU => m_s.CountU;
        public int CountV => m_s.CountV;
        public ControlPoint GetControlPoint(int u, int v) => new ControlPoint(m_s.m_p[u, v], m_s.m_w[u, v]);
        /// <summary>
        /// This keeps the existing weight at (u, v), whereas RhinoCommon's SetPoint with a Point3d
        /// stores the point with weight 1. It also returns true on every call.
        /// </summary>
        public bool SetPoint(int u, int v, Point3d point) { m_s.m_p[u, v] = point; return true; }
    }
}
