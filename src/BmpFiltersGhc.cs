/*
 * Runs one of thirty-five Accord.NET image filters, chosen by an integer mode, over a bitmap and
 * sends the result downstream as a new DM_Bitmap. SolveInstance reads all seven inputs, finds the
 * branch whose constant equals the mode, and sets the component's canvas message to a short help
 * text for that filter. Only when the run flag is true does the branch copy the source bitmap,
 * reformat the copy (and for many modes turn it to BT709 grayscale), and apply the filter as many
 * times as the iteration input allows. The text output repeats whatever the canvas message says. A
 * context menu item wires sliders and a toggle, seeded from the inputs' stored defaults, into any
 * empty parameter input, then forces a new solution.
 */
namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grasshopper component with seven inputs (bitmap, mode, size, option, kernel, iteration, run)
    /// and two outputs (bitmap, message). The size, option and kernel inputs take on a different
    /// meaning in each mode, and each mode's help text names what that mode uses.
    /// </summary>
    public class BmpFiltersGhc : Grasshopper.Kernel.GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpFiltersGhc class.
        /// </summary>
        public BmpFiltersGhc()
          : base("位图滤波器s", "BmpFilters",
              "Filters",
              "DM", "位图")
        {
        }
        /// <summary>
        /// Secondary exposure places the component in the second group of its subcategory on the
        /// toolbar.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.secondary;

        /// <summary>
        /// Adds one item to the component's right-click menu. Its handler gives a value source to
        /// inputs 2 to 6 and skips any input that already has a source, so a second click adds
        /// nothing to inputs that are already wired. The bitmap input and the mode input get no
        /// source from here.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem item_ex = new System.Windows.Forms.ToolStripMenuItem();
            item_ex.Text = ("自动展开电池");
            item_ex.Click += delegate
            {
                Grasshopper.Kernel.GH_Document ghDocument;

                // The handler acts only while the component belongs to a document, because each
                // new slider or toggle has to be added to that document before it can feed an
                // input.
                ghDocument = OnPingDocument();
                if (ghDocument != null)
                {
                    // Input 2 is Size. Its slider spans whole numbers from 0 to 25.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        Grasshopper.Kernel.IGH_Param param0 = Params.Input[2];
                        Grasshopper.Kernel.Special.GH_NumberSlider slider0 = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slider0.CreateAttributes();
                        slider0.Name = param0.Name;
                        slider0.NickName = param0.Name;
                        slider0.Slider.Minimum = (new decimal(0));
                        slider0.Slider.Maximum = (new decimal(25));
                        slider0.Slider.DecimalPlaces = 0;
                        // The cast assumes input 2 was registered as an integer parameter, which
                        // matches RegisterInputParams.
                        Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer> gh_PersistentParam = (param0 as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>);
                        // Starts the slider at the first item of the first branch of the input's
                        // persistent data, which is the registered default of 9 unless the user
                        // has set another value on the input.
                        slider0.SetSliderValue(gh_PersistentParam.PersistentData.Branches[0][0].Value);
                        // Places the slider 190 units left of and 10 units above the input's
                        // pivot, so it lands beside the grip it will feed.
                        slider0.Attributes.Pivot = new System.Drawing.PointF(param0.Attributes.Pivot.X - 190, param0.Attributes.Pivot.Y - 10);
                        // The slider has to be in the document before AddSource links it to the
                        // input.
                        ghDocument.AddObject(slider0, false, int.MaxValue);
                        param0.AddSource(slider0);
                    }
                    // Input 3 is the option input A. Its slider spans 0 to 225, the same range the
                    // threshold help texts give, and it starts at the default of 0.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        Grasshopper.Kernel.IGH_Param param1 = Params.Input[3];
                        Grasshopper.Kernel.Special.GH_NumberSlider slider1 = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slider1.CreateAttributes();
                        slider1.Name = param1.Name;
                        slider1.NickName = param1.Name;
                        slider1.Slider.Minimum = (new decimal(0));
                        slider1.Slider.Maximum = (new decimal(225));
                        slider1.Slider.DecimalPlaces = 0;
                        // Reads input 3's stored integer default through the same typed cast used
                        // for Size.
                        Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer> gh_PersistentParam = (param1 as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>);
                        slider1.SetSliderValue(gh_PersistentParam.PersistentData.Branches[0][0].Value);
                        slider1.Attributes.Pivot = new System.Drawing.PointF(param1.Attributes.Pivot.X - 190, param1.Attributes.Pivot.Y - 10);
                        ghDocument.AddObject(slider1, false, int.MaxValue);
                        param1.AddSource(slider1);
                    }
                    // Input 4 is the kernel input K, which holds a double.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        Grasshopper.Kernel.IGH_Param param2 = Params.Input[4];
                        Grasshopper.Kernel.Special.GH_NumberSlider slider2 = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slider2.CreateAttributes();
                        slider2.Name = param2.Name;
                        slider2.NickName = param2.Name;
                        slider2.Slider.Minimum = (new decimal(0));
                        slider2.Slider.Maximum = (new decimal(1));
                        // One decimal place lets the slider show fractional K values such as the
                        // default of 0.6, within 0 to 1.
                        slider2.Slider.DecimalPlaces = 1;
                        // Number parameters store GH_Number, so this input needs a different
                        // generic type in the cast than the integer inputs above.
                        Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number> gh_PersistentParam = (param2 as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>);
                        // The stored double is cast to decimal because SetSliderValue takes a
                        // decimal. A default of 0.6 becomes a slider value of 0.6.
                        slider2.SetSliderValue((decimal)gh_PersistentParam.PersistentData.Branches[0][0].Value);
                        slider2.Attributes.Pivot = new System.Drawing.PointF(param2.Attributes.Pivot.X - 190, param2.Attributes.Pivot.Y - 10);
                        ghDocument.AddObject(slider2, false, int.MaxValue);
                        param2.AddSource(slider2);
                    }
                    // Input 5 is Iteration. Its slider runs over whole numbers from 0 to 10 and
                    // starts at the default of 1.
                    if (Params.Input[5].SourceCount == 0)
                    {
                        Grasshopper.Kernel.IGH_Param param3 = Params.Input[5];
                        Grasshopper.Kernel.Special.GH_NumberSlider slider3 = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slider3.CreateAttributes();
                        slider3.Name = param3.Name;
                        slider3.NickName = param3.Name;
                        slider3.Slider.Minimum = (new decimal(0));
                        slider3.Slider.Maximum = (new decimal(10));
                        slider3.Slider.DecimalPlaces = 0;
                        Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer> gh_PersistentParam = (param3 as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>);
                        slider3.SetSliderValue(gh_PersistentParam.PersistentData.Branches[0][0].Value);
                        slider3.Attributes.Pivot = new System.Drawing.PointF(param3.Attributes.Pivot.X - 190, param3.Attributes.Pivot.Y - 10);
                        ghDocument.AddObject(slider3, false, int.MaxValue);
                        param3.AddSource(slider3);
                    }
                    // Input 6 is the run flag. It gets a boolean toggle in place of a slider.
                    if (Params.Input[6].SourceCount == 0)
                    {
                        Grasshopper.Kernel.IGH_Param param4 = Params.Input[6];
                        Grasshopper.Kernel.Special.GH_BooleanToggle toggle0 = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        toggle0.CreateAttributes();
                        toggle0.Name = param4.Name;
                        toggle0.NickName = param4.Name;
                        Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> gh_PersistentParam = (param4 as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>);
                        // The toggle takes the stored boolean default, which is false as
                        // registered, so wiring it in does not start the filters by itself.
                        toggle0.Value = gh_PersistentParam.PersistentData.Branches[0][0].Value;
                        // The toggle sits 120 units left of and 11 units above the input's pivot,
                        // a different offset from the sliders.
                        toggle0.Attributes.Pivot = new System.Drawing.PointF(param4.Attributes.Pivot.X - 120, param4.Attributes.Pivot.Y - 11);
                        ghDocument.AddObject(toggle0, false, int.MaxValue);
                        param4.AddSource(toggle0);
                    }
                    // Expiring the solution makes the component recompute at once with the new
                    // sources in place.
                    ExpireSolution(true);
                }
            };
            // The item is added after its click handler is attached, so it is usable as soon as
            // the menu opens.
            menu.Items.Add(item_ex);
        }
        /// <summary>
        /// Registers the inputs in a fixed order. SolveInstance and the menu handler both reach
        /// them by index (0 bitmap, 1 mode, 2 size, 3 option, 4 kernel, 5 iteration, 6 run), so
        /// reordering these calls shifts every index used there.
        /// </summary>
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // A generic parameter: SolveInstance reads it into a DM_Bitmap, so it expects that
            // type to arrive here.
            pManager.AddGenericParameter("位图", "B", "Bitmap", Grasshopper.Kernel.GH_ParamAccess.item);
            // The default mode is 4, so a freshly placed component selects Pixellate.
            pManager.AddIntegerParameter("模式", "M", "Modes", Grasshopper.Kernel.GH_ParamAccess.item, 4);
            // The default size is 9. Each mode clamps, rounds or passes this value on unchanged in
            // its own way.
            pManager.AddIntegerParameter("大小", "S", "Size", Grasshopper.Kernel.GH_ParamAccess.item, 9);
            // The option value becomes Niblack's C, Sauvola and WolfJolion's R, a threshold level,
            // a contrast factor or an on/off flag, depending on mode.
            pManager.AddIntegerParameter("附加", "A", "Additional option for different filters, See message.", Grasshopper.Kernel.GH_ParamAccess.item, 0);
            // K is a double that becomes a threshold K, a Gaussian sigma, a gamma or an alpha
            // on/off flag, depending on mode.
            pManager.AddNumberParameter("核心", "K", "Kernal/Sigma [0, 1]", Grasshopper.Kernel.GH_ParamAccess.item, 0.6);
            // Iteration counts repeated passes in some modes. In others, any value above 0 only
            // switches on a single pass.
            pManager.AddIntegerParameter("迭代", "I", "Iteration", Grasshopper.Kernel.GH_ParamAccess.item, 1);
            // Run defaults to false, so the component only shows help text until the flag is
            // turned on.
            pManager.AddBooleanParameter("计算", "R", "True = Run", Grasshopper.Kernel.GH_ParamAccess.item, false);

            // Index 1 is the mode input. Its named values give it a pick list, and each number
            // must match the constant tested by the matching branch in SolveInstance.
            Grasshopper.Kernel.Parameters.Param_Integer param = ((Grasshopper.Kernel.Parameters.Param_Integer)pManager[1]);
            param.AddNamedValue("0 - OilPainting", 0);
            param.AddNamedValue("1 - NiblackThreshold", 1);
            param.AddNamedValue("2 - SauvolaThreshold", 2);
            param.AddNamedValue("3 - WolfJolionThreshold", 3);
            param.AddNamedValue("4 - Pixellate", 4);
            param.AddNamedValue("5 - Kuwahara", 5);
            param.AddNamedValue("6 - Posterization", 6);
            param.AddNamedValue("7 - BayerFilter", 7);
            param.AddNamedValue("8 - HightBoost", 8);
            param.AddNamedValue("9 - ContrastStretch", 9);
            param.AddNamedValue("10 - FastVariance", 10);
            param.AddNamedValue("11 - Logarithm", 11);
            param.AddNamedValue("12 - Exponential", 12);
            param.AddNamedValue("13 - Closing", 13);
            param.AddNamedValue("14 - Opening", 14);
            param.AddNamedValue("15 - Jitter", 15);
            param.AddNamedValue("16 - WhitePatch", 16);
            param.AddNamedValue("17 - Emboss", 17);
            param.AddNamedValue("18 - Variance", 18);
            param.AddNamedValue("19 - HitAndMiss", 19);
            param.AddNamedValue("20 - Threshold", 20);
            param.AddNamedValue("21 - ThresholdWithCarry", 21);
            param.AddNamedValue("22 - TopHat", 22);
            param.AddNamedValue("23 - Erosion", 23);
            param.AddNamedValue("24 - Dilation", 24);
            param.AddNamedValue("25 - SISThreshold", 25);
            param.AddNamedValue("26 - HistogramEqualization", 26);
            param.AddNamedValue("27 - Sharpen", 27);
            param.AddNamedValue("28 - FastBoxBlur", 28);
            param.AddNamedValue("29 - OtsuThreshold", 29);
            param.AddNamedValue("30 - FillHolesThreshold", 30);
            param.AddNamedValue("31 - GaussianBlur", 31);
            param.AddNamedValue("32 - GaussianSharpen", 32);
            param.AddNamedValue("33 - GammaCorrection", 33);
            param.AddNamedValue("34 - ContrastCorrection", 34);
        }
        /// <summary>
        /// Output 0 carries the bitmap, which is filtered or passed through unchanged. Output 1
        /// carries the same text that the canvas message shows.
        /// </summary>
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddTextParameter("信息", "I", "Message", Grasshopper.Kernel.GH_ParamAccess.item);
        }

        /// <summary>
        /// The mode branches are separate if statements tested against distinct constants, so at
        /// most one runs per solve. A mode outside 0 to 34 matches none of them: msg stays null,
        /// the input bitmap goes out untouched, and the canvas message keeps whatever it showed
        /// before.
        /// </summary>
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            DM_Bitmap src = null;
            int modes = 0;
            int size = 0;
            int option = 0;
            // NaN is only a starting value. The early returns below stop the solve before any
            // branch could read it if the K input supplies nothing.
            double floatsingleValue = double.NaN;
            int iteration = 0;
            bool run = false;

            // If any input has no data, the solve ends here before either output is set.
            if (!DA.GetData(0, ref src)) { return; }
            if (!DA.GetData(1, ref modes)) { return; }
            if (!DA.GetData(2, ref size)) { return; }
            if (!DA.GetData(3, ref option)) { return; }
            if (!DA.GetData(4, ref floatsingleValue)) { return; }
            if (!DA.GetData(5, ref iteration)) { return; }
            if (!DA.GetData(6, ref run)) { return; }

            // msg mirrors Message in every branch and becomes the text output. It stays null when
            // no branch runs.
            string msg = null;

            // OilPainting. Before running, the help text gives the brush size range and notes that
            // iterations repeat the filter. After a run, both strings also report the clamped size
            // and the iteration count actually used.
            if (modes == 0)
            {
                Message = "OilPainting\r\nS: [3, 21]\r\nI: Yes";
                msg = "OilPainting\r\nS: [3, 21]\r\nI: Yes";
                if (run)
                {
                    // Filtering works on copies of src.Bmp, so the bitmap inside the incoming
                    // DM_Bitmap is left as it was.
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    // The working bitmap becomes a 24bpp RGB clone of the full image rectangle.
                    // This is the format the filter below receives.
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var oilPainting = new Accord.Imaging.Filters.OilPainting();
                    // Brush size is clamped to 3 to 21, so 30 becomes 21, 1 becomes 3, and the
                    // default 9 stays 9. The clamped value is also the one the message reports.
                    size = System.Math.Max(3, System.Math.Min(21, size));
                    oilPainting.BrushSize = size;

                    // ApplyInPlace changes tempBmp directly, so each pass works on the previous
                    // result. An iteration of 0 or less leaves the copy unfiltered.
                    for (int i = 0; i < iteration; i++)
                        oilPainting.ApplyInPlace(tempBmp);

                    // The filtered copy replaces src, and that is what output 0 sends.
                    src = new DM_Bitmap(tempBmp);

                    Message = "OilPainting\r\nS = [3, 21]" + size + "\r\nI = " + iteration;
                    msg = "OilPainting\r\nS = [3, 21]" + size + "\r\nI = " + iteration;
                }
            }
            if (modes == 1)
            {
                // NiblackThreshold. The help text lists a suggested value and a range for S, A and
                // K, and states that iterations repeat.
                Message = "NiblackThreshold\r\nS: 15[1, 15]\r\nA: 0[0, 225]\r\nK: 0.5[0,1]\r\nI: Yes";
                msg = "NiblackThreshold\r\nS: 15[1, 15]\r\nA: 0[0, 225]\r\nK: 0.5[0,1]\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // Converts the 24bpp copy to an 8bpp grayscale image with BT709 weights, so
                    // the threshold sees a single channel.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var threshold = new Accord.Imaging.Filters.NiblackThreshold();
                    // Radius is clamped to 1 to 15. The default 9 stays 9 and 40 becomes 15.
                    size = System.Math.Max(1, System.Math.Min(15, size));
                    threshold.Radius = size;
                    // C comes from the option input (default 0) and K from the kernel input
                    // (default 0.6), both unclamped.
                    threshold.C = option;
                    threshold.K = floatsingleValue;

                    // Apply returns a new bitmap that replaces tempBmp, so a second pass
                    // thresholds the output of the first.
                    for (int i = 0; i < iteration; i++)
                        tempBmp = threshold.Apply(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "NiblackThreshold\r\nS = [15]" + size + "\r\nA = [0]" + option + "\r\nK = [0.5]" + floatsingleValue + "\r\nI = " + iteration;
                    msg = "NiblackThreshold\r\nS = [15]" + size + "\r\nA = [0]" + option + "\r\nK = [0.5]" + floatsingleValue + "\r\nI = " + iteration;
                }
            }
            if (modes == 2)
            {
                // SauvolaThreshold follows the same steps as Niblack, with R in place of C.
                Message = "SauvolaThreshold\r\nS: 15[1, 15]\r\nA: 128[0, 225]\r\nK: 0.5[0,1]\r\nI: Yes";
                msg = "SauvolaThreshold\r\nS: 15[1, 15]\r\nA: 128[0, 225]\r\nK: 0.5[0,1]\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The same BT709 grayscale step as Niblack, giving the threshold a
                    // single-channel image.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var threshold = new Accord.Imaging.Filters.SauvolaThreshold();
                    // Radius is clamped to 1 to 15 in the same way as Niblack.
                    size = System.Math.Max(1, System.Math.Min(15, size));
                    threshold.Radius = size;
                    // R is read from the option input as it stands and K from the kernel input.
                    threshold.R = option;
                    threshold.K = floatsingleValue;

                    // Each pass thresholds the image produced by the pass before it.
                    for (int i = 0; i < iteration; i++)
                        tempBmp = threshold.Apply(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "SauvolaThreshold\r\nS = [15]" + size + "\r\nA = [128]" + option + "\r\nK = [0.5]" + floatsingleValue + "\r\nI = " + iteration;
                    msg = "SauvolaThreshold\r\nS = [15]" + size + "\r\nA = [128]" + option + "\r\nK = [0.5]" + floatsingleValue + "\r\nI = " + iteration;
                }
            }
            if (modes == 3)
            {
                // WolfJolionThreshold mirrors the Sauvola branch: grayscale, radius clamp, R from
                // A and K from the kernel input.
                Message = "WolfJolionThreshold\r\nS: 15[1, 15]\r\nA: 128[0, 225]\r\nK: 0.5[0,1]\r\nI: Yes";
                msg = "WolfJolionThreshold\r\nS: 15[1, 15]\r\nA: 128[0, 225]\r\nK: 0.5[0,1]\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // Converts to BT709 grayscale before thresholding, as in the other two local
                    // thresholds.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var threshold = new Accord.Imaging.Filters.WolfJolionThreshold();
                    // The same 1 to 15 radius clamp, so the default 9 passes through unchanged.
                    size = System.Math.Max(1, System.Math.Min(15, size));
                    threshold.Radius = size;
                    threshold.R = option;
                    threshold.K = floatsingleValue;

                    // Repeated passes chain through Apply, each one replacing tempBmp.
                    for (int i = 0; i < iteration; i++)
                        tempBmp = threshold.Apply(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "WolfJolionThreshold\r\nS = [15]" + size + "\r\nA = [128]" + option + "\r\nK = [0.5]" + floatsingleValue + "\r\nI = " + iteration;
                    msg = "WolfJolionThreshold\r\nS = [15]" + size + "\r\nA = [128]" + option + "\r\nK = [0.5]" + floatsingleValue + "\r\nI = " + iteration;
                }
            }
            if (modes == 4)
            {
                // Pixellate. The help text shows S only, because the iteration input merely
                // switches the filter on or off here.
                Message = "Pixellate\r\nS: [0, )";
                msg = "Pixellate\r\nS: [0, )";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // Block width and height both take the unclamped size, so the default 9 gives
                    // 9 by 9 blocks.
                    var filter = new Accord.Imaging.Filters.Pixellate(size, size);
                    // Any iteration above 0 applies the filter exactly once. Pixellating again at
                    // the same block size is not done.
                    if (iteration > 0)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Pixellate\r\nS = [0, )" + size;
                    msg = "Pixellate\r\nS = [0, )" + size;
                }
            }
            if (modes == 5)
            {
                // Kuwahara, run on a grayscale copy, with the size forced to at least 5.
                Message = "KuwaharaThreshold\r\nS: [5, )\r\nI: Yes";
                msg = "KuwaharaThreshold\r\nS: [5, )\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The copy becomes 8bpp BT709 grayscale before the Kuwahara filter runs.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var filter = new Accord.Imaging.Filters.Kuwahara();
                    // Size is raised to at least 5 and then made odd: 4 becomes 5, 6 becomes 7,
                    // and 9 stays 9. There is no upper limit.
                    size = System.Math.Max(5, size);
                    if (size % 2 == 0)
                        size++;
                    filter.Size = size;

                    // Each in-place pass smooths the result of the previous one.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "KuwaharaThreshold\r\nS = [5, )" + size + "\r\nI = " + iteration;
                    msg = "KuwaharaThreshold\r\nS = [5, )" + size + "\r\nI = " + iteration;
                }
            }
            if (modes == 6)
            {
                // Posterization uses only the iteration input. The filter keeps its library
                // defaults.
                Message = "Posterization\r\nI: Yes";
                msg = "Posterization\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // No property is set, so every pass uses the filter's default settings on the
                    // 24bpp copy.
                    var filter = new Accord.Imaging.Filters.SimplePosterization();

                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Posterization\r\nI = " + iteration;
                    msg = "Posterization\r\nI = " + iteration;
                }
            }
            if (modes == 7)
            {
                // BayerFilter. This branch prepares its own grayscale input and does not make the
                // 24bpp clone the other branches make.
                Message = "BayerFilter8bpp\r\nI: Yes";
                msg = "BayerFilter8bpp\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    // The Bayer filter takes an 8bpp grayscale source, so anything else is converted
                    // to that format first.
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                        tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(mainBmp);

                    // The filter is created once and reused for every pass.
                    var filter = new Accord.Imaging.Filters.BayerFilter();

                    for (int i = 0; i < iteration; i++)
                    {
                        // Each pass after the first gets a 24bpp result, so it is turned back
                        // into an 8bpp grayscale image before the filter runs again.
                        if (tempBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                            tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);
                        // Apply returns a new bitmap, and the loop's next pass converts it before
                        // filtering again.
                        tempBmp = filter.Apply(tempBmp);
                    }

                    src = new DM_Bitmap(tempBmp);

                    Message = "BayerFilter8bpp\r\nI = " + iteration;
                    msg = "BayerFilter8bpp\r\nI = " + iteration;
                }
            }
            if (modes == 8)
            {
                // HighBoost. The size input sets the boost, and iterations repeat the filter.
                Message = "HighBoost\r\nS: Yes\r\nI: Yes";
                msg = "HighBoost\r\nS: Yes\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.HighBoost();
                    // Boost takes size unchanged, so the default 9 gives a boost of 9.
                    filter.Boost = size;

                    // Repeated passes sharpen an image that has already been boosted.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "HighBoost\r\nS = " + size + "\r\nI = " + iteration;
                    msg = "HighBoost\r\nS = " + size + "\r\nI = " + iteration;
                }
            }
            if (modes == 9)
            {
                // ContrastStretch takes no parameters, only an iteration count, and runs on the
                // 24bpp copy.
                Message = "ContrastStretch\r\nI: Yes";
                msg = "ContrastStretch\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.ContrastStretch();

                    // Each pass stretches the result of the previous one, in place.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "ContrastStretch\r\nI = " + iteration;
                    msg = "ContrastStretch\r\nI = " + iteration;
                }
            }
            if (modes == 10)
            {
                // FastVariance, run on the 24bpp copy with default settings.
                Message = "FastVariance\r\nI: Yes";
                msg = "FastVariance\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.FastVariance();

                    // Apply replaces tempBmp each time, so a second pass computes the variance of
                    // the first pass's result.
                    for (int i = 0; i < iteration; i++)
                        tempBmp = filter.Apply(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "FastVariance\r\nI = " + iteration;
                    msg = "FastVariance\r\nI = " + iteration;
                }
            }
            if (modes == 11)
            {
                // Logarithm applies the filter's default settings once per iteration.
                Message = "Logarithm\r\nI: Yes";
                msg = "Logarithm\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.Logarithm();

                    // Passes accumulate in place on the same bitmap.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Logarithm\r\nI = " + iteration;
                    msg = "Logarithm\r\nI = " + iteration;
                }
            }
            if (modes == 12)
            {
                // Exponential applies the filter's default settings once per iteration.
                Message = "Exponential\r\nI: Yes";
                msg = "Exponential\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.Exponential();

                    // Passes accumulate in place on the same bitmap.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Exponential\r\nI = " + iteration;
                    msg = "Exponential\r\nI = " + iteration;
                }
            }
            if (modes == 13)
            {
                // Closing on a grayscale copy. Iteration only switches it on, so the help text
                // does not mention it.
                Message = "Closing8bpp";
                msg = "Closing8bpp";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // Morphological filters here receive an 8bpp BT709 grayscale image.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var filter = new Accord.Imaging.Filters.Closing();
                    // One in-place pass when iteration is above 0. Otherwise the output is the
                    // unfiltered grayscale copy.
                    if (iteration > 0)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Closing8bpp";
                    msg = "Closing8bpp";
                }
            }
            if (modes == 14)
            {
                // Opening on a grayscale copy, applied once when iteration is above 0.
                Message = "Opening8bpp";
                msg = "Opening8bpp";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // Converts to 8bpp grayscale first, as Closing does.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var filter = new Accord.Imaging.Filters.Opening();
                    // A single in-place pass. Iteration values above 1 change nothing here.
                    if (iteration > 0)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Opening8bpp";
                    msg = "Opening8bpp";
                }
            }
            if (modes == 15)
            {
                // Jitter with the filter's default settings, repeated once per iteration.
                Message = "Jitter\r\nI: Yes";
                msg = "Jitter\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.Jitter();

                    // Each pass moves pixels again, starting from the previous pass's result.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Jitter\r\nI = " + iteration;
                    msg = "Jitter\r\nI = " + iteration;
                }
            }
            if (modes == 16)
            {
                // WhitePatch runs once on the 24bpp color copy when iteration is above 0.
                Message = "WhitePatch";
                msg = "WhitePatch";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.WhitePatch();
                    // Iteration only switches the filter on. One pass is made whatever the
                    // positive value.
                    if (iteration > 0)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "WhitePatch";
                    msg = "WhitePatch";
                }
            }
            if (modes == 17)
            {
                // Emboss through a custom convolution. S scales the corner weights, A turns on
                // dynamic divisors at the edges and K turns on alpha processing.
                Message = "Emboss\r\nS: Yes\r\nA: Edge[0/1]\r\nK: ProcessAlpha[0/1]\r\nI: Yes";
                msg = "Emboss\r\nS: Yes\r\nA: Edge[0/1]\r\nK: ProcessAlpha[0/1]\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The 3 by 3 kernel puts size at the top-left and minus size at the
                    // bottom-right, with -1 at two inner spots. With size 2 it reads
                    // {2,0,0},{0,0,-1},{0,-1,-2}.
                    var kernel = new int[,] { { size, 0, 0 }, { 0, 0, -1 }, { 0, -1, -size } };

                    var filter = new Accord.Imaging.Filters.Convolution(kernel);
                    // Any option above 0 turns on the dynamic divisor for edge pixels. An option
                    // of 0 or below turns it off.
                    if (option <= 0)
                        filter.DynamicDivisorForEdges = false;
                    else
                        filter.DynamicDivisorForEdges = true;
                    // K above 0 turns on alpha processing, so the default K of 0.6 turns it on and
                    // K must be 0 or below to turn it off.
                    if (floatsingleValue <= 0)
                        filter.ProcessAlpha = false;
                    else
                        filter.ProcessAlpha = true;

                    // Each pass convolves the previous pass's output, in place.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Emboss\r\nS = " + size + "\r\nA = [0/1]" + option + "\r\nK = ProcessAlpha[0/1]" + floatsingleValue + "\r\nI = " + iteration;
                    msg = "Emboss\r\nS = " + size + "\r\nA = [0/1]" + option + "\r\nK = ProcessAlpha[0/1]" + floatsingleValue + "\r\nI = " + iteration;
                }
            }
            if (modes == 18)
            {
                // Variance with default settings, repeated once per iteration.
                Message = "Variance\r\nI: Yes";
                msg = "Variance\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.Variance();

                    // Apply returns a new bitmap each time, and that bitmap is what the next pass
                    // reads.
                    for (int i = 0; i < iteration; i++)
                        tempBmp = filter.Apply(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Variance\r\nI = " + iteration;
                    msg = "Variance\r\nI = " + iteration;
                }
            }
            if (modes == 19)
            {
                // HitAndMiss on a grayscale copy. Option A chooses among hit-and-miss, thinning
                // and thickening.
                Message = "HitAndMiss8bpp\r\nA: H&M/Thin/Thick[0/1/2]";
                msg = "HitAndMiss8bpp\r\nA: H&M/Thin/Thick[0/1/2]";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The filter receives an 8bpp BT709 grayscale image.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    // A fixed 3 by 3 structuring element: the middle row holds 1, 1, 0 and the top
                    // and bottom rows hold -1.
                    short[,] kernel = {
    { -1, -1, -1 },
    {  1,  1,  0 },
    { -1, -1, -1 }
};
                    // HitAndMiss is the starting mode, so an option other than 0, 1 or 2 falls
                    // back to it.
                    Accord.Imaging.Filters.HitAndMiss.Modes m = Accord.Imaging.Filters.HitAndMiss.Modes.HitAndMiss;
                    if (option == 0)
                    {
                        m = Accord.Imaging.Filters.HitAndMiss.Modes.HitAndMiss;
                    }
                    if (option == 1)
                    {
                        m = Accord.Imaging.Filters.HitAndMiss.Modes.Thinning;
                    }
                    if (option == 2)
                    {
                        m = Accord.Imaging.Filters.HitAndMiss.Modes.Thickening;
                    }
                    // The structuring element and the chosen mode are passed to the constructor.
                    // The size input is not used.
                    var filter = new Accord.Imaging.Filters.HitAndMiss(kernel, m);
                    // One in-place pass when iteration is above 0.
                    if (iteration > 0)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "HitAndMiss8bpp\r\nA = [0/1/2]" + option;
                    msg = "HitAndMiss8bpp\r\nA = [0/1/2]" + option;
                }
            }
            if (modes == 20)
            {
                // A fixed Threshold on a grayscale copy. The level comes from A, and iteration
                // only switches it on.
                Message = "Threshold\r\nA: 128[0, 225]";
                msg = "Threshold\r\nA: 128[0, 225]";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The threshold compares 8bpp BT709 gray levels.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    // The level is the option value unchanged, so the default 0 is used unless A
                    // is wired. The help text suggests 128.
                    var filter = new Accord.Imaging.Filters.Threshold(option);
                    if (iteration > 0)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Threshold\r\nA = [128]" + option;
                    msg = "Threshold\r\nA = [128]" + option;
                }
            }
            if (modes == 21)
            {
                // ThresholdWithCarry on a grayscale copy, with the level from A.
                Message = "ThresholdWithCarry\r\nA: 128[0, 225]";
                msg = "ThresholdWithCarry\r\nA: 128[0, 225]";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The filter receives an 8bpp BT709 grayscale image.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    // The option is narrowed to a byte for this constructor. The message still
                    // prints the int value that was read.
                    var filter = new Accord.Imaging.Filters.ThresholdWithCarry((byte)option);
                    // A single in-place pass when iteration is above 0.
                    if (iteration > 0)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "ThresholdWithCarry\r\nA = [128]" + option;
                    msg = "ThresholdWithCarry\r\nA = [128]" + option;
                }
            }
            if (modes == 22)
            {
                // TopHat on a grayscale copy, applied once when iteration is above 0.
                Message = "TopHat8bpp";
                msg = "TopHat8bpp";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The filter receives an 8bpp BT709 grayscale image.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var filter = new Accord.Imaging.Filters.TopHat();
                    // Apply hands back a new bitmap, which replaces tempBmp.
                    if (iteration > 0)
                        tempBmp = filter.Apply(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "TopHat8bpp";
                    msg = "TopHat8bpp";
                }
            }
            if (modes == 23)
            {
                // Erosion on a grayscale copy. Iterations repeat it, so each pass shrinks bright
                // regions further.
                Message = "Erosion8bpp\r\nI: Yes";
                msg = "Erosion8bpp\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The filter receives an 8bpp BT709 grayscale image.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var filter = new Accord.Imaging.Filters.Erosion();

                    // Each in-place pass erodes the result of the previous one.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Erosion8bpp\r\nI = " + iteration;
                    msg = "Erosion8bpp\r\nI = " + iteration;
                }
            }
            if (modes == 24)
            {
                // Dilation on a grayscale copy. Iterations repeat it, so each pass grows bright
                // regions further.
                Message = "Dilation8bpp\r\nI: Yes";
                msg = "Dilation8bpp\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The filter receives an 8bpp BT709 grayscale image.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var filter = new Accord.Imaging.Filters.Dilation();

                    // Each in-place pass dilates the result of the previous one.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Dilation8bpp\r\nI = " + iteration;
                    msg = "Dilation8bpp\r\nI = " + iteration;
                }
            }
            if (modes == 25)
            {
                // SISThreshold picks its own level from the image, so no parameter input is used.
                Message = "SISThreshold";
                msg = "SISThreshold";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The filter receives an 8bpp BT709 grayscale image.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var filter = new Accord.Imaging.Filters.SISThreshold();
                    // One pass when iteration is above 0.
                    if (iteration > 0)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "SISThreshold";
                    msg = "SISThreshold";
                }
            }
            if (modes == 26)
            {
                // HistogramEqualization runs on the 24bpp color copy, with no grayscale step.
                Message = "HistogramEqual";
                msg = "HistogramEqual";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.HistogramEqualization();
                    // One in-place pass when iteration is above 0.
                    if (iteration > 0)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "HistogramEqual";
                    msg = "HistogramEqual";
                }
            }
            if (modes == 27)
            {
                // Sharpen. A turns on dynamic edge divisors and K turns on alpha processing, with
                // the same tests as Emboss.
                Message = "Sharpen\r\nA: Edge[0/1]\r\nK: ProcessAlpha[0/1]\r\nI: Yes";
                msg = "Sharpen\r\nA: Edge[0/1]\r\nK: ProcessAlpha[0/1]\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.Sharpen();
                    // Any option above 0 turns on the dynamic edge divisor.
                    if (option <= 0)
                        filter.DynamicDivisorForEdges = false;
                    else
                        filter.DynamicDivisorForEdges = true;
                    // K above 0 turns on alpha processing. The default 0.6 turns it on.
                    if (floatsingleValue <= 0)
                        filter.ProcessAlpha = false;
                    else
                        filter.ProcessAlpha = true;

                    // Each pass sharpens the previous result in place.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "Sharpen\r\nA = [0/1]" + option + "\r\nK = ProcessAlpha[0/1]" + floatsingleValue + "\r\nI = " + iteration;
                    msg = "Sharpen\r\nA = [0/1]" + option + "\r\nK = ProcessAlpha[0/1]" + floatsingleValue + "\r\nI = " + iteration;
                }
            }
            if (modes == 28)
            {
                // FastBoxBlur. Size sets both kernel dimensions, and iterations repeat the blur.
                Message = "FastBoxBlur\r\nS: [3, 99]\r\nI: Yes";
                msg = "FastBoxBlur\r\nS: [3, 99]\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.FastBoxBlur();
                    // Clamps size to 0 to 99 before the byte casts below, so every value fits a
                    // byte: 150 becomes 99 and -4 becomes 0.
                    size = System.Math.Max(0, System.Math.Min(99, size));
                    // Horizontal and vertical kernel sizes are equal, so the blur box is square.
                    filter.HorizontalKernelSize = (byte)size;
                    filter.VerticalKernelSize = (byte)size;

                    // Each pass blurs the previous result in place.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "FastBoxBlur\r\nS = [3, 99]" + size + "\r\nI = " + iteration;
                    msg = "FastBoxBlur\r\nS = [3, 99]" + size + "\r\nI = " + iteration;
                }
            }
            if (modes == 29)
            {
                // OtsuThreshold picks its own level from the grayscale histogram. No parameter
                // input is used.
                Message = "OtsuThreshold";
                msg = "OtsuThreshold";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The filter receives an 8bpp BT709 grayscale image.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var filter = new Accord.Imaging.Filters.OtsuThreshold();
                    // A single pass when iteration is above 0.
                    if (iteration > 0)
                        filter.ApplyInPlace(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "OtsuThreshold";
                    msg = "OtsuThreshold";
                }
            }
            if (modes == 30)
            {
                // FillHoles on a grayscale copy. S limits the hole size in both directions and A
                // switches coupled size filtering.
                Message = "FillHoles8bpp\r\nS: Yes\r\nA: Coupled[0/1]";
                msg = "FillHoles8bpp\r\nS: Yes\r\nA: Coupled[0/1]";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The filter receives an 8bpp BT709 grayscale image.
                    tempBmp = Accord.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(tempBmp);

                    var filter = new Accord.Imaging.Filters.FillHoles();
                    // Width and height limits both take the unclamped size, so the default limit
                    // is 9 by 9.
                    filter.MaxHoleWidth = size;
                    filter.MaxHoleHeight = size;
                    // Any option above 0 turns coupled filtering on. An option of 0 or below turns
                    // it off.
                    if (option <= 0)
                        filter.CoupledSizeFiltering = false;
                    else
                        filter.CoupledSizeFiltering = true;

                    // Apply runs once when iteration is above 0, and its result replaces tempBmp.
                    if (iteration > 0)
                        tempBmp = filter.Apply(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "FillHoles8bpp\r\nS = " + size + "\r\nA = [0/1]" + option;
                    msg = "FillHoles8bpp\r\nS = " + size + "\r\nA = [0/1]" + option;
                }
            }
            if (modes == 31)
            {
                // GaussianBlur. K is the sigma and S the kernel size, and iterations repeat the
                // blur.
                Message = "GaussianBlur\r\nS: [3, 99]\r\nK: Sigma\r\nI: Yes";
                msg = "GaussianBlur\r\nS: [3, 99]\r\nK: Sigma\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // Sigma and size go to the constructor unchanged. With the defaults, sigma 0.6
                    // and size 9 are used.
                    var filter = new Accord.Imaging.Filters.GaussianBlur(floatsingleValue, size);

                    int i = 0;

                    // The counter loop runs the blur iteration times, and each Apply replaces
                    // tempBmp with a new bitmap.
                    while (i < iteration)
                    {
                        tempBmp = filter.Apply(tempBmp);
                        i++;
                    }

                    src = new DM_Bitmap(tempBmp);

                    Message = "GaussianBlur\r\nS = " + size + "\r\nK = " + floatsingleValue + "\r\nI = " + iteration;
                    msg = "GaussianBlur\r\nS = " + size + "\r\nK = " + floatsingleValue + "\r\nI = " + iteration;
                }
            }
            if (modes == 32)
            {
                // GaussianSharpen. K is the sigma and S the kernel size, and iterations repeat the
                // sharpening.
                Message = "GaussianSharpen\r\nS: [3, 99]\r\nK: Sigma\r\nI: Yes";
                msg = "GaussianSharpen\r\nS: [3, 99]\r\nK: Sigma\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // Sigma and kernel size come straight from K and S, with no clamping here.
                    var filter = new Accord.Imaging.Filters.GaussianSharpen(floatsingleValue, size);

                    int i = 0;

                    // Each pass sharpens the bitmap produced by the pass before it.
                    while (i < iteration)
                    {
                        tempBmp = filter.Apply(tempBmp);
                        i++;
                    }

                    src = new DM_Bitmap(tempBmp);

                    Message = "GaussianSharpen\r\nS = [3, 99]" + size + "\r\nK = Sigma" + floatsingleValue + "\r\nI = " + iteration;
                    msg = "GaussianSharpen\r\nS = [3, 99]" + size + "\r\nK = Sigma" + floatsingleValue + "\r\nI = " + iteration;
                }
            }
            if (modes == 33)
            {
                // GammaCorrection. K supplies the gamma, and iterations repeat the correction.
                Message = "GammaCorrection\r\nK: Gamma[0.1, 5]\r\nI: Yes";
                msg = "GammaCorrection\r\nK: Gamma[0.1, 5]\r\nI: Yes";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    if (mainBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || !(mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    var filter = new Accord.Imaging.Filters.GammaCorrection();
                    // Gamma is set from K unchanged, so the default 0.6 is used unless K is wired
                    // or edited.
                    filter.Gamma = floatsingleValue;

                    int i = 0;

                    // Each pass applies the same gamma to the previous result, compounding the
                    // correction.
                    while (i < iteration)
                    {
                        tempBmp = filter.Apply(tempBmp);
                        i++;
                    }

                    src = new DM_Bitmap(tempBmp);

                    Message = "GammaCorrection\r\nK = Gamma[0.1, 5]" + floatsingleValue + "\r\nI = " + iteration;
                    msg = "GammaCorrection\r\nK = Gamma[0.1, 5]" + floatsingleValue + "\r\nI = " + iteration;
                }
            }
            if (modes == 34)
            {
                // ContrastCorrection. The factor comes from A, and iteration only switches it on.
                Message = "ContrastCorrection\r\nA: [-127, 127]";
                msg = "ContrastCorrection\r\nA: [-127, 127]";
                if (run)
                {
                    var mainBmp = src.Bmp;
                    System.Drawing.Bitmap tempBmp = (System.Drawing.Bitmap)mainBmp.Clone();
                    // The working bitmap becomes a 24bpp RGB copy of the full image before
                    // correction.
                    if (!((mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed) &&
                        (mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb) &&
                        (mainBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)))
                        tempBmp = mainBmp.Clone(new System.Drawing.Rectangle(0, 0, mainBmp.Width, mainBmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    // The factor is the option value as read. The default 0 is used unless A is
                    // wired.
                    var filter = new Accord.Imaging.Filters.ContrastCorrection(option);

                    // A single Apply when iteration is above 0, replacing tempBmp with its result.
                    if (iteration > 0)
                        tempBmp = filter.Apply(tempBmp);

                    src = new DM_Bitmap(tempBmp);

                    Message = "ContrastCorrection\r\nA: [-127, 127]" + option;
                    msg = "ContrastCorrection\r\nA: [-127, 127]" + option;
                }
            }

            // Sends src, which holds the filtered copy after a run or the incoming bitmap
            // otherwise, together with the matching text.
            DA.SetData(0, src);
            DA.SetData(1, msg);
        }

        /// <summary>
        /// The toolbar icon comes from the assembly's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => RENRITIA.Properties.Resources.BmpFiltersIcon;

        /// <summary>
        /// Grasshopper uses this fixed id to find the component again when a saved document is
        /// loaded, so it must stay unchanged.
        /// </summary>
        public override System.Guid ComponentGuid => new System.Guid("4841A5E7-D61C-45D4-A000-8FD127C1CC2C");
    }
}
