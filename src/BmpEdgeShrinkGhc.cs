/*
 * Grasshopper component that shrinks or enlarges a bitmap inside its original canvas and fills the
 * uncovered border with one grey level. SolveInstance reads the bitmap, a grey value and four
 * signed fractions. It scales the image with nearest-neighbour resampling to the remaining size
 * and draws it over a canvas-sized grey fill, offset by the W and N amounts. The context menu item
 * wires preset sliders and a toggle to any unconnected inputs, seeded from their stored values,
 * then expires the solution so the new wiring is computed. Until R is true the input bitmap passes
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System.Runtime.InteropServices;

using Grasshopper.GUI.Canvas;

using Grasshopper.GUI;
using Grasshopper.GUI.Base;

using Accord;
using Accord.Imaging.Filters;

namespace RENRITIA.DMComponent
{
    public class BmpEdgeShrinkGhc : GH_Component
    {
        public BmpEdgeShrinkGhc()
          : base("位图边框收缩", "BmpEdgeShrink",
              "Shrink a bitmap from its edges",
              "RENRITIA", "位图")
        {
        }

        /// <summary>
        /// Places the component in the fourth exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        /// <summary>
        /// Adds a menu item that, when clicked, attaches a preset slider or toggle to each of
        /// inputs 1 to 6 that has no source, and leaves connected inputs alone.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                // The null check makes the click do nothing when no owning document is found.
                GH_Document doc = this.OnPingDocument();
                if (doc != null)
                {
                    //Inputs
                    //Colour Slider
                    if (this.Params.Input[1].SourceCount == 0)
                    {
                        // Integer slider over 0 to 255, the same range SolveInstance clamps the
                        // colour to. It is seeded with the parameter's first stored value, so
                        // wiring it does not change the result, and it snaps at 127, a mid grey.
                        Grasshopper.Kernel.IGH_Param param = this.Params.Input[1];
                        GH_NumberSlider mySlider = new GH_NumberSlider();
                        mySlider.CreateAttributes();
                        mySlider.Name = param.Name;
                        mySlider.NickName = param.Name;
                        mySlider.Slider.Minimum = 0;
                        mySlider.Slider.Maximum = 255;
                        mySlider.Slider.DecimalPlaces = 0;
                        var p = param as GH_PersistentParam<GH_Integer>;
                        mySlider.SetSliderValue(p.PersistentData.Branches[0][0].Value);

                        List<SliderSnapRange> sl = new List<SliderSnapRange>();
                        sl.Add(new SliderSnapRange(127));
                        mySlider.Slider.SetSnapRanges(sl);

                        // Puts the slider 200 units left of and 10 units above the parameter's
                        // pivot, so it sits ahead of the input grip.
                        mySlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(mySlider, false);
                        // The slider is added to the document first and then connected as this
                        // parameter's source.
                        param.AddSource(mySlider);
                    }

                    if (this.Params.Input[2].SourceCount == 0)
                    {
                        // Inputs 2 to 5 get identical sliders spanning the [-1, 1] range that
                        // SolveInstance clamps to, with two decimals and a snap at 0, meaning no
                        // change on that side.
                        Grasshopper.Kernel.IGH_Param param = this.Params.Input[2];
                        GH_NumberSlider mySlider = new GH_NumberSlider();
                        mySlider.CreateAttributes();
                        mySlider.Name = param.Name;
                        mySlider.NickName = param.Name;
                        mySlider.Slider.Minimum = -1;
                        mySlider.Slider.Maximum = 1;
                        mySlider.Slider.DecimalPlaces = 2;                        
                        var p = param as GH_PersistentParam<GH_Number>;
                        // The stored value is a double and is converted because SetSliderValue
                        // takes a decimal.
                        mySlider.SetSliderValue((decimal)p.PersistentData.Branches[0][0].Value);

                        List<SliderSnapRange> sl = new List<SliderSnapRange>();
                        sl.Add(new SliderSnapRange(0));
                        mySlider.Slider.SetSnapRanges(sl);

                        mySlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(mySlider, false);
                        param.AddSource(mySlider);
                    }

                    if (this.Params.Input[3].SourceCount == 0)
                    {
                        Grasshopper.Kernel.IGH_Param param = this.Params.Input[3];
                        GH_NumberSlider mySlider = new GH_NumberSlider();
                        mySlider.CreateAttributes();
                        mySlider.Name = param.Name;
                        mySlider.NickName = param.Name;
                        mySlider.Slider.Minimum = -1;
                        mySlider.Slider.Maximum = 1;
                        mySlider.Slider.DecimalPlaces = 2;
                        var p = param as GH_PersistentParam<GH_Number>;
                        mySlider.SetSliderValue((decimal)p.PersistentData.Branches[0][0].Value);

                        List<SliderSnapRange> sl = new List<SliderSnapRange>();
                        sl.Add(new SliderSnapRange(0));
                        mySlider.Slider.SetSnapRanges(sl);

                        mySlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(mySlider, false);
                        param.AddSource(mySlider);
                    }

                    if (this.Params.Input[4].SourceCount == 0)
                    {
                        Grasshopper.Kernel.IGH_Param param = this.Params.Input[4];
                        GH_NumberSlider mySlider = new GH_NumberSlider();
                        mySlider.CreateAttributes();
                        mySlider.Name = param.Name;
                        mySlider.NickName = param.Name;
                        mySlider.Slider.Minimum = -1;
                        mySlider.Slider.Maximum = 1;
                        mySlider.Slider.DecimalPlaces = 2;
                        var p = param as GH_PersistentParam<GH_Number>;
                        mySlider.SetSliderValue((decimal)p.PersistentData.Branches[0][0].Value);

                        List<SliderSnapRange> sl = new List<SliderSnapRange>();
                        sl.Add(new SliderSnapRange(0));
                        mySlider.Slider.SetSnapRanges(sl);

                        mySlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(mySlider, false);
                        param.AddSource(mySlider);
                    }

                    if (this.Params.Input[5].SourceCount == 0)
                    {
                        Grasshopper.Kernel.IGH_Param param = this.Params.Input[5];
                        GH_NumberSlider mySlider = new GH_NumberSlider();
                        mySlider.CreateAttributes();
                        mySlider.Name = param.Name;
                        mySlider.NickName = param.Name;
                        mySlider.Slider.Minimum = -1;
                        mySlider.Slider.Maximum = 1;
                        mySlider.Slider.DecimalPlaces = 2;
                        var p = param as GH_PersistentParam<GH_Number>;
                        mySlider.SetSliderValue((decimal)p.PersistentData.Branches[0][0].Value);

                        List<SliderSnapRange> sl = new List<SliderSnapRange>();
                        sl.Add(new SliderSnapRange(0));
                        mySlider.Slider.SetSnapRanges(sl);

                        mySlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(mySlider, false);
                        param.AddSource(mySlider);
                    }

                    //Runner
                    if (this.Params.Input[6].SourceCount == 0)
                    {
                        // Toggle copies the stored R value, false by default, so adding it does
                        // not start processing.
                        Grasshopper.Kernel.IGH_Param param = this.Params.Input[6];
                        GH_BooleanToggle myToggle = new GH_BooleanToggle();
                        myToggle.CreateAttributes();
                        myToggle.Name = param.Name;
                        myToggle.NickName = param.Name;
                        var p = param as GH_PersistentParam<GH_Boolean>;
                        myToggle.Value = p.PersistentData.Branches[0][0].Value;

                        myToggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(myToggle, false);
                        param.AddSource(myToggle);
                    }

                    //Update
                    this.ExpireSolution(true);
                }
            };

            menu.Items.Add(item);
        }

        /// <summary>
        /// Seven item-access inputs. The four edge inputs are fractions of the bitmap's width or
        /// height rather than pixel counts.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("颜色", "C", "Edge colour [0, 255]",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("东", "E", "Bottom edge width",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("南", "S", "Top edge width",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("西", "W", "Right edge width",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("北", "N", "Left edge width",
                GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算", "R", "True = Run",
                GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        /// <summary>
        /// Any input that cannot be read ends the solve with no output. Colour and fractions are
        /// clamped before use, so out-of-range values act as their nearest bound.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap dmgr = null;
            int c = 0;
            double e = 0;
            double s = 0;
            double w = 0;
            double n = 0;
            bool run = false;

            if (!DA.GetData(0, ref dmgr)) { return; }
            if (!DA.GetData(1, ref c)) { return; }
            c = Math.Max(0, Math.Min(255, c));
            if (!DA.GetData(2, ref e)) { return; }
            e = Math.Max(-1, Math.Min(1, e));
            if (!DA.GetData(3, ref s)) { return; }
            s = Math.Max(-1, Math.Min(1, s));
            if (!DA.GetData(4, ref w)) { return; }
            w = Math.Max(-1, Math.Min(1, w));
            if (!DA.GetData(5, ref n)) { return; }
            n = Math.Max(-1, Math.Min(1, n));
            if (!DA.GetData(6, ref run)) { return; }

            if (run)
            {
                Bitmap b = dmgr.Bmp;
                int ow = b.Width;
                int oh = b.Height;
                // Fractions become signed pixel counts, rounded by Convert.ToInt32 to the nearest
                // integer with ties to even. For a 200-pixel-wide image, e = 0.1 gives ne = 20 and
                // w = 0.2 gives nw = 40. E and W act on the width, S and N on the height.
                int ne = Convert.ToInt32(ow * e);
                int ns = Convert.ToInt32(oh * s);
                int nw = Convert.ToInt32(ow * w);
                int nn = Convert.ToInt32(oh * n);
                Color fill = Color.FromArgb(c, c, c);

                // The scaled size is the original minus both margins on each axis, for example 200
                // - 20 - 40 = 140. Negative fractions make it larger than the canvas, and the
                // floor of 1 keeps the resize size positive when the margins reach or pass the
                // full size.
                int rx = b.Width - ne - nw;
                int ry = b.Height - ns - nn;
                rx = Math.Max(1, rx);
                ry = Math.Max(1, ry);

                Bitmap thinB = (Bitmap)b.Clone();
                // Nearest-neighbour resampling to rx by ry keeps hard pixel edges without blending
                // neighbouring colours.
                ResizeNearestNeighbor resizeFilter = new ResizeNearestNeighbor(rx, ry);
                thinB = resizeFilter.Apply(thinB);

                // A clone of the same size is filled entirely with the grey colour, giving a
                // background that matches the bitmap's dimensions.
                Bitmap fillB = (Bitmap)b.Clone();
                CanvasFill canFill = new CanvasFill(new Rectangle(0, 0, b.Width, b.Height), fill);
                fillB = canFill.Apply(fillB);

                // Composes on a new canvas of the original size, grey first and then the scaled
                // image at (nw, nn). The left margin is therefore nw and the right margin ne, as
                // in 40 + 140 + 20 = 200. Anything drawn past the canvas when fractions are
                // negative is clipped.
                Bitmap newB = new Bitmap(b.Width, b.Height);
                using (Graphics graph = Graphics.FromImage(newB))
                {
                    graph.DrawImage(fillB, 0, 0, fillB.Width, fillB.Height);
                    graph.DrawImage(thinB, nw, nn, thinB.Width, thinB.Height);
                }
                // Intermediate bitmaps are released once drawn, and only newB is kept in the
                // output wrapper.
                fillB.Dispose();
                thinB.Dispose();

                dmgr = new DM_Bitmap(newB);
            }

            // With R false this emits the original wrapper unchanged.
            DA.SetData(0, dmgr);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("6cd0f4ca-c03e-4aa1-ba1e-0adff9e6758d"); }
        }
    }
}
