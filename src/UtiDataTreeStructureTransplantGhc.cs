/*
 * A Grasshopper component that rebuilds data into the branch layout of an integer index tree. All
 * data items are flattened into one list. Each integer in the index tree picks the item at that
 * position, and the item is appended under the index's own branch path. For example, data [a, b,
 * c] with index {0;0}=[2, 0] and {0;1}=[1] gives {0;0}=[c, a] and {0;1}=[b].
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class UtiDataTreeStructureTransplantGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the UtiDataTreeStructureTransplantGhc class.
        /// </summary>
        public UtiDataTreeStructureTransplantGhc()
          : base("树型结构移植", "ST",
              "Data get tansplanted a structure from a data tree index",
              "RENRITIA", "实用工具")
        { }

        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("数据", "D", "DataTree", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("索引", "I", "Index in cluster", GH_ParamAccess.tree);
            // Flatten mapping merges every incoming data branch into a single branch before
            // solving, which is why the lookup below reads only Branches[0].
            pManager[0].DataMapping = GH_DataMapping.Flatten;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("数据", "D", "DataTree", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> tree = new GH_Structure<IGH_Goo>();
            GH_Structure<GH_Integer> index = new GH_Structure<GH_Integer>();

            //1.Input data   
            if (!DA.GetDataTree(0, out tree)) return;
            if (!DA.GetDataTree(1, out index)) return;



            GH_Structure<IGH_Goo> totransplant = new GH_Structure<IGH_Goo>();
            for (int i = 0; i < index.PathCount; i++)
            {
                for (int j = 0; j < index.Branches[i].Count; j++)
                {
                    int ind = index.Branches[i][j].Value;
                    GH_Path path = index.Paths[i];
                    // The output path comes from the index tree, not the data tree, and a repeated
                    // index appends the same item more than once.
                    totransplant.Append(tree.Branches[0][ind], path);
                }
            }


            //5.Output       
            DA.SetDataTree(0, totransplant);

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {

                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("2F22F435-8C72-49A4-AE11-1ADE0DB9E2E2"); }
        }

    }
}
