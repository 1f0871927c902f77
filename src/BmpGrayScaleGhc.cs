/*
 * Reads a wrapped bitmap, three channel weights and two switches, and outputs a grayscale copy of
 * the image, which can also be inverted. The filters run on a clone, so the Bitmap held by the
 * incoming wrapper is only copied and never filtered. When the run switch is off, the input
 * wrapper goes straight to the output.
 */
using System;
using System.Linq;
using System.Drawing;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Types;
using Accord.Imaging;
using Accord.Imaging.Filters;
using Accord.Math;
using Accord.Math.Geometry;
using Accord.Statistics;
using Accord.Statistics.Distributions;
using Accord.Statistics.Models.Fields;
using Accord.Statistics.Models.Fields.Functions;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grayscale a bitmap.
    /// </summary>
    public class BmpGrayScaleGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpGrayScale class.
        /// </summary>
        public BmpGrayScaleGhc() : base("位图灰度", "BmpGray", "Grayscale a bitmap", "RENRITIA", "位图") { }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // A generic parameter lets this input carry the DM_Bitmap wrapper, which SolveInstance
            // reads at index 0.
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // The defaults 0.2125, 0.7154 and 0.0721 sum to exactly 1.0000, so a white pixel
            // (255,255,255) maps to gray 255.
            pManager.AddNumberParameter("红", "Cr", "Portion of RED channel's value to use during conversion from RGB to grayscale.", GH_ParamAccess.item, 0.2125);
            pManager.AddNumberParameter("绿", "Cg", "Portion of GREEN channel's value to use during conversion from RGB to grayscale.", GH_ParamAccess.item, 0.7154);
            pManager.AddNumberParameter("蓝", "Cb", "Portion of BLUE channel's value to use during conversion from RGB to grayscale.", GH_ParamAccess.item, 0.0721);
            // When true, the grayscale result is inverted after conversion.
            pManager.AddBooleanParameter("反色", "I", "True = Invert colour", GH_ParamAccess.item, false);
            // When false, the solve skips all filtering and outputs the input wrapper unchanged.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            DM_Bitmap s = null;
            double Cr = double.NaN;
            double Cg = double.NaN;
            double Cb = double.NaN;
            bool I = false;
            bool toggle = false;
            // Each index must match the order of RegisterInputParams. Any failed read ends the
            // solve before any output is set.
            if (!DA.GetData(0, ref s)) return;
            if (!DA.GetData(1, ref Cr)) return;
            if (!DA.GetData(2, ref Cg)) return;
            if (!DA.GetData(3, ref Cb)) return;
            if (!DA.GetData(4, ref I)) return;
            if (!DA.GetData(5, ref toggle)) return;

            #region editable code
            if (toggle)
            {
                Bitmap bmp = s.Bmp;
                // Cloning keeps the later steps on a separate Bitmap rather than the one the input
                // wrapper holds.
                Bitmap bmpClone = (Bitmap)bmp.Clone();

                // Cloning with a target format converts the copy to 24-bit RGB, giving the
                // Grayscale filter a three-channel colour image.
                if (!(bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb) || !(bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                    bmpClone = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);


                // Each output pixel is Cr*R + Cg*G + Cb*B. With the defaults, the pixel
                // (200,100,50) gives 42.5 + 71.54 + 3.605 ≈ 117.6, stored as 117 in an 8-bit
                // grayscale image.
                var filter = new Grayscale(Cr, Cg, Cb);
                bmpClone = filter.Apply(bmpClone);

                if (I)
                {
                    // Invert replaces each value v with 255 - v in place, so 117 becomes 138.
                    var inv = new Invert();
                    inv.ApplyInPlace(bmpClone);
                }
                // A new wrapper holds the result, and s is reused so one SetData serves both the
                // run and pass-through cases.
                s = new DM_Bitmap(bmpClone);
            }
            #endregion

            #region output
            DA.SetData(0, s);
            #endregion
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("f4601d9d-2614-48cb-87cf-cd9b1abccd23");
    }
}
