/*
 * Builds a DM_Section from lists of planes and curves through DM_Section.CreateCrvsSection, then
 * outputs the section with its U and V curves. The solver reads every input and stops when the run
 * flag is false. It then fills in defaults: one world XY plane when no plane arrives, and one
 * rebuilt unit circle when no curve arrives. Next it compares the plane and curve counts and
 * builds the section, reporting problems as runtime errors. A context menu item puts sliders or a
 * toggle on any unwired input among the index, subdivision, degree and run inputs, then triggers a
 * recompute.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class SectionCreateGhc : GH_Component
    {
        /// <summary>
        /// Primary exposure places the component in the first group of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public SectionCreateGhc() : base("DM截面创建", "SectionCreate", "Create a DM_Section", "DM", "截面") { }

        /// <summary>
        /// Handles inputs 2 to 5 one by one, and only an input with no connected source gets a new
        /// object. The whole handler is skipped when the component is not in a document.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem button = new ToolStripMenuItem();
            button.Text = "自动展开电池";
            button.Click += (object o, EventArgs e) => {
                GH_Document doc = this.OnPingDocument();
                if (doc != null)
                {
                    // Major curve index: a whole-number slider from 0 to 10, seeded from the
                    // stored index, which is 0 by default. It sits 201 units left of and 10 units
                    // above the input's pivot.
                    if (this.Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param num = this.Params.Input[2];
                        Grasshopper.Kernel.Special.GH_NumberSlider NumberSlider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        NumberSlider.CreateAttributes();
                        NumberSlider.Name = num.Name;
                        NumberSlider.NickName = num.Name;
                        NumberSlider.Slider.Minimum = 0;
                        NumberSlider.Slider.Maximum = 10;
                        NumberSlider.Slider.DecimalPlaces = 0;
                        var oldParam = num as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                        NumberSlider.SetSliderValue(oldParam.PersistentData[0][0].Value);
                        NumberSlider.Attributes.Pivot = new System.Drawing.PointF(num.Attributes.Pivot.X - 201, num.Attributes.Pivot.Y - 10);
                        // Adding the slider to the document and then making it the input's source
                        // means the stored value is no longer used for this input.
                        doc.AddObject(NumberSlider, false);
                        num.AddSource(NumberSlider);
                    }
                    // Subdivision: a whole-number slider from 2 to 50, seeded from the stored
                    // count, which is 10 by default.
                    if (this.Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param num = this.Params.Input[3];
                        Grasshopper.Kernel.Special.GH_NumberSlider NumberSlider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        NumberSlider.CreateAttributes();
                        NumberSlider.Name = num.Name;
                        NumberSlider.NickName = num.Name;
                        NumberSlider.Slider.Minimum = 2;
                        NumberSlider.Slider.Maximum = 50;
                        NumberSlider.Slider.DecimalPlaces = 0;
                        var oldParam = num as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                        NumberSlider.SetSliderValue(oldParam.PersistentData[0][0].Value);
                        NumberSlider.Attributes.Pivot = new System.Drawing.PointF(num.Attributes.Pivot.X - 201, num.Attributes.Pivot.Y - 10);
                        doc.AddObject(NumberSlider, false);
                        num.AddSource(NumberSlider);
                    }
                    // Degree: a whole-number slider from 0 to 11, seeded from the stored degree,
                    // which is 5 by default.
                    if (this.Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param num = this.Params.Input[4];
                        Grasshopper.Kernel.Special.GH_NumberSlider NumberSlider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        NumberSlider.CreateAttributes();
                        NumberSlider.Name = num.Name;
                        NumberSlider.NickName = num.Name;
                        NumberSlider.Slider.Minimum = 0;
                        NumberSlider.Slider.Maximum = 11;
                        NumberSlider.Slider.DecimalPlaces = 0;
                        var oldParam = num as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                        NumberSlider.SetSliderValue(oldParam.PersistentData[0][0].Value);
                        NumberSlider.Attributes.Pivot = new System.Drawing.PointF(num.Attributes.Pivot.X - 201, num.Attributes.Pivot.Y - 10);
                        doc.AddObject(NumberSlider, false);
                        num.AddSource(NumberSlider);
                    }
                    // Run flag: a toggle seeded from the stored flag, which is true by default. It
                    // is offset 140 units left instead of the 201 used for the sliders.
                    if (this.Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param num = this.Params.Input[5];
                        Grasshopper.Kernel.Special.GH_BooleanToggle booleanToggle = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        booleanToggle.CreateAttributes();
                        booleanToggle.Attributes.Pivot = new System.Drawing.PointF(num.Attributes.Pivot.X - 140, num.Attributes.Pivot.Y - 11);
                        booleanToggle.Name = num.Name;
                        booleanToggle.NickName = num.Name;
                        var oldParam = num as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        booleanToggle.Value = oldParam.PersistentData[0][0].Value;
                        doc.AddObject(booleanToggle, false);
                        num.AddSource(booleanToggle);
                    }
                    // Recompute so the new sources are read straight away.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(button);
        }

        /// <summary>
        /// The index order is what the menu handler and SolveInstance rely on: 0 planes, 1 curves,
        /// 2 index, 3 subdivision, 4 degree, 5 run. Planes and curves are optional lists, so the
        /// component can solve with neither connected. The other four inputs carry defaults.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("平面", "P", "Plane", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.list);
            var p = pManager.AddIntegerParameter("序号", "I", "Major curve index.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("细分", "S", "The count of divide each segment.", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("阶数", "D", "The degree of curves.", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DM截面", "DM_S", "DM_Section", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线u", "Cu", "U Curves of DM_Section", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线v", "Cv", "V Curves of DM_Section", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var planes = new List<Plane>();
            var crvs = new List<Curve>();
            int indx = 0;
            int interval = 0;
            int degree = 0;
            bool run = false;
            // These return values are not checked. An unconnected optional input just leaves its
            // list empty, and the default blocks below handle that case.
            DA.GetDataList(0, planes);
            DA.GetDataList(1, crvs);
            if (!DA.GetData(2, ref indx)) return;
            if (!DA.GetData(3, ref interval)) return;
            if (!DA.GetData(4, ref degree)) return;
            if (!DA.GetData(5, ref run)) return;
            // With run set to false, the solve ends before any geometry is built and every output
            // stays empty.
            if (!run) return;
            // Example: with nothing wired to P or C, this adds one world XY plane and the next
            // block adds one curve. Both counts are then 1, and the equality check below passes.
            if (planes == null || planes.Count == 0)
            {
                planes.Add(Plane.WorldXY);
            }
            // With no curves supplied, the component uses a unit circle on world XY. Here the
            // subdivision count is clamped to the range 5 to 11. For example, an input of 20
            // becomes 11 and an input of 2 becomes 5. The control point count passed on is that
            // clamped count, raised above the degree when needed. For example, a count of 7 with a
            // degree of 5 gives 7 control points of degree 5. The
            // clamped count also replaces the interval that is passed to CreateCrvsSection further
            // down.
            if (crvs == null || crvs.Count == 0)
            {
                // The plain conversion of the circle and the degree-controlled conversion are both
                // passed to RebuildPeriodicCurve. Only its second out value, nn, is used as the
                // default curve.
                var c = new Circle(Plane.WorldXY, 1);
                var un = c.ToNurbsCurve();
                interval = Math.Max(5, Math.Min(11, interval));
                var vn = c.ToNurbsCurve(degree, Math.Max(interval, degree + 1));
                var crv = new DM_Curve();
                crv.RebuildPeriodicCurve(un, Plane.WorldXY, 1, vn, out var er, out var nn);
                crvs.Add(nn);
            }
            // If two planes arrive but no curves, the counts here are 2 and 1. At this point only
            // an error message is added. CreateCrvsSection is still called, and its return value
            // decides whether anything is output.
            if (!(planes.Count == crvs.Count))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The count of planes and curvs MUST be equal.");
            }
            bool success;
            DM_Section section;
            // The fresh DM_Section only serves to call the method; the built section comes back
            // through the out parameter. A false return adds an error and leaves the outputs
            // empty.
            success = (new DM_Section()).CreateCrvsSection(planes, crvs, indx, interval, degree, out section);
            if (!success)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot get section.");
                return;
            }
            // The section goes out as a generic item, and its U and V curve lists go to outputs 1
            // and 2.
            DA.SetData(0, section);
            DA.SetDataList(1, section.UCurves);
            DA.SetDataList(2, section.VCurves);
        }

        protected override System.Drawing.Bitmap Icon { get { return null; } }
        /// <summary>
        /// This fixed GUID identifies the component in saved definitions, so changing it breaks
        /// loading of existing files.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("74920B8A-934B-4E07-99F7-D9BBDE8747B3"); } }
    }
}
