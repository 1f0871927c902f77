// Plain stand-in of RhinoCommon (the host's geometry library): value types computed for real.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    public partial struct Plane
    {
        private Point3d m_origin;
        private Vector3d m_x, m_y, m_z;
        public Plane(Point3d origin, Vector3d normal) : this()
        {
            m_origin = origin; m_z = normal; m_z.Unitize();
            m_x = new Vector3d(); m_x.PerpendicularTo(m_z); m_x.Unitize();
            m_y = Vector3d.CrossProduct(m_z, m_x); m_y.Unitize();
        }
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection) : this()
        {
            m_origin = origin; m_x = xDirection; m_x.Unitize();
            m_y = yDirection - (yDirection * m_x) * m_x; m_y.Unitize();
            m_z = Vector3d.CrossProduct(m_x, m_y); m_z.Unitize();
        }
        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }
        public Plane(Plane other) : this() { this = other; }
        public static Plane WorldXY => new Plane { m_origin = Point3d.Origin, m_x = Vector3d.XAxis, m_y = Vector3d.YAxis, m_z = Vector3d.ZAxis };
        public static Plane WorldYZ => new Plane { m_origin = Point3d.Origin, m_x = Vector3d.YAxis, m_y = Vector3d.ZAxis, m_z = Vector3d.XAxis };
        public static Plane WorldZX => new Plane { m_origin = Point3d.Origin, m_x = Vector3d.ZAxis, m_y = Vector3d.XAxis, m_z = Vector3d.YAxis };
        public static Plane Unset => new Plane { m_origin = Point3d.Unset, m_x = Vector3d.Unset, m_y = Vector3d.Unset, m_z = Vector3d.Unset };
        public Point3d Origin { get => m_origin; set => m_origin = value; }
        public double OriginX { get => m_origin.X; set => m_origin.X = value; }
        public double OriginY { get => m_origin.Y; set => m_origin.Y = value; }
        public double OriginZ { get => m_origin.Z; set => m_origin.Z = value; }
        public Vector3d XAxis { get => m_x; set => m_x = value; }
        public Vector3d YAxis { get => m_y; set => m_y = value; }
        public Vector3d ZAxis { get => m_z; set => m_z = value; }
        public Vector3d Normal => m_z;
        /// <summary>
        /// Only checks that the origin and X axis hold valid numbers and that no axis is the zero
        /// vector. RhinoCommon's Plane.IsValid also requires the axes to form an orthonormal frame,
        /// so a skewed or non-unit plane set through the axis setters passes here but fails there.
        /// </summary>
        public bool IsValid => m_origin.IsValid && m_x.IsValid && !m_x.IsZero && !m_y.IsZero && !m_z.IsZero;
        public Point3d PointAt(double u, double v) => m_origin + u * m_x + v * m_y;
        public Point3d PointAt(double u, double v, double w) => m_origin + u * m_x + v * m_y + w * m_z;
        public bool ClosestParameter(Point3d p, out double s, out double t) { var d = p - m_origin; s = d * m_x; t = d * m_y; return true; }
        public Point3d ClosestPoint(Point3d p) { ClosestParameter(p, out double s, out double t); return PointAt(s, t); }
        public double DistanceTo(Point3d p) => (p - m_origin) * m_z;
        public void Flip() { var t = m_x; m_x = m_y; m_y = t; m_z = -m_z; }
        public bool Rotate(double angle, Vector3d axis) => Rotate(angle, axis, m_origin);
        public bool Rotate(double angle, Vector3d axis, Point3d center) => Transform(Geometry.Transform.Rotation(angle, axis, center));
        public bool Transform(Transform xf)
        {
            var o = xf * m_origin; var px = xf * (m_origin + m_x); var py = xf * (m_origin + m_y);
            this = new Plane(o, px - o, py - o); return true;
        }
        /// <summary>
        /// Returns the fitted plane where RhinoCommon returns a PlaneFitResult, and it never
        /// reports failure. With an empty list the centroid stays at the origin. When the chosen
        /// normal is tiny, as with collinear or coincident points, it falls back to the world Z
        /// axis, where RhinoCommon reports a failed fit.
        /// </summary>
        public static Plane FitPlaneToPoints(System.Collections.Generic.IEnumerable<Point3d> points, out Plane plane)
        {
            // least squares: centroid and the normal of the smallest spread (power iteration on the covariance)
            var list = new System.Collections.Generic.List<Point3d>(points);
            var c = new Point3d(); foreach (var p in list) c += p; c /= Math.Max(1, list.Count);
            double xx = 0, xy = 0, xz = 0, yy = 0, yz = 0, zz = 0;
            foreach (var p in list) { var d = p - c; xx += d.X * d.X; xy += d.X * d.Y; xz += d.X * d.Z; yy += d.Y * d.Y; yz += d.Y * d.Z; zz += d.Z * d.Z; }
            double detX = yy * zz - yz * yz, detY = xx * zz - xz * xz, detZ = xx * yy - xy * xy;
            Vector3d n;
            if (detZ >= detX && detZ >= detY) n = new Vector3d(xy * yz - xz * yy, xy * xz - yz * xx, detZ);
            else if (detY >= detX) n = new Vector3d(xz * yz - xy * zz, detY, xy * xz - yz * xx);
            else n = new Vector3d(detX, xz * yz - xy * zz, xy * yz - xz * yy);
            if (n.IsTiny()) n = Vector3d.ZAxis;
            plane = new Plane(c, n);
            return plane;
        }
        public static bool operator ==(Plane a, Plane b) => a.m_origin == b.m_origin && a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z;
        public static bool operator !=(Plane a, Plane b) => !(a == b);
        public override bool Equals(object o) => o is Plane p && this == p;
        public override int GetHashCode() => m_origin.GetHashCode() ^ (m_z.GetHashCode() * 31);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "O({0}) Z({1})", m_origin, m_z);
    }

    public partial struct Transform
    {
        public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;
        public Transform(double diagonal) : this() { M00 = M11 = M22 = M33 = diagonal; }
        public static Transform Identity => new Transform(1);
        public double this[int r, int c]
        {
            // Any row*4+col outside 0 to 14, negative values included, falls to M33. For example,
            // [0, 5] reads M11 and [3, 9] (21) reads M33, where RhinoCommon throws
            // IndexOutOfRangeException.
            get { switch (r * 4 + c) { case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03; case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13; case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23; case 12: return M30; case 13: return M31; case 14: return M32; default: return M33; } }
            set { switch (r * 4 + c) { case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break; case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break; case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break; case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; default: M33 = value; break; } }
        }
        public static Transform Translation(Vector3d v) { var t = Identity; t.M03 = v.X; t.M13 = v.Y; t.M23 = v.Z; return t; }
        public static Transform Scale(Point3d anchor, double f) => Scale(new Plane(anchor, Vector3d.XAxis, Vector3d.YAxis), f, f, f);
        public static Transform Scale(Plane plane, double x, double y, double z)
        {
            var s = Identity; s.M00 = x; s.M11 = y; s.M22 = z;
            return PlaneToPlane(Plane.WorldXY, plane) * s * PlaneToPlane(plane, Plane.WorldXY);
        }
        public static Transform Rotation(double angle, Point3d center) => Rotation(angle, Vector3d.ZAxis, center);
        public static Transform Rotation(double angle, Vector3d axis, Point3d center)
        {
            axis.Unitize(); double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c, x = axis.X, y = axis.Y, z = axis.Z;
            var r = Identity;
            r.M00 = t * x * x + c; r.M01 = t * x * y - s * z; r.M02 = t * x * z + s * y;
            r.M10 = t * x * y + s * z; r.M11 = t * y * y + c; r.M12 = t * y * z - s * x;
            r.M20 = t * x * z - s * y; r.M21 = t * y * z + s * x; r.M22 = t * z * z + c;
            return Translation(new Vector3d(center)) * r * Translation(-new Vector3d(center));
        }
        public static Transform PlaneToPlane(Plane a, Plane b) => ChangeBasisTo(b) * ChangeBasisFrom(a);
        // coordinates relative to plane a -> coordinates relative to plane b
        public static Transform ChangeBasis(Plane a, Plane b) => ChangeBasisFrom(b) * ChangeBasisTo(a);
        // world -> plane coordinates
        private static Transform ChangeBasisFrom(Plane p)
        {
            var t = Identity;
            t.M00 = p.XAxis.X; t.M01 = p.XAxis.Y; t.M02 = p.XAxis.Z;
            t.M10 = p.YAxis.X; t.M11 = p.YAxis.Y; t.M12 = p.YAxis.Z;
            t.M20 = p.ZAxis.X; t.M21 = p.ZAxis.Y; t.M22 = p.ZAxis.Z;
            return t * Translation(-new Vector3d(p.Origin));
        }
        // plane coordinates -> world
        private static Transform ChangeBasisTo(Plane p)
        {
            var t = Identity;
            t.M00 = p.XAxis.X; t.M10 = p.XAxis.Y; t.M20 = p.XAxis.Z;
            t.M01 = p.YAxis.X; t.M11 = p.YAxis.Y; t.M21 = p.YAxis.Z;
            t.M02 = p.ZAxis.X; t.M12 = p.ZAxis.Y; t.M22 = p.ZAxis.Z;
            t.M03 = p.Origin.X; t.M13 = p.Origin.Y; t.M23 = p.Origin.Z;
            return t;
        }
        public static Transform PlanarProjection(Plane p)
        {
            var n = p.ZAxis; n.Unitize(); var t = Identity;
            t.M00 = 1 - n.X * n.X; t.M01 = -n.X * n.Y; t.M02 = -n.X * n.Z;
            t.M10 = -n.Y * n.X; t.M11 = 1 - n.Y * n.Y; t.M12 = -n.Y * n.Z;
            t.M20 = -n.Z * n.X; t.M21 = -n.Z * n.Y; t.M22 = 1 - n.Z * n.Z;
            return Translation(new Vector3d(p.Origin)) * t * Translation(-new Vector3d(p.Origin));
        }
        public static Transform operator *(Transform a, Transform b)
        {
            var r = new Transform();
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) { double s = 0; for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j]; r[i, j] = s; }
            return r;
        }
        public static Point3d operator *(Transform m, Point3d p)
        {
            double w = m.M30 * p.X + m.M31 * p.Y + m.M32 * p.Z + m.M33; if (w == 0) w = 1;
            return new Point3d((m.M00 * p.X + m.M01 * p.Y + m.M02 * p.Z + m.M03) / w, (m.M10 * p.X + m.M11 * p.Y + m.M12 * p.Z + m.M13) / w, (m.M20 * p.X + m.M21 * p.Y + m.M22 * p.Z + m.M23) / w);
        }
        public static Vector3d operator *(Transform m, Vector3d v) => new Vector3d(m.M00 * v.X + m.M01 * v.Y + m.M02 * v.Z, m.M10 * v.X + m.M11 * v.Y + m.M12 * v.Z, m.M20 * v.X + m.M21 * v.Y + m.M22 * v.Z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "R0=({0},{1},{2},{3}) R1=({4},{5},{6},{7}) R2=({8},{9},{10},{11})", M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23);
    }
}
