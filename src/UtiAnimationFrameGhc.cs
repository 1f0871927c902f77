/*
 * Turns an animation length in seconds and a frame rate into a total frame count, which is shown
 * in the component's message and passed out alongside the rate. A context menu item fills each
 * unconnected input with a panel holding that input's stored value. SetGhc then places a
 * UtiAnimationCounterGhc below and to the right of the outputs and wires its first input to the
 * frame-count output. It keeps one counter in counterExist, so a counter that was removed from the
 * document is restored rather than duplicated.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Grasshopper.Kernel.Special;

namespace RENRITIA.DMComponent
{
    public class UtiAnimationFrameGhc : GH_Component
    {
        /// <summary>
        /// These fields are set on each successful solve; when a read fails the method returns
        /// early and the previous values remain.
        /// </summary>
        private double frameRate;
        private double length;
        private double frameCount;
        /// <summary>
        /// Holds at most one counter, because one is added only when the list is empty.
        /// </summary>
        private List<UtiAnimationCounterGhc> counterExist = new List<UtiAnimationCounterGhc>();

        public UtiAnimationFrameGhc()
            : base("动画帧数", "AnimF",
                "Calculate frame count",
                "RENRITIA", "实用工具")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Follows the same restore-or-create pattern as the panels. A remembered counter missing
        /// from the document is repositioned, re-added and rewired. If none is remembered, a new
        /// one is built. A counter still in the document is left untouched.
        /// </summary>
        private void SetGhc()
        {
            if (counterExist.Count > 0)
            {
                if (OnPingDocument().FindObject<UtiAnimationCounterGhc>(counterExist[0].InstanceGuid, false) == null)
                {
                    // Places the counter 100 units right of and 105 below output F.
                    counterExist[0].Attributes.Pivot = new System.Drawing.PointF(
                                                Params.Output[0].Attributes.Pivot.X + 100,
                                                Params.Output[0].Attributes.Pivot.Y + 105);
                    this.ExpireSolution(true);
                    OnPingDocument().AddObject(counterExist[0], false, int.MaxValue);

                    // The counter's first input takes the frame count C, not the frame rate.
                    counterExist[0].Params.Input[0].AddSource(Params.Output[1]);
                    // Under full-name display, the counter and each of its input and output
                    // parameters get their full name as nickname.
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        counterExist[0].NickName = counterExist[0].Name;
                        foreach (var p in counterExist[0].Params.Input)
                        {
                            p.NickName = p.Name;
                        }
                        foreach (var p in counterExist[0].Params.Output)
                        {
                            p.NickName = p.Name;
                        }
                    }
                    this.ExpireSolution(true);
                }
            }
            if (counterExist.Count == 0)
            {
                UtiAnimationCounterGhc counter = new UtiAnimationCounterGhc();

                counter.CreateAttributes();
                counter.Attributes.Pivot = new System.Drawing.PointF(
                                            Params.Output[0].Attributes.Pivot.X + 100,
                                            Params.Output[0].Attributes.Pivot.Y + 105);
                this.ExpireSolution(true);
                OnPingDocument().AddObject(counter, false, int.MaxValue);
                counter.Params.Input[0].AddSource(Params.Output[1]);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    counter.NickName = counter.Name;
                    foreach (var p in counter.Params.Input)
                    {
                        p.NickName = p.Name;
                    }
                    foreach (var p in counter.Params.Output)
                    {
                        p.NickName = p.Name;
                    }
                }
                this.ExpireSolution(true);

                counterExist.Add(counter);
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem menuItem = new System.Windows.Forms.ToolStripMenuItem();
            menuItem.Text = "自动展开电池";
            menuItem.Click += (object o, EventArgs e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // Panels are added only to inputs with no source. Their text is the stored
                    // value, 2 for length and 25 for frame rate by default, so the result does not
                    // change when they are connected.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        var input = Params.Input[0];

                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = input.Name;
                        panel.NickName = input.Name;
                        panel.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Number> item = input as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(((GH_Number)item.PersistentData.Branches[0][0]).Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(
                                                input.Attributes.Pivot.X - 110,
                                                input.Attributes.Pivot.Y - 18);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);

                        doc.AddObject(panel, false, int.MaxValue);
                        input.AddSource(panel);
                    }

                    if (Params.Input[1].SourceCount == 0)
                    {
                        var input = Params.Input[1];

                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = input.Name;
                        panel.NickName = input.Name;
                        panel.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Number> item = input as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(((GH_Number)item.PersistentData.Branches[0][0]).Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(
                                                input.Attributes.Pivot.X - 110,
                                                input.Attributes.Pivot.Y - 18);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);

                        doc.AddObject(panel, false, int.MaxValue);
                        input.AddSource(panel);
                    }

                    SetGhc();

                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(menuItem);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Length (index 0) and frame rate (index 1) must stay in this order, because
            // SolveInstance and the menu read them by position.
            pManager.AddNumberParameter("时长", "L", "动画时长（秒）Length of animation (seccond)", GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("帧率", "F", "每秒帧数 Frame count of each second", GH_ParamAccess.item, 25);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("帧率", "F", "每秒帧数 Frame count of each second", GH_ParamAccess.item);
            pManager.AddNumberParameter("帧数", "C", "总帧数 Total frame count", GH_ParamAccess.item);
        }

        /// <summary>
        /// Length is read and checked before the frame rate, so an invalid length is reported first
        /// and the frame rate is not read at all. With the defaults of 2 s at 25 frames per second,
        /// the count is 50. The count is not rounded, so 1.5 s gives 37.5.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!DA.GetData(0, ref length)) { return; }
            if (length <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Length MUST > 0.");
                return;
            }
            if (!DA.GetData(1, ref frameRate)) { return; }
            if (frameRate <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Frame Rate MUST > 0.");
                return;
            }

            frameCount = length * frameRate;
            // The count is also displayed beneath the component on the canvas.
            base.Message = frameCount.ToString();

            DA.SetData(0, frameRate);
            DA.SetData(1, frameCount);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("AE5C73A3-CDA2-41E8-BE7D-E7358C4A3052");
    }

}
