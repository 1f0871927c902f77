/*
 * A Grasshopper component that passes a list of curves and a tolerance to DM_Curve.CurveShatter
 * and outputs the returned curves.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public class CurveShatterGhc : GH_Component
    {
        public CurveShatterGhc() : base("曲线相交分割", "CrvShr", "Description",
            "RENRITIA", "曲线")
        {
        }

        /// <summary>
        /// Quarternary exposure places the component in the fourth group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.list);
            // The tolerance defaults to 1e-6 when nothing is connected.
            pManager.AddNumberParameter("精度", "T", "Tolerance", GH_ParamAccess.item, 1E-06);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线", "C", "Trimmed curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var curves = new List<Curve>();
            var tol = double.NaN;

            // With no curves connected the solution stops and the output stays empty.
            if (!DA.GetDataList(0, curves)) return;
            if (!DA.GetData(1, ref tol)) return;

            List<Curve> trimCrvs = new DM_Curve().CurveShatter(curves, tol);

            DA.SetDataList(0, trimCrvs);
        }

        protected override Bitmap Icon => null;

        /// <summary>
        /// The GUID identifies this component in saved definitions and must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("3DD467E8-894C-4183-A277-B05725A7F8A6");
    }
}
