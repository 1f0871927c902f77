/*
 * Collects DM_Cup values across solutions each time the record input is true, keeping at most Max
 * of the newest. Other buttons drop the last entry or clear everything. The list and a counter are
 * instance fields, so they last between solutions of the same component and are output on every
 * solve that gets a cup. A context-menu item wires a panel preset to the current Max value, plus
 * three buttons, to inputs that have no source.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;

namespace RENRITIA.DMComponent
{
    public class CupRecorderGhc : GH_Component
    {
        /// <summary>
        /// Recorded cups, oldest first. The list only grows on a solve where R is true.
        /// </summary>
        List<DM_Cup> myList = new List<DM_Cup>();
        /// <summary>
        /// Tracks myList.Count. Every change to the list changes it by the same amount, including
        /// the trim to Max and the clear.
        /// </summary>
        int count = 0;
        public CupRecorderGhc() : base("DM杯子记录", "CupRecorder",
            "Record a DM_Cup", "RENRITIA", "杯子")
        { }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem expandItem = new System.Windows.Forms.ToolStripMenuItem();
            expandItem.Text = "自动展开电池";
            expandItem.Click += (object o, EventArgs e) => {
                GH_Document gh = OnPingDocument();
                if (gh != null)
                {
                    if (Params.Input[1].SourceCount == 0) {
                        IGH_Param n = Params.Input[1];
                        GH_Panel gH_Panel = new GH_Panel(); gH_Panel.CreateAttributes();
                        gH_Panel.Name = n.Name; gH_Panel.NickName = n.Name;
                        gH_Panel.Properties.DrawPaths = false;
                        // The panel text is the first persistent value of the Max param, 20 by
                        // default. This cast and index need input 1 to be an integer persistent
                        // param holding a value.
                        GH_PersistentParam<GH_Integer> m = n as GH_PersistentParam<GH_Integer>;
                        gH_Panel.SetUserText(m.PersistentData.Branches[0][0].Value.ToString());
                        gH_Panel.Attributes.Pivot = new System.Drawing.PointF(
                            n.Attributes.Pivot.X - 110, n.Attributes.Pivot.Y - 19);
                        gH_Panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        gh.AddObject(gH_Panel, false, int.MaxValue);
                        n.AddSource(gH_Panel);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param n = Params.Input[2];
                        GH_ButtonObject myButton = new GH_ButtonObject(); myButton.CreateAttributes();
                        myButton.Name = n.Name; myButton.NickName = n.Name;
                        myButton.Attributes.Pivot = new System.Drawing.PointF(
                            n.Attributes.Pivot.X - 140, n.Attributes.Pivot.Y - 11);
                        gh.AddObject(myButton, false, int.MaxValue);
                        n.AddSource(myButton);
                    }
                    // The Re and C inputs get buttons placed the same way as R.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param n = Params.Input[3];
                        GH_ButtonObject myButton = new GH_ButtonObject(); myButton.CreateAttributes();
                        myButton.Name = n.Name; myButton.NickName = n.Name;
                        myButton.Attributes.Pivot = new System.Drawing.PointF(
                            n.Attributes.Pivot.X - 140, n.Attributes.Pivot.Y - 11);
                        gh.AddObject(myButton, false, int.MaxValue);
                        n.AddSource(myButton);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param n = Params.Input[4];
                        GH_ButtonObject myButton = new GH_ButtonObject(); myButton.CreateAttributes();
                        myButton.Name = n.Name; myButton.NickName = n.Name;
                        myButton.Attributes.Pivot = new System.Drawing.PointF(
                            n.Attributes.Pivot.X - 140, n.Attributes.Pivot.Y - 11);
                        gh.AddObject(myButton, false, int.MaxValue);
                        n.AddSource(myButton);
                    }
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(expandItem);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("DM杯子", "DM_C", "DM_Cup", GH_ParamAccess.item);
            pManager.AddIntegerParameter("最大数量", "Max", "Maximum number of recording",
                GH_ParamAccess.item, 20);
            pManager.AddBooleanParameter("记录", "R", "Press button to record", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("移除", "Re", "Press button to remove last one", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("清空", "C", "Press button to clean list", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DM杯子", "DM_C", "List of DM_Cup", GH_ParamAccess.list);
            pManager.AddNumberParameter("数量", "N", "Counting record times", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region  // Input
            DM_Cup cup = new DM_Cup();
            // This value is replaced by the Max input, whose default is 20.
            int maxRecord = 50;
            bool run = false;
            bool remove = false;
            bool clear = false;
            #region  // check
            // With no cup on the input, the solve returns before setting outputs, so the stored
            // list is not emitted on that solve.
            if (!DA.GetData(0, ref cup)) return;
            if (!DA.GetData(1, ref maxRecord)) return;
            // Max of 0 or less is rejected; 1 is accepted.
            if (maxRecord < 1) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "The input MaxRecord should be larger than 1."); return; }
            if (!DA.GetData(2, ref run)) return;
            if (!DA.GetData(3, ref remove)) return;
            if (!DA.GetData(4, ref clear)) return;
            #endregion
            // Adding beyond Max drops the oldest entries and pins count to Max. For example, with
            // Max 20, a 21st record removes item 0 and leaves 20.
            if (run) { myList.Add(cup); count++; if (count > maxRecord) { myList.RemoveRange(0, myList.Count - maxRecord); count = maxRecord; } }
            // Remove runs after record in the same solve, so pressing both adds a cup and then
            // drops that same cup. On an empty list, remove does nothing and count is left
            // unchanged.
            if (myList.Count > 0 & remove) { myList.RemoveAt(myList.Count - 1); count--; }
            // Clear runs last and so overrides both record and remove. A new list is assigned
            // rather than emptying the old one.
            if (clear) { myList = new List<DM_Cup>(); count = 0; }
            #endregion

            #region  // Output
            DA.SetDataList(0, myList);
            DA.SetData(1, count);
            #endregion
        }
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid
        { get { return new Guid("DA7D86D9-73C7-4F6D-8EBB-53944BA49B18"); } }
    }
}
