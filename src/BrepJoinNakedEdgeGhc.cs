/*
 * Joins the naked edges of one Brep within a tolerance, and outputs the joined Brep together with
 * the number of joins made. The tolerance is optional. When it is left unset it stays NaN, and the
 * active Rhino document's model absolute tolerance is used instead. A zero or negative tolerance
 * posts an error and produces no output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
    public class BrepJoinNakedEdgeGhc : GH_Component
    {
        public BrepJoinNakedEdgeGhc() : base("裸边强制组合", "BJoinN", "Join naked edges", "RENRITIA", "曲面")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("数量", "N", "Number of joins made", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var inputBrep = new Rhino.Geometry.Brep();
            var inputTolerance = double.NaN;

            if (!DA.GetData(0, ref inputBrep)) return;
            // JoinNakedEdges changes the Brep it is called on, so it works on this duplicate and
            // the Brep held by the upstream parameter stays unchanged.
            inputBrep = inputBrep.DuplicateBrep();

            // The return value is ignored because the input is optional. When nothing is supplied,
            // inputTolerance keeps its NaN start value, which sends it into the document fallback
            // below.
            DA.GetData(1, ref inputTolerance);
            if (double.IsNaN(inputTolerance))
            {
                // 使用文档默认公差
                var doc = Rhino.RhinoDoc.ActiveDoc;
                double tolerance = doc.ModelAbsoluteTolerance;
                double angle = doc.ModelAngleToleranceRadians;
                inputTolerance = tolerance;
            }
            // This catches a zero or negative value that was wired in explicitly. A NaN value has
            // already been replaced by the document tolerance before this check.
            if (inputTolerance <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }

            // The return value is the count of joins, and it goes to output N. Output B is the
            // duplicate, changed in place.
            var intOutput = inputBrep.JoinNakedEdges(inputTolerance);
            DA.SetData(0, inputBrep);
            DA.SetData(1, intOutput);
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("392B612E-F538-4DF7-832E-3FC439CB5A7E");
    }
}
