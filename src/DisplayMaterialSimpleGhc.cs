/*
 * Grasshopper component that turns an integer choice into one of the preset display materials
 * returned by DM_Material, and outputs it. The selector defaults to 2. Named values put labels on
 * 0 through 9 for the input's menu. Choice 0, or any number outside 0 to 9, outputs a null
 * material.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;

namespace RENRITIA.DMComponent
{
    public class DisplayMaterialSimpleGhc : GH_Component
    {
        #region Stuff
        public DisplayMaterialSimpleGhc()
            : base("材质", "M",
                "Create simple pre-set display material (DocObjects.Material)",
                "DM", "显示")
        { }
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        #endregion

        #region IO
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter(
                "选择", "S", "0 - Outline, 1 - Transparent100, 2 - Plaster, 3 - XRay, 4 - Glass, 5 - Steel, 6 - Brass, 7 - Iron, 8 - Plastic, 9 - Wood", GH_ParamAccess.item, 2);

            // The cast relies on AddIntegerParameter having registered a Param_Integer at index 0;
            // the labels added below must keep the same numbers as the switch cases in
            // SolveInstance.
            var par = pManager[0] as Grasshopper.Kernel.Parameters.Param_Integer;
            par.AddNamedValue("0 - 轮廓线", 0);
            par.AddNamedValue("1 - 全透明", 1);
            par.AddNamedValue("2 - 石膏", 2);
            par.AddNamedValue("3 - 透视", 3);
            par.AddNamedValue("4 - 玻璃", 4);
            par.AddNamedValue("5 - 不锈钢", 5);
            par.AddNamedValue("6 - 黄铜", 6);
            par.AddNamedValue("7 - 铸铁", 7);
            par.AddNamedValue("8 - 塑料", 8);
            par.AddNamedValue("9 - 木材", 9);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("材质", "M", "DocObjects.Material", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int select = 0;
            // With no integer available the solve stops without setting the output.
            if (!DA.GetData(0, ref select)) return;
            Material material = null;
            // Only cases 1 to 9 assign a material. Case 0 sets null explicitly, and unmatched
            // values keep the initial null, so select = 12 also outputs null.
            switch (select)
            {
                case 0:
                    material = null;
                    break;
                case 1:
                    material = new DM_Material().Trasparent100();
                    break;
                case 2:
                    material = new DM_Material().Plaster();
                    break;
                case 3:
                    material = new DM_Material().XRay();
                    break;
                case 4:
                    material = new DM_Material().Glass();
                    break;
                case 5:
                    material = new DM_Material().Steel();
                    break;
                case 6:
                    material = new DM_Material().Brass();
                    break;
                case 7:
                    material = new DM_Material().Iron();
                    break;
                case 8:
                    material = new DM_Material().Plastic();
                    break;
                case 9:
                    material = new DM_Material().Wood();
                    break;
            }
            DA.SetData(0, material);
        }
        #endregion

        /// <summary>
        /// Icon read from the project's embedded resources.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.DisplayMaterialSimpleIcon;
        /// <summary>
        /// Fixed identifier Grasshopper uses to match saved instances of this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("01C956D6-FEEC-4C8D-AF36-AD2FAEA07FC0");
    }
}
