/*
 * Lowers the saturation and luminance of a DM_Bitmap with Accord's HSLLinear filter and outputs
 * the result as a new DM_Bitmap. SolveInstance reads the bitmap, two factors clamped to [0, 1] and
 * a run flag; when run is false the received DM_Bitmap is output untouched. The filter works on a
 * copy, converted where needed to a pixel format it accepts, so the upstream bitmap is left as it
 * was. A context-menu item can wire sliders and a toggle to the three value inputs and then
 * recompute the component.
 */
using Accord.Imaging.Filters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Bitmap = System.Drawing.Bitmap;

namespace RENRITIA.DMComponent
{
    public class BmpSaturationGhc : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public BmpSaturationGhc()
          : base("位图饱和度", "BmpSat",
              "Adjust saturation",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Adds a menu item that handles each of inputs 1 to 3 that has no wire: it creates a
        /// control on the canvas, seeds it with that input's current persistent value, places it
        /// left of the input and connects it; the bitmap input 0 is never touched.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {

            ToolStripMenuItem btnA = new ToolStripMenuItem();
            btnA.Text = "自动展开电池";
            btnA.Click += delegate
            {
                var doc = OnPingDocument();
                if (doc != null)
                {

                    // Expanding Sockets
                    // 1
                    if (Params.Input[1].SourceCount == 0)
                    {
                        // The slider range of 0 to 1 with two decimals matches the clamp in
                        // SolveInstance, so every slider position is a value the filter uses as
                        // is.
                        IGH_Param paramA = Params.Input[1];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = paramA.Name;
                        slider.NickName = paramA.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        var par = paramA as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        // Seeds the slider with the first item of the first branch of the input's
                        // persistent data, which is the registered default 0 unless the user set
                        // another value.
                        slider.SetSliderValue((decimal)par.PersistentData.Branches[0][0].Value);
                        // Offsets of 190 to the left and 10 up place the slider beside the input
                        // grip.
                        slider.Attributes.Pivot = new System.Drawing.PointF(paramA.Attributes.Pivot.X - 190, paramA.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, Int32.MaxValue);
                        paramA.AddSource(slider);
                    }
                    // 2
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param paramB = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = paramB.Name;
                        slider.NickName = paramB.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        var par = paramB as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        // For luminance the seed is the default 1, so a freshly wired slider
                        // leaves brightness unchanged.
                        slider.SetSliderValue((decimal)par.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new System.Drawing.PointF(paramB.Attributes.Pivot.X - 190, paramB.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, Int32.MaxValue);
                        paramB.AddSource(slider);
                    }
                    // 3
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param paramC = Params.Input[3];
                        GH_BooleanToggle boolean = new GH_BooleanToggle();
                        boolean.CreateAttributes();
                        boolean.Name = paramC.Name;
                        boolean.NickName = paramC.Name;
                        var par = paramC as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        // The toggle copies the run input's persistent value, true by default, so
                        // wiring it does not switch processing off.
                        boolean.Value = par.PersistentData.Branches[0][0].Value;
                        boolean.Attributes.Pivot = new System.Drawing.PointF(paramC.Attributes.Pivot.X - 120, paramC.Attributes.Pivot.Y - 11);
                        // 加入画布
                        doc.AddObject(boolean, false, Int32.MaxValue);
                        // 连结电池
                        paramC.AddSource(boolean);
                    }
                    // Expires this component and recomputes it so the new sources are read at
                    // once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(btnA);

        }



        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("饱和", "S", "Saturation [0, 1], 0 - No color", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("亮度", "L", "Luminance [0, 1], 0 - Full dark", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region input
            DM_Bitmap inBmp = null;
            double s = double.NaN;
            double l = double.NaN;
            bool run = false;
            if (!DA.GetData(0, ref inBmp)) return;
            if (!DA.GetData(1, ref s)) return;
            // Clamping keeps the factor inside the filter's output range; for example 1.4 becomes
            // 1 and -0.2 becomes 0.
            s = Math.Max(0, Math.Min(1, s));
            if (!DA.GetData(2, ref l)) return;
            l = Math.Max(0, Math.Min(1, l));
            if (!DA.GetData(3, ref run)) return;
            #endregion

            if (run)
            {
                #region Bitmap
                Bitmap bmp = inBmp.Bmp;
                // ApplyInPlace below writes into image, so image must be a copy; editing bmp
                // directly would change the bitmap held by the upstream DM_Bitmap.
                Bitmap image = (Bitmap)bmp.Clone(); // this is really important!
                // Any other format, such as an indexed image, is redrawn as a 24-bit RGB copy, and
                // any alpha channel in such a source is not kept.
                if (bmp.PixelFormat != PixelFormat.Format24bppRgb &&
                 bmp.PixelFormat != PixelFormat.Format32bppArgb)
                    image = bmp.Clone(
                        new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height),
                        PixelFormat.Format24bppRgb); // convert the source in formats that the processing will support.

                // HSLLinear maps each channel's input range linearly onto its output range, so
                // with inputs fixed at [0, 1] saturation is scaled by s and luminance by l; s =
                // 0.5 turns a pixel saturation of 0.8 into 0.4, and l = 1 keeps luminance as it
                // was.
                HSLLinear hSLFilter = new HSLLinear();
                hSLFilter.InLuminance = new Accord.Range(0, 1);
                hSLFilter.InSaturation = new Accord.Range(0, 1);
                hSLFilter.OutSaturation = new Accord.Range(0, Convert.ToSingle(s));
                hSLFilter.OutLuminance = new Accord.Range(0, Convert.ToSingle(l));
                hSLFilter.ApplyInPlace(image);

                // Show
                inBmp = new DM_Bitmap(image);
                #endregion
            }

            // 输出data
            DA.SetData(0, inBmp);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => RENRITIA.Properties.Resources.BmpSaturationIcon;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("123B3700-2B49-4ABB-9E19-E1D289245E59"); }
        }
    }
}
