/*
 * A Grasshopper component that builds a DM_PolygonNurbsCurve either from plane, radius, segment
 * count, subdivision, degree and rotation, or from a custom closed curve. It outputs the resulting
 * NURBS curve, a comparison circle, the area difference and the DM object itself. SolveInstance
 * also turns the circle into dash lines and a bounding box, stores them in fields, and
 * DrawViewportMeshes and ClippingBox read those fields to draw the circle in cyan. A context-menu
 * item connects sliders and a curve parameter to whichever inputs have no source yet.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class CurvePolygonNurbsCreateGhc : GH_Component
    {
        /// <summary>
        /// Reset at iteration 0 and then replaced, not unioned, by each later iteration, so it ends
        /// up holding the last solved circle's box.
        /// </summary>
        private BoundingBox clippingBox = BoundingBox.Empty;
        /// <summary>
        /// Dash segments of the last solved circle; written by SolveInstance and drawn by
        /// DrawViewportMeshes.
        /// </summary>
        private List<Line> previewOverrideLine = new List<Line>();
        private Rhino.Display.Text3d previewOverrideText3d = null;

        public CurvePolygonNurbsCreateGhc() : base("DM多边形创建", "PNCreate", "Create a DM_PolygonNurbsCurve base on a polygon curve", "DM", "曲线") { }
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Adds a menu item that creates and wires helper objects only for inputs that have no
        /// source, so running it twice adds nothing new for inputs it already connected.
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
                    // Input 1 (radius) gets a slider placed 201 px left of and 10 px above the
                    // input grip.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param = Params.Input[1];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 201, param.Attributes.Pivot.Y - 10);
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The radius range is 1 to 50 with one decimal place; values outside this
                        // range can still come from other sources.
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 50;
                        slider.Slider.DecimalPlaces = 1;
                        var paramN = param as GH_PersistentParam<GH_Number>;
                        // Seeds the slider from the first item of the first branch of the input's
                        // persistent data, which holds the registered default (1) unless the user
                        // changed it.
                        slider.SetSliderValue((decimal)paramN.PersistentData.Branches[0][0].Value);
                        document.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 201, param.Attributes.Pivot.Y - 10);
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The segment-count slider allows 0 to 18 whole numbers.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 18;
                        slider.Slider.DecimalPlaces = 0;
                        var paramN = param as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue((decimal)paramN.PersistentData.Branches[0][0].Value);
                        document.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 201, param.Attributes.Pivot.Y - 10);
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The subdivision slider allows 0 to 50, and 0 makes SolveInstance use the
                        // segment count plus 2.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 50;
                        slider.Slider.DecimalPlaces = 0;
                        var paramN = param as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue((decimal)paramN.PersistentData.Branches[0][0].Value);
                        document.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 201, param.Attributes.Pivot.Y - 10);
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The degree slider allows 0 to 11, and SolveInstance clamps 0 up to 1.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 11;
                        slider.Slider.DecimalPlaces = 0;
                        var paramN = param as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue((decimal)paramN.PersistentData.Branches[0][0].Value);
                        document.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    // The custom-curve input receives an empty curve parameter rather than a
                    // slider, placed 75 px to its left.
                    if (Params.Input[6].SourceCount == 0) // Curve
                    {
                        var param = Params.Input[6];
                        var paraCurve = new Grasshopper.Kernel.Parameters.Param_Curve();
                        paraCurve.Name = param.Name;
                        paraCurve.NickName = param.Name;
                        paraCurve.CreateAttributes();
                        paraCurve.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 75, param.Attributes.Pivot.Y - 0);
                        document.AddObject(paraCurve, false, int.MaxValue);
                        param.AddSource(paraCurve);
                    }
                    // Recomputes so the newly connected sources feed the solution immediately.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(itemAutoCreateSlider);
        }

        /// <summary>
        /// Input indices 0 to 6 are hard-coded in the menu handler and in SolveInstance, so the
        /// registration order here must stay in step with both.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("作业面", "P", "The base plane where the object will be located", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("半径", "R", "The Radius", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("边数", "S", "The number of polygon segment, 0 = SimCircle", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("细分", "N", "The count of divide each segment. SegmentDivCount equals PolygonSegNum + 2 when set to 0. For get polygon, set to 2.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("阶数", "D", "The degree of NurbsCurve", GH_ParamAccess.item, 11);
            pManager.AddAngleParameter("旋转", "A", "Rotate angle radians", GH_ParamAccess.item, 0);
            pManager.AddCurveParameter("曲线*", "C*", "Optional custom polygon", GH_ParamAccess.item);

            // Only the custom curve is optional; every other input has a default value.
            pManager[6].Optional = true;
            (Params.Input[0] as Grasshopper.Kernel.IGH_PreviewObject).Hidden = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("作业面", "BP", "The base plane where the object will be located", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线", "Crv", "NurbsCurve", GH_ParamAccess.item);
            pManager.AddCircleParameter("圆", "Cir", "The circle which area close to the NurbsCurve's", GH_ParamAccess.item);
            pManager.AddNumberParameter("差值", "Diff", "The difference of comparing Crv's area and the circle's", GH_ParamAccess.item);
            pManager.AddGenericParameter("DM多边形", "DM_P", "DM_PolygonNurbsCurve", GH_ParamAccess.item);
        }

        /// <summary>
        /// Validates the inputs in order and returns early with a warning on the first bad value,
        /// which leaves all outputs unset for that iteration.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The first iteration clears the previous solution's preview box.
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;
            // Input parameters
            Plane pla = Plane.WorldXY;
            double rad = 10;
            int segNum = 3;
            int segCountV = 5;
            int degree = 0;
            double rotRad = 0;
            Curve polygonCrv = null; // For costum polygon

            // Data access
            if (!DA.GetData(0, ref pla)) return;
            if (!pla.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input BasePlane is not valid.");
                return;
            }
            if (!DA.GetData(1, ref rad)) return;
            if (rad <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input Radious should be positive.");
                return;
            }
            if (!DA.GetData(2, ref segNum)) return;
            if (segNum < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input PolygonSegNum MUST >= 0.");
                return;
            }
            if (!DA.GetData(3, ref segCountV)) return;
            // A subdivision of 0 becomes segNum + 2; for example, 3 segments give 5 divisions, and
            // 0 segments give 2.
            if (segCountV == 0) segCountV = segNum + 2;
            // This catches negative subdivision values, which the substitution above does not
            // change.
            if (!(segCountV > 0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input SegmentDivCount MUST > 0.");
                return;
            }
            if (!DA.GetData(4, ref degree)) return;
            // Clamps the degree into 1..11; for example, 0 becomes 1 and 15 becomes 11.
            degree = Math.Max(1, Math.Min(11, degree));
            if (!DA.GetData(5, ref rotRad)) return;
            // GetData returns false when the optional curve input is empty, which leaves
            // polygonCrv null and selects the regular-polygon path.
            if (DA.GetData(6, ref polygonCrv))
            {
                if (!polygonCrv.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input custom polygon is not valid.");
                    return;
                }
                if (!polygonCrv.IsClosed)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input custom polygon is not closed.");
                    return;
                }
            }

            // Main
            Curve nCrv = null;
            Circle circle = new Circle();
            double circleAreaDiff = double.NaN;
            DM_PolygonNurbsCurve dmP = null;
            // Without a custom curve, the rotation angle is passed; the custom-curve constructor
            // takes the curve instead and does not receive rotRad.
            if (polygonCrv == null)
            {
                dmP = new DM_PolygonNurbsCurve(pla, rad, segNum, segCountV, degree, rotRad);
                // A false return from ToNurbsCurve ends the iteration without setting any output.
                if (!dmP.ToNurbsCurve(out nCrv, out circle, out circleAreaDiff)) return;
            }
            if (polygonCrv != null) // If exists custom polygon
            {
                dmP = new DM_PolygonNurbsCurve(pla, rad, segNum, segCountV, degree, polygonCrv);
                if (!dmP.ToNurbsCurve(out nCrv, out circle, out circleAreaDiff)) return;
            }

            // Result output
            DA.SetData(0, dmP.BasePlane);
            DA.SetData(1, nCrv);
            DA.SetData(2, circle);
            DA.SetData(3, circleAreaDiff);
            DA.SetData(4, dmP);

            (Params.Output[0] as IGH_PreviewObject).Hidden = true;
            (Params.Output[2] as IGH_PreviewObject).Hidden = true;
            // The circle is converted to NURBS so DashLine can split it; the second argument is
            // 0.018 times the circumference, for example about 1.13 for radius 10.
            NurbsCurve circleCrv = circle.ToNurbsCurve();
            List<Line> lines = new DM_Curve().DashLine(circleCrv, circle.Circumference * 0.018);
            // Only the circle's box is used, so the preview is sized to the dashed circle.
            clippingBox = circleCrv.GetBoundingBox(false);
            previewOverrideLine = lines;
        }

        /// <summary>
        /// Gives Rhino the extent of the dashed preview so those lines are included in the viewport
        /// clipping planes.
        /// </summary>
        public override BoundingBox ClippingBox => clippingBox;
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (previewOverrideLine != null)
            {
                // Each stored dash segment is drawn in cyan.
                foreach (var item in previewOverrideLine)
                    args.Display.DrawLine(item, System.Drawing.Color.Cyan, 0);
            }
            if (previewOverrideText3d != null)
                args.Display.Draw3dText(previewOverrideText3d, Color.DarkCyan);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Returning null leaves the component without a custom icon.
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            // This fixed GUID identifies the component in saved definitions, so changing it breaks
            // files that reference the component.
            get { return new Guid("6c7dde00-c6e2-442d-b5e1-c3a3bc5140d8"); }
        }
    }
}
