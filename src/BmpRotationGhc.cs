/*
 * Rotates a bitmap by an angle in degrees with an Accord.NET rotation filter, chosen by a mode
 * number: 0 nearest neighbour, 1 bilinear, 2 bicubic. SolveInstance reads five inputs in order and
 * returns early if any is missing. The scale flag decides whether the output grows to hold the
 * whole rotated image. It also outputs the filter name, which is null when run is false or the
 * mode is not 0–2. The context-menu handler adds an angle slider and two toggles to inputs that
 * have no wires.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using System.Drawing;
using System.Drawing.Imaging;

namespace RENRITIA.DMComponent
{
    public class BmpRotationGhc : GH_Component
    {
        public BmpRotationGhc() : base("位图旋转", "BmpRot", "Rotate a bitmap", "DM", "位图") {}
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        /// <summary>
        /// Menu action for inputs 2–4 only; inputs 0 (bitmap) and 1 (mode) are left for the user to
        /// connect.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += (object o, EventArgs e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    #region
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // A range of 0–360 with one decimal place covers a full turn in steps of
                        // 0.1 degrees.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 360;
                        slider.Slider.DecimalPlaces = 1;
                        GH_PersistentParam<GH_Number> p = param as GH_PersistentParam<GH_Number>;
                        // The persistent number is a double, but SetSliderValue takes a decimal,
                        // so the value is cast; the default angle 0.0 gives a slider at 0.
                        slider.SetSliderValue((decimal)p.PersistentData.Branches[0][0].Value);
                        // Snap points at 45, 90, 180 and 270 degrees make the common right-angle
                        // and diagonal rotations easy to hit while dragging.
                        List<Grasshopper.GUI.Base.SliderSnapRange> snaps = new List<Grasshopper.GUI.Base.SliderSnapRange>();
                        snaps.Add(new Grasshopper.GUI.Base.SliderSnapRange(45));
                        snaps.Add(new Grasshopper.GUI.Base.SliderSnapRange(90));
                        snaps.Add(new Grasshopper.GUI.Base.SliderSnapRange(180));
                        snaps.Add(new Grasshopper.GUI.Base.SliderSnapRange(270));
                        slider.Slider.SetSnapRanges(snaps);
                        // The slider sits 210 units to the left because it is wider than the
                        // toggles, which are placed 140 units to the left.
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 210, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    #endregion
                    #region
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> p = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = p.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }
                    #endregion
                    #region
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> p = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = p.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }
                    #endregion
                    // Re-solves at once so the new slider and toggles drive the output.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // The named values set up below add a dropdown for the three filters; any other
            // integer still reaches SolveInstance, where it leaves the image unrotated.
            pManager.AddIntegerParameter("模式", "M", "0 - Adaptive, 1 - Conservative, 2 - Bilateral",  GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("角度", "A", "Angle(deg) for rotation", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("缩放", "S", "True = Scale to size", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // The mode input is fetched by index as a Param_Integer so the named values can be
            // attached to it.
            Grasshopper.Kernel.Parameters.Param_Integer param = pManager[1] as Grasshopper.Kernel.Parameters.Param_Integer;
            param.AddNamedValue("0 - RotateNearestNeighbor", 0);
            param.AddNamedValue("1 - RotateBilinear", 1);
            param.AddNamedValue("2 - RotateBicubic", 2);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddTextParameter("模式", "M", "Mode", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmp = null;
            int type = 0;
            double degree = 0;
            bool scale = false;
            bool run = false;
            if (!DA.GetData(0, ref bmp)) return;//获取原始图像
            if (!DA.GetData(1, ref type)) return;
            if (!DA.GetData(2, ref degree)) return;
            if (!DA.GetData(3, ref scale)) return;
            if (!DA.GetData(4, ref run)) return;
            // Stays null unless one of the three mode branches runs, so the text output shows
            // which filter, if any, was applied.
            string mode = null;
            if (run)
            {
                Bitmap bmp2 = bmp.Bmp;
                if (type == 0)
                {
                    mode = "RotateNearestNeighbor";
                    // bmp3 starts as the input bitmap and is replaced by a 24bpp RGB copy when the
                    // format test on the next line passes; the filter always works on bmp3.
                    Bitmap bmp3 = bmp2;
                    if (bmp2.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb || bmp2.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                    {
                        bmp3 = bmp2.Clone(new Rectangle(0, 0, bmp2.Width, bmp2.Height), PixelFormat.Format24bppRgb);
                    }
                    // Accord's second argument is keepSize, so it receives the negation of the
                    // scale flag: scale true makes the canvas grow to fit the rotated image, and
                    // scale false keeps the original size and crops the corners.
                    Accord.Imaging.Filters.RotateNearestNeighbor filter = new Accord.Imaging.Filters.RotateNearestNeighbor(degree, !scale);
                    bmp3 = filter.Apply(bmp3);
                    bmp2 = bmp3;
                }
                if (type == 1)
                {
                    mode = "RotateBilinear";
                    Bitmap bmp3 = bmp2;
                    if (bmp2.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb || bmp2.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                    {
                        bmp3 = bmp2.Clone(new Rectangle(0, 0, bmp2.Width, bmp2.Height), PixelFormat.Format24bppRgb);
                    }
                    // Same flow as mode 0, but with bilinear interpolation, which gives smoother
                    // edges than nearest neighbour.
                    Accord.Imaging.Filters.RotateBilinear filter = new Accord.Imaging.Filters.RotateBilinear(degree, !scale);
                    bmp3 = filter.Apply(bmp3);
                    bmp2 = bmp3;
                }
                if (type == 2)
                {
                    mode = "RotateBicubic";
                    Bitmap bmp3 = bmp2;
                    if (bmp2.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb || bmp2.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                    {
                        bmp3 = bmp2.Clone(new Rectangle(0, 0, bmp2.Width, bmp2.Height), PixelFormat.Format24bppRgb);
                    }
                    // Bicubic interpolation is the smoothest and the slowest of the three filters.
                    Accord.Imaging.Filters.RotateBicubic filter = new Accord.Imaging.Filters.RotateBicubic(degree, !scale);
                    bmp3 = filter.Apply(bmp3);
                    bmp2 = bmp3;
                }
                // Re-wraps bmp2 even when no branch matched, so an out-of-range mode outputs the
                // input pixels in a new wrapper.
                bmp = new DM_Bitmap(bmp2);
            }
            DA.SetData(0, bmp);
            DA.SetData(1, mode);
        }
        protected override Bitmap Icon
        {
            get
            {
                // Unlike the other components, this one shows an icon from the assembly resources.
                return Properties.Resources.BmpRotationIcon;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("A9A7CA40-FB7C-4289-A88E-37E219809B49"); }
        }
    }
}
