/*
 * Grasshopper component with no outputs that adds an incoming render material to the active Rhino
 * document's render material table while its boolean input is true. The add runs on every solution
 * in which the input is true, not only when the input changes.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Render;

namespace RENRITIA.DMComponent
{
    public class RenderMaterialAddToRhinoDocGhc : GH_Component
    {
        #region Stuff
        public RenderMaterialAddToRhinoDocGhc()
            : base("添加渲染材质", "RMAdd",
                "Add RenderMaterial to Rhino document",
                "DM", "渲染")
        { }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        #endregion

        #region IO
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("渲染材质", "RM", "Rhino.Render.RenderMaterial (optional)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("添加", "A", "Add this RenderMaterial to RhinoDoc", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            RenderMaterial renderMaterial = null;
            bool add = false;
            // The render material input is not marked optional, so without one the solve stops
            // before the document is touched.
            if (!DA.GetData(0, ref renderMaterial)) return;
            if (!DA.GetData(1, ref add)) return;
            // Uses whichever document is active at solve time.
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (add)
                doc.RenderMaterials.Add(renderMaterial);
        }
        #endregion

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("590D2A70-ADB9-452C-BB21-C4BCC6F3F801");
    }
}
