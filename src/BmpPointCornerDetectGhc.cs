/*
 * Grasshopper component that finds corners in a bitmap with Accord's SUSAN detector. When its run
 * toggle is true, it outputs a copy of the image with the corners marked in red, plus one point
 * per corner. The source is cloned to 24-bit RGB, the detector gets the two thresholds, the corner
 * list is taken, and the marker then draws on the clone. Point positions come from pixel positions
 * with Y negated, and Z is either 0 or the brightness of the unmarked source pixel. A context-menu
 * item wires sliders and toggles to unconnected inputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Accord.Math;
using Accord.Statistics;
using Accord.Statistics.Distributions;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Accord.Imaging.Filters;
using Accord.Imaging;

namespace RENRITIA.DMComponent
{
    public class BmpPointCornerDetectGhc : GH_Component
    {
        public BmpPointCornerDetectGhc()
          : base("图形转角检测->点", "BmpPtCD", "Detect corner", "RENRITIA", "位图")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        /// <summary>
        /// For each unwired input from 1 to 4, the handler adds a slider or toggle seeded with the
        /// stored value, places it left of the input grip, wires it and re-solves; it does nothing
        /// outside a document.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // The difference threshold slider runs 0–100 and starts at the stored default
                    // of 25.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param = Params.Input[1];

                        var par1 = new GH_NumberSlider();
                        par1.CreateAttributes();
                        par1.Name = param.Name;
                        par1.NickName = param.Name;

                        par1.Slider.Minimum = 0;
                        par1.Slider.Maximum = 100;
                        par1.Slider.DecimalPlaces = 1;

                        var param_p = param as GH_PersistentParam<GH_Integer>;
                        par1.SetSliderValue(param_p.PersistentData.Branches[0][0].Value);

                        par1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(par1, false);
                        param.AddSource(par1);
                    }
                    // The geometrical threshold slider runs 0–100 in whole steps and starts at the
                    // default of 18.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];

                        var par1 = new GH_NumberSlider();
                        par1.CreateAttributes();
                        par1.Name = param.Name;
                        par1.NickName = param.Name;

                        par1.Slider.Minimum = 0;
                        par1.Slider.Maximum = 100;
                        par1.Slider.DecimalPlaces = 0;

                        var param_p = param as GH_PersistentParam<GH_Integer>;
                        par1.SetSliderValue(param_p.PersistentData.Branches[0][0].Value);

                        par1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(par1, false);
                        param.AddSource(par1);
                    }

                    // The 2d toggle starts at its registered default of true, and the run toggle
                    // below starts at false.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        var par1 = new GH_BooleanToggle();
                        par1.CreateAttributes();
                        par1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 133, param.Attributes.Pivot.Y - 11);
                        par1.Name = param.Name;
                        par1.NickName = param.Name;
                        var param_p = param as GH_PersistentParam<GH_Boolean>;
                        par1.Value = param_p.PersistentData.Branches[0][0].Value;
                        doc.AddObject(par1, false);
                        param.AddSource(par1);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        var par1 = new GH_BooleanToggle();
                        par1.CreateAttributes();
                        par1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 133, param.Attributes.Pivot.Y - 11);
                        par1.Name = param.Name;
                        par1.NickName = param.Name;
                        var param_p = param as GH_PersistentParam<GH_Boolean>;
                        par1.Value = param_p.PersistentData.Branches[0][0].Value;
                        doc.AddObject(par1, false);
                        param.AddSource(par1);
                    }
                    // Recomputes the component so the new sources take effect.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        #region IO
        /// <summary>
        /// SolveInstance and the menu handler read these inputs by index, so this order must stay
        /// in step with both.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item); //0
            pManager.AddIntegerParameter("Td", "Td", "Difference threshold", GH_ParamAccess.item, 25);//1
            pManager.AddIntegerParameter("Tg", "Tg", "Geometrical threshold", GH_ParamAccess.item, 18);//2
            pManager.AddBooleanParameter("二维", "2d", "True = 2d point", GH_ParamAccess.item, true);//3
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false); //4
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item); //0
            pManager.AddPointParameter("点集", "P", "Points", GH_ParamAccess.list); //1
        }
        #endregion
 
        #region Solve

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap dmbmp = null;
      
            // The marker colour is fixed to red and is not an input.
            System.Drawing.Color kColor = System.Drawing.Color.Red;
            int kDifferenceThreshold = 0;
            int kGeometricThreshold = 0;

            bool kOutput2d = false;
            bool kRun = false;
      
            // Any input that fails to read ends the solve before either output is set.
            if (!DA.GetData<DM_Bitmap>(0, ref dmbmp)) return; 
            if (!DA.GetData<int>(1, ref kDifferenceThreshold)) return; 
            if (!DA.GetData<int>(2, ref kGeometricThreshold)) return; 

            if (!DA.GetData<bool>(3, ref kOutput2d)) return; 
            if (!DA.GetData<bool>(4, ref kRun)) return; 

            // Stays empty when kRun is false, so the points output is an empty list and the bitmap
            // output is the input unchanged.
            List<Point3d> corners = new List<Point3d>();

            if (kRun)
            {
                //use original bitmap to get output z
                Bitmap bmpOr = dmbmp.Bmp;

                // Clones the full image into 24-bit RGB so the detector and marker work on one
                // known pixel format. The marks land on the copy, which leaves bmpOr untouched for
                // the brightness reads below.
                var source_bmp = bmpOr.Clone(new System.Drawing.Rectangle(0, 0, bmpOr.Width, bmpOr.Height), PixelFormat.Format24bppRgb);

                SusanCornersDetector scd = new SusanCornersDetector();
                scd.DifferenceThreshold = kDifferenceThreshold;
                scd.GeometricalThreshold = kGeometricThreshold;

                // The marker holds the same detector, so applying it runs detection again with the
                // same thresholds and draws each corner found in kColor.
                CornersMarker cm = new CornersMarker(scd, kColor);
                // Corners are found before the marks are drawn, so they come from the image itself.
                List<Accord.IntPoint> points = scd.ProcessImage(source_bmp);
                cm.ApplyInPlace(source_bmp);
                
                dmbmp = new DM_Bitmap(source_bmp);

                foreach (var item in points)
                {
                    double z = 0;
                    // In 3d mode, Z is the HSL brightness of the source pixel, from 0 for black to
                    // 1 for white.
                    if (!kOutput2d)
                        z = bmpOr.GetPixel(item.X, item.Y).GetBrightness();
                    // Y is negated because image rows count downward, so a corner at pixel (10, 4)
                    // becomes (10, -4, z) and the points keep the picture upright in Rhino's Y-up
                    // space.
                    Point3d pt = new Point3d(item.X, -item.Y, z);
                    corners.Add(pt);
                }
            }
            // dmbmp holds the marked clone only if the run branch executed; otherwise it is the
            // input bitmap.
            DA.SetData(0, dmbmp);
            DA.SetDataList(1, corners);
        }
        protected override System.Drawing.Bitmap Icon => null;
        /// <summary>
        /// The GUID identifies the component in saved documents, so changing it breaks the link to
        /// existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F3E68B5F-75CE-4457-93A3-DF2286B5087E");

        #endregion
    }
}
