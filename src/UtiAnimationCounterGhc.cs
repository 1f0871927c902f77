/*
 * Drives a Grasshopper animation counter. SolveInstance reads eight inputs, advances a phase value
 * (control, plus control2 in mode 1) by the step according to one of nine play modes, and outputs
 * the counter, the counter divided by max, a mode label and the phase. AfterSolveInstance then
 * decides whether to go on: while started and unpaused, modes 0–3 and 8 stop once their run is
 * finished, and otherwise a started component asks the document to solve again after the interval,
 * so each scheduled solution is one animation frame. Counter state lives in fields that persist
 * between solutions, so any re-solve while started, unpaused and not reset advances one step. The
 * context menu can wire sliders, a button, toggles and display panels to the inputs and outputs,
 * or add a control component fed by the normalized output.
 */
namespace RENRITIA.DMComponent {
    using Grasshopper;
    using Grasshopper.Kernel;
    using Grasshopper.Kernel.Parameters;
    using Grasshopper.Kernel.Special;
    using Grasshopper.Kernel.Types;
    using Rhino.Geometry;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class UtiAnimationCounterGhc : GH_Component {
        /// <summary>
        /// Start input (index 6); when false, SolveInstance zeroes the state and AfterSolveInstance
        /// schedules nothing.
        /// </summary>
        private bool on;
        /// <summary>
        /// Reset input (index 4); while true the counter and both phase fields are zeroed on every
        /// solve, but rescheduling continues if started.
        /// </summary>
        private bool reset;
        /// <summary>
        /// Max input (index 0); SolveInstance rejects values of zero or less, so later divisions by
        /// max are nonzero.
        /// </summary>
        private double max;
        /// <summary>
        /// Interval in milliseconds (index 2), clamped to at least 1 before it is passed to
        /// ScheduleSolution.
        /// </summary>
        private int ms;
        private double step;
        /// <summary>
        /// Counter value sent to output 0; in modes 4 and 5 it is advanced from its own previous
        /// value rather than recomputed from control.
        /// </summary>
        private double c;
        private bool pause;
        /// <summary>
        /// Play mode (index 1), clamped to 0..8 before use.
        /// </summary>
        private int mode;
        /// <summary>
        /// Phase accumulator sent to output 3; the eased modes feed it through the cosine formula,
        /// and the stop checks in AfterSolveInstance compare it with max or 2 * max.
        /// </summary>
        private double control;
        /// <summary>
        /// Distance travelled in mode 1 only; it keeps rising while control turns around, so it
        /// decides the direction and the stop point.
        /// </summary>
        private double control2;
        /// <summary>
        /// Manual input (index 7); any value above zero overrides the animation with manual * max.
        /// </summary>
        private double manual;
        /// <summary>
        /// Holds at most one panel, the one wired to output 0 by SetGhc, so the same panel can be
        /// put back if it was removed from the canvas.
        /// </summary>
        private List<GH_Panel> panel0Exist = new List<GH_Panel>();
        /// <summary>
        /// Same as panel0Exist, for the panel on output 1.
        /// </summary>
        private List<GH_Panel> panel1Exist = new List<GH_Panel>();
        /// <summary>
        /// Seeds the per-click generator in the control-bar menu handler.
        /// </summary>
        private Random random = new Random();

        public UtiAnimationCounterGhc()
          : base("动画计时器", "AnimCounter", "Counter", "RENRITIA", "实用工具") {
        }

        public override GH_Exposure Exposure {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Callback for ScheduleSolution: expiring without recomputing marks this component so the
        /// scheduled solution re-runs it.
        /// </summary>
        private void ScheduleCallBack(GH_Document doc) {
            ExpireSolution(false);
        }

        /// <summary>
        /// Runs after SolveInstance and uses the fields it left to either stop the animation or
        /// schedule the next frame; each early return ends the animation because no solution is
        /// scheduled.
        /// </summary>
        protected override void AfterSolveInstance() {
            // Manual control pins both values and never schedules, so the animation halts until
            // manual goes back to zero.
            if (manual > 0) {
                c = manual * max;
                control = manual * max;
            } else {
                // End checks apply only while running; when paused they are skipped and the code
                // below keeps rescheduling, so a paused counter re-solves every interval without
                // moving.
                if (on && !pause) {
                    if (mode == 0) {
                        // Mode 0 trace with max 10 and step 1: the solve that outputs c = 10
                        // leaves control at 11, so here c >= max pins both to 10 and stops.
                        if (c >= max) {
                            control = max;
                            c = max;
                            return;
                        }
                    }
                    if (mode == 1) {
                        // Mode 1 trace with max 2 and step 1: control2 runs 1, 2, 3, 4, 5 while c
                        // runs 0, 1, 2, 1, 0; at control2 = 5 it exceeds 4, so everything returns
                        // to 0 and the run stops.
                        if (control2 > max * 2) {
                            control2 = 0;
                            control = 0;
                            c = 0;
                            return;
                        }
                    }
                    if (mode == 2) {
                        // Mode 2 eases from 0 to max over control 0..max; once control passes max
                        // the counter is held at max and the run stops.
                        if (control > max) {
                            control = 0;
                            c = max;
                            return;
                        }
                    }
                    if (mode == 3) {
                        // Mode 3 eases up and back down over control 0..2 * max, so passing 2 *
                        // max ends at 0.
                        if (control > max * 2) {
                            control = 0;
                            c = 0;
                            return;
                        }
                    }
                    // Jump to end is one-shot: SolveInstance already output max, and no next frame
                    // is scheduled.
                    if (mode == 8) {
                        control = 0;
                        c = max;
                        return;
                    }
                }
                // Modes 4–7 have no stop check, so while started they fall through to the
                // scheduling branch and repeat indefinitely.
                if (!on) {
                    control = 0;
                    c = 0;
                } else {
                    // A component not on a document has nothing to schedule on.
                    GH_Document doc = OnPingDocument();
                    if (doc == null) {
                        return;
                    }
                    doc.ScheduleSolution(ms, ScheduleCallBack);
                }
            }
        }

        /// <summary>
        /// Creates, or restores after deletion, a panel wired to output 0 and another wired to
        /// output 1, each placed 50 units right of the output grip; each list keeps the panel so
        /// later calls reuse it.
        /// </summary>
        private void SetGhc() {
            if (panel0Exist.Count > 0) {
                // The panel is re-added only if the document no longer holds it; a panel still on
                // the canvas is left alone.
                var existPanel0 = OnPingDocument().FindObject<GH_Panel>(panel0Exist[0].InstanceGuid, false);
                if (existPanel0 == null) {
                    panel0Exist[0].Name = Params.Output[0].Name;
                    panel0Exist[0].NickName = Params.Output[0].Name;
                    panel0Exist[0].Properties.DrawPaths = false;
                    // The panel pivot sits 50 units right of and 18 units above output 0's grip.
                    panel0Exist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 50, Params.Output[0].Attributes.Pivot.Y - 18);
                    panel0Exist[0].Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                    ExpireSolution(true);
                    // The same panel object is added back and rewired, so its settings survive the
                    // deletion.
                    _ = OnPingDocument().AddObject(panel0Exist[0], false);
                    _ = panel0Exist[0].AddSource(Params.Output[0]);
                    if (Grasshopper.CentralSettings.CanvasFullNames) {
                        panel0Exist[0].NickName = panel0Exist[0].Name;
                    }
                    ExpireSolution(true);
                }
            }
            // First call for output 0: build a new panel with display attributes before adding and
            // wiring it.
            if (panel0Exist.Count == 0) {
                var p1 = new GH_Panel();
                p1.CreateAttributes();
                p1.Name = Params.Output[0].Name;
                p1.NickName = Params.Output[0].Name;
                p1.Properties.DrawPaths = false;
                p1.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 50, Params.Output[0].Attributes.Pivot.Y - 18);
                p1.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                ExpireSolution(true);
                ExpireSolution(true);
                _ = OnPingDocument().AddObject(p1, false);
                _ = p1.AddSource(Params.Output[0]);
                if (Grasshopper.CentralSettings.CanvasFullNames) {
                    p1.NickName = p1.Name;
                }
                ExpireSolution(true);
                panel0Exist.Add(p1);
            }

            // Same restore logic as output 0, applied to the reparameterized output.
            if (panel1Exist.Count > 0) {
                var existPanel1 = OnPingDocument().FindObject<GH_Panel>(panel1Exist[0].InstanceGuid, false);
                if (existPanel1 == null) {
                    panel1Exist[0].Name = Params.Output[1].Name;
                    panel1Exist[0].NickName = Params.Output[1].Name;
                    panel1Exist[0].Properties.DrawPaths = false;
                    panel1Exist[0].Attributes.Pivot = new PointF(Params.Output[1].Attributes.Pivot.X + 50, Params.Output[1].Attributes.Pivot.Y - 18);
                    panel1Exist[0].Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                    ExpireSolution(true);
                    _ = OnPingDocument().AddObject(panel1Exist[0], false);
                    _ = panel1Exist[0].AddSource(Params.Output[1]);
                    if (Grasshopper.CentralSettings.CanvasFullNames) {
                        panel1Exist[0].NickName = panel1Exist[0].Name;
                    }
                    ExpireSolution(true);
                }
            }
            // First call for output 1; the panel here sits 19 units above the grip.
            if (panel1Exist.Count == 0) {
                var p1 = new GH_Panel();
                p1.CreateAttributes();
                p1.Name = Params.Output[1].Name;
                p1.NickName = Params.Output[1].Name;
                p1.Properties.DrawPaths = false;
                p1.Attributes.Pivot = new PointF(Params.Output[1].Attributes.Pivot.X + 50, Params.Output[1].Attributes.Pivot.Y - 19);
                p1.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                ExpireSolution(true);
                ExpireSolution(true);
                _ = OnPingDocument().AddObject(p1, false);
                _ = p1.AddSource(Params.Output[1]);
                if (Grasshopper.CentralSettings.CanvasFullNames) {
                    p1.NickName = p1.Name;
                }
                ExpireSolution(true);
                panel1Exist.Add(p1);
            }
        }

