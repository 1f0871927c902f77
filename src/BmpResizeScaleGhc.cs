using Accord.Imaging.Filters;
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Bitmap = System.Drawing.Bitmap;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Resizes a bitmap by a factor using nearest-neighbour sampling.
    /// </summary>
    public class BmpResizeScaleGhc : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public BmpResizeScaleGhc()
          : base("位图变形缩放", "BmpResizeScale",
              "Scale a bitmap by factor",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("缩放比", "F", "Scaling factor", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.list);
            pManager.AddIntegerParameter("宽", "W", "New width", GH_ParamAccess.item);
            pManager.AddIntegerParameter("高", "H", "New height", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region input
            DM_Bitmap inBmp = null;

            double f = double.NaN;
            bool run = false;
            if (!DA.GetData(0, ref inBmp)) return;
            if (!DA.GetData(1, ref f)) return;
            if (!DA.GetData(2, ref run)) return;
            #endregion

            if (run && inBmp != null)
            {
                #region Bitmap
                Bitmap bmp = inBmp.Bmp;
                // Clone so the resize never touches the upstream bitmap.
                Bitmap image = (Bitmap)bmp.Clone(); // this is really important!

                // create scaling filter
                int w = Convert.ToInt32(bmp.Width * f);
                // Sizes round to the nearest integer, so a 101 by 50 image at factor 0.5 gives 50
                // by 25 with banker's rounding.
                int h = Convert.ToInt32(bmp.Height * f);
                // Nearest neighbour keeps the original pixel colours, with no blending.
                ResizeNearestNeighbor scaleFilter = new ResizeNearestNeighbor(w, h);

                // apply the filter
                image = scaleFilter.Apply(image);

                // Show
                inBmp = new DM_Bitmap(image);
                #endregion
            }

            // 输出data
            DA.SetData(0, inBmp);
            // Width and height are read from the output, so with Run false they report the
            // unscaled size.
            DA.SetData(1, inBmp.Bmp.Width);
            DA.SetData(2, inBmp.Bmp.Height);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("982C0CC3-1E9C-45C3-825A-BD2236D35295"); }
        }
    }
}
