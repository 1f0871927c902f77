/*
 * Copies a goblet tree into the stored data of DM_GobletParam objects wired into the first input,
 * so the tree stays in the document without its upstream source. When the internalise flag is
 * true, SolveInstance collects each source of input 0 whose top-level object is a DM_GobletParam.
 * It replaces that param's persistent data with the items of input 1 under the same paths. It then
 * schedules a follow-up solution that expires each target so it outputs the new data. The
 * component has no outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
    public class GobletInternaliseGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GobletInternalise class.
        /// </summary>
        public GobletInternaliseGhc()
          : base("DM高脚杯嵌入", "GobletInt",
              "Internalise a DM_Goblet into a 'DM_Goblet' param component.",
              "RENRITIA", "杯子")
        {
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("DM高脚杯电池", "C", "Connect to 'DM_Goblet' param component where data to restore", GH_ParamAccess.list);
            pManager.AddGenericParameter("DM高脚杯", "DM_G", "Input DM_Gobl which to be internalised", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("嵌入", "I", "Use 'Button' component.", GH_ParamAccess.item, false);
            // Both data inputs are optional, so an empty input does not stop the solve; with input
            // 1 empty, a true flag clears the persistent data of every target.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<DM_Goblet> param = new List<DM_Goblet>();
            GH_Structure<IGH_Goo> gobl = new GH_Structure<IGH_Goo>();
            bool I = false;
            DA.GetDataList(0, param);
            DA.GetDataTree(1, out gobl);

            if (!DA.GetData(2, ref I)) { return; }
            if (I)
            {
                IGH_Param comp = this.Params.Input[0];
                var compSource = comp.Sources;
                List<DM_GobletParam> sources = new List<DM_GobletParam>();
                // A wire from a component's output resolves to that component as its top-level
                // object, fails the type test and reports an error, while the remaining sources
                // are still processed.
                foreach (var source in compSource)
                {
                    // Check for 'DM_GobletParam'
                    var value = source.Attributes.GetTopLevel.DocObject;
                    bool typeMatch = true;
                    DM_GobletParam number = value as DM_GobletParam;
                    if (number == null) { typeMatch = false; }
                    if (typeMatch)
                    {
                        sources.Add(number);
                    }
                    else
                    {
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input 'Component' MUST be 'DM_Goblet' param component.");
                    }
                }
                foreach (var item in sources)
                {
                    // 清空原有源数据
                    item.PersistentData.ClearData();
                    // 添加新数据
                    for (int i = 0; i < gobl.Branches.Count; i++)
                    {
                        // Each item of the branch is cast to DM_Goblet, so input 1 is expected to
                        // carry only DM_Goblet values.
                        foreach (DM_Goblet n in gobl.Branches[i])
                        {
                            item.PersistentData.Append(n, gobl.Paths[i]);
                        }
                    }
                    GH_Document doc = OnPingDocument();
                    if (doc != null)
                    {
                        // The expiry runs one millisecond later, before the next solution, rather
                        // than inside this solve; clearing the volatile data after expiring makes
                        // the param rebuild it from the new persistent data.
                        doc.ScheduleSolution(1, d =>
                        {
                            item.ExpireSolution(false);
                            item.VolatileData.ClearData();
                        });
                    }
                }
            }
        }
        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid
        {
            get { return new Guid("9E8BCB89-1113-4DC8-8E37-923827E3AF2E"); }
        }
    }
}
