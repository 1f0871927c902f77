/*
 * Advances a counter by one step per solve and outputs both the step and the step divided by the
 * range. The count lives in the control and number fields, so it persists between solves and
 * changes only when the component recomputes. A changing value arriving on the trigger input
 * causes such a recompute, although SolveInstance never reads that input. The mode input sets the
 * behaviour at the range end, pause holds the count, and reset zeroes it after the step. A
 * right-click menu item wires helper objects to unconnected inputs and adds a timer through Set.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// UtiStepsGhc类
    /// </summary>

    public class UtiStepsGhc : GH_Component
    {
        /// <summary>
        /// Remembers the timer made by the menu item, so a later click can re-add that same timer
        /// if it has been removed from the document instead of making another.
        /// </summary>
        public List<Grasshopper.Kernel.Special.GH_Timer> timerExist = new List<Grasshopper.Kernel.Special.GH_Timer>();
        /// <summary>
        /// control counts solves since the last reset or wrap and drives the mode logic, while
        /// number is the step that is output; both start at 0 and survive between solves.
        /// </summary>
        double control = 0;
        double number = 0;

        public UtiStepsGhc() : base("自走", "Steps", "Step counter, need use Trigger(Counter) to run", "RENRITIA", "实用工具") { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Places the given timer 20 units left of and 20 below the grip of the given input, adds
        /// it to the current document and recomputes.
        /// </summary>
        public void Set(Grasshopper.Kernel.Special.GH_Timer component, int input)
        {
            component.Attributes.Pivot = new System.Drawing.PointF(base.Params.Input[input].Attributes.Pivot.X - 20,
                    base.Params.Input[input].Attributes.Pivot.Y + 20);
            OnPingDocument().AddObject(component, false);
            ExpireSolution(true);
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = base.OnPingDocument();
                if (doc == null) { return; }
                // Input 0, the range, gets an integer slider from 0 to 60 seeded with its
                // persisted value; a value of 0 still becomes a range of 1 in the solve.
                if (base.Params.Input[0].SourceCount == 0)
                {
                    IGH_Param inputRange = base.Params.Input[0] as IGH_Param;
                    Grasshopper.Kernel.Special.GH_NumberSlider numSlider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                    numSlider.CreateAttributes();
                    numSlider.Name = inputRange.Name;
                    numSlider.NickName = inputRange.Name;
                    numSlider.Slider.Minimum = 0;
                    numSlider.Slider.Maximum = 60;
                    numSlider.Slider.DecimalPlaces = 0;
                    var paramRange = inputRange as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                    numSlider.SetSliderValue(paramRange.PersistentData.Branches[0][0].Value);
                    numSlider.Attributes.Pivot = new System.Drawing.PointF(inputRange.Attributes.Pivot.X - 210,
                        inputRange.Attributes.Pivot.Y - 10);
                    doc.AddObject(numSlider, false);
                    inputRange.AddSource(numSlider);
                }
                // Input 1, the mode, is wired from the first output of a new UtiAutoValueListGhc.
                if (base.Params.Input[1].SourceCount == 0)
                {
                    IGH_Param inputCounter = base.Params.Input[1] as IGH_Param;
                    UtiAutoValueListGhc valueList = new UtiAutoValueListGhc();
                    valueList.CreateAttributes();
                    valueList.Attributes.Pivot = new System.Drawing.PointF(inputCounter.Attributes.Pivot.X - 140,
                        inputCounter.Attributes.Pivot.Y - 11);
                    doc.AddObject(valueList, false);
                    inputCounter.AddSource(valueList.Params.Output[0]);
                }
                // Input 2, reset, gets a button, which outputs true only while pressed, so one
                // press zeroes the counter for the solves it is held.
                if (base.Params.Input[2].SourceCount == 0)
                {
                    IGH_Param inputReset = base.Params.Input[2] as IGH_Param;
                    Grasshopper.Kernel.Special.GH_ButtonObject booView = new Grasshopper.Kernel.Special.GH_ButtonObject();
                    booView.CreateAttributes();
                    booView.Attributes.Pivot = new System.Drawing.PointF(inputReset.Attributes.Pivot.X - 140,
                        inputReset.Attributes.Pivot.Y - 11);
                    booView.Name = inputReset.Name;
                    booView.NickName = inputReset.Name;
                    doc.AddObject(booView, false);
                    inputReset.AddSource(booView);
                }
                // Input 3, pause, gets a toggle seeded with its persisted value.
                if (base.Params.Input[3].SourceCount == 0)
                {
                    IGH_Param inputReset = base.Params.Input[3] as IGH_Param;
                    Grasshopper.Kernel.Special.GH_BooleanToggle booReset = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                    booReset.CreateAttributes();
                    booReset.Attributes.Pivot = new System.Drawing.PointF(inputReset.Attributes.Pivot.X - 140,
                        inputReset.Attributes.Pivot.Y - 11);
                    booReset.Name = inputReset.Name;
                    booReset.NickName = inputReset.Name;
                    var param = inputReset as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                    booReset.Value = param.PersistentData.Branches[0][0].Value;
                    doc.AddObject(booReset, false);
                    inputReset.AddSource(booReset);
                }
                // Input 4, the trigger, is wired from the first output of a new
                // UtiAnimationCounterGhc placed below and to the left.
                if (base.Params.Input[4].SourceCount == 0)
                {
                    IGH_Param inputTrigger = base.Params.Input[4] as IGH_Param;
                    UtiAnimationCounterGhc animationCounter = new UtiAnimationCounterGhc();
                    animationCounter.Attributes.Pivot = new System.Drawing.PointF(inputTrigger.Attributes.Pivot.X - 90,
                        inputTrigger.Attributes.Pivot.Y + 33);
                    doc.AddObject(animationCounter, false);
                    inputTrigger.AddSource(animationCounter.Params.Output[0]);

                    // When the canvas shows full names, the counter's nickname and its parameters'
                    // nicknames are set to their full names to match.
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        animationCounter.NickName = animationCounter.Name;
                        foreach (IGH_Param param in animationCounter.Params.Input)
                        {
                            param.NickName = param.Name;
                        }
                        foreach (IGH_Param param in animationCounter.Params.Output)
                        {
                            param.NickName = param.Name;
                        }
                    }
                }
                // A 60 by 20 panel is placed to the right of the step output and wired from it, so
                // the current step is visible on the canvas.
                if (base.Params.Output[0].SourceCount == 0)
                {
                    IGH_Param panel = base.Params.Output[0] as IGH_Param;
                    Grasshopper.Kernel.Special.GH_Panel numSlider = new Grasshopper.Kernel.Special.GH_Panel();
                    numSlider.CreateAttributes();
                    numSlider.Name = panel.Name;
                    numSlider.NickName = panel.Name;
                    numSlider.Properties.DrawPaths = false;
                    numSlider.Attributes.Pivot = new System.Drawing.PointF(panel.Attributes.Pivot.X + 50,
                        panel.Attributes.Pivot.Y - 18);
                    numSlider.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                    doc.AddObject(numSlider, false);
                    numSlider.AddSource(base.Params.Output[0]);
                }

                // If a timer was made earlier but FindObject no longer finds it by its
                // InstanceGuid, the stored timer is added back through Set. If none was made yet,
                // a new one is created, added and remembered. If the stored timer is still in the
                // document, nothing is added.
                if (timerExist.Count > 0)
                {
                    if (doc.FindObject<Grasshopper.Kernel.Special.GH_Timer>(timerExist[0].InstanceGuid, false) == null)
                        Set(timerExist[0], 4);
                }
                if (timerExist.Count == 0)
                {
                    var inputWidth = new Grasshopper.Kernel.Special.GH_Timer();
                    inputWidth.CreateAttributes();
                    Set(inputWidth, 4);
                    timerExist.Add(inputWidth);
                }
                ExpireSolution(true);
            };
            menu.Items.Add(item);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager) //register input plug
        {
            pManager.AddIntegerParameter("最大", "R", "Range of steps", GH_ParamAccess.item, 10);
            // Named values below list the five end behaviours in the mode input's menu.
            pManager.AddIntegerParameter("模式", "M", "0 - Stop at end, 1 - Restart loop, 2 - Turn back, 3 - Pendulum, 4 - Return 0", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("重置", "R", "Reset step to 1, if Reset_ON is on", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("暂停", "P", "Pause walking", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("触发", "T", "Use a changing number to trigger", GH_ParamAccess.item, 0);
            Grasshopper.Kernel.Parameters.Param_Integer paramM =
                pManager[1] as Grasshopper.Kernel.Parameters.Param_Integer;
            paramM.AddNamedValue("0 - 停在终点", 0);
            paramM.AddNamedValue("1 - 从头开始", 1);
            paramM.AddNamedValue("2 - 往返", 2);
            paramM.AddNamedValue("3 - 摆锤", 3);
            paramM.AddNamedValue("4 - 停在起点", 4);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) //register output plug
        {
            pManager.AddNumberParameter("步数", "S", "Step", GH_ParamAccess.item);
            pManager.AddNumberParameter("参化", "R", "Reparameterize", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //hub
            int mainRange = 0;
            int mainMode = 0;
            bool mainReset = false;
            bool inputPaused = false;

            //input data from Grasshopper
            if (!DA.GetData(0, ref mainRange)) { return; }
            // Range is at least 1 and mode is limited to 0 through 4, so the final division never
            // divides by zero and every mode value reaches a switch case.
            mainRange = Math.Max(1, mainRange);
            if (!DA.GetData(1, ref mainMode)) { return; }
            mainMode = Math.Max(0, Math.Min(4, mainMode));
            if (!DA.GetData(2, ref mainReset)) { return; }
            if (!DA.GetData(3, ref inputPaused)) { return; }

            //process data
            if (inputPaused)
            {
                // While paused, neither field moves, so the outputs repeat the last step; the
                // reset below still applies.
                control += 0;
                number += 0;
            }
            else
            {
                switch (mainMode)
                {
                    // Mode 0 with range 3 gives 1, 2, 3 and then stays at 3, since control keeps
                    // growing past the range.
                    case 0:
                        control += 1;
                        if (control >= mainRange)
                            number = mainRange;
                        else
                            number += 1;
                        break;
                    // Mode 1 decides on number alone: with range 3 it gives 1, 2, 3, 0, 1 and so
                    // on, wrapping once the range is reached.
                    case 1:
                        control += 1;
                        if (number == mainRange)
                            number = 0;
                        else
                            number += 1;
                        break;
                    // Mode 2 climbs while control is within the range and then falls; with range 3
                    // it gives 1, 2, 3, 2, 1, 0, and the drop below 1 zeroes both fields so the
                    // next solve starts again at 1.
                    case 2:
                        control += 1;
                        if (control <= mainRange)
                            number += 1;
                        else
                            number += -1;

                        if (number < 1)
                        {
                            control = 0;
                            number = 0;
                        }
                        break;
                    // Mode 3 follows a cosine with a period of two ranges, number =
                    // (cos(control·π/range − π) + 1)·range/2. With range 4, control 1 gives about
                    // 0.59, control 4 gives 4 and control 8 gives 0, so the output is fractional
                    // and rises and falls smoothly.
                    case 3:
                        control += 1;
                        number = (Math.Cos(control * 0.5 / Convert.ToDouble(mainRange) * 2.0 * Math.PI - Math.PI) + 1)
                            * Convert.ToDouble(mainRange) * 0.5;
                        break;
                    // Mode 4 counts up to one below the range, then drops to 0 and stays there:
                    // with range 3 it gives 1, 2, 0, 0.
                    case 4:
                        control += 1;
                        if (control >= mainRange)
                            number = 0;
                        else
                            number += 1;
                        break;
                }
            }
            // Reset runs after the step, so a solve with reset on outputs 0, and the next solve
            // without it outputs the first step again.
            if (mainReset)
            {
                control = 0;
                number = 0;
            }
            // The second output is the step as a fraction of the range; for example, step 2 of
            // range 4 gives 0.5, and in mode 0 it ends at 1.
            double inputR = number / mainRange;

            //output data to Grasshopper
            DA.SetData(0, number);
            DA.SetData(1, inputR);
        }

        protected override System.Drawing.Bitmap Icon => null; //Icon: 24x24 pixels
        public override Guid ComponentGuid => new Guid("5178917d-f4af-4833-9ce8-7bc1471df295"); //message searching locations
    }
}
