/*
 * Copies DM_Cup values into the persistent data of DM_Cup param objects wired to the first input,
 * so the values are kept in those params rather than read from upstream. A context-menu item can
 * place a DM_Cup param and a button and wire them to inputs that have no source. When the boolean
 * input is true, each source of input 0 that is a DM_Cup param has its persistent data replaced by
 * the cups from the tree input, keeping their branch paths. A later solution is then scheduled to
 * refresh those params. The component has no outputs.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class CupInternaliseGhc : GH_Component
    {
        public CupInternaliseGhc() : base("DM杯子嵌入", "CupInt",
            "Internalise a DM_Cup into a 'DM_Cup' param component.", "RENRITIA", "杯子")
        { }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem expandItem = new ToolStripMenuItem();
            expandItem.Text = "自动展开电池";
            // Each helper object is added only if its input has no source, so clicking the item
            // again does not duplicate it. The pivot offsets place the helpers to the left of the
            // input grips.
            expandItem.Click += (object o, EventArgs e) => {
                GH_Document gh = OnPingDocument();
                if (gh != null)
                {
                    if (Params.Input[0].SourceCount == 0) {
                        IGH_Param s = Params.Input[0];
                        DM_CupParam cupParamBattery = new DM_CupParam(); 
                        cupParamBattery.Name = s.Name;
                        cupParamBattery.NickName = s.Name;
                        cupParamBattery.CreateAttributes();
                        cupParamBattery.Attributes.Pivot = new System.Drawing.PointF(
                            s.Attributes.Pivot.X - 80, s.Attributes.Pivot.Y);
                        gh.AddObject(cupParamBattery, false, int.MaxValue);
                        s.AddSource(cupParamBattery); }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param s = Params.Input[2];
                        GH_ButtonObject myButton = new GH_ButtonObject(); myButton.CreateAttributes();
                        myButton.Name = s.Name; myButton.NickName = s.Name;
                        myButton.Attributes.Pivot = new System.Drawing.PointF(
                            s.Attributes.Pivot.X - 145, s.Attributes.Pivot.Y - 11);
                        gh.AddObject(myButton, false, int.MaxValue);
                        s.AddSource(myButton);
                    }
                    // Re-solves so that the new wiring takes effect.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(expandItem);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The data on this input is not what matters; its sources are the params whose
            // persistent data gets overwritten.
            pManager.AddGenericParameter("DM杯子电池", "C", "Connect to 'DM_Cup' param component where" +
                " data to restore", GH_ParamAccess.list);
            pManager.AddGenericParameter("DM杯子", "DM_C", "Input DM_Cup which to be internalised",
                GH_ParamAccess.tree);
            pManager.AddBooleanParameter("嵌入", "I", "Use 'Button' component.", GH_ParamAccess.item, false);
            pManager[0].Optional = true; pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) { }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region  // Input
            List<DM_Cup> cups = new List<DM_Cup>();
            GH_Structure<IGH_Goo> cupTree = new GH_Structure<IGH_Goo>();
            bool switchInt = false;

            DA.GetDataList(0, cups);
            DA.GetDataTree(1, out cupTree);
            // Only the boolean is required; the cups and the tree may be absent.
            if (!DA.GetData(2, ref switchInt)) return;
            #endregion

            #region  // Transform
            if(switchInt)
            {
                IGH_Param inputParam = Params.Input[0];
                IList<IGH_Param> sourceParams = inputParam.Sources;
                List<DM_CupParam> cupParams = new List<DM_CupParam>();
                foreach (IGH_Param s in sourceParams)
                {
                    // The top-level owner is checked, so a source that is an output of some other
                    // component does not count. Only standalone DM_Cup params are written to, and
                    // every other source raises a warning.
                    IGH_DocumentObject sourceComponet = s.Attributes.GetTopLevel.DocObject;
                    bool isReset = true;
                    DM_CupParam cupParamBat = sourceComponet as DM_CupParam;
                    if (cupParamBat == null) isReset = false;
                    if (isReset) { cupParams.Add(cupParamBat); }
                    if (!isReset) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                            "The input 'Component' MUST be 'DM_Cup' param component."); }   
                }

                foreach (DM_CupParam dmcp in cupParams)
                {
                    // Old persistent data is cleared first, so internalising again replaces the
                    // stored cups instead of adding to them.
                    dmcp.PersistentData.ClearData();
                    for (int i = 0; i < cupTree.Branches.Count; i++) {
                        // Every cup keeps the path of its branch. The cast to DM_Cup throws if a
                        // branch holds any other goo type.
                        foreach (DM_Cup dmc in cupTree.Branches[i]) {
                            dmcp.PersistentData.Append(dmc, cupTree.Paths[i]); } }
                    GH_Document doc = OnPingDocument();
                    // The refresh runs in a solution scheduled 1 ms later, outside the current
                    // one. If there is no document, the param is not refreshed.
                    if (doc != null) doc.ScheduleSolution(1, d =>
                    {
                        dmcp.ExpireSolution(false);
                        // The param is expired before its volatile data is cleared, so it re-collects
                        // from the new persistent data in the scheduled solution.
                        dmcp.VolatileData.ClearData();
                    });
                }
            }
            #endregion
        }
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid
        { get { return new Guid("1E3B1C5A-B6EF-4E9F-A579-BDFCDCA08C23"); } }
    }
}
