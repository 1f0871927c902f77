using Grasshopper;
using Accord.Imaging.Filters;
using Grasshopper.Kernel;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Gaussian blur applied repeatedly to a copy of the input bitmap.
    /// </summary>
    public class BmpGaussianParallelGhc : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public BmpGaussianParallelGhc()
          : base("位图高斯", "BmpGaus",
              "Parallel computng gaussian blur",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("半径", "R", "Radio", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("迭代", "I", "Iteration", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Bitmap bmp = null;
            int rad = 0;
            int iter = 0;
            bool run = false;
            if (!DA.GetData(0, ref bmp)) return;
            if (!DA.GetData(1, ref rad)) return;
            if (!DA.GetData(2, ref iter)) return;
            if (!DA.GetData(3, ref run)) return;

            if (run)
            {
                #region Bitmap
                // Works on a clone so the upstream bitmap is left unchanged.
                Bitmap image = (Bitmap)bmp.Clone();
                GaussianBlurParallel filter = new GaussianBlurParallel(image);
                // With zero or negative iterations the copy passes through unblurred.
                for (int i = 0; i < iter; i++)
                {
                    // Each pass uses the same filter instance, built from the first copy.
                    image = filter.Process(rad);
                }
                bmp = image;
                #endregion
            }

            // 输出data
            DA.SetData(0, bmp);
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
            get { return new Guid("D7712632-9242-4EA0-BBE4-55F7493D74E5"); }
        }
    }
}
