/*
 * Wraps a plain System.Drawing bitmap in a DM_Bitmap so other DM components can take it.
 * SolveInstance reads one bitmap and, unless reading fails, emits new DM_Bitmap(Bmap).
 */
using System;

using Grasshopper.Kernel;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public class BmpWrapGhc : GH_Component
    {
        public BmpWrapGhc() : base("DM位图封装", "BmpWrap", "Wrap a bitmap to DM_Bitmap", "DM", "位图")
        {
        }
        public override GH_Exposure Exposure { get => GH_Exposure.septenary; }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DM位图", "DMB", "DM_Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Bitmap Bmap = null;
            // If no bitmap can be read from the input, the method returns and nothing is output.
            if (!DA.GetData(0, ref Bmap)) return;

            DA.SetData(0, new DM_Bitmap(Bmap));
        }
        protected override Bitmap Icon { get => Properties.Resources.BmpWrapIcon; }

        public override Guid ComponentGuid
        {
            get { return new Guid("879B5FC4-2023-45C8-A050-AFFCCFD4AAE1"); }
        }
    }
}
