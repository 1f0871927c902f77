/*
 * Unpacks one DM_Cup into 29 outputs in registration order. These are the base plane, five value
 * ranges and the five matching 0-to-1 parameter lists, then the V count and degree, section and
 * rail, and the outer and inner bottom settings. Wall and rim settings and the tolerance come
 * last. SolveInstance reads each property into a local and writes it by output index, so the index
 * in each SetData call must match the order of registration. An invalid cup raises an error and
 * sets no outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// DM杯子属性读取
    /// </summary>
    public class CupReaderGhc : GH_Component
    {
        public CupReaderGhc()
          : base("DM杯子属性读取", "CupReader",
              "提取一个DM杯子的各项属性 Get parameters of a DM_Cup",
              "RENRITIA", "杯子")
        {
        }


        /// <summary>
        /// Tertiary places the component in the third group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The cup arrives through a generic parameter because DM_Cup is not a built-in
            // Grasshopper type. The input is required, so a missing cup stops the solve.
            pManager.AddGenericParameter("DM杯子", "DM_C", "input DM_Cup class", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Registration order fixes the output indexes 0 to 28 used in SolveInstance, so
            // inserting or moving an output here shifts every later index.
            pManager.AddPlaneParameter("作业面", "BP", "The base plane where the object will be located", GH_ParamAccess.item);

            pManager.AddIntervalParameter("高度范围", "RE", "The range of elevations", GH_ParamAccess.item);
            pManager.AddIntervalParameter("直径范围", "RD", "The range of diameters", GH_ParamAccess.item);
            pManager.AddIntervalParameter("扭转范围", "RR", "The range of rotation", GH_ParamAccess.item);
            pManager.AddIntervalParameter("倾角范围", "RSl", "The range of slant", GH_ParamAccess.item);
            pManager.AddIntervalParameter("平移范围", "RSh", "The range of shear", GH_ParamAccess.item);
            // The list outputs follow the same order as the range outputs, so tE pairs with RE, tD
            // with RD and so on.
            pManager.AddNumberParameter("高度参数表", "tE", "The parameters of elevations (0 to 1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("直径参数表", "tD", "The parameters of diameters (0 to 1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("扭转参数表", "tR", "The parameters of rotation (0 to 1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("倾角参数表", "tSl", "The parameters of t_Slant (0 to 1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("平移参数表", "tSh", "The parameters of t_Shear (0 to 1)", GH_ParamAccess.list);
            pManager.AddIntegerParameter("段数V", "V", "The count of control points along v direction. It will automatical set to single spin when the value <= 0.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("曲面阶数", "D", "The degree of basic surface. It will automatical set to (2 * v - 1) when the value <= 0.", GH_ParamAccess.item);

            // The section goes out through a generic parameter because DM_Section has no built-in
            // Grasshopper parameter.
            pManager.AddGenericParameter("DM截面", "S", "Optional input to replace circle section", GH_ParamAccess.item);
            pManager.AddCurveParameter("中线轨道", "R", "The curve as pipe rail", GH_ParamAccess.item);

            pManager.AddIntegerParameter("外底构造线数", "NOut", "The count of bottom courves)", GH_ParamAccess.item);
            pManager.AddNumberParameter("外底中岛缩小", "CFOut", "The minimal scale factor of bottom center ring", GH_ParamAccess.item);
            pManager.AddNumberParameter("外底底足下沉", "BSOut", "The millimeters to adjust the lowest position of bottom", GH_ParamAccess.item);
            pManager.AddNumberParameter("外底中岛抬高", "CLOut", "The millimeters to lift center of bottom", GH_ParamAccess.item);
            pManager.AddNumberParameter("外底周圈坡度", "BFOut", "The factor to adjust bottom slope range", GH_ParamAccess.item);
            pManager.AddIntegerParameter("内底构造线数", "NIn", "The count of inner bottom curves)", GH_ParamAccess.item);
            pManager.AddNumberParameter("内底高度", "EIn", "The millimeters of inner cup bottom elevation", GH_ParamAccess.item);
            pManager.AddNumberParameter("内底圆角", "FRIn", "The millimeters of inner bottom fillet distance", GH_ParamAccess.item);
            pManager.AddNumberParameter("内底中岛缩小系数", "CFIn", "The minimal scale factor of Inner bottom center ring", GH_ParamAccess.item);

            pManager.AddNumberParameter("壁厚", "WT", "The thickness of wall", GH_ParamAccess.item);
            pManager.AddNumberParameter("壁厚变化", "WTFa", "The factor of inner shape taper", GH_ParamAccess.item);
            pManager.AddIntegerParameter("沿口细分数", "NRim", "The count of rim top curves", GH_ParamAccess.item);
            pManager.AddNumberParameter("沿口抬高", "LRim", "The millimeter to lift the top of rim", GH_ParamAccess.item);

            pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item);

        }

        /// <summary>
        /// Reads the cup, stops with an error if it is not valid, and otherwise copies each
        /// property to its output without computing anything.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // GetData replaces this instance with the incoming cup; if none arrives, the method
            // returns before reading anything.
            DM_Cup MyCup = new DM_Cup();
            if (!DA.GetData(0, ref MyCup)) return;

            // Validity is checked before any property is read, so an invalid cup produces only the
            // error and leaves every output empty.
            if (!MyCup.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid cup");
            }
            else
            {
                //获取输出参数
                Plane basePlane = MyCup.BasePlane;

                Interval eleRange = MyCup.ElevationRange;
                Interval diaRange = MyCup.DiameterRange;
                Interval rotRange = MyCup.RotationRange;
                Interval slaRange = MyCup.SlantRange;
                Interval SheRange = MyCup.ShearRange;
                // ToList copies each parameter sequence into a list that SetDataList can take.
                List<double> teleList = MyCup.TEle.ToList();
                List<double> tdiaList = MyCup.TDia.ToList();
                List<double> trotList = MyCup.TRot.ToList();
                List<double> tslaList = MyCup.TSla.ToList();
                List<double> tsheList = MyCup.TShe.ToList();

                // V and DegreeV go out as the cup holds them; the rules for values of zero or
                // less, described on outputs 11 and 12, are not applied here.
                int v = MyCup.V;
                int degreev = MyCup.DegreeV;

                DM_Section section = MyCup.Section;
                Curve  RailCurve = MyCup.RailCurve;

                int outerBtmCrvsCount = MyCup.OuterBtmCrvsCount;
                double outerBtmOffsetFactor = MyCup.OuterBtmOffsetFactor;
                double outerBtmSink = MyCup.OuterBtmSink;
                double outerBtmCntLift = MyCup.OuterBtmCntLift;
                double OuterBtmSlopeFactor = MyCup.OuterBtmSlopeFactor;

                int innerBtmCrvsCount = MyCup.InnerBtmCrvsCount;
                double innerBtmEle = MyCup.InnerBtmEle;
                double innerBtmFilletDist = MyCup.InnerBtmFilletDist;
                double innerBtmOffsetFactor = MyCup.InnerBtmOffsetFactor;

                double innerWallThick = MyCup.InnerWallThick;
                double innerWallTaper = MyCup.InnerWallTaper;
                int rimCrvsCount = MyCup.RimCrvsCount;
                double rimTopLift = MyCup.RimTopLift;

                double tolerance = MyCup.Tolerance;


                //参数赋值
                DA.SetData(0, basePlane);
                // Indexes 1 to 5 hold the elevation, diameter, rotation, slant and shear ranges,
                // in that order.
                DA.SetData(1, eleRange);
                DA.SetData(2, diaRange);
                DA.SetData(3, rotRange);
                DA.SetData(4, slaRange);
                DA.SetData(5, SheRange);
                // The five lists take indexes 6 to 10, in the same order as the ranges.
                DA.SetDataList(6, teleList);
                DA.SetDataList(7, tdiaList);
                DA.SetDataList(8, trotList);
                DA.SetDataList(9, tslaList);
                DA.SetDataList(10, tsheList);
                DA.SetData(11, v);
                DA.SetData(12, degreev);

                // The section and rail go out at 13 and 14 as the objects the cup holds.
                DA.SetData(13, section);
                DA.SetData(14, RailCurve);

                // The outer bottom settings take indexes 15 to 19 and the inner bottom settings
                // take 20 to 23.
                DA.SetData(15, outerBtmCrvsCount);
                DA.SetData(16, outerBtmOffsetFactor);
                DA.SetData(17, outerBtmSink);
                DA.SetData(18, outerBtmCntLift);
                DA.SetData(19, OuterBtmSlopeFactor);

                DA.SetData(20, innerBtmCrvsCount);
                DA.SetData(21, innerBtmEle);
                DA.SetData(22, innerBtmFilletDist);
                DA.SetData(23, innerBtmOffsetFactor);

                // Wall thickness, wall taper, rim curve count and rim lift take indexes 24 to 27.
                DA.SetData(24, innerWallThick);
                DA.SetData(25, innerWallTaper);
                DA.SetData(26, rimCrvsCount);
                DA.SetData(27, rimTopLift);

                // The tolerance is the last output, index 28, matching the last registration.
                DA.SetData(28, tolerance);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper stores this ID in saved definitions to find the component again, so it
            // must stay the same.
            get { return new Guid("6C089071-DE59-4230-B1E1-FE71368F6801"); }
        }
    }
}
