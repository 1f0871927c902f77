using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Accord.Imaging.Filters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Display;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// A preview-only component with no outputs. SolveInstance turns the input bitmaps into
    /// DisplayBitmap objects, each with a pixel offset. DrawViewportMeshes then draws each one at
    /// that offset in every viewport.
    /// </summary>
    public class DisplayBitmapGhc : GH_Component
    {
        /// <summary>
        /// Reset to empty on the first iteration of each solution and handed out through
        /// ClippingBox. SolveInstance replaces it with a default-constructed box once bitmaps have
        /// been processed.
        /// </summary>
        BoundingBox clippingBox = BoundingBox.Empty;
        /// <summary>
        /// Holds one entry per drawable input bitmap, in input order. Null items are skipped, so an
        /// index here can differ from the input index.
        /// </summary>
        List<DisplayBitmap> previewOverrideBitmap = new List<DisplayBitmap>();
        /// <summary>
        /// Together with tops, gives the offset of the bitmap at the same index in
        /// previewOverrideBitmap. DrawViewportMeshes needs both lists to be at least as long as the
        /// bitmap list.
        /// </summary>
        List<int> lefts = new List<int>();
        List<int> tops = new List<int>();

        public DisplayBitmapGhc()
          : base("显示位图", "DisBmp",
              "Display bitmap",
              "DM", "显示")
        {
        }

        /// <summary>
        /// Secondary exposure places the component in the second group of its tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Adds a menu item that connects sliders and a toggle to unconnected inputs.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // Clicking this item wires a control into each of inputs 1 to 5 that has no source and
            // leaves connected inputs untouched. Inputs are addressed by the index order set in
            // RegisterInputParams: 1 Lx, 2 Ly, 3 W, 4 H, 5 R.
            var checkBoxRounding = new ToolStripMenuItem();
            checkBoxRounding.Text = "自动展开电池";
            checkBoxRounding.Click += (o, e) =>
            {
                GH_Document doc = OnPingDocument();

                if (doc != null)
                {
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var lx = Params.Input[1];
                        var numberSlider1 = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        numberSlider1.CreateAttributes();
                        numberSlider1.NickName = lx.Name;
                        numberSlider1.Name = lx.Name;
                        // Sliders run from 0 to 1000 in whole numbers. Their start values, 20 for
                        // position and 150 for size, match the defaults registered for those
                        // inputs, so wiring them in does not change the drawn result.
                        numberSlider1.Slider.Minimum = 0;
                        numberSlider1.Slider.Maximum = 1000;
                        numberSlider1.Slider.DecimalPlaces = 0;
                        var lxInt = lx as GH_PersistentParam<GH_Integer>;
                        numberSlider1.SetSliderValue(20);
                        // Placing the slider 190 units left of the input's pivot and 10 above it
                        // puts it beside the component's input grip on the canvas.
                        numberSlider1.Attributes.Pivot = new PointF(lx.Attributes.Pivot.X - 190, lx.Attributes.Pivot.Y - 10);
                        doc.AddObject(numberSlider1, false);
                        lx.AddSource(numberSlider1);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var ly = Params.Input[2];
                        var numberSlider2 = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        numberSlider2.CreateAttributes();
                        numberSlider2.NickName = ly.Name;
                        numberSlider2.Name = ly.Name;
                        numberSlider2.Slider.Minimum = 0;
                        numberSlider2.Slider.Maximum = 1000;
                        numberSlider2.Slider.DecimalPlaces = 0;
                        var lyInt = ly as GH_PersistentParam<GH_Integer>;
                        numberSlider2.SetSliderValue(20);
                        numberSlider2.Attributes.Pivot = new PointF(ly.Attributes.Pivot.X - 190, ly.Attributes.Pivot.Y - 10);
                        doc.AddObject(numberSlider2, false);
                        ly.AddSource(numberSlider2);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var w = Params.Input[3];
                        var numberSlider3 = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        numberSlider3.CreateAttributes();
                        numberSlider3.NickName = w.Name;
                        numberSlider3.Name = w.Name;
                        numberSlider3.Slider.Minimum = 0;
                        numberSlider3.Slider.Maximum = 1000;
                        numberSlider3.Slider.DecimalPlaces = 0;
                        var wInt = w as GH_PersistentParam<GH_Integer>;
                        numberSlider3.SetSliderValue(150);
                        numberSlider3.Attributes.Pivot = new PointF(w.Attributes.Pivot.X - 190, w.Attributes.Pivot.Y - 10);
                        doc.AddObject(numberSlider3, false);
                        w.AddSource(numberSlider3);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var h = Params.Input[4];
                        var numberSlider4 = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        numberSlider4.CreateAttributes();
                        numberSlider4.NickName = h.Name;
                        numberSlider4.Name = h.Name;
                        numberSlider4.Slider.Minimum = 0;
                        numberSlider4.Slider.Maximum = 1000;
                        numberSlider4.Slider.DecimalPlaces = 0;
                        var hInt = h as GH_PersistentParam<GH_Integer>;
                        numberSlider4.SetSliderValue(150);
                        numberSlider4.Attributes.Pivot = new PointF(h.Attributes.Pivot.X - 190, h.Attributes.Pivot.Y - 10);
                        doc.AddObject(numberSlider4, false);
                        h.AddSource(numberSlider4);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var r = Params.Input[5];
                        var booToggle1 = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        booToggle1.CreateAttributes();
                        booToggle1.NickName = "";
                        booToggle1.Name = "";
                        var rInt = r as GH_PersistentParam<GH_Boolean>;
                        // The toggle starts from the first value stored on the R input, which is
                        // true unless the user changed it, so the current run state carries over
                        // to the toggle.
                        booToggle1.Value = rInt.PersistentData.Branches[0][0].Value;
                        booToggle1.Attributes.Pivot = new PointF(r.Attributes.Pivot.X - 100, r.Attributes.Pivot.Y - 11);
                        doc.AddObject(booToggle1, false);
                        r.AddSource(booToggle1);

                    }
                    // Expiring with recompute set to true runs a new solution, so the new sources
                    // feed SolveInstance right away.
                    ExpireSolution(true);
                }
            };

            menu.Items.Add(checkBoxRounding);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap to display", GH_ParamAccess.list);
            // Position and size are lists so that each bitmap can have its own value. The single
            // defaults of 20 and 150 apply when nothing is connected.
            pManager.AddIntegerParameter("Lx", "X", "Location x", GH_ParamAccess.list, new List<int> { 20 });
            pManager.AddIntegerParameter("Ly", "Y", "Location y", GH_ParamAccess.list, new List<int> { 20 });
            pManager.AddIntegerParameter("宽", "W", "Width", GH_ParamAccess.list, new List<int> { 150 });
            pManager.AddIntegerParameter("高", "H", "Height", GH_ParamAccess.list, new List<int> { 150 });

            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);


            // Inputs 0 to 4 may be left empty without an error. R is not optional, but it falls
            // back to its default of true.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Every solution starts from an empty box; later iterations keep whatever an earlier
            // iteration set.
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;


            List<DM_Bitmap> im = new List<DM_Bitmap>();

            // These locals shadow the fields of the same names. The fields change only when they
            // are cleared, reassigned or filled further down.
            List<int> lefts = new List<int>();
            List<int> tops = new List<int>();
            List<int> widths = new List<int>();
            List<int> heights = new List<int>();

            bool run = false;

            DA.GetDataList(0, im);
            DA.GetDataList(1, lefts);
            DA.GetDataList(2, tops);
            DA.GetDataList(3, widths);
            DA.GetDataList(4, heights);

            // If R yields no value, the method returns before touching the preview lists, so the
            // bitmaps from the previous solution keep drawing.
            if (!DA.GetData(5, ref run)) return;

            // With no bitmaps, or with R false, all preview lists are emptied and nothing is
            // drawn.
            if (im.Count == 0 || !run)
            {
                previewOverrideBitmap = new List<DisplayBitmap>();
                previewOverrideBitmap.Clear();
                this.lefts.Clear();
                this.tops.Clear();
            }
            else
            {
                if (im.Count > 0 & run)
                {
                    // A fresh list for each solution means bitmaps from an earlier run never
                    // linger alongside new ones.
                    previewOverrideBitmap = new List<DisplayBitmap>();
                    previewOverrideBitmap.Clear();
                    this.lefts.Clear();
                    this.tops.Clear();

                    for (int i = 0; i < im.Count; i++)
                    {
                        // Null items, and items whose Bmp is null, produce no entry, so later
                        // bitmaps shift down in previewOverrideBitmap.
                        if (im[i] != null)
                        {
                            if (im[i].Bmp != null)
                            {
                                Bitmap aux = im[i].Bmp;
                                // Resizing happens only when W and H have the same non-zero count.
                                // Example with three bitmaps, widths {100,200} and heights
                                // {50,80}: bitmap 0 becomes 100x50, and bitmaps 1 and 2 both
                                // become 200x80, because indices past the end reuse the last pair.
                                // With widths {100,200} and heights {50}, no bitmap is resized.
                                if (widths.Count == heights.Count && widths.Count > 0)
                                {
                                    if (i < widths.Count)
                                    {
                                        // A zero in either the width or the height at this index
                                        // leaves that bitmap at its original size.
                                        if (widths[i] != 0 && heights[i] != 0)
                                        {
                                            ResizeBilinear resize = new ResizeBilinear(widths[i], heights[i]);
                                            aux = resize.Apply(aux);
                                        }
                                    }
                                    if (!(i < widths.Count))
                                    {
                                        // Both lists are indexed with the width count, which is
                                        // safe because the counts were checked to be equal.
                                        if (widths[widths.Count - 1] != 0 && heights[widths.Count - 1] != 0)
                                        {
                                            ResizeBilinear resize = new ResizeBilinear(widths[widths.Count - 1], heights[widths.Count - 1]);
                                            aux = resize.Apply(aux);
                                        }
                                    }
                                }

                                DisplayBitmap dsP = new DisplayBitmap(aux);
                                previewOverrideBitmap.Add(dsP);

                                // Only a resized copy made here is disposed. The input's own
                                // bitmap belongs to the upstream item and is left alone.
                                if (aux != im[i].Bmp) aux.Dispose();
                            }
                        }


                    }


                    // When the X and Y offsets line up one to one with the drawn bitmaps, the
                    // fields take over the lists read from those inputs.
                    if (previewOverrideBitmap.Count == lefts.Count && lefts.Count == tops.Count)
                    {
                        this.lefts = lefts;
                        this.tops = tops;
                    }

                    // Otherwise every bitmap gets a staggered offset of 20 plus 20 per index, so
                    // three bitmaps land at (20,20), (40,40) and (60,60) and do not cover each
                    // other. With the single defaults of 20, this path is taken whenever more than
                    // one bitmap is drawn.
                    if (previewOverrideBitmap.Count != lefts.Count || lefts.Count != tops.Count)
                    {
                        for (int i = 0; i < previewOverrideBitmap.Count; i++)
                        {
                            this.lefts.Add(20 + i * 20);
                            this.tops.Add(20 + i * 20);
                        }
                    }

                }

                if (im.Count == 0) return;
                // Past this point at least one bitmap was given, so the empty clipping box is
                // replaced.
                clippingBox = new BoundingBox();
            }
        }
        /// <summary>
        /// Grasshopper reads this box to size viewport clipping for the preview. It returns only
        /// the value set during SolveInstance.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                return clippingBox;
            }
        }
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // A locked (disabled) component draws nothing, even though its bitmap lists may still
            // hold entries.
            if (Locked) return;

            if (previewOverrideBitmap != null)
            {
                // Each bitmap is drawn at the integer offsets with the same index, measured in
                // viewport screen pixels, so the images do not move with the view.
                for (int i = 0; i < previewOverrideBitmap.Count; i++)
                    args.Display.DrawBitmap(previewOverrideBitmap[i], lefts[i], tops[i]); //Draw Image

            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // The component icon comes from the project's embedded resources.
                return RENRITIA.Properties.Resources.DisplayBitmapIcon;
            }

        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved components to this class by this GUID, so changing it
            // stops existing files from loading the component.
            get { return new Guid("4EEEBAA1-511D-4D10-BDA3-9AEB63B67707"); }
        }
    }
}
