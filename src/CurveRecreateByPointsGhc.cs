/*
 * Takes a DM_Curve and a list of points, rebuilds the curve from those points and outputs it as a
 * plain curve. The DM_Curve's Gp flag chooses between RecreateByControlPoints and
 * RecreateByGrevillePoints. Both calls receive the curve by reference, may replace it, and report
 * success; on failure the component outputs nothing. After setting the output, the component
 * changes which output parameters show a preview.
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

namespace RENRITIA.DMComponent {
    public class CurveRecreateByPointsGhc : GH_Component {
        public CurveRecreateByPointsGhc() : base("曲线重构", "CRP", "Recreate curve by Points", "RENRITIA", "曲线") {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter("DM曲线", "DM_C", "DM_Curve", GH_ParamAccess.item);
            pManager.AddPointParameter("点表", "Pts", "Points DataTree", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            DM_Curve dc = new DM_Curve();
            List<Point3d> pts = new List<Point3d>();

            // The DM_Curve is checked for a valid Curve before the point list is read, so an
            // invalid curve ends the solve with an error and the points are never fetched.
            if (!DA.GetData(0, ref dc)) { return; }
            if (!dc.Curve.IsValid) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input curve is not valid.");
                return;
            }

            if (!DA.GetDataList(1, pts)) { return; }

            // c starts as the input curve and becomes the rebuilt curve after whichever recreate
            // call below runs; gv decides which call that is.
            Curve c = dc.Curve; bool gv = dc.Gp;

            //1.若control points块重构。
            if (!gv) { var b0 = new DM_Curve().RecreateByControlPoints(ref c, pts); if (!b0) return; }

            //2.若Greville points重构。
            if (gv) { var b1 = new DM_Curve().RecreateByGrevillePoints(ref c, pts); if (!b1) return; }
            DA.SetData(0, c);

            // Every output that can draw a preview is hidden, then the first one is shown again,
            // so only the first previewable output appears in the viewport.
            List<IGH_PreviewObject> obj = new List<IGH_PreviewObject>();
            foreach (IGH_Param p in Params.Output)
                if (p is IGH_PreviewObject) {
                    IGH_PreviewObject t = p as IGH_PreviewObject;
                    t.Hidden = true;
                    obj.Add(t);
                }
            obj[0].Hidden = false;
            
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("71d37f16-4678-4103-8cbe-e4cef1487a1e");
    }
}
