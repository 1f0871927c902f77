/*
 * Builds a DM_Trace from a bitmap and tracing settings, and passes the bitmap through.
 * SolveInstance reads the bitmap, a brightness threshold T clamped to 1–254, a size value S, a
 * pixels-per-unit value PU that must be positive, and a run flag R. When R is true it builds the
 * trace with zero X and Y offsets. Otherwise the trace output is null while the bitmap is still
 * output. A menu item spawns sliders for T, S and PU and a toggle for R on any input without a
 * wire, each seeded from that input's stored value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Class TraceCreateGhc.
    /// </summary>
    /// <seealso cref="Grasshopper.Kernel.GH_Component" />
    public class TraceCreateGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TraceCreateGhc"/> class.
        /// </summary>
        public TraceCreateGhc() : base("描图创建", "TrcCreate", "Trace a bitmap", "RENRITIA", "描图")
        {
        }

        /// <summary>
        /// Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Appends the additional component menu items.
        /// </summary>
        /// <param name="menu">The menu.</param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var actionSpawnParams = new ToolStripMenuItem();
            actionSpawnParams.Text = "自动展开电池";
            actionSpawnParams.Click += delegate
            {
                var ghDoc = OnPingDocument();
                if (ghDoc != null)
                {
                    // A slider is created only when the input has no wire, so repeated clicks do
                    // not add duplicates.
                    if ((int)Params.Input[1].SourceCount == 0)
                    {
                        var param = Params.Input[1];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The 1–254 integer range matches the clamp applied to T in SolveInstance,
                        // so every slider position reaches the trace unchanged.
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 254;
                        slider.Slider.DecimalPlaces = 0;
                        var value = param as GH_PersistentParam<GH_Integer>;
                        // The start value comes from the first item of the input's persistent
                        // data, which is the registered default of 225 unless it has been changed.
                        // The cast to the typed persistent param relies on T being an integer
                        // parameter.
                        var val = value.PersistentData.Branches[0][0].Value;
                        slider.SetSliderValue(val);
                        // Every slider is placed 230 units left of its input and 10 units up, so
                        // it lines up with the wire end.
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        ghDoc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    if ((int)Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // S gets an integer slider from 1 to 10, seeded from its default of 2.
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 0;
                        var value = param as GH_PersistentParam<GH_Integer>;
                        var val = value.PersistentData.Branches[0][0].Value;
                        slider.SetSliderValue(val);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        ghDoc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    if ((int)Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The PU slider allows 0, which SolveInstance rejects with a warning. Its
                        // single decimal place gives steps of 0.1 for values below 1.0.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 1;
                        var value = param as GH_PersistentParam<GH_Number>;
                        var val = value.PersistentData.Branches[0][0].Value;
                        // The stored value is a double, and SetSliderValue takes a decimal, hence
                        // the conversion.
                        slider.SetSliderValue(Convert.ToDecimal(val));
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);

                        // A single snap range built from the value 1 is installed, which is the PU
                        // default.
                        var snapRanges = new List<SliderSnapRange>();
                        snapRanges.Add(new SliderSnapRange(1));
                        slider.Slider.SetSnapRanges(snapRanges);

                        ghDoc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    if ((int)Params.Input[4].SourceCount == 0)
                    {
                        // R gets a toggle instead of a slider, seeded from its default of true and
                        // placed 190 units left of the input.
                        var param = Params.Input[4];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var value = param as GH_PersistentParam<GH_Boolean>;
                        var val = value.PersistentData.Branches[0][0].Value;
                        toggle.Value = val;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 190, param.Attributes.Pivot.Y - 11);
                        ghDoc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }
                    // Expiring after all the wiring recomputes the component once with the new
                    // sources.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(actionSpawnParams);
        }

        /// <summary>
        /// Registers the input parameters.
        /// </summary>
        /// <param name="pManager">The p manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // T defaults to 225, S to 2, PU to 1.0 and R to true, so a wired bitmap is traced
            // without further input.
            pManager.AddIntegerParameter("阈值", "T", "Brightness threshold ( between 1 and 254 )", GH_ParamAccess.item, 225);
            pManager.AddIntegerParameter("忽略像素", "S", "Ignore Size treshold", GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("像素密度", "PU", "Pixels pre unit, try value < 1.0 to get mosaic effect", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers the output parameters.
        /// </summary>
        /// <param name="pManager">The p manager.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddGenericParameter("DM描图", "DM_T", "DM_Trace", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The initial values are replaced by GetData, since T, S, PU and R all have defaults.
            Bitmap _bitmap = null;
            int _threshold = 200;
            int _ignore = 2;
            double _offsetX = 0.0;
            double _offsetY = 0.0;
            double _pixelPreUnit = double.NaN;
            bool _run = false;
            // A missing bitmap ends the solve with no outputs set.
            if (!DA.GetData(0, ref _bitmap)) return;
            if (!DA.GetData(1, ref _threshold)) return;
            // Out-of-range thresholds are clamped rather than rejected. For example, 300 becomes
            // 254 and 0 becomes 1.
            _threshold = Math.Max(1, Math.Min(254, _threshold));
            if (!DA.GetData(2, ref _ignore)) return;
            if (!DA.GetData(3, ref _pixelPreUnit)) return;
            // PU at or below zero raises a warning and returns before either output is set.
            if (_pixelPreUnit <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input PU MUST > 0.");
                return;
            }
            if (!DA.GetData(4, ref _run)) return;
            //Control watermark OFF or ON.
            var _DM = false;
            // The trace stays null unless R is true, so output 1 carries null while output 0 still
            // passes the bitmap on.
            DM_Trace dm_T = null;
            if (_run)
            {
                if (_DM)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "DEMO version with watermark 'D.M Simple'.");
                    int width = _bitmap.Width;
                    int height = _bitmap.Height;
                    var b = new Bitmap(width, height);
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        string waterMarkTxt = "D.M Sample";
                        Font font = new Font("Microsoft Sans Serif", Convert.ToInt32(width * 0.07));
                        SolidBrush brush = new SolidBrush(Color.White);
                        float x = (float)Convert.ToSingle(width * 0.01);
                        float y = (float)Convert.ToSingle(height * 0.01);
                        StringFormat format = new StringFormat();
                        g.DrawString(waterMarkTxt, font, brush, x, y, format);//水印图
                        waterMarkTxt = "D.M Sample";
                        x = (float)Convert.ToSingle(width * 0.2);
                        y = (float)Convert.ToSingle(height * 0.4);
                        g.DrawString(waterMarkTxt, font, brush, x, y, format);//水印图
                        waterMarkTxt = "D.M Sample";
                        x = (float)Convert.ToSingle(width * 0.4);
                        y = (float)Convert.ToSingle(height * 0.8);
                        g.DrawString(waterMarkTxt, font, brush, x, y, format);//水印图
                        font.Dispose();
                        brush.Dispose();
                        g.Dispose();
                    }
                    Bitmap a3 = new Bitmap(width, height);
                    using (Graphics g3 = Graphics.FromImage(a3))
                    {
                        g3.DrawImage(_bitmap, new PointF(0, 0));
                        g3.DrawImage(b, new PointF(0, 0));
                    }

                    _bitmap = a3;
                }
                // The offsets are passed as 0.0, the values set above.
                dm_T = new DM_Trace(_bitmap, _threshold, _ignore, _offsetX, _offsetY, _pixelPreUnit);
            }
            //…返回bitmap跟Dm_T
            DA.SetData(0, _bitmap);
            DA.SetData(1, dm_T);
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("BF660B61-EBDD-4B19-BD45-B1C31D79D9CB");
    }
}
