// Plain stand-in of RhinoCommon (the host's geometry library): NURBS curves with their control points,
// weights, knots and degree; evaluation, knot insertion, degree elevation, joins and fits are computed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Collections;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public partial class ControlPoint
    {
        public ControlPoint(Point3d location, double weight) { Location = location; Weight = weight; }
        public Point3d Location { get; set; }
        public double Weight { get; set; }
        public override string ToString() => Location + " w=" + Weight.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public partial class NurbsCurve
    {
        // full knot vector (count = points + degree + 1); the domain is [k[deg], k[n]]
        internal int m_deg;
        internal Point3d[] m_p;
        internal double[] m_w;
        internal double[] m_k;
        internal bool m_periodic;

        internal NurbsCurve(int degree, Point3d[] points, double[] weights, double[] knots)
        {
            m_deg = degree; m_p = points; m_w = weights ?? Enumerable.Repeat(1.0, points.Length).ToArray(); m_k = knots;
        }

        internal static double[] ClampedUniformKnots(int n, int p)
        {
            var k = new double[n + p + 1]; int spans = n - p;
            for (int i = 0; i < k.Length; i++) k[i] = i <= p ? 0 : i >= n ? spans : i - p;
            return k;
        }

        /// <summary>A clamped (or periodic) curve with uniform knots through the given control points.</summary>
        public static NurbsCurve Create(bool periodic, int degree, IEnumerable<Point3d> points)
        {
            var pts = points.ToList();
            if (pts.Count < 2) return null;
            if (degree < 1) degree = 1;
            if (!periodic)
            {
                if (degree > pts.Count - 1) degree = pts.Count - 1;
                return new NurbsCurve(degree, pts.ToArray(), null, ClampedUniformKnots(pts.Count, degree));
            }
            if (pts.Count > 2 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-12) pts.RemoveAt(pts.Count - 1);
            if (degree > pts.Count - 1) degree = Math.Max(1, pts.Count - 1);
            var cps = new List<Point3d>(pts); for (int i = 0; i < degree; i++) cps.Add(pts[i]);
            int n = cps.Count; var k = new double[n + degree + 1];
            for (int i = 0; i < k.Length; i++) k[i] = i - degree;
            return new NurbsCurve(degree, cps.ToArray(), null, k) { m_periodic = true };
        }

        public override int Degree => m_deg;
        public NurbsCurvePointList Points => new NurbsCurvePointList(this);
        internal int N => m_p.Length;

        internal override Interval GetDomain() => new Interval(m_k[m_deg], m_k[N]);
        internal override void SetDomainCore(Interval d)
        {
            var old = GetDomain(); double s = d.Length / old.Length;
            for (int i = 0; i < m_k.Length; i++) m_k[i] = d.T0 + (m_k[i] - old.T0) * s;
        }
        internal override double[] Breaks()
        {
            var d = GetDomain(); var res = new List<double> { d.T0 };
            for (int i = m_deg + 1; i < N; i++) if (m_k[i] > res[res.Count - 1] && m_k[i] < d.T1) res.Add(m_k[i]);
            res.Add(d.T1); return res.ToArray();
        }

        private int Span(double t) => FindSpan(m_k, m_deg, N, t);
        /// <summary>The knot span holding t (clamped to the domain's first and last spans).</summary>
        internal static int FindSpan(double[] k, int p, int n, double t)
        {
            if (t >= k[n]) { int s = n - 1; while (s > p && k[s] >= k[n]) s--; return s; }
            if (t <= k[p]) { int s = p; while (s < n - 1 && k[s + 1] <= k[p]) s++; return s; }
            int lo = p, hi = n;
            while (hi - lo > 1) { int mid = (lo + hi) / 2; if (t < k[mid]) hi = mid; else lo = mid; }
            return lo;
        }
        /// <summary>Basis values (and first derivatives) of the degree+1 functions that are non-zero on the span.</summary>
        internal static void Basis(double[] k, int p, int span, double t, double[] N, double[] dN)
        {
            var left = new double[p + 1]; var right = new double[p + 1];
            var ndu = new double[p + 1, p + 1]; ndu[0, 0] = 1;
            for (int j = 1; j <= p; j++)
            {
                left[j] = t - k[span + 1 - j]; right[j] = k[span + j] - t; double saved = 0;
                for (int r = 0; r < j; r++)
                {
                    ndu[j, r] = right[r + 1] + left[j - r];
                    double temp = ndu[j, r] == 0 ? 0 : ndu[r, j - 1] / ndu[j, r];
                    ndu[r, j] = saved + right[r + 1] * temp; saved = left[j - r] * temp;
                }
                ndu[j, j] = saved;
            }
            for (int j = 0; j <= p; j++) N[j] = ndu[j, p];
            if (dN == null) return;
            if (p == 0) { dN[0] = 0; return; }
            // the lower-degree values sit at ndu[j, p-1] for j = 0..p-1 and belong to N_{span-p+1+j, p-1}
            for (int r = 0; r <= p; r++)
            {
                int i = span - p + r; double d = 0;
                if (r > 0) { double den = k[i + p] - k[i]; if (den != 0) d += p * ndu[r - 1, p - 1] / den; }
                if (r < p) { double den = k[i + p + 1] - k[i + 1]; if (den != 0) d -= p * ndu[r, p - 1] / den; }
                dN[r] = d;
            }
        }
        internal void EvalH(double t, out Point3d c, out Vector3d d1)
        {
            int s = Span(t); var Nb = new double[m_deg + 1]; var dN = new double[m_deg + 1];
            Basis(m_k, m_deg, s, t, Nb, dN);
            double W = 0, dW = 0; var A = new Vector3d(); var dA = new Vector3d();
            for (int j = 0; j <= m_deg; j++)
            {
                int i = s - m_deg + j; double w = m_w[i]; var p = new Vector3d(m_p[i]);
                A += Nb[j] * w * p; W += Nb[j] * w; dA += dN[j] * w * p; dW += dN[j] * w;
            }
            c = new Point3d(A / W); d1 = (dA - dW * new Vector3d(c)) / W;
        }
        internal override Point3d Eval(double t) { EvalH(t, out var c, out _); return c; }
        internal override Vector3d Deriv(double t) { EvalH(t, out _, out var d); return d; }

        internal override void ApplyTransform(Transform xf) { for (int i = 0; i < N; i++) m_p[i] = xf * m_p[i]; }
        internal override Curve MemberwiseCloneDeep() => new NurbsCurve(m_deg, (Point3d[])m_p.Clone(), (double[])m_w.Clone(), (double[])m_k.Clone()) { m_periodic = m_periodic };
        internal override void CopyFrom(Curve other)
        {
            var o = (NurbsCurve)other.DuplicateCurve(); m_deg = o.m_deg; m_p = o.m_p; m_w = o.m_w; m_k = o.m_k; m_periodic = o.m_periodic;
        }
        public override NurbsCurve ToNurbsCurve() => (NurbsCurve)DuplicateCurve();
        /// <summary>A degree-1 curve is the polyline of its (clamped) control points.</summary>
        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null; if (m_deg != 1) return false;
            var c = Clamped(); polyline = new Polyline(c.m_p);
            for (int i = polyline.Count - 1; i > 0; i--) if (polyline[i].DistanceTo(polyline[i - 1]) == 0) polyline.RemoveAt(i);
            return polyline.Count > 1;
        }
        internal override void ReverseCore()
        {
            Array.Reverse(m_p); Array.Reverse(m_w);
            var d = GetDomain(); var k = m_k.Select(x => d.T0 + d.T1 - x).Reverse().ToArray(); m_k = k;
        }

        // ---- knot insertion, trimming, joining ----
        private int Multiplicity(double u)
        {
            double eps = 1e-12 * Math.Max(1, Math.Abs(u)); return m_k.Count(x => Math.Abs(x - u) <= eps);
        }
        /// <summary>Inserts the knot until its multiplicity reaches the target (homogeneous Boehm insertion).</summary>
        internal void InsertKnot(double u, int targetMultiplicity)
        {
            int times = targetMultiplicity - Multiplicity(u);
            for (int r = 0; r < times; r++)
            {
                int n = N, p = m_deg, s = Span(u);
                if (u >= m_k[n]) s = n - 1;
                var np = new Point3d[n + 1]; var nw = new double[n + 1];
                for (int i = 0; i <= n; i++)
                {
                    double a = i <= s - p ? 1 : i > s ? 0 : (m_k[i + p] - m_k[i]) == 0 ? 0 : (u - m_k[i]) / (m_k[i + p] - m_k[i]);
                    Vector3d hp = new Vector3d(), hq = new Vector3d(); double wp = 0, wq = 0;
                    if (i < n) { wp = m_w[i]; hp = new Vector3d(m_p[i]) * wp; }
                    if (i > 0) { wq = m_w[i - 1]; hq = new Vector3d(m_p[i - 1]) * wq; }
                    double w = a * wp + (1 - a) * wq; var h = a * hp + (1 - a) * hq;
                    nw[i] = w; np[i] = w == 0 ? new Point3d(h) : new Point3d(h / w);
                }
                var nk = new double[m_k.Length + 1];
                for (int i = 0; i <= s; i++) nk[i] = m_k[i];
                nk[s + 1] = u;
                for (int i = s + 1; i < m_k.Length; i++) nk[i + 1] = m_k[i];
                m_p = np; m_w = nw; m_k = nk;
            }
        }
        internal override Curve TrimCore(double t0, double t1)
        {
            var c = (NurbsCurve)DuplicateCurve();
            c.InsertKnot(t0, c.m_deg); c.InsertKnot(t1, c.m_deg);
            double e0 = 1e-12 * Math.Max(1, Math.Abs(t0)), e1 = 1e-12 * Math.Max(1, Math.Abs(t1));
            int lastA = Array.FindLastIndex(c.m_k, x => Math.Abs(x - t0) <= e0), firstB = Array.FindIndex(c.m_k, x => Math.Abs(x - t1) <= e1);
            int ia = lastA - c.m_deg, ib = firstB - 1;
            if (ia < 0 || ib >= c.N || ib < ia) return null;
            var pts = c.m_p.Skip(ia).Take(ib - ia + 1).ToArray(); var ws = c.m_w.Skip(ia).Take(ib - ia + 1).ToArray();
            var knots = new List<double>();
            for (int i = 0; i <= c.m_deg; i++) knots.Add(t0);
            for (int i = lastA + 1; i < firstB; i++) knots.Add(c.m_k[i]);
            for (int i = 0; i <= c.m_deg; i++) knots.Add(t1);
            return new NurbsCurve(c.m_deg, pts, ws, knots.ToArray());
        }
        /// <summary>The same curve with clamped end knots.</summary>
        internal NurbsCurve Clamped()
        {
            var d = GetDomain(); var c = (NurbsCurve)TrimCore(d.T0, d.T1); if (c == null) return this; c.m_periodic = false; return c;
        }
        /// <summary>Joins two curves end to start (C0 at the joint); degrees are matched by elevation.</summary>
        internal static NurbsCurve JoinNurbs(NurbsCurve a, NurbsCurve b)
        {
            a = a.Clamped(); b = b.Clamped();
            int p = Math.Max(a.m_deg, b.m_deg);
            if (a.m_deg < p) a = a.Elevated(p); if (b.m_deg < p) b = b.Elevated(p);
            var da = a.GetDomain(); var db = b.GetDomain(); double shift = da.T1 - db.T0;
            double ws = a.m_w[a.N - 1] / b.m_w[0];
            var pts = a.m_p.ToList(); var w = a.m_w.ToList();
            pts.AddRange(b.m_p.Skip(1)); w.AddRange(b.m_w.Skip(1).Select(x => x * ws));
            var k = a.m_k.Take(a.m_k.Length - 1).ToList(); k.AddRange(b.m_k.Skip(p + 1).Select(x => x + shift));
            return new NurbsCurve(p, pts.ToArray(), w.ToArray(), k.ToArray());
        }
        /// <summary>Degree elevation through Bezier pieces (the shape stays the same).</summary>
        internal NurbsCurve Elevated(int degree)
        {
            if (degree <= m_deg) return (NurbsCurve)DuplicateCurve();
            var c = Clamped(); int p = c.m_deg;
            var br = c.Breaks();
            for (int i = 1; i + 1 < br.Length; i++) c.InsertKnot(br[i], p);
            int segs = br.Length - 1; var pts = new List<Point3d>(); var ws = new List<double>(); var knots = new List<double>();
            for (int s = 0; s < segs; s++)
            {
                var hx = new Vector3d[p + 1]; var hw = new double[p + 1];
                for (int j = 0; j <= p; j++) { int i = s * p + j; hw[j] = c.m_w[i]; hx[j] = new Vector3d(c.m_p[i]) * c.m_w[i]; }
                for (int q = p; q < degree; q++)
                {
                    var nx = new Vector3d[q + 2]; var nw = new double[q + 2];
                    for (int j = 0; j <= q + 1; j++)
                    {
                        double a = (double)j / (q + 1);
                        nx[j] = (j > 0 ? a * hx[j - 1] : new Vector3d()) + (j <= q ? (1 - a) * hx[j] : new Vector3d());
                        nw[j] = (j > 0 ? a * hw[j - 1] : 0) + (j <= q ? (1 - a) * hw[j] : 0);
                    }
                    hx = nx; hw = nw;
                }
                for (int j = s == 0 ? 0 : 1; j <= degree; j++) { pts.Add(new Point3d(hx[j] / hw[j])); ws.Add(hw[j]); }
            }
            for (int i = 0; i <= degree; i++) knots.Add(br[0]);
            for (int s = 1; s < segs; s++) for (int i = 0; i < degree; i++) knots.Add(br[s]);
            for (int i = 0; i <= degree; i++) knots.Add(br[segs]);
            return new NurbsCurve(degree, pts.ToArray(), ws.ToArray(), knots.ToArray());
        }
        public bool IncreaseDegree(int desiredDegree)
        {
            if (desiredDegree < m_deg) return false; if (desiredDegree == m_deg) return true;
            CopyFrom(Elevated(desiredDegree)); return true;
        }
        public bool MakeClosed(double tolerance)
        {
            if (IsClosed) return true;
            if (PointAtStart.DistanceTo(PointAtEnd) > tolerance && tolerance > 0) return false;
            var c = Clamped(); CopyFrom(c); m_p[N - 1] = m_p[0]; return true;
        }

        // ---- Greville points ----
        internal double[] GrevilleParams()
        {
            var g = new double[N];
            for (int i = 0; i < N; i++) { double s = 0; for (int j = 1; j <= m_deg; j++) s += m_k[i + j]; g[i] = s / m_deg; }
            return g;
        }
        /// <summary>Greville parameters inside the domain: clamped, or wrapped round a periodic curve's period.</summary>
        private double[] GrevilleInDomain()
        {
            var d = GetDomain();
            return GrevilleParams().Select(t => m_periodic ? d.T0 + ((t - d.T0) % d.Length + d.Length) % d.Length : RhinoMath.Clamp(t, d.T0, d.T1)).ToArray();
        }
        public Point3dList GrevillePoints(bool all)
        {
            var res = new Point3dList(GrevilleInDomain().Select(Eval));
            if (!all && m_periodic) res.RemoveRange(res.Count - m_deg, m_deg);
            return res;
        }
        /// <summary>Moves the control points so that the curve passes through the points at its Greville parameters.</summary>
        public bool SetGrevillePoints(IEnumerable<Point3d> points)
        {
            var q = points.ToList(); if (q.Count != N && !(m_periodic && q.Count == N - m_deg)) return false;
            var g = GrevilleInDomain();
            int n = N; var a = new double[n, n]; var rhs = new List<Point3d>();
            var Nb = new double[m_deg + 1];
            for (int r = 0; r < n; r++)
            {
                int s = Span(g[r]); Basis(m_k, m_deg, s, g[r], Nb, null);
                double W = 0; for (int j = 0; j <= m_deg; j++) W += Nb[j] * m_w[s - m_deg + j];
                for (int j = 0; j <= m_deg; j++) a[r, s - m_deg + j] += Nb[j] * m_w[s - m_deg + j] / W;
                rhs.Add(q[r % q.Count]);
            }
            if (m_periodic)
            {
                // wrapped points are the same unknowns as the first ones
                int m = n - m_deg; var a2 = new double[m, m]; var r2 = rhs.Take(m).ToList();
                for (int r = 0; r < m; r++) for (int c = 0; c < n; c++) a2[r, c % m] += a[r, c];
                var sol = GeoMath.SolvePoints(a2, r2); if (sol == null) return false;
                for (int i = 0; i < n; i++) m_p[i] = sol[i % m];
                return true;
            }
            var solved = GeoMath.SolvePoints(a, rhs); if (solved == null) return false;
            m_p = solved; return true;
        }
        /// <summary>
        /// Only knots whose multiplicity reaches the degree are tested, and only first derivatives
        /// are compared, whatever continuity type is asked for. So a C2 or G2 request finds no
        /// curvature break here, and a C0 request still stops at tangent kinks. RhinoCommon
        /// compares second derivatives for C2 and G2 and looks only for gaps in position for C0.
        /// </summary>
        public bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
        {
            t = RhinoMath.UnsetValue;
            var h = 1e-7 * Math.Max(1, GetDomain().Length);
            bool Kink(Vector3d ta, Vector3d tb) => Vector3d.VectorAngle(ta, tb) > 1e-3 || Math.Abs(ta.Length - tb.Length) > 1e-3 * Math.Max(ta.Length, tb.Length);
            foreach (var b in Breaks())
            {
                if (b <= t0 || b >= t1) continue;
                int mult = Multiplicity(b);
                if (mult < m_deg) continue;
                var ta = Deriv(b - h); var tb = Deriv(b + h);
                if (Kink(ta, tb) || (continuityType == Continuity.C1_continuous && ta != tb)) { t = b; return true; }
            }
            // A locus test at the end of the domain: an open curve ends there; a closed one has a kink at its seam or not.
            bool locus = continuityType == Continuity.C1_locus_continuous || continuityType == Continuity.G1_locus_continuous || continuityType == Continuity.C0_locus_continuous;
            var d = GetDomain();
            if (!locus || t0 >= t1 || Math.Abs(t1 - d.T1) > RhinoMath.ZeroTolerance * Math.Max(1, Math.Abs(d.T1))) return false;
            if (IsClosed && (continuityType == Continuity.C0_locus_continuous || !Kink(Deriv(d.T1 - h), Deriv(d.T0 + h)))) return false;
            t = d.T1;
            return true;
        }

        // ---- fitting ----
        /// <summary>Least-squares curve with the given control point count through samples q at parameters u in [0, 1].</summary>
        internal static NurbsCurve FitLeastSquares(IList<Point3d> q, IList<double> u, int n, int p)
        {
            var k = ClampedUniformKnots(n, p); double spans = n - p;
            for (int i = 0; i < k.Length; i++) k[i] /= spans;
            int m = q.Count; var ata = new double[n, n]; var atb = new Point3d[n]; var Nb = new double[p + 1];
            var tmp = new NurbsCurve(p, new Point3d[n], null, k);
            for (int r = 0; r < m; r++)
            {
                int s = tmp.Span(u[r]); Basis(k, p, s, u[r], Nb, null);
                for (int a = 0; a <= p; a++)
                {
                    atb[s - p + a] += q[r] * Nb[a];
                    for (int b = 0; b <= p; b++) ata[s - p + a, s - p + b] += Nb[a] * Nb[b];
                }
            }
            // pin the ends
            for (int c = 0; c < n; c++) { ata[0, c] = c == 0 ? 1 : 0; ata[n - 1, c] = c == n - 1 ? 1 : 0; }
            atb[0] = q[0]; atb[n - 1] = q[m - 1];
            var sol = GeoMath.SolvePoints(ata, atb); if (sol == null) return null;
            return new NurbsCurve(p, sol, null, k);
        }
        /// <summary>Global interpolation through the points (chord-length parameters, averaged knots).</summary>
        internal static NurbsCurve Interpolate(IList<Point3d> q, int p)
        {
            int n = q.Count; if (n < 2) return null;
            p = Math.Max(1, Math.Min(p, n - 1));
            var u = new double[n]; double total = 0;
            for (int i = 1; i < n; i++) total += q[i].DistanceTo(q[i - 1]);
            for (int i = 1; i < n; i++) u[i] = total > 0 ? u[i - 1] + q[i].DistanceTo(q[i - 1]) / total : (double)i / (n - 1);
            u[n - 1] = 1;
            var k = new double[n + p + 1];
            for (int i = 0; i <= p; i++) { k[i] = 0; k[n + i] = 1; }
            for (int j = 1; j < n - p; j++) { double s = 0; for (int i = j; i < j + p; i++) s += u[i]; k[j + p] = s / p; }
            var a = new double[n, n]; var Nb = new double[p + 1];
            var tmp = new NurbsCurve(p, new Point3d[n], null, k);
            for (int r = 0; r < n; r++)
            {
                int s = tmp.Span(u[r]); Basis(k, p, s, u[r], Nb, null);
                for (int j = 0; j <= p; j++) a[r, s - p + j] = Nb[j];
            }
            var sol = GeoMath.SolvePoints(a, q); if (sol == null) return null;
            var c = new NurbsCurve(p, sol, null, k);
            c.SetDomainCore(new Interval(0, total > 0 ? total : 1));
            return c;
        }

        internal override void Write(BinaryWriter w)
        {
            w.Write(m_deg); w.Write(m_periodic); w.Write(N);
            for (int i = 0; i < N; i++) { WritePoint(w, m_p[i]); w.Write(m_w[i]); }
            WriteDoubles(w, m_k);
        }
        internal static NurbsCurve Read(BinaryReader r)
        {
            int deg = r.ReadInt32(); bool per = r.ReadBoolean(); int n = r.ReadInt32();
            var p = new Point3d[n]; var w = new double[n];
            for (int i = 0; i < n; i++) { p[i] = ReadPoint(r); w[i] = r.ReadDouble(); }
            return new NurbsCurve(deg, p, w, ReadDoubles(r)) { m_periodic = per };
        }
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "NurbsCurve (degree {0}, {1} points, length {2:0.###})", m_deg, m_periodic ? N - m_deg : N, GetLength());
    }
}

namespace Rhino.Geometry.Collections
{
    public partial class NurbsCurvePointList : IEnumerable<ControlPoint>
    {
        private readonly NurbsCurve m_c;
        internal NurbsCurvePointList(NurbsCurve c) { m_c = c; }
        public int Count => m_c.m_p.Length;
        public ControlPoint this[int index]
        {
            get => new ControlPoint(m_c.m_p[index], m_c.m_w[index]);
            set { m_c.m_p[index] = value.Location; m_c.m_w[index] = value.Weight; }
        }
        public IEnumerator<ControlPoint> GetEnumerator() { for (int i = 0; i < Count; i++) yield return this[i]; }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
