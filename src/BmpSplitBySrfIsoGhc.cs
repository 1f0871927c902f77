/*
 * Cuts rectangular regions out of a bitmap and can paint those regions over a copy of it. Each
 * rectangle comes from four parallel lists of corner coordinates, read as fractions of the image
 * where 0 is the left or bottom edge and 1 the right or top edge. SolveInstance scales these to
 * pixels, crops each region with the Accord.Imaging Crop filter and collects the crops. The copy,
 * painted or not, goes to the first output and the crops go to the second. A context menu item
 * wires a slider into the fill-colour input and a toggle into the run input when they have no
 * source.
 */
using Accord.Imaging.Filters;
using Grasshopper.GUI;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class BmpSplitBySrfIsoGhc : GH_Component
    {
        #region Constructor
        public BmpSplitBySrfIsoGhc() : base("位图分割从曲面Iso", "BmpSplitBySrfIso", "Split a bitmap by a splited surface", "RENRITIA", "位图")
        {
        }
        #endregion
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        #region UI
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem autoBatItem = new ToolStripMenuItem();
            autoBatItem.Text = "自动展开电池";
            // Creates the slider and the toggle only for inputs that have nothing wired, then
            // solves the component again.
            autoBatItem.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // Index 7 is the fill-colour input. The slider runs from -1 to 255, so it
                    // covers the no-fill default and every grey level.
                    if (Params.Input[7].SourceCount == 0)
                    {
                        var inputParams = Params.Input[7];

                        var sliderComp = new GH_NumberSlider();
                        sliderComp.CreateAttributes();
                        sliderComp.Name = inputParams.Name;
                        sliderComp.NickName = inputParams.Name;
                        sliderComp.Slider.Minimum = -1;
                        sliderComp.Slider.Maximum = 255;
                        sliderComp.Slider.DecimalPlaces = 0;
                        var p = inputParams as GH_PersistentParam<GH_Integer>;
                        // The slider starts at the input's stored value, which registration sets
                        // to -1. This needs the first item of the first branch to exist.
                        sliderComp.SetSliderValue(p.PersistentData.Branches[0][0].Value);

                        var snapRanges = new List<SliderSnapRange>();
                        // Adds a snap point at the middle grey value 127.
                        snapRanges.Add(new SliderSnapRange(127));
                        sliderComp.Slider.SetSnapRanges(snapRanges);
                       
                        // Places the slider to the left of the input grip, beside the wire it
                        // feeds.
                        sliderComp.Attributes.Pivot =
                            new System.Drawing.PointF(
                                inputParams.Attributes.Pivot.X - 200,
                                inputParams.Attributes.Pivot.Y - 10);
                        doc.AddObject(sliderComp, false);
                        inputParams.AddSource(sliderComp);
                    }
                    // Index 8 is the run input. The toggle starts at the input's stored value,
                    // which is true by default.
                    if (Params.Input[8].SourceCount == 0)
                    {
                        var inputParams = Params.Input[8];

                        var toggleComp = new GH_BooleanToggle();
                        toggleComp.CreateAttributes();
                        toggleComp.Name = inputParams.Name;
                        toggleComp.NickName = inputParams.Name;
                        var p = inputParams as GH_PersistentParam<GH_Boolean>;
                        toggleComp.Value = p.PersistentData.Branches[0][0].Value;

                        toggleComp.Attributes.Pivot =
                            new System.Drawing.PointF(
                                inputParams.Attributes.Pivot.X - 140,
                                inputParams.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggleComp, false);
                        inputParams.AddSource(toggleComp);
                    }
                    // Expiring with recompute makes the component solve again using the newly
                    // wired sources.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(autoBatItem);
        }
        #endregion

        #region Input and output
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // The four corner lists are taken as fractions of the bitmap's width and height, not
            // model units. Their lengths must all match for any crop to happen.
            pManager.AddNumberParameter("左下角x", "LLx", "Lower left corner X coordinate",GH_ParamAccess.list);
            pManager.AddNumberParameter("左下角y", "LLy", "Lower left corner Y coordinate", GH_ParamAccess.list);
            pManager.AddNumberParameter("右上角x", "URx", "Upper right corner X coordinate", GH_ParamAccess.list);
            pManager.AddNumberParameter("右上角y", "URy", "Upper right corner Y coordinate", GH_ParamAccess.list);

            pManager.AddNumberParameter("像素密度", "PU", "In pixels pre unit (mm)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("采样倍数", "Mu", "PU multiple", GH_ParamAccess.item);
            // The default of -1 means no fill. Only values above zero cause painting.
            pManager.AddIntegerParameter("填充色", "C", "Fill colour [0, 255]", GH_ParamAccess.item, -1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item,true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("大", "L", "The Largest part", GH_ParamAccess.item);
            pManager.AddGenericParameter("小", "S", "Small parts", GH_ParamAccess.list);
        }
        #endregion

        #region Main
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap inputBmp = null;
            List<double> LLx= new List<double>();
            List<double> LLy = new List<double>();
            List<double> URx = new List<double>();
            List<double> URy = new List<double>();
            double pixelsPreUnit = double.NaN;
            int mul = 0;
            int fillColour = 0;
            bool run = false;

            // Every input must supply data; otherwise the outputs stay unset for this solution.
            if (!DA.GetData(0, ref inputBmp)) { return; }
            if (!DA.GetDataList(1, LLx)) { return; }
            if (!DA.GetDataList(2, LLy)) { return; }
            if (!DA.GetDataList(3, URx)) { return; }
            if (!DA.GetDataList(4, URy)) { return; }
            if (!DA.GetData(5, ref pixelsPreUnit)) { return; }
            if (!DA.GetData(6, ref mul)) { return; }
            if (!DA.GetData(7, ref fillColour)) { return; }
            if (!DA.GetData(8, ref run)) { return; }
            
            List<System.Drawing.Bitmap> fineBmps = new List<System.Drawing.Bitmap>();
            // When run is false, the original bitmap and an empty crop list are output.
            if (run)

            {

                System.Drawing.Bitmap bmp = inputBmp.Bmp;
                List<System.Drawing.Rectangle> RectList = new List<System.Drawing.Rectangle>();
                double scale = (Convert.ToDouble(mul) * pixelsPreUnit);
                int bmpW = bmp.Width;
                int bmpH = bmp.Height;
                // Painting happens on this clone, so the input bitmap object is left as it was.
                System.Drawing.Bitmap temp = (System.Drawing.Bitmap)bmp.Clone();


                //计算矩形范围
                bool LLxLLyVaild = LLx.Count == LLy.Count;
                bool URxURyVaild = URx.Count == URy.Count;
                // If the four lists differ in length, no rectangles are built and the first output
                // is an unpainted copy.
                if (LLxLLyVaild && URxURyVaild && LLx.Count == URx.Count)
                {
                    for (int i = 0; i < LLx.Count; i++)
                    {
                        // Image rows count down from the top, so the rectangle's top edge comes
                        // from 1 - URy. Example: a 1000 x 800 image with LL (0.25, 0.5) and UR
                        // (0.75, 0.75) gives x = 250, y = 0.25 * 800 = 200, width = 500 and height
                        // = 0.25 * 800 = 200. Convert.ToInt32 rounds to the nearest integer, and
                        // halves go to the even neighbour.
                        int x = Convert.ToInt32(LLx[i] * bmpW);
                        int y = Convert.ToInt32((1-URy[i]) * bmpH);
                        int width = Convert.ToInt32((URx[i] - LLx[i]) * bmpW);
                        int height = Convert.ToInt32((URy[i] - LLy[i]) * bmpH);
                        System.Drawing.Rectangle _rect = new System.Drawing.Rectangle(x, y, width, height);
                        Crop filter = new Crop(_rect);
                        // The crop reads from the original bitmap before any painting, so each
                        // crop holds unaltered pixels. RectList is filled in the same order as
                        // fineBmps, and the painting loop relies on that shared index.
                        var _tempBmp = filter.Apply(inputBmp.Bmp);
                        fineBmps.Add(_tempBmp);
                        RectList.Add(_rect);
                    }
                }
                // A fill colour of 0 or -1 skips painting. Values from 1 to 255 paint every
                // rectangle in that grey level on the copy.
                if(fineBmps.Count>0 && fillColour > 0)
                {
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(temp))
                    {
                        System.Drawing.Pen _pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(fillColour, fillColour, fillColour));
                        _pen.Width = 1;

                        System.Drawing.Brush _brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(fillColour, fillColour, fillColour));                   
                        for (int i = 0; i < fineBmps.Count; i++)
                        {
                            // GDI+ draws the outline one pixel further right and down than the
                            // fill, so the painted area reaches that extra pixel on those edges.
                            g.DrawRectangle(_pen, RectList[i]);
                            g.FillRectangle(_brush, RectList[i]);
                        }

                        _pen.Dispose();
                        _brush.Dispose();
                    }
                }
                // The copy, painted or not, replaces the input reference and is wrapped in a new
                // DM_Bitmap for the first output.
                inputBmp = new DM_Bitmap(temp);
            }
            DA.SetData(0, inputBmp);
            DA.SetDataList(1, fineBmps);

            #endregion
        }

        #region Property
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("6FD5DFDA-660E-4570-98A7-F2A2318B6B18");
        #endregion

    }
}
