/*
 * Writes the SVG text produced by a DM_Trace input to a .svg file, then outputs the SVG string and
 * the path or paths it considered. Nothing is written until the export input is True. The base
 * path is built from an optional folder and file name, falling back to the saved Grasshopper
 * document's folder and name. With sequencing off, one fixed file is overwritten; with it on, the
 * first free numbered name is used. A context menu item adds toggles for the sequence and export
 * inputs when they are unconnected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters.Hints;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class TraceToSvgGhc : GH_Component
    {
        public TraceToSvgGhc()
          : base("描图->Svg", "Trc->Svg", "Save trace to .svg", "RENRITIA", "描图")
        { }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem itemFacet = new ToolStripMenuItem();
            itemFacet.Text = "自动展开电池";
            itemFacet.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        var panel = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        var gh_bool = param as GH_PersistentParam<GH_Boolean>;
                        // Both toggles are seeded from the first persistent value of their inputs,
                        // False by default, and placed 145 units left and 11 units up from the
                        // socket.
                        panel.Value = gh_bool.PersistentData.Branches[0][0].Value;
                        panel.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 145, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        var panel = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        var gh_bool = param as GH_PersistentParam<GH_Boolean>;
                        panel.Value = gh_bool.PersistentData.Branches[0][0].Value;
                        panel.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 145, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                    }
                    // One re-solve after wiring both toggles picks up their values.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(itemFacet);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("DM描图", "DM_T", "DM_Trace", GH_ParamAccess.item);
            pManager.AddTextParameter("文件夹*", "F*", "If leave it empty, file will be saved in the same folder of this .gh file.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件名*", "N*", "If leave it empty, file's name is auto generated.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("加序号", "S", "WARNING! FALSE = Replace last, TRUE = Save in sequence", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("导出", "E", "Start Exporting", GH_ParamAccess.item, false);

            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Svg", "S", "Svg in xml", GH_ParamAccess.item);
            pManager.AddTextParameter("路径", "P", "Saved file.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Trace traceDM = null;
            string folderPath = null;
            string fileName = null;
            Boolean addSequence = false;
            Boolean export = false;

            // A missing trace stops the solution even though input 0 is optional. The folder and
            // file name may stay null, which selects the fallbacks below.
            if (!DA.GetData(0, ref traceDM)) return;
            DA.GetData(1, ref folderPath);
            DA.GetData(2, ref fileName);
            if (!DA.GetData(3, ref addSequence)) return;
            if (!DA.GetData(4, ref export)) return;

            // Returning before SetData leaves both outputs empty while export is False.
            if (!export) return;

            // Generate Svg
            string svg = traceDM.TraceToSVG();

            // Generate Path
            string path = null;
            var doc = OnPingDocument();
            if (folderPath == null)
            {
                // Path is not given
                if (!doc.IsFilePathDefined)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Set the input Path, or save current .gh file as exporting path.");
                    return;
                }

                // File has been saved
                string directory = Path.GetDirectoryName(doc.FilePath);
                string rhinoDocName = Path.GetFileNameWithoutExtension(doc.FilePath);
                // For example, a document saved as C:\work\plan.gh with no file name gives the
                // base C:\work\plan, while a file name of site gives C:\work\site.
                if (fileName == null) path = Path.Combine(directory, rhinoDocName);
                else path = Path.Combine(directory, fileName);
            }
            else
            {
                // Path is defined
                if (!Directory.Exists(folderPath))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Path does NOT exist.");
                    return;
                }

                // A given folder must already exist; with no file name the base becomes that
                // folder plus MyModel.
                if (fileName == null) path = Path.Combine(folderPath, "MyModel");
                else path = Path.Combine(folderPath, fileName);
            }

            List<string> outputPaths = new List<string>();
            // Write format .svg
            if (!addSequence)
            {
                // Save directily
                var saveName = string.Format("{0}_.svg", path);
                // Without sequencing the name is base_.svg, for example C:\work\plan_.svg, and
                // StreamWriter replaces any existing file on each export.
                var sw = new StreamWriter(saveName);
                sw.Write(svg);
                sw.Close();

                // Output
                outputPaths.Add(saveName);
            }
            else
            {
                // set saveNamePath as first
                var saveNameAppend = string.Format("{0}_0.svg", path);
                // The _0 name is recorded first, whether or not it is free.
                outputPaths.Add(saveNameAppend);

                // If exist
                if (File.Exists(saveNameAppend))
                {
                    // Search in sequence
                    for (int i = 1; i < int.MaxValue; i++)
                    {
                        var saveNamePath = string.Format("{0}_{1}.svg", path, i.ToString());
                        // Every candidate tried is added, so outputPaths lists all names checked.
                        // For example, with _0 and _1 taken the list ends as _0, _1, _2, and _2 is
                        // the file written.
                        outputPaths.Add(saveNamePath);

                        // Stop if the last iteration
                        if (saveNamePath == saveNameAppend) return;

                        // The search stops at the first number with no existing file, and that
                        // name becomes the target.
                        if (!File.Exists(saveNamePath))
                        {
                            saveNameAppend = saveNamePath;
                            break;
                        }

                    }
                }

                //Write
                var sw = new StreamWriter(saveNameAppend);
                // If base_0.svg did not exist, the loop is skipped and the text is written there.
                sw.Write(svg);
                sw.Close();
            }

            // The SVG string is output as well as written, so it can be inspected without opening
            // the file.
            DA.SetData(0, svg);
            DA.SetDataList(1, outputPaths);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("A847EF00-3EA2-4141-87C8-9A90655BDB82");
    }
}
