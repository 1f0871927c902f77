/*
 * Opens a folder in Windows Explorer when a boolean input turns True, using either a given path or
 * the folder of the saved Grasshopper document. A context menu item can wire a new button object
 * into the open input, so the component can be triggered by a click. SolveInstance resolves the
 * path first. It then starts explorer.exe only if the folder exists; otherwise it shows a message
 * box and raises a runtime error.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;

namespace RENRITIA.DMComponent
{
    public class IOOpenFolderGhc : GH_Component
    {
        public IOOpenFolderGhc()
          : base("打开文件夹", "Open", "Open current folder in explorer", "RENRITIA", "读写")
        { }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem itemFacet = new ToolStripMenuItem();
            itemFacet.Text = "自动添加按钮";
            // The handler only acts when the component sits in a document and input 1 has no
            // source, so repeated clicks do not stack buttons.
            itemFacet.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[1];
                        GH_ButtonObject panel = new GH_ButtonObject();
                        panel.CreateAttributes();
                        // The button is placed 140 units left and 11 units up from the input's
                        // pivot so it sits beside the socket. Adding it with index int.MaxValue
                        // appends it at the end of the document's object list, and
                        // ExpireSolution(true) re-solves with the new wire.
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
            pManager.AddTextParameter("路径*", "P*", "如果为空，则打开当前文件夹。 If leave it empty, file will be saved in the same folder of this .gh file.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("打开", "O", "Button to open Explorer", GH_ParamAccess.item, false);

            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string path = null;
            Boolean open = false;

            DA.GetData(0, ref path);
            // Without an open value the solution stops; the path may stay null, which selects the
            // document-folder fallback below.
            if (!DA.GetData(1, ref open)) return;

            if (open)
            {
                // Generate Path
                var doc = OnPingDocument();
                if (path == null)
                {
                    // Path is not given
                    if (!doc.IsFilePathDefined)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Set the input Path, or save current .gh file as exporting path.");
                        return;
                    }

                    // File has been saved
                    path = Path.GetDirectoryName(doc.FilePath);
                }


                // open folder
                if (Directory.Exists(path))
                {
                    // The path is wrapped in quotes so that a folder such as C:\My Files reaches
                    // Explorer as one argument rather than two.
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo()
                    {
                        Arguments = "\"" + path + "\"",
                        FileName = "explorer.exe"
                    };
                    System.Diagnostics.Process.Start(startInfo);
                }

                // Folder doesnt exist
                if (!Directory.Exists(path))
                {
                    // The modal message box makes a missing folder obvious to the user, and the
                    // runtime error also marks the component itself.
                    MessageBox.Show("Folder does NOT exist!");
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Folder does NOT exist!");
                    return;
                }
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.IOOpenFolderIcon;

        public override Guid ComponentGuid => new Guid("21507E31-C368-4ED4-95D9-5AA05055C5BE");
    }
}
