using System;

using Rhino;
using Grasshopper;
using Grasshopper.Kernel;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Class BakeCleanGhc.
    /// </summary>
    /// <seealso cref="Grasshopper.Kernel.GH_Component" />
    public class BakeCleanGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BakeCleanGhc"/> class.
        /// </summary>
        public BakeCleanGhc() : base("烘培清除", "BakeClear", "清除全部已经烘培的物体 Clear all", "RENRITIA", "烘培")
        {
        }

        /// <summary>
        /// Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Registers the input parameters.
        /// </summary>
        /// <param name="pManager">The p manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("清除", "C", "True = Clear all", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers the output parameters.
        /// </summary>
        /// <param name="pManager">The p manager.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool c = false;
            // The default is false, so nothing is deleted until the input is set to true.
            if (!DA.GetData(0, ref c)) return;
            // This always acts on the active Rhino document, whichever document the canvas belongs
            // to.
            var rhObj = RhinoDoc.ActiveDoc.Objects;
            var rhLayer = RhinoDoc.ActiveDoc.Layers;
            if (c)
            {
                // Runs over every layer in the document, not just layers made by these components:
                // it deletes every object on each layer and then the layer itself.
                foreach (var layer in rhLayer)
                {
                    // Objects are deleted before their layer because a layer that still holds
                    // objects cannot be removed.
                    foreach (var obj in rhObj.FindByLayer(layer))
                    {
                        rhObj.Delete(obj, true);
                    }
                    rhLayer.Delete(layer, true);
                }
            }
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A1F3FC7E-4782-4922-AE17-25682B87E86B");
    }
}
