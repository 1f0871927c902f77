/*
 * Remaps a bitmap's luminance and saturation with the Accord HSLLinear filter as a Grasshopper
 * component. SolveInstance reads a DM_Bitmap, four intervals, an iteration count and a run flag.
 * It converts a copy of the bitmap to 24bpp RGB, applies the filter the given number of times and
 * outputs a new DM_Bitmap; when the run flag is false the input is passed through unchanged. The
 * context-menu item creates panels, a slider and a toggle for inputs 1 to 6 that have no wire,
 * seeds them from the defaults registered in RegisterInputParams, and then expires the solution so
 * it solves again with the new sources.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Accord.Imaging;
using Accord.Imaging.Filters;
using System.Drawing.Imaging;

namespace RENRITIA.DMComponent
{
    public class BmpLinearHSLGhc : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public BmpLinearHSLGhc() : base("位图线性HSL", "BmpLinearHSL", "HSLLinear filter", "RENRITIA", "位图")
        {
        }

        /// <summary>
        /// The menu item only acts on inputs that have no source yet, so anything the user has
        /// already wired stays as it is; input 0 (the bitmap) never gets a generated source.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem autoPanel = new System.Windows.Forms.ToolStripMenuItem();
            autoPanel.Text = "自动展开电池";
            autoPanel.Click += (o, e) =>
            {
                // OnPingDocument returns the document that holds this component; without one there
                // is no canvas to add objects to, so the click does nothing.
                GH_Document ghDoc = this.OnPingDocument();
                if (ghDoc != null)
                {
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param src = Params.Input[1]; //申明变量类型必须要这样，因为sources不接受变量输入
                        GH_Panel myNP = new GH_Panel();//新建电池必须得这样
                        myNP.CreateAttributes();
                        // Canvas Y grows downward, so subtracting moves the panel left of and
                        // slightly above the input grip it will feed.
                        myNP.Attributes.Pivot = new System.Drawing.PointF(src.Attributes.Pivot.X - 90, src.Attributes.Pivot.Y - 19);//电池位置设置
                        myNP.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        myNP.NickName = src.Name;
                        myNP.Name = src.Name;
                        myNP.Properties.DrawPaths = false;
                        // Panels hold text, so the first persistent value (the registered default,
                        // e.g. 0 To 0.85 for InLu) is written in as its string form.
                        GH_PersistentParam<GH_Interval> paramTemp = src as GH_PersistentParam<GH_Interval>;
                        myNP.SetUserText(paramTemp.PersistentData.Branches[0][0].Value.ToString());//电池数值输入
                        // The panel is added without an undo record and is then wired to the
                        // input, so the input reads the panel's text instead of its persistent
                        // value.
                        ghDoc.AddObject(myNP, false, int.MaxValue);//向画布添加新建面板
                        src.AddSource(myNP);//把面板链接到制定端口
                    }
                    // Same steps as above, repeated for OutLu, InSa and OutSa (inputs 2 to 4).
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param src = Params.Input[2]; //申明变量类型必须要这样，因为sources不接受变量输入
                        GH_Panel myNP = new GH_Panel();//新建电池必须得这样
                        myNP.CreateAttributes();
                        myNP.Attributes.Pivot = new System.Drawing.PointF(src.Attributes.Pivot.X - 90, src.Attributes.Pivot.Y - 19);//电池位置设置
                        myNP.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        myNP.NickName = src.Name;
                        myNP.Name = src.Name;
                        myNP.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Interval> paramTemp = src as GH_PersistentParam<GH_Interval>;
                        myNP.SetUserText(paramTemp.PersistentData.Branches[0][0].Value.ToString());//电池数值输入
                        ghDoc.AddObject(myNP, false, int.MaxValue);//向画布添加新建面板
                        src.AddSource(myNP);//把面板链接到制定端口
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param src = Params.Input[3]; //申明变量类型必须要这样，因为sources不接受变量输入
                        GH_Panel myNP = new GH_Panel();//新建电池必须得这样
                        myNP.CreateAttributes();
                        myNP.Attributes.Pivot = new System.Drawing.PointF(src.Attributes.Pivot.X - 90, src.Attributes.Pivot.Y - 19);//电池位置设置
                        myNP.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        myNP.NickName = src.Name;
                        myNP.Name = src.Name;
                        myNP.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Interval> paramTemp = src as GH_PersistentParam<GH_Interval>;
                        myNP.SetUserText(paramTemp.PersistentData.Branches[0][0].Value.ToString());//电池数值输入
                        ghDoc.AddObject(myNP, false, int.MaxValue);//向画布添加新建面板
                        src.AddSource(myNP);//把面板链接到制定端口
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param src = Params.Input[4]; //申明变量类型必须要这样，因为sources不接受变量输入
                        GH_Panel myNP = new GH_Panel();//新建电池必须得这样
                        myNP.CreateAttributes();
                        myNP.Attributes.Pivot = new System.Drawing.PointF(src.Attributes.Pivot.X - 90, src.Attributes.Pivot.Y - 19);//电池位置设置
                        myNP.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        myNP.NickName = src.Name;
                        myNP.Name = src.Name;
                        myNP.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Interval> paramTemp = src as GH_PersistentParam<GH_Interval>;
                        myNP.SetUserText(paramTemp.PersistentData.Branches[0][0].Value.ToString());//电池数值输入
                        ghDoc.AddObject(myNP, false, int.MaxValue);//向画布添加新建面板
                        src.AddSource(myNP);//把面板链接到制定端口
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param src = Params.Input[5]; //申明变量类型必须要这样，因为sources不接受变量输入
                        // The Iteration slider runs 0 to 10 with no decimals, so it only yields
                        // whole numbers; it starts at the persistent default of 1.
                        GH_NumberSlider myNP = new GH_NumberSlider(); //新建电池必须得这样
                        myNP.CreateAttributes();
                        myNP.NickName = src.Name;
                        myNP.Name = src.Name;
                        myNP.Slider.Minimum = (decimal)0;
                        myNP.Slider.Maximum = (decimal)10;
                        myNP.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> paramTemp = src as GH_PersistentParam<GH_Integer>;
                        myNP.SetSliderValue((decimal)paramTemp.PersistentData.Branches[0][0].Value);//电池数值输入
                        myNP.Attributes.Pivot = new System.Drawing.PointF(src.Attributes.Pivot.X - 210, src.Attributes.Pivot.Y - 10);
                        ghDoc.AddObject(myNP, false, int.MaxValue);//向画布添加新建电池
                        src.AddSource(myNP);//把电池链接到制定端口
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param src = Params.Input[6]; //申明变量类型必须要这样，因为sources不接受变量输入
                        // The toggle takes the run flag's persistent default, true, so the
                        // component keeps running once it is wired.
                        GH_BooleanToggle myNP = new GH_BooleanToggle(); //新建电池必须得这样
                        myNP.CreateAttributes();
                        myNP.NickName = src.Name;
                        myNP.Name = src.Name;
                        GH_PersistentParam<GH_Boolean> paramTemp = src as GH_PersistentParam<GH_Boolean>;
                        myNP.Value = paramTemp.PersistentData.Branches[0][0].Value;
                        myNP.Attributes.Pivot = new System.Drawing.PointF(src.Attributes.Pivot.X - 140, src.Attributes.Pivot.Y - 11);//电池位置设置
                        ghDoc.AddObject(myNP, false, int.MaxValue);//向画布添加新建电池
                        src.AddSource(myNP);//把电池链接到制定端口
                    }
                    // Expiring with a recompute makes the component read from the newly wired
                    // sources at once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(autoPanel);
        }
        /// <summary>
        /// Every input is single-item access; each interval's T0 and T1 are later used as the low
        /// and high ends of a filter range on the 0 to 1 HSL scale.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntervalParameter("InLu", "InLu", "InLuminance", GH_ParamAccess.item, new Interval(0, 0.85));
            pManager.AddIntervalParameter("OutLu", "OutLu", "OutLuminance", GH_ParamAccess.item, new Interval(0.25, 1));
            pManager.AddIntervalParameter("InSa ", "InSa ", "InSaturation ", GH_ParamAccess.item, new Interval(0, 0.85));
            pManager.AddIntervalParameter("OutSa ", "OutSa ", "OutSaturation ", GH_ParamAccess.item, new Interval(0.25, 1));
            pManager.AddIntegerParameter("迭代", "I", "Iteration", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmpIn = null;
            Interval inLu = new Interval();
            Interval outLu = new Interval();
            Interval inSa= new Interval();
            Interval outSa = new Interval();
            int iteration = 0;
            bool runIt = false;

            // If any input cannot be read the solve stops there and no output is set.
            if (!DA.GetData(0, ref bmpIn)) { return; }
            if (!DA.GetData(1, ref inLu)) { return; }
            if (!DA.GetData(2, ref outLu)) { return; }
            if (!DA.GetData(3, ref inSa)) { return; }
            if (!DA.GetData(4, ref outSa)) { return; }
            if (!DA.GetData(5, ref iteration)) { return; }
            if (!DA.GetData(6, ref runIt)) { return; }

            if (runIt)
            {
                System.Drawing.Bitmap img = bmpIn.Bmp;

                // The filter works in place, so it is given a copy and the bitmap held by the
                // incoming DM_Bitmap is left unmodified.
                System.Drawing.Bitmap imgCopy = (System.Drawing.Bitmap)img.Clone();

                // The copy is made again as a full-size 24bpp RGB clone, a pixel format the filter
                // can process in place.
                if (img.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(img.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    imgCopy = img.Clone(new System.Drawing.Rectangle(0, 0, img.Width, img.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                HSLLinear filter = new HSLLinear();
                // Each interval becomes an Accord range narrowed to float; with the defaults,
                // luminance from 0 to 0.85 is stretched linearly onto 0.25 to 1, lifting shadows
                // and clipping highlights above 0.85.
                filter.InLuminance = new Accord.Range((float)inLu.T0, (float)inLu.T1);
                filter.OutLuminance = new Accord.Range((float)outLu.T0, (float)outLu.T1);
                filter.InSaturation = new Accord.Range((float)inSa.T0, (float)inSa.T1);
                filter.OutSaturation = new Accord.Range((float)outSa.T0, (float)outSa.T1);
                // Each pass filters the result of the previous one, so the effect compounds; an
                // iteration count of 0 or below leaves the converted copy unfiltered.
                for (int i =0; i< iteration; i++) 
                    filter.ApplyInPlace(imgCopy);
                bmpIn = new DM_Bitmap(imgCopy);
            }
            DA.SetData(0, bmpIn);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }
        public override Guid ComponentGuid
        {
            // Saved documents find this component type by this GUID, so it must not change.
            get { return new Guid("4ECB6194-230B-4A8D-BC2E-E30161761A07"); }
        }
    }
}
