/*
 * Provides a Grasshopper component that turns a base brep and a set of numeric bottom settings
 * into a cup's outer bottom, handing the geometry work to DM_Cup.BtmBrep. SolveInstance reads and
 * range-checks the inputs, then copies them onto a DM_Cup, using the wired one or a fresh one.
 * Only when R is true does it build anything: a missing base curve is first derived from the
 * brep's faces, and a missing plane from that curve. Whenever the checks pass, the cup object and
 * the R flag are passed through whether or not R is true, so later components can chain off them.
 * A context-menu item wires panels, a toggle and a brep parameter to the component; brepExist
 * keeps that brep parameter between clicks so it is recreated rather than duplicated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using drawing = System.Drawing;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Rhino;
using Grasshopper;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Builds the cup's outer bottom from a base brep. The outputs are construction curves, the
    /// sloped outer ring, the centre island and their joined brep, with the RENRITIA cup passed
    /// through. Geometry is only computed while R is true.
    /// </summary>
    public class CupBottomBrepGhc : GH_Component
    {
        // Brep parameter created by the menu, recreated when it has been deleted.
        private readonly List<Param_Brep> brepExist = new List<Param_Brep>();

        /// <summary>
        /// Arguments are display name, nickname, description, tab ("RENRITIA") and panel ("杯子") on
        /// the Grasshopper ribbon.
        /// </summary>
        public CupBottomBrepGhc()
          : base("杯子底部", "CupBottomBrep", 
              "创建一个杯底 Create a cup outer bottom brep. Input mark with * is opinion.", "RENRITIA", "杯子")
        {
        }

        /// <summary>
        /// Places the component in the secondary group of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Copies the names of output `output` onto the given brep parameter and puts it 75 units
        /// to the right of that output. It adds it to the document, wires it to the output and
        /// re-solves, so the parameter immediately holds the output's brep.
        /// </summary>
        private void SetBrep(Param_Brep component, int output)
        {
            component.Name = Params.Output[output].Name;
            component.NickName = Params.Output[output].NickName;
            // 放置在输出参数的右侧
            component.Attributes.Pivot = new drawing.PointF(Params.Output[output].Attributes.Pivot.X + 75, Params.Output[output].Attributes.Pivot.Y + 0);
            // The false argument skips an immediate document update; ExpireSolution below triggers
            // the recompute instead.
            OnPingDocument().AddObject(component, false, int.MaxValue);
            // Wiring makes the new parameter a downstream consumer of the output, so it mirrors
            // whatever the output produces.
            component.AddSource(Params.Output[output]);
            // With full names shown on the canvas, the nickname is replaced by the full name so
            // the label matches other full-name parameters.
            if (CentralSettings.CanvasFullNames)
            {
                component.NickName = component.Name;
            }
            ExpireSolution(true);
        }

        /// <summary>
        /// Adds one menu item that auto-builds supporting objects around the component: panels for
        /// inputs 3 to 8, a toggle for R, and a brep parameter on output 3 (BJ).
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var autoBasicBrep = new ToolStripMenuItem();
            autoBasicBrep.Text = "自动展开电池";
            autoBasicBrep.Click += (o, e) =>
            {
                // OnPingDocument is null when the component is not on a canvas; then the click
                // does nothing.
                var doc = OnPingDocument();
                if (doc != null)
                {
                    #region Menu

                    // Panels are only created for inputs 3 to 8 that have no source. Tolerance (9)
                    // and the RENRITIA cup (10) never get one. An existing wire is left untouched.
                    var ipLayerNum = Params.Input[3];
                    // SourceCount below 1 means nothing is wired in, so the panel is created from
                    // the parameter's stored value.
                    if (ipLayerNum.SourceCount < 1)
                    {
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = ipLayerNum.Name;
                        panel.NickName = ipLayerNum.Name;
                        panel.Properties.DrawPaths = false;
                        // Reads the first item of the first branch of the stored data. For a fresh
                        // component this is the default registered in RegisterInputParams, e.g. N
                        // starts as 13, so the panel shows "13".
                        var num = ipLayerNum as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(num.PersistentData.Branches[0][0].Value.ToString());
                        // The panel is placed 110 units left and 19 units up from the input's
                        // pivot, with a 60 by 20 box, so it sits beside the input grip.
                        panel.Attributes.Pivot = new drawing.PointF(ipLayerNum.Attributes.Pivot.X - 110, ipLayerNum.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        // Wiring the panel makes it the input's source, so editing the panel text
                        // now drives N.
                        ipLayerNum.AddSource(panel);
                    }

                    var ipCntsFctr = Params.Input[4];
                    if (ipCntsFctr.SourceCount < 1)
                    {
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = ipCntsFctr.Name;
                        panel.NickName = ipCntsFctr.Name;
                        panel.Properties.DrawPaths = false;
                        // CF, BS, CL and BF are number inputs, so GH_Number is used here and in
                        // the next three blocks, while N and D use GH_Integer.
                        var num = ipCntsFctr as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(num.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new drawing.PointF(ipCntsFctr.Attributes.Pivot.X - 110, ipCntsFctr.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        ipCntsFctr.AddSource(panel);
                    }

                    var ipMinBottom = Params.Input[5];
                    if (ipMinBottom.SourceCount < 1)
                    {
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = ipMinBottom.Name;
                        panel.NickName = ipMinBottom.Name;
                        panel.Properties.DrawPaths = false;
                        var num = ipMinBottom as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(num.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new drawing.PointF(ipMinBottom.Attributes.Pivot.X - 110, ipMinBottom.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        ipMinBottom.AddSource(panel);
                    }

                    var ipMaxBottom = Params.Input[6];
                    if (ipMaxBottom.SourceCount < 1)
                    {
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = ipMaxBottom.Name;
                        panel.NickName = ipMaxBottom.Name;
                        panel.Properties.DrawPaths = false;
                        var num = ipMaxBottom as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(num.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new drawing.PointF(ipMaxBottom.Attributes.Pivot.X - 110, ipMaxBottom.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        ipMaxBottom.AddSource(panel);
                    }

                    var ipSlope = Params.Input[7];
                    if (ipSlope.SourceCount < 1)
                    {
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = ipSlope.Name;
                        panel.NickName = ipSlope.Name;
                        panel.Properties.DrawPaths = false;
                        var num = ipSlope as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(num.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new drawing.PointF(ipSlope.Attributes.Pivot.X - 110, ipSlope.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        ipSlope.AddSource(panel);
                    }

                    // Input 8 (D) is stored as an integer, matching AddIntegerParameter in
                    // RegisterInputParams.
                    var ipDegree = Params.Input[8];
                    if (ipDegree.SourceCount < 1)
                    {
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = ipDegree.Name;
                        panel.NickName = ipDegree.Name;
                        panel.Properties.DrawPaths = false;
                        var num = ipDegree as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(num.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new drawing.PointF(ipDegree.Attributes.Pivot.X - 110, ipDegree.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        ipDegree.AddSource(panel);
                    }

                    // Input 11 is R, which gets a boolean toggle instead of a panel, 140 units
                    // left and 11 up. Its initial value is copied from R's stored default, false.
                    var ipOrder = Params.Input[11];
                    if (ipOrder.SourceCount < 1)
                    {
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = ipOrder.Name;
                        toggle.NickName = ipOrder.Name;
                        var num = ipOrder as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = num.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new drawing.PointF(ipOrder.Attributes.Pivot.X - 140, ipOrder.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false, int.MaxValue);
                        ipOrder.AddSource(toggle);
                    }
                    #endregion

                    #region basic brep
                    // On a later click the remembered brep parameter is looked up by its
                    // InstanceGuid in the document.
                    if (brepExist.Count > 0)
                    {
                        // 若brep参数被删除，则创建
                        var brepCup = doc.FindObject<Param_Brep>(brepExist[0].InstanceGuid, false);
                        // A null lookup means the user deleted the parameter; SetBrep adds the
                        // same instance back and rewires it to output 3.
                        if (brepCup == null)
                            SetBrep(brepExist[0], 3);
                    }
                    // First click: create the brep parameter, attach it to output 3 (BJ) and
                    // remember it, so later clicks reuse rather than duplicate it.
                    if (brepExist.Count == 0)
                    {
                        var brepCup = new Param_Brep();
                        brepCup.CreateAttributes();
                        SetBrep(brepCup, 3);
                        brepExist.Add(brepCup);
                    }
                    // Re-solves so the newly wired panels and toggle feed the next solution.
                    ExpireSolution(true);
                    #endregion
                }
            };
            menu.Items.Add(autoBasicBrep);
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input order is relied on by index in SolveInstance and in the menu handler (3 to 8
            // and 11), so inserting or reordering inputs shifts every one of those indices.
            pManager.AddPlaneParameter("底边平面*", "BP*", "The base plane where the object will be located", GH_ParamAccess.item);
            pManager.AddCurveParameter("底边曲线*", "BC*", "The outer bottom base curve. Auto select basicBrep's lowest edge if no curve input", GH_ParamAccess.item);
            pManager.AddBrepParameter("基本体", "BB", "The basic brep", GH_ParamAccess.item);
            // Default of 13 construction curves; SolveInstance rejects values below 1.
            pManager.AddIntegerParameter("构造线数", "N", "The count of bottom courves)", GH_ParamAccess.item, 13);
            pManager.AddNumberParameter("中岛缩小", "CF", "The minimal scale factor of bottom center ring", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("底足下沉", "BS", "The millimeters to adjust the lowest position of bottom", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("中岛抬高", "CL", "The millimeters to lift center of bottom", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("周圈坡度", "BF", "The factor to adjust bottom slope range", GH_ParamAccess.item, 0.5);
            // A value of 0 or less means "derive from N" in SolveInstance, giving N minus 1,
            // capped at 11.
            pManager.AddIntegerParameter("曲面阶数", "D", "Degree override, will not replace cup degree.", GH_ParamAccess.item, 0);
            // The default tolerance is read from the Grasshopper settings under
            // CupConstraint.ToleranceModel, falling back to DefaultValues.ToleranceModel when that
            // key is unset.
            pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item, Grasshopper.Instances.Settings.GetValue(CupConstraint.ToleranceModel, DefaultValues.ToleranceModel));
            pManager.AddGenericParameter("DM杯子*", "DM_C*", "DM_Cup", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);

            // BP and BC are hidden so their own previews do not draw on top of the result.
            pManager[0].Hidden = true;
            pManager[1].Hidden = true;

            // Only BP, BC and the RENRITIA cup are optional. Every other input must supply data, or
            // the solve stops.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[10].Optional = true;
        }


        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output order matters: the menu attaches its brep parameter to index 3 (BJ), and
            // SolveInstance sets outputs by the same indices.
            pManager.AddCurveParameter("曲线表", "Cs", "The curves make the outer bottom surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("底部周圈", "BnC", "The outer bottom brep with no center", GH_ParamAccess.item);
            pManager.AddBrepParameter("底部中岛", "BC", "The outer bottom center brep face", GH_ParamAccess.item);
            pManager.AddBrepParameter("底部组合", "BJ", "The outer bottom brep", GH_ParamAccess.item);
            // Passes the DM_Cup on with this component's settings written into it.
            pManager.AddGenericParameter("DM杯子", "DM_C", "DM_Cup", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Plane.Unset marks "no plane supplied", which the compute step checks before deriving
            // a plane from the curve.
            Plane myBasePlane = Plane.Unset;            // 参考点和平面（optional）
            // Null marks "no curve supplied", which triggers extraction from the brep's faces.
            Curve myOuterBottomBaseCurve = null;// 底边曲线（optional）
            Brep myBasicBrep = new Brep();                                  // 基本体
            int myOuterBottomCurvesCnt = 0;                                 // 杯底构造线数
            double myOuterBottomScaleFactor = double.NaN;                            // 中岛缩小系数
            double myOuterBottomMinAbsorb = double.NaN;         // 底足下沉
            double myOuterBottomMaxAbsorb = double.NaN;               // 中岛抬高
            double mySlopeFactor = double.NaN;              // 周圈坡度
            int myOuterBottomGenerateDegreeUV = 0;                           // 曲面阶数
            double myTolenrance = double.NaN;                               // 精度
            DM_Cup myDMCup = null;                                          // 杯子类
            bool isCompute = false;

            #region get data
            // 获取用户数据
            DA.GetData(0, ref myBasePlane);
            // The results for BP and BC are not checked because both are optional; unwired, they
            // keep their Unset and null values.
            DA.GetData(1, ref myOuterBottomBaseCurve);
            // Each early return ends the solve without setting any output, so all outputs stay
            // empty until every required input supplies data.
            if (!DA.GetData(2, ref myBasicBrep)) return;
            if (!myBasicBrep.IsValid) return;
            if (!DA.GetData(3, ref myOuterBottomCurvesCnt)) return;
            // At least one construction curve is required; 0 or negative counts stop the solve
            // with an error.
            if (myOuterBottomCurvesCnt < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BtmCrvsCount should be larger than 0.");
                return;
            }
            if (!DA.GetData(4, ref myOuterBottomScaleFactor)) return;
            // The centre scale factor must be strictly positive; 0 is rejected.
            if (myOuterBottomScaleFactor <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BtmOffsetFactor should be larger than 0.");
                return;
            }
            if (!DA.GetData(5, ref myOuterBottomMinAbsorb)) return;
            if (myOuterBottomMinAbsorb < 0) { }  // 下沉可以为负，象征突起
            if (!DA.GetData(6, ref myOuterBottomMaxAbsorb)) return;
            // CL is read with no range check, so any lift value, including negative, is accepted.
            if (!DA.GetData(7, ref mySlopeFactor)) return;
            // The slope factor must lie strictly inside 0 to 1: 0.5 passes, while 0 and 1 are both
            // rejected.
            if (mySlopeFactor <= 0 || mySlopeFactor >= 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BtmSlopeFactor should be between (0, 1).");
                return;
            }
            if (!DA.GetData<int>(8, ref myOuterBottomGenerateDegreeUV)) return;
            if(myOuterBottomGenerateDegreeUV <= 0)
                myOuterBottomGenerateDegreeUV = myOuterBottomCurvesCnt - 1;       // 默认 D = 等于构造线数减一
            // Caps the degree at 11 whether it came from the user or from N.
            myOuterBottomGenerateDegreeUV = Math.Min(11, myOuterBottomGenerateDegreeUV);
            if (!DA.GetData(9, ref myTolenrance)) return;
            if (myTolenrance <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            // The cup is optional; when it is unwired myDMCup stays null and a new cup is created
            // below.
            DA.GetData(10, ref myDMCup);
            // R must have data; without it the solve ends before any output is set.
            if (!DA.GetData(11, ref isCompute)) return;
            #endregion

            #region comp
            // 定义输出
            List<Curve> myOuterBottomCurves = new List<Curve>();       // 杯底构造线
            Brep myOuterBowlSurface = null;                 // 底部周圈
            Brep myOuterBotSurface = null;                    // 底部中岛
            Brep myOuterCupSurface = null;                   // 底部组合
            // Helper used only for extracting construction curves from the brep's faces when no
            // base curve is given.
            DM_Brep DMBrep = new DM_Brep();

            // A fresh cup receives every setting, including DegreeV, so it carries the degree
            // chosen above.
            if (myDMCup == null)
            {
                myDMCup = new DM_Cup();
                myDMCup.OuterBtmCrvsCount = myOuterBottomCurvesCnt;
                myDMCup.OuterBtmOffsetFactor = myOuterBottomScaleFactor;
                myDMCup.OuterBtmSink = myOuterBottomMinAbsorb;
                myDMCup.OuterBtmCntLift = myOuterBottomMaxAbsorb;
                myDMCup.OuterBtmSlopeFactor = mySlopeFactor;
                myDMCup.DegreeV = myOuterBottomGenerateDegreeUV;
                myDMCup.Tolerance = myTolenrance;
            }
            // myDMCup is non-null here, so the input values always overwrite the stored settings
            // of a wired cup. DegreeV is not written in this block, so a wired cup keeps its own
            // degree, as the D input's description states.
            if (myDMCup != null)
            {             // 更新输入信息到储存的过程参数
                myDMCup.OuterBtmCrvsCount = myOuterBottomCurvesCnt;        // 底部曲线数量
                myDMCup.OuterBtmOffsetFactor = myOuterBottomScaleFactor;           // 底部曲线缩小系数
                myDMCup.OuterBtmSink = myOuterBottomMinAbsorb;        // 底足下沉
                myDMCup.OuterBtmCntLift = myOuterBottomMaxAbsorb;        // 中岛抬高
                myDMCup.OuterBtmSlopeFactor = mySlopeFactor;          // 底部坡度
                myDMCup.Tolerance = myTolenrance;          // 容差值
            }
            // With R false no geometry is built: outputs 0 to 3 get an empty list and nulls, while
            // the cup and R still pass through.
            if (isCompute)
            {
                #region 判断基底曲线
                // 若没有输入底部曲线，则自动从input提取曲线
                if (myOuterBottomBaseCurve == null)
                {
                    // Each face's construction curves are joined into one curve, then all face
                    // curves are joined again. Only the first joined piece is kept each time, so
                    // pieces that do not connect within the tolerance are dropped.
                    List<Curve> edges = new List<Curve>();
                    for (int i = 0; i < myBasicBrep.Faces.Count; i++)
                    {
                        var loop1 = DMBrep.SurfaceConstructingCurves(myBasicBrep.Faces[i]);         // 获取基本体底部曲线
                        var joined1 = Curve.JoinCurves(loop1, myTolenrance, true)[0];              // 合并成为一条曲线
                        edges.Add(joined1);
                    }
                    myOuterBottomBaseCurve = Curve.JoinCurves(edges.ToArray(), myTolenrance, true)[0];      // 合并为一条曲线
                }
                // An extracted or supplied curve that is not valid stops the solve with an error
                // and no outputs.
                if (!myOuterBottomBaseCurve.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The OuterBtmBaseCurve is not valid.");
                    return;
                }

                // 若没有输入底边平面，则取底边曲线所在平面
                if (myOuterBottomBaseCurve != null && myBasePlane == Plane.Unset)
                    myBasePlane = new DM_Curve().CurvePlane(myOuterBottomBaseCurve);
                // Covers both a supplied plane and one derived from the base curve; an invalid
                // plane stops the solve.
                if (!myBasePlane.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The BasePlane is not valid.");
                    return;
                }
                #endregion
                // BtmBrep fills the four geometry outputs through its out parameters, using the
                // settings already stored on myDMCup.
                var isentry = myDMCup.BtmBrep(myBasePlane, myOuterBottomBaseCurve, myBasicBrep, out myOuterBottomCurves, out myOuterBowlSurface, out myOuterBotSurface, out myOuterCupSurface);
            }
            #endregion

            #region output
            // 输出数据结果
            DA.SetDataList(0, myOuterBottomCurves);
            // A null brep here, as when R is false, leaves that output empty rather than failing.
            DA.SetData(1, myOuterBowlSurface);
            DA.SetData(2, myOuterBotSurface);
            DA.SetData(3, myOuterCupSurface);
            // The cup goes out even when R is false, carrying the updated settings.
            DA.SetData(4, myDMCup);
            // R is echoed so a downstream component can share the same run switch.
            DA.SetData(5, isCompute);
            #endregion

            #region hidden outparam preview
            // Collects the outputs that can draw a preview and hides them all first.
            List<IGH_PreviewObject> previewList = new List<IGH_PreviewObject>();
            foreach (IGH_Param output in Params.Output)
            {
                if (output is IGH_PreviewObject)
                {
                    IGH_PreviewObject preview = output as IGH_PreviewObject;
                    preview.Hidden = true;
                    previewList.Add(preview);
                }
            }
            // The four geometry outputs (Cs, BnC, BC, BJ) are the first preview-capable outputs,
            // so index 3 is BJ; only the joined bottom brep stays visible.
            previewList[3].Hidden = false;
            #endregion
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("43a75b20-b615-4fea-ab0f-f3791f944534");
    }
}
