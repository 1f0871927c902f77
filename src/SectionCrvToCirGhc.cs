/*
 * Wraps DM_Section.CreateCurveToCircle as a Grasshopper component. It reads a base plane, a curve,
 * a subdivision count, a degree and a flip flag, builds the section on a fresh DM_Section, and
 * outputs the section with its U and V curve lists. A right-click menu item connects sliders and a
 * toggle to whichever of the subdivision, degree and flip inputs have no wire, then expires the
 * solution. This causes SolveInstance to run again with the new sources.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class SectionCrvToCirGhc : GH_Component
    {
        /// <summary>
        /// Hidden exposure keeps the component off the ribbon panels.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public SectionCrvToCirGhc() : base("截面曲线->圆", "S: Crv2Cir", "Create a DM_Section which changes from a curve to a circle.", "DM", "截面") { }

        /// <summary>
        /// The click handler needs the component to be in a document; otherwise nothing happens. It
        /// looks at inputs 2, 3 and 4 one at a time and leaves any input that already has a source
        /// untouched.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem button = new ToolStripMenuItem();
            button.Text = "自动展开电池";
            button.Click += (object o, EventArgs e) => {
                GH_Document doc = this.OnPingDocument();
                if (doc != null)
                {
                    // Subdivision: a whole-number slider from 2 to 50, seeded with the stored
                    // value, 10 by default. It is placed 201 units left of and 10 units above the
                    // input's pivot.
                    if (this.Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param num = this.Params.Input[2];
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
                        // The slider is added to the document and then made the input's source.
                        // After that the slider value replaces the stored one.
                        doc.AddObject(NumberSlider, false);
                        num.AddSource(NumberSlider);
                    }
                    // Degree: a whole-number slider from 0 to 11, seeded with the stored value, 5
                    // by default.
                    if (this.Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param num = this.Params.Input[3];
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
                    // Flip: a boolean toggle seeded with the stored flag, false by default. It is
                    // placed 150 units left and 11 units up.
                    if (this.Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param num = this.Params.Input[4];
                        Grasshopper.Kernel.Special.GH_BooleanToggle booleanToggle = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        booleanToggle.CreateAttributes();
                        booleanToggle.Attributes.Pivot = new System.Drawing.PointF(num.Attributes.Pivot.X - 150, num.Attributes.Pivot.Y - 11);
                        booleanToggle.Name = num.Name;
                        booleanToggle.NickName = num.Name;
                        var oldParam = num as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        booleanToggle.Value = oldParam.PersistentData[0][0].Value;
                        doc.AddObject(booleanToggle, false);
                        num.AddSource(booleanToggle);
                    }
                    // Recompute at once so the new sources are used.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(button);
        }

        /// <summary>
        /// The inputs are indexed 0 plane, 1 curve, 2 subdivision, 3 degree, 4 flip, and both the
        /// menu handler and SolveInstance rely on these indices. Plane and curve have no defaults,
        /// so both must be supplied.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("作业面", "P", "BasePlane", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("细分", "S", "The count of divide each segment.", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("阶数", "D", "The degree of curves.", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("反转", "F", "Flip upper and lower u curves", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DM截面", "DM_S", "DM_Section", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线u", "Cu", "U Curves of DM_Section", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线v", "Cv", "V Curves of DM_Section", GH_ParamAccess.list);
        }
        /// <summary>
        /// Each GetData that finds no value ends the solve with empty outputs. The values reach
        /// CreateCurveToCircle unchanged. When it returns false, the outputs stay empty without any
        /// runtime message.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane basePlane = Plane.WorldXY;
            Curve uCrv = null;
            int interval = 0;
            int degree = 0;
            bool flip = false;
            if (!DA.GetData(0, ref basePlane)) return;
            if (!DA.GetData(1, ref uCrv)) return;
            if (!DA.GetData(2, ref interval)) return;
            if (!DA.GetData(3, ref degree)) return;
            if (!DA.GetData(4, ref flip)) return;
            bool success;
            DM_Section section;
            success = (new DM_Section()).CreateCurveToCircle(basePlane, uCrv, interval, degree, flip, out section);
            if (!success) return;
            // The section is output as a generic item for other DM components; its U and V curve
            // lists follow on outputs 1 and 2.
            DA.SetData(0, section);
            DA.SetDataList(1, section.UCurves);
            DA.SetDataList(2, section.VCurves);
        }

        protected override System.Drawing.Bitmap Icon { get { return null; } }
        /// <summary>
        /// This GUID is how saved definitions find the component, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("E813A196-408E-451A-92CC-B269FD9ED79A"); } }
    }
}
