/*
 * Builds a Grasshopper component that outputs a bitmap filled with one opaque grey shade, wrapped
 * in a DM_Bitmap. SolveInstance reads width, height, grey level and a run flag by input index,
 * clamps the grey level, and draws only when the flag is true. A context-menu item wires a slider
 * or toggle into each unconnected input, seeds it from that input's stored value, and then
 * re-solves. The component is marked obsolete and hidden from the tabs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Drawing;
using System.Drawing.Imaging;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI.Base;
namespace RENRITIA.DMComponent
{
    /// <summary> 位图创建 </summary>
    [Obsolete]
    public class BmpCreateGhcOB : GH_Component
    {
        public BmpCreateGhcOB() : base("位图创建*旧", "BmpCreateOB", "Create a new bitmap", "DM", "位图") { }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar tabs.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem reData = new ToolStripMenuItem();
            reData.Text = "自动展开电池";
            // Each input is checked on its own, so inputs that already have wires are left
            // untouched and only empty ones get a control.
            reData.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Width slider: whole numbers from 1 to 1000. The `as` cast relies on input 0
                    // being registered as an integer parameter, and Branches[0][0] reads the first
                    // stored value, which is the default 500 unless the user changed it.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param inParam0 = Params.Input[0];
                        GH_NumberSlider scroller = new GH_NumberSlider();
                        scroller.CreateAttributes();
                        scroller.Name = inParam0.Name;
                        scroller.NickName = inParam0.Name;
                        scroller.Slider.Minimum = 1;
                        scroller.Slider.Maximum = 1000;
                        scroller.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> realParam = inParam0 as GH_PersistentParam<GH_Integer>;
                        scroller.SetSliderValue(realParam.PersistentData.Branches[0][0].Value);
                        // The snap settings are passed as a list holding one range built from 250.
                        List<SliderSnapRange> snapRanges = new List<SliderSnapRange>();
                        SliderSnapRange snapRange1 = new SliderSnapRange(250);
                        snapRanges.Add(snapRange1);
                        scroller.Slider.SetSnapRanges(snapRanges);
                        // Moves the slider 200 units left and 10 units up from the input's pivot,
                        // so it sits beside the input grip.
                        scroller.Attributes.Pivot = new PointF(inParam0.Attributes.Pivot.X - 200, inParam0.Attributes.Pivot.Y - 10);
                        // The slider is added to the document before AddSource, so the new wire
                        // joins two objects that are both in the document.
                        doc.AddObject(scroller, false, Int32.MaxValue);
                        inParam0.AddSource(scroller);
                    }
                    // Height gets the same 1 to 1000 slider as width, seeded from its own stored
                    // value.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param inParam0 = Params.Input[1];
                        GH_NumberSlider scroller = new GH_NumberSlider();
                        scroller.CreateAttributes();
                        scroller.Name = inParam0.Name;
                        scroller.NickName = inParam0.Name;
                        scroller.Slider.Minimum = 1;
                        scroller.Slider.Maximum = 1000;
                        scroller.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> realParam = inParam0 as GH_PersistentParam<GH_Integer>;
                        scroller.SetSliderValue(realParam.PersistentData.Branches[0][0].Value);
                        List<SliderSnapRange> snapRanges = new List<SliderSnapRange>();
                        SliderSnapRange snapRange1 = new SliderSnapRange(250);
                        snapRanges.Add(snapRange1);
                        scroller.Slider.SetSnapRanges(snapRanges);
                        scroller.Attributes.Pivot = new PointF(inParam0.Attributes.Pivot.X - 200, inParam0.Attributes.Pivot.Y - 10);
                        doc.AddObject(scroller, false, Int32.MaxValue);
                        inParam0.AddSource(scroller);
                    }
                    // The grey-level slider spans 0 to 255, the same range SolveInstance clamps
                    // to. Its snap list holds one range built from 127.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param inParam0 = Params.Input[2];
                        GH_NumberSlider scroller = new GH_NumberSlider();
                        scroller.CreateAttributes();
                        scroller.Name = inParam0.Name;
                        scroller.NickName = inParam0.Name;
                        scroller.Slider.Minimum = 0;
                        scroller.Slider.Maximum = 255;
                        scroller.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> realParam = inParam0 as GH_PersistentParam<GH_Integer>;
                        scroller.SetSliderValue(realParam.PersistentData.Branches[0][0].Value);
                        List<SliderSnapRange> snapRanges = new List<SliderSnapRange>();
                        SliderSnapRange snapRange1 = new SliderSnapRange(127);
                        snapRanges.Add(snapRange1);
                        scroller.Slider.SetSnapRanges(snapRanges);
                        scroller.Attributes.Pivot = new PointF(inParam0.Attributes.Pivot.X - 200, inParam0.Attributes.Pivot.Y - 10);
                        doc.AddObject(scroller, false, Int32.MaxValue);
                        inParam0.AddSource(scroller);
                    }

                    // The run input gets a toggle instead of a slider, seeded from the stored
                    // boolean and placed 140 units to the left.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param inParam0 = Params.Input[3];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = inParam0.Name;
                        toggle.NickName = inParam0.Name;
                        GH_PersistentParam<GH_Boolean> realParam = inParam0 as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = realParam.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(inParam0.Attributes.Pivot.X - 140, inParam0.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false, Int32.MaxValue);
                        inParam0.AddSource(toggle);
                    }
                    // Re-solves once after all controls are wired, so the new sources feed the
                    // next solution.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(reData);
        }
        /// <summary>
        /// The registration order fixes indices 0 to 3, which both the menu handler and
        /// SolveInstance use. Reordering these inputs would break both.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("宽", "W", "Width", GH_ParamAccess.item, 500);
            pManager.AddIntegerParameter("高", "H", "Height", GH_ParamAccess.item, 500);
            pManager.AddIntegerParameter("颜色", "C", "Edge colour [0, 255]", GH_ParamAccess.item, 255);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // A generic parameter lets the DM_Bitmap wrapper pass through without a dedicated
            // parameter type.
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int width = 0;
            int height = 0;
            int color = 0;
            bool run = false;

            // If any input has no data, the method returns before setting the output.
            if (!DA.GetData(0, ref width)) return;
            if (!DA.GetData(1, ref height)) return;
            if (!DA.GetData(2, ref color)) return;
            // Clamps the grey level to 0 to 255: for example, 300 becomes 255 and -5 becomes 0.
            // Color.FromArgb accepts only that range.
            color = Math.Max(0, Math.Min(255, color));
            if (!DA.GetData(3, ref run)) return;
            Bitmap bmp = null;
            // When run is false, bmp stays null, and a DM_Bitmap built from null is still sent to
            // the output.
            if (run)
            {
                // Width and height are not clamped, so a value of zero or below makes the Bitmap
                // constructor throw.
                bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);

                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // The three-argument FromArgb sets alpha to 255, so 128 gives an opaque mid
                    // grey.
                    var brush = new SolidBrush(Color.FromArgb(color, color, color));
                    g.FillRectangle(brush, 0, 0, width, height);
                    brush.Dispose();
                }
            }
            DA.SetData(0, new DM_Bitmap(bmp));
        }
        protected override Bitmap Icon => Properties.Resources.BmpCreateIcon;
        /// <summary>
        /// The GUID identifies this component in saved documents, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("BC91510C-A4A6-44EA-9613-3BAE62F8D029");
    }
}
