/*
 * Grasshopper component that writes a bitmap capture of a Rhino view to disk, as JPEG or as PNG
 * when the background is transparent, and outputs the written file names, the save folder and the
 * image size. SolveInstance takes the folder and base name from the F* and N* inputs. When F* is
 * empty it uses the saved .gh file's location instead: a Snapshot subfolder, or a tmp subfolder
 * while the tmp menu option is on. The context menu can place panels and toggles on unwired inputs
 * and a panel on output N, and can switch to or empty the tmp folder. These handlers share
 * tmpFolder, saveFolder and tmp_ON with SolveInstance and expire the solution so it runs again
 * with the new state. A capture happens only when C is true and a view was supplied.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.IO;

using System.Drawing;
using System.Drawing.Imaging;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Render;


namespace RENRITIA.DMComponent
{
    public class ViewCaptureGhc : GH_Component
    {
        /// <summary>
        /// Path of the tmp subfolder beside the .gh file. Only the tmp menu item sets it, so it
        /// stays null until that item is first used, and the clearing item does nothing before
        /// then.
        /// </summary>
        string tmpFolder;
        /// <summary>
        /// Folder reported on output F. Each SolveInstance run that gets past the input reads
        /// overwrites it, and so does the tmp menu item.
        /// </summary>
        string saveFolder;
        /// <summary>
        /// Kept as a field, so SolveInstance resets it to null explicitly when F* gives nothing;
        /// otherwise a value from an earlier solve could remain.
        /// </summary>
        string imageFolder;
        /// <summary>
        /// Same as imageFolder, for the N* input.
        /// </summary>
        string imageName;
        /// <summary>
        /// While true and F* is empty, captures go to tmpFolder instead of Snapshot. It also sets
        /// the tmp menu item's check mark.
        /// </summary>
        private bool tmp_ON = false;
        /// <summary>
        /// Holds at most one panel, the one SetGhc wires to output N, so later calls can re-add
        /// that panel instead of creating another.
        /// </summary>
        List<GH_Panel> panelExist = new List<GH_Panel>();

        /// <summary>
        /// Initializes a new instance of the ViewCaptureGhc class.
        /// </summary>
        public ViewCaptureGhc()
          : base("视图截图", "ViewCapture",
              "Capture view. If error occurs, switch to view"
                + " manually once.",
              "RENRITIA", "视图")
        {
        }
        /// <summary>
        /// Places the component in the fourth exposure group of its toolbar tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        //UI display -> Menu item
        void SetGhc()
        {
            // Keeps one panel wired to output 0 (N), placed 50 units right of and 18 units above
            // the output grip. The first call creates the panel and stores it. Later calls re-add
            // the stored panel only when the document no longer contains it, for example after the
            // user deleted it.
            IGH_Param outputParam = Params.Output[0];
            if (panelExist.Count > 0)
            {
                // The lookup is by the stored panel's InstanceGuid; null means the panel is not in
                // the document.
                if (OnPingDocument().FindObject<GH_Panel>(panelExist[0].InstanceGuid, false)
                    == null)
                {
                    panelExist[0].Name = outputParam.Name;
                    panelExist[0].NickName = outputParam.Name;
                    panelExist[0].Properties.DrawPaths = false;
                    panelExist[0].Attributes.Pivot = new PointF(outputParam.Attributes.Pivot.X + 50, outputParam.Attributes.Pivot.Y - 18);
                    panelExist[0].Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                    ExpireSolution(true);
                    OnPingDocument().AddObject(panelExist[0], false);
                    panelExist[0].AddSource(outputParam);
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        panelExist[0].NickName = panelExist[0].Name;
                    }
                    ExpireSolution(true);
                }
            }
            // This is checked after the re-add branch. Once a panel is stored the count stays
            // above zero, so this branch runs only on the first call.
            if (panelExist.Count == 0)
            {
                GH_Panel myEditText = new GH_Panel();
                myEditText.CreateAttributes();
                myEditText.Name = outputParam.Name;
                myEditText.NickName = outputParam.Name;
                myEditText.Properties.DrawPaths = false;
                myEditText.Attributes.Pivot = new PointF(outputParam.Attributes.Pivot.X + 50, outputParam.Attributes.Pivot.Y - 18);
                myEditText.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                ExpireSolution(true);
                ExpireSolution(true);
                OnPingDocument().AddObject(myEditText, false);
                myEditText.AddSource(outputParam);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    myEditText.NickName = myEditText.Name;
                }
                ExpireSolution(true);
                // Storing the panel is what lets the branch above find it again on later calls.
                panelExist.Add(myEditText);
            }
        }

        protected override void AppendAdditionalComponentMenuItems(
            ToolStripDropDown menu)
        {
            // First menu item: gives each of inputs W, H and P a panel, and each of T, S and C a
            // toggle, but only when that input has no source yet. Inputs V, F* and N* and the
            // trigger get nothing. It finishes by adding the output panel through SetGhc.
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                GH_Document gh_Doc = OnPingDocument();
                if (gh_Doc != null)
                {
                    // Inputs 3 to 5 are the integer inputs W, H and P. Each panel sits 110 units
                    // left of and 18 units above the input grip.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param pm = Params.Input[3];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = pm.Name;
                        panel.NickName = pm.Name;
                        panel.Properties.DrawPaths = false;
                        var gh_Param = pm as GH_PersistentParam<GH_Integer>;
                        // The panel text is the first value of the input's persistent data, at
                        // first the registered default (800, 1000 or 100). Wiring the panel
                        // therefore keeps the value the input already had.
                        panel.SetUserText(gh_Param.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF(pm.Attributes.Pivot.X - 110, pm.Attributes.Pivot.Y - 18);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        gh_Doc.AddObject(panel, false);
                        pm.AddSource(panel);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param pm = Params.Input[4];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = pm.Name;
                        panel.NickName = pm.Name;
                        panel.Properties.DrawPaths = false;
                        var gh_Param = pm as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(gh_Param.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF(pm.Attributes.Pivot.X - 110, pm.Attributes.Pivot.Y - 18);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        gh_Doc.AddObject(panel, false);
                        pm.AddSource(panel);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param pm = Params.Input[5];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = pm.Name;
                        panel.NickName = pm.Name;
                        panel.Properties.DrawPaths = false;
                        var gh_Param = pm as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(gh_Param.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF(pm.Attributes.Pivot.X - 110, pm.Attributes.Pivot.Y - 18);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        gh_Doc.AddObject(panel, false);
                        pm.AddSource(panel);
                    }
                    // Inputs 6 to 8 are the boolean inputs T, S and C. They get toggles placed 140
                    // units left of and 11 units above the grip, seeded from their persistent
                    // values (defaults false, true and false).
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param pm = Params.Input[6];
                        GH_BooleanToggle panel = new GH_BooleanToggle();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new PointF(pm.Attributes.Pivot.X - 140, pm.Attributes.Pivot.Y - 11);
                        panel.Name = pm.Name;
                        panel.NickName = pm.Name;
                        var gh_Param = pm as GH_PersistentParam<GH_Boolean>;
                        panel.Value = gh_Param.PersistentData.Branches[0][0].Value;
                        gh_Doc.AddObject(panel, false);
                        pm.AddSource(panel);
                    }
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param pm = Params.Input[7];
                        GH_BooleanToggle panel = new GH_BooleanToggle();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new PointF(pm.Attributes.Pivot.X - 140, pm.Attributes.Pivot.Y - 11);
                        panel.Name = pm.Name;
                        panel.NickName = pm.Name;
                        var gh_Param = pm as GH_PersistentParam<GH_Boolean>;
                        panel.Value = gh_Param.PersistentData.Branches[0][0].Value;
                        gh_Doc.AddObject(panel, false);
                        pm.AddSource(panel);
                    }
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param pm = Params.Input[8];
                        GH_BooleanToggle panel = new GH_BooleanToggle();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new PointF(pm.Attributes.Pivot.X - 140, pm.Attributes.Pivot.Y - 11);
                        panel.Name = pm.Name;
                        panel.NickName = pm.Name;
                        var gh_Param = pm as GH_PersistentParam<GH_Boolean>;
                        panel.Value = gh_Param.PersistentData.Branches[0][0].Value;
                        gh_Doc.AddObject(panel, false);
                        pm.AddSource(panel);
                    }
                    // The inputs are wired before SetGhc runs, and ExpireSolution then re-solves
                    // with the new sources.
                    SetGhc();
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);

            ToolStripMenuItem item2 = new ToolStripMenuItem();
            // Second menu item: switches the default save location between Snapshot and tmp. It
            // matters only when F* is empty.
            item2.Text = "选择...\\tmp文件夹";
            // Shows tmp_ON as it was when the menu was opened.
            item2.Checked = tmp_ON;
            item2.Click += delegate (object o, EventArgs e)
            {
                // The tmp folder is created only when tmpFolder is unset or the folder is missing.
                // This needs a saved .gh file; without one the handler returns before tmp_ON is
                // flipped.
                if (!Directory.Exists(tmpFolder))
                {
                    GH_Document gh_Doc = OnPingDocument();
                    if (!gh_Doc.IsFilePathDefined)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                            "请先保存此gh文件。Save this gh file first.");
                        return;
                    }
                    string fileFolder = Path.GetDirectoryName(gh_Doc.FilePath);
                    tmpFolder = Path.Combine(fileFolder, "tmp");
                    Directory.CreateDirectory(tmpFolder);
                }
                saveFolder = tmpFolder;
                // Each click flips the flag. saveFolder is set to tmpFolder whichever way it
                // flips, and SolveInstance then recomputes saveFolder whenever F* is empty.
                tmp_ON = !tmp_ON;
                ExpireSolution(true);
            };
            menu.Items.Add(item2);

            ToolStripMenuItem item3 = new ToolStripMenuItem();
            // Third menu item: deletes every file and, recursively, every subfolder inside
            // tmpFolder, but keeps the folder itself. It does nothing when tmpFolder is null or
            // the folder no longer exists.
            item3.Text = "清空tmp文件夹";
            item3.Click += delegate (object o, EventArgs e)
            {
                if (Directory.Exists(tmpFolder))
                {
                    var rhinoRecipts1 = new DirectoryInfo(tmpFolder);
                    foreach (FileInfo file in rhinoRecipts1.GetFiles())
                    {
                        file.Delete();
                    }
                    foreach (DirectoryInfo subDirectory in rhinoRecipts1.GetDirectories())
                    {
                        subDirectory.Delete(true);
                    }
                }

                ExpireSolution(true);
            };
            menu.Items.Add(item3);
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // SolveInstance and the menu handlers read inputs by index (0 to 8), so reordering
            // these registrations would make them read the wrong inputs.
            pManager.AddGenericParameter("视图", "V", "RhinoView", GH_ParamAccess.item);
            pManager.AddTextParameter("文件夹*", "F*", "If leave it empty, images will be saved in the same folder of this .gh file.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件名*", "N*", "If leave it empty, image's name is auto generated.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "The width of image.", GH_ParamAccess.item, 800);
            pManager.AddIntegerParameter("高", "H", "The Height of image", GH_ParamAccess.item, 1000);
            pManager.AddIntegerParameter("耗时", "P", "Real time Render Passes", GH_ParamAccess.item, 100);
            pManager.AddBooleanParameter("去背景", "T", "True = Transparent background", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("加序号", "S", "WARNING! FALSE = Replace last capture, TRUE = Save captures in sequence", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("截图", "C", "True = Capture image of the custom view.", GH_ParamAccess.item, false);
            // SolveInstance never reads this value. Any change to it still expires the component
            // and re-runs SolveInstance, which makes a new capture while C is true.
            pManager.AddNumberParameter("触发", "T", "Use a changing number to trigger capture action, other inputs alse can trigger save action.", GH_ParamAccess.item, 0.0);

            // Only V, F* and N* are optional; every other input has a default value.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // N is a list because sequence mode outputs every numbered file name up to the newly
            // written one.
            pManager.AddTextParameter("文件名", "N", "Fullname", GH_ParamAccess.list);
            pManager.AddTextParameter("文件夹", "F", "Save folder", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "The width of image.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("高", "H", "The Height of image", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These initial values are placeholders that GetData overwrites.
            RhinoView vp = null;
            int Width = 1;
            int Height = 1;
            int Passes = 10;
            bool Tran = false;
            bool Sequence = false; //_Save sequential captures

            bool Capture = false;
            // A missing view only raises a warning. The solve continues, so the outputs are still
            // set, but vp stays null and no capture is made.
            if (!DA.GetData(0, ref vp))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "视图未输入。Input View CANNOT find.");
            }
            if (!DA.GetData(1, ref imageFolder)) imageFolder = null;
            if (!DA.GetData(2, ref imageName)) imageName = null;
            // These inputs have defaults, so GetData normally succeeds; if it fails, the solve
            // stops with no outputs set.
            if (!DA.GetData(3, ref Width)) { return; }
            if (!DA.GetData(4, ref Height)) { return; }
            if (!DA.GetData(5, ref Passes)) { return; }
            if (!DA.GetData(6, ref Tran)) { return; }
            if (!DA.GetData(7, ref Sequence)) { return; }
            if (!DA.GetData(8, ref Capture)) { return; }

            //返回截图信息
            DA.SetData(2, Width);
            // W and H are output before any folder check, so they appear even when a later step
            // returns early.
            DA.SetData(3, Height);

            //确定默认输出文件名和文件夹
            GH_Document gh_Doc = OnPingDocument();
            string imageFullName;
            List<string> imageList;

            // Example: for a saved D:\work\model.gh with F* and N* empty and tmp off, saveFolder
            // is D:\work\Snapshot and imageFullName is D:\work\Snapshot\model.
            if (imageFolder == null)
            {
                if (!gh_Doc.IsFilePathDefined)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        "请先保存此gh文件，或添加导出文件夹和文件名。Save this gh file first, ratherwise provide output folder and name.");
                    return;
                }
                string fileFolder = Path.GetDirectoryName(gh_Doc.FilePath);
                if (!tmp_ON)
                    saveFolder = Path.Combine(fileFolder, "Snapshot");
                else
                    saveFolder = tmpFolder;
                // CreateDirectory leaves an existing folder as it is. It is still needed because
                // Snapshot may not exist yet.
                Directory.CreateDirectory(saveFolder);
                string fileName = Path.GetFileNameWithoutExtension(gh_Doc.FilePath);
                if (imageName == null)
                    imageFullName = Path.Combine(saveFolder, fileName);
                else
                {
                    imageFullName = Path.Combine(saveFolder, imageName);
                }
            }
            else
            {
                // A folder given through F* must already exist; unlike Snapshot, it is not
                // created.
                if (!Directory.Exists(imageFolder))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "The input Path does NOT exist.");
                    return;
                }
                saveFolder = imageFolder;
                // With a folder given but no name, files are named unnamed_Snapshot_…
                if (imageName == null)
                    imageFullName = Path.Combine(imageFolder, "unnamed");
                else
                {
                    imageFullName = Path.Combine(imageFolder, imageName);
                }
            }

            DA.SetData(1, saveFolder);
            // The list stays empty when no capture happens, so N outputs an empty list then.
            imageList = new List<string>();

            if (Capture && vp != null)
            {
                // If the view has a realtime display mode, its MaxPasses is saved, lowered to 2
                // and the mode is paused during the capture. Both are restored once the file is
                // saved.
                RealtimeDisplayMode m = vp.RealtimeDisplayMode;
                int actualPasses = m != null ? m.MaxPasses : 0;
                if (m != null)
                {
                    m.PostEffectsOn = true;
                    m.MaxPasses = 2;
                    m.Paused = true;
                }
                // Width and Height are pixel sizes. Grid, axes and grid axes are hidden, screen
                // items are not scaled, and P sets the number of realtime render passes.
                ViewCapture capture = new ViewCapture();
                capture.Width = Width;
                capture.Height = Height;
                capture.ScaleScreenItems = false;
                capture.DrawAxes = false;
                capture.DrawGrid = false;
                capture.DrawGridAxes = false;
                capture.TransparentBackground = Tran;
                capture.RealtimeRenderPasses = Passes;
                System.Drawing.Bitmap image = capture.CaptureToBitmap(vp);

                string savedImage;
                // A transparent background is kept in a PNG, as JPEG has no alpha channel.
                string extension = Tran ? "png" : "jpg";
                ImageFormat imageFormat = Tran ? ImageFormat.Png : ImageFormat.Jpeg;
                // When S is false, every capture writes the same "<name>_Snapshot_.jpg" (or .png)
                // file and replaces the previous one.
                if (!Sequence)
                {
                    savedImage = String.Format("{0}_Snapshot_.{1}", imageFullName, extension);
                    image.Save(savedImage, imageFormat);
                    imageList.Add(savedImage);
                }
                else
                {
                    // Sequence mode starts at index 0 and adds every existing name it passes to
                    // the list. Example: if _Snapshot_0.jpg and _Snapshot_1.jpg exist, the list
                    // becomes _0, _1, _2 and _2 is written. If _0 does not exist, the list is just
                    // _0 and _0 is written.
                    savedImage = String.Format("{0}_Snapshot_0.{1}", imageFullName, extension);
                    imageList.Add(savedImage);
                    if (File.Exists(savedImage))
                    {
                        for (int i = 1; i < int.MaxValue; i++)
                        {
                            string imageTemp = String.Format("{0}_Snapshot_{1}.{2}", imageFullName, i.ToString(), extension);
                            imageList.Add(imageTemp);
                            if (imageTemp == savedImage)
                                return;
                            // The first free index ends the search and becomes the file to write.
                            if (!File.Exists(imageTemp))
                            {
                                savedImage = imageTemp;
                                break;
                            }
                        }
                    }
                    image.Save(savedImage, imageFormat);
                }
                // The bitmap is disposed only after it has been saved to disk.
                image.Dispose();

                // The view is redrawn before the realtime mode's saved MaxPasses and pause state
                // are restored.
                vp.Redraw();
                if (m != null)
                {
                    m.MaxPasses = actualPasses;
                    m.Paused = false;
                }
                var activeViewport = vp.ActiveViewport;
                var dMode = activeViewport.DisplayMode;
                // A Raytraced view is switched to Rendered, the preview is expired, and the view
                // is switched back to its original mode object, which makes the viewport redraw in
                // its own mode again.
                if (activeViewport.DisplayMode.EnglishName == "Raytraced")
                {
                    activeViewport.DisplayMode = DisplayModeDescription.FindByName("Rendered");
                    ExpirePreview(true);
                    activeViewport.DisplayMode = dMode;
                }
            }
            // Output N is set only when the solve reaches this line.
            DA.SetDataList(0, imageList);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ViewCaptureIcon;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("DEDBDFA2-B804-4050-A0A3-B2EC27766BFA");
    }
}
