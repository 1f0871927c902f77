/*
 * Reports whether the input mesh is closed, as the text "True" or "False" read from Mesh.IsClosed.
 */
using System;
using Grasshopper.Kernel;

namespace RENRITIA.DMComponent
{
    public class MeshIsClosedGhc : GH_Component
    {
        public MeshIsClosedGhc()
          : base("检测封闭", "MC", "Test a mesh if is closed", "RENRITIA", "网格")
        { }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("网格", "M", "Mesh", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("结果", "R", "Result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rhino.Geometry.Mesh mesh = new Rhino.Geometry.Mesh();
            // With no mesh on the input the solution stops and the output stays empty.
            if (!DA.GetData(0, ref mesh)) return;

            string result = null;
            if (!mesh.IsValid) result = "Invalid mesh";
            if (!mesh.IsClosed) result = "False";
            if (mesh.IsClosed) result = "True";


            // The output is a string rather than a boolean, so downstream components receive the
            // words True or False.
            DA.SetData(0, result);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("71FE32C8-EB6C-4B78-84C6-5951338E21AB");
    }
}
