/*
 * A hidden, obsolete Grasshopper component that creates a named Rhino view and points it with a
 * supplied camera, size, display mode and projection. SolveInstance reads and clamps the inputs
 * and passes width and height straight to the outputs. Only when the add toggle is true does it
 * create the view if it is missing and apply the camera to its active viewport. A context-menu
 * item places one ViewCaptureGhc downstream, wires this component's outputs into it, and gives
 * every unconnected input a source object seeded with its current value. A second menu item flips
 * floatWin_ON, which SolveInstance reads when it creates a view.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Rhino.Display;
using System.Runtime.InteropServices;
using Rhino;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Grasshopper;
using Rhino.DocObjects;
using Rhino.Geometry.Intersect;

namespace RENRITIA.DMComponent
{
    [Obsolete()]
    public class ViewAddGhcOBB : GH_Component
    {
        /// <summary>
        /// Holds the single ViewCaptureGhc this component placed; SetGhc only adds to it when it is
        /// empty, so index 0 is the one reused if the user deletes it from the canvas.
        /// </summary>
        List<ViewCaptureGhc> vcExist = new List<ViewCaptureGhc>();
        /// <summary>
        /// Passed as the floating flag when a view is created; defaults to true and is flipped by
        /// the float-window menu item.
        /// </summary>
        bool floatWin_ON = true;
        public ViewAddGhcOBB()
          : base("视图添加*旧", "ViewAddOBB",
              "Create a view window",
              "DM", "视图")
        {
        }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while instances already placed in
        /// documents still load and run.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;


        /// <summary>
        /// Makes sure exactly one ViewCaptureGhc sits on the canvas and is fed by this component;
        /// safe to call repeatedly from the menu because it reuses the remembered instance.
        /// </summary>
        private void SetGhc()
        {
            if (vcExist.Count > 0)
            {
                // The remembered capture component was deleted from the document, so the same
                // object is put back rather than a new one being made.
                if (OnPingDocument().FindObject<ViewCaptureGhc>(vcExist[0].InstanceGuid, false) == null)
                {
                    // Placed 200 units right of and 90 units below the first output grip, e.g. an
                    // output pivot at (500, 300) puts it at (700, 390).
                    vcExist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 200, Params.Output[0].Attributes.Pivot.Y + 90);
                    ExpireSolution(true);
                    OnPingDocument().AddObject(vcExist[0], false, int.MaxValue);
                    // Follows the canvas full-names setting so the added component shows the same
                    // labelling as ones the user drops by hand.
                    if (CentralSettings.CanvasFullNames)
                    {
                        vcExist[0].NickName = vcExist[0].Name;
                        foreach (IGH_Param param in vcExist[0].Params.Input)
                            param.NickName = param.Name;
                        foreach (IGH_Param param in vcExist[0].Params.Output)
                            param.NickName = param.Name;
                    }
                    ExpireSolution(true);
                }
            }
            // First use: nothing has been placed yet, so a new capture component is built,
            // positioned like the re-added one, and remembered.
            if (vcExist.Count == 0)
            {
                var vc = new ViewCaptureGhc();
                vc.CreateAttributes();
                vc.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 200, Params.Output[0].Attributes.Pivot.Y + 90);
                ExpireSolution(true);
                OnPingDocument().AddObject(vc, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    vc.NickName = vc.Name;
                    foreach (IGH_Param param in vc.Params.Input)
                        param.NickName = param.Name;
                    foreach (IGH_Param param in vc.Params.Output)
                        param.NickName = param.Name;
                }
                ExpireSolution(true);
                vcExist.Add(vc);
            }
            // Wiring map: view output 0 feeds capture input 0, width output 1 feeds input 3,
            // height output 2 feeds input 4.
            vcExist[0].Params.Input[0].AddSource(Params.Output[0]);
            vcExist[0].Params.Input[3].AddSource(Params.Output[1]);
            vcExist[0].Params.Input[4].AddSource(Params.Output[2]);
            ExpireSolution(true);
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var view_Item = new ToolStripMenuItem();
            view_Item.Text = "自动展开电池";
            // Does nothing when the component is not in a document, since every placement below
            // needs OnPingDocument to add objects.
            view_Item.Click += (o, e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    SetGhc();
                    // Each input without a source gets an object placed to its left; the camera
                    // input gets an orbit-camera component 210 units left and 34 below.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        var param = Params.Input[0];
                        var cam = new ViewCameraOrbitGhc();
                        cam.CreateAttributes();
                        cam.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 210, param.Attributes.Pivot.Y + 34);
                        doc.AddObject(cam, false);
                        param.AddSource(cam.Params.Output[0]);
                        if (CentralSettings.CanvasFullNames)
                        {
                            cam.NickName = cam.Name;
                            foreach (IGH_Param p in cam.Params.Input)
                                p.NickName = p.Name;
                            foreach (IGH_Param p in cam.Params.Output)
                                p.NickName = p.Name;
                        }
                        ExpireSolution(true);
                    }
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param = Params.Input[1];
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        // The panel takes the input's full name so it is clear which input it
                        // drives.
                        panel.Name = panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        // Seeds the panel from the first item of the first branch of the input's
                        // persistent data, so the name panel shows the default DesignMaster; the
                        // cast assumes input 1 is a text parameter.
                        panel.SetUserText((param as GH_PersistentParam<GH_String>).PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19);
                        // Fixes the panel at 60 by 20 units, small enough for one short value.
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false);
                        param.AddSource(panel);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        // Integer inputs are shown as text, e.g. the width panel reads 800 and the
                        // height panel 1000.
                        panel.SetUserText((param as GH_PersistentParam<GH_Integer>).PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false);
                        param.AddSource(panel);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        panel.SetUserText((param as GH_PersistentParam<GH_Integer>).PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false);
                        param.AddSource(panel);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        panel.SetUserText((param as GH_PersistentParam<GH_String>).PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false);
                        param.AddSource(panel);
                    }

                    // Boolean inputs get toggles instead of panels, set to the stored value: P
                    // starts true and A starts false.
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var param = Params.Input[5];
                        var panel = new GH_BooleanToggle();
                        panel.CreateAttributes();
                        panel.Name = panel.NickName = param.Name;
                        panel.Value = (param as GH_PersistentParam<GH_Boolean>).PersistentData.Branches[0][0].Value;
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(panel, false);
                        param.AddSource(panel);
                    }

                    if (Params.Input[6].SourceCount == 0)
                    {
                        var param = Params.Input[6];
                        var panel = new GH_BooleanToggle();
                        panel.CreateAttributes();
                        panel.Name = panel.NickName = param.Name;
                        panel.Value = (param as GH_PersistentParam<GH_Boolean>).PersistentData.Branches[0][0].Value;
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(panel, false);
                        param.AddSource(panel);
                    }
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(view_Item);




            var view_FloatWin = new ToolStripMenuItem();
            view_FloatWin.Text = "浮窗";
            view_FloatWin.Checked = floatWin_ON;
            // Views are only created when missing, so flipping this affects only views made after
            // the change, not ones already open.
            view_FloatWin.Click += (o, e) =>
            {
                floatWin_ON = !floatWin_ON;
                ExpireSolution(true);
            };
            menu.Items.Add(view_FloatWin);
        }
        /// <summary>
        /// SolveInstance and the menu handler address these inputs by position 0 to 6, so the order
        /// must not change.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("像机", "C", "DM_Camera", GH_ParamAccess.item);
            pManager.AddTextParameter("名字", "N", "Give a name to the new view. Use different names to assign different views.", GH_ParamAccess.item, "DesignMaster");
            pManager.AddIntegerParameter("宽", "W", "The width of view window.", GH_ParamAccess.item, 800);
            pManager.AddIntegerParameter("高", "H", "The Height of view window", GH_ParamAccess.item, 1000);
            pManager.AddTextParameter("风格", "M", "Load Rhino display mode: Wireframe, XRay, Rendered, Raytraced...", GH_ParamAccess.item, "Rendered");
            pManager.AddBooleanParameter("平行", "P", "True = Parallel Projection", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("添加", "A", "Add the custom view.", GH_ParamAccess.item, false);
            // Without a camera the view is still created but its viewport is left as Rhino made
            // it.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("视图", "V", "RhinoView", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "The width of view window.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("高", "H", "The Height of view window", GH_ParamAccess.item);

        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            DM_Camera DMCamera = null;
            string viewName = null;
            int width = 0;
            int height = 0;
            string displayMode = null;
            bool parallel = false;
            bool add = false;

            // The result is not checked: an unconnected camera leaves DMCamera null, which skips
            // the viewport setup further down.
            DA.GetData(0, ref DMCamera);
            if (!DA.GetData(1, ref viewName)) return;
            if (!DA.GetData(2, ref width)) return;
            // Width and height are floored at 10, e.g. 0 or -5 become 10 while 800 stays 800.
            width = Math.Max(10, width);
            if (!DA.GetData(3, ref height)) return;
            height = Math.Max(10, height);
            if (!DA.GetData(4, ref displayMode)) return;
            if (string.IsNullOrWhiteSpace(displayMode))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input DisplayMode should not empty.");
                return;
            }
            if (!DA.GetData(5, ref parallel)) return;
            if (!DA.GetData(6, ref add)) return;
            // Sizes are output before the add check, so downstream components get them even while
            // no view is being added.
            DA.SetData(1, width);
            DA.SetData(2, height);
            var doc = Rhino.RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The RhinoDoc.ActiveDoc is not exist.");
                return;
            }
            // Looks up the display mode by its name, e.g. Rendered; an unknown name raises an
            // error and no view is touched.
            var dm = Rhino.Display.DisplayModeDescription.FindByName(displayMode);
            if (dm == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The DisplayMode is not found.");
                return;
            }
            // With add false the view output stays empty.
            if (!add) return;
            var vt = Rhino.RhinoDoc.ActiveDoc.Views;
            // The name match is case-sensitive, so DesignMaster and designmaster make two views;
            // an existing view keeps its size and floating state because width, height and
            // floatWin_ON are only used on creation.
            if (vt.Find(viewName, true) == null)
            {
                // New views start as perspective with their top-left corner at screen origin 0,0.
                vt.Add(viewName, DefinedViewportProjection.Perspective, new System.Drawing.Rectangle(0, 0, width, height), floatWin_ON);
            }
            // Looked up again so that both a newly created view and an existing one go through the
            // same code.
            var rv = vt.Find(viewName, true);
            if (DMCamera != null)
            {
                var vp = rv.ActiveViewport;
                vp.SetCameraLocations(DMCamera.Target, DMCamera.Location);
                vp.Camera35mmLensLength = DMCamera.LensLength;
                // Lens lengths from 0 up to but not including 1000 switch to perspective with that
                // lens, e.g. 50 gives a 50 mm perspective; 1000 or more leaves the projection as
                // it was.
                if (DMCamera.LensLength < 1000 && DMCamera.LensLength >= 0)
                    vp.ChangeToPerspectiveProjection(true, DMCamera.LensLength);
                // Runs after the perspective switch, so P set to true always wins over the lens
                // length.
                if (parallel)
                    vp.ChangeToParallelProjection(true);
                if (DMCamera.FitView_ON)
                    vp.ZoomBoundingBox(DMCamera.Bbox);
                // The up vector starts as world Z and is tilted by TiltAngle about the camera axis
                // direction; a TiltAngle of 0 keeps Z as up.
                var up = Vector3d.ZAxis;
                up.Rotate(DMCamera.TiltAngle, DMCamera.Axis.UnitTangent);
                vp.CameraUp = up;
                // The display mode is applied only inside the camera branch, so a view with no
                // camera keeps its own mode.
                vp.DisplayMode = dm;
            }
            DA.SetData(0, rv);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return RENRITIA.Properties.Resources.ViewAddIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1D400B8D-DDB6-4E87-A6C8-40809E5076D5"); }
        }
    }
}
