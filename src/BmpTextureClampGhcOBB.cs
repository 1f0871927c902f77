/*
 * A hidden, obsolete component that passes a bitmap and the first face of two breps, a new surface
 * and an original one, to DM_Bitmap.TextureBySurface, then outputs the bitmap that call returns.
 * When run is false or no bitmap arrives, whatever the bitmap input gave passes through unchanged.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    [Obsolete]
    public class BmpTextureClampGhcOBB : GH_Component
    {
        #region Constructor
        public BmpTextureClampGhcOBB() : base("位图贴图修正*旧", "BmpTexClaOBB", "Create texture that clamp to surface", "RENRITIA", "位图")
        {
        }
        #endregion
        #region Exposure
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        #endregion

        #region Input And Output
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("新曲面", "Sn", "New surface", GH_ParamAccess.item);
            pManager.AddBrepParameter("原曲面", "So", "Original surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图*", "B*", "Bitmap", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }
        #endregion

        #region Main
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep inputSrf = new Brep();
            Brep orginalSrf = new Brep();
            System.Drawing.Bitmap bitmap = null;
            bool run = false;

            //参数处理
            if (!DA.GetData(0, ref inputSrf)) { return; }
            if (!DA.GetData(1, ref orginalSrf)) { return; }
            // This read is not checked. An absent bitmap stays null and is then stopped by the run
            // test below.
            DA.GetData(2, ref bitmap);
            if (!DA.GetData(3, ref run)) { return; }


            if (run && bitmap != null)
            {
                DM_Bitmap dmBmp = new DM_Bitmap();
                // Only the first face of each brep is used, and any further faces are ignored.
                var temp = dmBmp.TextureBySurface(inputSrf.Faces[0], orginalSrf.Faces[0], bitmap);

                bitmap = temp;
            }

            // Outputs the computed texture, or otherwise the unchanged input bitmap, which may be
            // null.
            DA.SetData(0, bitmap);
        }
        #endregion

        #region Property
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }
        public override Guid ComponentGuid => new Guid("21A15D15-B5AF-466E-9C6C-2552219E09B9");
        #endregion

    }
}
