/*
 * Produces a colour-inverted copy of a bitmap, either deciding automatically from the image border
 * or following a manual switch. SolveInstance reads five inputs in order and stops at the first
 * one it cannot fetch. With Run false the incoming bitmap goes out unchanged. In auto mode, the
 * mean lightness of pixels sampled along the top and left borders is compared with the threshold.
 * If either border is brighter than the threshold, the image is inverted with the Accord Invert
 * filter. A right-click menu item wires controls to unconnected inputs and then triggers a new
 * solution.
 */
using System;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
    
using Accord.Imaging.Filters;
using Accord.Vision;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grasshopper component listed under the RENRITIA category and its 位图 subcategory; the Guid at
    /// the end of the class identifies it.
    /// </summary>
    public class BmpColourInvertGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpColourInvertGhc class.
        /// </summary>
        public BmpColourInvertGhc()
          : base("位图反色", "BmpColInvt",
              "Auto invert bitmap",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// 添加右键菜单选项
        /// </summary>
        /// <param name="menu"></param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // Menu item that creates canvas controls for inputs 2 (T), 3 (I) and 4 (R). Each
            // control is added only when its input has no source, so repeat clicks never duplicate
            // controls or replace existing wires.
            ToolStripMenuItem expand = new ToolStripMenuItem();
            expand.Text = "自动展开电池";
            expand.Click += (o, e) =>
            {
                // OnPingDocument returns null when the component is not in a document; in that
                // case the click does nothing.
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // 设置 t 输入滑动块
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param valueSpecificator = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = valueSpecificator.Name;
                        slider.NickName = valueSpecificator.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> parameter = valueSpecificator as GH_PersistentParam<GH_Number>;
                        // Starts the slider at the input's first persistent value, which is 0.55
                        // unless the user changed it; the double is cast to decimal because the
                        // slider holds decimals.
                        slider.SetSliderValue((decimal)parameter.PersistentData.Branches[0][0].Value);
                        // Places the slider 200 units left of and 10 above the input grip, so it
                        // sits beside the component.
                        slider.Attributes.Pivot = new PointF(valueSpecificator.Attributes.Pivot.X - 200, valueSpecificator.Attributes.Pivot.Y - 10);
                        // The slider is added to the document before being wired, so the new
                        // source belongs to the same document as the component.
                        doc.AddObject(slider, false, int.MaxValue);
                        valueSpecificator.AddSource(slider);
                    }
                    // 设置 i 输入开关
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param valueSpecificator = Params.Input[3];
                        GH_BooleanToggle trigger = new GH_BooleanToggle();
                        trigger.CreateAttributes();
                        trigger.Name = valueSpecificator.Name;
                        trigger.NickName = valueSpecificator.Name;
                        GH_PersistentParam<GH_Boolean> parameter = valueSpecificator as GH_PersistentParam<GH_Boolean>;
                        trigger.Value = parameter.PersistentData.Branches[0][0].Value;
                        trigger.Attributes.Pivot = new PointF(valueSpecificator.Attributes.Pivot.X - 140, valueSpecificator.Attributes.Pivot.Y - 11);
                        doc.AddObject(trigger, false, int.MaxValue);
                        valueSpecificator.AddSource(trigger);
                    }
                    // 设置 r 输入开关
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param valueSpecificator = Params.Input[4];
                        GH_BooleanToggle trigger = new GH_BooleanToggle();
                        trigger.CreateAttributes();
                        trigger.Name = valueSpecificator.Name;
                        trigger.NickName = valueSpecificator.Name;
                        GH_PersistentParam<GH_Boolean> parameter = valueSpecificator as GH_PersistentParam<GH_Boolean>;
                        trigger.Value = parameter.PersistentData.Branches[0][0].Value;
                        trigger.Attributes.Pivot = new PointF(valueSpecificator.Attributes.Pivot.X - 140, valueSpecificator.Attributes.Pivot.Y - 11);
                        doc.AddObject(trigger, false, int.MaxValue);
                        valueSpecificator.AddSource(trigger);
                    }


                    // Recomputes the component so the new sources feed in at once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(expand);
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // Mode defaults to 0 (auto); SolveInstance has branches only for 0 and 1.
            pManager.AddIntegerParameter("模式", "M", "0 - Auto, 1 - Manual", GH_ParamAccess.item, 0);
            // The threshold is compared against HSL lightness, which lies between 0 and 1, so a
            // threshold of 1 or more never triggers an inversion.
            pManager.AddNumberParameter("阈值", "T", "Thredhold [0,1] for Auto mode", GH_ParamAccess.item, 0.55);
            pManager.AddBooleanParameter("反色", "I", "Manual colour invert, True = Invert colour", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // 设置选项参数
            Param_Integer paramMode = pManager[1] as Param_Integer;
            // Named values let the user pick the mode from the input's right-click menu.
            paramMode.AddNamedValue("0 - 自动", 0);
            paramMode.AddNamedValue("1 - 手动", 1);      
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddTextParameter("模式", "M", "Mode", GH_ParamAccess.item);
            pManager.AddTextParameter("结果", "R", "True = Invert", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare placeholder variables and assign initial invalid data.
            DM_Bitmap bm = null;
            int mode = 0;
            double thredhold = double.NaN;
            bool invert = false; 
            bool run = false;
            bool isInvert = false;

            // Attempt to fetch data
            if (!DA.GetData(0, ref bm)) { return; }
            // A GetData that returns false, for example when an input has no data, exits before
            // any output is set.
            if (!DA.GetData(1, ref mode)) { return; }
            if (!DA.GetData(2, ref thredhold)) { return; }
            if (!DA.GetData(3, ref invert)) { return; }
            if (!DA.GetData(4, ref run)) { return; }

            // Invert
            if (run)
            {
                Bitmap srcBmp = bm.Bmp;
                // Works on a clone, so the input bitmap is not altered. Formats other than 24-bit
                // RGB and 32-bit ARGB are re-cloned as 24-bit RGB before the filter runs.
                Bitmap target = (Bitmap)srcBmp.Clone();
                if (srcBmp.PixelFormat != PixelFormat.Format24bppRgb && srcBmp.PixelFormat != PixelFormat.Format32bppArgb)
                    target = srcBmp.Clone(new Rectangle(0, 0, srcBmp.Width, srcBmp.Height), PixelFormat.Format24bppRgb);

                // 自动判断
                if (mode == 0) {
                    double mean = 0.0;
                    // Samples every third pixel: for a 10-pixel-wide image, x takes 0, 3, 6 and 9,
                    // so cnt ends at 4.
                    int stepR = 3;
                    int cnt = 0;
                    // 求 y 轴边界的平均明度
                    for (int x = 0; x < target.Width; x += stepR)
                    {
                        // Reads row 1 rather than row 0; GetBrightness returns HSL lightness from
                        // 0 (black) to 1 (white).
                        float brightness = target.GetPixel(x, 1).GetBrightness();
                        mean += brightness;
                        cnt += 1;
                    }
                    // Mean top-border lightness. For example, samples of 0.9, 0.9, 0.8 and 0.8
                    // give 0.85, which exceeds the 0.55 default and triggers inversion.
                    double b_y = mean / cnt;
                    // 求 x 轴边界的平均明度
                    mean = 0.0;
                    stepR = 3;
                    cnt = 0;
                    for (int y = 0; y < target.Height; y += stepR)
                    {
                        // Same sampling, this time down column 1 for the left border.
                        float brightness = target.GetPixel(1, y).GetBrightness();
                        mean += brightness;
                        cnt += 1;
                    }
                    double b_x = mean / cnt;

                    // 自动反色
                    if (b_x > thredhold || b_y > thredhold)
                    {
                        // Either border alone above the threshold is enough to invert; both must
                        // be at or below it for the colours to stay.
                        isInvert = true;
                        Invert filter = new Invert();
                        // Apply returns a new bitmap, which replaces target.
                        target = filter.Apply(target);
                    }
                    // Wraps target even when nothing was inverted, so the output is the possibly
                    // converted copy rather than the input object.
                    bm = new DM_Bitmap(target);
                }

                // 手动判断
                if (mode == 1) {
                    if (invert)
                    {
                        isInvert = true;
                        Invert filter = new Invert();
                        target = filter.Apply(target);
                    }
                    bm = new DM_Bitmap(target);
                }

            }

            // The message under the component shows whether inversion ran and the mode name; with
            // Run false, isInvert stays false and the message reads False.
            if (mode == 0) Message = "反色开启: " + isInvert.ToString() + "\r\n模式: 自动";
            if (mode == 1) Message = "反色开启: " + isInvert.ToString() + "\r\n模式: 手动";
            // With Run false, bm is still the input bitmap, so it passes through untouched.
            DA.SetData(0, bm);
            DA.SetData(1, mode);
            DA.SetData(2, isInvert);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.BmpColourInvertIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("b4d0c88a-ddd0-4494-b870-4dde899da9c5");
    }
}
