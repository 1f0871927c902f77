/*
 * Builds a DM_Section from a base plane, a curve, a subdivision count and a degree. It outputs the
 * section together with its U and V curve lists. SolveInstance requires all four inputs and passes
 * them to CreateCurveSection, and it writes outputs only when that call reports success. A
 * context-menu item connects number sliders to S and D when they have no sources, seeds each
 * slider with the parameter's stored value, and then re-solves the component.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Grasshopper.GUI;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.UI;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;


namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Hidden exposure keeps the component off the toolbar panel; it can still be found by search.
    /// </summary>
    public class SectionCrvGhc : GH_Component
    {
        // 创建新的元件
        public SectionCrvGhc()
          : base("截面曲线", "S: Curve",
              "Create a DM_Section which changes from a curve.",
              "DM", "截面")
        {
        }

        /// <summary>
        /// 设置参数显示位置。
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        // 右键菜单增加快捷键
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            // Clicking this menu item creates widgets only for inputs that have no sources, so
            // clicking it again does not add duplicates.
            System.Windows.Forms.ToolStripMenuItem button = new System.Windows.Forms.ToolStripMenuItem();
            button.Text = "自动展开电池";
            button.Click += (o, e) =>
            {
                // OnPingDocument returns null when the component is not in a document, and then
                // the click does nothing.
                var ghdoc = this.OnPingDocument();
                if (ghdoc != null)
                {
                    // S
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];

                        // This slider runs from 2 to 50 in whole numbers, a range that contains
                        // the default of 10.
                        var Slider = new GH_NumberSlider();
                        // CreateAttributes must run before Attributes.Pivot is set further down,
                        // because Attributes is only assigned by this call.
                        Slider.CreateAttributes();
                        Slider.NickName = param.Name;
                        Slider.Name = param.Name;

                        //滑条最小值
                        Slider.Slider.Minimum = 2;
                        //滑条最大值
                        Slider.Slider.Maximum = 50;
                        //滑条小数点位数
                        Slider.Slider.DecimalPlaces = 0;
                        //把现在控价上设置的值赋给滑条
                        Slider.SetSliderValue(((param as GH_PersistentParam<GH_Integer>)).PersistentData.Branches[0][0].Value);

                        //滑条的位置，在自身参数左侧201pixel,上方10pixel（注意parameters的位置是这个参数的左上角）
                        Slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 201, param.Attributes.Pivot.Y - 10);

                        //在编辑器中加入创建的滑条
                        ghdoc.AddObject(Slider, false);

                        //把滑条连接到参数
                        param.AddSource(Slider);
                    }

                    // D
                    if (Params.Input[3].SourceCount == 0)
                    {
                        // The D slider runs from 0 to 11 in whole numbers, so the default degree
                        // of 5 fits.
                        var param = Params.Input[3];

                        var Slider = new GH_NumberSlider();
                        Slider.CreateAttributes();
                        Slider.NickName = param.Name;
                        Slider.Name = param.Name;

                        //滑条最小值
                        Slider.Slider.Minimum = 0;
                        //滑条最大值
                        Slider.Slider.Maximum = 11;
                        //滑条小数点位数
                        Slider.Slider.DecimalPlaces = 0;
                        //把现在控价上设置的值赋给滑条
                        Slider.SetSliderValue(((param as GH_PersistentParam<GH_Integer>)).PersistentData.Branches[0][0].Value);

                        //滑条的位置，在自身参数左侧201pixel,上方10pixel（注意parameters的位置是这个参数的左上角）
                        Slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 201, param.Attributes.Pivot.Y - 10);

                        //在编辑器中加入创建的滑条
                        ghdoc.AddObject(Slider, false);

                        //把滑条连接到参数
                        param.AddSource(Slider);
                    }

                    // Expiring with recompute makes the component solve again, now reading from
                    // the new sliders.
                    this.ExpireSolution(true);
                }

            };

            // The item is added to the component's right-click menu each time that menu is built.
            menu.Items.Add(button);
        }


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // P, C, S and D all have to supply data: each GetData that fails ends the solve with
            // no output. S and D have defaults of 10 and 5.
            pManager.AddPlaneParameter("作业面", "P", "BasePlane", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("细分", "S", "The count of divide each segment.", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("阶数", "D", "The degree of curves.", GH_ParamAccess.item, 5);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // A generic parameter carries the DM_Section object itself to downstream components.
            pManager.AddGenericParameter("DM截面", "DM_S", "DM_Section", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线u", "Cu", "U Curves of DM_Section", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线v", "Cv", "V Curves of DM_Section", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // This WorldXY value is overwritten as soon as GetData succeeds; it has no effect
            // otherwise.
            Plane basePlane = Plane.WorldXY;
            Curve curve = null;
            int num = 0;
            int deg = 0;

            if (!DA.GetData(0, ref basePlane))
                return;

            if (!DA.GetData(1, ref curve))
                return;

            if (!DA.GetData(2, ref num))
                return;

            if (!DA.GetData(3, ref deg))
                return;

            // 创建截面
            bool b = false;
            DM_Section section;
            // When CreateCurveSection returns false, the method returns before section is read,
            // and all three outputs stay empty.
            b = new DM_Section().CreateCurveSection(basePlane, curve, num, deg, out section);

            if (!b)
                return;

            // 输出
            DA.SetData(0, section);
            // The U and V curve lists are taken from the same section that goes to output 0.
            DA.SetDataList(1, section.UCurves);
            DA.SetDataList(2, section.VCurves);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("cc032070-1965-4017-a9d6-c0b2000d4bad"); }
        }
    }
}
