/*
 * Grasshopper component that runs DM_Bitmap.BitmapEdgeGradient on one side of an input bitmap,
 * chosen by an orientation index. It clamps every numeric input first. It puts the distance into
 * the argument slot for the chosen side and 0.0 into the other three. Nothing is computed unless
 * the run toggle is true; otherwise the input bitmap passes straight through. A context-menu item
 * creates a colour swatch, three sliders and a toggle for whichever of inputs 2 to 6 are
 * unconnected, seeds them from the inputs' stored values, wires them in and re-solves the
 * component.
 */
using System;
using System.Linq;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.DocObjects;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Input indices 0–6 come from RegisterInputParams and are used by number in both the menu
    /// handler and SolveInstance, so reordering inputs means updating both.
    /// </summary>
    public class BmpEdgeGradientSingleGhc : GH_Component
    {
        public BmpEdgeGradientSingleGhc()
          : base("位图边框渐变单边", "BmpEdgeGdtS",
            "Add gradient effect from one edges",
            "RENRITIA", "位图")
        { }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem toggleItem = new System.Windows.Forms.ToolStripMenuItem();
            toggleItem.Text = "自动展开电池";
            toggleItem.Click += (object o, EventArgs e) =>
            {
                // OnPingDocument returns null when the component is not on a canvas, and the click
                // then does nothing.
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Only unwired inputs get a generated source, so existing connections are
                    // never replaced; input 1 (orientation) never gets one.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        var colour = new GH_ColourSwatch();
                        colour.CreateAttributes();
                        // Pivots are offsets from the input's own position, placing each new
                        // object to its left: 100 units for the swatch, 200 for sliders, 130 for
                        // the toggle.
                        colour.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100, param.Attributes.Pivot.Y - 10);
                        colour.Name = "C";
                        colour.NickName = "C";
                        colour.SwatchColour = Color.Black;
                        doc.AddObject(colour, false, int.MaxValue);
                        // Once wired, the new object's value is read instead of the parameter's
                        // own persistent data.
                        param.AddSource(colour);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        var number = new GH_NumberSlider();
                        number.CreateAttributes();
                        number.Name = param.Name;
                        number.NickName = param.Name;
                        // The 0 to 1 range with two decimals matches the clamp SolveInstance
                        // applies to distance, blend factor and blend position, so the slider
                        // offers no value that would be cut.
                        number.Slider.Minimum = 0;
                        number.Slider.Maximum = 1;
                        number.Slider.DecimalPlaces = 2;
                        // The seed is the first item of the first branch of the input's persistent
                        // data. That is the default from RegisterInputParams (0.0 here, then 0.1
                        // and 0.5 for the next two) unless the user has changed it.
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        number.SetSliderValue((decimal)(p.PersistentData.Branches[0][0]).Value);
                        number.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(number, false, int.MaxValue);
                        param.AddSource(number);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        var number = new GH_NumberSlider();
                        number.CreateAttributes();
                        number.Name = param.Name;
                        number.NickName = param.Name;
                        number.Slider.Minimum = 0;
                        number.Slider.Maximum = 1;
                        number.Slider.DecimalPlaces = 2;
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        number.SetSliderValue((decimal)(p.PersistentData.Branches[0][0]).Value);
                        number.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(number, false, int.MaxValue);
                        param.AddSource(number);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[5];
                        var number = new GH_NumberSlider();
                        number.CreateAttributes();
                        number.Name = param.Name;
                        number.NickName = param.Name;
                        number.Slider.Minimum = 0;
                        number.Slider.Maximum = 1;
                        number.Slider.DecimalPlaces = 2;
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        number.SetSliderValue((decimal)(p.PersistentData.Branches[0][0]).Value);
                        number.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(number, false, int.MaxValue);
                        param.AddSource(number);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[6];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var p = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        // The toggle starts from the run input's stored value, false by default,
                        // so creating it does not start a computation.
                        toggle.Value = (bool)(p.PersistentData.Branches[0][0]).Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle);
                    }
                    // Expiring with recompute set to true re-solves the component so it reads from
                    // the newly wired sources.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(toggleItem);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("方位", "E", "0 - East, 1 - South, 2 - West, 3 - North", GH_ParamAccess.item, 0);
            pManager.AddColourParameter("颜色", "C", "Edge colour", GH_ParamAccess.item, Color.Black);
            pManager.AddNumberParameter("距离", "D", "Gradient distance in %", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("混系", "BF", "Blend factor", GH_ParamAccess.item, 0.1);
            pManager.AddNumberParameter("混位", "BP", "Blend position", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
            // Named values on the integer parameter let the four sides be picked from its context
            // menu.
            Param_Integer param = (Param_Integer)pManager[1];
            param.AddNamedValue("0 - 东", 0);
            param.AddNamedValue("1 - 南", 1);
            param.AddNamedValue("2 - 西", 2);
            param.AddNamedValue("3 - 北", 3);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("方位", "E", "0 - East, 1 - South, 2 - West, 3 - North", GH_ParamAccess.item);
            pManager.AddColourParameter("颜色", "C", "Edge colour", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bitmap = null;
            int orientation = 0;
            Color color = Color.Black;
            double amount = 0.0;
            double blend = 0.0;
            double pos = 0.5;
            bool run = false;
            // Any input that fails to resolve ends the solution early with no outputs set.
            if (!DA.GetData(0, ref bitmap)) { return; }
            if (!DA.GetData(1, ref orientation)) { return; }
            // Out-of-range orientations snap to the nearest end: 5 becomes 3 (North), -1 becomes 0
            // (East).
            orientation = Math.Max(0, Math.Min(3, orientation));
            if (!DA.GetData(2, ref color)) { return; }
            if (!DA.GetData(3, ref amount)) { return; }
            // Distance is clamped to 0–1, so 1.4 becomes 1.0 and -0.2 becomes 0.0; blend factor
            // and position below get the same clamp.
            amount = Math.Max(0.0, Math.Min(1.0, amount));
            if (!DA.GetData(4, ref blend)) { return; }
            blend = Math.Max(0.0, Math.Min(1.0, blend));
            if (!DA.GetData(5, ref pos)) { return; }
            pos = Math.Max(0.0, Math.Min(1.0, pos));
            if (!DA.GetData(6, ref run)) { return; }
            // When run is false, bitmap still holds the input object and is output as is, and
            // Message keeps whatever side it last showed.
            if (run == true)
            {

                Bitmap bmp = bitmap.Bmp;
                // After clamping, exactly one branch matches. The four numbers after the colour
                // are one per side in east, south, west, north order. For example, orientation 1
                // with amount 0.3 passes 0.0, 0.3, 0.0, 0.0.
                if (orientation == 0)
                {
                    this.Message = "East";
                    // A fresh DM_Bitmap is created only to call BitmapEdgeGradient, and the
                    // returned Bitmap is wrapped in another new DM_Bitmap for output.
                    Bitmap edge = new DM_Bitmap().BitmapEdgeGradient(bmp, color, amount, 0.0, 0.0, 0.0, blend, pos);
                    bitmap = new DM_Bitmap(edge);
                }
                if (orientation == 1)
                {
                    this.Message = "South";
                    Bitmap edge = new DM_Bitmap().BitmapEdgeGradient(bmp, color, 0.0, amount, 0.0, 0.0, blend, pos);
                    bitmap = new DM_Bitmap(edge);
                }
                if (orientation == 2)
                {
                    this.Message = "West";
                    Bitmap edge = new DM_Bitmap().BitmapEdgeGradient(bmp, color, 0.0, 0.0, amount, 0.0, blend, pos);
                    bitmap = new DM_Bitmap(edge);
                }
                if (orientation == 3)
                {
                    this.Message = "North";
                    Bitmap edge = new DM_Bitmap().BitmapEdgeGradient(bmp, color, 0.0, 0.0, 0.0, amount, blend, pos);
                    bitmap = new DM_Bitmap(edge);
                }

            }

            // Outputs echo the clamped orientation and the colour so downstream components can
            // reuse the same settings.
            DA.SetData(0, bitmap);
            DA.SetData(1, orientation);
            DA.SetData(2, color);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return RENRITIA.Properties.Resources.BmpEdgeGradientSingleIcon;
            }
        }
        /// <summary>
        /// The GUID identifies this component in saved definitions and must stay constant.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("CDB3FCF7-31D2-4908-8880-7D487D69AB54"); }
        }
    }


}
