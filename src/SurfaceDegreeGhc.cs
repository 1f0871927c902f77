/*
 * Reports the U and V degrees of a brep's first face.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;


namespace RENRITIA.DMComponent
{
    public class SurfaceDegreeGhc : GH_Component
    {
        #region Constructor
        public SurfaceDegreeGhc()
          : base("曲面阶数", "SrfDeg", "Get degree of a surface", "RENRITIA", "曲面")
        {
        }
        #endregion

        #region Exposure
        public override GH_Exposure Exposure => GH_Exposure.senary;
        #endregion

        #region In & Out
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "Brep face", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("U", "U", "Degree U", GH_ParamAccess.item);
            pManager.AddIntegerParameter("V", "V", "Degree V", GH_ParamAccess.item);
        }
        #endregion

        #region Main
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep inputSrf = null;
            // If no brep arrives, the solution ends with both outputs unset.
            if (!DA.GetData(0, ref inputSrf)) { return; }

            // Direction 0 is U and direction 1 is V. A brep with several faces reports only its
            // first face; for example, a bicubic face gives 3 and 3.
            int srfDegU = inputSrf.Faces[0].Degree(0);
            int srfDegV = inputSrf.Faces[0].Degree(1);

            DA.SetData(0, srfDegU);
            DA.SetData(1, srfDegV);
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
        public override Guid ComponentGuid => new Guid("81A64651-94A0-457A-AD8E-F653420D6280");
        #endregion
    }
}
