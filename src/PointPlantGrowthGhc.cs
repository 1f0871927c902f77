/*
 * Implements a Grasshopper component that takes a tree of base planes and a set of growth
 * parameters, and hands each plane to DM_Point.PlantGrowth together with three shared output
 * structures for lines, node planes and end planes. The context menu has three items: one command
 * that wires a default slider or toggle to every unconnected input from index 1 to 11, and two
 * check items that flip the includePlnOri_ON and shuffle_ON fields and recompute. SolveInstance
 * reads those two fields and rebuilds the random field from the seed input. With shuffle on, one
 * random stream runs across all planes. With shuffle off, the stream is reseeded before each
 * plane. Each plane's output path is its input branch path plus its index within that branch.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;

using Grasshopper;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Data;

using System.Linq;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class PointPlantGrowthGhc : GH_Component
    {
        #region 开关定义

        /// <summary>
        /// When true, SolveInstance appends each base plane to the node output one level past the
        /// tree depth. It starts on and is flipped only by the "节点树包括作业面" menu item.
        /// </summary>
        bool includePlnOri_ON = true;
        /// <summary>
        /// When true, all planes in one solve share a single random stream. When false,
        /// SolveInstance reseeds before every plane, so each plane draws the same sequence.
        /// </summary>
        bool shuffle_ON = true;

        /// <summary>
        /// SolveInstance replaces this instance with one built from the seed input before any use,
        /// so the seed of this initial instance never reaches the solution.
        /// </summary>
        Random random = new Random();

        #endregion

        #region 构造器


        /// <summary>
        /// Initializes a new instance of the PointPlantGrowthGhc class.
        /// </summary>
        public PointPlantGrowthGhc()
          : base("植物生长", "PlantGrowth",
              "Simulate a plant growth",
              "RENRITIA", "点")
        {
        }

        #endregion

        #region 参数


        //暴露参数
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        #endregion

        #region 电池菜单
        /// <summary>
        /// Builds three context-menu items. Their click handlers are closures over this component,
        /// so they read and write its fields and inputs directly.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            //自动展开电池
            ToolStripMenuItem auto_slider = new ToolStripMenuItem();
            auto_slider.Text = "自动展开电池";
            // For each input from 1 to 11 that has no wire, this creates a matching slider (or a
            // toggle for input 11) and sets it from that input's stored default. It then places
            // the control left of the input, adds it to the document and wires it in. Inputs with
            // at least one source are left untouched. After that, one recompute is triggered.
            auto_slider.Click += delegate (object o, EventArgs e)
            {
                // The handler does nothing when the component does not belong to a document.
                GH_Document doc = OnPingDocument();
                if (doc is not null)
                {
                    //输入端1是主干长度
                    if (Params.Input[1].SourceCount == 0)
                    {
                        // Input indices are hard-coded here and must match the registration order
                        // in RegisterInputParams.
                        var param = Params.Input[1];
                        var new_slider = new Grasshopper.Kernel.Special.GH_NumberSlider();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        new_slider.Slider.Minimum = 0;
                        new_slider.Slider.Maximum = (decimal)10.0;
                        new_slider.Slider.DecimalPlaces = 2;

                        // The cast holds because input 1 is registered with AddNumberParameter.
                        // The first persistent item is the registration default, 1, so the slider
                        // starts at 1.00.
                        var param_number = (GH_PersistentParam<GH_Number>)param;


                        new_slider.SetSliderValue((decimal)param_number.PersistentData.Branches[0][0].Value);//设置电池默认

                        // Places the slider 230 units left of and 10 units above the input's
                        // pivot, so it sits beside the grip it feeds.
                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);//将电池钉子中心与组件左侧对齐
                        // The slider is added to the document before AddSource, so the new wire
                        // joins two objects on the same canvas.
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池

                    }

                    //输入端2是分枝级数
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];
                        var new_slider = new Grasshopper.Kernel.Special.GH_NumberSlider();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        new_slider.Slider.Minimum = 0;
                        // The depth slider is an integer from 0 to 6 and starts at the registered
                        // default of 3.
                        new_slider.Slider.Maximum = (decimal)6;
                        new_slider.Slider.DecimalPlaces = 0;
                        // Input 2 is an integer parameter, so this casts to GH_Integer rather than
                        // GH_Number. A wrong type argument here would throw an
                        // InvalidCastException.
                        var param_number = (GH_PersistentParam<GH_Integer>)param;

                        new_slider.SetSliderValue((decimal)param_number.PersistentData.Branches[0][0].Value);//设置电池默认

                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);//将电池钉子中心与组件左侧对齐
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池
                    }

                    //输入端3是分枝数量
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        var new_slider = new Grasshopper.Kernel.Special.GH_NumberSlider();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        new_slider.Slider.Minimum = 0;
                        // The branch-count slider is an integer from 0 to 6 and starts at the
                        // registered default of 2.
                        new_slider.Slider.Maximum = (decimal)6;
                        new_slider.Slider.DecimalPlaces = 0;
                        var param_number = (GH_PersistentParam<GH_Integer>)param;

                        new_slider.SetSliderValue((decimal)param_number.PersistentData.Branches[0][0].Value);//设置电池默认

                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);//将电池钉子中心与组件左侧对齐
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池
                    }

                    //输入端4是分枝角度
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        var new_slider = new Grasshopper.Kernel.Special.GH_NumberSlider();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        new_slider.Slider.Minimum = 0;
                        // The angle slider runs in radians from 0 to π with 3 decimals, so the
                        // default π/5 shows as 0.628.
                        new_slider.Slider.Maximum = (decimal)Math.PI;
                        new_slider.Slider.DecimalPlaces = 3;
                        var param_number = (GH_PersistentParam<GH_Number>)param;

                        new_slider.SetSliderValue((decimal)param_number.PersistentData.Branches[0][0].Value);//设置电池默认
                        var snapRanges = new List<SliderSnapRange>();
                        // A snap point at π/2 (1.571) makes a right-angle spread easy to hit while
                        // dragging.
                        snapRanges.Add(new SliderSnapRange((decimal)(Math.PI / 2)));
                        new_slider.Slider.SetSnapRanges(snapRanges);

                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);//将电池钉子中心与组件左侧对齐
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池
                    }

                    //输入端5是角度异变
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var param = Params.Input[5];
                        var new_slider = new Grasshopper.Kernel.Special.GH_NumberSlider();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        new_slider.Slider.Minimum = 0;
                        // The angle variability slider spans 0 to 1 with 2 decimals and starts at
                        // the default 0.
                        new_slider.Slider.Maximum = (decimal)1;
                        new_slider.Slider.DecimalPlaces = 2;
                        var param_number = (GH_PersistentParam<GH_Number>)param;

                        new_slider.SetSliderValue((decimal)param_number.PersistentData.Branches[0][0].Value);//设置电池默认

                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);//将电池钉子中心与组件左侧对齐
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池
                    }

                    //输入端6是长度比
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var param = Params.Input[6];
                        var new_slider = new Grasshopper.Kernel.Special.GH_NumberSlider();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        new_slider.Slider.Minimum = 0;
                        // The length-ratio slider spans 0 to 2 and starts at 0.67. A value of 1
                        // gives branches as long as their parent, and values above 1 make them
                        // longer.
                        new_slider.Slider.Maximum = (decimal)2;
                        new_slider.Slider.DecimalPlaces = 2;
                        var param_number = (GH_PersistentParam<GH_Number>)param;

                        new_slider.SetSliderValue((decimal)param_number.PersistentData.Branches[0][0].Value);//设置电池默认
                        var snapRanges = new List<SliderSnapRange>();
                        // Snaps at 1, the ratio where a branch keeps its parent's length.
                        snapRanges.Add(new SliderSnapRange((decimal)1));
                        new_slider.Slider.SetSnapRanges(snapRanges);

                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);//将电池钉子中心与组件左侧对齐
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池
                    }

                    //输入端7是长度比异变
                    if (Params.Input[7].SourceCount == 0)
                    {
                        var param = Params.Input[7];
                        var new_slider = new Grasshopper.Kernel.Special.GH_NumberSlider();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        new_slider.Slider.Minimum = 0;
                        // The length-ratio variability slider spans 0 to 1 and starts at 0.
                        new_slider.Slider.Maximum = (decimal)1;
                        new_slider.Slider.DecimalPlaces = 2;
                        var param_number = (GH_PersistentParam<GH_Number>)param;
                        new_slider.SetSliderValue((decimal)param_number.PersistentData.Branches[0][0].Value);//设置电池默认

                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);//将电池钉子中心与组件左侧对齐
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池
                    }

                    //输入端8是错位比
                    if (Params.Input[8].SourceCount == 0)
                    {
                        var param = Params.Input[8];
                        var new_slider = new Grasshopper.Kernel.Special.GH_NumberSlider();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        new_slider.Slider.Minimum = 0;
                        // The offset-ratio slider spans 0 to 0.5 with 2 decimals and starts at the
                        // registered default of 0.
                        new_slider.Slider.Maximum = (decimal)0.5;
                        new_slider.Slider.DecimalPlaces = 2;
                        var param_number = (GH_PersistentParam<GH_Number>)param;

                        new_slider.SetSliderValue((decimal)param_number.PersistentData.Branches[0][0].Value);//设置电池默认
                        var snapRanges = new List<SliderSnapRange>();
                        snapRanges.Add(new SliderSnapRange((decimal)1));
                        new_slider.Slider.SetSnapRanges(snapRanges);

                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);//将电池钉子中心与组件左侧对齐
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池
                    }

                    //输入端9是错位比异变
                    if (Params.Input[9].SourceCount == 0)
                    {
                        var param = Params.Input[9];
                        var new_slider = new Grasshopper.Kernel.Special.GH_NumberSlider();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        new_slider.Slider.Minimum = 0;
                        // The offset-ratio variability slider spans 0 to 1 and starts at 0.
                        new_slider.Slider.Maximum = (decimal)1;
                        new_slider.Slider.DecimalPlaces = 2;
                        var param_number = (GH_PersistentParam<GH_Number>)param;

                        new_slider.SetSliderValue((decimal)param_number.PersistentData.Branches[0][0].Value);//设置电池默认
                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);//将电池钉子中心与组件左侧对齐
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池
                    }

                    //输入端10是随机种子
                    if (Params.Input[10].SourceCount == 0)
                    {
                        var param = Params.Input[10];
                        var new_slider = new Grasshopper.Kernel.Special.GH_NumberSlider();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        new_slider.Slider.Minimum = 0;
                        // The seed slider is an integer from 0 to 100 and starts at 0. Any value
                        // gives a reproducible result because SolveInstance always seeds from it.
                        new_slider.Slider.Maximum = (decimal)100;
                        new_slider.Slider.DecimalPlaces = 0;
                        var param_number = (GH_PersistentParam<GH_Integer>)param;

                        new_slider.SetSliderValue((decimal)param_number.PersistentData.Branches[0][0].Value);//设置电池默认

                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);//将电池钉子中心与组件左侧对齐
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池
                    }

                    //输入端11是计算开关
                    if (Params.Input[11].SourceCount == 0)
                    {
                        var param = Params.Input[11];
                        // Input 11 is a boolean, so this makes a GH_BooleanToggle. The variable
                        // name new_slider is reused only for symmetry with the other blocks.
                        var new_slider = new GH_BooleanToggle();//定义一个新电池
                        new_slider.CreateAttributes();//创建电池显示属性
                        new_slider.Name = param.Name;//指定切片名称
                        new_slider.NickName = param.Name;

                        var param_number = (GH_PersistentParam<GH_Boolean>)param;

                        // The toggle takes the registered default of true, so the solution runs as
                        // soon as it is wired.
                        new_slider.Value = param_number.PersistentData.Branches[0][0].Value;//设置电池默认

                        // The toggle uses its own offset, 140 units left and 11 units up from the
                        // input pivot.
                        new_slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);//将电池钉子中心与组件左侧对齐
                        doc.AddObject(new_slider, false, int.MaxValue);//将电池添加到文档的新属性中
                        param.AddSource(new_slider);//为组件添加电池

                    }

                    // Recomputes once after all new sources are wired, so the new controls' values
                    // feed the next solution.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(auto_slider);

            //节点树包含作业面开关
            ToolStripMenuItem togB = new ToolStripMenuItem();
            togB.Text = "节点树包括作业面";
            // Checked mirrors the field at the moment the menu is built. The click handler flips
            // the field and the next menu build shows the new state.
            togB.Checked = includePlnOri_ON;
            togB.Click += delegate (object o, EventArgs e) {
                // Flipping the flag alone would not refresh the outputs, so the solution is
                // expired right away.
                includePlnOri_ON = !includePlnOri_ON;
                ExpireSolution(true);
            };
            menu.Items.Add(togB);

            //完全随机开关
            ToolStripMenuItem togC = new ToolStripMenuItem();
            togC.Text = "完全随机";
            togC.Checked = shuffle_ON;
            togC.Click += delegate (object o, EventArgs e) {
                // Toggles between one random stream shared across all planes and a fresh reseed
                // before each plane, then recomputes.
                shuffle_ON = !shuffle_ON;
                ExpireSolution(true);
            };
            menu.Items.Add(togC);
        }
        #endregion

        #region 端口

        /// <summary>
        /// SolveInstance and the slider handler both address inputs by position 0 to 11. Inserting
        /// or reordering an input means updating both, or the casts and reads will hit the wrong
        /// parameter.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Tree access keeps the incoming branch paths, which SolveInstance extends per plane
            // to keep each tree's output apart.
            pManager.AddPlaneParameter("作业面", "P", "Base plane of the tree", GH_ParamAccess.tree);
            pManager.AddNumberParameter("主干长度", "L", "The initial length of the tree trunk", GH_ParamAccess.item,1);
            pManager.AddIntegerParameter("枝干级数", "D", "The depth count of branches", GH_ParamAccess.item,3);
            pManager.AddIntegerParameter("分叉数", "N", "The count number of spread branch", GH_ParamAccess.item,2);
            // The default π/5 radians equals 36 degrees.
            pManager.AddAngleParameter("分叉角度", "A", "The angle(rad) of spread", GH_ParamAccess.item,Math.PI/5);
            pManager.AddNumberParameter("角度异变", "AV", "The variability of spread angle", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("分叉长度比", "R", "The ratio of branch's length to the trunk", GH_ParamAccess.item, 0.67);
            pManager.AddNumberParameter("长度比异变", "RV", "The variability of length ratio", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("错开位置比", "Z", "The ratio of additional zip position on trunk and branch", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("位置比异变", "ZV", "The variability of zip position ratio", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("随机种子", "S", "Random seed", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Hides the viewport preview of the base plane input.
            pManager[0].Hidden = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            // All three outputs use tree access, because the per-plane paths built in
            // SolveInstance are kept in the results.
            pManager.AddLineParameter("杆", "L", "Lines", GH_ParamAccess.tree);
            pManager.AddPlaneParameter("节点", "N", "Nodes", GH_ParamAccess.tree);
            pManager.AddPlaneParameter("末点", "E", "Ends", GH_ParamAccess.tree);

            // Only the lines preview by default. The node and end planes are hidden.
            pManager[1].Hidden = true;
            pManager[2].Hidden = true;

        }
        #endregion

        #region 解内核
        /// <summary>
        /// Reads all inputs, builds empty output structures, seeds the random stream, runs growth
        /// per plane when enabled, and writes the three trees.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            //定义输入
            GH_Structure<GH_Plane> gh_planes = new GH_Structure<GH_Plane>();
            // The NaN and zero starting values are replaced by GetData, because each read either
            // fills its variable or makes the method return.
            double treeLenth = double.NaN;
            int treeDepth = 0;
            int treeBranchNumber = 0;
            double treeBranchAngle = double.NaN;
            double treeBranchAngleVariability = double.NaN;
            double treeBranchLenthRatio = double.NaN;
            double treeBranchLenthRatioVariability = double.NaN;
            double treeBranchZipitRatio = double.NaN;
            double treeBranchZipitRatioVariability = double.NaN;
            int seed = 0;
            bool run = false;

            //读取输入
            if (!DA.GetDataTree(0, out gh_planes)) return;
            // Any failed read returns before SetDataTree, so no output is written for that
            // solution.
            if (!DA.GetData(1, ref treeLenth)) return;
            if (!DA.GetData(2, ref treeDepth)) return;
            if (!DA.GetData(3, ref treeBranchNumber)) return;
            if (!DA.GetData(4, ref treeBranchAngle)) return;
            if (!DA.GetData(5, ref treeBranchAngleVariability)) return;
            if (!DA.GetData(6, ref treeBranchLenthRatio)) return;
            if (!DA.GetData(7, ref treeBranchLenthRatioVariability)) return;
            if (!DA.GetData(8, ref treeBranchZipitRatio)) return;
            if (!DA.GetData(9, ref treeBranchZipitRatioVariability)) return;

            if (!DA.GetData(10, ref seed)) return;

            if (!DA.GetData(11, ref run)) return;



            //定义输出
            var gh_branches = new GH_Structure<GH_Line>();
            var gh_nodes = new GH_Structure<GH_Plane>();
            var gh_ends = new GH_Structure<GH_Plane>();

            //定义随机种子
            random = new Random(seed);

            // The random field was just rebuilt from the seed, so the same seed and inputs give
            // the same tree on every solve.
            if (run)
            {

                //调用逻辑求解
                for (int i = 0; i < gh_planes.Branches.Count; i++) {
                    // Walks every plane in every branch. An empty plane tree skips the loop and
                    // yields empty outputs.
                    for (int j = 0; j < gh_planes.Branches[i].Count; j++) {

                        // Example: the plane at index 3 of branch {0;2} gets the path {0;2;3}, so
                        // each plane's results sit under their own sub-branch.
                        var newPath = gh_planes.get_Path(i).AppendElement(j);
                        var pln = gh_planes.get_DataList(i)[j].Value;
                        // With shuffle off, reseeding here gives every plane the same random
                        // draws, so planes with equal inputs grow the same shape. With shuffle on,
                        // later planes continue the earlier planes' sequence.
                        if (!shuffle_ON)
                            random = new Random(seed);

                        // A new DM_Point is created per plane. PlantGrowth receives the three
                        // output structures by ref, the plane (passed twice), its path, every
                        // growth parameter and the shared random stream. When includePlnOri_ON is
                        // set, the base plane is then appended at the plane's path plus treeDepth
                        // + 1. For example, depth 3 puts it at {0;2;3;4}.
                        var thePointGroup = new DM_Point();

                        //绘制树线
                        thePointGroup.PlantGrowth(ref gh_branches, ref gh_nodes, ref gh_ends, gh_planes.get_DataList(i)[j].Value, newPath, pln, treeLenth, treeDepth, treeBranchNumber, treeBranchAngle, treeBranchAngleVariability, treeBranchLenthRatio, treeBranchLenthRatioVariability, treeBranchZipitRatio, treeBranchZipitRatioVariability, random);

                        //是否包含作业面
                        if (includePlnOri_ON)
                            gh_nodes.Append(
                                new GH_Plane(pln),
                                newPath.AppendElement(treeDepth + 1));
                    }

                }
            }
            //输出结果
            DA.SetDataTree(0, gh_branches);
            // Outputs are written even when run is false, which sends empty trees downstream
            // instead of keeping the earlier result.
            DA.SetDataTree(1, gh_nodes);
            DA.SetDataTree(2, gh_ends);
        }
        #endregion

        #region 图标与guid
        /// <summary>
        /// Returning null gives the component no custom icon bitmap.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid
        {
            // Grasshopper uses this Guid to identify the component type in saved definitions.
            // Changing it stops existing files from resolving to this component.
            get { return new Guid("74F81FFA-B788-475B-B989-C4412822456E"); }
        }
        #endregion
    }
}
