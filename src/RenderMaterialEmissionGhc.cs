/*
 * Grasshopper component that builds an emissive physically based render material from a colour
 * scaled by an intensity. It follows the same content, Material and RenderMaterial round trip as
 * the crystal component. The material can also be added to the active Rhino document. Two boolean
 * inputs control whether it is built and whether it is stored.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Render;

namespace RENRITIA.DMComponent
{
    public class RenderMaterialEmissionGhc : GH_Component
    {
        public RenderMaterialEmissionGhc()
          : base("渲染材质发光", "RMEmi", "Create a RenderMaterial emission", "RENRITIA", "渲染")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("颜色", "C", "Emission colour", GH_ParamAccess.item, Color.White);
            pManager.AddNumberParameter("亮度", "I", "Emission Intensity", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("添加", "A", "Add this RenderMaterial to RhinoDoc", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("M", "M", "RenderMaterial.Xml. Use for 'Custom Preview'.", GH_ParamAccess.item);
            pManager.AddGenericParameter("R", "R", "Rhino.Render.RenderMaterial. Use for rhino file", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Color col = Color.Empty;
            double intensity = double.NaN;
            bool add = false;
            bool run = false;

            if (!DA.GetData(0, ref col)) { return; }
            // Nothing is built or added unless Run is true.
            if (!DA.GetData(1, ref intensity)) { return; }
            if (!DA.GetData(2, ref add)) { return; }
            if (!DA.GetData(3, ref run)) { return; }
            if (!run) { return; }

            var renderContent = (RenderMaterial)RenderContentType.NewContentFromTypeId(ContentUuids.PhysicallyBasedMaterialType);
            var material = renderContent.SimulatedMaterial(RenderTexture.TextureGeneration.Allow);
            PhysicallyBasedMaterial pbr = material.PhysicallyBased;
            // Color4f holds the channels as floats from 0 to 1, so the intensity can push them
            // above 1.
            var baseEmission = new Rhino.Display.Color4f(col);
            // Only red, green and blue are scaled; alpha is kept. Example: colour (255, 128, 0)
            // becomes about (1, 0.502, 0), and intensity 2 gives about (2, 1.004, 0).
            pbr.Emission = new Rhino.Display.Color4f(
                baseEmission.R * (float)intensity,
                baseEmission.G * (float)intensity,
                baseEmission.B * (float)intensity,
                baseEmission.A);

            Material ma = pbr.Material;

            RenderMaterial renderMaterial = RenderMaterial.FromMaterial(ma, Rhino.RhinoDoc.ActiveDoc);
            renderMaterial.Name = "Emission";
            // Each solve with both Add and Run true adds another material to the document, since
            // nothing checks for an existing one.
            if (add) { Rhino.RhinoDoc.ActiveDoc.RenderMaterials.Add(renderMaterial); }

            // Both outputs describe the same material: its XML text and the RenderMaterial object.
            DA.SetData(0, renderMaterial.Xml);
            DA.SetData(1, renderMaterial);
        }
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("1d214cbe-59fc-481c-ab9c-6634cc649b59");
    }
}
