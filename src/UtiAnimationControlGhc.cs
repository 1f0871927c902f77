/*
 * Maps a time value t onto a value between A0 and A1 over a sub-range [t0, t1] of the unit
 * interval, and reports the normalized progress through that sub-range. SolveInstance reads the
 * six inputs by position, validates t0 and t1, clamps t and interpolates, and emits NaN on both
 * outputs when R is false. A context menu item builds companion canvas objects. SetGhc attaches
 * one display panel to each output and tracks it in the two panel lists, so repeated clicks reuse
 * the same panel. Sliders and a toggle are then wired into any unconnected inputs from t0 onward,
 * seeded with the values those inputs already store.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using System.Windows.Forms;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Special;
using Bitmap = System.Drawing.Bitmap;
using Rectangle = System.Drawing.Rectangle;

namespace RENRITIA.DMComponent
{
    public class UtiAnimationControlGhc : GH_Component
    {
        /// <summary>
        /// Holds at most one panel, the one shown beside output A; SetGhc adds to the list only
        /// when it is empty, so index 0 is that panel once it has been created.
        /// </summary>
        private List<GH_Panel> panel0Exist = new List<GH_Panel>();
        /// <summary>
        /// Same role as panel0Exist, for the panel shown beside output R.
        /// </summary>
        private List<GH_Panel> panel1Exist = new List<GH_Panel>();

        public UtiAnimationControlGhc()
            : base("动画控制条", "AnimControl",
                "Animation control",
                "RENRITIA", "实用工具")
        {
        }

        /// <summary>
        /// Places the component in the secondary group of its ribbon tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Ensures each output has a panel wired to it, with three cases per output. With no panel
        /// yet, one is created, added and remembered. If a remembered panel is no longer in the
        /// document, that same object is repositioned, re-added and rewired. If a remembered panel
        /// is still in the document, it is left alone.
        /// </summary>
        private void SetGhc()
        {
            if (panel0Exist.Count > 0)
            {
                // FindObject with the stored InstanceGuid returns null only when the panel is no
                // longer in the document, so a panel still on the canvas is not added a second
                // time.
                if (OnPingDocument().FindObject<GH_Panel>(panel0Exist[0].InstanceGuid, false) == null)
                {
                    panel0Exist[0].Name = Params.Output[0].Name;
                    panel0Exist[0].NickName = Params.Output[0].Name;
                    panel0Exist[0].Properties.DrawPaths = false;
                    // Puts the panel 50 units right of and 18 above the output's pivot and sizes
                    // it to 60 by 20, so it sits just beside output A.
                    panel0Exist[0].Attributes.Pivot = new System.Drawing.PointF(
                                                Params.Output[0].Attributes.Pivot.X + 50,
                                                Params.Output[0].Attributes.Pivot.Y - 18);
                    panel0Exist[0].Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                    this.ExpireSolution(true);
                    // Re-adds the remembered panel object itself rather than a new one, so
                    // panel0Exist keeps referring to what is on the canvas.
                    OnPingDocument().AddObject(panel0Exist[0], false, int.MaxValue);

                    panel0Exist[0].AddSource(Params.Output[0]);

                    // When the canvas is set to show full names, the nickname is set to the full
                    // name so the panel label follows that setting.
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        panel0Exist[0].NickName = panel0Exist[0].Name;
                    }
                    this.ExpireSolution(true);
                }
            }
            // Checked after the restore branch: on the first call this creates the panel, and on
            // later calls it is skipped because the list already holds one.
            if (panel0Exist.Count == 0)
            {
                GH_Panel p = new GH_Panel();

                // Attributes must exist before Pivot and Bounds can be assigned on them.
                p.CreateAttributes();
                p.Name = Params.Output[0].Name;
                p.NickName = Params.Output[0].Name;
                p.Properties.DrawPaths = false;
                p.Attributes.Pivot = new System.Drawing.PointF(
                                            Params.Output[0].Attributes.Pivot.X + 50,
                                            Params.Output[0].Attributes.Pivot.Y - 18);
                p.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);

                this.ExpireSolution(true);
                this.ExpireSolution(true);
                OnPingDocument().AddObject(p, false, int.MaxValue);

                p.AddSource(Params.Output[0]);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    p.NickName = p.Name;
                }
                this.ExpireSolution(true);

                // Remembering the panel here lets later calls detect that it was removed and
                // restore it, instead of creating a second one.
                panel0Exist.Add(p);
            }

            // Same restore-or-create logic for output R, tracked in panel1Exist.
            if (this.panel1Exist.Count > 0)
            {
                if (this.OnPingDocument().FindObject<GH_Panel>(panel1Exist[0].InstanceGuid, false) == null)
                {
                    panel1Exist[0].Name = Params.Output[1].Name;
                    panel1Exist[0].NickName = Params.Output[1].Name;
                    panel1Exist[0].Properties.DrawPaths = false;
                    panel1Exist[0].Attributes.Pivot = new System.Drawing.PointF(
                                                Params.Output[1].Attributes.Pivot.X + 50,
                                                Params.Output[1].Attributes.Pivot.Y - 18);
                    panel1Exist[0].Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                    this.ExpireSolution(true);
                    OnPingDocument().AddObject(panel1Exist[0], false, int.MaxValue);

                    panel1Exist[0].AddSource(Params.Output[1]);

                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        panel1Exist[0].NickName = panel1Exist[0].Name;
                    }
                    this.ExpireSolution(true);
                }
            }
            if (panel1Exist.Count == 0)
            {
                GH_Panel p = new GH_Panel();

                p.CreateAttributes();
                p.Name = Params.Output[1].Name;
                p.NickName = Params.Output[1].Name;
                p.Properties.DrawPaths = false;
                p.Attributes.Pivot = new System.Drawing.PointF(
                                            Params.Output[1].Attributes.Pivot.X + 50,
                                            Params.Output[1].Attributes.Pivot.Y - 19);
                p.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);

                this.ExpireSolution(true);
                this.ExpireSolution(true);
                this.OnPingDocument().AddObject(p, false, int.MaxValue);

                p.AddSource(Params.Output[1]);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    p.NickName = p.Name;
                }
                this.ExpireSolution(true);

                panel1Exist.Add(p);
            }
        }

        /// <summary>
        /// Adds one menu item that lays out helper objects around the component; input t (index 0)
        /// is never given a helper by it.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem menuItem = new System.Windows.Forms.ToolStripMenuItem();
            menuItem.Text = "自动展开电池";
            menuItem.Click += (object o, EventArgs e) =>
            {
                var doc = OnPingDocument();
                // Nothing is built when the component is not on a document, since every new object
                // has to be added to one.
                if (doc != null)
                {
                    // The output panels are handled first. Each input below gets a helper only
                    // when it has no source, so clicking the item again adds nothing to inputs
                    // that are already wired.
                    SetGhc();
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var input = Params.Input[1];

                        // Slider for t0, ranged 0 to 1 with three decimals, which matches the [0,
                        // 1] range SolveInstance requires of t0 and t1.
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = input.Name;
                        slider.NickName = input.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 3;
                        GH_PersistentParam<GH_Number> item = input as GH_PersistentParam<GH_Number>;
                        // Seeds the slider with the first value of the input's persistent data, 0
                        // for t0 by default, so connecting it leaves the component's result as it
                        // was.
                        slider.SetSliderValue((decimal)((GH_Number)item.PersistentData.Branches[0][0]).Value);
                        // Placed 200 units left of and 10 above the input grip.
                        slider.Attributes.Pivot = new System.Drawing.PointF(
                                                input.Attributes.Pivot.X - 200,
                                                input.Attributes.Pivot.Y - 10);

                        doc.AddObject(slider, false, int.MaxValue);
                        input.AddSource(slider);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var input = Params.Input[2];

                        // Slider for t1, starting at its stored value, which defaults to 1.
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = input.Name;
                        slider.NickName = input.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 3;
                        GH_PersistentParam<GH_Number> item = input as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)((GH_Number)item.PersistentData.Branches[0][0]).Value);
                        slider.Attributes.Pivot = new System.Drawing.PointF(
                                                input.Attributes.Pivot.X - 200,
                                                input.Attributes.Pivot.Y - 10);

                        doc.AddObject(slider, false, int.MaxValue);
                        input.AddSource(slider);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var input = Params.Input[3];

                        // Slider for A0; its range is also 0 to 1, so A0 and A1 driven by these
                        // sliders stay within the unit interval.
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = input.Name;
                        slider.NickName = input.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 3;
                        GH_PersistentParam<GH_Number> item = input as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)((GH_Number)item.PersistentData.Branches[0][0]).Value);
                        slider.Attributes.Pivot = new System.Drawing.PointF(
                                                input.Attributes.Pivot.X - 200,
                                                input.Attributes.Pivot.Y - 10);

                        doc.AddObject(slider, false, int.MaxValue);
                        input.AddSource(slider);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var input = Params.Input[4];

                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = input.Name;
                        slider.NickName = input.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 3;
                        GH_PersistentParam<GH_Number> item = input as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)((GH_Number)item.PersistentData.Branches[0][0]).Value);
                        slider.Attributes.Pivot = new System.Drawing.PointF(
                                                input.Attributes.Pivot.X - 200,
                                                input.Attributes.Pivot.Y - 10);

                        doc.AddObject(slider, false, int.MaxValue);
                        input.AddSource(slider);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var input = Params.Input[5];

                        // R gets a toggle instead of a slider, placed 120 left of and 11 above the
                        // input and starting from the stored boolean, which is true by default.
                        var bool1 = new GH_BooleanToggle();
                        bool1.CreateAttributes();
                        bool1.Attributes.Pivot = new System.Drawing.PointF(
                                                input.Attributes.Pivot.X - 120,
                                                input.Attributes.Pivot.Y - 11);
                        bool1.Name = input.Name;
                        bool1.NickName = input.Name;
                        GH_PersistentParam<GH_Boolean> item = input as GH_PersistentParam<GH_Boolean>;
                        bool1.Value = ((GH_Boolean)item.PersistentData.Branches[0][0]).Value;

                        doc.AddObject(bool1, false, int.MaxValue);
                        input.AddSource(bool1);
                    }

                    // A final expiry recomputes the component with its new sources.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(menuItem);
        }

        /// <summary>
        /// Input positions 0 to 5 are fixed, because SolveInstance and the menu handler address
        /// inputs by index; reordering these calls would send values to the wrong variables.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // t has no default, so until something is connected DA.GetData fails and SolveInstance
            // returns without setting any output.
            pManager.AddNumberParameter("t", "t", "t", GH_ParamAccess.item);
            pManager.AddNumberParameter("t0", "t0", "t0", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("t1", "t1", "t1", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("A0", "A0", "A0", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("A1", "A1", "A1", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("R", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // A carries the interpolated value, and R carries the progress from 0 to 1 through
            // [t0, t1].
            pManager.AddNumberParameter("A", "A", "A", GH_ParamAccess.item);
            pManager.AddNumberParameter("R", "R", "R", GH_ParamAccess.item);
        }

        /// <summary>
        /// Any missing input stops the solve early. For example, with t0 = 0.2, t1 = 0.6, A0 = 10,
        /// A1 = 30 and t = 0.5, the fraction is (0.5 − 0.2) / 0.4 = 0.75, which gives A = 0.75 × 20
        /// + 10 = 25 and R = 0.75.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var t = double.NaN;
            var t0 = double.NaN;
            var t1 = double.NaN;
            var a0 = double.NaN;
            var a1 = double.NaN;
            var r = false;
            if (!DA.GetData(0, ref t)) { return; }
            if (!DA.GetData(1, ref t0)) { return; }
            if (!DA.GetData(2, ref t1)) { return; }
            if (!DA.GetData(3, ref a0)) { return; }
            if (!DA.GetData(4, ref a1)) { return; }
            if (!DA.GetData(5, ref r)) { return; }

            // Both bounds are checked against [0, 1] before their order is checked, so an
            // out-of-range value reports the range error first.
            if (t0 < 0 || t0 > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input t0 MUST be in [0, 1].");
                return;
            }
            if (t1 < 0 || t1 > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input t1 MUST be in [0, 1].");
                return;
            }
            if (t0 > t1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "t0 MUST < t1.");
                return;
            }

            // With t clamped to [0, 1], an input such as 1.4 behaves like 1 and −0.3 behaves like
            // 0.
            t = Math.Max(0, Math.Min(1, t));

            // Both outputs stay NaN when R is false, and NaN is what gets emitted in that case.
            var a = double.NaN;
            var rr = double.NaN;
            if (r)
            {
                // Before t0, A holds A0 and the progress is 0.
                if (t < t0)
                {
                    a = a0;
                    rr = 0;
                }
                // The closed range includes both ends, so t = t0 gives A0 and 0, and t = t1 gives
                // A1 and 1, matching the neighbouring branches.
                if (t >= t0 && t <= t1)
                {
                    a = (t - t0) / (t1 - t0) * (a1 - a0) + a0;
                    rr = (t - t0) / (t1 - t0) * 1 + 0;
                }
                // After t1, A holds A1 and the progress is 1.
                if (t > t1)
                {
                    a = a1;
                    rr = 1;
                }
            }

            DA.SetData(0, a);
            DA.SetData(1, rr);
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// The GUID identifies the component in saved definitions, so changing it would stop
        /// existing files from finding this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5D023FB5-491B-4673-8C23-4DD57F704C3C");
    }

}
