/*
 * Defines a Grasshopper component that builds a goblet from a base plane, height and diameter
 * ranges, two matching lists of normalized profile parameters, and wall and bottom adjustments.
 * SolveInstance checks every input, hands the values to DM_Goblet.ComputeGoblet, and passes the
 * returned hoops, curves and breps straight to the outputs. When requested it also computes a
 * volume and builds dimension and text objects around bounding boxes from DM_Goblet.KeyInfoList.
 * It stores preview geometry, colours and materials in instance fields, which DrawViewportMeshes
 * and ClippingBox read on the next redraw. A context-menu item wires panels, sliders, toggles and
 * list components into unconnected inputs, seeded with each input's stored default.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.Display;

using static RENRITIA.DMClass.DMDM;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Keeps the preview state of the most recent solve in the fields below, so with several
    /// iterations only the last goblet's shaded preview, hoops and labels are drawn.
    /// </summary>
    public class GobletCreateGhc : GH_Component
    {
        /// <summary>
        /// Reset to Empty at iteration 0 of each solve and replaced at the end of every iteration
        /// by the joined brep's bounding box, so it covers only the last iteration's goblet.
        /// </summary>
        BoundingBox clippingBox = BoundingBox.Empty;
        /// <summary>
        /// Set only in display mode 7; DrawViewportMeshes draws a zebra preview whenever it is
        /// non-null.
        /// </summary>
        Mesh previewZebraMesh = new Mesh();
        /// <summary>
        /// Dashed segments cut from each control hoop; null when the hoop display switch is off.
        /// </summary>
        List<Line> previewOverrideLine = new List<Line>();
        /// <summary>
        /// Diameter labels, one per control hoop, drawn in gold; null when the hoop display switch
        /// is off.
        /// </summary>
        List<Text3d> previewOverrideText3d = new List<Text3d>();
        /// <summary>
        /// Joined brep used for shaded or wire previews in modes 1 to 5; null in modes 0, 6 and 7.
        /// </summary>
        Brep previewOverrideBrep = new Brep();
        /// <summary>
        /// Render mesh for the slow glass mode 6 only; null in every other mode.
        /// </summary>
        Mesh previewOverrideMesh = new Mesh();
        /// <summary>
        /// Empty unless the mode draws wires or zebra; DrawViewportMeshes treats Color.Empty as the
        /// signal to shade the brep instead of drawing its wires.
        /// </summary>
        Color wireColor = Color.Empty;
        /// <summary>
        /// Material for shaded brep drawing in modes 2 to 5; it must be null for wire drawing in
        /// mode 1 to take effect.
        /// </summary>
        DisplayMaterial materialOverrideBrep = null;
        /// <summary>
        /// Material paired with previewOverrideMesh; both must be non-null for the mesh to be
        /// drawn.
        /// </summary>
        DisplayMaterial materialOverrideMesh = null;

        /// <summary>
        /// Registers the display name, nickname, description, tab "RENRITIA" and the sub-category
        /// shown in the toolbar.
        /// </summary>
        public GobletCreateGhc()
            : base("DM高脚杯创建", "GobletCreate",
                "Create a goblet",
                "RENRITIA", "杯子")
        {
        }

        /// <summary>
        /// Places the component in the seventh exposure group of its sub-category panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }

        /// <summary>
        /// Adds one menu item that builds input widgets next to this component on demand.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item7 = new ToolStripMenuItem();
            item7.Text = "自动展开电池";
            // Each block below runs only for an input with no source, so choosing the item again
            // after some inputs are wired adds widgets only where they are still missing and never
            // duplicates them.
            item7.Click += (o, e) =>
            {
                // OnPingDocument returns null when the component is not in a document; nothing is
                // created then.
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Inputs 1 and 2 (height and diameter ranges) receive a text panel showing the
                    // current interval, with path display turned off so only the value text
                    // appears.
                    if (this.Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[1];
                        GH_Panel panel1 = new GH_Panel();
                        panel1.CreateAttributes();
                        panel1.Name = ghParams.Name;
                        panel1.NickName = ghParams.Name;
                        panel1.Properties.DrawPaths = false;
                        // The cast and the Branches[0][0] lookup assume the parameter still holds
                        // its persistent default; the panel text is that interval's ToString form.
                        GH_PersistentParam<GH_Interval> picker1 = ghParams as GH_PersistentParam<GH_Interval>;
                        panel1.SetUserText(picker1.PersistentData.Branches[0][0].Value.ToString());
                        // Puts the panel 110 units left of and 19 units above the input's pivot so
                        // it sits beside the input grip.
                        panel1.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 110, (float)ghParams.Attributes.Pivot.Y - 19);
                        panel1.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        // The object is added to the document before being wired, so the new
                        // source belongs to the same document as this component.
                        doc.AddObject(panel1, false);
                        ghParams.AddSource(panel1);
                    }
                    if (this.Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[2];
                        GH_Panel panel1 = new GH_Panel();
                        panel1.CreateAttributes();
                        panel1.Name = ghParams.Name;
                        panel1.NickName = ghParams.Name;
                        panel1.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Interval> picker1 = ghParams as GH_PersistentParam<GH_Interval>;
                        panel1.SetUserText(picker1.PersistentData.Branches[0][0].Value.ToString());
                        panel1.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 110, (float)ghParams.Attributes.Pivot.Y - 19);
                        panel1.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel1, false);
                        ghParams.AddSource(panel1);
                    }
                    // Inputs 3 and 4 (the elevation and diameter parameter lists) are fed by a new
                    // UtiTListCreateGhc whose first output is wired in.
                    if (this.Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[3];
                        UtiTListCreateGhc listComponent = new UtiTListCreateGhc();
                        listComponent.CreateAttributes();
                        listComponent.Name = ghParams.Name;
                        listComponent.NickName = ghParams.Name;
                        // Offsets of 290 left and 100 up for input 3, and 290 left and 0 up for
                        // input 4, keep the two list components from overlapping.
                        listComponent.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 290, (float)ghParams.Attributes.Pivot.Y - 100);
                        doc.AddObject(listComponent, false);
                        ghParams.AddSource(listComponent.Params.Output[0]);
                    }
                    if (this.Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[4];
                        UtiTListCreateGhc listComponent = new UtiTListCreateGhc();
                        listComponent.CreateAttributes();
                        listComponent.Name = ghParams.Name;
                        listComponent.NickName = ghParams.Name;
                        listComponent.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 290, (float)ghParams.Attributes.Pivot.Y - 0);
                        doc.AddObject(listComponent, false);
                        ghParams.AddSource(listComponent.Params.Output[0]);
                    }
                    // Inputs 5 to 8 each receive a number slider preset to the input's stored
                    // default, placed 230 units left and 10 up from the input grip.
                    if (this.Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[5];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = ghParams.Name;
                        slider.NickName = ghParams.Name;
                        // The slider ranges limit what the defaults can reach: 0 to 5 mm for the
                        // bottom adjustments (widened to the stored default when it is larger),
                        // 0 to 3 mm for the wall, and plus or minus 0.01 for
                        // the taper factor. Any value outside these ranges would still arrive
                        // through a direct wire.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 5;
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> picker = ghParams as GH_PersistentParam<GH_Number>;
                        // The stored default 3 for input 5 lies within 0 to 5, so the slider opens
                        // at 3.00.
                        slider.SetSliderValue((decimal)picker.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 230, (float)ghParams.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        ghParams.AddSource(slider);
                    }
                    if (this.Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[6];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = ghParams.Name;
                        slider.NickName = ghParams.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 5;
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> picker = ghParams as GH_PersistentParam<GH_Number>;
                        // Raises the maximum before setting the value: the default 7 for input 6
                        // exceeds 5, so Math.Max(5, 7) widens the range to 0 to 7 and the slider
                        // can show 7.00.
                        slider.Slider.Maximum = Math.Max(slider.Slider.Maximum, (decimal)picker.PersistentData.Branches[0][0].Value);
                        slider.SetSliderValue((decimal)picker.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 230, (float)ghParams.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        ghParams.AddSource(slider);
                    }
                    if (this.Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[7];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = ghParams.Name;
                        slider.NickName = ghParams.Name;
                        slider.Slider.Minimum = 0;
                        // The wall-thickness default of 1 fits inside 0 to 3, shown with two
                        // decimals.
                        slider.Slider.Maximum = 3;
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> picker = ghParams as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)picker.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 230, (float)ghParams.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        ghParams.AddSource(slider);
                    }
                    if (this.Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[8];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = ghParams.Name;
                        slider.NickName = ghParams.Name;
                        // Four decimals are needed because the taper default -0.0041 would round
                        // to 0.00 with two; it lies inside the -0.01 to 0.01 range.
                        slider.Slider.Minimum = -0.01m;
                        slider.Slider.Maximum = 0.01m;
                        slider.Slider.DecimalPlaces = 4;
                        GH_PersistentParam<GH_Number> picker = ghParams as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)picker.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 230, (float)ghParams.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        ghParams.AddSource(slider);
                    }
                    // Inputs 10, 11 and 12 (volume, hoop display and dimension switches) receive
                    // Boolean toggles set to their stored defaults; inputs 0, 9, 13 and 14 get no
                    // widget from this menu.
                    if (this.Params.Input[10].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[10];
                        GH_BooleanToggle b1 = new GH_BooleanToggle();
                        b1.CreateAttributes();
                        b1.Name = ghParams.Name;
                        b1.NickName = ghParams.Name;
                        GH_PersistentParam<GH_Boolean> picker = ghParams as GH_PersistentParam<GH_Boolean>;
                        b1.Value = picker.PersistentData.Branches[0][0].Value;
                        b1.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 140, (float)ghParams.Attributes.Pivot.Y - 11);
                        doc.AddObject(b1, false);
                        ghParams.AddSource(b1);
                    }
                    if (this.Params.Input[11].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[11];
                        GH_BooleanToggle b1 = new GH_BooleanToggle();
                        b1.CreateAttributes();
                        b1.Name = ghParams.Name;
                        b1.NickName = ghParams.Name;
                        GH_PersistentParam<GH_Boolean> picker = ghParams as GH_PersistentParam<GH_Boolean>;
                        b1.Value = picker.PersistentData.Branches[0][0].Value;
                        b1.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 140, (float)ghParams.Attributes.Pivot.Y - 11);
                        doc.AddObject(b1, false);
                        ghParams.AddSource(b1);
                    }
                    if (this.Params.Input[12].SourceCount == 0)
                    {
                        IGH_Param ghParams = this.Params.Input[12];
                        GH_BooleanToggle b1 = new GH_BooleanToggle();
                        b1.CreateAttributes();
                        b1.Name = ghParams.Name;
                        b1.NickName = ghParams.Name;
                        GH_PersistentParam<GH_Boolean> picker = ghParams as GH_PersistentParam<GH_Boolean>;
                        b1.Value = picker.PersistentData.Branches[0][0].Value;
                        b1.Attributes.Pivot = new PointF((float)ghParams.Attributes.Pivot.X - 140, (float)ghParams.Attributes.Pivot.Y - 11);
                        doc.AddObject(b1, false);
                        ghParams.AddSource(b1);
                    }
                    // Forces a new solve so the goblet is recomputed with the newly wired sources.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(item7);
        }

        /// <summary>
        /// Registers fifteen inputs at indices 0 to 14; SolveInstance reads them by these indices,
        /// so reordering here requires matching changes there and in the menu handler.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("作业面", "BP", "The base plane where the object will be located", GH_ParamAccess.item, Plane.WorldXY);
            // Default height range 0 to 225 and diameter range 6 to 90; the diameter range is
            // rejected later if either end is zero or negative.
            pManager.AddIntervalParameter("高度范围", "RE", "The range of goblet's elevations", GH_ParamAccess.item, new Interval(0, 225));
            pManager.AddIntervalParameter("直径范围", "RD", "The range of goblet's diameters", GH_ParamAccess.item, new Interval(6, 90));
            // Both default lists hold ten values and must stay the same length, since
            // SolveInstance rejects lists of unequal length or fewer than seven items.
            pManager.AddNumberParameter("高度参数表", "tE", "The parameters of elevations [0 to 1]", GH_ParamAccess.list,
                new List<double>(new double[] { 0, 0.02, 0.04, 0.11, 0.31, 0.41, 0.52, 0.64, 0.75, 1 }));
            pManager.AddNumberParameter("直径参数表", "tD", "The parameters of diameters (0 to 1]", GH_ParamAccess.list, 
                new List<double>(new double[] { 0.92, 0.97, 0.03, 0, 0, 0.03, 0.75, 1, 1, 0.79 }));
            // The default 7 for CLIn is why the matching menu slider widens its maximum beyond 5.
            pManager.AddNumberParameter("外底中岛抬高", "CLOut", "The milimeters to adjust the Z-Axis position of outer bottom", GH_ParamAccess.item, 3);
            pManager.AddNumberParameter("内底高度调整", "CLIn", "The millimeters to adjust the Z-Axis position of inner bottom intersection plane", GH_ParamAccess.item, 7);
            pManager.AddNumberParameter("壁厚", "WT", "The thickness of wall", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("壁厚变化", "WTFa", "The number to adjust the factor of inner shape taper", GH_ParamAccess.item, -0.0041);
            pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item, 0.000001);
            pManager.AddBooleanParameter("计算容积", "V", "The switch of volume computing", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("控制环显示", "H", "The switch of control hoop display", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("标注显示", "D", "The switch of dimension", GH_ParamAccess.item, true);
            // Out-of-range mode numbers are later clamped into 0 to 7.
            pManager.AddIntegerParameter("显示模式", "M", "0 - Null, 1 - WireFrame, 2 - Plaster, 3 - Steel, 4 - Plastic, 5 - Glass(fast), 6 - Glass(slow), 7 - Zebra(slower)", GH_ParamAccess.item, 2);
            pManager.AddGenericParameter("证书", "L", "License", GH_ParamAccess.list);

            // Hidden
            pManager[0].Hidden = true;

            // Integer Enum
            Param_Integer param = (Param_Integer)pManager[13];
            // Named values let users pick the display mode from the parameter's menu; the numbers
            // match the cases of the switch in SolveInstance.
            param.AddNamedValue("0 - 不显示", 0);
            param.AddNamedValue("1 - 轮廓线", 1);
            param.AddNamedValue("2 - 石膏", 2);
            param.AddNamedValue("3 - 不锈钢", 3);
            param.AddNamedValue("4 - 塑料", 4);
            param.AddNamedValue("5 - 玻璃（快）", 5);
            param.AddNamedValue("6 - 玻璃（慢）", 6);
            param.AddNamedValue("7 - 斑马纹", 7);

            // Optional
            pManager[14].Optional = true;
        }

        /// <summary>
        /// Registers eighteen outputs; SolveInstance writes them by index 0 to 17 in this order,
        /// and the preview hiding code counts the preview-capable ones among them.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCircleParameter("控制环表", "CHs", "The group of hoops controlling the basic shape", GH_ParamAccess.list);
            pManager.AddNumberParameter("半径表", "Rs", "The list of radius of basic curves", GH_ParamAccess.list);
            pManager.AddPlaneParameter("平面表", "Pls", "The planes of basic curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线表", "Cs", "The curves make the basic surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("基本体", "BB", "The basic surface", GH_ParamAccess.item);

            pManager.AddCurveParameter("外底曲线表", "CsOut", "The curves make the outer bottom surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("外底", "BJOut", "The outer bottom brep", GH_ParamAccess.item);
            pManager.AddCurveParameter("内壁曲线表", "CsIn", "The curves make the inner surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("内壁", "BJIn", "The inner brep", GH_ParamAccess.item);
            pManager.AddCurveParameter("沿口曲线表", "CsRim", "The curves make the rim surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("沿口", "BR", "The rim brep", GH_ParamAccess.item);
            pManager.AddBrepParameter("杯子组合", "BJ", "The joined brep with no fillet", GH_ParamAccess.item);
            pManager.AddBrepParameter("容积实体", "BV", "The volume brep", GH_ParamAccess.item);
            pManager.AddNumberParameter("容积", "V", "The volume", GH_ParamAccess.item);
            pManager.AddGenericParameter("正视标注", "DF", "Dimension on front view plane", GH_ParamAccess.list);
            pManager.AddGenericParameter("俯视标注", "DV", "Dimension on top view plane", GH_ParamAccess.list);

            // Carries the DM_Goblet instance itself so downstream components can reuse the
            // computed object.
            pManager.AddGenericParameter("DM高脚杯", "DM_G", "DM_Goblet class", GH_ParamAccess.item);
            pManager.AddTextParameter("主要信息", "Info", "The key infomation of a DM_Goblet in text format", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs per iteration: reads and checks inputs in order, computes the goblet, optionally
        /// computes volume and dimensions, writes outputs, then refreshes preview fields. Any
        /// failed read or check returns before outputs are set.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Only the first iteration resets the clipping box, before any geometry of this solve
            // exists.
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;
            // Input
            Plane bp = Plane.WorldXY;
            Interval rE = new Interval(0, 225);
            Interval rD = new Interval(6, 90);
            List<double> tEl = new List<double>();
            List<double> tDi = new List<double>();
            double clO = 0.0;
            double clI = 7;
            double wt = 1;
            double wtFa = 0.004;
            double t = double.NaN;
            bool c = false;
            bool h = false;
            bool d = false;
            int m = 0;
            List<LicenseStatus> l = new List<LicenseStatus>();
            // GetData returns false when an input has no usable data, and the solve then stops
            // without any message; an invalid plane stops it the same way.
            if (!DA.GetData(0, ref bp)) return;
            if (!bp.IsValid) return;
            if (!DA.GetData(1, ref rE)) return;
            if (!DA.GetData(2, ref rD)) return;
            // Both ends of the diameter range must be positive; an interval such as 0 to 90 is
            // rejected because T0 is 0.
            if (rD.T0 <= 0 || rD.T1 <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input diameter should be larger than zero.");
                return;
            }
            if (!DA.GetDataList(3, tEl)) return;
            if (!DA.GetDataList(4, tDi)) return;
            // At least seven pairs are required, and the two lists must be the same length because
            // they pair item by item into elevation and diameter samples.
            if (tEl.Count < 7 || tDi.Count < 7)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input lists 't_Elelation' and 't_Diameter' should have 7 members at least.");
                return;
            }
            if (tEl.Count != tDi.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Item count of input lists 't_Elelation' and 't_Diameter' should be equal.");
                return;
            }
            // Every parameter must lie in the closed range 0 to 1; one value such as 1.2 rejects
            // the whole solve.
            foreach (double thisEl in tEl)
            {
                if (thisEl < 0 || thisEl > 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input t_Elevation parameters should be between 0 and 1.");
                    return;
                }
            }
            foreach (double thisEl in tDi)
            {
                if (thisEl < 0 || thisEl > 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input t_Diameter parameters should be between 0 and 1.");
                    return;
                }
            }
            // Thickness must be positive, and tolerance must be positive; the bottom adjustments
            // and taper factor are accepted with any sign.
            if (!DA.GetData(5, ref clO)) return;
            if (!DA.GetData(6, ref clI)) return;
            if (!DA.GetData(7, ref wt)) return;
            if (wt <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Thickness should be larger than zero.");
                return;
            }
            if (!DA.GetData(8, ref wtFa)) return;
            if (!DA.GetData(9, ref t)) return;
            if (t <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            if (!DA.GetData(10, ref c)) return;
            if (!DA.GetData(11, ref h)) return;
            if (!DA.GetData(12, ref d)) return;
            if (!DA.GetData(13, ref m)) return;
            // Clamps the display mode, so 9 becomes 7 and -1 becomes 0.
            m = Math.Max(0, Math.Min(7, m));
            // The license input is optional, so its return value is ignored and an empty list is
            // allowed.
            DA.GetDataList(14, l);
            // canUse stays true unless some license entry is CUP or FULL; true selects the demo
            // path below.
            bool canUse = true;
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i] == LicenseStatus.CUP || l[i] == LicenseStatus.FULL)
                {
                    canUse = false;
                    break;
                }
            }
            // In the demo path the user's lists are replaced by the default ten-item lists after
            // validation, so invalid user lists still produce errors even though they would not be
            // used.
            if (canUse) // 试用版，没有修改高度参数的权限
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "试用版不能调整高度和直径参数。DEMO version can't change height and diameter.");
                tEl = new List<double>(new double[] { 0, 0.02, 0.04, 0.11, 0.31, 0.41, 0.52, 0.64, 0.75, 1 });
                tDi = new List<double>(new double[] { 0.92, 0.97, 0.03, 0, 0, 0.03, 0.75, 1, 1, 0.79 });
            }
            // Arrays are taken after the possible demo replacement, so both the goblet and the
            // dimension search below use the same final parameters.
            double[] tElevation = tEl.ToArray();
            double[] tDiameter = tDi.ToArray();
            // Call
            DM_Goblet goblet = new DM_Goblet(bp, rE, rD, tElevation, tDiameter, clO, clI, wt, wtFa, t);
            bool bcomp = goblet.ComputeGoblet(
                out List<Circle> outCHs, out List<double> outRs, out List<Plane> outPls,
                out List<Curve> outCs, out Brep outBB,
                out List<Curve> outCsOut, out Brep outBJOut,
                out List<Curve> outCsIn, out Brep outBJIn,
                out List<Curve> outCsRim, out Brep outBR,
                out Brep outBJ, out Brep outBV);
            // On failure no output is set and the preview fields keep their values from the
            // previous solve.
            if (!bcomp)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "FAILED");
                return;
            }
            // Volume stays NaN, and is written as NaN, when the switch is off or the volume brep
            // is not solid.
            double volume = double.NaN;
            if (c)
            {
                if (bcomp && outBV.IsSolid) volume = new DM_Brep().ComputeCupVolume(outBV);
                else AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "The VolBrep is not a closed brep.");
            }
            // Supplies the front, top-view and additional bounding boxes used for dimensions and
            // the text lines for the Info output.
            bool cki = goblet.KeyInfoList(
                outBB, volume,
                out BoundingBox bbF, out BoundingBox bbV, out BoundingBox bbT,
                out List<double> kinfo, out List<string> kstrs);
            // A null list leaves the Info output empty and skips the text block in the dimension
            // section.
            if (!cki) kstrs = null;

            List<object> dimListInfo = new List<object>();
            List<object> dimListGeo = new List<object>(); // dim_lines
            // Dimension sizes are fixed model units: 40 for offsets, 4 for dash and text height, 6
            // for dash gap, 1.2 for arrows, labelled in mm.
            if (d)
            {
                double sizeDim = 40;
                double dashSize = 4;
                double dashGap = dashSize + 2;
                double arrSize = 1.2;
                string labelSuffix = "mm";
                int spot = 0;
                DM_Dimension dimDrawer0 = new DM_Dimension(dashSize, dashGap, arrSize, labelSuffix, spot);
                // dimfx is the only extra value kept from this call; it sets how far out the
                // vertical dimensions below are placed.
                bool fx0 = dimDrawer0.LinearDimTX(bbF, sizeDim, out double dimfx, out _, out _, out List<object> fx0s);
                bool fy0 = dimDrawer0.LinearDimTY(bbF, sizeDim, out _, out _, out _, out List<object> fy0s);
                if (fx0) dimListGeo.AddRange(fx0s);
                if (fy0) dimListGeo.AddRange(fy0s);
                #region find pt
                // Finds the index where the diameter grows most sharply from one sample to the
                // next; >= makes later ties win. With the default diameters, 0.03/0 at i = 4 gives
                // positive infinity, so maxpos is 4, while 0/0 at i = 3 gives NaN and never
                // compares true.
                double maxfactor = double.MinValue;
                int maxpos = 0;
                for (int i = 0; i < tElevation.Length - 1; i++)
                {
                    double f = tDiameter[i + 1] / tDiameter[i];
                    if (f >= maxfactor)
                    {
                        maxfactor = f;
                        maxpos = i;
                    }
                }
                // Heights are dimensioned from the first plane's origin to the chosen hoop's
                // centre, from there to the last plane's origin, and across the whole span.
                Point3d pA1 = outPls[0].Origin;
                Point3d pA2 = outCHs[maxpos].Center;
                Point3d pA3 = outPls[outPls.Count - 1].Origin;
                #endregion
                DM_Dimension dimDrawerZ0 = new DM_Dimension(dashSize, dashGap, arrSize, labelSuffix, spot);
                // The two partial dimensions sit 12 units (three dash sizes) closer than the
                // overall one, at 40 + 0.5 × dimfx − 12 against 40 + 0.5 × dimfx.
                bool pa = dimDrawerZ0.LinearDim2PtsFZSimple(pA1, pA2, sizeDim + 0.5 * dimfx - dashSize * 3, out double dimax12, out List<object> plista);
                bool pb = dimDrawerZ0.LinearDim2PtsFZSimple(pA2, pA3, sizeDim + 0.5 * dimfx - dashSize * 3, out double dimbx23, out List<object> plistb);
                bool pc = dimDrawerZ0.LinearDim2PtsFZSimple(pA1, pA3, sizeDim + 0.5 * dimfx, out double dimcx13, out List<object> plistc);

                // The first and last profile curves give the outermost and final bounding boxes
                // for the horizontal dimensions, alongside bbV, bbT and the front box offset by
                // 30.
                Curve outsideF = outCs[0];
                Curve inboundF = outCs[outCs.Count - 1];
                bool fx = dimDrawerZ0.LinearDimFX(outsideF.GetBoundingBox(true), 0, out double dix1, out _, out _, out List<object> dix1s);
                bool fx1 = dimDrawerZ0.LinearDimFX(bbV, 0, out double dix2, out _, out _, out List<object> dix2s);
                bool fx2 = dimDrawerZ0.LinearDimFX(bbT, 0, out double dix3, out _, out _, out List<object> dix3s);
                bool fx3 = dimDrawerZ0.LinearDimFX(inboundF.GetBoundingBox(true), 0, out double dix4, out _, out _, out List<object> dix4s);
                bool fx4 = dimDrawerZ0.LinearDimFX(bbF, sizeDim - 10, out double dimfx4, out _, out _, out List<object> dix5s);
                #region Goblet info
                List<DM_Text> textList0 = new List<DM_Text>();
                for (int i = 0; kstrs != null && i < kstrs.Count; i++)
                {
                    // The text plane uses world X as its x-axis and world Z as its y-axis, so
                    // labels stand upright facing the front view and do not follow the base plane.
                    Plane txt_pl = new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 0, 1));
                    txt_pl.Origin = bbF.Max + new Vector3d(sizeDim * 0.5, 0, -dashSize * 2.2 * (i + 1));
                    Text3d text = new Text3d(kstrs[i], txt_pl, dashSize);
                    textList0.Add(new DM_Text(text));
                }
                #endregion
                // Each dimension is added only if its call succeeded; the text objects go last.
                if (pa) dimListInfo.AddRange(plista);
                if (pb) dimListInfo.AddRange(plistb);
                if (pc) dimListInfo.AddRange(plistc);
                if (fx) dimListInfo.AddRange(dix1s);
                if (fx1) dimListInfo.AddRange(dix2s);
                if (fx2) dimListInfo.AddRange(dix3s);
                if (fx3) dimListInfo.AddRange(dix4s);
                if (fx4) dimListInfo.AddRange(dix5s);
                dimListInfo.AddRange(textList0);
            }
            // Output
            DA.SetDataList(0, outCHs);
            DA.SetDataList(1, outRs);
            DA.SetDataList(2, outPls);
            DA.SetDataList(3, outCs);
            DA.SetData(4, outBB);
            DA.SetDataList(5, outCsOut);
            DA.SetData(6, outBJOut);
            DA.SetDataList(7, outCsIn);
            DA.SetData(8, outBJIn);
            DA.SetDataList(9, outCsRim);
            DA.SetData(10, outBR);
            DA.SetData(11, outBJ);
            DA.SetData(12, outBV);
            DA.SetData(13, volume);
            DA.SetDataList(14, dimListInfo);
            DA.SetDataList(15, dimListGeo);
            // Output 17 receives null when KeyInfoList failed.
            DA.SetData(16, goblet);
            DA.SetDataList(17, kstrs);

            // Hide preview generics
            List<IGH_PreviewObject> compPreviewArr = new List<IGH_PreviewObject>();
            // All preview-capable outputs are hidden each solve; compPreviewArr counts only those
            // outputs, so indices 12 and 13 below refer to the dimension outputs DF and DV and
            // shift if a preview-capable output is added before them.
            foreach (var param in Params.Output)
            {
                if (param is IGH_PreviewObject)
                {
                    IGH_PreviewObject previewObject = param as IGH_PreviewObject;
                    previewObject.Hidden = true;
                    compPreviewArr.Add(previewObject);
                }
            }
            // Preview draw
            compPreviewArr[12].Hidden = false; // DF
            compPreviewArr[13].Hidden = false; // DV

            // Each case assigns all six preview fields so a mode change leaves nothing from the
            // previous mode active.
            switch (m)
            {
                case 0: // "0 - 不显示"
                    // Mode 0 clears every field, so DrawViewportMeshes draws only hoops and labels
                    // if those are on.
                    previewOverrideBrep = null;
                    previewOverrideMesh = null;
                    wireColor = Color.Empty;
                    materialOverrideBrep = null;
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;

                case 1: // "1 - 轮廓线"
                    // Wire mode needs a non-empty colour and a null brep material for the wire
                    // branch of DrawViewportMeshes to run.
                    previewOverrideBrep = outBJ;
                    previewOverrideMesh = null;
                    wireColor = Color.FromArgb(64, 114, 120);
                    materialOverrideBrep = null;
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;

                case 2: // "2 - 石膏"
                    previewOverrideBrep = outBJ;
                    previewOverrideMesh = null;
                    wireColor = Color.Empty;
                    // Modes 2 to 5 share the same shaded-brep path and differ only in the
                    // DM_Material preset.
                    materialOverrideBrep = new DisplayMaterial(new DM_Material().Plaster());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;

                case 3: // "3 - 不锈钢"
                    previewOverrideBrep = outBJ;
                    previewOverrideMesh = null;
                    wireColor = Color.Empty;
                    materialOverrideBrep = new DisplayMaterial(new DM_Material().Steel());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;

                case 4: // "4 - 塑料"
                    previewOverrideBrep = outBJ;
                    previewOverrideMesh = null;
                    wireColor = Color.Empty;
                    materialOverrideBrep = new DisplayMaterial(new DM_Material().Plastic());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;

                case 5: // "5 - 玻璃（快）"
                    previewOverrideBrep = outBJ;
                    previewOverrideMesh = null;
                    wireColor = Color.Empty;
                    materialOverrideBrep = new DisplayMaterial(new DM_Material().Glass());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;

                case 6:  // "6 - 玻璃（慢）"
                    previewOverrideBrep = null;
                    // The slow glass mode converts the joined brep to a mesh with DM_Mesh, passing
                    // 0.06, and shades that mesh instead of the brep.
                    previewOverrideMesh = new DM_Mesh().CreateFromBrep(outBJ, 0.06);
                    wireColor = Color.Empty;
                    materialOverrideBrep = null;
                    materialOverrideMesh = new DisplayMaterial(new DM_Material().Glass());
                    previewZebraMesh = null;
                    break;

                case 7: // "7 - 斑马纹"
                    previewOverrideBrep = null;
                    previewOverrideMesh = null;
                    wireColor = Color.Black;
                    materialOverrideMesh = null;
                    materialOverrideBrep = null;
                    // Zebra sets a black wire colour, but with the brep field null no wire branch
                    // runs; only the zebra mesh, built with 0.02, is drawn.
                    previewZebraMesh = new DM_Mesh().CreateFromBrep(outBJ, 0.02);
                    break;

                default:
                    break;
            }
            // Preview2 draw
            if (h)
            {
                // Draw overrideLines
                double avgR = 0;
                // Despite its name avgR sums hoop circumferences; dividing by the hoop count gives
                // the mean circumference, and 1.8% of it is the dash length. Hoops averaging 200
                // units around give dashes of 3.6.
                for (int i = 0; i < outCHs.Count; i++)
                {
                    double thisR = outCHs[i].Circumference;
                    avgR += thisR;
                }
                double dashSize = avgR / outCHs.Count * 0.018;
                List<Line> overrideLine = new List<Line>();
                foreach (Circle cir in outCHs)
                {
                    Curve cirCurve = cir.ToNurbsCurve();
                    List<Line> dashLine = new DM_Curve().DashLine(cirCurve, dashSize);
                    // A null dash list for any hoop ends the whole solve here, after outputs and
                    // display-mode fields are set, so the hoop lines, labels and clipping box are
                    // not updated in this iteration.
                    if (dashLine == null) return;
                    else overrideLine.AddRange(dashLine);
                }
                previewOverrideLine = overrideLine;
                // Draw overrideText
                List<Text3d> overrideText3d = new List<Text3d>();
                // Labels read "  [index] diameter", with the diameter rounded to a whole number
                // (radius 22.3 gives "  [3] 45"), placed at the hoop's +X edge and 2 units below
                // its centre, in the same upright world XZ orientation as the dimension text.
                for (int i = 0; i < outCHs.Count; i++)
                {
                    Plane txt_pl = new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 0, 1));
                    txt_pl.Origin = outCHs[i].Center + new Vector3d(outCHs[i].Radius, 0, -2);
                    double diameter = outCHs[i].Radius * 2;
                    diameter = Math.Round(diameter, 0);
                    Text3d text = new Text3d("  [" + i.ToString() + "] " + diameter.ToString(), txt_pl, 4);
                    overrideText3d.Add(text);
                }
                previewOverrideText3d = overrideText3d;
            }
            else
            {
                // Null fields tell DrawViewportMeshes to skip hoop lines and labels.
                previewOverrideLine = null;
                previewOverrideText3d = null;
            }
            // preview clip
            clippingBox = outBJ.GetBoundingBox(false);
        }

        /// <summary>
        /// Returns the box stored by the last solve so the viewport's clipping planes include the
        /// custom preview drawn outside the normal output previews.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                return clippingBox;
            }
        }
        /// <summary>
        /// Draws from fields set in SolveInstance: hoop dashes and labels first, then zebra, then
        /// the brep shaded or as wires, then the mesh. The brep branches are exclusive: shading
        /// requires a material and an empty wire colour, wires require a colour and no material.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Draw lines
            if (previewOverrideLine != null)
            {
                foreach (Line li in previewOverrideLine)
                    args.Display.DrawLine(li, Color.Gold, 0);
            }
            // Draw text3d
            if (previewOverrideText3d != null)
            {
                foreach (Text3d ti in previewOverrideText3d)
                    args.Display.Draw3dText(ti, Color.Gold);
            }
            // Draw Zebra
            if (previewZebraMesh != null)
            {
                args.Display.DrawZebraPreview(previewZebraMesh, Color.White);
            }
            // Draw brep
            if (previewOverrideBrep != null && materialOverrideBrep != null && wireColor == Color.Empty)
            {
                args.Display.DrawBrepShaded(previewOverrideBrep, materialOverrideBrep);
            }
            if (previewOverrideBrep != null && wireColor != Color.Empty && materialOverrideBrep == null)
            {
                args.Display.DrawBrepWires(previewOverrideBrep, wireColor, -1);
            }
            // Draw mesh
            if (previewOverrideMesh != null && materialOverrideMesh != null)
            {
                args.Display.DrawMeshShaded(previewOverrideMesh, materialOverrideMesh);
            }
        }

        /// <summary>
        /// Returning null leaves the component without a toolbar icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The fixed GUID identifies this component type in saved Grasshopper files, so changing it
        /// stops existing definitions from finding the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("8601bdb7-a34b-4f8e-b310-c0e2723e347b"); }
        }
    }
}
