// Plain stand-in of Grasshopper (the host's visual programming kernel): goo wrapping Rhino geometry.
using System;
using System.Globalization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_GeometricGoo : IGH_Goo
    {
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T value) : base(value) { }
        public abstract BoundingBox Boundingbox { get; }
        public abstract BoundingBox GetBoundingBox(Transform xform);
        public abstract IGH_GeometricGoo DuplicateGeometry();
        public abstract IGH_GeometricGoo Transform(Transform xform);
        public override IGH_Goo Duplicate() => DuplicateGeometry();
        public virtual BoundingBox ClippingBox => Boundingbox;
    }

    public class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d p) : base(p) { }
        public override string TypeName => "Point";
        public override string TypeDescription => "Contains a single 3D point";
        public override bool IsValid => m_value.IsValid;
        public override BoundingBox Boundingbox => new BoundingBox(m_value, m_value);
        public override BoundingBox GetBoundingBox(Transform xf) { var p = xf * m_value; return new BoundingBox(p, p); }
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Point(m_value);
        public override IGH_GeometricGoo Transform(Transform xf) => new GH_Point(xf * m_value);
        public override bool CastFrom(object source) => GH_Convert.ToPoint3d(source, ref m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}, {2}}}", m_value.X, m_value.Y, m_value.Z);
    }

    public class GH_Vector : GH_GeometricGoo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d v) : base(v) { }
        public override string TypeName => "Vector";
        public override string TypeDescription => "Contains a single 3D vector";
        public override bool IsValid => m_value.IsValid;
        public override BoundingBox Boundingbox => new BoundingBox(Point3d.Origin, new Point3d(m_value));
        public override BoundingBox GetBoundingBox(Transform xf) { var b = Boundingbox; b.Transform(xf); return b; }
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Vector(m_value);
        public override IGH_GeometricGoo Transform(Transform xf) => new GH_Vector(xf * m_value);
        public override bool CastFrom(object source) => GH_Convert.ToVector3d(source, ref m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}, {2}}}", m_value.X, m_value.Y, m_value.Z);
    }

    public class GH_Plane : GH_GeometricGoo<Plane>
    {
        public GH_Plane() { m_value = Plane.WorldXY; }
        public GH_Plane(Plane p) : base(p) { }
        public override string TypeName => "Plane";
        public override string TypeDescription => "Contains a single 3D plane";
        public override bool IsValid => m_value.IsValid;
        public override BoundingBox Boundingbox => new BoundingBox(m_value.Origin, m_value.Origin);
        public override BoundingBox GetBoundingBox(Transform xf) { var p = xf * m_value.Origin; return new BoundingBox(p, p); }
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Plane(m_value);
        public override IGH_GeometricGoo Transform(Transform xf) { var p = m_value; p.Transform(xf); return new GH_Plane(p); }
        public override bool CastFrom(object source)
        {
            var raw = source is IGH_Goo g ? g.ScriptVariable() : source;
            if (raw is Plane p) { m_value = p; return true; }
            if (raw is Point3d pt) { m_value = new Plane(pt, Vector3d.ZAxis); return true; }
            if (raw is Circle c) { m_value = c.Plane; return true; }
            if (raw is Arc a) { m_value = a.Plane; return true; }
            if (raw is Rectangle3d r) { m_value = r.Plane; return true; }
            return false;
        }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "O({0}) Z({1})", m_value.Origin, m_value.ZAxis);
    }
    /// <summary>Goo of reference geometry (curves, breps, meshes, SubDs): transforms act on a copy.</summary>
    public abstract class GH_RefGeometryGoo<T> : GH_GeometricGoo<T> where T : GeometryBase
    {
        protected GH_RefGeometryGoo() { }
        protected GH_RefGeometryGoo(T value) : base(value) { }
        public override bool IsValid => m_value != null && m_value.IsValid;
        public override BoundingBox Boundingbox => m_value == null ? BoundingBox.Empty : m_value.GetBoundingBox(true);
        public override BoundingBox GetBoundingBox(Transform xf) => m_value == null ? BoundingBox.Empty : m_value.GetBoundingBox(xf);
        protected abstract GH_RefGeometryGoo<T> Wrap(T value);
        public override IGH_GeometricGoo DuplicateGeometry() => Wrap(m_value == null ? null : (T)m_value.Duplicate());
        public override IGH_GeometricGoo Transform(Transform xf)
        {
            if (m_value == null) return Wrap(null);
            var g = (T)m_value.Duplicate(); g.Transform(xf); return Wrap(g);
        }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => m_value == null ? "Null " + TypeName : m_value.ToString();
        // The geometry is kept in the chunk in its binary form, as Grasshopper keeps it when a document is saved.
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { if (m_value != null) writer.SetByteArray("ON_Data", GH_Convert.CommonObjectToByteArray(m_value)); return true; }
        public override bool Read(GH_IO.Serialization.GH_IReader reader) { m_value = reader.ItemExists("ON_Data") ? GH_Convert.ByteArrayToCommonObject<T>(reader.GetByteArray("ON_Data")) : null; return true; }
    }

    public class GH_Curve : GH_RefGeometryGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve curve) : base(curve) { }
        public override string TypeName => "Curve";
        public override string TypeDescription => "Contains a single curve";
        protected override GH_RefGeometryGoo<Curve> Wrap(Curve v) => new GH_Curve(v);
        public override bool CastFrom(object source) => GH_Convert.ToCurve(source, ref m_value, GH_Conversion.Both);
    }

    /// <summary>A surface travels as a single-face brep.</summary>
    public class GH_Surface : GH_RefGeometryGoo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep brep) : base(brep) { }
        public GH_Surface(Surface surface) : base(surface?.ToBrep()) { }
        public override string TypeName => "Surface";
        public override string TypeDescription => "Contains a single surface (a one-face brep)";
        protected override GH_RefGeometryGoo<Brep> Wrap(Brep v) => new GH_Surface(v);
        public override bool CastFrom(object source)
        {
            Surface s = null;
            if (!GH_Convert.ToSurface(source, ref s, GH_Conversion.Both)) return false;
            m_value = s is BrepFace f ? f.DuplicateFace(false) : s.ToBrep(); return true;
        }
    }

    public class GH_Brep : GH_RefGeometryGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep brep) : base(brep) { }
        public override string TypeName => "Brep";
        public override string TypeDescription => "Contains a single boundary representation";
        protected override GH_RefGeometryGoo<Brep> Wrap(Brep v) => new GH_Brep(v);
        public override bool CastFrom(object source) => GH_Convert.ToBrep(source, ref m_value, GH_Conversion.Both);
    }

    public class GH_Mesh : GH_RefGeometryGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh mesh) : base(mesh) { }
        public override string TypeName => "Mesh";
        public override string TypeDescription => "Contains a single polygon mesh";
        protected override GH_RefGeometryGoo<Mesh> Wrap(Mesh v) => new GH_Mesh(v);
        public override bool CastFrom(object source) => GH_Convert.ToMesh(source, ref m_value, GH_Conversion.Both);
    }

    public class GH_SubD : GH_RefGeometryGoo<SubD>
    {
        public GH_SubD() { }
        public GH_SubD(SubD subd) : base(subd) { }
        public override string TypeName => "SubD";
        public override string TypeDescription => "Contains a single subdivision surface";
        protected override GH_RefGeometryGoo<SubD> Wrap(SubD v) => new GH_SubD(v);
        public override bool CastFrom(object source) => GH_Convert.ToSubD(source, ref m_value, GH_Conversion.Both);
    }

    public class GH_Line : GH_GeometricGoo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line line) : base(line) { }
        public override string TypeName => "Line";
        public override string TypeDescription => "Contains a single line segment";
        public override bool IsValid => m_value.IsValid;
        public override BoundingBox Boundingbox => m_value.BoundingBox;
        public override BoundingBox GetBoundingBox(Transform xf) => new BoundingBox(new[] { m_value.From, m_value.To }, xf);
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Line(m_value);
        public override IGH_GeometricGoo Transform(Transform xf) { var l = m_value; l.Transform(xf); return new GH_Line(l); }
        public override bool CastFrom(object source) => GH_Convert.ToLine(source, ref m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => m_value.ToString();
    }

    public class GH_Circle : GH_GeometricGoo<Circle>
    {
        public GH_Circle() { }
        public GH_Circle(Circle circle) : base(circle) { }
        public override string TypeName => "Circle";
        public override string TypeDescription => "Contains a single circle";
        public override bool IsValid => m_value.IsValid;
        public override BoundingBox Boundingbox => m_value.BoundingBox;
        public override BoundingBox GetBoundingBox(Transform xf) { var c = m_value; c.Transform(xf); return c.BoundingBox; }
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Circle(m_value);
        public override IGH_GeometricGoo Transform(Transform xf) { var c = m_value; c.Transform(xf); return new GH_Circle(c); }
        public override bool CastFrom(object source) => GH_Convert.ToCircle(source, ref m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => m_value.ToString();
    }

    public class GH_Arc : GH_GeometricGoo<Arc>
    {
        public GH_Arc() { }
        public GH_Arc(Arc arc) : base(arc) { }
        public override string TypeName => "Arc";
        public override string TypeDescription => "Contains a single circular arc";
        public override bool IsValid => m_value.IsValid;
        public override BoundingBox Boundingbox => m_value.IsValid ? new ArcCurve(m_value).GetBoundingBox(true) : BoundingBox.Empty;
        public override BoundingBox GetBoundingBox(Transform xf) => m_value.IsValid ? new ArcCurve(m_value).GetBoundingBox(xf) : BoundingBox.Empty;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Arc(m_value);
        public override IGH_GeometricGoo Transform(Transform xf) { var a = m_value; a.Transform(xf); return new GH_Arc(a); }
        public override bool CastFrom(object source) => GH_Convert.ToArc(source, ref m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => m_value.ToString();
    }

    public class GH_Rectangle : GH_GeometricGoo<Rectangle3d>
    {
        public GH_Rectangle() { }
        public GH_Rectangle(Rectangle3d rectangle) : base(rectangle) { }
        public override string TypeName => "Rectangle";
        public override string TypeDescription => "Contains a single rectangle";
        public override bool IsValid => m_value.IsValid;
        public override BoundingBox Boundingbox => m_value.BoundingBox;
        public override BoundingBox GetBoundingBox(Transform xf) => new BoundingBox(new[] { m_value.Corner(0), m_value.Corner(1), m_value.Corner(2), m_value.Corner(3) }, xf);
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Rectangle(m_value);
        public override IGH_GeometricGoo Transform(Transform xf) { var r = m_value; r.Transform(xf); return new GH_Rectangle(r); }
        public override bool CastFrom(object source) => GH_Convert.ToRectangle3d(source, ref m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => m_value.ToString();
    }

    public class GH_Box : GH_GeometricGoo<Box>
    {
        public GH_Box() { }
        public GH_Box(Box box) : base(box) { }
        public override string TypeName => "Box";
        public override string TypeDescription => "Contains a single oriented box";
        public override bool IsValid => m_value.IsValid;
        public override BoundingBox Boundingbox => m_value.BoundingBox;
        public override BoundingBox GetBoundingBox(Transform xf) => new BoundingBox(m_value.GetCorners(), xf);
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Box(m_value);
        public override IGH_GeometricGoo Transform(Transform xf) { var b = m_value; b.Transform(xf); return new GH_Box(b); }
        public override bool CastFrom(object source) => GH_Convert.ToBox(source, ref m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => m_value.ToString();
    }

    /// <summary>An element of a vector field (charges); previewed through its box only.</summary>
    public abstract class GH_FieldElement
    {
        public abstract BoundingBox BoundingBox { get; }
        public BoundingBox ClippingBox => BoundingBox;
    }

    public class GH_PointCharge : GH_FieldElement
    {
        public Point3d Location { get; set; }
        public double Charge { get; set; } = 1;
        public override BoundingBox BoundingBox => new BoundingBox(Location, Location);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Point charge {0} at {1}", Charge, Location);
    }

    public class GH_LineCharge : GH_FieldElement
    {
        public Line Line { get; set; }
        public double Charge { get; set; } = 1;
        public override BoundingBox BoundingBox => Line.BoundingBox;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Line charge {0} along {1}", Charge, Line);
    }

    /// <summary>A field: a list of elements; its box is the union of theirs.</summary>
    public class GH_Field : GH_Goo<System.Collections.Generic.List<GH_FieldElement>>
    {
        public GH_Field() { m_value = new System.Collections.Generic.List<GH_FieldElement>(); }
        public override string TypeName => "Field";
        public override string TypeDescription => "Contains a collection of field elements";
        public override IGH_Goo Duplicate() { var f = new GH_Field(); f.m_value.AddRange(m_value); return f; }
        public BoundingBox ClippingBox { get { var b = BoundingBox.Empty; foreach (var e in m_value) b.Union(e.BoundingBox); return b; } }
        public override string ToString() => string.Format("Field ({0} elements)", m_value.Count);
    }
}

namespace Grasshopper.Kernel
{
    using System.Collections.Generic;
    using Grasshopper.Kernel.Types;
    using Rhino.Runtime;

    public static partial class GH_Convert
    {
        private static IGH_Goo GeometryToGoo(object data)
        {
            switch (data)
            {
                case Point3d p: return new GH_Point(p);
                case Point pt: return new GH_Point(pt.Location);
                case Vector3d v: return new GH_Vector(v);
                case Plane pl: return new GH_Plane(pl);
                case Line l: return new GH_Line(l);
                case Circle c: return new GH_Circle(c);
                case Arc a: return new GH_Arc(a);
                case Rectangle3d r: return new GH_Rectangle(r);
                case Box b: return new GH_Box(b);
                case BoundingBox bb: return new GH_Box(new Box(bb));
                case Polyline pl2: return new GH_Curve(new PolylineCurve(pl2));
                case Curve crv: return new GH_Curve(crv);
                case BrepFace f: return new GH_Surface(f.DuplicateFace(false));
                case Surface s: return new GH_Surface(s.ToBrep());
                case Brep br: return new GH_Brep(br);
                case Mesh m: return new GH_Mesh(m);
                case SubD sd: return new GH_SubD(sd);
            }
            return null;
        }

        private static bool CastGeometry(object value, Type t, out object result)
        {
            result = null; bool ok;
            if (t == typeof(Point3d)) { var p = Point3d.Unset; ok = ToPoint3d(value, ref p, GH_Conversion.Both); result = p; return ok; }
            if (t == typeof(Vector3d)) { var v = Vector3d.Unset; ok = ToVector3d(value, ref v, GH_Conversion.Both); result = v; return ok; }
            if (t == typeof(Plane)) { var g = new GH_Plane(); ok = g.CastFrom(value); result = g.Value; return ok; }
            if (t == typeof(Line)) { var l = Line.Unset; ok = ToLine(value, ref l, GH_Conversion.Both); result = l; return ok; }
            if (t == typeof(Circle)) { var c = new Circle(); ok = ToCircle(value, ref c, GH_Conversion.Both); result = c; return ok; }
            if (t == typeof(Arc)) { var a = new Arc(); ok = ToArc(value, ref a, GH_Conversion.Both); result = a; return ok; }
            if (t == typeof(Rectangle3d)) { var r = Rectangle3d.Unset; ok = ToRectangle3d(value, ref r, GH_Conversion.Both); result = r; return ok; }
            if (t == typeof(Box)) { var b = Box.Unset; ok = ToBox(value, ref b, GH_Conversion.Both); result = b; return ok; }
            if (t == typeof(BoundingBox)) { var b = Box.Unset; ok = ToBox(value, ref b, GH_Conversion.Both); result = b.BoundingBox; return ok; }
            if (t == typeof(Polyline)) { Curve c = null; ok = ToCurve(value, ref c, GH_Conversion.Both) && c.TryGetPolyline(out Polyline pl); if (ok) { c.TryGetPolyline(out Polyline pl3); result = pl3; } return ok; }
            var raw = Unwrap(value);
            if (raw != null && t.IsInstanceOfType(raw)) { result = raw; return true; }
            if (typeof(Curve).IsAssignableFrom(t))
            {
                Curve c = null; if (!ToCurve(value, ref c, GH_Conversion.Both)) return false;
                if (t.IsInstanceOfType(c)) { result = c; return true; }
                if (t == typeof(NurbsCurve)) { result = c.ToNurbsCurve(); return true; }
                if (t == typeof(PolylineCurve) && c.TryGetPolyline(out Polyline pl)) { result = new PolylineCurve(pl); return true; }
                if (t == typeof(LineCurve) && c.IsLinear()) { result = new LineCurve(c.PointAtStart, c.PointAtEnd); return true; }
                return false;
            }
            if (typeof(Surface).IsAssignableFrom(t))
            {
                Surface s = null; if (!ToSurface(value, ref s, GH_Conversion.Both)) return false;
                if (t.IsInstanceOfType(s)) { result = s; return true; }
                if (t == typeof(NurbsSurface)) { result = s.ToNurbsSurface(); return true; }
                return false;
            }
            if (t == typeof(Brep)) { Brep b = null; ok = ToBrep(value, ref b, GH_Conversion.Both); result = b; return ok; }
            if (t == typeof(Mesh)) { Mesh m = null; ok = ToMesh(value, ref m, GH_Conversion.Both); result = m; return ok; }
            if (t == typeof(SubD)) { SubD s = null; ok = ToSubD(value, ref s, GH_Conversion.Both); result = s; return ok; }
            if (t == typeof(GeometryBase) || t == typeof(CommonObject))
            {
                switch (raw)
                {
                    case Point3d p: result = new Point(p); return true;
                    case Line l: result = new LineCurve(l); return true;
                    case Circle c: result = new ArcCurve(c); return true;
                    case Arc a: result = new ArcCurve(a); return true;
                    case Polyline pl: result = new PolylineCurve(pl); return true;
                    case Rectangle3d r: result = new PolylineCurve(r.ToPolyline()); return true;
                    case Box b: result = b.ToBrep(); return true;
                }
            }
            return false;
        }

        public static bool ToPoint3d(object data, ref Point3d point, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case Point3d p: point = p; return true;
                case Point2d p2: point = new Point3d(p2.X, p2.Y, 0); return true;
                case Point pt: point = pt.Location; return true;
                case Vector3d v: point = new Point3d(v); return true;
                case Plane pl: point = pl.Origin; return true;
                case Circle c when type != GH_Conversion.Primary: point = c.Center; return true;
                case string s:
                    var parts = s.Trim('{', '}', ' ').Split(',');
                    if (parts.Length < 2 || parts.Length > 3) return false;
                    var c2 = new double[3];
                    for (int i = 0; i < parts.Length; i++) if (!ToDouble(parts[i], out c2[i], type)) return false;
                    point = new Point3d(c2[0], c2[1], c2[2]); return true;
            }
            return false;
        }

        public static bool ToVector3d(object data, ref Vector3d vector, GH_Conversion type)
        {
            var raw = Unwrap(data);
            if (raw is Vector3d v) { vector = v; return true; }
            if (raw is Line l) { vector = l.Direction; return true; }
            var p = Point3d.Unset;
            if (ToPoint3d(raw, ref p, type)) { vector = new Vector3d(p); return true; }
            return false;
        }

        public static bool ToCurve(object data, ref Curve curve, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case Curve c: curve = c; return true;
                case Line l: curve = new LineCurve(l); return true;
                case Circle ci: curve = new ArcCurve(ci); return true;
                case Arc a: curve = new ArcCurve(a); return true;
                case Polyline pl: curve = new PolylineCurve(pl); return true;
                case Rectangle3d r: curve = new PolylineCurve(r.ToPolyline()); return true;
                case Brep b when type != GH_Conversion.Primary && b.m_faces.Count == 0: return false;
            }
            return false;
        }

        public static bool ToLine(object data, ref Line line, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case Line l: line = l; return true;
                case LineCurve lc: line = lc.Line; return true;
                case Curve c when c.IsLinear(): line = new Line(c.PointAtStart, c.PointAtEnd); return true;
                case Polyline pl when pl.Count == 2: line = new Line(pl[0], pl[1]); return true;
            }
            return false;
        }

        public static bool ToCircle(object data, ref Circle circle, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case Circle c: circle = c; return true;
                case Curve crv when crv.TryGetCircle(out Circle found): circle = found; return true;
            }
            return false;
        }

        public static bool ToArc(object data, ref Arc arc, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case Arc a: arc = a; return true;
                case Circle c: arc = new Arc(c, 2 * Math.PI); return true;
                case Curve crv when crv.TryGetArc(out Arc found): arc = found; return true;
            }
            return false;
        }

        /// <summary>Rectangles from rectangles, or from closed four-sided polylines with right angles.</summary>
        public static bool ToRectangle3d(object data, ref Rectangle3d rectangle, GH_Conversion type)
        {
            var raw = Unwrap(data);
            if (raw is Rectangle3d r) { rectangle = r; return true; }
            Polyline pl = raw as Polyline;
            if (pl == null && raw is Curve c) c.TryGetPolyline(out pl);
            if (pl == null || pl.Count != 5 || !pl.IsClosed) return false;
            var x = pl[1] - pl[0]; var y = pl[3] - pl[0];
            if (Math.Abs(x * y) > 1e-9 * x.Length * y.Length || (pl[2] - (pl[1] + y)).Length > 1e-9 * (x.Length + y.Length)) return false;
            rectangle = new Rectangle3d(new Plane(pl[0], x, y), x.Length, y.Length); return true;
        }

        public static bool ToBox(object data, ref Box box, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case Box b: box = b; return true;
                case BoundingBox bb: box = new Box(bb); return true;
                case Rectangle3d r when type != GH_Conversion.Primary: box = new Box(r.Plane, r.X, r.Y, new Interval(0, 0)); return true;
                case GeometryBase g when type != GH_Conversion.Primary: box = new Box(g.GetBoundingBox(true)); return box.IsValid;
            }
            return false;
        }
        public static bool ToBox_Primary(object data, ref Box box) => ToBox(data, ref box, GH_Conversion.Primary);

        public static bool ToSurface(object data, ref Surface surface, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case Surface s: surface = s; return true;
                case Brep b when b.m_faces.Count == 1: surface = b.m_faces[0]; return true;
            }
            return false;
        }

        public static bool ToBrep(object data, ref Brep brep, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case Brep b: brep = b; return true;
                case Surface s: brep = s.ToBrep(); return true;
                case Box bx: brep = bx.ToBrep(); return true;
                case Rectangle3d r when type != GH_Conversion.Primary: var pb = Brep.CreatePlanarBreps(new PolylineCurve(r.ToPolyline()), 1e-6); if (pb == null || pb.Length == 0) return false; brep = pb[0]; return true;
                case SubD sd when type != GH_Conversion.Primary: brep = sd.ToBrep(); return true;
            }
            return false;
        }

        public static bool ToMesh(object data, ref Mesh mesh, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case Mesh m: mesh = m; return true;
                case Brep b when type != GH_Conversion.Primary: var all = new Mesh(); all.Append(Mesh.CreateFromBrep(b, MeshingParameters.Default)); mesh = all; return true;
                case Surface s when type != GH_Conversion.Primary: var ms = new Mesh(); ms.Append(Mesh.CreateFromBrep(s.ToBrep(), MeshingParameters.Default)); mesh = ms; return true;
                case SubD sd when type != GH_Conversion.Primary: mesh = Mesh.CreateFromSubD(sd, 2); return true;
            }
            return false;
        }

        public static bool ToSubD(object data, ref SubD subd, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case SubD s: subd = s; return true;
                case Mesh m when type != GH_Conversion.Primary: subd = SubD.CreateFromMesh(m); return true;
            }
            return false;
        }
        public static bool ToSubD_Secondary(object data, ref SubD subd) => ToSubD(data, ref subd, GH_Conversion.Secondary);

        /// <summary>Geometric goo for any geometry (goo that already is geometric comes back as it is).</summary>
        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            if (data is IGH_GeometricGoo g) return g;
            return GeometryToGoo(Unwrap(data)) as IGH_GeometricGoo;
        }

        /// <summary>The kept data of the geometry in a plain binary form (see CommonObject in the RhinoCommon stand-in).</summary>
        public static byte[] CommonObjectToByteArray(CommonObject data) => data == null ? null : CommonObject.ToBytes(data);
        public static T ByteArrayToCommonObject<T>(byte[] data) where T : CommonObject => data == null ? null : CommonObject.FromBytes(data) as T;
    }
}
