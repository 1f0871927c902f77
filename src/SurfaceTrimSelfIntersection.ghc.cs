/*
 * Trims the self-intersecting parts off the first face of an input brep through
 * DM_Brep.BrepFaceTrimSelfIntersection, which returns the intersection curves and the resulting
 * breps. The returned flag only decides whether a remark is shown, and both lists are written to
 * the outputs in either case.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using DMLicenseCore;

namespace RENRITIA.DMComponent
{
    public class SurfaceTrimSelfIntersectionGhc : GH_Component
    {
        public SurfaceTrimSelfIntersectionGhc() : base("BrepFaceTrimSelfIntersection", "TrimSelf", "Trim off self-intersection parts on a surface", "RENRITIA", "曲面") { }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("BrepFace", "S", "Referring brep face", GH_ParamAccess.item);
            pManager.AddNumberParameter("Tol", "T", "Tolerance", GH_ParamAccess.item, 1e-6);
            // Hiding the input turns off its preview, so the input face does not draw over the
            // trimmed results.
            pManager[0].Hidden = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Trimmed brep", GH_ParamAccess.list);
            pManager.AddCurveParameter("Crv", "C", "Intersection curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep f = null;
            double tol = double.NaN;

            if (!DA.GetData(0, ref f)) return;
            if (!f.IsValid)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input brep is NOT valid.");
                return;
            }
            // The tolerance defaults to 1e-6 and is passed to the trim without a range check.
            if (!DA.GetData(1, ref tol)) return;

            bool self = false;
            Curve[] cs;
            List<Brep> fs;
            DM_Brep dMBrep = new DM_Brep();
            self = dMBrep.BrepFaceTrimSelfIntersection(f.Faces[0], tol, out cs, out fs);
            // A false result means no self-intersection was reported, and the remark tells the
            // user the breps keep their original shape.
            if (!self) this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Unself-intersected breps keep their origin.");

            DA.SetDataList(0, fs);
            DA.SetDataList(1, cs);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("34C0E029-0838-40CD-9C77-770EFAE2EBF4");
    }
}
