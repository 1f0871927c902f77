/*
 * Crops a four-cornered region out of a bitmap and straightens it into a rectangle of a chosen
 * width and height, using Accord.NET's SimpleQuadrilateralTransformation. The corner points come
 * in as Rhino points whose X and Y are read as pixel coordinates. A width or height of 0 means the
 * source image's own dimension. Nothing is computed until the run toggle is on, which is off by
 * default. The context-menu action wires sliders to the size inputs and a toggle to run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using Accord.Imaging.Filters;
using Accord.Imaging;

namespace RENRITIA.DMComponent
{
    public class BmpTransformQuadrilateralGhc : GH_Component
    {
        public BmpTransformQuadrilateralGhc() : base("位图四边形变换", "BmpQT", "Quadrilateral transformation", "DM", "位图"){}
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        /// <summary>
        /// Adds sliders for width and height and a toggle for run when those inputs have no wires;
        /// the bitmap and corner inputs are left for the user.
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
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1000;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> p = param as GH_PersistentParam<GH_Integer>;
                        // Both size sliders start at a fixed 150 rather than at the input's
                        // persistent default of 200.
                        slider.SetSliderValue(150);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    #endregion
                    #region
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1000;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> p = param as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(150);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    #endregion
                    #region 
                    // The run toggle takes its starting value from the input's persistent boolean,
                    // which is false by default, so wiring it does not start a computation.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> p = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = p.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }
                    #endregion
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // List access, because a quadrilateral needs several corner points rather than one
            // item.
            pManager.AddPointParameter("角点", "P", "Four corners", GH_ParamAccess.list);
            pManager.AddIntegerParameter("宽", "W", "New width", GH_ParamAccess.item, 200);
            pManager.AddIntegerParameter("高", "H", "New height", GH_ParamAccess.item, 200);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
            // Marked optional so the component can still solve when no corners are connected.
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap after", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmp = null;
            List<Point3d> points = new List<Point3d>();
            int w = 0;
            int h = 0;
            bool run = false;
            if (!DA.GetData(0, ref bmp)) return;
            // There is no early return here, so an empty point list reaches the filter as an empty
            // quadrilateral.
            DA.GetDataList(1, points);
            if (!DA.GetData(2, ref w)) return;
            // Zero means keep the source width; negative values become 1. For example, 0 on a
            // 640-pixel-wide image gives 640, and -5 gives 1.
            if (w == 0) w = bmp.Bmp.Width; else w = Math.Max(1, w);
            if (!DA.GetData(3, ref h)) return;
            if (h == 0) h = bmp.Bmp.Height; else h = Math.Max(1, h);
            if (!DA.GetData(4, ref run)) return;
            if (run)
            {
                Bitmap image = bmp.Bmp;
                // Works on a copy so the filter never touches the bitmap held by the input
                // wrapper.
                Bitmap bmp2 = (Bitmap)image.Clone();
                // The 24bpp, 32bpp ARGB and 8bpp indexed formats pass through as they are; any
                // other format is converted to 24bpp RGB first.
                if (image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb && image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb && image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                {
                    bmp2 = image.Clone(new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                }
                List<Accord.IntPoint> quad = new List<Accord.IntPoint>();
                for (int i = 0; i < points.Count; i++)
                {
                    // Each point's X and Y are rounded to whole pixels and Z is dropped; the
                    // points are used in the order they arrive.
                    quad.Add(new Accord.IntPoint(Convert.ToInt32(points[i].X), Convert.ToInt32(points[i].Y)));
                }
                // Maps the quad onto a new w×h image, so the output size comes from the inputs and
                // not from the size of the quad.
                SimpleQuadrilateralTransformation filter = new SimpleQuadrilateralTransformation(quad, w, h);
                bmp2 = filter.Apply(bmp2);
                bmp = new DM_Bitmap(bmp2);
            }
            // When run is false, the input bitmap is passed through unchanged.
            DA.SetData(0, bmp);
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
            // Fixed identifier that links saved definitions to this component; it must not change.
            get { return new Guid("C84A1086-7302-44E4-92FE-9CDBC12C7C94"); }
        }
    }
}
