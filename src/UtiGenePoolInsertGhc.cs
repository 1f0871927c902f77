/*
 * Edits the number list held by the component wired into GP, inserting a new value of 0.5 at a
 * chosen index. The component is reached through the first source of input GP, not through the
 * data that flows through it. Its Count and its indexed Value are read and written by reflection,
 * so any source type that exposes those members works. The new list always goes to V; the source
 * is rewritten only when ON is true, so the output can be previewed before anything is committed.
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
    public class UtiGenePoolInsertGhc : GH_Component
    {
        public UtiGenePoolInsertGhc() : base("UtiGenePoolInsert", "GPIn", "Insert a new valume by index", "RENRITIA", "实用工具")
        { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("GP", "GP", "Gene Pool", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("In", "In", "Index of insertion", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Update_ON", "ON", "Use 'Button' component to update", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("V", "V", "Values", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Requires at least one wire into GP; only the first source is used.
            IGH_Param GP = Params.Input[0].Sources[0];
            int In_I = 0;
            bool On = false;

            if (!DA.GetData(1, ref In_I)) return;
            if (!DA.GetData(2, ref On)) return;

            Type type = GP.GetType();
            // Looks up the property accessors by name on the runtime type of the source.
            MethodInfo GetCountFunction = type.GetMethod("get_Count");
            MethodInfo SetCountFunction = type.GetMethod("set_Count");
            MethodInfo GetValueFunction = type.GetMethod("get_Value");
            MethodInfo SetValueFunction = type.GetMethod("set_Value");


            int count = (int)GetCountFunction.Invoke(GP, new object[] { });
            var rows = count;

            //获取基因池值
            List<decimal> V_L = new List<decimal>();
            for (int i = 0; i < rows; i++)
            {
                // Value is read as an indexed property, and each result is expected to be a
                // decimal.
                decimal result = (decimal)GetValueFunction.Invoke(GP, new object[] { i });
                V_L.Add(result);
            }

            // Clamps the index to 0..count, so inserting at count appends. With 3 values, In = 5
            // becomes 3 and adds 0.5 at the end, while In = -2 becomes 0 and adds it at the front.
            In_I = Math.Max(0, Math.Min(count, In_I));
            V_L.Insert(In_I, 0.5M);

            if (On == true)
            {
                // The count is set before any values are written, so that every index up to the
                // new length is valid when the loop writes it.
                SetCountFunction.Invoke(GP, new object[] { V_L.Count });
                for (int i = 0; i < V_L.Count; i++)
                {
                    SetValueFunction.Invoke(GP, new object[] { i, V_L[i] });

                }
            }

            // V always shows the list with the insertion, even when ON is false and the source is
            // left as it was.
            DA.SetDataList(0, V_L);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("6b630052-bbce-470f-8588-7562b5297fd9");

        public object GalapagosComponents { get; private set; }
        public object Component { get; private set; }
    }
}
