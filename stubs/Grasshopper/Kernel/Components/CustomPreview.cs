// Plain stand-in of Grasshopper (the host's visual programming kernel): the Custom Preview component, which
// draws its geometry shaded with its material through the (printing) display pipeline.
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Components
{
    public class GH_CustomPreviewComponent : GH_Component
    {
        private readonly List<KeyValuePair<object, DisplayMaterial>> m_items = new List<KeyValuePair<object, DisplayMaterial>>();
        public GH_CustomPreviewComponent() : base("Custom Preview", "Preview", "Allows for customized geometry previews", "Display", "Preview") { }
        public override Guid ComponentGuid => new Guid("537b0419-bbc2-4ff4-bf08-afe526367b2c");
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to preview", GH_ParamAccess.item);
            // In this stub the material input is a generic parameter with no default and is not
            // optional, so a preview with nothing connected to it fails to collect data and draws
            // nothing; Grasshopper's Custom Preview gives its material input a default.
            pManager.AddGenericParameter("Material", "M", "The material override", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        protected override void BeforeSolveInstance() => m_items.Clear();
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            object material = null;
            if (!DA.GetData(0, ref geo)) return;
            DA.GetData(1, ref material);
            m_items.Add(new KeyValuePair<object, DisplayMaterial>(geo.ScriptVariable(), ToMaterial(material)));
        }
        private static DisplayMaterial ToMaterial(object m)
        {
            if (m is IGH_Goo goo) m = goo.ScriptVariable();
            switch (m)
            {
                case DisplayMaterial d: return d;
                case Rhino.DocObjects.Material mat: return new DisplayMaterial(mat);
                case Rhino.Render.RenderMaterial rm: return new DisplayMaterial(rm.SimulatedMaterial(Rhino.Render.RenderTexture.TextureGeneration.Allow));
                case Color c: return new DisplayMaterial(c);
            }
            return new DisplayMaterial(Color.White);
        }
        public override BoundingBox ClippingBox
        {
            get
            {
                var box = BoundingBox.Empty;
                foreach (var kv in m_items) if (kv.Key is GeometryBase g) box.Union(g.GetBoundingBox(true));
                return box;
            }
        }
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            foreach (var kv in m_items)
            {
                switch (kv.Key)
                {
                    case Brep b: args.Display.DrawBrepShaded(b, kv.Value); break;
                    case Mesh m: args.Display.DrawMeshShaded(m, kv.Value); break;
                    case SubD s: args.Display.DrawSubDShaded(s, kv.Value); break;
                    case Curve c: args.Display.DrawCurve(c, kv.Value.Diffuse, 2); break;
                }
            }
        }
    }
}
