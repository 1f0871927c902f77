/*
 * Converts a SubD into a Brep, with an integer input choosing one of three SubDToBrepOptions
 * presets: 0 for Default, 1 for DefaultPacked and 2 for DefaultUnpacked. An invalid SubD stops the
 * solution with an error message and leaves the output unset.
 */
using System;
using System.Windows.Forms;

using Rhino.Collections;
using Grasshopper.GUI;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace RENRITIA.DMComponent
{
    public class BrepBySubDGhc : GH_Component
    {
        #region Constructor
        public BrepBySubDGhc()
          : base("细分->曲面", "D2B", "Conver to brep from SubD", "RENRITIA", "曲面")
        {
        }
        #endregion

        #region Exposure
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        #endregion


        #region Input and output
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("细分", "D", "SubD", GH_ParamAccess.item);
            pManager.AddIntegerParameter("选项", "O", "Option", GH_ParamAccess.item, 1);

            // The named values let the option be picked by label from the input's menu. The
            // registered default is 1, which is DefaultPacked.
            Param_Integer param_Integer = (Param_Integer)pManager[1];
            
            param_Integer.AddNamedValue("0 - Default", 0);
            param_Integer.AddNamedValue("1 - DefaultPacked", 1);
            param_Integer.AddNamedValue("2 - DefaultUnpacked", 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
        }
        #endregion

        #region Main
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SubD lof = null;
            int op = 0;

            if (!DA.GetData(0, ref lof)) { return; }
            if (!DA.GetData(1, ref op)) { return; }

            // Reports invalid SubD input as an error and returns before any conversion.
            if (!lof.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "SubD is invalid.");
                return;
            }

            Brep brep = null;
            // An option outside 0 to 2 matches no case, so brep stays null and the output receives
            // null.
            switch (op)
            {
                case 0:
                    brep = lof.ToBrep(SubDToBrepOptions.Default);
                    break;
                case 1:
                    brep = lof.ToBrep(SubDToBrepOptions.DefaultPacked);
                    break;
                case 2:
                    brep = lof.ToBrep(SubDToBrepOptions.DefaultUnpacked);
                    break;
            }

            DA.SetData(0, brep);
        }

        #endregion

        #region Property
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.BrepBySubDIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("43A000D7-C474-4F08-A8E1-E37CA0048EDF");
        #endregion
    }
}
