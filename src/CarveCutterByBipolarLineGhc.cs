/*
 * Validates a single-face brep and a set of cutting settings, hands them to
 * DM_Carve.CreateCutterByBipolarLine, and publishes the drawing lines, blade edges, sample data
 * and cutter breps it returns. The input and output indices are hard-coded in three places:
 * registration, the validation in SolveInstance, and the context-menu handler that builds source
 * widgets. Any reordering of parameters has to be made in all three. After a successful solve,
 * preview is switched off on every previewable output except the last one, so by default only the
 * cutters are drawn.
 */
using System;
using System.Collections.Generic;

using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Collections;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Undo;
using Grasshopper.Kernel.Undo.Actions;

using Accord.Math.Geometry;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Each slot index used below (0 to 8 for inputs, 0 to 8 for outputs) refers to the order in
    /// which the parameters are registered.
    /// </summary>
    public class CarveCutterByBipolarLineGhc : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public CarveCutterByBipolarLineGhc()
          : base("车刻刀刃生成经度方向", "CutterByBipolarLine",
              "Create cutters by bipolar lines",
              "RENRITIA", "杯子")
        {
        }
        /// <summary>
        /// Senary places the component in the sixth exposure group of its subcategory panel, next
        /// to CarveCanvasCreateGhc.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Auto generate input sliders and panel.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // ===============================
            // 添加菜单栏 一键连接输入参数
            // ===============================
            ToolStripMenuItem mi1 = new ToolStripMenuItem();
            // Adds a context-menu entry that creates a panel, slider or toggle for each supported
            // input that has nothing wired into it, then re-solves once.
            mi1.Text = "自动展开电池";
            mi1.Click += delegate (Object o, EventArgs e)
            {
                // OnPingDocument is null while the component is not on a canvas, and then there is
                // no document to add widgets to.
                GH_Document doc = OnPingDocument();
                if (doc == null) return;

                // 为Interval生成Panel
                if (this.Params.Input[1].SourceCount == 0)
                {
                    // Input 1 is the U interval; the block runs only when the input has no
                    // sources, so existing wires are never replaced.
                    IGH_Param param = this.Params.Input[1];
                    GH_Panel p = new GH_Panel();
                    p.CreateAttributes();
                    p.Name = param.Name;
                    p.NickName = param.Name;
                    p.Properties.DrawPaths = false;

                    // The cast matches the AddIntervalParameter registration; Branches[0][0] reads
                    // the first stored value, which is either the registered default (0,1) or
                    // whatever the user typed into the parameter.
                    GH_PersistentParam<GH_Interval> gHparam = param as GH_PersistentParam<GH_Interval>;

                    // The panel holds the interval's text form, which Grasshopper parses back into
                    // an Interval when the panel feeds the input.
                    p.SetUserText(gHparam.PersistentData.Branches[0][0].Value.ToString());

                    // The offsets place the 80 by 20 panel to the left of the input grip and about
                    // one row higher, so it does not cover the component.
                    p.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 19);
                    p.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 80, 20);

                    // The update flag is false, so adding the object does not trigger a solve; a
                    // single ExpireSolution at the end recomputes after every widget is connected.
                    doc.AddObject(p, false);

                    param.AddSource(p);
                }

                // 为Interval生成Panel
                if (this.Params.Input[2].SourceCount == 0)
                {
                    // Input 2 is the V interval, handled the same way as U; its registered default
                    // is (0.2,0.5).
                    IGH_Param param = this.Params.Input[2];
                    GH_Panel p = new GH_Panel();
                    p.CreateAttributes();
                    p.Name = param.Name;
                    p.NickName = param.Name;
                    p.Properties.DrawPaths = false;

                    GH_PersistentParam<GH_Interval> gHparam = param as GH_PersistentParam<GH_Interval>;

                    p.SetUserText(gHparam.PersistentData.Branches[0][0].Value.ToString());

                    p.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 19);
                    p.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 80, 20);

                    doc.AddObject(p, false);

                    param.AddSource(p);
                }

                // 为数量u生成Slider
                if (this.Params.Input[3].SourceCount == 0)
                {
                    // Input 3 is the U count; the slider runs from 0 to 15 in whole numbers, which
                    // holds the default of 4 but caps counts entered through the slider at 15.
                    IGH_Param param = this.Params.Input[3];
                    GH_NumberSlider numberSlider = new GH_NumberSlider();
                    numberSlider.CreateAttributes();
                    numberSlider.Name = param.Name;
                    numberSlider.NickName = param.Name;
                    numberSlider.Slider.Minimum = 0M;
                    numberSlider.Slider.Maximum = 15M;
                    numberSlider.Slider.DecimalPlaces = 0;

                    GH_PersistentParam<GH_Integer> gHparam = param as GH_PersistentParam<GH_Integer>;

                    // The integer value widens implicitly to the decimal that SetSliderValue
                    // takes.
                    numberSlider.SetSliderValue(gHparam.PersistentData.Branches[0][0].Value);
                    numberSlider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);

                    doc.AddObject(numberSlider, false);

                    param.AddSource(numberSlider);
                }

                // 为刀刃深度生成Slider
                if (this.Params.Input[4].SourceCount == 0)
                {
                    // Input 4 is the blade depth; the slider spans 0 to 1 with two decimals, and
                    // the default 0.5 lies inside it.
                    IGH_Param param = this.Params.Input[4];
                    GH_NumberSlider numberSlider = new GH_NumberSlider();
                    numberSlider.CreateAttributes();
                    numberSlider.Name = param.Name;
                    numberSlider.NickName = param.Name;
                    numberSlider.Slider.Minimum = 0M;
                    numberSlider.Slider.Maximum = 1M;
                    numberSlider.Slider.DecimalPlaces = 2;

                    GH_PersistentParam<GH_Number> gHparam = param as GH_PersistentParam<GH_Number>;

                    // Persistent numbers are doubles, so they are cast to decimal for the slider.
                    numberSlider.SetSliderValue((decimal)gHparam.PersistentData.Branches[0][0].Value);
                    numberSlider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);

                    doc.AddObject(numberSlider, false);

                    param.AddSource(numberSlider);
                }

                // 为刀刃宽度生成Slider
                if (this.Params.Input[5].SourceCount == 0)
                {
                    // Input 5 is the blade width, on a 0 to 10 slider; the default of 4 fits, and
                    // a slider value of 0 would be rejected by the width check in SolveInstance.
                    IGH_Param param = this.Params.Input[5];
                    GH_NumberSlider numberSlider = new GH_NumberSlider();
                    numberSlider.CreateAttributes();
                    numberSlider.Name = param.Name;
                    numberSlider.NickName = param.Name;
                    numberSlider.Slider.Minimum = 0M;
                    numberSlider.Slider.Maximum = 10M;
                    numberSlider.Slider.DecimalPlaces = 2;

                    GH_PersistentParam<GH_Number> gHparam = param as GH_PersistentParam<GH_Number>;
                    numberSlider.SetSliderValue((decimal)gHparam.PersistentData.Branches[0][0].Value);
                    numberSlider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);

                    doc.AddObject(numberSlider, false);

                    param.AddSource(numberSlider);
                }

                // 为计算生成Boolean
                if (this.Params.Input[8].SourceCount == 0)
                {
                    // Input 8 is the run flag; inputs 0, 6 and 7 (brep, taper flag, tolerance) get
                    // no widget from this menu.
                    IGH_Param param = this.Params.Input[8];
                    GH_BooleanToggle bt = new GH_BooleanToggle();
                    bt.CreateAttributes();
                    bt.Name = param.Name;
                    bt.NickName = param.Name;

                    GH_PersistentParam<GH_Boolean> gHparam = param as GH_PersistentParam<GH_Boolean>;
                    // The toggle starts in the same state as the parameter's stored value, true by
                    // default.
                    bt.Value = gHparam.PersistentData.Branches[0][0].Value;

                    bt.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);

                    doc.AddObject(bt, false);

                    param.AddSource(bt);
                }
                // Passing true recomputes immediately, so the new sources take effect without a
                // further user action.
                ExpireSolution(true);
            };
            menu.Items.Add(mi1);
        }
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Index 0; SolveInstance requires exactly one face.
            pManager.AddBrepParameter("曲面", "S", "Brep face to be referred", GH_ParamAccess.item);
            // Defaults given here become the persistent data that the menu handler reads with
            // Branches[0][0].
            pManager.AddIntervalParameter("范围u", "Ru", "The domian of U direction", GH_ParamAccess.item, new Interval(0, 1));
            pManager.AddIntervalParameter("范围v", "Rv", "The domian of V direction, effects lines' length", GH_ParamAccess.item, new Interval(0.2, 0.5));
            pManager.AddIntegerParameter("数量u", "Cu", "The number to divide interval U", GH_ParamAccess.item, 4);
            pManager.AddNumberParameter("刀刃深度", "D", "The depth cutting in brep", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("刀刃宽度", "W", "The width of cutter's blade", GH_ParamAccess.item, 4);
            pManager.AddBooleanParameter("刀刃收尾", "E", "True = taper ends", GH_ParamAccess.item, true);

            // Index 7 has no default, so when it is unwired no value is supplied and farTol keeps
            // its NaN initial value.
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // Marking index 7 optional stops the component from reporting a missing input when the
            // tolerance is left empty.
            pManager[7].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output order here must match the SetData calls at indices 0 through 8 in
            // SolveInstance.
            pManager.AddTextParameter("信息", "I", "Output running information", GH_ParamAccess.item);
            pManager.AddCurveParameter("uv线", "uvL", "The drawing line curves on [0, 1]", GH_ParamAccess.list);
            pManager.AddPointParameter("uv点", "uvP", "The uv cooridinates of dividing points of drawing curves", GH_ParamAccess.tree);
            pManager.AddCurveParameter("刀刃曲线", "BC", "The edge of blade", GH_ParamAccess.tree);
            pManager.AddNumberParameter("刀刃参数", "t", "The parameters t on the edge of blade", GH_ParamAccess.tree);
            pManager.AddPointParameter("刀刃点", "p", "The dividing points on the edge of blade", GH_ParamAccess.tree);
            pManager.AddVectorParameter("刀刃法线", "N", "The normals of blade points on referring brep face", GH_ParamAccess.tree);
            pManager.AddVectorParameter("刀刃切线", "T", "The tangents of blade points on referring brep and perpandicular to blade edge", GH_ParamAccess.tree);

            // Last registered output; because it is previewable, it is the one left visible after
            // the preview pass.
            pManager.AddBrepParameter("刀刃", "CB", "The cutter brep", GH_ParamAccess.list);
        }
        /// <summary>
        /// Reads and checks each input in index order, returning at the first failure with an error
        /// message so that no partial output is set, then runs the carve and writes all outputs on
        /// success.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region //===============================领取输入 + 数据验证===================================
            // These initial values are overwritten by GetData; only farTol's NaN survives, and
            // only when input 7 has no data.
            Brep refBrep = null;
            Interval uDomain = new Interval(0, 1);
            Interval vDomain = new Interval(0.2, 0.5);
            int uCount = 4;
            double BladeDepth = 0.5;
            double BladeWidth = 4;
            double farTol = double.NaN;
            bool bladeTipped = true;
            bool run = true;

            // -----------
            // 得到曲面
            // -----------
            // 领取输入
            if (!DA.GetData(0, ref refBrep)) return;
            // 检查曲面基础数据
            if (!refBrep.IsValid)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input refBrepFace is not a valid brep");
                return;
            }

            // A brep with two or more faces is rejected here before any interval check.
            if (refBrep.Faces.Count != 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The input refBrepFace should only contains one face.");
                return;
            }

            // -----------
            // 得到范围 + 个数
            // -----------
            // 领取输入
            if (!DA.GetData(1, ref uDomain)) return;
            // 检查
            if (uDomain.T0 < 0 || uDomain.T1 > 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The input IntervalU should be in [0, 1]");
                return;
            }
            // IsIncreasing requires T0 < T1, so a reversed (0.8,0.2) or a singleton (0.5,0.5) is
            // rejected.
            if (!uDomain.IsIncreasing)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The input IntervalU should be increased");
                return;
            }

            // 领取输入
            if (!DA.GetData(2, ref vDomain)) return;
            // 检查

            if (vDomain.T0 == 0 || vDomain.T1 == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The input IntervalV cannot end or start at 0. Because boolean substaction goes wrong at edge.");
                return;
            }

            if (!vDomain.IsIncreasing)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The input IntervalV should be increased");
                return;
            }

            // 领取输入
            if (!DA.GetData(3, ref uCount)) return;
            // 检查
            if (uCount < 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The input U_Count should be positive integer.");
                return;
            }

            // 领取输入
            if (!DA.GetData(4, ref BladeDepth)) return;

            // 领取输入
            if (!DA.GetData(5, ref BladeWidth)) return;
            // 检查
            if (BladeWidth <= 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                   "BladeWidth should large than 0.");
                return; ;
            }
            // 领取输入
            if (!DA.GetData(6, ref bladeTipped)) return;

            // 领取输入
            DA.GetData(7, ref farTol);
            // 检查
            if (double.IsNaN(farTol))
            {
                // With NaN, the tolerance falls back to the active Rhino document's absolute model
                // tolerance.
                var rh_doc = RhinoDoc.ActiveDoc;
                double abstol = rh_doc.ModelAbsoluteTolerance;
                double rads = rh_doc.ModelAngleToleranceRadians;
                farTol = abstol;
            }
            // This runs after the fallback, so it catches a zero or negative value supplied by the
            // user, such as -0.01.
            if (farTol <= 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The input Tolerance should be larger than 0.");
                return;
            }

            // 领取输入
            if (!DA.GetData(8, ref run)) return;
            // 判断
            if (!run) return;
            #endregion

            #region //===============================核心运算区===================================
            // This text is written to output 0 only on the success branch.
            string info = "Success";
            bool success = false;

            List<LineCurve> out_drawCurves;
            DataTree<Point2d> out_drawCurvesDividePts;

            DataTree<Curve> out_bladeEdges;
            DataTree<double> out_bladeEdgePts_ts;
            DataTree<Point3d> out_bladeEdgePts_pts;
            DataTree<Vector3d> out_bladeEdgePts_planeN;
            DataTree<Vector3d> out_bladeEdgePts_tangent;

            List<Brep> out_CutterBreps;

            DM_Carve carve = new DM_Carve(refBrep);
            // All nine results come back through out parameters, and the returned bool decides
            // whether any of them are published.
            success = carve.CreateCutterByBipolarLine(
                uDomain, vDomain, uCount,
                BladeDepth, BladeWidth, farTol, bladeTipped,
                out out_drawCurves, out out_drawCurvesDividePts,
                out out_bladeEdges, out out_bladeEdgePts_ts, out out_bladeEdgePts_pts,
                out out_bladeEdgePts_planeN, out out_bladeEdgePts_tangent, out out_CutterBreps);

            switch (success)
            {
                case false:
                    // On failure no SetData call is made, so every output stays empty while the
                    // error is shown on the component.
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "FAILED. Please check interval and uCount.");
                    info = "FAILED. Please check interval and uCount.";
                    break;

                case true:
                    DA.SetData(0, info);

                    // Draw lines go out as a flat list; point, edge, parameter and vector results
                    // keep DM_Carve's tree structure.
                    DA.SetDataList(1, out_drawCurves);
                    DA.SetDataTree(2, out_drawCurvesDividePts);

                    DA.SetDataTree(3, out_bladeEdges);
                    DA.SetDataTree(4, out_bladeEdgePts_ts);
                    DA.SetDataTree(5, out_bladeEdgePts_pts);
                    DA.SetDataTree(6, out_bladeEdgePts_planeN);
                    DA.SetDataTree(7, out_bladeEdgePts_tangent);

                    DA.SetDataList(8, out_CutterBreps);

                    // 隐藏上一个输出
                    List<IGH_PreviewObject> previewObjects = new List<IGH_PreviewObject>();
                    // Hides the preview of every previewable output and collects them in order, so
                    // the last collected one can be shown again.
                    foreach (var param in Params.Output)
                    {
                        if (param is IGH_PreviewObject)
                        {
                            IGH_PreviewObject previewObj = param as IGH_PreviewObject;
                            previewObj.Hidden = true;
                            previewObjects.Add(previewObj);
                        }
                    }
                    // The last previewable output is the cutter brep list, so only the cutters
                    // stay visible in the viewport.
                    previewObjects[previewObjects.Count - 1].Hidden = false;
                    return;
            }
            #endregion
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("786ac90c-2fb8-42f7-8eb5-ffc980b3adab");
    }
}
