// Plain stand-in of RhinoCommon (the host's geometry library): lights, hatches, text dots, area mass
// properties, the point R-tree and the unroller.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Light
    {
        public Light() { }
        public string Name { get; set; } = "";
        public LightStyle LightStyle { get; set; } = LightStyle.WorldPoint;
        public Point3d Location { get; set; }
        public Vector3d Direction { get; set; } = -Vector3d.ZAxis;
        public Vector3d Length { get; set; }
        public Vector3d Width { get; set; }
        public Color Ambient { get; set; } = Color.Black;
        public Color Diffuse { get; set; } = Color.White;
        public Color Specular { get; set; } = Color.White;
        public double Intensity { get; set; } = 1;
        internal override void CollectPoints(List<Point3d> pts) { pts.Add(Location); if (!Length.IsZero || !Width.IsZero) { pts.Add(Location + Length); pts.Add(Location + Width); pts.Add(Location + Length + Width); } }
        internal override void ApplyTransform(Transform xf)
        {
            Location = xf * Location; Direction = xf * Direction; Length = xf * Length; Width = xf * Width;
        }
        internal override GeometryBase DuplicateGeometry() => (Light)MemberwiseClone();
        public override string ToString() => string.Format("Light ({0} \"{1}\" at {2}{3}, colour {4},{5},{6}, intensity {7})", LightStyle, Name, Location,
            LightStyle == LightStyle.WorldDirectional ? " direction " + Direction : (Length.IsZero ? "" : " length " + Length) + (Width.IsZero ? "" : " width " + Width),
            Diffuse.R, Diffuse.G, Diffuse.B, Intensity);
    }

    public partial class Hatch
    {
        internal List<Curve> m_loops = new List<Curve>();
        internal override void CollectPoints(List<Point3d> pts) { foreach (var c in m_loops) c.CollectPoints(pts); }
        internal override void ApplyTransform(Transform xf) { foreach (var c in m_loops) c.ApplyTransform(xf); }
        internal override GeometryBase DuplicateGeometry() => new Hatch { m_loops = m_loops.Select(c => c.DuplicateCurve()).ToList() };
        public override string ToString() => string.Format("Hatch ({0} loops)", m_loops.Count);
    }

    public partial class TextDot
    {
        public TextDot(string text, Point3d location) { Text = text; Point = location; }
        public string Text { get; set; }
        public Point3d Point { get; set; }
        internal override void CollectPoints(List<Point3d> pts) => pts.Add(Point);
        internal override void ApplyTransform(Transform xf) => Point = xf * Point;
        internal override GeometryBase DuplicateGeometry() => new TextDot(Text, Point);
        public override string ToString() => string.Format("TextDot (\"{0}\" at {1})", Text, Point);
    }

    public class AreaMassProperties
    {
        /// <summary>
        /// Only Area is filled in. RhinoCommon's AreaMassProperties also gives the centroid, the
        /// moments and their error estimates, and none of those exist in this stub.
        /// </summary>
        public double Area { get; private set; }
        public static AreaMassProperties Compute(Brep brep)
        {
            if (brep == null) return null;
            return new AreaMassProperties { Area = brep.GetArea() };
        }
        /// <summary>The area inside a closed planar curve.</summary>
        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            if (closedPlanarCurve == null || !closedPlanarCurve.IsClosed || !closedPlanarCurve.TryGetPlane(out Plane pl)) return null;
            return new AreaMassProperties { Area = Math.Abs(closedPlanarCurve.PlanarArea(pl)) };
        }
    }

    public class RTreeEventArgs : EventArgs
    {
        internal RTreeEventArgs(int id) { Id = id; }
        public int Id { get; }
        public bool Cancel { get; set; }
    }

    /// <summary>A flat list searched box by box (same answers as a tree).</summary>
    public class RTree
    {
        private readonly List<KeyValuePair<BoundingBox, int>> m_items = new List<KeyValuePair<BoundingBox, int>>();
        public RTree() { }
        public bool Insert(Point3d point, int elementId) { m_items.Add(new KeyValuePair<BoundingBox, int>(new BoundingBox(point, point), elementId)); return true; }
        /// <summary>
        /// Each call scans every inserted box in turn, so a search takes time in proportion to the
        /// number of items. RhinoCommon's tree instead skips whole nodes whose boxes miss the
        /// query.
        /// </summary>
        public bool Search(BoundingBox box, EventHandler<RTreeEventArgs> callback)
        {
            bool found = false;
            foreach (var it in m_items)
            {
                var b = it.Key;
                if (b.Min.X > box.Max.X || b.Max.X < box.Min.X || b.Min.Y > box.Max.Y || b.Max.Y < box.Min.Y || b.Min.Z > box.Max.Z || b.Max.Z < box.Min.Z) continue;
                found = true; var e = new RTreeEventArgs(it.Value); callback(this, e); if (e.Cancel) break;
            }
            return found;
        }
    }

    /// <summary>Plain stand-in of unrolling: planar faces are laid flat exactly; other faces become flat surfaces
    /// whose control points sit at the arc lengths of the original's iso curves (exact for cylinders).</summary>
    public class Unroller
    {
        private readonly Brep m_brep;
        public Unroller(Brep brep) { m_brep = brep; }
        public double AbsoluteTolerance { get; set; } = 0.01;
        public Brep[] PerformUnroll(out Curve[] unrolledCurves, out Point3d[] unrolledPoints, out TextDot[] unrolledDots)
        {
            unrolledCurves = new Curve[0]; unrolledPoints = new Point3d[0]; unrolledDots = new TextDot[0];
            if (m_brep == null || m_brep.m_faces.Count == 0) return new Brep[0];
            var res = new Brep(); double x = 0;
            foreach (var f in m_brep.m_faces)
            {
                Brep piece;
                if (f.TryGetPlane(out Plane pl)) { piece = f.DuplicateFace(false); piece.Transform(Geometry.Transform.PlaneToPlane(pl, Plane.WorldXY)); }
                else piece = Brep.CreateFromSurface(Flatten(f.ToNurbsSurface()));
                var bb = piece.GetBoundingBox(false); piece.Transform(Geometry.Transform.Translation(new Vector3d(x - bb.Min.X, -bb.Min.Y, -bb.Min.Z)));
                x += bb.Diagonal.X * 1.1; res.Join(piece, AbsoluteTolerance, false);
            }
            return new[] { res };
        }
        private static NurbsSurface Flatten(NurbsSurface s)
        {
            var gu = s.Greville(0); var gv = s.Greville(1); var U = s.Dom(0); var V = s.Dom(1);
            double Len(Func<double, Point3d> f, double a, double b) { double l = 0; var p = f(a); for (int i = 1; i <= 32; i++) { var q = f(a + (b - a) * i / 32); l += p.DistanceTo(q); p = q; } return l; }
            var flat = (NurbsSurface)s.DuplicateSurfaceCore();
            for (int i = 0; i < gu.Length; i++)
                for (int j = 0; j < gv.Length; j++)
                {
                    double xx = Len(u => s.PointAt(u, gv[j]), U.T0, gu[i]), yy = Len(v => s.PointAt(gu[i], v), V.T0, gv[j]);
                    flat.m_p[i, j] = new Point3d(xx, yy, 0);
                }
            return flat;
        }
    }
}
