/*
 * Shifts a wrapped bitmap by whole pixels with wrap-around. The image is passed to TileArray at
 * three times its size, the enlarged canvas is moved by the offset, and the centre region of the
 * original size is cropped back out. Offsets are first clamped to plus or minus the image's width
 * and height. With the run switch off, the input passes through.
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
    /// Offset a bitmap.
    /// </summary>
    public class BmpOffsetGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpOffset class.
        /// </summary>
        public BmpOffsetGhc() : base("位图偏移", "BmpOft", "Offset a bitmap", "RENRITIA", "位图") { }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("偏移x", "Dx", "Move in x direction", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("偏移y", "Dy", "Move in y direction", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            DM_Bitmap s = null;
            int x = 0;
            int y = 0;
            bool toggle = false;
            if (!DA.GetData(0, ref s)) return;
            if (!DA.GetData(1, ref x)) return;
            // Clamping needs the bitmap's size, so the bitmap input is read first. For example,
            // width 100 and x = 250 give x = 100, a full wrap that looks like no shift at all.
            x = Math.Max(-s.Bmp.Width, Math.Min(s.Bmp.Width, x));
            if (!DA.GetData(2, ref y)) return;
            y = Math.Max(-s.Bmp.Height, Math.Min(s.Bmp.Height, y));
            if (!DA.GetData(3, ref toggle)) return;

            #region editable code
            if (toggle)
            {
                Bitmap bmp = s.Bmp;

                // The canvas of three times the width and height in a 3 by 3 count gives the crop
                // below image pixels on every side of the centre, for any clamped offset.
                Bitmap bmpShift = new DM_Bitmap().TileArray(bmp, bmp.Width * 3, bmp.Height * 3, 3, 3);

                // CanvasMove shifts the content by (x, y) and fills the uncovered strip with
                // black. For example, with x = 5 the centre crop's first 5 columns then show the
                // last 5 columns of the tile to its left.
                CanvasMove shifter = new CanvasMove(new Accord.IntPoint(x, y), Color.Black);
                shifter.ApplyInPlace(bmpShift);

                // The rectangle starts at (Width, Height) and has the image's size, so it selects
                // exactly the middle tile position.
                Crop cropper = new Crop(new Rectangle(bmp.Width, bmp.Height, bmp.Width, bmp.Height));
                bmp = cropper.Apply(bmpShift);
                // The enlarged intermediate is disposed here, because only the cropped copy is
                // kept.
                bmpShift.Dispose();

                s = new DM_Bitmap(bmp);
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
        public override Guid ComponentGuid => new Guid("6d13ada6-c37a-4ae4-96b7-66fcdc820978");
    }
}
