/*
 * Moves the vertices of a mesh to the positions in a point list while keeping its faces, and
 * outputs the resulting mesh. Vertex i takes point i, so the list must follow the mesh's vertex
 * order.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Render;

using System.Drawing;
using System.Linq;

namespace RENRITIA.DMComponent {
    public class MeshRecreateFromVerticesGhc : GH_Component {
        public MeshRecreateFromVerticesGhc() : base("网格重构", "MRV", "Recreate mesh from vertices", "RENRITIA", "网格") {
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddMeshParameter("网格", "M", "The original mesh", GH_ParamAccess.item);
            pManager.AddPointParameter("顶点", "V", "Input vertices", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddMeshParameter("网格", "M", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            Mesh mesh = null;
            List<Point3d> pts = new List<Point3d>();

            if (!DA.GetData(0, ref mesh)) { return; }
            if (!mesh.IsValid) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Mesh is not valid.");
            }
            if (!DA.GetDataList(1, pts)) { return; }

            // Points are converted to single-precision Point3f, the type the mesh vertex list
            // takes; the list needs at least as many points as the mesh has vertices, and any
            // extra points are ignored.
            for (int i = 0; i < mesh.Vertices.Count; i++) mesh.Vertices[i] = (Point3f)pts[i];

            // Faces and connectivity come unchanged from the input mesh; only positions differ.
            DA.SetData(0, mesh);

        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("a80cad04-2314-4060-8323-886699dcfc9f");
    }
}
