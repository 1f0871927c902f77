/*
 * Provides a Grasshopper component that changes the edges of a bitmap using a given colour and
 * passes the pixel work to DM_Bitmap.BitmapEdgeExtend. SolveInstance reads a bitmap, an edge
 * colour, four edge amounts and a run flag, and clamps each amount to the range -1 to 1. When the
 * flag is true it replaces the bitmap with the result; otherwise the input bitmap passes through
 * as it was. The colour is echoed to the second output. A context-menu item wires a colour swatch,
 * sliders and a toggle into whichever of those inputs have no source.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;


namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Component for extending the edges of a bitmap.
    /// </summary>
    public class BmpEdgeExtendGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpEdgeExtendGhc class.
        /// </summary>
        public BmpEdgeExtendGhc()
          : base("位图边框扩展", "BmpEdgeExd",
                "Extent out/inward from edges of a bitmap",
                "DM", "位图")
        { }
        /// <summary>
        /// Places the component in the fourth section of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Adds a menu item that wires a control into each of inputs 1 to 6 that has no source: a
        /// colour swatch for the colour, a slider for each of the four edge amounts and a boolean
        /// toggle for the run flag. After wiring, it recomputes the component.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            //添加展开分支菜单
            ToolStripMenuItem item1 = new ToolStripMenuItem();
            item1.Text = "自动展开电池";
            item1.Click += delegate (Object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Each block runs only when its input has no source, so clicking the item
                    // again leaves wired inputs alone and adds no duplicates.
                    if (Params.Input[1].SourceCount == 0)//当电池没有引线时
                    {
                        IGH_Param oldInput = Params.Input[1];
                        GH_ColourSwatch newInput = new GH_ColourSwatch();
                        newInput.CreateAttributes();
                        newInput.Attributes.Pivot = new System.Drawing.PointF(oldInput.Attributes.Pivot.X - 100, oldInput.Attributes.Pivot.Y - 10);
                        newInput.Name = "C";
                        newInput.NickName = "C";
                        // The swatch always starts black, the same as the registered default, and
                        // is named "C" directly rather than taking the input's name.
                        newInput.SwatchColour = System.Drawing.Color.Black;
                        // Appends the object to the end of the document's object list without an
                        // immediate update; one recompute follows after all controls are wired.
                        doc.AddObject(newInput, false, int.MaxValue);
                        oldInput.AddSource(newInput);
                    }
                    if (Params.Input[2].SourceCount == 0)//当电池没有引线时
                    {
                        IGH_Param oldInput = Params.Input[2];
                        GH_NumberSlider newInput = new GH_NumberSlider();
                        newInput.CreateAttributes();
                        newInput.Name = oldInput.Name;
                        newInput.NickName = oldInput.Name;
                        // A range of -1 to 1 with two decimals matches the clamp in SolveInstance,
                        // so any slider position reaches BitmapEdgeExtend unchanged.
                        newInput.Slider.Minimum = -1;
                        newInput.Slider.Maximum = 1;
                        newInput.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> oldDbInput = oldInput as GH_PersistentParam<GH_Number>;
                        // Starts the slider at branch 0, item 0 of the input's persistent data,
                        // which the registered default of 0 fills; SetSliderValue takes a decimal,
                        // hence the cast.
                        newInput.SetSliderValue((decimal)oldDbInput.PersistentData.Branches[0][0].Value);
                        List<Grasshopper.GUI.Base.SliderSnapRange> rangeList = new List<Grasshopper.GUI.Base.SliderSnapRange>();
                        // A single snap range at 0 lets the slider snap to zero.
                        rangeList.Add(new Grasshopper.GUI.Base.SliderSnapRange(0));
                        newInput.Slider.SetSnapRanges(rangeList);
                        // Offsets the slider 200 to the left of and 10 above this input's pivot;
                        // each edge input uses its own pivot, so the sliders line up beside their
                        // own grips.
                        newInput.Attributes.Pivot = new System.Drawing.PointF(oldInput.Attributes.Pivot.X - 200, oldInput.Attributes.Pivot.Y - 10);
                        doc.AddObject(newInput, false, int.MaxValue);
                        oldInput.AddSource(newInput);
                    }
                    // Same slider setup as input 2, applied to input 3.
                    if (Params.Input[3].SourceCount == 0)//当电池没有引线时
                    {
                        IGH_Param oldInput = Params.Input[3];
                        GH_NumberSlider newInput = new GH_NumberSlider();
                        newInput.CreateAttributes();
                        newInput.Name = oldInput.Name;
                        newInput.NickName = oldInput.Name;
                        newInput.Slider.Minimum = -1;
                        newInput.Slider.Maximum = 1;
                        newInput.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> oldDbInput = oldInput as GH_PersistentParam<GH_Number>;
                        newInput.SetSliderValue((decimal)oldDbInput.PersistentData.Branches[0][0].Value);
                        List<Grasshopper.GUI.Base.SliderSnapRange> rangeList = new List<Grasshopper.GUI.Base.SliderSnapRange>();
                        rangeList.Add(new Grasshopper.GUI.Base.SliderSnapRange(0));
                        newInput.Slider.SetSnapRanges(rangeList);
                        newInput.Attributes.Pivot = new System.Drawing.PointF(oldInput.Attributes.Pivot.X - 200, oldInput.Attributes.Pivot.Y - 10);
                        doc.AddObject(newInput, false, int.MaxValue);
                        oldInput.AddSource(newInput);
                    }
                    // Same slider setup as input 2, applied to input 4.
                    if (Params.Input[4].SourceCount == 0)//当电池没有引线时
                    {
                        IGH_Param oldInput = Params.Input[4];
                        GH_NumberSlider newInput = new GH_NumberSlider();
                        newInput.CreateAttributes();
                        newInput.Name = oldInput.Name;
                        newInput.NickName = oldInput.Name;
                        newInput.Slider.Minimum = -1;
                        newInput.Slider.Maximum = 1;
                        newInput.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> oldDbInput = oldInput as GH_PersistentParam<GH_Number>;
                        newInput.SetSliderValue((decimal)oldDbInput.PersistentData.Branches[0][0].Value);
                        List<Grasshopper.GUI.Base.SliderSnapRange> rangeList = new List<Grasshopper.GUI.Base.SliderSnapRange>();
                        rangeList.Add(new Grasshopper.GUI.Base.SliderSnapRange(0));
                        newInput.Slider.SetSnapRanges(rangeList);
                        newInput.Attributes.Pivot = new System.Drawing.PointF(oldInput.Attributes.Pivot.X - 200, oldInput.Attributes.Pivot.Y - 10);
                        doc.AddObject(newInput, false, int.MaxValue);
                        oldInput.AddSource(newInput);
                    }
                    // Same slider setup as input 2, applied to input 5.
                    if (Params.Input[5].SourceCount == 0)//当电池没有引线时
                    {
                        IGH_Param oldInput = Params.Input[5];
                        GH_NumberSlider newInput = new GH_NumberSlider();
                        newInput.CreateAttributes();
                        newInput.Name = oldInput.Name;
                        newInput.NickName = oldInput.Name;
                        newInput.Slider.Minimum = -1;
                        newInput.Slider.Maximum = 1;
                        newInput.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> oldDbInput = oldInput as GH_PersistentParam<GH_Number>;
                        newInput.SetSliderValue((decimal)oldDbInput.PersistentData.Branches[0][0].Value);
                        List<Grasshopper.GUI.Base.SliderSnapRange> rangeList = new List<Grasshopper.GUI.Base.SliderSnapRange>();
                        rangeList.Add(new Grasshopper.GUI.Base.SliderSnapRange(0));
                        newInput.Slider.SetSnapRanges(rangeList);
                        newInput.Attributes.Pivot = new System.Drawing.PointF(oldInput.Attributes.Pivot.X - 200, oldInput.Attributes.Pivot.Y - 10);
                        doc.AddObject(newInput, false, int.MaxValue);
                        oldInput.AddSource(newInput);
                    }
                    // The run flag gets a boolean toggle rather than a slider.
                    if (Params.Input[6].SourceCount == 0)//当电池没有引线时
                    {
                        IGH_Param oldInput = Params.Input[6];
                        GH_BooleanToggle newInput = new GH_BooleanToggle();
                        newInput.CreateAttributes();
                        newInput.Name = oldInput.Name;
                        newInput.NickName = oldInput.Name;
                        GH_PersistentParam<GH_Boolean> oldInBool = oldInput as GH_PersistentParam<GH_Boolean>;
                        // Copies the stored run flag, false by default, so wiring the toggle does
                        // not start a run on its own.
                        newInput.Value = oldInBool.PersistentData.Branches[0][0].Value;
                        newInput.Attributes.Pivot = new System.Drawing.PointF(oldInput.Attributes.Pivot.X - 130, oldInput.Attributes.Pivot.Y - 11);
                        doc.AddObject(newInput, false, int.MaxValue);
                        oldInput.AddSource(newInput);
                    }
                    // Expires this component and requests a new solution so the newly wired
                    // controls are read.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item1);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // Black is the default edge colour, the same colour the menu swatch starts with.
            pManager.AddColourParameter("颜色", "C", "Edge colour", GH_ParamAccess.item, System.Drawing.Color.Black);
            // SolveInstance reads this input as edgeL and the next three, in order, as edgeTop,
            // edgeR and edgeBottom.
            pManager.AddNumberParameter("东", "E", "Bottom edge width", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("南", "S", "Top edge width", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("西", "W", "Right edge width", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("北", "N", "Left edge width", GH_ParamAccess.item, 0);
            // Defaults to false, so the bitmap passes through as it was until the flag is set.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // Echoes the edge colour input.
            pManager.AddColourParameter("颜色", "C", "Edge colour", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Load
            DM_Bitmap DM_bmp = null;
            // Without a bitmap the component returns early and sets no outputs.
            if (!DA.GetData(0, ref DM_bmp)) return;
            System.Drawing.Color color = System.Drawing.Color.Black;
            if (!DA.GetData(1, ref color)) return;
            double edgeL = 0;
            if (!DA.GetData(2, ref edgeL)) return;
            // Clamps to the range -1 to 1; for example, 1.5 becomes Math.Min(1, 1.5) = 1, -3
            // becomes Math.Max(-1, -3) = -1, and 0.25 is kept.
            edgeL = Math.Max(-1, Math.Min(1, edgeL));
            double edgeTop = 0;
            if (!DA.GetData(3, ref edgeTop)) return;
            edgeTop = Math.Max(-1, Math.Min(1, edgeTop));
            double edgeR = 0;
            if (!DA.GetData(4, ref edgeR)) return;
            edgeR = Math.Max(-1, Math.Min(1, edgeR));
            double edgeBottom = 0;
            if (!DA.GetData(5, ref edgeBottom)) return;
            edgeBottom = Math.Max(-1, Math.Min(1, edgeBottom));
            bool toRun = false;
            if (!DA.GetData(6, ref toRun)) return;

            //Excute
            if (toRun)
            {
                // Passes the wrapped System.Drawing.Bitmap and the four clamped amounts in left,
                // top, right, bottom order, then wraps the result in a new DM_Bitmap.
                System.Drawing.Bitmap input_bmp = DM_bmp.Bmp;
                System.Drawing.Bitmap output_bmp = new DM_Bitmap().BitmapEdgeExtend(input_bmp, color, edgeL, edgeTop, edgeR, edgeBottom);
                DM_bmp = new DM_Bitmap(output_bmp);
            }

            //OutPut
            DA.SetData(0, DM_bmp);
            // Outputs the colour as read, whether or not the run flag was set.
            DA.SetData(1, color);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.BmpEdgeExtendIcon;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("45C22BD1-39A4-411C-9E6A-557C7F430633");
    }
}
