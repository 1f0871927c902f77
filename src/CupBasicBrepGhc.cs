/*
 * Grasshopper component that builds a cup's basic surface from a base plane, value ranges and
 * normalized parameter lists, passing the geometry work to DM_Cup.BasicBrep and publishing hoops,
 * curves, breps, dimensions and the DM_Cup object itself. SolveInstance checks the inputs, applies
 * the demo-license limits, optionally builds dimension annotations, and then stores preview state
 * in private fields that ClippingBox and DrawViewportMeshes read on later redraws. A context-menu
 * item fills unconnected inputs with panels, sliders and helper components. Through SetBrep it
 * also adds a brep parameter on the basic-brep output, with bottom and inner components wired
 * downstream of it. Three cache lists let a repeated click reuse those added objects rather than
 * duplicate them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

using RENRITIA.DMClass;
using static RENRITIA.DMClass.DMDM;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Rhino.Display;
using Grasshopper;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{

    /// <summary>
    /// Component shown under category "DM", subcategory "杯子". Besides solving, it keeps its own
    /// preview state and draws the geometry itself, and it can lay out its own input and output
    /// neighbours on the canvas.
    /// </summary>
    public class CupBasicBrepGhc : GH_Component
    {

        /// <summary>
        /// Holds at most one bottom component, because SetBrep adds to it only while it is empty.
        /// The cached instance is re-added to the document if the user has deleted it.
        /// </summary>
        List<CupBottomBrepGhc> cupBtmExist = new List<CupBottomBrepGhc>();
        /// <summary>
        /// Same single-instance cache as cupBtmExist, but for the inner-brep component that SetBrep
        /// places further to the right.
        /// </summary>
        List<CupInnerBrepGhc> cupInnerExist = new List<CupInnerBrepGhc>();
        /// <summary>
        /// Caches the brep parameter attached to output 5 by the menu action, so repeated clicks
        /// reuse one object.
        /// </summary>
        List<Grasshopper.Kernel.Parameters.Param_Brep> brepExist = new List<Param_Brep>();
        /// <summary>
        /// Passes the display name, nickname, description, category and subcategory to
        /// GH_Component.
        /// </summary>
        public CupBasicBrepGhc()
          : base("杯子基本体", "CupBasicBrep", "创建一个杯子基本体 Create a cup basic brep", "DM", "杯子")
        {
        }
        /// <summary>
        /// Places the component in the second group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Attaches the given brep parameter to the chosen output and then makes sure a bottom and
        /// an inner component take that parameter as their third input. Cached instances are
        /// reused; they are created only on first use.
        /// </summary>
        void SetBrep(Grasshopper.Kernel.Parameters.Param_Brep component, int output)
        {
       
            // The parameter copies the output's name and nickname so it reads as an extension of
            // that output.
            component.Name = Params.Output[output].Name;
            component.NickName = Params.Output[output].NickName;
            // Placed 120 units right of the output's grip, at the same height.
            component.Attributes.Pivot = new PointF(Params.Output[output].Attributes.Pivot.X + 120, Params.Output[output].Attributes.Pivot.Y - 0);

          

            // Adds the object to the document at the end of the object list without recording
            // undo, before any wiring, so that AddSource links two objects in the same document.
            OnPingDocument().AddObject(component, false, Int32.MaxValue);

            // Feeds the chosen output into the new parameter.
            component.AddSource(Params.Output[output]);

            // When the canvas shows full names, the nickname is swapped for the full name to
            // match.
            if (Grasshopper.CentralSettings.CanvasFullNames == true)
                component.NickName = component.Name;

            // Expiring with recompute makes the new wiring evaluate at once.
            ExpireSolution(true);

            // A cached bottom component that FindObject can no longer locate in the document was
            // deleted by the user. The same instance is moved back next to the parameter, re-added
            // and rewired.
            if (cupBtmExist.Count > 0)
                if (OnPingDocument().FindObject<CupBottomBrepGhc>(cupBtmExist[0].InstanceGuid, false) == null)
                {
                    // Bottom component goes 210 right and 70 down from the brep parameter; the
                    // inner one later uses 590 right so the two don't overlap.
                    cupBtmExist[0].Attributes.Pivot = new PointF(component.Attributes.Pivot.X + 210, component.Attributes.Pivot.Y + 70);
                    ExpireSolution(true);
                    OnPingDocument().AddObject(cupBtmExist[0], false, Int32.MaxValue);
                    // Input index 2 of the bottom component is where this brep is wired.
                    cupBtmExist[0].Params.Input[2].AddSource(component);

                    if (Grasshopper.CentralSettings.CanvasFullNames == true)
                    {
                        cupBtmExist[0].NickName = cupBtmExist[0].Name;
                        foreach (var p in cupBtmExist[0].Params.Input)  p.NickName = p.Name;
                        foreach (var p in cupBtmExist[0].Params.Output) p.NickName = p.Name;
                    }

                    ExpireSolution(true);
                }

            // First use: a fresh bottom component needs CreateAttributes before its pivot can be
            // set.
            if (cupBtmExist.Count == 0)
            {
                CupBottomBrepGhc cup = new CupBottomBrepGhc();
                cup.CreateAttributes();
                cup.Attributes.Pivot = new PointF(component.Attributes.Pivot.X + 210, component.Attributes.Pivot.Y + 70);
                ExpireSolution(true);
                OnPingDocument().AddObject(cup, false, Int32.MaxValue);
                cup.Params.Input[2].AddSource(component);

                if (Grasshopper.CentralSettings.CanvasFullNames == true)
                {
                    cup.NickName = cup.Name;
                    foreach (var p in cup.Params.Input) p.NickName = p.Name;
                    foreach (var p in cup.Params.Output) p.NickName = p.Name;
                }

                ExpireSolution(true);
                // Cached only after it is placed and wired, so a later call finds a complete
                // instance.
                cupBtmExist.Add(cup);

            }

            // Same recovery as for the bottom component: a cached inner component that is missing
            // from the document is re-added at its offset and wired to input 2.
            if (cupInnerExist.Count > 0)
                if (OnPingDocument().FindObject<CupInnerBrepGhc>(cupInnerExist[0].InstanceGuid, false) == null)
                {
                    // 590 right of the parameter keeps the inner component clear of the bottom one
                    // placed 210 right.
                    cupInnerExist[0].Attributes.Pivot = new PointF(component.Attributes.Pivot.X + 590, component.Attributes.Pivot.Y + 70);
                    ExpireSolution(true);
                    OnPingDocument().AddObject(cupInnerExist[0], false, Int32.MaxValue);
                    cupInnerExist[0].Params.Input[2].AddSource(component);

                    if (Grasshopper.CentralSettings.CanvasFullNames == true)
                    {
                        cupInnerExist[0].NickName = cupInnerExist[0].Name;
                        foreach (var p in cupInnerExist[0].Params.Input) p.NickName = p.Name;
                        foreach (var p in cupInnerExist[0].Params.Output) p.NickName = p.Name;
                    }

                    ExpireSolution(true);
                }

            // First use for the inner component: create, place, add, wire input 2, apply full-name
            // setting, then cache.
            if (cupInnerExist.Count == 0)
            {
                CupInnerBrepGhc cup = new CupInnerBrepGhc();
                cup.CreateAttributes();
                cup.Attributes.Pivot = new PointF(component.Attributes.Pivot.X + 590, component.Attributes.Pivot.Y + 70);
                ExpireSolution(true);
                OnPingDocument().AddObject(cup, false, Int32.MaxValue);
                cup.Params.Input[2].AddSource(component);

                if (Grasshopper.CentralSettings.CanvasFullNames == true)
                {
                    cup.NickName = cup.Name;
                    foreach (var p in cup.Params.Input) p.NickName = p.Name;
                    foreach (var p in cup.Params.Output) p.NickName = p.Name;
                }

                ExpireSolution(true);
                // From here on the list has one entry, so later calls take the recovery branch
                // instead.
                cupInnerExist.Add(cup);
            }



        }
        /// <summary>
        /// Adds one item to the component's right-click menu; its click handler builds the
        /// supporting canvas objects described below.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item1 = new ToolStripMenuItem();

            item1.Text = "自动展开电池";

            // Each input index below is handled only while it has no source, so a second click
            // leaves user wiring untouched and adds objects only where inputs are still empty.
            item1.Click += (o, e) =>
            {

                // The handler runs later, on click, so the document is fetched then. If the
                // component is not in a document, nothing is done.
                GH_Document doc = this.OnPingDocument();

                if (doc != null)
                {



                    // Inputs 1 to 5 are the interval ranges. Each one gets a text panel showing
                    // its stored default, for example "0 To 150" style text for the elevation
                    // range default 0..150, and that panel is wired into the input.
                    if (base.Params.Input[1].SourceCount == 0)
                    {

                        // The cast that follows assumes this input is a persistent interval
                        // parameter with a value at branch 0, item 0. The defaults set in
                        // RegisterInputParams provide that value.
                        IGH_Param parameter = base.Params.Input[1];

                        var p = new GH_Panel();
                        p.CreateAttributes();
                        // Panel name and nickname copy the input name so the canvas shows which
                        // range it feeds.
                        p.NickName = p.Name = parameter.Name;
                        //for clean user interface:
                        p.Properties.DrawPaths = false;


                        //get default value
                        GH_PersistentParam<GH_Interval> gh_p = parameter as GH_PersistentParam<GH_Interval>;

                        //set value
                        p.SetUserText(gh_p.PersistentData.Branches[0][0].Value.ToString());

                        // Panel sits 110 left and 19 above the input grip, sized 60 by 20 to fit
                        // one interval.
                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 110, parameter.Attributes.Pivot.Y - 19f);
                        p.Attributes.Bounds = new RectangleF(0, 0, 60, 20);

                        // Added before AddSource so the wire links two objects that are both in
                        // the document.
                        doc.AddObject(p, false, Int32.MaxValue);

                        //connect panel
                        parameter.AddSource(p);
                    }

                    // Diameter range input; same panel pattern as input 1.
                    if (base.Params.Input[2].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[2];

                        var p = new GH_Panel();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;
                        //for clean user interface:
                        p.Properties.DrawPaths = false;


                        //get default value
                        GH_PersistentParam<GH_Interval> gh_p = parameter as GH_PersistentParam<GH_Interval>;

                        //set value
                        p.SetUserText(gh_p.PersistentData.Branches[0][0].Value.ToString());

                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 110, parameter.Attributes.Pivot.Y - 19f);
                        p.Attributes.Bounds = new RectangleF(0, 0, 60, 20);

                        doc.AddObject(p, false, Int32.MaxValue);

                        //connect panel
                        parameter.AddSource(p);
                    }

                    // Rotation range input; same panel pattern.
                    if (base.Params.Input[3].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[3];

                        var p = new GH_Panel();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;
                        //for clean user interface:
                        p.Properties.DrawPaths = false;


                        //get default value
                        GH_PersistentParam<GH_Interval> gh_p = parameter as GH_PersistentParam<GH_Interval>;

                        //set value
                        p.SetUserText(gh_p.PersistentData.Branches[0][0].Value.ToString());

                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 110, parameter.Attributes.Pivot.Y - 19f);
                        p.Attributes.Bounds = new RectangleF(0, 0, 60, 20);

                        doc.AddObject(p, false, Int32.MaxValue);

                        //connect panel
                        parameter.AddSource(p);
                    }

                    if (base.Params.Input[4].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[4];

                        var p = new GH_Panel();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;
                        //for clean user interface:
                        p.Properties.DrawPaths = false;


                        //get default value
                        GH_PersistentParam<GH_Interval> gh_p = parameter as GH_PersistentParam<GH_Interval>;

                        //set value
                        p.SetUserText(gh_p.PersistentData.Branches[0][0].Value.ToString());

                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 110, parameter.Attributes.Pivot.Y - 19f);
                        p.Attributes.Bounds = new RectangleF(0, 0, 60, 20);

                        doc.AddObject(p, false, Int32.MaxValue);

                        //connect panel
                        parameter.AddSource(p);
                    }

                    if (base.Params.Input[5].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[5];

                        var p = new GH_Panel();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;
                        //for clean user interface:
                        p.Properties.DrawPaths = false;


                        //get default value
                        GH_PersistentParam<GH_Interval> gh_p = parameter as GH_PersistentParam<GH_Interval>;

                        //set value
                        p.SetUserText(gh_p.PersistentData.Branches[0][0].Value.ToString());

                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 110, parameter.Attributes.Pivot.Y - 19f);
                        p.Attributes.Bounds = new RectangleF(0, 0, 60, 20);

                        doc.AddObject(p, false, Int32.MaxValue);

                        //connect panel
                        parameter.AddSource(p);
                    }

                    // Inputs 6 to 10 are the parameter lists. Each gets a UtiTListCreateGhc
                    // component whose first output is wired into the list input.
                    if (base.Params.Input[6].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[6];

                        // Unlike the panels, these are components, so their output parameter, not
                        // the object itself, becomes the source.
                        var p = new UtiTListCreateGhc();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;



                        // List creators sit 290 to the left; the vertical offsets of -100, 0 and
                        // +100 spread the first three apart.
                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 290, parameter.Attributes.Pivot.Y - 100f);

                        doc.AddObject(p, false, Int32.MaxValue);

                        // Wires output 0 of the list creator into the list input.
                        parameter.AddSource(p.Params.Output[0]);
                    }

                    // Diameter list input; same list-creator pattern, level with the input.
                    if (base.Params.Input[7].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[7];

                        var p = new UtiTListCreateGhc();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;



                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 290, parameter.Attributes.Pivot.Y - 0);

                        doc.AddObject(p, false, Int32.MaxValue);

                        parameter.AddSource(p.Params.Output[0]);
                    }

                    if (base.Params.Input[8].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[8];

                        var p = new UtiTListCreateGhc();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;



                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 290, parameter.Attributes.Pivot.Y + 100f);

                        doc.AddObject(p, false, Int32.MaxValue);

                        parameter.AddSource(p.Params.Output[0]);
                    }

                    if (base.Params.Input[9].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[9];

                        var p = new UtiTListCreateGhc();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;



                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 290, parameter.Attributes.Pivot.Y + 100f);

                        doc.AddObject(p, false, Int32.MaxValue);

                        parameter.AddSource(p.Params.Output[0]);
                    }

                    if (base.Params.Input[10].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[10];

                        var p = new UtiTListCreateGhc();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;



                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 290, parameter.Attributes.Pivot.Y + 100f);

                        doc.AddObject(p, false, Int32.MaxValue);

                        parameter.AddSource(p.Params.Output[0]);
                    }

                    // Input 11 is the V control-point count. It gets an integer slider from 0 to
                    // 30 that starts at the parameter's stored default.
                    if (base.Params.Input[11].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[11];

                        var p = new GH_NumberSlider();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;

                        // Whole numbers only, since V is read as an integer. A value of 0 lets
                        // SolveInstance derive V from the list length.
                        p.Slider.Minimum = 0;
                        p.Slider.Maximum = 30;
                        p.Slider.DecimalPlaces = 0;


                        //get default value
                        GH_PersistentParam<GH_Integer> gh_p = parameter as GH_PersistentParam<GH_Integer>;

                        //set value
                        p.SetSliderValue(gh_p.PersistentData.Branches[0][0].Value);
                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 230, parameter.Attributes.Pivot.Y - 10f);

                        doc.AddObject(p, false, Int32.MaxValue);

                        //connect panel
                        parameter.AddSource(p);
                    }

                    // Input 12 is the surface degree. Its slider tops out at 11, the same cap
                    // SolveInstance applies with Math.Min.
                    if (base.Params.Input[12].SourceCount == 0)
                    {

                        IGH_Param parameter = base.Params.Input[12];

                        var p = new GH_NumberSlider();
                        p.CreateAttributes();
                        p.NickName = p.Name = parameter.Name;

                        p.Slider.Minimum = 0;
                        // Maximum of 11 matches the degree cap in SolveInstance, so the slider
                        // offers no value that the solver would reduce.
                        p.Slider.Maximum = 11;
                        p.Slider.DecimalPlaces = 0;


                        //get default value
                        GH_PersistentParam<GH_Integer> gh_p = parameter as GH_PersistentParam<GH_Integer>;

                        //set value
                        p.SetSliderValue(gh_p.PersistentData.Branches[0][0].Value);
                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 230, parameter.Attributes.Pivot.Y - 10f);

                        doc.AddObject(p, false, Int32.MaxValue);

                        //connect panel
                        parameter.AddSource(p);
                    }
                    // Input 13 is the optional section. A SectionCreateGhc is placed 250 left and
                    // 150 below and its first output is wired in.
                    if (base.Params.Input[13].SourceCount == 0)
                    {
                        IGH_Param parameter = base.Params.Input[13];

                        var p = new SectionCreateGhc();
                        p.CreateAttributes();
                        // Position is set before AddObject; the nickname handling comes after the
                        // wiring.
                        p.Attributes.Pivot = new PointF(parameter.Attributes.Pivot.X - 250, parameter.Attributes.Pivot.Y + 150);
                        doc.AddObject(p, false, Int32.MaxValue);
                        parameter.AddSource(p.Params.Output[0]);


                        // Under full-name display, the component and all its parameter nicknames
                        // are replaced by their full names.
                        if (Grasshopper.CentralSettings.CanvasFullNames == true)
                        {
                            p.NickName = p.Name;

                            foreach (var pp in p.Params.Input)
                            {
                                pp.NickName = pp.Name;
                               
                            
                            }

                            foreach (var pp in p.Params.Output)
                            {
                                pp.NickName = pp.Name;
                                
                            
                            }

                        }
                    }



                    // Output 5 is the basic brep. A cached parameter that is gone from the
                    // document is sent back through SetBrep, which re-adds and rewires it along
                    // with the downstream components.
                    if (brepExist.Count > 0)
                        if (doc.FindObject<Param_Brep>(brepExist[0].InstanceGuid, false) == null)
                            SetBrep(brepExist[0], 5);

                    // First click: a new brep parameter is created, attached through SetBrep, then
                    // cached.
                    if (brepExist.Count == 0)
                    {
                        Param_Brep paramCurve = new Param_Brep();
                        paramCurve.CreateAttributes();
                        SetBrep(paramCurve, 5);
                        brepExist.Add(paramCurve);
                    }
                    // One final recompute so every panel, slider and component added above feeds
                    // the solution.
                    ExpireSolution(true);
                }
            };

            // The item is added after its handler is attached, so a click always runs the code
            // above.
            menu.Items.Add(item1);
        }

        /// <summary>
        /// Declares 21 inputs; SolveInstance reads them by index 0 to 20, so their order here fixes
        /// those indexes.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Default is the world XY plane; input 0 is hidden from preview further down.
            pManager.AddPlaneParameter("作业面", "BP", "The base plane where the object will be located", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntervalParameter("高度范围", "RE", "The range of elevations", GH_ParamAccess.item, new Interval(0, 150));
            pManager.AddIntervalParameter("直径范围", "RD", "The range of diameters", GH_ParamAccess.item, new Interval(60, 83));
            pManager.AddIntervalParameter("扭转范围", "RR", "The range of rotation", GH_ParamAccess.item, new Interval(0, 0));
            pManager.AddIntervalParameter("倾角范围", "RSl", "The range of slant", GH_ParamAccess.item, new Interval(0, 0));
            pManager.AddIntervalParameter("平移范围", "RSh", "The range of shear", GH_ParamAccess.item, new Interval(0, 0));

            // Default normalized elevations, nine values from 0 to 1. Their count sets how many
            // rows the other lists must have.
            pManager.AddNumberParameter("高度表", "tE", "The parameters of elevations (0 to 1)", GH_ParamAccess.list, new List<double>() { 0, 0.07, 0.15, 0.26, 0.41, 0.55, 0.74, 0.91, 1 });

            // Default diameter factors, also nine values, one for each elevation.
            pManager.AddNumberParameter("直径表", "tD", "The parameters of diameters (0 to 1)", GH_ParamAccess.list, new List<double>() { .6, .76, 0, 0, .1, .4, 1, 1, .93 });

            // Rotation, slant and shear lists have no default. When they are empty, SolveInstance
            // fills them with 0.5 for each elevation entry.
            pManager.AddNumberParameter("扭转表", "tR", "The parameters of rotation (0 to 1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("倾角表", "tSl", "The parameters of t_Slant (0 to 1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("平移表", "tSh", "The parameters of t_Shear (0 to 1)", GH_ParamAccess.list);
            // 0 or less makes SolveInstance derive V from the list length.
            pManager.AddIntegerParameter("段数V", "V", "The count of control points along v direction. It will automatical set to single spin when the value <= 0.",
                GH_ParamAccess.item, 0);
            // 0 or less makes SolveInstance use 2 * V - 1, which is then capped at 11.
            pManager.AddIntegerParameter("曲面阶数", "D", "The degree of basic surface. It will automatical set to (2 * v - 1) when the value <= 0.",
                GH_ParamAccess.item, 0);

            // Section and rail are optional; when left empty, SolveInstance passes null to DM_Cup.
            pManager.AddGenericParameter("DM截面*", "S*", "Optional input to replace circle section", GH_ParamAccess.item);
            pManager.AddCurveParameter("中线轨道*", "R*", "The curve as pipe rail", GH_ParamAccess.item);

            pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item, 0.000001);
            pManager.AddBooleanParameter("合缝朝东", "AS", "True = Align seam to east", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("控制环显示", "H", "The switch of control hoop display", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("标注显示", "D", "The switch of dimension", GH_ParamAccess.item, false);

            // Display mode for the custom preview. SolveInstance clamps it to 0..7, and the named
            // values added below label each choice.
            pManager.AddIntegerParameter("显示模式", "M",
                "0 - Null, 1 - Outline, 2 - Plaster, 3 - Steel, 4 - Plastic, 5 - Glass(fast), 6 - Glass(slow), 7 - Zebra(slower)",
                GH_ParamAccess.item, 2);

            // License entries. An empty list leaves the component in demo mode.
            pManager.AddGenericParameter("证书", "L", "License", GH_ParamAccess.list);

            // The plane input is not drawn in the viewport.
            pManager[0].Hidden = true;
            // Inputs 8 to 14 (rotation, slant, shear, V, degree, section, rail) may be left
            // unconnected without stopping the solve at collection time.
            pManager[8].Optional = true;
            pManager[9].Optional = true;
            pManager[10].Optional = true;
            pManager[11].Optional = true;
            pManager[12].Optional = true;
            pManager[13].Optional = true;
            pManager[14].Optional = true;

            // The license input is optional too.
            pManager[20].Optional = true;

            // Index 19 is the display-mode integer input; the cast relies on AddIntegerParameter
            // having produced a Param_Integer.
            var p22 = (Param_Integer)pManager[19];

            p22.AddNamedValue("0 - 不显示", 0);
            p22.AddNamedValue("1 - 轮廓线", 1);
            p22.AddNamedValue("2 - 石膏", 2);
            p22.AddNamedValue("3 - 不锈钢", 3);
            p22.AddNamedValue("4 - 塑料", 4);
            p22.AddNamedValue("5 - 玻璃（快）", 5);
            p22.AddNamedValue("6 - 玻璃（慢）", 6);
            p22.AddNamedValue("7 - 斑马纹", 7);


        }
        /// <summary>
        /// Declares 12 outputs; SolveInstance writes them by index 0 to 11 in this order.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Control hoops, which are also drawn as gold dashes when the hoop switch is on.
            pManager.AddCircleParameter("控制环表", "CHs", "The group of hoops controlling the basic shape", GH_ParamAccess.list);
            pManager.AddNumberParameter("高度表", "Es", "The list of elevation of basic curves", GH_ParamAccess.list);
            pManager.AddNumberParameter("半径表", "Rs", "The list of radius of basic curves", GH_ParamAccess.list);
            pManager.AddPlaneParameter("平面表", "Pls", "The planes of basic curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线表", "Cs", "The curves make the basic surface", GH_ParamAccess.list);
            // Output 5, the basic brep, is where the menu action attaches its brep parameter.
            pManager.AddBrepParameter("杯子基本体", "BB", "The basic brep", GH_ParamAccess.item);

            pManager.AddCurveParameter("圆曲线表", "CCs", "The circular curves make the circular surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("圆曲面", "CB", "The circular brep", GH_ParamAccess.item);

            pManager.AddGenericParameter("正视标注", "DF", "Dimension on front view plane", GH_ParamAccess.list);
            pManager.AddGenericParameter("俯视标注", "DT", "Dimension on top view plane", GH_ParamAccess.list);
            pManager.AddCurveParameter("顶部边缘", "ET", "The top edge", GH_ParamAccess.item);

            // The configured DM_Cup object, for downstream components.
            pManager.AddGenericParameter("DM杯子", "DM_C", "DM_Cup", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads and validates every input, fills a DM_Cup and asks it for the geometry. It then
        /// writes the outputs and sets up preview fields for the draw overrides. An invalid input
        /// adds an error and returns before any output is set.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The box is reset on the first iteration only. Each later iteration overwrites it at
            // the end, so the last successful iteration's brep bounds win.
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;

            Plane basePlane = new Plane();
            Interval elevationRange = new Interval();
            Interval diameterRange = new Interval();
            Interval rotationRange = new Interval();
            Interval slantRange = new Interval();
            Interval shearRange = new Interval();

            List<double> tE = new List<double>();
            List<double> tD = new List<double>();
            List<double> tR = new List<double>();
            List<double> tSl = new List<double>();
            List<double> tSh = new List<double>();
            int V = 0; 
            int degreeV = 0;
            DM_Section section = null;
            Curve railCurve = null;
            double tolerance = double.NaN;
            bool alignSeam = false;
            bool showHoops = false;

            bool showDimension = false;
            int viewMode = 0;
            List<RENRITIA.DMClass.DMDM.LicenseStatus> license = new List<RENRITIA.DMClass.DMDM.LicenseStatus>();



            // A missing plane ends the solve silently; an invalid one ends it with an error.
            if (!DA.GetData<Plane>(0, ref basePlane)) return;
            if (!basePlane.IsValid)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "作业平面非法。The input BasePlane is not valid.");
                return;
            }
            if (!DA.GetData<Interval>(1, ref elevationRange)) return;
            if (!DA.GetData<Interval>(2, ref diameterRange)) return;
            // Both ends of the diameter range must be strictly positive. A range of 0 to 80, for
            // example, is rejected.
            if (diameterRange.T0 <= 0 || diameterRange.T1 <= 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "直径参数必须大于0。The input diameter should be positive, not including zero.");
                return;
            }
            if (!DA.GetData<Interval>(3, ref rotationRange)) return;
            if (!DA.GetData<Interval>(4, ref slantRange)) return;
            if (!DA.GetData<Interval>(5, ref shearRange)) return;

            // Every elevation parameter must be in [0, 1]; a value of 1.2 stops the solve.
            if (!DA.GetDataList<double>(6, tE)) return;
            foreach(double tec in tE)
            {
                if(tec<.0|| tec>1.0)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "参数必须大于等于0且小于等于1。The input t_Elevation parameters should be between [0, 1].");
                    return;
                }
            }
            if (!DA.GetDataList<double>(7, tD)) return;
            foreach (double tdc in tD)
            {
                // Accepts diameter factors in [0, 1] inclusive.
                if(tdc < .0 || tdc > 1) 
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "参数必须大于0且小于等于1。The input t_Diameter parameters should be between (0, 1].");
                    return;
                }
            }

            // An empty rotation list becomes 0.5 for each elevation row. With nine elevations that
            // gives nine entries of 0.5, which keeps the count check below satisfied.
            if (!DA.GetDataList<double>(8, tR))
            {
                for (int i = 0; i < tE.Count; i++)
                { tR.Add(0.5); }
            }

            foreach (double trc in tR)
            {
                if (trc < .0 || trc > 1)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "参数必须大于等于0且小于等于1。The input t_Rotation parameters should be between [0, 1].");
                    return;
                }
            }

            if (!DA.GetDataList<double>(9, tSl))
            {
                for (int i = 0; i < tE.Count; i++)
                { tSl.Add(0.5); }
            }

            foreach (double tslc in tSl)
            {
                if (tslc < .0 || tslc > 1)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "参数必须大于等于0且小于等于1。The input t_Slant parameters should be between [0, 1].");
                    return;
                }
            }

            if (!DA.GetDataList<double>(10, tSh))
            {
                for (int i = 0; i < tE.Count; i++)
                { tSh.Add(0.5); }
            }

            foreach (double tshc in tSh)
            {
                if (tshc < .0 || tshc > 1)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "参数必须大于等于0且小于等于1。The input t_Shear parameters should be between [0, 1].");
                    return;
                }
            }

            // At least two rows are needed in every list.
            if (tE.Count < 2 || tD.Count < 2 || tR.Count < 2 || tSl.Count < 2 || tSh.Count < 2)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "每组参数表必须至少要有两个参数 The input lists 't_Elelation', 't_Diameter', 't_Rotation', 't_Slant' and 't_Shear' should have two members at least.");
                return;
            }
            // All five lists must match the elevation list in length, so that row i of each list
            // describes the same hoop.
            if (tE.Count != tD.Count || tE.Count != tR.Count || tE.Count != tSl.Count || tE.Count != tSh.Count)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "每组参数表的参数数量必须一致 Item count of input lists 't_Elelation', 't_Diameter', 't_Rotation', 't_Slant' and 't_She' should be equal.");
                return;
            }

            // The V input must supply a value. The two adjustments that follow make V at least the
            // row count.
            if (!DA.GetData<int>(11, ref V)) return;
            // Example: nine elevations and V = 0 gives V = 2 * 9 - 1 = 17. If V = 5 instead, the
            // next line raises it to 9.
            if (V <= 0) V = 2 * tE.Count - 1;
            if (V < tE.Count) V = tE.Count;
            if (!DA.GetData<int>(12, ref degreeV)) return;
            // Example: V = 17 with degree 0 gives 2 * 17 - 1 = 33, which Math.Min then caps at 11.
            if (degreeV <= 0) degreeV = 2 * V - 1;
            degreeV = Math.Min(11, degreeV);

            // Results ignored: with nothing connected, section and rail stay null.
            DA.GetData<DM_Section>(13, ref section);

            DA.GetData<Curve>(14, ref railCurve);

            // Tolerance must be read and must be greater than zero.
            if (!DA.GetData<double>(15, ref tolerance)) return;
            if (tolerance <= 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }

            if (!DA.GetData<bool>(16, ref alignSeam)) return;
            if (!DA.GetData<bool>(17, ref showHoops)) return;

            if (!DA.GetData<bool>(18, ref showDimension)) return;

            // Out-of-range modes are clamped, not rejected: 9 becomes 7 and -2 becomes 0.
            if (!DA.GetData<int>(19, ref viewMode)) return;
            viewMode = Math.Max(0, Math.Min(7, viewMode));

            // Result ignored, since the license input is optional and an empty list is handled
            // below.
            DA.GetDataList<RENRITIA.DMClass.DMDM.LicenseStatus>(20, license);

            // Starts as demo and is cleared by the first CUP or FULL entry. A list of other
            // statuses, or an empty one, stays demo.
            bool ifDemo = true;
            for (int i = 0; i < license.Count; i++)
            {
                if (license[i] == RENRITIA.DMClass.DMDM.LicenseStatus.CUP || license[i] == RENRITIA.DMClass.DMDM.LicenseStatus.FULL)
                {
                    ifDemo = false;
                    break;
                }
            }

            // Demo mode only warns here; the actual limit is applied further down, where the three
            // ranges are zeroed.
            if (ifDemo)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "试用版不能调整扭转、倾角和平移参数。DEMO version can't change rotation, slant and shear.");
            }


            List<Circle> hoops = new List<Circle>();
            List<double> elevations = new List<double>();
            List<double> radiuses = new List<double>();
            List<Plane> planes = new List<Plane>();
            List<Curve> curves = new List<Curve>();
            Brep basicSurface = new Brep();

            List<Curve> outer2Curves = new List<Curve>();
            Brep outer2Breps = new Brep();


            List<object> tDimension = new List<object>();
            List<object> lDimension = new List<object>();

            Curve edgeBrep = null;

            DM_Cup cup = new DM_Cup();

            double[] tePara = tE.ToArray();
            double[] tdPara = tD.ToArray();
            double[] trPara = tR.ToArray();
            double[] tslPara = tSl.ToArray();
            double[] tshPara = tSh.ToArray();

            // Zeroes the three ranges in demo mode, while the rotation, slant and shear lists are
            // still passed through unchanged.
            if (ifDemo)
            {
                rotationRange = new Interval(0.0, 0.0);
                slantRange = new Interval(0.0, 0.0);
                shearRange = new Interval(0.0, 0.0);
            }

            cup.BasePlane = basePlane;
            cup.ElevationRange = elevationRange;
            cup.DiameterRange = diameterRange;
            cup.RotationRange = rotationRange;
            cup.SlantRange = slantRange;
            cup.ShearRange = shearRange;

            // Clone gives the cup its own arrays, separate from the local ones.
            cup.TEle = (double[])tePara.Clone();
            cup.TDia = (double[])tdPara.Clone();
            cup.TRot = (double[])trPara.Clone();
            cup.TSla = (double[])tslPara.Clone();
            cup.TShe = (double[])tshPara.Clone();
            cup.V = V;
            cup.DegreeV = degreeV;

            cup.Section = section;
            cup.RailCurve = railCurve;



            // DM_Cup produces all geometry through out parameters. On failure the solve returns
            // with no outputs set and no preview state changed.
            bool success = cup.BasicBrep(alignSeam, out hoops, out elevations, out radiuses, out planes, out curves, out basicSurface, out outer2Curves, out outer2Breps);
            if (!success) return;

            // The last basic curve is published as the top edge; this reads curves from a
            // successful BasicBrep call.
            edgeBrep = curves[curves.Count - 1];

            // Dimensions are built only on request. Front-view items collect in tDimension (output
            // 8) and top-view items in lDimension (output 9).
            if (showDimension)
            {

                //获取边界框
                BoundingBox bbox = basicSurface.GetBoundingBox(true);

                //获取竖直标注
                double tlineStep = 30;
                // Text height 4 with a text gap of 4 + 2 = 6, a dimension gap of 1.2, units "mm"
                // and alignment 0, shared by both DM_Dimension instances.
                double qtextHeight = 4;
                double qtextGap = qtextHeight + 2;
                double qdimGap = 1.2;
                string qunits = "mm";
                int qalignment = 0; 
                // Two linear dimensions are taken along the bounding box, step 30, for the
                // top-view output.
                DM_Dimension dimY = new DM_Dimension(qtextHeight, qtextGap, qdimGap, qunits, qalignment);

                double iixYoffset;
                // The offset from this call is reused below to push the position dimension
                // outward.
                bool dimFTopBottom = dimY.LinearDimTX(bbox, tlineStep, out iixYoffset, out DM_Text _dmTextObj,out List<NurbsCurve> _monoCurves, out List<object> FTD);
              

                double llYoffset;
                bool dimFRightLeft = dimY.LinearDimTY(bbox, tlineStep, out llYoffset, out DM_Text _dmTextObj2, out List<NurbsCurve> _monoCurves2, out List<object> FRD);

                // Each result is added only when its call reports success.
                if (dimFTopBottom) lDimension.AddRange(FTD);
                if (dimFRightLeft) lDimension.AddRange(FRD);


                //获取实际尺寸
                Point3d p0 = planes[0].Origin;
                // Origins of the first and last basic planes mark the two ends of the cup's axis.
                Point3d p1 = planes[planes.Count - 1].Origin;

                DM_Dimension dimPosition = new DM_Dimension(qtextHeight, qtextGap, qdimGap, qunits, qalignment);
                double posYoffset;
                // Offset is 30 plus half the earlier offset. For example, if iixYoffset is 10, the
                // position dimension sits at 35.
                bool PosYoffsetB = dimPosition.LinearDim2PtsFZSimple(p0, p1, (tlineStep + 0.5 * iixYoffset), out posYoffset, out List<object> DimPos);

                Curve c0 = curves[0];
                Curve c1 = curves[curves.Count-1];

                // Each of these three calls overwrites posYoffset; only their item lists are used.
                bool Dim0z = dimPosition.LinearDimFX(c0.GetBoundingBox(true), 0, out posYoffset, out DM_Text _dmTextObj3, out List<NurbsCurve> _monoCurves3, out List<object> OD0);
                bool Dim1z = dimPosition.LinearDimFX(c1.GetBoundingBox(true), 0, out posYoffset, out DM_Text _dmTextObj4, out List<NurbsCurve> _monoCurves4, out List<object> OD1);
                bool DimFullZ = dimPosition.LinearDimFX(bbox, tlineStep, out posYoffset, out DM_Text _dmTextObj5, out List<NurbsCurve> _monoCurves5, out List<object> ODF);

                if(PosYoffsetB) tDimension.AddRange(DimPos);
                if(Dim0z) tDimension.AddRange(OD0);
                if(Dim1z) tDimension.AddRange(OD1);
                if(DimFullZ) tDimension.AddRange(ODF);
            }


            // Outputs are written in the order RegisterOutputParams declared them.
            DA.SetDataList(0, hoops);
            DA.SetDataList(1, elevations);
            DA.SetDataList(2, radiuses);
            DA.SetDataList(3, planes);
            DA.SetDataList(4, curves);
            DA.SetData(5, basicSurface);

            DA.SetDataList(6, outer2Curves);
            DA.SetData(7, outer2Breps);

            DA.SetDataList(8, tDimension);
            DA.SetDataList(9, lDimension);
            DA.SetData(10, edgeBrep);

            // Output 11 carries the configured DM_Cup itself.
            DA.SetData(11, cup);


            //-----Preview Override-----
            List<IGH_PreviewObject> preVObjs = new List<IGH_PreviewObject>();

            // Every output that supports preview is hidden so the default drawing stays off, and
            // the component draws through its own overrides instead.
            foreach (IGH_Param par in Params.Output)
            {
                if (par is IGH_PreviewObject)
                {
                    IGH_PreviewObject prePar = par as IGH_PreviewObject;
                    // Hidden is set on each solve, so a user who turns one of these back on sees
                    // it turned off again on the next solve.
                    prePar.Hidden = true;
                    preVObjs.Add(prePar);
                }
            }

            // These indexes count only the outputs that passed the IGH_PreviewObject test, not
            // their positions in Params.Output.
            preVObjs[6].Hidden = false;
            preVObjs[7].Hidden = false;

            // Every case sets all six preview fields, so nothing from a previous mode lingers into
            // the next draw.
            switch (viewMode)
            {
                // Mode 0 clears everything, so DrawViewportMeshes draws no surface at all.
                case 0:
                    previewOverrideBrep = null;
                    previewOverrideMesh = null;
                    wireColor = Color.Empty;
                    materialOverrideBrep = null;
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                // Outline mode: a wire colour and no brep material, which selects the
                // DrawBrepWires branch.
                case 1:
                    previewOverrideBrep = basicSurface;
                    previewOverrideMesh = null;
                    wireColor = Color.FromArgb(64, 114, 120);
                    materialOverrideBrep = null;
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                // Modes 2 to 5 share one shape: brep, material and no wire colour, which selects
                // DrawBrepShaded. Only the DM_Material choice differs.
                case 2:
                    previewOverrideBrep = basicSurface;
                    previewOverrideMesh = null;
                    wireColor = Color.Empty;
                    materialOverrideBrep = new DisplayMaterial(new DM_Material().Plaster());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                case 3:
                    previewOverrideBrep = basicSurface;
                    previewOverrideMesh = null;
                    wireColor = Color.Empty;
                    materialOverrideBrep = new DisplayMaterial(new DM_Material().Steel());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                case 4:
                    previewOverrideBrep = basicSurface;
                    previewOverrideMesh = null;
                    wireColor = Color.Empty;
                    materialOverrideBrep = new DisplayMaterial(new DM_Material().Plastic());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                case 5:
                    previewOverrideBrep = basicSurface;
                    previewOverrideMesh = null;
                    wireColor = Color.Empty;
                    materialOverrideBrep = new DisplayMaterial(new DM_Material().Glass());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;


                // Mode 6 draws a shaded mesh built from the brep with argument 0.06, instead of
                // shading the brep itself.
                case 6:
                    previewOverrideBrep = null;
                    previewOverrideMesh = new DM_Mesh().CreateFromBrep(basicSurface, 0.06);
                    wireColor = Color.Empty;
                    materialOverrideBrep = null;
                    materialOverrideMesh = new DisplayMaterial(new DM_Material().Glass());
                    previewZebraMesh = null;
                    break;

                // Zebra mode builds its mesh with 0.02. The black wire colour does not lead to
                // wires being drawn, because the brep field is null.
                case 7:
                    previewOverrideBrep = null;
                    previewOverrideMesh = null;
                    wireColor = Color.Black;
                    materialOverrideMesh = null;
                    materialOverrideBrep = null;
                    previewZebraMesh = new DM_Mesh().CreateFromBrep(basicSurface, 0.02);
                    break;
            }




            // Builds gold dashed hoops and diameter labels for the preview; the else branch clears
            // both.
            if (showHoops)
            {
                double meanHoopLength = 0.0;
                for (int i = 0; i < hoops.Count; i++)
                {
                    double hoopLength = hoops[i].Circumference;
                    meanHoopLength = meanHoopLength + hoopLength;
                }
                // Dash length is 1.8% of the mean hoop circumference. For example, a mean
                // circumference of 200 gives dashes 3.6 long.
                double dashLength = (meanHoopLength / hoops.Count) * 0.018;

                List<Line> dashLines = new List<Line>();
                foreach (Circle cir in hoops)
                {
                    Curve cirCurve = cir.ToNurbsCurve();
                    List<Line> monoLines = new DM_Curve().DashLine(cirCurve, dashLength);
                    // A null result from DashLine ends the solve here, before the line, text and
                    // clipping-box fields are updated, so they keep their earlier values.
                    if (monoLines == null) return;
                    dashLines.AddRange(monoLines);
                }


                // Lines are drawn as gold in DrawViewportMeshes.
                previewOverrideLine = dashLines;

                List<Text3d> texts = new List<Text3d>();
                for (int i = 0; i < hoops.Count; i++)
                {
                    // The plane's x axis points along world X and its y axis along world Z, so
                    // labels stand upright, facing the front view.
                    Rhino.Geometry.Plane xyPlane = new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 0, 1));
                    xyPlane.Origin = hoops[i].Center + new Vector3d(hoops[i].Radius, 0, -2);
                    // Label shows the diameter rounded to a whole number. For example, radius
                    // 30.26 gives 60.52, which shows as 61.
                    double textInt = hoops[i].Radius * 2;
                    textInt = Math.Round(textInt, 0);
                    // Label reads "  [index] diameter" at height 4, placed at the hoop's +X side
                    // and 2 units below it.
                    Rhino.Display.Text3d text3d = new Rhino.Display.Text3d("  [" + i.ToString() + "] " + textInt.ToString(), xyPlane, 4);
                    texts.Add(text3d);
                }


                previewOverrideText3d = texts;
            }
            else
            {
                // With hoops off, both fields are nulled so the draw loops skip them.
                previewOverrideLine = null;
                previewOverrideText3d = null;
            }



            //override clipping box:
            if (basicSurface != null)
                clippingBox = basicSurface.GetBoundingBox(false);

        }


        /// <summary>
        /// Written by SolveInstance and returned by ClippingBox, so viewport clipping includes the
        /// custom preview geometry.
        /// </summary>
        BoundingBox clippingBox = BoundingBox.Empty;

        /// <summary>
        /// Overridden because the geometry is drawn by this component, not by its hidden outputs.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                return clippingBox;
            }
        }

        /// <summary>
        /// Preview state shared between SolveInstance, which writes it, and DrawViewportMeshes,
        /// which reads it; a null field means that item is not drawn.
        /// </summary>
        Mesh previewZebraMesh = new Mesh();
        List<Line> previewOverrideLine = new List<Line>();
        List<Text3d> previewOverrideText3d = new List<Text3d>();
        Brep previewOverrideBrep = new Brep();
        Mesh previewOverrideMesh = new Mesh();
        /// <summary>
        /// Color.Empty marks "no wire colour" and is compared against in DrawViewportMeshes to
        /// choose wires or shading.
        /// </summary>
        Color wireColor = Color.Empty;
        DisplayMaterial materialOverrideBrep = null;
        DisplayMaterial materialOverrideMesh = null;

        /// <summary>
        /// Draws whatever SolveInstance left in the preview fields. Lines and text come first, then
        /// the zebra mesh, the brep (shaded or as wires) and the shaded mesh.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Hoop dashes use thickness 0 and, like the labels, are drawn in gold.
            if (previewOverrideLine != null) foreach (Line line in previewOverrideLine) args.Display.DrawLine(line, Color.Gold, 0);
            if (previewOverrideText3d != null) foreach (Text3d text in previewOverrideText3d) args.Display.Draw3dText(text, Color.Gold);
            // Only mode 7 sets this mesh.
            if (previewZebraMesh != null)
            {
                args.Display.DrawZebraPreview(previewZebraMesh, Color.White);
            }
            // Shaded brep needs a brep, a material and no wire colour, which holds for modes 2 to
            // 5.
            if (previewOverrideBrep != null)
                if (materialOverrideBrep != null)
                    if (wireColor == Color.Empty)
                    {
                        args.Display.DrawBrepShaded(previewOverrideBrep, materialOverrideBrep);
                    }
            // Wires need a colour and no material, which only mode 1 satisfies among the modes.
            if (previewOverrideBrep != null)
                if (wireColor != Color.Empty)
                    if (materialOverrideBrep == null)
                    {
                        args.Display.DrawBrepWires(previewOverrideBrep, wireColor, -1);
                    }

            // Only mode 6 sets both the mesh and its material.
            if (previewOverrideMesh != null)
                if (materialOverrideMesh != null)
                {
                    args.Display.DrawMeshShaded(previewOverrideMesh, materialOverrideMesh);
                }


        }

        /// <summary>
        /// No toolbar icon is supplied.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Fixed identifier that Grasshopper uses to match saved instances to this class, so it has
        /// to stay unchanged.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("b0e083f6-0503-4a58-8286-9827567bd342"); }
        }
    }
}
