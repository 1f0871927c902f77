/*
 * Swaps the U and V directions of a surface. When Run is true it transposes face 0 of the input's
 * Brep and wraps the result as a new surface. When Run is false the input passes through
 * unchanged.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public class SurfaceSwapUVGhc : GH_Component
    {
        public SurfaceSwapUVGhc() : base("曲面矩阵转置", "U<>V", "Transpose a surface or brep face", "RENRITIA", "曲面")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.senary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface inputSurface = null;
            Boolean inputRun = false;

            // If the surface is missing, the solve ends here and no output is set.
            if (!DA.GetData(0, ref inputSurface)) return;
            if (!DA.GetData(1, ref inputRun)) return;

            if (inputRun)
            {
                // GH_Surface wraps a Brep, and only face 0 is transposed. The output holds that
                // single transposed face.
                var surface = inputSurface.Value.Faces[0].Transpose();
                inputSurface = new GH_Surface(surface);
            }
            DA.SetData(0, inputSurface);
        }

        protected override Bitmap Icon => RENRITIA.Properties.Resources.SurfaceSwapUVIcon;

        public override Guid ComponentGuid => new Guid("E1473B70-D92A-4A2E-B10B-2B6CB907E3C6");
    }
}
