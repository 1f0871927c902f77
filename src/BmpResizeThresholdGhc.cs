/*
 * Grasshopper component that downsizes a bitmap with nearest-neighbour resampling when its width
 * or height exceeds a threshold, keeps the aspect ratio, and reports whether the size changed.
 * Inputs are read in order and any missing one ends the solve. With R false the bitmap passes
 * through and the flag is false.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;

using Accord;
using Accord.Imaging.Filters;

namespace RENRITIA.DMComponent
{
    public class BmpResizeThresholdGhc : GH_Component
    {
        public BmpResizeThresholdGhc()
          : base("位图变形阈值", "BmpResizeT",
              "Resize a bitmap if its size larger than threshold",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap",
                GH_ParamAccess.item);
            pManager.AddIntegerParameter("阈值", "T",
                "Size threshold",
                GH_ParamAccess.item, 800);
            pManager.AddBooleanParameter("计算", "R", "True = Run filter",
                GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap",
                GH_ParamAccess.item);
            pManager.AddBooleanParameter("变化", "C", "True = Size changed",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap dmgr = null;
            int thres = 0;
            bool run = false;

            if (!DA.GetData(0, ref dmgr)) { return; }
            if (!DA.GetData(1, ref thres)) { return; }
            // A threshold below 1 is raised to 1.
            thres = Math.Max(1, thres);
            if (!DA.GetData(2, ref run)) { return; }

            bool changed = false;

            if (run)
            {
                Bitmap b = dmgr.Bmp;
                if (b.Width > thres || b.Height > thres)
                {
                    changed = true;

                    // Both steps use the ratio of the original size. With threshold 800, a
                    // 1000x2000 image has ratio 0.5; the width step gives 800x1600, and the height
                    // step then gives 400x800.
                    double ratio = Convert.ToDouble(b.Width) / Convert.ToDouble(b.Height);
                    if (b.Width > thres)
                    {
                        // Width is capped at the threshold and the height follows the ratio. For
                        // example, 1600x800 at threshold 800 becomes 800x400 and skips the height
                        // step.
                        int w = thres;
                        int h = Convert.ToInt32(Math.Floor(thres / ratio));
                        ResizeNearestNeighbor resizeFilter = new ResizeNearestNeighbor(w, h);
                        b = resizeFilter.Apply(b);
                    }
                    if (b.Height > thres)
                    {
                        int w = thres;
                        // Here h holds the new width, floor(thres * ratio), and w holds the new
                        // height, thres, matching the filter's width-then-height order. A 400x1600
                        // image at threshold 800 becomes 200x800.
                        int h = Convert.ToInt32(Math.Floor(thres * ratio));
                        ResizeNearestNeighbor resizeFilter = new ResizeNearestNeighbor(h, w);
                        b = resizeFilter.Apply(b);
                    }
                }
                // The bitmap is rewrapped even when no resize happened, and changed stays false in
                // that case.
                dmgr = new DM_Bitmap(b);
            }

            DA.SetData(0, dmgr);
            DA.SetData(1, changed);
        }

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
        public override Guid ComponentGuid
        {
            get { return new Guid("0012d2b3-2167-4833-a046-91a4b51b9ad5"); }
        }
    }
}
