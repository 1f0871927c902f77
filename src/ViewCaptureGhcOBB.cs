/*
 * Captures a Rhino view to a PNG file from inside a Grasshopper definition and reports the written
 * file names and the save folder. SolveInstance reads the capture settings, resolves a target
 * folder and base name, and captures only when the capture flag is true and a view is supplied.
 * The save folder comes from the folder input, the .gh file's directory or a "tmp" subfolder
 * beside it. The context menu can wire panels and toggles to the unconnected settings inputs and a
 * panel to the file-name output. It can also switch saving into the tmp folder and empty that
 * folder. The tmp choice lives in the instance fields tmpFolder, saveFolder and tmp_ON, which the
 * menu handlers set and SolveInstance reads.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Render;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    [Obsolete]
    public class ViewCaptureGhcOBB : GH_Component
    {
        public ViewCaptureGhcOBB()
          : base("视图截图*旧", "ViewCaptureOBB", "Capture view. If error occurs, switch to view manually once.", "DM", "视图")
        {
        }

        /// <summary>
        /// Hidden exposure keeps this component off the toolbar while documents that already
        /// contain it can still use it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Path of the "tmp" folder beside the saved .gh file; set only by the tmp menu item, so it
        /// stays null until that item is clicked.
        /// </summary>
        private string tmpFolder;
        /// <summary>
        /// Folder reported on output 1; recomputed on every solve and also set by the tmp menu
        /// item.
        /// </summary>
        private string saveFolder;
        /// <summary>
        /// Folder input for the current solve, reset to null when input 1 has no data so the
        /// document folder is used instead.
        /// </summary>
        private string imageFolder;
        /// <summary>
        /// Base file name input, reset to null when input 2 has no data so a default name is used.
        /// </summary>
        private string imageName;
        /// <summary>
        /// Holds the panel created for output 0; SetGhc adds to it only when it is empty, so it
        /// never holds more than one panel.
        /// </summary>
        private List<GH_Panel> panelExist = new List<GH_Panel>();
        /// <summary>
        /// When true and no folder is supplied, captures go to tmpFolder instead of the .gh file's
        /// directory; flipped by the tmp menu item.
        /// </summary>
        bool tmp_ON = false;

        /// <summary>
        /// Wires a panel to output 0, placed 50 units right of and 18 units above the output grip,
        /// so the captured file names become visible on the canvas.
        /// </summary>
        private void SetGhc()
        {
            // Output 0 is the list of written file names.
            IGH_Param param = Params.Output[0];
            // If the tracked panel is no longer in the document (for example the user deleted it),
            // the same panel instance is added back and rewired instead of creating a second one.
            if (panelExist.Count > 0)
                if (OnPingDocument().FindObject<GH_Panel>(panelExist[0].InstanceGuid, false) == null)
                {
                    panelExist[0].Name = param.Name;
                    panelExist[0].NickName = param.Name;
                    panelExist[0].Properties.DrawPaths = false;
                    panelExist[0].Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X + 50f, (float)param.Attributes.Pivot.Y - 18f);
                    panelExist[0].Attributes.Bounds = new RectangleF(0f, 0f, 60f, 20f);
                    ExpireSolution(true);
                    // The panel is added to the document before AddSource wires it to the output,
                    // so it picks up the output's values when the solution reruns.
                    OnPingDocument().AddObject(panelExist[0], false, int.MaxValue);
                    panelExist[0].AddSource(param);
                    // With full canvas names turned on, the nickname is replaced by the full name
                    // so the panel caption matches that canvas setting.
                    if (CentralSettings.CanvasFullNames)
                        panelExist[0].NickName = panelExist[0].Name;
                    ExpireSolution(true);
                }
            // Runs on the first call; the new panel is stored in panelExist so later calls take
            // the branch above instead.
            if (panelExist.Count == 0)
            {
                GH_Panel gh_Panel = new GH_Panel();
                gh_Panel.CreateAttributes();
                gh_Panel.Name = param.Name;
                gh_Panel.NickName = param.Name;
                gh_Panel.Properties.DrawPaths = false;
                gh_Panel.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X + 50f, (float)param.Attributes.Pivot.Y - 18f);
                gh_Panel.Attributes.Bounds = new RectangleF(0f, 0f, 60f, 20f);
                ExpireSolution(true);
                ExpireSolution(true);
                OnPingDocument().AddObject(gh_Panel, false, int.MaxValue);
                gh_Panel.AddSource(param);
                if (CentralSettings.CanvasFullNames)
                    gh_Panel.NickName = gh_Panel.Name;
                ExpireSolution(true);
                panelExist.Add(gh_Panel);
            }
        }

        /// <summary>
        /// Adds three menu items: one that wires the settings inputs to canvas controls, one that
        /// toggles saving into the tmp folder, and one that empties that folder.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var onoffButton = new ToolStripMenuItem();
            onoffButton.Text = "自动展开电池";
            onoffButton.Click += (object o, EventArgs e) => 
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Inputs 3 to 5 (width, height, passes) each get a panel 110 units left of
                    // their grip, but only when nothing is connected to that input yet, so
                    // connected sources are never replaced.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param1 = Params.Input[3];
                        GH_Panel panel1 = new GH_Panel();
                        panel1.CreateAttributes();
                        panel1.Name = param1.Name;
                        panel1.NickName = param1.Name;
                        panel1.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Integer> persistentParam1 = param1 as GH_PersistentParam<GH_Integer>;
                        // The panel text is seeded from the first item of the first branch of the
                        // input's persistent data, which exists because the input was registered
                        // with a default value, so the panel starts at the current setting.
                        panel1.SetUserText(persistentParam1.PersistentData.Branches[0][0].Value.ToString()); 
                        panel1.Attributes.Pivot = new PointF((float)param1.Attributes.Pivot.X - 110f, (float)param1.Attributes.Pivot.Y - 18f);
                        panel1.Attributes.Bounds = new RectangleF(0f, 0f, 60f, 20f);
                        doc.AddObject(panel1, false, int.MaxValue);
                        param1.AddSource(panel1);                        
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param1 = Params.Input[4];
                        GH_Panel panel1 = new GH_Panel();
                        panel1.CreateAttributes();
                        panel1.Name = param1.Name;
                        panel1.NickName = param1.Name;
                        panel1.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Integer> persistentParam1 = param1 as GH_PersistentParam<GH_Integer>;
                        panel1.SetUserText(persistentParam1.PersistentData.Branches[0][0].Value.ToString()); 
                        panel1.Attributes.Pivot = new PointF((float)param1.Attributes.Pivot.X - 110f, (float)param1.Attributes.Pivot.Y - 18f);
                        panel1.Attributes.Bounds = new RectangleF(0f, 0f, 60f, 20f);
                        doc.AddObject(panel1, false, int.MaxValue);
                        param1.AddSource(panel1);                        
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param1 = Params.Input[5];
                        GH_Panel panel1 = new GH_Panel();
                        panel1.CreateAttributes();
                        panel1.Name = param1.Name;
                        panel1.NickName = param1.Name;
                        panel1.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Integer> persistentParam1 = param1 as GH_PersistentParam<GH_Integer>;
                        panel1.SetUserText(persistentParam1.PersistentData.Branches[0][0].Value.ToString()); 
                        panel1.Attributes.Pivot = new PointF((float)param1.Attributes.Pivot.X - 110f, (float)param1.Attributes.Pivot.Y - 18f);
                        panel1.Attributes.Bounds = new RectangleF(0f, 0f, 60f, 20f);
                        doc.AddObject(panel1, false, int.MaxValue);
                        param1.AddSource(panel1);
                    }
                    // Inputs 6 to 8 (transparent background, sequence numbering, capture) get
                    // boolean toggles 140 units left of their grip, set to the current persistent
                    // value.
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param1 = Params.Input[6];
                        GH_BooleanToggle panel1 = new GH_BooleanToggle();
                        panel1.CreateAttributes();
                        panel1.Attributes.Pivot = new PointF((float)param1.Attributes.Pivot.X - 140f, (float)param1.Attributes.Pivot.Y - 11f);
                        panel1.Name = param1.Name;
                        panel1.NickName = param1.Name;
                        GH_PersistentParam<GH_Boolean> persistentParam1 = param1 as GH_PersistentParam<GH_Boolean>;
                        panel1.Value = persistentParam1.PersistentData.Branches[0][0].Value; 
                        doc.AddObject(panel1, false, int.MaxValue);
                        param1.AddSource(panel1);                        
                    }
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param param1 = Params.Input[7];
                        GH_BooleanToggle panel1 = new GH_BooleanToggle();
                        panel1.CreateAttributes();
                        panel1.Attributes.Pivot = new PointF((float)param1.Attributes.Pivot.X - 140f, (float)param1.Attributes.Pivot.Y - 11f);
                        panel1.Name = param1.Name;
                        panel1.NickName = param1.Name;
                        GH_PersistentParam<GH_Boolean> persistentParam1 = param1 as GH_PersistentParam<GH_Boolean>;
                        panel1.Value = persistentParam1.PersistentData.Branches[0][0].Value; 
                        doc.AddObject(panel1, false, int.MaxValue);
                        param1.AddSource(panel1);                        
                    }
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param param1 = Params.Input[8];
                        GH_BooleanToggle panel1 = new GH_BooleanToggle();
                        panel1.CreateAttributes();
                        panel1.Attributes.Pivot = new PointF((float)param1.Attributes.Pivot.X - 140f, (float)param1.Attributes.Pivot.Y - 11f);
                        panel1.Name = param1.Name;
                        panel1.NickName = param1.Name;
                        GH_PersistentParam<GH_Boolean> persistentParam1 = param1 as GH_PersistentParam<GH_Boolean>;
                        panel1.Value = persistentParam1.PersistentData.Branches[0][0].Value; 
                        doc.AddObject(panel1, false, int.MaxValue);
                        param1.AddSource(panel1);                        
                    }
                    // After the inputs are wired, the output panel is added or restored and the
                    // component is re-solved so the new sources take effect.
                    SetGhc();
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(onoffButton);
            var tmpChecker = new ToolStripMenuItem();
            tmpChecker.Text = "选择...\\tmp文件夹";
            // The check mark reflects tmp_ON at the moment the menu is built.
            tmpChecker.Checked = tmp_ON;
            tmpChecker.Click += (object o, EventArgs e) => 
            {
                // The tmp folder is created beside the saved .gh file on first use; an unsaved
                // document has no folder to put it in, so an error is shown and nothing changes.
                if (!Directory.Exists(tmpFolder))
                {
                    var doc = OnPingDocument();
                    if (!doc.IsFilePathDefined)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "请先保存此gh文件。Save this gh file first.");
                        return;
                    }
                    string docFilePath = Path.GetDirectoryName(doc.FilePath);
                    tmpFolder = Path.Combine(docFilePath, "tmp");
                    Directory.CreateDirectory(tmpFolder);                    
                }
                saveFolder = tmpFolder;
                // Each click flips the mode, so a second click returns saving to the document
                // folder.
                tmp_ON = !tmp_ON;
                ExpireSolution(true);
            };
            menu.Items.Add(tmpChecker);
            var clearTmpButton = new ToolStripMenuItem();
            clearTmpButton.Text = "清空tmp文件夹";
            clearTmpButton.Click += (object o, EventArgs e) =>
            {
                // Deletes every file and, recursively, every subfolder inside the tmp folder, but
                // keeps the tmp folder itself; does nothing if the folder was never created.
                if (Directory.Exists(tmpFolder))
                {
                    DirectoryInfo tmpFolderInfo = new DirectoryInfo(tmpFolder);
                    foreach(var fi in tmpFolderInfo.GetFiles())
                    {
                        fi.Delete();
                    }
                    foreach(var di in tmpFolderInfo.GetDirectories()) 
                    {
                        di.Delete(true);
                    }
                }
                ExpireSolution(true);
            };
            menu.Items.Add(clearTmpButton);
        }

        /// <summary>
        /// Registers ten inputs; the indices used in the menu handlers and SolveInstance depend on
        /// this order.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("视图", "V", "RhinoView", GH_ParamAccess.item);
            pManager.AddTextParameter("文件夹*", "F*", "If leave it empty, images will be saved in the same folder of this .gh file.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件名*", "N*", "If leave it empty, image's name is auto generated.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "The width of image.", GH_ParamAccess.item, 3000);
            pManager.AddIntegerParameter("高", "H", "The Height of image", GH_ParamAccess.item, 3000);
            pManager.AddIntegerParameter("耗时", "P", "Real time Render Passes", GH_ParamAccess.item, 10);
            pManager.AddBooleanParameter("去背景", "B", "True = Transparent background", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("加序号", "S", "WARNING! FALSE = Replace last capture, TRUE = Save captures in sequence", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("截图", "C", "True = Capture image of the custom view.", GH_ParamAccess.item, false);
            // Input 9 is never read in SolveInstance; a change to it only causes a new solve,
            // which captures again if input 8 is true.
            pManager.AddNumberParameter("触发", "T", "Use a changing number to trigger capture action, other inputs alse can trigger save action.", GH_ParamAccess.item, 0.0);
            // View, folder and name are optional, so missing values fall back to a warning or a
            // default path rather than blocking the solve.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output 0 lists the candidate names checked and written during the last capture;
            // output 1 gives the folder in use.
            pManager.AddTextParameter("文件名", "N", "Fullname", GH_ParamAccess.list);
            pManager.AddTextParameter("文件夹", "F", "Save folder", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rhino.Display.RhinoView view = null;
            // These defaults are overwritten by GetData; a missing width, height, passes or flag
            // value ends the solve early with no outputs set.
            int width = 1;
            int height = 1;
            int passes = 10;
            bool transparent = false;
            bool doInSequence = false;
            bool capture = false;
            // A missing view only raises a warning; folder resolution still runs and output 1 is
            // still set, but no capture happens.
            if (!DA.GetData(0, ref view)){
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "视图未输入。Input View CANNOT find.");
            }
            if (!DA.GetData(1, ref imageFolder)) imageFolder = null;
            if (!DA.GetData(2, ref imageName)) imageName = null;
            if (!DA.GetData(3, ref width)) return;
            if (!DA.GetData(4, ref height)) return;
            if (!DA.GetData(5, ref passes)) return;
            if (!DA.GetData(6, ref transparent)) return;
            if (!DA.GetData(7, ref doInSequence)) return;
            if (!DA.GetData(8, ref capture)) return;
            GH_Document doc = OnPingDocument();
            string namefull;
            #region 寻址
            // With no folder input, the document must be saved, because both the save folder and
            // the default base name come from the .gh file path.
            if (imageFolder == null)
            {
                if (!doc.IsFilePathDefined)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "请先保存此gh文件，或添加导出文件夹和文件名。Save this gh file first, ratherwise provide output folder and name.");
                    return;
                }
                string docFilePath = Path.GetDirectoryName(doc.FilePath);
                if (!tmp_ON)
                    saveFolder = docFilePath;
                else
                    saveFolder = tmpFolder;
                // Makes sure the chosen folder exists before any image is written to it.
                Directory.CreateDirectory(saveFolder);
                //gh文件名
                string name = Path.GetFileNameWithoutExtension(doc.FilePath);
                // Example: for a document saved as a.gh with no name input and sequence numbering
                // off, the capture is written as a_Capture.png in the save folder.
                if (imageName == null)
                    namefull = Path.Combine(saveFolder, name);
                else
                    namefull = Path.Combine(saveFolder, imageName);                
            }
            else
            {
                // A supplied folder must already exist; unlike the document folder, it is not
                // created.
                if (!Directory.Exists(imageFolder))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Path does NOT exist.");
                    return;
                }
                saveFolder = imageFolder;
                // With a folder but no name, the base name is "unnamed", giving files such as
                // unnamed_0.png.
                if (imageName == null)
                    namefull = Path.Combine(imageFolder, "unnamed");
                else
                    namefull = Path.Combine(imageFolder, imageName);
            }
            // The folder is sent before the capture step, so output 1 is set even when nothing is
            // captured.
            DA.SetData(1, saveFolder);//把地址推送出去，置前
            #endregion
            List<string> outNamefull = new List<string>();
            // Capturing needs both the capture flag and a view; otherwise output 0 gets an empty
            // list.
            if (capture && view != null)
            {
                {
                    var realtime = view.RealtimeDisplayMode;
                    // The view's current pass limit is stored so it can be restored once the
                    // capture is done; 0 is used when the view has no realtime display mode.
                    int passesOri = realtime != null ? realtime.MaxPasses : 0;
                    if (realtime != null)
                    {
                        // While capturing, the realtime viewport is paused and limited to 2 passes
                        // with post effects on, leaving the pass count to the capture's own
                        // RealtimeRenderPasses setting.
                        realtime.PostEffectsOn = true;
                        realtime.MaxPasses = 2;
                        realtime.Paused = true;
                    }
                    //截图
                    ViewCapture viewCapture = new ViewCapture();
                    viewCapture.Width = width;
                    viewCapture.Height = height;
                    // Grid, axes and screen-item scaling are turned off so the image shows only
                    // the model at the requested pixel size.
                    viewCapture.ScaleScreenItems = false;
                    viewCapture.DrawAxes = false;
                    viewCapture.DrawGrid = false;
                    viewCapture.DrawGridAxes = false;
                    viewCapture.TransparentBackground = transparent;
                    viewCapture.RealtimeRenderPasses = passes;
                    Bitmap image = viewCapture.CaptureToBitmap(view);
                    //保存图像
                    string bitmapFullName;
                    // Without sequence numbering the fixed name base_Capture.png is written each
                    // time, replacing the previous capture.
                    if (!doInSequence)
                    {
                        bitmapFullName = string.Format("{0}_{1}.png", namefull, "Capture");
                        image.Save(bitmapFullName, ImageFormat.Png);
                        outNamefull.Add(bitmapFullName);
                    }
                    else
                    {
                        // With sequence numbering the first free name is used, starting at
                        // base_0.png and then trying base_1.png, base_2.png and so on.
                        bitmapFullName = string.Format("{0}_0.png", namefull);
                        outNamefull.Add(bitmapFullName);
                        if (File.Exists(bitmapFullName))
                        {
                            // Example: if a_0.png and a_1.png exist, the loop checks a_1 (taken)
                            // and then a_2 (free) and saves a_2.png; every checked name is added
                            // to the output list, so it ends as a_0, a_1, a_2.
                            for (int i = 1; i < int.MaxValue; i++)
                            {
                                string readyName = string.Format("{0}_{1}.png", namefull, i.ToString());
                                outNamefull.Add(readyName);
                                if (readyName == bitmapFullName)
                                    return;
                                else
                                {
                                    if (!File.Exists(readyName))
                                    {
                                        bitmapFullName = readyName;
                                        break;
                                    }
                                }
                            }
                        }
                        image.Save(bitmapFullName, ImageFormat.Png);
                    }
                    // The bitmap is disposed after saving to release its pixel memory, since a
                    // large capture (3000 by 3000 by default) holds a lot of it.
                    image.Dispose();
                    //还原视图，后置
                    if (realtime != null)
                    {
                        // Restores the stored pass limit and un-pauses the viewport so interactive
                        // rendering continues as it was before the capture.
                        realtime.MaxPasses = passesOri;
                        realtime.Paused = false;
                    }
                }
            }
            DA.SetDataList(0, outNamefull);//图片名称推送

        }

        /// <summary>
        /// Returning null leaves the component with no icon image.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// This fixed GUID identifies the component type in saved documents, so changing it would
        /// stop existing files from finding this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("2FBD03FA-59AC-44EB-83EC-CA0CC7794144");
    }
}
