/*
 * Builds a spiral curve from five inputs: a plane, two radii, a length and an integer turn count.
 * SolveInstance reads and checks these inputs, passes them to DM_Curve.CreateSpiral, and writes
 * the result to the single curve output. A context-menu item can place number sliders on the
 * canvas for the numeric inputs that have no source, starts each slider at that input's stored
 * value, and then recomputes the component. The menu and the solve share no fields, so the sliders
 * affect the result only through the normal input data flow.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;


namespace RENRITIA.DMComponent
{
    public class CurveSpiralGhc : GH_Component
    {
        public CurveSpiralGhc() : base("螺旋线", "Spiral", "Construct an Archimedean, or arithmetic, spiral given its radii and number of turns.", "RENRITIA", "曲线") { }

        #region 电池菜单
        /// <summary>
        /// Adds one menu item whose handler gives sliders to inputs 1 to 4; input 0, the plane,
        /// never gets a slider.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem Menu_UnfoldAll = new ToolStripMenuItem();
            Menu_UnfoldAll.Text = "自动展开电池";
            Menu_UnfoldAll.Click += delegate (Object o, EventArgs e)
            {
                // The handler does anything only while the component sits in a document, because
                // each slider has to be added to that same document.
                GH_Document GrasshopperDocument = base.OnPingDocument();
                if (GrasshopperDocument != null)
                {
                    // 输入参数1
                    if (base.Params.Input[1].SourceCount == 0)
                    {
                        // Reached only when the input has no wires, so clicking again does not add
                        // a second slider to an input that is already connected.
                        IGH_Param ghScr = base.Params.Input[1];
                        Grasshopper.Kernel.Special.GH_NumberSlider slier = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slier.CreateAttributes();
                        slier.Name = ghScr.Name;
                        slier.NickName = ghScr.Name;
                        slier.Slider.Minimum = 0;
                        slier.Slider.Maximum = 20;
                        slier.Slider.DecimalPlaces = 1;
                        var temp = ghScr as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        // The slider starts at the first item of the first branch of the input's
                        // stored data, which is the registered default of 10 unless the user
                        // changed it; that value lies inside the 0 to 20 range.
                        slier.SetSliderValue((decimal)temp.PersistentData.Branches[0][0].Value);
                        // Puts the slider 250 units left of and 10 units above the input grip, so
                        // it sits beside the component.
                        slier.Attributes.Pivot = new PointF(ghScr.Attributes.Pivot.X - 250, ghScr.Attributes.Pivot.Y - 10);
                        GrasshopperDocument.AddObject(slier, false);
                        // Once wired, the slider's value replaces the stored default as this
                        // input's data.
                        ghScr.AddSource(slier);
                    }
                    // 输入参数2
                    if (base.Params.Input[2].SourceCount == 0)
                    {
                        // Same steps as for input 1, here for the end radius.
                        IGH_Param ghScr = base.Params.Input[2];
                        Grasshopper.Kernel.Special.GH_NumberSlider slier = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slier.CreateAttributes();
                        slier.Name = ghScr.Name;
                        slier.NickName = ghScr.Name;
                        slier.Slider.Minimum = 0;
                        slier.Slider.Maximum = 20;
                        slier.Slider.DecimalPlaces = 1;
                        var temp = ghScr as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        slier.SetSliderValue((decimal)temp.PersistentData.Branches[0][0].Value);
                        slier.Attributes.Pivot = new PointF(ghScr.Attributes.Pivot.X - 250, ghScr.Attributes.Pivot.Y - 10);
                        GrasshopperDocument.AddObject(slier, false);
                        ghScr.AddSource(slier);
                    }
                    // 输入参数3
                    if (base.Params.Input[3].SourceCount == 0)
                    {
                        // Same steps again for the length input.
                        IGH_Param ghScr = base.Params.Input[3];
                        Grasshopper.Kernel.Special.GH_NumberSlider slier = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slier.CreateAttributes();
                        slier.Name = ghScr.Name;
                        slier.NickName = ghScr.Name;
                        slier.Slider.Minimum = 0;
                        slier.Slider.Maximum = 20;
                        slier.Slider.DecimalPlaces = 1;
                        var temp = ghScr as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        slier.SetSliderValue((decimal)temp.PersistentData.Branches[0][0].Value);
                        slier.Attributes.Pivot = new PointF(ghScr.Attributes.Pivot.X - 250, ghScr.Attributes.Pivot.Y - 10);
                        GrasshopperDocument.AddObject(slier, false);
                        ghScr.AddSource(slier);
                    }
                    // 输入参数4
                    if (base.Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param ghScr = base.Params.Input[4];
                        Grasshopper.Kernel.Special.GH_NumberSlider slier = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slier.CreateAttributes();
                        slier.Name = ghScr.Name;
                        slier.NickName = ghScr.Name;
                        slier.Slider.Minimum = 0;
                        // The turn count gets a whole-number slider from 0 to 15, and
                        // DecimalPlaces 0 keeps its values integral to match the integer input.
                        slier.Slider.Maximum = 15;
                        slier.Slider.DecimalPlaces = 0;
                        // Input 4 was registered with AddIntegerParameter, so its stored data is
                        // read through the GH_Integer persistent parameter type rather than
                        // GH_Number.
                        var temp = ghScr as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                        slier.SetSliderValue((decimal)temp.PersistentData.Branches[0][0].Value);
                        slier.Attributes.Pivot = new PointF(ghScr.Attributes.Pivot.X - 250, ghScr.Attributes.Pivot.Y - 10);
                        GrasshopperDocument.AddObject(slier, false);
                        ghScr.AddSource(slier);
                    }
                    // Recomputes the component so the new slider sources take effect at once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(Menu_UnfoldAll);

        }
        #endregion

        /// <summary>
        /// Every input uses item access and has a default, so the component solves with nothing
        /// connected: world XY plane, both radii 10, length 10 and 10 turns. The menu handler and
        /// the GetData calls depend on this index order.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("作业面", "P", "Base plane for spiral", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("起始直径", "R0", "Start radius for spiral", GH_ParamAccess.item, 10d);
            pManager.AddNumberParameter("结束直径", "R1", "End radius for spiral", GH_ParamAccess.item, 10d);
            pManager.AddNumberParameter("长度", "L", "Length", GH_ParamAccess.item, 10d);
            pManager.AddIntegerParameter("圈数", "N", "Number of turns between radii", GH_ParamAccess.item, 10);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线", "C", "Spiral curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads the inputs by index in registration order and returns silently if any read fails,
        /// which leaves the output empty.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane plane = Plane.WorldXY;
            double radius0 = 0.0;
            double radius1 = 0.0;
            // The NaN start value never reaches CreateSpiral, because a failed read returns before
            // the call.
            double ht = double.NaN;
            int turns = 0;

            if (!DA.GetData(0, ref plane)) return;
            if (!DA.GetData(1, ref radius0)) return;
            if (!DA.GetData(2, ref radius1)) return;
            if (!DA.GetData(3, ref ht)) return;
            if (!DA.GetData(4, ref turns)) return;

            // Radii may be zero but not negative; for example, R0 = 0 with R1 = 10 passes both
            // checks.
            if (radius0 < 0.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "R0 must be bigger than or equal to zero");
                return;
            }
            if (radius1 < 0.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "R1 must be bigger than or equal to zero");
                return;
            }
            // Zero or negative turn counts are rejected, so CreateSpiral only receives 1 or more
            // turns; the length is passed on without any check.
            if (turns <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Spiral turn count must be bigger than or equal to one");
                return;
            }

            // A new DM_Curve is created on each solve only to call CreateSpiral.
            var curve = new DM_Curve().CreateSpiral(plane, radius0, radius1, ht, turns);
            DA.SetData(0, curve);


        }

        /// <summary>
        /// Places the component in the seventh group of its panel.
        /// </summary>
        public override GH_Exposure Exposure { get => GH_Exposure.septenary; }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        /// <summary>
        /// A fixed GUID identifies this component in saved definitions, so changing it would break
        /// files that already use it.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("b0f83ac1-3f65-4f0d-8591-05d51d1c9867"); } }

    }
}
