/*
 * Builds cutter breps for carving a single-face brep from curves drawn on a canvas, as a
 * Grasshopper component. SolveInstance reads and checks the inputs in a fixed order and stops at
 * the first missing or invalid one. It then passes the brep to DM_Carve, asks it for the canvas,
 * then for the cutters, writes ten outputs and hides all but three previews. A context menu item
 * attaches a curve param, panel, sliders and a toggle to unwired inputs, each seeded from that
 * input's stored value, and then recomputes. Both the handler and SolveInstance reach parameters
 * by index.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Input indices 0 to 7 and output indices 0 to 9 follow the registration order below; the menu
    /// handler and SolveInstance depend on them, so reordering registrations breaks both.
    /// </summary>
    public class CarveCutterByDrawCurveGhc : GH_Component
    {
        /// <summary>
        /// Arguments are display name, nickname, description, tab and panel; the annotation
        /// component uses the same tab and panel.
        /// </summary>
        public CarveCutterByDrawCurveGhc() : base("车刻刀刃从曲线生成", "CutterByDrawCurve", "Create cutters by draw curves", "RENRITIA", "杯子") { }

        /// <summary>
        /// Senary places the component in the sixth exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Adds one menu item whose click wires helper objects into the inputs that have no
        /// sources.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                // OnPingDocument gives null when the component is not on a document; the click
                // then does nothing.
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Each block runs only for an input with no wires, so existing connections are
                    // never replaced; inputs 0, 5 and 6 get no helper.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[1];
                        Param_Curve currPar = new Param_Curve();
                        currPar.Name = param.Name;
                        currPar.NickName = param.Name;
                        currPar.CreateAttributes();
                        // The new curve param sits 75 units left of the input's pivot, at the same
                        // height.
                        currPar.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 75, param.Attributes.Pivot.Y - 0);
                        doc.AddObject(currPar, false, int.MaxValue);
                        param.AddSource(currPar);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        GH_Panel currPar = new GH_Panel();
                        currPar.CreateAttributes();
                        currPar.Name = param.Name;
                        currPar.NickName = param.Name;
                        currPar.Properties.DrawPaths = false;
                        // The panel text comes from the first item of the input's stored data, the
                        // interval (-0.1,1.1) unless it was changed, so wiring the panel starts
                        // from that same domain.
                        GH_PersistentParam<GH_Interval> parPar = param as GH_PersistentParam<GH_Interval>;
                        currPar.SetUserText((parPar.PersistentData.Branches[0][0] as GH_Interval).Value.ToString());
                        currPar.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 19);
                        // The bounds give the panel an 80 by 20 size.
                        currPar.Attributes.Bounds = new RectangleF(0, 0, 80, 20);
                        doc.AddObject(currPar, false, int.MaxValue);
                        param.AddSource(currPar);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        GH_NumberSlider currPar = new GH_NumberSlider();
                        currPar.CreateAttributes();
                        currPar.Name = param.Name;
                        currPar.NickName = param.Name;
                        // The depth slider spans 0 to 1 with two decimals; the default depth of
                        // 0.5 lies inside it.
                        currPar.Slider.Minimum = 0;
                        currPar.Slider.Maximum = 1;
                        currPar.Slider.DecimalPlaces = 2;

                        GH_PersistentParam<GH_Number> parPar = param as GH_PersistentParam<GH_Number>;
                        // The slider starts at the input's stored depth, converted to decimal.
                        currPar.SetSliderValue((decimal)(parPar.PersistentData.Branches[0][0] as GH_Number).Value);
                        currPar.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(currPar, false, int.MaxValue);
                        param.AddSource(currPar);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_NumberSlider currPar = new GH_NumberSlider();
                        currPar.CreateAttributes();
                        currPar.Name = param.Name;
                        currPar.NickName = param.Name;
                        currPar.Slider.Minimum = 0;
                        // The width slider spans 0 to 10, so the default width of 4 fits; a width
                        // of 0 can be set here but SolveInstance rejects it.
                        currPar.Slider.Maximum = 10;
                        currPar.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> parPar = param as GH_PersistentParam<GH_Number>;
                        currPar.SetSliderValue((decimal)(parPar.PersistentData.Branches[0][0] as GH_Number).Value);
                        currPar.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(currPar, false, int.MaxValue);
                        param.AddSource(currPar);
                    }
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[7];
                        GH_BooleanToggle currPar = new GH_BooleanToggle();
                        currPar.CreateAttributes();
                        currPar.Name = param.Name;
                        currPar.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> parPar = param as GH_PersistentParam<GH_Boolean>;
                        // The toggle copies the stored run value, true by default, so wiring it
                        // does not stop the solve.
                        currPar.Value = (parPar.PersistentData.Branches[0][0] as GH_Boolean).Value;
                        currPar.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(currPar, false, int.MaxValue);
                        param.AddSource(currPar);
                    }
                    // One recompute after all helpers are wired lets the new sources feed the
                    // solution.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "Brep face to be referred", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线", "C", "The input curves must within canvas area", GH_ParamAccess.list);
            // The default U domain runs past both ends of 0 to 1, which passes the endpoint check
            // in SolveInstance.
            pManager.AddIntervalParameter("范围U", "Ru", "The domian of U direction", GH_ParamAccess.item, new Interval(-0.1,1.1));
            pManager.AddNumberParameter("刀刃深度", "D", "The depth cutting in brep", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("刀刃宽度", "W", "The width of cutter's blade", GH_ParamAccess.item, 4);
            pManager.AddBooleanParameter("刀刃收尾", "E", "True = taper ends", GH_ParamAccess.item, true);
            // The tolerance input has no default value, unlike the others.
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN",GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // Only the tolerance may stay unwired; without data its GetData fails and t keeps NaN.
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("信息", "I", "Output running information", GH_ParamAccess.item);
            pManager.AddRectangleParameter("画布边框", "C", "The Canvas of drawing curves", GH_ParamAccess.item);
            pManager.AddCurveParameter("画线", "DC", "The Curves drawn on canvas", GH_ParamAccess.list);
            // Tree outputs keep one branch per item, while the info, canvas, drawn-curve and
            // cutter outputs are single items or flat lists.
            pManager.AddPointParameter("uv点", "unP", "The uv cooridinates of dividing points of drawing curves", GH_ParamAccess.tree);

            pManager.AddCurveParameter("刀刃曲线", "BC", "The edge of blade", GH_ParamAccess.tree);//第几条刀口线
            pManager.AddNumberParameter("刀刃参数", "t", "The parameters t on the edge of blade", GH_ParamAccess.tree);//沿刀口线方向参数
            pManager.AddPointParameter("刀刃点", "P", "The dividing points on the edge of blade", GH_ParamAccess.tree);//沿刀口线采值点
            pManager.AddVectorParameter("刀刃法线", "N", "The normals of blade points on referring brep face", GH_ParamAccess.tree);
            pManager.AddVectorParameter("刀刃切线", "T", "The tangents of blade points on referring brep and perpandicular to blade edge", GH_ParamAccess.tree);

            pManager.AddBrepParameter("刀刃", "CB", "The cutter brep", GH_ParamAccess.list);//切刀
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Validation runs in registration order and returns early on the first failure, so no
        /// output is set unless every check passes and run is true.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep refBrepFace = null;
            List<Curve> drawCrvs = new List<Curve>();
            Interval IntervalU = new Interval(0, 1);
            double bladeDept = 0.5;
            double bladeWidth = 4.0;
            double t = double.NaN;
            bool tapered = true;

            bool run = true;
            // A required GetData that returns false ends the solve with no message and no outputs.
            if (!DA.GetData(0, ref refBrepFace)) return;
            if (!refBrepFace.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input refBrepFace is not a valid brep");
                return;
            }
            // Only a brep with exactly one face passes; a polysurface stops here with an error.
            if (refBrepFace.Faces.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input refBrepFace should only contains one face.");
                return;
            }
            if (!DA.GetDataList(1, drawCrvs)) return;
            if (!DA.GetData(2, ref IntervalU)) return;
            // An interval such as 0 to 1 is rejected because T0 equals 0, and 0.2 to 1 because T1
            // equals 1; -0.1 to 1.1 passes.
            if (IntervalU.T0==0||IntervalU.T1==1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input IntervalV cannot end or start at 0. Because boolean substaction goes wrong at edge.");
                return;
            }
            if (!DA.GetData(3, ref bladeDept)) return;
            if (!DA.GetData(4, ref bladeWidth)) return;
            if (bladeWidth <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "BladeWidth should large than 0.");
                return;
            }
            if (!DA.GetData(5, ref tapered)) return;
            // The tolerance is optional: when it is missing, t stays NaN and the fallback below runs.
            DA.GetData(6, ref t);
            // Only the document's absolute tolerance becomes t; the angle tolerance read alongside
            // it is not passed on.
            if (double.IsNaN(t))
            {
                RhinoDoc currDoc = RhinoDoc.ActiveDoc;
                double tol = currDoc.ModelAbsoluteTolerance;
                double anlgeTol = currDoc.ModelAngleToleranceRadians;
                t = tol;
            }
            // This runs after the fallback, so a zero or negative value from either the input or
            // the document stops here.
            if (t <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            if (!DA.GetData(7, ref run)) return;
            // With run false the solve ends before any geometry work and sets no outputs.
            if (!run) return;

            string info = "Success";

            DM_Carve carveTool = new DM_Carve(refBrepFace);

            // The canvas rectangle sent to output 1 comes from this call; a failure ends the solve
            // with an error.
            bool success = carveTool.CreateCanvas(t, out Rectangle3d canvasBdr,out BrepFace brepfaceCanvas);
            if (!success)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fail to create canvas");
                return;
            }
            // The rectangle returned by this second call is discarded in favour of the one from
            // CreateCanvas.
            success = carveTool.CreateCutterByDrawCurve(drawCrvs, IntervalU, bladeDept, bladeWidth, t, tapered,
                out Rectangle3d _, out List<Curve> drawCrvsOnCanvas,
                out DataTree<Point2d> uvParDrawCrvs, out DataTree<Curve> bladeEdges, out DataTree<double> bladeCrvParameters,
                out DataTree<Point3d> bladeEdgesPts, out DataTree<Vector3d> bladeNormals, out DataTree<Vector3d> bladeTangents,
                out List<Brep> brepCutters);
            // A failed cutter build only warns: the solve goes on and writes whatever the out
            // values hold, with info carrying the same text as the warning.
            if (!success)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fail to create cutter. Please check whether input curves within the canvas area, or curves' length are too small");
                info = "Fail to create cutter. Please check whether input curves within the canvas area, or curves' length are too small";
            }
            
            DA.SetData(0, info);
            DA.SetData(1, canvasBdr);
            DA.SetDataList(2, drawCrvsOnCanvas);
            DA.SetDataTree(3, uvParDrawCrvs);

            DA.SetDataTree(4, bladeEdges);
            DA.SetDataTree(5, bladeCrvParameters);
            DA.SetDataTree(6, bladeEdgesPts);
            DA.SetDataTree(7, bladeNormals);
            DA.SetDataTree(8, bladeTangents);

            DA.SetDataList(9, brepCutters);

            // Every output with a preview is hidden first, then three are shown again.
            List<IGH_PreviewObject> parPrev = new List<IGH_PreviewObject>();
            foreach (IGH_Param par in Params.Output)
            {
                if (par is IGH_PreviewObject)
                {
                    IGH_PreviewObject pPrev = par as IGH_PreviewObject;

                    pPrev.Hidden = true;
                    parPrev.Add(pPrev);
                }
            }
            // The indices count only previewable outputs, so 0 and 1 are the first two such
            // outputs and the last index is the final one, not outputs 0, 1 and 9 directly.
            parPrev[0].Hidden = false;
            parPrev[1].Hidden = false;
            parPrev[parPrev.Count - 1].Hidden = false;
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved files by this fixed GUID.
            get { return new Guid("1fc7d8be-40df-404a-a0bd-d3c8c2d91acb"); }
        }
    }
}
