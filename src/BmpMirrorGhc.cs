using System;
using System.Linq;

using Grasshopper.Kernel;

using Rhino.Geometry;


using System.Drawing;
using Accord.Imaging.Filters;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grasshopper component that mirrors a bitmap on X, Y or both axes using Accord's Mirror
    /// filter, and reports which mode it used.
    /// </summary>
    public class BmpMirrorGhc : Grasshopper.Kernel.GH_Component
    {
        /// <summary>
        /// Method for Initializing component.
        /// </summary>
        public BmpMirrorGhc()
        : base("位图镜像", "BmpMir", "Mirror a bitmap", "RENRITIA", "位图")
        {
        }

        /// <summary>
        /// 设置组件的暴露级别
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddBooleanParameter("沿X轴", "X", "True = Mirror on X Axis", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("沿Y轴", "Y", "True = Mirror on Y Axis", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap after", GH_ParamAccess.item);
            pManager.AddTextParameter("模式", "M", "Mode", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap DM_Bmp = null;
            bool xAxis = false;
            bool yAxis = false;
            bool run = false;

            if (!DA.GetData(0, ref DM_Bmp)) return;
            if (!DA.GetData(1, ref xAxis)) return;
            if (!DA.GetData(2, ref yAxis)) return;
            if (!DA.GetData(3, ref run)) return;

            // Stays null when run is false or both axes are false.
            string mode = null;

            if (run)
            {
                Bitmap bmp = DM_Bmp.Bmp;
                Bitmap bmpNew = (Bitmap)bmp.Clone();
                // Only 24bpp RGB and 8bpp indexed images are used as plain clones. Any other
                // format is redrawn as 24bpp RGB, so its alpha channel is dropped.
                if (bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb && bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                    // convert image to RGB, if it was not in this form before
                    bmpNew = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                Mirror filter = new Mirror(xAxis, yAxis);

                // The filter works in place on the copy, which leaves the upstream bitmap
                // unchanged.
                filter.ApplyInPlace(bmpNew);
                DM_Bmp = new DM_Bitmap(bmpNew);

                // These three conditions exclude each other, so at most one of them sets the mode.
                if (xAxis && !yAxis)
                    mode = "Mirror on X Axis";
                if (!xAxis & yAxis)
                    mode = "Mirror on Y Axis";
                if (xAxis & yAxis)
                    mode = "Mirror on X & Y Axis";
            }
            DA.SetData(0, DM_Bmp);
            DA.SetData(1, mode);
        }


        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null; //重载后无图标
            }
        }


        public override Guid ComponentGuid
        {
            get { return new Guid("5E27B6F3-68DF-4AD7-A5C2-2C9B3210FC9A"); }
        }
    }
}
