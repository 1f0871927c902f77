/*
 * Holds the parameters of a parametric cup and turns them into Rhino geometry. Handle arrays are
 * interpolated into sections stacked along the base plane normal or along a rail curve, and these
 * are lofted into an outer wall; a stepped floor, an inner cavity and a rim are then built and
 * joined. ComputeCup fixes the order: BasicBrep runs first, its first plane, first curve and brep
 * feed BtmBrep and one of the inner builders, and the last outer and inner curves feed RimBrep.
 * Several builders overwrite properties on the instance they run on, so ComputeCup runs them on a
 * copy made with the full constructor. The type also implements the Grasshopper goo and
 * serialization interfaces, writing each property under its own key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace RENRITIA
{
    /// <summary>
    /// Carries every cup parameter as a public settable property that the geometry methods read at
    /// call time; the goo and serialization members let Grasshopper pass an instance along and
    /// store it.
    /// </summary>
    public class DM_Cup : Grasshopper.Kernel.Types.IGH_Goo, GH_IO.GH_ISerializable
    {
        #region properties

        /// <summary>藍 定義礦的位置 Z軸往高度預設為單位高度, 方位為XY平面XY方位</summary>
        public Plane BasePlane { get; set; }

        /// <summary>緋 定義每一單位的高度範圍</summary>
        public Interval ElevationRange { get; set; }

        /// <summary>緋 定義每一單位的直徑範圍</summary>
        public Interval DiameterRange { get; set; }

        /// <summary>緋 定義每一單位的旋轉範圍</summary>
        public Interval RotationRange { get; set; }

        /// <summary>緋 定義每一單位的歪斜範圍</summary>
        public Interval SlantRange { get; set; }

        /// <summary>緋 定義每一單位的剪餘範圍</summary>
        public Interval ShearRange { get; set; }

        /// <summary>手柄[0 ~ 1] 定義東西, 用以決定整體高度</summary>
        public double[] TEle { get; set; }

        /// <summary>手柄[-1 ~ 1] 定義曲線外觀, 用以決定直徑</summary>
        public double[] TDia { get; set; }

        /// <summary>手柄[-6.28 ~ 6.28] 定義東西, 用以決定旋轉</summary>
        public double[] TRot { get; set; }

        /// <summary>手柄[-6.28 ~ 6.28] 定義曲線外觀, 用以決定歪斜</summary>
        public double[] TSla { get; set; }

        /// <summary>手柄[-2.00 ~ 2.00] 定義曲線外觀, 用以決定剪餘</summary>
        public double[] TShe { get; set; }

        /// <summary>值 定義淨分割數</summary>
        public int V { get; set; }

        /// <summary>值 定義表面曲度次數</summary>
        public int DegreeV { get; set; }

        /// <summary>指定一個截面為曲線產生基元</summary>
        public DM_Section Section { get; set; }

        /// <summary>指定一條導引線, 可自動產生基礎曲線 </summary>
        public Curve RailCurve { get; set; }

        /// <summary>值 定義圓環基礎曲線數</summary>
        public int OuterBtmCrvsCount { get; set; }

        /// <summary>
        /// Scale the outer floor rings ramp down to. BtmBrep spaces ring scales linearly from its
        /// custom factor (1 unless the regression changes it) down to customFactor minus (1 minus
        /// this value), so with the default 0.5 the last ring sits at 0.5.
        /// </summary>
        public double OuterBtmOffsetFactor { get; set; }

        /// <summary>距離 [0.00 ~ 1.00] 定義起收距離</summary>
        public double OuterBtmSink { get; set; }

        /// <summary>距離 [0.00 ~ 1.00] 定義臀孔收收距離</summary>
        public double OuterBtmCntLift { get; set; }

        /// <summary>比 [0.01 ~ 1.01] 定義圓環收收時的係數</summary>
        public double OuterBtmSlopeFactor { get; set; }

        /// <summary>
        /// Ring count for the inner floor. The inner builders replace it with OuterBtmCrvsCount
        /// when InnerBtmEle plus InnerBtmFilletDist is at most InnerWallThick.
        /// </summary>
        public int InnerBtmCrvsCount { get; set; }

        /// <summary>高度 [0.00 ~ 99.00] 定義內部厚緋高度</summary>
        public double InnerBtmEle { get; set; }

        /// <summary>
        /// Added to InnerBtmEle to give the height where the inner wall ends and the inner floor
        /// starts. When the floor is thicker than the wall, it is also the depth the inner floor
        /// rings sink below that height.
        /// </summary>
        public double InnerBtmFilletDist { get; set; }

        /// <summary>
        /// Inner counterpart of OuterBtmOffsetFactor. A value of exactly 0 makes InnerBrepOld and
        /// InnerBrepByScaleBC derive it from the bottom curve's size and the fillet distance, and
        /// they write the result back to this property.
        /// </summary>
        public double InnerBtmOffsetFactor { get; set; }

        /// <summary>距離 [0.01 ~ 1.00] 定義壁厚</summary>
        public double InnerWallThick { get; set; }

        /// <summary>比 [-0.20 ~ 0.20] 定義內部錐度比</summary>
        public double InnerWallTaper { get; set; }

        /// <summary>值 定義上外觀基礎曲線數</summary>
        public int RimCrvsCount { get; set; }

        /// <summary>
        /// Distance RimBrep moves the intermediate rim curves along world Z; with the default 0
        /// they sit on the top edges themselves.
        /// </summary>
        public double RimTopLift { get; set; }

        /// <summary>距離 [1e-6 ~ 60.00] 定義容許誤差</summary>
        public double Tolerance { get; set; }

        /// <summary>
        /// Writes one labelled line per property, with the handle arrays joined by commas and the
        /// other values shown through their own ToString.
        /// </summary>
        public override string ToString()
        {
            var s = new StringBuilder();
            s.AppendLine(string.Format("BasePlane: {0}; ", BasePlane));
            s.AppendLine(string.Format("ElevatonRange: {0}; ", ElevationRange));
            s.AppendLine(string.Format("DiameterRange: {0}; ", DiameterRange));
            s.AppendLine(string.Format("RotationRange: {0}; ", RotationRange));
            s.AppendLine(string.Format("SlantRange: {0}; ", SlantRange));
            s.AppendLine(string.Format("ShearRange: {0}; ", ShearRange));
            s.AppendLine("TEle: " + string.Join(", ", TEle) + "; ");
            s.AppendLine("TDia: " + string.Join(", ", TDia) + "; ");
            s.AppendLine("TRot: " + string.Join(", ", TRot) + "; ");
            s.AppendLine("TSla: " + string.Join(", ", TSla) + "; ");
            s.AppendLine("TShe: " + string.Join(", ", TShe) + "; ");
            s.AppendLine(string.Format("V: {0}; ", V));
            s.AppendLine(string.Format("Degree: {0}; ", DegreeV));
            s.AppendLine(string.Format("Section: {0}; ", Section));
            s.AppendLine(string.Format("RailCurve: {0}; ", RailCurve));
            s.AppendLine(string.Format("OuterBtmCrvsCount: {0}; ", OuterBtmCrvsCount));
            s.AppendLine(string.Format("OuterBtmOffsetFactor: {0}; ", OuterBtmOffsetFactor));
            s.AppendLine(string.Format("OuterBtmSlopeFactor: {0}; ", OuterBtmSlopeFactor));
            s.AppendLine(string.Format("OuterBtmSink: {0}; ", OuterBtmSink));
            s.AppendLine(string.Format("OuterBtmCntLift: {0}; ", OuterBtmCntLift));
            s.AppendLine(string.Format("InnerBtmCrvsCount: {0}; ", InnerBtmCrvsCount));
            s.AppendLine(string.Format("InnerBtmEle: {0}; ", InnerBtmEle));
            s.AppendLine(string.Format("InnerBtmFilletDist: {0}; ", InnerBtmFilletDist));
            s.AppendLine(string.Format("InnerBtmOffsetFactor: {0}; ", InnerBtmOffsetFactor));
            s.AppendLine(string.Format("InnerWallThick: {0}; ", InnerWallThick));
            s.AppendLine(string.Format("InnerWallTaper: {0}; ", InnerWallTaper));
            s.AppendLine(string.Format("RimCrvsCount: {0}; ", RimCrvsCount));
            s.AppendLine(string.Format("RimTopLift: {0}; ", RimTopLift));
            s.AppendLine(string.Format("Tolerance: {0}; ", Tolerance));

            return s.ToString();
        }

        /// <summary>
        /// Checks the plane's own validity and that the handle arrays exist; it does not compare
        /// array lengths, which ControlHoop, BasicBrep and ComputeCup check themselves, returning
        /// false on a mismatch.
        /// </summary>
        public bool IsValid { get {
                if (BasePlane == null) return false;
                if (!BasePlane.IsValid) return false;
                if (ElevationRange == null) return false;
                if (DiameterRange == null) return false;
                if (RotationRange == null) return false;
                if (SlantRange == null) return false;
                if (ShearRange == null) return false;
                if (TEle == null) return false;
                if (TDia == null) return false;
                if (TRot == null) return false;
                if (TSla == null) return false;
                if (TShe == null) return false;
                if (V == null) return false;
                if (DegreeV == null) return false;
                if (OuterBtmCrvsCount == null) return false;
                if (OuterBtmOffsetFactor == null) return false;
                if (OuterBtmSlopeFactor == null) return false;
                if (OuterBtmSink == null) return false;
                if (OuterBtmCntLift == null) return false;
                if (InnerBtmCrvsCount == null) return false;
                if (InnerBtmEle == null) return false;
                if (InnerBtmFilletDist == null) return false;
                if (InnerBtmOffsetFactor == null) return false;
                if (InnerWallThick == null) return false;
                if (InnerWallTaper == null) return false;
                else return true;
            } }
        /// <summary>
        /// Returns the same fixed message whichever check failed.
        /// </summary>
        public string IsValidWhyNot { get => "Ckeck count"; }
        public string TypeName { get => "DM_Cup"; }
        public string TypeDescription { get => "The parameters which present a DM_Cup."; }

        #endregion


        #region constructions

        /// <summary>
        /// Default cup: world XY base, elevation range 0 to 150, diameter range 60 to 83, nine
        /// handles per profile, no rotation, slant or shear, a 13-ring outer floor and a 5-ring
        /// inner floor.
        /// </summary>
        public DM_Cup()
        {
            BasePlane = Plane.WorldXY;

            ElevationRange = new Interval(0, 150);
            DiameterRange = new Interval(60, 83);
            RotationRange = new Interval(0, 0);
            SlantRange = new Interval(0, 0);
            ShearRange = new Interval(0, 0);

            // All five handle arrays have nine entries; the geometry methods refuse to build
            // unless every array has the same length as TEle.
            TEle = new double[9] { 0.00, 0.07, 0.15, 0.26, 0.41, 0.55, 0.74, 0.91, 1.00 };
            // Diameter handles are interpolated over half of DiameterRange, so with 60 to 83 the
            // radius range passed on is 30 to 41.5.
            TDia = new double[9] { 0.60, 0.76, 0.00, 0.00, 0.10, 0.40, 1.00, 1.00, 0.93 };
            TRot = new double[9] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
            TSla = new double[9] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
            TShe = new double[9] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };

            // V and DegreeV start at 0. V is handed to every DM_Interpolation as its count, and
            // DegreeV to every loft and periodic curve, so together they shape all the generated
            // geometry.
            V = 0;
            DegreeV = 0;
            // A null Section makes BasicBrep use plain circular sections, and a null RailCurve
            // stacks the sections along BasePlane's normal instead of placing them on a rail.
            Section = null;
            RailCurve = null;

            OuterBtmCrvsCount = 13;
            OuterBtmOffsetFactor = 0.5;
            // Zero sink with a nonzero lift still builds the stepped floor; BtmBrep takes its
            // flat-cap shortcut only when sink and lift are both zero.
            OuterBtmSink = 0;
            OuterBtmCntLift = 1.5;
            OuterBtmSlopeFactor = 0.5;

            InnerBtmCrvsCount = 5;
            InnerBtmEle = 7;
            InnerBtmFilletDist = 2;
            InnerBtmOffsetFactor = 0.8;
            InnerWallThick = 3;
            InnerWallTaper = 0;

            // A count of two gives RimBrep one lifted copy of each top edge between the outer and
            // inner edges.
            RimCrvsCount = 2;
            RimTopLift = 0;
            Tolerance = 1e-6;
        }

        /// <summary>
        /// Assigns every argument as given. Arrays, Section and RailCurve are stored by reference,
        /// so an instance built from another's values shares those objects, unlike Duplicate, which
        /// clones them.
        /// </summary>
        public DM_Cup(Plane basePlane,
            Interval elevationRange, Interval diameterRange, Interval rotationRange, Interval slantRange, Interval shearRange,
            double[] tEle, double[] tDia, double[] tRot, double[] tSla, double[] tShe,
            int v, int degreeV, DM_Section section, Curve railCurve,
            int outerBtmCrvsCount, double outerBtmOffsetFactor, double outerBtmSlopeFactor, double outerBtmSink, double outerBtmCntLift,
            int innerBtmCrvsCount, double innerBtmEle, double innerBtmFilletDist, double innerBtmOffsetFactor, 
            double innerWallThick, double innerWallTaper,
             int rimCrvsCount, double rimTopLift,
              double tolerance)
        {
            BasePlane = basePlane;
            ElevationRange = elevationRange;
            DiameterRange = diameterRange;
            RotationRange = rotationRange;
            SlantRange = slantRange;
            ShearRange = shearRange;
            TEle = tEle;
            TDia = tDia;
            TRot = tRot;
            TSla = tSla;
            TShe = tShe;
            V = v;
            DegreeV = degreeV;
            Section = section;
            RailCurve = railCurve;
            OuterBtmCrvsCount = outerBtmCrvsCount;
            OuterBtmOffsetFactor = outerBtmOffsetFactor;
            OuterBtmSlopeFactor = outerBtmSlopeFactor;
            OuterBtmSink = outerBtmSink;
            OuterBtmCntLift = outerBtmCntLift;
            InnerBtmCrvsCount = innerBtmCrvsCount;
            InnerBtmEle = innerBtmEle;
            InnerBtmFilletDist = innerBtmFilletDist;
            InnerBtmOffsetFactor = innerBtmOffsetFactor;
            InnerWallThick = innerWallThick;
            InnerWallTaper = innerWallTaper;
            RimCrvsCount = rimCrvsCount;
            RimTopLift = rimTopLift;
            Tolerance = tolerance;

        }

        #endregion


        #region methods

        /// <summary>
        /// Builds one circle per handle. Each handle's plane is lifted along the normal or placed
        /// on the rail, then rotated, slanted about its Y axis and sheared along its X axis. The
        /// radius comes from the half-diameter interpolation. Returns false with an empty list when
        /// the handle arrays differ in length.
        /// </summary>
        public bool ControlHoop(out List<Circle> controlHoops)

        {
            controlHoops = new List<Circle>();
            if (TEle.Length != TDia.Length) return false;
            if (TEle.Length != TRot.Length) return false;
            if (TEle.Length != TSla.Length) return false;
            if (TEle.Length != TShe.Length) return false;

            // Without a rail, heights are measured along BasePlane's normal, so tilting the base
            // plane tilts the whole stack.
            Vector3d up = BasePlane.Normal;
            // Each interpolation gets its range ends, V and its handle array. Only the Indicator
            // values are used here, indexed once per handle in the loops below.
            var interEle = new DM_Interpolation(ElevationRange.T0, ElevationRange.T1, V, TEle);
            var interDia = new DM_Interpolation(DiameterRange.T0 * 0.5, DiameterRange.T1 * 0.5, V, TDia);
            var interRot = new DM_Interpolation(RotationRange.T0, RotationRange.T1, V, TRot);
            var interSla = new DM_Interpolation(SlantRange.T0, SlantRange.T1, V, TSla);
            var interShe = new DM_Interpolation(ShearRange.T0, ShearRange.T1, V, TShe);
            var eleIndi = interEle.Indicator();
            var diaIndi = interDia.Indicator();
            var rotIndi = interRot.Indicator();
            var slaIndi = interSla.Indicator();
            var sheIndi = interShe.Indicator();

            controlHoops = new List<Circle>();
            if (RailCurve == null)
            {
                for (int i = 0; i < TEle.Length; i++)
                {
                    var offsetVector = up * eleIndi[i];
                    // Plane is a struct, so this is a copy, and the transforms below leave
                    // BasePlane untouched.
                    var offsetPlane = BasePlane;
                    offsetPlane.Origin += offsetVector;
                    // The order matters: rotate first, then slant about the already rotated Y
                    // axis, then shear along the resulting X axis. Swapping the steps changes
                    // which axes the later steps use.
                    offsetPlane.Transform(Transform.Rotation(rotIndi[i], offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Rotation(slaIndi[i], offsetPlane.YAxis, offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Translation(offsetPlane.XAxis * sheIndi[i]));
                    var circle = new Circle(offsetPlane, diaIndi[i]);
                    controlHoops.Add(circle);
                }
            }
            if (RailCurve != null)
            {
                // Resets the rail's domain to 0 to 1 so values from a 0 to 1 interpolation can
                // serve directly as curve parameters. This changes the RailCurve object itself,
                // which any instance built with the full constructor shares.
                RailCurve.Domain = new Interval(0, 1);
                // On a rail, ElevationRange plays no part: the elevation handles are
                // reinterpolated onto 0 to 1, and each value picks a frame perpendicular to the
                // rail.
                interEle = new DM_Interpolation(0, 1, V, TEle);
                eleIndi = interEle.Indicator();
                var planes = RailCurve.GetPerpendicularFrames(eleIndi);
                for (int i = 0; i < TEle.Length; i++)
                {
                    var offsetPlane = planes[i];
                    offsetPlane.Transform(Transform.Rotation(rotIndi[i], offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Rotation(slaIndi[i], offsetPlane.YAxis, offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Translation(offsetPlane.XAxis * sheIndi[i]));
                    var circle = new Circle(offsetPlane, diaIndi[i]);
                    controlHoops.Add(circle);
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the outer wall. It makes control hoops as ControlHoop does, then one plane per
        /// interpolated level and one section curve per plane. It ends with two lofts: basicBrep
        /// from the profile curves and circularBrep from plain circles on the same planes. The
        /// levels come from the Interpolate lists, while the hoops use the per-handle Indicator
        /// values.
        /// </summary>
        public bool BasicBrep(bool alignSeamToEast,
            out List<Circle> controlHoops, out List<double> eleList, out List<double> radList,
            out List<Plane> basicCrvPlanes, out List<Curve> basicCurves, out Brep basicBrep, 
            out List<Curve> circularCurves, out Brep circularBrep)
        {
            // Every output starts empty, so a false return on mismatched arrays still hands back
            // non-null values.
            controlHoops = new List<Circle>();
            radList = new List<double>();
            eleList = new List<double>();
            basicCrvPlanes = new List<Plane>();
            basicCurves = new List<Curve>();
            basicBrep = new Brep();
            circularCurves = new List<Curve>();
            circularBrep = new Brep();

            if (TEle.Length != TDia.Length) return false;
            if (TEle.Length != TRot.Length) return false;
            if (TEle.Length != TSla.Length) return false;
            if (TEle.Length != TShe.Length) return false;

            Vector3d up = BasePlane.Normal;
            var interEle = new DM_Interpolation(ElevationRange.T0, ElevationRange.T1, V, TEle);
            var interDia = new DM_Interpolation(DiameterRange.T0 * 0.5, DiameterRange.T1 * 0.5, V, TDia);
            var interRot = new DM_Interpolation(RotationRange.T0, RotationRange.T1, V, TRot);
            var interSla = new DM_Interpolation(SlantRange.T0, SlantRange.T1, V, TSla);
            var interShe = new DM_Interpolation(ShearRange.T0, ShearRange.T1, V, TShe);
            var eleIndi = interEle.Indicator();
            var diaIndi = interDia.Indicator();
            var rotIndi = interRot.Indicator();
            var slaIndi = interSla.Indicator();
            var sheIndi = interShe.Indicator();

            controlHoops = new List<Circle>();
            if (RailCurve == null)
            {
                for (int i = 0; i < TEle.Length; i++)
                {
                    var offsetVector = up * eleIndi[i];
                    var offsetPlane = BasePlane;
                    offsetPlane.Origin += offsetVector;
                    offsetPlane.Transform(Transform.Rotation(rotIndi[i], offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Rotation(slaIndi[i], offsetPlane.YAxis, offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Translation(offsetPlane.XAxis * sheIndi[i]));
                    var circle = new Circle(offsetPlane, diaIndi[i]);
                    controlHoops.Add(circle);
                }
            }
            if (RailCurve != null)
            {
                RailCurve.Domain = new Interval(0, 1);
                interEle = new DM_Interpolation(0, 1, V, TEle);
                eleIndi = interEle.Indicator();
                var planes = RailCurve.GetPerpendicularFrames(eleIndi);
                for (int i = 0; i < TEle.Length; i++)
                {
                    var offsetPlane = planes[i];
                    offsetPlane.Transform(Transform.Rotation(rotIndi[i], offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Rotation(slaIndi[i], offsetPlane.YAxis, offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Translation(offsetPlane.XAxis * sheIndi[i]));
                    var circle = new Circle(offsetPlane, diaIndi[i]);
                    controlHoops.Add(circle);

                }
            }

            // eleList comes from interEle, which the rail branch has replaced with the 0 to 1
            // interpolation, so in that case its values are rail parameters rather than heights.
            eleList = interEle.Interpolate();
            var rotList = interRot.Interpolate();
            var slaList = interSla.Interpolate();
            var sheList = interShe.Interpolate();
            basicCrvPlanes = new List<Plane>();
            if (RailCurve == null)
            {
                for (int i = 0; i < eleList.Count; i++)
                {
                    var offsetVector = up * eleList[i];
                    var offsetPlane = BasePlane;
                    offsetPlane.Origin += offsetVector;
                    // Each level is rotated about its own Z axis, slanted about its Y axis and
                    // sheared along its X axis, in that order.
                    offsetPlane.Transform(Transform.Rotation(rotList[i], offsetPlane.ZAxis, offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Rotation(slaList[i], offsetPlane.YAxis, offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Translation(offsetPlane.XAxis * sheList[i]));
                    basicCrvPlanes.Add(offsetPlane);
                }
            }
            if (RailCurve != null)
            {
                // Frames are taken at every eleList value; the domain reset above is what makes
                // these 0 to 1 parameters span the rail.
                var planes = RailCurve.GetPerpendicularFrames(eleList);
                for (int i = 0; i < eleList.Count; i++)
                {
                    var offsetPlane = planes[i];
                    offsetPlane.Transform(Transform.Rotation(rotList[i], offsetPlane.ZAxis, offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Rotation(slaList[i], offsetPlane.YAxis, offsetPlane.Origin));
                    offsetPlane.Transform(Transform.Translation(offsetPlane.XAxis * sheList[i]));
                    basicCrvPlanes.Add(offsetPlane);
                }
            }

            radList = interDia.Interpolate();
            basicCurves = new List<Curve>();
            // t holds one 0 to 1 fraction per level and is used only to choose where the Section
            // is sampled.
            var t = new DM_Interpolation(0, 1, V, TEle).Interpolate();
            for (int i = 0; i < eleList.Count; i++)
            {
                var rad = radList[i];
                // A circle with a zero or negative radius is invalid, so the radius is raised to
                // 0.01; a level interpolating to a radius of -2 becomes a 0.01 circle.
                if (rad <= 0) rad = 0.01;
                var circle = new Circle(basicCrvPlanes[i], rad);

                // The periodic circle curve goes into circularCurves even when a Section replaces
                // it in basicCurves, so both lists keep one entry per level.
                var curve = new DM_Curve().PeriodicCurveByCircle(circle, DegreeV);
                circularCurves.Add(curve);
                if (Section == null) basicCurves.Add(curve);
                if (Section != null)
                {
                    Plane plane; Curve crv;
                    // With a Section, its curve at fraction t[i] is moved from its own plane to
                    // the level plane, scaled in that plane's X and Y by rad over Section.Radius,
                    // and projected flat onto the plane. A radius of 30 against a section radius
                    // of 40 gives a factor of 0.75.
                    new DM_Section().GetIntersectionCurve(Section, t[i], out plane, out crv);
                    crv.Transform(Transform.PlaneToPlane(plane, basicCrvPlanes[i]));
                    crv.Transform(Transform.Scale(basicCrvPlanes[i], rad / Section.Radius, rad / Section.Radius, 1));
                    crv.Transform(Transform.PlanarProjection(basicCrvPlanes[i]));
                    // Clockwise curves are reversed so every section runs the same way round its
                    // plane before lofting.
                    if (crv.ClosedCurveOrientation(basicCrvPlanes[i]) == CurveOrientation.Clockwise) crv.Reverse();
                    basicCurves.Add(crv);
                }
            }

            // Both lists are realigned against the same level plane, so each profile curve and its
            // circle get the same seam treatment.
            if (alignSeamToEast)
            {
                for (int i = 0; i < basicCurves.Count; i++)
                {
                    new DM_Curve().MoveSeamToXAxis(basicCurves[i], basicCrvPlanes[i]);
                    new DM_Curve().MoveSeamToXAxis(circularCurves[i], basicCrvPlanes[i]);
                }
            }
            basicBrep = DM_Brep.Loft(basicCurves, DegreeV);
            circularBrep = DM_Brep.Loft(circularCurves, DegreeV);
            return true;
        }

        /// <summary>
        /// Builds the outer floor below the base curve. Scaled, lowered and partly lifted copies of
        /// that curve are lofted into a stepped surface, and a planar cap covers the innermost
        /// ring. The wall brep is sampled just above the base to see how it flares, which can
        /// change the scale of the first ring. InnerBrepByScaleBB reuses this method on a
        /// separately configured instance for the inner floor.
        /// </summary>
        public bool BtmBrep(Plane outerBtmBaseCrvPlane, Curve outerBtmBaseCurve, Brep basicBrep,
            out List<Curve> outerBtmCurves, out Brep outerBtmNoCenter, out Brep outerBtmCenter, out Brep outerBtmBrep)
        {

            outerBtmCurves = new List<Curve>();
            outerBtmNoCenter = new Brep();
            outerBtmCenter = new Brep();
            outerBtmBrep = new Brep();
            Vector3d zaxis = outerBtmBaseCrvPlane.Normal;
            Curve baseCrv = outerBtmBaseCurve;
            // A non-planar base curve is projected onto the base plane along its normal, so the
            // cap and the bounding box work on a flat curve.
            if (!outerBtmBaseCurve.IsPlanar())
                baseCrv = new DM_Curve().ProjectionCurveToPlane(outerBtmBaseCurve, outerBtmBaseCrvPlane, zaxis);


            // With no sink and no lift the floor is just the flat cap with its normal reversed.
            // NoCenter is null in this case, so callers must check it before use.
            if (OuterBtmSink == 0 && OuterBtmCntLift == 0)
            {
                outerBtmBrep = Brep.CreatePlanarBreps(baseCrv, Tolerance)[0];
                outerBtmBrep.Flip();

                outerBtmNoCenter = null;
                outerBtmCenter = outerBtmBrep;
                outerBtmCurves = new List<Curve> { baseCrv };
                return true;
            }

            var radList = new List<double>();
            var heightList = new List<double>();
            var boundingDist = new List<double>();

            var bb = baseCrv.GetBoundingBox(outerBtmBaseCrvPlane);
            // btmRadius is half of what GetBoundingBoxSize returns for axis 0 of the base curve's
            // box, measured in the base plane.
            var btmRadius = new DM_Brep().GetBoundingBoxSize(bb, 0, Tolerance) * 0.5;
            radList.Add(btmRadius);
            heightList.Add(outerBtmBaseCrvPlane.OriginZ);

            // The loop runs exactly once. It cuts the wall brep with a plane 0.1 units above the
            // base along the normal, so radList and heightList each end with two entries: the base
            // and this sample.
            var dist = 0.100;
            for (int i = 0; i < 1; i++)
            {
                var plane = outerBtmBaseCrvPlane;
                var vec = zaxis * (i + 1) * dist;

                plane.Transform(Transform.Translation(vec));
                // Heights are stored as the world Z of each plane's origin.
                heightList.Add(plane.OriginZ);

                bool flag; Curve[] curves; Point3d[] intxPnts;
                flag = Intersection.BrepPlane(basicBrep, plane, Tolerance, out curves, out intxPnts);

                // If the cut finds nothing, the radius is measured from the original base curve
                // again. When the cut yields several pieces, only the first joined curve is used.
                Curve curve = outerBtmBaseCurve;
                if ((flag) && (curves.Length != 0))
                    curve = Curve.JoinCurves(curves, Tolerance, true)[0];

                var newBb = curve.GetBoundingBox(plane);
                var radius = new DM_Brep().GetBoundingBoxSize(newBb, 0, Tolerance) * 0.5;
                radList.Add(radius);
            }
            // sinkDomain runs from btmRadius minus twice OuterBtmSink up to btmRadius. With a
            // radius of 40 and a sink of 1 it is 38 to 40, and it is passed to the regression
            // together with the target height.
            var sinkDomain = new Interval(btmRadius - OuterBtmSink * 2, btmRadius + 0);
            var customFactor = 1.0;
            // The custom factor leaves 1 only when the wall radius changes by more than Tolerance
            // over the 0.1 sample and the degree is above 1. The regression then gets both samples
            // and the height OuterBtmSink below the base. Its result divided by btmRadius becomes
            // the scale of the outermost ring.
            if (Math.Abs(radList[radList.Count - 1] - radList[radList.Count - 2]) > Tolerance && DegreeV > 1)
            {
                var lifterRadius = new DM_Math().PolynomialRegression(radList, heightList,
                    outerBtmBaseCrvPlane.OriginZ - OuterBtmSink, sinkDomain, 100000, Tolerance);

                customFactor = lifterRadius / btmRadius;
            };
            var offsetFactorList = new List<double>();
            // Ring scales fall linearly from customFactor. With 13 rings, a factor of 0.5 and
            // customFactor 1 they run 1, 0.958, 0.917 and so on down to 0.5. A single ring uses
            // OuterBtmOffsetFactor directly, and a count of zero leaves the list empty.
            for (double j = 0.0; j < OuterBtmCrvsCount; j++)
            {
                double offsetFactor = OuterBtmOffsetFactor;
                if (OuterBtmCrvsCount > 1)
                    offsetFactor = customFactor - (1 - OuterBtmOffsetFactor) * j / Convert.ToDouble(OuterBtmCrvsCount - 1);

                offsetFactorList.Add(offsetFactor);
            }

            var offsetList = new List<double>();
            // Rings whose fraction j over count is below OuterBtmSlopeFactor sit OuterBtmSink
            // below the base, and the rest are raised by OuterBtmCntLift. With 13 rings and a
            // slope of 0.5, rings j 0 to 6 stay down, while j 7 to 12 (fraction 0.538 and up) are
            // lifted and form the raised center.
            for (double j = 0.0; j < OuterBtmCrvsCount; j++)
            {
                double rat = j / Convert.ToDouble(OuterBtmCrvsCount);
                var rat1 = OuterBtmSlopeFactor;
                double offset;
                if (rat < rat1)
                    offset = -1 * OuterBtmSink;
                else
                    offset = -1 * OuterBtmSink + OuterBtmCntLift;
                offsetList.Add(offset);
            }

            outerBtmCurves = new List<Curve>();
            for (int i = 0; i < OuterBtmCrvsCount; i++)
            {
                // Each ring is a copy of the projected base curve, scaled about the base plane in
                // X and Y only, then moved along the normal by its offset.
                var outerBtmCurve = baseCrv.DuplicateCurve(); ;
                outerBtmCurve.Transform(Transform.Scale(outerBtmBaseCrvPlane, offsetFactorList[i], offsetFactorList[i], 1));
                outerBtmCurve.Transform(Transform.Translation(zaxis * offsetList[i]));
                // Inserting at the front puts the innermost ring first and the outermost last, so
                // the loft runs from the center outward.
                outerBtmCurves.Insert(0, outerBtmCurve);
            }

            // The original base curve ends the list; ComputeCup passes the wall's first section
            // here, so the floor loft shares that edge with the wall.
            outerBtmCurves.Add(outerBtmBaseCurve);
            // With zero sink the outermost ring lies at the base curve's height, two from the end
            // after the append, and it is removed so the loft does not pass through two sections
            // in one plane.
            if (OuterBtmSink == 0) outerBtmCurves.RemoveAt(outerBtmCurves.Count - 2);

            outerBtmBrep = DM_Brep.Loft(outerBtmCurves, DegreeV);
            // The copy is taken before the cap is joined, so it holds the ring surface alone.
            outerBtmNoCenter = outerBtmBrep.DuplicateBrep();

            // The cap is added only when the innermost ring is closed and planar; otherwise
            // outerBtmCenter stays an empty Brep and outerBtmBrep is the ring loft alone.
            if (outerBtmCurves[0].IsClosed && outerBtmCurves[0].IsPlanar())
            {
                outerBtmCenter = Brep.CreatePlanarBreps(outerBtmCurves[0], Tolerance)[0];
                outerBtmBrep.Join(outerBtmCenter, Tolerance, true);
                outerBtmBrep.JoinNakedEdges(Tolerance);
            }

            return true;
        }

        /// <summary>
        /// Inner-cavity builder that ComputeCup does not call. It keeps the outer sections above
        /// the floor height, shrinks them by the wall thickness with a taper and lofts them. It
        /// then builds stepped floor rings and joins a floor cap and a top cap into a closed
        /// volume. It writes InnerBtmFilletDist, InnerBtmOffsetFactor and InnerBtmCrvsCount back to
        /// the instance.
        /// </summary>
        public bool InnerBrepOld(List<Plane> basicCrvPlanes, List<Curve> basicCurves, Brep basicBrep,
            out List<Curve> innerCurves, out Brep innerBrep,
            out List<Curve> innerBtmCurves, out Brep innerBtmNoCenter, out Brep innerBtmBrep,
            out Brep innerBrepNoCap, out Brep volBrep)
        {
            innerCurves = null;
            innerBrep = null;
            innerBtmCurves = null;
            innerBtmNoCenter = null;
            innerBtmBrep = null;
            innerBrepNoCap = null;
            volBrep = null;

            Vector3d zaxis = basicCrvPlanes[0].Normal;
            var baseFilletPlaneDist = InnerBtmEle + InnerBtmFilletDist;

            // When the floor height falls inside the wall thickness, the fillet distance is raised
            // to InnerWallThick; for InnerBtmEle 0, a fillet of 2 and a thickness of 3, the height
            // 2 becomes 3.
            if (baseFilletPlaneDist > 0 && baseFilletPlaneDist <= InnerWallThick)
                InnerBtmFilletDist = InnerWallThick;

            baseFilletPlaneDist = InnerBtmEle + InnerBtmFilletDist;

            var baseFilletPlane = basicCrvPlanes[0];
            baseFilletPlane.Origin += zaxis * baseFilletPlaneDist;
            bool flag; Curve[] curves; Point3d[] intxPnts;
            // Cutting the outer wall at this height gives the target outline. Only the first piece
            // is used, and the first outer section stands in when the cut finds nothing.
            flag = Intersection.BrepPlane(basicBrep, baseFilletPlane, Tolerance, out curves, out intxPnts);

            Curve campCurve = basicCurves[0];
            if ((flag) && (curves.Length != 0))
                campCurve = curves[0];

            // A section is kept for the cavity only if it lies at least Tolerance beyond the floor
            // height, measured as straight distance between plane origins.
            var minFilletPlaneDist = baseFilletPlaneDist + Tolerance;

            var innerPlanes = new List<Plane>();
            innerCurves = new List<Curve>();
            for (int i = 0; i < basicCurves.Count; i++)
            {
                var basePnt = basicCrvPlanes[i].Origin;
                if (basePnt.DistanceTo(basicCrvPlanes[0].Origin) >= minFilletPlaneDist)
                {
                    var plane = basicCrvPlanes[i];
                    innerPlanes.Add(plane);
                    var curve = basicCurves[i].DuplicateCurve();
                    innerCurves.Add(curve);
                }
            }

            // The lowest kept section is scaled separately in X and Y to the cut outline's box
            // sizes and moved onto the floor plane, so the cavity starts at the wall's
            // cross-section there.
            var cutterCurve = innerCurves[0].DuplicateCurve();
            var cutterPlane = innerPlanes[0];
            var campCBb = campCurve.GetBoundingBox(baseFilletPlane);
            var xcampLe = new DM_Brep().GetBoundingBoxSize(campCBb, 0, Tolerance);
            var ycampLe = new DM_Brep().GetBoundingBoxSize(campCBb, 1, Tolerance);
            var cutCBb = cutterCurve.GetBoundingBox(cutterPlane);
            var xcutLe = new DM_Brep().GetBoundingBoxSize(cutCBb, 0, Tolerance);
            var ycutLe = new DM_Brep().GetBoundingBoxSize(cutCBb, 1, Tolerance);
            var xscaleFactor = xcampLe / xcutLe;
            var yscaleFactor = ycampLe / ycutLe;
            cutterCurve.Transform(Transform.Scale(cutterPlane, xscaleFactor, yscaleFactor, 1));
            cutterCurve.Transform(Transform.PlaneToPlane(cutterPlane, baseFilletPlane));
            // If the lowest kept section is within 3 units of world Z of the floor plane it is
            // dropped, since the fitted copy takes its place; otherwise the copy is added below
            // it.
            if (Math.Abs(cutterPlane.OriginZ - baseFilletPlane.OriginZ) < 3)
            {
                innerPlanes.RemoveAt(0);
                innerCurves.RemoveAt(0);
            }
            innerPlanes.Insert(0, baseFilletPlane);
            innerCurves.Insert(0, cutterCurve);

            //ChangedInnerThick
            var bc = new Box(basicBrep.GetBoundingBox(BasePlane));
            // Wall thickness becomes a ratio of the outer box, rounded to three decimals; a width
            // of 83 and a thickness of 3 give (83 - 6) / 83, about 0.928.
            var horizontalRatio = (Math.Round(bc.X.Length, 3) - 2 * InnerWallThick) / Math.Round(bc.X.Length, 3);
            var verticalRatio = (Math.Round(bc.Y.Length, 3) - 2 * InnerWallThick) / Math.Round(bc.Y.Length, 3);

            var xRatioList = new List<double>();
            // Each ratio is inserted at the front, so the bottom curve gets the most taper and the
            // top curve none. With 5 curves and a taper of 0.01, the bottom ratio is the base
            // ratio plus 0.04.
            for (double i = 0; i < innerCurves.Count; i++)
            {
                double ratio = horizontalRatio + InnerWallTaper * i;
                xRatioList.Insert(0, ratio);
            }
            var yRatioList = new List<double>();
            for (double i = 0; i < innerCurves.Count; i++)
            {
                double ratio = verticalRatio + InnerWallTaper * i;
                yRatioList.Insert(0, ratio);
            }

            for (int i = 0; i < innerCurves.Count; i++) innerCurves[i].Transform(Transform.Scale(innerPlanes[i], xRatioList[i], yRatioList[i], 1));
            // The loft method follows the curve degree and DegreeV. Degree 1 curves use a loose
            // loft when DegreeV is 2 or more and a straight loft otherwise, each transposed and
            // split at kinks. Smooth curves with DegreeV 2 or more use DM_Brep.Loft.
            if (innerCurves[0].Degree <= 1 && DegreeV >= 2)
            {
                innerBrep = Brep.CreateFromLoft(innerCurves, Point3d.Unset, Point3d.Unset, LoftType.Loose, false)[0];
                innerBrep.Faces[0].Transpose(true);
                innerBrep.Faces.SplitKinkyFaces(Tolerance, true);
            }
            if (innerCurves[0].Degree <= 1 && DegreeV <= 1)
            {
                innerBrep = Brep.CreateFromLoft(innerCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, false)[0];
                innerBrep.Faces[0].Transpose(true);
                innerBrep.Faces.SplitKinkyFaces(Tolerance, true);
            }
            if (innerCurves[0].Degree >= 2 && DegreeV >= 2) innerBrep = DM_Brep.Loft(innerCurves, DegreeV);

            Curve btmCrv = innerCurves[0];
            if (!innerCurves[0].IsPlanar()) btmCrv = new DM_Curve().ProjectionCurveToPlane(innerCurves[0], innerPlanes[0], zaxis);
            var innerBtmCrv = btmCrv.DuplicateCurve();

            var innerBtmPln = innerPlanes[0];

            // Floor rings sink by the fillet distance, or by OuterBtmSink when the floor height is
            // within the wall thickness, so the inner floor follows the outer one.
            var offsetTotalDist = InnerBtmFilletDist;
            if (baseFilletPlaneDist <= InnerWallThick)
            {
                offsetTotalDist = OuterBtmSink;
            }

            var customFactor = 1.0;
            // A zero offset factor is derived from the mean of the first curve's box sizes; a mean
            // of 70 and a fillet of 3 give (70 - 6) / 70, about 0.914. The result is stored on the
            // instance, so a later call no longer sees zero.
            if (InnerBtmOffsetFactor == 0)
            {
                var cutCBb1 = innerCurves[0].GetBoundingBox(innerPlanes[0]);
                var boxC = new Box(cutCBb1);

                var xLe = boxC.X.Length;
                var yLe = boxC.Y.Length;
                var averR = (xLe + yLe) * 0.5;

                InnerBtmOffsetFactor = (averR - 2 * InnerBtmFilletDist) / averR;
            }

            // In the thin-floor case the ring count and factor are copied from the outer floor.
            // customFactor is never changed in this method, so the factor is copied as it is.
            if (baseFilletPlaneDist <= InnerWallThick)
            {
                InnerBtmCrvsCount = OuterBtmCrvsCount;
                InnerBtmOffsetFactor = OuterBtmOffsetFactor * customFactor;
            }

            var offsetFactorList = new List<double>();
            for (double j = 0.0; j < InnerBtmCrvsCount; j++)
            {
                double offsetFactor = InnerBtmOffsetFactor;
                if (InnerBtmCrvsCount > 1)
                    offsetFactor = customFactor - j * (1 - InnerBtmOffsetFactor) / Convert.ToDouble(InnerBtmCrvsCount - 1);
                offsetFactorList.Add(offsetFactor);
            }

            // The default slope of 1 keeps every ring down, since each fraction j over count is
            // below 1, and no lift is added. The outer floor's halved slope and its lift apply
            // only when the floor height is within wall thickness plus fillet.
            var SlopeFactorP = 1.0;
            var CntLift = 0.0;
            if (baseFilletPlaneDist <= InnerWallThick + InnerBtmFilletDist)
            {
                SlopeFactorP = OuterBtmSlopeFactor * 0.5;
                CntLift = OuterBtmCntLift * customFactor;
            }

            var offsetList = new List<double>();
            for (double j = 0.0; j < InnerBtmCrvsCount; j++)
            {
                double rat = j / Convert.ToDouble(InnerBtmCrvsCount);
                double offset;
                if (rat < SlopeFactorP)
                    offset = -1 * offsetTotalDist;
                else
                    offset = -1 * offsetTotalDist + CntLift;
                offsetList.Add(offset);
            }

            innerBtmCurves = new List<Curve>();
            for (int i = 0; i < InnerBtmCrvsCount; i++)
            {
                var innerBtmcurve = innerBtmCrv.DuplicateCurve(); ;
                innerBtmcurve.Transform(Transform.Scale(innerBtmPln, offsetFactorList[i], offsetFactorList[i], 1));
                innerBtmcurve.Transform(Transform.Translation(zaxis * offsetList[i]));
                innerBtmCurves.Insert(0, innerBtmcurve);
            }

            innerBtmCurves.Add(innerCurves[0]);
            // With zero sink the last ring duplicates the first inner curve appended just above,
            // so that ring is dropped.
            if (offsetTotalDist == 0) innerBtmCurves.RemoveAt(innerBtmCurves.Count - 2);


            //CreatBrep
            if (innerCurves[0].Degree <= 1 && DegreeV >= 2)
            {
                // The degree 1 branches drop one more curve next to the appended first inner curve
                // before lofting.
                innerBtmCurves.RemoveAt(innerBtmCurves.Count - 2);
                innerBtmBrep = Brep.CreateFromLoft(innerBtmCurves, Point3d.Unset, Point3d.Unset, LoftType.Loose, false)[0];
                innerBtmBrep.Faces[0].Transpose(true);
                innerBtmBrep.Faces.SplitKinkyFaces(Tolerance, true);
            }
            if (innerCurves[0].Degree <= 1 && DegreeV <= 1)
            {
                innerBtmCurves.RemoveAt(innerBtmCurves.Count - 2);
                innerBtmBrep = Brep.CreateFromLoft(innerBtmCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, false)[0];
                innerBtmBrep.Faces[0].Transpose(true);
                innerBtmBrep.Faces.SplitKinkyFaces(Tolerance, true);
            }
            if (innerCurves[0].Degree >= 2 && DegreeV >= 2) innerBtmBrep = innerBtmBrep = DM_Brep.Loft(innerBtmCurves, DegreeV);

            // Copied before the cap is joined, as in BtmBrep.
            innerBtmNoCenter = innerBtmBrep.DuplicateBrep();
            if (innerBtmCurves[0].IsPlanar())
            {
                var cap = Brep.CreatePlanarBreps(innerBtmCurves[0], Tolerance)[0];
                innerBtmBrep.Join(cap, Tolerance, true);
            }

            // The cavity wall and floor are joined into the open shell, and a planar cap over the
            // last inner curve then closes it into volBrep.
            innerBrepNoCap = innerBrep.DuplicateBrep();
            innerBrepNoCap.Join(innerBtmBrep, Tolerance, true);

            volBrep = innerBrepNoCap.DuplicateBrep();
            var top = Brep.CreatePlanarBreps(innerCurves[innerCurves.Count - 1], Tolerance)[0];
            volBrep.Join(top, Tolerance, true);

            return true;
        }

        /// <summary>
        /// Builds the cavity by scaling the outer sections. It finds the floor height and starts
        /// the cavity with a copy of the lowest section above it, fitted to the wall's cut there.
        /// It scales all sections uniformly by the wall thickness ratio, lofts the floor rings and
        /// the sections as one surface, and caps it. It writes InnerBtmOffsetFactor and
        /// InnerBtmCrvsCount back to the instance.
        /// </summary>
        public bool InnerBrepByScaleBC(List<Plane> basicCrvPlanes, List<Curve> basicCurves, Brep basicBrep,
            out List<Curve> innerBasicCurves, out Brep innerBasicBrep, out Brep innerBrepNoCap, out Brep volBrep)
        {
            innerBasicCurves = new List<Curve>();
            innerBasicBrep = new Brep();
            innerBrepNoCap = new Brep();
            volBrep = new Brep();

            Vector3d zaxis = basicCrvPlanes[0].Normal;
            //GetInnerThickLength
            double baseFilletPlaneDist = 0;
            baseFilletPlaneDist = InnerBtmEle + InnerBtmFilletDist;
            var basePlaneId = 0;
            // Picks the first section whose origin is at least the floor height from the first
            // origin. If none is, or the height is 0 or less, index 0 is used.
            for(int  i =0; i <basicCrvPlanes.Count;i++)
            {
                var basePnt = basicCrvPlanes[i].Origin;
                var dist = basePnt.DistanceTo(basicCrvPlanes[0].Origin);
                if(dist>=baseFilletPlaneDist)
                {
                    basePlaneId = i;
                    break;
                }
            }


            //Find Intx Cut Crv
            var baseFilletPlane = basicCrvPlanes[basePlaneId];
            // The chosen plane is moved back along the base normal by its overshoot and keeps its
            // orientation. For sections stacked straight up at 0, 5 and 10 with a floor height of
            // 9, the plane at 10 moves down 1 to 9.
            baseFilletPlane.Origin += -zaxis * ( basicCrvPlanes[basePlaneId].Origin.DistanceTo(basicCrvPlanes[0].Origin) - baseFilletPlaneDist);

            bool flag; Curve[] curves; Point3d[] intxPnts;
            flag = Intersection.BrepPlane(basicBrep, baseFilletPlane, Tolerance, out curves, out intxPnts);

            Curve campCurve = basicCurves[0];
            if ((flag) && (curves.Length != 0))
                campCurve = curves[0];

            //List For Scale Value
            var innerPlanes = new List<Plane>();
            innerBasicCurves = new List<Curve>();
            for (int i = 0; i < basicCurves.Count; i++)
            {
                var basePnt = basicCrvPlanes[i].Origin;
                // There is no Tolerance margin here, so a section exactly at the floor height is
                // kept.
                if (basePnt.DistanceTo(basicCrvPlanes[0].Origin) >= baseFilletPlaneDist)
                {
                    var plane = basicCrvPlanes[i];
                    innerPlanes.Add(plane);
                    var curve = basicCurves[i].DuplicateCurve();
                    innerBasicCurves.Add(curve);
                }
            }

            var cutterCurve = innerBasicCurves[0].DuplicateCurve();
            var cutterPlane = innerPlanes[0];

            var campCBb = campCurve.GetBoundingBox(baseFilletPlane);
            var boxsC = new Box(campCBb);
            var xcampLe = boxsC.X.Length;

            var cutCBb1 = cutterCurve.GetBoundingBox(cutterPlane);
            var boxC = new Box(cutCBb1);
            var xcutLe = boxC.X.Length;

            // One factor from the box X lengths scales both directions, matching the cut outline's
            // width while the section keeps its proportions; a cut 70 wide against a section 80
            // wide gives 0.875.
            var scaleFactor = xcampLe / xcutLe;

            //scale
            cutterCurve.Transform(Transform.Scale(cutterPlane, scaleFactor, scaleFactor, 1));
            cutterCurve.Transform(Transform.PlaneToPlane(cutterPlane, baseFilletPlane));

            // As in InnerBrepOld, a kept section within 3 units of world Z of the floor plane is
            // replaced by the fitted copy.
            if (Math.Abs(cutterPlane.OriginZ - baseFilletPlane.OriginZ) < 3)
            {
                innerPlanes.RemoveAt(0);
                innerBasicCurves.RemoveAt(0);
            }
            innerPlanes.Insert(0, baseFilletPlane);
            innerBasicCurves.Insert(0, cutterCurve);

            //ChangedInnerThick
            var bc = new Box(basicBrep.GetBoundingBox(BasePlane));
            // Only the unrounded X ratio is computed and applied to both X and Y. It is inserted
            // front-first, so the bottom curve carries the most taper.
            var horizontalRatio = (bc.X.Length - 2 * InnerWallThick) / bc.X.Length;

            var xRatioList = new List<double>();
            for (double i = 0; i < innerBasicCurves.Count; i++)
            {
                double ratio = horizontalRatio + InnerWallTaper * i;
                xRatioList.Insert(0, ratio);
            }

            for (int i = 0; i < innerBasicCurves.Count; i++)
                innerBasicCurves[i].Transform(Transform.Scale(innerPlanes[i], xRatioList[i], xRatioList[i], 1));

            // innerBasicBrep lofts the wall sections alone; below, the floor rings and the
            // sections are lofted together into innerBrepNoCap.
            innerBasicBrep = DM_Brep.Loft(innerBasicCurves, DegreeV);


            //Innerbtm
            Curve btmCrv = innerBasicCurves[0];
            if (!innerBasicCurves[0].IsPlanar()) btmCrv = new DM_Curve().ProjectionCurveToPlane(innerBasicCurves[0], innerPlanes[0], zaxis);
            var innerBtmCrv = btmCrv.DuplicateCurve();

            var innerBtmPln = innerPlanes[0];

            var offsetTotalDist = InnerBtmFilletDist;
            if (baseFilletPlaneDist <= InnerWallThick)
            {
                offsetTotalDist = OuterBtmSink;
            }

            var customFactor = 1.0;
            if (InnerBtmOffsetFactor == 0)
            {
                var btmCBb = innerBasicCurves[0].GetBoundingBox(innerPlanes[0]);
                var boxx = new Box(btmCBb);

                var xLe = boxx.X.Length;
                var yLe = boxx.Y.Length;
                var averR = (xLe + yLe) * 0.5;

                InnerBtmOffsetFactor = (averR - 2 * InnerBtmFilletDist) / averR;
            }

            if (baseFilletPlaneDist <= InnerWallThick)
            {
                InnerBtmCrvsCount = OuterBtmCrvsCount;
                InnerBtmOffsetFactor = OuterBtmOffsetFactor * customFactor;
            }

            var offsetFactorList = new List<double>();
            for (double j = 0.0; j < InnerBtmCrvsCount; j++)
            {
                double offsetFactor = InnerBtmOffsetFactor;
                if (InnerBtmCrvsCount > 1)
                    offsetFactor = customFactor - j * (1 - InnerBtmOffsetFactor) / Convert.ToDouble(InnerBtmCrvsCount - 1);
                offsetFactorList.Add(offsetFactor);
            }

            var SlopeFactorP = 1.0;
            var CntLift = 0.0;
            // Only in the thin-floor case does the slope become 0.6 times the outer one with the
            // outer lift; otherwise every ring sits at the sink depth.
            if (baseFilletPlaneDist <= InnerWallThick)
            {
                SlopeFactorP = OuterBtmSlopeFactor * 0.6;
                CntLift = OuterBtmCntLift * customFactor;
            }


            var offsetList = new List<double>();
            for (double j = 0.0; j < InnerBtmCrvsCount; j++)
            {
                double rat = j / Convert.ToDouble(InnerBtmCrvsCount);
                double offset;
                if (rat < SlopeFactorP)
                    offset = -1 * offsetTotalDist;
                else
                    offset = -1 * offsetTotalDist + CntLift;
                offsetList.Add(offset);
            }

            var innerBtmCurves = new List<Curve>();
            for (int i = 0; i < InnerBtmCrvsCount; i++)
            {
                var innerBtmcurve = innerBtmCrv.DuplicateCurve(); ;
                innerBtmcurve.Transform(Transform.Scale(innerBtmPln, offsetFactorList[i], offsetFactorList[i], 1));
                innerBtmcurve.Transform(Transform.Translation(zaxis * offsetList[i]));
                innerBtmCurves.Insert(0, innerBtmcurve);
            }

            // The floor rings come first, innermost ring leading, followed by the wall sections,
            // so a single loft runs from the floor center up to the top.
            var innerBrepCurves = new List<Curve>(innerBasicCurves);
            innerBrepCurves.InsertRange(0, innerBtmCurves);
            innerBrepNoCap = DM_Brep.Loft(innerBrepCurves, DegreeV);



            //CreatBrep
            if (innerBtmCurves[0].IsClosed && innerBtmCurves[0].IsPlanar())
            {
                var cap = Brep.CreatePlanarBreps(innerBtmCurves[0], Tolerance)[0];
                innerBrepNoCap.Join(cap, Tolerance, true);
                innerBrepNoCap.JoinNakedEdges(Tolerance);
            }

            // Capping the planar openings, including the top, gives the closed cavity volume.
            volBrep = innerBrepNoCap.CapPlanarHoles(Tolerance);

            return true;
        }

        /// <summary>
        /// Builds the cavity from the whole outer brep rather than its sections. The brep is scaled
        /// about topPlane by the wall thickness ratios, optionally tapered, and cut at the floor
        /// height. Its lower loop goes to BtmBrep on a separately configured instance to make the
        /// floor. innerBasicCurves ends up holding just the floor loop and the top loop.
        /// </summary>
        public bool InnerBrepByScaleBB(Plane basePlane, Plane topPlane, Brep basicBrep,
            out List<Curve> innerBasicCurves, out Brep innerBasicBrep, out Brep innerBrepNoCap, out Brep volBrep)
        {
            innerBasicCurves = new List<Curve>();
            innerBasicBrep = new Brep();
            innerBrepNoCap = new Brep();
            volBrep = new Brep();

            //Find BB Scale Value
            var brep = basicBrep.DuplicateBrep();
            // The box is world-aligned; a width of 83 and a thickness of 3 give an X scale of 77 /
            // 83, about 0.928, and Y is computed separately.
            var cutterBBox = basicBrep.GetBoundingBox(true);
            var box = new Box(cutterBBox);
            var scaleX = (box.X.Length - InnerWallThick * 2) / box.X.Length;
            var scaleY = (box.Y.Length - InnerWallThick * 2) / box.Y.Length;
            // Scaling about topPlane with a Z factor of 1 leaves heights unchanged.
            brep.Transform(Transform.Scale(topPlane, scaleX, scaleY, 1));

            if (InnerWallTaper != 0)
            {
                var innerWallTaperAxis = new Line(topPlane.Origin, basePlane.Origin);
                // The taper factor is 1 plus 20 times InnerWallTaper, applied along the axis from
                // top to base; a taper of 0.01 gives 1.2.
                brep = (Brep)new DM_Brep().Taper(brep, innerWallTaperAxis, 1, 1 + (InnerWallTaper * 20), false, false, false);
            }

            // Inward-oriented solids are flipped so the brep's normals point outward before
            // splitting.
            if (brep.SolidOrientation == BrepSolidOrientation.Inward)
                brep.Flip();

            //Split CreatEdge
            var dis = InnerBtmEle + InnerBtmFilletDist;
            var fPlane = basePlane;
            fPlane.Transform(Transform.Translation(fPlane.Normal * dis));

            // The flat cutter is twice the box size, so it spans the scaled brep at the floor
            // height.
            var cutter = new DM_Brep().FlatCutterBrep(fPlane, box.X.Length * 2, box.Y.Length * 2, Tolerance);
            var splitBreps = brep.Split(cutter, Tolerance);

            innerBasicBrep = brep.DuplicateBrep();
            if (splitBreps.Length > 1)
            {
                // Of the split pieces, the one whose box center is highest in world Z is kept as
                // the wall; with no split the whole brep is used.
                splitBreps = splitBreps.OrderByDescending(b => b.GetBoundingBox(true).Center.Z).ToArray();
                innerBasicBrep = splitBreps[0];
            }

            var innerCrv = new DM_Brep().BrepBtmLoop(fPlane, innerBasicBrep)[0];
            innerCrv.Reverse();
            Brep innerBtmBrep=null;
            // A fresh instance carries only the floor settings. Everything else, including
            // Tolerance 1e-6 and BasePlane, keeps its default value, and this instance's
            // properties are left alone.
            var innerBtmSet = new DM_Cup();
            // Thin floor: the inner floor copies the outer sink, lift, ring count and factor, with
            // 0.6 times the slope. Otherwise it sinks by the fillet distance with no lift, so all
            // rings lie at one depth. If the fillet distance is also zero, BtmBrep takes its
            // flat-cap shortcut.
            if (dis <= InnerWallThick)
            {
                innerBtmSet.OuterBtmSink = OuterBtmSink;
                innerBtmSet.OuterBtmCntLift = OuterBtmCntLift;
                innerBtmSet.OuterBtmOffsetFactor = OuterBtmOffsetFactor;
                innerBtmSet.OuterBtmSlopeFactor = OuterBtmSlopeFactor * 0.6;
                innerBtmSet.OuterBtmCrvsCount = OuterBtmCrvsCount;
                innerBtmSet.DegreeV = DegreeV;
            }
            else
            {
                innerBtmSet.OuterBtmSink = InnerBtmFilletDist;
                innerBtmSet.OuterBtmCntLift = 0;
                innerBtmSet.OuterBtmOffsetFactor = InnerBtmOffsetFactor;
                innerBtmSet.OuterBtmSlopeFactor = 0.5;
                innerBtmSet.OuterBtmCrvsCount = InnerBtmCrvsCount;
                innerBtmSet.DegreeV = DegreeV;

            }
            innerBtmSet.BtmBrep(fPlane, innerCrv, innerBasicBrep,
        out var innerBtmCurves, out var innerBtmNoCenter, out var innerBtmCenter, out innerBtmBrep);

            innerBrepNoCap = innerBasicBrep.DuplicateBrep();
            if (innerBtmBrep != null) innerBrepNoCap.Join(innerBtmBrep, Tolerance, true);
            innerBrepNoCap.JoinNakedEdges(Tolerance);

            //Creat Top Cut Edges
            var innerTopCrvs = new DM_Brep().BrepTopLoop(box.Plane, brep);
            var innerTopCrv = innerTopCrvs[0];

            // volBrep is capped only when that loop is closed and planar; otherwise it stays the
            // empty Brep set at the start.
            if (innerTopCrv.IsClosed && innerTopCrv.IsPlanar())
            {
                volBrep = innerBrepNoCap.CapPlanarHoles(Tolerance);
            }

            // ComputeCup uses the last entry, the top loop, as the rim's inner edge.
            innerBasicCurves.Add(innerCrv);
            innerBasicCurves.Add(innerTopCrv);
            return true;
        }

        /// <summary>
        /// Lofts the rim between the wall's top edge and the cavity's top edge, with optional
        /// intermediate copies of each edge lifted along world Z.
        /// </summary>
        public bool RimBrep(Curve outerTopEdge, Curve innerTopEdge,
            out List<Curve> rimCurves, out Brep rimBrep)
        {
            // With DegreeV 1 or less the intermediate curves are dropped, and RimCrvsCount is set
            // to 0 on this instance.
            if (DegreeV <= 1) RimCrvsCount = 0;
            Vector3d zaxis = Plane.WorldXY.Normal;

            rimCurves = new List<Curve> { outerTopEdge };
            // Integer division gives RimCrvsCount / 2 lifted outer copies followed by as many
            // lifted inner copies; a count of 3 gives one of each, the same as 2.
            for (int j = 0; j < RimCrvsCount / 2; j++)
            {
                var crv = outerTopEdge.DuplicateCurve();
                crv.Transform(Transform.Translation(zaxis * RimTopLift));
                rimCurves.Add(crv);
            }
            for (int j = 0; j < RimCrvsCount / 2; j++)
            {
                var crv = innerTopEdge.DuplicateCurve();
                crv.Transform(Transform.Translation(zaxis * RimTopLift));
                rimCurves.Add(crv);
            }
            rimCurves.Add(innerTopEdge);


            // A low degree uses a straight loft split at kinks, so with no intermediate curves the
            // rim is a ruled band between the two edges.
            if (DegreeV <= 1)
            {
                rimBrep = Brep.CreateFromLoft(rimCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, false)[0];
                rimBrep.Faces.SplitKinkyFaces(Tolerance, true);
            }
            else
            {
                rimBrep = DM_Brep.Loft(rimCurves, DegreeV);
            }

            return true;
        }


        /// <summary>
        /// Builds the outer wall, outer floor, inner cavity and rim, then joins them into
        /// noFilletBrep. innerComputeMode 0 uses InnerBrepByScaleBC and 1 uses InnerBrepByScaleBB.
        /// Any other mode leaves the inner outputs null and returns false.
        /// </summary>
        public bool ComputeCup(bool alignSeamToEast, int innerComputeMode,
            out List<Circle> controlHoops, out List<double> eleList, out List<double> radList,
            out List<Plane> basicCrvPlanes, out List<Curve> basicCurves, out Brep basicBrep,
            out List<Curve> outerBtmCurves, out Brep outerBtmNoCenter, out Brep outerBtmCenter, out Brep outerBtmBrep,
            out List<Curve> innerBasicCurves, out Brep innerBasicBrep, out Brep innerBrepNoCap,
            out List<Curve> rimCurves, out Brep rimBrep,
            out Brep noFilletBrep, out Brep volBrep)

        {
            // Every output starts null, so an early false from mismatched arrays leaves all of
            // them null.
            controlHoops = null;
            eleList = null;
            radList = null;
            basicCrvPlanes = null;
            basicCurves = null;
            basicBrep = null;
            outerBtmCurves = null;
            outerBtmNoCenter = null;
            outerBtmCenter = null;
            outerBtmBrep = null;
            innerBasicCurves = null;
            innerBasicBrep = null;
            innerBrepNoCap = null;
            rimCurves = null;
            rimBrep = null;
            noFilletBrep = null;
            volBrep = null;

            if (TEle.Length != TDia.Length) return false;
            if (TEle.Length != TRot.Length) return false;
            if (TEle.Length != TSla.Length) return false;
            if (TEle.Length != TShe.Length) return false;


            // Works on a copy, so property writes made by the builders (the inner floor factor and
            // count, the rim curve count) do not change this instance. The copy still shares the
            // arrays, Section and RailCurve, so the rail's domain reset reaches the original
            // curve.
            var vas = new DM_Cup(BasePlane, ElevationRange, DiameterRange, RotationRange, SlantRange, ShearRange,
                TEle, TDia, TRot, TSla, TShe, V, DegreeV, Section, RailCurve, OuterBtmCrvsCount,
                OuterBtmOffsetFactor, OuterBtmSlopeFactor, OuterBtmSink, OuterBtmCntLift, InnerBtmCrvsCount, 
                InnerBtmEle, InnerBtmFilletDist, InnerBtmOffsetFactor, InnerWallThick, InnerWallTaper, 
                RimCrvsCount, RimTopLift, Tolerance);

            // The first basic plane and curve become the floor's base, and the last basic curve
            // becomes the rim's outer edge, so BasicBrep must run before BtmBrep and RimBrep.
            bool flagA = vas.BasicBrep(alignSeamToEast,
                out controlHoops, out eleList, out radList,
                out basicCrvPlanes, out basicCurves, out basicBrep, out var circularBasicCurves, out var cylinderBrep);

            bool flagB = vas.BtmBrep(
                basicCrvPlanes[0], basicCurves[0], basicBrep,
                out outerBtmCurves, out outerBtmNoCenter, out outerBtmCenter, out outerBtmBrep);

            if (innerComputeMode == 0)
            {
                var flagC = vas.InnerBrepByScaleBC(basicCrvPlanes, basicCurves, basicBrep,
                 out innerBasicCurves, out innerBasicBrep, out innerBrepNoCap, out volBrep);
            }
            if (innerComputeMode == 1)
            {
                var flagC1 = vas.InnerBrepByScaleBB(basicCrvPlanes[0], basicCrvPlanes[basicCrvPlanes.Count - 1], basicBrep,
             out innerBasicCurves, out innerBasicBrep, out innerBrepNoCap, out volBrep);
            }
            if (innerBasicCurves == null) return false;
            bool flagD = vas.RimBrep(basicCurves[basicCurves.Count - 1], innerBasicCurves[innerBasicCurves.Count - 1],
                out rimCurves, out rimBrep);

            // Pieces are joined onto a copy of the outer wall in order: floor, rim, then the inner
            // shell. Edges still open within Tolerance are joined afterwards.
            noFilletBrep = basicBrep.DuplicateBrep();
            noFilletBrep.Join(outerBtmBrep, Tolerance, false);
            noFilletBrep.Join(rimBrep, Tolerance, false);
            noFilletBrep.Join(innerBrepNoCap, Tolerance, true);
            noFilletBrep.JoinNakedEdges(Tolerance);

            return true;
        }

        /// <summary>
        /// Pulls part of the outer sections into a spout. Control points move against the X axis
        /// and along the Z axis of their level plane. The amount is a Gaussian weight over the
        /// point index times a power curve up the levels, and only levels at or above a height
        /// fraction move. The moved curves are lofted with the outer brep's degree.
        /// </summary>
        public Brep CreateSpout(List<Plane> basicCrvPlanes, List<Curve> basicCurves, Brep basicBrep,
             double length, double t_wid, double t_hgt, double bend, double endZ, out List<Curve> curves)
        {
            curves = new List<Curve>();

            var pnts = new DM_Curve().ControlPoints(basicCurves[0]);
            // Point positions span -10 to 10 and level fractions 0 to 1. They are indexed by
            // control point and by level below, so no basic curve may have more control points
            // than the first.
            var xNormDist = new DM_Interpolation(-10, 10, pnts.Count - 1, new double[2] { 0, 1 }).Interpolate();
            var zNormDist = new DM_Interpolation(0, 1, basicCurves.Count - 1, new double[2] { 0, 1 }).Interpolate();

            for (int i = 0; i < xNormDist.Count; i++)
                xNormDist[i] = (Math.Exp(-(Math.Pow(xNormDist[i], 2) / (2 * Math.Pow(t_wid, 2)))));

            for (int i = 0; i < zNormDist.Count; i++)
                zNormDist[i] = Math.Pow(zNormDist[i], bend);

            // adj_ht is the first level that moves: t_hgt 0.5 with 9 curves gives Math.Round(4.5),
            // which rounds to even, giving 4.
            var adj_ht = Convert.ToInt32(Math.Round(t_hgt * basicCurves.Count));

            for (int z = 0; z < basicCurves.Count; z++)
            {
                var pntLst = new DM_Curve().ControlPoints(basicCurves[z]);

                for (int i = 0; i < pntLst.Count; i++)
                {
                    if (z >= adj_ht)
                    {
                        // Each point moves by weight × level factor × length against the level's X
                        // axis, and by the same product × endZ along its Z axis.
                        pntLst[i] += -basicCrvPlanes[z].XAxis * xNormDist[i] * zNormDist[z] * length;
                        pntLst[i] += basicCrvPlanes[z].ZAxis * xNormDist[i] * zNormDist[z] * endZ;
                    }
                }

                var bswp1 = basicCurves[z].DuplicateCurve();
                // The duplicate is passed by ref, so RecreateByControlPoints may replace it; the
                // list receives whatever the variable holds afterwards.
                new DM_Curve().RecreateByControlPoints(ref bswp1, pntLst);
                curves.Add(bswp1);
            }

            // The loft degree is the degree of the outer brep's first face in direction 1.
            var srf = DM_Brep.Loft(curves, ((Surface)basicBrep.Faces[0]).Degree(1));
            return srf;
        }

        #endregion


        #region implement IGH_Goo
        /// <summary>
        /// Copies the instance with its own arrays, Section and rail curve. Arrays are cloned,
        /// Section and RailCurve are duplicated, and planes and intervals are structs copied by
        /// assignment.
        /// </summary>
        public Grasshopper.Kernel.Types.IGH_Goo Duplicate()
        {
            var goo = new DM_Cup();
            goo.BasePlane = BasePlane;
            goo.ElevationRange = ElevationRange;
            goo.DiameterRange = DiameterRange;
            goo.RotationRange = RotationRange;
            goo.SlantRange = SlantRange;
            goo.ShearRange = ShearRange;
            goo.TEle = (double[])TEle.Clone();
            goo.TDia = (double[])TDia.Clone();
            goo.TRot = (double[])TRot.Clone();
            goo.TSla = (double[])TSla.Clone();
            goo.TShe = (double[])TShe.Clone();
            goo.V = V;
            goo.DegreeV = DegreeV;
            if (Section != null) goo.Section = (DM_Section)Section.Duplicate(); else goo.Section = null;
            if (RailCurve != null) goo.RailCurve = RailCurve.DuplicateCurve(); else goo.RailCurve = null;
            goo.OuterBtmCrvsCount = OuterBtmCrvsCount;
            goo.OuterBtmOffsetFactor = OuterBtmOffsetFactor;
            goo.OuterBtmSlopeFactor = OuterBtmSlopeFactor;
            goo.OuterBtmSink = OuterBtmSink;
            goo.OuterBtmCntLift = OuterBtmCntLift;
            goo.InnerBtmCrvsCount = InnerBtmCrvsCount;
            goo.InnerBtmEle = InnerBtmEle;
            goo.InnerBtmFilletDist = InnerBtmFilletDist;
            goo.InnerBtmOffsetFactor = InnerBtmOffsetFactor;
            goo.InnerWallThick = InnerWallThick;
            goo.InnerWallTaper = InnerWallTaper;
            goo.RimCrvsCount = RimCrvsCount;
            goo.RimTopLift = RimTopLift;
            goo.Tolerance = Tolerance;

            return goo;
        }
        /// <summary>
        /// No proxy and no casting are offered: CastFrom and CastTo both report failure, and
        /// ScriptVariable hands scripts the instance itself.
        /// </summary>
        public Grasshopper.Kernel.Types.IGH_GooProxy EmitProxy() => null;
        public bool CastFrom(object source) => false;
        public bool CastTo<T>(out T target)
        {
            target = default(T);
            return false;
        }

        public object ScriptVariable() => this;
        #endregion

        #region MarshallingSettings

        /// <summary>
        /// Stores each property under its own key, with Section and RailCurve in child chunks that
        /// are created even when the value is null; Read depends on the same key names.
        /// </summary>
        public bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            bool flag = true;
            // The plane is stored as its origin plus X and Y axes; Read rebuilds it from these
            // three, so the normal is derived rather than stored.
            writer.SetPlane("BasePlane", new GH_IO.Types.GH_Plane(
                BasePlane.OriginX, BasePlane.OriginY, BasePlane.OriginZ,
                BasePlane.XAxis.X, BasePlane.XAxis.Y, BasePlane.XAxis.Z,
                BasePlane.YAxis.X, BasePlane.YAxis.Y, BasePlane.YAxis.Z));
            writer.SetInterval1D("ElevationRange", new GH_IO.Types.GH_Interval1D(ElevationRange.T0, ElevationRange.T1));
            writer.SetInterval1D("DiameterRange", new GH_IO.Types.GH_Interval1D(DiameterRange.T0, DiameterRange.T1));
            writer.SetInterval1D("RotationRange", new GH_IO.Types.GH_Interval1D(RotationRange.T0, RotationRange.T1));
            writer.SetInterval1D("SlantRange", new GH_IO.Types.GH_Interval1D(SlantRange.T0, SlantRange.T1));
            writer.SetInterval1D("ShearRange", new GH_IO.Types.GH_Interval1D(ShearRange.T0, ShearRange.T1));
            writer.SetDoubleArray("TEle", TEle);
            writer.SetDoubleArray("TDia", TDia);
            writer.SetDoubleArray("TRot", TRot);
            writer.SetDoubleArray("TSla", TSla);
            writer.SetDoubleArray("TShe", TShe);
            writer.SetInt32("V", V);
            writer.SetInt32("DegreeV", DegreeV);
            GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk("Section");
            if (Section != null)
            {
                Section.Write(chunk);
            }
            else Section = null;
            GH_IO.Serialization.GH_IWriter chunk1 = writer.CreateChunk("RailCurve");
            if (RailCurve != null) {
                // The rail curve is wrapped in a GH_Curve so the Grasshopper serializer can write
                // it into its chunk.
                Grasshopper.Kernel.Types.GH_Curve goo0 = new Grasshopper.Kernel.Types.GH_Curve(RailCurve);
                goo0.Write(chunk1);
            }
            else RailCurve = null;
            writer.SetInt32("OuterBtmCrvsCount", OuterBtmCrvsCount);
            writer.SetDouble("OuterBtmOffsetFactor", OuterBtmOffsetFactor);
            writer.SetDouble("OuterBtmSlopeFactor", OuterBtmSlopeFactor);
            writer.SetDouble("OuterBtmSink", OuterBtmSink);
            writer.SetDouble("OuterBtmCntLift", OuterBtmCntLift);
            writer.SetInt32("InnerBtmCrvsCount", InnerBtmCrvsCount);
            writer.SetDouble("InnerBtmEle", InnerBtmEle);
            writer.SetDouble("InnerBtmFilletDist", InnerBtmFilletDist);
            writer.SetDouble("InnerBtmOffsetFactor", InnerBtmOffsetFactor);
            writer.SetDouble("InnerWallThick", InnerWallThick);
            writer.SetDouble("InnerWallTaper", InnerWallTaper);
            writer.SetInt32("RimCrvsCount", RimCrvsCount);
            writer.SetDouble("RimTopLift", RimTopLift);
            writer.SetDouble("Tolerance", Tolerance);
            return flag;
        }

        /// <summary>
        /// Restores every property written by Write, using the same keys.
        /// </summary>
        public bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            bool flag = true;
            GH_IO.Types.GH_Plane gH_Plane = reader.GetPlane("BasePlane");
            BasePlane = new Plane(new Point3d(gH_Plane.Origin.x, gH_Plane.Origin.y, gH_Plane.Origin.z),
                new Vector3d(gH_Plane.XAxis.x, gH_Plane.XAxis.y, gH_Plane.XAxis.z),
                new Vector3d(gH_Plane.YAxis.x, gH_Plane.YAxis.y, gH_Plane.YAxis.z));
            GH_IO.Types.GH_Interval1D gH_Interval1D0 = reader.GetInterval1D("ElevationRange");
            ElevationRange = new Interval(gH_Interval1D0.a, gH_Interval1D0.b);
            GH_IO.Types.GH_Interval1D gH_Interval1D1 = reader.GetInterval1D("DiameterRange");
            DiameterRange = new Interval(gH_Interval1D1.a, gH_Interval1D1.b);
            GH_IO.Types.GH_Interval1D gH_Interval1D2 = reader.GetInterval1D("RotationRange");
            RotationRange = new Interval(gH_Interval1D2.a, gH_Interval1D2.b);
            GH_IO.Types.GH_Interval1D gH_Interval1D3 = reader.GetInterval1D("SlantRange");
            SlantRange = new Interval(gH_Interval1D3.a, gH_Interval1D3.b);
            GH_IO.Types.GH_Interval1D gH_Interval1D4 = reader.GetInterval1D("ShearRange");
            ShearRange = new Interval(gH_Interval1D4.a, gH_Interval1D4.b);
            TEle = reader.GetDoubleArray("TEle"); 
            TDia = reader.GetDoubleArray("TDia");
            TRot = reader.GetDoubleArray("TRot");
            TSla = reader.GetDoubleArray("TSla");
            TShe = reader.GetDoubleArray("TShe");
            V = reader.GetInt32("V");
            DegreeV = reader.GetInt32("DegreeV");
            // Section is read only when its chunk exists and holds a BasePlane item; otherwise it
            // is set to null.
            if (reader.FindChunk("Section")?.ItemExists("BasePlane") == true)
            {
                var goo = new DM_Section();
                GH_IO.Serialization.GH_IReader chunk = reader.FindChunk("Section");
                goo.Read(chunk);
                Section = goo;
            }
            else Section = null;
            // RailCurve is read whenever its chunk exists.
            if (reader.FindChunk("RailCurve") != null)
            {
                Grasshopper.Kernel.Types.GH_Curve goo = new Grasshopper.Kernel.Types.GH_Curve();
                GH_IO.Serialization.GH_IReader chunk = reader.FindChunk("RailCurve");
                goo.Read(chunk);
                RailCurve = goo.Value;
            }
            else RailCurve = null;
            OuterBtmCrvsCount = reader.GetInt32("OuterBtmCrvsCount");
            OuterBtmOffsetFactor = reader.GetDouble("OuterBtmOffsetFactor");
            OuterBtmSlopeFactor = reader.GetDouble("OuterBtmSlopeFactor");
            OuterBtmSink = reader.GetDouble("OuterBtmSink");
            OuterBtmCntLift = reader.GetDouble("OuterBtmCntLift");
            InnerBtmCrvsCount = reader.GetInt32("InnerBtmCrvsCount");
            InnerBtmEle = reader.GetDouble("InnerBtmEle");
            InnerBtmFilletDist = reader.GetDouble("InnerBtmFilletDist");
            InnerBtmOffsetFactor = reader.GetDouble("InnerBtmOffsetFactor");
            InnerWallThick = reader.GetDouble("InnerWallThick");
            InnerWallTaper = reader.GetDouble("InnerWallTaper");
            RimCrvsCount = reader.GetInt32("RimCrvsCount");
            RimTopLift = reader.GetDouble("RimTopLift");
            Tolerance = reader.GetDouble("Tolerance");
            return flag;
        }
        #endregion

    }
}
