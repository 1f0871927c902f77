/*
 * Passes a wrapped bitmap through DM_Bitmap's NormalMap method and outputs the returned image in a
 * new wrapper. All of the image work happens in NormalMap. When the run switch is off, the input
 * wrapper is output unchanged.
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

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Create normal map from a bitmap.
    /// </summary>
    public class BmpNormalMapGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpNormalMap class.
        /// </summary>
        public BmpNormalMapGhc() : base("位图法线", "BmpNorm", "Create normal map from a bitmap", "RENRITIA", "位图") { }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            DM_Bitmap bitmap = null;
            bool toggle = false;
            // If no bitmap arrives, the solve ends and nothing is output.
            if (!DA.GetData(0, ref bitmap)) return;
            if (!DA.GetData(1, ref toggle)) return;

            #region editable code
            if (toggle)
            {
                Bitmap bmp = bitmap.Bmp;
                // NormalMap is called on a newly created, empty DM_Bitmap purely as a receiver,
                // and it is given the input's Bitmap as its argument.
                bmp = new DM_Bitmap().NormalMap(bmp);

                // bitmap is rebound to the new wrapper so the single SetData below covers both the
                // run and pass-through cases.
                bitmap = new DM_Bitmap(bmp);
            }
            #endregion

            #region output
            DA.SetData(0, bitmap);
            #endregion
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("28ab37d1-c492-41b8-ab6d-553ed91ffdcf");
    }
}
