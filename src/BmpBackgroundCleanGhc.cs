/*
 * Builds a Grasshopper component that takes a bitmap and hands it, with a fill colour, four
 * per-side counts, a threshold, a denoise level and any extra points, to
 * DM_Bitmap.BitmapBackgroundClean. SolveInstance reads the ten inputs in index order, clamps the
 * threshold to [0,1] and calls the cleaning method only while the run toggle is true. When the
 * toggle is false, the incoming bitmap and colour pass straight through. A context-menu item
 * places and wires a point parameter, colour swatch, sliders and toggle onto each unconnected
 * input, seeding them from the values stored on those inputs, then triggers a new solution.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using RENRITIA.Properties;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Ten inputs and three outputs; every input index used by the menu handler and SolveInstance
    /// must stay in step with the order registered below.
    /// </summary>
    public class BmpBackgroundCleanGhc : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description, tab "DM" and the subcategory under
        /// which the component appears.
        /// </summary>
        public BmpBackgroundCleanGhc() : base("位图背景清理", "BmpBGClean", "Flood filling with specified colour starting from specified point.", "DM", "位图")
        {
            
        }
        /// <summary>
        /// Places the component in the secondary group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Adds one menu entry that attaches source objects to whichever inputs have no wires, so
        /// the component can be driven from the canvas without manual setup.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                // OnPingDocument yields null when the component is not in a document, and then
                // nothing is added or expired.
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Each input is handled only when it has no sources, so existing wires are
                    // never replaced and clicking the entry again adds nothing new for inputs that
                    // are already connected.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param = Params.Input[1];
                        Grasshopper.Kernel.Parameters.Param_Point param2 = new Grasshopper.Kernel.Parameters.Param_Point();
                        param2.CreateAttributes();
                        param2.Name = param.Name;
                        param2.NickName = param.Name;
                        // Pivots are offsets from the input's own grip, so the new object sits
                        // just to the left of the socket it feeds.
                        param2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 65f, param.Attributes.Pivot.Y - 0f);
                        doc.AddObject(param2, false);
                        // AddSource wires the new object into the input, so its value overrides
                        // the input's persistent default.
                        param.AddSource(param2);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];
                        var param2 = new GH_ColourSwatch();
                        param2.CreateAttributes();
                        param2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100f, param.Attributes.Pivot.Y - 10f);
                        param2.Name = "C";
                        param2.NickName = "C";
                        // Black matches the default colour registered for this input.
                        param2.SwatchColour = Color.Black;
                        doc.AddObject(param2, false);
                        param.AddSource(param2);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        GH_NumberSlider param2 = new GH_NumberSlider();
                        param2.CreateAttributes();
                        param2.Name = param.Name;
                        param2.NickName = param.Name;
                        // The East, South, West and North counts each get an integer slider from 0
                        // to 10 with no decimals.
                        param2.Slider.Minimum = 0;
                        param2.Slider.Maximum = 10;
                        param2.Slider.DecimalPlaces = 0;
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                        // Seeds the slider with the first value stored on the input, which is the
                        // registered default of 1 unless the user changed it, so wiring the slider
                        // keeps the current count.
                        param2.SetSliderValue(p.PersistentData.Branches[0][0].Value);
                        param2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200f, param.Attributes.Pivot.Y - 10f);
                        doc.AddObject(param2, false);
                        param.AddSource(param2);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        // Same slider setup as the East input, applied to South.
                        GH_NumberSlider param2 = new GH_NumberSlider();
                        param2.CreateAttributes();
                        param2.Name = param.Name;
                        param2.NickName = param.Name;
                        param2.Slider.Minimum = 0;
                        param2.Slider.Maximum = 10;
                        param2.Slider.DecimalPlaces = 0;
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                        param2.SetSliderValue(p.PersistentData.Branches[0][0].Value);
                        param2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200f, param.Attributes.Pivot.Y - 10f);
                        doc.AddObject(param2, false);
                        param.AddSource(param2);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var param = Params.Input[5];
                        // Same slider setup, applied to West.
                        GH_NumberSlider param2 = new GH_NumberSlider();
                        param2.CreateAttributes();
                        param2.Name = param.Name;
                        param2.NickName = param.Name;
                        param2.Slider.Minimum = 0;
                        param2.Slider.Maximum = 10;
                        param2.Slider.DecimalPlaces = 0;
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                        param2.SetSliderValue(p.PersistentData.Branches[0][0].Value);
                        param2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200f, param.Attributes.Pivot.Y - 10f);
                        doc.AddObject(param2, false);
                        param.AddSource(param2);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var param = Params.Input[6];
                        // Same slider setup, applied to North.
                        GH_NumberSlider param2 = new GH_NumberSlider();
                        param2.CreateAttributes();
                        param2.Name = param.Name;
                        param2.NickName = param.Name;
                        param2.Slider.Minimum = 0;
                        param2.Slider.Maximum = 10;
                        param2.Slider.DecimalPlaces = 0;
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                        param2.SetSliderValue(p.PersistentData.Branches[0][0].Value);
                        param2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200f, param.Attributes.Pivot.Y - 10f);
                        doc.AddObject(param2, false);
                        param.AddSource(param2);
                    }
                    if (Params.Input[7].SourceCount == 0)
                    {
                        var param = Params.Input[7];
                        GH_NumberSlider param2 = new GH_NumberSlider();
                        param2.CreateAttributes();
                        param2.Name = param.Name;
                        param2.NickName = param.Name;
                        param2.Slider.Minimum = 0;
                        // The range 0 to 1 with three decimals matches the clamp applied to the
                        // threshold in SolveInstance; the stored default is 0.15.
                        param2.Slider.Maximum = 1;
                        param2.Slider.DecimalPlaces = 3;
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        // The stored value is a double and SetSliderValue takes a decimal, hence
                        // the cast.
                        param2.SetSliderValue((decimal)p.PersistentData.Branches[0][0].Value);
                        param2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200f, param.Attributes.Pivot.Y - 10f);
                        doc.AddObject(param2, false);
                        param.AddSource(param2);
                    }
                    if (Params.Input[8].SourceCount == 0)
                    {
                        var param = Params.Input[8];
                        GH_NumberSlider param2 = new GH_NumberSlider();
                        param2.CreateAttributes();
                        param2.Name = param.Name;
                        param2.NickName = param.Name;
                        param2.Slider.Minimum = 0;
                        // Denoise gets the same 0 to 1 slider, though SolveInstance does not clamp
                        // this value.
                        param2.Slider.Maximum = 1;
                        param2.Slider.DecimalPlaces = 3;
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        param2.SetSliderValue((decimal)p.PersistentData.Branches[0][0].Value);
                        param2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200f, param.Attributes.Pivot.Y - 10f);
                        doc.AddObject(param2, false);
                        param.AddSource(param2);
                    }
                    if (Params.Input[9].SourceCount == 0)
                    {
                        var param = Params.Input[9];
                        Grasshopper.Kernel.Special.GH_BooleanToggle param2 = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        param2.CreateAttributes();
                        param2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130f, param.Attributes.Pivot.Y - 11f);
                        param2.Name = param.Name;
                        param2.NickName = param.Name;
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        // Copies the stored Boolean, false by default, so adding the toggle does
                        // not start a run on its own.
                        param2.Value = p.PersistentData.Branches[0][0].Value;
                        doc.AddObject(param2, false);
                        param.AddSource(param2);
                    }
                    // Expiring with recompute makes the component solve again with its new
                    // sources.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        /// <summary>
        /// Input 1 uses list access for any number of extra points; all others are single items.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddPointParameter("点*", "P*", "[Optional] Additional sampling points, Input point's Y coordinate will be flipped.", GH_ParamAccess.list);
            pManager.AddColourParameter("颜色", "C", "Colour to fill",GH_ParamAccess.item,Color.Black);
            pManager.AddIntegerParameter("东", "E", "Nubmer of interval points on East side", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("南", "S", "Nubmer of interval points on South side", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("西", "W", "Nubmer of interval points on West side", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("北", "N", "Nubmer of interval points on North side", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("阈值", "T", "Threshold[0,1]", GH_ParamAccess.item, 0.15);
            pManager.AddNumberParameter("去噪", "D", "Level of denoise", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
            // Only the extra-point input is optional; the bitmap has no default, so an unconnected
            // bitmap input stops the solve.
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // Receives the points returned by the cleaning call; it stays empty when the run
            // toggle is off.
            pManager.AddPointParameter("点", "P", "Sampling point.", GH_ParamAccess.list);
            pManager.AddColourParameter("颜色", "C", "Colour to fill", GH_ParamAccess.item);
        }
        /// <summary>
        /// Reads inputs, optionally runs the cleaning, and always outputs a bitmap and the colour
        /// once all inputs are read.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmp = null;
            var points = new List<Point3d>();
            Color c = Color.Black;
            int east = 0;
            int south = 0;
            int west = 0;
            int north = 0;
            // The NaN start value is always overwritten by a successful read before use.
            double thr = double.NaN;
            double denoise = 0.0;
            bool run = false;

            // Any failed required read returns at once, leaving every output unset for this solve.
            if (!DA.GetData(0, ref bmp)) return;
            // Its result is not checked because the input is optional; with nothing connected the
            // list stays empty.
            DA.GetDataList(1, points);
            if (!DA.GetData(2, ref c)) return;
            if (!DA.GetData(3, ref east)) return;
            if (!DA.GetData(4, ref south)) return;
            if (!DA.GetData(5, ref west)) return;
            if (!DA.GetData(6, ref north)) return;
            if (!DA.GetData(7, ref thr)) return;
            // Clamps the threshold into [0,1]: 1.4 becomes 1 and -0.2 becomes 0.
            thr = Math.Max(0, Math.Min(1, thr));
            if (!DA.GetData(8, ref denoise)) return;
            if (!DA.GetData(9, ref run)) return;

            // Only a true toggle triggers processing.
            if (run)
            {
                var b = bmp.Bmp;
                var pt = new List<Point3d>();
                // A fresh DM_Bitmap is created just to call the method; the cleaned image is
                // returned and the sampling points come back through the out argument.
                var bh = new DM_Bitmap().BitmapBackgroundClean(b, points, c, east, south, west, north, thr, denoise, out pt);
                // The result is wrapped in a new DM_Bitmap so the cleaned image replaces the input
                // on output 0.
                bmp = new DM_Bitmap(bh);
                DA.SetDataList(1, pt);
            }
            // Holds either the untouched input bitmap or the cleaned one, depending on the toggle.
            DA.SetData(0, bmp);
            // Echoes the fill colour so downstream components can reuse it.
            DA.SetData(2, c);
        }

        /// <summary>
        /// Canvas icon, loaded from the project's resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.BmpBackgroundCleanIcon;
        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so changing it
        /// stops existing files from finding it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("4A32A9C8-813D-4CDF-8512-BF789B21D6B0"); }
        }
    }
}
