//https://discourse.mcneel.com/t/get-bitmap-pixel-color-and-set-new-bitmap-pixel-color-in-grasshopper-c/142630
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Accord.Imaging;
using Accord.Imaging.Filters;
using System.Drawing.Imaging;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Samples a bitmap on a grid spaced 1/PU pixels apart and tests each sample's brightness
    /// against a threshold; samples above it can become Rhino points (modes 0 and 2) or white dots
    /// painted on a black bitmap (modes 1 and 2). Outputs are the bitmap, the point list and the
    /// sample spacing.
    /// </summary>
    public class BmpPointByBrightnessGhc : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        public BmpPointByBrightnessGhc() : base("像素明暗值->点", "BmpPtBight", "Get points by pixel brightness of a bitmap", "RENRITIA", "位图")
        {
        }

        /// <summary>
        /// The menu item wires sliders to PU and T and a toggle to Run, but only where those inputs
        /// have no source; Region and Mode are never given generated sources.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem autoPanel = new System.Windows.Forms.ToolStripMenuItem();
            autoPanel.Text = "自动展开电池";
            autoPanel.Click += (o, e) =>
            {
                GH_Document ghDoc = this.OnPingDocument();
                if (ghDoc != null)
                {
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param src = Params.Input[1]; //申明变量类型必须要这样，因为sources不接受变量输入
                        GH_NumberSlider myNP = new GH_NumberSlider(); //新建电池必须得这样
                        myNP.CreateAttributes();
                        myNP.NickName = src.Name;
                        myNP.Name = src.Name;
                        // A 0 to 1 slider with two decimals, seeded with the PU default of 0.5.
                        myNP.Slider.Minimum = (decimal)0;
                        myNP.Slider.Maximum = (decimal)1;
                        myNP.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> paramTemp = src as GH_PersistentParam<GH_Number>;
                        myNP.SetSliderValue((decimal)paramTemp.PersistentData.Branches[0][0].Value);//电池数值输入
                        myNP.Attributes.Pivot = new System.Drawing.PointF(src.Attributes.Pivot.X - 200, src.Attributes.Pivot.Y - 10);//电池位置设置
                        ghDoc.AddObject(myNP, false, int.MaxValue);//向画布添加新建电池
                        src.AddSource(myNP);//把电池链接到制定端口
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param src = Params.Input[2]; //申明变量类型必须要这样，因为sources不接受变量输入
                        GH_NumberSlider myNP = new GH_NumberSlider(); //新建电池必须得这样
                        myNP.CreateAttributes();
                        myNP.NickName = src.Name;
                        myNP.Name = src.Name;
                        // The threshold slider shares the 0 to 1 scale of Color.GetBrightness and
                        // starts at the default of 0.25.
                        myNP.Slider.Minimum = (decimal)0;
                        myNP.Slider.Maximum = (decimal)1;
                        myNP.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> paramTemp = src as GH_PersistentParam<GH_Number>;
                        myNP.SetSliderValue((decimal)paramTemp.PersistentData.Branches[0][0].Value);//电池数值输入
                        myNP.Attributes.Pivot = new System.Drawing.PointF(src.Attributes.Pivot.X - 200, src.Attributes.Pivot.Y - 10);//电池位置设置
                        ghDoc.AddObject(myNP, false, int.MaxValue);//向画布添加新建电池
                        src.AddSource(myNP);//把电池链接到制定端口
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param src = Params.Input[5]; //申明变量类型必须要这样，因为sources不接受变量输入
                        GH_BooleanToggle myNP = new GH_BooleanToggle(); //新建电池必须得这样
                        myNP.CreateAttributes();
                        // The Run toggle is seeded with its default of false, so nothing is
                        // computed until the user switches it on.
                        myNP.Attributes.Pivot = new System.Drawing.PointF(src.Attributes.Pivot.X - 130, src.Attributes.Pivot.Y - 11);//电池位置设置
                        myNP.NickName = src.Name;
                        myNP.Name = src.Name;
                        GH_PersistentParam<GH_Boolean> paramTemp = src as GH_PersistentParam<GH_Boolean>;
                        myNP.Value = paramTemp.PersistentData.Branches[0][0].Value;
                        ghDoc.AddObject(myNP, false, int.MaxValue);//向画布添加新建电池
                        src.AddSource(myNP);//把电池链接到制定端口
                    }
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(autoPanel);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // PU is samples per image pixel: 0.5 samples every second pixel, and 2 samples twice
            // per pixel.
            pManager.AddNumberParameter("密度", "PU", "In pixels pre unit (mm)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("阈值", "T", "Threshold[0,1]", GH_ParamAccess.item, 0.25);
            pManager.AddRectangleParameter("区域", "Re", "Region", GH_ParamAccess.item);
            pManager.AddIntegerParameter("模式", "M", "0 = Draw Rhino point only, 1 = Redraw bitmap only, 2 = Draw both", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
            // Region may be left empty; the solve then falls back to the whole image.
            pManager[3].Optional = true;
            // The cast exposes AddNamedValue so the Mode input lists its three values by name.
            var item = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[4];
            item.AddNamedValue("0 - Draw Rhino point only", 0);
            item.AddNamedValue("1 - Redraw bitmap only", 1);
            item.AddNamedValue("2 - Draw both", 2);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddPointParameter("点集", "P", "Points", GH_ParamAccess.list);
            pManager.AddNumberParameter("半径", "R", "Radius", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmpIn = null;
            // Colour of the dots painted onto the black redraw bitmap.
            Color outBorderColor = Color.White;
            double pixelPerUnit = double.NaN;
            double bright = double.NaN;
            Rectangle3d reg = Rectangle3d.Unset;
            int mode = 0; //0 = value only, 1 = re-draw(draw on a black bitmap) only, 2 = both
            bool runIt = false;

            if (!DA.GetData(0, ref bmpIn)) { return; }
            if (!DA.GetData(1, ref pixelPerUnit)) { return; }
            if (!DA.GetData(2, ref bright)) { return; }
            // The result of reading Region is ignored; a missing region leaves reg Unset, which is
            // not valid, so the default region is used below.
            DA.GetData(3, ref reg);
            if (!DA.GetData(4, ref mode)) { return; }
            if (!DA.GetData(5, ref runIt)) { return; }
            List<Point3d> pts = new List<Point3d>();

            if (runIt)
            {
                System.Drawing.Bitmap img = bmpIn.Bmp;
                //default region
                if (!reg.IsValid) { reg = new Rectangle3d(Plane.WorldXY, img.Width, -img.Height); }

                int width = img.Width;
                int height = img.Height;
                // Number of sample steps across and down; a 100 px wide image with PU 0.5 gives
                // ceil(50) = 50, and the loops below run from 0 to 50 inclusive, 51 columns in
                // all.
                int rWidth = (int)Math.Ceiling(width * pixelPerUnit);
                int rHeight = (int)Math.Ceiling(height * pixelPerUnit);
                // Image rows map to negative Rhino Y, so the default region for a 100x80 image
                // spans (0,-80) to (100,0).
                BoundingBox regBB = reg.BoundingBox;
                // Pixel limits are taken from the region's box: X is floored or ceiled and clamped
                // to the image, and Math.Abs turns Y back into row numbers, so yStart holds the
                // larger (lower) row and yEnd the smaller one. For the default 100x80 box this
                // gives xStart 0, xEnd 100, yStart 80, yEnd 0.
                int xStart = (int)Math.Max(0, Math.Floor(regBB.Min.X));
                int yStart = (int)Math.Max(0, Math.Abs(Math.Floor(regBB.Min.Y)));
                int xEnd = (int)Math.Min(img.Width, Math.Ceiling(regBB.Max.X));
                int yEnd = (int)Math.Min(img.Height, Math.Abs(Math.Ceiling(regBB.Max.Y)));

                // The black brush first clears the redraw bitmap and is then swapped for the dot
                // colour.
                Brush br = new SolidBrush(Color.Black);
                // The dot radius is the sample spacing 1/PU rounded to an integer and never less
                // than 1; PU 0.5 gives 2, and PU 2 gives 0.5, which Convert rounds to even (0) and
                // Math.Max raises to 1.
                int dotradius = Math.Max(1, System.Convert.ToInt32(1 / pixelPerUnit)); ;
                Bitmap outImg = new Bitmap(width, height);
                Graphics outGraph = Graphics.FromImage(outImg);
                // In mode 0 the output is the input bitmap itself, not the new blank one.
                if (mode == 0)
                    outImg = img; //cover old with new image

                if (mode == 1 || mode == 2)
                {
                    outGraph.FillRectangle(br, 0, 0, width, height);
                    br = new SolidBrush(outBorderColor);
                }

                // Counters step in sample units and are divided by PU to get pixel positions, so
                // with PU 0.5 the pixel coordinates are 0, 2, 4 and so on up to 100 for a 100 px
                // width.
                for (double v = 0; v < rHeight + 1; v++)
                {
                    for (double u = 0; u < rWidth + 1; u++)
                    {
                        float j = (float)(u / pixelPerUnit);
                        float i = (float)(v / pixelPerUnit);

                        // Keeps only samples inside the region; the row test runs from yEnd up to
                        // yStart because of how the Y limits were formed.
                        if (j >= xStart && j <= xEnd && i >= yEnd && i <= yStart)
                        {
                            //outer rim bitmap pixel
                            if (j < width && i < height) //main
                            {
                                // GetPixel truncates the float position to a whole pixel;
                                // GetBrightness is the HSL lightness, (max + min) / 2 of the
                                // channels on a 0 to 1 scale, and only values strictly above the
                                // threshold pass, so a threshold of 1 selects nothing.
                                System.Drawing.Color colorTemp = img.GetPixel((int)j, (int)i);
                                double brightTempVal = colorTemp.GetBrightness();

                                if (brightTempVal > bright)
                                {
                                    if (mode == 1 || mode == 2)
                                        outGraph.FillEllipse(br, new RectangleF(j - dotradius, i - dotradius, 2 * dotradius, 2 * dotradius));
                                    if (mode == 0 || mode == 2)
                                    {
                                        // The row is negated so the points sit on negative Y,
                                        // lining up with the default region.
                                        Point3d ptTemp = new Point3d(j, -i, 0);
                                        pts.Add(ptTemp);
                                    }
                                }
                            }
                            // The last sample column can land at or past the image edge; it reads
                            // the last real column and clamps the point's X to the width, so with
                            // PU 0.5 and width 100 the sample at x=100 reads column 99.
                            if (j >= width && i < height) //right
                            {
                                System.Drawing.Color colorTemp = img.GetPixel(width - 1, (int)i);
                                double brightTempVal = colorTemp.GetBrightness();
                                if (brightTempVal > bright)
                                {
                                    if (mode == 1 || mode == 2)
                                        outGraph.FillEllipse(br, new RectangleF(j - dotradius, i - dotradius, 2 * dotradius, 2 * dotradius));
                                    if (mode == 0 || mode == 2)
                                    {
                                        outGraph.FillEllipse(br, new RectangleF(j - dotradius, i - dotradius, 2 * dotradius, 2 * dotradius));
                                        Point3d ptTemp = new Point3d(Math.Min(j, width), -i, 0);
                                        pts.Add(ptTemp);
                                    }
                                }
                            }
                            // The same edge handling for rows at or past the image height, reading
                            // the last row and clamping Y to the height.
                            if (j < width && i >= height) //bottom
                            {
                                System.Drawing.Color colorTemp = img.GetPixel((int)j, height - 1);
                                double brightTempVal = colorTemp.GetBrightness();
                                if (brightTempVal > bright)
                                {
                                    if (mode == 1 || mode == 2)
                                        outGraph.FillEllipse(br, new RectangleF(j - dotradius, i - dotradius, 2 * dotradius, 2 * dotradius));
                                    if (mode == 0 || mode == 2) 
                                    {
                                        outGraph.FillEllipse(br, new RectangleF(j - dotradius, i - dotradius, 2 * dotradius, 2 * dotradius));
                                        Point3d ptTemp = new Point3d(j, -Math.Min(i, height), 0);
                                        pts.Add(ptTemp);
                                    }
                                }
                            }
                            // A sample past both edges reads the bottom-right pixel and clamps
                            // both coordinates.
                            if (j >= width && i >= height) //corner
                            {
                                System.Drawing.Color colorTemp = img.GetPixel(width - 1, height - 1);
                                double brightTempVal = colorTemp.GetBrightness();
                                if (brightTempVal > bright)
                                {
                                    if (mode == 1 || mode == 2)
                                        outGraph.FillEllipse(br, new RectangleF(j - dotradius, i - dotradius, 2 * dotradius, 2 * dotradius));
                                    if (mode == 0 || mode == 2)
                                    {
                                        outGraph.FillEllipse(br, new RectangleF(j - dotradius, i - dotradius, 2 * dotradius, 2 * dotradius));
                                        Point3d ptTemp = new Point3d(Math.Min(j, width), -Math.Min(i, height), 0);
                                        pts.Add(ptTemp);
                                    }
                                }
                            }
                        }
                    }
                }
                //garbage collection
                br.Dispose();
                // Drawing is finished, so the Graphics is released before the bitmap is wrapped
                // for output.
                outGraph.Dispose();
                bmpIn = new DM_Bitmap(outImg);
            }
            // When Run is false this outputs the input bitmap unchanged and an empty point list.
            DA.SetData(0, bmpIn);
            DA.SetDataList(1, pts);
            // The radius output is the sample spacing in pixels; PU 0.5 gives 2.
            DA.SetData(2, 1 / pixelPerUnit);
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
            get { return new Guid("D2673632-8FA4-4E46-84AE-6196ED9BD5CD"); }
        }
    }
}
