/*
 * Builds a Rhino physically based render material inside a Grasshopper component from 26 inputs,
 * optionally textured from a bitmap, and outputs it both as render material objects and as XML for
 * a custom preview. SolveInstance reads the inputs in index order, fills a simulated PBR material,
 * rebuilds a render material from it and copies that as an untextured variant. Then, when a bitmap
 * and a texture switch are present, it filters the bitmap and attaches it to the base colour and
 * opacity slots. A context-menu item calls Set to place and wire a Custom Preview component, then
 * puts toggles, sliders, buttons and colour swatches on unwired inputs 1 to 25, seeded from the
 * registered defaults. RegisterInputParams, SolveInstance and the menu handler share the input
 * indices, so they must change together.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Data;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Components;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.Render;

using Accord.Imaging.Saliency;
using Accord.Imaging.Filters;

using RENRITIA.Properties;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Keeps at most one tracked preview component across menu clicks. All material state is
    /// rebuilt from scratch in each SolveInstance call, so nothing carries over between solutions.
    /// </summary>
    public class RenderMaterialPBRCreateGhc : GH_Component
    {
        /// <summary>
        /// Preview components created by Set. Set only adds when the list is empty, so the list
        /// holds zero or one entry, and index 0 is the preview that later clicks re-add and rewire.
        /// </summary>
        private List<GH_CustomPreviewComponent> custPreviews = new List<GH_CustomPreviewComponent>();
        /// <summary>
        /// Supplies seeds in the range 0 to 99 for the short-lived Random that Set uses to jitter a
        /// new preview's position.
        /// </summary>
        private Random random = new Random();

        /// <summary>
        /// Passes the display name, nickname and description, and files the component under the
        /// RENRITIA tab in the given subcategory.
        /// </summary>
        public RenderMaterialPBRCreateGhc()
          : base("渲染材质创建", "PBRMaterialCreate", "Create a PBR material (Physically Based Material)", "RENRITIA", "渲染")
        {
        }

        /// <summary>
        /// Shows the component in the primary, first section of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        /// <summary>
        /// Makes sure one Custom Preview component is on the canvas and wired to output 0. If the
        /// tracked preview has been deleted from the document, it is added back. If none was ever
        /// made, a new one is created near input 1. Each path asks for a new solution, and the
        /// method ends by connecting the preview and expiring once more.
        /// </summary>
        private void Set()
        {
            // A preview was made earlier, so check whether it is still on the canvas.
            if (custPreviews.Count > 0)
            {
                // FindObject returns null once the user has deleted the preview. It is then added
                // back at a fixed offset of +200 in X and -20 in Y from input 1's pivot, so a
                // pivot at (50, 120) puts it at (250, 100).
                if (base.OnPingDocument().FindObject<GH_CustomPreviewComponent>(custPreviews[0].InstanceGuid, false) == null)
                {
                    custPreviews[0].Attributes.Pivot = new PointF(base.Params.Input[1].Attributes.Pivot.X + 200.0f, (base.Params.Input[1].Attributes.Pivot.Y - 20f));
                    base.OnPingDocument().AddObject(custPreviews[0], false, int.MaxValue);
                    // When the canvas shows full names, the preview's nickname and its parameter
                    // nicknames are set to their full names, so the added object matches the rest
                    // of the canvas.
                    if (CentralSettings.CanvasFullNames)
                    {
                        custPreviews[0].NickName = custPreviews[0].Name;
                        foreach (IGH_Param param in custPreviews[0].Params.Input)
                            param.NickName = param.Name;
                        foreach (IGH_Param param in custPreviews[0].Params.Output)
                            param.NickName = param.Name;
                    }
                    // Asks for a new solution now that the preview is back in the document.
                    this.ExpireSolution(true);
                }
            }
            // First use, so a preview is created. The branch above never changes Count, so exactly
            // one of the two branches runs on any call.
            if (custPreviews.Count == 0)
            {
                // A fresh Random, seeded from 0 to 99, adds 0 to 99 units to each axis of the base
                // offset. With input 1's pivot at (50, 120) and draws of 10 and 40, the preview
                // lands at (260, 140).
                var tmpRander = new Random(random.Next(100));
                GH_CustomPreviewComponent custPreviewFinal = new GH_CustomPreviewComponent();
                custPreviewFinal.Attributes.Pivot = new PointF(base.Params.Input[1].Attributes.Pivot.X + 200.0f + tmpRander.Next(100),
                    base.Params.Input[1].Attributes.Pivot.Y - 20f + tmpRander.Next(100));
                base.OnPingDocument().AddObject(custPreviewFinal, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    custPreviewFinal.NickName = custPreviewFinal.Name;
                    foreach (IGH_Param param in custPreviewFinal.Params.Input)
                        param.NickName = param.Name;
                    foreach (IGH_Param param in custPreviewFinal.Params.Output)
                        param.NickName = param.Name;
                }
                this.ExpireSolution(true);
                // The preview is stored only after the document has received it, so index 0 below
                // refers to it on this call and on later ones.
                custPreviews.Add(custPreviewFinal);
            }
            // Wires the preview's second input to output 0, the textured material XML. This runs
            // on both paths, so every menu click asks for this connection again.
            custPreviews[0].Params.Input[1].AddSource(base.Params.Output[0]);
            this.ExpireSolution(true);
        }

        /// <summary>
        /// Adds one item to the component's right-click menu. Its click handler first places the
        /// preview through Set. Then, for each input from 1 to 25 that has no wire, it creates a
        /// matching canvas widget to the left of the input, copies the input's name into the
        /// widget's name and nickname, adds it to the document and connects it. Wired inputs are
        /// skipped, so a second click only fills the gaps.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem menuItem1 = new ToolStripMenuItem();
            menuItem1.Text = "自动展开电池";
            menuItem1.Click += (object o, EventArgs e) =>
            {
                // OnPingDocument returns null when the component has no owning document, and then
                // the click creates nothing.
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Set runs before any widget is added, so the preview exists and is wired
                    // before the inputs are filled.
                    Set();
                    #region
                    // Boolean inputs get a toggle placed 130 units left of and 11 above the
                    // input's pivot, starting from the persisted value. That value is read as the
                    // first item of the first branch, which the default registered in
                    // RegisterInputParams supplies, for example false for input 1.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[1];
                        GH_BooleanToggle input2 = new GH_BooleanToggle();
                        // CreateAttributes builds the attributes object, so it has to come before
                        // the Attributes.Pivot assignment below.
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        GH_PersistentParam<GH_Boolean> persistentParam = fieldSource1 as GH_PersistentParam<GH_Boolean>;
                        input2.Value = persistentParam.PersistentData.Branches[0][0].Value;  //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 130f, fieldSource1.Attributes.Pivot.Y - 11f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    // Number inputs get a slider 200 units left of and 10 above the input. Input 2
                    // uses a 0 to 1 range with three decimal places. The slider starts at the
                    // persisted default converted to decimal, which is 0.0 here.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[2];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 3;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    // Input 3's slider uses two decimal places and starts at its default of 1.0,
                    // the top of its range.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[3];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    // Inputs 4, 5 and 6 follow the same toggle pattern, starting at true, false
                    // and true respectively.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[4];
                        GH_BooleanToggle input2 = new GH_BooleanToggle();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        GH_PersistentParam<GH_Boolean> persistentParam = fieldSource1 as GH_PersistentParam<GH_Boolean>;
                        input2.Value = persistentParam.PersistentData.Branches[0][0].Value;  //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 130f, fieldSource1.Attributes.Pivot.Y - 11f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[5];
                        GH_BooleanToggle input2 = new GH_BooleanToggle();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        GH_PersistentParam<GH_Boolean> persistentParam = fieldSource1 as GH_PersistentParam<GH_Boolean>;
                        input2.Value = persistentParam.PersistentData.Branches[0][0].Value;  //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 130f, fieldSource1.Attributes.Pivot.Y - 11f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[6];
                        GH_BooleanToggle input2 = new GH_BooleanToggle();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        GH_PersistentParam<GH_Boolean> persistentParam = fieldSource1 as GH_PersistentParam<GH_Boolean>;
                        input2.Value = persistentParam.PersistentData.Branches[0][0].Value;  //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 130f, fieldSource1.Attributes.Pivot.Y - 11f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    // Input 7 gets a momentary button instead of a toggle. The refresh in
                    // SolveInstance then sees true only during the solution triggered while the
                    // button is held.
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[7];
                        GH_ButtonObject input2 = new GH_ButtonObject();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        GH_PersistentParam<GH_Boolean> persistentParam = fieldSource1 as GH_PersistentParam<GH_Boolean>;
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 130f, fieldSource1.Attributes.Pivot.Y - 11f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }

                    // Colour inputs get a swatch 120 units left of and 10 above the input. The
                    // swatch colour is set directly rather than read from the input: gray here,
                    // matching the registered default.
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[8];
                        GH_ColourSwatch input2 = new GH_ColourSwatch();
                        input2.CreateAttributes();
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 120f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.SwatchColour = Color.Gray;       // a new value , default gray
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[9].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[9];
                        GH_ColourSwatch input2 = new GH_ColourSwatch();
                        input2.CreateAttributes();
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 120f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.SwatchColour = Color.Gray;       // a new value , default gray
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    // The emission swatch starts black, the same as the input's default, so a
                    // newly wired material has no emission colour.
                    if (Params.Input[10].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[10];
                        GH_ColourSwatch input2 = new GH_ColourSwatch();
                        input2.CreateAttributes();
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 120f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.SwatchColour = Color.Black;       // a new value , default black
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    // Inputs 11 to 20 each get the same 0 to 1 slider with two decimals. Their
                    // defaults, such as 0.5 for input 11 and 0.4 for input 15, fall inside that
                    // range, so the sliders start at them.
                    if (Params.Input[11].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[11];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[12].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[12];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[13].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[13];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[14].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[14];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[15].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[15];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[16].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[16];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[17].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[17];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[18].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[18];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[19].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[19];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[20].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[20];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    // Input 21, the refraction IOR, is the only slider with a 0 to 3 range. That
                    // range holds its default of 1.52 and the listed values up to 2.417.
                    if (Params.Input[21].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[21];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 3;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    // Inputs 22 and 23 go back to the 0 to 1, two-decimal slider.
                    if (Params.Input[22].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[22];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    if (Params.Input[23].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[23];
                        GH_NumberSlider input2 = new GH_NumberSlider();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        input2.Slider.Minimum = 0;
                        input2.Slider.Maximum = 1;
                        input2.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentParam = fieldSource1 as GH_PersistentParam<GH_Number>;
                        input2.SetSliderValue((decimal)persistentParam.PersistentData.Branches[0][0].Value);    //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 200f,fieldSource1.Attributes.Pivot.Y - 10f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    // Input 24 gets a button, so the add flag is true only for the solution
                    // triggered while the button is held, not on every solution.
                    if (Params.Input[24].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[24];
                        GH_ButtonObject input2 = new GH_ButtonObject();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        GH_PersistentParam<GH_Boolean> persistentParam = fieldSource1 as GH_PersistentParam<GH_Boolean>;
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 130f, fieldSource1.Attributes.Pivot.Y - 11f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    // Input 25, the run switch, gets a toggle that starts at its default of true.
                    if (Params.Input[25].SourceCount == 0)
                    {
                        IGH_Param fieldSource1 = Params.Input[25];
                        GH_BooleanToggle input2 = new GH_BooleanToggle();
                        input2.CreateAttributes();
                        input2.Name = fieldSource1.Name;
                        input2.NickName = fieldSource1.Name;
                        GH_PersistentParam<GH_Boolean> persistentParam = fieldSource1 as GH_PersistentParam<GH_Boolean>;
                        input2.Value = persistentParam.PersistentData.Branches[0][0].Value;  //set
                        input2.Attributes.Pivot = new PointF(fieldSource1.Attributes.Pivot.X - 130f, fieldSource1.Attributes.Pivot.Y - 11f);     //set position
                        doc.AddObject(input2, false, int.MaxValue);   //add
                        fieldSource1.AddSource(input2);  //connect
                    }
                    #endregion
                    // One recompute after every widget is connected, so the widget values flow
                    // into SolveInstance together.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(menuItem1);
        }

        /// <summary>
        /// Registers the 26 inputs; their order fixes the indices used elsewhere in this class.
        /// Every input except 0 carries a default, and both SolveInstance reads and the menu's
        /// Branches[0][0] lookups rely on those defaults.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {


            // Generic, so it can take either a DM_Bitmap or a plain Bitmap; SolveInstance tries
            // both types.
            pManager.AddGenericParameter("位图*", "B*", "[Optional] Bitmap as texture", GH_ParamAccess.item);

            // Inputs 1 to 3 drive the bitmap processing: invert, the lower luminance bound of the
            // HSL stretch, and a value that SolveInstance multiplies by 100 to get the texture
            // slot amount.
            pManager.AddBooleanParameter("反色*", "I*", "Manual colour invert, True = Invert colour", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("去黑*", "C*", "Cull black pixel [0, 1]", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("透度*", "T*", "Amount [0, 1]", GH_ParamAccess.item, 1.0);

            // SolveInstance reads inputs 4 to 7 as the base-colour texture switch, the
            // alpha-transparency flag, the opacity texture switch and the viewport refresh.
            pManager.AddBooleanParameter("贴图*", "D*", "True = Diffuse texture ON", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("遮罩*", "M*", "True = Diffuse texture alpha transparency ON", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("透明*", "O*", "True = Opacity texture ON", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("刷新*", "R*", "True = Refresh viewport. Use it when texture lost in Raytraced mode", GH_ParamAccess.item, false);

            // PBR
            pManager.AddColourParameter("表层色", "BC", "Basic surface color", GH_ParamAccess.item, Color.Gray);
            // Inputs 8 to 10 are the base, subsurface scattering and emission colours, each
            // converted to Color4f in SolveInstance.
            pManager.AddColourParameter("潜层色", "SC", "Subsurface scattering color", GH_ParamAccess.item, Color.Gray);
            pManager.AddColourParameter("发光色", "EC", "Emission colour", GH_ParamAccess.item, Color.Black);
            // Inputs 11 to 23 map one-to-one onto PhysicallyBasedMaterial number properties in
            // SolveInstance, except that input 18 sets both SpecularTint and SheenTint.
            pManager.AddNumberParameter("表潜比", "B:S", "Basic vs Subsurface", GH_ParamAccess.item, 0.5);  //  1.0 See basic clolor. 0: mix with SubsurfaceScattingRadius
            pManager.AddNumberParameter("潜半径", "SR", "Subsurface scattering radius", GH_ParamAccess.item, 0.0);  //When Subsurface is not 0
            pManager.AddNumberParameter("金属", "Met", "Blends between a non-metallic and metallic material model. 0 - Non-metallic", GH_ParamAccess.item, 0.5);   //0 - non-metallic. 1 - metallic   0-1 not physically significant. 0.3-0.5 industrial Carbon Steel
            pManager.AddNumberParameter("高光", "Spe", "Specular: 0.25 - Water, 0.5 - Glass, 0.6 - Crystal Glass, 2.15 - Diamend", GH_ParamAccess.item, 0.5);    //nonemetal specular. 0 - 0.08.  
            pManager.AddNumberParameter("粗糙", "Rou", "Specifies microfacet roughness of the surface for diffuse and specular reflection.", GH_ParamAccess.item, 0.4);    //Roughness specifies microfacet roughness of the surface for diffuse and specular reflection
            pManager.AddNumberParameter("光泽", "She", "Specifies microfacet roughness of the surface for diffuse and specular reflection.", GH_ParamAccess.item, 0.5);   //the look of a typically cloth-like surface
            pManager.AddNumberParameter("清漆", "Coa", "Clearcoat", GH_ParamAccess.item, 0.0);  //Clearcoat
            pManager.AddNumberParameter("染色", "Tint", "Tint", GH_ParamAccess.item, 0.0);   //Color tint
            pManager.AddNumberParameter("各向异", "Anis", "Anisotropic: Higher values give elongated highlights along the tangent direction.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("透射率", "Opa", "Opacity: Against Transmission, 0 - Fully Transparent", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("折射率", "Refr", "Refrection IOR: 1.33 - Water, 1.52 - Glass, 1.66 - Crystal Glass, 2.417 - Diamend", GH_ParamAccess.item, 1.52);

            pManager.AddNumberParameter("反射率", "Refl", "Reflection IOR", GH_ParamAccess.item, 1.0);  //Reflection Index (IOR) to use in reflection computations. Typically 1.0 for water.
            pManager.AddNumberParameter("透明度", "Alph", "Alpha", GH_ParamAccess.item, 1.0);


            // When input 24 is true, materials are added to the Rhino document's material table.
            // When input 25 is false, SolveInstance returns before building anything and leaves
            // every output empty.
            pManager.AddBooleanParameter("添加", "A", "Add this RenderMaterial to RhinoDoc material table.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Only the bitmap may be left unconnected, because every other input has a default.
            Params.Input[0].Optional = true;
        }

        /// <summary>
        /// Six outputs: the textured and untextured materials as XML (0, 1) for a custom preview,
        /// the incoming bitmap passed through (2), the two render materials (3, 4) and the filtered
        /// bitmap texture (5). Output 5 is set only when a texture is applied.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("M*", "M*", "[With Texture] RenderMaterial.Xml. Use for 'Custom Preview'.", GH_ParamAccess.item);   //canbe used by custom preview
            pManager.AddGenericParameter("M", "M", "[No Texture] RenderMaterial.Xml. Use for 'Custom Preview'.", GH_ParamAccess.item);

            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddGenericParameter("材质*", "R*", "[With Texture] Rhino.Render.RenderMaterial. Use for rhino file", GH_ParamAccess.list);   //canbe used by grasshopper file
            pManager.AddGenericParameter("材质", "R", "[No Texture] Rhino.Render.RenderMaterial. Use for rhino file", GH_ParamAccess.list);   //canbe used by grasshopper file
            pManager.AddGenericParameter("贴图", "RT", "RenderTexture", GH_ParamAccess.item);
        }

        /// <summary>
        /// Returns early, leaving all outputs empty, if any of inputs 1 to 25 yields no value or if
        /// run is false. Otherwise it builds the PBR material and makes an untextured copy. Texture
        /// slots are applied only when a bitmap is present and input 4 or 6 is true. The materials
        /// are added to the Rhino document if requested, and the outputs are set last.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA) //run this component
        {
            Rhino.Render.RenderMaterial renderMaterialPhysics = null;

            DM_Bitmap dmBitmap = null;
            Bitmap bmp = null;

            // The starting values below only hold a place until GetData overwrites them. Once
            // every read succeeds, none of them reaches the material.
            bool reverse = false;
            double spread = 0.5;
            double uRepeat = 100;

            bool isDiffuseAlphaTransparent = false;
            bool isDiffuseNoneTransparent = false;

            bool opacityTextureOn = false;
            bool update = false;

            Color baseColor = Color.Empty;
            Color subsurfaceScatteringColor = Color.Empty;
            Color emissionColor = Color.Empty;

            double subsurface = 0.0;
            double subsurfaceScatteringRadius = 0.0;
            double metallic = 0.0;
            double specular = 0.0;
            double roughness = 0.0;
            double sheen = 0.0;
            double clearcoat = 1.0;
            double specularTint = 0.0;
            double anisotropic = 0.0;

            double opacity = 1.0;
            double opacityIOR = 1.52;
            double reflectiveIOR = 0.1;
            double alpha = 1.0;

            bool add = false;
            bool run = false;


            // Input 0 is first read as a DM_Bitmap. If that yields nothing, it is read again as a
            // Bitmap and wrapped, so both wire types are accepted. Whether a usable image exists
            // is checked later through dmBitmap.Bmp.
            DA.GetData(0, ref dmBitmap);
            if (dmBitmap == null)
            {
                DA.GetData(0, ref bmp);
                dmBitmap = new DM_Bitmap(bmp); //Bitmap to DM_Bitmap
            }

            // Each read returns false when its input has no usable data, and the method then stops
            // without setting any output.
            if (!DA.GetData(1, ref reverse)) return;
            if (!DA.GetData(2, ref spread)) return;
            if (!DA.GetData(3, ref uRepeat)) return;

            if (!DA.GetData(4, ref isDiffuseAlphaTransparent)) return;
            if (!DA.GetData(5, ref isDiffuseNoneTransparent)) return;
            if (!DA.GetData(6, ref opacityTextureOn)) return;
            if (!DA.GetData(7, ref update)) return;

            // PBR
            if (!DA.GetData(8, ref baseColor)) return;
            if (!DA.GetData(9, ref subsurfaceScatteringColor)) return;
            if (!DA.GetData(10, ref emissionColor)) return;
            if (!DA.GetData(11, ref subsurface)) return;
            if (!DA.GetData(12, ref subsurfaceScatteringRadius)) return;
            if (!DA.GetData(13, ref metallic)) return;
            if (!DA.GetData(14, ref specular)) return;
            if (!DA.GetData(15, ref roughness)) return;
            if (!DA.GetData(16, ref sheen)) return;
            if (!DA.GetData(17, ref clearcoat)) return;
            if (!DA.GetData(18, ref specularTint)) return;
            if (!DA.GetData(19, ref anisotropic)) return;
            if (!DA.GetData(20, ref opacity)) return;
            if (!DA.GetData(21, ref opacityIOR)) return;
            if (!DA.GetData(22, ref reflectiveIOR)) return;
            if (!DA.GetData(23, ref alpha)) return;
            if (!DA.GetData(24, ref add)) return;
            if (!DA.GetData(25, ref run)) return;

            if (!run) return;

            // The active Rhino document receives the bitmap textures and, when add is true, the
            // materials.
            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;


            {
                // Starts from a new PBR render content created from its content type id.
                if (renderMaterialPhysics == null)
                    renderMaterialPhysics = Rhino.Render.RenderContentType.NewContentFromTypeId(ContentUuids.PhysicallyBasedMaterialType) as Rhino.Render.RenderMaterial;
            }

            {
                var RO = renderMaterialPhysics;
                // The render content is turned into a simulated Material without generating
                // textures, and its PhysicallyBased view is filled from the inputs.
                Material M = RO.SimulatedMaterial(Rhino.Render.RenderTexture.TextureGeneration.Disallow);
                PhysicallyBasedMaterial P = M.PhysicallyBased;
                P.BaseColor = new Rhino.Display.Color4f(baseColor);
                P.SubsurfaceScatteringColor = new Rhino.Display.Color4f(subsurfaceScatteringColor);
                P.Emission = new Rhino.Display.Color4f(emissionColor);
                P.Subsurface = subsurface;
                P.SubsurfaceScatteringRadius = subsurfaceScatteringRadius;
                P.Metallic = metallic;
                P.Specular = specular;
                P.Sheen = sheen;
                P.Roughness = roughness;
                P.Clearcoat = clearcoat;
                P.SpecularTint = specularTint;
                // Input 18 drives both tint properties.
                P.SheenTint = specularTint;
                P.Anisotropic = anisotropic;
                // Two settings are fixed and not taken from inputs: anisotropic rotation is 0.25
                // and the BRDF is GGX.
                P.AnisotropicRotation = 0.25;
                P.Opacity = opacity;
                P.OpacityIOR = opacityIOR;
                P.ReflectiveIOR = reflectiveIOR;
                P.Alpha = alpha;
                P.BRDF = PhysicallyBasedMaterial.BRDFs.GGX;
                // The filled Material is converted back into a new render material, which replaces
                // the one created above. Only this new instance is named, textured and output.
                Material out1 = P.Material;
                renderMaterialPhysics = Rhino.Render.RenderMaterial.FromMaterial(out1, Rhino.RhinoDoc.ActiveDoc);   
                renderMaterialPhysics.Name = "PBR";
                
            }



            // The copy is made before any texture slot is set, so it keeps the PBR values but no
            // textures. It feeds outputs 1 and 4.
            Rhino.Render.RenderMaterial renderMaterialPhysicsNoTexture = (renderMaterialPhysics.MakeCopy() as Rhino.Render.RenderMaterial);
            renderMaterialPhysicsNoTexture.Name = "PBR No Texture";

            // Texture work runs only with a real bitmap and with input 4 or input 6 true.
            // Otherwise both materials stay untextured and output 5 is not set.
            if (dmBitmap != null && dmBitmap.Bmp != null)
            {
                if (isDiffuseAlphaTransparent || opacityTextureOn)
                {
                    // Only the base colour and opacity slot names are used below. The third name is
                    // never read.
                    string texturePosSlotName = renderMaterialPhysics.TextureChildSlotName(RenderMaterial.StandardChildSlots.PbrBaseColor);
                    string textureOpacitySlotName = renderMaterialPhysics.TextureChildSlotName(RenderMaterial.StandardChildSlots.PbrOpacity);
                    string textureBumpSlotName = renderMaterialPhysics.TextureChildSlotName(RenderMaterial.StandardChildSlots.PbrSubsurfaceScattering);
                    Bitmap bitmapOrigen = dmBitmap.Bmp;  //Convert original bitmap to a format with Alpha. (Lost alpha when pass it from last component)
                    // Filters work on clones, so the image held by dmBitmap is left as it was and
                    // is passed out unchanged at output 2.
                    Bitmap bitmap = (Bitmap)bitmapOrigen.Clone();

                    if (bitmapOrigen.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || bitmapOrigen.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)  //to Format24bppRgb
                    {
                        // When this test holds, the working bitmap becomes a 24-bit RGB copy of
                        // the whole original image. That copy is what the Accord filters below
                        // receive.
                        bitmap = bitmapOrigen.Clone(new System.Drawing.Rectangle(0, 0, bitmapOrigen.Width, bitmapOrigen.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    }

                    Rhino.Render.RenderTexture bitmapTexturePortion;
                    {
                        if (reverse)
                        {
                            // Invert returns a new bitmap, which replaces the working one.
                            var invertFilter = new Invert();
                            bitmap = invertFilter.Apply(bitmap);
                        }
                        // HSLLinear stretches luminance from [spread, 1] to [0, 1] and keeps
                        // saturation on its identity range, so pixels at or below spread turn
                        // black. For example, spread 0.25 maps luminance 0.25 to 0, 0.625 to 0.5
                        // and 1 to 1. Input 2 at 0 skips the filter.
                        if (spread > 0)
                        {
                            var colourSpreadFilter = new HSLLinear();
                            colourSpreadFilter.InLuminance = new Accord.Range((float)spread, 1.0f);
                            colourSpreadFilter.OutLuminance = new Accord.Range(0.0f, 1.0f);
                            colourSpreadFilter.InSaturation = new Accord.Range(0.0f, 1.0f);
                            colourSpreadFilter.OutSaturation = new Accord.Range(0.0f, 1.0f);

                            colourSpreadFilter.ApplyInPlace(bitmap);
                        }

                        // This texture is built from the filtered 24-bit bitmap. It fills the
                        // opacity slot and output 5.
                        bitmapTexturePortion = Rhino.Render.RenderTexture.NewBitmapTexture(bitmap, doc);
                    }

                    if (isDiffuseAlphaTransparent)
                    {
                        // The diffuse slot gets its own 32-bit copy of the filtered image, sized
                        // to the original's width and height. When spread is above 0, every pure
                        // black pixel in it becomes transparent, including those the luminance
                        // stretch produced.
                        Bitmap bitmapDiffuse1 = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmapOrigen.Width, bitmapOrigen.Height), System.Drawing.Imaging.PixelFormat.Format32bppRgb);  //convert to a 32 bit, no alpha channel bitmap
                        {
                            if (spread > 0)
                                bitmapDiffuse1.MakeTransparent(Color.Black);   //Magic here!
                        }

                        // The diffuse texture is created before its bitmap is disposed, and that
                        // bitmap is not touched again.
                        Rhino.Render.RenderTexture textureBitmapDiffuse1 = Rhino.Render.RenderTexture.NewBitmapTexture(bitmapDiffuse1, doc);
                        bitmapDiffuse1.Dispose();

                        renderMaterialPhysics.SetChild(textureBitmapDiffuse1, texturePosSlotName);
                        renderMaterialPhysics.SetChildSlotOn(texturePosSlotName, true, RenderContent.ChangeContexts.Ignore);
                        // The slot amount is input 3 times 100, so the default 1.0 gives 100 and
                        // 0.5 gives 50.
                        renderMaterialPhysics.SetChildSlotAmount(texturePosSlotName, uRepeat * 100.0, RenderContent.ChangeContexts.Ignore);

                        // The material's alpha-transparency parameter follows input 5: true when
                        // the mask switch is on, false otherwise.
                        if (!isDiffuseNoneTransparent)
                            renderMaterialPhysics.SetParameter("alpha-transparency", false);

                        if (isDiffuseNoneTransparent)
                            renderMaterialPhysics.SetParameter("alpha-transparency", true);
                    }
                    // With input 4 false, the base-colour slot is given a null texture, yet its
                    // slot flag is still set on.
                    if (!isDiffuseAlphaTransparent)
                    {
                        Rhino.Render.RenderTexture renderTextureNull = null;
                        renderMaterialPhysics.SetChild(renderTextureNull, texturePosSlotName);
                        renderMaterialPhysics.SetChildSlotOn(texturePosSlotName, true, RenderContent.ChangeContexts.Ignore);
                    }
                    // The opacity slot uses the same amount rule as the base-colour slot, but with
                    // the 24-bit texture, which has no black-to-transparent step.
                    if (opacityTextureOn)
                    {
                        renderMaterialPhysics.SetChild(bitmapTexturePortion, textureOpacitySlotName);
                        renderMaterialPhysics.SetChildSlotOn(textureOpacitySlotName, true, RenderContent.ChangeContexts.Ignore);
                        renderMaterialPhysics.SetChildSlotAmount(textureOpacitySlotName, uRepeat * 100.0, RenderContent.ChangeContexts.Ignore);
                    }
                    // With input 6 false, the opacity slot is given a null texture while its flag
                    // is still set on.
                    if (!opacityTextureOn)
                    {
                        Rhino.Render.RenderTexture renderTextureNull = null;
                        renderMaterialPhysics.SetChild(renderTextureNull, textureOpacitySlotName);
                        renderMaterialPhysics.SetChildSlotOn(textureOpacitySlotName, true, RenderContent.ChangeContexts.Ignore);
                    }

                    // The working bitmap is disposed only after both textures have been made from
                    // it or from its copy.
                    bitmap.Dispose();

                    DA.SetData(5, bitmapTexturePortion);

                    // With add true, both the textured and the untextured material are added to
                    // the document here.
                    if (renderMaterialPhysics != null && add)
                    {
                        doc.RenderMaterials.Add(renderMaterialPhysics);
                        doc.RenderMaterials.Add(renderMaterialPhysicsNoTexture);
                    }
                }
            }

            // This runs on every path after the texture step. Without a bitmap or a texture
            // switch, it is the only Add call, and only the untextured copy goes to the document.
            if (renderMaterialPhysics != null && add)
            {
                doc.RenderMaterials.Add(renderMaterialPhysicsNoTexture);
            }

            // Refresh for raytraced viewports. The active viewport is switched to the Rendered
            // mode, the preview is expired, and the saved display mode object is put back. Other
            // display modes are left as they are.
            if (update)
            {
                ViewTable table = doc.Views;
                RhinoView rhinoV = table.ActiveView;
                RhinoViewport rhinoVP = rhinoV.ActiveViewport;
                DisplayModeDescription disM = rhinoVP.DisplayMode;
                if (rhinoVP.DisplayMode.EnglishName == "Raytraced")
                {
                    rhinoVP.DisplayMode = DisplayModeDescription.FindByName("Rendered");
                    this.ExpirePreview(true);
                    rhinoVP.DisplayMode = disM;
                }
            }

            // These outputs are set on every path that gets this far; output 5 is set only inside
            // the texture branch.
            DA.SetData(0, renderMaterialPhysics.Xml);
            DA.SetData(1, renderMaterialPhysicsNoTexture.Xml);
            DA.SetData(2, dmBitmap);
            DA.SetData(3, renderMaterialPhysics);
            DA.SetData(4, renderMaterialPhysicsNoTexture);
        }

        /// <summary>
        /// Icon for the toolbar and the canvas, read from the project resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.RenderMaterialPBRCreateIcon;
            }
        }

        /// <summary>
        /// Grasshopper uses this fixed id to match saved components to this class, so changing it
        /// stops existing definitions from finding the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("475d418d-561c-4c40-a9f4-0cfb01a5543a"); }
        }
    }
}
