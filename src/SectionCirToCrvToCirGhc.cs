/*
 * Wraps DM_Section.CreateCircleToCurveToCircle as a Grasshopper component. It reads a plane, a
 * curve, a subdivision count, a degree and a flip flag, builds a section on a fresh DM_Section,
 * and outputs the section with its U and V curve lists. A context menu item can connect sliders
 * and a toggle to any of the last three inputs that have nothing wired, so those values can be
 * adjusted on the canvas. The menu handler and the solver share only the input parameters: the
 * handler adds sources and then expires the solution, which makes Grasshopper call SolveInstance
 * again.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class SectionCirToCrvToCirGhc : GH_Component
    {
        /// <summary>
        /// Hidden exposure keeps the component off the ribbon panels.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public SectionCirToCrvToCirGhc() : base("截面圆->曲线->圆", "S: Cir2Crv2Cir", "Create a DM_Section which changes from a circle to a curve and then to a circle again.", "DM", "截面") { }

        /// <summary>
        /// Adds one item to the component's right-click menu. Its click handler does nothing when
        /// the component is not in a document. It checks inputs 2, 3 and 4 separately, so an input
        /// that already has a wire is left alone while the others get a new source.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem button = new ToolStripMenuItem();
            button.Text = "自动展开电池";
            button.Click += (object o, EventArgs e) => {
                GH_Document doc = this.OnPingDocument();
                if (doc != null)
                {
                    // Subdivision input: a whole-number slider from 2 to 50, seeded with the value
                    // the input currently stores, which is 10 unless it was changed. The pivot
                    // offset puts it 201 units left of and 10 units above the input's own pivot,
                    // beside its grip.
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
                        // The slider is added to the document and then wired as the input's
                        // source. From then on the slider, not the stored value, drives the input.
                        doc.AddObject(NumberSlider, false);
                        num.AddSource(NumberSlider);
                    }
                    // Degree input: a whole-number slider from 0 to 11, seeded from the stored
                    // degree, which is 5 by default.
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
                    // Flip input: a boolean toggle seeded from the stored flag, which is false by
                    // default. It is offset 150 units left and 11 units up instead of the 201 used
                    // for the sliders.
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
                    // Expiring with recompute set to true makes the new sources take effect at
                    // once.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(button);
        }

        /// <summary>
        /// The input order fixes the indices that the menu handler and SolveInstance use: 0 plane,
        /// 1 curve, 2 subdivision, 3 degree, 4 flip. Only the last three have defaults, so a plane
        /// and a curve must be connected before anything is solved.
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
        /// Any input that yields no data ends the solve with empty outputs. The values go unchanged
        /// to CreateCircleToCurveToCircle. A false result also leaves the outputs empty and adds no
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
            success = (new DM_Section()).CreateCircleToCurveToCircle(basePlane, uCrv, interval, degree, flip, out section);
            if (!success) return;
            // The section goes out as a generic item so other components can read it; its U and V
            // curve lists go to outputs 1 and 2.
            DA.SetData(0, section);
            DA.SetDataList(1, section.UCurves);
            DA.SetDataList(2, section.VCurves);
        }

        protected override System.Drawing.Bitmap Icon { get { return null; } }
        /// <summary>
        /// This fixed GUID is how saved definitions find the component, so changing it stops
        /// existing files from loading it.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("FCADB533-69E4-42EE-9D87-5CC4DFC1658A"); } }
    }
}
