/*
 * Exports a list of breps to a file by adding them to the active Rhino document, selecting exactly
 * those objects and running Rhino's scripted Export command on a path built from the inputs, then
 * deleting the temporary objects. The folder defaults to that of the saved .gh file and the name
 * to the .gh file's name, or to "MyModel" when a folder is given without a name. Nothing is
 * written until the Run input is true. The sequence input chooses between overwriting one fixed
 * file and writing the next free numbered file. A context-menu entry wires a panel and two toggles
 * to the extension, sequence and run inputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class IOExportBrepGhc : GH_Component
    {
        public IOExportBrepGhc()
          : base("导出曲面", "ExpoBrep",
              "Export brep",
              "DM", "读写")
        { }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Adds a menu entry that creates and connects a source object for each of inputs 3 to 5
        /// that has no wire yet. Each source is seeded with that input's current persistent value,
        /// so wiring it does not change what gets exported. Inputs that are already connected are
        /// left alone.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem AutoExpandDataAccess = new ToolStripMenuItem();
            AutoExpandDataAccess.Text = "自动展开电池";
            AutoExpandDataAccess.Click += delegate
            {
                GH_Document doc = OnPingDocument();

                if (doc is object)
                {
                    // The extension input gets a text panel that holds its first persistent value
                    // ("stp" unless the user changed it). The panel is placed 110 units left and
                    // 19 up from the input grip, so it sits beside the component.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param Param1 = Params.Input[3];
                        var Path1 = new GH_Panel();
                        Path1.CreateAttributes();
                        Path1.Name = Param1.Name;
                        Path1.NickName = Param1.Name;
                        Path1.Properties.DrawPaths = false;
                        var ParamPers1 = Param1 as GH_PersistentParam<GH_String>;
                        Path1.SetUserText(ParamPers1.PersistentData.Branches[0][0].Value.ToString());
                        Path1.Attributes.Pivot = new PointF((float)Param1.Attributes.Pivot.X
                            - 110F, (float)Param1.Attributes.Pivot.Y - 19F);
                        Path1.Attributes.Bounds = new RectangleF(0F, 0F, 60F, 20F);
                        doc.AddObject(Path1, false, int.MaxValue);
                        Param1.AddSource(Path1);
                    }

                    // The sequence and run inputs each get a boolean toggle placed 140 units left
                    // and 11 up from their grip. Each toggle starts at the input's current value,
                    // so a Run that was false stays false after wiring.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param Param1 = Params.Input[4];
                        GH_BooleanToggle Bool1 = new GH_BooleanToggle();
                        Bool1.CreateAttributes();
                        Bool1.Attributes.Pivot = new PointF((float)Param1.Attributes.Pivot.X
                            - 140F, (float)Param1.Attributes.Pivot.Y - 11F);
                        Bool1.Name = Param1.Name;
                        Bool1.NickName = Param1.Name;
                        var ParamPers1 = Param1 as GH_PersistentParam<GH_Boolean>;
                        Bool1.Value = ParamPers1.PersistentData.Branches[0][0].Value;
                        doc.AddObject(Bool1, false, int.MaxValue);
                        Param1.AddSource(Bool1);
                    }

                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param Param1 = Params.Input[5];
                        GH_BooleanToggle Bool1 = new GH_BooleanToggle();
                        Bool1.CreateAttributes();
                        Bool1.Attributes.Pivot = new PointF((float)Param1.Attributes.Pivot.X
                            - 140F, (float)Param1.Attributes.Pivot.Y - 11F);
                        Bool1.Name = Param1.Name;
                        Bool1.NickName = Param1.Name;
                        var ParamPers1 = Param1 as GH_PersistentParam<GH_Boolean>;
                        Bool1.Value = ParamPers1.PersistentData.Branches[0][0].Value;
                        doc.AddObject(Bool1, false, int.MaxValue);
                        Param1.AddSource(Bool1);
                    }
                }

                // Recomputes the component so it reads from any newly connected sources.
                ExpireSolution(true);
            };
            menu.Items.Add(AutoExpandDataAccess);
        }

        /// <summary>
        /// Other code refers to these inputs by index: 0 breps, 1 folder, 2 name, 3 extension, 4
        /// sequence, 5 run. The menu handler above expects 3 to hold text and 4 and 5 to hold
        /// booleans.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep to export", GH_ParamAccess.list);
            pManager.AddTextParameter("文件夹*", "F*",
                "If leave it empty, file will be saved in the same folder of this .gh file.",
                GH_ParamAccess.item);
            pManager.AddTextParameter("文件名*", "N*",
                "If leave it empty, file's name is auto generated.",
                GH_ParamAccess.item);
            pManager.AddTextParameter("后缀名", "E",
                "File extension, e.g. stp, step, igs, obj, 3dx...",
                GH_ParamAccess.item, "stp");
            pManager.AddBooleanParameter("加序号", "S",
                "WARNING! FALSE = Replace last save, TRUE = Save new file in sequence",
                GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("导出", "R", "True = Run", GH_ParamAccess.item, false);

            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("文件名", "N", "Fullname", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Input
            List<Brep> breps = new List<Rhino.Geometry.Brep>();
            string path = null;
            string fileName = null;
            string type = null;
            bool serial = false;
            bool run = false;
            //Param
            if (!DA.GetDataList(0, breps)) return;
            // The results of the folder and name reads are ignored. If either has no data, its
            // variable stays null, and null selects the default further down.
            DA.GetData(1, ref path);
            DA.GetData(2, ref fileName);
            if (!DA.GetData(3, ref type)) return;
            if (!DA.GetData(4, ref serial)) return;
            if (!DA.GetData(5, ref run)) return;
            // All inputs are read before this gate. With Run false the component returns here and
            // touches neither the Rhino document nor the disk.
            if (!run) return;
            //Doc
            var doc = RhinoDoc.ActiveDoc;
            if (doc is null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The .3dm file is not exist.");
                return;
            }

            //File
            string file = null;
            var ghDoc = OnPingDocument();
            // For example, a .gh saved as D:\proj\site.gh with no folder and no name gives the
            // base D:\proj\site, while a folder with no name gives that folder plus MyModel. The
            // base has no extension yet; the suffix and extension are added at export.
            if (path is null)
            {
                if (!ghDoc.IsFilePathDefined)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "Set the input Path, or save current .gh file as exporting path.");
                    return;
                }

                var ghPath = Path.GetDirectoryName(ghDoc.FilePath);
                var ghNameNoExe = Path.GetFileNameWithoutExtension(ghDoc.FilePath);
                if (fileName is null) file = Path.Combine(ghPath, ghNameNoExe);
                else file = Path.Combine(ghPath, fileName);
            }
            else
            {
                if (!Directory.Exists(path))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Path does NOT exist.");
                    return;
                }

                if (fileName is null) file = Path.Combine(path, "MyModel");
                else file = Path.Combine(path, fileName);
            }

            // The extension and the file path are checked against invalid path characters.
            if (file.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || file.IndexOf('"') >= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input file name is NOT valid.");
                return;
            }
            // A null extension is tested as an empty string. The double-quote test above matters
            // because the path is placed inside quotes in the command script, where an embedded
            // quote would end the file argument early.
            if ((type ?? string.Empty).IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input file extension is NOT valid.");
                return;
            }

            //Export
            var guidCollection = new List<Guid>();
            // Breps are added to the active document's object table only for this export, and are
            // deleted again after exporting or when a check fails.
            var doc1 = Rhino.RhinoDoc.ActiveDoc.Objects;

            // A single null or invalid brep stops the export before the selection step, and breps
            // already added in this loop are deleted again.
            for (int i = 0; i < breps.Count; i++)
            {
                if (breps[i] is null || !breps[i].IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The Input Brep is NOT valid.");
                    doc1.Delete(guidCollection, true);
                    return;
                }

                var guid = doc1.AddBrep(breps[i]);
                guidCollection.Add(guid);
            }

            // Clearing the selection first means the export, which writes the selected objects,
            // sees only the breps just added.
            doc1.UnselectAll();
            // Select returns how many objects it actually selected. Any shortfall means some breps
            // would be missing from the file, so nothing is exported and the added breps are
            // deleted.
            int cot = doc1.Select(guidCollection);
            if (cot != guidCollection.Count)
            {
                doc1.Delete(guidCollection, true);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Some invalid objects are NOT exported.");
            }
            else
            {
                List<string> names = new List<string>();
                // With sequence off the name is fixed as the base plus "_." plus the extension,
                // e.g. site_.stp, so each run overwrites the previous file.
                if (!serial)
                {
                    string filestr = string.Format("{0}_.{1}", file, type);
                    string Select = "-_Export \"" + filestr + "\" _Enter";
                    RhinoApp.RunScript(Select, false);
                    names.Add(filestr);
                }
                else
                {
                    // With sequence on, numbering starts at _0, and the loop takes the first i
                    // whose file does not exist yet. For example, if site_0.stp and site_1.stp
                    // exist, the result is site_2.stp, and earlier files are kept.
                    string filestr = string.Format("{0}_0.{1}", file, type);
                    if (File.Exists(filestr))
                    {
                        for (int i = 1; i < int.MaxValue; i++)
                        {
                            string filestr1 = string.Format("{0}_{1}.{2}", file, i.ToString(), type);
                            if (filestr1 == filestr) return;
                            if (!File.Exists(filestr1))
                            {
                                filestr = filestr1;
                                break;
                            }
                        }
                    }

                    // The dash form runs Export on the command line without its file dialog. The
                    // path is quoted so it may contain spaces, and _Enter completes the command
                    // after the file name.
                    string Select = "-_Export \"" + filestr + "\" _Enter";
                    RhinoApp.RunScript(Select, false);
                    names.Add(filestr);
                }

                // Removes the added breps so the exported geometry does not remain in the Rhino
                // model.
                doc1.Delete(guidCollection, true);

                //Output
                DA.SetDataList(0, names);
            }
        }
        
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.IOExportBrepIcon;
            }
        }
        
        public override Guid ComponentGuid
        {
            get { return new Guid("b0a1ebd2-3fc3-4d62-bca5-37e2a38ad52c"); }
        }
    }
}
