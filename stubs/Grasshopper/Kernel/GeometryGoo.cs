// Plain stand-in of Grasshopper (the host's visual programming kernel): goo wrapping Rhino geometry.
using System;
using System.Globalization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
        BoundingBox GetBoundingBox(Transform xform);
        IGH_GeometricGoo DuplicateGeometry();
        IGH_GeometricGoo Transform(Transform xform);
        Guid ReferenceID { get; set; }
        bool IsReferencedGeometry { get; }
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T value) : base(value) { }
        public abstract BoundingBox Boundingbox { get; }
        public abstract BoundingBox GetBoundingBox(Transform xform);
        public abstract IGH_GeometricGoo DuplicateGeometry();
        public abstract IGH_GeometricGoo Transform(Transform xform);
        public virtual IGH_GeometricGoo Morph(object morph) => DuplicateGeometry();
        public override IGH_Goo Duplicate() => DuplicateGeometry();
        public Guid ReferenceID { get; set; }
        public bool IsReferencedGeometry => ReferenceID != Guid.Empty;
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
            return false;
        }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "O({0}) Z({1})", m_value.Origin, m_value.ZAxis);
    }
}

namespace Grasshopper.Kernel
{
    using Grasshopper.Kernel.Types;

    public static partial class GH_Convert
    {
        private static IGH_Goo GeometryToGoo(object data)
        {
            switch (data)
            {
                case Point3d p: return new GH_Point(p);
                case Vector3d v: return new GH_Vector(v);
                case Plane pl: return new GH_Plane(pl);
            }
            return null;
        }

        private static bool CastGeometry(object value, Type t, out object result)
        {
            result = null;
            if (t == typeof(Point3d)) { var p = Point3d.Unset; bool ok = ToPoint3d(value, ref p, GH_Conversion.Both); result = p; return ok; }
            if (t == typeof(Vector3d)) { var v = Vector3d.Unset; bool ok = ToVector3d(value, ref v, GH_Conversion.Both); result = v; return ok; }
            if (t == typeof(Plane)) { var g = new GH_Plane(); bool ok = g.CastFrom(value); result = g.Value; return ok; }
            var raw = Unwrap(value);
            if (raw != null && t.IsInstanceOfType(raw)) { result = raw; return true; }
            return false;
        }

        public static bool ToPoint3d(object data, ref Point3d point, GH_Conversion type)
        {
            switch (Unwrap(data))
            {
                case Point3d p: point = p; return true;
                case Vector3d v: point = new Point3d(v); return true;
                case Plane pl: point = pl.Origin; return true;
                case string s:
                    var parts = s.Trim('{', '}', ' ').Split(',');
                    if (parts.Length < 2 || parts.Length > 3) return false;
                    var c = new double[3];
                    for (int i = 0; i < parts.Length; i++) if (!ToDouble(parts[i], out c[i], type)) return false;
                    point = new Point3d(c[0], c[1], c[2]); return true;
            }
            return false;
        }

        public static bool ToVector3d(object data, ref Vector3d vector, GH_Conversion type)
        {
            var raw = Unwrap(data);
            if (raw is Vector3d v) { vector = v; return true; }
            var p = Point3d.Unset;
            if (ToPoint3d(raw, ref p, type)) { vector = new Vector3d(p); return true; }
            return false;
        }
    }
}
