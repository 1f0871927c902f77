/*
 * Splits a brep with a stack of flat cutters placed at given distances along a plane's normal, and
 * outputs both the cutters and the pieces. When no plane is supplied, one is taken from the brep's
 * world-aligned bounding box. Each cutter is built by DM_Brep.FlatCutterBrep, and the whole set
 * goes to DM_Brep.BrepSplit in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using RENRITIA;
using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using GH_IO;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

namespace RENRITIA.DMComponent
{
    public class BrepSplitGhc : GH_Component
    {
        public BrepSplitGhc() : base("曲面分割", "BSplit", "Split Brep", "RENRITIA", "曲面"){}
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Optional; if left empty, P stays Plane.Unset and the bounding-box fallback below is
            // used.
            pManager.AddPlaneParameter("作业面*", "P*", "BasePlane of BrepFace", GH_ParamAccess.item);
            pManager.AddBrepParameter("曲面", "B", "Brep to split", GH_ParamAccess.item);
            pManager.AddNumberParameter("距离", "D", "Distance to cut from base", GH_ParamAccess.list);
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager[0].Optional = true;
            pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("刀片", "BC", "Cutter breps", GH_ParamAccess.list);
            pManager.AddBrepParameter("曲面", "Bs", "Splited brep", GH_ParamAccess.list);
            pManager[0].Hidden = true;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get inputs
            Brep bs = new Brep();
            Plane P = Rhino.Geometry.Plane.Unset;
            List<double> ds = new List<double>();
            // Stays 0.01 when the tolerance is unconnected; only an explicit NaN uses the document
            // tolerance.
            double T = 0.01;

            _ = DA.GetData(0, ref P);
            if (!DA.GetData(1, ref bs)) return;
            // If no distance list arrives, the solve stops with no output.
            if (!DA.GetDataList(2, ds)) return;
            _ = DA.GetData(3, ref T);
            if (double.IsNaN(T))
            {
                var rhDoc = Rhino.RhinoDoc.ActiveDoc;
                double _AbsTol = rhDoc.ModelAbsoluteTolerance, _AngTol = rhDoc.ModelAngleToleranceRadians;
                T = _AbsTol;
            }

            if (T <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }

            // The box is aligned to world axes because it is built from the bounding box, so the
            // fallback plane is world-aligned and placed at the box's minimum corner.
            Box bbox = new Box(bs.GetBoundingBox(true));
            if (P == Rhino.Geometry.Plane.Unset) { P = bbox.Plane; P.Origin = bbox.BoundingBox.Min; }
            
            List<Brep> _Ps = new List<Brep>();
            for (int i = 0; i < ds.Count; i++)
            {
                // Plane is a struct, so each cutter starts from a fresh copy of P: distances {1,
                // 3} with P at z = 0 give cutters at z = 1 and z = 3, not at z = 4.
                var _P = P;
                _ = _P.Transform(Transform.Translation(P.Normal * ds[i]));
                // Cutter size is ten times the box's world X and Y lengths, so a 5 by 2 box gives
                // a 50 by 20 cutter; these lengths are used even with a custom plane.
                Brep _p = new DM_Brep().FlatCutterBrep(_P, bbox.X.Length * 10, bbox.Y.Length * 10, T);
                _Ps.Add(_p);
            }

            var splitBreps = new DM_Brep().BrepSplit(bs, _Ps, T);

            // Cutters go to the first output, whose preview is hidden at registration.
            DA.SetDataList(0, _Ps);
            DA.SetDataList(1, splitBreps);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid { get => new Guid("02e09b8b-b6c1-4ba2-84f3-f0604bb93166"); }
    }
}
