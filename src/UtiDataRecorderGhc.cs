/*
 * Accumulates snapshots of a data tree across solutions and outputs the accumulated tree with a
 * record count. The tree and the count live in fields, so they persist between solves until the
 * clean input is true or the component is recreated. Each solve takes one action in priority
 * order: clean resets the store and sets no outputs, remove drops the last item of every branch,
 * and record merges the current input into the store and trims it to the maximum. A context-menu
 * item wires a panel for the maximum and buttons for the three flags.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using System.Windows.Forms;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public class UtiDataRecorderGhc : GH_Component
    {
        /// <summary>
        /// Holds all recorded items; MergeStructure appends each record to the branch with the
        /// matching path and creates new branches for new paths.
        /// </summary>
        GH_Structure<IGH_Goo> myTree = new GH_Structure<IGH_Goo>();

        /// <summary>
        /// Number of records currently held, kept apart from the tree and changed only by record,
        /// remove and clean.
        /// </summary>
        int count = 0;
        /// <summary>
        /// Initializes a new instance of the UtiDataRecorder class.
        /// </summary>
        public UtiDataRecorderGhc()
          : base("数据记录", "DataRecord",
              "Record data",
              "RENRITIA", "实用工具")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        /// <summary>
        /// For each of inputs 1 to 4 with no wire, adds a panel showing the maximum or a button,
        /// places it left of the input and connects it, then recomputes.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem btnA = new ToolStripMenuItem();
            btnA.Text = "自动展开电池";
            btnA.Click += delegate
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // 0
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param paramA = Params.Input[1];
                        Grasshopper.Kernel.Special.GH_Panel panel = new Grasshopper.Kernel.Special.GH_Panel();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new PointF(paramA.Attributes.Pivot.X - 110f, paramA.Attributes.Pivot.Y - 19);
                        // Sizes the panel to 60 by 20 with paths hidden, enough for a single
                        // number.
                        panel.Attributes.Bounds = new RectangleF(0f, 0f, 60f, 20f);
                        panel.Name = paramA.Name;
                        panel.NickName = paramA.Name;
                        panel.Properties.DrawPaths = false;
                        var par = paramA as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                        // Seeds the panel text with the input's persistent integer, the default 20
                        // unless changed.
                        panel.SetUserText(par.PersistentData.Branches[0][0].Value.ToString());
                        // 加入画布
                        doc.AddObject(panel, false, Int32.MaxValue);
                        // 连结电池
                        paramA.AddSource(panel);
                    }
                    // 1
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param paramB = Params.Input[2];
                        // A button outputs true while pressed and false on release, so each press
                        // gives one solve with the flag set.
                        Grasshopper.Kernel.Special.GH_ButtonObject button = new Grasshopper.Kernel.Special.GH_ButtonObject();
                        button.CreateAttributes();
                        button.Attributes.Pivot = new PointF(paramB.Attributes.Pivot.X - 140, paramB.Attributes.Pivot.Y - 11);
                        button.Name = paramB.Name;
                        button.NickName = paramB.Name;
                        // 加入画布
                        doc.AddObject(button, false, Int32.MaxValue);
                        // 连结电池
                        paramB.AddSource(button);
                    }
                    // 2
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param paramC = Params.Input[3];
                        Grasshopper.Kernel.Special.GH_ButtonObject button = new Grasshopper.Kernel.Special.GH_ButtonObject();
                        button.CreateAttributes();
                        button.Attributes.Pivot = new PointF(paramC.Attributes.Pivot.X - 140, paramC.Attributes.Pivot.Y - 11);
                        button.Name = paramC.Name;
                        button.NickName = paramC.Name;
                        // 加入画布
                        doc.AddObject(button, false, Int32.MaxValue);
                        // 连结电池
                        paramC.AddSource(button);
                    }
                    // 3
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param paramC = Params.Input[4];
                        Grasshopper.Kernel.Special.GH_ButtonObject button = new Grasshopper.Kernel.Special.GH_ButtonObject();
                        button.CreateAttributes();
                        button.Attributes.Pivot = new PointF(paramC.Attributes.Pivot.X - 140, paramC.Attributes.Pivot.Y - 11);
                        button.Name = paramC.Name;
                        button.NickName = paramC.Name;
                        doc.AddObject(button, false, Int32.MaxValue);
                        paramC.AddSource(button);
                    }
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(btnA);
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("数据", "D", "Data", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("最大数量", "Max", "Maximum number of recording", GH_ParamAccess.item, 20);
            pManager.AddBooleanParameter("记录", "R", "Press button to record", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("移除", "Re", "Press button to remove last one", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("清空", "C", "Press button to clean list", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("数据", "D", "Data", GH_ParamAccess.tree);
            pManager.AddNumberParameter("次数", "C", "Counting record times", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> data = new GH_Structure<IGH_Goo>();
            int max = 50;
            bool record = false;
            bool remove = false;
            bool clean = false;

            if (!DA.GetDataTree(0, out data)) { return; }
            if (!DA.GetData(1, ref max)) { return; }
            // A maximum of zero or below is rejected before any flag is read, so nothing is
            // recorded, removed or cleared on that solve.
            if (max < 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input MaxRecord should be larger than 1.");
                return;
            }
            if (!DA.GetData(2, ref record)) { return; }
            if (!DA.GetData(3, ref remove)) { return; }
            if (!DA.GetData(4, ref clean)) { return; }

            // Recording is skipped when clean or remove is also true, so a simultaneous press only
            // removes or clears.
            if (record && !clean && !remove)
            {
                myTree.MergeStructure(data);
                count++;
                // Trims the records past max from the front of every branch, so with max 20 the
                // 21st record leaves items 2 to 21. This assumes each record adds one item per branch.
                if (count > max)
                {
                    for (int i = 0; i < myTree.Branches.Count; i++)
                    {
                        // Math.Min keeps RemoveRange within a branch shorter than count - max,
                        // such as one created by a later record under a new path.
                        myTree.Branches[i].RemoveRange(0, Math.Min(count - max, myTree.Branches[i].Count));
                    }
                    count = max;
                }
            }

            if (remove)
            {
                // Needs at least one branch and one record; with clean also true the removal is
                // skipped, since the store is reset below anyway.
                if (myTree.Branches.Count > 0 && count > 0 && !clean)
                {
                    for (int i = 0; i < myTree.Branches.Count; i++)
                    {
                        // Empty branches are skipped rather than indexed, so branches of uneven
                        // length each lose only their own last item.
                        if (myTree.Branches[i].Count > 0)
                            myTree.Branches[i].RemoveAt(myTree.Branches[i].Count - 1);
                    }
                    // For example three records and one remove leave count 2, with each non-empty
                    // branch one item shorter.
                    count--;
                }
            }

            // After clean no output is set, so this solve emits empty outputs; the next solve
            // outputs the emptied store with count 0.
            if (!clean)
            {
                DA.SetDataTree(0, myTree);
                DA.SetData(1, count);
            }
            else
            {
                // Replaces the store with a new empty tree and resets the count, so the next
                // record starts again from one.
                myTree = new GH_Structure<IGH_Goo>();
                count = 0;
            }
        }
        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid
        {
            get { return new Guid("0A0E7ACA-AD01-4F15-B991-CF1231E9E536"); }
        }
    }
}
