/*
 * A Grasshopper component that builds an orbiting camera from a box, zoom, lens, height, two orbit
 * fractions and a fit flag, and outputs the camera with its aim axis line. SolveInstance writes
 * the dashed copy of the axis into previewOverrideLine and grows clippingBox. The draw override
 * and ClippingBox read those fields, so they show the state left by the latest solution. The axis
 * output's own preview is hidden, so the axis appears only as dashes with an arrowhead, next to
 * fixed world axis arrows at the origin. The context menu item wires a box component, five sliders
 * and a toggle into whichever inputs have no source.
 */
using RENRITIA.Properties;
using Grasshopper;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{


    public class ViewCameraOrbitGhc : GH_Component
    {

        /// <summary>
        /// Reset at iteration 0 and then unioned with each iteration's axis bounds, so across one
        /// solution it covers every axis drawn. It is returned from ClippingBox so the viewport
        /// does not clip the dashed preview.
        /// </summary>
        BoundingBox clippingBox = BoundingBox.Empty;
        /// <summary>
        /// Replaced by a fresh list each iteration rather than appended to, so only the dashes from
        /// the last iteration that reaches the assignment are drawn.
        /// </summary>
        List<Line> previewOverrideLine = new List<Line>();
        List<Text3d> previewOverrideText3d = new List<Text3d>();
        Brep previewOverrideBrep = new Brep();
        Mesh previewOverrideMesh = new Mesh();
        Mesh previewZebraMesh = new Mesh();
        /// <summary>
        /// Color.Empty here means no wire color; the draw method uses it to choose between shaded
        /// and wire drawing of the brep.
        /// </summary>
        System.Drawing.Color wireColor = System.Drawing.Color.Empty;
        DisplayMaterial materialOverrideBrep = null;
        DisplayMaterial materialOverrideMesh = null;


        /// <summary>
        /// Initializes a new instance of the ViewCameraOrbitGhc class.
        /// </summary>
        public ViewCameraOrbitGhc()
          : base("视图摄像机环绕", "ViewCameraOrbit",
              "Set a virtual camera orbiting",
              "RENRITIA", "视图")
        { }

        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }




        #region menu items
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // Add more menu items

            ToolStripMenuItem thatExtraMenu = new ToolStripMenuItem();
            thatExtraMenu.Text = "自动展开电池";
            // Each of the seven inputs is checked on its own, so inputs that already have wires
            // keep their sources and only empty ones get new objects.
            thatExtraMenu.Click += (object o, EventArgs e) =>
            {

                GH_Document doc = OnPingDocument();

                if (doc != null)
                {
                    if (this.Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param inputPara = Params.Input[0];
                        // The box input is fed by a new box component, and its second output
                        // (index 1) is the one wired in. It is placed 111 units left of and 30
                        // units above the input grip.
                        BrepBoxOnPlnGhc boxGh = new BrepBoxOnPlnGhc();
                        boxGh.CreateAttributes();
                        boxGh.Attributes.Pivot = new System.Drawing.PointF(inputPara.Attributes.Pivot.X - 111, inputPara.Attributes.Pivot.Y - 30);
                        doc.AddObject(boxGh, false, int.MaxValue);
                        inputPara.AddSource(boxGh.Params.Output[1]);

                        // When the canvas shows full names, the new component's nickname and every
                        // parameter nickname are set to their full names.
                        if (Grasshopper.CentralSettings.CanvasFullNames)
                        {
                            boxGh.NickName = boxGh.Name;
                            foreach (IGH_Param para in boxGh.Params.Input)
                            {
                                para.NickName = para.Name;
                            }
                            foreach (IGH_Param para in boxGh.Params.Output)
                            {
                                para.NickName = para.Name;
                            }

                        }

                        // This re-solve happens before the remaining inputs are filled; the call
                        // at the end of the handler solves again once all sources are in place.
                        ExpireSolution(true);
                    }

                    if (this.Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param inputPara = Params.Input[1];
                        GH_NumberSlider doubleSlider = new GH_NumberSlider();
                        doubleSlider.CreateAttributes();
                        doubleSlider.Attributes.Pivot = new System.Drawing.PointF(inputPara.Attributes.Pivot.X - 221, inputPara.Attributes.Pivot.Y - 10);
                        doubleSlider.Name = inputPara.Name;
                        doubleSlider.NickName = inputPara.Name;
                        // Zoom slider runs from 0 to 5 with two decimals; the default 3 from
                        // RegisterInputParams falls inside that range.
                        doubleSlider.Slider.Minimum = 0;
                        doubleSlider.Slider.Maximum = 5;
                        doubleSlider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ghp = inputPara as GH_PersistentParam<GH_Number>;
                        // SetSliderValue takes a decimal, so the stored double default is cast
                        // before the slider is seeded.
                        doubleSlider.SetSliderValue((Decimal)(ghp.PersistentData.Branches[0][0].Value));
                        doc.AddObject(doubleSlider, false, int.MaxValue);
                        inputPara.AddSource(doubleSlider);

                    }

                    if (this.Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param inputPara = Params.Input[2];
                        GH_NumberSlider doubleSlider = new GH_NumberSlider();
                        doubleSlider.CreateAttributes();
                        doubleSlider.Attributes.Pivot = new System.Drawing.PointF(inputPara.Attributes.Pivot.X - 221, inputPara.Attributes.Pivot.Y - 10);
                        doubleSlider.Name = inputPara.Name;
                        doubleSlider.NickName = inputPara.Name;
                        doubleSlider.Slider.Minimum = 0;
                        // Lens slider spans 0 to 1000, which holds the default of 200.
                        doubleSlider.Slider.Maximum = 1000;
                        doubleSlider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ghp = inputPara as GH_PersistentParam<GH_Number>;
                        doubleSlider.SetSliderValue((Decimal)(ghp.PersistentData.Branches[0][0].Value));
                        doc.AddObject(doubleSlider, false, int.MaxValue);
                        inputPara.AddSource(doubleSlider);

                    }

                    if (this.Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param inputPara = Params.Input[3];
                        GH_NumberSlider doubleSlider = new GH_NumberSlider();
                        doubleSlider.CreateAttributes();
                        doubleSlider.Attributes.Pivot = new System.Drawing.PointF(inputPara.Attributes.Pivot.X - 221, inputPara.Attributes.Pivot.Y - 10);
                        doubleSlider.Name = inputPara.Name;
                        doubleSlider.NickName = inputPara.Name;
                        // The height slider is symmetric around its default of 0, from -100 to
                        // 100.
                        doubleSlider.Slider.Minimum = -100;
                        doubleSlider.Slider.Maximum = 100;
                        doubleSlider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ghp = inputPara as GH_PersistentParam<GH_Number>;
                        doubleSlider.SetSliderValue((Decimal)(ghp.PersistentData.Branches[0][0].Value));
                        doc.AddObject(doubleSlider, false, int.MaxValue);
                        inputPara.AddSource(doubleSlider);

                    }

                    if (this.Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param inputPara = Params.Input[4];
                        GH_NumberSlider doubleSlider = new GH_NumberSlider();
                        doubleSlider.CreateAttributes();
                        doubleSlider.Attributes.Pivot = new System.Drawing.PointF(inputPara.Attributes.Pivot.X - 221, inputPara.Attributes.Pivot.Y - 10);
                        doubleSlider.Name = inputPara.Name;
                        doubleSlider.NickName = inputPara.Name;
                        doubleSlider.Slider.Minimum = 0;
                        doubleSlider.Slider.Maximum = 1;
                        doubleSlider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ghp = inputPara as GH_PersistentParam<GH_Number>;
                        doubleSlider.SetSliderValue((Decimal)(ghp.PersistentData.Branches[0][0].Value));

                        List<SliderSnapRange> snap = new List<SliderSnapRange>();
                        // The U slider snaps at the quarter points 0.25, 0.5 and 0.75 of its 0 to
                        // 1 range.
                        snap.Add(new SliderSnapRange(0.25M));
                        snap.Add(new SliderSnapRange(0.5M));
                        snap.Add(new SliderSnapRange(0.75M));
                        doubleSlider.Slider.SetSnapRanges(snap);

                        doc.AddObject(doubleSlider, false, int.MaxValue);
                        inputPara.AddSource(doubleSlider);

                    }

                    if (this.Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param inputPara = Params.Input[5];
                        GH_NumberSlider doubleSlider = new GH_NumberSlider();
                        doubleSlider.CreateAttributes();
                        doubleSlider.Attributes.Pivot = new System.Drawing.PointF(inputPara.Attributes.Pivot.X - 221, inputPara.Attributes.Pivot.Y - 10);
                        doubleSlider.Name = inputPara.Name;
                        doubleSlider.NickName = inputPara.Name;
                        doubleSlider.Slider.Minimum = 0;
                        doubleSlider.Slider.Maximum = 1;
                        doubleSlider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ghp = inputPara as GH_PersistentParam<GH_Number>;
                        doubleSlider.SetSliderValue((Decimal)(ghp.PersistentData.Branches[0][0].Value));
                        List<SliderSnapRange> snap = new List<SliderSnapRange>();
                        // The V slider snaps only at 0.5, which is also its default.
                        snap.Add(new SliderSnapRange(0.5M));
                        doubleSlider.Slider.SetSnapRanges(snap);
                        doc.AddObject(doubleSlider, false, int.MaxValue);
                        inputPara.AddSource(doubleSlider);

                    }

                    if (this.Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param inputPara = Params.Input[6];
                        GH_BooleanToggle toggleParam = new GH_BooleanToggle();
                        toggleParam.CreateAttributes();
                        toggleParam.Name = inputPara.Name;
                        toggleParam.NickName = inputPara.Name;
                        GH_PersistentParam<GH_Boolean> ghp = inputPara as GH_PersistentParam<GH_Boolean>;
                        toggleParam.Value = ghp.PersistentData.Branches[0][0].Value;
                        // The toggle is placed 170 units left of and 11 units above the input
                        // grip. Setting the pivot after the value, unlike the other blocks, has no
                        // effect on the result.
                        toggleParam.Attributes.Pivot = new System.Drawing.PointF(inputPara.Attributes.Pivot.X - 170, inputPara.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggleParam, false, int.MaxValue);
                        inputPara.AddSource(toggleParam);
                    }



                    // Runs only when a document is found, and re-solves with every source added
                    // above.
                    ExpireSolution(true);
                }


            };
            menu.Items.Add(thatExtraMenu);
        }
        #endregion

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The box input has no default, so with nothing wired GetData fails and the component
            // outputs nothing.
            pManager.AddBoxParameter("物件框体", "B", "If adds a bounding box, the view will follow it.", GH_ParamAccess.item);
            pManager.AddNumberParameter("机位远近", "Z", "Zoom distance", GH_ParamAccess.item, 3);
            pManager.AddNumberParameter("镜头长度", "L", "The length of camera lens", GH_ParamAccess.item, 200);
            pManager.AddNumberParameter("上下平移", "H", "The height adjust of camera", GH_ParamAccess.item, 0);
            // U and V are documented as fractions in [0, 1]; the menu sliders enforce that range,
            // but wired values are passed on unchanged.
            pManager.AddNumberParameter("左右旋转", "U", "Orbiting up and down [0, 1]", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("上下旋转", "V", "Orbiting left and right [0, 1]", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("自动缩放", "F", "TURE = Object geometry aways fit in view", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("像机", "C", "DM_Camera", GH_ParamAccess.item);
            pManager.AddLineParameter("轴线", "A", "The axis of camera aim.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Clearing the box only at the first iteration lets later iterations of the same
            // solution add to it, while bounds from earlier solutions are dropped.
            if (DA.Iteration == 0)
                clippingBox = BoundingBox.Empty;
            //1.Input data   
            Box box = Box.Empty;
            double zoom = double.NaN;
            double lens = double.NaN;
            double low = double.NaN;
            double rota = double.NaN;
            double verti = double.NaN;
            bool zoomfit = false;

            // Any input without data ends this iteration early, leaving the outputs unset and the
            // preview fields as they were.
            if (!DA.GetData(0, ref box)) return;
            if (!DA.GetData(1, ref zoom)) return;
            if (!DA.GetData(2, ref lens)) return;
            if (!DA.GetData(3, ref low)) return;
            if (!DA.GetData(4, ref rota)) return;
            if (!DA.GetData(5, ref verti)) return;
            if (!DA.GetData(6, ref zoomfit)) return;


            DM_Camera cam = new DM_Camera().CreateOrbitingCamera(box, low, rota, verti, zoom, lens, zoomfit);
            Line cama = cam.Axis;

            //5.Output        
            DA.SetData(0, cam);
            DA.SetData(1, cama);

            //Set output enclosing as preview only
            IGH_PreviewObject previewAxis = base.Params.Output[1] as IGH_PreviewObject;
            // Hiding output 1 keeps Grasshopper from drawing the axis as a plain line, so only the
            // dashed version below shows.
            previewAxis.Hidden = true;

            //Create the preview instead
            List<Line> previewLine = new List<Line>();
            NurbsCurve previewCurve = cama.ToNurbsCurve();
            if (previewCurve != null && previewCurve.IsValid)
            {
                // Dash width is 1% of the axis length. For example, a 500-unit axis passes a width
                // of 5 to DashLine.
                double dashWid = previewCurve.GetLength() * 0.01;
                List<Line> cutLines = new DM_Curve().DashLine(previewCurve, dashWid);
                // A null result ends the iteration without replacing the previous dashes or
                // growing the clipping box.
                if (cutLines == null) return;
                previewLine.AddRange(cutLines);
                previewOverrideLine = previewLine;
                // The box is computed with the non-tight option, so it may be larger than the
                // curve itself.
                clippingBox.Union(previewCurve.GetBoundingBox(false));
            }

        }

        public override BoundingBox ClippingBox
        {
            get
            {
                return clippingBox;
            }
        }

        /// <summary>
        /// The three world axis arrows at the origin (X red, Y green, Z blue) are drawn on every
        /// redraw, whether or not any inputs are set.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            args.Display.DrawDirectionArrow(Point3d.Origin, Vector3d.XAxis, System.Drawing.Color.Red);
            args.Display.DrawDirectionArrow(Point3d.Origin, Vector3d.YAxis, System.Drawing.Color.Green);
            args.Display.DrawDirectionArrow(Point3d.Origin, Vector3d.ZAxis, System.Drawing.Color.Blue);

            //Native
            if (previewOverrideLine.Count > 0)
            {
                foreach (Line pll in previewOverrideLine)
                {
                    args.Display.DrawLine(pll, System.Drawing.Color.GreenYellow, 0);
                }

                // The last dash gets an arrowhead at its end point, which marks the direction of
                // the axis.
                args.Display.DrawArrow(previewOverrideLine[previewOverrideLine.Count - 1], System.Drawing.Color.GreenYellow);
            }

            // The list is created at construction, so this check passes; an empty list draws
            // nothing.
            if (previewOverrideText3d != null)
            {
                foreach (Text3d text3d in previewOverrideText3d)
                    args.Display.Draw3dText(text3d, System.Drawing.Color.Gold);
            }



            if (previewZebraMesh != null)
            {
                args.Display.DrawZebraPreview(previewZebraMesh, System.Drawing.Color.White);
            }

            // Shaded and wire drawing of the brep exclude each other. Shading needs a material and
            // no wire color, wires need a wire color and no material, and with both set neither is
            // drawn.
            if (previewOverrideBrep != null && materialOverrideBrep != null && wireColor == System.Drawing.Color.Empty)
            {
                args.Display.DrawBrepShaded(previewOverrideBrep, materialOverrideBrep);
            }

            if (previewOverrideBrep != null && wireColor != System.Drawing.Color.Empty && materialOverrideBrep == null)
            {

                args.Display.DrawBrepWires(previewOverrideBrep, wireColor);
            }

            // The mesh is drawn shaded only when a material for it is set.
            if (previewOverrideMesh != null && materialOverrideMesh != null)
            {
                args.Display.DrawMeshShaded(previewOverrideMesh, materialOverrideMesh);
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // The icon comes from the project resources, unlike components that return null.
                return Resources.ViewCameraOrbitIcon;
            }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions find this component by its GUID, so it must not change.
            get { return new Guid("C619E6BA-267F-423A-B053-76E1A6E92360"); }
        }

    }
}
