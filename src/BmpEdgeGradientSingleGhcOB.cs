/*
 * Paints a linear gradient onto one edge of a bitmap, fading from a grey edge colour at the border
 * to fully transparent toward the interior. SolveInstance reads and clamps seven inputs in order
 * and builds a GDI+ LinearGradientBrush for the chosen side. It then draws the source onto a new
 * bitmap and fills a strip of the requested width with that brush. The blend factor and position
 * add a middle stop that shapes the fade. A right-click menu item connects sliders and a toggle to
 * unconnected inputs and reruns the solution.
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Base;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Script;

using Rhino.Geometry;
using System.Runtime.InteropServices;

using System.Collections.Generic;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Hidden exposure keeps the component off the toolbar, while the class and its Guid remain so
    /// that documents containing it can still load it.
    /// </summary>
    [Obsolete]
    public class BmpEdgeGradientSingleGhcOB : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpEdgeGradientSingleGhcOB class.
        /// </summary>
        public BmpEdgeGradientSingleGhcOB()
          : base("位图边框渐变单边*旧", "BmpEdgeGdtSglOB",
              "Add gradient effect from one edges",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// 添加右键菜单选项
        /// </summary>
        /// <param name="menu"></param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // Creates controls only for those of inputs 1 to 6 that have no source, so existing
            // wires stay intact and repeat clicks add nothing.
            ToolStripMenuItem expand = new ToolStripMenuItem();
            expand.Text = "自动展开电池";
            expand.Click += (o, e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // 设置 c 输入滑动块
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param valueSpecificator = Params.Input[1];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = valueSpecificator.Name;
                        slider.NickName = valueSpecificator.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 255;
                        slider.Slider.DecimalPlaces = 0;
                        // convert value
                        GH_PersistentParam<GH_Integer> parameter = valueSpecificator as GH_PersistentParam<GH_Integer>;
                        // The integer persistent value goes straight to the slider; the number
                        // inputs further down need a decimal cast instead.
                        slider.SetSliderValue(parameter.PersistentData.Branches[0][0].Value);

                        List<SliderSnapRange> snapRanges = new List<SliderSnapRange>();
                        // Registers a snap range built from 127, the midpoint of the 0 to 255 grey
                        // range.
                        snapRanges.Add(new SliderSnapRange(127));
                        slider.Slider.SetSnapRanges(snapRanges);

                        // Sliders sit 201 units left of and 10 above their input grip; the toggle
                        // below uses offsets of 140 and 11.
                        slider.Attributes.Pivot = new PointF(valueSpecificator.Attributes.Pivot.X - 201, valueSpecificator.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        valueSpecificator.AddSource(slider);
                    }
                    // 设置 d 输入滑动块
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param valueSpecificator = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = valueSpecificator.Name;
                        slider.NickName = valueSpecificator.Name;
                        slider.Slider.Minimum = 0;
                        // The distance slider spans 0 to 1000 pixels in whole steps; SolveInstance
                        // clamps only the lower end, so wired values above 1000 still apply.
                        slider.Slider.Maximum = 1000;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> parameter = valueSpecificator as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(parameter.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(valueSpecificator.Attributes.Pivot.X - 201, valueSpecificator.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        valueSpecificator.AddSource(slider);
                    }
                    // 设置 e 输入滑动块
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param valueSpecificator = Params.Input[3];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = valueSpecificator.Name;
                        slider.NickName = valueSpecificator.Name;
                        slider.Slider.Minimum = 0;
                        // The range 0 to 3 matches the four directions named on input 3.
                        slider.Slider.Maximum = 3;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> parameter = valueSpecificator as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(parameter.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(valueSpecificator.Attributes.Pivot.X - 201, valueSpecificator.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        valueSpecificator.AddSource(slider);
                    }
                    // 设置 bf 输入滑动块
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param valueSpecificator = Params.Input[4];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = valueSpecificator.Name;
                        slider.NickName = valueSpecificator.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> parameter = valueSpecificator as GH_PersistentParam<GH_Number>;
                        // Blend factor and position are doubles, so their first persistent values
                        // are cast to decimal for the slider.
                        slider.SetSliderValue((decimal)parameter.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(valueSpecificator.Attributes.Pivot.X - 201, valueSpecificator.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        valueSpecificator.AddSource(slider);
                    }
                    // 设置 bp 输入滑动块
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param valueSpecificator = Params.Input[5];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = valueSpecificator.Name;
                        slider.NickName = valueSpecificator.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> parameter = valueSpecificator as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)parameter.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(valueSpecificator.Attributes.Pivot.X - 201, valueSpecificator.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        valueSpecificator.AddSource(slider);
                    }
                    // 设置 r 输入开关
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param valueSpecificator = Params.Input[6];
                        GH_BooleanToggle trigger = new GH_BooleanToggle();
                        trigger.CreateAttributes();
                        trigger.Name = valueSpecificator.Name;
                        trigger.NickName = valueSpecificator.Name;
                        GH_PersistentParam<GH_Boolean> parameter = valueSpecificator as GH_PersistentParam<GH_Boolean>;
                        // The Run toggle starts at the stored value, false by default, so nothing
                        // is drawn until the user enables it.
                        trigger.Value = parameter.PersistentData.Branches[0][0].Value;
                        trigger.Attributes.Pivot = new PointF(valueSpecificator.Attributes.Pivot.X - 140, valueSpecificator.Attributes.Pivot.Y - 11);
                        doc.AddObject(trigger, false, int.MaxValue);
                        valueSpecificator.AddSource(trigger);
                    }

                    // Re-solves so the new sources take effect immediately.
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
            // Grey level used for all three channels of the edge colour.
            pManager.AddIntegerParameter("颜色", "C", "Edge colour [0, 255]", GH_ParamAccess.item, 0);
            // Width of the painted strip in pixels; a value of 0 leaves the image unchanged.
            pManager.AddIntegerParameter("距离", "D", "Gradient distance", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("方位", "E", "0 - East, 1 - South, 2 - West, 3 - North", GH_ParamAccess.item, 0);
            // Share of the edge colour at the middle stop; defaults to 0.1.
            pManager.AddNumberParameter("混系", "BF", "Blend factor", GH_ParamAccess.item, 0.1);
            // Position of that stop across the strip, as a fraction measured from the image edge;
            // the brush code below gives this meaning for all four directions.
            pManager.AddNumberParameter("混位", "BP", "Blend position", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);

            // 添加方位的可选值
            Param_Integer param = pManager[3] as Param_Integer;
            // Named values let the user pick a side from the input's menu.
            param.AddNamedValue("0 - 东", 0);
            param.AddNamedValue("1 - 南", 1);
            param.AddNamedValue("2 - 西", 2);
            param.AddNamedValue("3 - 北", 3);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Placeholders that GetData overwrites; if any input is missing, the method exits
            // before the output is set.
            DM_Bitmap bm = null; 
            int col = 0; 
            int dist = 0; 
            int dir = 0;
            double blendFactor = 0; 
            double blendPosition = 0; 
            bool run = false;

            if (!DA.GetData(0, ref bm)) { return; }
            if (!DA.GetData(1, ref col)) { return; }
            // Clamps the grey level to 0 to 255 so that Color.FromArgb accepts it; for example,
            // 300 becomes 255.
            col = Math.Max(0, Math.Min(255, col));
            if (!DA.GetData(2, ref dist)) { return; }
            // A negative distance becomes 0, which skips every brush below.
            dist = Math.Max(0, dist);
            if (!DA.GetData(3, ref dir)) { return; }
            // Direction is clamped, so 7 paints the north edge and -1 paints the east edge.
            dir = Math.Max(0, Math.Min(3, dir));
            if (!DA.GetData(4, ref blendFactor)) { return; }
            // Both blend values are kept in 0 to 1, the range that GDI+ blend factors and
            // positions require.
            blendFactor = Math.Max(0.0, Math.Min(1.0, blendFactor));
            if (!DA.GetData(5, ref blendPosition)) { return; }
            blendPosition = Math.Max(0.0, Math.Min(1.0, blendPosition));
            if (!DA.GetData(6, ref run)) { return; }

            if (run)
            {
                Bitmap srcBmp = bm.Bmp;
                int srcW = srcBmp.Width;
                int srcH = srcBmp.Height;
                // Opaque grey: the three-argument FromArgb sets alpha to 255.
                Color col1 = Color.FromArgb(col, col, col);
                // gradRec is shared by the east, south and north brushes; the west brush uses its
                // own rectangle.
                Rectangle gradRec = Rectangle.Empty;
                LinearGradientBrush eastBrush = null;
                LinearGradientBrush southBrush;
                LinearGradientBrush westBrush;
                LinearGradientBrush northBrush;

                if (dist > 0 && dir == 0)
                {
                    // The east gradient rectangle covers the last dist+1 columns. For example, a
                    // width of 100 and dist 5 give x 94 and width 6, ending at x 100 like the
                    // image.
                    gradRec = new Rectangle(srcW - dist - 1, 0, dist + 1, srcH);
                    // FromArgb(0) is fully transparent black, so the gradient runs from
                    // transparent at the inner side to the edge colour at the right border.
                    eastBrush = new LinearGradientBrush(gradRec, Color.FromArgb(0), col1, LinearGradientMode.Horizontal);
                    // Blend factors weight the end colour, here the edge colour. With the defaults
                    // 0.1 and 0.5, the strip is 10% edge colour at its centre and rises to 100% at
                    // the border.
                    float[] factors = { 0f, Convert.ToSingle(blendFactor), 1f };
                    float[] positions = { 0f, Convert.ToSingle(1.0 - blendPosition), 1f };
                    Blend blend = new Blend();
                    blend.Factors = factors;
                    blend.Positions = positions;
                    eastBrush.Blend = blend;
                }

                southBrush = null;
                if (dist > 0 && dir == 1)
                {
                    // South uses the same layout vertically: the last dist+1 rows, transparent at
                    // the top and edge colour at the bottom border.
                    gradRec = new Rectangle(0, srcH - dist - 1, srcW, dist + 1);
                    southBrush = new LinearGradientBrush(gradRec, Color.FromArgb(0), col1, LinearGradientMode.Vertical);
                    float[] factors = { 0f, Convert.ToSingle(blendFactor), 1f };
                    float[] positions = { 0f, Convert.ToSingle(1.0 - blendPosition), 1f };
                    Blend blend = new Blend();
                    blend.Factors = factors;
                    blend.Positions = positions;
                    southBrush.Blend = blend;
                }

                westBrush = null;
                if (dist > 0 && dir == 2)
                {
                    // The west brush uses the same one-pixel-larger rectangle as the other
                    // three edges. Its gradient starts at the outer edge, which is x 0.
                    Rectangle rec = new Rectangle(0, 0, dist + 1, srcH);
                    // Colours are swapped because this gradient starts at the outer edge: col1 is
                    // the start colour and transparent is the end colour.
                    westBrush = new LinearGradientBrush(rec, col1, Color.FromArgb(0), LinearGradientMode.Horizontal);
                    // Here the end colour is transparent, so a factor of 1-blendFactor leaves
                    // blendFactor of the edge colour, at blendPosition measured from the border.
                    // The defaults again give 10% edge colour mid-strip, mirroring east.
                    float[] factors = { 0f, Convert.ToSingle(1.0 - blendFactor), 1f };
                    float[] positions = { 0f, Convert.ToSingle(blendPosition), 1f };
                    Blend blend = new Blend();
                    blend.Factors = factors;
                    blend.Positions = positions;
                    westBrush.Blend = blend;
                }

                northBrush = null;
                if (dist > 0 && dir == 3)
                {
                    gradRec = new Rectangle(0, 0, srcW, dist + 1);
                    // North mirrors west vertically: the first dist+1 rows, with the edge colour
                    // at the top border.
                    northBrush = new LinearGradientBrush(gradRec, col1, Color.FromArgb(0), LinearGradientMode.Vertical);
                    float[] factors = { 0f, Convert.ToSingle(1.0 - blendFactor), 1f };
                    float[] positions = { 0f, Convert.ToSingle(blendPosition), 1f };
                    Blend blend = new Blend();
                    blend.Factors = factors;
                    blend.Positions = positions;
                    northBrush.Blend = blend;
                }

                // The new bitmap uses the default 32-bit ARGB format, and all drawing goes onto it
                // instead of the input.
                Bitmap newBmp = new Bitmap(srcBmp.Width, srcBmp.Height);
                using (Graphics gf = Graphics.FromImage(newBmp))
                {
                    // Draws the source first at its own size so that the gradient is composited
                    // over it; the brush's alpha blends with the image instead of replacing it.
                    gf.DrawImage(srcBmp, 0, 0, srcBmp.Width, srcBmp.Height);
                    // The fill covers only the last dist columns, one fewer than gradRec, so the
                    // gradient's transparent first column is never painted while its full-colour
                    // end meets the border. At most one brush is non-null, because dir selects a
                    // single side.
                    if (eastBrush != null) gf.FillRectangle(eastBrush, new Rectangle(srcW - dist, 0, dist, srcH));
                    if (southBrush != null) gf.FillRectangle(southBrush, new Rectangle(0, srcH - dist, srcW, dist));
                    // The west strip covers columns 0 to dist-1; the gradient's transparent last
                    // column lies outside it.
                    if (westBrush != null) gf.FillRectangle(westBrush, new Rectangle(0, 0, dist, srcH));
                    if (northBrush != null) gf.FillRectangle(northBrush, new Rectangle(0, 0, srcW, dist));
                }
                // The brushes are released once the Graphics block has finished with them, since
                // they hold GDI+ resources.
                if (eastBrush != null) eastBrush.Dispose();
                if (southBrush != null) southBrush.Dispose();
                if (westBrush != null) westBrush.Dispose();
                if (northBrush != null) northBrush.Dispose();

                bm = new DM_Bitmap(newBmp);
            }
            // With Run false, bm is still the input bitmap and goes out unchanged.
            DA.SetData(0, bm);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("9b55cb52-f6c1-4ba6-8d1d-ee5d290fa677");
    }
}
