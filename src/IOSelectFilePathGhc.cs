/*
 * Lets the user pick a file through a Windows open-file dialog and outputs its full path. The
 * chosen path lives in the filePath field, so it survives between solutions and is output again
 * each time the component solves without a successful pick. A context menu item can wire a new
 * button object into the single input, so the dialog opens on a click.
 */
using System;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class IOSelectFilePathGhc : GH_Component
    {
        public IOSelectFilePathGhc()
          : base("选择文件", "SF", "Select a file, return file path", "RENRITIA", "读写")
        { }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        /// <summary>
        /// Starts as an empty string, which is what the output carries until a file has been
        /// chosen; a cancelled dialog leaves the previous value untouched.
        /// </summary>
        private string filePath = string.Empty;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem itemFacet = new ToolStripMenuItem();
            itemFacet.Text = "自动添加按钮";
            itemFacet.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[0];
                        Grasshopper.Kernel.Special.GH_ButtonObject panel = new Grasshopper.Kernel.Special.GH_ButtonObject();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                        ExpireSolution(true);
                    }
                }
            };
            menu.Items.Add(itemFacet);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("打开", "O", "Button to open file dialog", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("文件名", "N", "Fullname", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Boolean open = false;
            DA.GetData<Boolean>(0, ref open);
            if (open)
            {
                using (OpenFileDialog fileDialog = new OpenFileDialog())
                {
                    // RestoreDirectory makes the dialog put the process's current directory back
                    // after it closes.
                    fileDialog.RestoreDirectory = true;
                    if (fileDialog.ShowDialog() == DialogResult.OK)
                    {
                        filePath = fileDialog.FileName;
                        // Returning here skips SetData, so the output is not set on the solution
                        // where a file is picked. The stored path is output on the next solution
                        // that does not pick a file.
                        return;
                    }
                }
            }
            DA.SetData(0, filePath);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("6BB00E3C-4785-491B-975B-3855D19106BA");
    }
}
