/*
 * Grasshopper component that cleans up the corners of a pipe brep built along an open, planar rail
 * curve by passing the rail, the pipe and a set of shape, smoothing and tolerance settings to
 * DM_Brep.BrepFacePipeCornerClean. It outputs the resulting brep, the rib frames, rib curves,
 * profile curves and a success flag. A context-menu item creates sliders and toggles for unwired
 * inputs, seeds them from the inputs' stored values, wires them in and re-solves. SolveInstance
 * reads inputs by index, stops early when a required one is missing, falls back to the active
 * Rhino document tolerance, and calls the cleaning method only when Run is true. The input indices
 * in RegisterInputParams, the menu handler and SolveInstance must stay in step.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;
using System.Drawing;
using RENRITIA;
using System.Windows.Forms;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.Base;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Component shown under the "RENRITIA" tab, "曲面" panel; all geometry work is delegated to
    /// DM_Brep.
    /// </summary>
    public class SurfacePipeCornerCleanGhc : GH_Component
    {
        /// <summary>
        /// Arguments are, in order: display name, nickname, description, tab and panel.
        /// </summary>
        public SurfacePipeCornerCleanGhc()
          : base("管道转角清理", "BFPipeCornerClean",
            "Clean self-intersecting corners of a pipe. The pipe's rail must open and planar.",
            "RENRITIA", "曲面")
        { }

        /// <summary>
        /// Places the component in the second group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Adds one menu item that builds input controls on demand; nothing happens until it is
        /// clicked.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem cc = new ToolStripMenuItem();
            cc.Text = "自动展开电池";
            // Each block checks that its input has no wire, so clicking again never adds a second
            // control to an input that is already fed.
            cc.Click += new System.EventHandler((o, e) =>
            {
                // The component may not belong to a document yet, in which case there is nowhere
                // to place new objects and the click does nothing.
                GH_Document doc = OnPingDocument();

                if (doc != null)
                {
                    // Input 4 is corner smoothing; the slider spans 0 to 1 with two decimals, and
                    // its start value comes from the first item of the stored data, which is 0.0
                    // from registration.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_NumberSlider c = new GH_NumberSlider();
                        c.CreateAttributes();

                        c.Name = param.Name;
                        c.NickName = param.Name;
                        c.Slider.Minimum = new decimal(0);
                        c.Slider.Maximum = new decimal(1);
                        c.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> gh_Number = param as GH_PersistentParam<GH_Number>;
                        c.SetSliderValue((decimal)gh_Number.PersistentData.Branches[0][0].Value);
                        // Shifts the slider 211 units left and 10 up from the input grip so it
                        // sits beside the component.
                        c.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 211, param.Attributes.Pivot.Y - 10);
                        // The slider is added to the document before AddSource wires it, so the
                        // new source already belongs to the document.
                        doc.AddObject(c, false, int.MaxValue);
                        param.AddSource(c);
                    }

                    // Input 5 is the fillet radius; this slider runs from 0 to 2.
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[5];
                        GH_NumberSlider c = new GH_NumberSlider();
                        c.CreateAttributes();
                        c.Name = param.Name;
                        c.NickName = param.Name;
                        c.Slider.Minimum = new decimal(0);
                        c.Slider.Maximum = new decimal(2);
                        c.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> gh_Number = param as GH_PersistentParam<GH_Number>;
                        c.SetSliderValue((decimal)gh_Number.PersistentData.Branches[0][0].Value);
                        c.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 211, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(c, false, int.MaxValue);
                        param.AddSource(c);
                    }


                    //adj a
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[6];
                        GH_NumberSlider c = new GH_NumberSlider();
                        c.CreateAttributes();
                        c.Name = param.Name;
                        c.NickName = param.Name;
                        c.Slider.Minimum = new decimal(-10);
                        c.Slider.Maximum = new decimal(10);
                        c.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> gh_Number = param as GH_PersistentParam<GH_Number>;
                        c.SetSliderValue((decimal)gh_Number.PersistentData.Branches[0][0].Value);
                        c.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 211, param.Attributes.Pivot.Y - 10);
                        // A snap range at 0 lets the slider settle back on the neutral default of
                        // zero.
                        var list = new List<SliderSnapRange> { new SliderSnapRange(0M) };
                        c.Slider.SetSnapRanges(list);
                        doc.AddObject(c, false, int.MaxValue);
                        param.AddSource(c);
                    }

                    // Input 7, shape adjustment b, gets the same -10 to 10 range and zero snap as
                    // input 6.
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[7];
                        GH_NumberSlider c = new GH_NumberSlider();
                        c.CreateAttributes();
                        c.Name = param.Name;
                        c.NickName = param.Name;
                        c.Slider.Minimum = new decimal(-10);
                        c.Slider.Maximum = new decimal(10);
                        c.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> gh_Number = param as GH_PersistentParam<GH_Number>;
                        c.SetSliderValue((decimal)gh_Number.PersistentData.Branches[0][0].Value);
                        c.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 211, param.Attributes.Pivot.Y - 10);
                        var list = new List<SliderSnapRange> { new SliderSnapRange(0M) };
                        c.Slider.SetSnapRanges(list);
                        doc.AddObject(c, false, int.MaxValue);
                        param.AddSource(c);
                    }

                    // heighr adj
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[8];
                        GH_NumberSlider c = new GH_NumberSlider();
                        c.CreateAttributes();
                        c.Name = param.Name;
                        c.NickName = param.Name;
                        c.Slider.Minimum = new decimal(0);
                        c.Slider.Maximum = new decimal(1);
                        c.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> gh_Number = param as GH_PersistentParam<GH_Number>;
                        c.SetSliderValue((decimal)gh_Number.PersistentData.Branches[0][0].Value);
                        c.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 211, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(c, false, int.MaxValue);
                        param.AddSource(c);
                    }

                    // Input 10 is Same Height; toggles use a 140-unit left offset instead of 211,
                    // so they sit nearer the component than the sliders do.
                    if (Params.Input[10].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[10];
                        GH_BooleanToggle c = new GH_BooleanToggle();
                        c.CreateAttributes();
                        c.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        c.Name = param.Name;
                        c.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> gh_Number = param as GH_PersistentParam<GH_Boolean>;
                        c.Value = gh_Number.PersistentData.Branches[0][0].Value;
                        doc.AddObject(c, false, int.MaxValue);
                        param.AddSource(c);
                    }

                    // Input 11 is Run, seeded from its default of true.
                    if (Params.Input[11].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[11];
                        GH_BooleanToggle c = new GH_BooleanToggle();
                        c.CreateAttributes();
                        c.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        c.Name = param.Name;
                        c.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> gh_Number = param as GH_PersistentParam<GH_Boolean>;
                        c.Value = gh_Number.PersistentData.Branches[0][0].Value;
                        doc.AddObject(c, false, int.MaxValue);
                        param.AddSource(c);
                    }

                    // Recomputes the component so the newly wired sources feed the next solution.
                    ExpireSolution(true);
                }
            });

            menu.Items.Add(cc);
        }

        /// <summary>
        /// Registration order fixes the indices 0 to 11 used elsewhere; inserting or reordering an
        /// input shifts every later index.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("管道中线", "C", "Rail curve", GH_ParamAccess.item);
            pManager.AddBrepParameter("管道曲面", "S", "Pipe surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("构造数量", "N", "Rib count override. Default value uses input pipe's", GH_ParamAccess.item);
            pManager.AddNumberParameter("接缝位置", "SP", "Adjust pipe surface seam position. Default value tries 0.0 or 0.25.", GH_ParamAccess.item);
            pManager.AddNumberParameter(
              "转角光滑", "CS",
               "If coner smooth > 0.0, corner kinks will be removed.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter(
              "转角圆角", "FR",
               "Filleting radius for corner kinks, only work when Smooth value = 0.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter(
              "形状调节a", "Oa",
               "Increase or decrease this value to adjust overall shape, try value +-pipe radius.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter(
              "形状调节b", "Ob",
               "Increase or decrease this value to adjust overall shape, try value +-pipe radius.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter(
              "高度调节", "HA",
               "Adjust height of ribs, value ranged in 0 to 1", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager.AddBooleanParameter("同高", "SH", "Ture = Same height", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);


            // N, SP and T have no default, so they are marked optional; when left empty, GetData
            // returns false and the locals keep their starting values of 0, NaN and NaN.
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[9].Optional = true;
        }

        /// <summary>
        /// Output order 0 to 4 matches the SetData calls at the end of SolveInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Pipe Brep", GH_ParamAccess.item);
            pManager.AddPlaneParameter("平面表", "F", "Frames for rib curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("肋骨线", "R", "Rib curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("轮廓线", "P", "Profile curves", GH_ParamAccess.list);
            pManager.AddBooleanParameter("结果", "R", "True = Fixed", GH_ParamAccess.item);

            // Hides the viewport preview of the frames, rib curves and profile curves.
            Params.HideParameter(1);
            Params.HideParameter(2);
            Params.HideParameter(3);
        }

        /// <summary>
        /// Reads and checks inputs, runs the corner cleaning once per solution, and always writes
        /// all five outputs once the run is reached.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve rail_C = null;
            Brep pipe_S = null;
            int adjN = 0;
            // NaN marks an unset value; when SP is empty it is passed to the cleaning method
            // unchanged.
            double adjSeam = double.NaN;
            double smoothAngle = double.NaN;
            double filletRadius = double.NaN;
            double adjA = double.NaN;
            double adjB = double.NaN;
            double heightA = double.NaN;
            double tol = double.NaN;
            Boolean sameHeight = false;
            Boolean run = false;

            // A missing required input returns before any output is set, leaving the outputs
            // empty.
            if (!DA.GetData(0, ref rail_C)) return;
            if (!rail_C.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input rail curve is NOT vaild.");
                return;
            }
            if (!DA.GetData(1, ref pipe_S)) return;
            if (!pipe_S.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input brep is NOT vaild.");
                return;
            }

            // Return values are ignored here because N and SP are optional and keep their starting
            // values.
            DA.GetData(2, ref adjN);
            DA.GetData(3, ref adjSeam);
            if (!DA.GetData(4, ref smoothAngle)) return;
            if (!DA.GetData(5, ref filletRadius)) return;
            if (!DA.GetData(6, ref adjA)) return;
            if (!DA.GetData(7, ref adjB)) return;
            if (!DA.GetData(8, ref heightA)) return;

            DA.GetData(9, ref tol);
            // With T left empty, the tolerance becomes the active document's absolute model
            // tolerance.
            if (double.IsNaN(tol)) //Using doc's
            {
                var rhDoc = RhinoDoc.ActiveDoc;
                var docTol = rhDoc.ModelAbsoluteTolerance;
                var docAngle = rhDoc.ModelAngleToleranceRadians;

                tol = docTol;
            }
            // Rejects zero or negative tolerances, such as an input of 0, including any taken from
            // the document.
            if (tol <= 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0."); return; }

            if (!DA.GetData(10, ref sameHeight)) return;
            if (!DA.GetData(11, ref run)) return;            
            // With Run set to false, the component finishes without producing output.
            if (!run) return;

            // Run
            Brep pipeBrpFix = pipe_S;
            // The lists start empty, so if the call throws, the list outputs are written as empty
            // lists rather than skipped.
            List<Plane> ribRefPlanes = new List<Plane>();
            List<Curve> ribPolyCurves = new List<Curve>();
            List<Curve> disPolyCurves = new List<Curve>();
            Boolean fixed_ = false;
            DM_Brep dmB = new DM_Brep();
            

            // Only ArgumentException is caught and shown as a warning; fixed_ then stays false, so
            // the failure warning below is added as well.
            try
            {
                fixed_ = dmB.BrepFacePipeCornerClean(pipe_S, rail_C, adjSeam, smoothAngle, filletRadius, adjA, adjB, adjN, heightA, sameHeight, tol, out pipeBrpFix, out ribRefPlanes, out ribPolyCurves, out disPolyCurves);
            }
            catch (ArgumentException ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ex.Message);
            }

            // Covers both a false return and a caught exception.
            if (!fixed_)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Operation failed, try change pipe seam input. Output original.");
            }

            // The brep is written whatever the outcome; it starts as the input pipe and is
            // replaced by the brep the cleaning method returns.
            DA.SetData(0, pipeBrpFix);
            DA.SetDataList(1, ribRefPlanes);
            DA.SetDataList(2, ribPolyCurves);
            DA.SetDataList(3, disPolyCurves);
            DA.SetData(4, fixed_);
        }
        /// <summary>
        /// A null icon leaves Grasshopper to draw its default icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// This GUID identifies the component in saved definitions; changing it would stop existing
        /// files from finding the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("24516995-A910-4748-B287-EC46D5335E94"); }
        }
    }
}
