/*
 * Turns a bitmap into a thin, high-contrast line drawing inside a Grasshopper component.
 * SolveInstance reads seven inputs and returns the input unchanged unless R is true. When R is
 * true, it runs this sequence: scale down, desaturate and dim, adjust contrast, blur, invert if
 * needed, skeletonize, filter blobs, undo the inversion, smooth, then scale back to the source
 * size. A context-menu item wires sliders and a toggle to any unconnected inputs, seeding each
 * from that input's stored default, and then re-solves.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using System.Drawing.Imaging;
using Accord.Imaging.Filters;
using System.Windows.Forms;
using Accord;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grasshopper component that takes a DM_Bitmap in and puts a new DM_Bitmap out, or passes the
    /// original through when not running.
    /// </summary>
    public class BmpBWEnhanceGhc : GH_Component
    {
        public BmpBWEnhanceGhc()
          : base("位图黑白强化", "BmpBWEnhance",
              "For line art source, use original load image",
              "DM", "位图")
        {
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Adds one menu entry to the component's right-click menu; its handler needs the component
        /// to be in a document.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem popupMenuItem1 = new ToolStripMenuItem();
            popupMenuItem1.Text = "自动展开电池";
            popupMenuItem1.Click += delegate (Object o, EventArgs e)
            {
                GH_Document doc = this.OnPingDocument();
                if (doc != null)
                {
                    // Each block below only acts on an input that has no source wire, so existing
                    // connections are never replaced. The slider's range matches the range
                    // documented for that input.
                    if (base.Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param param2 = base.Params.Input[1];
                        GH_NumberSlider slider2 = new GH_NumberSlider();
                        slider2.CreateAttributes();
                        slider2.Name = param2.Name;
                        slider2.NickName = param2.Name;
                        slider2.Slider.Minimum = 0;
                        slider2.Slider.Maximum = 1;
                        slider2.Slider.DecimalPlaces = 3;
                        GH_PersistentParam<GH_Number> param4 = param2 as GH_PersistentParam<GH_Number>;
                        // Reads the input's persistent value at Branches[0][0]. This relies on the
                        // default registered in RegisterInputParams, because an input with no
                        // stored value has nothing at that index.
                        slider2.SetSliderValue((decimal)param4.PersistentData.Branches[0][0].Value);
                        // Places the slider 210 units left of and 10 above the input grip, so it
                        // sits beside the component.
                        slider2.Attributes.Pivot = new PointF(param2.Attributes.Pivot.X - 210, param2.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider2, false, int.MaxValue);
                        param2.AddSource(slider2);
                    }
                    if (base.Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param3 = base.Params.Input[2];
                        GH_NumberSlider slider3 = new GH_NumberSlider();
                        slider3.CreateAttributes();
                        slider3.Name = param3.Name;
                        slider3.NickName = param3.Name;
                        slider3.Slider.Minimum = -255;
                        slider3.Slider.Maximum = 255;
                        slider3.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> param5 = param3 as GH_PersistentParam<GH_Integer>;
                        slider3.SetSliderValue((decimal)param5.PersistentData.Branches[0][0].Value);
                        slider3.Attributes.Pivot = new PointF(param3.Attributes.Pivot.X - 210, param3.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider3, false, int.MaxValue);
                        param3.AddSource(slider3);
                    }
                    // Input K (Kernal size) gets a 0–10 integer slider. Its value becomes the blur
                    // kernel size in SolveInstance.
                    if (base.Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param4 = base.Params.Input[3];
                        GH_NumberSlider slider4 = new GH_NumberSlider();
                        slider4.CreateAttributes();
                        slider4.Name = param4.Name;
                        slider4.NickName = param4.Name;
                        slider4.Slider.Minimum = 0;
                        slider4.Slider.Maximum = 10;
                        slider4.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> param6 = param4 as GH_PersistentParam<GH_Integer>;
                        slider4.SetSliderValue((decimal)param6.PersistentData.Branches[0][0].Value);
                        slider4.Attributes.Pivot = new PointF(param4.Attributes.Pivot.X - 210, param4.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider4, false, int.MaxValue);
                        param4.AddSource(slider4);
                    }
                    // Input D gets a 0–0.1 slider, because it is a fraction of the working image
                    // size. For example, 0.1 on a 900-pixel side means a 90-pixel blob limit.
                    if (base.Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param5 = base.Params.Input[4];
                        GH_NumberSlider slider5 = new GH_NumberSlider();
                        slider5.CreateAttributes();
                        slider5.Name = param5.Name;
                        slider5.NickName = param5.Name;
                        slider5.Slider.Minimum = 0;
                        slider5.Slider.Maximum = (decimal)0.1;
                        slider5.Slider.DecimalPlaces = 3;
                        GH_PersistentParam<GH_Number> param7 = param5 as GH_PersistentParam<GH_Number>;
                        slider5.SetSliderValue((decimal)param7.PersistentData.Branches[0][0].Value);
                        slider5.Attributes.Pivot = new PointF(param5.Attributes.Pivot.X - 210, param5.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider5, false, int.MaxValue);
                        param5.AddSource(slider5);
                    }
                    if (base.Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param6 = base.Params.Input[5];
                        GH_NumberSlider slider6 = new GH_NumberSlider();
                        slider6.CreateAttributes();
                        slider6.Name = param6.Name;
                        slider6.NickName = param6.Name;
                        slider6.Slider.Minimum = 0;
                        slider6.Slider.Maximum = 10;
                        slider6.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> param8 = param6 as GH_PersistentParam<GH_Integer>;
                        slider6.SetSliderValue((decimal)param8.PersistentData.Branches[0][0].Value);
                        slider6.Attributes.Pivot = new PointF(param6.Attributes.Pivot.X - 210, param6.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider6, false, int.MaxValue);
                        param6.AddSource(slider6);
                    }
                    if (base.Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param7 = base.Params.Input[6];
                        // Input R uses a boolean toggle instead of a slider. It is placed 140
                        // units left and 11 up.
                        GH_BooleanToggle toggle1 = new GH_BooleanToggle();
                        toggle1.CreateAttributes();
                        toggle1.Name = param7.Name;
                        toggle1.NickName = param7.Name;
                        GH_PersistentParam<GH_Boolean> param9 = param7 as GH_PersistentParam<GH_Boolean>;
                        toggle1.Value = param9.PersistentData.Branches[0][0].Value;
                        toggle1.Attributes.Pivot = new PointF(param7.Attributes.Pivot.X - 140, param7.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle1, false, int.MaxValue);
                        param7.AddSource(toggle1);
                    }
                    // Re-solves after the new sources are attached, so the component picks up
                    // their values at once.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(popupMenuItem1);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input order is fixed: the menu handler and SolveInstance address these parameters by
            // index 0–6.
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // Each optional input has a default (L=1, V=0, K=1, D=0, I=1, R=false). With those
            // defaults, R stays off until it is set, so the bitmap passes through untouched.
            pManager.AddNumberParameter("亮度", "L", "Luminance [0, 1], 0 - Full dark", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("对比度", "V", "Pixels' contrast value [-255, 255]", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("粗细", "K", "Kernal size", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("去噪", "D", "Level of denoise", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("迭代", "I", "Iteration", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmp0 = null;
            double lum = 0.0;
            int contrast = 0;
            int blurIteration = 0;
            double blobSize = 0.0;
            int streangthenIteration = 0;
            bool run = false;

            // Any missing input stops the solve without producing output.
            if (!DA.GetData(0, ref bmp0)) return;
            if (!DA.GetData(1, ref lum)) return;
            if (!DA.GetData(2, ref contrast)) return;
            // Clamps contrast to the documented [-255, 255] range before it reaches
            // ContrastCorrection. For example, 400 becomes 255.
            contrast = Math.Max(-255, Math.Min(255, contrast));
            if (!DA.GetData(3, ref blurIteration)) return;
            if (!DA.GetData(4, ref blobSize)) return;
            if (!DA.GetData(5, ref streangthenIteration)) return;
            if (!DA.GetData(6, ref run)) return;

            if (run)
            {
                // The original bitmap is kept unchanged. Its size is used at the end to restore
                // the output dimensions.
                Bitmap bitmap = bmp0.Bmp;
                Bitmap new_bitmap = (Bitmap)bitmap.Clone();
                if (bitmap.PixelFormat != PixelFormat.Format24bppRgb || bitmap.PixelFormat != PixelFormat.Format32bppArgb)
                    new_bitmap = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb);
                int iw = 0;
                int ih = 0;
                // Fits the working image so its longer side is 900 pixels while keeping the aspect
                // ratio. For example, 1800×1200 gives iw=900 and ih=1200/1800·900=600.
                if (bitmap.Width >= bitmap.Height)
                {
                    iw = 900;
                    ih = Convert.ToInt32(Convert.ToDouble(bitmap.Height) / Convert.ToDouble(bitmap.Width) * iw);
                }
                else
                {
                    ih = 900;
                    iw = Convert.ToInt32(Convert.ToDouble(bitmap.Width) / Convert.ToDouble(bitmap.Height) * ih);
                }
                ResizeBilinear res = new ResizeBilinear(iw, ih);
                new_bitmap = res.Apply(new_bitmap);

                // Maps saturation to 0, which removes colour. It also maps luminance [0,1] onto
                // [0,lum], so L=0.5 halves every pixel's brightness and L=0 makes the image fully
                // dark.
                HSLLinear hSLLinear = new HSLLinear();
                hSLLinear.InLuminance = new Accord.Range(0, 1);
                hSLLinear.InSaturation = new Accord.Range(0, 1);
                hSLLinear.OutSaturation = new Accord.Range(0, 0);
                hSLLinear.OutLuminance = new Accord.Range(0, (float)(lum));
                new_bitmap = hSLLinear.Apply(new_bitmap);

                ContrastCorrection cc = new Accord.Imaging.Filters.ContrastCorrection(contrast);
                new_bitmap = cc.Apply(new_bitmap);

                GaussianBlur gaussianBlur = new GaussianBlur(1.0, blurIteration);
                for (int times = 0; times < streangthenIteration; )
                {
                    gaussianBlur.ApplyInPlace(new_bitmap);
                    times++;
                }

                // Determine penalizing mode. If source bmp is black white first, normal strengthen.
                double total = 0.0;
                int jump = 3;
                int count = 0;
                double dark = 0.5;
                bool reverse = false;
                for (int x = 0; x < new_bitmap.Width; x += jump)
                {
                    float value = new_bitmap.GetPixel(x, 1).GetBrightness();
                    total += value;
                    count++;
                }
                double ave_y = total / count;
                total = 0;
                jump = 3;
                count = 0;
                for (int y = 0; y < new_bitmap.Height; y += jump)
                {
                    float value = new_bitmap.GetPixel(1, y).GetBrightness();
                    total += value;
                    count++;
                }
                double ave_x = total / count;
                // If either border average is above 0.5, the background is taken as light. The
                // image is then inverted so the lines become bright on dark. This suits the
                // skeletonizer below, whose foreground is 255 and background is 0.
                if (ave_y > dark || ave_x > dark) { reverse = true;  new_bitmap = new Invert().Apply(new_bitmap); }

                // Converts to 8-bit grayscale with BT.709 weights. The skeletonization and blob
                // filters that follow are applied to this grayscale image.
                new_bitmap = Grayscale.CommonAlgorithms.BT709.Apply(new_bitmap);
                // Thins bright strokes to one-pixel-wide skeletons against a 0 background.
                ZhangSuenSkeletonization zhangSuenSkeletonization = new ZhangSuenSkeletonization((byte)0, (byte)255);
                new_bitmap = zhangSuenSkeletonization.Apply(new_bitmap);

                // Blob filtering runs only for D > 0. The minimum width and height are fractions
                // of the working size. For example, D=0.01 on 900×600 gives MinWidth 9 and
                // MinHeight 6, with both limits checked together because the filter is coupled.
                if (blobSize > 0)
                {
                    BlobsFiltering blobsFiltering = new BlobsFiltering();
                    blobsFiltering.CoupledSizeFiltering = true;
                    blobsFiltering.MinWidth = Convert.ToInt32(blobSize * Convert.ToDouble(iw));
                    blobsFiltering.MinHeight = Convert.ToInt32(blobSize * Convert.ToDouble(ih));
                    new_bitmap = blobsFiltering.Apply(new_bitmap);
                }

                // Undoes the earlier inversion so the output keeps the source's light or dark
                // background polarity.
                if (reverse)
                new_bitmap = new Invert().Apply(new_bitmap);

                // Runs adaptive smoothing once with factor 500 to soften the jagged one-pixel
                // skeleton edges.
                AdaptiveSmoothing as1 = new AdaptiveSmoothing(500.0);
                for (int times = 0; times < 1; times++)
                {
                    as1.ApplyInPlace(new_bitmap);
                    times++;
                }
                // Scales the result back to the original width and height, so the output can
                // replace the input bitmap at the same size.
                res = new ResizeBilinear(bitmap.Width, bitmap.Height);
                new_bitmap = res.Apply(new_bitmap);
                bmp0 = new DM_Bitmap(new_bitmap);
            }
            // Outputs either the processed bitmap or, when R is false, the original DM_Bitmap
            // object.
            DA.SetData(0, bmp0);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // No icon is supplied, so Grasshopper shows its default for this component.
                return null;
            }
        }
        /// <summary>
        /// This GUID identifies the component in saved Grasshopper documents. Changing it breaks
        /// loading of existing definitions that use it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("a8cb8af3-ebe3-4f47-b658-0ed64ba8ee16"); }
        }
    }
}
