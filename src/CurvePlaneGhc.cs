using System;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Rhino.Collections;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Outputs the plane that DM_Curve derives for a curve; it does not check whether the curve is
    /// actually planar.
    /// </summary>
    public class CurvePlaneGhc : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public CurvePlaneGhc()
          : base("曲线平面", "CPl",
              "Return the plane of a curve",
              "RENRITIA", "曲线")
        {
        }
        /// <summary>
        /// Secondary places this component in the second group of the curve panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("平面", "P", "Curve Plane", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve incrv = null;
            if (!DA.GetData(0, ref incrv)) return;
            // Invalid curves are stopped here, so the plane builder only ever receives valid
            // geometry.
            if (!incrv.IsValid)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Curve is not valid.");
                return;
            }

            // The result is output as it is; this component does not check the plane for validity.
            Plane plane = new DM_Curve().CurvePlane(incrv);

            DA.SetData(0, plane);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("4db4e05c-4a1a-466f-bb88-a3b8ff2e1626");
    }
}
