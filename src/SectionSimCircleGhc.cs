/*
 * Builds a DM_Section from a control-point count and a curve degree through
 * DM_Section.CreateSimCircle. It outputs the section object along with its U and V curve lists. A
 * context-menu item adds integer sliders for either input that has no wire, seeds each slider from
 * the input's stored default, wires it in and re-solves. Inputs are addressed by index in both the
 * menu handler and SolveInstance, so their order must match RegisterInputParams.
 */
using System;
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
    public class SectionSimCircleGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SectionSimCircleGhc class.
        /// </summary>
        public SectionSimCircleGhc()
          : base("截面拟圆", "SC",
              "Create a sim circle section.",
              "RENRITIA", "截面")
        {
        }
        #region 主要

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar; it can still be placed by searching
        /// for it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item1 = new ToolStripMenuItem();
            item1.Text = "自动展开电池";
            // On each click, only unwired inputs get a slider, so clicking repeatedly does not add
            // duplicates.
            item1.Click += (object o, EventArgs e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc is not null)
                {
                    //设置电池起点
                    if (Params.Input[0].SourceCount == 0)
                    {
                        // Input 0 is the control-point count. Its slider takes whole numbers from
                        // 0 to 50 and starts at the default of 36.
                        var source = Params.Input[0];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        //创建实例
                        slider.CreateAttributes();
                        //命名电池
                        slider.Name = source.Name;
                        // Copying the input's name makes the slider's label match the parameter it
                        // drives.
                        slider.NickName = source.Name;
                        //初始化电池属性
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 50;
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
                    // Input 1 is the degree. Its slider runs from 0 to 11 in whole numbers, so the
                    // registered default of 11 starts at the top of the range.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var source = Params.Input[1];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        //创建实例
                        slider.CreateAttributes();
                        //命名电池
                        slider.Name = source.Name;
                        slider.NickName = source.Name;
                        //初始化电池属性
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 11;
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
                    //重建数据
                    ExpireSolution(true);
                }
            };
            // The entry is added after the standard component menu items.
            menu.Items.Add(item1);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The default of 36 is what the menu handler reads to initialise the first slider.
            pManager.AddIntegerParameter("细分", "S", "Number of control points", GH_ParamAccess.item, 36);
            pManager.AddIntegerParameter("阶数", "D", "Curve degree", GH_ParamAccess.item, 11);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Generic access lets the DM_Section object itself flow to downstream components that
            // accept it.
            pManager.AddGenericParameter("DM截面", "DM_S", "DM_Section", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线u", "Cu", "U Curves of DM_Section", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线v", "Cv", "V Curves of DM_Section", GH_ParamAccess.list);
        }
        #endregion
        
        /// <summary>
        /// Both integers are forwarded to CreateSimCircle without clamping; that method's return
        /// value decides whether anything is output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int numSegments = 0;
            int degre = 0;
            if (!DA.GetData(0, ref numSegments)) { return; }
            if (!DA.GetData(1, ref degre)) { return; }

            bool flag;
            DM_Section section;
            // A throwaway DM_Section instance is used only to make the call. The built section
            // comes back through the out parameter.
            flag = new DM_Section().CreateSimCircle(numSegments, degre, out section);

            // On a false result nothing is set, so all three outputs stay empty for this solution.
            if (!flag) { return; }
            DA.SetData(0, section);
            // The U and V lists are read from the returned section, so they are only set after the
            // flag check passes.
            DA.SetDataList(1, section.UCurves);
            DA.SetDataList(2, section.VCurves);
        }
        #region 次要
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("05b84250-87bd-48cf-94f1-31ffd2c29ec6");
        #endregion

    }
}
