/*
 * Exports a list of meshes to a file by adding them to the active Rhino document, selecting only
 * those objects and running Rhino's scripted Export command, then deleting the added objects.
 * Before anything else, every input item must be a Mesh, otherwise the component stops with an
 * error. The file base comes from the folder and name inputs, which fall back to the saved .gh
 * file's folder and name, or to "MyModel" when only a folder is given. A Run input gates the
 * export, and a sequence input chooses between overwriting one file and numbering new ones. A
 * context-menu entry wires a panel and toggles to the extension, sequence and run inputs.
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
    public class IOExportMeshGhc : GH_Component
    {
        public IOExportMeshGhc()
          : base("导出网格", "ExpoMesh",
              "Export mesh",
              "DM", "读写")
        { }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Adds a menu entry that gives each unconnected input among 3 to 5 a new source object
        /// carrying that input's current persistent value. Inputs that are already wired keep their
        /// sources.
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
                    // The panel shows the extension input's first persistent value ("stl" by
                    // default) and sits 110 units left and 19 up from the input grip.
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

                    // Sequence and run each get a toggle placed 140 units left and 11 up from the
                    // grip, starting at the input's present value, so wiring never switches Run
                    // on.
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

                // Triggers a new solution so the freshly wired sources are read.
                ExpireSolution(true);
            };
            menu.Items.Add(AutoExpandDataAccess);
        }

        /// <summary>
        /// Inputs are used by index: 0 meshes, 1 folder, 2 name, 3 extension, 4 sequence, 5 run.
        /// The menu handler treats 3 as text and 4 and 5 as booleans.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("网格", "M", "Mesh to export", GH_ParamAccess.list);
            pManager.AddTextParameter("文件夹*", "F*",
                "If leave it empty, file will be saved in the same folder of this .gh file.",
                GH_ParamAccess.item);
            pManager.AddTextParameter("文件名*", "N*",
                "If leave it empty, file's name is auto generated.",
                GH_ParamAccess.item);
            pManager.AddTextParameter("后缀名", "E",
                "File extension, e.g. stl, 3dx, obj...",
                GH_ParamAccess.item, "stl");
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
            List<GeometryBase> meshs = new List<GeometryBase>();
            string path = null;
            string fileName = null;
            string type = null;
            bool serial = false;
            bool run = false;
            //Param
            if (!DA.GetDataList(0, meshs)) return;
            // Meshes are read as GeometryBase so that items of other geometry types can be
            // detected here. This check runs before the remaining inputs are read and before the
            // Run gate, so a non-mesh input is reported even while Run is false.
            foreach (var item in meshs)
            {
                if (!(item is Mesh))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input is NOT Mesh.");
                    return;
                }
            }
            // If the folder or name has no data, the variable stays null, and that selects the
            // default path or name below.
            DA.GetData(1, ref path);
            DA.GetData(2, ref fileName);
            if (!DA.GetData(3, ref type)) return;
            if (!DA.GetData(4, ref serial)) return;
            if (!DA.GetData(5, ref run)) return;
            // With Run false the solve ends here, before the Rhino document or the file system is
            // touched.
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
            // For example, with no folder and no name, a .gh saved as D:\proj\site.gh gives the
            // base D:\proj\site, and the export then adds the suffix and extension.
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

            // The extension and the file path are tested for invalid path characters.
            if (file.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || file.IndexOf('"') >= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input file name is NOT valid.");
                return;
            }
            // An empty or null extension passes this test. The quote check on the path above
            // matters because the path is wrapped in quotes inside the command script.
            if ((type ?? string.Empty).IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input file extension is NOT valid.");
                return;
            }

            //Export
            var guidCollection = new List<Guid>();
            // Meshes are added to the active document's object table only to be exported, and are
            // deleted afterwards or when a check fails.
            var doc1 = Rhino.RhinoDoc.ActiveDoc.Objects;


            // An invalid mesh stops the whole export, and meshes added earlier in this loop are
            // deleted again.
            for (int i = 0; i < meshs.Count; i++)
            {
                // The type check above already ensured each item is a Mesh. A mesh that fails
                // IsValid stops the export and deletes the meshes added so far in this loop.
                var mesh = meshs[i] as Mesh;
                if (mesh is object)
                {
                    if (mesh is null || !mesh.IsValid)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The Input Mesh is NOT valid.");
                        doc1.Delete(guidCollection, true);
                        return;
                    }

                    var guid = doc1.AddMesh(mesh);
                    guidCollection.Add(guid);
                }
            }

            // Clearing the selection first makes the export, which writes the selected objects,
            // see only these meshes.
            doc1.UnselectAll();
            // Select reports how many objects it selected. If that is fewer than were added, the
            // file would be incomplete, so nothing is exported and the added meshes are removed.
            int cot = doc1.Select(guidCollection);
            if (cot != guidCollection.Count)
            {
                doc1.Delete(guidCollection, true);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Some invalid objects are NOT exported.");
            }
            else
            {
                List<string> names = new List<string>();
                // Without sequence numbering the file is always the base plus "_." plus the
                // extension, e.g. site_.stl, so each run replaces the previous file.
                if (!serial)
                {
                    string filestr = string.Format("{0}_.{1}", file, type);
                    string Select = "-_Export \"" + filestr + "\" _Enter _Enter";
                    RhinoApp.RunScript(Select, false);
                    names.Add(filestr);
                }
                else
                {
                    // The sequence begins at "_0" and takes the first number with no existing
                    // file, e.g. "Model_3.stl"; only the file written is output.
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

                    // The dash form runs Export without its file dialog. The quoted path may
                    // contain spaces, and this script sends _Enter twice after the path, where the
                    // brep exporter sends it once.
                    string Select = "-_Export \"" + filestr + "\" _Enter _Enter";
                    RhinoApp.RunScript(Select, false);
                    names.Add(filestr);
                }

                // Deletes the added meshes so the exported geometry does not remain in the Rhino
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
                return Properties.Resources.IOExportMeshIcon;
            }
        }
        
        public override Guid ComponentGuid
        {
            get { return new Guid("FDC62C6D-7C03-412D-8FF8-B76439197730"); }
        }
    }
}
