/*
 * Grasshopper component that builds a cup rim from an outer and an inner top edge curve. It takes
 * rim settings from its inputs and writes them into a DM_Cup, creating a new cup when none is
 * wired in. When the run toggle is true and both curves are closed, it asks the cup for the rim
 * curves and the rim brep. It then outputs those results, the cup and the run flag. A context-menu
 * item wires panels and a toggle into unconnected inputs and places a brep parameter and a
 * SurfaceJoinGhc on the canvas. The two lists remember those placed objects, so a later click can
 * re-add a deleted one instead of creating a duplicate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using Grasshopper;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// RENRITIA Rim Brep
    /// </summary>
    public class CupRimBrepGhc : GH_Component
    {
        #region 私有字段 / Private Fields
        /// <summary>
        /// Holds the Param_Brep created by the menu. An item is added only while the list is empty,
        /// so it never holds more than one, and index 0 is the one reused.
        /// </summary>
        private List<Grasshopper.Kernel.Parameters.Param_Brep> brepExist = new List<Grasshopper.Kernel.Parameters.Param_Brep>();
        /// <summary>
        /// Same scheme as brepExist, for the SurfaceJoinGhc placed by the menu.
        /// </summary>
        private List<SurfaceJoinGhc> joinExist = new List<SurfaceJoinGhc>();
        #endregion
        #region 构造函数和基本属性 / Constructors and Basic Properties

        /// <summary>
        /// Initializes a new instance of the CupRimBrepGhc class.
        /// </summary>
        public CupRimBrepGhc() : base("杯子沿口", "CupRimBrep", "创建一个杯子沿口 Create a cup rim brep", "RENRITIA", "杯子") { }
        public override GH_Exposure Exposure { get => GH_Exposure.secondary; }

        #endregion

        #region 右键菜单扩展 / 组件布局方法
        /// <summary>
        /// 设置位置
        /// </summary>
        /// <param name="component"></param>
        private void SetBrep(Grasshopper.Kernel.Parameters.Param_Brep component, int output)
        {
            // Places the parameter 75 units to the right of the chosen output and gives it that
            // output's name and nickname. The menu calls this with output 1, the rim brep.
            component.Attributes.Pivot = new PointF(Params.Output[output].Attributes.Pivot.X + 75, Params.Output[output].Attributes.Pivot.Y + 0);
            component.Name = Params.Output[output].Name;
            component.NickName = Params.Output[output].NickName;
            OnPingDocument().AddObject(component, false);
            // Makes the output the parameter's source, so the brep flows into the new parameter.
            component.AddSource(Params.Output[output]);
            // With full names shown on the canvas, the copied nickname is replaced by the full
            // name.
            if (CentralSettings.CanvasFullNames) component.NickName = component.Name;
            ExpireSolution(true);
        }
        private void SetJoin(SurfaceJoinGhc component, int output)
        {
            // Puts the join component 175 units right of and 100 units above the chosen output.
            // The menu calls this with output 0, the curve list.
            component.Attributes.Pivot = new PointF(Params.Output[output].Attributes.Pivot.X + 175, Params.Output[output].Attributes.Pivot.Y - 100);
            OnPingDocument().AddObject(component, false);
            if (CentralSettings.CanvasFullNames)
            {
                component.NickName = component.Name;
                // With full names on, every input and output of the join shows its full name as
                // its nickname.
                foreach (var p in component.Params.Input) p.NickName = p.Name;
                foreach (var p in component.Params.Output) p.NickName = p.Name;
            }
            ExpireSolution(true);
        }

        /// <summary>
        /// 展开电池
        /// </summary>
        /// <param name="menu"></param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem setPanel = new ToolStripMenuItem();
            setPanel.Text = "自动展开电池";
            setPanel.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                // OnPingDocument returns null when the component is not in a document. In that
                // case the click does nothing.
                if (doc != null)
                {
                    #region Panels
                    //Rim Count
                    if (Params.Input[2].SourceCount == 0)
                    {
                        // A panel is made only for an input with no wires, so a second click does
                        // not stack panels on inputs that are already connected.
                        var setInput = Params.Input[2];

                        GH_Panel cupR = new GH_Panel();
                        cupR.CreateAttributes();
                        cupR.Name = setInput.Name;
                        cupR.NickName = setInput.Name;
                        cupR.Properties.DrawPaths = false;
                        var cupRGH = setInput as GH_PersistentParam<GH_Integer>;
                        // Shows the input's stored value, read from the first item of the first
                        // branch. With the default of 20 this sets the panel text to "20".
                        cupR.SetUserText(cupRGH.PersistentData.Branches[0][0].Value.ToString());
                        //Set panel position
                        cupR.Attributes.Pivot = new PointF(setInput.Attributes.Pivot.X - 110, setInput.Attributes.Pivot.Y - 19);
                        cupR.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(cupR, false);
                        // Wiring the panel as the source makes its text drive the input from now
                        // on, in place of the stored value.
                        setInput.AddSource(cupR);
                    }

                    //RimTopLift
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var setInput = Params.Input[3];

                        GH_Panel cupR = new GH_Panel();
                        cupR.CreateAttributes();
                        cupR.Name = setInput.Name;
                        cupR.NickName = setInput.Name;
                        cupR.Properties.DrawPaths = false;
                        // Cast to GH_Number here because input 3 (L) is a number parameter, while
                        // inputs 2 and 4 are integers.
                        var cupRGH = setInput as GH_PersistentParam<GH_Number>;
                        cupR.SetUserText(cupRGH.PersistentData.Branches[0][0].Value.ToString());
                        //Set panel position
                        cupR.Attributes.Pivot = new PointF(setInput.Attributes.Pivot.X - 110, setInput.Attributes.Pivot.Y - 19);
                        cupR.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(cupR, false);
                        setInput.AddSource(cupR);
                    }

                    //DegreeV
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var setInput = Params.Input[4];

                        GH_Panel cupR = new GH_Panel();
                        cupR.CreateAttributes();
                        cupR.Name = setInput.Name;
                        cupR.NickName = setInput.Name;
                        cupR.Properties.DrawPaths = false;
                        var cupRGH = setInput as GH_PersistentParam<GH_Integer>;
                        cupR.SetUserText(cupRGH.PersistentData.Branches[0][0].Value.ToString());
                        //Set panel position
                        cupR.Attributes.Pivot = new PointF(setInput.Attributes.Pivot.X - 110, setInput.Attributes.Pivot.Y - 19);
                        cupR.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(cupR, false);
                        setInput.AddSource(cupR);
                    }

                    // The run input gets a boolean toggle rather than a panel. The toggle starts
                    // from the stored value, which is false by default.
                    if (Params.Input[7].SourceCount == 0)
                    {
                        var setInput = Params.Input[7];

                        GH_BooleanToggle Toggle = new GH_BooleanToggle();
                        Toggle.CreateAttributes();
                        Toggle.Name = setInput.Name;
                        Toggle.NickName = setInput.Name;

                        var cupRGH = setInput as GH_PersistentParam<GH_Boolean>;
                        Toggle.Value = cupRGH.PersistentData.Branches[0][0].Value;
                        //Set panel position
                        Toggle.Attributes.Pivot = new PointF(setInput.Attributes.Pivot.X - 140, setInput.Attributes.Pivot.Y - 11);
                        doc.AddObject(Toggle, false);
                        setInput.AddSource(Toggle);
                    }
                    #endregion

                    // Re-adds the earlier brep parameter only if it was deleted from the document.
                    // If it is still present, nothing happens.
                    if (brepExist.Count > 0) if (doc.FindObject<Grasshopper.Kernel.Parameters.Param_Brep>(brepExist[0].InstanceGuid, false) == null) SetBrep(brepExist[0], 1);
                    // First click: create the parameter, place and wire it, and remember it.
                    if (brepExist.Count == 0)
                    {
                        Grasshopper.Kernel.Parameters.Param_Brep component = new Grasshopper.Kernel.Parameters.Param_Brep();
                        component.CreateAttributes();
                        SetBrep(component, 1);
                        brepExist.Add(component);
                    }

                    // Same re-add rule for the join component.
                    if (joinExist.Count > 0) if (doc.FindObject<SurfaceJoinGhc>(joinExist[0].InstanceGuid, false) == null) SetJoin(joinExist[0], 0);
                    if (joinExist.Count == 0)
                    {
                        SurfaceJoinGhc component = new SurfaceJoinGhc();
                        component.CreateAttributes();
                        SetJoin(component, 0);
                        joinExist.Add(component);
                    }
                    // Recomputes after the new objects are in place so that they receive data.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(setPanel);
        }
        #endregion
        #region 输入输出端口管理 / Input and Output Registration
        /// <summary>
        /// The menu addresses inputs by index (2, 3, 4, 7), so this order must stay in step with
        /// it.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("顶部外边缘", "ETO", "Top edge curve of BasicBrep", GH_ParamAccess.item);
            pManager.AddCurveParameter("顶部内边缘", "ETI", "Top edge Curve of InnerBrep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("细分数", "N", "The count of rim top curves", GH_ParamAccess.item, 20);
            pManager.AddNumberParameter("沿口抬高", "L", "The millimeter to lift the top of rim", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("曲面阶数", "D", "Degree override, will not replace cup degree.", GH_ParamAccess.item, 3);
            pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item, 0.01);
            pManager.AddGenericParameter("DM杯子*", "DM_C*", "DM_Cup", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);

            // The curves are optional, so the component still solves without them. It then outputs
            // an empty curve list and a null brep.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            // The cup is optional. When none is supplied, SolveInstance makes a new one.
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线表", "Cs", "The curves make the rim surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("沿口曲面", "BR", "The rim brep", GH_ParamAccess.item);
            pManager.AddGenericParameter("DM杯子", "DM_C", "DM_Cup", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item);
        }
        #endregion 
        #region 主/核心计算方法 / SolveInstance
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //实例化输入端口类型的变量
            Curve InnerTopCurve = null;
            Curve OuterTopCurve = null;
            int RimCrvsCount = 0;
            // NaN and zero are only placeholders. Each value is overwritten by GetData or the
            // solve stops first.
            double RimTopLift = double.NaN;
            int DegreeV = 0;
            double Tolerance = double.NaN;
            DM_Cup cup = null;
            bool Run = false;


            //使用DA获得输入端口的输入内容，return类方法可以中止代码的继续运行
            //获取并校验OuterTopCurve
            DA.GetData<Curve>(0, ref OuterTopCurve);
            // An open curve only raises a warning here. The run check further down still skips
            // building the rim for it.
            if (OuterTopCurve != null && !OuterTopCurve.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The OuterTopCurve is not closed.");
            }

            //获取并校验InnerTopCurve
            DA.GetData<Curve>(1, ref InnerTopCurve);
            if (InnerTopCurve != null && !InnerTopCurve.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The InnerTopCurve is not closed.");
            }

            //获取并校验RimCrvsCount
            if (!DA.GetData<int>(2, ref RimCrvsCount)) return;
            // A negative count stops the solve with an error.
            if (RimCrvsCount < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input RimCrvsCount should not be negtive number.");
                return;
            }
            // An odd count adds an error message, but there is no return, so the solve carries on
            // with that value.
            if (RimCrvsCount % 2 != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input RimCrvsCount should be even number.");
            }

            //获取RimTopLift
            if (!DA.GetData<double>(3, ref RimTopLift)) return;
            
            //获取DegreeV 并校验，DegreeV不大于11
            if (!DA.GetData<int>(4, ref DegreeV)) return;
            // A degree of zero or less is taken from the count. For example, N=6 and D=0 gives 5.
            if (DegreeV <= 0) DegreeV = RimCrvsCount - 1;
            // Caps the degree at 11, so N=20 and D=0 gives 19, which becomes 11.
            DegreeV = Math.Min(11, DegreeV);
            
            //获取Tolerance 并校验Tolerance
            if (!DA.GetData<double>(5, ref Tolerance)) return;
            if (Tolerance <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }

            //可选项获取
            DA.GetData<DM_Cup>(6, ref cup);

            //开关获取
            if (!DA.GetData<bool>(7, ref Run)) return;


            //实例化输出列表
            List<Curve> RimCurves = new List<Curve>();
            Brep RimBrep = null;

            //实例化DM_Cup壳子
            if (cup == null)
            {
                // A new cup gets all four settings, including DegreeV.
                cup = new DM_Cup();
                cup.RimCrvsCount = RimCrvsCount;
                cup.RimTopLift = RimTopLift;
                cup.DegreeV = DegreeV;
                cup.Tolerance = Tolerance;
            }
            //传入端口输入数据
            if (cup != null)
            {
                // This also runs for a new cup. For a cup that was wired in, DegreeV is not
                // written, so D only sets the degree of a newly created cup.
                cup.RimCrvsCount = RimCrvsCount;
                cup.RimTopLift = RimTopLift;
                cup.Tolerance = Tolerance;
            }

            if (Run)
            {
                // Building needs Run to be true and both curves present and closed. Otherwise the
                // outputs stay an empty list and a null brep.
                if (OuterTopCurve != null && InnerTopCurve != null && OuterTopCurve.IsClosed && InnerTopCurve.IsClosed)
                {
                    // The out arguments replace RimCurves and RimBrep with the cup's results.
                    bool get = cup.RimBrep(OuterTopCurve, InnerTopCurve, out RimCurves, out RimBrep);
                }
            }


            //传出端口输出内容
            DA.SetDataList(0, RimCurves);
            DA.SetData(1, RimBrep);
            // Passes the cup on so that further components can keep working with it, and R echoes
            // the run flag.
            DA.SetData(2, cup);
            DA.SetData(3, Run);
            
            // Collects the outputs that can draw a preview and hides all of them.
            var list = new List<IGH_PreviewObject>();
            foreach (var item in Params.Output)
                if (item is IGH_PreviewObject)
                {
                    var comp = item as IGH_PreviewObject;
                    comp.Hidden = true;
                    list.Add(comp);
                }
            // Index 1 of the collected list is the rim brep output, because the curve output comes
            // first. So only the brep preview stays visible.
            list[1].Hidden = false;
        }
        #endregion
        #region 图标和组件标识 / Icon and Component Identification

        /// <summary>
        /// 组件图标 / Component Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// 组件标识 / Component Identification
        /// </summary>
        public override Guid ComponentGuid => new Guid("d6228709-4f89-49fc-bb42-6bf37f6df8fa");
    }

    #endregion
}
