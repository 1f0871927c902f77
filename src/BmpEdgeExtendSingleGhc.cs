/*
 * Grasshopper component that, when its run flag is true, replaces an input bitmap wrapper with the
 * result of BitmapEdgeExtend applied to a single edge. SolveInstance reads the five inputs by
 * index, in the order RegisterInputParams declares them. It clamps the edge index to 0–3 and the
 * distance to 0–1, then picks which of the four size arguments receives the distance. A
 * context-menu item wires a colour swatch, a slider and a toggle into whichever of inputs 2–4 have
 * no source, then re-solves. The edge index and colour are also passed to outputs for downstream
 * reuse.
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
public class BmpEdgeExtendSingleGhc : GH_Component
    {
        public BmpEdgeExtendSingleGhc() : base("位图边框扩展单边", "BmpEdgeExdS",
            "Extent out/inward from edges of a bitmap",
            "RENRITIA", "位图") { }

        /// <summary>
        /// Places the component in the fourth group of its tab's toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem Menu_AutoFillInputs = new ToolStripMenuItem();
            Menu_AutoFillInputs.Text = "自动展开电池";

            // Controls are added only for inputs left unconnected, so clicking again does not
            // duplicate ones already wired. The indices used here must match the order in
            // RegisterInputParams; reordering inputs would attach a control to the wrong
            // parameter. The handler ends by expiring the solution so the new sources are read at
            // once.
            Menu_AutoFillInputs.Click += delegate
            {
                GH_Document doc = OnPingDocument();

                if (doc != null)
                {
                    ///////////////////////////////////

                    if (Params.Input[2].SourceCount == 0)
                    {
                        var par = Params.Input[2];
                        GH_ColourSwatch Color = new GH_ColourSwatch();
                        Color.CreateAttributes();
                        // Offsets from the input grip's pivot place the new object to the left of
                        // the component, roughly level with the input it feeds.
                        Color.Attributes.Pivot = new PointF(par.Attributes.Pivot.X - 100, par.Attributes.Pivot.Y - 10);
                        Color.NickName = "C";
                        Color.Name = "C";
                        Color.SwatchColour = System.Drawing.Color.Black;
                        doc.AddObject(Color, false);
                        par.AddSource(Color);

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
                        // The 0–1 range with two decimals matches the clamp in SolveInstance, so
                        // slider values pass through unchanged.
                        Number.Slider.Maximum = 1;
                        Number.Slider.DecimalPlaces = 2;

                        var ghparam = par as GH_PersistentParam<GH_Number>;
                        // Seeds the slider from the first item of the first branch of the input's
                        // stored data, which is the registered default 0.0 unless edited, so
                        // wiring the slider keeps the current value.
                        Number.SetSliderValue((decimal)ghparam.PersistentData.Branches[0][0].Value);

                        Number.Attributes.Pivot = new PointF(par.Attributes.Pivot.X - 201, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(Number, false);
                        par.AddSource(Number);
                    }

                    ///////////////////////////////////

                    if (Params.Input[4].SourceCount == 0)
                    {
                        var par = Params.Input[4];

                        GH_BooleanToggle Toggle = new GH_BooleanToggle();
                        Toggle.CreateAttributes();
                        Toggle.NickName = par.Name;
                        Toggle.Name = par.Name;

                        var ghparam = par as GH_PersistentParam<GH_Boolean>;
                        // Copies the stored run flag, default false, so adding the toggle does not
                        // start a computation by itself.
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
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("方位", "E", "0 - East, 1 - South, 2 - West, 3 - North", GH_ParamAccess.item, 0);
            pManager.AddColourParameter("颜色", "C", "Edge colour", GH_ParamAccess.item, Color.Black);
            pManager.AddNumberParameter("距离", "D", "Gradient distance in %", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);

            // The cast relies on index 1 being the integer parameter added just above; named
            // values give it a pick list of the four edges.
            Param_Integer param = (Param_Integer)pManager[1];
            param.AddNamedValue("0 - 东", 0);
            param.AddNamedValue("1 - 南", 1);
            param.AddNamedValue("2 - 西", 2);
            param.AddNamedValue("3 - 北", 3);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("方位", "E", "0 - East, 1 - South, 2 - West, 3 - North", GH_ParamAccess.item);
            pManager.AddColourParameter("颜色", "C", "Edge colour", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmp = null;
            int par_direction = 0;
            Color par_colour = Color.Black;
            double par_size = 0.0;

            bool goBtn = false;

            // A failed read returns before any SetData call, leaving all outputs empty for this
            // solution.
            if (!DA.GetData(0, ref bmp)) return;
            if (!DA.GetData(1, ref par_direction)) return;
            // Out-of-range edges are clamped, not rejected: 5 becomes 3 (North) and -2 becomes 0
            // (East).
            par_direction = Math.Max(0, Math.Min(3, par_direction));
            if (!DA.GetData(2, ref par_colour)) return;
            if (!DA.GetData(3, ref par_size)) return;
            // For example, 1.7 becomes 1.0 and -0.3 becomes 0.0.
            par_size = Math.Max(0.0, Math.Min(1.0, par_size));
            if (!DA.GetData(4, ref goBtn)) return;


            // When run is false, the input wrapper is passed out unchanged and Message keeps
            // whatever text it last showed.
            if (goBtn)
            {
                var B = bmp.Bmp;

                if (par_direction == 0)
                {
                    Message = "East";
                    // The edge is chosen by the argument position after the colour; the other
                    // three sizes are 0. With D = 0.25 and E = 2, the West branch calls (B,
                    // colour, 0, 0, 0.25, 0).
                    var b = new DM_Bitmap().BitmapEdgeExtend(B, par_colour, par_size, 0, 0, 0);
                    bmp = new DM_Bitmap(b);
                }

                if (par_direction == 1)
                {
                    Message = "South";
                    var b = new DM_Bitmap().BitmapEdgeExtend(B, par_colour, 0, par_size, 0, 0);
                    bmp = new DM_Bitmap(b);
                }

                if (par_direction == 2)
                {
                    Message = "West";
                    var b = new DM_Bitmap().BitmapEdgeExtend(B, par_colour, 0, 0, par_size, 0);
                    bmp = new DM_Bitmap(b);
                }

                if (par_direction == 3)
                {
                    Message = "North";
                    var b = new DM_Bitmap().BitmapEdgeExtend(B, par_colour, 0, 0, 0, par_size);
                    bmp = new DM_Bitmap(b);
                }
            }

            DA.SetData(0, bmp);
            // Outputs the clamped index, so an input of 7 is passed on as 3.
            DA.SetData(1, par_direction);
            DA.SetData(2, par_colour);


        }

        protected override System.Drawing.Bitmap Icon => Resources.BmpEdgeExtendSingleIcon;
        /// <summary>
        /// The GUID identifies this component type in saved Grasshopper documents, so changing it
        /// would stop existing files from resolving it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("890A2BC0-8AD2-4F06-9D49-DD07C3ECC805");
    }
}
