/*
 * Grasshopper component that turns a glass colour and two menu choices into six render materials
 * for a cup scene: glass, liquid, table, straw, ice and an ornament. The liquid and table inputs
 * carry named values, so the user picks from a list instead of typing a number. SolveInstance maps
 * each choice through a switch to one DM_Material method. Each material is created anew on every
 * solve, and only its Xml string reaches the outputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Render;

namespace RENRITIA.DMComponent
{
    public class CupSceneryMaterialGhc : GH_Component
    {
        public CupSceneryMaterialGhc()
          : base("杯子场景材质", "CupSceneryMaterial", "RenderMaterials for Cup", "RENRITIA", "杯子")
        {
        }
        /// <summary>
        /// Quinary exposure places the component in the fifth section of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("颜色", "C", "Glass Color", GH_ParamAccess.item, Color.White);
            pManager.AddIntegerParameter("液体", "Water", "0 - Whisky, 1 - Water", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("桌面", "Table", "0 - TableWhite, 1 - TableBlack, 2 - AfricanTeakPolished", GH_ParamAccess.item, 0);
            // pManager[1] is the integer parameter registered just above, so the cast holds; the
            // named values appear as a pick list on that parameter.
            var param_wWater = (Param_Integer)pManager[1];
            param_wWater.AddNamedValue("0 - 威士忌", 0);
            param_wWater.AddNamedValue("1 - 水", 1);
            var param_wTable = (Param_Integer)pManager[2];
            param_wTable.AddNamedValue("0 - 白色桌面", 0);
            param_wTable.AddNamedValue("1 - 黑色桌面", 1);
            param_wTable.AddNamedValue("2 - 非洲柚木", 2);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("玻璃", "G", "PBRCrystalGlass", GH_ParamAccess.item);
            pManager.AddGenericParameter("液体", "W", "0 - Whisky, 1 - Water", GH_ParamAccess.item);
            pManager.AddGenericParameter("桌面", "T", "0 - TableWhite, 1 - TableBlack, 2 - AfricanTeakPolished", GH_ParamAccess.item);
            pManager.AddGenericParameter("吸管", "S", "RhinoRenderMaterialBlackOpaquePlastic", GH_ParamAccess.item);
            pManager.AddGenericParameter("冰块", "I", "PBRIce", GH_ParamAccess.item);
            pManager.AddGenericParameter("饰品", "O", "RhinoRenderMaterialBlackOpaquePlastic", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Color col = Color.Empty;
            int w = 0;
            int t = 0;

            // A failed read returns before any output is set; the registered defaults make this
            // rare.
            if (!DA.GetData(0, ref col)) { return; }
            if (!DA.GetData(1, ref w)) { return; }
            if (!DA.GetData(2, ref t)) { return; }

            var matGlass = new DM_Material().PBRCrystalGlass(col);

            RenderMaterial matWater = null;
            // A liquid value other than 0 or 1 leaves matWater null. For example, w = 2 matches no
            // case, and output W receives null through the null-conditional below.
            switch (w)
            {
                case 0:
                    matWater = new DM_Material().PBRWhisky();
                    break;
                case 1:
                    matWater = new DM_Material().PBRWater();
                    break;
            }

            RenderMaterial matTable = null;
            // The same rule applies to the table: t = 3 or a negative value leaves matTable null,
            // and output T carries null.
            switch (t)
            {
                case 0:
                    matTable = new DM_Material().PBRTableWhite();
                    break;
                case 1:
                    matTable = new DM_Material().PBRTableBlack();
                    break;
                case 2:
                    matTable = new DM_Material().RhinoRenderMaterialAfricanTeakPolished();
                    break;
            }

            // The straw and the ornament come from the same method, but each call uses its own
            // DM_Material, so they are separate material objects.
            var matStraw = new DM_Material().RhinoRenderMaterialBlackOpaquePlastic();
            var matIce = new DM_Material().PBRIce();
            var matObject = new DM_Material().RhinoRenderMaterialBlackOpaquePlastic();

            List<RenderMaterial> list = new List<RenderMaterial>();
            list.Add(matGlass);
            list.Add(matWater);
            list.Add(matTable);
            list.Add(matStraw);
            list.Add(matIce);
            list.Add(matObject);

            // Outputs carry the material XML text, not RenderMaterial objects, so downstream
            // components receive strings.
            DA.SetData(0, matGlass.Xml);
            DA.SetData(1, matWater?.Xml);
            DA.SetData(2, matTable?.Xml);
            DA.SetData(3, matStraw.Xml);
            DA.SetData(4, matIce.Xml);
            DA.SetData(5, matObject.Xml);
        }
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("0a3980d6-3907-4ae4-85d1-f9a8a7b4c549");
    }
}
