/*
 * Wraps three Accord.NET smoothing filters as a Grasshopper component for noise reduction.
 * SolveInstance reads a DM_Bitmap, a mode, a factor, a kernel size, an iteration count and a run
 * flag. It then applies adaptive (mode 0), conservative (mode 1) or bilateral (mode 2) smoothing
 * repeatedly to a copy of the bitmap and outputs it with a mode label. A context-menu item gives
 * each unwired tuning input a slider or toggle seeded from the input's stored value, then
 * recomputes. Fa and Ke serve different roles in each mode, and only bilateral uses both.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

using System.Drawing;
using Accord.Imaging.Filters;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// https://github.com/accord-net/framework
    /// </summary>
    public class BmpDenoiseGhc : GH_Component
    {
        public BmpDenoiseGhc() : base("位图去噪", "BmpDenoise", "Reduce noise", "RENRITIA", "位图") { }

        /// <summary>
        /// Tertiary exposure places the component in the third group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Numeric inputs get sliders and the run input gets a toggle. Each is added only where
        /// that input has no source, so repeat clicks add nothing to inputs already fed.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item1 = new ToolStripMenuItem();
            item1.Text = "自动展开电池";
            item1.Click += (o, e) =>
            {
                GH_Document GH_Doc = OnPingDocument();
                // A null document means the component is not placed anywhere, so nothing is
                // created or recomputed.
                if (GH_Doc != null)
                {
                    //2 Fa
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // A range of 0 to 100 with one decimal place covers the Fa default of 60.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 100;
                        slider.Slider.DecimalPlaces = 1;
                        GH_PersistentParam<GH_Number> gh_Params = param as GH_PersistentParam<GH_Number>;
                        // The slider is seeded from the first persistent value. The cast matches
                        // AddNumberParameter for input 2, and the double is converted to decimal
                        // for SetSliderValue.
                        slider.SetSliderValue((decimal)gh_Params.PersistentData.Branches[0][0].Value);
                        // Sliders sit 210 units left of and 10 units above the input's pivot; the
                        // toggle further down uses offsets of 140 and 11.
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 210, param.Attributes.Pivot.Y - 10);
                        GH_Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    //3 Ke
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // An integer slider (zero decimal places) spanning 0 to 10 holds the Ke
                        // default of 5; the iteration slider below uses the same range for its
                        // default of 1.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 0;
                        // Inputs 3 and 4 are integer params, so they cast to the GH_Integer
                        // persistent type; the int value widens to decimal for the slider.
                        GH_PersistentParam<GH_Integer> gh_Params = param as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue((decimal)gh_Params.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 210, param.Attributes.Pivot.Y - 10);
                        GH_Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    //4 I
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> gh_Params = param as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue((decimal)gh_Params.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 210, param.Attributes.Pivot.Y - 10);
                        GH_Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    //5 R
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[5];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> gh_Params = param as GH_PersistentParam<GH_Boolean>;
                        // The toggle starts at the run input's persistent value, which is true
                        // unless the user changed it.
                        toggle.Value = gh_Params.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        GH_Doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }
                    // A single expiry after all wiring recomputes with every new source at once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item1);
        }
        /// <summary>
        /// SolveInstance and the menu handler both rely on indices 0–5 here. The mode default of 2
        /// selects bilateral smoothing when the mode input is left alone.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("模式", "M", "0 - Adaptive, 1 - Conservative, 2 - Bilateral", GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("Fa", "Fa", "Factor for Adaptive", GH_ParamAccess.item, 60);
            pManager.AddIntegerParameter("Ke", "Ke", "Kernal size for Consevative", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("迭代", "I", "Iteration", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            Param_Integer i = pManager[1] as Param_Integer;
            i.AddNamedValue("0 - Adaptive", 0);
            i.AddNamedValue("1 - Conservative", 1);
            i.AddNamedValue("2 - Bilateral", 2);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddTextParameter("模式", "M", "Mode", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bitmap = null;
            int mode = 0;
            // These starting values never reach a filter: each input has a default, and a failed
            // GetData returns before any filter runs.
            int ke = 9;
            double fa = 3;
            int iteration = 0;
            bool run = false;
            if (!DA.GetData(0, ref bitmap)) { return; }
            if (!DA.GetData(1, ref mode)) { return; }
            if (!DA.GetData(2, ref fa)) { return; }
            if (!DA.GetData(3, ref ke)) { return; }
            if (!DA.GetData(4, ref iteration)) { return; }
            if (!DA.GetData(5, ref run)) { return; }
            // When run is false, or when mode is outside 0..2, modeStr stays null and the bitmap
            // passes through unchanged.
            string modeStr = null;
            if (run)
            {
                Bitmap bmp = bitmap.Bmp;
                if (mode == 0)
                {
                    modeStr = "Adaptive";
                    Bitmap CSBmp = (Bitmap)bmp.Clone();
                    // AdaptiveSmoothing gets a 24bpp RGB copy unless the source is already 24bpp
                    // RGB or 32bpp ARGB. For example, an 8bpp indexed bitmap is redrawn as 24bpp,
                    // so the output format can differ from the input.
                    if (bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb && bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb) CSBmp = bmp.Clone(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    // Only Fa feeds this mode; Ke is not read here.
                    var filter = new AdaptiveSmoothing(fa);
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(CSBmp);
                    bitmap = new DM_Bitmap(CSBmp);
                }
                if (mode == 1)
                {
                    modeStr = "Conservative";
                    Bitmap CSBmp = (Bitmap)bmp.Clone();
                    // This mode uses only Ke, passed as given, without the clamping and odd
                    // adjustment applied in bilateral mode; Fa is not read here.
                    var filter = new ConservativeSmoothing(ke);
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(CSBmp);
                    bitmap = new DM_Bitmap(CSBmp);
                }
                if (mode == 2)
                {
                    modeStr = "Bilateral";
                    Bitmap CSBmp = (Bitmap)bmp.Clone();
                    var filter = new BilateralSmoothing();
                    // The kernel size is raised to at least 3 and then made odd: Ke 6 becomes 7,
                    // Ke 2 becomes 3, and Ke 5 stays 5.
                    ke = Math.Max(3, ke); if (ke % 2 == 0) ke++;
                    filter.KernelSize = ke;
                    // The spatial factor is floored at 1, so Fa 0.5 becomes 1, while the default
                    // 60 passes unchanged.
                    fa = Math.Max(1, fa);
                    filter.SpatialFactor = fa;
                    // Color factor and color power are fixed, so only kernel size and spatial
                    // factor are tunable from the inputs.
                    filter.ColorFactor = 50;
                    filter.ColorPower = 2;
                    // Each iteration smooths the previous result in place; an iteration count of 0
                    // or less outputs an unfiltered copy.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(CSBmp);
                    bitmap = new DM_Bitmap(CSBmp);
                }
            }
            DA.SetData(0, bitmap);
            DA.SetData(1, modeStr);
        }
        protected override System.Drawing.Bitmap Icon => null;
        /// <summary>
        /// The GUID identifies this component in saved documents, separately from the filter
        /// component's GUID.
        /// </summary>
        public override Guid ComponentGuid => new Guid("72a04b4b-19bc-4565-b9d4-483bfd4d57ff");
    }
}
