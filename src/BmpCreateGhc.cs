/*
 * Builds a solid grey bitmap of a chosen width and height, and offers a menu action that wires
 * starter widgets to this component's inputs. SolveInstance reads width, height, grey level and a
 * run flag in input order, clamps the grey level to 0–255 and, when run is true, paints every
 * pixel with that grey. The bitmap goes out wrapped in DM_Bitmap, and the width, height and
 * clamped grey go out beside it. The menu action fills only the inputs that have no source, seeds
 * each widget from that input's registered default, and then re-solves so the new wiring takes
 * effect. It finds each input by index, so it depends on the order set in RegisterInputParams.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System.Collections.Generic;
using Grasshopper.GUI.Base;
using Rhino.Geometry;
using Grasshopper.GUI;

namespace RENRITIA.DMComponent
{
    public class BmpCreateGhc : GH_Component
    {
        public BmpCreateGhc()
          : base("位图创建", "BmpCreate",
              "Create a new bitmap",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Adds one context-menu item whose click handler creates sliders for inputs 0–2 and a
        /// toggle for input 3.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem openExRMenu = new ToolStripMenuItem();
            openExRMenu.Text = "自动展开电池";
            openExRMenu.Click += delegate (object o, EventArgs e)
            {
                // OnPingDocument gives null when the component is not in a document, and then
                // nothing is created or wired.
                GH_Document doc = OnPingDocument();

                if (doc != null)
                {
                    // Only an input with no wire gets a new slider, so existing connections are
                    // kept and a second click adds nothing to inputs already filled.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[0];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = par.Name;
                        slider.NickName = par.Name;
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 1000;
                        slider.Slider.DecimalPlaces = 0;
                        // The cast reads the default registered for this input, 500, from the
                        // first item of the first branch, so the slider starts at that value.
                        GH_PersistentParam<GH_Integer> dataDefault = par as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(dataDefault.PersistentData.Branches[0][0].Value);

                        // set snap ranges の内部処理（プログラム的に変更する場合）
                        List<SliderSnapRange> snapRangeList = new List<SliderSnapRange>();
                        // A single snap entry of 250 is set on the 1–1000 slider.
                        snapRangeList.Add(new SliderSnapRange(250));
                        slider.Slider.SetSnapRanges(snapRangeList);

                        // Places the slider 200 units left of the input's pivot and 10 units up,
                        // so it sits beside the input it feeds.
                        slider.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        // Connecting the slider makes it this input's source, so later
                        // SolveInstance calls read the slider's value.
                        par.AddSource(slider);
                    }

                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[1];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = par.Name;
                        slider.NickName = par.Name;
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 1000;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> dataDefault = par as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(dataDefault.PersistentData.Branches[0][0].Value);
                        List<SliderSnapRange> snapRangeList = new List<SliderSnapRange>();
                        snapRangeList.Add(new SliderSnapRange(250));
                        slider.Slider.SetSnapRanges(snapRangeList);
                        slider.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        par.AddSource(slider);
                    }

                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = par.Name;
                        slider.NickName = par.Name;
                        // The 0–255 range matches the clamp in SolveInstance, and the registered
                        // default of 255 starts this slider at white, with a snap entry of 127.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 255;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> dataDefault = par as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(dataDefault.PersistentData.Branches[0][0].Value);
                        List<SliderSnapRange> snapRangeList = new List<SliderSnapRange>();
                        snapRangeList.Add(new SliderSnapRange(127));
                        slider.Slider.SetSnapRanges(snapRangeList);
                        slider.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        par.AddSource(slider);
                    }

                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[3];
                        // Input 3 is the run flag, so it gets an on/off toggle instead of a
                        // slider, starting from its registered default of true.
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = par.Name;
                        toggle.NickName = par.Name;
                        GH_PersistentParam<GH_Boolean> dataDefault = par as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = dataDefault.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 140, par.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false);
                        par.AddSource(toggle);
                    }

                    // Expiring with true re-solves the component at once, so the newly wired
                    // values are read.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(openExRMenu);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // These registered defaults are the values the menu handler copies into new sliders.
            pManager.AddIntegerParameter("宽", "W", "Width", GH_ParamAccess.item, 500);
            pManager.AddIntegerParameter("高", "H", "Height", GH_ParamAccess.item, 500);
            pManager.AddIntegerParameter("颜色", "C", "Fill colour [0, 255]", GH_ParamAccess.item, 255);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // A generic parameter carries the DM_Bitmap wrapper, which is not a built-in
            // Grasshopper data type.
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "Width", GH_ParamAccess.item);
            pManager.AddIntegerParameter("高", "H", "Height", GH_ParamAccess.item);
            pManager.AddIntegerParameter("颜色", "C", "Fill colour [0, 255]", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int width = 0;
            int height = 0;
            int col = 0;
            bool run = false;

            // If any input cannot be read, the method returns before any output is set.
            if (!DA.GetData(0, ref width)) { return; }
            if (!DA.GetData(1, ref height)) { return; }
            if (!DA.GetData(2, ref col)) { return; }
            // Clamps the grey level into 0–255, for example 300 becomes 255 and -5 becomes 0, and
            // the clamped value is what reaches output 3.
            col = Math.Max(0, Math.Min(255, col));
            if (!DA.GetData(3, ref run)) { return; }

            // When run is false, bmp stays null, and the wrapper and the three numeric outputs are
            // still set below.
            Bitmap bmp = null;
            if (run)
            {
                bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // All three channels take the same value and FromArgb with three arguments
                    // gives full alpha, so col = 128 paints opaque RGB(128,128,128).
                    SolidBrush brush = new SolidBrush(Color.FromArgb(col, col, col));
                    // The rectangle spans the whole bitmap, so every pixel is filled.
                    g.FillRectangle(brush, 0, 0, width, height);
                    brush.Dispose();
                }
            }

            DA.SetData(0, new DM_Bitmap(bmp));
            DA.SetData(1, width);
            DA.SetData(2, height);
            DA.SetData(3, col);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.BmpCreateIcon;

        /// <summary>
        /// Grasshopper uses this Guid to find the component in saved definitions, so it must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid =>
           new Guid("FB89EB8F-5BA9-46AC-8D74-D09979E294DA");

    }
}
