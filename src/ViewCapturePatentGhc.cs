/*
 * Frames a box in a dedicated Rhino view, applies a display mode, and, when the capture input is
 * true, saves eight PNG images, one per standard projection, with their paths as output.
 * SolveInstance reads the nine inputs by index, builds a file path prefix from the folder and name
 * inputs or from the saved .gh file's location, finds or creates the view titled
 * Patent_TwoPointPerspective, then inflates the box and zooms onto it. A context menu item
 * connects panels and toggles to unconnected inputs 3 to 8, seeded with their current values, and
 * re-solves. A capture reprojects that one view for all eight images and then closes it.
 */
using RENRITIA.DMClass;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class ViewCapturePatentGhc : GH_Component
    {
        public ViewCapturePatentGhc()
          : base("视图专利图片", "ViewCapturePatent", "Capture viewports for patent use. If error occurs, switch to view manually once.", "RENRITIA", "视图")
        {
        }

        /// <summary>
        /// Places the component in the fifth exposure group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem toggleTraceItem = new ToolStripMenuItem();
            toggleTraceItem.Text = "自动展开电池";

            // Each of inputs 3 to 8 that has no source gets a new object placed left of its grip,
            // preloaded with the first item of the input's persistent data so current settings
            // carry over; inputs that already have a source are left untouched.
            toggleTraceItem.Click += (o, e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    if (this.Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param inputParam = this.Params.Input[3];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = inputParam.Name;
                        panel.NickName = inputParam.Name;
                        panel.Properties.DrawPaths = false;
                        // The cast matches the integer parameter registered at index 3, so the
                        // panel starts with its stored value, 3000 by default.
                        GH_PersistentParam<GH_Integer> integer = inputParam as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(integer.PersistentData.Branches[0][0].Value.ToString());
                        // Places the 60x20 panel 110 units left of and 19 units above the input's
                        // pivot.
                        panel.Attributes.Pivot = new System.Drawing.PointF(inputParam.Attributes.Pivot.X - 110f, inputParam.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false);
                        inputParam.AddSource(panel);
                    }

                    if (this.Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param inputParam = this.Params.Input[4];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = inputParam.Name;
                        panel.NickName = inputParam.Name;
                        panel.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Integer> integer = inputParam as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(integer.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(inputParam.Attributes.Pivot.X - 110f, inputParam.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false);
                        inputParam.AddSource(panel);
                    }

                    if (this.Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param inputParam = this.Params.Input[5];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new System.Drawing.PointF(inputParam.Attributes.Pivot.X - 110f, inputParam.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        panel.Name = inputParam.Name;
                        panel.NickName = inputParam.Name;
                        panel.Properties.DrawPaths = false;
                        // Same pattern as the integer inputs, but reads a GH_Number so the scale
                        // factor, 0.1 by default, becomes the panel text.
                        GH_PersistentParam<GH_Number> number = inputParam as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(number.PersistentData.Branches[0][0].Value.ToString());
                        doc.AddObject(panel, false);
                        inputParam.AddSource(panel);
                    }

                    if (this.Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param inputParam = this.Params.Input[6];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = inputParam.Name;
                        panel.NickName = inputParam.Name;
                        panel.Properties.DrawPaths = false;
                        // Copies the display mode name, "Rendered" by default, into the panel.
                        GH_PersistentParam<GH_String> number = inputParam as GH_PersistentParam<GH_String>;
                        panel.SetUserText(number.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(inputParam.Attributes.Pivot.X - 110f, inputParam.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false);
                        inputParam.AddSource(panel);
                    }

                    if (this.Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param inputParam = this.Params.Input[7];
                        // Boolean inputs get a toggle instead of a panel, offset 140 units left
                        // and 11 up, with its state taken from the stored boolean.
                        GH_BooleanToggle panel = new GH_BooleanToggle();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new System.Drawing.PointF(inputParam.Attributes.Pivot.X - 140f, inputParam.Attributes.Pivot.Y - 11);
                        panel.Name = inputParam.Name;
                        panel.NickName = inputParam.Name;
                        GH_PersistentParam<GH_Boolean> number = inputParam as GH_PersistentParam<GH_Boolean>;
                        panel.Value = number.PersistentData.Branches[0][0].Value;
                        doc.AddObject(panel, false);
                        inputParam.AddSource(panel);

                    }

                    if (this.Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param inputParam = this.Params.Input[8];
                        GH_BooleanToggle panel = new GH_BooleanToggle();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new System.Drawing.PointF(inputParam.Attributes.Pivot.X - 140f, inputParam.Attributes.Pivot.Y - 11);
                        panel.Name = inputParam.Name;
                        panel.NickName = inputParam.Name;
                        GH_PersistentParam<GH_Boolean> number = inputParam as GH_PersistentParam<GH_Boolean>;
                        panel.Value = number.PersistentData.Branches[0][0].Value;
                        doc.AddObject(panel, false);
                        inputParam.AddSource(panel);

                    }


                    // Recomputing at once makes the solution read from the newly connected
                    // sources.
                    this.ExpireSolution(true);
                }
            };

            
            menu.Items.Add(toggleTraceItem);
            
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Registration order fixes indices 0 to 8, which SolveInstance and the menu handler's
            // Input[3] to Input[8] casts rely on, so reordering means updating both. The box has
            // no default, so the component stops until one is supplied.
            pManager.AddBoxParameter("物件框体", "B", "If adds a bounding box, the view will follow it.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件夹*", "F*", "If leave it empty, images will be saved in the same folder of this .gh file.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件名", "N*", "If leave it empty, image's name is auto generated.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "The width of image", GH_ParamAccess.item, 3000);
            pManager.AddIntegerParameter("高", "H", "The Height of image", GH_ParamAccess.item, 3000);
            pManager.AddNumberParameter("缩放", "S", "Scale factor", GH_ParamAccess.item, 0.1);
            pManager.AddTextParameter("显示模式", "M", "Load Rhino display mode: Wireframe, Shaded, Rendered, Ghosted, XRay, Technical, Artistic, Pen, Arctic, Raytraced, ...", GH_ParamAccess.item, "Rendered");
            pManager.AddBooleanParameter("去背景", "B", "True = Transparent background", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("截图", "C", "True = Capture image of view", GH_ParamAccess.item, false);

            // Only folder and name are optional; when unset, GetData leaves them null, which
            // SolveInstance reads as deriving the location from the .gh file or using a default
            // name.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Stays empty unless a capture runs, because SetDataList is called only inside the
            // capture branch.
            pManager.AddTextParameter("路径", "P", "Saved images", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Box boxObj = Box.Empty;
            string folder = null;
            string name = null;
            int width = 0;
            int height = 0;
            double factor = 0;
            string displaymode = null;
            bool background = false;
            bool isRun = false;

            // Required inputs return early when missing, while the folder and name reads ignore
            // failure.
            if (!DA.GetData(0, ref boxObj)) return;
            DA.GetData(1, ref folder);
            DA.GetData(2, ref name);
            if (!DA.GetData(3, ref width)) return;
            if (!DA.GetData(4, ref height)) return;
            if (!DA.GetData(5, ref factor)) return;
            if (!DA.GetData(6, ref displaymode)) return;
            if (String.IsNullOrWhiteSpace(displaymode))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input DisplayMode should not empty.");
                return;
            }
            if (!DA.GetData(7, ref background)) return;
            if (!DA.GetData(8, ref isRun)) return;

            var path = "";
            GH_Document doc = OnPingDocument();
            // With no folder, images go into a Patent subfolder beside the saved .gh file and are
            // named after that file unless a name is given; a definition saved as proj\chair.gh
            // yields the prefix proj\Patent\chair.
            if (folder == null)
            {
                if (!doc.IsFilePathDefined)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Set the input Path, or save current .gh file as exporting path.");
                    return;
                }
                string directoryPath = Path.GetDirectoryName(doc.FilePath);
                string newFolder = Path.Combine(directoryPath, "Patent");
                // CreateDirectory does nothing when the folder already exists, so repeated solves
                // are harmless.
                Directory.CreateDirectory(newFolder);
                string filename = Path.GetFileNameWithoutExtension(doc.FilePath);

                if(name == null)
                    path = Path.Combine(newFolder, filename);
                else
                    path = Path.Combine(newFolder, name);
            }
            else
            {
                // A supplied folder must already exist and is not created; without a name the
                // prefix ends in MyModel.
                if (!Directory.Exists(folder))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Path does NOT exist.");
                    return;
                }
                if (name == null)
                    path = Path.Combine(folder, "MyModel");
                else
                    path = Path.Combine(folder, name);
            }

            DisplayModeDescription displayMode = DisplayModeDescription.FindByName(displaymode);
            // An unknown mode name stops with an error before any view is created or moved.
            if (displayMode == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The DisplayMode is not found.");
                return;
            }

            var view = default(Rhino.Display.RhinoView);
            // Views come from Rhino's active document, not from the Grasshopper document.
            var views = Rhino.RhinoDoc.ActiveDoc.Views;
            if (views.Find("Patent_TwoPointPerspective", true) == null)
            {
                // A new view is a tenth of the capture size but at least 100 pixels per side;
                // 3000x3000 gives 300x300, and a width of 800 gives 100 rather than 80.
                int w = Math.Max(100, Convert.ToInt32(width * 0.1));
                int h = Math.Max(100, Convert.ToInt32(height * 0.1));
                view = views.Add("Patent_TwoPointPerspective", Rhino.Display.DefinedViewportProjection.Perspective, new Rectangle(0, 0, w, h), false);
            }
            else
            {
                view = views.Find("Patent_TwoPointPerspective", true);
            }

            
            // The margin is the box's X extent times the factor, and Inflate adds it on every
            // side; an X length of 500 with factor 0.1 inflates by 50, so each axis grows by 100.
            double moveDis = boxObj.X.Length * factor;

            boxObj.Inflate(moveDis);

            // Zoom and display mode are applied on every solve, even without a capture, so the
            // view follows the box.
            view.ActiveViewport.ZoomBoundingBox(boxObj.BoundingBox);
            view.ActiveViewport.DisplayMode = displayMode;


            var files = new List<string>();
            if (isRun)
            {
                // A realtime display mode is capped at 2 passes and paused during the captures,
                // and its earlier MaxPasses, or 0 when there is none, is restored afterwards.
                var rtdm = view.RealtimeDisplayMode;

                int maxPasses1 = rtdm?.MaxPasses ?? 0;
                if (rtdm != null)
                {
                    rtdm.MaxPasses = 2;
                    rtdm.Paused = true;
                }

                var cap = new Rhino.Display.ViewCapture();
                cap.Width = width;
                cap.Height = height;
                cap.ScaleScreenItems = false;
                cap.DrawAxes = false;
                cap.DrawGrid = false;
                cap.DrawGridAxes = false;
                cap.TransparentBackground = background;

                // Sets how many passes a realtime mode renders for each captured image.
                cap.RealtimeRenderPasses = 10;

                // The names only label the files, and the loop maps index i to projection i + 1,
                // so this order must follow the DefinedViewportProjection values from Top to
                // TwoPointPerspective.
                var views2 = new List<string>();
                views2.Add("Patent_Top");
                views2.Add("Patent_Bottom");
                views2.Add("Patent_Left");
                views2.Add("Patent_Right");
                views2.Add("Patent_Front");
                views2.Add("Patent_Back");
                views2.Add("Patent_Perspective");
                views2.Add("Patent_TwoPointPerspective");

                Bitmap bmp = null;
                for(int i = 0; i < views2.Count; i++)
                {
                    // For example, i = 0 gives value 1, Top, and i = 7 gives value 8,
                    // TwoPointPerspective.
                    Rhino.Display.DefinedViewportProjection viewType = (Rhino.Display.DefinedViewportProjection)(i + 1);
                    // Every pass reprojects the same view and keeps its name, then zooms onto the
                    // inflated box again; the display mode set before the loop is reused.
                    view.ActiveViewport.SetProjection(viewType, "Patent_TwoPointPerspective", true);
                    view.ActiveViewport.ZoomBoundingBox(boxObj.BoundingBox);


                    // The prefix gains the view label and extension, so proj\Patent\chair becomes
                    // proj\Patent\chair_Patent_Top.png; an existing file of that name is
                    // overwritten by Save.
                    var filename = string.Format("{0}_{1}.png", path, views2[i]);
                    bmp = cap.CaptureToBitmap(view);
                    // Writes 300 DPI into the PNG metadata without changing the pixel size set by
                    // width and height.
                    bmp.SetResolution(300, 300);
                    bmp.Save(filename, ImageFormat.Png);
                    files.Add(filename);
                }

                bmp.Dispose();

                if (rtdm != null)
                {
                    rtdm.MaxPasses = maxPasses1;
                    rtdm.Paused = false;
                }
                // Closing the view means the next solve creates it again, sized from the current
                // width and height.
                view.Close();
                DA.SetDataList(0, files);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Identifies this component type in saved definitions, so changing it stops existing files
        /// from finding the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("9f002ce6-d689-468e-be26-aea05e90cade");
    }
}
