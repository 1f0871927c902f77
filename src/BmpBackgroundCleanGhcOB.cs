/*
 * Cleans the background of a bitmap by flood-filling it with a grey level from many seed points,
 * then removing small leftover blobs. SolveInstance reads the inputs, clamps the colour and
 * threshold, and builds the seed list. Seeds are evenly spaced samples along all four edges, the
 * four corners and any extra uv points given. Each seed is flood-filled in turn on a copy of the
 * image, and a blob filter then deletes specks below a size set by the denoise level. A
 * context-menu item can wire sliders and a toggle into unconnected inputs so the component can be
 * driven straight away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.Base;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Accord;
using Accord.Imaging;
using Accord.Imaging.Filters;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Together with the hidden exposure below, this keeps the component off the toolbar; existing
    /// instances are matched by the GUID at the end of the class.
    /// </summary>
    [System.Obsolete]
    public class BmpBackgroundCleanGhcOB : GH_Component
    {
        public BmpBackgroundCleanGhcOB() : base("位图背景清理*旧", "BmpBGClearOB", "Flood filling with specified colour starting from specified point.", "DM", "位图") { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Adds one menu item that creates default canvas controls for inputs 2 to 6, skipping any
        /// input that already has a source, so running it twice does not stack duplicates.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem auto = new ToolStripMenuItem { Text = "自动展开电池", };
            auto.Click += (o, e) =>
            {
                // Without an owning document there is nowhere to place the new objects, so the
                // click does nothing.
                GH_Document doc = OnPingDocument();
                if (doc is null) return;
                // Fill colour slider: integer range 0–255, matching the clamp applied in
                // SolveInstance.
                if (Params.Input[2].SourceCount == 0) { var param = Params.Input[2];
                    GH_NumberSlider slider = new GH_NumberSlider();
                    slider.CreateAttributes();
                    slider.Name = param.Name;
                    slider.NickName = param.Name;
                    slider.Slider.Minimum = new decimal(0);
                    slider.Slider.Maximum = new decimal(255);
                    slider.Slider.DecimalPlaces = 0;
                    GH_PersistentParam<GH_Integer> integer = param as GH_PersistentParam<GH_Integer>;
                    // Seeds the slider with the first stored value of the parameter (the default 0
                    // unless changed), so wiring it in does not change the current result.
                    slider.SetSliderValue((decimal)integer.PersistentData.Branches[0][0].Value);
                    List<SliderSnapRange> snapRanges = new List<SliderSnapRange>();
                    snapRanges.Add(new SliderSnapRange(new decimal(127)));
                    slider.Slider.SetSnapRanges(snapRanges);
                    // Places the slider a fixed 205 units left and 10 up from the input grip, so
                    // it sits beside the component.
                    slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 205, param.Attributes.Pivot.Y - 10);
                    // The slider is added to the document first and then set as the source of the
                    // input, which replaces the parameter's stored value.
                    doc.AddObject(slider, false); param.AddSource(slider);
                }
                // Sample count slider: integer range 0–20, seeded the same way from the stored
                // value (default 5).
                if (Params.Input[3].SourceCount == 0) { var param = Params.Input[3];
                    GH_NumberSlider slider = new GH_NumberSlider();
                    slider.CreateAttributes();
                    slider.Name = param.Name;
                    slider.NickName = param.Name;
                    slider.Slider.Minimum = new decimal(0);
                    slider.Slider.Maximum = new decimal(20);
                    slider.Slider.DecimalPlaces = 0;
                    GH_PersistentParam<GH_Integer> integer = param as GH_PersistentParam<GH_Integer>;
                    slider.SetSliderValue((decimal)integer.PersistentData.Branches[0][0].Value);
                    List<SliderSnapRange> snapRanges = new List<SliderSnapRange>();
                    snapRanges.Add(new SliderSnapRange(new decimal(127)));
                    slider.Slider.SetSnapRanges(snapRanges);
                    slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 205, param.Attributes.Pivot.Y - 10);
                    doc.AddObject(slider, false); param.AddSource(slider); }
                // Threshold slider: 0–1 with three decimals, read as a number parameter rather
                // than an integer.
                if (Params.Input[4].SourceCount == 0) { var param = Params.Input[4];
                    GH_NumberSlider slider = new GH_NumberSlider();
                    slider.CreateAttributes();
                    slider.Name = param.Name;
                    slider.NickName = param.Name;
                    slider.Slider.Minimum = new decimal(0);
                    slider.Slider.Maximum = new decimal(1);
                    slider.Slider.DecimalPlaces = 3;
                    GH_PersistentParam<GH_Number> number = param as GH_PersistentParam<GH_Number>;
                    slider.SetSliderValue((decimal)number.PersistentData.Branches[0][0].Value);
                    slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 205, param.Attributes.Pivot.Y - 10);
                    doc.AddObject(slider, false); param.AddSource(slider);
                }
                // Denoise slider: also 0–1 with three decimals, since the value is used as a
                // fraction of the image size.
                if (Params.Input[5].SourceCount == 0) { var param = Params.Input[5];
                    GH_NumberSlider slider = new GH_NumberSlider();
                    slider.CreateAttributes();
                    slider.Name = param.Name;
                    slider.NickName = param.Name;
                    slider.Slider.Minimum = new decimal(0);
                    slider.Slider.Maximum = new decimal(1);
                    slider.Slider.DecimalPlaces = 3;
                    GH_PersistentParam<GH_Number> number = param as GH_PersistentParam<GH_Number>;
                    slider.SetSliderValue((decimal)number.PersistentData.Branches[0][0].Value);
                    slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 205, param.Attributes.Pivot.Y - 10);
                    doc.AddObject(slider, false); param.AddSource(slider);
                }
                // Run toggle, offset 133 units left so the narrower control lines up with its
                // grip.
                if (Params.Input[6].SourceCount == 0) { var param = Params.Input[6];
                    GH_BooleanToggle toggle = new GH_BooleanToggle();
                    toggle.CreateAttributes();
                    toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 133, param.Attributes.Pivot.Y - 11);
                    toggle.Name = param.Name;
                    toggle.NickName = param.Name;
                    GH_PersistentParam<GH_Boolean> boolean = param as GH_PersistentParam<GH_Boolean>;
                    toggle.Value = boolean.PersistentData.Branches[0][0].Value;
                    doc.AddObject(toggle, false); param.AddSource(toggle);
                }
                // Expiring the solution makes the component recompute with the newly connected
                // sources.
                ExpireSolution(true); };
            menu.Items.Add(auto);
        }
        /// <summary>
        /// Only the extra uv points are optional; every other input has a default, except the
        /// bitmap, which has none.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddPointParameter("采样点*", "P*", "Additional uv points [0, 1]", GH_ParamAccess.list);
            pManager.AddIntegerParameter("填充色", "C", "Colour to fill [0, 255]", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("采样数", "N", "Nubmer of interval points on each side", GH_ParamAccess.item, 5);
            pManager.AddNumberParameter("阈值", "T", "Threshold[0,1]", GH_ParamAccess.item, 0.25);
            pManager.AddNumberParameter("去噪", "D", "Level of denoise", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }
        /// <summary>
        /// Returns early without output if any required input is missing; otherwise outputs either
        /// the processed copy or, when Run is false, the input bitmap unchanged.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare placeholder variables.
            DM_Bitmap bitmap = null;
            List<Point3d> points= new List<Point3d>();
            Int32 cor = 0;
            Int32 num = 0;
            // NaN is only a placeholder; a successful read of input 4 always overwrites it before
            // use.
            double tol = double.NaN;
            double lvd = 0;
            bool run = false;

            // Attempt to fetch data
            if (!DA.GetData(0, ref bitmap)) { return; }
            DA.GetDataList(1, points);
            // Out-of-range colours are clamped, e.g. 300 becomes 255 and -5 becomes 0.
            if (!DA.GetData(2, ref cor)) { return; } cor = Math.Max(0, Math.Min(255, cor));
            if (!DA.GetData(3, ref num)) { return; }
            if (!DA.GetData(4, ref tol)) { return; } tol = Math.Max(0, Math.Min(1, tol));
            // The denoise level is not clamped; it is later multiplied by the image size to give
            // the minimum blob size.
            if (!DA.GetData(5, ref lvd)) { return; }
            if (!DA.GetData(6, ref run)) { return; }
            // When Run is false, no processing happens and the input bitmap is passed straight
            // through.
            if (run)
            {
                /// Processing
                System.Drawing.Bitmap bmpOri = bitmap.Bmp;
                // All filtering works on this copy, so the pixels of the incoming bitmap are left
                // untouched.
                System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)bmpOri.Clone();
                // clone the image without indexes and format clash
                if (bmpOri.PixelFormat != PixelFormat.Format24bppRgb || bmpOri.PixelFormat != PixelFormat.Format32bppArgb)
                    bmp = bmpOri.Clone(new Rectangle(0, 0, bmpOri.Width, bmpOri.Height), PixelFormat.Format24bppRgb);
                // create starting point
                List<IntPoint> startingPoint = new List<IntPoint>();
                // A count of zero or less skips the edge grid, leaving only the corners and the
                // extra points as seeds.
                if (num > 0)
                {
                    // grid points
                    int step = Convert.ToInt32(Convert.ToDouble(bmpOri.Width) / Convert.ToDouble(num));
                    for (int i = 0; i <= num; i++)
                    {
                        // Top edge samples use row 1; each of the four edges gets num + 1 points,
                        // so num 5 adds 24 seeds.
                        var p = new Accord.IntPoint(step * i, 1);
                        startingPoint.Add(p);
                    }
                    for (int i = 0; i <= num; i++)
                    {
                        var p = new Accord.IntPoint(step * i, bmpOri.Height - 1);
                        startingPoint.Add(p);
                    }
                    // The step is recomputed from the height for the left and right edges, which
                    // use columns 1 and Width − 1.
                    step = Convert.ToInt32(Convert.ToDouble(bmpOri.Height) / Convert.ToDouble(num));
                    for (int i = 0; i <= num; i++)
                    {
                        var p = new Accord.IntPoint(1, step * i);
                        startingPoint.Add(p);
                    }
                    for (int i = 0; i <= num; i++)
                    {
                        var p = new Accord.IntPoint(bmpOri.Width - 1, step * i);
                        startingPoint.Add(p);
                    }
                }
                // conner points
                startingPoint.Add(new IntPoint(1, 1));
                // Together with (1, 1) above, these add the four corners, so they are seeded even
                // when the grid is skipped.
                startingPoint.Add(new IntPoint(1, bmpOri.Height - 1));
                startingPoint.Add(new IntPoint(bmpOri.Width - 1, bmpOri.Height - 1));
                startingPoint.Add(new IntPoint(bmpOri.Width - 1, 1));
                // additional points
                if(points != null && points.Count>0)
                {
                    foreach( var pt in points)
                    {
                        // Extra points are read as uv fractions of the image, e.g. (0.5, 0.25) on
                        // a 200×100 image seeds pixel (100, 25); Z is ignored.
                        startingPoint.Add(new IntPoint(Convert.ToInt32(pt.X*Convert.ToDouble(bmpOri.Width)), Convert.ToInt32(pt.Y * Convert.ToDouble(bmpOri.Height))));
                    }
                }
                // PointedColorFloodFill Filter
                int to = Convert.ToInt32(tol * 225);
                // The colour given to the constructor is replaced by FillColor two lines below.
                var filter0 = new PointedColorFloodFill(Color.Black);
                filter0.Tolerance = Color.FromArgb(to, to, to);
                filter0.FillColor = Color.FromArgb(cor, cor, cor);
                // Fills run one after another in place, so each later seed starts from the pixels
                // already recoloured by earlier fills.
                for(int i = 0; i<startingPoint.Count; i++)
                {
                    filter0.StartingPoint = startingPoint[i];
                    filter0.ApplyInPlace(bmp);
                }
                // BlobFilter
                BlobsFiltering filter1 = new BlobsFiltering();
                // In coupled mode, a blob is removed only when both its width and its height are
                // below the minimums.
                filter1.CoupledSizeFiltering = true;
                // Minimum blob size is a fraction of the image, e.g. a level of 0.01 on a 500×300
                // image gives 5×3; a level of 0 removes nothing.
                filter1.MinWidth = Convert.ToInt32(lvd * Convert.ToDouble(bmpOri.Width));
                filter1.MinHeight = Convert.ToInt32(lvd * Convert.ToDouble(bmpOri.Height));
                filter1.ApplyInPlace(bmp);

                // The processed copy is wrapped in a new DM_Bitmap, and that becomes the output.
                bitmap = new DM_Bitmap(bmp);
            }

            // Finally assign data to output parameter.
            DA.SetData(0, bitmap);
        }
        /// <summary>
        /// No icon is supplied, so the component is drawn without one.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;
        /// <summary>
        /// Grasshopper uses this fixed GUID to recognise saved instances of the component; it must
        /// not change.
        /// </summary>
        public override Guid ComponentGuid { get => new Guid("5d8246dd-c341-404a-9f4c-d8df6477b0e9"); }
    }
}
