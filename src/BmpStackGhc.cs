/*
 * Grasshopper component that overlays bitmap B on bitmap A at a given upper-left position and
 * outputs the composite at A's size. SolveInstance clamps the position into A's bounds, reports an
 * error when B is wider or taller than A, and draws only when R is true; otherwise A passes
 * through. The context menu item adds 0 to 1000 sliders for the two position inputs and a toggle
 * for R when they are unconnected, then recomputes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;

using Grasshopper.Kernel.Special;

using Grasshopper.Kernel.Types;

using Grasshopper.GUI.Canvas;

using Grasshopper.GUI;

namespace RENRITIA.DMComponent
{
    public class BmpStackGhc : GH_Component
    {
        public BmpStackGhc()
          : base("位图叠加", "BmpStack",
              "Stack two bitmap",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Only inputs 2, 3 and 4 get controls; the two bitmap inputs are left for the user to
        /// wire.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = this.OnPingDocument();
                if (doc != null)
                {
                    //Inputs
                    //X and Y Sliders
                    if (this.Params.Input[2].SourceCount == 0)
                    {
                        // Whole-number position slider from 0 to 1000. No value is set, so it
                        // starts at the slider's own default rather than the parameter's stored
                        // value.
                        Grasshopper.Kernel.IGH_Param param = this.Params.Input[2];
                        GH_NumberSlider mySlider = new GH_NumberSlider();
                        mySlider.CreateAttributes();
                        mySlider.Name = param.Name;
                        mySlider.NickName = param.Name;
                        mySlider.Slider.Minimum = 0;
                        mySlider.Slider.Maximum = 1000;
                        mySlider.Slider.DecimalPlaces = 0;
                        var p = param as GH_PersistentParam<GH_Integer>;

                        // Placed 200 units left of and 10 units above the input grip, the same
                        // layout the edge-shrink component uses.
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
                        mySlider.Slider.Minimum = 0;
                        mySlider.Slider.Maximum = 1000;
                        mySlider.Slider.DecimalPlaces = 0;
                        var p = param as GH_PersistentParam<GH_Integer>;

                        mySlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(mySlider, false);
                        param.AddSource(mySlider);
                    }

                    //Runner
                    if (this.Params.Input[4].SourceCount == 0)
                    {
                        // Toggle copies the stored R value, which defaults to true here, so the
                        // component draws as soon as the bitmaps are wired.
                        Grasshopper.Kernel.IGH_Param param = this.Params.Input[4];
                        GH_BooleanToggle myToggle = new GH_BooleanToggle();
                        myToggle.CreateAttributes();
                        myToggle.Name = param.Name;
                        myToggle.NickName = param.Name;
                        var p = param as GH_PersistentParam<GH_Boolean>;
                        myToggle.Value = p.PersistentData.Branches[0][0].Value;

                        myToggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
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
        /// Bitmap A fixes the output size, and Lx and Ly are pixel offsets into A that
        /// SolveInstance clamps.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图A", "BA", "Bitmap A, base image",
                GH_ParamAccess.item);
            pManager.AddGenericParameter("位图B", "BB", "Bitmap B, image on top",
                GH_ParamAccess.item);
            pManager.AddNumberParameter("左上x", "Lx", "BitmapB's upper-left corner x coordinate",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("左上y", "Ly", "BitmapB's upper-left corner y coordinate",
                GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算", "R", "True = Run filter",
                GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap dmgrA = null;
            DM_Bitmap dmgrB = null;
            double p = 0;
            double q = 0;
            bool run = false;

            if (!DA.GetData(0, ref dmgrA)) { return; }
            if (!DA.GetData(1, ref dmgrB)) { return; }
            if (!DA.GetData(2, ref p)) { return; }
            // Clamped to [0, A's width], so B can start exactly at A's far edge and be clipped
            // entirely. For example, Lx = 1500 on an 800-wide A becomes 800.
            p = Math.Max(0, Math.Min(dmgrA.Bmp.Width, p));
            if (!DA.GetData(3, ref q)) { return; }
            q = Math.Max(0, Math.Min(dmgrA.Bmp.Height, q));
            if (!DA.GetData(4, ref run)) { return; }

            // Size checks run before the run flag, so an oversized B is reported even with R
            // false. Width is checked first, so at most one error is raised, and in either error
            // case no output is set.
            if (dmgrA.Bmp.Width < dmgrB.Bmp.Width)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "BitmapB's width should be smaller than BitmapA's.");
            }
            else if (dmgrA.Bmp.Height < dmgrB.Bmp.Height)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "BitmapB's height should be smaller than BitmapA's.");
            }
            else
            {
                if (run)
                {
                    // Fresh canvas of A's size. A is drawn to fill it, then B is drawn at (p, q)
                    // at its own pixel size, so any part past A's right or bottom edge is cut off.
                    Bitmap b = new Bitmap(dmgrA.Bmp.Width, dmgrA.Bmp.Height);
                    using (Graphics graph = Graphics.FromImage(b))
                    {
                        graph.DrawImage(dmgrA.Bmp, 0, 0, dmgrA.Bmp.Width, dmgrA.Bmp.Height);
                        graph.DrawImage(dmgrB.Bmp, (float)p, (float)q, dmgrB.Bmp.Width, dmgrB.Bmp.Height);
                    }

                    // The composite replaces A's wrapper; with R false the original A is emitted
                    // instead.
                    dmgrA = new DM_Bitmap(b);
                }
                DA.SetData(0, dmgrA);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.BmpStackIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9e95b7b7-e217-4739-8cd6-74dfe4144f1c"); }
        }
    }
}
