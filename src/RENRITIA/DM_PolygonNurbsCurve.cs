/*
 * Holds the settings for a smooth closed curve built on a regular or custom polygon and turns them
 * into Rhino geometry as a Grasshopper data item. ToNurbsCurve places a circle of the given Radius
 * on BasePlane and builds a closed polyline, either an inscribed regular polygon or the
 * CustomPolygon moved onto BasePlane. It then takes evenly spaced points from each edge as control
 * points for a periodic NURBS curve and scales that curve so its width along BasePlane's X axis
 * equals the diameter. Write and Read store every setting by key in a GH_IO archive, with
 * CustomPolygon in its own chunk.
 */
using System;
using System.Collections.Generic;
using System.Text;

using GH_IO.Serialization;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.UI;
using GH_IO.Types;

namespace RENRITIA
{
    /// <summary>
    /// Implements IGH_Goo so instances can flow through Grasshopper parameters, and
    /// GH_ISerializable so they persist in saved definitions.
    /// </summary>
    public class DM_PolygonNurbsCurve : IGH_Goo, GH_IO.GH_ISerializable
    {
        #region Properties & Constructors

        public Plane BasePlane { get; set; }
        public double Radius { get; set; }
        public int PolygonSegNum { get; set; }
        public int SegmentDivCount { get; set; }
        public int Degree { get; set; }
        public double RotAngle { get; set; }
        public Curve CustomPolygon { get; set; }

        /// <summary>
        /// Produces one "Name, value" line per setting.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("BasePlane, {0}", BasePlane));
            sb.AppendLine(string.Format("Radius, {0}", Radius));
            sb.AppendLine(string.Format("PolygonSegNum, {0}", PolygonSegNum));
            sb.AppendLine(string.Format("SegmentDivCount, {0}", SegmentDivCount));
            sb.AppendLine(string.Format("Degree, {0}", Degree));
            sb.AppendLine(string.Format("RotAngle, {0}", RotAngle));
            sb.AppendLine(string.Format("CustomPolygon, {0}", CustomPolygon));

            return sb.ToString();
        }

        /// <summary>
        /// Defaults give a triangle with radius 10, three divisions per edge, degree 11, no
        /// rotation and no custom outline.
        /// </summary>
        public DM_PolygonNurbsCurve()
        {
            BasePlane = Plane.WorldXY;
            Radius = 10.0;
            PolygonSegNum = 3;
            SegmentDivCount = 3;
            Degree = 11;
            RotAngle = 0.0;
            CustomPolygon = null;
        }

        /// <summary>
        /// CustomPolygon stays null here, so ToNurbsCurve builds a regular polygon from
        /// PolygonSegNum.
        /// </summary>
        public DM_PolygonNurbsCurve(Plane basePlane, double radius, int polygonSegNum, int segmentDivCount, int degree, double rotAngle)
        {
            BasePlane = basePlane;
            Radius = radius;
            PolygonSegNum = polygonSegNum;
            SegmentDivCount = segmentDivCount;
            Degree = degree;
            RotAngle = rotAngle;
        }

        /// <summary>
        /// RotAngle is not set and stays 0, and ToNurbsCurve applies no rotation when CustomPolygon
        /// is set.
        /// </summary>
        public DM_PolygonNurbsCurve(Plane basePlane, double radius, int polygonSegNum, int segmentDivCount, int degree, Curve customPolygon)
        {
            BasePlane = basePlane;
            Radius = radius;
            PolygonSegNum = polygonSegNum;
            SegmentDivCount = segmentDivCount;
            Degree = degree;
            CustomPolygon = customPolygon;
        }

        /// <summary>
        /// PolygonSegNum may be 0, which selects the circle-based curve, or 3 and above; 1, 2 and
        /// negatives are rejected. SegmentDivCount must be non-negative and Radius strictly
        /// positive.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (BasePlane == null) return false;
                if (BasePlane.IsValid == false) return false;
                if (Radius.Equals(null) || Radius <= 0.0) return false;
                if (PolygonSegNum.Equals(null)) return false;
                if (PolygonSegNum < 3 && PolygonSegNum != 0) return false;
                if (SegmentDivCount.Equals(null) || SegmentDivCount < 0) return false;
                if (Degree.Equals(null)) return false;
                if (RotAngle.Equals(null)) return false;

