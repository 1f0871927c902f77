/*
 * Paints curves onto a copy of an input bitmap with System.Drawing, either as a plain pen stroke
 * or as a row of stamped discs whose grey level and size can fade along the curve, with optional
 * hatching, soft gradient tips and fills for closed curves. SolveInstance reads fourteen inputs as
 * data trees and walks the curve tree branch by branch. For each curve it takes its settings from
 * the same branch and item index, and where no such value exists it keeps the last value read. A
 * context menu item gives each unconnected input a default source object and then calls SetGhc.
 * SetGhc adds a BmpPlaneGhcOB downstream of the output and wires it in, and records it in bdpExist
 * so later calls reuse it instead of creating another.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.Base;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;

using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grasshopper component marked obsolete and hidden from the toolbar; its behaviour lives
    /// entirely in SolveInstance and the menu handler below.
    /// </summary>
    [Obsolete]
    public class BmpDrawGhcOB : GH_Component
    {
        /// <summary>
        /// Holds the single BmpPlaneGhcOB that SetGhc created, if any; SetGhc adds to it only when
        /// it is empty, so it never grows past one entry.
        /// </summary>
        public List<BmpPlaneGhcOB> bdpExist = new List<BmpPlaneGhcOB>();

        /// <summary>
        /// Arguments are display name, nickname, description, tab and panel, in the order
        /// GH_Component expects.
        /// </summary>
        public BmpDrawGhcOB() : base("曲线->位图*旧", "BmpCrvOB", "Draw curve on bitmap", "RENRITIA", "位图") { }
        /// <summary>
        /// Hidden exposure keeps the component off the ribbon while existing documents can still
        /// load and run it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Ensures a BmpPlaneGhcOB sits in the document, wired to this component's output; it
        /// either re-inserts the remembered instance or creates the first one. Its only caller in
        /// this class is the menu handler, which has already checked that OnPingDocument returns a
        /// document.
        /// </summary>
        public void SetGhc()
        {
            // The downstream object is placed relative to this output's pivot, 100 units right and
            // 40 down, in both branches below.
            IGH_Param paraOut = Params.Output[0];

            // The remembered instance is looked up by InstanceGuid; when it is no longer in the
            // document (for example after being deleted from the canvas), the same object is added
            // back. When it is still present, nothing happens here and the second branch is
            // skipped as well, because the list is not empty.
            if (bdpExist.Count > 0) if (OnPingDocument().FindObject<BmpPlaneGhcOB>(bdpExist[0].InstanceGuid, false) == null)
                {
                    bdpExist[0].Attributes.Pivot = new PointF(paraOut.Attributes.Pivot.X + 100, paraOut.Attributes.Pivot.Y + 40);
                    // This component is expired both before and after the insertion and wiring, so
                    // a new solution runs once the downstream object is connected.
                    ExpireSolution(true);
                    OnPingDocument().AddObject(bdpExist[0], false);

                    // Input 0 of the plane component takes this component's bitmap output as its
                    // source.
                    bdpExist[0].Params.Input[0].AddSource(Params.Output[0]);

                    // When the canvas is set to show full names, the nicknames are overwritten
                    // with the full names so the new object matches how the rest of the canvas is
                    // labelled.
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        bdpExist[0].NickName = bdpExist[0].Name;
                        foreach (IGH_Param para in bdpExist[0].Params.Input)
                        { para.NickName = para.Name; }
                        foreach (IGH_Param para in bdpExist[0].Params.Output)
                        { para.NickName = para.Name; }
                    }

                    ExpireSolution(true);
                }
            // Reached with an empty list only on the first call; after the first branch has run
            // the count is still 1, so this does not create a duplicate.
            if (bdpExist.Count == 0)
            {
                BmpPlaneGhcOB bdp = new BmpPlaneGhcOB();
                // Attributes are created before the pivot is set, because a new object has no
                // attributes until CreateAttributes runs.
                bdp.CreateAttributes();
                bdp.Attributes.Pivot = new PointF(paraOut.Attributes.Pivot.X + 100, paraOut.Attributes.Pivot.Y + 40);
                ExpireSolution(true);
                OnPingDocument().AddObject(bdp, false);

                bdp.Params.Input[0].AddSource(Params.Output[0]);

                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    bdp.NickName = bdp.Name;
                    foreach (IGH_Param para in bdp.Params.Input)
                    { para.NickName = para.Name; }
                    foreach (IGH_Param para in bdp.Params.Output)
                    { para.NickName = para.Name; }
                }

                ExpireSolution(true);

                // Recording the instance sends every later call through the re-insert branch above
                // instead of creating a second plane component.
                bdpExist.Add(bdp);
            }
        }

        /// <summary>
        /// Adds one menu entry. Clicking it feeds every input that has no source with a default
        /// object whose range and start value suit that input, and then attaches the downstream
        /// plane component.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem ghc = new ToolStripMenuItem() { Text = "自动展开电池" };
            // Each input is checked separately by SourceCount, so inputs the user already wired
            // are left alone and only the empty ones get defaults.
            ghc.Click += (o,e) =>
            {
                GH_Document Doc = OnPingDocument();
                // Nothing is created if the component is not part of a document.
                if (Doc != null)
                {
                    #region
                    // Input 0 gets a BmpCreateGhcOB placed 250 units left of and 40 above the
                    // input's grip, wired straight to its first output.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[0];

                        BmpCreateGhcOB BmpCrtOB = new BmpCreateGhcOB();
                        BmpCrtOB.CreateAttributes();
                        BmpCrtOB.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 40);
                        Doc.AddObject(BmpCrtOB, false);
                        param.AddSource(BmpCrtOB.Params.Output[0]);

                        if (Grasshopper.CentralSettings.CanvasFullNames)
                        {
                            BmpCrtOB.NickName = BmpCrtOB.Name;
                            foreach (IGH_Param p in BmpCrtOB.Params.Input)
                            {
                                p.NickName = p.Name;
                            }
                            foreach (IGH_Param p in BmpCrtOB.Params.Output)
                            {
                                p.NickName = p.Name;
                            }
                        }
                    }

                    // Input 1 gets an empty curve parameter 75 units to the left, named after the
                    // input; the user still has to set curves into it before anything is drawn.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[1];

                        Param_Curve para = new Param_Curve() {
                            Name = param.Name,
                            NickName = param.Name };
                        para.CreateAttributes();
                        para.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 75, param.Attributes.Pivot.Y - 0);
                        Doc.AddObject(para, false);
                        param.AddSource(para);
                    }

                    // Each slider below is placed 200 units left of and 10 above its input grip.
                    // The type test lets the start value be set only when the input is the
                    // expected persistent parameter kind, which for the integer inputs registered
                    // here holds.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // Division count slider: integers 1 to 1000, starting at 200 with a snap
                        // point at 200.
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 1000;
                        slider.Slider.DecimalPlaces = 0;
                        if (param as GH_PersistentParam<GH_Integer> != null)
                        {
                            slider.SetSliderValue(200);
                            List<SliderSnapRange> ssr = new List<SliderSnapRange>();
                            ssr.Add(new SliderSnapRange(200));
                            slider.Slider.SetSnapRanges(ssr);
                        }
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }

                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // Start grey level slider: integers 0 to 255, starting at 0 (black) with a
                        // snap point at mid-grey 127.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 255;
                        slider.Slider.DecimalPlaces = 0;
                        if (param as GH_PersistentParam<GH_Integer> != null)
                        {
                            slider.SetSliderValue(0);
                            List<SliderSnapRange> ssr = new List<SliderSnapRange>();
                            ssr.Add(new SliderSnapRange(127));
                            slider.Slider.SetSnapRanges(ssr);
                        }
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }

                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // Fade slider: -1 to 1 in steps of 0.01, starting and snapping at 0, which
                        // disables fading in SolveInstance.
                        slider.Slider.Minimum = -1;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        if (param as GH_PersistentParam<GH_Number> != null)
                        {
                            slider.SetSliderValue(0);
                            List<SliderSnapRange> ssr = new List<SliderSnapRange>();
                            ssr.Add(new SliderSnapRange(0));
                            slider.Slider.SetSnapRanges(ssr);
                        }
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }

                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[5];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // Width slider: 0 to 50 with two decimals, starting at 2; a width of 0
                        // turns off all stroking and stamping in SolveInstance.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 50;
                        slider.Slider.DecimalPlaces = 2;
                        if (param as GH_PersistentParam<GH_Number> != null)
                        {
                            slider.SetSliderValue(2);
                        }
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }

                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[6];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // Shrink slider: -1 to 1, starting and snapping at 0, which keeps the
                        // stamp size constant along the curve.
                        slider.Slider.Minimum = -1;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        if (param as GH_PersistentParam<GH_Number> != null)
                        {
                            slider.SetSliderValue(0);
                            List<SliderSnapRange> ssr = new List<SliderSnapRange>();
                            ssr.Add(new SliderSnapRange(0));
                            slider.Slider.SetSnapRanges(ssr);
                        }
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }

                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[7];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // Brush tip slider: 0 or 1, starting at 0, the hard tip; SolveInstance
                        // draws gradient discs only for 1.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 0;
                        if (param as GH_PersistentParam<GH_Integer> != null)
                        {
                            slider.SetSliderValue(0);
                        }
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }

                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[8];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // Hatch slider: -1 to 52, starting at -1. Negative values switch hatching
                        // off, and 0 to 52 are cast directly to HatchStyle values in
                        // SolveInstance.
                        slider.Slider.Minimum = -1;
                        slider.Slider.Maximum = 52;
                        slider.Slider.DecimalPlaces = 0;
                        if (param as GH_PersistentParam<GH_Integer> != null)
                        {
                            slider.SetSliderValue(-1);
                        }
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }

                    if (Params.Input[9].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[9];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // Start cap slider: 0 to 7, starting at 2, which SolveInstance maps to
                        // LineCap.Round.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 7;
                        slider.Slider.DecimalPlaces = 0;
                        if (param as GH_PersistentParam<GH_Integer> != null)
                        {
                            slider.SetSliderValue(2);
                        }
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }

                    if (Params.Input[10].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[10];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // End cap slider with the same 0 to 7 range and Round start value as the
                        // start cap.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 7;
                        slider.Slider.DecimalPlaces = 0;
                        if (param as GH_PersistentParam<GH_Integer> != null)
                        {
                            slider.SetSliderValue(2);
                        }
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        Doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }

                    if (Params.Input[11].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[11];

                        // Toggles are placed 140 units left of and 11 above their input. The fill
                        // toggle starts off.
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        if (param as GH_PersistentParam<GH_Boolean> != null)
                        {
                            toggle.Value = false;
                        }
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        Doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }

                    if (Params.Input[12].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[12];

                        // Fill mode toggle starts off, which selects FillMode.Alternate in
                        // SolveInstance.
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        if (param as GH_PersistentParam<GH_Boolean> != null)
                        {
                            toggle.Value = false;
                        }
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        Doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }

                    if (Params.Input[13].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[13];

                        // The run toggle copies the input's own stored value, the first item of
                        // its first branch. That input is registered with a default of true, so on
                        // an unchanged component the toggle starts on.
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        if (param as GH_PersistentParam<GH_Boolean> != null)
                        {
                            var _param = param as GH_PersistentParam<GH_Boolean>;
                            toggle.Value = _param.PersistentData.Branches[0][0].Value;
                        }
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        Doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }
                    #endregion
                    // The downstream plane component is attached only after all inputs have been
                    // fed, and a final expire makes the whole chain solve with the new sources.
                    SetGhc();
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(ghc);
        }

        /// <summary>
        /// Registration order fixes the input indices 0 to 13 that SolveInstance and the menu
        /// handler address by number, so adding or reordering inputs shifts both. All drawing
        /// settings use list access, but SolveInstance reads them as whole trees.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线", "C", "Pen trace curve", GH_ParamAccess.list);
            pManager.AddIntegerParameter("段数", "N", "Number of division", GH_ParamAccess.list);
            pManager.AddIntegerParameter("颜色", "C", "Pen colour at start [0, 255]", GH_ParamAccess.list);
            pManager.AddNumberParameter("变浅", "F", "Pen colour fading [-1, 1]", GH_ParamAccess.list);
            pManager.AddNumberParameter("线宽", "W", "Pen width", GH_ParamAccess.list);
            pManager.AddNumberParameter("变细", "S", "Pen shrink [-1, 1]", GH_ParamAccess.list);
            pManager.AddIntegerParameter("笔触", "B", "Brush Point: 0 - Hard, 1 - Soft", GH_ParamAccess.list);
            pManager.AddIntegerParameter("斜线", "H", "Hatch", GH_ParamAccess.list);
            pManager.AddIntegerParameter("端首", "E0", "Shape of start cap: 0 - Flat, 1 - Square, 2 - Round, 3 - Triangle, 4 - Square Anchor, 5 - Round Anchor, 6 - Diamond Anchor, 7 - Arrow Anchor", GH_ParamAccess.list);
            pManager.AddIntegerParameter("端末", "E1", "Shape of start cap: 0 - Flat, 1 - Square, 2 - Round, 3 - Triangle, 4 - Square Anchor, 5 - Round Anchor, 6 - Diamond Anchor, 7 - Arrow Anchor", GH_ParamAccess.list);
            pManager.AddBooleanParameter("填充", "F", "True = Fill closed curve", GH_ParamAccess.list);
            pManager.AddBooleanParameter("并集", "U", "Fill mode: False = Alternate, True = Winding", GH_ParamAccess.list);
            // Run is the only item input and carries a default of true, so it has data even when
            // nothing is connected.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // Only the curve input is optional; SolveInstance returns without output when any
            // other input has no data.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Receives either the drawn-on copy or, when nothing is drawn, the input bitmap
            // itself.
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        #pragma warning disable format
        /// <summary>
        /// Copies the bitmap and draws every curve onto it with one Graphics object per branch.
        /// Settings are matched to curves by branch and item index, and a missing entry reuses the
        /// value from the previous curve, even one in an earlier branch. For example, with N given
        /// as a single branch {10} and curves in two branches of three, all six curves are divided
        /// into 10 segments.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Bitmap layerBitMap = null;
            GH_Structure<GH_Curve> curves = new GH_Structure<GH_Curve> ();
            GH_Structure<GH_Integer> Ns = new GH_Structure<GH_Integer> ();
            GH_Structure<GH_Integer> colors = new GH_Structure<GH_Integer> ();
            GH_Structure<GH_Number> deltaColors = new GH_Structure<GH_Number> ();
            GH_Structure<GH_Number> widths = new GH_Structure<GH_Number> ();
            GH_Structure<GH_Number> deltaWidths = new GH_Structure<GH_Number> ();
            GH_Structure<GH_Integer> mixers = new GH_Structure<GH_Integer> ();
            GH_Structure<GH_Integer> hatches = new GH_Structure<GH_Integer> ();
            GH_Structure<GH_Integer> E0 = new GH_Structure<GH_Integer> ();
            GH_Structure<GH_Integer> E1 = new GH_Structure<GH_Integer> ();
            GH_Structure<GH_Boolean> Fs = new GH_Structure<GH_Boolean> ();
            GH_Structure<GH_Boolean> Us = new GH_Structure<GH_Boolean> ();
            bool run = false;

            // Every input except the curves ends the solve early when it has no data, so no output
            // is set in that case.
            if (!DA.GetData(0, ref layerBitMap)) return;
            // The return value is ignored because curves are optional; an empty tree fails the
            // NonNulls test below, and the bitmap passes through unchanged.
            DA.GetDataTree(1, out curves);
            if (!DA.GetDataTree(2, out Ns)) return;
            if (!DA.GetDataTree(3, out colors)) return;
            if (!DA.GetDataTree(4, out deltaColors)) return;
            if (!DA.GetDataTree(5, out widths)) return;
            if (!DA.GetDataTree(6, out deltaWidths)) return;
            if (!DA.GetDataTree(7, out mixers)) return;
            if (!DA.GetDataTree(8, out hatches)) return;
            if (!DA.GetDataTree(9, out E0)) return;
            if (!DA.GetDataTree(10, out E1)) return;
            if (!DA.GetDataTree(11, out Fs)) return;
            if (!DA.GetDataTree(12, out Us)) return;
            if (!DA.GetData(13, ref run)) return;

            // With run off or no curves, the block is skipped and the original bitmap object is
            // output as it is.
            if (run && curves.NonNulls.Count() > 0)
            {
                // Drawing goes onto a copy so the upstream bitmap is never modified. A source in
                // another pixel format is copied into 32-bit ARGB instead, which
                // Graphics.FromImage can draw on, unlike indexed formats, and which keeps alpha
                // for the transparent gradient edges.
                Bitmap newBitMap = (Bitmap)layerBitMap.Clone();
                if (layerBitMap.PixelFormat != PixelFormat.Format32bppArgb)
                {
                    newBitMap = layerBitMap.Clone(new Rectangle(0, 0, layerBitMap.Width, layerBitMap.Height), PixelFormat.Format32bppArgb);
                }

                // These are the starting values before any input is read. Because they are
                // declared outside both loops, each one keeps the last value read when later
                // curves have no matching entry.
                int N = 250;
                int startColor = 0;
                double deltaColor = 0;
                double width = 1;
                double deltaWidth = 0;
                int hatch = 0;
                int mixer = 0;
                int e0 = 2;
                int e1 = 2;
                SolidBrush brush = null;
                Pen pen = null;

                // One Graphics object per branch; it and the branch's last pen and brush are
                // disposed at the end of each branch iteration.
                for (int i = 0; i < curves.Branches.Count; i++)
                {
                    Graphics grf = Graphics.FromImage(newBitMap);
                    // HighQuality smoothing antialiases the strokes and the edges of the stamped
                    // discs.
                    grf.SmoothingMode = SmoothingMode.HighQuality;

                    List<GH_Curve> curveList = curves.Branches[i];
                    for (int j = 0; j < curveList.Count; j++)
                    {
                        // Each setting follows the same lookup: use the value at [i][j] when both
                        // the branch and the item exist, otherwise keep the current one. N is
                        // raised to at least 1 and the grey level is clamped to 0 to 255; width,
                        // fade and shrink are not clamped.
                        if (Ns.Branches.Count > i) if (Ns.Branches[i].Count > j) N = Ns.Branches[i][j].Value;
                        N = Math.Max(1, N);
                        if (colors.Branches.Count > i) if (colors.Branches[i].Count > j) startColor = colors.Branches[i][j].Value;
                        startColor = Math.Max(0, Math.Min(startColor, 255));
                        if (widths.Branches.Count > i) if (widths.Branches[i].Count > j) width = widths.Branches[i][j].Value;
                        if (hatches.Branches.Count > i) if (hatches.Branches[i].Count > j) hatch = hatches.Branches[i][j].Value;
                        if (mixers.Branches.Count > i) if (mixers.Branches[i].Count > j) mixer = mixers.Branches[i][j].Value;
                        if (deltaColors.Branches.Count > i) if (deltaColors.Branches[i].Count > j) deltaColor = deltaColors.Branches[i][j].Value;
                        if (deltaWidths.Branches.Count > i) if (deltaWidths.Branches[i].Count > j) deltaWidth = deltaWidths.Branches[i][j].Value;

                        // Pen and brush use the start grey level (equal R, G and B) and the
                        // current width. A new pair is created for every curve.
                        brush = new SolidBrush(Color.FromArgb(startColor, startColor, startColor));
                        pen = new Pen(brush, (float)width);
                        // Caps are assigned only when a cap value exists for this exact curve.
                        // Values are clamped to 0 to 7, so for example 9 becomes 7, ArrowAnchor,
                        // and -3 becomes 0, Flat. Without a value, the new pen keeps its default
                        // cap.
                        if (E0.Branches.Count > i) if (E0.Branches[i].Count > j)
                        {
                            e0 = E0.Branches[i][j].Value;
                            e0 = Math.Max(0, Math.Min(e0, 7));
                            if (e0 == 0) pen.StartCap = LineCap.Flat;
                            if (e0 == 1) pen.StartCap = LineCap.Square;
                            if (e0 == 2) pen.StartCap = LineCap.Round;
                            if (e0 == 3) pen.StartCap = LineCap.Triangle;
                            if (e0 == 4) pen.StartCap = LineCap.SquareAnchor;
                            if (e0 == 5) pen.StartCap = LineCap.RoundAnchor;
                            if (e0 == 6) pen.StartCap = LineCap.DiamondAnchor;
                            if (e0 == 7) pen.StartCap = LineCap.ArrowAnchor;
                        }
                        if (E1.Branches.Count > i) if (E1.Branches[i].Count > j)
                        {
                            e1 = E1.Branches[i][j].Value;
                            e1 = Math.Max(0, Math.Min(e1, 7));
                            if (e1 == 0) pen.EndCap = LineCap.Flat;
                            if (e1 == 1) pen.EndCap = LineCap.Square;
                            if (e1 == 2) pen.EndCap = LineCap.Round;
                            if (e1 == 3) pen.EndCap = LineCap.Triangle;
                            if (e1 == 4) pen.EndCap = LineCap.SquareAnchor;
                            if (e1 == 5) pen.EndCap = LineCap.RoundAnchor;
                            if (e1 == 6) pen.EndCap = LineCap.DiamondAnchor;
                            if (e1 == 7) pen.EndCap = LineCap.ArrowAnchor;
                        }

                        // Open curves with zero width draw nothing at all; only closed curves can
                        // still be filled.
                        if (!curveList[j].Value.IsClosed && width != 0)
                        {
                            int color = startColor;
                            // The stamp radius is half the width, so a width of 10 gives discs 10
                            // units across.
                            float length = (float)width * 0.5f;
                            RectangleF rect = new RectangleF();

                            if (curveList[j].Value.Degree > 1)
                            {
                                // N segments with ends included give N+1 points; the first and
                                // last points lie on the curve's ends.
                                curveList[j].Value.DivideByCount(N, true, out Point3d[] controlPoints);
                                PointF[] controlPointF = new DM_Point().Point3dArrayToMirrorPointFArray(controlPoints);

                                // With no tip, fade, shrink or hatch in use, the points are
                                // stroked once as a cardinal spline with the pen, and the stamp
                                // loop is skipped.
                                if (mixer == 0 && deltaColor == 0 && deltaWidth == 0 && hatch < 0) grf.DrawCurve(pen, controlPointF);
                                else for (int k = 0; k < controlPointF.Length; k++)
                                {
                                    // Fading moves the grey level linearly from startColor toward
                                    // 255*deltaColor. For example, with start 0, fade 1 and 251
                                    // points, point 125 gets (int)(255/251*125) = 126. Negative
                                    // fade starts from 255-startColor and falls toward that value
                                    // minus 255*(-deltaColor)-startColor. The result is clamped to
                                    // 0 to 255.
                                    if (deltaColor > 0) color = startColor + (int)((255 * deltaColor - startColor) / controlPointF.Length * k);
                                    if (deltaColor < 0) color = 255 - startColor - (int)((255 * -deltaColor - startColor) / controlPointF.Length * k);
                                    color = Math.Max(0, Math.Min(255, color));
                                    length = (float)(width * 0.5);
                                    // A positive shrink reduces the radius from width/2 at the
                                    // first point toward width*(1-deltaWidth)/2 at the end. For
                                    // example, width 10 and shrink 1 over 251 points leave a
                                    // radius of about 0.02 at the last point. A negative shrink
                                    // mirrors this, so the smallest disc is at the start and the
                                    // full size at the last point.
                                    if (deltaWidth > 0) length = (float)((width - width * deltaWidth / controlPointF.Length * k) * 0.5);
                                    if (deltaWidth < 0) length = (float)((width - width * -deltaWidth / controlPointF.Length * (controlPointF.Length - 1 - k)) * 0.5);
                                    // The disc is a square bounding box of side 2*length centred
                                    // on the division point.
                                    rect = new RectangleF(controlPointF[k].X - length, controlPointF[k].Y - length, 2 * length, 2 * length);

                                    // Hard tip: solid grey disc when hatching is off, or a
                                    // white-on-black hatch disc when it is on, which ignores the
                                    // faded grey level. Tip values other than 0 or 1 match none of
                                    // the three cases, so the loop runs but fills nothing.
                                    if (mixer == 0 && hatch < 0)
                                    {
                                        SolidBrush solidBru = new SolidBrush(Color.FromArgb(color, color, color));
                                        grf.FillEllipse(solidBru, rect);
                                        solidBru.Dispose();
                                    }
                                    if (mixer == 0 && hatch >= 0)
                                    {
                                        Brush hatchBru = new HatchBrush((HatchStyle)hatch, Color.White, Color.Black);
                                        grf.FillEllipse(hatchBru, rect);
                                        hatchBru.Dispose();
                                    }
                                    if (mixer == 1)
                                    {
                                        // Soft tip: a radial gradient from the grey level at the
                                        // centre to fully transparent at the disc edge.
                                        // SetSigmaBellShape(1, 1) gives a bell-shaped falloff
                                        // rather than a linear one.
                                        GraphicsPath gp = new GraphicsPath();
                                        gp.AddEllipse(rect);
                                        PathGradientBrush pgBrush = new PathGradientBrush(gp)
                                        {
                                            CenterPoint = new PointF(controlPointF[k].X, controlPointF[k].Y),
                                            CenterColor = Color.FromArgb(color, color, color),
                                            SurroundColors = new Color[] { Color.Transparent },
                                            WrapMode = WrapMode.Clamp,
                                        };
                                        pgBrush.SetSigmaBellShape(1, 1);
                                        grf.FillPath(pgBrush, gp);
                                        pgBrush.Dispose();
                                        gp.Dispose();

                                        // On soft tips the hatch is overlaid with a transparent
                                        // background, so the gradient underneath stays visible
                                        // between the hatch lines.
                                        if (hatch >= 0)
                                        {
                                            Brush hatchBru = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                            grf.FillEllipse(hatchBru, rect);
                                            hatchBru.Dispose();
                                        }
                                    }
                                }
                            }

                            // Curves of degree 0 or 1 are handled as polylines. The repeated width
                            // check is already guaranteed by the enclosing test.
                            if (curveList[j].Value.Degree <= 1 && width != 0)
                            {
                                // The polyline is converted to NURBS so DM_Curve can return its
                                // points for a straight-segment stroke with DrawLines.
                                curveList[j].Value.TryGetPolyline(out Polyline polyline);
                                NurbsCurve nurbs = polyline.ToNurbsCurve();
                                Point3d[] controlPoints = new DM_Curve().ControlPoints(nurbs).ToArray();
                                PointF[] controlPointF = new DM_Point().Point3dArrayToMirrorPointFArray(controlPoints);

                                // The same plain-stroke condition as the smooth case, but the
                                // points are joined with straight segments instead of a spline.
                                if (mixer == 0 && deltaColor == 0 && deltaWidth == 0 && hatch < 0) grf.DrawLines(pen, controlPointF);
                                else
                                {
                                    // For effects, the polyline's NURBS form is divided into N
                                    // equal segments, so stamps are spaced evenly along it rather
                                    // than placed only at its corners.
                                    nurbs.DivideByCount(N, true, out controlPoints);
                                    controlPointF = new DM_Point().Point3dArrayToMirrorPointFArray(controlPoints);

                                    // Same per-point grey level, radius and tip logic as the
                                    // smooth open branch above.
                                    for (int k = 0; k < controlPointF.Length; k++)
                                    {
                                        if (deltaColor > 0) color = startColor + (int)((255 * deltaColor - startColor) / controlPointF.Length * k);
                                        if (deltaColor < 0) color = 255 - startColor - (int)((255 * -deltaColor - startColor) / controlPointF.Length * k);
                                        color = Math.Max(0, Math.Min(255, color));
                                        length = (float)(width * 0.5);
                                        if (deltaWidth > 0) length = (float)((width - width * deltaWidth / controlPointF.Length * k) * 0.5);
                                        if (deltaWidth < 0) length = (float)((width - width * -deltaWidth / controlPointF.Length * (controlPointF.Length - 1 - k)) * 0.5);
                                        rect = new RectangleF(controlPointF[k].X - length, controlPointF[k].Y - length, 2 * length, 2 * length);

                                        if (mixer == 0 && hatch < 0)
                                        {
                                            SolidBrush solidBru = new SolidBrush(Color.FromArgb(color, color, color));
                                            grf.FillEllipse(solidBru, rect);
                                            solidBru.Dispose();
                                        }
                                        if (mixer == 0 && hatch >= 0)
                                        {
                                            Brush hatchBru = new HatchBrush((HatchStyle)hatch, Color.White, Color.Black);
                                            grf.FillEllipse(hatchBru, rect);
                                            hatchBru.Dispose();
                                        }
                                        if (mixer == 1)
                                        {
                                            GraphicsPath gp = new GraphicsPath();
                                            gp.AddEllipse(rect);
                                            PathGradientBrush pgBrush = new PathGradientBrush(gp)
                                            {
                                                CenterPoint = new PointF(controlPointF[k].X, controlPointF[k].Y),
                                                CenterColor = Color.FromArgb(color, color, color),
                                                SurroundColors = new Color[] { Color.Transparent },
                                                WrapMode = WrapMode.Clamp,
                                            };
                                            pgBrush.SetSigmaBellShape(1, 1);
                                            grf.FillPath(pgBrush, gp);
                                            pgBrush.Dispose();
                                            gp.Dispose();

                                            if (hatch >= 0)
                                            {
                                                Brush hatchBru = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                                grf.FillEllipse(hatchBru, rect);
                                                hatchBru.Dispose();
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Closed curves get an outline and stamps like open ones, plus a
                        // GraphicsPath that can be filled after them.
                        if (curveList[j].Value.IsClosed)
                        {
                            int color = startColor;
                            float length = (float)width * 0.5f;
                            RectangleF rect = new RectangleF();
                            // The path collects the closed outline for the optional fill at the
                            // end of this block and is disposed there.
                            GraphicsPath gp = new GraphicsPath();

                            if (curveList[j].Value.Degree > 1)
                            {
                                // A closed smooth curve needs at least 4 points for its closed
                                // spline. The raised N is stored back, so later curves without
                                // their own N entry also use at least 4.
                                N = Math.Max(4, N);
                                // Ends are excluded, so a closed curve yields N distinct points
                                // and the start point is not repeated.
                                curveList[j].Value.DivideByCount(N, false, out Point3d[] controlPoints);
                                PointF[] controlPointF = new DM_Point().Point3dArrayToMirrorPointFArray(controlPoints);
                                gp.AddClosedCurve(controlPointF);

                                // The outline is drawn here without checking hatch. Unlike the
                                // open case, the stamp loop below also runs whenever width is
                                // non-zero, so a plain outline still gets uniform discs along it.
                                if (mixer == 0 && deltaColor == 0 && deltaWidth == 0 && width != 0) grf.DrawClosedCurve(pen, controlPointF);

                                // Same per-point grey level, radius and tip logic as the open
                                // branches, with a separate path object so the fill path gp is
                                // left untouched.
                                if (width != 0) for (int k = 0; k < controlPointF.Length; k++)
                                {
                                    if (deltaColor > 0) color = startColor + (int)((255 * deltaColor - startColor) / controlPointF.Length * k);
                                    if (deltaColor < 0) color = 255 - startColor - (int)((255 * -deltaColor - startColor) / controlPointF.Length * k);
                                    color = Math.Max(0, Math.Min(255, color));
                                    length = (float)(width * 0.5);
                                    if (deltaWidth > 0) length = (float)((width - width * deltaWidth / controlPointF.Length * k) * 0.5);
                                    if (deltaWidth < 0) length = (float)((width - width * -deltaWidth / controlPointF.Length * (controlPointF.Length - 1 - k)) * 0.5);
                                    rect = new RectangleF(controlPointF[k].X - length, controlPointF[k].Y - length, 2 * length, 2 * length);

                                    if (mixer == 0 && hatch < 0)
                                    {
                                        SolidBrush solidBru = new SolidBrush(Color.FromArgb(color, color, color));
                                        grf.FillEllipse(solidBru, rect);
                                        solidBru.Dispose();
                                    }
                                    if (mixer == 0 && hatch >= 0)
                                    {
                                        Brush hatchBru = new HatchBrush((HatchStyle)hatch, Color.White, Color.Black);
                                        grf.FillEllipse(hatchBru, rect);
                                        hatchBru.Dispose();
                                    }
                                    if (mixer == 1)
                                    {
                                        GraphicsPath gpEllipse = new GraphicsPath();
                                        gpEllipse.AddEllipse(rect);
                                        PathGradientBrush pgBrush = new PathGradientBrush(gpEllipse)
                                        {
                                            CenterPoint = new PointF(controlPointF[k].X, controlPointF[k].Y),
                                            CenterColor = Color.FromArgb(color, color, color),
                                            SurroundColors = new Color[] { Color.Transparent },
                                            WrapMode = WrapMode.Clamp,
                                        };
                                        pgBrush.SetSigmaBellShape(1, 1);
                                        grf.FillPath(pgBrush, gpEllipse);
                                        pgBrush.Dispose();
                                        gpEllipse.Dispose();

                                        if (hatch >= 0)
                                        {
                                            Brush hatchBru = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                            grf.FillEllipse(hatchBru, rect);
                                            hatchBru.Dispose();
                                        }
                                    }
                                }
                            }

                            // Closed polylines use their corner points for both the fill polygon
                            // and the plain outline, then divide into N segments for stamping.
                            if (curveList[j].Value.Degree <= 1)
                            {
                                curveList[j].Value.TryGetPolyline(out Polyline polyline);
                                NurbsCurve nurbs = polyline.ToNurbsCurve();
                                Point3d[] controlPoints = new DM_Curve().ControlPoints(nurbs).ToArray();
                                PointF[] controlPointF = new DM_Point().Point3dArrayToMirrorPointFArray(controlPoints);
                                // AddPolygon closes the shape itself, so the fill path is closed
                                // even though the points come from the polyline.
                                gp.AddPolygon(controlPointF);

                                if (mixer == 0 && deltaColor == 0 && deltaWidth == 0 && width != 0) grf.DrawPolygon(pen, controlPointF);

                                if (width != 0)
                                {
                                    // Ends are included here, so the closing point is stamped
                                    // twice, once as the start and once as the end.
                                    nurbs.DivideByCount(N, true, out controlPoints);
                                    controlPointF = new DM_Point().Point3dArrayToMirrorPointFArray(controlPoints);

                                    for (int k = 0; k < controlPointF.Length; k++)
                                    {
                                        if (deltaColor > 0) color = startColor + (int)((255 * deltaColor - startColor) / controlPointF.Length * k);
                                        if (deltaColor < 0) color = 255 - startColor - (int)((255 * -deltaColor - startColor) / controlPointF.Length * k);
                                        color = Math.Max(0, Math.Min(255, color));
                                        length = (float)(width * 0.5);
                                        if (deltaWidth > 0) length = (float)((width - width * deltaWidth / controlPointF.Length * k) * 0.5);
                                        if (deltaWidth < 0) length = (float)((width - width * -deltaWidth / controlPointF.Length * (controlPointF.Length - 1 - k)) * 0.5);
                                        rect = new RectangleF(controlPointF[k].X - length, controlPointF[k].Y - length, 2 * length, 2 * length);

                                        if (mixer == 0 && hatch < 0)
                                        {
                                            SolidBrush solidBru = new SolidBrush(Color.FromArgb(color, color, color));
                                            grf.FillEllipse(solidBru, rect);
                                            solidBru.Dispose();
                                        }
                                        if (mixer == 0 && hatch >= 0)
                                        {
                                            Brush hatchBru = new HatchBrush((HatchStyle)hatch, Color.White, Color.Black);
                                            grf.FillEllipse(hatchBru, rect);
                                            hatchBru.Dispose();
                                        }
                                        if (mixer == 1)
                                        {
                                            GraphicsPath gpEllipse = new GraphicsPath();
                                            gpEllipse.AddEllipse(rect);
                                            PathGradientBrush pgBrush = new PathGradientBrush(gpEllipse)
                                            {
                                                CenterPoint = new PointF(controlPointF[k].X, controlPointF[k].Y),
                                                CenterColor = Color.FromArgb(color, color, color),
                                                SurroundColors = new Color[] { Color.Transparent },
                                                WrapMode = WrapMode.Clamp,
                                            };
                                            pgBrush.SetSigmaBellShape(1, 1);
                                            grf.FillPath(pgBrush, gpEllipse);
                                            pgBrush.Dispose();
                                            gpEllipse.Dispose();

                                            if (hatch >= 0)
                                            {
                                                Brush hatchBru = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                                grf.FillEllipse(hatchBru, rect);
                                                hatchBru.Dispose();
                                            }
                                        }
                                    }
                                }
                            }

                            // Fill and fill mode are read once per branch, from the first item of
                            // branch i, not per curve; without data for this branch both stay off.
                            bool fs = false;
                            bool us = false;
                            if (Fs.NonNulls.Count() > 0 && Fs.Branches.Count > i) fs = Fs.Branches[i][0].Value;
                            if (Us.NonNulls.Count() > 0 && Us.Branches.Count > i) us = Us.Branches[i][0].Value;

                            // Alternate leaves overlapping or self-intersecting regions unfilled
                            // in alternation, while Winding fills every enclosed region.
                            if (!us) gp.FillMode = FillMode.Alternate;
                            if (us) gp.FillMode = FillMode.Winding;

                            // The fill is drawn after the outline and stamps, so it paints over
                            // whatever they left inside the path. It uses startColor, not the
                            // faded grey level.
                            if (fs)
                            {
                                if (mixer == 0)
                                {
                                    brush = new SolidBrush(Color.FromArgb(startColor, startColor, startColor));
                                    grf.FillPath(brush, gp);
                                }
                                if (mixer == 1 && gp != null)
                                {
                                    // Soft-tip fill: a radial gradient centred on the path's
                                    // bounding-box centre, fading from the start grey level to
                                    // transparent at the outline.
                                    PathGradientBrush pgBrush = new PathGradientBrush(gp);
                                    RectangleF bound = gp.GetBounds();
                                    pgBrush.CenterPoint = new PointF(bound.X + bound.Width * 0.5f, bound.Y + bound.Height * 0.5f);
                                    pgBrush.CenterColor = Color.FromArgb(startColor, startColor, startColor);
                                    pgBrush.SurroundColors = new Color[] { Color.Transparent };
                                    pgBrush.SetSigmaBellShape(1, 1);
                                    pgBrush.WrapMode = WrapMode.Clamp;
                                    grf.FillPath(pgBrush, gp);
                                    pgBrush.Dispose();
                                }

                                // The hatch overlay on fills has a transparent background, so it
                                // combines with either fill style beneath it.
                                if (hatch >= 0)
                                {
                                    Brush hatchBru = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                    grf.FillPath(hatchBru, gp);
                                    hatchBru.Dispose();
                                }
                            }
                            gp.Dispose();
                        }
                    }

                    // Only the last pen and brush made in this branch are disposed here, together
                    // with the branch's Graphics object.
                    pen?.Dispose();
                    brush?.Dispose();
                    grf.Dispose();
                }

                // The output is switched to the drawn copy only when drawing took place.
                layerBitMap = newBitMap;
            }

            DA.SetData(0, layerBitMap);
        }
        #pragma warning restore format

        /// <summary>
        /// No icon is supplied, so Grasshopper shows its default icon for this component.
        /// </summary>
        protected override Bitmap Icon => null;

        /// <summary>
        /// The GUID identifies this component type in saved documents; changing it would stop
        /// existing documents from finding this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("D0600557-5807-4796-A139-F87B71212591");
    }
}
