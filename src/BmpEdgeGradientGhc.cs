/*
 * Grasshopper component that, when its run flag is true, passes a bitmap, an edge colour, four
 * edge widths and two blend values to BitmapEdgeGradient. It outputs the new bitmap wrapper
 * together with the colour. SolveInstance reads the nine inputs by index, in the order
 * RegisterInputParams declares them, and clamps every number to 0–1 before the call. When the flag
 * is false, the input bitmap passes through untouched. A context-menu item wires a colour swatch
 * to input 1, 0–1 sliders to inputs 2–7 and a toggle to input 8, for any of them left unconnected,
 * and then forces a new solution.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using RENRITIA.Properties;

namespace RENRITIA.DMComponent
{
public class BmpEdgeGradientGhc : GH_Component
    {
        public BmpEdgeGradientGhc() : base("位图边框渐变", "BmpEdgeGdt",
            "Add gradient effect from four edges", "RENRITIA", "位图")
        { }

        /// <summary>
        /// Places the component in the second group of its tab's toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem Menu_AutoFillInputs = new ToolStripMenuItem();
            Menu_AutoFillInputs.Text = "自动展开电池";

            // Every block below checks SourceCount first, so only unconnected inputs get a new
            // control and repeated clicks leave existing wiring alone. Each index must match the
            // position given in RegisterInputParams. If inputs were inserted or reordered, the
            // casts to persistent number or boolean params would hit the wrong parameter type.
            Menu_AutoFillInputs.Click += delegate
            {
                GH_Document doc = OnPingDocument();

                if (doc != null)
                {
                    ///////////////////////////////////

                    if (Params.Input[1].SourceCount == 0)
                    {
                        var par = Params.Input[1];
                        GH_ColourSwatch Color = new GH_ColourSwatch();
                        Color.CreateAttributes();
                        // Pivot offsets set the new object to the left of the input grip, roughly
                        // level with it.
                        Color.Attributes.Pivot = new PointF(par.Attributes.Pivot.X - 100, par.Attributes.Pivot.Y - 10);
                        Color.NickName = "C";
                        Color.Name = "C";
                        // Black matches the colour input's registered default.
                        Color.SwatchColour = System.Drawing.Color.Black;
                        doc.AddObject(Color, false);
                        par.AddSource(Color);

                    }

                    ///////////////////////////////////

                    if (Params.Input[2].SourceCount == 0)
                    {
                        var par = Params.Input[2];

                        GH_NumberSlider Number = new GH_NumberSlider();
                        Number.CreateAttributes();
                        Number.Name = par.Name;
                        Number.NickName = par.Name;
                        Number.Slider.Minimum = 0;
                        // The 0–1 slider range with two decimals matches the clamp applied in
                        // SolveInstance, so any slider value reaches BitmapEdgeGradient unchanged.
                        Number.Slider.Maximum = 1;
                        Number.Slider.DecimalPlaces = 2;

                        var ghparam = par as GH_PersistentParam<GH_Number>;
                        // Reads the first item of the first branch of the input's stored data,
                        // which holds the registered default until the user edits it. For the
                        // width inputs this seeds the slider at 0.0.
                        Number.SetSliderValue((decimal)ghparam.PersistentData.Branches[0][0].Value);

                        // Sliders sit 200 units left, further than the swatch, because a slider
                        // object is wider.
                        Number.Attributes.Pivot = new PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(Number, false);
                        par.AddSource(Number);
                    }

                    ///////////////////////////////////

                    if (Params.Input[3].SourceCount == 0)
                    {
                        var par = Params.Input[3];

                        GH_NumberSlider Number = new GH_NumberSlider();
                        Number.CreateAttributes();
                        Number.Name = par.Name;
                        Number.NickName = par.Name;
                        Number.Slider.Minimum = 0;
                        Number.Slider.Maximum = 1;
                        Number.Slider.DecimalPlaces = 2;

                        var ghparam = par as GH_PersistentParam<GH_Number>;
                        Number.SetSliderValue((decimal)ghparam.PersistentData.Branches[0][0].Value);

                        Number.Attributes.Pivot = new PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(Number, false);
                        par.AddSource(Number);
                    }

                    ///////////////////////////////////

                    if (Params.Input[4].SourceCount == 0)
                    {
                        var par = Params.Input[4];

                        GH_NumberSlider Number = new GH_NumberSlider();
                        Number.CreateAttributes();
                        Number.Name = par.Name;
                        Number.NickName = par.Name;
                        Number.Slider.Minimum = 0;
                        Number.Slider.Maximum = 1;
                        Number.Slider.DecimalPlaces = 2;

                        var ghparam = par as GH_PersistentParam<GH_Number>;
                        Number.SetSliderValue((decimal)ghparam.PersistentData.Branches[0][0].Value);

                        Number.Attributes.Pivot = new PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(Number, false);
                        par.AddSource(Number);
                    }

                    ///////////////////////////////////

                    if (Params.Input[5].SourceCount == 0)
                    {
                        var par = Params.Input[5];

                        GH_NumberSlider Number = new GH_NumberSlider();
                        Number.CreateAttributes();
                        Number.Name = par.Name;
                        Number.NickName = par.Name;
                        Number.Slider.Minimum = 0;
                        Number.Slider.Maximum = 1;
                        Number.Slider.DecimalPlaces = 2;

                        var ghparam = par as GH_PersistentParam<GH_Number>;
                        // The blend factor input's stored default is 0.1, so this slider starts at
                        // 0.1.
                        Number.SetSliderValue((decimal)ghparam.PersistentData.Branches[0][0].Value);

                        Number.Attributes.Pivot = new PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(Number, false);
                        par.AddSource(Number);
                    }

                    ///////////////////////////////////

                    if (Params.Input[6].SourceCount == 0)
                    {
                        var par = Params.Input[6];

                        GH_NumberSlider Number = new GH_NumberSlider();
                        Number.CreateAttributes();
                        Number.Name = par.Name;
                        Number.NickName = par.Name;
                        Number.Slider.Minimum = 0;
                        Number.Slider.Maximum = 1;
                        Number.Slider.DecimalPlaces = 2;

                        var ghparam = par as GH_PersistentParam<GH_Number>;
                        // The blend position input's stored default is 0.5, so this slider starts
                        // at 0.5.
                        Number.SetSliderValue((decimal)ghparam.PersistentData.Branches[0][0].Value);

                        Number.Attributes.Pivot = new PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(Number, false);
                        par.AddSource(Number);
                    }

                    ///////////////////////////////////

                    if (Params.Input[7].SourceCount == 0)
                    {
                        var par = Params.Input[7];

                        GH_NumberSlider Number = new GH_NumberSlider();
                        Number.CreateAttributes();
                        Number.Name = par.Name;
                        Number.NickName = par.Name;
                        Number.Slider.Minimum = 0;
                        Number.Slider.Maximum = 1;
                        Number.Slider.DecimalPlaces = 2;

                        var ghparam = par as GH_PersistentParam<GH_Number>;
                        Number.SetSliderValue((decimal)ghparam.PersistentData.Branches[0][0].Value);

                        Number.Attributes.Pivot = new PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(Number, false);
                        par.AddSource(Number);
                    }

                    ///////////////////////////////////

                    if (Params.Input[8].SourceCount == 0)
                    {
                        var par = Params.Input[8];

                        GH_BooleanToggle Toggle = new GH_BooleanToggle();
                        Toggle.CreateAttributes();
                        Toggle.NickName = par.Name;
                        Toggle.Name = par.Name;

                        var ghparam = par as GH_PersistentParam<GH_Boolean>;
                        // Copies the stored run flag, false by default, so adding the toggle does
                        // not start a computation on its own.
                        Toggle.Value = ghparam.PersistentData.Branches[0][0].Value;

                        Toggle.Attributes.Pivot = new PointF(par.Attributes.Pivot.X - 130, par.Attributes.Pivot.Y - 11);

                        doc.AddObject(Toggle, false);

                        par.AddSource(Toggle);
                    }

                    ///////////////////////////////////

                    ExpireSolution(true);
                }
            };

            menu.Items.Add(Menu_AutoFillInputs);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads these inputs by their positions 0–8, so the order of these calls
            // is part of the contract with that method and with the context menu.
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddColourParameter("颜色", "C", "Edge colour", GH_ParamAccess.item, Color.Black);
            // The four width inputs occupy indices 2–5 in the order E, S, W, N, and are forwarded
            // to BitmapEdgeGradient in that same order.
            pManager.AddNumberParameter("东", "E", "Bottom edge width", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("南", "S", "Top edge width", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("西", "W", "Right edge width", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("北", "N", "Left edge width", GH_ParamAccess.item, 0.0);
            // Blend factor and blend position default to 0.1 and 0.5, and both are clamped to 0–1
            // before use.
            pManager.AddNumberParameter("混系", "BF", "Blend factor", GH_ParamAccess.item, 0.1);
            pManager.AddNumberParameter("混位", "BP", "Blend position", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Outputs the resulting bitmap wrapper and echoes the input colour for reuse downstream.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddColourParameter("颜色", "C", "Edge colour", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These initial values are only placeholders: each one is overwritten by a successful
            // GetData, and a failed read returns before the call. A local default such as 0.0 for
            // the blend factor therefore never reaches BitmapEdgeGradient.
            DM_Bitmap bmp = null;
            Color par_colour = Color.Black;
            double par_thick_1 = 0.0;
            double par_thick_2 = 0.0;
            double par_thick_3 = 0.0;
            double par_thick_4 = 0.0;
            double par_blendF = 0.0;
            double par_blendP = 0.5;

            bool goBtn = false;

            // A failed read returns before any SetData call, leaving both outputs empty for this
            // solution.
            if (!DA.GetData(0, ref bmp)) return;
            if (!DA.GetData(1, ref par_colour)) return;
            if (!DA.GetData(2, ref par_thick_1)) return;
            // Each width is clamped rather than rejected; for example, 1.4 becomes 1.0 and -0.2
            // becomes 0.0.
            par_thick_1 = Math.Max(0.0, Math.Min(1.0, par_thick_1));
            if (!DA.GetData(3, ref par_thick_2)) return;
            par_thick_2 = Math.Max(0.0, Math.Min(1.0, par_thick_2));
            if (!DA.GetData(4, ref par_thick_3)) return;
            par_thick_3 = Math.Max(0.0, Math.Min(1.0, par_thick_3));
            if (!DA.GetData(5, ref par_thick_4)) return;
            par_thick_4 = Math.Max(0.0, Math.Min(1.0, par_thick_4));
            if (!DA.GetData(6, ref par_blendF)) return;
            // With the default inputs, the factor 0.1 and the position 0.5 are already in range
            // and pass through unchanged.
            par_blendF = Math.Max(0.0, Math.Min(1.0, par_blendF));
            if (!DA.GetData(7, ref par_blendP)) return;
            par_blendP = Math.Max(0.0, Math.Min(1.0, par_blendP));
            if (!DA.GetData(8, ref goBtn)) return;


            // When run is false, the wrapper read from input 0 is passed out as it arrived.
            if (goBtn)
            {
                var B = bmp.Bmp;

                // Arguments follow input order: widths E, S, W, N from indices 2–5, then blend
                // factor and blend position. With every width 0, each edge gets a width of 0.
                var b = new DM_Bitmap().BitmapEdgeGradient(B, par_colour, par_thick_1, par_thick_2,
                    par_thick_3, par_thick_4, par_blendF, par_blendP);

                // Wraps the returned bitmap in a new DM_Bitmap so the output carries the processed
                // image instead of the input wrapper.
                bmp = new DM_Bitmap(b);
            }

            DA.SetData(0, bmp);
            // The colour is output as read, whether or not the computation ran.
            DA.SetData(1, par_colour);


        }

        protected override System.Drawing.Bitmap Icon => Resources.BmpEdgeGradientIcon;
        /// <summary>
        /// The GUID identifies this component type in saved Grasshopper documents, so changing it
        /// would stop existing files from resolving it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("936BA1DB-F09B-4985-A117-B798F92447DE");
    }
}
