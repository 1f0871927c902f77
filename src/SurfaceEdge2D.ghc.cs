/*
 * Projects a brep onto a plane, world XY by default, and returns two curve lists from DM_Brep: one
 * from BrepEdgeProject and one from BrepCurveProject. Both methods receive the same brep and
 * plane.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class SurfaceEdge2DGhc : GH_Component
    {
        public SurfaceEdge2DGhc() : base("BrepEdge2D", "BEdge2D", "Project brep edge to a plane", "RENRITIA", "曲面") { }

        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Project plane", GH_ParamAccess.item, Plane.WorldXY);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Edge", "E", "Edge", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep = null;
            // Plane.Unset is replaced by the input or by the world XY default; a failed read
            // returns with no outputs.
            Plane plane = Plane.Unset;
            if (!DA.GetData(0, ref brep)) return;
            if (!DA.GetData(1, ref plane)) return;
            DM_Brep bp = new DM_Brep();
            List<Curve> edges = bp.BrepEdgeProject(brep, plane);
            List<Curve> curves = bp.BrepCurveProject(brep, plane);
            DA.SetDataList(0, edges);
            DA.SetDataList(1, curves);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("F81644F6-D13B-4B6E-8DEA-090CF9D3D895");
    }
}
