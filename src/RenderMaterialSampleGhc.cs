/*
 * Turns a material index from 0 to 25 into a Rhino render material and outputs it twice: as XML
 * text for Grasshopper's custom preview and as the RenderMaterial object. For indices 1 to 9,
 * DM_Material builds a display Material, which RenderMaterial.CreateBasicMaterial converts in the
 * active document. For indices 10 to 25, DM_Material returns a finished RenderMaterial. Index 0
 * gives no material. The input carries a named value for each index so the choice can be made from
 * a value list.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Render.Fields;

using Accord.Statistics;
using System.Drawing;
using System.Linq;

namespace RENRITIA.DMComponent {
    public class RenderMaterialSampleGhc : GH_Component {
        public RenderMaterialSampleGhc() : base("渲染材质", "RM", "Sample material", "RENRITIA", "渲染") {

        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            // Defaults to 14 when nothing is connected; the description lists the English names in
            // the same order as the switch cases in SolveInstance.
            pManager.AddIntegerParameter("S", "S", "0 - Outline, 1 - Transparent, 2 - Plaster, 3 - XRay, 4 - Glass, 5 - Steel, 6 - Brass, " +
                "7 - Iron, 8 - Plastic, 9 - Wood, 10 - PBRCrystalGlass, 11 - PBRWater, 12 - PBRWhisky, 13 - PBRIce, 14 - WhiteMatte, 15 - " +
                "AncientWhitePlaster, 16 - UltraBlueOpaquePlastic, 17 -NavyBlueOpaquePlastic, 18 - BlackOpaquePlastic, 19 - BurnishedPlatinum, 20 - PolishedBrass, 21 - " +
                "PolishedStainlessSteel, 22 - MatteSteel, 23 - PolishedGold, 24 - ClearGlass, 25 - AfricanTeakPolished, ", GH_ParamAccess.item, 14);

            // The cast to Param_Integer holds because the parameter at index 0 was just added with
            // AddIntegerParameter; the named values let users pick a material by label instead of
            // typing its index.
            Grasshopper.Kernel.Parameters.Param_Integer p = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[0];
            p.AddNamedValue("0 - 轮廓线Dis", 0);
            p.AddNamedValue("1 - 全透明Dis", 1);
            p.AddNamedValue("2 - 石膏Dis", 2);
            p.AddNamedValue("3 - 透视Dis", 3);
            p.AddNamedValue("4 - 玻璃Dis", 4);
            p.AddNamedValue("5 - 不锈钢Dis", 5);
            p.AddNamedValue("6 - 黄铜Dis", 6);
            p.AddNamedValue("7 - 铸铁Dis", 7);
            p.AddNamedValue("8 - 塑料Dis", 8);
            p.AddNamedValue("9 - 木材Dis", 9);


            // Indices 10 to 13 are the PBR entries and 14 to 25 the preset materials, matching
            // switch cases 10 to 25.
            p.AddNamedValue("10 - 水晶玻璃", 10);
            p.AddNamedValue("11 - 水", 11);
            p.AddNamedValue("12 - 威士忌", 12);
            p.AddNamedValue("13 - 冰", 13);
            p.AddNamedValue("14 - 消光白", 14);
            p.AddNamedValue("15 - 旧白石膏", 15);
            p.AddNamedValue("16 - 究极蓝不透明塑料", 16);
            p.AddNamedValue("17 - 海军蓝不透明塑料", 17);
            p.AddNamedValue("18 - 黑不透明塑料", 18);
            p.AddNamedValue("19 - 磨砂钛", 19);

            p.AddNamedValue("20 - 抛光黄铜", 20);
            p.AddNamedValue("21 - 抛光不锈钢", 21);
            p.AddNamedValue("22 - 消光钢", 22);
            p.AddNamedValue("23 - 抛光金", 23);
            p.AddNamedValue("24 - 白玻璃", 24);
            p.AddNamedValue("25 - 非洲柚木", 25);



        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            // M carries only the XML string of the chosen material, while R carries the
            // RenderMaterial object itself.
            pManager.AddGenericParameter("M", "M", "RenderMaterial.Xml. Use for 'Custom Preview'.", GH_ParamAccess.item);
            pManager.AddGenericParameter("材质", "R", "Rhino.Render.RenderMaterial. Use for rhino file", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            int S = 0;
            if (!DA.GetData(0, ref S)) return;
            // Out-of-range indices are clamped, not rejected: 30 becomes 25 and -3 becomes 0, so
            // the switch always matches a case.
            S = Math.Max(0, Math.Min(25, S));

            Material m = new Material();
            // The active Rhino document is the one CreateBasicMaterial uses in cases 1 to 9.
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            RenderMaterial rm = null;

            switch (S) {
                // Index 0 leaves rm null, so both outputs receive null.
                case 0:
                    m.Name = "Outline";
                    m = null;
                    rm = null;
                    break;
                // Cases 1 to 9 follow one pattern: DM_Material returns a Material that replaces m,
                // and CreateBasicMaterial wraps it as a render material for the active document.
                case 1:
                    m.Name = "Transparent";
                    m = new DM_Material().Trasparent100();
                    rm = RenderMaterial.CreateBasicMaterial(m, doc);
                    break;
                case 2:
                    m.Name = "Plaster";
                    m = new DM_Material().Plaster();
                    rm = RenderMaterial.CreateBasicMaterial(m, doc);
                    break;
                case 3:
                    m.Name = "XRay";
                    m = new DM_Material().XRay();
                    rm = RenderMaterial.CreateBasicMaterial(m, doc);
                    break;
                case 4:
                    m.Name = "Glass";
                    m = new DM_Material().Glass();
                    rm = RenderMaterial.CreateBasicMaterial(m, doc);
                    break;
                case 5:
                    m.Name = "Steel";
                    m = new DM_Material().Steel();
                    rm = RenderMaterial.CreateBasicMaterial(m, doc);
                    break;
                case 6:
                    m.Name = "Brass";
                    m = new DM_Material().Brass();
                    rm = RenderMaterial.CreateBasicMaterial(m, doc);
                    break;
                case 7:
                    m.Name = "Iron";
                    m = new DM_Material().Iron();
                    rm = RenderMaterial.CreateBasicMaterial(m, doc);
                    break;
                case 8:
                    m.Name = "Plastic";
                    m = new DM_Material().Plastic();
                    rm = RenderMaterial.CreateBasicMaterial(m, doc);
                    break;
                case 9:
                    m.Name = "Wood";
                    m = new DM_Material().Wood();
                    rm = RenderMaterial.CreateBasicMaterial(m, doc);
                    break;
                //10 - PBRCrystalGlass
                case 10:
                    // From case 10 on, DM_Material returns a RenderMaterial directly, so neither m
                    // nor the document is involved; crystal glass is the only one given a colour,
                    // white.
                    rm = new DM_Material().PBRCrystalGlass(Color.White);
                    break;
                //11 - PBRWater
                case 11:
                    rm = new DM_Material().PBRWater();
                    break;
                //12 - PBRWhisky
                case 12:
                    rm = new DM_Material().PBRWhisky();
                    break;
                //13 - PBRIce
                case 13:
                    rm = new DM_Material().PBRIce();
                    break;

                //14 - WhiteMatte
                case 14:
                    // Cases 14 to 25 each call one preset method on DM_Material, one per material.
                    rm = new DM_Material().RhinoRenderMaterialWhiteMatte();
                    break;
                //15 - AncientWhitePlaster
                case 15:
                    rm = new DM_Material().RhinoRenderMaterialWhitePlaster();
                    break;
                //16 - UltraBlueOpaquePlastic
                case 16:
                    rm = new DM_Material().RhinoRenderMaterialUltraBlueOpaquePlastic();
                    break;
                //17 - NavyBlueOpaquePlastic
                case 17:
                    rm = new DM_Material().RhinoRenderMaterialNavyBlueOpaquePlastic();
                    break;
                //18 - BlackOpaquePlastic
                case 18:
                    rm = new DM_Material().RhinoRenderMaterialBlackOpaquePlastic();
                    break;
                //19 - BurnishedPlatinum
                case 19:
                    rm = new DM_Material().RhinoRenderMaterialBurnishedPlatinum();
                    break;
                //20 - PolishedBrass
                case 20:
                    rm = new DM_Material().RhinoRenderMaterialPolishedBrass();
                    break;
                //21 - PolishedStainlessSteel
                case 21:
                    rm = new DM_Material().RhinoRenderMaterialPolishedStainlessSteel();
                    break;
                //22 - MatteSteel
                case 22:
                    rm = new DM_Material().RhinoRenderMaterialMatteSteel();
                    break;
                //23 - PolishedGold
                case 23:
                    rm = new DM_Material().RhinoRenderMaterialPolishedGold();
                    break;
                //24 - ClearGlass
                case 24:
                    rm = new DM_Material().RhinoRenderMaterialClearGlass();
                    break;
                //25 - AfricanTeakPolished
                case 25:
                    rm = new DM_Material().RhinoRenderMaterialAfricanTeakPolished();
                    break;
            }

            // The null-conditional keeps index 0 from throwing and sends null to M; R receives the
            // same object whose XML went to M.
            DA.SetData(0, rm?.Xml);
            DA.SetData(1, rm);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("f3b57d49-20fe-49e7-9b55-da646749d226");
    }
}
