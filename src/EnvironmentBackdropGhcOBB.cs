/*
 * A hidden Grasshopper component that writes a gradient backdrop, an ambient colour, and the sun,
 * skylight and ground-plane switches into the active Rhino document's render settings. It
 * registers ten single-item inputs in a fixed order. The context-menu handler and SolveInstance
 * both address those inputs only by index, so any reordering has to be mirrored in both places.
 * The menu item wires a colour swatch, toggle or slider to each unconnected input, seeds it from
 * that input's stored value, and then expires the solution. SolveInstance reads all ten inputs and
 * writes to the document only when the last boolean is true; it has no outputs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino.Render;
using Rhino.Display;
using Rhino;
namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Marked obsolete and given hidden exposure, so existing definitions still load it, but it is
    /// not offered on the toolbar.
    /// </summary>
    [Obsolete]
    public class EnvironmentBackdropGhcOBB : GH_Component
    {
        public EnvironmentBackdropGhcOBB() : base("环境背景*旧", "EnvironmentBackDropOBB", "Set environment backdrop", "RENRITIA", "渲染") { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Adds one menu item that builds input controls on the canvas. Nothing happens until the
        /// user clicks it.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem _Item = new ToolStripMenuItem()
            {
                Text = "自动展开电池",
            };
            // The handler runs only when the component belongs to a document, because the new
            // objects must be added to that document. Each input is handled independently and only
            // if nothing is wired to it. Clicking again therefore leaves existing wires alone and
            // creates no duplicates.
            _Item.Click += (o, e) =>
            {
                GH_Document Doc = OnPingDocument();
                if (Doc != null)
                {
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param previous = Params.Input[0];
                        GH_ColourSwatch TC = new GH_ColourSwatch();
                        TC.CreateAttributes();
                        // Places the swatch to the left of and slightly above the input grip. For
                        // example, a grip pivot of (500, 300) puts the swatch at (395, 290).
                        TC.Attributes.Pivot = new PointF(previous.Attributes.Pivot.X - 105, previous.Attributes.Pivot.Y - 10);
                        TC.Name = "TC";
                        TC.NickName = "TC";
                        TC.SwatchColour = Color.FromArgb(95, 105, 87);
                        // The false argument adds the object without an immediate update. The
                        // single ExpireSolution call at the end then recomputes once, after all
                        // controls are wired.
                        Doc.AddObject(TC, false, int.MaxValue);
                        // Wiring the swatch as the source means its colour replaces the input's
                        // own default on the next solve.
                        previous.AddSource(TC);
                    }
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param previous = Params.Input[1];
                        GH_ColourSwatch BC = new GH_ColourSwatch();
                        BC.CreateAttributes();
                        BC.Attributes.Pivot = new PointF(previous.Attributes.Pivot.X - 105, previous.Attributes.Pivot.Y - 10);
                        BC.Name = "BC";
                        BC.NickName = "BC";
                        // The swatch colours for inputs 0 and 1 are literal values chosen here.
                        // They differ from the black defaults registered for those inputs.
                        BC.SwatchColour = Color.FromArgb(44, 82, 84);
                        Doc.AddObject(BC, false, int.MaxValue);
                        previous.AddSource(BC);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param previous = Params.Input[2];
                        GH_ColourSwatch AC = new GH_ColourSwatch();
                        AC.CreateAttributes();
                        AC.Attributes.Pivot = new PointF(previous.Attributes.Pivot.X - 105, previous.Attributes.Pivot.Y - 10);
                        AC.Name = "AC";
                        AC.NickName = "AC";
                        AC.SwatchColour = Color.Black;
                        Doc.AddObject(AC, false, int.MaxValue);
                        previous.AddSource(AC);
                    }
                    // The boolean inputs get a toggle named after the parameter, shifted further
                    // left (135) than the swatches to fit its wider body.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param previous = Params.Input[3];
                        GH_BooleanToggle Toggle = new GH_BooleanToggle();
                        Toggle.CreateAttributes();
                        Toggle.Name = previous.Name;
                        Toggle.NickName = previous.Name;
                        // The cast matches the boolean parameter registered at this index.
                        // Branches[0][0] is the first item of the input's stored data, so the
                        // toggle starts from the value the input currently holds.
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> param = previous as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        Toggle.Value = param.PersistentData.Branches[0][0].Value;
                        Toggle.Attributes.Pivot = new PointF(previous.Attributes.Pivot.X - 135, previous.Attributes.Pivot.Y - 11);
                        Doc.AddObject(Toggle, false, int.MaxValue);
                        previous.AddSource(Toggle);
                    }
                    // Slider ranges follow the input descriptions: azimuth 0 to 360, altitude -90
                    // to 90, and intensity 0 to 10, each with two decimals.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param previous = Params.Input[4];
                        GH_NumberSlider Slider = new GH_NumberSlider();
                        Slider.CreateAttributes();
                        Slider.Name = previous.Name;
                        Slider.NickName = previous.Name;
                        Slider.Slider.Minimum = 0;
                        Slider.Slider.Maximum = 360;
                        Slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number> param = previous as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        // The stored number is converted to decimal for the slider. A stored value
                        // outside the slider's range is handed to SetSliderValue as it is.
                        Slider.SetSliderValue((decimal)param.PersistentData.Branches[0][0].Value);
                        Slider.Attributes.Pivot = new PointF(previous.Attributes.Pivot.X - 200, previous.Attributes.Pivot.Y - 10);
                        Doc.AddObject(Slider, false, int.MaxValue);
                        previous.AddSource(Slider);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param previous = Params.Input[5];
                        GH_NumberSlider Slider = new GH_NumberSlider();
                        Slider.CreateAttributes();
                        Slider.Name = previous.Name;
                        Slider.NickName = previous.Name;
                        Slider.Slider.Minimum = -90;
                        Slider.Slider.Maximum = 90;
                        Slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number> param = previous as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        Slider.SetSliderValue((decimal)param.PersistentData.Branches[0][0].Value);
                        Slider.Attributes.Pivot = new PointF(previous.Attributes.Pivot.X - 200, previous.Attributes.Pivot.Y - 10);
                        Doc.AddObject(Slider, false, int.MaxValue);
                        previous.AddSource(Slider);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param previous = Params.Input[6];
                        GH_NumberSlider Slider = new GH_NumberSlider();
                        Slider.CreateAttributes();
                        Slider.Name = previous.Name;
                        Slider.NickName = previous.Name;
                        Slider.Slider.Minimum = 0;
                        Slider.Slider.Maximum = 10;
                        Slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number> param = previous as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        Slider.SetSliderValue((decimal)param.PersistentData.Branches[0][0].Value);
                        Slider.Attributes.Pivot = new PointF(previous.Attributes.Pivot.X - 200, previous.Attributes.Pivot.Y - 10);
                        Doc.AddObject(Slider, false, int.MaxValue);
                        previous.AddSource(Slider);
                    }
                    // Inputs 7, 8 and 9 repeat the toggle pattern of input 3, each seeded from its
                    // own stored value.
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param previous = Params.Input[7];
                        GH_BooleanToggle Toggle = new GH_BooleanToggle();
                        Toggle.CreateAttributes();
                        Toggle.Name = previous.Name;
                        Toggle.NickName = previous.Name;
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> param = previous as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        Toggle.Value = param.PersistentData.Branches[0][0].Value;
                        Toggle.Attributes.Pivot = new PointF(previous.Attributes.Pivot.X - 135, previous.Attributes.Pivot.Y - 11);
                        Doc.AddObject(Toggle, false, int.MaxValue);
                        previous.AddSource(Toggle);
                    }
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param previous = Params.Input[8];
                        GH_BooleanToggle Toggle = new GH_BooleanToggle();
                        Toggle.CreateAttributes();
                        Toggle.Name = previous.Name;
                        Toggle.NickName = previous.Name;
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> param = previous as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        Toggle.Value = param.PersistentData.Branches[0][0].Value;
                        Toggle.Attributes.Pivot = new PointF(previous.Attributes.Pivot.X - 135, previous.Attributes.Pivot.Y - 11);
                        Doc.AddObject(Toggle, false, int.MaxValue);
                        previous.AddSource(Toggle);
                    }
                    if (Params.Input[9].SourceCount == 0)
                    {
                        IGH_Param previous = Params.Input[9];
                        GH_BooleanToggle Toggle = new GH_BooleanToggle();
                        Toggle.CreateAttributes();
                        Toggle.Name = previous.Name;
                        Toggle.NickName = previous.Name;
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> param = previous as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        Toggle.Value = param.PersistentData.Branches[0][0].Value;
                        Toggle.Attributes.Pivot = new PointF(previous.Attributes.Pivot.X - 135, previous.Attributes.Pivot.Y - 11);
                        Doc.AddObject(Toggle, false, int.MaxValue);
                        previous.AddSource(Toggle);
                    }
                    // Triggers one recompute so the newly wired sources feed SolveInstance.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(_Item);
        }

        /// <summary>
        /// The registration order fixes the indices used by the menu handler and SolveInstance.
        /// Every input has a default, so an unwired input still supplies a value.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("底色上", "TC", "Top colour", GH_ParamAccess.item, Color.Black);
            pManager.AddColourParameter("底色下", "BC", "Bottom colour", GH_ParamAccess.item, Color.Black);
            pManager.AddColourParameter("光色", "AC", "Ambient light colour", GH_ParamAccess.item, Color.Black);
            pManager.AddBooleanParameter("太阳", "S", "True = Sun_ON", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("方位角", "AZ", "Azimush degree of Sun [0, 360]", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("高度角", "AL", "Altitude degree of Sun [-90, 90]", GH_ParamAccess.item, 45);
            pManager.AddNumberParameter("强度", "I", "Intensity of Sun light", GH_ParamAccess.item, 1);
            // The nickname repeats the one at index 3. Code here reads inputs by index, so the
            // repeat does not affect which value is read.
            pManager.AddBooleanParameter("天光", "S", "True = Skylight ON", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("地面", "G", "True = Ground shadow ON", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// There are no outputs. The component's only effect is on the Rhino document.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// Reads all inputs by index and then, if enabled, applies them in one pass. Any failed
        /// read returns before anything is written, so a partial set of settings is never applied.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Color COL_Top = Color.Black;
            Color COL_Bottom = Color.Black;
            Color COL_Ambient = Color.Black;
            bool B_SunOn = false;
            double D_Az = 0;
            double D_Al = 0;
            double D_I = 1;
            bool B_Ground = false;
            bool B_On = false;
            bool B_UI = false;

            if (!DA.GetData(0, ref COL_Top)) return;
            if (!DA.GetData(1, ref COL_Bottom)) return;
            if (!DA.GetData(2, ref COL_Ambient)) return;
            if (!DA.GetData(3, ref B_SunOn)) return;
            if (!DA.GetData(4, ref D_Az)) return;
            if (!DA.GetData(5, ref D_Al)) return;
            if (!DA.GetData(6, ref D_I)) return;
            // Input 7 is read into B_On, which later drives the skylight switch. Input 9 is read
            // into B_UI, which gates every write.
            if (!DA.GetData(7, ref B_On)) return;
            if (!DA.GetData(8, ref B_Ground)) return;
            if (!DA.GetData(9, ref B_UI)) return;

            // With the last input false, values can be adjusted on the canvas without touching the
            // document's render settings.
            if (B_UI)
            {
                // Targets whichever Rhino document is active at solve time, not one tied to the
                // Grasshopper definition.
                RhinoDoc Doc = RhinoDoc.ActiveDoc;
                Doc.RenderSettings.BackgroundColorBottom = COL_Bottom;
                Doc.RenderSettings.BackgroundColorTop = COL_Top;
                // The style is set to gradient on every run, so the top and bottom colours are
                // what the viewport and renderer show.
                Doc.RenderSettings.BackgroundStyle = BackgroundStyle.Gradient;
                Doc.RenderSettings.AmbientLight = COL_Ambient;
                Sun sun = Doc.Lights.Sun;
                sun.Enabled = B_SunOn;
                sun.Intensity = D_I;
                // Azimuth and altitude are passed in the degree ranges the inputs describe, for
                // example 180 and 45.
                sun.SetPosition(D_Az, D_Al);
                Skylight skylight = Doc.Lights.Skylight;
                // The skylight and ground plane are only switched on or off here. Their other
                // properties keep whatever the document already has.
                skylight.Enabled = B_On;
                GroundPlane ground = Doc.GroundPlane;
                ground.Enabled = B_Ground;
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.EnvironmentBackdropIcon;

        /// <summary>
        /// This fixed identifier is how saved definitions find the component again. Changing it
        /// would orphan existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F8D1027E-93F1-41A0-B023-53F432DA7884");
    }
}
