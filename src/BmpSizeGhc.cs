/*
 * Grasshopper component that outputs the pixel width and height of a wrapped bitmap as integers.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace RENRITIA.DMComponent
{
    public class BmpSizeGhc : GH_Component
    {
        public BmpSizeGhc()
          : base("位图尺寸", "Size",
              "Get size of a bitmap",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap",
                GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("宽", "W", "width",
                GH_ParamAccess.item);
            pManager.AddIntegerParameter("高", "H", "height",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap dmgr = null;

            // A missing bitmap ends the solve early, leaving both outputs empty.
            if (!DA.GetData(0, ref dmgr)) { return; }

            // Both values come straight from the wrapped Bitmap, with no scaling or rounding.
            int w = dmgr.Bmp.Width;
            int h = dmgr.Bmp.Height;

            DA.SetData(0, w);
            DA.SetData(1, h);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Icon is loaded from the project's embedded resources.
                return Properties.Resources.BmpSizeIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("773ce0e9-8eaa-4e42-9e7f-3de71995bcd6"); }
        }
    }
}
