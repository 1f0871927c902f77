/*
 * Draws a height-map bitmap from a tree of curves, running only when the run input is true.
 * SolveInstance reads canvas size, the curve tree, and lists of colours, offset radii and
 * iteration counts, then passes them to DM_Bitmap.HeightMapDrawing and returns the result wrapped
 * in a DM_Bitmap. The menu action creates widgets for unconnected inputs: sliders for size,
 * colour, radius and iterations, an empty curve parameter, and a run toggle. It then re-solves the
 * component. The widgets are found by input index, so they depend on the order set in
 * RegisterInputParams.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System.Windows.Forms;
using Grasshopper.GUI.Base;

namespace RENRITIA.DMComponent
{
    public class BmpDrawHeightMapGhc : GH_Component
    {
        public BmpDrawHeightMapGhc()
          : base("位图绘制高度图", "BmpDrawHgtMap",
              "Create a height map",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Works like the menu in the create component, except the integer sliders get hard-coded
        /// start values, because these integer inputs have no registered default to copy.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem openExRMenu = new ToolStripMenuItem();
            openExRMenu.Text = "自动展开电池";
            openExRMenu.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();

                if (doc != null)
                {
                    // Each block runs only for an input with no source, so existing wires are kept
                    // and repeated clicks do not stack widgets.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[0];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = par.Name;
                        slider.NickName = par.Name;
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 1000;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> dataDefault = par as GH_PersistentParam<GH_Integer>;
                        // Width and height sliders both start at 500 within 1–1000.
                        slider.SetSliderValue(500);
                        slider.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        par.AddSource(slider);
                    }

                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[1];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = par.Name;
                        slider.NickName = par.Name;
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 1000;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> dataDefault = par as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(500);
                        slider.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        par.AddSource(slider);
                    }

                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[2];
                        // The curve parameter is created empty; curves must be set in it before
                        // input 2 carries data.
                        Param_Curve curve = new Param_Curve();
                        curve.NickName = par.Name;
                        curve.Name = par.Name;
                        curve.CreateAttributes();
                        // Placed 65 units left of the input at the same height.
                        curve.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 65, par.Attributes.Pivot.Y - 0);
                        doc.AddObject(curve, false);
                        par.AddSource(curve);
                    }

                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[3];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = par.Name;
                        slider.NickName = par.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 255;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> dataDefault = par as GH_PersistentParam<GH_Integer>;
                        // The colour slider starts at 255 on 0–255 and has one snap entry of 127.
                        slider.SetSliderValue(255);
                        List<SliderSnapRange> snapRangeList = new List<SliderSnapRange>();
                        snapRangeList.Add(new SliderSnapRange(127));
                        slider.Slider.SetSnapRanges(snapRangeList);
                        slider.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        par.AddSource(slider);
                    }

                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[4];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = par.Name;
                        slider.NickName = par.Name;
                        slider.Slider.Minimum = 0;
                        // The radius slider covers 0–100 and starts at 10.
                        slider.Slider.Maximum = 100;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> dataDefault = par as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(10);
                        slider.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        par.AddSource(slider);
                    }

                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[5];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = par.Name;
                        slider.NickName = par.Name;
                        slider.Slider.Minimum = 0;
                        // The iteration slider covers 0–10 and starts at 1.
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> dataDefault = par as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(1);
                        slider.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 200, par.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        par.AddSource(slider);
                    }

                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param par = Params.Input[6];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = par.Name;
                        toggle.NickName = par.Name;
                        // The toggle copies the run input's registered default, false, so nothing
                        // is drawn until the user switches it on.
                        GH_PersistentParam<GH_Boolean> dataDefault = par as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = dataDefault.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new System.Drawing.PointF(par.Attributes.Pivot.X - 130, par.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false);
                        par.AddSource(toggle);
                    }

                    // Re-solves at once so the new sources are read.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(openExRMenu);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Width and height have no default value, so SolveInstance cannot pass the first check
            // until they are wired or set.
            pManager.AddIntegerParameter("宽度", "W", "Width of canvas", GH_ParamAccess.item);
            pManager.AddIntegerParameter("高度", "H", "Height of canvas", GH_ParamAccess.item);
            // Tree access keeps the branch structure intact for HeightMapDrawing; the description
            // says curves in one branch are unioned.
            pManager.AddCurveParameter("曲线", "C", "Curve tree. Curves that in one tree branch union together.", GH_ParamAccess.tree);
            // Colour, radius and iteration inputs are each read as a whole list, and the three
            // lists are passed on as they are.
            pManager.AddIntegerParameter("颜色", "Col", "Filling colour of curve", GH_ParamAccess.list);
            pManager.AddIntegerParameter("半径", "R", "Radius list of bevel offset", GH_ParamAccess.list);
            pManager.AddIntegerParameter("迭代", "I", "Iteration list", GH_ParamAccess.list);
            // Run defaults to false, so a newly placed component stays idle.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int width = 1;
            int height = 1;
            GH_Structure<GH_Curve> curveTree = new GH_Structure<GH_Curve>();
            List<int> colors = new List<int>();
            List<int> radii = new List<int>();
            List<int> iterations = new List<int>();
            bool run = false;

            if (!DA.GetData(0, ref width)) { return; }
            if (!DA.GetData(1, ref height)) { return; }
            // GetDataTree hands back the input's own structure through the out argument, replacing
            // the empty one created above.
            if (!DA.GetDataTree(2, out curveTree)) { return; }
            if (!DA.GetDataList(3, colors)) { return; }
            if (!DA.GetDataList(4, radii)) { return; }
            if (!DA.GetDataList(5, iterations)) { return; }
            if (!DA.GetData(6, ref run)) { return; }
            // When run is false the method returns before setting the output.
            if (!run) { return; }

            // A throwaway DM_Bitmap instance is used only to call HeightMapDrawing; the resulting
            // Bitmap is wrapped in a new DM_Bitmap for output.
            Bitmap bmp = new DM_Bitmap().HeightMapDrawing(width, height, curveTree, colors, radii, iterations);

            DA.SetData(0, new DM_Bitmap(bmp));
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.BmpDrawHeightMapIcon;

        /// <summary>
        /// Saved definitions find this component by this Guid, so it must not change.
        /// </summary>
        public override Guid ComponentGuid => 
            new Guid("105FD112-14E6-4264-9BCB-C4E7343C1BFE");
    }
}
