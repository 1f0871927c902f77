/*
 * Outputs the mesh returned by DM_Model.Arm, moved from the world XY plane onto the plane given as
 * input.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class UtiModelArmGhc : GH_Component
    {
        public UtiModelArmGhc()
          : base("模型手臂", "Arm",
            "Return a arm mesh",
            "RENRITIA", "实用工具")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.septenary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("平面", "P", "Plane where the geometry locate", GH_ParamAccess.item, Plane.WorldXY);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("网格", "M", "Mesh", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane plane = Plane.Unset;
            // Without a plane the component returns before building the mesh. The default, world
            // XY, makes the transform below the identity.
            if (!DA.GetData(0, ref plane)) return;

            DM_Model dm_model = new DM_Model();
            Mesh mesh = dm_model.Arm();
            // PlaneToPlane maps world XY onto the input plane, so the mesh's world origin lands on
            // plane.Origin and its X and Y axes follow the plane's axes.
            mesh.Transform(Transform.PlaneToPlane(Plane.WorldXY, plane));
            DA.SetData(0, mesh);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("CC2B126E-3FF4-4038-AC07-90B83A02FD47");
    }
}
