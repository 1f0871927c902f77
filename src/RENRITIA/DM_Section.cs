/*
 * Builds lofting sections for Grasshopper: a DM_Section holds a base plane, a radius, a degree and
 * two families of curves, U curves stacked along a plane normal and V curves joining matching
 * points across them. Each Create method fills a fresh section through an out parameter. It
 * prepares a bottom U curve, either rebuilt from a plain curve or taken from a
 * DM_PolygonNurbsCurve, and fits the other U curves to that curve's point list. Most of them then
 * lift curves along the normal by multiples of the radius and build one V curve per point index.
 * GetIntersectionCurve samples the V curves at a parameter and refits the first U curve through
 * those samples. The IGH_Goo members let Grasshopper validate, duplicate and serialize a section,
 * and Write and Read must agree on chunk names and counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using GH_IO.Types;
using Rhino;
using Rhino.Geometry;

namespace RENRITIA
{
    /// <summary>
    /// Grasshopper data type for one section. The curve lists are filled with Add by the Create
    /// methods, so an instance made by the default constructor starts with empty lists, and IsValid
    /// reports it as invalid until both lists hold curves.
    /// </summary>
    public class DM_Section : IGH_Goo
    {
        /// <summary> 단면의 Origin Plane </summary>
        public Plane BasePlane { get; set; }
        /// <summary> radius along Base Plane normal </summary>
        public double Radius { get; set; }
        /// <summary> 커브의 차수 </summary>
        public int Degree { get; set; }
        /// <summary> U방향으로 정의되는 커브 </summary>
        public List<Curve> UCurves { get; set; }
        /// <summary> V방향으로 정의되는 커브 </summary>
        public List<Curve> VCurves { get; set; }

        public override string ToString()
        {
            // Prints only the counts of U and V curves, not their geometry, so two sections of
            // different shape can print the same text.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"BasePlane: {BasePlane}; ");
            sb.AppendLine($"Radius: {Radius}; ");
            sb.AppendLine($"Degree: {Degree}; ");
            sb.AppendLine($"UCurves: {UCurves.Count}; ");
            sb.AppendLine($"VCurves: {VCurves.Count}; ");

            return sb.ToString();
        }

        #region IGH_Goo Members
        /// <summary> Gets a value indicating whether this instance contents is valid. </summary>
        public bool IsValid
        {
            // A section is valid only when the plane is valid, Radius is not NaN, and both lists
            // exist, hold at least one curve and have every curve report IsValid. Degree is not
            // range-checked, and a zero or negative Radius passes.
            get
            {
                #region Null checking everything
                //Checking null
                if (BasePlane == null) return false;
                //Checking invalid
                if (!BasePlane.IsValid) return false;

                //Checking null
                if (Radius == null) return false;
                //Checking double.na
                if (double.IsNaN(Radius)) return false;

                //Checking null
                if (Degree == null) return false;

                //Checking null
                if (UCurves == null) return false;
                //Checking count is 0
                if (UCurves.Count == 0) return false;
                //Checking invalid
                if (!UCurves.All(crv => crv.IsValid)) return false;

                //Checking null
                if (VCurves == null) return false;
                //Checking count is 0
                if (VCurves.Count == 0) return false;
                //Checking invalid
                if (!VCurves.All(crv => crv.IsValid)) return false;
                #endregion

                return true;
            }
        }

        /// <summary> Gets a reason a particular instance is not valid. </summary>
        public string IsValidWhyNot { get { return "BasePlane is invalid or UVCurves are invalid."; } }

        /// <summary>
        /// TypeName and TypeDescription are fixed strings that Grasshopper shows for this data
        /// type.
        /// </summary>
        public string TypeName => "DM_Section";

        public string TypeDescription => "The parameters which present a DM_Section.";

        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of the <see cref="DM_Section"/> class.
        /// </summary>
        public DM_Section()
        {
            // Defaults are the WorldXY plane, radius 1, degree 11 and empty lists. Every Create
            // method starts from this constructor and then appends to UCurves, so the lists must
            // start empty and non-null.
            this.BasePlane = Plane.WorldXY;
            this.Radius = 1;
            this.Degree = 11;
            this.UCurves = new List<Curve>();
            this.VCurves = new List<Curve>();
        }
        public DM_Section(Plane basePlane, double radius, int degree, List<Curve> uCurves, List<Curve> vCurves)
        {
            // The given lists are stored by reference, so later changes the caller makes to
            // uCurves or vCurves show up in this section.
            this.BasePlane = basePlane;
            this.Radius = radius;
            this.Degree = degree;
            this.UCurves = uCurves;
            this.VCurves = vCurves;
        }
        #endregion

        #region METHODS
        /// <summary> return Flat Circle Section </summary>
        public bool CreateSimCircle(int cpCount, int degree, out DM_Section section)
        {
            // Builds a new section on WorldXY with radius 1. The current instance is neither read
            // nor changed, and the result comes back only through section.
            section = new DM_Section();
            section.BasePlane = Plane.WorldXY;
            section.Radius = 1;
            // Clamps degree to the range 5 to 11: a request of 3 becomes 5, and 14 becomes 11.
            degree = Math.Max(5, Math.Min(11, degree));
            section.Degree = degree;

            Circle ucircle = new Circle(section.BasePlane, section.Radius);
            Curve ucircleNurbsCurve = ucircle.ToNurbsCurve();
            // The reference circle gets at least 5 control points, at least degree of them and at
            // least cpCount. For degree 7 and cpCount 4 that is 7 points; for degree 5 and cpCount
            // 12 it is 12.
            Curve resizedCurve = ucircle.ToNurbsCurve(degree, Math.Max(Math.Max(5, degree), cpCount));
            #region First U Curve
            // RebuildPeriodicCurve fits the unit circle against the reference curve. On failure
            // the method returns false, and section keeps its plane, radius and degree with empty
            // curve lists.
            bool flag = new DM_Curve().RebuildPeriodicCurve(ucircleNurbsCurve, section.BasePlane, section.Radius, resizedCurve, out var topPtsR, out var firstUCurve);
            if (flag == false) return false;
            section.UCurves.Add(firstUCurve);
            #endregion
            #region Duplicate Nurbs Curve
            Curve lastUCurve = firstUCurve.DuplicateCurve();
            // Lifting by twice the radius puts the top curve 2 units above WorldXY, which is one
            // diameter of the unit circle.
            lastUCurve.Transform(Transform.Translation(section.BasePlane.Normal * section.Radius * 2));
            section.UCurves.Add(lastUCurve);
            #endregion
            #region planerU Points
            // The top curve is a translated copy of the bottom, so both point lists come from
            // curves of identical structure, and index i on the bottom matches index i on the top.
            List<Point3d> planerUPoints = new DM_Curve().GrevillePoints(firstUCurve);
            List<Point3d> lastUPoints = new DM_Curve().GrevillePoints(lastUCurve);
            #endregion
            #region polygonal to vCurves by connecting points
            List<Curve> vCurves = new List<Curve>();
            for (int i = 0; i < planerUPoints.Count; i++)
            {
                List<Point3d> vPts = new List<Point3d>();
                vPts.Add(planerUPoints[i]);
                vPts.Add(lastUPoints[i]);
                // With two U curves the degree is 1, so each V curve is a straight segment between
                // its two points.
                Curve curve = NurbsCurve.Create(false, section.UCurves.Count - 1, vPts);
                vCurves.Add(curve);
            }
            section.VCurves = vCurves;
            #endregion
            return true;
        }

        /// <summary> create Polynurbs to Flat Section </summary>
        public bool CreatePolygonNurbsSection(DM_PolygonNurbsCurve polygonNurbsCurve, out DM_Section section)
        {
            #region Transaction Data
            // Plane, radius and degree are read from the DM_PolygonNurbsCurve, so the section
            // keeps the polygon's own placement and size.
            DM_PolygonNurbsCurve p = polygonNurbsCurve;
            Plane basePlane = polygonNurbsCurve.BasePlane;
            double radius = polygonNurbsCurve.Radius;
            int degree = polygonNurbsCurve.Degree;
            #endregion
            #region Create First Section Data
            section = new DM_Section();
            section.BasePlane = basePlane;
            section.Radius = radius;
            section.Degree = degree;
            #endregion
            #region Create First U Curve
            // Only the first output of ToNurbsCurve is used. A false result ends the method with
            // empty curve lists.
            bool flag = p.ToNurbsCurve(out var firstUCurve, out var _, out var _);
            if (flag == false) return false;
            section.UCurves.Add(firstUCurve);
            #endregion
            #region Duplicate Nurbscurve
            Curve lastUCurve = firstUCurve.DuplicateCurve();
            // Extrudes straight along the polygon's plane normal by 2 * radius; with radius 2.5
            // the top sits 5 units above the bottom.
            lastUCurve.Transform(Transform.Translation(basePlane.Normal * radius * 2));
            section.UCurves.Add(lastUCurve);
            #endregion
            #region planerU Points
            // The translated copy shares the bottom curve's structure, so the two lists pair up by
            // index, and each V curve below is a straight line parallel to the normal.
            List<Point3d> planerUPoints = new DM_Curve().GrevillePoints(firstUCurve);
            List<Point3d> lastUPoints = new DM_Curve().GrevillePoints(lastUCurve);
            #endregion
            #region polygonal to vCurves by connecting points
            List<Curve> vCurves = new List<Curve>();
            for (int i = 0; i < planerUPoints.Count; i++)
            {
                List<Point3d> vPts = new List<Point3d>();
                vPts.Add(planerUPoints[i]);
                vPts.Add(lastUPoints[i]);
                Curve curve = NurbsCurve.Create(false, section.UCurves.Count - 1, vPts);
                vCurves.Add(curve);
            }
            section.VCurves = vCurves;
            #endregion
            return true;
        }

        /// <summary> create Polynurbs to Circle Section </summary>
        public bool CreatePolygonNurbsToCircle(DM_PolygonNurbsCurve polygonNurbsCurve, int refSegNum, int refSegDiv, bool upsideDown, out DM_Section section)
        {
            // The bottom shape is the polygon curve and the top shape is the circle that
            // ToNurbsCurve hands out as its second output. Both are rebuilt against one reference
            // curve so that their points can be paired by index.
            section = new DM_Section();
            DM_PolygonNurbsCurve p = polygonNurbsCurve;
            Plane basePlane = polygonNurbsCurve.BasePlane;
            double radius = polygonNurbsCurve.Radius;
            int degree = polygonNurbsCurve.Degree;
            double rotAngle = polygonNurbsCurve.RotAngle;
            #region Create First Section Data
            section.BasePlane = basePlane;
            section.Radius = radius;
            section.Degree = degree;
            #endregion
            #region Create First U Curve
            bool flag = p.ToNurbsCurve(out var firstUCurve, out var radialCircle, out var _);
            if (flag == false) return false;
            #endregion
            #region Create Resized U Curve
            // The reference polygon uses refSegNum and refSegDiv in place of the input's own
            // segment settings but keeps its plane, radius, degree and rotation. It sets the point
            // structure that both U curves are rebuilt to.
            DM_PolygonNurbsCurve resizedP = new DM_PolygonNurbsCurve(basePlane, radius, refSegNum, refSegDiv, degree, rotAngle);
            flag = resizedP.ToNurbsCurve(out var resizedFirstUCurve, out var _, out var _);
            if (flag == false) return false;
            #endregion
            #region Second U Curve
            bool secondUFlag = new DM_Curve().RebuildPeriodicCurve(firstUCurve, basePlane, radius, resizedFirstUCurve, out var firstUPts, out var mainUCurve);
            if (secondUFlag == false) return false;
            #endregion
            #region Create Last U Curve
            NurbsCurve circle = radialCircle.ToNurbsCurve();
            // The circle's degree is raised to the polygon curve's degree before rebuilding, so
            // both RebuildPeriodicCurve calls start from curves of equal degree.
            circle.IncreaseDegree(firstUCurve.Degree);
            bool lastUFlag = new DM_Curve().RebuildPeriodicCurve(circle, basePlane, radius, resizedFirstUCurve, out var lastUPts, out var lastUcurve);
            if (lastUFlag == false) return false;
            #endregion
            #region Along the Normal
            // upsideDown picks which curve stays on the base plane. False keeps the polygon at the
            // bottom and lifts the circle by 2 * radius; true keeps the circle at the bottom and
            // lifts the polygon. The two branches exclude each other, so UCurves holds exactly two
            // curves after this step.
            if (upsideDown == false)
            {
                section.UCurves.Add(mainUCurve);
                lastUcurve.Transform(Transform.Translation(basePlane.Normal * radius * 2));
                section.UCurves.Add(lastUcurve);
            }
            if (upsideDown == true)
            {
                section.UCurves.Add(lastUcurve);
                mainUCurve.Transform(Transform.Translation(basePlane.Normal * radius * 2));
                section.UCurves.Add(mainUCurve);
            }
            #endregion
            #region polygonal to vCurves by connecting points
            List<Curve> vCurves = new List<Curve>();
            // The loop runs over firstUPts and indexes lastUPts with the same i, so the last
            // rebuild must yield at least as many points as the first.
            for (int i = 0; i < firstUPts.Count; i++)
            {
                List<Point3d> vPts = new List<Point3d>();
                if (upsideDown == false)
                {
                    vPts.Add(firstUPts[i]);
                    // The points are shifted in place by the same vector as the lifted U curve, so
                    // each V curve ends on that curve; with radius 3 the shift is 6 units along
                    // the normal.
                    lastUPts[i] = lastUPts[i] + basePlane.Normal * radius * 2;
                    vPts.Add(lastUPts[i]);
                }
                if (upsideDown == true)
                {
                    vPts.Add(lastUPts[i]);
                    firstUPts[i] = firstUPts[i] + basePlane.Normal * radius * 2;
                    vPts.Add(firstUPts[i]);
                }
                // Two U curves give degree 1, a straight V segment for each point pair.
                Curve curve = NurbsCurve.Create(false, section.UCurves.Count - 1, vPts);
                vCurves.Add(curve);
            }
            section.VCurves = vCurves;
            #endregion
            return true;
        }

        /// <summary> create Polynurbs to Polynurbs Section </summary>
        public bool CreatePolygonNurbsToPolygonNurbs(DM_PolygonNurbsCurve polygonNurbsCurveBtm, DM_PolygonNurbsCurve polygonNurbsCurveTop, int refSegNum, int refSegDiv, bool upsideDown, out DM_Section section)
        {
            // Works like CreatePolygonNurbsToCircle, but the top shape is a second
            // DM_PolygonNurbsCurve. The bottom's plane, radius, degree and rotation govern the
            // whole section.
            section = new DM_Section();
            DM_PolygonNurbsCurve p = polygonNurbsCurveBtm;
            Plane basePlane = polygonNurbsCurveBtm.BasePlane;
            double radius = polygonNurbsCurveBtm.Radius;
            int degree = polygonNurbsCurveBtm.Degree;
            double rotAngle = polygonNurbsCurveBtm.RotAngle;
            #region Create First Section Data
            section.BasePlane = basePlane;
            section.Radius = radius;
            section.Degree = degree;
            #endregion
            #region Create First U Curve
            bool flag = p.ToNurbsCurve(out var firstUCurve, out var _, out var _);
            if (flag == false) return false;
            #endregion
            #region Create Resized U Curve
            // A bottom with PolygonSegNum 0 forces the reference to 0 segments and 0 divisions,
            // whatever refSegNum and refSegDiv were passed.
            if (polygonNurbsCurveBtm.PolygonSegNum == 0)
            {
                refSegNum = 0;
                refSegDiv = 0;
            }
            DM_PolygonNurbsCurve resizedP = new DM_PolygonNurbsCurve(basePlane, radius, refSegNum, refSegDiv, degree, rotAngle);
            flag = resizedP.ToNurbsCurve(out var resizedFirstUCurve, out var _, out var _);
            if (flag == false) return false;
            #endregion
            #region Second U Curve
            bool secondUFlag = new DM_Curve().RebuildPeriodicCurve(firstUCurve, basePlane, radius, resizedFirstUCurve, out var firstUPts, out var mainUCurve);
            if (secondUFlag == false) return false;
            BoundingBox firstBBox = mainUCurve.GetBoundingBox(polygonNurbsCurveBtm.BasePlane);
            #endregion
            #region Create Last U Curve
            // The top curve is rebuilt with the bottom's plane and radius and is later lifted
            // along the bottom's normal, not placed by its own plane.
            bool lastSectionFlag = polygonNurbsCurveTop.ToNurbsCurve(out var lastSectionUCurve, out var _, out var _);
            if (lastSectionFlag == false) return false;
            NurbsCurve lastSectionNurbs = lastSectionUCurve.ToNurbsCurve();
            // Raising the top curve to the bottom curve's degree makes both rebuilds start from
            // curves of equal degree.
            lastSectionNurbs.IncreaseDegree(firstUCurve.Degree);
            bool lastUFlag = new DM_Curve().RebuildPeriodicCurve(lastSectionNurbs, basePlane, radius, resizedFirstUCurve, out var lastUPts, out var lastUcurve);
            if (lastUFlag == false) return false;
            BoundingBox lastBBox = lastUcurve.GetBoundingBox(polygonNurbsCurveTop.BasePlane);
            #endregion
            #region Along the Normal
            // The same swap as in CreatePolygonNurbsToCircle: the curve that is not lifted becomes
            // UCurves[0], and the other sits at 2 * radius.
            if (upsideDown == false)
            {
                section.UCurves.Add(mainUCurve);
                lastUcurve.Transform(Transform.Translation(basePlane.Normal * radius * 2));
                section.UCurves.Add(lastUcurve);
            }
            if (upsideDown == true)
            {
                section.UCurves.Add(lastUcurve);
                mainUCurve.Transform(Transform.Translation(basePlane.Normal * radius * 2));
                section.UCurves.Add(mainUCurve);
            }
            #endregion
            #region polygonal to vCurves by connecting points
            List<Curve> vCurves = new List<Curve>();
            for (int i = 0; i < firstUPts.Count; i++)
            {
                List<Point3d> vPts = new List<Point3d>();
                if (upsideDown == false)
                {
                    vPts.Add(firstUPts[i]);
                    // The shift is applied in place so the stored point matches the lifted top
                    // curve; each V curve is then a straight segment.
                    lastUPts[i] = lastUPts[i] + basePlane.Normal * radius * 2;
                    vPts.Add(lastUPts[i]);
                }
                if (upsideDown == true)
                {
                    vPts.Add(lastUPts[i]);
                    firstUPts[i] = firstUPts[i] + basePlane.Normal * radius * 2;
                    vPts.Add(firstUPts[i]);
                }
                Curve curve = NurbsCurve.Create(false, section.UCurves.Count - 1, vPts);
                vCurves.Add(curve);
            }
            section.VCurves = vCurves;
            #endregion
            return true;
        }

        /// <summary> create Curve to Flat Section </summary>
        public bool CreateCurveSection(Plane basePlane, Curve curveBtm, int segmentDiv, int degree, out DM_Section section)
        {
            // Makes a flat section from any curve. The curve is split into pieces, each piece is
            // rebuilt, the pieces are joined again, and a copy is lifted along the plane normal.
            section = new DM_Section();
            Curve basePlaneCurveNurbs = curveBtm.ToNurbsCurve();

            #region Segment가 시작하는 쪽과 제일 가까운 끝점의 index를 0 으로 하여 Rebuild
            List<Curve> segments = new List<Curve>();
            DM_Curve dMCurve = new DM_Curve();
            // CurveExplosion fills segments from the NURBS form of curveBtm. The next line takes
            // element [0] of the sorted list, which throws if no piece came out.
            dMCurve.CurveExplosion(segments, basePlaneCurveNurbs, true);

            // maxLength is the length of the longest piece.
            double maxLength = segments.OrderByDescending(s => s.GetLength()).ToList()[0].GetLength();

            for (int i = 0; i < segments.Count; i++)
            {
                int sectionSegDiv = Convert.ToInt32((segments[i].GetLength() / maxLength) * segmentDiv);
                // Every piece is rebuilt with segmentDiv control points and the given degree,
                // keeping its end tangents.
                NurbsCurve reducedCurve = segments[i].Rebuild(segmentDiv, degree, true);
                segments[i] = reducedCurve;
            }

            // The join tolerance is the square of the active document's absolute tolerance, so
            // 0.001 gives 1e-6. RhinoDoc.ActiveDoc must exist here. Only the first joined curve is
            // kept, so pieces that do not join to it are left out.
            RhinoDoc actDoc = RhinoDoc.ActiveDoc;
            double vertexTolerance = actDoc.ModelAbsoluteTolerance;
            basePlaneCurveNurbs = Curve.JoinCurves(segments.ToArray(), vertexTolerance * vertexTolerance, true)[0];
            #endregion
            #region Create First Section Data
            section.BasePlane = basePlane;
            // Radius is half the width, along the plane's X axis, of the original curveBtm's
            // bounding box in that plane. A curve 10 units wide gives radius 5 and so a section 10
            // units tall.
            section.Radius = new Box(curveBtm.GetBoundingBox(basePlane)).X.Length * 0.5;
            section.Degree = degree;
            #endregion
            #region Duplicate Nurbscurve
            // The copy is taken before any translation, so the top keeps the rebuilt curve's
            // structure.
            Curve uCurve2 = basePlaneCurveNurbs.DuplicateCurve();
            #endregion
            List<Point3d> planerVPtsTrue = new List<Point3d>();
            #region planerU Points
            planerVPtsTrue = dMCurve.GrevillePoints(basePlaneCurveNurbs);
            #endregion
            #region return uCurves
            section.UCurves.Add(basePlaneCurveNurbs);
            // Lifts the copy by twice the derived radius, the full section height.
            uCurve2.Transform(Transform.Translation(section.BasePlane.Normal * section.Radius * 2));
            section.UCurves.Add(uCurve2);
            #endregion
            #region polygonal to vCurves by connecting points
            List<Curve> vCurves = new List<Curve>();
            for (int i = 0; i < planerVPtsTrue.Count; i++)
            {
                List<Point3d> vPts = new List<Point3d>();
                vPts.Add(planerVPtsTrue[i]);
                // Each top point is the bottom point moved by the same 2 * radius vector as
                // uCurve2, so no points need to be sampled from the lifted curve.
                Point3d lastPt = planerVPtsTrue[i];
                lastPt += basePlane.Normal * section.Radius * 2;
                vPts.Add(lastPt);
                Curve curve = NurbsCurve.Create(false, section.UCurves.Count - 1, vPts);
                vCurves.Add(curve);
            }
            section.VCurves = vCurves;
            #endregion
            return true;
        }

        /// <summary> create Curve to Circle Section </summary>
        public bool CreateCurveToCircle(Plane basePlane, Curve curveBtm, int segmentDiv, int degree, bool upsideDown, out DM_Section section)
        {
            // The bottom is the rebuilt curve, and the top is a circle of the derived radius
            // centred on the plane origin, recreated on the bottom curve's layout.
            section = new DM_Section();
            Curve basePlaneCurveNurbs = curveBtm.ToNurbsCurve();

            #region Segment가 시작하는 쪽과 제일 가까운 끝점의 index를 0 으로 하여 Rebuild
            List<Curve> segments = new List<Curve>();
            DM_Curve dMCurve = new DM_Curve();
            dMCurve.CurveExplosion(segments, basePlaneCurveNurbs, true);

            double maxLength = segments.OrderByDescending(s => s.GetLength()).ToList()[0].GetLength();

            for (int i = 0; i < segments.Count; i++)
            {
                int sectionSegDiv = Convert.ToInt32((segments[i].GetLength() / maxLength) * segmentDiv);
                NurbsCurve reducedCurve = segments[i].Rebuild(segmentDiv, degree, true);
                segments[i] = reducedCurve;
            }

            RhinoDoc actDoc = RhinoDoc.ActiveDoc;
            double vertexTolerance = actDoc.ModelAbsoluteTolerance;
            basePlaneCurveNurbs = Curve.JoinCurves(segments.ToArray(), vertexTolerance * vertexTolerance, true)[0];
            #endregion
            #region Create First Section Data
            section.BasePlane = basePlane;
            section.Radius = new Box(curveBtm.GetBoundingBox(basePlane)).X.Length * 0.5;
            section.Degree = degree;
            #endregion
            #region Create Resized Circle
            // Each bottom point is projected to its closest point on the circle. With radius 5 and
            // a point at (5,5) on a plane at the origin, the top point is about (3.54,3.54).
            Curve resizedCircle = new Circle(section.BasePlane, section.Radius).ToNurbsCurve();
            List<Point3d> topPts = new List<Point3d>();
            List<Point3d> planerPts = dMCurve.GrevillePoints(basePlaneCurveNurbs);
            for (int i = 0; i < planerPts.Count; i++)
            {
                resizedCircle.ClosestPoint(planerPts[i], out double param);
                Point3d topPt = resizedCircle.PointAt(param);
                topPts.Add(topPt);
            }
            // The top curve is a copy of the bottom whose points are replaced by the circle points
            // through RecreateByGrevillePoints. Top and bottom therefore share structure and pair
            // by index. From here on resizedCircle refers to this curve, not to the plain circle.
            Curve resizedTopCrv = basePlaneCurveNurbs.DuplicateCurve();
            dMCurve.RecreateByGrevillePoints(ref resizedTopCrv, topPts);
            resizedCircle = resizedTopCrv;
            #endregion
            #region return uCurves
            // false keeps the rebuilt curve at the bottom and lifts the circle-fitted curve by 2 *
            // radius; true does the reverse.
            if (upsideDown == false)
            {
                section.UCurves.Add(basePlaneCurveNurbs);
                resizedCircle.Transform(Transform.Translation(section.BasePlane.Normal * section.Radius * 2));
                section.UCurves.Add(resizedCircle);
            }
            if (upsideDown == true)
            {
                section.UCurves.Add(resizedCircle);
                basePlaneCurveNurbs.Transform(Transform.Translation(section.BasePlane.Normal * section.Radius * 2));
                section.UCurves.Add(basePlaneCurveNurbs);
            }
            #endregion
            #region polygonal to vCurves by connecting points
            List<Curve> vCurves = new List<Curve>();
            for (int i = 0; i < planerPts.Count; i++)
            {
                if (upsideDown == false)
                {
                    List<Point3d> vPts = new List<Point3d>();
                    vPts.Add(planerPts[i]);
                    // topPts is shifted in place so each V curve ends on the lifted top curve.
                    topPts[i] += section.BasePlane.Normal * section.Radius * 2;
                    vPts.Add(topPts[i]);
                    // Two U curves give degree 1, a straight V segment.
                    Curve lastCurve = NurbsCurve.Create(false, section.UCurves.Count - 1, vPts);
                    vCurves.Add(lastCurve);
                }
                if (upsideDown == true)
                {
                    List<Point3d> vPts = new List<Point3d>();
                    vPts.Add(topPts[i]);
                    planerPts[i] += section.BasePlane.Normal * section.Radius * 2;
                    vPts.Add(planerPts[i]);
                    Curve lastCurve = NurbsCurve.Create(false, section.UCurves.Count - 1, vPts);
                    vCurves.Add(lastCurve);
                }
            }
            section.VCurves = vCurves;
            #endregion
            return true;
        }

        /// <summary> create Circle to Curve to Circle Section </summary>
        public bool CreateCircleToCurveToCircle(Plane basePlane, Curve curve, int segmentDiv, int degree, bool reverse, out DM_Section section)
        {
            // Makes a three-level section: one shape at heights 0 and 2 * radius, with the other
            // shape at radius in between.
            section = new DM_Section();
            Curve basePlaneCurveNurbs = curve.ToNurbsCurve();

            #region Segment가 시작하는 쪽과 제일 가까운 끝점의 index를 0 으로 하여 Rebuild
            List<Curve> segments = new List<Curve>();
            DM_Curve dMCurve = new DM_Curve();
            dMCurve.CurveExplosion(segments, basePlaneCurveNurbs, true);
            // As in the other curve methods, pieces are rebuilt with segmentDiv points and joined
            // with the square of the document tolerance, keeping only the first joined curve.
            double maxLength = segments.OrderByDescending(s => s.GetLength()).ToList()[0].GetLength();
            for (int i = 0; i < segments.Count; i++)
            {
                int sectionSegDiv = Convert.ToInt32((segments[i].GetLength() / maxLength) * segmentDiv);
                NurbsCurve reducedCurve = segments[i].Rebuild(segmentDiv, degree, true);
                segments[i] = reducedCurve;
            }
            RhinoDoc actDoc = RhinoDoc.ActiveDoc;
            double vertexTolerance = actDoc.ModelAbsoluteTolerance;
            basePlaneCurveNurbs = Curve.JoinCurves(segments.ToArray(), vertexTolerance * vertexTolerance, true)[0];
            #endregion
            #region Create First Section Data
            section.BasePlane = basePlane;
            section.Radius = new Box(curve.GetBoundingBox(basePlane)).X.Length * 0.5;
            section.Degree = degree;
            #endregion
            #region Create Resized Circle
            Curve resizedCircle = new Circle(basePlane, section.Radius).ToNurbsCurve();
            List<Point3d> topPts = new List<Point3d>();
            // The same closest-point projection onto the circle as in CreateCurveToCircle gives
            // one circle point per bottom point.
            List<Point3d> planerPts = dMCurve.GrevillePoints(basePlaneCurveNurbs);
            for (int i = 0; i < planerPts.Count; i++)
            {
                resizedCircle.ClosestPoint(planerPts[i], out double param);
                Point3d topPt = resizedCircle.PointAt(param);
                topPts.Add(topPt);
            }
            Curve resizedTopCrv = basePlaneCurveNurbs.DuplicateCurve();
            dMCurve.RecreateByGrevillePoints(ref resizedTopCrv, topPts);

            resizedCircle = resizedTopCrv;

            // resizedCircle and resizedCircle2 are separate copies, so lifting one does not move
            // the other.
            Curve resizedCircle2 = resizedTopCrv.DuplicateCurve();
            #endregion
            #region return uCurves
            // With reverse false the order is circle at 0, curve at radius, circle at 2 * radius.
            // With reverse true it is curve at 0, circle at radius, and a fresh copy of the
            // still-unlifted curve at 2 * radius.
            if (reverse == false)
            {
                section.UCurves.Add(resizedCircle);
                basePlaneCurveNurbs.Transform(Transform.Translation(section.BasePlane.Normal * section.Radius));
                section.UCurves.Add(basePlaneCurveNurbs);
                resizedCircle2.Transform(Transform.Translation(section.BasePlane.Normal * section.Radius * 2));
                section.UCurves.Add(resizedCircle2);
            }
            if (reverse == true)
            {
                section.UCurves.Add(basePlaneCurveNurbs);
                resizedCircle.Transform(Transform.Translation(section.BasePlane.Normal * section.Radius));
                section.UCurves.Add(resizedCircle);
                resizedCircle2 = basePlaneCurveNurbs.DuplicateCurve();
                resizedCircle2.Transform(Transform.Translation(section.BasePlane.Normal * section.Radius * 2));
                section.UCurves.Add(resizedCircle2);
            }
            #endregion
            #region polygonal to vCurves by connecting points
            List<Curve> vCurves = new List<Curve>();
            // The points of each V curve follow the same three levels; with radius 4 they sit at
            // heights 0, 4 and 8 along the normal.
            for (int i = 0; i < topPts.Count; i++)
            {
                List<Point3d> vPts = new List<Point3d>();
                if (reverse == false)
                {
                    vPts.Add(topPts[i]);
                    // planerPts is shifted in place to sit on the lifted middle curve. The top
                    // point is built from the unshifted topPts value, so it stays vertically above
                    // the bottom point.
                    planerPts[i] += section.BasePlane.Normal * section.Radius;
                    vPts.Add(planerPts[i]);
                    Point3d lastPt = topPts[i];
                    lastPt += section.BasePlane.Normal * section.Radius * 2;
                    vPts.Add(lastPt);
                }
                if (reverse == true)
                {
                    vPts.Add(planerPts[i]);
                    topPts[i] += section.BasePlane.Normal * section.Radius;
                    vPts.Add(topPts[i]);
                    Point3d lastPt = planerPts[i];
                    lastPt += section.BasePlane.Normal * section.Radius * 2;
                    vPts.Add(lastPt);
                }
                // Three U curves give degree 2. The V curve passes through the bottom and top
                // points, but the middle point is an interior control point, so the curve only
                // bends toward it.
                Curve curve2 = NurbsCurve.Create(false, section.UCurves.Count - 1, vPts);
                vCurves.Add(curve2);
            }
            section.VCurves = vCurves;
            #endregion
            return true;
        }

        /// <summary> create Curve to Curve Section </summary>
        public bool CreateCurveToCurve(Plane planeBtm, Curve curveBtm, Plane planeTop, Curve curveTop, int segmentDiv, int degree, bool upsideDown, out DM_Section section)
        {
            // The bottom is the rebuilt curveBtm, and the top is curveTop fitted onto the bottom's
            // layout, then lifted along planeBtm's normal.
            section = new DM_Section();
            Curve basePlaneCurveNurbs = curveBtm.ToNurbsCurve();

            #region Segment가 시작하는 쪽과 제일 가까운 끝점의 index를 0 으로 하여 Rebuild
            List<Curve> segments = new List<Curve>();
            DM_Curve dMCurve = new DM_Curve();
            dMCurve.CurveExplosion(segments, basePlaneCurveNurbs, true);

            double maxLength = segments.OrderByDescending(s => s.GetLength()).ToList()[0].GetLength();

            for (int i = 0; i < segments.Count; i++)
            {
                int sectionSegDiv = Convert.ToInt32((segments[i].GetLength() / maxLength) * segmentDiv);
                NurbsCurve reducedCurve = segments[i].Rebuild(segmentDiv, degree, true);
                segments[i] = reducedCurve;
            }

            // The join tolerance here is a fixed 1e-6 rather than a value taken from the document.
            basePlaneCurveNurbs = Curve.JoinCurves(segments.ToArray(), 1e-6, true)[0];
            #endregion
            #region Create First Section Data
            section.BasePlane = planeBtm;
            // Radius comes from the bottom curve only, so the section height is the bottom's width
            // along planeBtm's X axis.
            section.Radius = new Box(curveBtm.GetBoundingBox(planeBtm)).X.Length * 0.5;
            section.Degree = degree;
            #endregion
            #region Create Resized Circle
            Curve topCurveNurbs = curveTop.ToNurbsCurve();
            // Maps the top curve from planeTop into planeBtm, so closest points are found in the
            // bottom's plane and the top's orientation within its own plane is kept.
            topCurveNurbs.Transform(Transform.PlaneToPlane(planeTop, planeBtm));
            List<Point3d> topPts = new List<Point3d>();
            List<Point3d> planerPts = dMCurve.GrevillePoints(basePlaneCurveNurbs);

            // Each bottom point picks its closest point on the mapped top curve, which sets the
            // pairing by index.
            for (int i = 0; i < planerPts.Count; i++)
            {
                topCurveNurbs.ClosestPoint(planerPts[i], out double param);
                Point3d topPt = topCurveNurbs.PointAt(param);
                topPts.Add(topPt);
            }
            // The bottom copy is refitted through those points, so the top shares the bottom's
            // structure and point count.
            Curve resizedTopCrv = basePlaneCurveNurbs.DuplicateCurve();
            dMCurve.RecreateByGrevillePoints(ref resizedTopCrv, topPts);

            topCurveNurbs = resizedTopCrv;
            #endregion
            #region return uCurves
            if (upsideDown == false)
            {
                section.UCurves.Add(basePlaneCurveNurbs);
                // The top is lifted along planeBtm's normal, not moved back to planeTop, so
                // planeTop affects only the shape of the top curve, not its final placement.
                topCurveNurbs.Transform(Transform.Translation(planeBtm.Normal * section.Radius * 2));
                section.UCurves.Add(topCurveNurbs);
            }
            if (upsideDown == true)
            {
                section.UCurves.Add(topCurveNurbs);
                basePlaneCurveNurbs.Transform(Transform.Translation(planeBtm.Normal * section.Radius * 2));
                section.UCurves.Add(basePlaneCurveNurbs);
            }
            #endregion
            #region polygonal to vCurves by connecting points
            List<Curve> vCurves = new List<Curve>();
            for (int i = 0; i < planerPts.Count; i++)
            {
                List<Point3d> vPts = new List<Point3d>();
                if (upsideDown == false)
                {
                    vPts.Add(planerPts[i]);
                    // The shift is applied in place so the V curve ends on the lifted top curve.
                    topPts[i] += planeBtm.Normal * section.Radius * 2;
                    vPts.Add(topPts[i]);
                }
                if (upsideDown == true)
                {
                    vPts.Add(topPts[i]);
                    planerPts[i] += planeBtm.Normal * section.Radius * 2;
                    vPts.Add(planerPts[i]);
                }
                Curve curve = NurbsCurve.Create(false, section.UCurves.Count - 1, vPts);
                vCurves.Add(curve);
            }
            section.VCurves = vCurves;
            #endregion
            return true;
        }

        /// <summary> create Section from several curves, one on each plane </summary>
        public bool CreateCrvsSection(List<Plane> planes, List<Curve> curves, int majorIndex, int segmentDiv, int degree, out DM_Section section)
        {
            // Lofts any number of plane and curve pairs. The curve at majorIndex sets the shared
            // point structure that every other curve is fitted to.
            section = new DM_Section();
            // Plane i carries curve i; any surplus of either list is left out.
            int count = Math.Min(planes.Count, curves.Count);
            // No pairs, or a majorIndex outside 0 to count - 1, returns false with section left at
            // its defaults; with 3 pairs, majorIndex 3 is rejected.
            if (count == 0 || majorIndex < 0 || majorIndex >= count) return false;
            // One curve alone makes a flat section, as CreateCurveSection builds it.
            if (count == 1) return CreateCurveSection(planes[0], curves[0], segmentDiv, degree, out section);

            #region Rebuild the major curve, whose division drives the others
            Curve majorNurbs = curves[majorIndex].ToNurbsCurve();
            List<Curve> segments = new List<Curve>();
            DM_Curve dMCurve = new DM_Curve();
            dMCurve.CurveExplosion(segments, majorNurbs, true);
            // Here an empty split or join result returns false instead of reaching an index that
            // would throw.
            if (segments.Count == 0) return false;
            for (int i = 0; i < segments.Count; i++)
                segments[i] = segments[i].Rebuild(segmentDiv, degree, true);
            Curve[] joined = Curve.JoinCurves(segments.ToArray(), 1e-6, true);
            if (joined.Length == 0) return false;
            majorNurbs = joined[0];
            #endregion
            #region Create First Section Data
            Plane majorPlane = planes[majorIndex];
            // BasePlane is the first plane, while the radius comes from the major curve measured
            // along the major plane's X axis. The two come from different pairs when majorIndex is
            // not 0.
            section.BasePlane = planes[0];
            section.Radius = new Box(curves[majorIndex].GetBoundingBox(majorPlane)).X.Length * 0.5;
            section.Degree = degree;
            #endregion
            #region uCurves: each curve recreated on the major curve's structure, in its own plane
            // majorPts sets the index order that every other curve's sampled points follow.
            List<Point3d> majorPts = dMCurve.GrevillePoints(majorNurbs);
            List<List<Point3d>> uPts = new List<List<Point3d>>();
            // U curves are added in input order, k from 0 to count - 1, so UCurves[k] and uPts[k]
            // both belong to curve k, and V curves run from the first pair to the last.
            for (int k = 0; k < count; k++)
            {
                if (k == majorIndex)
                {
                    section.UCurves.Add(majorNurbs);
                    uPts.Add(majorPts);
                    continue;
                }
                // The curve is mapped into the major plane so that closest points pair up by index
                // with the major curve's Greville points, then the result is mapped back.
                Curve other = curves[k].ToNurbsCurve();
                other.Transform(Transform.PlaneToPlane(planes[k], majorPlane));
                List<Point3d> pts = new List<Point3d>();
                foreach (Point3d p in majorPts)
                {
                    other.ClosestPoint(p, out double param);
                    pts.Add(other.PointAt(param));
                }
                Curve recreated = majorNurbs.DuplicateCurve();
                // A failed refit returns false, leaving section with the U curves added so far and
                // no V curves.
                if (!dMCurve.RecreateByGrevillePoints(ref recreated, pts)) return false;
                Transform back = Transform.PlaneToPlane(majorPlane, planes[k]);
                recreated.Transform(back);
                // The sampled points get the same back transform as the refitted curve, so each V
                // curve passes through points on the placed U curve.
                for (int i = 0; i < pts.Count; i++) pts[i] = back * pts[i];
                section.UCurves.Add(recreated);
                uPts.Add(pts);
            }
            #endregion
            #region vCurves through the matching points of every uCurve
            List<Curve> vCurves = new List<Curve>();
            for (int i = 0; i < majorPts.Count; i++)
            {
                List<Point3d> vPts = new List<Point3d>();
                foreach (List<Point3d> pts in uPts) vPts.Add(pts[i]);
                // More than two curves give an interpolated V curve through all points of degree
                // min(degree, count - 1), so 4 curves with degree 5 give degree 3. Two curves give
                // a straight degree-1 segment.
                Curve curve = count > 2
                    ? Curve.CreateInterpolatedCurve(vPts, Math.Min(degree, count - 1))
                    : NurbsCurve.Create(false, 1, vPts);
                vCurves.Add(curve);
            }
            section.VCurves = vCurves;
            #endregion
            return true;
        }

        /// <summary> get the intersection plane between Section and Transaction Plane</summary>
        public bool GetIntersectionCurve(DM_Section section, double t, out Plane intersectionPlane, out Curve intersectCurve)
        {
            #region Transaction Data
            // Plane is a value type, so changing intersectionPlane below does not alter
            // section.BasePlane.
            intersectionPlane = section.BasePlane;
            intersectCurve = null;
            #endregion
            #region VCurve입력
            List<Point3d> intersectPlanarPoints = new List<Point3d>();
            // Fewer than three V curves returns false with intersectCurve still null.
            if (section.VCurves.Count < 3) return false;
            for (int i = 0; i < section.VCurves.Count; i++)
            {
                // Setting each domain to 0 to 1 reparameterizes the curves stored in section
                // itself. t is therefore a fraction of the parameter range rather than of length:
                // 0 samples the start, on the first U curve, and 1 samples the end.
                section.VCurves[i].Domain = new Interval(0, 1);
                Point3d p = section.VCurves[i].PointAt(t);
                intersectPlanarPoints.Add(p);
            }
            #endregion
            #region intersectionPlane set
            // Only the origin's world Z is replaced by the first sample's Z. X, Y and the axes
            // stay those of BasePlane, so the plane is horizontal only when BasePlane is.
            intersectionPlane.OriginZ = intersectPlanarPoints[0].Z;
            #endregion
            #region UCurve 선택
            // The first U curve is the template the sampled points are fitted to. The points
            // follow V curve order, which the Create methods derive from that curve's point order.
            Curve rebuildUCurve = section.UCurves[0];
            #endregion
            #region intersectCurve Convert
            // RecreateByGrevillePoints works through the ref variable; a false result returns
            // false with intersectCurve still null.
            bool flag = new DM_Curve().RecreateByGrevillePoints(ref rebuildUCurve, intersectPlanarPoints);
            if (flag == false) return false;
            intersectCurve = rebuildUCurve;
            #endregion
            return true;
        }

        #endregion
        #region Casting methods

        /// <summary> Try to cast input data into this instance. </summary>
        public bool CastFrom(object source)
        {
            // Rejects every source, so Grasshopper cannot convert other data into a section.
            return false;
        }

        /// <summary> Try to cast this instance into a data target. </summary>
        public bool CastTo<T>(out T target)
        {
            // No target type is supported, and target is left at its default.
            target = default(T);
            return false;
        }

        #endregion

        #region Complex methods
        /// <summary> Creates a perfectly duplicated copy of this instance. </summary>
        public IGH_Goo Duplicate()
        {
            // Plane is copied by value and each curve is duplicated, so the copy's geometry can be
            // transformed without touching this instance.
            DM_Section other = new DM_Section();
            other.BasePlane = this.BasePlane;
            other.Radius = this.Radius;
            other.Degree = this.Degree;
            foreach (Curve curve in this.UCurves) other.UCurves.Add(curve.DuplicateCurve());
            foreach (Curve curve in this.VCurves) other.VCurves.Add(curve.DuplicateCurve());
            return other;
        }

        /// <summary> Get a useful representation of this instance for scripting. </summary>
        public object ScriptVariable() { return this; }

        /// <summary> Serializing methods. </summary>
        public IGH_GooProxy EmitProxy()
        {
            return null;
        }
        public bool Write(GH_IWriter writer)
        {
            // flag starts true and turns false if any curve write fails.
            bool flag = true;

            // Plane Write
            GH_IO.Types.GH_Plane gH_Plane = new GH_IO.Types.GH_Plane(BasePlane.OriginX, BasePlane.OriginY, BasePlane.OriginZ, BasePlane.XAxis.X, BasePlane.XAxis.Y, BasePlane.XAxis.Z, BasePlane.YAxis.X, BasePlane.YAxis.Y, BasePlane.YAxis.Z);
            // The plane is stored as origin, X axis and Y axis. The normal is not written; Read
            // rebuilds it from the two axes.
            writer.SetPlane("BasePlane", gH_Plane);

            // Radius
            writer.SetDouble("Radius", Radius);

            // Degree
            writer.SetInt32("Degree", Degree);

            // uCurve Write
            int num = 0;
            // Each curve goes into its own chunk named UCurves with index 0, 1, 2 and so on. The
            // count written after the loop tells Read how many indexes to look up.
            foreach (Curve curve in UCurves)
            {
                GH_Curve gHCurve = new GH_Curve(curve);
                GH_IWriter chunk = writer.CreateChunk("UCurves", num++);
                // Write is called on the left of && so every curve is still written after an
                // earlier failure.
                flag = gHCurve.Write(chunk) && flag;
            }
            writer.SetInt32("uCount", num);

            // vCurve Write
            int num2 = 0;
            foreach (Curve curve in VCurves)
            {
                GH_Curve gHCurve = new GH_Curve(curve);
                GH_IWriter chunk = writer.CreateChunk("VCurves", num2++);
                flag = gHCurve.Write(chunk) && flag;
            }
            writer.SetInt32("vCount", num2);

            return flag;
        }

        public bool Read(GH_IReader reader)
        {
            // Read appends to UCurves and VCurves, so it relies on the empty lists of a freshly
            // constructed instance.
            bool flag = true;

            // Plane Read
            GH_IO.Types.GH_Plane gH_Plane = reader.GetPlane("BasePlane");
            // The Plane constructor from an origin and two directions derives the normal from the
            // stored axes.
            BasePlane = new Plane(new Point3d(gH_Plane.Origin.x, gH_Plane.Origin.y, gH_Plane.Origin.z), new Vector3d(gH_Plane.XAxis.x, gH_Plane.XAxis.y, gH_Plane.XAxis.z), new Vector3d(gH_Plane.YAxis.x, gH_Plane.YAxis.y, gH_Plane.YAxis.z));

            // Radius
            Radius = reader.GetDouble("Radius");

            // Degree
            Degree = reader.GetInt32("Degree");

            // uCurve Read
            int num = reader.GetInt32("uCount");
            for (int i = 0; i < num; i++)
            {
                GH_IReader chunk = reader.FindChunk("UCurves", i);
                // A missing chunk marks the read as failed but the loop goes on, so the remaining
                // curves still load and the list ends up shorter than uCount.
                if (chunk == null)
                {
                    flag = false;
                    continue;
                }

                GH_Curve gHCurve = new GH_Curve();
                gHCurve.Read(chunk);
                UCurves.Add(gHCurve.Value);
            }

            // vCurve Read
            int num2 = reader.GetInt32("vCount");
            for (int j = 0; j < num2; j++)
            {
                GH_IReader chunk2 = reader.FindChunk("VCurves", j);
                // Same handling as for U curves: a missing VCurves chunk lowers flag and is
                // skipped.
                if (chunk2 == null)
                {
                    flag = false;
                    continue;
                }

                GH_Curve gHCurve = new GH_Curve();
                gHCurve.Read(chunk2);
                VCurves.Add(gHCurve.Value);
            }

            // Returns false only when some indexed chunk was missing.
            return flag;
        }
        #endregion
    }
}
