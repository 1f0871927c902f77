/*
 * A Grasshopper component that finds or creates a named Rhino view once its add input is true, and
 * outputs that view. The view is created at the requested width and height, floating or docked
 * according to floatWin_ON. When a camera is supplied, the component also applies its target,
 * location, lens, projection, zoom, tilt and display mode. A context-menu command wires default
 * sources onto unconnected inputs and adds a capture component fed by the output. It then calls
 * Set, which keeps a single EnvironmentBackdropGhcOB on the canvas through envExist. A second menu
 * item flips floatWin_ON and re-solves.
 */
using System;
using Grasshopper.Kernel;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.DocObjects.Tables;
using System.Windows.Forms;
using Grasshopper;
using System.Drawing;
using Rhino;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Marked obsolete and hidden, so it stays out of the toolbar while definitions that already
    /// contain it still load and solve.
    /// </summary>
    [Obsolete]
    public class ViewAddGhcOB : GH_Component
    {
        /// <summary>
        /// Holds at most one backdrop component: Set adds one only when the list is empty and
        /// afterwards only re-inserts that same instance.
        /// </summary>
        List<EnvironmentBackdropGhcOB> envExist = new List<EnvironmentBackdropGhcOB>();
        /// <summary>
        /// Shared generator whose draws seed a fresh Random in Set, so repeated placements get
        /// different canvas offsets.
        /// </summary>
        Random random = new Random();

        /// <summary>
        /// Read only when a view is first created in SolveInstance; an existing view with the same
        /// name keeps its current floating state.
        /// </summary>
        bool floatWin_ON = true;
        public ViewAddGhcOB()
          : base("视图添加*旧", "ViewAddOB", "Create a view window", "DM", "视图")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Keeps one backdrop in the document. If the tracked instance is no longer found in the
        /// document, it is re-added below the name input. If none has been tracked yet, a new one
        /// is created, placed with a random offset and recorded. The two branches cannot both run
        /// in one call, because the list grows only at the end of the second branch. Set assumes
        /// OnPingDocument is non-null, which the menu handler checks before calling it.
        /// </summary>
        void Set()
        {
            if (envExist.Count > 0)
            {
                // Looks the tracked instance up by InstanceGuid; a null result means it has been
                // removed from the canvas.
                var output = this.OnPingDocument().FindObject<EnvironmentBackdropGhcOB>(envExist[0].InstanceGuid, false);

                if (output == null)
                {
                    // The re-added backdrop sits 35 units right of and 200 units below the grip of
                    // input 1, without the random offset used for a new one.
                    envExist[0].Attributes.Pivot = new PointF(this.Params.Input[1].Attributes.Pivot.X + 35, this.Params.Input[1].Attributes.Pivot.Y + 200);
                    this.OnPingDocument().AddObject(envExist[0], false, int.MaxValue);
                    // When the canvas shows full names, nicknames are replaced by names so the new
                    // object's labels match the rest of the canvas.
                    if (CentralSettings.CanvasFullNames)
                    {
                        envExist[0].NickName = envExist[0].Name;
                        foreach (var p in envExist[0].Params.Input)
                            p.NickName = p.Name;
                        foreach (var p in envExist[0].Params.Output)
                            p.NickName = p.Name;
                    }
                    ExpireSolution(true);
                }
            }
            if (envExist.Count == 0)
            {
                // random.Next(100) gives a seed from 0 to 99, and each rndSeed.Next(100) gives an
                // offset from 0 to 99. For example, with input 1's pivot at (100, 50), x falls
                // between 135 and 234 and y between 250 and 349.
                var rndSeed = new Random(random.Next(100));
                var viewAdd = new EnvironmentBackdropGhcOB();
                viewAdd.Attributes.Pivot = new PointF(this.Params.Input[1].Attributes.Pivot.X + 35 + rndSeed.Next(100), this.Params.Input[1].Attributes.Pivot.Y + 200 + rndSeed.Next(100));
                this.OnPingDocument().AddObject(viewAdd, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    viewAdd.NickName = viewAdd.Name;
                    foreach (var p in viewAdd.Params.Input)
                        p.NickName = p.Name;
                    foreach (var p in viewAdd.Params.Output)
                        p.NickName = p.Name;
                }
                ExpireSolution(true);
                // Recorded only after insertion, so the next Set call takes the first branch and
                // checks this instance instead of creating another.
                envExist.Add(viewAdd);
            }
        }
        protected override void AppendAdditionalComponentMenuItems
        (ToolStripDropDown menu)
        {
            ToolStripMenuItem openMenuItem = new ToolStripMenuItem()
            {
                Text = "自动展开电池"
            };
            // Each input with no source gets a default source, and a capture component is then
            // attached to the output. Every default takes the input's current persistent value, so
            // the canvas keeps solving with the same numbers, e.g. "DesignMaster", 800, 1000 and
            // "Rendered".
            openMenuItem.Click += (o, e) =>
            {
                GH_Document ghDocument = OnPingDocument();
                if (ghDocument != null)
                {
                    // Input 0 is optional and has no persistent value, so it gets a
                    // ViewCameraOrbitGhc component wired from that component's first output.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param point = Params.Input[0];
                        ViewCameraOrbitGhc viewCameraOrbitGho = new ViewCameraOrbitGhc();
                        viewCameraOrbitGho.CreateAttributes();
                        // Attributes must exist before Pivot is set, hence CreateAttributes first;
                        // the orbit component is placed 210 units left of and 34 below the camera
                        // grip.
                        viewCameraOrbitGho.Attributes.Pivot = new PointF(point.Attributes.Pivot.X - 210, point.Attributes.Pivot.Y + 34);
                        ghDocument.AddObject(viewCameraOrbitGho, false, int.MaxValue);
                        point.AddSource(viewCameraOrbitGho.Params.Output[0]);
                        if (CentralSettings.CanvasFullNames)
                        {
                            viewCameraOrbitGho.NickName = viewCameraOrbitGho.Name;
                            foreach (IGH_Param iGHParam in viewCameraOrbitGho.Params.Input)
                            {
                                iGHParam.NickName = iGHParam.Name;
                            }
                            foreach (IGH_Param iGHParam in viewCameraOrbitGho.Params.Output)
                            {
                                iGHParam.NickName = iGHParam.Name;
                            }
                        }
                        ExpireSolution(true);
                    }
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param iGH_Param = Params.Input[1];
                        Grasshopper.Kernel.Special.GH_Panel gH_Panel = new Grasshopper.Kernel.Special.GH_Panel();
                        gH_Panel.CreateAttributes();
                        gH_Panel.Name = iGH_Param.Name;
                        gH_Panel.NickName = iGH_Param.Name;
                        gH_Panel.Properties.DrawPaths = false;
                        // Inputs 1 and 4 are registered as text, so this cast matches GH_String.
                        // Branches[0][0] is the default registered in RegisterInputParams unless
                        // the user has changed it.
                        var ghPer = iGH_Param as GH_PersistentParam<GH_String>;
                        gH_Panel.SetUserText(ghPer.PersistentData.Branches[0][0].Value.ToString());
                        // Each panel sits 110 units left of and 19 above its grip, with a fixed 60
                        // by 20 bound.
                        gH_Panel.Attributes.Pivot = new PointF(iGH_Param.Attributes.Pivot.X - 110, iGH_Param.Attributes.Pivot.Y - 19);
                        gH_Panel.Attributes.Bounds = new RectangleF(0f, 0f, 60f, 20f);
                        ghDocument.AddObject(gH_Panel, false, int.MaxValue);
                        iGH_Param.AddSource(gH_Panel);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param iGH_Param = Params.Input[2];
                        Grasshopper.Kernel.Special.GH_Panel gH_Panel = new Grasshopper.Kernel.Special.GH_Panel();
                        gH_Panel.CreateAttributes();
                        gH_Panel.Name = iGH_Param.Name;
                        gH_Panel.NickName = iGH_Param.Name;
                        gH_Panel.Properties.DrawPaths = false;
                        // Inputs 2 and 3 are registered as integers, so the cast here and at input
                        // 3 uses GH_Integer instead of GH_String.
                        var ghPer = iGH_Param as GH_PersistentParam<GH_Integer>;
                        gH_Panel.SetUserText(ghPer.PersistentData.Branches[0][0].Value.ToString());
                        gH_Panel.Attributes.Pivot = new PointF(iGH_Param.Attributes.Pivot.X - 110, iGH_Param.Attributes.Pivot.Y - 19);
                        gH_Panel.Attributes.Bounds = new RectangleF(0f, 0f, 60f, 20f);
                        ghDocument.AddObject(gH_Panel, false, int.MaxValue);
                        iGH_Param.AddSource(gH_Panel);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param iGH_Param = Params.Input[3];
                        Grasshopper.Kernel.Special.GH_Panel gH_Panel = new Grasshopper.Kernel.Special.GH_Panel();
                        gH_Panel.CreateAttributes();
                        gH_Panel.Name = iGH_Param.Name;
                        gH_Panel.NickName = iGH_Param.Name;
                        gH_Panel.Properties.DrawPaths = false;
                        var ghPer = iGH_Param as GH_PersistentParam<GH_Integer>;
                        gH_Panel.SetUserText(ghPer.PersistentData.Branches[0][0].Value.ToString());
                        gH_Panel.Attributes.Pivot = new PointF(iGH_Param.Attributes.Pivot.X - 110, iGH_Param.Attributes.Pivot.Y - 19);
                        gH_Panel.Attributes.Bounds = new RectangleF(0f, 0f, 60f, 20f);
                        ghDocument.AddObject(gH_Panel, false, int.MaxValue);
                        iGH_Param.AddSource(gH_Panel);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param iGH_Param = Params.Input[4];
                        Grasshopper.Kernel.Special.GH_Panel gH_Panel = new Grasshopper.Kernel.Special.GH_Panel();
                        gH_Panel.CreateAttributes();
                        gH_Panel.Name = iGH_Param.Name;
                        gH_Panel.NickName = iGH_Param.Name;
                        gH_Panel.Properties.DrawPaths = false;
                        var ghPer = iGH_Param as GH_PersistentParam<GH_String>;
                        gH_Panel.SetUserText(ghPer.PersistentData.Branches[0][0].Value.ToString());
                        gH_Panel.Attributes.Pivot = new PointF(iGH_Param.Attributes.Pivot.X - 110, iGH_Param.Attributes.Pivot.Y - 19);
                        gH_Panel.Attributes.Bounds = new RectangleF(0f, 0f, 60f, 20f);
                        ghDocument.AddObject(gH_Panel, false, int.MaxValue);
                        iGH_Param.AddSource(gH_Panel);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param iGH_Param = Params.Input[5];
                        // Boolean inputs get toggles rather than panels. Input 6's default is
                        // false, so a freshly wired toggle leaves the view unadded until the user
                        // flips it.
                        Grasshopper.Kernel.Special.GH_BooleanToggle boolToggle = new GH_BooleanToggle();
                        boolToggle.CreateAttributes();
                        boolToggle.Name = iGH_Param.Name;
                        boolToggle.NickName = iGH_Param.Name;
                        var ghPer = iGH_Param as GH_PersistentParam<GH_Boolean>;
                        boolToggle.Value = ghPer.PersistentData.Branches[0][0].Value;
                        boolToggle.Attributes.Pivot = new PointF(iGH_Param.Attributes.Pivot.X - 140, iGH_Param.Attributes.Pivot.Y - 11);
                        ghDocument.AddObject(boolToggle, false, int.MaxValue);
                        iGH_Param.AddSource(boolToggle);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param iGH_Param = Params.Input[6];
                        GH_BooleanToggle boolToggle = new GH_BooleanToggle();
                        boolToggle.CreateAttributes();
                        boolToggle.Name = iGH_Param.Name;
                        boolToggle.NickName = iGH_Param.Name;
                        var ghPer = iGH_Param as GH_PersistentParam<GH_Boolean>;
                        boolToggle.Value = ghPer.PersistentData.Branches[0][0].Value;
                        boolToggle.Attributes.Pivot = new PointF(iGH_Param.Attributes.Pivot.X - 140, iGH_Param.Attributes.Pivot.Y - 11);
                        ghDocument.AddObject(boolToggle, false, int.MaxValue);
                        iGH_Param.AddSource(boolToggle);
                    }

                    // This tests the source count of the output parameter itself, not its
                    // recipients.
                    if (Params.Output[0].SourceCount == 0)
                    {
                        IGH_Param iGH_Param1 = Params.Output[0];
                        ViewCaptureGhcOBB viewCaptureGho = new ViewCaptureGhcOBB();
                        viewCaptureGho.CreateAttributes();
                        viewCaptureGho.Attributes.Pivot = new PointF(iGH_Param1.Attributes.Pivot.X + 190, iGH_Param1.Attributes.Pivot.Y + 90);
                        ghDocument.AddObject(viewCaptureGho, false, int.MaxValue);


                        if (CentralSettings.CanvasFullNames)
                        {
                            viewCaptureGho.NickName = viewCaptureGho.Name;
                            foreach (IGH_Param iGHParam in viewCaptureGho.Params.Input)
                            {
                                iGHParam.NickName = iGHParam.Name;
                            }
                            foreach (IGH_Param iGHParam in viewCaptureGho.Params.Output)
                            {
                                iGHParam.NickName = iGHParam.Name;
                            }
                        }
                        ExpireSolution(true);
                        // The link is made after the capture component is in the document, from
                        // its first input back to this component's view output.
                        viewCaptureGho.Params.Input[0].AddSource(Params.Output[0]);
                    }
                    ExpireSolution(true);
                    // Runs after the wiring so the backdrop is positioned relative to input 1's
                    // final pivot.
                    Set();
                }
            };
            menu.Items.Add(openMenuItem);

            // The check mark reflects floatWin_ON when the menu is built. Clicking flips the flag
            // and re-solves, but only affects views created from then on.
            ToolStripMenuItem canvasZhongyuanMenu = new ToolStripMenuItem() { };
            canvasZhongyuanMenu.Text = "浮窗";
            canvasZhongyuanMenu.Checked = floatWin_ON;
            canvasZhongyuanMenu.Click += (o, e) =>
            {
                floatWin_ON = !floatWin_ON;
                ExpireSolution(true);
            };
            menu.Items.Add(canvasZhongyuanMenu);

        }
        /// <summary>
        /// Input order matters: SolveInstance and the menu handler address these parameters by
        /// index 0 to 6. Only the camera is optional; every other input has a default.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("像机", "C", "DM_Camera", GH_ParamAccess.item);
            pManager.AddTextParameter("名字", "N", "Give a name to the new view. Use different names to assign different views.", GH_ParamAccess.item, "DesignMaster");
            pManager.AddIntegerParameter("宽", "W", "The width of view window.", GH_ParamAccess.item, 800);
            pManager.AddIntegerParameter("高", "H", "The Height of view window", GH_ParamAccess.item, 1000);
            pManager.AddTextParameter("风格", "M", "Load Rhino display mode: Wireframe, XRay, Rendered, Raytraced...", GH_ParamAccess.item, "Rendered");
            pManager.AddBooleanParameter("平行", "P", "True = Parallel Projection", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("添加", "A", "Add the custom view.", GH_ParamAccess.item, false);
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("视图", "V","RhinoView", GH_ParamAccess.item);
        }


        /// <summary>
        /// Reads and validates all inputs and reports errors for a blank or unknown display mode,
        /// even while add is false. It does nothing to Rhino until add is true, and in that case
        /// leaves the output unset.
        /// </summary>
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            RENRITIA.DM_Camera camera = null;
            string viewName = null;
            int width = 0;
            int height = 0;
            string displayMode = null;
            bool persp = false;
            bool add = false;

            // The return value is ignored because the camera is optional; without a source, camera
            // stays null and only the view itself is produced.
            DA.GetData(0, ref camera);
            if (!DA.GetData(1, ref viewName)) { return; };
            if (!DA.GetData(2, ref width)) { return; }
            // Sizes below 10 are clamped, so a width of 0 or -5 becomes 10; the same applies to
            // height.
            width = Math.Max(10, width);
            if (!DA.GetData(3, ref height)) { return; }
            height = Math.Max(10, height);
            if (!DA.GetData(4, ref displayMode)) { return; }
            if (string.IsNullOrWhiteSpace(displayMode))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input DisplayMode should not empty.");
                return;
            }
            if (!DA.GetData(5, ref persp)) { return; }
            if (!DA.GetData(6, ref add)) { return; }

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The RhinoDoc.ActiveDoc is not exist.");
                return;
            }
            

            // Looks the mode up by name among Rhino's display modes; a name that matches none
            // yields null and an error.
            DisplayModeDescription modeDescription = DisplayModeDescription.FindByName(displayMode) ;
            if (modeDescription == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The DisplayMode is not found.");
                return;
            }
            if (!add)
                return;

            ViewTable views = RhinoDoc.ActiveDoc.Views;

            // The lookup is case-sensitive, so "Design" and "design" would give two separate
            // views. A new view always starts with a perspective projection at the given size.
            // Width, height and floating state apply only at creation.
            if (views.Find(viewName, true) == null)
            {
                views.Add(viewName, DefinedViewportProjection.Perspective, new System.Drawing.Rectangle(0, 0, width, height), floatWin_ON);
            }

            RhinoView view = views.Find(viewName, true);
            if (camera != null)
            {
                Rhino.Display.RhinoViewport viewport = view.ActiveViewport;
                // Target comes first in this call. The lens length is assigned unconditionally and
                // then reused to switch projection.
                viewport.SetCameraLocations(camera.Target, camera.Location);
                viewport.Camera35mmLensLength = camera.LensLength;
                // A lens in the range 0 to 999 switches to perspective. For example, 50 gives a 50
                // mm perspective, while 1000 or more leaves the current projection unchanged.
                if (camera.LensLength < 1000 && camera.LensLength >= 0)
                    viewport.ChangeToPerspectiveProjection(true, camera.LensLength);

                // Despite its name, persp true means parallel, as the input's description states;
                // the parallel switch runs after the perspective one, so it wins.
                if (persp)
                    viewport.ChangeToParallelProjection(true);
                if (camera.FitView_ON)
                    viewport.ZoomBoundingBox(camera.Bbox);


                // The up vector starts at world Z and is rotated by TiltAngle, in radians as
                // Vector3d.Rotate expects, about the camera axis direction.
                Rhino.Geometry.Vector3d cameraUp = Rhino.Geometry.Vector3d.ZAxis;
                cameraUp.Rotate(camera.TiltAngle, camera.Axis.UnitTangent);
                viewport.CameraUp = cameraUp;

                // The display mode is applied only inside the camera branch; without a camera the
                // view keeps whatever mode it had.
                viewport.DisplayMode = modeDescription;
            }
            // The view is output whether or not a camera was applied.
            DA.SetData(0, view);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Returning null leaves Grasshopper to draw its default icon.
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions locate this component by this GUID, so changing it would stop
            // existing files from loading it.
            get { return new Guid("d7bc293c-7324-4c96-90fd-02e391b39d94"); }
        }
    }
}
