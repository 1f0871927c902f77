// Plain stand-in of RhinoCommon (the host's geometry library): the point object, a geometry holding one location.
using System.Collections.Generic;
using System.IO;

namespace Rhino.Geometry
{
    public partial class Point
    {
        /// <summary>
        /// Holds one location; transforming, duplicating, collecting points and writing to a binary
        /// stream all act on that location alone.
        /// </summary>
        public Point(Point3d location) { Location = location; }
        public Point3d Location { get; set; }
        public override bool IsValid => Location.IsValid;
        internal override void CollectPoints(List<Point3d> points) => points.Add(Location);
        internal override void ApplyTransform(Transform xform) => Location = xform * Location;
        internal override GeometryBase DuplicateGeometry() => new Point(Location);
        internal override void Write(BinaryWriter w) => WritePoint(w, Location);
        internal static Point Read(BinaryReader r) => new Point(ReadPoint(r));
        public override string ToString() => "Point (" + Location + ")";
    }
}
