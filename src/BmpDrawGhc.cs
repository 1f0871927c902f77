/*
 * Grasshopper component that takes fifteen inputs (a bitmap, tracing geometry, brush curves and
 * pen settings) and on each solve hands the input trees to DM_Bitmap.CrvToBitmap. It outputs the
 * drawn image, or the unchanged bitmap when drawing is skipped. A context-menu item wires default
 * sources into the canvas: for every input with no source it adds a BmpCreateGhc, a geometry or
 * curve parameter, a number slider or a boolean toggle beside that input. It then calls SetGhc to
 * place a BmpPlaneGhc fed by the output, kept in bdpExist so repeated clicks reuse one instance.
 * Inputs are addressed by index in both the menu handler and SolveInstance, so those indices must
 * match the order in RegisterInputParams.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

namespace RENRITIA.DMComponent
{
    public class BmpDrawGhc : GH_Component
    {
        /// <summary>
        /// Holds the BmpPlaneGhc that SetGhc placed. Only index 0 is ever read, and SetGhc adds to
        /// it only when it is empty, so it never holds more than one entry. Each new instance of
        /// this component starts with an empty list and will create its own.
        /// </summary>
        List<BmpPlaneGhc> bdpExist = new List<BmpPlaneGhc>();

        /// <summary>
        /// Arguments are name, nickname, description, category and subcategory, which put the
        /// component under the RENRITIA tab in the 位图 group.
        /// </summary>
        public BmpDrawGhc() : base("位图绘制", "BmpDraw", "Draw Rhino curve on bitmap", "RENRITIA", "位图") { }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Places a BmpPlaneGhc 100 units right of and 23 units below this component's output grip,
        /// and wires output 0 into its first input. With an empty cache a new object is built and
        /// cached. If the cached object was deleted from the document, that same object is re-added
        /// and re-wired. If it is still on the canvas, the method does nothing.
        /// </summary>
        void SetGhc()
        {
            // The pivot of output 0 is the anchor for placement in both branches below.
            IGH_Param pre = Params.Output[0];

            if (bdpExist.Count > 0)
            {
                // The cached instance is added back only when the document no longer holds an
                // object with its InstanceGuid; if it is still present nothing is done.
                var ghc = OnPingDocument().FindObject<BmpPlaneGhc>(bdpExist[0].InstanceGuid, false);
                if (ghc == null)
                {
                    // The cached object is repositioned before being re-added, because this
                    // component may have been moved since it was first placed.
                    bdpExist[0].Attributes.Pivot = new PointF(pre.Attributes.Pivot.X + 100, pre.Attributes.Pivot.Y + 23);
                    // ExpireSolution(true) asks Grasshopper to recompute. It is called both before
                    // the object is added and again at the end, once the new wire exists.
                    ExpireSolution(true);
                    // The false argument skips an immediate document update, and int.MaxValue is
                    // passed as the insertion index. The recompute comes from the ExpireSolution
                    // calls around it.
                    OnPingDocument().AddObject(bdpExist[0], false, int.MaxValue);
                    // Connecting input 0 of the placed object to output 0 makes the bitmap
                    // produced here its data source.
                    bdpExist[0].Params.Input[0].AddSource(Params.Output[0]);

                    // When the canvas shows full names, every nickname on the placed object and
                    // its parameters is overwritten with the full name so it matches the display
                    // setting.
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        bdpExist[0].NickName = bdpExist[0].Name;
                        foreach (IGH_Param ighip in bdpExist[0].Params.Input)
                        {
                            ighip.NickName = ighip.Name;
                        }
                        foreach (IGH_Param ighip in bdpExist[0].Params.Output)
                        {
                            ighip.NickName = ighip.Name;
                        }
                    }

                    ExpireSolution(true);
                }
            }
            // This is checked after the first block rather than as an else. Since the first block
            // never removes the cached entry, this branch runs only when nothing has been cached
            // yet.
            if (bdpExist.Count == 0)
            {
                BmpPlaneGhc ps = new BmpPlaneGhc();
                ps.CreateAttributes();
                ps.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X + 100, pre.Attributes.Pivot.Y + 23);
                ExpireSolution(true);
                OnPingDocument().AddObject(ps, false, int.MaxValue);
                ps.Params.Input[0].AddSource(Params.Output[0]);

                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    ps.NickName = ps.Name;
                    foreach (IGH_Param ighip in ps.Params.Input)
                    {
                        ighip.NickName = ighip.Name;
                    }
                    foreach (IGH_Param ighip in ps.Params.Output)
                    {
                        ighip.NickName = ighip.Name;
                    }
                }

                ExpireSolution(true);
                // Caching after insertion means the next call looks this instance up by
                // InstanceGuid instead of creating a second one.
                bdpExist.Add(ps);
            }

        }

        /// <summary>
        /// The handler works only while the component is in a document and leaves already connected
        /// inputs alone. A second click therefore adds nothing for inputs wired by the first, and
        /// the plane component is governed by SetGhc's own cache.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem mis = new ToolStripMenuItem();
            mis.Text = "自动展开电池";
            mis.Click += (object o, EventArgs e) =>
            {
                var ghd = OnPingDocument();
                if (ghd != null)
                {
                    // Input 0 gets a BmpCreateGhc 250 units to the left, and its first output
                    // becomes the bitmap source.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        var pre = Params.Input[0];
                        var cre = new BmpCreateGhc();
                        cre.CreateAttributes();
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 250, pre.Attributes.Pivot.Y - 0);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre.Params.Output[0]);

                        if (Grasshopper.CentralSettings.CanvasFullNames)
                        {
                            cre.NickName = cre.Name;
                            foreach (IGH_Param ighip in cre.Params.Input)
                            {
                                ighip.NickName = ighip.Name;
                            }
                            foreach (IGH_Param ighip in cre.Params.Output)
                            {
                                ighip.NickName = ighip.Name;
                            }
                        }
                    }

                    // Inputs 1 and 2 get plain geometry and curve parameters, named after the
                    // input they feed, placed 75 units to the left.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var pre = Params.Input[1];
                        var cre = new Param_Geometry();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.CreateAttributes();
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 75, pre.Attributes.Pivot.Y - 0);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var pre = Params.Input[2];
                        var cre = new Param_Curve();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.CreateAttributes();
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 75, pre.Attributes.Pivot.Y - 0);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    // Sliders for inputs 3 to 11 share one pattern: the name is copied from the
                    // input, range and decimals are set, then a default value and sometimes a snap
                    // range, placed 200 units left and 10 up. Here the division count runs 1 to
                    // 1000 as integers, with default 200 and a snap at 200.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var pre = Params.Input[3];
                        var cre = new GH_NumberSlider();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Slider.Minimum = 1;
                        cre.Slider.Maximum = 1000;
                        cre.Slider.DecimalPlaces = 0;
                        cre.SetSliderValue(200);
                        var sr = new List<SliderSnapRange>();
                        sr.Add(new SliderSnapRange(200));
                        cre.Slider.SetSnapRanges(sr);
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 200, pre.Attributes.Pivot.Y - 10);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    // The colour slider is an integer 0 to 255, matching the range in the input
                    // description, starting at 0 with a snap at 127.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var pre = Params.Input[4];
                        var cre = new GH_NumberSlider();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Slider.Minimum = 0;
                        cre.Slider.Maximum = 255;
                        cre.Slider.DecimalPlaces = 0;
                        cre.SetSliderValue(0);
                        var sr = new List<SliderSnapRange>();
                        sr.Add(new SliderSnapRange(127));
                        cre.Slider.SetSnapRanges(sr);
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 200, pre.Attributes.Pivot.Y - 10);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    // The fade slider covers the described [-1, 1] range with two decimals,
                    // default 0 and a snap at 0.
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var pre = Params.Input[5];
                        var cre = new GH_NumberSlider();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Slider.Minimum = -1;
                        cre.Slider.Maximum = 1;
                        cre.Slider.DecimalPlaces = 2;
                        cre.SetSliderValue(0);
                        var sr = new List<SliderSnapRange>();
                        sr.Add(new SliderSnapRange(0));
                        cre.Slider.SetSnapRanges(sr);
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 200, pre.Attributes.Pivot.Y - 10);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    // The width slider runs 0 to 50 with two decimals and default 2, and has no
                    // snap range.
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var pre = Params.Input[6];
                        var cre = new GH_NumberSlider();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Slider.Minimum = 0;
                        cre.Slider.Maximum = 50;
                        cre.Slider.DecimalPlaces = 2;
                        cre.SetSliderValue(2);
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 200, pre.Attributes.Pivot.Y - 10);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    // Shrink uses the same -1 to 1 setup as the fade slider, including the snap at
                    // 0.
                    if (Params.Input[7].SourceCount == 0)
                    {
                        var pre = Params.Input[7];
                        var cre = new GH_NumberSlider();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Slider.Minimum = -1;
                        cre.Slider.Maximum = 1;
                        cre.Slider.DecimalPlaces = 2;
                        cre.SetSliderValue(0);
                        var sr = new List<SliderSnapRange>();
                        sr.Add(new SliderSnapRange(0));
                        cre.Slider.SetSnapRanges(sr);
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 200, pre.Attributes.Pivot.Y - 10);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    // The touch slider runs 0 to 1 with default 0, which the input description
                    // gives as the hard end.
                    if (Params.Input[8].SourceCount == 0)
                    {
                        var pre = Params.Input[8];
                        var cre = new GH_NumberSlider();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Slider.Minimum = 0;
                        cre.Slider.Maximum = 1;
                        cre.Slider.DecimalPlaces = 2;
                        cre.SetSliderValue(0);
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 200, pre.Attributes.Pivot.Y - 10);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    // The hatch slider is an integer from -1 to 52, starting at -1, with no snap
                    // range.
                    if (Params.Input[9].SourceCount == 0)
                    {
                        var pre = Params.Input[9];
                        var cre = new GH_NumberSlider();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Slider.Minimum = -1;
                        cre.Slider.Maximum = 52;
                        cre.Slider.DecimalPlaces = 0;
                        cre.SetSliderValue(-1);
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 200, pre.Attributes.Pivot.Y - 10);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    // The cap sliders for inputs 10 and 11 run 0 to 7, matching the eight shapes
                    // listed in the cap descriptions. Default 2 is Round in that list.
                    if (Params.Input[10].SourceCount == 0)
                    {
                        var pre = Params.Input[10];
                        var cre = new GH_NumberSlider();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Slider.Minimum = 0;
                        cre.Slider.Maximum = 7;
                        cre.Slider.DecimalPlaces = 0;
                        cre.SetSliderValue(2);
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 200, pre.Attributes.Pivot.Y - 10);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    if (Params.Input[11].SourceCount == 0)
                    {
                        var pre = Params.Input[11];
                        var cre = new GH_NumberSlider();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Slider.Minimum = 0;
                        cre.Slider.Maximum = 7;
                        cre.Slider.DecimalPlaces = 0;
                        cre.SetSliderValue(2);
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 200, pre.Attributes.Pivot.Y - 10);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    // The fill and fill-mode toggles start false and sit 140 units left and 11 up.
                    if (Params.Input[12].SourceCount == 0)
                    {
                        var pre = Params.Input[12];
                        var cre = new GH_BooleanToggle();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Value = false;
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 140, pre.Attributes.Pivot.Y - 11);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    if (Params.Input[13].SourceCount == 0)
                    {
                        var pre = Params.Input[13];
                        var cre = new GH_BooleanToggle();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        cre.Value = false;
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 140, pre.Attributes.Pivot.Y - 11);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }
                    // The run toggle takes its value from the first item of the input's own
                    // persistent data, which holds the default true given at registration. Adding
                    // the toggle therefore keeps the run state the input already had.
                    if (Params.Input[14].SourceCount == 0)
                    {
                        var pre = Params.Input[14];
                        var cre = new GH_BooleanToggle();
                        cre.CreateAttributes();
                        cre.Name = pre.Name;
                        cre.NickName = pre.Name;
                        var isc = pre as GH_PersistentParam<GH_Boolean>;
                        cre.Value = isc.PersistentData.Branches[0][0].Value;
                        cre.Attributes.Pivot = new PointF(pre.Attributes.Pivot.X - 140, pre.Attributes.Pivot.Y - 11);
                        ghd.AddObject(cre, false, int.MaxValue);
                        pre.AddSource(cre);
                    }

                    // SetGhc runs after the inputs are wired, so the output-side object is placed
                    // and connected in the same click. The final expire then recomputes with the
                    // new sources.
                    SetGhc();
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(mis);
        }

        /// <summary>
        /// Registration order fixes the indices used by SolveInstance and the menu handler, so
        /// inserting or reordering an input shifts all of them. Every input except 0 and 14 uses
        /// tree access, and those trees are passed whole to CrvToBitmap, so no branch matching
        /// happens in this class.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddGeometryParameter("笔迹", "T", "轨迹必须是曲线或点。Tracing curves or points", GH_ParamAccess.tree);
            pManager.AddCurveParameter("笔刷", "B", "[非必要输入项] 笔刷图案必须是封闭曲线或折线。Brush pattern, MUST be closed curve.", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("段数", "N", "Number of division", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("颜色", "C", "Pen colour at start [0, 255]", GH_ParamAccess.tree);
            pManager.AddNumberParameter("变浅", "F", "Pen colour fading [-1, 1]", GH_ParamAccess.tree);
            pManager.AddNumberParameter("线宽", "W", "Pen width", GH_ParamAccess.tree);
            pManager.AddNumberParameter("变细", "S", "Pen shrink [-1, 1]", GH_ParamAccess.tree);
            pManager.AddNumberParameter("笔触", "T", "Brush touch: 0 - Hard, 1 - Soft", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("斜线", "H", "Hatch", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("端首", "C0", "Shape of start cap: 0 - Flat, 1 - Square, 2 - Round, 3 - Triangle, 4 - Square Anchor, 5 - Round Anchor, 6 - Diamond Anchor, 7 - Arrow Anchor", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("端末", "C1", "Shape of start cap: 0 - Flat, 1 - Square, 2 - Round, 3 - Triangle, 4 - Square Anchor, 5 - Round Anchor, 6 - Diamond Anchor, 7 - Arrow Anchor", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("填充", "F", "True = Fill closed curve", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("并集", "U", "Fill mode: False = Alternate, True = Winding", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Only tracing and brush are optional. Any other input without data makes
            // SolveInstance return early, though input 14 falls back to its default of true.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads every input and returns with no output for this iteration when the bitmap, any
        /// settings tree or the run flag is missing. Drawing happens only when run is true and the
        /// tracing tree holds at least one non-null item. Otherwise the incoming DM_Bitmap is
        /// passed through, so run = false or empty tracing outputs the same object that came in.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmp = null;
            GH_Structure<IGH_GeometricGoo> tra = new GH_Structure<IGH_GeometricGoo>();
            GH_Structure<GH_Curve> brs = new GH_Structure<GH_Curve>();
            GH_Structure<GH_Integer> num = new GH_Structure<GH_Integer>();
            GH_Structure<GH_Integer> col = new GH_Structure<GH_Integer>();
            GH_Structure<GH_Number> fdc = new GH_Structure<GH_Number>();
            GH_Structure<GH_Number> wth = new GH_Structure<GH_Number>();
            GH_Structure<GH_Number> shr = new GH_Structure<GH_Number>();
            GH_Structure<GH_Number> bru = new GH_Structure<GH_Number>();
            GH_Structure<GH_Integer> htc = new GH_Structure<GH_Integer>();
            GH_Structure<GH_Integer> st0 = new GH_Structure<GH_Integer>();
            GH_Structure<GH_Integer> st1 = new GH_Structure<GH_Integer>();
            GH_Structure<GH_Boolean> fil = new GH_Structure<GH_Boolean>();
            GH_Structure<GH_Boolean> bus = new GH_Structure<GH_Boolean>();
            bool run = false;

            if (!DA.GetData(0, ref bmp)) return;
            // The two optional reads are not checked, so missing tracing or brush data does not
            // stop the solve.
            DA.GetDataTree(1, out tra);
            DA.GetDataTree(2, out brs);
            if (!DA.GetDataTree(3, out num)) return;
            if (!DA.GetDataTree(4, out col)) return;
            if (!DA.GetDataTree(5, out fdc)) return;
            if (!DA.GetDataTree(6, out wth)) return;
            if (!DA.GetDataTree(7, out shr)) return;
            if (!DA.GetDataTree(8, out bru)) return;
            if (!DA.GetDataTree(9, out htc)) return;
            if (!DA.GetDataTree(10, out st0)) return;
            if (!DA.GetDataTree(11, out st1)) return;
            if (!DA.GetDataTree(12, out fil)) return;
            if (!DA.GetDataTree(13, out bus)) return;
            if (!DA.GetData(14, ref run)) return;

            // NonNulls counts only the non-null items across all branches. A tree made entirely of
            // nulls therefore skips drawing just like an empty one.
            if (run && tra.NonNulls.Count() > 0)
            {
                // The image inside the incoming wrapper is passed to CrvToBitmap, which is called
                // on a fresh DM_Bitmap. The returned image is wrapped in another new DM_Bitmap for
                // output.
                var bmp2 = bmp.Bmp;
                var ima2 = new DM_Bitmap().CrvToBitmap(bmp2, tra, brs, num, col, fdc, wth, shr, bru, htc, st0, st1, fil, bus);
                bmp = new DM_Bitmap(ima2);
            }
            // Either the newly drawn wrapper or the original input reaches the output. Both paths
            // end here unless an earlier read returned.
            DA.SetData(0, bmp);
        }

        /// <summary>
        /// The icon comes from the assembly's resources under the name BmpDrawIcon.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.BmpDrawIcon;
        /// <summary>
        /// Grasshopper identifies saved instances of this component by this GUID, so it must stay
        /// fixed for existing files to load it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("64EC47E8-C5C5-4602-9B33-4F5F61A66168");
    }
}
