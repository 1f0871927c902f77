/*
 * Resizes a bitmap to a requested width while keeping its width-to-height ratio, and reports the
 * scale factor, whether the long side was used, and the final size. SolveInstance reads the
 * bitmap, the target width, the auto flag and the run flag in that order and returns early if any
 * of them is missing. The context-menu handler only edits the Grasshopper canvas: it wires a
 * slider and toggles into inputs that have no source. When run is false, the input bitmap passes
 * through unchanged and the other outputs keep their default values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public class BmpResizeKeepRatioGhc : GH_Component
    {
        public BmpResizeKeepRatioGhc() : base("位图变形保比", "BmpResizeK", "改变位图形状保持比例不变 Resize a bitmap keeping ratio.", "DM", "位图") {}
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Adds a context-menu item that, when clicked, feeds each unconnected input from input 1
        /// onward with a new slider or toggle taken from that input's current persistent value,
        /// then re-solves the component.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += (object o, EventArgs e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    #region
                    // Only inputs with no wires get a slider, so existing connections are never
                    // replaced; a slider is added again only after its wire has been removed.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[1];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1000;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> p = param as GH_PersistentParam<GH_Integer>;
                        // The slider starts at the first persistent value of the width input,
                        // which is 800 unless the user changed it, so the result stays the same
                        // after wiring.
                        slider.SetSliderValue(p.PersistentData.Branches[0][0].Value);
                        // Places the slider 200 units left of and 10 above the input grip so it
                        // sits beside the component.
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    #endregion
                    #region
                    // Input 2 (auto) and input 3 (run) each get a toggle initialised from their
                    // own persistent boolean, using the same pattern as the slider.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> p = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = p.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }
                    #endregion
                    #region
                    if(Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> p = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = p.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }
                    #endregion
                    // Recomputes the solution so the new sources take effect at once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "位图 Bitmap", GH_ParamAccess.item);
            // Defaults: width 800, auto off, run on, so the component resizes as soon as a bitmap
            // is connected.
            pManager.AddIntegerParameter("宽度", "W", "新的宽度 New width", GH_ParamAccess.item, 800);
            pManager.AddBooleanParameter("自动", "A", "打开 = 如果宽高比大于1，用新的宽度替换高度。 True = If width < height, Use height as width", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "打开 = 计算。 True = Run", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "位图 Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("缩放比", "F", "缩放比  new / original", GH_ParamAccess.item);
            pManager.AddBooleanParameter("替换？", "C", "是否替换高度。 If width < height", GH_ParamAccess.item);
            pManager.AddNumberParameter("尺寸", "S", "新的位图尺寸 New size", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmp = null;
            int w = 0;
            bool auto = false;
            bool run = false;
            if (!DA.GetData(0, ref bmp)) return;//获取原始图像
            if (!DA.GetData(1, ref w)) return;
            // Width values of zero or below become 1, so the scale factor stays positive and the
            // filter never gets a zero width.
            w = Math.Max(1, w);
            if (!DA.GetData(2, ref auto)) return;
            if (!DA.GetData(3, ref run)) return;
            // These defaults are what gets output when run is false: identified false, f NaN, size
            // empty.
            bool identified = false;//是否被替换高度。
            double f = double.NaN;
            List<int> size = new List<int>();
            if (run)
            {
                Bitmap bmp2 = bmp.Bmp;
                // Fixed-width path: for example, w = 800 on a 1600×1200 image gives f = 0.5 and H
                // = Convert.ToInt32(600) = 600; Convert.ToInt32 rounds to the nearest value, with
                // ties going to even.
                if (auto == false)
                {
                    f = (double)w / bmp2.Width;
                    int H = Convert.ToInt32(f * bmp2.Height);
                    Accord.Imaging.Filters.ResizeNearestNeighbor filter = new Accord.Imaging.Filters.ResizeNearestNeighbor(w, H);
                    bmp2 = filter.Apply(bmp2);
                    size.Add(bmp2.Width);
                    size.Add(bmp2.Height);
                }
                if (auto == true)
                {
                    // Ratio of width to height; a value of 1 or above (landscape or square) keeps
                    // w as the width.
                    double biLi = (Convert.ToDouble(bmp2.Width) / Convert.ToDouble(bmp2.Height));
                    if (biLi >= 1)//对于长方形平铺
                    {
                        f = (double)w / bmp2.Width;
                        int H = Convert.ToInt32(f * bmp2.Height);
                        Accord.Imaging.Filters.ResizeNearestNeighbor filter = new Accord.Imaging.Filters.ResizeNearestNeighbor(w, H);
                        bmp2 = filter.Apply(bmp2);
                        size.Add(bmp2.Width);
                        size.Add(bmp2.Height);
                    }
                    // Portrait path: w becomes the height instead. For example, 600×1200 with w =
                    // 800 gives f = 800/1200 ≈ 0.667, width 400 and height 800, and identified is
                    // set to true.
                    if (biLi < 1)//对于长方形竖置
                    {
                        f = (double)w / bmp2.Height;
                        Accord.Imaging.Filters.ResizeNearestNeighbor filter = new Accord.Imaging.Filters.ResizeNearestNeighbor(Convert.ToInt32(f * bmp2.Width), w);
                        bmp2 = filter.Apply(bmp2);
                        identified = true;
                        size.Add(bmp2.Width);
                        size.Add(bmp2.Height);
                    }
                }
                // Wraps the resized bitmap so the output replaces the input only when run is true.
                bmp = new DM_Bitmap(bmp2);
            }
            // The size list holds width then height, and it is filled only when a resize took
            // place.
            DA.SetData(0, bmp);
            DA.SetData(1, f);
            DA.SetData(2, identified);
            DA.SetDataList(3, size);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // The component shows no custom icon.
                return null;
            }
        }
        public override Guid ComponentGuid
        {
            // Fixed identifier that Grasshopper uses to find this component in saved documents;
            // changing it breaks existing definitions.
            get { return new Guid("63E0BFA0-7624-481C-84A4-7EDB80696389"); }
        }
    }
}
