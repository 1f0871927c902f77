/*
 * Rebuilds the first face of a brep held in a DM_Brep wrapper from a new list of points, then
 * outputs curves and a brep. Gp on the wrapper chooses between DM_Brep's control-point routine and
 * its Greville-point routine. A missing or invalid brep gives null outputs. After setting the
 * data, the component hides the preview of every output except the brep.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using RENRITIA;
using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using GH_IO;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

namespace RENRITIA.DMComponent
{
    public class SurfaceRecreateFromPointsGhc : GH_Component
    {
        public SurfaceRecreateFromPointsGhc() : base("BrepFaceRecreateByPoints", "BFRP", "Recreate brep face by new points DataTree", "RENRITIA", "曲面") { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Generic input; GetData succeeds only if the incoming value converts to DM_Brep.
            pManager.AddGenericParameter("DM_Brep", "RENRITIA", "DM_Brep", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "Pt", "New points", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Constructing curves", GH_ParamAccess.list);
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Brep _Brep = new DM_Brep();
            List<Point3d> _Pts = new List<Point3d>();
           
            if (!DA.GetData(0, ref _Brep)) return;
            if (!DA.GetDataList(1, _Pts)) return;
            
            Brep brep = null;
            List<Curve> _Curves = new List<Curve>();
            BrepFace newSrf = null;

            // Both outputs are set to null rather than skipped, so downstream components see empty
            // data.
            if (_Brep.Brep == null || !_Brep.Brep.IsValid)
            {
                brep = null;
                _Curves = null;
            }
            else
            {
                // Only the first face is rebuilt, whatever the brep's face count.
                Surface _SrfOld = _Brep.Brep.Faces[0];
                if (!_Brep.Gp)
                {
                    // _SrfOld is passed by ref, so the next line reads curves from whatever
                    // surface this call leaves in it.
                    new DM_Brep().SurfaceRecreateByControlPoints(ref _SrfOld, _Pts);
                    _Curves = new DM_Brep().SurfaceConstructingCurves(_SrfOld);
                }
                if (_Brep.Gp)
                {
                    brep = new DM_Brep().SurfaceRecreateByGrevillePoints(_SrfOld, _Pts, out _Curves);
                }
            }
            DA.SetDataList(0, _Curves);
            DA.SetData(1, brep);

            List<IGH_PreviewObject> _IGH_PreviewObjects = new List<IGH_PreviewObject>();
            // Runs on every solve, so a curve preview the user switches on is hidden again at the
            // next recompute; the early returns above skip this step.
            foreach (IGH_Param param in Params.Output) if (param is IGH_PreviewObject) { var t = param as IGH_PreviewObject; t.Hidden = true; _IGH_PreviewObjects.Add(t); };
            // Both outputs are preview objects, so index 1 is the brep output, the only one left
            // visible.
            _IGH_PreviewObjects[1].Hidden = false;
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("067c3b55-f213-44a5-a980-d8d7d80359cd");
    }
}
