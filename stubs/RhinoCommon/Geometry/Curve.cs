// Plain stand-in of RhinoCommon (the host's geometry library): the curve base. Each curve kind keeps its data
// and evaluates it; lengths, division, closest points, frames and joins are computed from the evaluation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public abstract partial class Curve
    {
        // ---- what each curve kind provides ----
        internal abstract Interval GetDomain();
        internal abstract void SetDomainCore(Interval domain);
        internal abstract Point3d Eval(double t);
        internal abstract Vector3d Deriv(double t);
        /// <summary>Parameters where the curve may kink (span ends), first and last included.</summary>
        internal abstract double[] Breaks();
        /// <summary>The piece between t0 &lt; t1 inside the domain.</summary>
        internal abstract Curve TrimCore(double t0, double t1);
        internal abstract void ReverseCore();
        public abstract NurbsCurve ToNurbsCurve();
        /// <summary>
        /// Every curve kind that does not override this reports degree 3, whatever its shape;
        /// RhinoCommon reports the curve's actual degree, for example 1 for a line or polyline
        /// curve.
        /// </summary>
        public virtual int Degree => 3;
        /// <summary>Makes this curve the same as another of the same kind (for in-place edits).</summary>
        internal abstract void CopyFrom(Curve other);

        internal override GeometryBase DuplicateGeometry() => DuplicateCurve();
        public virtual Curve DuplicateCurve() => (Curve)MemberwiseCloneDeep();
        internal abstract Curve MemberwiseCloneDeep();

        internal override void CollectPoints(List<Point3d> pts)
        {
            foreach (var t in SampleParams(8)) pts.Add(Eval(t));
        }

        /// <summary>Samples per span: as wanted, but about 256 in all on curves of many spans (at least 2 a span).</summary>
        internal int PerSpan(int want) => Math.Max(2, Math.Min(want, 256 / Math.Max(1, Breaks().Length - 1)));
        internal IEnumerable<double> SampleParams(int perSpan)
        {
            var b = Breaks();
            for (int i = 0; i + 1 < b.Length; i++)
                for (int k = 0; k < perSpan; k++) yield return b[i] + (b[i + 1] - b[i]) * k / perSpan;
            yield return b[b.Length - 1];
        }

        // ---- domain and evaluation ----
        public Interval Domain { get => GetDomain(); set { if (value.IsIncreasing) SetDomainCore(value); } }
        public Point3d PointAt(double t) => Eval(t);
        public Point3d PointAtStart => Eval(Domain.T0);
        public Point3d PointAtEnd => Eval(Domain.T1);
        public Point3d PointAtNormalizedLength(double s) => NormalizedLengthParameter(s, out double t) ? Eval(t) : Point3d.Unset;
        public Vector3d TangentAt(double t)
        {
            var d = Deriv(t);
            if (d.IsTiny(1e-14)) { var dom = Domain; double h = dom.Length * 1e-6; d = Eval(Math.Min(dom.T1, t + h)) - Eval(Math.Max(dom.T0, t - h)); }
            d.Unitize(); return d;
        }
        public Vector3d TangentAtEnd => TangentAt(Domain.T1);
        public virtual bool IsClosed
        {
            get { var a = PointAtStart; var b = PointAtEnd; double tol = 1e-9 * Math.Max(1, Math.Max(Math.Abs(a.X), Math.Max(Math.Abs(a.Y), Math.Abs(a.Z)))); return a.DistanceTo(b) <= tol && Eval(Domain.Mid).DistanceTo(a) > tol; }
        }
        public override bool IsValid { get { var d = Domain; return d.IsValid && d.Length > 0 && Eval(d.T0).IsValid; } }
        public bool Reverse() { ReverseCore(); return true; }

        // ---- length ----
        private double SegmentLength(double a, double b)
        {
            double s = 0, h = (b - a) / 2, m = (a + b) / 2;
            for (int i = 0; i < GeoMath.GaussX.Length; i++) s += GeoMath.GaussW[i] * Deriv(m + h * GeoMath.GaussX[i]).Length;
            return s * h;
        }
        /// <summary>Parameters and cumulative lengths, fine enough to invert the length.</summary>
        internal void LengthTable(out double[] ts, out double[] ls)
        {
            ts = SampleParams(PerSpan(16)).ToArray(); ls = new double[ts.Length];
            for (int i = 1; i < ts.Length; i++) ls[i] = ls[i - 1] + SegmentLength(ts[i - 1], ts[i]);
        }
        public double GetLength() { LengthTable(out _, out double[] ls); return ls[ls.Length - 1]; }
        private double ParamAtLength(double[] ts, double[] ls, double s)
        {
            if (s <= 0) return ts[0];
            if (s >= ls[ls.Length - 1]) return ts[ts.Length - 1];
            int i = Array.BinarySearch(ls, s); if (i >= 0) return ts[i];
            i = ~i; double a = ts[i - 1], b = ts[i], target = s - ls[i - 1];
            for (int it = 0; it < 50; it++)
            {
                double m = (a + b) / 2; if (SegmentLength(ts[i - 1], m) < target) a = m; else b = m;
                if (b - a < 1e-13 * Math.Max(1, Math.Abs(b))) break;
            }
            return (a + b) / 2;
        }
        public bool NormalizedLengthParameter(double s, out double t)
        {
            LengthTable(out double[] ts, out double[] ls); t = ParamAtLength(ts, ls, s * ls[ls.Length - 1]); return s >= 0 && s <= 1;
        }

        /// <summary>Signed area enclosed in the plane (Green's theorem with Gauss points on each span).</summary>
        internal double PlanarArea(Plane plane)
        {
            double a = 0; var b = Breaks();
            for (int i = 0; i + 1 < b.Length; i++)
                for (int k = 0; k < 4; k++)
                {
                    double t0 = b[i] + (b[i + 1] - b[i]) * k / 4, t1 = b[i] + (b[i + 1] - b[i]) * (k + 1) / 4, h = (t1 - t0) / 2;
                    for (int g = 0; g < GeoMath.GaussX.Length; g++)
                    {
                        double t = (t0 + t1) / 2 + h * GeoMath.GaussX[g]; var p = Eval(t) - plane.Origin; var d = Deriv(t);
                        double x = p * plane.XAxis, y = p * plane.YAxis, dx = d * plane.XAxis, dy = d * plane.YAxis;
                        a += GeoMath.GaussW[g] * h * (x * dy - y * dx) / 2;
                    }
                }
            return a;
        }

        // ---- division ----
        public double[] DivideByCount(int segmentCount, bool includeEnds, out Point3d[] points)
        {
            points = null; if (segmentCount < 1) return null;
            LengthTable(out double[] ts, out double[] ls); double total = ls[ls.Length - 1];
            bool closed = IsClosed; var res = new List<double>();
            for (int i = 0; i <= segmentCount; i++)
            {
                if (!includeEnds && (i == 0 || i == segmentCount)) continue;
                if (closed && i == segmentCount) continue;
                res.Add(i == 0 ? ts[0] : i == segmentCount ? ts[ts.Length - 1] : ParamAtLength(ts, ls, total * i / segmentCount));
            }
            points = res.Select(Eval).ToArray();
            return res.ToArray();
        }
        public double[] DivideByLength(double segmentLength, bool includeEnds, out Point3d[] points)
        {
            points = null; if (segmentLength <= 0) return null;
            LengthTable(out double[] ts, out double[] ls); double total = ls[ls.Length - 1];
            if (segmentLength > total) return null;
            var res = new List<double>(); if (includeEnds) res.Add(ts[0]);
            for (double s = segmentLength; s < total - 1e-9 * total; s += segmentLength) res.Add(ParamAtLength(ts, ls, s));
            if (includeEnds && !IsClosed && Math.Abs(total / segmentLength - Math.Round(total / segmentLength)) < 1e-9) res.Add(ts[ts.Length - 1]);
            points = res.Select(Eval).ToArray();
            return res.ToArray();
        }

        // ---- closest point ----
        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            var ps = SampleParams(PerSpan(Math.Max(8, 4 * Degree))).ToArray();
            int best = 0; double bd = double.MaxValue;
            for (int i = 0; i < ps.Length; i++) { double d = Eval(ps[i]).DistanceToSquared(testPoint); if (d < bd) { bd = d; best = i; } }
            double a = ps[Math.Max(0, best - 1)], b = ps[Math.Min(ps.Length - 1, best + 1)];
            t = GeoMath.Minimize(x => Eval(x).DistanceToSquared(testPoint), a, b, 80);
            if (Eval(t).DistanceToSquared(testPoint) > bd) t = ps[best];
            return true;
        }

        // ---- frames ----
        public bool FrameAt(double t, out Plane plane)
        {
            var d1 = Deriv(t); var tan = d1; tan.Unitize();
            var dom = Domain; double h = Math.Max(dom.Length * 1e-5, 1e-9);
            var d2 = (Deriv(Math.Min(dom.T1, t + h)) - Deriv(Math.Max(dom.T0, t - h))) / (Math.Min(dom.T1, t + h) - Math.Max(dom.T0, t - h));
            var n = d2 - (d2 * tan) * tan;
            if (n.IsTiny(1e-10 * Math.Max(1, d1.SquareLength))) { n = new Vector3d(); n.PerpendicularTo(tan); }
            plane = new Plane(Eval(t), tan, n);
            return true;
        }
        public bool PerpendicularFrameAt(double t, out Plane plane)
        {
            var tan = TangentAt(t); var x = new Vector3d(); x.PerpendicularTo(tan); x.Unitize();
            plane = new Plane(Eval(t), x, Vector3d.CrossProduct(tan, x));
            return true;
        }
        /// <summary>Rotation-minimising frames (double reflection) with their Z axis along the curve.</summary>
        public Plane[] GetPerpendicularFrames(IEnumerable<double> parameters)
        {
            var ts = parameters.ToArray(); if (ts.Length == 0) return new Plane[0];
            var res = new Plane[ts.Length];
            PerpendicularFrameAt(ts[0], out res[0]);
            for (int i = 1; i < ts.Length; i++)
            {
                var x0 = res[i - 1].Origin; var r0 = res[i - 1].XAxis; var t0 = res[i - 1].ZAxis;
                var x1 = Eval(ts[i]); var t1 = TangentAt(ts[i]);
                var v1 = x1 - x0; double c1 = v1 * v1;
                Vector3d rL = r0, tL = t0;
                if (c1 > 1e-24) { rL = r0 - (2 / c1) * (v1 * r0) * v1; tL = t0 - (2 / c1) * (v1 * t0) * v1; }
                var v2 = t1 - tL; double c2 = v2 * v2;
                var r1 = c2 > 1e-24 ? rL - (2 / c2) * (v2 * rL) * v2 : rL;
                r1 = r1 - (r1 * t1) * t1; r1.Unitize();
                res[i] = new Plane(x1, r1, Vector3d.CrossProduct(t1, r1));
            }
            return res;
        }

        // ---- shape queries ----
        internal List<Point3d> Samples(int perSpan = 16) => SampleParams(perSpan).Select(Eval).ToList();
        public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance * 1e4);
        public bool TryGetPlane(out Plane plane, double tolerance)
        {
            var pts = Samples();
            Plane.FitPlaneToPoints(pts, out plane);
            var bb = new BoundingBox(pts); double tol = Math.Max(tolerance, 1e-9 * bb.Diagonal.Length);
            var pl = plane;
            if (pts.Any(p => Math.Abs(pl.DistanceTo(p)) > tol)) return false;
            // straight curves lie in many planes: take the one Rhino takes (through the line, normal as close to Z as possible)
            var far = pts.OrderByDescending(p => p.DistanceToSquared(pts[0])).First(); var span = far - pts[0];
            if (span.IsTiny(1e-300)) return false;
            if (pts.All(p => Vector3d.CrossProduct(p - pts[0], span).Length <= tol * Math.Max(1, span.Length)))
            {
                var x = span; x.Unitize(); var y = Vector3d.CrossProduct(Vector3d.ZAxis, x);
                if (y.IsTiny(1e-9)) y = Vector3d.CrossProduct(Vector3d.XAxis, x);
                plane = new Plane(pts[0], x, y);
            }
            else
            {
                // orient the normal with the curve's turning direction
                var av = GeoMath.AreaVector(pts); if (av * plane.ZAxis < 0) plane = new Plane(plane.Origin, plane.YAxis, plane.XAxis);
            }
            return true;
        }
        public bool IsPlanar() => TryGetPlane(out _);
        public bool IsPlanar(double tolerance) => TryGetPlane(out _, tolerance);
        public bool IsLinear() => IsLinear(1e-8);
        public bool IsLinear(double tolerance)
        {
            var pts = Samples(); var a = pts[0]; var b = pts[pts.Count - 1]; if (a.DistanceTo(b) < tolerance) return false;
            var l = new Line(a, b); return pts.All(p => l.ClosestPoint(p, false).DistanceTo(p) <= tolerance);
        }
        /// <summary>
        /// The base gives false and a null polyline for any kind that does not override it;
        /// RhinoCommon also recognises other curves made only of straight segments, such as a
        /// degree-1 NURBS curve or a polycurve of line segments.
        /// </summary>
        public virtual bool TryGetPolyline(out Polyline polyline) { polyline = null; return false; }
        public bool IsPolyline() => TryGetPolyline(out _);
        public bool TryGetArc(out Arc arc) => TryGetArc(out arc, 1e-6);
        public virtual bool TryGetArc(out Arc arc, double tolerance)
        {
            arc = new Arc(); if (IsClosed) return false;
            var a = PointAtStart; var b = Eval(Domain.Mid); var c = PointAtEnd;
            var candidate = new Arc(a, b, c); if (!candidate.IsValid) return false;
            var circle = new Circle(candidate.Plane, candidate.Radius);
            if (Samples().Any(p => circle.ClosestPoint(p).DistanceTo(p) > tolerance)) return false;
            arc = candidate; return true;
        }
        public bool TryGetCircle(out Circle circle) => TryGetCircle(out circle, 1e-6);
        public virtual bool TryGetCircle(out Circle circle, double tolerance)
        {
            circle = new Circle(); if (!IsClosed) return false;
            var d = Domain; var c = new Circle(Eval(d.T0), Eval(d.ParameterAt(1.0 / 3)), Eval(d.ParameterAt(2.0 / 3)));
            if (!c.IsValid) return false;
            if (Samples().Any(p => c.ClosestPoint(p).DistanceTo(p) > tolerance)) return false;
            circle = c; return true;
        }
        public CurveOrientation ClosedCurveOrientation() => ClosedCurveOrientation(Plane.WorldXY);
        public CurveOrientation ClosedCurveOrientation(Plane plane)
        {
            if (!IsClosed) return CurveOrientation.Undefined;
            double a = GeoMath.SignedArea(Samples(), plane);
            return a > 0 ? CurveOrientation.CounterClockwise : a < 0 ? CurveOrientation.Clockwise : CurveOrientation.Undefined;
        }
        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed) return PointContainment.Unset;
            var proj = Geometry.Transform.PlanarProjection(plane); var p = proj * testPoint;
            var c = DuplicateCurve(); c.Transform(proj);
            c.ClosestPoint(p, out double t);
            if (c.Eval(t).DistanceTo(p) <= Math.Max(tolerance, 1e-12)) return PointContainment.Coincident;
            return GeoMath.InsidePolygon(Samples(32), plane, testPoint) ? PointContainment.Inside : PointContainment.Outside;
        }

        // ---- cutting and editing ----
        public Curve Trim(Interval domain) => Trim(domain.T0, domain.T1);
        public Curve Trim(double t0, double t1)
        {
            var d = Domain;
            if (t0 > t1 && IsClosed)
            {
                var a = t0 < d.T1 ? TrimCore(t0, d.T1) : null; var b = t1 > d.T0 ? TrimCore(d.T0, t1) : null;
                if (a == null) return b; if (b == null) return a;
                var pc = new PolyCurve(); pc.Append(a); pc.Append(b); return pc;
            }
            if (t0 > t1) { var x = t0; t0 = t1; t1 = x; }
            t0 = Math.Max(t0, d.T0); t1 = Math.Min(t1, d.T1);
            if (t1 - t0 <= 1e-12 * Math.Max(1, d.Length)) return null;
            return TrimCore(t0, t1);
        }
        public Curve[] Split(IEnumerable<double> t)
        {
            var d = Domain; double eps = 1e-9 * Math.Max(1, d.Length);
            var ps = t.Where(x => x > d.T0 + eps && x < d.T1 - eps).Distinct().OrderBy(x => x).ToList();
            if (ps.Count == 0)
            {
                if (IsClosed && t.Any(x => Math.Abs(x - d.T0) <= eps || Math.Abs(x - d.T1) <= eps)) return new[] { DuplicateCurve() };
                return new Curve[0];
            }
            var res = new List<Curve>();
            var cuts = new List<double> { d.T0 }; cuts.AddRange(ps); cuts.Add(d.T1);
            for (int i = 0; i + 1 < cuts.Count; i++) res.Add(TrimCore(cuts[i], cuts[i + 1]));
            if (IsClosed && res.Count > 1)
            {
                var pc = new PolyCurve(); pc.Append(res[res.Count - 1]); pc.Append(res[0]);
                res[0] = pc; res.RemoveAt(res.Count - 1);
                // the piece across the seam starts at the last split point
                res.Insert(res.Count, res[0]); res.RemoveAt(0);
            }
            return res.ToArray();
        }
        /// <summary>Moves the start of a closed curve to the parameter; the domain then starts there.</summary>
        public bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed) return false;
            var d = Domain; if (t <= d.T0 || t >= d.T1) return d.IncludesParameter(t);
            var a = TrimCore(t, d.T1); var b = TrimCore(d.T0, t);
            var joined = JoinPair(a, b);
            joined.Domain = new Interval(t, t + d.Length);
            if (joined.GetType() == GetType()) { CopyFrom(joined); return true; }
            if (this is NurbsCurve) { CopyFrom(joined.ToNurbsCurve()); return true; }
            return false;
        }
        internal static Curve JoinPair(Curve a, Curve b)
        {
            if (a is PolylineCurve pa && b is PolylineCurve pb)
            {
                var pts = pa.ToPolyline(); pts.AddRange(pb.ToPolyline().Skip(1)); return new PolylineCurve(pts);
            }
            if (a is NurbsCurve na && b is NurbsCurve nb) return NurbsCurve.JoinNurbs(na, nb);
            var pc = new PolyCurve(); pc.Append(a); pc.Append(b); return pc;
        }

        // ---- rebuilding ----
        /// <summary>Least-squares fit with the given control point count and degree (arc-length parameters, uniform knots).</summary>
        public NurbsCurve Rebuild(int pointCount, int degree, bool preserveTangents)
        {
            // preserveTangents is never read, so the end tangents are not held; RhinoCommon keeps
            // the input curve's end tangents when it is true.
            if (degree < 1) degree = 1; if (pointCount < degree + 1) pointCount = degree + 1;
            bool closed = IsClosed;
            LengthTable(out double[] ts, out double[] ls); double total = ls[ls.Length - 1];
            int m = Math.Max(pointCount * 6, 60);
            var q = new Point3d[m + 1]; var u = new double[m + 1];
            for (int i = 0; i <= m; i++) { u[i] = (double)i / m; q[i] = Eval(ParamAtLength(ts, ls, total * u[i])); }
            var nc = NurbsCurve.FitLeastSquares(q, u, pointCount, degree);
            if (nc == null) return ToNurbsCurve();
            nc.Domain = Domain;
            return nc;
        }
        /// <summary>Fits a curve within the tolerance by adding control points until the samples are met.</summary>
        public Curve Fit(int degree, double fitTolerance, double angleTolerance)
        {
            // angleTolerance is never read here, so kinks get no special handling. A fitTolerance
            // of zero or less becomes a fixed 0.001 here, where RhinoCommon falls back to the
            // document's absolute tolerance.
            if (degree < 1) degree = 3; if (fitTolerance <= 0) fitTolerance = 0.001;
            var samples = Samples(8);
            NurbsCurve best = null;
            for (int n = degree + 1; n <= 400; n = n < 16 ? n + 2 : (int)(n * 1.5))
            {
                best = Rebuild(n, degree, false);
                var bc = best;
                if (samples.All(p => { bc.ClosestPoint(p, out double t); return bc.Eval(t).DistanceTo(p) <= fitTolerance; })) break;
            }
            return best;
        }
        public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            if (TryGetPolyline(out Polyline pl)) return new PolylineCurve(pl);
            var pts = new List<Point3d>();
            // angleTolerance and minimumLength are not used. Only the distance tolerance and
            // maximumLength steer the subdivision, whereas RhinoCommon honours all four limits.
            double tol = tolerance > 0 ? tolerance : 0.01;
            var b = Breaks();
            pts.Add(Eval(b[0]));
            for (int i = 0; i + 1 < b.Length; i++) Refine(b[i], b[i + 1], tol, maximumLength, pts, 0);
            return new PolylineCurve(pts);
        }
        private void Refine(double a, double b, double tol, double maxLen, List<Point3d> pts, int depth)
        {
            var pa = Eval(a); var pb = Eval(b); double m = (a + b) / 2; var pm = Eval(m);
            var l = new Line(pa, pb); double dev = l.ClosestPoint(pm, true).DistanceTo(pm);
            bool split = depth < 3 || (depth < 14 && (dev > tol || (maxLen > 0 && pa.DistanceTo(pb) > maxLen)));
            if (split) { Refine(a, m, tol, maxLen, pts, depth + 1); Refine(m, b, tol, maxLen, pts, depth + 1); }
            else pts.Add(pb);
        }
        /// <summary>Lines for the straight parts and a polyline of lines elsewhere (arcs are not fitted).</summary>
        public PolyCurve ToArcsAndLines(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            var pl = ToPolyline(tolerance, angleTolerance, minimumLength, maximumLength).ToPolyline();
            var pc = new PolyCurve(); for (int i = 0; i + 1 < pl.Count; i++) pc.Append(new Line(pl[i], pl[i + 1]));
            return pc;
        }

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} (degree {1}, length {2:0.###})", GetType().Name, Degree, GetLength());
    }
}
