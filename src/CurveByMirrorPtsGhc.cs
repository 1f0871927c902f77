/*
 * Builds a curve from input points and a mirror plane by passing them, with a degree, to
 * DM_Curve.CurveByMirrorPoints. It then outputs the returned curve and the control points that
 * method reports through its out parameter.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class CurveByMirrorPtsGhc : GH_Component
    {

        public CurveByMirrorPtsGhc() : base("曲线镜像点", "CMP", "Create a curve whose control points are mirrored by input points.", "RENRITIA", "曲线") { }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("点", "P", "Points", GH_ParamAccess.list);
            // The default WorldYZ plane mirrors across x = 0.
            pManager.AddPlaneParameter("镜面", "M", "Mirror plane", GH_ParamAccess.item, Plane.WorldYZ);
            // The degree defaults to 3 and is passed on unchecked.
            pManager.AddIntegerParameter("阶数", "D", "Degree", GH_ParamAccess.item, 3);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.item);
            pManager.AddPointParameter("控制点", "P", "Control points", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> points = new List<Point3d>();
            Plane mirrorPlane = Plane.Unset;
            int degree = 0;

            // Solving stops if any input cannot be read, leaving both outputs empty.
            if (!DA.GetDataList(0, points)) return;
            if (!DA.GetData(1, ref mirrorPlane)) return;
            if (!DA.GetData(2, ref degree)) return;

            var method = new DM_Curve();
            var curve = method.CurveByMirrorPoints(points, mirrorPlane, degree, out var pts);

            DA.SetData(0, curve);
            DA.SetDataList(1, pts);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("200F4D73-1AEB-476C-A36F-470DB068D1F7");

    }
}
