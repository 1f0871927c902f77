/*
 * Applies an edge gradient toward a grey level to a bitmap, as a hidden, obsolete Grasshopper
 * component. SolveInstance reads eight inputs by index, clamps the grey level to 0–255 and the
 * four widths and blend factor to 0–1. Only when the run flag is true does it call
 * DM_Bitmap.BitmapEdgeGradient and wrap the result; otherwise the incoming bitmap passes straight
 * through. A context-menu item wires a slider or toggle to each unconnected input after the
 * bitmap, seeds it from that input's stored value, and then re-solves.
 */
using RENRITIA.Properties;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// The obsolete mark and the hidden exposure below keep it out of the toolbar, while the fixed
    /// GUID at the end still lets saved documents that contain it load.
    /// </summary>
    [Obsolete]
    public class BmpEdgeGradientGhcOB : GH_Component
    {

        public BmpEdgeGradientGhcOB()
            : base("位图边框渐变*旧", "BmpEdgeGdtOB",
                "Add gradient effect from four edges",
                "DM", "位图")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;



        #region Append Special Component Menu

        /// <summary>
        /// Adds one menu item whose click handler does all the work, and only when the component
        /// belongs to a document, since it needs that document to place the new objects.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {

            ToolStripMenuItem expand_per = new ToolStripMenuItem();
            expand_per.Text = "自动展开电池";

            expand_per.Click += (object o, EventArgs e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // Each block acts only on an input with no sources, so an input that is
                    // already wired is left alone and clicking again adds nothing to it; input 0,
                    // the bitmap, never gets a control.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param old_A = Params.Input[1];

                        GH_NumberSlider num_A = new GH_NumberSlider();
                        num_A.CreateAttributes();
                        num_A.Name = old_A.Name;
                        num_A.NickName = old_A.Name;
                        num_A.Slider.Minimum = 0;
                        num_A.Slider.Maximum = 255;
                        num_A.Slider.DecimalPlaces = 0;
                        // Reads the first item of the first branch of persistent data, which is
                        // the registered default (0 here) unless the user set another, so the
                        // slider starts at the value the input already used.
                        GH_PersistentParam<GH_Integer> num_aP = old_A as GH_PersistentParam<GH_Integer>;
                        num_A.SetSliderValue(num_aP.PersistentData.Branches[0][0].Value);
                        List<SliderSnapRange> sliderRanges = new List<SliderSnapRange>();
                        // Adds a snap range built from 127 inside the 0–255 range.
                        sliderRanges.Add(new SliderSnapRange(127));
                        num_A.Slider.SetSnapRanges(sliderRanges);

                        // Places the slider 200 units left of and 10 units above the input's grip,
                        // so it sits beside the input it feeds.
                        num_A.Attributes.Pivot = new PointF(old_A.Attributes.Pivot.X - 200, old_A.Attributes.Pivot.Y - 10);

                        doc.AddObject(num_A, false);
                        // AddSource connects the slider's output to this input, which then has a
                        // source.
                        old_A.AddSource(num_A);


                    }

                    if (Params.Input[2].SourceCount == 0)
                    {
                        var old_A = Params.Input[2];

                        GH_NumberSlider num_A = new GH_NumberSlider();
                        num_A.CreateAttributes();
                        num_A.Name = old_A.Name;
                        num_A.NickName = old_A.Name;
                        // These 0–1 sliders with two decimals match the clamp that SolveInstance
                        // applies to inputs 2–6.
                        num_A.Slider.Minimum = 0;
                        num_A.Slider.Maximum = 1;
                        num_A.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> num_aP = old_A as GH_PersistentParam<GH_Number>;
                        // The stored double is cast to decimal because SetSliderValue takes a
                        // decimal.
                        num_A.SetSliderValue((decimal)num_aP.PersistentData.Branches[0][0].Value);

                        num_A.Attributes.Pivot = new PointF(old_A.Attributes.Pivot.X - 200, old_A.Attributes.Pivot.Y - 10);

                        doc.AddObject(num_A, false);
                        old_A.AddSource(num_A);

                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var old_A = Params.Input[3];

                        GH_NumberSlider num_A = new GH_NumberSlider();
                        num_A.CreateAttributes();
                        num_A.Name = old_A.Name;
                        num_A.NickName = old_A.Name;
                        num_A.Slider.Minimum = 0;
                        num_A.Slider.Maximum = 1;
                        num_A.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> num_aP = old_A as GH_PersistentParam<GH_Number>;
                        num_A.SetSliderValue((decimal)num_aP.PersistentData.Branches[0][0].Value);

                        num_A.Attributes.Pivot = new PointF(old_A.Attributes.Pivot.X - 200, old_A.Attributes.Pivot.Y - 10);

                        doc.AddObject(num_A, false);
                        old_A.AddSource(num_A);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var old_A = Params.Input[4];

                        GH_NumberSlider num_A = new GH_NumberSlider();
                        num_A.CreateAttributes();
                        num_A.Name = old_A.Name;
                        num_A.NickName = old_A.Name;
                        num_A.Slider.Minimum = 0;
                        num_A.Slider.Maximum = 1;
                        num_A.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> num_aP = old_A as GH_PersistentParam<GH_Number>;
                        num_A.SetSliderValue((decimal)num_aP.PersistentData.Branches[0][0].Value);

                        num_A.Attributes.Pivot = new PointF(old_A.Attributes.Pivot.X - 200, old_A.Attributes.Pivot.Y - 10);

                        doc.AddObject(num_A, false);
                        old_A.AddSource(num_A);

                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param old_A = Params.Input[5];

                        GH_NumberSlider num_A = new GH_NumberSlider();
                        num_A.CreateAttributes();
                        num_A.Name = old_A.Name;
                        num_A.NickName = old_A.Name;
                        num_A.Slider.Minimum = 0;
                        num_A.Slider.Maximum = 1;
                        num_A.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> num_aP = old_A as GH_PersistentParam<GH_Number>;
                        num_A.SetSliderValue((decimal)num_aP.PersistentData.Branches[0][0].Value);

                        num_A.Attributes.Pivot = new PointF(old_A.Attributes.Pivot.X - 200, old_A.Attributes.Pivot.Y - 10);

                        doc.AddObject(num_A, false);
                        old_A.AddSource(num_A);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var old_A = Params.Input[6];

                        GH_NumberSlider num_A = new GH_NumberSlider();
                        num_A.CreateAttributes();
                        num_A.Name = old_A.Name;
                        num_A.NickName = old_A.Name;
                        num_A.Slider.Minimum = 0;
                        num_A.Slider.Maximum = 1;
                        num_A.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> num_aP = old_A as GH_PersistentParam<GH_Number>;
                        num_A.SetSliderValue((decimal)num_aP.PersistentData.Branches[0][0].Value);

                        num_A.Attributes.Pivot = new PointF(old_A.Attributes.Pivot.X - 200, old_A.Attributes.Pivot.Y - 10);

                        doc.AddObject(num_A, false);
                        old_A.AddSource(num_A);

                    }


                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param old_A = Params.Input[7]; ;

                        // The run input gets a toggle instead of a slider, seeded from its stored
                        // default of false and placed 140 units left and 11 up.
                        GH_BooleanToggle bool_A = new GH_BooleanToggle();
                        bool_A.CreateAttributes();
                        bool_A.Name = old_A.Name;
                        bool_A.NickName = old_A.Name;
                        GH_PersistentParam<GH_Boolean> num_aP = old_A as GH_PersistentParam<GH_Boolean>;
                        bool_A.Value = num_aP.PersistentData.Branches[0][0].Value;

                        bool_A.Attributes.Pivot = new PointF(old_A.Attributes.Pivot.X - 140, old_A.Attributes.Pivot.Y - 11);

                        doc.AddObject(bool_A, false);
                        old_A.AddSource(bool_A);
                    }



                    // Expires and recomputes the solution so the new sources feed the component at
                    // once.
                    ExpireSolution(true);
                }
            };

            menu.Items.Add(expand_per);

        }

        #endregion


        /// <summary>
        /// The registration order sets the input indices that both the menu handler and
        /// SolveInstance use, so reordering these lines breaks both.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("颜色", "C", "Edge colour [0, 255]", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("东", "E", "Bottom edge width", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("南", "S", "Top edge width", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("西", "W", "Right edge width", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("北", "N", "Left edge width", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("混系", "BF", "Blend factor", GH_ParamAccess.item, 0.1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        /// <summary>
        /// Gathers the inputs by index, clamps them, and either runs the gradient or forwards the
        /// input bitmap unchanged.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmp = null;
            int color = 0;
            double eastEdge = 0, southEdge = 0, westEdge = 0, northEdge = 0, blendFactor = 0;
            bool run = false;

            // If any input yields no data the method returns early and sets no output for this
            // solve.
            if (!DA.GetData(0, ref bmp)) return;
            if (!DA.GetData(1, ref color)) return;
            // Out-of-range values are clamped instead of rejected, for example 300 becomes 255 and
            // -5 becomes 0.
            color = Math.Max(0, Math.Min(255, color));
            if (!DA.GetData(2, ref eastEdge)) return;
            // Widths are clamped to 0–1 the same way, so an east width of 1.4 becomes 1 and -0.2
            // becomes 0.
            eastEdge = Math.Max(0, Math.Min(1, eastEdge));
            if (!DA.GetData(3, ref southEdge)) return;
            southEdge = Math.Max(0, Math.Min(1, southEdge));
            if (!DA.GetData(4, ref westEdge)) return;
            westEdge = Math.Max(0, Math.Min(1, westEdge));
            if (!DA.GetData(5, ref northEdge)) return;
            northEdge = Math.Max(0, Math.Min(1, northEdge));
            if (!DA.GetData(6, ref blendFactor)) return;
            blendFactor = Math.Max(0, Math.Min(1, blendFactor));
            if (!DA.GetData(7, ref run)) return;
            if (run)
            {
                var b = bmp.Bmp;
                // The single grey level fills all three channels with full alpha, for example 128
                // gives (128, 128, 128).
                Color c = Color.FromArgb(color, color, color);
                // The widths go in east, south, west, north order, and the final 0.5 is a fixed
                // argument that no input exposes.
                var o = new DM_Bitmap().BitmapEdgeGradient(b, c, eastEdge, southEdge, westEdge, northEdge, blendFactor, 0.5);
                bmp = new DM_Bitmap(o);
            }
            // When run is false this is the same bitmap object that came in.
            DA.SetData(0, bmp);
        }

        protected override System.Drawing.Bitmap Icon => Resources.BmpEdgeGradientIcon;


        /// <summary>
        /// Grasshopper uses this constant to match saved instances to this class, so changing it
        /// stops existing documents from finding the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("915dfa8c-7361-462e-ba4c-54370271379f"); }
        }
    }
}
