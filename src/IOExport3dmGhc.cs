/*
 * A Grasshopper component that writes its input geometry to a .3dm file. It adds each supported
 * geometry type to the active Rhino document, selects exactly those objects, and runs the -_Export
 * command on the selection. It then deletes the temporary objects again. The target path comes
 * from the folder and name inputs, or from the saved .gh file's location. Sequence mode picks the
 * first unused numbered suffix, while replace mode overwrites a single fixed name. Nothing happens
 * unless the export input is true, and a context-menu item connects boolean toggles to the two
 * switch inputs.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects.Tables;
using Rhino.Runtime;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class IOExport3dmGhc : GH_Component
    {
        public IOExport3dmGhc() : base("导出3dm", "Expo3dm", "Export .3dm", "DM", "读写") { }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Adds a menu item that connects toggles only to inputs 3 and 4, and only when they have
        /// no source.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem itemAutoCreateSlider = new ToolStripMenuItem();
            itemAutoCreateSlider.Text = "自动展开电池";
            itemAutoCreateSlider.Click += (o, e) =>
            {
                var document = OnPingDocument();
                if (document != null)
                {
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        // Places the toggle 140 px left of the grip and 11 px up, since 22 / 2 is
                        // integer division.
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 22 / 2);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var paramN = param as GH_PersistentParam<GH_Boolean>;
                        // Copies the registered default into the toggle (true for sequence
                        // numbering, false for export), unless the user changed the persistent
                        // value.
                        toggle.Value = paramN.PersistentData.Branches[0][0].Value;
                        document.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 22 / 2);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var paramN = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = paramN.PersistentData.Branches[0][0].Value;
                        document.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle);
                    }
                    // Recomputes so the new toggles take effect.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(itemAutoCreateSlider);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Only inputs 0 to 2 are optional; the two switches always have defaults.
            pManager.AddGeometryParameter("物件", "G", "Geometry to export", GH_ParamAccess.list);
            pManager.AddTextParameter("文件夹*", "F*", "If leave it empty, file will be saved in the same folder of this .gh file.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件名", "N*", "If leave it empty, file's name is auto generated.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("加序号", "S", "WARNING! FALSE = Replace last, TRUE = Save in sequence", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("导出", "E", "Start Exporting", GH_ParamAccess.item, false);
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
            // Input
            List<object> gooGList = new List<object>();
            string folderPath = null;
            string fileName = null;
            string fileType = "3dm";
            // This local starting value is always overwritten by input 3, whose default is true.
            bool append = false;
            bool export = false;

            // DataAccess
            if (!DA.GetDataList(0, gooGList)) return;
            DA.GetData(1, ref folderPath);
            DA.GetData(2, ref fileName);
            if (!DA.GetData(3, ref append)) return;
            if (!DA.GetData(4, ref export)) return;
            // Export runs on every recompute while this input is true, so each upstream change
            // writes another file in sequence mode.
            if (!export) return;
            // Only the file name is checked for invalid characters; the folder is checked with
            // Directory.Exists below.
            if (fileName != null && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input file name is NOT valid.");
                return;
            }

            // MainCheck
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The .3dm file is not exist.");
                return;
            }

            // ExportFilePath
            string createPath = null;
            GH_Document ghDoc = OnPingDocument();
            // Without a folder, the saved .gh file's folder is used, and its name without
            // extension is the default base; for example, Site.gh gives the base Site, written as
            // Site_.3dm or Site_0.3dm.
            if (folderPath == null)
            {
                // An unsaved definition has no folder to fall back on, so the user must supply
                // one.
                if (!ghDoc.IsFilePathDefined)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Set the input Path, or save current .gh file as exporting path.");
                    return;
                }
                var folder = Path.GetDirectoryName(ghDoc.FilePath);
                var file = Path.GetFileNameWithoutExtension(ghDoc.FilePath);
                if (fileName == null) createPath = Path.Combine(folder, file);
                else createPath = Path.Combine(folder, fileName);
            }

            else
            {
                if (!Directory.Exists(folderPath))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input Path does NOT exist.");
                    return;
                }
                // With an explicit folder but no name, the base name is MyModel.
                if (fileName == null) createPath = Path.Combine(folderPath, "MyModel");
                else createPath = Path.Combine(folderPath, fileName);
            }

            // ToRhObject
            List<Guid> rhGuids = new List<Guid>();
            Rhino.DocObjects.Tables.ObjectTable objTable = Rhino.RhinoDoc.ActiveDoc.Objects;
            // Each item is tested against every supported wrapper type; an item matching none of
            // them is skipped without a message.
            for (int i = 0; i < gooGList.Count; i++)
            {
                // Check null
                if (gooGList[i] == null)
                {
                    // A null item stops the solve before any selection or export takes place.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The Input geo is NOT valid.");
                    return;
                }

                // ToRhObject
                var gooBrep = gooGList[i] as GH_Brep;
                if (gooBrep != null)
                {
                    var rhGuid = objTable.AddBrep(gooBrep.Value);
                    rhGuids.Add(rhGuid);
                }
                var gooMesh = gooGList[i] as GH_Mesh;
                if (gooMesh != null)
                {
                    var rhGuid = objTable.AddMesh(gooMesh.Value);
                    rhGuids.Add(rhGuid);
                }
                var gooSubD = gooGList[i] as GH_SubD;
                if (gooSubD != null)
                {
                    var rhGuid = objTable.AddSubD(gooSubD.Value);
                    rhGuids.Add(rhGuid);
                }
                var gooBox = gooGList[i] as GH_Box;
                if (gooBox != null)
                {
                    var rhGuid = objTable.AddBox(gooBox.Value);
                    rhGuids.Add(rhGuid);
                }
                var gooSurface = gooGList[i] as GH_Surface;
                if (gooSurface != null)
                {
                    // GH_Surface stores its value as a Brep, so it is added with AddBrep.
                    var rhGuid = objTable.AddBrep(gooSurface.Value);
                    rhGuids.Add(rhGuid);
                }
                var gooCurve = gooGList[i] as GH_Curve;
                if (gooCurve != null)
                {
                    var rhGuid = objTable.AddCurve(gooCurve.Value);
                    rhGuids.Add(rhGuid);
                }
                var gooCircle = gooGList[i] as GH_Circle;
                if (gooCircle != null)
                {
                    var rhGuid = objTable.AddCircle(gooCircle.Value);
                    rhGuids.Add(rhGuid);
                }
                var gooArc = gooGList[i] as GH_Arc;
                if (gooArc != null)
                {
                    var rhGuid = objTable.AddArc(gooArc.Value);
                    rhGuids.Add(rhGuid);
                }
                var gooRectangle = gooGList[i] as GH_Rectangle;
                if (gooRectangle != null)
                {
                    var rhGuid = objTable.AddRectangle(gooRectangle.Value);
                    rhGuids.Add(rhGuid);
                }
                var gooLine = gooGList[i] as GH_Line;
                if (gooLine != null)
                {
                    var rhGuid = objTable.AddLine(gooLine.Value);
                    rhGuids.Add(rhGuid);
                }
                var gooPoint = gooGList[i] as GH_Point;
                if (gooPoint != null)
                {
                    var rhGuid = objTable.AddPoint(gooPoint.Value);
                    rhGuids.Add(rhGuid);
                }
            }
            // Select returns the count it actually selected; a mismatch stops the export, and the
            // objects added so far are removed from the document.
            objTable.UnselectAll();
            int rhGuidsCount = objTable.Select(rhGuids);
            if (rhGuidsCount != rhGuids.Count)
            {
                objTable.Delete(rhGuids, true);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Some invalid objects are NOT exported.");
                return;
            }

            // Write
            List<string> writeList = new List<string>();
            // Replace mode always writes to base_.3dm and overwrites the file left by the previous
            // export.
            if (!append)
            {
                string writePath = $"{createPath}_.{fileType}";
                // The dash prefix runs the command without dialogs, the underscore forces the
                // English command name, and _Enter accepts the default export options; the command
                // exports the current selection made above.
                string writeScript = $"-_Export \"{writePath}\" _Enter";
                // The false argument keeps the script from being echoed to the command line.
                RhinoApp.RunScript(writeScript, false);
                writeList.Add(writePath);
            }
            else // Save in sequence
            {
                // Sequence mode starts at _0; if that exists, it counts upward from _1 and takes
                // the first free number; for example, with _0 and _1 present, it writes _2.
                string writePath = $"{createPath}_0.{fileType}";
                if (File.Exists(writePath))
                {
                    for (int i = 1; i < int.MaxValue; i++)
                    {
                        var appendPath = $"{createPath}_{i.ToString()}.{fileType}";
                        if (appendPath == writePath) return;
                        if (!File.Exists(appendPath))
                        {
                            writePath = appendPath;
                            break;
                        }
                    }
                }
                string writeScript = $"-_Export \"{writePath}\" _Enter";
                RhinoApp.RunScript(writeScript, false);
                writeList.Add(writePath);
            }

            // Restore Doc
            objTable.Delete(rhGuids, true);

            // Result output
            DA.SetDataList(0, writeList);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            // This fixed GUID identifies the component in saved definitions, so changing it breaks
            // existing files.
            get { return new Guid("A5192AA4-BD5E-4CD5-8CF4-B90102A6A7EB"); }
        }
    }
}
