/*
 * Creates or reuses a Rhino view with a given name, size and display mode when its Add input is
 * true. It then applies a DM_Camera's target, location, lens, projection, zoom and tilt to that
 * view's active viewport, and outputs the view along with the clamped width and height. A
 * context-menu item fills each unconnected input with a ViewCameraOrbitGhc, a panel or a toggle,
 * depending on the input. It then calls SetGhc, which places a ViewCaptureGhc downstream and wires
 * the view, width and height outputs into it. The vcExist list keeps that capture component across
 * clicks, and floatWin_ON decides whether newly added views float.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using Grasshopper.Documentation;
using Grasshopper.GUI.Base;
using System.Drawing;
using RENRITIA.DMComponent;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Display;

namespace RENRITIA.DMComponent
{
    public class ViewAddGhc : GH_Component
    {
        /// <summary>
        /// Holds at most one ViewCaptureGhc, the one SetGhc creates; element 0 is reused on later
        /// clicks instead of creating another.
        /// </summary>
        List<ViewCaptureGhc> vcExist = new List<ViewCaptureGhc>();
        /// <summary>
        /// Passed to ViewTable.Add as the floating flag, so it affects only views created after it
        /// changes; views already found by name keep their window.
        /// </summary>
        bool floatWin_ON = true;

        public ViewAddGhc() : base("视图添加", "ViewAdd", "Create a view window", "DM", "视图") { }
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// If the remembered capture component is no longer in the document (FindObject returns
        /// null), it is re-added in the same spot. If none was ever made, a new one is created and
        /// remembered. Either way it ends up wired to this component's outputs.
        /// </summary>
        void SetGhc()
        {
            if (vcExist.Count > 0)
                if (OnPingDocument().FindObject<ViewCaptureGhc>(vcExist[0].InstanceGuid, false) == null)
                {
                    // Places the capture component 200 units right of and 90 units below the first
                    // output's grip.
                    vcExist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 200, Params.Output[0].Attributes.Pivot.Y + 90);
                    ExpireSolution(true);
                    OnPingDocument().AddObject(vcExist[0], false, int.MaxValue);
                    // When the canvas shows full names, each NickName is copied from Name so the
                    // added component reads the same as the rest of the canvas.
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        vcExist[0].NickName = vcExist[0].Name;
                        foreach (var p in vcExist[0].Params.Input) p.NickName = p.Name;
                        foreach (var p in vcExist[0].Params.Output) p.NickName = p.Name;
                    }
                    ExpireSolution(true);
                }
            if (vcExist.Count == 0)
            {
                var voc = new ViewCaptureGhc();
                voc.CreateAttributes();
                voc.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 200, Params.Output[0].Attributes.Pivot.Y + 90);
                ExpireSolution(true);
                OnPingDocument().AddObject(voc, false, int.MaxValue);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    voc.NickName = voc.Name;
                    foreach (var p in voc.Params.Input) p.NickName = p.Name;
                    foreach (var p in voc.Params.Output) p.NickName = p.Name;
                }
                vcExist.Add(voc);
                ExpireSolution(true);
            }

            // Outputs V, W and H feed inputs 0, 3 and 4 of ViewCaptureGhc, so these indices depend
            // on that component's parameter order.
            vcExist[0].Params.Input[0].AddSource(Params.Output[0]);
            vcExist[0].Params.Input[3].AddSource(Params.Output[1]);
            vcExist[0].Params.Input[4].AddSource(Params.Output[2]);
            ExpireSolution(true);
        }

        /// <summary>
        /// Maps 0–9 to the display-mode names listed as named values in RegisterInputParams; any
        /// other index returns null. SolveInstance reports a null result as an error and stops.
        /// </summary>
        DisplayModeDescription DisplayModeByIndex(int index)
        {
            if (index == 0) return DisplayModeDescription.FindByName("Wireframe");
            else if (index == 1) return DisplayModeDescription.FindByName("Shaded");
            else if (index == 2) return DisplayModeDescription.FindByName("Rendered");
            else if (index == 3) return DisplayModeDescription.FindByName("Ghosted");
            else if (index == 4) return DisplayModeDescription.FindByName("X-Ray");
            else if (index == 5) return DisplayModeDescription.FindByName("Technical");
            else if (index == 6) return DisplayModeDescription.FindByName("Artistic");
            else if (index == 7) return DisplayModeDescription.FindByName("Pen");
            else if (index == 8) return DisplayModeDescription.FindByName("Arctic");
            else if (index == 9) return DisplayModeDescription.FindByName("Raytraced");
            else return null;
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem exploe_battery = new ToolStripMenuItem();
            exploe_battery.Text = "自动展开电池";
            exploe_battery.Click += delegate (object o, EventArgs e) {
                GH_Document ghDoc = this.OnPingDocument();
                if (ghDoc != null)
                {
                    // The camera input gets a ViewCameraOrbitGhc placed 210 units left of and 34
                    // units below the grip, wired from its first output.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param p = Params.Input[0];
                        var VC = new ViewCameraOrbitGhc();
                        VC.CreateAttributes();
                        VC.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 210, p.Attributes.Pivot.Y + 34);
                        ghDoc.AddObject(VC, false, int.MaxValue);
                        p.AddSource(VC.Params.Output[0]);
                        if (Grasshopper.CentralSettings.CanvasFullNames)
                        {
                            VC.NickName = VC.Name;
                            foreach (var pp in VC.Params.Input)
                            {
                                pp.NickName = pp.Name;
                            }
                            foreach (var pp in VC.Params.Output)
                            {
                                pp.NickName = pp.Name;
                            }
                        }
                        ExpireSolution(true);
                    }
                    // The name input gets a 60×20 panel, with path display off, showing the
                    // parameter's stored text ("DesignMaster" by default).
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param p = Params.Input[1];

                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = p.Name;
                        panel.NickName = p.Name;
                        panel.Properties.DrawPaths = false;
                        var oP = p as Grasshopper.Kernel.GH_PersistentParam<GH_String>;
                        panel.SetUserText(oP.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(p.Attributes.Pivot.X - 110, p.Attributes.Pivot.Y - 19F);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        ghDoc.AddObject(panel, false, int.MaxValue);

                        p.AddSource(panel);
                    }
                    // The width input gets a panel holding its stored integer as text (800 by
                    // default).
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param p = Params.Input[2];

                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = p.Name;
                        panel.NickName = p.Name;
                        panel.Properties.DrawPaths = false;
                        var oP = p as Grasshopper.Kernel.GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(oP.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(p.Attributes.Pivot.X - 110, p.Attributes.Pivot.Y - 19F);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        ghDoc.AddObject(panel, false, int.MaxValue);

                        p.AddSource(panel);
                    }
                    // The height input gets the same kind of panel, seeded with its stored value
                    // (1000 by default).
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param p = Params.Input[3];

                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = p.Name;
                        panel.NickName = p.Name;
                        panel.Properties.DrawPaths = false;
                        var oP = p as Grasshopper.Kernel.GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(oP.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(p.Attributes.Pivot.X - 110, p.Attributes.Pivot.Y - 19F);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        ghDoc.AddObject(panel, false, int.MaxValue);

                        p.AddSource(panel);
                    }
                    // Input 4, the display mode, gets no helper here; inputs 5 and 6 get toggles
                    // seeded from their stored booleans (true and false by default).
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param p = Params.Input[5];

                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = p.Name;
                        toggle.NickName = p.Name;
                        var oP = p as Grasshopper.Kernel.GH_PersistentParam<GH_Boolean>;
                        toggle.Value = oP.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new System.Drawing.PointF(p.Attributes.Pivot.X - 140, p.Attributes.Pivot.Y - 11F);
                        ghDoc.AddObject(toggle, false, int.MaxValue);

                        p.AddSource(toggle);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param p = Params.Input[6];

                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = p.Name;
                        toggle.NickName = p.Name;
                        var oP = p as Grasshopper.Kernel.GH_PersistentParam<GH_Boolean>;
                        toggle.Value = oP.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new System.Drawing.PointF(p.Attributes.Pivot.X - 140, p.Attributes.Pivot.Y - 11F);
                        ghDoc.AddObject(toggle, false, int.MaxValue);

                        p.AddSource(toggle);
                    }
                    // SetGhc runs after all the upstream wiring, so the capture component is added
                    // and connected last.
                    ExpireSolution(true);
                    SetGhc();
                }



            };
            menu.Items.Add(exploe_battery);

            ToolStripMenuItem floatWin = new ToolStripMenuItem();
            floatWin.Text = "浮窗 Floating window";
            floatWin.Checked = floatWin_ON;
            // Flipping the flag re-solves, but an existing view with the same name is reused, so
            // only a newly named view opens with the new setting.
            floatWin.Click += delegate (object o, EventArgs e) {
                floatWin_ON = !floatWin_ON;
                ExpireSolution(true);
            };


            menu.Items.Add(floatWin);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("像机", "C", "DM_Camera", GH_ParamAccess.item);
            // The name is the lookup key in SolveInstance, so each distinct name yields its own
            // view, and a repeated name reuses the same window.
            pManager.AddTextParameter("名字", "N", "Give a name to the new view. Use different names to assign different views.", GH_ParamAccess.item, "DesignMaster");
            pManager.AddIntegerParameter("宽", "W", "The width of view window.", GH_ParamAccess.item, 800);
            pManager.AddIntegerParameter("高", "H", "The Height of view window", GH_ParamAccess.item, 1000);
            pManager.AddIntegerParameter("风格", "M", "Load Rhino display mode: Wireframe, XRay, Rendered, Raytraced...", GH_ParamAccess.item, 2);

            pManager.AddBooleanParameter("平行", "P", "True = Parallel Projection", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("添加", "A", "Add the custom view.", GH_ParamAccess.item, false);
            // Only the camera is optional; without one the view is still created, but its viewport
            // and display mode are left as Rhino made them.
            pManager[0].Optional = true;
            Param_Integer dModeNew = (Param_Integer)pManager[4];
            dModeNew.AddNamedValue("0 - Wireframe", 0);
            dModeNew.AddNamedValue("1 - Shaded", 1);
            dModeNew.AddNamedValue("2 - Rendered", 2);
            dModeNew.AddNamedValue("3 - Ghosted", 3);
            dModeNew.AddNamedValue("4 - X-Ray", 4);
            dModeNew.AddNamedValue("5 - Technical", 5);
            dModeNew.AddNamedValue("6 - Artistic", 6);
            dModeNew.AddNamedValue("7 - Pen", 7);
            dModeNew.AddNamedValue("8 - Arctic", 8);
            dModeNew.AddNamedValue("9 - Raytraced", 9);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("视图", "V", "RhinoView", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "The width of view window.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("高", "H", "The Height of view window", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Camera DMCam = null;
            string name = null;
            int width = 0;
            int height = 0;
            int dModeIndex = 0;

            bool parallel = false;
            bool Add = false;

            // The camera's GetData result is not checked, so an unconnected camera leaves DMCam
            // null and the solve carries on.
            DA.GetData(0, ref DMCam);
            if (!DA.GetData(1, ref name)) { return; }
            if (!DA.GetData(2, ref width)) { return; }
            // Sizes are clamped to at least 10, so an input of 0 or -5 becomes 10 while 800 stays
            // 800.
            width = Math.Max(10, width);
            if (!DA.GetData(3, ref height)) { return; }
            height = Math.Max(10, height);
            if (!DA.GetData(4, ref dModeIndex)) { return; }
            if (!DA.GetData(5, ref parallel)) { return; }
            if (!DA.GetData(6, ref Add)) { return; }
            // W and H are output before the Add and display-mode checks, so they still flow
            // downstream when no view is added.
            DA.SetData(1, width);
            DA.SetData(2, height);
            RhinoDoc doc = RhinoDoc.ActiveDoc;


            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The RhinoDoc.ActiveDoc is not exist.");
                return;
            }

            DisplayModeDescription dMode = DisplayModeByIndex(dModeIndex);

            if (dMode == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The DisplayMode is not found.");
                return;
            }

            // With Add false the method returns before touching any view, leaving output V empty.
            if (!Add)
            {
                return;
            }
            ViewTable vt = RhinoDoc.ActiveDoc.Views;

            // The lookup is case-sensitive, and a view is added only when none matches. Width and
            // height therefore apply only when the window is first created, not on later solves.
            if (vt.Find(name, true) == null)
            {
                vt.Add(name, DefinedViewportProjection.Perspective, new System.Drawing.Rectangle(0, 0, width, height), floatWin_ON);

            }

            RhinoView rhinoView = vt.Find(name, true);

            if (DMCam != null)
            {
                var vp = rhinoView.ActiveViewport;
                // The target is passed before the location, matching SetCameraLocations' parameter
                // order.
                vp.SetCameraLocations(DMCam.Target, DMCam.Location);
                vp.Camera35mmLensLength = DMCam.LensLength;
                // Perspective with the camera's lens is applied only for lens lengths from 0 up to
                // but not including 1000. For example, 50 switches to a 50 mm perspective, while
                // 1200 skips this step.
                if (DMCam.LensLength < 1000 && DMCam.LensLength >= 0)
                    vp.ChangeToPerspectiveProjection(true, DMCam.LensLength);
                // A true parallel flag, the default, overrides any perspective set just above.
                if (parallel)
                    vp.ChangeToParallelProjection(true);
                // When FitView_ON is set, the viewport zooms to the camera's bounding box after
                // the projection is chosen.
                if (DMCam.FitView_ON) vp.ZoomBoundingBox(DMCam.Bbox);
                // The up vector is world Z rotated by TiltAngle (radians, as Vector3d.Rotate
                // takes) about the unit tangent of the camera's Axis; a tilt of 0 keeps the up
                // vector at Z.
                Vector3d v = Vector3d.ZAxis;
                v.Rotate(DMCam.TiltAngle, DMCam.Axis.UnitTangent);
                vp.CameraUp = v;
                // The display mode is set only inside this camera branch, so a view added without
                // a camera keeps its default mode.
                vp.DisplayMode = dMode;
            }

            // V outputs the found or newly added view, whether or not a camera was applied.
            DA.SetData(0, rhinoView);
        }

        protected override Bitmap Icon => Properties.Resources.ViewAddIcon;

        public override Guid ComponentGuid => new Guid("F8B3ACFF-17D9-494D-9795-2D30D9FFB712");
    }
}
