/*
 * Makes pure-grey pixels below a threshold transparent, as a Grasshopper component. SolveInstance
 * reads a bitmap, a threshold clamped to 0..255 and a run flag. It copies the bitmap into a 32-bit
 * ARGB format and clears each pixel whose red, green and blue are equal and below the threshold.
 * The context-menu item adds a snapping slider and a toggle for the unconnected threshold and run
 * inputs, then re-solves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.Base;
using Grasshopper.GUI;

using Rhino.Geometry;


namespace RENRITIA.DMComponent
{
    public class BmpMakeTransparentGhc : GH_Component
    {
        /// <summary>
        /// Method for Initializing component.
        /// </summary>
        public BmpMakeTransparentGhc()
        : base("位图变透明", "BmpMT", "Bitmap make transparent", "RENRITIA", "位图")
        {
        }

        /// <summary>
        /// 设置组件的暴露级别
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem autoCreateSlidersItem = new System.Windows.Forms.ToolStripMenuItem();
            autoCreateSlidersItem.Text = "自动展开电池"; 
            autoCreateSlidersItem.Click += (o, e) => {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // The threshold slider spans 0 to 255 in whole steps, matching the clamp in
                    // SolveInstance, and starts at the persistent default of 0.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param = Params.Input[1];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.NickName = slider.Name = param.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 255;
                        slider.Slider.DecimalPlaces = 0;
                        var pm = param as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(pm.PersistentData.Branches[0][0].Value);
                        List<SliderSnapRange> ranges = new List<SliderSnapRange>();
                        // A snap range at 127 lets the slider catch the midpoint of its range.
                        ranges.Add(new SliderSnapRange(127));
                        slider.Slider.SetSnapRanges(ranges);
                        // The slider sits 200 units left of and 10 units above the input grip.
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);

                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }

                    // The run input gets a toggle that carries the persistent flag, which is false
                    // by default, so nothing is computed until the toggle is switched on.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];
                        var toggle = new GH_BooleanToggle();
                        toggle .CreateAttributes();
                        toggle .NickName = toggle .Name = param.Name;
                        var pm = param as GH_PersistentParam<GH_Boolean>;
                        toggle .Value = pm.PersistentData.Branches[0][0].Value;
                        toggle .Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);

                        doc.AddObject(toggle , false, int.MaxValue);
                        param.AddSource(toggle );
                    }

                    // Re-solves so the new sources are read right away.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(autoCreateSlidersItem);     
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("阈值", "T", "Threshold colour [0, 255]", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap DM_Bmp = null;
            int threshold = 0;
            bool run = false;

            if (!DA.GetData(0, ref DM_Bmp)) return;
            if (!DA.GetData(1, ref threshold)) return;
            // Clamping keeps the loop below within the 0..255 channel range that Color.FromArgb
            // accepts; for example, 300 becomes 255 and -5 becomes 0.
            threshold = Math.Max(0, Math.Min(255, threshold));
            if (!DA.GetData(2, ref run)) return;
            // When run is false or no bitmap arrives, the input is passed on unchanged.
            if (run && DM_Bmp != null)
            {
                //GetImage
                Bitmap bmp = DM_Bmp.Bmp;
                // Cloning into Format32bppArgb gives the copy an alpha channel for MakeTransparent
                // to write and leaves the source bitmap as it was.
                Bitmap bmpNew = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // Only exact greys are matched. With threshold 3, the colours (0,0,0), (1,1,1) and
                // (2,2,2) become transparent, while (2,2,3) and (3,3,3) stay opaque. A threshold
                // of 0 changes nothing, and even 255 leaves white (255,255,255) opaque.
                for (int i = 0; i < threshold; i++)
                {
                    bmpNew.MakeTransparent(Color.FromArgb(i, i, i));
                }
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
            get { return new Guid("AA0574FD-F13D-4E21-82F1-035341B00CAE"); }
        }
    }
}
