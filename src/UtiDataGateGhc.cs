/*
 * Passes one item from input D to output D only while input P is true; when P is false or missing,
 * the component returns early and output D stays empty. A context-menu entry also adds a Boolean
 * Toggle to the canvas and wires it into P. The toggle starts from P's stored value, so clicking
 * the entry does not change what currently passes. SolveInstance reads only the two inputs on each
 * run and keeps no state between runs.
 */
using System;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Kernel.Special;
using System.Windows.Forms;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public class UtiDataGateGhc : GH_Component
    {
        public UtiDataGateGhc() : base("数据门", "DG", "Data gate", "RENRITIA", "实用工具") { }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem 展开电池 = new ToolStripMenuItem();
            展开电池.Text = "自动展开电池";
            // The handler is created each time the menu opens, but it does its work only on click.
            // It does nothing unless P has no wires, so a second click never stacks a second
            // toggle on P.
            展开电池.Click += (object o, EventArgs e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param pulselt = Params.Input[1];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        // The toggle goes 140 units left of P's pivot and 11 up, so it lands just
                        // beside the input grip.
                        toggle.Attributes.Pivot = new PointF(pulselt.Attributes.Pivot.X - 140, pulselt.Attributes.Pivot.Y - 11);
                        toggle.Name = pulselt.Name;
                        toggle.NickName = pulselt.Name;

                        GH_PersistentParam<GH_Boolean> paramb = pulselt as GH_PersistentParam<GH_Boolean>;
                        // P was registered with a default of false, so its persistent data holds a
                        // value at branch 0, item 0, and the new toggle starts from that value.
                        toggle.Value = paramb.PersistentData.Branches[0][0].Value;
                        // The toggle must be in the document before it becomes P's source, and the
                        // solution is then expired so the gate re-runs with the wired value.
                        doc.AddObject(toggle, false, int.MaxValue);
                        pulselt.AddSource(toggle);
                        ExpireSolution(true);
                    }
                }

            };
            menu.Items.Add(展开电池);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("数据", "D", "Data", GH_ParamAccess.item);
            pManager.AddBooleanParameter("通过", "P", "True = Pass", GH_ParamAccess.item, false);
            // Turns off viewport preview for whatever flows into D.
            pManager[0].Hidden = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("数据", "D", "Data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper data_G = new GH_ObjectWrapper();
            bool pass_b = false;

            if (!DA.GetData(0, ref data_G)) return;
            if (!DA.GetData(1, ref pass_b)) return;

            GH_ObjectWrapper outPut_G = null;

            // Returning without SetData leaves output D empty, so nothing downstream gets the
            // item.
            if (!pass_b) return;
            else
            {
                outPut_G = data_G;
                DA.SetData(0, outPut_G);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("64d5cb14-f1d8-4b31-8777-db3887cc4336");
    }
}
