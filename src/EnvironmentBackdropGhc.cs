/*
 * Pushes environment settings into Rhino's active document. SolveInstance collects eleven inputs:
 * gradient top and bottom colours, ambient colour, sun switch, azimuth, altitude, intensity,
 * skylight switch, ground shadow switch, a refresh flag and a run flag. When Run is true, it
 * writes them to the document's render settings, sun, skylight and ground plane. Independently of
 * Run, the refresh flag briefly swaps a Raytraced active viewport to Rendered and back. A
 * context-menu item creates and wires colour swatches, toggles, sliders and a button for each
 * unconnected input, then re-solves. The component has no outputs, so its only effect is on the
 * document.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.Base;

using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Render;

namespace RENRITIA.DMComponent
{
    public class EnvironmentBackdropGhc : GH_Component
    {
        public EnvironmentBackdropGhc() : base("环境背景", "EnvironmentBackDrop", "Set environment backdrop", "DM", "渲染")
        {
        }
        public override GH_Exposure Exposure { get => GH_Exposure.senary; }

        /// <summary>
        /// Each unconnected input gets a matching canvas object, and inputs that already have a
        /// source are skipped, so clicking again adds nothing for wired inputs.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            //自动展开电池
            ToolStripMenuItem AutoExpanse = new ToolStripMenuItem();
            AutoExpanse.Text = "自动展开电池";
            void ClickActionAutoExpanse(Object o, EventArgs e)
            {
                // A null document means the component is not on a canvas, and the click is
                // ignored.
                GH_Document OwnerComponent = OnPingDocument();
                if (OwnerComponent != null)
                {
                    // The three colour inputs get swatches with fixed starting colours rather than
                    // the registered Black defaults. Their names, TC, BC and AC, match the input
                    // nicknames.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[0];
                        GH_ColourSwatch ColSwatch = new GH_ColourSwatch();
                        ColSwatch.CreateAttributes();
                        // Each swatch is pivoted 105 units left of and 10 above its input grip: a
                        // grip at (400, 200) puts the swatch at (295, 190).
                        ColSwatch.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 105, Param.Attributes.Pivot.Y - 10);
                        ColSwatch.Name = ("TC");
                        ColSwatch.NickName = ("TC");
                        ColSwatch.SwatchColour = Color.FromArgb(95, 105, 87);
                        OwnerComponent.AddObject(ColSwatch, false);
                        Param.AddSource(ColSwatch);
                    }

                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[1];
                        GH_ColourSwatch ColSwatch = new GH_ColourSwatch();
                        ColSwatch.CreateAttributes();
                        ColSwatch.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 105, Param.Attributes.Pivot.Y - 10);
                        ColSwatch.Name = ("BC");
                        ColSwatch.NickName = ("BC");
                        ColSwatch.SwatchColour = Color.FromArgb(44, 82, 84);
                        OwnerComponent.AddObject(ColSwatch, false);
                        Param.AddSource(ColSwatch);
                    }

                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[2];
                        GH_ColourSwatch ColSwatch = new GH_ColourSwatch();
                        ColSwatch.CreateAttributes();
                        ColSwatch.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 105, Param.Attributes.Pivot.Y - 10);
                        ColSwatch.Name = ("AC");
                        ColSwatch.NickName = ("AC");
                        ColSwatch.SwatchColour = Color.Black;
                        OwnerComponent.AddObject(ColSwatch, false);
                        Param.AddSource(ColSwatch);
                    }

                    // Toggles copy the input's stored persistent value, so wiring them keeps the
                    // current value, False by default, until flipped.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[3];
                        GH_BooleanToggle Bool = new GH_BooleanToggle();
                        Bool.CreateAttributes();
                        Bool.Name = Param.Name;
                        Bool.NickName = Param.Name;
                        GH_PersistentParam<GH_Boolean> ValueParam = Param as GH_PersistentParam<GH_Boolean>;
                        Bool.Value = ValueParam.PersistentData.Branches[0][0].Value;
                        // Toggles sit 130 units left of and 11 above the grip, while sliders below
                        // use a 200-unit offset.
                        Bool.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 130, Param.Attributes.Pivot.Y - 11);
                        OwnerComponent.AddObject(Bool, false);
                        Param.AddSource(Bool);
                    }

                    // The azimuth slider spans 0 to 360 with two decimals, the range the input
                    // description gives, and is seeded from the persistent value, 0 by default.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[4];
                        GH_NumberSlider NumSlider = new GH_NumberSlider();
                        NumSlider.CreateAttributes();
                        NumSlider.Name = Param.Name;
                        NumSlider.NickName = Param.Name;
                        NumSlider.Slider.Minimum = 0;
                        NumSlider.Slider.Maximum = 360;
                        NumSlider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ValueParam = Param as GH_PersistentParam<GH_Number>;
                        NumSlider.SetSliderValue(Convert.ToDecimal(ValueParam.PersistentData.Branches[0][0].Value));
                        NumSlider.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 200, Param.Attributes.Pivot.Y - 10);
                        OwnerComponent.AddObject(NumSlider, false);
                        Param.AddSource(NumSlider);
                    }

                    // The altitude slider spans -90 to 90, matching the described range, and is
                    // seeded from the default 45.
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[5];
                        GH_NumberSlider NumSlider = new GH_NumberSlider();
                        NumSlider.CreateAttributes();
                        NumSlider.Name = Param.Name;
                        NumSlider.NickName = Param.Name;
                        NumSlider.Slider.Minimum = -90;
                        NumSlider.Slider.Maximum = 90;
                        NumSlider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ValueParam = Param as GH_PersistentParam<GH_Number>;
                        NumSlider.SetSliderValue(Convert.ToDecimal(ValueParam.PersistentData.Branches[0][0].Value));
                        NumSlider.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 200, Param.Attributes.Pivot.Y - 10);
                        OwnerComponent.AddObject(NumSlider, false);
                        Param.AddSource(NumSlider);
                    }

                    // The intensity slider spans 0 to 10 and is seeded from the default 1, so
                    // intensities above 10 cannot be picked on this slider.
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[6];
                        GH_NumberSlider NumSlider = new GH_NumberSlider();
                        NumSlider.CreateAttributes();
                        NumSlider.Name = Param.Name;
                        NumSlider.NickName = Param.Name;
                        NumSlider.Slider.Minimum = 0;
                        NumSlider.Slider.Maximum = 10;
                        NumSlider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ValueParam = Param as GH_PersistentParam<GH_Number>;
                        NumSlider.SetSliderValue(Convert.ToDecimal(ValueParam.PersistentData.Branches[0][0].Value));
                        NumSlider.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 200, Param.Attributes.Pivot.Y - 10);
                        OwnerComponent.AddObject(NumSlider, false);
                        Param.AddSource(NumSlider);
                    }

                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[7];
                        GH_BooleanToggle Bool = new GH_BooleanToggle();
                        Bool.CreateAttributes();
                        Bool.Name = Param.Name;
                        Bool.NickName = Param.Name;
                        GH_PersistentParam<GH_Boolean> ValueParam = Param as GH_PersistentParam<GH_Boolean>;
                        Bool.Value = ValueParam.PersistentData.Branches[0][0].Value;
                        Bool.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 130, Param.Attributes.Pivot.Y - 11);
                        OwnerComponent.AddObject(Bool, false);
                        Param.AddSource(Bool);
                    }

                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[8];
                        GH_BooleanToggle Bool = new GH_BooleanToggle();
                        Bool.CreateAttributes();
                        Bool.Name = Param.Name;
                        Bool.NickName = Param.Name;
                        GH_PersistentParam<GH_Boolean> ValueParam = Param as GH_PersistentParam<GH_Boolean>;
                        Bool.Value = ValueParam.PersistentData.Branches[0][0].Value;
                        Bool.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 130, Param.Attributes.Pivot.Y - 11);
                        OwnerComponent.AddObject(Bool, false);
                        Param.AddSource(Bool);
                    }

                    // The refresh input gets a button instead of a toggle, so it is true only
                    // while the button is held and the viewport swap does not repeat on every
                    // later solution.
                    if (Params.Input[9].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[9];
                        GH_ButtonObject Button = new GH_ButtonObject();
                        Button.CreateAttributes();
                        Button.Name = Param.Name;
                        Button.NickName = Param.Name;
                        GH_PersistentParam<GH_Boolean> ValueParam = Param as GH_PersistentParam<GH_Boolean>;
                        Button.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 130, Param.Attributes.Pivot.Y - 11);
                        OwnerComponent.AddObject(Button, false);
                        Param.AddSource(Button);
                    }

                    if (Params.Input[10].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[10];
                        GH_BooleanToggle Bool = new GH_BooleanToggle();
                        Bool.CreateAttributes();
                        Bool.Name = Param.Name;
                        Bool.NickName = Param.Name;
                        GH_PersistentParam<GH_Boolean> ValueParam = Param as GH_PersistentParam<GH_Boolean>;
                        Bool.Value = ValueParam.PersistentData.Branches[0][0].Value;
                        Bool.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 130, Param.Attributes.Pivot.Y - 11);
                        OwnerComponent.AddObject(Bool, false);
                        Param.AddSource(Bool);
                    }

                    // Re-solves so the new sources feed SolveInstance; with Run's toggle seeded
                    // False by default, the document is left untouched until Run is switched on.
                    ExpireSolution(true);
                }
            }
            AutoExpanse.Click += ClickActionAutoExpanse;
            menu.Items.Add(AutoExpanse);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("底色上", "TC", "Top colour", GH_ParamAccess.item, Color.Black);
            pManager.AddColourParameter("底色下", "BC", "Bottom colour", GH_ParamAccess.item, Color.Black);
            pManager.AddColourParameter("光色", "AC", "Ambient light colour", GH_ParamAccess.item, Color.Black);
            pManager.AddBooleanParameter("太阳", "S", "True = Sun_ON", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("方位角", "AZ", "Azimush degree of Sun [0, 360]", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("高度角", "AL", "Altitude degree of Sun [-90, 90]", GH_ParamAccess.item, 45);
            pManager.AddNumberParameter("强度", "I", "Intensity of Sun light", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("天光", "S", "True = Skylight ON", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("地面", "G", "True = Ground shadow ON", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("刷新", "R", "True = Refresh viewport. Use it in Raytraced mode", GH_ParamAccess.item, false);
            // Run defaults to false, so placing the component changes nothing in the document
            // until it is switched on.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// The component registers no outputs and acts only through the document it edits.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Color TopColor = Color.Black;
            Color BottomColor = Color.Black;
            Color AmbientLightColor = Color.Black;
            bool SunSwitch = false;
            double SunAzimuthInDegrees = 0;
            double SunAltitudeInDegrees = 0;
            double SunLightIntensity = 1;
            bool SkylightSwitch = false;
            bool DrawGroundShadow = false;
            bool FreshWindowers = false;
            bool Run = false;

            // Every input must yield data; if any is missing, the method returns before touching
            // the document.
            if (!DA.GetData(0, ref TopColor)) return;
            if (!DA.GetData(1, ref BottomColor)) return;
            if (!DA.GetData(2, ref AmbientLightColor)) return;
            if (!DA.GetData(3, ref SunSwitch)) return;
            if (!DA.GetData(4, ref SunAzimuthInDegrees)) return;
            if (!DA.GetData(5, ref SunAltitudeInDegrees)) return;
            if (!DA.GetData(6, ref SunLightIntensity)) return;
            if (!DA.GetData(7, ref SkylightSwitch)) return;
            if (!DA.GetData(8, ref DrawGroundShadow)) return;
            if (!DA.GetData(9, ref FreshWindowers)) return;
            if (!DA.GetData(10, ref Run)) return;

            if (Run)
            {
                // Targets whichever document Rhino reports as active at solve time.
                Rhino.RhinoDoc RhDoc = Rhino.RhinoDoc.ActiveDoc;
                RhDoc.RenderSettings.BackgroundColorBottom = BottomColor;
                RhDoc.RenderSettings.BackgroundColorTop = TopColor;
                // Sets the gradient background style so the top and bottom colours just assigned
                // are the ones drawn.
                RhDoc.RenderSettings.BackgroundStyle = Rhino.Display.BackgroundStyle.Gradient;
                RhDoc.RenderSettings.AmbientLight = AmbientLightColor;
                Sun RhinoSun = RhDoc.Lights.Sun;
                RhinoSun.Enabled = SunSwitch;
                RhinoSun.Intensity = SunLightIntensity;
                // Azimuth and altitude are passed in degrees exactly as read, with no clamping
                // here, so out-of-range values from wired numbers reach SetPosition unchanged.
                RhinoSun.SetPosition(SunAzimuthInDegrees, SunAltitudeInDegrees);
                Skylight skylight = RhDoc.Lights.Skylight;
                skylight.Enabled = SkylightSwitch;
                GroundPlane groundplane = RhDoc.GroundPlane;
                groundplane.Enabled = DrawGroundShadow;
            }

            // Runs even when Run is false, so the viewport can be refreshed without rewriting any
            // settings.
            if (FreshWindowers)
            {
                Rhino.RhinoDoc RhDoc = Rhino.RhinoDoc.ActiveDoc;
                ViewTable Views = RhDoc.Views;
                Rhino.Display.RhinoView CurrentView = Views.ActiveView;
                Rhino.Display.RhinoViewport CurrentViewport = CurrentView.ActiveViewport;
                // Keeps the current mode so it can be restored after the temporary switch.
                Rhino.Display.DisplayModeDescription OriginMode = CurrentViewport.DisplayMode;
                // Only a viewport whose display mode has the English name exactly "Raytraced" is
                // switched; any other mode is left alone.
                if (CurrentViewport.DisplayMode.EnglishName == "Raytraced")
                {
                    // Order matters here: the mode is switched to Rendered, the preview is
                    // expired, then the saved mode is restored last, so the viewport ends in
                    // Raytraced again.
                    CurrentViewport.DisplayMode = Rhino.Display.DisplayModeDescription.FindByName("Rendered");
                    ExpirePreview(true);
                    CurrentViewport.DisplayMode = OriginMode;
                }
            }

        }
        protected override Bitmap Icon { get => Properties.Resources.EnvironmentBackdropIcon; }

        public override Guid ComponentGuid
        {
            // Grasshopper matches saved instances to this component by this Guid, so it must stay
            // constant.
            get { return new Guid("E31F5D5B-BAAB-45FC-A0B3-456E947160AD"); }
        }
    }
}
