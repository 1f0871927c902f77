using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Samples every face on a grid and measures the angle between the surface normal and the pull
    /// direction. Grid points that fail the allowed draft are reported as planes and drawn as
    /// arrows, gold for scratch and crimson for blocked.
    /// </summary>
    public class SurfaceDraftAngleAnalysisGhct : GH_Component
    {
        /// <summary>
        /// Kept across iterations so the preview box covers the arrows of every iteration in one
        /// solution.
        /// </summary>
        BoundingBox clippingBox = BoundingBox.Empty;
        private List<Line> previewLinesScratch = new List<Line>();
        private List<Line> previewLinesBlocked = new List<Line>();

        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SurfaceDraftAngleAnalysisGhct()
          : base("曲面拔模检测", "BFDraftAngle",
            "Check if able to draft mould",
            "RENRITIA", "曲面")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "F", "BrepFace", GH_ParamAccess.list);
            pManager.AddVectorParameter("拔出向量", "D", "Mould pull out direction", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddNumberParameter("允许拔模角", "A", "Allowed draft angle in degree, which = 90 - angle from allowed normal to PullDir).", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("翻转", "R", "True = Reverse brep face", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("信息", "I", "Info", GH_ParamAccess.item);
            pManager.AddPlaneParameter("位置", "F", "Unsafe location on brep face", GH_ParamAccess.list);
            pManager.AddNumberParameter("拔模角", "D", "Draft angle: Zero means Stratch, Positive means Blocked", GH_ParamAccess.list);
            ((IGH_PreviewObject)pManager[1]).Hidden = true;
        }

        // This is basically the core of the core
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Only the first iteration clears the box; later iterations of the same solution add
            // to it.
            if (DA.Iteration == 0) // If at first iteration
            {
                clippingBox = BoundingBox.Empty; // Display is to be re-computed if we need to reset the clipping box.
            }

            List<Brep> geos = new List<Brep>();
            Vector3d vecPullout = Vector3d.ZAxis;
            double normalAllowed = double.NaN;
            bool rFaceNormal = false;

            if (!DA.GetDataList(0, geos))
                return;
            if (!DA.GetData(1, ref vecPullout))
                return;
            if (!DA.GetData(2, ref normalAllowed))
                return;
            if (!DA.GetData(3, ref rFaceNormal))
                return;

            List<BrepFace> faces = new List<BrepFace>();
            foreach (var brep in geos)
            {
                foreach (var face in brep.Faces)
                {
                    // These calls change the faces of the input Breps themselves, not copies.
                    face.ShrinkSurfaceToEdge();
                    // Reversed faces are flipped first so every normal is the outward one; R then
                    // flips them all again.
                    if (face.OrientationIsReversed)
                        face.Reverse(0, true);
                    if (rFaceNormal)
                        face.Reverse(0, true);
                    faces.Add(face);
                }
            }

            var scratchLines = new List<Line>();
            var blockedLines = new List<Line>();
            var draftAngles = new List<double>();
            var flocations = new List<Plane>();
            foreach (var f in faces)
            {
                var nsrf = f.ToNurbsSurface();

                // Reparametrize Faces to 0,1
                nsrf.SetDomain(0, new Interval(0.0, 1.0));
                nsrf.SetDomain(1, new Interval(0.0, 1.0));

                Interval dom1 = nsrf.Domain(0);
                Interval dom2 = nsrf.Domain(1);

                // The number of knots is used as the number of steps. For example, 8 knots give
                // steps of 0.125 and samples at 0 to 1, the far edge included.
                int SpansCountU = nsrf.KnotsU.Count;
                int SpansCountV = nsrf.KnotsV.Count;

                double stepU = 1.0 / Convert.ToDouble(SpansCountU);
                double stepV = 1.0 / Convert.ToDouble(SpansCountV);

                double allowedAngleRad = RhinoMath.ToRadians(normalAllowed);
                for (int u = 0; u <= SpansCountU; u++)
                {
                    for (int v = 0; v <= SpansCountV; v++)
                    {
                        Plane location;
                        double u0 = u * stepU;
                        double v0 = v * stepV;

                        nsrf.FrameAt(u0, v0, out location);

                        double draftAngleRad = Vector3d.VectorAngle(location.Normal, vecPullout);

                        // Zero when the normal sits exactly at 90 minus A degrees from the pull
                        // direction. For example, with A = 2 a normal at 89 degrees gives about -1
                        // degree, which passes, and 91 degrees gives about +1 degree, which is
                        // blocked.
                        double minusAngle = draftAngleRad - (Math.PI / 2 - allowedAngleRad);

                        draftAngles.Add(minusAngle);

                        // If angle is about zero, there are scratches.
                        if (minusAngle >= 0 && minusAngle <= 0.0000000002328306D)
                        {
                            flocations.Add(location);
                            Line lScratch = new Line(location.Origin, location.Normal, 20.0);
                            scratchLines.Add(lScratch);
                        }
                        // If angle lagger zero, cannot pull out mould.
                        if (minusAngle > 0.0000000002328306D)
                        {
                            flocations.Add(location);
                            Line lBlock = new Line(location.Origin, location.Normal, 20.0);
                            blockedLines.Add(lBlock);
                        }
                    }
                }
            }
            // The preview uses the lines of the last iteration only.
            previewLinesScratch = scratchLines;
            previewLinesBlocked = blockedLines;

            foreach (var s in scratchLines)
            {
                var box = s.BoundingBox;
                clippingBox = BoundingBox.Union(clippingBox, box);
            }

            foreach (var b in blockedLines)
            {
                var box = b.BoundingBox;
                clippingBox = BoundingBox.Union(clippingBox, box);
            }

            string draftIsOk = null;
            // Any blocked angle sets the message; otherwise any angle in the scratch band does. The
            // summary uses the same tolerance band as the arrows.
            for (int i = 0; i < draftAngles.Count; i++)
            {
                if (draftAngles[i] > 0.0000000002328306D)
                {
                    draftIsOk = "Cannot pull out";
                    break;
                }
                else if (draftAngles[i] >= 0)
                {
                    draftIsOk = "Scratch";
                }
            }
            if (draftIsOk == null) draftIsOk = "OK";

            DA.SetData(0, draftIsOk);
            DA.SetDataList(1, flocations);
            DA.SetDataList(2, draftAngles);
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (this.previewLinesScratch != null)
            {
                foreach (var l in this.previewLinesScratch)
                    args.Display.DrawArrow(l, Color.Gold);
            }
            if (this.previewLinesBlocked != null)
            {
                foreach (var f in this.previewLinesBlocked)
                    args.Display.DrawArrow(f, Color.Crimson);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("CC3F6D93-60F9-40DD-B1AE-236B20512530");
    }
}
