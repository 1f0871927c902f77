// Plain stand-in of RhinoCommon (the host's geometry library): lines, circles, arcs, rectangles,
// polylines, boxes, cylinders and spheres, computed for real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rhino.Collections
{
    using Rhino.Geometry;
    public partial class Point3dList : List<Point3d>
    {
        /// <summary>
        /// In this stub Point3dList derives straight from List&lt;Point3d&gt;, whereas
        /// RhinoCommon's Point3dList derives from RhinoList&lt;Point3d&gt;.
        /// </summary>
        public Point3dList() { }
        public Point3dList(IEnumerable<Point3d> points) : base(points) { }
    }
}

namespace Rhino.Geometry
{
    public partial struct Line
    {
        public Point3d From, To;
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d start, Vector3d span) { From = start; To = start + span; }
        public Line(Point3d start, Vector3d direction, double length)
        {
            var d = direction; d.Unitize(); From = start; To = start + d * length;
        }
        public Line(double x0, double y0, double z0, double x1, double y1, double z1) : this(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)) { }
        public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);
        public bool IsValid => From.IsValid && To.IsValid && From != To;
        public Vector3d Direction => To - From;
        public Vector3d UnitTangent { get { var d = Direction; d.Unitize(); return d; } }
        public double Length => From.DistanceTo(To);
        public BoundingBox BoundingBox => new BoundingBox(new[] { From, To });
        public Point3d PointAt(double t) => From + (To - From) * t;
        public double ClosestParameter(Point3d p) { var d = Direction; double l2 = d.SquareLength; return l2 == 0 ? 0 : ((p - From) * d) / l2; }
        public Point3d ClosestPoint(Point3d p, bool limitToFiniteSegment)
        {
            double t = ClosestParameter(p); if (limitToFiniteSegment) t = RhinoMath.Clamp(t, 0, 1); return PointAt(t);
        }
        public bool Transform(Transform xf) { From = xf * From; To = xf * To; return true; }
        public void Flip() { var t = From; From = To; To = t; }
        public NurbsCurve ToNurbsCurve() => new LineCurve(this).ToNurbsCurve();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Line ({0} - {1}, length {2:0.###})", From, To, Length);
    }

    public struct Triangle3d
    {
        public Point3d A, B, C;
        public Triangle3d(Point3d a, Point3d b, Point3d c) { A = a; B = b; C = c; }
        public Polyline ToPolyline() => new Polyline(new[] { A, B, C, A });
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Triangle ({0}; {1}; {2})", A, B, C);
    }

    public partial struct Circle
    {
        private Plane m_plane; private double m_radius;
        public Circle(Plane plane, double radius) { m_plane = plane; m_radius = radius; }
        public Circle(Point3d center, double radius) : this(new Plane(center, Vector3d.ZAxis), radius) { }
        /// <summary>The circle through three points.</summary>
        public Circle(Point3d a, Point3d b, Point3d c)
        {
            var ab = b - a; var ac = c - a; var n = Vector3d.CrossProduct(ab, ac);
            double d = 2 * n.SquareLength;
            if (d < 1e-300) { m_plane = Plane.Unset; m_radius = 0; return; }
            var center = a + (Vector3d.CrossProduct(n, ab) * ac.SquareLength + Vector3d.CrossProduct(ac, n) * ab.SquareLength) / d;
            m_plane = new Plane(center, a - center, Vector3d.CrossProduct(n, a - center));
            m_radius = center.DistanceTo(a);
        }
        public Plane Plane { get => m_plane; set => m_plane = value; }
        public double Radius { get => m_radius; set => m_radius = value; }
        public Point3d Center { get => m_plane.Origin; set => m_plane.Origin = value; }
        public Vector3d Normal => m_plane.ZAxis;
        public double Circumference => 2 * Math.PI * Math.Abs(m_radius);
        public bool IsValid => m_radius > 0 && m_plane.IsValid;
        public BoundingBox BoundingBox => ToNurbsCurve().GetBoundingBox(true);
        public Point3d PointAt(double t) => m_plane.Origin + m_radius * (Math.Cos(t) * m_plane.XAxis + Math.Sin(t) * m_plane.YAxis);
        public bool ClosestParameter(Point3d p, out double t)
        {
            m_plane.ClosestParameter(p, out double s, out double r);
            t = Math.Atan2(r, s); if (t < 0) t += 2 * Math.PI; return true;
        }
        public Point3d ClosestPoint(Point3d p) { ClosestParameter(p, out double t); return PointAt(t); }
        public bool Transform(Transform xf)
        {
            var c = xf * Center; var px = xf * (Center + m_radius * m_plane.XAxis); var py = xf * (Center + m_radius * m_plane.YAxis);
            m_plane = new Plane(c, px - c, py - c); m_radius = (c.DistanceTo(px) + c.DistanceTo(py)) / 2; return true;
        }
        public NurbsCurve ToNurbsCurve() => new ArcCurve(this).ToNurbsCurve();
        /// <summary>A non-rational approximation with the given degree and control point count (points on the circle at the Greville parameters).</summary>
        public NurbsCurve ToNurbsCurve(int degree, int cvCount)
        {
            if (degree < 1 || cvCount < degree + 1) return ToNurbsCurve();
            var pts = new List<Point3d>();
            for (int i = 0; i < cvCount; i++) pts.Add(PointAt(2 * Math.PI * i / cvCount));
            return NurbsCurve.Create(true, degree, pts);
        }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Circle (center {0}, radius {1:0.###})", Center, m_radius);
    }

    public partial struct Arc
    {
        private Plane m_plane; private double m_radius; private Interval m_angle;
        public Arc(Plane plane, double radius, double angleRadians) { m_plane = plane; m_radius = radius; m_angle = new Interval(0, angleRadians); }
        public Arc(Circle circle, double angleRadians) : this(circle.Plane, circle.Radius, angleRadians) { }
        public Arc(Circle circle, Interval angleIntervalRadians) { m_plane = circle.Plane; m_radius = circle.Radius; m_angle = angleIntervalRadians; }
        /// <summary>The arc from a start point with a start tangent to an end point.</summary>
        public Arc(Point3d start, Vector3d tangent, Point3d end)
        {
            var chord = end - start; var n = Vector3d.CrossProduct(tangent, chord);
            if (n.IsTiny() || tangent.IsTiny()) { m_plane = Plane.Unset; m_radius = 0; m_angle = new Interval(0, 0); return; }
            var toCenter = Vector3d.CrossProduct(n, tangent); toCenter.Unitize();
            double r = chord.SquareLength / (2 * (chord * toCenter));
            var center = start + toCenter * r;
            m_radius = Math.Abs(r);
            var x = start - center; var y = Vector3d.CrossProduct(n, x);
            m_plane = new Plane(center, x, y);
            m_plane.ClosestParameter(end, out double s, out double q);
            double a = Math.Atan2(q, s); if (a <= 0) a += 2 * Math.PI;
            m_angle = new Interval(0, a);
        }
        /// <summary>The arc through three points.</summary>
        public Arc(Point3d a, Point3d b, Point3d c)
        {
            var circle = new Circle(a, b, c);
            m_plane = circle.Plane; m_radius = circle.Radius;
            circle.ClosestParameter(b, out double tb); circle.ClosestParameter(c, out double tc);
            if (tb > tc) { var n = m_plane; n.Flip(); m_plane = new Plane(circle.Center, a - circle.Center, n.YAxis); circle = new Circle(m_plane, m_radius); circle.ClosestParameter(c, out tc); }
            m_angle = new Interval(0, tc);
        }
        public Plane Plane => m_plane;
        public double Radius => m_radius;
        public double Angle => m_angle.Length;
        public Interval AngleDomain => m_angle;
        public bool IsValid => m_radius > 0 && m_plane.IsValid && m_angle.Length > 0;
        public bool Transform(Transform xf)
        {
            var c = new Circle(m_plane, m_radius); c.Transform(xf); m_plane = c.Plane; m_radius = c.Radius; return true;
        }
        public NurbsCurve ToNurbsCurve() => new ArcCurve(this).ToNurbsCurve();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Arc (radius {0:0.###}, angle {1:0.###} rad)", m_radius, Angle);
    }

    public partial struct Rectangle3d
    {
        private Plane m_plane; private Interval m_x, m_y;
        public Rectangle3d(Plane plane, double width, double height) : this(plane, new Interval(0, width), new Interval(0, height)) { }
        public Rectangle3d(Plane plane, Interval width, Interval height) { m_plane = plane; m_x = width; m_y = height; }
        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerC)
        {
            m_plane = plane; plane.ClosestParameter(cornerA, out double a0, out double b0); plane.ClosestParameter(cornerC, out double a1, out double b1);
            m_x = new Interval(a0, a1); m_y = new Interval(b0, b1);
        }
        public static Rectangle3d Unset => new Rectangle3d(Plane.Unset, Interval.Unset, Interval.Unset);
        public Plane Plane { get => m_plane; set => m_plane = value; }
        public Interval X { get => m_x; set => m_x = value; }
        public Interval Y { get => m_y; set => m_y = value; }
        public double Width => Math.Abs(m_x.Length);
        public double Height => Math.Abs(m_y.Length);
        public bool IsValid => m_plane.IsValid && m_x.IsValid && m_y.IsValid && m_x.Length != 0 && m_y.Length != 0;
        public Point3d Corner(int index)
        {
            switch (index)
            {
                case 0: return m_plane.PointAt(m_x.T0, m_y.T0);
                case 1: return m_plane.PointAt(m_x.T1, m_y.T0);
                case 2: return m_plane.PointAt(m_x.T1, m_y.T1);
                // In this stub every index other than 0, 1 and 2 gives the fourth corner, whereas
                // RhinoCommon throws IndexOutOfRangeException for an index outside 0 to 3.
                default: return m_plane.PointAt(m_x.T0, m_y.T1);
            }
        }
        public BoundingBox BoundingBox => new BoundingBox(new[] { Corner(0), Corner(1), Corner(2), Corner(3) });
        public Polyline ToPolyline() => new Polyline(new[] { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) });
        public NurbsCurve ToNurbsCurve() => ToPolyline().ToNurbsCurve();
        public bool Transform(Transform xf)
        {
            var c0 = xf * Corner(0); var c1 = xf * Corner(1); var c3 = xf * Corner(3);
            double w = c0.DistanceTo(c1), h = c0.DistanceTo(c3);
            m_plane = new Plane(c0, c1 - c0, c3 - c0); m_x = new Interval(0, w); m_y = new Interval(0, h); return true;
        }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Rectangle ({0:0.###} x {1:0.###})", Width, Height);
    }

    public partial class Polyline
    {
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
        public int SegmentCount => Math.Max(0, Count - 1);
        public bool IsClosed => Count > 2 && this[0].DistanceTo(this[Count - 1]) < RhinoMath.ZeroTolerance;
        public double Length { get { double l = 0; for (int i = 1; i < Count; i++) l += this[i - 1].DistanceTo(this[i]); return l; } }
        /// <summary>Point at a parameter: the integer part is the segment, the fraction the place along it.</summary>
        public Point3d PointAt(double t)
        {
            if (Count == 0) return Point3d.Unset;
            int i = (int)Math.Floor(t); if (i < 0) i = 0; if (i > Count - 2) i = Math.Max(0, Count - 2);
            if (Count == 1) return this[0];
            return new Line(this[i], this[i + 1]).PointAt(t - i);
        }
        /// <summary>The length-weighted centre of the segments (the vertex average for a single point).</summary>
        public Point3d CenterPoint()
        {
            if (Count == 0) return Point3d.Unset;
            if (Count == 1) return this[0];
            var c = new Point3d(); double total = 0;
            for (int i = 1; i < Count; i++) { double l = this[i - 1].DistanceTo(this[i]); c += (this[i - 1] + this[i]) * (0.5 * l); total += l; }
            if (total <= 0) { c = new Point3d(); foreach (var p in this) c += p; return c / Count; }
            return c / total;
        }
        public NurbsCurve ToNurbsCurve() => new PolylineCurve(this).ToNurbsCurve();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Polyline ({0} points, length {1:0.###})", Count, Length);
    }

    public partial struct Box
    {
        private Plane m_plane; private Interval m_x, m_y, m_z;
        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize) { m_plane = basePlane; m_x = xSize; m_y = ySize; m_z = zSize; }
        /// <summary>The box of a bounding box given in the coordinates of basePlane.</summary>
        public Box(Plane basePlane, BoundingBox boundingbox)
            : this(basePlane, new Interval(boundingbox.Min.X, boundingbox.Max.X), new Interval(boundingbox.Min.Y, boundingbox.Max.Y), new Interval(boundingbox.Min.Z, boundingbox.Max.Z)) { }
        public Box(BoundingBox bbox)
        {
            m_plane = Plane.WorldXY;
            if (!bbox.IsValid) { m_plane = Plane.Unset; m_x = m_y = m_z = Interval.Unset; return; }
            m_x = new Interval(bbox.Min.X, bbox.Max.X); m_y = new Interval(bbox.Min.Y, bbox.Max.Y); m_z = new Interval(bbox.Min.Z, bbox.Max.Z);
        }
        public static Box Empty => new Box(Plane.WorldXY, new Interval(0, 0), new Interval(0, 0), new Interval(0, 0));
        public static Box Unset => new Box(Plane.Unset, Interval.Unset, Interval.Unset, Interval.Unset);
        public Plane Plane { get => m_plane; set => m_plane = value; }
        public Interval X { get => m_x; set => m_x = value; }
        public Interval Y { get => m_y; set => m_y = value; }
        public Interval Z { get => m_z; set => m_z = value; }
        public bool IsValid => m_plane.IsValid && m_x.IsValid && m_y.IsValid && m_z.IsValid && m_x.Length > 0 && m_y.Length > 0 && m_z.Length > 0;
        public Point3d Center => PointAt(0.5, 0.5, 0.5);
        public double Volume => Math.Abs(m_x.Length * m_y.Length * m_z.Length);
        public Point3d PointAt(double x, double y, double z) => m_plane.PointAt(m_x.ParameterAt(x), m_y.ParameterAt(y), m_z.ParameterAt(z));
        public Point3d[] GetCorners()
        {
            return new[] { PointAt(0, 0, 0), PointAt(1, 0, 0), PointAt(1, 1, 0), PointAt(0, 1, 0), PointAt(0, 0, 1), PointAt(1, 0, 1), PointAt(1, 1, 1), PointAt(0, 1, 1) };
        }
        public BoundingBox BoundingBox => IsValidForCorners ? new BoundingBox(GetCorners()) : BoundingBox.Empty;
        private bool IsValidForCorners => m_plane.IsValid && m_x.IsValid && m_y.IsValid && m_z.IsValid;
        public void Inflate(double amount) => Inflate(amount, amount, amount);
        public void Inflate(double x, double y, double z)
        {
            m_x = Grow(m_x, x); m_y = Grow(m_y, y); m_z = Grow(m_z, z);
        }
        private static Interval Grow(Interval i, double d) => i.T0 <= i.T1 ? new Interval(i.T0 - d, i.T1 + d) : new Interval(i.T0 + d, i.T1 - d);
        /// <summary>Moves the box; a transform that shears or scales unevenly gives the box of the moved corners in the moved frame.</summary>
        public bool Transform(Transform xf)
        {
            var o = xf * m_plane.Origin; var px = xf * (m_plane.Origin + m_plane.XAxis); var py = xf * (m_plane.Origin + m_plane.YAxis); var pz = xf * (m_plane.Origin + m_plane.ZAxis);
            double sx = o.DistanceTo(px), sy = o.DistanceTo(py), sz = o.DistanceTo(pz);
            var np = new Plane(o, px - o, py - o);
            if ((pz - o) * np.ZAxis < 0) sz = -sz;
            m_plane = np; m_x = m_x * sx; m_y = m_y * sy; m_z = m_z * sz;
            if (m_z.T0 > m_z.T1) m_z.Swap();
            return true;
        }
        public Brep ToBrep() => Brep.CreateFromBox(this);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Box ({0:0.###} x {1:0.###} x {2:0.###})", Math.Abs(m_x.Length), Math.Abs(m_y.Length), Math.Abs(m_z.Length));
    }

    public partial struct Cylinder
    {
        private Circle m_base; private double m_h0, m_h1;
        public Cylinder(Circle baseCircle, double height) { m_base = baseCircle; m_h0 = Math.Min(0, height); m_h1 = Math.Max(0, height); }
        public double Radius => m_base.Radius;
        public double Height1 => m_h0;
        public double Height2 => m_h1;
        public double TotalHeight => m_h1 - m_h0;
        public Circle CircleAt(double h) { var p = m_base.Plane; p.Origin = p.Origin + p.ZAxis * h; return new Circle(p, m_base.Radius); }
        public Brep ToBrep(bool capBottom, bool capTop) => Brep.CreateFromCylinder(this, capBottom, capTop);
        public NurbsSurface ToNurbsSurface() => NurbsSurface.CreateExtrusion(CircleAt(m_h0).ToNurbsCurve(), m_base.Normal * (m_h1 - m_h0));
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Cylinder (radius {0:0.###}, height {1:0.###})", Radius, TotalHeight);
    }

    public partial struct Sphere
    {
        private Plane m_plane; private double m_radius;
        public Sphere(Point3d center, double radius) { m_plane = new Plane(center, Vector3d.XAxis, Vector3d.YAxis); m_radius = radius; }
        public Point3d Center => m_plane.Origin;
        public double Radius => m_radius;
        public Plane EquatorialPlane => m_plane;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Sphere (center {0}, radius {1:0.###})", Center, m_radius);
    }
}
