/*
 * Runs one of five Accord edge detectors, chosen by an integer, over a grayscale version of a
 * wrapped bitmap, repeating the detector a given number of times. A private helper first turns any
 * input into 24-bit RGB and then into 8-bit grayscale, the format handed to every detector. The
 * result goes out in a new DM_Bitmap with the detector's name beside it. With the run switch off,
 * the input passes through and the name is null.
 */
using System;
using System.Drawing;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Outline object in a bitmap.
    /// </summary>
    public class BmpObjectOutlineGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpObjectOutline class.
        /// </summary>
        public BmpObjectOutlineGhc() : base("位图物体描边", "BmpOtl", "Outline object in a bitmap", "RENRITIA", "位图") { }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // For a value outside 0 to 4, no detector runs: the output is a new wrapper around the
            // unchanged input bitmap, and the name stays null.
            pManager.AddIntegerParameter("模式", "M", "0 - Sobel, 1 - Kirsch, 2 - Robinson, 3 - Canny, 4 - Homogenity", GH_ParamAccess.item, 0);
            // An iteration count of 0 or less skips the detector loop, so the output is just the
            // grayscale image.
            pManager.AddIntegerParameter("迭代", "I", "Iteration", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Index 1 is the mode input. The named values must stay in step with the type checks
            // in SolveInstance.
            var p = (Param_Integer)pManager[1];
            p.AddNamedValue("0 - Sobel", 0);
            p.AddNamedValue("1 - Kirsch", 1);
            p.AddNamedValue("2 - Robinson", 2);
            p.AddNamedValue("3 - Canny", 3);
            p.AddNamedValue("4 - Homogenity", 4);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap after", GH_ParamAccess.item);
            pManager.AddTextParameter("模式", "M", "Mode", GH_ParamAccess.item);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            DM_Bitmap s = null;
            int type = 0;
            int iteration = 0;
            bool toggle = false;
            if (!DA.GetData(0, ref s)) return;
            if (!DA.GetData(1, ref type)) return;
            if (!DA.GetData(2, ref iteration)) return;
            if (!DA.GetData(3, ref toggle)) return;
            string mode = null;
            #region editable code
            if (toggle)
            {
                // Each branch below starts from this input Bitmap and leaves it untouched, because
                // ToGrayscale works on a clone.
                Bitmap bmp = s.Bmp;

                if (type == 0)
                {
                    mode = "Sobel";
                    Bitmap bmpSobel = ToGrayscale(bmp);
                    Accord.Imaging.Filters.SobelEdgeDetector filter = new Accord.Imaging.Filters.SobelEdgeDetector();
                    // Each pass feeds the previous edge image back in, so 2 iterations detect the
                    // edges of the first edge image.
                    for (int i = 0; i < iteration; i++)
                        bmpSobel = filter.Apply(bmpSobel);
                    bmp = bmpSobel;
                }
                if (type == 1)
                {
                    mode = "Kirsch";
                    Bitmap bmpKirsch = ToGrayscale(bmp);
                    Accord.Imaging.Filters.KirschEdgeDetector filter = new Accord.Imaging.Filters.KirschEdgeDetector();
                    for (int i = 0; i < iteration; i++)
                        bmpKirsch = filter.Apply(bmpKirsch);
                    bmp = bmpKirsch;
                }
                if (type == 2)
                {
                    mode = "Robinson";
                    Bitmap bmpRobinson = ToGrayscale(bmp);
                    Accord.Imaging.Filters.RobinsonEdgeDetector filter = new Accord.Imaging.Filters.RobinsonEdgeDetector();
                    for (int i = 0; i < iteration; i++)
                        bmpRobinson = filter.Apply(bmpRobinson);
                    bmp = bmpRobinson;
                }
                if (type == 3)
                {
                    mode = "Canny";
                    Bitmap bmpCanny = ToGrayscale(bmp);
                    // Canny runs with the filter's default thresholds and blur settings, since
                    // none are set here.
                    Accord.Imaging.Filters.CannyEdgeDetector filter = new Accord.Imaging.Filters.CannyEdgeDetector();
                    for (int i = 0; i < iteration; i++)
                        bmpCanny = filter.Apply(bmpCanny);
                    bmp = bmpCanny;
                }
                if (type == 4)
                {
                    mode = "Homogenity";
                    Bitmap bmpHomogenity = ToGrayscale(bmp);
                    Accord.Imaging.Filters.HomogenityEdgeDetector filter = new Accord.Imaging.Filters.HomogenityEdgeDetector();
                    for (int i = 0; i < iteration; i++)
                        bmpHomogenity = filter.Apply(bmpHomogenity);
                    bmp = bmpHomogenity;
                }

                // The branch result is wrapped anew, and s is reused so one SetData serves every
                // case.
                s = new DM_Bitmap(bmp);
            }
            #endregion

            #region output
            DA.SetData(0, s);
            DA.SetData(1, mode);
            #endregion
        }

        /// <summary>
        /// Cloning with a target format first gives a 24bpp RGB copy whatever the input format, for
        /// example 32bpp ARGB. The using block disposes of that intermediate once the grayscale
        /// copy exists, and the caller owns the returned image.
        /// </summary>
        private static Bitmap ToGrayscale(Bitmap bmp)
        {
            using (Bitmap rgb = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                return Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(rgb);
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("eb05ca55-388c-4977-b135-809965e354d2");
    }
}
