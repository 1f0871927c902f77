/*
 * Holds a goblet's shape parameters as Grasshopper data and turns them into Rhino geometry. Two
 * arrays of normalized control values, TEle for heights and TDia for diameters, are mapped onto
 * ElevationRange and DiameterRange by DM_Interpolation. Its Indicator gives one value per control
 * entry, and its Interpolate resamples them into a denser set of stations. BasicBrep lofts circles
 * at those stations into the outer body. ComputeGoblet calls BasicBrep on a copy and derives the
 * foot, cavity, rim and combined bodies from its outputs, while KeyInfoList measures a supplied
 * brep into rounded dimensions; Write and Read store the parameters under matching keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENRITIA
{
    /// <summary>
    /// IGH_Goo lets instances travel through Grasshopper wires, and GH_ISerializable supplies Write
    /// and Read. The ten properties below are the whole state; BasicBrep, ComputeGoblet and
    /// KeyInfoList only read them.
    /// </summary>
    public class DM_Goblet : Grasshopper.Kernel.Types.IGH_Goo, GH_IO.GH_ISerializable
    {
        public Rhino.Geometry.Plane BasePlane { get; set; }
        public Rhino.Geometry.Interval ElevationRange { get; set; }
        public Rhino.Geometry.Interval DiameterRange { get; set; }
        /// <summary>
        /// Each entry is a fraction of ElevationRange, turned into a height as T0 + (T1 - T0) * t.
        /// With the default range 0..225, the entry 0.41 gives 92.25.
        /// </summary>
        public Double[] TEle { get; set; }
        /// <summary>
        /// Each entry is a fraction of DiameterRange. BasicBrep halves the range to get radii,
        /// while KeyInfoList uses it whole. With 6..90, the entry 0.92 gives diameter 83.28, which
        /// is radius 41.64.
        /// </summary>
        public Double[] TDia { get; set; }
        /// <summary>
        /// ComputeGoblet adds this to the second-lowest station height to set how high the
        /// underside of the outer foot rises.
        /// </summary>
        public double OuterBtmZAdj { get; set; }
        /// <summary>
        /// ComputeGoblet adds this to a control height to place the flat floor of the inner cavity.
        /// </summary>
        public double InnerSectionZAdj { get; set; }
        /// <summary>
        /// ComputeGoblet subtracts this from the largest station radius to size the inner wall.
        /// </summary>
        public double Thickness { get; set; }
        /// <summary>
        /// Multiplied by an inner-curve index and squared, so it widens inner curves slightly with
        /// distance below the rim.
        /// </summary>
        public double TaperFactor { get; set; }
        /// <summary>
        /// Used for the brep-plane intersection, planar caps and joins, and also as the small
        /// margin above the cavity floor when picking inner stations.
        /// </summary>
        public double Tolerance { get; set; }
        /// <summary>
        /// Puts one line per parameter and writes the two arrays comma-separated.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder statement = new System.Text.StringBuilder();
            statement.AppendLine(string.Format("BasePlane: {0}; ", this.BasePlane));
            statement.AppendLine(string.Format("ElevatonRange: {0}; ", this.ElevationRange));
            statement.AppendLine(string.Format("DiameterRange: {0}; ", this.DiameterRange));
            statement.AppendLine("TEle: " + string.Join<double>(", ", this.TEle) + "; ");
            statement.AppendLine("TDia: " + string.Join<double>(", ", this.TDia) + "; ");
            statement.AppendLine(string.Format("OuterBtmZAdj: {0}; ", this.OuterBtmZAdj));
            statement.AppendLine(string.Format("InnerSectionZAdj: {0}; ", this.InnerSectionZAdj));
            statement.AppendLine(string.Format("Thickness: {0}; ", this.Thickness));
            statement.AppendLine(string.Format("TaperFactor: {0}; ", this.TaperFactor));
            statement.AppendLine(string.Format("Tolerance: {0}; ", this.Tolerance));
            return statement.ToString();
        }
        /// <summary>
        /// Returns false when the base plane is not a valid plane.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (!BasePlane.IsValid) return false;
                if (ElevationRange.Equals(null)) return false;
                if (DiameterRange.Equals(null)) return false;
                if (TEle.Equals(null)) return false;
                if (TDia.Equals(null)) return false;
                if (OuterBtmZAdj.Equals(null)) return false;
                if (InnerSectionZAdj.Equals(null)) return false;
                if (Thickness.Equals(null)) return false;
                if (TaperFactor.Equals(null)) return false;
                if (Tolerance.Equals(null)) return false;
                return true;
            }
        }
        public string IsValidWhyNot
        {
            get
            {
                return "Check count";
            }
        }
        public string TypeName
        {
            get
            {
                return "DM_Goblet";
            }
        }
        public string TypeDescription
        {
            get
            {
                return "The parameters which represent a DM_Goblet.";
            }
        }
        /// <summary>
        /// Default control arrays have ten entries each. Traced through ComputeGoblet, they select
        /// control index 4, which puts the cavity floor at 99.25.
        /// </summary>
        public DM_Goblet()
        {
            //Defult parameters
            this.BasePlane = Rhino.Geometry.Plane.WorldXY;
            this.ElevationRange = new Rhino.Geometry.Interval(0.0, 225.0);
            this.DiameterRange = new Rhino.Geometry.Interval(6.0, 90.0);
            this.TEle = new double[10] { 0.0, 0.02, 0.04, 0.11, 0.31, 0.41, 0.52, 0.64, 0.75, 1.0 };
            this.TDia = new double[10] { 0.92, 0.97, 0.03, 0.0, 0.0, 0.03, 0.75, 1.0, 1.0, 0.79 };
            this.OuterBtmZAdj = 3.0;
            this.InnerSectionZAdj = 7.0;
            this.Thickness = 1.0;
            this.TaperFactor = 0.004;
            this.Tolerance = 0.000001;
        }
        /// <summary>
        /// The arrays are stored by reference, so the caller and this goblet share them. Duplicate
        /// clones them instead.
        /// </summary>
        public DM_Goblet(Rhino.Geometry.Plane basePlane, Rhino.Geometry.Interval elevationRange, Rhino.Geometry.Interval diameterRange, Double[] tEle, Double[] tDia, double outerBtmZAdj, double innerSectionZAdj, double thickness, double taperFactor, double tolerance)
        {
            this.BasePlane = basePlane;
            this.ElevationRange = elevationRange;
            this.DiameterRange = diameterRange;
            this.TEle = tEle;
            this.TDia = tDia;
            this.OuterBtmZAdj = outerBtmZAdj;
            this.InnerSectionZAdj = innerSectionZAdj;
            this.Thickness = thickness;
            this.TaperFactor = taperFactor;
            this.Tolerance = tolerance;
        }
        //:OutFuncs to generate goblet geometries
        //:BasicBrep
        public Boolean BasicBrep(out List<Rhino.Geometry.Circle> controlHoops, out List<double> radList, out List<Rhino.Geometry.Plane> basicCrvPlanes, out List<Rhino.Geometry.Curve> basicCurves, out Rhino.Geometry.Brep basicBrep)
        {
            // Every output stays null when the method returns false.
            controlHoops = null;
            radList = null;
            basicCrvPlanes = null;
            basicCurves = null;
            basicBrep = null;
            // Equal lengths also matter downstream. Both Interpolate calls then share the same
            // array length and n, so they return equally long lists and radList lines up with the
            // station planes.
            if (!(this.TEle.Length == this.TDia.Length))
                return false;
            else
            {
                // This count is passed to DM_Interpolation as its sample count n. Interpolate
                // therefore returns outerCrvCount + 1 stations, for example 20 for ten control
                // entries.
                int outerCrvCount = 2 * TEle.Length - 1;//such as: TEle.Count = 10, so outerCrvCount = 19
                int n = outerCrvCount - 1;
                // The curve degree is clamped to 5..11. Ten entries give 18, which becomes 11;
                // three entries give 4, which becomes 5.
                if (n < 5) n = 5;
                if (n > 11) n = 11;
                Rhino.Geometry.Point3d pt = BasePlane.Origin;
                Rhino.Geometry.Vector3d v = BasePlane.Normal;
                DM_Interpolation interpolateEle = new DM_Interpolation(this.ElevationRange.T0, this.ElevationRange.T1, outerCrvCount, this.TEle);
                // The diameter range is halved so the interpolated values are circle radii.
                DM_Interpolation interpolateDia = new DM_Interpolation(this.DiameterRange.T0 * 0.5, this.DiameterRange.T1 * 0.5, outerCrvCount, this.TDia);
                // Indicator gives one value per control entry, used only for the control hoops;
                // Interpolate below gives the denser lofting stations.
                List<double> lstT_loftLineEleAll = interpolateEle.Indicator();
                List<double> lstT_loftLineDiaAll = interpolateDia.Indicator();
                controlHoops = new List<Rhino.Geometry.Circle>();
                // Each hoop is a reference circle at a control height with its control radius. It
                // is returned to the caller but not used in the loft.
                for (int i = 0; i < TEle.Length; i++)
                {
                    Rhino.Geometry.Vector3d vec = v * lstT_loftLineEleAll[i];
                    Rhino.Geometry.Point3d originCtrPt = pt + vec;
                    Rhino.Geometry.Plane controlCrvPlane = new Rhino.Geometry.Plane(originCtrPt, v);
                    Rhino.Geometry.Circle controlCrv = new Rhino.Geometry.Circle(controlCrvPlane, lstT_loftLineDiaAll[i]);
                    controlHoops.Add(controlCrv);
                }
                // Station heights are measured along the base-plane normal from its origin, so
                // every section plane is parallel to the base plane and centred on one axis.
                List<double> lstT_basicLoftEle = interpolateEle.Interpolate();
                int ptCount = lstT_basicLoftEle.Count;
                List<Rhino.Geometry.Point3d> lstBasicPtsAll = new List<Rhino.Geometry.Point3d>();
                basicCrvPlanes = new List<Rhino.Geometry.Plane>();
                for (int i = 0; i < ptCount; i++)
                {
                    Rhino.Geometry.Vector3d vec = v * lstT_basicLoftEle[i];
                    Rhino.Geometry.Point3d originPt = pt + vec;
                    Rhino.Geometry.Plane crvPlane = new Rhino.Geometry.Plane(originPt, v);
                    lstBasicPtsAll.Add(originPt);
                    basicCrvPlanes.Add(crvPlane);
                }
                radList = interpolateDia.Interpolate();
                basicCurves = new List<Rhino.Geometry.Curve>();
                for (int i = 0; i < ptCount; i++)
                {
                    double rad = radList[i];
                    // A circle needs a positive radius. Non-positive values, which can occur when
                    // DiameterRange starts at or below zero, become 0.01.
                    if (rad <= 0) rad = 0.01;
                    Rhino.Geometry.Circle crv_circle = new Rhino.Geometry.Circle(basicCrvPlanes[i], rad);
                    Rhino.Geometry.NurbsCurve crv_nurbs = crv_circle.ToNurbsCurve();
                    // The degree of every section is raised to the same n, matching the degree
                    // handed to the loft.
                    crv_nurbs.IncreaseDegree(n);
                    basicCurves.Add(crv_nurbs as Rhino.Geometry.Curve);
                }
                // The station curves, in rising order, and the degree n are given to DM_Brep.Loft;
                // its result is the outer body.
                basicBrep = DM_Brep.Loft(basicCurves, n);
                return true;
            }
        }

        //:GobletComputer to generate a whole goblet
        public Boolean ComputeGoblet(
            out List<Rhino.Geometry.Circle> controlHoops, out List<double> radList, out List<Rhino.Geometry.Plane> basicCrvPlanes, out List<Rhino.Geometry.Curve> basicCurves, out Rhino.Geometry.Brep basicBrep,
            out List<Rhino.Geometry.Curve> outerBtmCurves, out Rhino.Geometry.Brep outerBtmBrep,
            out List<Rhino.Geometry.Curve> innerCurves, out Rhino.Geometry.Brep innerBrepNoCap,
            out List<Rhino.Geometry.Curve> rimCurves, out Rhino.Geometry.Brep rimBrep,
            out Rhino.Geometry.Brep noFilletBrep, out Rhino.Geometry.Brep volBrep)
        {
            //Initials
            controlHoops = null;
            // Every output is null when the method returns false, including when BasicBrep fails.
            radList = null;
            basicCrvPlanes = null;
            basicCurves = null;
            basicBrep = null;

            outerBtmCurves = null;
            outerBtmBrep = null;

            innerCurves = null;
            innerBrepNoCap = null;

            rimCurves = null;
            rimBrep = null;

            noFilletBrep = null;
            volBrep = null;
            //Initials ends

            if (!(this.TEle.Length == this.TDia.Length))
                return false;
            else
            {
                // These are the same counts and degree clamp as BasicBrep, so n matches the degree
                // of the curves that BasicBrep builds.
                int outerCrvCount = 2 * TEle.Length - 1;//such as: TEle.Count = 10, so outerCrvCount = 19
                int n = outerCrvCount - 1;
                if (n < 5) n = 5;
                if (n > 11) n = 11;
                Rhino.Geometry.Point3d pt = BasePlane.Origin;
                // ZAxis points the same way as the Normal that BasicBrep uses, so heights here
                // agree with its station planes.
                Rhino.Geometry.Vector3d v = BasePlane.ZAxis;
                DM_Interpolation interpolateEle = new DM_Interpolation(this.ElevationRange.T0, this.ElevationRange.T1, outerCrvCount, this.TEle);
                List<double> lstT_loftLineEleAll = interpolateEle.Indicator();
                List<double> lstT_basicLoftEle = interpolateEle.Interpolate();

                // The copy shares this goblet's arrays. Its BasicBrep fills the first five
                // outputs, which everything below builds on.
                DM_Goblet goblet = new DM_Goblet(BasePlane, ElevationRange, DiameterRange, TEle, TDia, OuterBtmZAdj, InnerSectionZAdj, Thickness, TaperFactor, Tolerance);
                Boolean basicbreIsValid = goblet.BasicBrep(out controlHoops, out radList, out basicCrvPlanes, out basicCurves, out basicBrep);

                if (!basicbreIsValid)
                    return false;
                else
                {
                    //:outBottom
                    List<double> lstT_basicEle_CopyOne = lstT_basicLoftEle;
                    // The assignment does not copy, so this sorts the Interpolate result in place.
                    // That list is not read again afterwards.
                    lstT_basicEle_CopyOne.Sort();
                    // With the defaults, the two lowest stations are 0 and 2.25, so the foot
                    // underside rises to 2.25 + 3 = 5.25.
                    double lstT_ctrEleIdx1 = lstT_basicEle_CopyOne[1] + OuterBtmZAdj;
                    int curvesCount = 6;
                    List<double> outerBtmScaleAll = new List<double>();
                    // Scale factors are 1, 0.8, 0.6, 0.4, then 0.22 twice, because of the lower
                    // clamp.
                    for (double i = 0; i < curvesCount; i++)
                    {
                        double z = 1 - Math.Pow(i * 0.2, 1);
                        if (z <= 0.22) z = 0.22;
                        outerBtmScaleAll.Add(z);
                    }
                    List<double> outerBtmOriEleAll = new List<double>();
                    // Lifts grow quadratically: fractions 0, 0.04, 0.16, 0.36, 0.64, 1 of the
                    // rise. With a rise of 5.25 that is 0, 0.21, 0.84, 1.89, 3.36, 5.25.
                    for (double i = 0; i < outerBtmScaleAll.Count; i++)
                    {
                        double x = Math.Pow(i * 0.2, 2);
                        double y = lstT_ctrEleIdx1 * x;
                        if (x >= 1) y = lstT_ctrEleIdx1;
                        outerBtmOriEleAll.Add(y);
                    }
                    outerBtmCurves = new List<Rhino.Geometry.Curve>();
                    for (int i = 0; i < outerBtmScaleAll.Count; i++)
                    {
                        Rhino.Geometry.Curve _crv_outerBtm = basicCurves[0].DuplicateCurve();
                        // The bottom section is scaled about the top station plane. Its origin
                        // lies on the shared axis and the Z factor is 1, so the curve shrinks
                        // toward the axis without moving in height.
                        _crv_outerBtm.Transform(Rhino.Geometry.Transform.Scale(basicCrvPlanes[basicCrvPlanes.Count - 1], outerBtmScaleAll[i], outerBtmScaleAll[i], 1.0));
                        _crv_outerBtm.Transform(Rhino.Geometry.Transform.Translation(v * outerBtmOriEleAll[i]));
                        outerBtmCurves.Add(_crv_outerBtm);
                    }
                    //Below are curves for sharp. 
                    double sharpFactor = 1.0;
                    // sharpFactor stays 0.9 because of the clamp. Each pass copies the newest
                    // curve, so the four extra rings step down to about 0.198, 0.178, 0.160 and
                    // 0.144 of the base size, all at the top lift.
                    for (int i = 0; i < 4; i++)
                    {
                        Rhino.Geometry.Curve _crv = outerBtmCurves[outerBtmCurves.Count - 1].DuplicateCurve();
                        sharpFactor *= 0.9;
                        if (sharpFactor < 0.9) sharpFactor = 0.9;
                        _crv.Transform(Rhino.Geometry.Transform.Scale(basicCrvPlanes[basicCrvPlanes.Count - 1], sharpFactor, sharpFactor, 1.0));
                        outerBtmCurves.Add(_crv);
                    }
                    outerBtmBrep = DM_Brep.Loft(outerBtmCurves, n);
                    // The underside is capped with a planar face from the smallest ring.
                    Rhino.Geometry.Brep outerBtmPl = Rhino.Geometry.Brep.CreatePlanarBreps(outerBtmCurves[outerBtmCurves.Count - 1], this.Tolerance)[0];
                    outerBtmBrep.Join(outerBtmPl, this.Tolerance, compact: true);

                    //:innerGobSection
                    //slctEle and its index
                    double slctValueRatio = double.MinValue;
                    int slctEleIdx = 0;
                    // Picks the control gap with the largest diameter ratio next/current; ties go
                    // to the later gap. With the defaults, 0.03 / 0 is positive infinity at i = 4,
                    // so index 4 wins.
                    for (int i = 0; i < TEle.Length - 1; i++)
                    {
                        double eachRatio = TDia[i + 1] / TDia[i];
                        if (eachRatio >= slctValueRatio)
                        {
                            slctValueRatio = eachRatio;
                            slctEleIdx = i;
                        }
                    }
                    // The floor sits at the control height after the chosen gap plus
                    // InnerSectionZAdj. With the defaults that is 0.41 * 225 + 7 = 99.25.
                    double slctEle = lstT_loftLineEleAll[slctEleIdx + 1] + InnerSectionZAdj;
                    Rhino.Geometry.Plane slctPlane = new Rhino.Geometry.Plane(pt + v * slctEle, v);
                    Rhino.Geometry.Point3d[] outPts;
                    Rhino.Geometry.Curve[] outCrvs;
                    // The outer body's cross-section at the floor height is used to size the
                    // floor. If the intersection gives no curve, the bottom section is used
                    // instead.
                    Boolean intersectDone = Rhino.Geometry.Intersect.Intersection.BrepPlane(basicBrep, slctPlane, this.Tolerance, out outCrvs, out outPts);
                    Rhino.Geometry.Curve sharpCrv = basicCurves[0];
                    if (intersectDone && outCrvs.Length != 0)
                        sharpCrv = outCrvs[0];
                    // The Tolerance margin keeps a station lying on the floor plane out of the
                    // inner list.
                    double verifyEle = slctEle + Tolerance;
                    List<Rhino.Geometry.Plane> slctExtremePlanes = new List<Rhino.Geometry.Plane>();
                    innerCurves = new List<Rhino.Geometry.Curve>();
                    // Plane and curve are added together, so slctExtremePlanes[i] stays the plane
                    // of innerCurves[i]. At least one station must lie above the floor, because
                    // element 0 is read next.
                    for (int i = 0; i < basicCurves.Count; i++)
                    {
                        Rhino.Geometry.Point3d ptOrgin = basicCrvPlanes[i].Origin;
                        // Section height is measured along the normal from the base plane origin,
                        // the same reference as the floor elevation.
                        if ((ptOrgin - pt) * v >= verifyEle)
                        {
                            Rhino.Geometry.Plane crvPlane = basicCrvPlanes[i];
                            slctExtremePlanes.Add(crvPlane);
                            Rhino.Geometry.Curve _crv = basicCurves[i].DuplicateCurve();
                            innerCurves.Add(_crv);
                        }
                    }
                    //add base curve offset inner curves
                    Rhino.Geometry.Curve _crv_inner = innerCurves[0].DuplicateCurve();
                    Rhino.Geometry.Plane _refPlane = slctExtremePlanes[0];
                    // The square root of the area ratio is a linear scale. A cross-section with a
                    // quarter of the lowest inner curve's area gives 0.5.
                    double scaleXY = Math.Sqrt(Rhino.Geometry.AreaMassProperties.Compute(sharpCrv).Area / Rhino.Geometry.AreaMassProperties.Compute(_crv_inner).Area);
                    _crv_inner.Transform(Rhino.Geometry.Transform.Scale(_refPlane, scaleXY, scaleXY, 1.0));
                    // After scaling in its own plane, the curve is moved onto the floor plane.
                    _crv_inner.Transform(Rhino.Geometry.Transform.PlaneToPlane(_refPlane, slctPlane));
                    //Below is for curve append -> for sharp.
                    slctExtremePlanes.Insert(0, slctPlane);
                    innerCurves.Insert(0, _crv_inner);
                    //:scaling innerCurves to fillet the goblet near rim
                    List<double> sortRadList = new List<double>(radList);
                    sortRadList.Sort();
                    double maxRad = sortRadList[sortRadList.Count - 1];
                    double ultimateScaleFactor = (maxRad - Thickness) / maxRad;
                    List<double> innerCrvScaleXYAll = new List<double>();
                    double sharpGopValve = 1.001;
                    // Insert(0) reverses the order, so the rim curve gets i = 0 and the floor
                    // curve the largest i. With TaperFactor 0.004, the 1.001 threshold is reached
                    // from i = 8, and those curves drop to 0.75 of the wall factor.
                    for (double i = 0; i < innerCurves.Count; i++)
                    {
                        double sQY = 1.0 + Math.Pow(i * TaperFactor, 2);
                        double sQX = ultimateScaleFactor * sQY;
                        if (sQY >= sharpGopValve)
                            sQX = ultimateScaleFactor * 0.75;
                        innerCrvScaleXYAll.Insert(0, sQX);
                    }
                    // Each curve is scaled about its own station plane, so it shrinks toward the
                    // axis and keeps its height.
                    for (int i = 0; i < innerCurves.Count; i++)
                        innerCurves[i].Transform(Rhino.Geometry.Transform.Scale(slctExtremePlanes[i], innerCrvScaleXYAll[i], innerCrvScaleXYAll[i], 1.0));
                    //:for innerBottom
                    double xyBottomCount = 3;
                    double xySharpScaleFactor = 0.1;
                    List<double> xyBtmScaleXYAll = new List<double>();
                    // The three step factors are 0.7, 0.4 and 0.1 of the floor curve.
                    for (double i = 0; i < xyBottomCount; i++)
                    {
                        double ScaleXYFactor = (1.0 - xySharpScaleFactor) / Convert.ToDouble(xyBottomCount);
                        double sQ = 1.0 - ScaleXYFactor * (i + 1);
                        xyBtmScaleXYAll.Add(sQ);
                    }
                    List<Rhino.Geometry.Curve> innerBottomCrvs = new List<Rhino.Geometry.Curve>();
                    // Insert(0) puts the copies in order 0.1, 0.4, 0.7. All lie on the floor plane
                    // and grow outward toward the floor curve.
                    for (int i = 0; i < xyBtmScaleXYAll.Count; i++)
                    {
                        Rhino.Geometry.Curve _crv_inner_01 = innerCurves[0].DuplicateCurve();
                        _crv_inner_01.Transform(Rhino.Geometry.Transform.Scale(slctExtremePlanes[0], xyBtmScaleXYAll[i], xyBtmScaleXYAll[i], 1.0));
                        innerBottomCrvs.Insert(0, _crv_inner_01);
                    }
                    // innerCurves now starts with the smallest floor ring and runs up to the rim
                    // curve.
                    innerCurves.InsertRange(0, innerBottomCrvs);
                    Rhino.Geometry.Brep innerLoftBrep = DM_Brep.Loft(innerCurves, n);
                    Rhino.Geometry.Brep innerBottomPl = Rhino.Geometry.Brep.CreatePlanarBreps(innerCurves[0], this.Tolerance)[0];
                    // A duplicate is taken so innerLoftBrep stays uncapped for volBrep.
                    innerBrepNoCap = innerLoftBrep.DuplicateBrep();
                    innerBrepNoCap.Join(innerBottomPl, this.Tolerance, compact: true);

                    //:OuterRimFillet
                    rimCurves = new List<Rhino.Geometry.Curve>() { basicCurves[basicCurves.Count - 1], innerCurves[innerCurves.Count - 1] };
                    rimBrep = DM_Brep.Loft(rimCurves, n);

                    //:No Fillet
                    noFilletBrep = basicBrep.DuplicateBrep();
                    noFilletBrep.Join(outerBtmBrep, this.Tolerance, compact: false);
                    noFilletBrep.Join(rimBrep, this.Tolerance, compact: false);
                    noFilletBrep.Join(innerBrepNoCap, this.Tolerance, compact: true);

                    //:Volume
                    volBrep = innerLoftBrep.DuplicateBrep();
                    volBrep.Join(innerBottomPl, this.Tolerance, compact: false);
                    Rhino.Geometry.Brep innerTopPl = Rhino.Geometry.Brep.CreatePlanarBreps(innerCurves[innerCurves.Count - 1], this.Tolerance)[0];
                    volBrep.Join(innerTopPl, this.Tolerance, compact: true);
                    return true;
                }
            }
        }
        //:Info ptr
        public Boolean KeyInfoList(Rhino.Geometry.Brep basicBrep, double volume, out Rhino.Geometry.BoundingBox basicBox, out Rhino.Geometry.BoundingBox footMidSectionBox, out Rhino.Geometry.BoundingBox shoulderBox, out List<double> keyInfoList, out List<string> keyInfoListString)
        {
            //Initials
            basicBox = Rhino.Geometry.BoundingBox.Empty;
            // The boxes stay empty and both lists stay empty when the method returns false.
            footMidSectionBox = Rhino.Geometry.BoundingBox.Empty;
            shoulderBox = Rhino.Geometry.BoundingBox.Empty;

            keyInfoList = new List<double>();
            keyInfoListString = new List<string>();
            //Initials ends

            int count = 2 * TEle.Length - 1;//such as: TEle.Count = 10, so count = 19
            // The full diameter range is used here, so values are diameters, not the radii of
            // BasicBrep.
            DM_Interpolation interpolateDia = new DM_Interpolation(DiameterRange.T0, DiameterRange.T1, count, TDia);
            List<double> lstT_basicLoftDia = interpolateDia.Interpolate();
            DM_Interpolation interpolateEle = new DM_Interpolation(ElevationRange.T0, ElevationRange.T1, count, TEle);
            // Indicator gives control heights, one per TEle entry, not the denser stations.
            List<double> lstT_basicLoftEle = interpolateEle.Indicator();

            //:slctEelIdx
            double slctValueRatio = double.MinValue;
            int slctEleIdx = 0;
            for (int i = 0; i < TEle.Length - 1; i++)
            {
                double eachRatio = TDia[i + 1] / TDia[i];
                if (eachRatio >= slctValueRatio)
                {
                    slctValueRatio = eachRatio;
                    slctEleIdx = i;
                }
            }
            //:slctEelIdx ends

            //:Fundamental BoundingBoxes
            if ((basicBrep == null) || !basicBrep.IsValid)
                return false;
            else
            {
                #region
                // The accurate bounding box of the supplied brep, aligned to world axes.
                basicBox = basicBrep.GetBoundingBox(true);

                Rhino.Geometry.Box _box = new Rhino.Geometry.Box(basicBox);
                // This copy of the base plane is raised along its ZAxis. With the defaults it is
                // halfway between 0 and 69.75, at 34.875.
                Rhino.Geometry.Plane _plane = new Rhino.Geometry.Plane(BasePlane);
                // The plane sits along the base plane normal, halfway between the lowest and the
                // selected station elevations, so it cuts the foot middle.
                _plane.Origin = BasePlane.Origin + BasePlane.ZAxis * ((lstT_basicLoftEle[0] + lstT_basicLoftEle[slctEleIdx]) * 0.5);
                // The first contour curve of the brep on that plane is taken as the foot middle
                // section.
                Rhino.Geometry.Curve footMidSectionCrv = Rhino.Geometry.Brep.CreateContourCurves(basicBrep, _plane)[0];
                if (footMidSectionCrv == null)
                    return false;
                else
                {
                    footMidSectionBox = footMidSectionCrv.GetBoundingBox(accurate: true);
                    Rhino.Geometry.Box _box_01 = new Rhino.Geometry.Box(footMidSectionBox);

                    // Contours run along world Z, not the base plane, and are spaced 7 apart. With
                    // the defaults they run from 0 + 92.25 up to 0.8 * 225 = 180.
                    Rhino.Geometry.Curve[] fractionCrvs = Rhino.Geometry.Brep.CreateContourCurves(basicBrep, new Rhino.Geometry.Point3d(0.0, 0.0, basicBox.Min.Z + lstT_basicLoftEle[slctEleIdx + 1]), new Rhino.Geometry.Point3d(0.0, 0.0, basicBox.Max.Z * 0.8), 7);
                    if (fractionCrvs == null)
                        return false;
                    else
                    {
                        // Despite its name, maxZ tracks curve length. The longest contour is taken
                        // as the shoulder, with ties going to the later one.
                        double maxZ = double.MinValue;
                        int idx = 0;
                        for (int i = 0; i < fractionCrvs.Length; i++)
                        {
                            double totalLen = fractionCrvs[i].GetLength();
                            if (totalLen >= maxZ)
                            {
                                maxZ = totalLen;
                                idx = i;
                            }
                        }
                        Rhino.Geometry.Curve shoulderCrv = fractionCrvs[idx];
                        shoulderBox = shoulderCrv.GetBoundingBox(accurate: true);
                        Rhino.Geometry.Box _box_02 = new Rhino.Geometry.Box(shoulderBox);
                        #endregion

                        //:basicBrepInfo
                        double sizeX = _box.X.Length;
                        double sizeY = _box.Y.Length;
                        // Height comes from the elevation range span, not the bounding box.
                        double sizeZ = ElevationRange.T1 - ElevationRange.T0;
                        // First and last interpolated stations equal the end control values. With
                        // the defaults the diameters are 83.28 at the base and 72.36 at the rim.
                        double baseDia = lstT_basicLoftDia[0];
                        // Both diameters are the world-X extent of a section's bounding box.
                        double footDia = _box_01.X.Length;
                        double shoulderDia = _box_02.X.Length;
                        double rimDia = lstT_basicLoftDia[lstT_basicLoftDia.Count - 1];
                        // With the defaults the foot height is 69.75 and the calyx height is 225 -
                        // 69.75 = 155.25.
                        double footHt = lstT_basicLoftEle[slctEleIdx] - lstT_basicLoftEle[0];
                        double calyxHt = lstT_basicLoftEle[lstT_basicLoftEle.Count - 1] - lstT_basicLoftEle[slctEleIdx];
                        double actualVol = volume;

                        keyInfoList.Add(sizeX);//0
                        keyInfoList.Add(sizeY);//1
                        keyInfoList.Add(sizeZ);//2
                        keyInfoList.Add(baseDia);//3
                        keyInfoList.Add(footDia);//4
                        keyInfoList.Add(shoulderDia);//5
                        keyInfoList.Add(rimDia);//6
                        keyInfoList.Add(footHt);//7
                        keyInfoList.Add(calyxHt);//8
                        keyInfoList.Add(actualVol);//9
                        // Math.Round with no mode rounds halves to even, so 155.25 becomes 155 and
                        // 83.28 becomes 83.
                        for (int i = 0; i < keyInfoList.Count; i++)
                            keyInfoList[i] = Math.Round(keyInfoList[i], 0);


                        // The mm and ml suffixes are fixed labels. No unit conversion happens.
                        string sizeX_st = string.Format("SizeX: {0}mm", keyInfoList[0]);
                        string sizeY_st = string.Format("SizeY: {0}mm", keyInfoList[1]);
                        string sizeZ_st = string.Format("SizeZ: {0}mm", keyInfoList[2]);
                        string baseDia_st = string.Format("BaseDiameter: {0}mm", keyInfoList[3]);
                        string footDia_st = string.Format("FootDiameter: {0}mm", keyInfoList[4]);
                        string shoulderDia_st = string.Format("ShoulderDiameter: {0}mm", keyInfoList[5]);
                        string rimDia_st = string.Format("RimDiameter: {0}mm", keyInfoList[6]);
                        string footHt_st = string.Format("FootHeight: {0}mm", keyInfoList[7]);
                        string calyxHt_st = string.Format("CalyxHeight: {0}mm", keyInfoList[8]);
                        string actualVol_st = string.Format("Volume: {0}ml", keyInfoList[9]);

                        keyInfoListString.Add(sizeX_st);
                        keyInfoListString.Add(sizeY_st);
                        keyInfoListString.Add(sizeZ_st);
                        keyInfoListString.Add(baseDia_st);
                        keyInfoListString.Add(footDia_st);
                        keyInfoListString.Add(shoulderDia_st);
                        keyInfoListString.Add(rimDia_st);
                        keyInfoListString.Add(footHt_st);
                        keyInfoListString.Add(calyxHt_st);
                        keyInfoListString.Add(actualVol_st);

                        return true;
                    }
                }
            }
        }
        /// <summary>
        /// Arrays are cloned so edits to the copy's arrays do not reach this goblet. Plane and
        /// Interval are structs and copy on assignment.
        /// </summary>
        public Grasshopper.Kernel.Types.IGH_Goo Duplicate()
        {
            DM_Goblet dM_Goblet = new DM_Goblet();
            dM_Goblet.BasePlane = this.BasePlane;
            dM_Goblet.ElevationRange = this.ElevationRange;
            dM_Goblet.DiameterRange = this.DiameterRange;
            dM_Goblet.TEle = (double[])this.TEle.Clone();
            dM_Goblet.TDia = (double[])this.TDia.Clone();
            dM_Goblet.OuterBtmZAdj = this.OuterBtmZAdj;
            dM_Goblet.InnerSectionZAdj = this.InnerSectionZAdj;
            dM_Goblet.Thickness = this.Thickness;
            dM_Goblet.TaperFactor = this.TaperFactor;
            dM_Goblet.Tolerance = this.Tolerance;
            return dM_Goblet;
        }
        /// <summary>
        /// No proxy is offered, and the two cast methods refuse every conversion.
        /// </summary>
        public Grasshopper.Kernel.Types.IGH_GooProxy EmitProxy()
        {
            return null;
        }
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
        /// Script components receive the goblet itself.
        /// </summary>
        public object ScriptVariable()
        {
            return this;
        }
        public bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            bool result = true;
            // The plane is stored as an origin plus X and Y axes; the normal is not written.
            writer.SetPlane("BasePlane", new GH_IO.Types.GH_Plane(BasePlane.OriginX, BasePlane.OriginY, BasePlane.OriginZ, BasePlane.XAxis.X, BasePlane.XAxis.Y, BasePlane.XAxis.Z, BasePlane.YAxis.X, BasePlane.YAxis.Y, BasePlane.YAxis.Z));
            writer.SetInterval1D("ElevationRange", new GH_IO.Types.GH_Interval1D(ElevationRange.T0, ElevationRange.T1));
            writer.SetInterval1D("DiameterRange", new GH_IO.Types.GH_Interval1D(DiameterRange.T0, DiameterRange.T1));
            writer.SetDoubleArray("TEle", TEle);
            writer.SetDoubleArray("TDia", TDia);
            writer.SetDouble("OuterBtmZAdj", OuterBtmZAdj);
            writer.SetDouble("InnerSectionZAdj", InnerSectionZAdj);
            writer.SetDouble("Thickness", Thickness);
            writer.SetDouble("TaperFactor", TaperFactor);
            writer.SetDouble("Tolerance", Tolerance);
            return result;
        }
        public bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            bool result = true;
            GH_IO.Types.GH_Plane basePlane = reader.GetPlane("BasePlane");
            // The plane is rebuilt from origin and two axes, so its normal is derived from them.
            BasePlane = new Rhino.Geometry.Plane(new Rhino.Geometry.Point3d(basePlane.Origin.x, basePlane.Origin.y, basePlane.Origin.z), new Rhino.Geometry.Vector3d(basePlane.XAxis.x, basePlane.XAxis.y, basePlane.XAxis.z), new Rhino.Geometry.Vector3d(basePlane.YAxis.x, basePlane.YAxis.y, basePlane.YAxis.z));
            GH_IO.Types.GH_Interval1D ele = reader.GetInterval1D("ElevationRange");
            ElevationRange = new Rhino.Geometry.Interval(ele.a, ele.b);
            GH_IO.Types.GH_Interval1D dia = reader.GetInterval1D("DiameterRange");
            DiameterRange = new Rhino.Geometry.Interval(dia.a, dia.b);

            // Keys must match those in Write exactly, or stored values will not be found.
            TEle = reader.GetDoubleArray("TEle");
            TDia = reader.GetDoubleArray("TDia");
            OuterBtmZAdj = reader.GetDouble("OuterBtmZAdj");
            InnerSectionZAdj = reader.GetDouble("InnerSectionZAdj");
            Thickness = reader.GetDouble("Thickness");
            TaperFactor = reader.GetDouble("TaperFactor");
            Tolerance = reader.GetDouble("Tolerance");
            return result;
        }
    }

    /// <summary>
    /// Maps normalized control values onto the range y0..y1 and resamples them into n + 1
    /// piecewise-linear values.
    /// </summary>
    public class DM_Interpolation
    {
        private double y0;
        private double y1;
        private int n;
        private double[] t = null;
        public DM_Interpolation(double Y0, double Y1, int N, double[] T)
        {
            this.y0 = Y0;
            this.y1 = Y1;
            this.n = N;
            this.t = T;
        }
        /// <summary>
        /// Example: range 0..10, five samples, controls 0, 0.5, 1. Indicator gives 0, 5, 10, and
        /// Interpolate gives 0, 2.5, 5, 6.667, 8.333, 10.
        /// </summary>
        public DM_Interpolation()
        {
            this.y0 = 0.0;
            this.y1 = 10.0;
            this.n = 5;
            this.t = new double[]
            {
                0.0,
                0.5,
                1.0
            };
        }
        public double Y0
        {
            get
            {
                return this.y0;
            }
            set
            {
                if (value.Equals(null))
                    return;
                else
                    this.y0 = value;
            }
        }
        public double Y1
        {
            get
            {
                return this.y1;
            }
            set
            {
                if (value.Equals(null))
                    return;
                else
                    this.y1 = value;
            }
        }
        public int N
        {
            get
            {
                return this.n;
            }
            set
            {
                if (value.Equals(null))
                    return;
                else
                    this.n = value;
            }
        }
        public double[] T
        {
            get
            {
                return this.t;
            }
            set
            {
                // A null array or one with fewer than two entries is ignored, and the previous
                // array is kept.
                if (value == null || value.Length < 2)
                    return;
                else
                    this.t = value;
            }
        }
        public List<double> Interpolate()
        {
            // Fewer than two control values return null.
            if (t.Length < 2) return null;
            else
            {
                double[] _T = this.t;
                int count = _T.Length;
                List<double> allY = new List<double>();
                for (int i = 0; i < count; i++)
                {
                    // Control values become targets on the range, as Indicator also computes.
                    double y = (this.y1 - this.y0) * _T[i] + this.y0;
                    allY.Add(y);
                }
                List<double> all_T_Sample = new List<double>();
                // Samples are i / n for i = 0..n; only their count per control gap is used, not
                // their positions.
                for (int i = 0; i < this.n + 1; i++)
                {
                    double samp_t = i / Convert.ToDouble(this.n);
                    all_T_Sample.Add(samp_t);
                }
                List<double> all_T = new List<double>();
                double count_float = count;
                // Control entries are treated as evenly spaced in parameter, so the values inside
                // t only set heights, not spacing.
                for (int j = 0; j < count; j++)
                {
                    double _T_2 = j / (count_float - 1.0);
                    all_T.Add(_T_2);
                }
                List<int> insertCount = new List<int>();
                // Counts samples in each half-open gap (all_T[i], all_T[i+1]]. Sample 0 is never
                // counted, so the counts add up to n. With three controls and n = 5, the counts
                // are 2 and 3.
                for (int i = 0; i < count - 1; i++)
                {
                    int idx = 0;
                    for (int j = 0; j < this.n + 1; j++)
                    {
                        if (all_T_Sample[j] > all_T[i] && all_T_Sample[j] <= all_T[i + 1])
                        {
                            idx++;
                        }
                        else continue;
                    }
                    insertCount.Add(idx);
                }
                List<double> allYNew = new List<double>();
                for (int i = 0; i < count - 1; i++)
                {
                    double m = 0.0;
                    // Each gap yields its count of values, starting at its left target and
                    // stepping evenly toward the right target. A gap with count 0 contributes
                    // nothing, so with n = 1 and three controls the result is allY[1], allY[2].
                    for (int k = 0; k < insertCount[i]; k++)
                    {
                        double y = allY[i] * (1 - m) + allY[i + 1] * m;
                        m += 1.0 / Convert.ToDouble(insertCount[i]);
                        allYNew.Add(y);
                    }
                }
                // Appending the final target gives n + 1 values in all.
                allYNew.Add(allY[allY.Count - 1]);
                return allYNew;
            }
        }
        /// <summary>
        /// Returns one range value per control entry with no resampling; returns null for fewer
        /// than two entries.
        /// </summary>
        public List<double> Indicator()
        {
            if (t.Length < 2) return null;
            else
            {
                double[] _T = this.t;
                int count = _T.Length;
                List<double> allY = new List<double>();
                for (int i = 0; i < count; i++)
                {
                    double y = (this.y1 - this.y0) * _T[i] + this.y0;
                    allY.Add(y);
                }
                return allY;
            }
        }
    }
}
