// Plain stand-in of RhinoCommon (the host's geometry library): value types computed for real.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rhino.Geometry
{
    public partial struct Interval : IEquatable<Interval>
    {
        public double T0, T1;
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public Interval(Interval o) : this(o.T0, o.T1) { }
        public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public double Min => Math.Min(T0, T1);
        public double Max => Math.Max(T0, T1);
        public double Length => T1 - T0;
        public double Mid => (T0 + T1) / 2;
        public bool IsValid => RhinoMath.IsValidDouble(T0) && RhinoMath.IsValidDouble(T1);
        public bool IsIncreasing => T0 < T1;
        public bool IsDecreasing => T0 > T1;
        public bool IsSingleton => T0 == T1;
        public double this[int i] { get => i == 0 ? T0 : T1; set { if (i == 0) T0 = value; else T1 = value; } }
        public double ParameterAt(double n) => T0 + n * (T1 - T0);
        public double NormalizedParameterAt(double t) => T1 == T0 ? 0 : (t - T0) / (T1 - T0);
        public bool IncludesParameter(double t) => t >= Min && t <= Max;
        public void MakeIncreasing() { if (T0 > T1) { var t = T0; T0 = T1; T1 = t; } }
        public void Swap() { var t = T0; T0 = T1; T1 = t; }
        public void Grow(double t) { if (t < Min) { if (T0 <= T1) T0 = t; else T1 = t; } else if (t > Max) { if (T0 <= T1) T1 = t; else T0 = t; } }
        public static Interval FromUnion(Interval a, Interval b) => new Interval(Math.Min(a.Min, b.Min), Math.Max(a.Max, b.Max));
        public static Interval FromIntersection(Interval a, Interval b)
        {
            double lo = Math.Max(a.Min, b.Min), hi = Math.Min(a.Max, b.Max);
            return lo <= hi ? new Interval(lo, hi) : Unset;
        }
        public static Interval operator +(Interval a, double d) => new Interval(a.T0 + d, a.T1 + d);
        public static Interval operator -(Interval a, double d) => new Interval(a.T0 - d, a.T1 - d);
        public static Interval operator *(Interval a, double d) => new Interval(a.T0 * d, a.T1 * d);
        public static bool operator ==(Interval a, Interval b) => a.T0 == b.T0 && a.T1 == b.T1;
        public static bool operator !=(Interval a, Interval b) => !(a == b);
        public bool Equals(Interval o) => this == o;
        public override bool Equals(object o) => o is Interval i && this == i;
        public override int GetHashCode() => T0.GetHashCode() ^ (T1.GetHashCode() * 31);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", T0, T1);
    }

    public partial struct BoundingBox
    {
        public Point3d Min, Max;
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(double x0, double y0, double z0, double x1, double y1, double z1) : this(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)) { }
        public BoundingBox(IEnumerable<Point3d> points) : this() { this = Empty; foreach (var p in points) Union(p); }
        public BoundingBox(IEnumerable<Point3d> points, Transform xf) : this() { this = Empty; foreach (var p in points) Union(xf * p); }
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));
        public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);
        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => (Min + Max) / 2;
        public Vector3d Diagonal => Max - Min;
        public double Volume => Diagonal.X * Diagonal.Y * Diagonal.Z;
        public double Area { get { var d = Diagonal; return 2 * (d.X * d.Y + d.Y * d.Z + d.Z * d.X); } }
        public void Union(Point3d p)
        {
            if (!IsValid) { Min = p; Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }
        public void Union(BoundingBox b) { if (!b.IsValid) return; Union(b.Min); Union(b.Max); }
        public static BoundingBox Union(BoundingBox a, BoundingBox b) { a.Union(b); return a; }
        public static BoundingBox Union(BoundingBox a, Point3d p) { a.Union(p); return a; }
        public bool Contains(Point3d p) => Contains(p, false);
        public bool Contains(Point3d p, bool strict) => strict
            ? p.X > Min.X && p.X < Max.X && p.Y > Min.Y && p.Y < Max.Y && p.Z > Min.Z && p.Z < Max.Z
            : p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;
        public bool Contains(BoundingBox b) => Contains(b.Min) && Contains(b.Max);
        public void Inflate(double d) { Inflate(d, d, d); }
        public void Inflate(double x, double y, double z) { Min = new Point3d(Min.X - x, Min.Y - y, Min.Z - z); Max = new Point3d(Max.X + x, Max.Y + y, Max.Z + z); }
        public Point3d ClosestPoint(Point3d p) => new Point3d(RhinoMath.Clamp(p.X, Min.X, Max.X), RhinoMath.Clamp(p.Y, Min.Y, Max.Y), RhinoMath.Clamp(p.Z, Min.Z, Max.Z));
        public Point3d PointAt(double tx, double ty, double tz) => new Point3d(Min.X + tx * (Max.X - Min.X), Min.Y + ty * (Max.Y - Min.Y), Min.Z + tz * (Max.Z - Min.Z));
        public Point3d[] GetCorners()
        {
            var c = new Point3d[8];
            c[0] = new Point3d(Min.X, Min.Y, Min.Z); c[1] = new Point3d(Max.X, Min.Y, Min.Z);
            c[2] = new Point3d(Max.X, Max.Y, Min.Z); c[3] = new Point3d(Min.X, Max.Y, Min.Z);
            c[4] = new Point3d(Min.X, Min.Y, Max.Z); c[5] = new Point3d(Max.X, Min.Y, Max.Z);
            c[6] = new Point3d(Max.X, Max.Y, Max.Z); c[7] = new Point3d(Min.X, Max.Y, Max.Z);
            return c;
        }
        public bool Transform(Transform xf) { if (!IsValid) return false; this = new BoundingBox(GetCorners(), xf); return true; }
        public override string ToString() => Min + " - " + Max;
    }
}