                return true;
            }
        }

        public string IsValidWhyNot
        {
            get
            {
                return "BasePlane is invalid.";
            }
        }

        public string TypeName
        {
            get { return "DM_PolygonNurbsCurve"; }
        }

        public string TypeDescription
        {
            get { return "The parameters which present a DM_PolygonNurbsCurve."; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns true once curve is built and resized. circle is always the Radius circle on
        /// BasePlane, even on failure. An early false return can leave curve null.
        /// </summary>
        public bool ToNurbsCurve(out Curve curve, out Circle circle, out double areaDiff)
        {
            curve = null;
            circle = new Circle(BasePlane, Radius);
            areaDiff = Double.NaN;

            // These corrections are written back to the properties, so they persist on this object
            // after the call.
            if (PolygonSegNum == 1 || PolygonSegNum == 2) PolygonSegNum = 3;

            // DivideByCount with includeEnds false yields count minus one interior points, so a
            // count of 1 would give none. With 2, each edge contributes only its midpoint.
            if (SegmentDivCount == 1) SegmentDivCount = 2;

            Curve polygon = null;

            #region Build Polygon

            if (CustomPolygon == null)
            {
                if (PolygonSegNum == 0)
                {
                    // PolygonSegNum 0 skips the polygon and derives the curve directly from the
                    // circle at the requested degree.
                    curve = new DM_Curve().PeriodicCurveByCircle(circle, Degree);
                    curve.Transform(Transform.Rotation(RotAngle, BasePlane.Normal, circle.Center));
                }
                
                if (PolygonSegNum >= 3)
                {
                    // Builds a degree-1 curve with PolygonSegNum control points, then turns it by
                    // minus pi over n about the plane origin. For n = 4 that is minus 45 degrees.
                    polygon = circle.ToNurbsCurve(1, PolygonSegNum);
                    polygon.Rotate(-(Math.PI) / Convert.ToDouble(PolygonSegNum), BasePlane.Normal, BasePlane.Origin);

                    List<Curve> exploCrvs = new List<Curve>();
                    // Splits the closed polygon into its straight edges so each edge can be
                    // divided separately.
                    bool explosionred = new DM_Curve().CurveExplosion(exploCrvs, polygon, true);
                    if (!explosionred) return false;

                    List<Point3d> divPts = new List<Point3d>();

                    for (int i = 0; i < exploCrvs.Count; i++)
                    {
                        // Edge end points are excluded, so corners are never control points. For a
                        // triangle with SegmentDivCount 3, each edge gives 2 points, 6 in all.
                        double[] paras = exploCrvs[i].DivideByCount(SegmentDivCount, false, out Point3d[] pts);

                        if (paras == null || paras.Length == 0) return false;

                        foreach (Point3d pt in pts) divPts.Add(pt);
                    }

                    // The first argument requests a periodic, closed curve through the collected
                    // points in edge order.
                    curve = NurbsCurve.Create(true, Degree, divPts);
                    if (curve == null) return false;
                    // The extra half-step turn applies only when edges have more than one division
                    // point. With SegmentDivCount 2, the midpoint-only curve keeps the polygon's
                    // orientation.
                    if (SegmentDivCount > 2) curve.Rotate(-(Math.PI) / Convert.ToDouble(PolygonSegNum), BasePlane.Normal, BasePlane.Origin);
                    curve.Transform(Transform.Rotation(RotAngle, BasePlane.Normal, circle.Center));
                }
            }

            if (CustomPolygon != null)
            {
                // The custom outline's own plane is found and mapped onto BasePlane, so its size
                // and shape are kept but its position and orientation follow BasePlane.
                polygon = CustomPolygon.ToNurbsCurve();
                Plane polygonPlane = new DM_Curve().CurvePlane(polygon);
                polygon.Transform(Transform.PlaneToPlane(polygonPlane, BasePlane));

                List<Curve> exploCrvs = new List<Curve>();
                bool explosionred = new DM_Curve().CurveExplosion(exploCrvs, polygon, true);
                if (!explosionred) return false;

                List<Point3d> divPts = new List<Point3d>();

                for (int i = 0; i < exploCrvs.Count; i++)
                {
                    double[] paras = exploCrvs[i].DivideByCount(SegmentDivCount, false, out Point3d[] pts);

                    if (paras == null || paras.Length == 0) return false;

                    foreach (Point3d pt in pts) divPts.Add(pt);
                }

                curve = NurbsCurve.Create(true, Degree, divPts);
                if (curve == null) return false;
            }

            #endregion

            #region Resize

            // The bounding box is aligned to BasePlane, so the width used is the extent along
            // BasePlane's X axis.
            Box box = new Box(BasePlane, curve.GetBoundingBox(BasePlane));
            // Scaling is in BasePlane's X and Y only, with Z left at 1. With Radius 10 and a
            // measured width of 16, the ratio is 20 / 16 = 1.25.
            double scaleRatio = Radius * 2 / box.X.Length;
            curve.Transform(Transform.Scale(BasePlane, scaleRatio, scaleRatio, 1.0));

            #endregion

            return true;
        }
        #endregion

        #region I/O Functions

        /// <summary>
        /// Plane is a value type and is copied by assignment. The custom curve is duplicated, so
        /// the copy does not share geometry with this instance.
        /// </summary>
        public IGH_Goo Duplicate()
        {
            DM_PolygonNurbsCurve p = new DM_PolygonNurbsCurve();

            p.BasePlane = this.BasePlane;
            p.Radius = this.Radius;
            p.PolygonSegNum = this.PolygonSegNum;
            p.SegmentDivCount = this.SegmentDivCount;
            p.Degree = this.Degree;
            p.RotAngle = this.RotAngle;
            p.CustomPolygon = this.CustomPolygon == null ? null : this.CustomPolygon.DuplicateCurve();

            return p;
        }

        public IGH_GooProxy EmitProxy()
        {
            return null;
        }

        /// <summary>
        /// No conversions are supported in either direction.
        /// </summary>
        public bool CastFrom(object source)
        {
            return false;
        }

        public bool CastTo<T>(out T target)
        {
            target = default(T);
            return false;
        }

        /// <summary>
        /// Scripts receive this object itself.
        /// </summary>
        public object ScriptVariable()
        {
            return this;
        }

        /// <summary>
        /// The plane is stored as its origin plus X and Y axes. The normal is not written because
        /// it follows from the two axes.
        /// </summary>
        public bool Write(GH_IWriter writer)
        {
            bool flag = true;

            GH_IO.Types.GH_Plane PN = new GH_IO.Types.GH_Plane(
                this.BasePlane.OriginX, this.BasePlane.OriginY, this.BasePlane.OriginZ,
                this.BasePlane.XAxis.X, this.BasePlane.XAxis.Y, this.BasePlane.XAxis.Z,
                this.BasePlane.YAxis.X, this.BasePlane.YAxis.Y, this.BasePlane.YAxis.Z
                );
            writer.SetPlane("BasePlane", PN);

            writer.SetDouble("Radius", this.Radius);
            writer.SetInt32("PolygonSegNum", this.PolygonSegNum);
            writer.SetInt32("SegmentDivCount", this.SegmentDivCount);
            writer.SetInt32("Degree", this.Degree);
            writer.SetDouble("RotAngle", this.RotAngle);

            // The chunk is written whether or not CustomPolygon is set, wrapped in GH_Curve.
            GH_Curve gHCustomPolygon = new GH_Curve(this.CustomPolygon);
            GH_IWriter polygonWriter = writer.CreateChunk("CustomPolygon");
            flag &= gHCustomPolygon.Write(polygonWriter);

            return flag;
        }

        /// <summary>
        /// Keys must match the names used by Write. Plane(origin, xAxis, yAxis) rebuilds the normal
        /// from the two stored axes.
        /// </summary>
        public bool Read(GH_IReader reader)
        {
            bool flag = true;

            GH_IO.Types.GH_Plane planeGet = reader.GetPlane("BasePlane");
            this.BasePlane = new Plane(
                new Point3d(planeGet.Origin.x, planeGet.Origin.y, planeGet.Origin.z),
                new Vector3d(planeGet.XAxis.x, planeGet.XAxis.y, planeGet.XAxis.z),
                new Vector3d(planeGet.YAxis.x, planeGet.YAxis.y, planeGet.YAxis.z)
                );

            this.Radius = reader.GetDouble("Radius");
            this.PolygonSegNum = reader.GetInt32("PolygonSegNum");
            this.SegmentDivCount = reader.GetInt32("SegmentDivCount");
            this.Degree = reader.GetInt32("Degree");
            this.RotAngle = reader.GetDouble("RotAngle");

            // The chunk is read back through GH_Curve, and its Value becomes CustomPolygon.
            GH_IReader iPolygonReader = reader.FindChunk("CustomPolygon");
            GH_Curve gPolygon = new GH_Curve();
            gPolygon.Read(iPolygonReader);
            this.CustomPolygon = gPolygon.Value;

            return flag;
        }
        #endregion
    }
}
