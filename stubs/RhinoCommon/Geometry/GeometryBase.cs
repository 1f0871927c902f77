// Plain stand-in of RhinoCommon (the host's geometry library): the common base of geometry, the enums the
// plug-in names, and a plain binary form of the kept data (used by GH_Convert's byte-array round trip).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Rhino.Geometry;

[assembly: InternalsVisibleTo("Grasshopper")]

namespace Rhino.Runtime
{
    public abstract partial class CommonObject
    {
        /// <summary>
        /// Every object reports valid in this stub, unlike RhinoCommon, where IsValid runs a
        /// validity check and can be false.
        /// </summary>
        public virtual bool IsValid => true;

        // Plain binary form: a type tag, then each type's own data (control points, vertices, faces...).
        internal virtual void Write(BinaryWriter w) => throw new NotSupportedException(GetType().Name + " has no binary form");
        internal static byte[] ToBytes(CommonObject o)
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                w.Write("RhinoStandIn1"); w.Write(o.GetType().Name); o.Write(w); w.Flush();
                return ms.ToArray();
            }
        }
        internal static CommonObject FromBytes(byte[] data)
        {
            using (var r = new BinaryReader(new MemoryStream(data)))
            {
                if (r.ReadString() != "RhinoStandIn1") return null;
                return ReadTagged(r.ReadString(), r);
            }
        }
        internal static CommonObject ReadTagged(string tag, BinaryReader r)
        {
            switch (tag)
            {
                case nameof(Mesh): return Mesh.Read(r);
                case nameof(NurbsCurve): return NurbsCurve.Read(r);
                case nameof(LineCurve): return LineCurve.Read(r);
                case nameof(PolylineCurve): return PolylineCurve.Read(r);
                case nameof(ArcCurve): return ArcCurve.Read(r);
                case nameof(PolyCurve): return PolyCurve.Read(r);
                case nameof(NurbsSurface): return NurbsSurface.Read(r);
                case nameof(PlaneSurface): return PlaneSurface.Read(r);
                case nameof(Brep): return Brep.Read(r);
                case nameof(BrepFace): return Brep.Read(r);
                case nameof(BrepEdge): return ReadTagged(r.ReadString(), r);
                case nameof(SubD): return SubD.Read(r);
                case nameof(Point): return Point.Read(r);
            }
            return null;
        }
        internal static void WriteTagged(BinaryWriter w, CommonObject o) { w.Write(o.GetType().Name); o.Write(w); }
        internal static void WritePoint(BinaryWriter w, Point3d p) { w.Write(p.X); w.Write(p.Y); w.Write(p.Z); }
        internal static Point3d ReadPoint(BinaryReader r) => new Point3d(r.ReadDouble(), r.ReadDouble(), r.ReadDouble());
        internal static void WriteDoubles(BinaryWriter w, double[] a) { w.Write(a.Length); foreach (var d in a) w.Write(d); }
        internal static double[] ReadDoubles(BinaryReader r) { var a = new double[r.ReadInt32()]; for (int i = 0; i < a.Length; i++) a[i] = r.ReadDouble(); return a; }
    }
}

namespace Rhino.Geometry
{
    public abstract partial class GeometryBase
    {
        /// <summary>Points that bound the geometry (samples of curves and surfaces, mesh vertices).</summary>
        internal abstract void CollectPoints(List<Point3d> points);
        /// <summary>Applies the transform to the kept data.</summary>
        internal abstract void ApplyTransform(Transform xform);
        internal abstract GeometryBase DuplicateGeometry();

        /// <summary>
        /// The stub always returns true, while RhinoCommon returns false when the transform cannot
        /// be applied.
        /// </summary>
        public bool Transform(Transform xform) { ApplyTransform(xform); return true; }
        public bool Rotate(double angle, Vector3d axis, Point3d center) => Transform(Geometry.Transform.Rotation(angle, axis, center));
        public GeometryBase Duplicate() => DuplicateGeometry();
        /// <summary>
        /// Here this gives the same full copy as Duplicate, unlike RhinoCommon, where a shallow
        /// duplicate shares the source's data until it is changed.
        /// </summary>
        public GeometryBase DuplicateShallow() => DuplicateGeometry();

        /// <summary>
        /// The accurate flag is ignored: the box always comes from the points CollectPoints gathers
        /// (samples for curves and surfaces), whereas RhinoCommon gives a tight box when it is
        /// true.
        /// </summary>
        public BoundingBox GetBoundingBox(bool accurate)
        {
            var pts = new List<Point3d>(); CollectPoints(pts);
            return pts.Count == 0 ? BoundingBox.Empty : new BoundingBox(pts);
        }
        public BoundingBox GetBoundingBox(Transform xform)
        {
            var pts = new List<Point3d>(); CollectPoints(pts);
            return pts.Count == 0 ? BoundingBox.Empty : new BoundingBox(pts, xform);
        }
        /// <summary>The box around the geometry in the plane's coordinates.</summary>
        public BoundingBox GetBoundingBox(Plane plane) => GetBoundingBox(Geometry.Transform.ChangeBasis(Plane.WorldXY, plane));
    }

    public enum LoftType { Normal = 0, Loose = 1, Tight = 2, Straight = 3, Developable = 4, Uniform = 5 }
    public enum PointContainment { Unset, Inside, Outside, Coincident }
    public enum BlendType { Fillet = 0, Chamfer = 1, Blend = 2 }
    public enum RailType { DistanceFromEdge = 0, RollingBall = 1, DistanceBetweenRails = 2 }
    public enum CurveOrientation { Undefined = 0, Clockwise = -1, CounterClockwise = 1 }
    public enum LightStyle { None = 0, CameraDirectional = 4, CameraPoint = 5, CameraSpot = 6, WorldDirectional = 7, WorldPoint = 8, WorldSpot = 9, Ambient = 10, WorldLinear = 11, WorldRectangular = 12 }
    public enum BrepSolidOrientation { Unknown = 2, None = 0, Outward = 1, Inward = -1 }
    public enum EdgeAdjacency { None = 0, Naked = 1, Interior = 2, NonManifold = 3 }
    public enum Continuity { None = 0, C0_continuous = 1, C1_continuous = 2, C2_continuous = 3, G1_continuous = 4, G2_continuous = 5, C0_locus_continuous = 6, C1_locus_continuous = 7, C2_locus_continuous = 8, G1_locus_continuous = 9, G2_locus_continuous = 10 }
    public enum PointFaceRelation { Exterior = 0, Interior = 1, Boundary = 2 }
}
