/*
 * Splits a list into index ranges, using a list of proportions between 0 and 1. The proportions
 * are bracketed by 0 and 1 and handed to DM_Interpolation. That class maps them onto positions
 * across the list's length. The positions are rounded to integers, and each consecutive pair
 * becomes one branch of the output tree. The tree holds indices into the list, not the items
 * themselves.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper;

namespace RENRITIA.DMComponent
{
    public class UtiListSplitGhc : GH_Component
    {
        public UtiListSplitGhc() : base("拆分列表", "LS", "Split a list by proportion", "RENRITIA", "实用工具")
        { }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("列表", "L", "List", GH_ParamAccess.list);
            pManager.AddNumberParameter("拆分表", "T", "Ts", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("序号", "I", "Index tree", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<object> list_L = new List<object>();
            List<double> mapList_L = new List<double>();

            //接收数据,数据接收不需要复制引用类，引用类在过程中是直接修改的，所以不用复制。
            if (!DA.GetDataList(0, list_L)) return;
            if (!DA.GetDataList(1, mapList_L)) return;

            // Adding 0 at the front and 1 at the end makes the first range start at the list's
            // start and the last range end at its end. With T = [0.5], the map list becomes [0,
            // 0.5, 1].
            mapList_L.Insert(0, 0);
            mapList_L.Add(1);

            List<int> indicator_I = new List<int>();

            //使用插值来获取序列在新列表中的最终值
            List<double> indicator_D = new DM_Interpolation(0, list_L.Count, mapList_L.Count, mapList_L.ToArray()).Indicator();
            for (int i = 0; i < indicator_D.Count; i++)
            {
                // Math.Round uses banker's rounding, so a position of exactly 2.5 rounds to 2.
                int inti = Convert.ToInt32(Math.Round(indicator_D[i]));
                indicator_I.Add(inti);
            }
            DataTree<int> result_T;
            //生成Tree
            result_T = new DataTree<int>();
            // n boundaries give n-1 branches. If the rounded boundaries are [0, 2, 5], branch {0}
            // holds 0 and 1, and branch {1} holds 2, 3 and 4. Each range includes its start and
            // excludes its end.
            for (int i = 0; i < indicator_I.Count - 1; i++)
            {
                List<int> cells_I = new List<int>();

                // When a boundary is not larger than the one before it, this loop adds no indices.
                for (int j = indicator_I[i]; j < indicator_I[i + 1]; j++)
                {
                    cells_I.Add(j);
                }
                result_T.AddRange(cells_I, new GH_Path(i));
            }

            //输出结果树
            DA.SetDataTree(0, result_T);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("C6529872-5325-4A02-8867-7A9D5EA50D64");
    }
}
