/*
 * Rebuilds a data tree's branch paths so the tree can be merged cleanly. Path elements that
 * overlap between branches are collapsed first: only leading ones when M is false, or all of them
 * when M is true. A 0 is then prepended to every remaining path. The items themselves are
 * unchanged; only their paths move.
 */
using System;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;

namespace RENRITIA.DMComponent
{
    public class UtiDataTreePathCleanGhc : GH_Component
    {
        public UtiDataTreePathCleanGhc() : base("树形结构清理", "PC", "Remove {0} element in path if it exists, and then add {0} element in front of each path.", "RENRITIA", "实用工具") { }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("数据", "D", "DataTree", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("模式", "M", "True = Full clean", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("数据", "D", "DataTree", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> data_Gt = new GH_Structure<IGH_Goo>();
            bool full_b = false;

            if (!DA.GetDataTree(0, out data_Gt)) return;
            if (!DA.GetData(1, ref full_b)) return;


            // The two flags are exclusive, so exactly one simplification mode runs: leading
            // overlaps for the default false, all overlaps for true.
            if (!full_b) data_Gt.Simplify(GH_SimplificationMode.CollapseLeadingOverlaps);
            if (full_b)  data_Gt.Simplify(GH_SimplificationMode.CollapseAllOverlaps);


            // Each path is rewritten with one element added in front. A path {3;1} becomes
            // {0;3;1}, so every branch ends up under a common leading 0.
            for (int i = 0; i < data_Gt.PathCount; i++)
            {
                GH_Path p = data_Gt.get_Path(i);
                GH_Path new_p = p.PrependElement(0);
                data_Gt.ReplacePath(p, new_p);
            }


            // The same structure that was read is edited in place and then sent out as the result.
            DA.SetDataTree(0, data_Gt);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("d364a538-8b65-4e09-8662-7b1962d5236a");
    }
}
