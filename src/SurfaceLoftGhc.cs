/*
 * Lofts a list of curves into a Brep through DM_Brep.Loft, passing the degree requested for the v
 * direction, and outputs the result.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;

namespace RENRITIA.DMComponent
{
    public class SurfaceLoftGhc : GH_Component
    {
        #region Constructor
        public SurfaceLoftGhc() : base("曲面放样", "BFLoft", "Loft", "RENRITIA", "曲面")
        {
        }
        #endregion
        #region Exposure

        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        #endregion

        #region Input and output
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线表", "Cs", "Curves that Construct surface.", GH_ParamAccess.list);
            // Defaults to degree 5 in v when nothing is wired.
            pManager.AddIntegerParameter("阶数v", "Dv", "Degree on v direction", GH_ParamAccess.item, 5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "BrepFace/Suface", GH_ParamAccess.item);
        }
        #endregion

        #region Main
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> crvList = new List<Curve>();
            int degV = 0;

            //ipt
            if (!DA.GetDataList(0, crvList)) { return; }
            if (!DA.GetData(1, ref degV)) { return; }
            Brep brep = null;

            // The way the curves and degree shape the surface is decided inside DM_Brep.Loft.
            // Whatever Brep it returns, including null, goes straight to the output.
            brep = DM_Brep.Loft(crvList, degV);

            DA.SetData(0, brep);
        }

        #endregion
        #region Property
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("28FAFD85-AD92-4433-B659-1F3F836E3962");
        #endregion

    }
}
