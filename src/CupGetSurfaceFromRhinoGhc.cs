/*
 * Picks the main band out of a cup-like surface. Only the first face of the input brep is used. It
 * is cut by horizontal planes at the bottom and top of the brep's bounding box, and the resulting
 * curves split that face. When the split yields several pieces, the piece whose bounding-box
 * centre lies nearest the whole brep's centre becomes the output surface, and every other piece
 * goes to the rest list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Windows.Forms;

namespace RENRITIA.DMComponent {
    public class CupGetSurfaceFromRhinoGhc : GH_Component {

        public CupGetSurfaceFromRhinoGhc() : base("杯子曲面拾取", "CupRh", "Get cup surface from rhino geometry", "RENRITIA", "杯子") { }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
            pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
            pManager.AddBrepParameter("其他", "R", "Rest brep", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA) {
            Brep cupBrep = null;
            // NaN marks an unset tolerance, because the optional input leaves the value untouched
            // when nothing is connected.
            double tol = double.NaN;
            if (!DA.GetData(0, ref cupBrep)) return;
            DA.GetData(1, ref tol);

            if (double.IsNaN(tol)) {
                var doc = RhinoDoc.ActiveDoc;
                var absTol = doc.ModelAbsoluteTolerance;
                var angTol = doc.ModelAngleToleranceRadians;
                // Falls back to the active Rhino document's absolute model tolerance.
                tol = absTol;
            }

            if (tol <= 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0."); return; }

            var bbox = cupBrep.GetBoundingBox(true);
            var box = new Box(bbox);

            var crvs = new List<Curve>();

            // Only Faces[0] is processed; any further faces of the input brep are ignored.
            var originBrep = cupBrep.Faces[0].ToNurbsSurface().ToBrep();
            var cropBrep = originBrep;

            var newCupBreps = new List<Brep>();

            for (int i = 0; i < 2; i++) {
                // With i = 0 the plane passes through the centre of the bounding box's bottom, and
                // with i = 1 through its top; for example, a box spanning z 0 to 10 is cut at z =
                // 0 and z = 10.
                var plane = new Plane(bbox.PointAt(0.5, 0.5, i), Vector3d.ZAxis);
                Curve[] cs;
                Point3d[] ps;
                var result = Intersection.BrepPlane(originBrep, plane, tol, out cs, out ps);
                Curve c = null;
                if (cs.Length != 0) {
                    // Only the first joined curve is kept for each plane.
                    c = Curve.JoinCurves(cs, tol * tol, true)[0];
                    crvs.Add(c);
                }
            }

            if (crvs.Count > 0) {
                // If Split returns null, the unsplit surface brep is used instead.
                var splitedBrep = originBrep.Faces[0].Split(crvs, tol) ?? originBrep;
                splitedBrep.Faces.ShrinkFaces();
                cropBrep = splitedBrep;
                // With a single face, the shrunk split brep is output directly and the rest list
                // stays empty.
                if (splitedBrep.Faces.Count > 1) {
                    var areaList = new List<double>();
                    for (int i = 0; i < splitedBrep.Faces.Count; i++) {
                        var face = splitedBrep.Faces[i];
                        // Despite the list's name, it holds squared distances from each face's
                        // bounding-box centre to the input brep's bounding-box centre.
                        var dist = face.GetBoundingBox(true).Center.DistanceToSquared(bbox.Center);
                        areaList.Add(dist);
                    }
                    var method = new DM_Math();
                    double min;
                    int index;
                    // The index reported here selects the face kept as the main surface; all other
                    // faces are collected as the rest.
                    method.ListMinValue(areaList, out min, out index);
                    var main = splitedBrep.Faces[index];
                    cropBrep = main.ToBrep();
                    for (int i = 0; i < splitedBrep.Faces.Count; i++) {
                        if (i == index) continue;
                        newCupBreps.Add(splitedBrep.Faces[i].ToBrep());
                    }
                }
            }

            DA.SetData(0, cropBrep);
            DA.SetDataList(1, newCupBreps);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("99F2603A-C90A-4EE0-B97D-0058FEF1CA0D");

    }
}
