/*
 * Tries to close an open mesh by filling its holes, then reports in text whether the input was
 * already closed, whether the filling succeeded, or whether it failed. The mesh output is the
 * input mesh after any filling.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class MeshFixGhc : GH_Component
    {
        public MeshFixGhc()
          : base("网格修复", "MF", "Fix holes or nake edges", "RENRITIA", "网格")
        { }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("网格", "M", "M", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("信息", "I", "If mesh closed", GH_ParamAccess.item);
            pManager.AddMeshParameter("网格", "M", "M", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // First geometry
            Mesh mesh = new Mesh();
            if (!DA.GetData(0, ref mesh)) return;

            // Get Text
            string text = null;

            // If already closed
            bool isClosed = mesh.IsClosed;
            if (isClosed) text = "The input mesh is already closed.";
            if(!isClosed)
            {
                // FillHoles works on the mesh in place, and closure is tested again afterwards
                // rather than assumed.
                mesh.FillHoles();

                bool result = mesh.IsClosed;
                if (!result) text = "Failed to fix.";
                if (result) text = "Success to fix.";
            }

            // Output 0 is the message and output 1 is the mesh, matching the registration order.
            DA.SetData(0, text);
            DA.SetData(1,mesh);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("941e8e99-8afd-4f70-a7a1-5b86e5296ad2");
    }
}
