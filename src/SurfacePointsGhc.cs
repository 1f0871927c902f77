/*
 * Reads a tree of surfaces and outputs a tree of their control points or Greville points, as
 * computed by DM_Brep and chosen by the G toggle. The whole tree goes to DM_Brep in one call, so
 * DM_Brep builds the output branches.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Render;

using System.Drawing;

namespace RENRITIA.DMComponent {
    public class SurfacePointsGhc : GH_Component {
        public SurfacePointsGhc() : base("曲面点", "BFPts", "Get control points or greville points of a brep face", "RENRITIA", "曲面") {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            // Tree access means SolveInstance runs once for all surfaces rather than once per
            // item.
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("GP", "G", "False = Control Points, True = Greville Points", GH_ParamAccess.item, false);
            // Grafting puts each incoming surface in its own branch before the data reaches the
            // component.
            pManager[0].DataMapping = GH_DataMapping.Graft;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddPointParameter("点", "P", "New points", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            GH_Structure<GH_Surface> gS = new GH_Structure<GH_Surface>();

            bool greville = false;

            if (!DA.GetDataTree(0, out gS)) return;
            if (!DA.GetData(1, ref greville)) return;

            // Exactly one of the two DM_Brep calls below fills gP through its out argument: G
            // false picks control points, G true picks Greville points.
            GH_Structure<GH_Point> gP = new GH_Structure<GH_Point>();
            DM_Brep db = new DM_Brep();

            //0. If False, get the control points.
            if (!greville) db.SurfaceControlPoints(gS, out gP);
            //1. If True, get the Greville Points.
            if (greville) db.SurfaceGrevillePoints(gS, out gP);
            // The output keeps whatever branch structure DM_Brep gave gP.
            DA.SetDataTree(0, gP);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("d1e3ac8d-b37b-44db-aab6-1708c604c992");
    }
}
