/*
 * Builds a DM_Section that goes from curve A on plane A to curve B on plane B. Subdivision count,
 * degree and a flip flag for the U curves shape the result. SolveInstance needs all seven inputs
 * and passes them to CreateCurveToCurve, and it writes outputs only when that call reports
 * success. A context-menu item connects sliders for S and D and a toggle for F when those inputs
 * have no sources, seeds each widget with the parameter's stored value, and re-solves the
 * component.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Hidden exposure keeps the component off the toolbar panel; it can still be found by search.
    /// </summary>
    public class SectionCrvToCrvGhc : GH_Component
    {
        // 创建新的元件
        public SectionCrvToCrvGhc()
          : base("截面曲线->曲线", "S: CrvA2B",
              "Create a DM_Section which changes from curve A to Curve B",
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
            // Each widget is created only when its input has no sources, so clicking the item
            // again adds nothing new.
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
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];

                        // This slider runs from 2 to 50 in whole numbers, a range that contains
                        // the default of 10.
                        var Slider = new GH_NumberSlider();
                        // CreateAttributes has to come before the Attributes.Pivot assignment,
                        // because it is what assigns Attributes.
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
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var param = Params.Input[5];

                        // The D slider runs from 0 to 11 in whole numbers, so the default degree
                        // of 5 fits.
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

                    // F
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var param = Params.Input[6];

                        // F is a boolean, so it gets a toggle instead of a slider.
                        var Toggle = new GH_BooleanToggle();
                        Toggle.CreateAttributes();
                        // The toggle sits 150 pixels left of the parameter and 11 pixels above it,
                        // which is closer than the 201-pixel offset used for the sliders.
                        Toggle.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 150, param.Attributes.Pivot.Y-11);
                        Toggle.NickName = param.Name;
                        Toggle.Name = param.Name;
                        // The toggle starts from the first stored value of F, which is false
                        // unless the user has changed it.
                        Toggle.Value = ((param as GH_PersistentParam<GH_Boolean>)).PersistentData.Branches[0][0].Value;

                        ghdoc.AddObject(Toggle, false);
                        param.AddSource(Toggle);
                    }

                    // Expiring with recompute makes the component solve again, now reading from
                    // the new widgets.
                    this.ExpireSolution(true);
                }

            };

            menu.Items.Add(button);
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Neither plane has a default value, so leaving PA or PB unconnected ends the solve.
            pManager.AddPlaneParameter("平面A", "PA", "Plane A", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线A", "CA", "Curve A", GH_ParamAccess.item);
            pManager.AddPlaneParameter("平面B", "PB", "Plane B", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线B", "CB", "Curve B", GH_ParamAccess.item);
            pManager.AddIntegerParameter("细分", "S", "The count of divide each segment.", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("阶数", "D", "The degree of curves.", GH_ParamAccess.item, 5);
            // F defaults to false, which means the upper and lower U curves are not swapped unless
            // the user asks for it.
            pManager.AddBooleanParameter("反转", "F", "Flip upper and lower u curves", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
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
            // Plane.Unset is only a placeholder: GetData either overwrites it or fails and
            // returns.
            Plane basePlaneA = Plane.Unset;
            Curve curveA = null;
            Plane basePlaneB = Plane.Unset;
            Curve curveB = null;
            int num = 0;
            int deg = 0;
            bool flipU = false;

            // Each input is read in registration order, and any failed read ends the solve with no
            // outputs.
            if (!DA.GetData(0, ref basePlaneA))
                return;

            if (!DA.GetData(1, ref curveA))
                return;

            if (!DA.GetData(2, ref basePlaneB))
                return;

            if (!DA.GetData(3, ref curveB))
                return;

            if (!DA.GetData(4, ref num))
                return;

            if (!DA.GetData(5, ref deg))
                return;

            if (!DA.GetData(6, ref flipU))
                return;

            // 创建截面
            bool b = false;
            DM_Section section;
            // The flip flag is passed straight to CreateCurveToCurve along with both plane and
            // curve pairs.
            b = new DM_Section().CreateCurveToCurve(basePlaneA, curveA, basePlaneB, curveB, num, deg, flipU, out section);

            // When CreateCurveToCurve fails, section is never read, and all three outputs stay
            // empty.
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
            get { return new Guid("599bf6b5-c393-4287-9957-82aa7010cf92"); }
        }
    }
}
