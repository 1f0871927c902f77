/*
 * Wraps a levels-linear colour filter as a Grasshopper component. SolveInstance reads a bitmap,
 * four input intervals for red, green, blue and gray, an iteration count and a run flag. It
 * applies the filter to a copy of the bitmap that many times and outputs the copy. When the run
 * flag is false, the incoming bitmap goes out unchanged. The context-menu item fills each
 * unconnected input except the bitmap with a panel, slider or toggle seeded from that input's
 * current persistent value, wires it in and re-solves, so the registered defaults become editable
 * widgets on the canvas.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI.Base;
using Grasshopper.GUI;

using Rhino.Geometry;


namespace RENRITIA.DMComponent
{
    public class BmpLinearRGBGhc : GH_Component
    {
        /// <summary>
        /// 位图线性RGB
        /// </summary>
        public BmpLinearRGBGhc()
        : base("位图线性RGB", "BmpLinearRGB", "LevelsLinear filters", "RENRITIA", "位图")
        {
        }
        /// <summary>
        /// Places the component in the third group of the tab's panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Adds a menu entry that builds source widgets beside the inputs; the input indices used
        /// here must match the registration order in RegisterInputParams.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem autoCreateSlidersItem = new System.Windows.Forms.ToolStripMenuItem();
            autoCreateSlidersItem.Text = "自动展开电池";
            autoCreateSlidersItem.Click += (o, e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Inputs that already have a source are skipped, so clicking the entry a
                    // second time adds no duplicate widgets.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param = Params.Input[1];
                        var panel2 = new GH_Panel();
                        panel2.CreateAttributes();
                        // The panel sits 90 units left of and 19 units above the input grip and is
                        // sized 55 by 20.
                        panel2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 90, param.Attributes.Pivot.Y - 19);
                        panel2.Attributes.Bounds = new RectangleF(0f, 0f, 55f, 20f);
                        panel2.NickName = panel2.Name = param.Name;
                        panel2.Properties.DrawPaths = false;

                        var pm = param as GH_PersistentParam<GH_Interval>;
                        // Seeds the panel with the text of the first item of the first branch of
                        // persistent data, which holds the registered default until the user
                        // changes it, for example the red interval 30 to 230.
                        panel2.SetUserText(pm.PersistentData.Branches[0][0].Value.ToString());

                        doc.AddObject(panel2, false, int.MaxValue);
                        // Once the new object is wired as a source, it feeds the input in place of
                        // the persistent value.
                        param.AddSource(panel2);
                    }

                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];
                        var panel2 = new GH_Panel();
                        panel2.CreateAttributes();
                        panel2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 90, param.Attributes.Pivot.Y - 19);
                        panel2.Attributes.Bounds = new RectangleF(0f, 0f, 55f, 20f);
                        panel2.NickName = panel2.Name = param.Name;
                        panel2.Properties.DrawPaths = false;

                        var pm = param as GH_PersistentParam<GH_Interval>;
                        panel2.SetUserText(pm.PersistentData.Branches[0][0].Value.ToString());
                        doc.AddObject(panel2, false, int.MaxValue);
                        param.AddSource(panel2);
                    }

                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        var panel2 = new GH_Panel();
                        panel2.CreateAttributes();
                        panel2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 90, param.Attributes.Pivot.Y - 19);
                        panel2.Attributes.Bounds = new RectangleF(0f, 0f, 55f, 20f);
                        panel2.NickName = panel2.Name = param.Name;
                        panel2.Properties.DrawPaths = false;

                        var pm = param as GH_PersistentParam<GH_Interval>;
                        panel2.SetUserText(pm.PersistentData.Branches[0][0].Value.ToString());
                        doc.AddObject(panel2, false, int.MaxValue);
                        param.AddSource(panel2);
                    }

                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        var panel2 = new GH_Panel();
                        panel2.CreateAttributes();
                        panel2.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 90, param.Attributes.Pivot.Y - 19);
                        panel2.Attributes.Bounds = new RectangleF(0f, 0f, 55f, 20f);
                        panel2.NickName = panel2.Name = param.Name;
                        panel2.Properties.DrawPaths = false;

                        var pm = param as GH_PersistentParam<GH_Interval>;
                        panel2.SetUserText(pm.PersistentData.Branches[0][0].Value.ToString());
                        doc.AddObject(panel2, false, int.MaxValue);
                        param.AddSource(panel2);
                    }

                    // The iteration input gets a whole-number slider from 0 to 10 that starts at
                    // the persistent default of 1.
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var param = Params.Input[5];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.NickName = slider.Name = param.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 0;
                        var pm = param as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(pm.PersistentData.Branches[0][0].Value);


                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 210, param.Attributes.Pivot.Y - 10);

                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }

                    // The run input gets a toggle that carries the current persistent flag.
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var param = Params.Input[6];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.NickName = toggle.Name = param.Name;
                        var pm = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = pm.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);

                        doc.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle);
                    }

                    // Re-solves the component so it reads the new sources at once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(autoCreateSlidersItem);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // These default intervals make the filter change the image as soon as it runs; each
            // range is given in channel values from 0 to 255.
            pManager.AddIntervalParameter("红", "R", "Red", GH_ParamAccess.item, new Interval(30, 230));
            pManager.AddIntervalParameter("绿", "G", "Green", GH_ParamAccess.item, new Interval(50, 240));
            pManager.AddIntervalParameter("蓝", "B", "Blue", GH_ParamAccess.item, new Interval(10, 210));
            pManager.AddIntervalParameter("灰", "G", "Gray", GH_ParamAccess.item, new Interval(10, 210));
            // Iteration count; zero or a negative value skips the filter loop, so the output is an
            // unfiltered copy.
            pManager.AddIntegerParameter("迭代", "I", "Iteration", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);

        }

        /// <summary>
        /// If any input cannot be read, the solve ends with no output set.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap DM_Bmp = null;
            Interval redIn = new Interval();
            Interval greenIn = new Interval();
            Interval blueIn = new Interval();
            Interval grayIn = new Interval();
            int iterations = 0;
            bool run = false;

            if (!DA.GetData(0, ref DM_Bmp)) return;
            if (!DA.GetData(1, ref redIn)) return;
            if (!DA.GetData(2, ref greenIn)) return;
            if (!DA.GetData(3, ref blueIn)) return;
            if (!DA.GetData(4, ref grayIn)) return;
            if (!DA.GetData(5, ref iterations)) return;
            if (!DA.GetData(6, ref run)) return;

            // With run false, the input bitmap object passes through untouched.
            if (run)
            {
                Bitmap bmp = DM_Bmp.Bmp;
                // Filtering works on a clone, so the upstream bitmap is not changed in place.
                Bitmap bmpNew = (Bitmap)bmp.Clone();

                // LevelsLinear maps each input range linearly onto the output range, which is 0 to
                // 255 by default. With red 30 to 230, a red value of 130 becomes about (130 - 30)
                // * 255 / 200 ≈ 127. Values at or below 30 become 0, and values at or above 230
                // become 255. The gray range applies to grayscale images; the red, green and blue
                // ranges apply to colour images.
                Accord.Imaging.Filters.LevelsLinear filter = new Accord.Imaging.Filters.LevelsLinear();
                // set ranges for RGB
                filter.InRed = new Accord.IntRange((int)Convert.ToInt16(redIn.T0), (int)Convert.ToInt16(redIn.T1));
                // Convert.ToInt16 rounds each interval end to the nearest whole number and throws
                // for values outside the 16-bit range.
                filter.InGreen = new Accord.IntRange((int)Convert.ToInt16(greenIn.T0), (int)Convert.ToInt16(greenIn.T1));
                filter.InBlue = new Accord.IntRange((int)Convert.ToInt16(blueIn.T0), (int)Convert.ToInt16(blueIn.T1));
                filter.InGray = new Accord.IntRange((int)Convert.ToInt16(grayIn.T0), (int)Convert.ToInt16(grayIn.T1));

                // Each pass stretches the already stretched result again, so more iterations push
                // more channel values out to 0 or 255.
                for (int i = 0; i < iterations; i++)
                    filter.ApplyInPlace(bmpNew);

                // Wraps the filtered copy in a new DM_Bitmap for output.
                DM_Bmp = new DM_Bitmap(bmpNew);
            }
            DA.SetData(0, DM_Bmp);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null; //重载后无图标
            }
        }

        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved documents and must stay fixed.
            get { return new Guid("2F5D4381-6390-4CE4-B49C-ED8425E962BB"); }
        }
    }
}
