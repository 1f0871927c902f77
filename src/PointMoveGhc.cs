/*
 * Builds a Grasshopper component that reads a point list, a step count, a step length and three
 * per-step offsets, then hands them to DM_Point.Point3dWave and outputs whatever list the points
 * variable refers to afterwards. It also adds a context-menu item. For the step-count and
 * step-length inputs, if an input has no wire, the item creates a number slider seeded from that
 * input's stored default, places it to the left of the input, wires it in and re-solves. The menu
 * code addresses inputs by index, so the registration order in RegisterInputParams must stay as it
 * is.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public class PointMoveGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PointMoveGhc class.
        /// </summary>
        public PointMoveGhc()
          : base("点移动", "PtMove",
              "Move points like waving curtain",
              "RENRITIA", "点")
        {
        }
        #region 主要
        /// <summary>
        /// Secondary exposure puts the component in the second group of its panel on the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item1 = new ToolStripMenuItem();
            item1.Text = "自动展开电池";
            // This runs on each click. The SourceCount checks skip inputs that are already wired,
            // so clicking again does not stack more sliders onto the same input.
            item1.Click += (object o, EventArgs e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc is not null)
                {
                    //设置电池起点
                    if (Params.Input[1].SourceCount == 0)
                    {
                        // Input 1 is the integer step count. Its slider takes whole numbers from 1
                        // to 10 and starts at the persistent default, which is 10 from
                        // registration.
                        var source = Params.Input[1];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        //创建实例
                        slider.CreateAttributes();
                        //命名电池
                        slider.Name = source.Name;
                        // Name and nickname copy the input's name, so the slider is labelled like
                        // the parameter it feeds.
                        slider.NickName = source.Name;
                        //初始化电池属性
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 0;
                        //改变电池数值
                        var sliderValue = source as GH_PersistentParam<GH_Integer>;
                        //设置Value
                        slider.SetSliderValue((decimal)sliderValue.PersistentData.Branches[0][0].Value);

                        // Position it
                        //改变电池位置
                        slider.Attributes.Pivot = new PointF(source.Attributes.Pivot.X - 201, source.Attributes.Pivot.Y - 10);
                        //加入摆放列表
                        doc.AddObject(slider, false, int.MaxValue);
                        //电池绑定
                        source.AddSource(slider);
                    }
                    // Input 2 is the step length. Its slider runs from 0 to 1 with two decimals
                    // and starts at the stored default of 0.1.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var source = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        //创建实例
                        slider.CreateAttributes();
                        //命名电池
                        slider.Name = source.Name;
                        // Both sliders use the same pivot offset: 201 units left of the input and
                        // 10 units up, since canvas Y grows downward.
                        slider.NickName = source.Name;
                        //初始化电池属性
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        //改变电池数值
                        var sliderValue = source as GH_PersistentParam<GH_Number>;
                        //设置Value
                        slider.SetSliderValue((decimal)sliderValue.PersistentData.Branches[0][0].Value);

                        // Position it
                        //改变电池位置
                        slider.Attributes.Pivot = new PointF(source.Attributes.Pivot.X - 201, source.Attributes.Pivot.Y - 10);
                        //加入摆放列表
                        doc.AddObject(slider, false, int.MaxValue);
                        //电池绑定
                        source.AddSource(slider);
                    }

                    //重建数据
                    ExpireSolution(true);
                }
            };
            // The item is appended after the base menu entries that Grasshopper has already added.
            menu.Items.Add(item1);
        }

        /// <summary>
        /// Indices 0 to 5 here are the ones SolveInstance reads, and indices 1 and 2 are the ones
        /// the menu handler expects.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("点集", "P", "Points", GH_ParamAccess.list);
            pManager.AddIntegerParameter("步数", "N", "Total steps of computing", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("步长", "L", "Length of each step", GH_ParamAccess.item, 0.1);
            // X, Y and Z have no default, so they must be supplied before the component produces
            // output.
            pManager.AddNumberParameter("位移X", "X", "Value X for each step", GH_ParamAccess.item);
            pManager.AddNumberParameter("位移Y", "Y", "Value Y for each step", GH_ParamAccess.item);
            pManager.AddNumberParameter("位移Z", "Z", "Value Z for each step", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("点集", "P", "Points", GH_ParamAccess.list);
        }
        #endregion
        
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> points = new List<Point3d>();
            int step = 0;
            // NaN only fills the variable until GetData overwrites it; a failed read returns
            // before the value is used.
            double length = double.NaN;
            double moveX = double.NaN;
            double moveY = double.NaN;
            double moveZ = double.NaN;

            // Any failed read returns early, so the output stays empty for this solution.
            if (!DA.GetDataList(0, points)) { return; }
            if (!DA.GetData(1, ref step)) { return; }
            // A negative count is clamped, so -3 becomes 0.
            step = Math.Max(0, step);
            if (!DA.GetData(2, ref length)) { return; }
            // A negative length is clamped in the same way, so -0.5 becomes 0.0.
            length = Math.Max(0.0, length);
            if (!DA.GetData(3, ref moveX)) { return; }
            if (!DA.GetData(4, ref moveY)) { return; }
            if (!DA.GetData(5, ref moveZ)) { return; }

            // The list is passed by ref, so the call may modify it or replace it. The output is
            // whatever points refers to after the call returns.
            new DM_Point().Point3dWave(ref points,step,length,moveX,moveY,moveZ);

            DA.SetDataList(0, points);
        }
        #region 次要
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("2eda2577-0bcf-477d-8fec-26b08567b253");
        #endregion

    }
}
