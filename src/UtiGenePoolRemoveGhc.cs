/*
 * Removes one value, at a chosen index, from the number list of the component wired into GP. The
 * first source's Count and indexed Value are read by reflection into a decimal list, and the entry
 * is dropped from that list. When ON is true, the shortened list is written back: the count first,
 * then each value in order. V always carries the shortened list, so the result can be checked
 * before the source is changed.
 */
using System;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Kernel.Special;
using System.Reflection;
using System.Collections.Generic;

namespace RENRITIA.DMComponent
{
    public class UtiGenePoolRemoveGhc : GH_Component
    {
        public UtiGenePoolRemoveGhc() : base("UtiGenePoolRemove", "GPRe", "remove a value from gene pool", "RENRITIA", "实用工具")
        { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("GP", "GP", "Gene Pool", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Re", "Re", "Index of remove", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Update_ON", "ON", "Use 'Button' component to update", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("V", "V", "Values", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The list is taken from the object wired into GP, so at least one source must be
            // connected.
            IGH_Param GP = Params.Input[0].Sources[0];
            int Re_I = 0;
            bool On = false;

            if (!DA.GetData(1, ref Re_I)) return;
            if (!DA.GetData(2, ref On)) return;

            Type type = GP.GetType();
            MethodInfo GetCountFunction = type.GetMethod("get_Count");
            MethodInfo SetCountFunction = type.GetMethod("set_Count");
            MethodInfo GetValueFunction = type.GetMethod("get_Value");
            // Both writers are found by name on the source's runtime type and are called only when
            // ON is true.
            MethodInfo SetValueFunction = type.GetMethod("set_Value");


            int count = (int)GetCountFunction.Invoke(GP, new object[] { });
            var rows = count;

            //获取基因池值
            List<decimal> V_L = new List<decimal>();
            for (int i = 0; i < rows; i++)
            {
                decimal result = (decimal)GetValueFunction.Invoke(GP, new object[] { i });
                V_L.Add(result);
            }

            // Clamps the index to 0..count-1. With 4 values, Re = 10 becomes 3, which drops the
            // last value, and Re = -1 becomes 0, which drops the first.
            Re_I = Math.Max(0, Math.Min(count - 1, Re_I));
            V_L.RemoveAt(Re_I);

            if (On == true)
            {
                // Shrinking the count first means the old last slot is dropped, and the loop then
                // rewrites every remaining value in its new position.
                SetCountFunction.Invoke(GP, new object[] { V_L.Count });
                for (int i = 0; i < V_L.Count; i++)
                {
                    SetValueFunction.Invoke(GP, new object[] { i, V_L[i] });

                }
            }

            // V is the list after removal whether or not the source was updated.
            DA.SetDataList(0, V_L);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("e7fe6216-25c1-4231-b3f6-ae05df5e5506");
    }
}
