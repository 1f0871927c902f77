/*
 * Builds a camera value from a lens length, a tilt, a fit flag and an optional box, target and
 * location, and outputs it with its aim line. A missing target falls back to the box centre or the
 * world origin, and a missing location sits 1000 units in −Y from that same point. SolveInstance
 * writes the fields clippingBox and previewOverrideLine, which ClippingBox and DrawViewportMeshes
 * later read to draw the aim line as dashes. A context-menu item creates and wires a box
 * component, two sliders and a toggle for whichever of those inputs has no source.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper;
using Rhino.Display;

namespace RENRITIA.DMComponent
{
    public class ViewCameraGhc : GH_Component
    {
        /// <summary>
        /// Reset on the first iteration and grown by each iteration's axis curve, so it spans the
        /// aim lines of the whole solution.
        /// </summary>
        BoundingBox clippingBox = BoundingBox.Empty;
        private Mesh previewZebraMesh = new Mesh();
        /// <summary>
        /// Replaced rather than appended in SolveInstance, so it holds the dashes of the last
        /// iteration that produced them.
        /// </summary>
        private List<Line> previewOverrideLine = new List<Line>();
        private List<Text3d> previewOverrideText3d = new List<Text3d>();
        private Brep previewOverrideBrep = new Brep();
        private Mesh previewOverrideMesh = new Mesh();
        /// <summary>
        /// Color.Empty means no wire colour is set; DrawViewportMeshes picks shaded or wire drawing
        /// of the brep from this field and materialOverrideBrep.
        /// </summary>
        Color wireColor = Color.Empty;
        DisplayMaterial materialOverrideBrep = null;
        DisplayMaterial materialOverrideMesh = null;
        //================================================================================
        public ViewCameraGhc()
          : base("视图摄像机通用", "ViewCamera",
              "Set a virtual camera",
              "RENRITIA", "视图")
        {
        }
        //==================================================================
        //==================================================================
        public override GH_Exposure Exposure
        {
            // Places the component in the second group of its tab.
            get { return GH_Exposure.secondary; }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            //-----
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            // Each input gets a helper only while it has no source, so clicking again does not add
            // duplicates.
            item.Click += delegate (object o, EventArgs e)
            {
                // OnPingDocument returns null when the component is not in a document, and then
                // nothing is added.
                GH_Document doc = this.OnPingDocument();
                if (doc != null)
                {
                    //box
                    if (this.Params.Input[0].SourceCount == 0)
                    {
                        var obj_param = this.Params.Input[0];

                        BrepBoxOnPlnGhc obj = new BrepBoxOnPlnGhc();

                        obj.CreateAttributes();
                        // Places the new component 111 units left of and 30 units above input 0's
                        // pivot.
                        obj.Attributes.Pivot = new PointF(obj_param.Attributes.Pivot.X - 111, obj_param.Attributes.Pivot.Y - 30);
                        doc.AddObject(obj, false);
                        // The box input takes its data from the new component's second output
                        // (index 1).
                        obj_param.AddSource(obj.Params.Output[1]);
                        // Copies the canvas full-name setting onto the new component by setting
                        // its nicknames to its full names.
                        if (Grasshopper.CentralSettings.CanvasFullNames)
                        {
                            obj.NickName = obj.Name;
                            foreach (IGH_Param param in obj.Params.Input)
                                param.NickName = param.Name;
                            foreach (IGH_Param param in obj.Params.Output)
                                param.NickName = param.Name;
                        }
                        ExpireSolution(true);
                    }
                    //length
                    if (this.Params.Input[1].SourceCount == 0)
                    {
                        var slider_param = this.Params.Input[1];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        // Places the slider 221 units left of and 10 units above the input's
                        // pivot.
                        slider.Attributes.Pivot = new PointF(slider_param.Attributes.Pivot.X - 221, slider_param.Attributes.Pivot.Y - 10);
                        slider.Name = slider_param.Name;
                        slider.NickName = slider_param.Name;
                        // A range of 0 to 1000 with two decimals holds the default lens length of
                        // 200.
                        slider.Slider.Minimum = (decimal)0;
                        slider.Slider.Maximum = (decimal)1000;
                        slider.Slider.DecimalPlaces = 2;
                        var par_D = slider_param as GH_PersistentParam<GH_Number>;
                        // Branches[0][0] is the first persistent value, so the slider starts at
                        // whatever the input held, 200 by default.
                        slider.SetSliderValue((decimal)par_D.PersistentData.Branches[0][0].Value);
                        doc.AddObject(slider, false);
                        slider_param.AddSource(slider);
                    }
                    //tilt
                    if (this.Params.Input[2].SourceCount == 0)
                    {
                        var slider_param = this.Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Attributes.Pivot = new PointF(slider_param.Attributes.Pivot.X - 221, slider_param.Attributes.Pivot.Y - 10);
                        slider.Name = slider_param.Name;
                        slider.NickName = slider_param.Name;
                        // The range runs from about −3.14 to 3.14, shown with two decimals.
                        slider.Slider.Minimum = (decimal)-Math.PI;
                        slider.Slider.Maximum = (decimal)Math.PI;
                        slider.Slider.DecimalPlaces = 2;
                        var par_E = slider_param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)par_E.PersistentData.Branches[0][0].Value);
                        doc.AddObject(slider, false);
                        slider_param.AddSource(slider);
                    }
                    //fit
                    if (this.Params.Input[5].SourceCount == 0)
                    {
                        var toggle_param = this.Params.Input[5];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = toggle_param.Name;
                        toggle.NickName = toggle_param.Name;
                        var par_B = toggle_param as GH_PersistentParam<GH_Boolean>;

                        // Copies the toggle's state from the input's stored value, which is true
                        // by default.
                        toggle.Value = par_B.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(toggle_param.Attributes.Pivot.X - 170, toggle_param.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false);
                        toggle_param.AddSource(toggle);
                    }





                    // Recomputes once all new sources are wired.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(item);

        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Other methods use these inputs by index: 0 box, 1 lens length, 2 tilt, 3 target, 4
            // location, 5 fit, so keep this order.
            pManager.AddBoxParameter("物件框体", "B", "If adds a bounding box, the view will follow it.", GH_ParamAccess.item);
            pManager.AddNumberParameter("镜头长度", "L", "The length of camera lens.", GH_ParamAccess.item, 200);
            pManager.AddNumberParameter("倾斜", "T", "The tilt angle of camera", GH_ParamAccess.item, 0);
            pManager.AddPointParameter("目标", "A", "The target point where this camera aims", GH_ParamAccess.item);
            pManager.AddPointParameter("位置", "P", "The location point where this camera sits", GH_ParamAccess.item);
            pManager.AddBooleanParameter("适应", "F", "TURE = Object geometry aways fit in view", GH_ParamAccess.item, true);

            // Inputs 1, 2 and 5 have defaults, so only the box, target and location are marked
            // optional.
            pManager[0].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;

            //隐藏
            pManager[3].Hidden = true;
            // Hidden only turns off the viewport preview of the two point inputs.
            pManager[4].Hidden = true;
        }


        //=========================================
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output 0 carries the DM_Camera object; output 1 carries the line from location to
            // target.
            pManager.AddGenericParameter("像机", "C", "DM_Camera", GH_ParamAccess.item);
            pManager.AddLineParameter("轴线", "A", "The axis of camera aim.", GH_ParamAccess.item);
        }

        //====================================================
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Iteration 0 starts a new solution, so the box from the previous solution is dropped.
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;
            //INPUT
            Box box = Box.Empty;
            // These start values stand for missing data; a failed read of inputs 1, 2 or 5 returns
            // before any output is set.
            double lensL = double.NaN;
            double tiltA = double.NaN;
            Point3d target = Point3d.Unset;
            Point3d location = Point3d.Unset;
            bool fit_ON = false;
            //
            DA.GetData(0, ref box);
            if (!DA.GetData(1, ref lensL)) return;
            if (!DA.GetData(2, ref tiltA)) return;
            DA.GetData(3, ref target);
            DA.GetData(4, ref location);
            if (!DA.GetData(5, ref fit_ON)) return;

            DM_Camera cameraValue = new DM_Camera();
            //输入
            cameraValue.LensLength = lensL;
            cameraValue.TiltAngle = tiltA;
            cameraValue.FitView_ON = fit_ON;
            if (box.IsValid)
            {
                cameraValue.Bbox = box.BoundingBox;
            }
            //目标点
            if (target.IsValid) cameraValue.Target = target;
            //位置
            if (location.IsValid) cameraValue.Location = location;

            // Example: with no target and no location and a box centred at (10,20,0), the target
            // becomes (10,20,0) and the location (10,−980,0); with no box as well, they are the
            // origin and (0,−1000,0).
            if (!target.IsValid)
            {
                if (box.IsValid) cameraValue.Target = box.Center;
                else cameraValue.Target = Point3d.Origin;
            }
            if (!location.IsValid)
            {
                if (box.IsValid) cameraValue.Location = box.Center + new Vector3d(0, -1000, 0);
                else cameraValue.Location = Point3d.Origin + new Vector3d(0, -1000, 0);
            }
            // The axis runs from location to target, and the same line goes into the camera and
            // output 1.
            Line lineVale = new Line(cameraValue.Location, cameraValue.Target);
            cameraValue.Axis = lineVale;
            DA.SetData(0, cameraValue);
            DA.SetData(1, lineVale);

            // Hides output 1's own solid preview so only the dashed line drawn below appears.
            IGH_PreviewObject preView = Params.Output[1] as IGH_PreviewObject;
            preView.Hidden = true;
            List<Line> previewLine = new List<Line>();
            //--------------------------------------------------------
            Curve c = lineVale.ToNurbsCurve();
            // The null and validity checks keep a degenerate axis, such as one whose target equals
            // its location, out of the preview and the clipping box.
            if (c != null && c.IsValid)
            {
                // Each dash is 1% of the axis length; for the default 1000-unit axis that is 10
                // units.
                double length = c.GetLength() * 0.01;
                var dashLine = new DM_Curve().DashLine(c, length);
                // A null dash result returns before the preview and clipping box are updated.
                if (dashLine == null) return;
                previewLine.AddRange(dashLine);
                //--------
                previewOverrideLine = previewLine;
                // Union enlarges the box, so after all iterations it covers every aim line of this
                // solution.
                clippingBox.Union(c.GetBoundingBox(false));
            }
        }
        //=======================================================
        public override BoundingBox ClippingBox
        {
            get
            {
                // Grasshopper uses this box so the dashed preview is not clipped away.
                return clippingBox;
            }
        }
        //draw preview----
        //==================================================================
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Draws red, green and blue arrows along the world X, Y and Z axes at the origin on
            // every redraw, whatever the inputs.
            args.Display.DrawDirectionArrow(Rhino.Geometry.Point3d.Origin, Rhino.Geometry.Vector3d.XAxis, System.Drawing.Color.Red);
            args.Display.DrawDirectionArrow(Rhino.Geometry.Point3d.Origin, Rhino.Geometry.Vector3d.YAxis, System.Drawing.Color.Green);
            args.Display.DrawDirectionArrow(Rhino.Geometry.Point3d.Origin, Rhino.Geometry.Vector3d.ZAxis, System.Drawing.Color.Blue);
            //--------------
            if (previewOverrideLine.Count > 0)
            {
                foreach (var l in previewOverrideLine)
                {


                    args.Display.DrawLine(l, Color.GreenYellow);

                }
                // Puts an arrowhead on the last segment in the list.
                args.Display.DrawArrow(previewOverrideLine[previewOverrideLine.Count - 1], Color.GreenYellow);
            }
            //3dText--------
            if (previewOverrideText3d != null)
            {
                // The list starts empty, so this draws nothing unless something fills it.
                foreach (var tx in previewOverrideText3d) args.Display.Draw3dText(tx, Color.Gold);
            }
            //if no material then draw defalt zebra--------
            if (previewZebraMesh != null)
            {
                // The field starts as an empty mesh rather than null, so this call runs on every
                // redraw.
                args.Display.DrawZebraPreview(previewZebraMesh, Color.White);
            }

            //=== Brep material
            if (previewOverrideBrep != null && materialOverrideBrep != null && wireColor == Color.Empty)
            {
                args.Display.DrawBrepShaded(previewOverrideBrep, materialOverrideBrep);
            }
            if (previewOverrideBrep != null && wireColor != Color.Empty && materialOverrideBrep == null)
            {
                args.Display.DrawBrepWires(previewOverrideBrep, wireColor);
            }
            //=== Mesh material
            if (previewOverrideMesh != null && materialOverrideMesh != null)
            {
                // Needs both a mesh and a material; if either is missing, the mesh is not drawn.
                args.Display.DrawMeshShaded(previewOverrideMesh, materialOverrideMesh);
            }
        }
        //==================================================================
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // A null icon leaves the component with no custom picture.
                return null;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved definitions to this component by this GUID, so changing it
            // stops existing files from finding it.
            get { return new Guid("e1d693d8-cbed-4116-bdbd-f210ad528ef5"); }
        }
    }
}
