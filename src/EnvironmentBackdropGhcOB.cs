/*
 * Writes rendering environment settings into the active Rhino document, as an obsolete, hidden
 * component. The settings are a two-colour gradient background, the ambient light colour, skylight
 * and sun on or off, and the ground plane on or off. Nothing changes unless the R input is true,
 * and the settings last written then stay in the document. The ground plane state comes from the
 * ground_ON field, which only the context-menu item toggles; it is not an input. A further menu
 * action wires colour swatches and toggles into unconnected inputs.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
    [Obsolete]
    public class EnvironmentBackdropGhcOB : GH_Component
    {
        /// <summary>
        /// Ground plane switch set through the menu; it starts false for each new instance.
        /// </summary>
        bool ground_ON = false;
        public EnvironmentBackdropGhcOB() : base("环境背景*旧", "EnvBDOB", "Set environment backdrop", "RENRITIA", "渲染")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem autoPan_button = new System.Windows.Forms.ToolStripMenuItem();
            autoPan_button.Text = "自动展开电池";
            // Each helper is created only for an input that has no source, and the solution is
            // recomputed afterwards.
            autoPan_button.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // colour_BG_Bottom
                    if (Params.Input[0].SourceCount == 0)
                    {
                        var param_CB = Params.Input[0];
                        var colour_BG_Bottom = new GH_ColourSwatch();
                        colour_BG_Bottom.CreateAttributes();
                        // Swatches sit 105 units left of and 10 units above their input grips; the
                        // toggles further down use 140 and 11.
                        colour_BG_Bottom.Attributes.Pivot = new PointF((float)param_CB.Attributes.Pivot.X - 105, (float)param_CB.Attributes.Pivot.Y - 10);
                        colour_BG_Bottom.Name = "C";
                        colour_BG_Bottom.NickName = "C";
                        // The swatches start at fixed colours, not the inputs' black defaults, so
                        // expanding changes the background colours that get written.
                        colour_BG_Bottom.SwatchColour = Color.FromArgb(95, 105, 87);
                        doc.AddObject(colour_BG_Bottom, false);
                        param_CB.AddSource(colour_BG_Bottom);
                    }

                    // colour_BG_Top
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param_CT = Params.Input[1];
                        var colour_BG_Top = new GH_ColourSwatch();
                        colour_BG_Top.CreateAttributes();
                        colour_BG_Top.Attributes.Pivot = new PointF((float)param_CT.Attributes.Pivot.X - 105, (float)param_CT.Attributes.Pivot.Y - 10);
                        colour_BG_Top.Name = "C";
                        colour_BG_Top.NickName = "C";
                        colour_BG_Top.SwatchColour = Color.FromArgb(44, 82, 84);
                        doc.AddObject(colour_BG_Top, false);
                        param_CT.AddSource(colour_BG_Top);
                    }

                    // colore_AL
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param_AC = Params.Input[2];
                        var colore_AL = new GH_ColourSwatch();
                        colore_AL.CreateAttributes();
                        colore_AL.Attributes.Pivot = new PointF((float)param_AC.Attributes.Pivot.X - 105, (float)param_AC.Attributes.Pivot.Y - 10);
                        colore_AL.Name = "C";
                        colore_AL.NickName = "C";
                        colore_AL.SwatchColour = Color.Black;
                        doc.AddObject(colore_AL, false);
                        param_AC.AddSource(colore_AL);
                    }

                    // toggle_S
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param_S = Params.Input[3];
                        var toggle_S = new GH_BooleanToggle();
                        toggle_S.CreateAttributes();
                        toggle_S.Name = param_S.Name;
                        toggle_S.NickName = param_S.Name;
                        var tempParam_S = param_S as GH_PersistentParam<GH_Boolean>;
                        // The toggle copies the input's stored value from the first item of the
                        // first branch; for S that is false by default.
                        toggle_S.Value = tempParam_S.PersistentData.Branches[0][0].Value;
                        toggle_S.Attributes.Pivot = new PointF((float)param_S.Attributes.Pivot.X - 140, (float)param_S.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle_S, false);
                        param_S.AddSource(toggle_S);
                    }

                    // toggle_R
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param_R = Params.Input[4];
                        var toggle_R = new GH_BooleanToggle();
                        toggle_R.CreateAttributes();
                        toggle_R.Name = param_R.Name;
                        toggle_R.NickName = param_R.Name;
                        var tempParam_R = param_R as GH_PersistentParam<GH_Boolean>;
                        // R defaults to true, so a freshly made R toggle starts on and the
                        // settings are written on the recompute.
                        toggle_R.Value = tempParam_R.PersistentData.Branches[0][0].Value;
                        toggle_R.Attributes.Pivot = new PointF((float)param_R.Attributes.Pivot.X - 140, (float)param_R.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle_R, false);
                        param_R.AddSource(toggle_R);
                    }
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(autoPan_button);

            System.Windows.Forms.ToolStripMenuItem GroundON_button = new System.Windows.Forms.ToolStripMenuItem();
            GroundON_button.Text = "地面开启";
            // The check mark shows the value of ground_ON at the time the menu is built.
            GroundON_button.Checked = ground_ON;
            GroundON_button.Click += (o, e) =>
            {
                // Flipping the field and expiring the solution re-runs SolveInstance, which writes
                // the new ground plane state only while R is true.
                ground_ON = !ground_ON;
                ExpireSolution(true);
            };
            menu.Items.Add(GroundON_button);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("底色下", "CB", "Background colour bottom", GH_ParamAccess.item, Color.Black);
            pManager.AddColourParameter("底色上", "CT", "Background colour top", GH_ParamAccess.item, Color.Black);
            pManager.AddColourParameter("光色", "AC", "Ambient light colour", GH_ParamAccess.item, Color.Black);
            pManager.AddBooleanParameter("天光", "S", "True = Skylight ON", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            System.Drawing.Color colorBGBottom = Color.Black;
            System.Drawing.Color colorBGTop = Color.Black;
            System.Drawing.Color colorAmbientLight = Color.Black;
            bool skylightOn = false;
            bool onOff = false;

            // Every input has a default, so these return false only when a connected source
            // supplies no value; in that case nothing is written.
            if (!DA.GetData(0, ref colorBGBottom)) return;
            if (!DA.GetData(1, ref colorBGTop)) return;
            if (!DA.GetData(2, ref colorAmbientLight)) return;
            if (!DA.GetData(3, ref skylightOn)) return;
            if (!DA.GetData(4, ref onOff)) return;

            // With R false the document is left unchanged, and earlier writes are not undone.
            if (onOff)
            {
                // Uses Rhino's active document, not a document obtained through this component.
                var doc = Rhino.RhinoDoc.ActiveDoc;

                doc.RenderSettings.BackgroundColorBottom = colorBGBottom;
                doc.RenderSettings.BackgroundColorTop = colorBGTop;
                // Gradient style is forced so that both background colours take effect.
                doc.RenderSettings.BackgroundStyle = Rhino.Display.BackgroundStyle.Gradient;
                doc.RenderSettings.AmbientLight = colorAmbientLight;

                var skylight = doc.Lights.Skylight;
                skylight.Enabled = skylightOn;
                var sun = doc.Lights.Sun;
                // The sun shares the skylight flag, so S switches both of them together.
                sun.Enabled = skylightOn;

                var groundPlane = doc.GroundPlane;
                groundPlane.Enabled = ground_ON;
            }
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("A0D687BD-FCB2-483B-9860-1F7A4D5C8568");
    }
}