        /// <summary>
        /// Adds two context menu items: one wires input controls and output panels, the other adds
        /// a control component.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) {
            var ExtraMenuItem_1 = new ToolStripMenuItem();
            ExtraMenuItem_1.Text = "自动展开电池";
            ExtraMenuItem_1.Click += (object o, EventArgs e) => {
                GH_Document doc = this.OnPingDocument();
                if (doc != null) {
                    // Each input gets a control only when nothing is connected, so repeated clicks
                    // do not duplicate wiring; input 1 (mode) is never given one.
                    if (this.Params.Input[0].SourceCount == 0) {
                        var p = this.Params.Input[0];
                        var s = new GH_NumberSlider();
                        s.CreateAttributes();
                        s.Name = p.Name;
                        s.NickName = p.Name;
                        s.Slider.Minimum = 0;
                        s.Slider.Maximum = 1000;
                        s.Slider.DecimalPlaces = 0;
                        // The slider starts at the input's stored value, read from the first item
                        // of its persistent data, which registration gives a default.
                        var num = p as GH_PersistentParam<GH_Number>;
                        s.SetSliderValue((decimal)num.PersistentData.Branches[0][0].Value);
                        s.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 210, p.Attributes.Pivot.Y - 10);
                        _ = doc.AddObject(s, false);
                        _ = p.AddSource(s);
                    }
                    // Interval slider runs 1..1000 with no decimals, matching the lower clamp of 1
                    // ms.
                    if (this.Params.Input[2].SourceCount == 0) {
                        var p = this.Params.Input[2];
                        var s = new GH_NumberSlider();
                        s.CreateAttributes();
                        s.Name = p.Name;
                        s.NickName = p.Name;
                        s.Slider.Minimum = 1;
                        s.Slider.Maximum = 1000;
                        s.Slider.DecimalPlaces = 0;
                        var num = p as GH_PersistentParam<GH_Integer>;
                        s.SetSliderValue((decimal)num.PersistentData.Branches[0][0].Value);
                        s.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 210, p.Attributes.Pivot.Y - 10);
                        _ = doc.AddObject(s, false);
                        _ = p.AddSource(s);
                    }
                    // Step slider runs 1..10 in whole numbers.
                    if (this.Params.Input[3].SourceCount == 0) {
                        var p = this.Params.Input[3];
                        var s = new GH_NumberSlider();
                        s.CreateAttributes();
                        s.Name = p.Name;
                        s.NickName = p.Name;
                        s.Slider.Minimum = 1;
                        s.Slider.Maximum = 10;
                        s.Slider.DecimalPlaces = 0;
                        var num = p as GH_PersistentParam<GH_Number>;
                        s.SetSliderValue((decimal)num.PersistentData.Branches[0][0].Value);
                        s.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 210, p.Attributes.Pivot.Y - 10);
                        _ = doc.AddObject(s, false);
                        _ = p.AddSource(s);
                    }
                    // Reset gets a button rather than a toggle, so it is true only while pressed.
                    if (this.Params.Input[4].SourceCount == 0) {
                        var p = this.Params.Input[4];
                        var s = new GH_ButtonObject();
                        s.CreateAttributes();
                        s.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 140, p.Attributes.Pivot.Y - 11);
                        s.Name = p.Name;
                        s.NickName = p.Name;
                        _ = doc.AddObject(s, false);
                        _ = p.AddSource(s);
                    }
                    // Pause and Start (inputs 5 and 6) get toggles set to the inputs' current
                    // values.
                    if (this.Params.Input[5].SourceCount == 0) {
                        var p = this.Params.Input[5];
                        var s = new GH_BooleanToggle();
                        s.CreateAttributes();
                        s.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 140, p.Attributes.Pivot.Y - 11);
                        s.Name = p.Name;
                        s.NickName = p.Name;
                        var num = p as GH_PersistentParam<GH_Boolean>;
                        s.Value = num.PersistentData.Branches[0][0].Value;
                        _ = doc.AddObject(s, false);
                        _ = p.AddSource(s);
                    }
                    if (this.Params.Input[6].SourceCount == 0) {
                        var p = this.Params.Input[6];
                        var s = new GH_BooleanToggle();
                        s.CreateAttributes();
                        s.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 140, p.Attributes.Pivot.Y - 11);
                        s.Name = p.Name;
                        s.NickName = p.Name;
                        var num = p as GH_PersistentParam<GH_Boolean>;
                        s.Value = num.PersistentData.Branches[0][0].Value;
                        _ = doc.AddObject(s, false);
                        _ = p.AddSource(s);
                    }
                    // Manual slider runs 0..1 with three decimals, matching its use as a fraction
                    // of max.
                    if (this.Params.Input[7].SourceCount == 0) {
                        var p = this.Params.Input[7];
                        var s = new GH_NumberSlider();
                        s.CreateAttributes();
                        s.Name = p.Name;
                        s.NickName = p.Name;
                        s.Slider.Minimum = 0;
                        s.Slider.Maximum = 1;
                        s.Slider.DecimalPlaces = 3;
                        var num = p as GH_PersistentParam<GH_Number>;
                        s.SetSliderValue((decimal)num.PersistentData.Branches[0][0].Value);
                        s.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 210, p.Attributes.Pivot.Y - 10);
                        _ = doc.AddObject(s, false);
                        _ = p.AddSource(s);
                    }
                    // Panels are added after the inputs are wired, then a full re-solve shows the
                    // new values.
                    SetGhc();
                    ExpireSolution(true);
                }
            };
            _ = menu.Items.Add(ExtraMenuItem_1);
            var ExtraMenuItem_2 = new ToolStripMenuItem();
            ExtraMenuItem_2.Text = "添加-动画控制条";
            ExtraMenuItem_2.Click += (object o, EventArgs e) => {
                // A fresh generator seeded from the shared one gives random offsets of 0..99 in
                // each direction, so repeated adds do not land on the same spot.
                Random r = new Random(random.Next(100));
                var s = new UtiAnimationControlGhc();
                // The new component sits 250–349 units right of and 200–299 units below output 0's
                // grip.
                s.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 250 + r.Next(100), Params.Output[0].Attributes.Pivot.Y + 200 + r.Next(100));
                ExpireSolution(true);
                _ = OnPingDocument().AddObject(s, false);
                // Output 1 is the counter divided by max, so the added component's first input
                // receives a value between 0 and 1.
                _ = s.Params.Input[0].AddSource(Params.Output[1]);
                // With full names shown on the canvas, the new component and its parameters
                // display their full names instead of nicknames.
                if (Grasshopper.CentralSettings.CanvasFullNames) {
                    s.NickName = s.Name;
                    foreach (IGH_Param i in s.Params.Input) {
                        i.NickName = i.Name;
                    }
                    foreach (IGH_Param i in s.Params.Output) {
                        i.NickName = i.Name;
                    }
                }
                ExpireSolution(true);
            };
            _ = menu.Items.Add(ExtraMenuItem_2);
        }

        /// <summary>
        /// Input order fixes the indices that SolveInstance and the menu handler use: 0 max, 1
        /// mode, 2 interval, 3 step, 4 reset, 5 pause, 6 start, 7 manual.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            _ = pManager.AddNumberParameter("最大", "M", "Max count", GH_ParamAccess.item, 10);
            // Modes 0–3 run once and stop, 4–7 repeat while started, and 8 jumps to max; even
            // modes move at a constant rate and odd ones use the cosine easing, except 8.
            _ = pManager.AddIntegerParameter("模式", "M", "播放模式。 Play mode: " +
                "0 - Normal forward, " +
                "1 - Normal forward & return, " +
                "2 - Pendulum forward, " +
                "3 - Pendulum forward & return, " +
                "4 - Normal forward non-stop, " +
                "5 - Normal forward & return non-stop, " +
                "6 - Pendulum forward non-stop, " +
                "7 - Pendulum forward & return non-stop, " +
                "8 - Jump to end", GH_ParamAccess.item, 0);
            _ = pManager.AddIntegerParameter("时隔", "T", "Time interval (ms) 计数间隔（毫秒）", GH_ParamAccess.item, 1);
            _ = pManager.AddNumberParameter("步长", "S", "Step interval", GH_ParamAccess.item, 1);
            _ = pManager.AddBooleanParameter("重置", "R", "True = Reset", GH_ParamAccess.item, false);
            _ = pManager.AddBooleanParameter("暂停", "P", "True = Pause, False = Continue", GH_ParamAccess.item, false);
            _ = pManager.AddBooleanParameter("开始", "S", "True = Start, False = Stop", GH_ParamAccess.item, false);
            _ = pManager.AddNumberParameter("手动", "M", "Manual control", GH_ParamAccess.item, 0);
            // Named values let the mode input offer the nine modes by label.
            var param_Integer = (Param_Integer)pManager[1];
            param_Integer.AddNamedValue("0 - 匀速单程", 0);
            param_Integer.AddNamedValue("1 - 匀速往返", 1);
            param_Integer.AddNamedValue("2 - 摆锤单程", 2);
            param_Integer.AddNamedValue("3 - 摆锤往返", 3);
            param_Integer.AddNamedValue("4 - 匀速单程不停重复", 4);
            param_Integer.AddNamedValue("5 - 匀速往返不停重复", 5);
            param_Integer.AddNamedValue("6 - 摆锤单程不停重复", 6);
            param_Integer.AddNamedValue("7 - 摆锤往返不停重复", 7);
            param_Integer.AddNamedValue("8 - 到底", 8);
        }

        /// <summary>
        /// Outputs are 0 counter, 1 counter divided by max, 2 mode label, 3 raw phase; the indices
        /// match the SetData calls.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            _ = pManager.AddNumberParameter("数", "C", "Counter", GH_ParamAccess.item);
            _ = pManager.AddNumberParameter("参", "R", "Reparameterize", GH_ParamAccess.item);
            _ = pManager.AddTextParameter("模", "M", "Mode", GH_ParamAccess.item);
            _ = pManager.AddNumberParameter("控", "C", "Control", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads the inputs, returning early on any missing one, then advances the state by one
        /// step for the chosen mode and writes the outputs.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA) {
            if (!DA.GetData(0, ref max)) {
                return;
            }

            if (max <= 0) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Max MUST > 0.");
                return;
            }

            if (!DA.GetData(1, ref mode)) {
                return;
            }

            // Out-of-range modes are clamped rather than rejected, e.g. 12 becomes 8 and -1
            // becomes 0.
            mode = Math.Max(0, Math.Min(8, mode));

            if (!DA.GetData(2, ref ms)) {
                return;
            }

            ms = Math.Max(1, ms);

            if (!DA.GetData(3, ref step)) {
                return;
            }

            if (step <= 0) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Step MUST > 0.");
                return;
            }

            if (!DA.GetData(4, ref reset)) {
                return;
            }

            if (!DA.GetData(5, ref pause)) {
                return;
            }

            if (!DA.GetData(6, ref on)) {
                return;
            }

            if (!DA.GetData(7, ref manual)) {
                return;
            }

            // Label text for output 2 and the component message; the clamp above ensures one of
            // the nine cases matches.
            string s = null;

            if (mode == 0) {
                s = "匀速单程";
            }

            if (mode == 1) {
                s = "匀速往返";
            }

            if (mode == 2) {
                s = "摆锤单程";
            }

            if (mode == 3) {
                s = "摆锤往返";
            }

            if (mode == 4) {
                s = "匀速单程不停重复";
            }

            if (mode == 5) {
                s = "匀速往返不停重复";
            }

            if (mode == 6) {
                s = "摆锤单程不停重复";
            }

            if (mode == 7) {
                s = "摆锤往返不停重复";
            }

            if (mode == 8) {
                s = "到底";
            }

            this.Message = s;
            DA.SetData(2, s);

            // Pausing or manual control freezes the state; reset and stop are applied afterwards,
            // so they win over any step taken here.
            if (!pause && manual == 0) {
                // Mode 0 reports the phase before adding the step, so the first frame shows 0.
                if (mode == 0) {
                    c = control;
                    control += step;
                    if (c > max) {
                        c = max;
                    }
                }

                // control2 counts total travel; once it passes max, control steps back down.
                if (mode == 1) {
                    c = control;
                    control2 += step;
                    if (control2 <= max) {
                        control += step;
                    } else {
                        control -= step;
                    }
                }

                if (mode == 2) {
                    // The expression equals (1 - cos(pi * control / max)) * max / 2: control 0
                    // gives 0, control max/2 gives max/2, and control max gives max.
                    c = (Math.Cos((control * 0.5 / max * 2 * Math.PI) - Math.PI) + 1) * max * 0.5;
                    if (control > max) {
                        c = max;
                    }

                    control += step;
                }

                // Without a clamp the same curve returns to 0 at control = 2 * max.
                if (mode == 3) {
                    c = (Math.Cos((control * 0.5 / max * 2 * Math.PI) - Math.PI) + 1) * max * 0.5;
                    control += step;
                }

                // Trace with max 10 and step 3: c goes 3, 6, 9, then 12 exceeds max and wraps to
                // 0.
                if (mode == 4) {
                    control += step;
                    c += step;
                    if (c > max) {
                        c = 0;
                    }
                }

                // Trace with max 2 and step 1: c goes 1, 2, 1, 0, and the zero check then restarts
                // the cycle from control 0.
                if (mode == 5) {
                    control += step;
                    if (control <= max) {
                        c += step;
                    } else {
                        c -= step;
                    }

                    if (c <= 0) {
                        control = 0;
                        c = 0;
                    }
                }

                // Phase wraps to 0 after passing max, so the eased counter repeatedly rises from 0
                // to max.
                if (mode == 6) {
                    control += step;
                    if (control > max) {
                        control = 0;
                        c = 0;
                    }

                    c = (Math.Cos((control * 0.5 / max * 2 * Math.PI) - Math.PI) + 1) * max * 0.5;
                }

                // Phase wraps at 2 * max, giving repeated 0 to max to 0 swings.
                if (mode == 7) {
                    control += step;
                    if (control >= max * 2) {
                        control = 0;
                        c = 0;
                    }

                    c = (Math.Cos((control * 0.5 / max * 2 * Math.PI) - Math.PI) + 1) * max * 0.5;
                }

                if (mode == 8) {
                    c = max;
                }
            }

            // If either phase field reaches double.MaxValue, all state is zeroed.
            if (control2 == double.MaxValue || control == double.MaxValue) {
                c = 0;
                control = 0;
                control2 = 0;
            }

            // Stopping or resetting discards any progress made above, so the next start begins at
            // 0.
            if (!on || reset) {
                c = 0;
                control = 0;
                control2 = 0;
            }

            // Manual control is applied last, so it overrides stop and reset; manual 0.5 with max
            // 10 gives counter 5 and output 1 of 0.5.
            if (manual > 0) {
                c = manual * max;
                control = manual * max;
                control2 = 0;
                this.Message = "手动控制";
            }

            DA.SetData(0, c);
            // Max was checked to be above zero, so this division is defined.
            DA.SetData(1, c / max);
            DA.SetData(3, control);
        }

        protected override System.Drawing.Bitmap Icon {
            get { return null; }
        }

        /// <summary>
        /// Grasshopper uses this fixed identifier to match saved components to this class.
        /// </summary>
        public override Guid ComponentGuid {
            get { return new Guid("8729A636-9698-48BF-9709-A7146ADB7A8D"); }
        }
    }
}
