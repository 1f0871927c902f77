/*
 * A Grasshopper component that switches every open Rhino view in the active document to the
 * display mode named by its text input, but only while its set input is true. An empty or
 * whitespace name raises an error before the set flag is read. An unknown name raises an error
 * only when setting is requested. The component has no outputs; its effect is the viewport change.
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class ViewDefaultViewDisplayModeGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ViewDefaultViewDisplayModeGhc class.
        /// </summary>
        public ViewDefaultViewDisplayModeGhc()
          : base("视图模式", "VD",
              "Set displaymode for default view ports",
              "RENRITIA", "视图")
        { }

        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default name "Rendered" is looked up as given when S is true.
            pManager.AddTextParameter("模式", "M", "Load Rhino display mode: Wireframe, XRay, Rendered, Raytraced...", GH_ParamAccess.item, "Rendered");
            pManager.AddBooleanParameter("设定", "S", "Ture = Set.", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string input = null;
            bool set = false;

            if (!DA.GetData(0, ref input)) return;
            // Whitespace-only names count as empty, so "  " is rejected here rather than passed to
            // the lookup.
            if (string.IsNullOrWhiteSpace(input))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input DisplayMode should not empty.");
                return;
            }

            if (!DA.GetData(1, ref set)) return;
            // Returning here, before the lookup, means a misspelled mode name produces no error
            // while S is false.
            if (!set) return;


            DisplayModeDescription modeDescription = DisplayModeDescription.FindByName(input);
            if (modeDescription == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The DisplayMode is not found.");
                return;
            }

            Rhino.DocObjects.Tables.ViewTable views = RhinoDoc.ActiveDoc.Views;
            // Only each view's active viewport changes, and every view in RhinoDoc.ActiveDoc
            // receives the same mode.
            foreach (RhinoView view in views)
            {
                RhinoViewport viewport = view.ActiveViewport;
                viewport.DisplayMode = modeDescription;
            }
        }



        protected override System.Drawing.Bitmap Icon
        {
            get
            {

                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("32F54449-7EB5-4744-B573-B22C78170314"); }
        }
    }
}
