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
        public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public double Min => Math.Min(T0, T1);
        public double Max => Math.Max(T0, T1);
        public double Length => T1 - T0;
        public double Mid => (T0 + T1) / 2;
        public bool IsValid => RhinoMath.IsValidDouble(T0) && RhinoMath.IsValidDouble(T1);
        public bool IsIncreasing => T0 < T1;
        /// <summary>
        /// Any index other than 0 reads and writes T1 in this stub, whereas RhinoCommon throws
        /// IndexOutOfRangeException for an index other than 0 or 1.
        /// </summary>
        public double this[int i] { get => i == 0 ? T0 : T1; set { if (i == 0) T0 = value; else T1 = value; } }
        public double ParameterAt(double n) => T0 + n * (T1 - T0);
        public double NormalizedParameterAt(double t) => T1 == T0 ? 0 : (t - T0) / (T1 - T0);
        public bool IncludesParameter(double t) => t >= Min && t <= Max;
        public void Swap() { var t = T0; T0 = T1; T1 = t; }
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
        public BoundingBox(IEnumerable<Point3d> points) : this() { this = Empty; foreach (var p in points) Union(p); }
        public BoundingBox(IEnumerable<Point3d> points, Transform xf) : this() { this = Empty; foreach (var p in points) Union(xf * p); }
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));
        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => (Min + Max) / 2;
        public Vector3d Diagonal => Max - Min;
        public double Volume => Diagonal.X * Diagonal.Y * Diagonal.Z;
        public void Union(Point3d p)
        {
            if (!IsValid) { Min = p; Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }
        public void Union(BoundingBox b) { if (!b.IsValid) return; Union(b.Min); Union(b.Max); }
        public static BoundingBox Union(BoundingBox a, BoundingBox b) { a.Union(b); return a; }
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
