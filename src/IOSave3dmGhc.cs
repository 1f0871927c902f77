/*
 * Grasshopper component that writes the active Rhino document to a .3dm file by scripting Rhino's
 * SaveAs command. SolveInstance builds a target path from the optional folder and name inputs.
 * When those are missing it falls back to the folder and name of the saved .gh file. It acts only
 * while the Save input is true. A context-menu entry can wire a boolean toggle into the Save
 * input. The trigger number is never read, but changing it reruns the solve, which saves again
 * while Save stays true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Rhino;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using RENRITIA.Properties;

namespace RENRITIA.DMComponent
{
    public class IOSave3dmGhc : GH_Component
    {
        public IOSave3dmGhc() : base("保存3dm", "Save3dm", "Save .3dm", "RENRITIA", "读写")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem toggle_helper_invundo = new ToolStripMenuItem();
            toggle_helper_invundo.Text = "自动展开电池";
            // The handler runs when the user clicks the menu item, not while the menu is being
            // built.
            toggle_helper_invundo.Click += delegate (object o, EventArgs e)
            {
                var doc = OnPingDocument();
                if (doc is object)
                {
                    // Only an unwired Save input gets a toggle; if a source is already attached,
                    // the click does nothing.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var cp = Params.Input[2];

                        var tgl = new GH_BooleanToggle();
                        tgl.CreateAttributes();
                        // Places the toggle 140 units left of and 11 units above the Save input's
                        // pivot, so it sits next to that input.
                        tgl.Attributes.Pivot = new PointF(cp.Attributes.Pivot.X - 140f, cp.Attributes.Pivot.Y - 11f);
                        tgl.NickName = tgl.Name = cp.Name;
                        var p = cp as GH_PersistentParam<GH_Boolean>;
                        // The toggle starts with the Save input's stored value, taken from the
                        // first item of the first branch, so wiring it in keeps the current state.
                        tgl.Value = p.PersistentData.Branches[0][0].Value;

                        doc.AddObject(tgl, false);

                        cp.AddSource(tgl);
                        // Recomputes at once so the newly wired toggle's value drives this solve.
                        ExpireSolution(true);
                    }
                }
            };
            menu.Items.Add(toggle_helper_invundo);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("文件夹*", "F*", "If leave it empty, file will be saved in the same folder of this .gh file.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件名*", "N*", "If leave it empty, file's name is auto generated.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("保存", "S", "Start save", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("触发", "T", "接入数字，当数字改变触发保存（只有保存=true时有效）。Use a changing number to trigger save action, other inputs alse can trigger.", GH_ParamAccess.item, 0.0);
            // Folder and name may stay unwired; their GetData calls then leave path and filename
            // null, which selects the fallbacks below.
            pManager[0].Optional = pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("路径", "P", "Saved file.", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string path = default, filename = default;
            bool isSave = default;
            DA.GetData(0, ref path);
            DA.GetData(1, ref filename);
            // Save is the only required input; without it nothing happens.
            if (!DA.GetData(2, ref isSave)) { return; }

            if (!isSave) { return; }

            // The command script acts on the active document, so without one there is nothing to
            // save.
            var _doc = RhinoDoc.ActiveDoc;
            if (_doc is null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The .3dm file is not exist.");
                return;
            }

            // 拿到.gh的路径或者用户输入的路径
            String exportPath = null;

            GH_Document ghDoc = OnPingDocument();
            if (path is null)
            {
                // An unsaved .gh file has no folder to fall back on, so the user must give one.
                if (!ghDoc.IsFilePathDefined)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Set the input Path, or save current .gh file as exporting path.");
                    return;
                }
                else
                {
                    var folder = System.IO.Path.GetDirectoryName(ghDoc.FilePath);
                    var name = System.IO.Path.GetFileNameWithoutExtension(ghDoc.FilePath);

                    // Example: a .gh file saved as proj\cup.gh with no name input gives exportPath
                    // proj\cup; a name input "v2" gives proj\v2.
                    if (filename is null) { exportPath = System.IO.Path.Combine(folder, name); }
                    else { exportPath = System.IO.Path.Combine(folder, filename); }
                }
            }
            else
            {
                // A given folder must already exist.
                if (!System.IO.Directory.Exists(path))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Path does NOT exist.");
                    return;
                }
                // With a folder but no name, the file is called MyModel, for example out\MyModel.
                if (filename is null) { exportPath = System.IO.Path.Combine(path, "MyModel"); }
                else { exportPath = System.IO.Path.Combine(path, filename); }
            }

            // 用Save As另存
            // https://developer.rhino3d.com/guides/opennurbs/commands/save-and-save-as/
            List<string> result = new List<string>();
            // The reported path is exportPath with ".3dm" appended, for example proj\cup.3dm.
            string resultPath = string.Format("{0}.3dm", exportPath);
            // The leading hyphen runs the command-line form of SaveAs with no dialog. The
            // underscore uses the English command name. The quotes keep a path with spaces as one
            // argument, and _Enter ends the command.
            String saveCommand = "-_SaveAs \"" + exportPath + "\" _Enter";
            // Passing false keeps the script out of Rhino's command history echo.
            RhinoApp.RunScript(saveCommand, false);
            result.Add(resultPath);

            DA.SetDataList(0, result);
        }
        protected override Bitmap Icon => Resources.IOSave3dmIcon;
        public override Guid ComponentGuid => new Guid("af5f7821-a68b-4c39-93a1-c7b4dff12623");
    }
}
