/*
 * Grasshopper component that outputs a Rhino display material, built either from scratch or as a
 * modified copy of an incoming material, from four optional colours and four numbers. A
 * context-menu item can fill the canvas with a colour swatch for each unconnected colour input and
 * a number slider for each unconnected number input. It wires each new object to its input and
 * then recomputes. At solve time all four numbers must resolve or nothing is output. Colours that
 * are not supplied leave the matching property of the starting material as it was, while the four
 * numbers are always written.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grasshopper component that builds a display material, or edits a copy of an
    /// incoming one, from four colours and four numbers.
    /// </summary>
    public class DisplayMaterialCreateGhc : GH_Component
    {
        #region Stuff
        /// <summary>
        /// Registers the component under the "DM" tab in the "显示" panel; the second and third
        /// arguments are its nickname and tooltip description.
        /// </summary>
        public DisplayMaterialCreateGhc()
            : base("显示材质创建", "DisMatCreate",
                "Create or modify a Display material (DocObjects.Material)",
                "DM", "显示")
        { }
        /// <summary>
        /// Places the component in the second group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        #endregion

        #region IO
        /// <summary>
        /// Adds one menu entry whose click handler creates source objects for inputs 1 to 8; an
        /// input that already has any source is skipped, so clicking again once everything is wired
        /// adds nothing.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                // The handler runs later, on click, so the owning document is looked up then; with
                // no document nothing is added and no recompute is requested.
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    //漫反射
                    if (Params.Input[1].SourceCount == 0)
                    {
                        // Inputs 1 to 4 each get an identical grey swatch from a repeated block,
                        // so a change to placement or starting colour has to be made in all four
                        // copies.
                        IGH_Param ghParam = Params.Input[1];
                        GH_ColourSwatch swatch = new GH_ColourSwatch() { };
                        swatch.CreateAttributes();
                        // Placement depends on the attributes created on the previous line; the
                        // swatch sits 120 units left of and 10 units above the input's pivot, e.g.
                        // an input pivot at (500, 300) puts the swatch at (380, 290).
                        swatch.Attributes.Pivot = new PointF(ghParam.Attributes.Pivot.X - 120f, ghParam.Attributes.Pivot.Y - 10f);
                        swatch.Name = ghParam.Name;
                        swatch.NickName = ghParam.Name;
                        swatch.SwatchColour = Color.FromArgb(200, 200, 200);
                        // The false argument asks the document not to update on this add; the
                        // single ExpireSolution call at the end of the handler recomputes once for
                        // everything added.
                        doc.AddObject(swatch, false, int.MaxValue);
                        // Once the swatch is its source, input 1 reads the swatch colour instead
                        // of staying Color.Empty in SolveInstance.
                        ghParam.AddSource(swatch);
                    }
                    //反射
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param ghParam = Params.Input[2];
                        GH_ColourSwatch swatch = new GH_ColourSwatch() { };
                        swatch.CreateAttributes();
                        swatch.Attributes.Pivot = new PointF(ghParam.Attributes.Pivot.X - 120f, ghParam.Attributes.Pivot.Y - 10f);
                        swatch.Name = ghParam.Name;
                        swatch.NickName = ghParam.Name;
                        swatch.SwatchColour = Color.FromArgb(200, 200, 200);
                        doc.AddObject(swatch, false, int.MaxValue);
                        ghParam.AddSource(swatch);
                    }
                    //环境
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param ghParam = Params.Input[3];
                        GH_ColourSwatch swatch = new GH_ColourSwatch() { };
                        swatch.CreateAttributes();
                        swatch.Attributes.Pivot = new PointF(ghParam.Attributes.Pivot.X - 120f, ghParam.Attributes.Pivot.Y - 10f);
                        swatch.Name = ghParam.Name;
                        swatch.NickName = ghParam.Name;
                        swatch.SwatchColour = Color.FromArgb(200, 200, 200);
                        doc.AddObject(swatch, false, int.MaxValue);
                        ghParam.AddSource(swatch);
                    }
                    //发光
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param ghParam = Params.Input[4];
                        GH_ColourSwatch swatch = new GH_ColourSwatch() { };
                        swatch.CreateAttributes();
                        swatch.Attributes.Pivot = new PointF(ghParam.Attributes.Pivot.X - 120f, ghParam.Attributes.Pivot.Y - 10f);
                        swatch.Name = ghParam.Name;
                        swatch.NickName = ghParam.Name;
                        swatch.SwatchColour = Color.FromArgb(200, 200, 200);
                        doc.AddObject(swatch, false, int.MaxValue);
                        ghParam.AddSource(swatch);
                    }
                    //反射
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param ghParam = Params.Input[5];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = ghParam.Name;
                        slider.NickName = ghParam.Name;
                        // The reflectivity, glossiness and transparency sliders run from 0 to 1
                        // with two decimals, while the shine slider for input 8 runs from 0 to 200
                        // in whole numbers.
                        slider.Slider.Minimum = new decimal(0);
                        slider.Slider.Maximum = new decimal(1);
                        slider.Slider.DecimalPlaces = 2;
                        // The slider starts at the input's own stored value: the first item of the
                        // first branch of its persistent data. That is the default registered in
                        // RegisterInputParams unless it was changed, e.g. 0.24 for input 5. This
                        // relies on each number input being a persistent number parameter that
                        // holds at least one value.
                        GH_PersistentParam<GH_Number> ghValue = ghParam as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)ghValue.PersistentData.Branches[0][0].Value);
                        // Sliders are placed 200 units left of and 10 units above the input's
                        // pivot.
                        slider.Attributes.Pivot = new PointF(ghParam.Attributes.Pivot.X - 200f, ghParam.Attributes.Pivot.Y - 10f);
                        doc.AddObject(slider, false, int.MaxValue);
                        ghParam.AddSource(slider);
                    }
                    //光洁
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param ghParam = Params.Input[6];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = ghParam.Name;
                        slider.NickName = ghParam.Name;
                        slider.Slider.Minimum = new decimal(0);
                        slider.Slider.Maximum = new decimal(1);
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ghValue = ghParam as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)ghValue.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(ghParam.Attributes.Pivot.X - 200f, ghParam.Attributes.Pivot.Y - 10f);
                        doc.AddObject(slider, false, int.MaxValue);
                        ghParam.AddSource(slider);
                    }
                    //透明
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param ghParam = Params.Input[7];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = ghParam.Name;
                        slider.NickName = ghParam.Name;
                        slider.Slider.Minimum = new decimal(0);
                        slider.Slider.Maximum = new decimal(1);
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ghValue = ghParam as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)ghValue.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(ghParam.Attributes.Pivot.X - 200f, ghParam.Attributes.Pivot.Y - 10f);
                        doc.AddObject(slider, false, int.MaxValue);
                        ghParam.AddSource(slider);
                    }
                    //高光
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param ghParam = Params.Input[8];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = ghParam.Name;
                        slider.NickName = ghParam.Name;
                        slider.Slider.Minimum = new decimal(0);
                        slider.Slider.Maximum = new decimal(200);
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Number> ghValue = ghParam as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)ghValue.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(ghParam.Attributes.Pivot.X - 200f, ghParam.Attributes.Pivot.Y - 10f);
                        doc.AddObject(slider, false, int.MaxValue);
                        ghParam.AddSource(slider);
                    }
                    // A single recompute after all the wiring, so the new sources feed the
                    // component straight away.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        /// <summary>
        /// Input order is fixed: the menu handler and SolveInstance address inputs by index 0 to 8,
        /// so inserting or reordering a parameter shifts every one of those references.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("材质*", "M*", "DocObjects.Material (Optional)", GH_ParamAccess.item);
            pManager.AddColourParameter("漫反", "DC", "Diffuse colour", GH_ParamAccess.item);
            pManager.AddColourParameter("反射", "RC", "Reflection colour", GH_ParamAccess.item);
            pManager.AddColourParameter("环境", "AC", "Ambient colour", GH_ParamAccess.item);
            pManager.AddColourParameter("发光", "EC", "Emission colour", GH_ParamAccess.item);
            pManager.AddNumberParameter("反射", "R", "Reflectivity", GH_ParamAccess.item, 0.24d);
            pManager.AddNumberParameter("光洁", "G", "Reflection Glossiness", GH_ParamAccess.item, 0.58d);
            pManager.AddNumberParameter("透明", "T", "Transparency, 1 = Full transparent", GH_ParamAccess.item, 0.0d);
            // The shine default of 200 is also the top of the slider range set by the menu
            // handler.
            pManager.AddNumberParameter("高光", "S", "Shine", GH_ParamAccess.item, 200);

            // Inputs 0 to 4 may stay unconnected. Inputs 5 to 8 are not marked optional, but their
            // defaults still supply a value.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Single output carrying the resulting Material as a generic item.
            pManager.AddGenericParameter("材质", "M", "DocObjects.Material", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Colours start as Color.Empty so an unconnected colour input can be detected later,
            // because a failed GetData leaves the initial value in place. The NaN starting numbers
            // are never used, since each number must be read before the solve continues.
            Material material = null;
            Color diffColor = Color.Empty, refColor = Color.Empty, ambientColor = Color.Empty, emColor = Color.Empty;
            double reflectivity = double.NaN, glossiness = double.NaN, transparency = double.NaN, shine = double.NaN;

            // Failures on the material and colour reads are ignored; a missing value just keeps
            // its initial null or Color.Empty.
            DA.GetData(0, ref material);
            DA.GetData(1, ref diffColor);
            DA.GetData(2, ref refColor);
            DA.GetData(3, ref ambientColor);
            DA.GetData(4, ref emColor);
            // Any number input that yields no value ends the solve here, with no output set.
            if (!DA.GetData(5, ref reflectivity)) return;
            if (!DA.GetData(6, ref glossiness)) return;
            if (!DA.GetData(7, ref transparency)) return;
            if (!DA.GetData(8, ref shine)) return;

            // With no incoming material a fresh one is made; otherwise a copy of the incoming
            // object is modified.
            if (material == null)
                material = new Material();
            else
            {
                // Writing into a new Material filled by CopyFrom leaves the object held by the
                // upstream component untouched.
                Material copy = new Material();
                copy.CopyFrom(material);
                material = copy;
            }

            // Example: an incoming material with a red diffuse colour and nothing on DC stays red.
            // Its reflectivity is still replaced by R, default 0.24, because the four numbers
            // below are applied without any check.
            if (diffColor != Color.Empty) material.DiffuseColor = diffColor;
            if (refColor != Color.Empty) material.ReflectionColor = refColor;
            if (ambientColor != Color.Empty) material.AmbientColor = ambientColor;
            if (emColor != Color.Empty) material.EmissionColor = emColor;
            material.Reflectivity = reflectivity;
            material.ReflectionGlossiness = glossiness;
            material.Transparency = transparency;
            material.Shine = shine;
            // Called after every property write and before the material is output.
            material.CommitChanges();
            DA.SetData(0, material);
        }
        #endregion

        /// <summary>
        /// No icon image is supplied.
        /// </summary>
        protected override Bitmap Icon => null;
        /// <summary>
        /// Fixed identifier that Grasshopper uses to match saved instances of this component;
        /// changing it stops existing definitions from finding it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("EE93C417-BFBF-4B8E-9C5A-F787634A78A4");
    }
}
