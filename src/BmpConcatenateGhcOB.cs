using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// One step of the clamp chains of BmpClampBySurfaceGhc, BmpClampBySurfaceGhcOB and
    /// BmpSrfReliefMapGhc, which create it between the east-west and the south-north edge
    /// gradients: it sets the bitmap beside a copy of itself, so that the next gradient runs across
    /// the seam where a closed surface meets itself.
    /// </summary>
    [Obsolete]
    public class BmpConcatenateGhcOB : GH_Component
    {
        public BmpConcatenateGhcOB() : base("位图拼接*旧", "BmpConcateOB", "Set a bitmap beside a copy of itself", "RENRITIA", "位图") { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmpDMObj = null;
            if (!DA.GetData(0, ref bmpDMObj)) return;
            Bitmap bitmap = bmpDMObj.Bmp;
            Bitmap tiled = new DM_Bitmap().TileArray(bitmap, bitmap.Width * 2, bitmap.Height, 2, 1);
            DA.SetData(0, new DM_Bitmap(tiled));
        }
        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("3c0d5e8a-7b21-4a4e-9f3c-6d2b8e1f4a77");
    }
}
