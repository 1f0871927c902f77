// Plain stand-in of RhinoCommon (the host's geometry library): line, polyline, arc and poly curves,
// evaluated exactly from the data they keep.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class LineCurve
    {
        internal Line m_line; internal Interval m_dom;
        public LineCurve(Line line) { m_line = line; m_dom = new Interval(0, Math.Max(line.Length, 1e-300)); }
        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }
        public LineCurve(Line line, double t0, double t1) { m_line = line; m_dom = new Interval(t0, t1); }
        public Line Line { get => m_line; set => m_line = value; }
        public override int Degree => 1;
        public override bool IsClosed => false;
        internal override Interval GetDomain() => m_dom;
        internal override void SetDomainCore(Interval d) => m_dom = d;
        internal override Point3d Eval(double t) => m_line.PointAt(m_dom.NormalizedParameterAt(t));
        internal override Vector3d Deriv(double t) => m_line.Direction / m_dom.Length;
        internal override double[] Breaks() => new[] { m_dom.T0, m_dom.T1 };
        internal override Curve TrimCore(double t0, double t1) => new LineCurve(new Line(Eval(t0), Eval(t1)), t0, t1);
        internal override void ReverseCore() => m_line.Flip();
        internal override void ApplyTransform(Transform xf) => m_line.Transform(xf);
        internal override Curve MemberwiseCloneDeep() => new LineCurve(m_line, m_dom.T0, m_dom.T1);
        internal override void CopyFrom(Curve other) { var o = (LineCurve)other; m_line = o.m_line; m_dom = o.m_dom; }
        public override bool TryGetPolyline(out Polyline polyline) { polyline = new Polyline(new[] { m_line.From, m_line.To }); return true; }
        public override NurbsCurve ToNurbsCurve() => new NurbsCurve(1, new[] { m_line.From, m_line.To }, null, new[] { m_dom.T0, m_dom.T0, m_dom.T1, m_dom.T1 });
        internal override void Write(BinaryWriter w) { WritePoint(w, m_line.From); WritePoint(w, m_line.To); w.Write(m_dom.T0); w.Write(m_dom.T1); }
        internal static LineCurve Read(BinaryReader r) => new LineCurve(new Line(ReadPoint(r), ReadPoint(r)), r.ReadDouble(), r.ReadDouble());
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "LineCurve (length {0:0.###})", m_line.Length);
    }

    public partial class PolylineCurve
    {
        internal List<Point3d> m_pts; internal double[] m_t;
        public PolylineCurve(IEnumerable<Point3d> points)
        {
            m_pts = points.ToList(); m_t = new double[m_pts.Count];
            for (int i = 0; i < m_t.Length; i++) m_t[i] = i;
        }
        internal PolylineCurve(List<Point3d> pts, double[] t) { m_pts = pts; m_t = t; }
        public int PointCount => m_pts.Count;
        public Point3d Point(int index) => m_pts[index];
        public Polyline ToPolyline() => new Polyline(m_pts);
        public override int Degree => 1;
        public override bool IsClosed => m_pts.Count > 2 && m_pts[0].DistanceTo(m_pts[m_pts.Count - 1]) <= 1e-12 * Math.Max(1, m_pts[0].DistanceTo(Rhino.Geometry.Point3d.Origin));
        internal override Interval GetDomain() => m_t.Length < 2 ? new Interval(0, 0) : new Interval(m_t[0], m_t[m_t.Length - 1]);
        internal override void SetDomainCore(Interval d)
        {
            var old = GetDomain(); double s = d.Length / old.Length;
            for (int i = 0; i < m_t.Length; i++) m_t[i] = d.T0 + (m_t[i] - old.T0) * s;
        }
        private int Seg(double t)
        {
            int i = Array.BinarySearch(m_t, t); if (i < 0) i = ~i - 1;
            return Math.Max(0, Math.Min(m_t.Length - 2, i));
        }
        internal override Point3d Eval(double t)
        {
            if (m_pts.Count == 1) return m_pts[0];
            int i = Seg(t); return m_pts[i] + (m_pts[i + 1] - m_pts[i]) * ((t - m_t[i]) / (m_t[i + 1] - m_t[i]));
        }
        internal override Vector3d Deriv(double t) { int i = Seg(t); return (m_pts[i + 1] - m_pts[i]) / (m_t[i + 1] - m_t[i]); }
        internal override double[] Breaks() => (double[])m_t.Clone();
        internal override Curve TrimCore(double t0, double t1)
        {
            var pts = new List<Point3d> { Eval(t0) }; var ts = new List<double> { t0 };
            for (int i = 0; i < m_t.Length; i++) if (m_t[i] > t0 && m_t[i] < t1) { pts.Add(m_pts[i]); ts.Add(m_t[i]); }
            pts.Add(Eval(t1)); ts.Add(t1);
            return new PolylineCurve(pts, ts.ToArray());
        }
        internal override void ReverseCore()
        {
            m_pts.Reverse(); var d = GetDomain(); m_t = m_t.Select(x => d.T0 + d.T1 - x).Reverse().ToArray();
        }
        internal override void ApplyTransform(Transform xf) { for (int i = 0; i < m_pts.Count; i++) m_pts[i] = xf * m_pts[i]; }
        internal override Curve MemberwiseCloneDeep() => new PolylineCurve(new List<Point3d>(m_pts), (double[])m_t.Clone());
        internal override void CopyFrom(Curve other) { var o = (PolylineCurve)other.DuplicateCurve(); m_pts = o.m_pts; m_t = o.m_t; }
        public override bool TryGetPolyline(out Polyline polyline) { polyline = new Polyline(m_pts); return true; }
        public override NurbsCurve ToNurbsCurve()
        {
            var k = new double[m_pts.Count + 2]; k[0] = m_t[0]; for (int i = 0; i < m_t.Length; i++) k[i + 1] = m_t[i]; k[k.Length - 1] = m_t[m_t.Length - 1];
            return new NurbsCurve(1, m_pts.ToArray(), null, k);
        }
        internal override void Write(BinaryWriter w) { w.Write(m_pts.Count); for (int i = 0; i < m_pts.Count; i++) { WritePoint(w, m_pts[i]); w.Write(m_t[i]); } }
        internal static PolylineCurve Read(BinaryReader r)
        {
            int n = r.ReadInt32(); var p = new List<Point3d>(); var t = new double[n];
            for (int i = 0; i < n; i++) { p.Add(ReadPoint(r)); t[i] = r.ReadDouble(); }
            return new PolylineCurve(p, t);
        }
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "PolylineCurve ({0} points, length {1:0.###})", m_pts.Count, GetLength());
    }

    public partial class ArcCurve
    {
        internal Plane m_plane; internal double m_r; internal Interval m_ang; internal Interval m_dom;
        public ArcCurve(Arc arc) { m_plane = arc.Plane; m_r = arc.Radius; m_ang = arc.AngleDomain; m_dom = m_ang; }
        public ArcCurve(Circle circle) { m_plane = circle.Plane; m_r = circle.Radius; m_ang = new Interval(0, 2 * Math.PI); m_dom = m_ang; }
        internal ArcCurve(Plane pl, double r, Interval ang, Interval dom) { m_plane = pl; m_r = r; m_ang = ang; m_dom = dom; }
        public Arc Arc => new Arc(new Circle(m_plane, m_r), m_ang);
        public bool IsCompleteCircle => Math.Abs(m_ang.Length - 2 * Math.PI) < 1e-12;
        public override int Degree => 2;
        public override bool IsClosed => IsCompleteCircle;
        private double Angle(double t) => m_ang.ParameterAt(m_dom.NormalizedParameterAt(t));
        internal override Interval GetDomain() => m_dom;
        internal override void SetDomainCore(Interval d) => m_dom = d;
        internal override Point3d Eval(double t) { double a = Angle(t); return m_plane.Origin + m_r * (Math.Cos(a) * m_plane.XAxis + Math.Sin(a) * m_plane.YAxis); }
        internal override Vector3d Deriv(double t)
        {
            double a = Angle(t), s = m_ang.Length / m_dom.Length;
            return m_r * s * (-Math.Sin(a) * m_plane.XAxis + Math.Cos(a) * m_plane.YAxis);
        }
        internal override double[] Breaks()
        {
            int n = Math.Max(1, (int)Math.Ceiling(m_ang.Length / (Math.PI / 2) - 1e-9));
            return Enumerable.Range(0, n + 1).Select(i => m_dom.ParameterAt((double)i / n)).ToArray();
        }
        internal override Curve TrimCore(double t0, double t1) => new ArcCurve(m_plane, m_r, new Interval(Angle(t0), Angle(t1)), new Interval(t0, t1));
        internal override void ReverseCore()
        {
            // mirror the plane so the arc runs the other way over the same parameters
            var end = Angle(m_dom.T1); var x = Math.Cos(end) * m_plane.XAxis + Math.Sin(end) * m_plane.YAxis;
            var y = -(-Math.Sin(end) * m_plane.XAxis + Math.Cos(end) * m_plane.YAxis);
            m_plane = new Plane(m_plane.Origin, x, y); m_ang = new Interval(0, m_ang.Length);
        }
        internal override void ApplyTransform(Transform xf)
        {
            var c = new Circle(m_plane, m_r); c.Transform(xf); m_plane = c.Plane; m_r = c.Radius;
        }
        internal override Curve MemberwiseCloneDeep() => new ArcCurve(m_plane, m_r, m_ang, m_dom);
        internal override void CopyFrom(Curve other) { var o = (ArcCurve)other; m_plane = o.m_plane; m_r = o.m_r; m_ang = o.m_ang; m_dom = o.m_dom; }
        public override bool TryGetArc(out Arc arc, double tolerance) { arc = Arc; return !IsCompleteCircle; }
        public override bool TryGetCircle(out Circle circle, double tolerance) { circle = new Circle(m_plane, m_r); return IsCompleteCircle; }
        /// <summary>The exact rational quadratic form (one piece per quarter turn at most).</summary>
        public override NurbsCurve ToNurbsCurve()
        {
            var br = Breaks(); int n = br.Length - 1; double step = m_ang.Length / n, w = Math.Cos(step / 2);
            var pts = new List<Point3d>(); var ws = new List<double>(); var k = new List<double> { br[0], br[0], br[0] };
            for (int i = 0; i < n; i++)
            {
                double a0 = m_ang.T0 + i * step, am = a0 + step / 2;
                var p0 = Eval(br[i]);
                var mid = m_plane.Origin + (m_r / w) * (Math.Cos(am) * m_plane.XAxis + Math.Sin(am) * m_plane.YAxis);
                if (i == 0) { pts.Add(p0); ws.Add(1); }
                pts.Add(mid); ws.Add(w); pts.Add(Eval(br[i + 1])); ws.Add(1);
                if (i < n - 1) { k.Add(br[i + 1]); k.Add(br[i + 1]); }
            }
            k.Add(br[n]); k.Add(br[n]); k.Add(br[n]);
            return new NurbsCurve(2, pts.ToArray(), ws.ToArray(), k.ToArray());
        }
        internal override void Write(BinaryWriter w)
        {
            WritePoint(w, m_plane.Origin); WritePoint(w, (Point3d)m_plane.XAxis); WritePoint(w, (Point3d)m_plane.YAxis);
            w.Write(m_r); w.Write(m_ang.T0); w.Write(m_ang.T1); w.Write(m_dom.T0); w.Write(m_dom.T1);
        }
        internal static ArcCurve Read(BinaryReader r)
        {
            var o = ReadPoint(r); var x = new Vector3d(ReadPoint(r)); var y = new Vector3d(ReadPoint(r));
            return new ArcCurve(new Plane(o, x, y), r.ReadDouble(), new Interval(r.ReadDouble(), r.ReadDouble()), new Interval(r.ReadDouble(), r.ReadDouble()));
        }
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "ArcCurve (radius {0:0.###}, angle {1:0.###} rad)", m_r, m_ang.Length);
    }

    public partial class PolyCurve
    {
        internal List<Curve> m_segs = new List<Curve>();
        public PolyCurve() { }
        public bool Append(Line line) => Append(new LineCurve(line));
        public bool Append(Arc arc) => Append(new ArcCurve(arc));
        public bool Append(Curve curve)
        {
            if (curve == null) return false;
            var c = curve.DuplicateCurve(); var d = c.Domain;
            double start = m_segs.Count == 0 ? d.T0 : m_segs[m_segs.Count - 1].Domain.T1;
            c.Domain = new Interval(start, start + d.Length);
            m_segs.Add(c); return true;
        }
        /// <summary>
        /// Nested poly curves are flattened recursively here, so every piece returned is a non-poly
        /// curve; RhinoCommon's Explode returns the top-level segments and leaves nested poly
        /// curves whole.
        /// </summary>
        public Curve[] Explode() => m_segs.SelectMany(s => s is PolyCurve p ? p.Explode() : new[] { s.DuplicateCurve() }).ToArray();
        public bool RemoveNesting()
        {
            if (!m_segs.Any(s => s is PolyCurve)) return false;
            var flat = Explode(); m_segs.Clear(); foreach (var s in flat) m_segs.Add(s); return true;
        }
        public override int Degree => m_segs.Count == 0 ? 1 : m_segs.Max(s => s.Degree);
        private int Seg(double t)
        {
            for (int i = 0; i < m_segs.Count; i++) if (t <= m_segs[i].Domain.T1) return i;
            return m_segs.Count - 1;
        }
        internal override Interval GetDomain() => m_segs.Count == 0 ? new Interval(0, 0) : new Interval(m_segs[0].Domain.T0, m_segs[m_segs.Count - 1].Domain.T1);
        internal override void SetDomainCore(Interval d)
        {
            var old = GetDomain(); double s = d.Length / old.Length;
            foreach (var c in m_segs) { var cd = c.Domain; c.Domain = new Interval(d.T0 + (cd.T0 - old.T0) * s, d.T0 + (cd.T1 - old.T0) * s); }
        }
        internal override Point3d Eval(double t) => m_segs[Seg(t)].Eval(t);
        internal override Vector3d Deriv(double t) => m_segs[Seg(t)].Deriv(t);
        internal override double[] Breaks() => m_segs.SelectMany((s, i) => i == 0 ? s.Breaks() : s.Breaks().Skip(1)).ToArray();
        internal override Curve TrimCore(double t0, double t1)
        {
            var pc = new PolyCurve();
            foreach (var s in m_segs)
            {
                var d = s.Domain; double a = Math.Max(t0, d.T0), b = Math.Min(t1, d.T1);
                if (b - a > 1e-12 * Math.Max(1, d.Length)) { var piece = s.TrimCore(a, b); if (piece != null) { pc.m_segs.Add(piece); } }
            }
            return pc.m_segs.Count == 1 ? pc.m_segs[0] : pc;
        }
        internal override void ReverseCore()
        {
            var d = GetDomain(); m_segs.Reverse();
            foreach (var s in m_segs) { var sd = s.Domain; s.ReverseCore(); s.Domain = new Interval(d.T0 + d.T1 - sd.T1, d.T0 + d.T1 - sd.T0); }
        }
        internal override void ApplyTransform(Transform xf) { foreach (var s in m_segs) s.ApplyTransform(xf); }
        internal override Curve MemberwiseCloneDeep() { var p = new PolyCurve(); p.m_segs = m_segs.Select(s => s.DuplicateCurve()).ToList(); return p; }
        internal override void CopyFrom(Curve other) { m_segs = ((PolyCurve)other.DuplicateCurve()).m_segs; }
        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline();
            foreach (var s in Explode())
            {
                if (!s.TryGetPolyline(out Polyline p)) { polyline = null; return false; }
                polyline.AddRange(polyline.Count > 0 ? p.Skip(1) : p);
            }
            return polyline.Count > 1;
        }
        public override NurbsCurve ToNurbsCurve()
        {
            if (m_segs.Count == 0) return null;
            var n = m_segs[0].ToNurbsCurve();
            for (int i = 1; i < m_segs.Count; i++) n = NurbsCurve.JoinNurbs(n, m_segs[i].ToNurbsCurve());
            n.Domain = GetDomain();
            return n;
        }
        internal override void Write(BinaryWriter w) { w.Write(m_segs.Count); foreach (var s in m_segs) WriteTagged(w, s); }
        internal static PolyCurve Read(BinaryReader r)
        {
            var p = new PolyCurve(); int n = r.ReadInt32();
            for (int i = 0; i < n; i++) p.m_segs.Add((Curve)ReadTagged(r.ReadString(), r));
            return p;
        }
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "PolyCurve ({0} segments, length {1:0.###})", m_segs.Count, GetLength());
    }
}
