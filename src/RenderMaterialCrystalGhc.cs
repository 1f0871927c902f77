/*
 * Grasshopper component that builds a physically based Rhino render material from a colour and six
 * numeric inputs, with defaults aimed at crystal glass. A new PBR render content is turned into
 * its simulated Material. The inputs are written through that Material's PhysicallyBased view, and
 * the result is wrapped back into a RenderMaterial. Both the XML text and the RenderMaterial
 * object are output. Nothing is added to the Rhino document here.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Render;

namespace RENRITIA.DMComponent
{
    public class RenderMaterialCrystalGhc : GH_Component
    {
        public RenderMaterialCrystalGhc()
          : base("渲染材质水晶", "RMCrystal", "Create a RenderMaterial crystal", "RENRITIA", "渲染")
        {
        }
        /// <summary>
        /// Tertiary exposure places the component in the third section of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("颜色", "C", "Diffuse or metal surface color", GH_ParamAccess.item, Color.White);
            pManager.AddNumberParameter("不透明", "O", "Opacity: Against Transmission, 0 - Fully Transparent", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("折射", "I", "Refrection IOR: 1.33 - Water, 1.52 - Glass, 1.66 - Crystal Glass, 2.417 - Diamend", GH_ParamAccess.item, 1.66);
            pManager.AddNumberParameter("反射", "S", "Specular: 0.25 - Water, 0.5 - Glass, 0.6 - Crystal Glass, 2.15 - Diamend", GH_ParamAccess.item, 0.6);
            pManager.AddNumberParameter("金属感", "M", "Blends between a non-metallic and metallic material model. 0 - Non-metallic", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("粗糙度", "R", "Specifies microfacet roughness of the surface for diffuse and specular reflection.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("高光", "A", "Anisotropic: Higher values give elongated highlights along the tangent direction; negative values give highlights shaped perpendicular to the tangent direction", GH_ParamAccess.item, 0.0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("M", "M", "RenderMaterial.Xml. Use for 'Custom Preview'.", GH_ParamAccess.item);
            pManager.AddGenericParameter("R", "R", "Rhino.Render.RenderMaterial. Use for rhino file", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Color col = Color.Empty;
            // The NaN placeholders are never used: every read must succeed, or the method returns
            // before building anything.
            double opacity = double.NaN;
            double reflection = double.NaN;
            double specular = double.NaN;
            double metallic = double.NaN;
            double roughness = double.NaN;
            double anisotropic = double.NaN;

            if (!DA.GetData(0, ref col)) { return; }
            if (!DA.GetData(1, ref opacity)) { return; }
            // This input, index 2, is the index of refraction; it is written to OpacityIOR below.
            // The default is 1.66.
            if (!DA.GetData(2, ref reflection)) { return; }
            if (!DA.GetData(3, ref specular)) { return; }
            if (!DA.GetData(4, ref metallic)) { return; }
            if (!DA.GetData(5, ref roughness)) { return; }
            if (!DA.GetData(6, ref anisotropic)) { return; }

            // Creates fresh render content of the built-in physically based material type and
            // casts it to RenderMaterial.
            var renderContent = (RenderMaterial)RenderContentType.NewContentFromTypeId(ContentUuids.PhysicallyBasedMaterialType);
            // SimulatedMaterial yields a plain Material approximation of the content; Allow lets
            // textures be generated for it.
            var material = renderContent.SimulatedMaterial(RenderTexture.TextureGeneration.Allow);
            PhysicallyBasedMaterial pbr = material.PhysicallyBased;

            pbr.BaseColor = new Rhino.Display.Color4f(col);
            // Opacity 0 is fully transparent, so the default makes the glass clear.
            pbr.Opacity = opacity;
            pbr.OpacityIOR = reflection;
            pbr.Specular = specular;
            pbr.Metallic = metallic;
            pbr.Roughness = roughness;
            pbr.Anisotropic = anisotropic;

            // The edited PBR values travel on this Material into the conversion below.
            Material ma = pbr.Material;

            // FromMaterial creates a RenderMaterial for the active document but does not add it to
            // the document's material table.
            RenderMaterial renderMaterial = RenderMaterial.FromMaterial(ma, Rhino.RhinoDoc.ActiveDoc);
            // The name is fixed whatever the inputs are, so several outputs of this component
            // share it.
            renderMaterial.Name = "PBR Crystal Glass";

            DA.SetData(0, renderMaterial.Xml);
            DA.SetData(1, renderMaterial);
        }
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("1ff0f73e-0e18-49cc-9bfb-87777bb1fa1b");
    }
}
