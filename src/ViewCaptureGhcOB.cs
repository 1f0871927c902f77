/*
 * Renders a given Rhino view to a PNG file of chosen pixel size when the capture toggle is true,
 * and outputs the resulting file path list. SolveInstance reads the inputs in registration order
 * and stops on any missing required value. It builds a file prefix from the folder and name
 * inputs, or from the saved .gh file's location, then briefly limits and pauses the view's
 * realtime display mode around the capture. The image goes either to one fixed "_Capture" file or
 * to the first unused numbered file. A context-menu item wires panels and toggles to unconnected
 * parameters and then re-solves.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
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
    /// <summary>
    /// Component to capture custom view.
    /// </summary>
    public class ViewCaptureGhcOB : GH_Component
    {
        public ViewCaptureGhcOB()
          : base("视图截图*旧", "ViewCaptureOB", "Capture view. If error occurs, switch to view manually once.", "RENRITIA", "视图") { }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// For width and height (inputs 3 and 4) with no source, adds a panel placed 110 units left
        /// and 19 up of the input and seeded with its persistent value. For inputs 5 to 7 it adds a
        /// boolean toggle 140 left and 11 up, seeded the same way. It also adds a panel fed by the
        /// output, then expires the solution so the new sources take effect. It reads
        /// Branches[0][0], which relies on the defaults registered in RegisterInputParams.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        { ToolStripMenuItem item = new ToolStripMenuItem(); item.Text = "自动展开电池"; item.Click += (o, e) => { GH_Document doc = OnPingDocument(); if (doc != null) { if (Params.Input[3].SourceCount == 0) { IGH_Param param = Params.Input[3]; GH_Panel panel = new GH_Panel(); panel.CreateAttributes(); panel.Name = param.Name; panel.NickName = param.Name; panel.Properties.DrawPaths = false; GH_PersistentParam<GH_Integer> p = param as GH_PersistentParam<GH_Integer>; panel.SetUserText(p.PersistentData.Branches[0][0].Value.ToString()); panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19); panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20); doc.AddObject(panel, false, int.MaxValue); param.AddSource(panel); }; if (Params.Input[4].SourceCount == 0) { IGH_Param param = Params.Input[4]; GH_Panel panel = new GH_Panel(); panel.CreateAttributes(); panel.Name = param.Name; panel.NickName = param.Name; panel.Properties.DrawPaths = false; GH_PersistentParam<GH_Integer> p = param as GH_PersistentParam<GH_Integer>; panel.SetUserText(p.PersistentData.Branches[0][0].Value.ToString()); panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19); panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20); doc.AddObject(panel, false, int.MaxValue); param.AddSource(panel); }; if (Params.Input[5].SourceCount == 0) { IGH_Param param = Params.Input[5]; GH_BooleanToggle toggle = new GH_BooleanToggle(); toggle.CreateAttributes(); toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11); toggle.Name = param.Name; toggle.NickName = param.Name; GH_PersistentParam<GH_Boolean> p = param as GH_PersistentParam<GH_Boolean>; toggle.Value = p.PersistentData.Branches[0][0].Value; doc.AddObject(toggle, false, int.MaxValue); param.AddSource(toggle); }; if (Params.Input[6].SourceCount == 0) { IGH_Param param = Params.Input[6]; GH_BooleanToggle toggle = new GH_BooleanToggle(); toggle.CreateAttributes(); toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11); toggle.Name = param.Name; toggle.NickName = param.Name; GH_PersistentParam<GH_Boolean> p = param as GH_PersistentParam<GH_Boolean>; toggle.Value = p.PersistentData.Branches[0][0].Value; doc.AddObject(toggle, false, int.MaxValue); param.AddSource(toggle); }; if (Params.Input[7].SourceCount == 0) { IGH_Param param = Params.Input[7]; GH_BooleanToggle toggle = new GH_BooleanToggle(); toggle.CreateAttributes(); toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11); toggle.Name = param.Name; toggle.NickName = param.Name; GH_PersistentParam<GH_Boolean> p = param as GH_PersistentParam<GH_Boolean>; toggle.Value = p.PersistentData.Branches[0][0].Value; doc.AddObject(toggle, false, int.MaxValue); param.AddSource(toggle); }; if (Params.Output[0].SourceCount == 0) { IGH_Param param = Params.Output[0]; GH_Panel panel = new GH_Panel(); panel.CreateAttributes(); panel.Name = param.Name; panel.NickName = param.Name; panel.Properties.DrawPaths = false; panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X + 50, param.Attributes.Pivot.Y - 18); panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20); doc.AddObject(panel, false, int.MaxValue); panel.AddSource(Params.Output[0]); }; this.ExpireSolution(true); } }; menu.Items.Add(item); }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Generic input; GetData must convert the value to a RhinoView, and SolveInstance
            // returns early if it cannot.
            pManager.AddGenericParameter("视图", "V", "RhinoView", GH_ParamAccess.item);
            pManager.AddTextParameter("文件夹*", "F*", "If leave it empty, images will be saved in the same folder of this .gh file.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件名*", "N*", "If leave it empty, image's name is auto generated.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "The width of image.", GH_ParamAccess.item, 3000);
            pManager.AddIntegerParameter("高", "H", "The Height of image", GH_ParamAccess.item, 3000);
            pManager.AddBooleanParameter("去背景", "B", "True = Transparent background", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("加序号", "S", "WARNING! FALSE = Replace last capture, TRUE = Save captures in sequence", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("截图", "C", "True = Capture image of the custom view.", GH_ParamAccess.item, false);
            // SolveInstance never reads index 8; changing its value only expires the component,
            // which forces a new capture while C is true.
            pManager.AddNumberParameter("触发", "T", "Use a changing number to trigger capture action, other inputs alse can trigger save action.", GH_ParamAccess.item, 0);
            // Only folder and name may be left unconnected; the rest have defaults or stop the
            // solve.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }
        /// <summary>
        /// List access because numbered saving can report several paths.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddTextParameter("路径", "P", "Saved images.", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            RhinoView v = null;
            string directory = null;
            string name = null;
            int width = 0;
            int height = 0;
            bool transparent = false;
            bool indexed = false;
            bool solve = false;
            // A failed read leaves the output empty, so nothing is saved.
            if (!DA.GetData(0, ref v)) return;
            DA.GetData(1, ref directory);
            DA.GetData(2, ref name);
            if (!DA.GetData(3, ref width)) return;
            if (!DA.GetData(4, ref height)) return;
            if (!DA.GetData(5, ref transparent)) return;
            if (!DA.GetData(6, ref indexed)) return;
            // Capture runs only when C is true, so a false toggle produces no file and no output.
            if (!DA.GetData(7, ref solve) || !solve) return;
            GH_Document document = OnPingDocument();
            string prefix;
            // Directory stays null when the optional folder input has no data.
            if (directory == null) 
            {
                // Without a saved .gh file there is no folder to fall back on, so the solve stops
                // with a warning.
                if (!document.IsFilePathDefined) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Set the input Path, or save current .gh file as exporting path."); return; } 
                string directoryPath = Path.GetDirectoryName(document.FilePath);
                string fileName = Path.GetFileNameWithoutExtension(document.FilePath);
                // Example: for folder\plan.gh with no name, the prefix is folder\plan and a
                // non-indexed save writes folder\plan_Capture.png.
                if (name == null) prefix = Path.Combine(directoryPath, fileName); else prefix = Path.Combine(directoryPath, name);
            }
            else { 
                if (!Directory.Exists(directory)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input Path does NOT exist."); return; }
                // With a folder but no name, files start with "unnamed", e.g. unnamed_Capture.png.
                if (name == null) prefix = Path.Combine(directory, "unnamed"); else prefix = Path.Combine(directory, name);
            }
            RealtimeDisplayMode realTimeMode = v.RealtimeDisplayMode;
            // The current MaxPasses value is kept so it can be restored after the capture.
            int lastPasses = realTimeMode != null ? realTimeMode.MaxPasses : 0;
            if (realTimeMode != null)
            {
                // Pausing with two passes and post effects on keeps the realtime renderer from
                // running during the capture.
                realTimeMode.PostEffectsOn = true;
                realTimeMode.MaxPasses = 2;
                realTimeMode.Paused = true;
            }
            ViewCapture vc = new ViewCapture();
            vc.Width = width;
            vc.Height = height;
            // Screen items, axes and grid are turned off so the image shows only the scene at the
            // requested pixel size.
            vc.ScaleScreenItems = false;
            vc.DrawAxes = false;
            vc.DrawGrid = false;
            vc.DrawGridAxes = false;
            vc.TransparentBackground = transparent;
            // Sets the number of realtime render passes used for the capture itself, separate from
            // the view's MaxPasses above.
            vc.RealtimeRenderPasses = 10;
            Bitmap bmp = vc.CaptureToBitmap(v);
            List<string> paths = new List<string>();
            string path;
            // Non-indexed mode always writes the same name and overwrites the previous capture.
            if (!indexed) {
                path = string.Format("{0}_{1}.png", prefix, "Capture");
                bmp.Save(path, ImageFormat.Png);
                paths.Add(path);
            }
            else {
                // Indexed mode first tries suffix _0, then _1, _2 and so on until a name is free.
                path = string.Format("{0}_0.png", prefix);
                paths.Add(path);
                if (File.Exists(path)) 
                {
                    for (int i = 1; i < int.MaxValue; i++) 
                    {
                        string tmp = string.Format("{0}_{1}.png", prefix, i.ToString());
                        // Every candidate name checked is added to the output. Example: if _0 and
                        // _1 exist, the output is [_0, _1, _2] and the image is saved as _2.
                        paths.Add(tmp);
                        if (tmp == path) return;
                        if (!File.Exists(tmp)) { path = tmp; break; }
                    }
                }
                bmp.Save(path, ImageFormat.Png);
            }
            // The bitmap is disposed once saved to release its memory.
            bmp.Dispose();
            // Restores the saved MaxPasses and resumes realtime rendering paused before the
            // capture.
            if (realTimeMode != null)
            {
                realTimeMode.MaxPasses = lastPasses;
                realTimeMode.Paused = false;
            }
            DA.SetDataList(0, paths);
        }
        protected override System.Drawing.Bitmap Icon { get => null; }
        /// <summary>
        /// This GUID identifies the component in saved .gh files, so changing it breaks loading of
        /// existing definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("23eca176-446d-4729-a307-2871e358497f"); }
}
