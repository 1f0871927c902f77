/*
 * Combines two wrapped bitmaps pixel by pixel with one of four Accord two-source filters, chosen
 * by an integer mode, and also outputs the chosen mode's name. The swap input decides which bitmap
 * is the source being filtered and which is the overlay passed to the filter's constructor. Both
 * images are first brought to 24-bit RGB. With the run switch off, bitmap A is passed through and
 * the mode output stays null.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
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
    /// Merge two bitmaps.
    /// </summary>
    public class BmpMergeGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpMerge class.
        /// </summary>
        public BmpMergeGhc() : base("位图合成", "BmpMerge", "Merge two bitmaps", "RENRITIA", "位图") { }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图A", "BA", "Bitmap A", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图B", "BB", "Bitmap B", GH_ParamAccess.item);
            // A mode outside 0 to 3 matches no branch below, so the output is an unfiltered 24bpp
            // copy of the source and the mode name stays null.
            pManager.AddIntegerParameter("模式", "M", "0 - Merge, 1 - Add, 2 - Intersect, 3 - MoveTowards", GH_ParamAccess.item, 0);
            // This defaults to true, so by default B is the filtered source and A is the overlay.
            pManager.AddBooleanParameter("互换", "S", "True = Swap A and B", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Index 2 is the mode input. The named values give it a pick list whose labels match
            // the description string.
            var p = (Param_Integer)pManager[2];
            p.AddNamedValue("0 - Merge", 0);
            p.AddNamedValue("1 - Add", 1);
            p.AddNamedValue("2 - Intersect", 2);
            p.AddNamedValue("3 - MoveTowards", 3);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap after", GH_ParamAccess.item);
            pManager.AddTextParameter("模式", "M", "Mode", GH_ParamAccess.item);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            DM_Bitmap A = null;
            DM_Bitmap B = null;
            int mode = 0;
            bool order = false;
            bool toggle = false;
            if (!DA.GetData(0, ref A)) return;
            if (!DA.GetData(1, ref B)) return;
            if (!DA.GetData(2, ref mode)) return;
            if (!DA.GetData(3, ref order)) return;
            if (!DA.GetData(4, ref toggle)) return;
            string modeName = null;

            #region editable code
            if (toggle)
            {
                Bitmap bmpA = A.Bmp;
                Bitmap bmpB = B.Bmp;

                // Only the local references are exchanged, and neither wrapper is altered.
                if (order)
                {
                    bmpA = B.Bmp;
                    bmpB = A.Bmp;
                }

                // Apply below works on this clone. The clone is replaced by a 24bpp conversion
                // when the source has another format.
                Bitmap bmp = (Bitmap)bmpA.Clone();

                if (!(bmpA.PixelFormat == PixelFormat.Format24bppRgb))
                    bmp = bmpA.Clone(new Rectangle(0, 0, bmpA.Width, bmpA.Height), PixelFormat.Format24bppRgb);
                // The overlay's clone rectangle takes the source's width and height, so the
                // overlay matches the source's size and the 24bpp format the filters are given.
                if (!(bmpB.PixelFormat == PixelFormat.Format24bppRgb))
                    bmpB = bmpB.Clone(new Rectangle(0, 0, bmpA.Width, bmpA.Height), PixelFormat.Format24bppRgb);

                // Merge keeps the larger value in each channel, so 100 and 180 give 180.
                if (mode == 0)
                {
                    modeName = "Merge";
                    var _filter = new Merge(bmpB);
                    bmp = _filter.Apply(bmp);
                }
                // Add sums each channel and clips at 255, so 100 + 180 = 280 becomes 255.
                if (mode == 1)
                {
                    modeName = "Add";
                    var _filter = new Add(bmpB);
                    bmp = _filter.Apply(bmp);
                }
                // Intersect keeps the smaller value in each channel, so 100 and 180 give 100.
                if (mode == 2)
                {
                    modeName = "Intersect";
                    var _filter = new Intersect(bmpB);
                    bmp = _filter.Apply(bmp);
                }
                // MoveTowards steps each source value toward the overlay by at most the filter's
                // step size, which is left at its default here.
                if (mode == 3)
                {
                    modeName = "MoveTowards";
                    var _filter = new MoveTowards(bmpB);
                    bmp = _filter.Apply(bmp);
                }


                // A is reused as the output variable, so a non-run solve returns the original A.
                A = new DM_Bitmap(bmp);
            }
            #endregion

            #region output
            DA.SetData(0, A);
            DA.SetData(1, modeName);
            #endregion
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.BmpMergeIcon;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("2f34e8dc-efc7-4461-8ac2-b71e57d1269c");
    }
}
