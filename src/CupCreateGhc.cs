/*
 * Builds a Grasshopper component that checks 36 inputs describing a cup, passes them to DM_Cup to
 * compute its curves and breps, and publishes 22 outputs, including an optional volume and
 * dimension annotations. SolveInstance fills the preview fields: dashed hoop lines, hoop labels,
 * an override brep or mesh, a material, a wire colour and a clipping box. DrawViewportMeshes reads
 * those same fields on every redraw, so they carry state from the last solve into drawing. A
 * context-menu item places helper objects on the canvas, wires them to inputs that have no source,
 * and then calls SetGhc to attach a brep parameter to output 15. Both canvas edits depend on the
 * input and output indexes fixed by the order of the two Register methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using RENRITIA.DMClass;
using static RENRITIA.DMClass.DMDM;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Derives from GH_Component. The base constructor call supplies the name, nickname,
    /// description, tab and panel under which the component appears.
    /// </summary>
    public class CupCreateGhc : GH_Component
    {
        /// <summary>
        /// Holds at most one Param_Brep. SetGhc adds one only while the list is empty, and
        /// afterwards reuses entry 0 to put the same parameter back into the document when it is no
        /// longer found there.
        /// </summary>
        List<Param_Brep> brepExist = new List<Param_Brep>();
        /// <summary>
        /// Returned by the ClippingBox override. It starts Empty and is replaced by the joined
        /// brep's bounding box at the end of each solve that runs to completion.
        /// </summary>
        BoundingBox clippingBox = BoundingBox.Empty;
        /// <summary>
        /// Non-null only in display mode 7, where DrawViewportMeshes draws it with a zebra preview.
        /// </summary>
        Mesh previewZebraMesh = new Mesh();
        /// <summary>
        /// Dashed segments of all control hoops, drawn in gold. Set to null when hoop display is
        /// switched off, so nothing is drawn.
        /// </summary>
        List<Line> previewOverrideLine = new List<Line>();
        /// <summary>
        /// Diameter labels for the hoops, one per circle, drawn in gold. Set to null together with
        /// the dashed lines.
        /// </summary>
        List<Text3d> previewOverrideText3d = new List<Text3d>();
        /// <summary>
        /// Set to the joined brep in modes 1 to 5 and to null otherwise. Whether it is drawn shaded
        /// or as wires depends on which of materialOverrideBrep and wireColor is set.
        /// </summary>
        Brep previewOverrideBrep = new Brep();
        /// <summary>
        /// Set only in mode 6, to a mesh built from the joined brep. It is drawn shaded with
        /// materialOverrideMesh.
        /// </summary>
        Mesh previewOverrideMesh = new Mesh();
        /// <summary>
        /// Color.Empty means no wire drawing. Mode 1 sets a colour so the brep is drawn as wires.
        /// Mode 7 sets black but leaves the brep null, so no wires appear.
        /// </summary>
        System.Drawing.Color wireColor = System.Drawing.Color.Empty;
        /// <summary>
        /// Material for shaded brep drawing, set in modes 2 to 5. A non-null value here also blocks
        /// the wire branch in DrawViewportMeshes.
        /// </summary>
        DisplayMaterial materialOverrideBrep = null;
        /// <summary>
        /// Material for the mode 6 mesh. The mesh is drawn only when both the mesh and this
        /// material are non-null.
        /// </summary>
        DisplayMaterial materialOverrideMesh = null;

        /// <summary> 创建组件 </summary>
        public CupCreateGhc() : base("杯子完整创建", "CupCreateComplete", "创建一个完整的杯子 Create a complete cup", "RENRITIA", "杯子") {; }

        /// <summary>
        /// Places the component in the secondary group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary> 在GH画布上操作 </summary>
        void SetGhc()
        {
            // Output 15 is the joined cup brep "BJ". The created parameter is placed 120 canvas
            // units to the right of it and 1 unit above, and takes it as its source.
            var objs = Params.Output[15];
            if (brepExist.Count > 0)
            {
                // A null result means the stored parameter is no longer part of the document. It
                // is then renamed, repositioned and added again. If it is still present, this
                // branch changes nothing.
                var panel = OnPingDocument().FindObject<Param_Brep>(brepExist[0].InstanceGuid, false);
                if (panel == null)
                {
                    brepExist[0].Name = objs.Name;
                    brepExist[0].NickName = objs.Name;
                    brepExist[0].Attributes.Pivot = new System.Drawing.PointF(objs.Attributes.Pivot.X + 120, objs.Attributes.Pivot.Y - 1f);
                    // The solution is expired once before the parameter is added and again after
                    // it has been wired to the output.
                    ExpireSolution(true);
                    OnPingDocument().AddObject(brepExist[0], false, int.MaxValue);
                    brepExist[0].AddSource(objs);
                    // When the canvas shows full names, the nickname is replaced by the full name,
                    // so the label reads the same as the output's name.
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        brepExist[0].NickName = brepExist[0].Name;
                    }
                    ExpireSolution(true);
                }
            }
            // Reached only when no parameter has been created yet. The new one is stored in
            // brepExist after wiring, so a later click takes the re-add branch above instead of
            // creating a second parameter.
            if (!(brepExist.Count > 0))
            {
                Param_Brep out01 = new Param_Brep();
                out01.CreateAttributes();
                out01.Name = objs.Name;
                out01.NickName = objs.Name;
                out01.Attributes.Pivot = new System.Drawing.PointF(objs.Attributes.Pivot.X + 120, objs.Attributes.Pivot.Y - 1f);
                ExpireSolution(true);
                OnPingDocument().AddObject(out01, false, int.MaxValue);
                out01.AddSource(objs);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    out01.NickName = out01.Name;
                }
                ExpireSolution(true);
                brepExist.Add(out01);
            }
        }

        /// <summary> 菜单中自动生成 </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // The single menu item appended by this component. Each click runs the handler below.
            ToolStripMenuItem batt = new ToolStripMenuItem 
            {
                Text = "自动展开电池"
            };
            // Each block runs only when its input has no source, so clicking again leaves inputs
            // that are already wired untouched. All positions are offsets in canvas units from the
            // target input's pivot.
            batt.Click += delegate {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // The panel text is the ToString of the first item in the first branch of the
                    // input's persistent data. This needs that data to exist, which the default
                    // interval registered for this input (0 to 150) provides.
                    if (Params.Input[1].SourceCount == 0) // 高度区间
                    {
                        var paramTar = Params.Input[1];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = paramTar.Name;
                        panel.NickName = paramTar.Name;
                        panel.Properties.DrawPaths = false;
                        var paramGhData = paramTar as GH_PersistentParam<GH_Interval>;
                        panel.SetUserText(paramGhData.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 110, paramTar.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        paramTar.AddSource(panel);
                    }
                    // Same panel set-up as above for the diameter interval, whose registered
                    // default is 60 to 83.
                    if (Params.Input[2].SourceCount == 0) // 直径区间
                    {
                        var paramTar = Params.Input[2];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = paramTar.Name;
                        panel.NickName = paramTar.Name;
                        panel.Properties.DrawPaths = false;
                        var paramGhData = paramTar as GH_PersistentParam<GH_Interval>;
                        panel.SetUserText(paramGhData.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 110, paramTar.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        paramTar.AddSource(panel);
                    }
                    // Same panel set-up for input 3, whose registered default interval is 0 to 0.
                    if (Params.Input[3].SourceCount == 0) // 旋转区间
                    {
                        var paramTar = Params.Input[3];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = paramTar.Name;
                        panel.NickName = paramTar.Name;
                        panel.Properties.DrawPaths = false;
                        var paramGhData = paramTar as GH_PersistentParam<GH_Interval>;
                        panel.SetUserText(paramGhData.PersistentData.Branches[0][0].Value.ToString());                        
                        panel.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 110, paramTar.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        paramTar.AddSource(panel);
                    }
                    // Same panel set-up for input 4, also defaulting to the interval 0 to 0.
                    if (Params.Input[4].SourceCount == 0) // 倾斜区间
                    {
                        var paramTar = Params.Input[4];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = paramTar.Name;
                        panel.NickName = paramTar.Name;
                        panel.Properties.DrawPaths = false;
                        var paramGhData = paramTar as GH_PersistentParam<GH_Interval>;
                        panel.SetUserText(paramGhData.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 110, paramTar.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        paramTar.AddSource(panel);
                    }
                    // Same panel set-up for input 5, also defaulting to the interval 0 to 0.
                    if (Params.Input[5].SourceCount == 0) // 平移区间
                    {
                        var paramTar = Params.Input[5];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = paramTar.Name;
                        panel.NickName = paramTar.Name;
                        panel.Properties.DrawPaths = false;
                        var paramGhData = paramTar as GH_PersistentParam<GH_Interval>;
                        panel.SetUserText(paramGhData.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 110, paramTar.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        paramTar.AddSource(panel);
                    }
                    // Inputs 6 to 10 get a UtiTListCreateGhc component instead of a panel, wired
                    // from its first output. The input's own default list is not copied into it
                    // here.
                    if (Params.Input[6].SourceCount == 0) // 高度表
                    {
                        var paramTar = Params.Input[6];
                        UtiTListCreateGhc create = new UtiTListCreateGhc();
                        create.CreateAttributes();
                        create.Name = paramTar.Name;
                        create.NickName = paramTar.Name;
                        create.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 290, paramTar.Attributes.Pivot.Y - 100);
                        doc.AddObject(create, false, int.MaxValue);
                        paramTar.AddSource(create.Params.Output[0]);
                    }
                    // Same list component as above, placed level with the input rather than 100
                    // units above it.
                    if (Params.Input[7].SourceCount == 0) // 直径表
                    {
                        var paramTar = Params.Input[7];
                        UtiTListCreateGhc create = new UtiTListCreateGhc();
                        create.CreateAttributes();
                        create.Name = paramTar.Name;
                        create.NickName = paramTar.Name;
                        create.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 290, paramTar.Attributes.Pivot.Y - 0);
                        doc.AddObject(create, false, int.MaxValue);
                        paramTar.AddSource(create.Params.Output[0]);
                    }
                    // Placed 100 units below the input. Input 8 has no registered default list.
                    if (Params.Input[8].SourceCount == 0) // 扭转表
                    {
                        var paramTar = Params.Input[8];
                        UtiTListCreateGhc create = new UtiTListCreateGhc();
                        create.CreateAttributes();
                        create.Name = paramTar.Name;
                        create.NickName = paramTar.Name;
                        create.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 290, paramTar.Attributes.Pivot.Y + 100);
                        doc.AddObject(create, false, int.MaxValue);
                        paramTar.AddSource(create.Params.Output[0]);
                    }
                    // Uses the same offset as the previous block, 290 left and 100 down from its
                    // own input.
                    if (Params.Input[9].SourceCount == 0) // 倾斜表
                    {
                        var paramTar = Params.Input[9];
                        UtiTListCreateGhc create = new UtiTListCreateGhc();
                        create.CreateAttributes();
                        create.Name = paramTar.Name;
                        create.NickName = paramTar.Name;
                        create.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 290, paramTar.Attributes.Pivot.Y + 100);
                        doc.AddObject(create, false, int.MaxValue);
                        paramTar.AddSource(create.Params.Output[0]);
                    }
                    // Same offset again, relative to input 10's pivot.
                    if (Params.Input[10].SourceCount == 0) // 平移表
                    {
                        var paramTar = Params.Input[10];
                        UtiTListCreateGhc create = new UtiTListCreateGhc();
                        create.CreateAttributes();
                        create.Name = paramTar.Name;
                        create.NickName = paramTar.Name;
                        create.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 290, paramTar.Attributes.Pivot.Y + 100);
                        doc.AddObject(create, false, int.MaxValue);
                        paramTar.AddSource(create.Params.Output[0]);
                    }
                    // Integer slider from 0 to 30, started at the persisted value (default 0). A
                    // value of 0 takes the automatic branch in SolveInstance, where V becomes
                    // twice the table length minus one.
                    if (Params.Input[11].SourceCount == 0) // 圆截面数量
                    {
                        var paramTar = Params.Input[11];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = paramTar.Name;
                        slider.NickName = paramTar.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 30;
                        slider.Slider.DecimalPlaces = 0;
                        var paramGhData = paramTar as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(paramGhData.PersistentData.Branches[0][0].Value );
                        slider.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 230, paramTar.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        paramTar.AddSource(slider);
                    }
                    // The maximum of 11 matches the upper clamp on the degree in SolveInstance, so
                    // the slider offers no value that would be cut back. A value of 0 again
                    // selects the automatic degree.
                    if (Params.Input[12].SourceCount == 0) // 基本体曲面次数
                    {
                        var paramTar = Params.Input[12];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = paramTar.Name;
                        slider.NickName = paramTar.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 11;
                        slider.Slider.DecimalPlaces = 0;
                        var paramGhData = paramTar as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(paramGhData.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 230, paramTar.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        paramTar.AddSource(slider);
                    }
                    // Adds a SectionSimCircleGhc and feeds its first output into the optional
                    // section input. Its name is left as created; only under full-name display are
                    // its nickname and all its parameter nicknames replaced with full names.
                    if (Params.Input[13].SourceCount == 0) // DM截面，S*
                    {
                        var paramTar = Params.Input[13];
                        SectionSimCircleGhc create = new SectionSimCircleGhc();
                        create.CreateAttributes();
                        create.Attributes.Pivot = new System.Drawing.PointF(paramTar.Attributes.Pivot.X - 290, paramTar.Attributes.Pivot.Y + 110);
                        doc.AddObject(create, false, int.MaxValue);
                        paramTar.AddSource(create.Params.Output[0]);
                        if (Grasshopper.CentralSettings.CanvasFullNames)
                        {
                            create.NickName = create.Name;
                            foreach (var inp in create.Params.Input)
                            {
                                inp.NickName = inp.Name;
                            }
                            foreach (var inp in create.Params.Output)
                            {
                                inp.NickName = inp.Name;
                            }
                        }
                    }
                    // Runs after all inputs are wired: attaches the brep parameter to output 15
                    // and then re-solves.
                    SetGhc();
                    ExpireSolution(true);
                }
            };
            // The item is appended after the menu entries that Grasshopper supplies.
            menu.Items.Add(batt);
        }

        /// <summary> 创建输入端子 </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input indexes follow the order of these calls. SolveInstance, the menu handler and
            // the pManager[...] lines below all refer to them by number, so inserting or
            // reordering a call shifts every later index.
            pManager.AddPlaneParameter("作业面", "BP", "The base plane where the object will be located", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntervalParameter("高度范围", "RE", "The range of elevations", GH_ParamAccess.item, new Interval(0, 150));
            pManager.AddIntervalParameter("直径范围", "RD", "The range of diameters", GH_ParamAccess.item, new Interval(60, 83));
            pManager.AddIntervalParameter("扭转范围", "RR", "The range of rotation", GH_ParamAccess.item, new Interval(0, 0));
            pManager.AddIntervalParameter("倾角范围", "RSl", "The range of slant", GH_ParamAccess.item, new Interval(0, 0));
            pManager.AddIntervalParameter("平移范围", "RSh", "The range of shear", GH_ParamAccess.item, new Interval(0, 0));
            // Default elevation stations, nine values rising from 0 to 1. They pair with the nine
            // diameter values on the next line, and SolveInstance rejects lists of unequal length.
            pManager.AddNumberParameter("高度表", "tE", "The parameters of elevations (0 to 1)", GH_ParamAccess.list, new List<double>(9) { 0.0, 0.07, 0.15, 0.26, 0.41, 0.55, 0.74, 0.91, 1.00 });
            pManager.AddNumberParameter("直径表", "tD", "The parameters of diameters (0 to 1)", GH_ParamAccess.list, new List<double>(9) { 0.6, 0.76, 0.0, 0.0, 0.1, 0.4, 1.0, 1.0, 0.93 });
            // Inputs 8 to 10 have no default. When they are empty, SolveInstance fills each with
            // 0.5 once per elevation entry.
            pManager.AddNumberParameter("扭转表", "tR", "The parameters of rotation (0 to 1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("倾角表", "tSl", "The parameters of t_Slant (0 to 1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("平移表", "tSh", "The parameters of t_Shear (0 to 1)", GH_ParamAccess.list);
            // The default of 0 lets SolveInstance derive V from the table length. Input 12
            // likewise derives the degree from V.
            pManager.AddIntegerParameter("段数V", "V", "The count of control points along v direction. It will automatical set to single spin when the value <= 0.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("曲面阶数", "D", "The degree of basic surface. It will automatical set to (2 * v - 1) when the value <= 0.", GH_ParamAccess.item, 0);
            // Read without a success check in SolveInstance. It stays null when nothing is
            // connected and is passed to DM_Cup that way.
            pManager.AddGenericParameter("DM截面*", "S*", "Optional input to replace circle section", GH_ParamAccess.item);
            pManager.AddCurveParameter("中线轨道*", "R*", "The curve as pipe rail", GH_ParamAccess.item);
            pManager.AddIntegerParameter("外底构造线数", "NOut", "The count of bottom courves)", GH_ParamAccess.item, 13);
            pManager.AddNumberParameter("外底中岛缩小", "CFOut", "The minimal scale factor of bottom center ring", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("外底底足下沉", "BSOut", "The millimeters to adjust the lowest position of bottom", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("外底中岛抬高", "CLOut", "The millimeters to lift center of bottom", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("外底周圈坡度", "BFOut", "The factor to adjust bottom slope range", GH_ParamAccess.item, 0.5);
            pManager.AddIntegerParameter("内底构造线数", "NIn", "The count of inner bottom curves)", GH_ParamAccess.item, 5);
            pManager.AddNumberParameter("内底高度", "EIn", "The millimeters of inner cup bottom elevation", GH_ParamAccess.item, 7.0);
            pManager.AddNumberParameter("内底圆角", "FRIn", "The millimeters of inner bottom fillet distance", GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("内底中岛缩小", "CFIn", "The minimal scale factor of Inner bottom center ring", GH_ParamAccess.item, 0.8);
            pManager.AddNumberParameter("壁厚", "WT", "The thickness of wall", GH_ParamAccess.item, 3.0);
            pManager.AddNumberParameter("壁厚变化", "WTFa", "The factor of inner shape taper", GH_ParamAccess.item, 0.0);
            pManager.AddIntegerParameter("沿口细分数", "NRim", "The count of rim top curves", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("沿口抬高", "LRim", "The millimeter to lift the top of rim", GH_ParamAccess.item, 0.0);
            // Must be greater than zero. The value goes to DM_Cup as its last constructor
            // argument.
            pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item, 0.000001);
            pManager.AddBooleanParameter("合缝朝东", "AS", "True = Align seam to east", GH_ParamAccess.item, true);
            // Passed straight to ComputeCup. The named values added below label 0 and 1 in the
            // parameter's menu.
            pManager.AddIntegerParameter("构建模式", "ICM", "Mode: 0 - Curve scale, 1 - Brep scale", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算容积", "V", "The switch of volume computing", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("控制环显示", "H", "The switch of control hoop display", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("标注显示", "D", "The switch of dimension", GH_ParamAccess.item, false);
            // Clamped to 0..7 in SolveInstance. The value chooses which preview fields are filled.
            pManager.AddIntegerParameter("显示模式", "M", "0 - Null, 1 - Outline, 2 - Plaster, 3 - Steel, 4 - Plastic, 5 - Glass(fast), 6 - Glass(slow), 7 - Zebra(slower)", GH_ParamAccess.item, 2);
            // The list is scanned for LicenseStatus.CUP or FULL. Without either, the rotation,
            // slant and shear ranges are forced to zero.
            pManager.AddGenericParameter("证书", "L", "License", GH_ParamAccess.list);

            ((IGH_PreviewObject)pManager[0]).Hidden = true;
            // Optional inputs raise no missing-data warning. For inputs 8 to 10, SolveInstance
            // supplies 0.5 fallbacks.
            pManager[8].Optional = true; // 扭转
            pManager[9].Optional = true; // 倾角
            pManager[10].Optional = true; // 平移
            pManager[11].Optional = true; // 构造线数目
            pManager[12].Optional = true; // 曲面阶数
            pManager[13].Optional = true; // S
            pManager[14].Optional = true; // R
            // Optional so the component still solves with no license connected, falling back to
            // the restricted mode.
            pManager[35].Optional = true; // 证书

            // The cast depends on index 30 being the integer mode parameter registered above.
            var pmInt30 = (Param_Integer)pManager[30];
            pmInt30.AddNamedValue("0 - 缩放构造线", 0);
            pmInt30.AddNamedValue("1 - 缩放基本体", 1);

            // Index 34 is the display-mode integer. Its eight named values mirror the eight cases
            // of the preview switch in SolveInstance.
            var pmInt34 = (Param_Integer)pManager[34];
            pmInt34.AddNamedValue("0 - 不显示", 0);
            pmInt34.AddNamedValue("1 - 轮廓线", 1);
            pmInt34.AddNamedValue("2 - 石膏", 2);
            pmInt34.AddNamedValue("3 - 不锈钢", 3);
            pmInt34.AddNamedValue("4 - 塑料", 4);
            pmInt34.AddNamedValue("5 - 玻璃（快）", 5);
            pmInt34.AddNamedValue("6 - 玻璃（慢）", 6);
            pmInt34.AddNamedValue("7 - 斑马纹", 7);
        }

        /// <summary> 创建输出端子 </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output indexes follow this order. SolveInstance writes by index, SetGhc reads index
            // 15, and the preview code unhides by position.
            pManager.AddCircleParameter("控制环表", "CHs", "The group of hoops controlling the basic shape", GH_ParamAccess.list);
            pManager.AddNumberParameter("高度表", "Es", "The list of elevation of basic curves", GH_ParamAccess.list);
            pManager.AddNumberParameter("半径表", "Rs", "The list of radius of basic curves", GH_ParamAccess.list);
            pManager.AddPlaneParameter("平面表", "Pls", "The planes of basic curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线表", "Cs", "The curves make the basic surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("杯子基本体", "BB", "The basic surface", GH_ParamAccess.item);
            pManager.AddCurveParameter("外底曲线表", "CsOut", "The curves make the outer bottom surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("外底周圈", "BnCOut", "The outer bottom brep with no center", GH_ParamAccess.item);
            pManager.AddBrepParameter("外底中岛", "BC", "The outer bottom center brep face", GH_ParamAccess.item);
            pManager.AddBrepParameter("外底组合", "BJOut", "The outer bottom brep", GH_ParamAccess.item);
            pManager.AddCurveParameter("内壁曲线表", "CsIn", "The curves make the inner surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("内壁基本体", "BBIn", "The inner brep with no bottom", GH_ParamAccess.item);
            pManager.AddBrepParameter("内壁组合", "BJIn", "The inner brep with sealing inner bottom center", GH_ParamAccess.item);
            pManager.AddCurveParameter("沿口曲线表", "CsRim", "The curves make the rim surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("沿口曲面", "BR", "The rim brep", GH_ParamAccess.item);
            // The joined brep at index 15. SetGhc wires its parameter here, and it is the geometry
            // used for every display mode and for the clipping box.
            pManager.AddBrepParameter("杯子组合", "BJ", "The joined brep with no fillet", GH_ParamAccess.item);
            pManager.AddBrepParameter("容积实体", "BV", "The inner volume brep", GH_ParamAccess.item);
            pManager.AddNumberParameter("容积", "V", "The volume of cup", GH_ParamAccess.item);
            pManager.AddGenericParameter("标注正视", "DF", "Dimension on front view plane", GH_ParamAccess.list);
            pManager.AddGenericParameter("标注俯视", "DV", "Dimension on top view plane", GH_ParamAccess.list);
            pManager.AddCurveParameter("顶部边缘表", "ETs", "The outer and inner top edges", GH_ParamAccess.item);
            // The DM_Cup object built in SolveInstance, passed out as generic data.
            pManager.AddGenericParameter("DM杯子", "DM_C", "The cup of DM_Cup class", GH_ParamAccess.item);
        }

        /// <summary> 求解 </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Locals start empty, zero or NaN. Every required GetData below returns on failure, so
            // these starting values never reach DM_Cup for those inputs.
            Plane bp = new Plane();
            Interval re = new Interval();
            Interval rd = new Interval();
            Interval rr = new Interval();
            Interval rsl = new Interval();
            Interval rsh = new Interval();
            List<double> t_e = new List<double>();
            List<double> t_d = new List<double>();
            List<double> t_r = new List<double>();
            List<double> t_sl = new List<double>();
            List<double> t_sh = new List<double>();
            int v = 0;
            int d = 0;
            DM_Section s = null;
            Curve r = null;
            int nout = 0;
            double cfout = double.NaN;
            double bsout = double.NaN;
            double cLO = double.NaN;
            double bfo = double.NaN;
            int nin = 0;
            double ein = double.NaN;
            double fr = double.NaN;
            double cfin = double.NaN;
            double wt = double.NaN;
            double waFin = double.NaN;
            int nr = 0;
            double ltr = double.NaN;
            double tol = double.NaN;
            bool asmr = false;
            int icm = 0;
            bool cv = false;
            bool ch = false;
            bool cd = false;
            int iem = 0;
            List<LicenseStatus> ls = new List<LicenseStatus>();

            // Inputs are read in index order. Any failed read or failed check returns at once,
            // leaving all outputs of this iteration empty.
            if (!DA.GetData(0, ref bp)) { return; } 
            if (!bp.IsValid) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input BasePlane is not valid."); return; }
            if (!DA.GetData(1, ref re)) { return; }
            if (!DA.GetData(2, ref rd)) { return; }
            // Both ends of the diameter interval must be above zero. The check does not look at
            // their order.
            if (rd.T0 <= 0 || rd.T1 <= 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input diameter should be positive, not including zero."); return; }
            if (!DA.GetData(3, ref rr)) { return; }
            if (!DA.GetData(4, ref rsl)) { return; }
            if (!DA.GetData(5, ref rsh)) { return; }
            // Every table value must lie in the closed range 0 to 1. One value such as 1.2 stops
            // the solve with an error.
            if (!DA.GetDataList(6, t_e)) { return; }
            foreach (var te in t_e)
            {
                if (te < 0 || te > 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input t_Elevation parameters should be between [0, 1].");
                    return;
                }
            }
            if (!DA.GetDataList(7, t_d)) { return; }
            foreach (var td in t_d)
            {
                if (td < 0 || td > 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input t_Diameter parameters should be between [0, 1].");
                    return;
                }
            }
            // With no source and no persistent data the read fails, and the list is filled with
            // 0.5 once per elevation entry. Nine elevations give nine 0.5 values, which pass the
            // range check below.
            if (!DA.GetDataList(8, t_r)) 
            {
                for (int i = 0; i < t_e.Count; i++)
                {
                    t_r.Add(0.5);
                }
            }
            foreach (var tr in t_r)
            {
                if (tr < 0 || tr > 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input t_Rotation parameters should be between [0, 1].");
                    return;
                }
            }
            if (!DA.GetDataList(9, t_sl))
            {
                for (int i = 0; i < t_e.Count; i++)
                {
                    t_sl.Add(0.5);
                }
            }
            foreach (var tslant in t_sl)
            {
                if (tslant < 0 || tslant > 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input t_Slant parameters should be between [0, 1].");
                    return;
                }
            }
            if (!DA.GetDataList(10, t_sh))
            {
                for (int i = 0; i < t_e.Count; i++)
                {
                    t_sh.Add(0.5);
                }
            }
            foreach (var tshear in t_sh)
            {
                if (tshear < 0 || tshear > 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input t_Shear parameters should be between [0, 1].");
                    return;
                }
            }
            // At least two stations are needed, and all five tables must have the same length. For
            // example, nine elevations with eight diameters are rejected.
            if (t_e.Count < 2 || t_d.Count < 2 || t_r.Count < 2 || t_sl.Count < 2 || t_sh.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input lists 't_Elelation', 't_Diameter', 't_Rotation', 't_Slant' and 't_Shear' should have two members at least.");
                return;
            }
            if (!(t_e.Count == t_d.Count && t_e.Count == t_r.Count && t_e.Count == t_sl.Count && t_e.Count == t_sh.Count))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Item count of input lists 't_Elelation', 't_Diameter', 't_Rotation', 't_Slant' and 't_She' should be equal.");
                return;
            }
            if (!DA.GetData(11, ref v)) { return; }
            // Automatic V is twice the station count minus one, so nine stations give 17. Any V
            // below the station count is raised to it, so V = 5 with nine stations becomes 9.
            if (v <= 0) { v = 2 * t_e.Count - 1; }
            if(v < t_e.Count) { v = t_e.Count; }
            if (!DA.GetData(12, ref d)) { return; }
            // Automatic degree is 2 × V − 1, capped at 11. For example, V = 17 gives 33, which is
            // cut to 11, while V = 3 gives 5.
            if (d <= 0) { d = 2 * v - 1; }
            d = Math.Min(11, d);

            // The success results are ignored for both optional inputs. The section and rail stay
            // null when nothing is supplied.
            DA.GetData(13, ref s); // DM截面
            DA.GetData(14, ref r); // 加强轨道

            // Range rules: at least one outer bottom curve, a positive outer offset factor, and a
            // slope factor strictly between 0 and 1.
            if (!DA.GetData(15, ref nout)) { return; }
            if (nout < 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input OuterBtmCrvsCount should be larger than 0."); return; }
            if (!DA.GetData(16, ref cfout)) { return; }
            if (cfout <= 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input OuterBtmOffsetFactor should be larger than 0."); return; }
            if (!DA.GetData(17, ref bsout)) { return; }
            if (!DA.GetData(18, ref cLO)) { return; }
            if (!DA.GetData(19, ref bfo)) { return; }
            if (bfo <= 0 || bfo >= 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input OutBtmSlopeFactor should be between (0, 1)."); return; }
            // Needs at least two inner bottom curves. The inner offset factor may be 0 but must
            // stay below 1.
            if (!DA.GetData(20, ref nin)) { return; }
            if (nin < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input InnerBtmCrvsCount should be larger than 1."); return; }
            if (!DA.GetData(21, ref ein)) { return; }
            if (!DA.GetData(22, ref fr)) { return; }
            if (!DA.GetData(23, ref cfin)) { return; }
            if (cfin < 0 || cfin >= 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input InnerBtmOffsetFactor should be between [0, 1)."); return; }
            // Wall thickness must be greater than zero. The rim lift must not be negative.
            if (!DA.GetData(24, ref wt)) { return; }
            if (wt <= 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input Thickness should not be negtive number."); return; }
            if (!DA.GetData(25, ref waFin)) { return; }
            if (!DA.GetData(26, ref nr)) { return; }
            if (nr < 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input RimCrvsCount should not be negtive number."); return; }
            if (nr % 2 != 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input RimCrvsCount should be even number."); }
            if (!DA.GetData(27, ref ltr)) { return; }
            if (ltr < 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input RimTopLift should not be negtive number."); return; }
            // A zero or negative tolerance is rejected before any geometry is computed.
            if (!DA.GetData(28, ref tol)) { return; }
            if (tol <= 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input Tolerance should be larger than 0."); return; }

            if (!DA.GetData(29, ref asmr)) { return; }
            if (!DA.GetData(30, ref icm)) { return; }           
            if (!DA.GetData(31, ref cv)) { return; }
            if (!DA.GetData(32, ref ch)) { return; }
            if (!DA.GetData(33, ref cd)) { return; }
            if (!DA.GetData(34, ref iem)) { return; }
            // Keeps the display mode within the switch cases, so 9 becomes 7 and −1 becomes 0.
            iem = Math.Max(0, Math.Min(7, iem));
            // The result is ignored. An empty list simply means no license entry was found.
            DA.GetDataList(35, ls); // 证书

            // 许可
            bool flag = true;
            // flag stays true unless at least one entry is CUP or FULL. It then drives both the
            // warning and the zeroed ranges below.
            for (int i = 0; i < ls.Count; i++)
            {
                if (ls[i] == LicenseStatus.CUP || ls[i] == LicenseStatus.FULL)
                {
                    flag = false;
                    break;
                }
            }
            if (flag) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"试用版不能调整扭转、倾角和平移参数。DEMO version can't change rotation, slant and shear."); }

            // 求解
            var testE = t_e.ToArray();
            var testD = t_d.ToArray();
            var testR = t_r.ToArray();
            var testSl = t_sl.ToArray();
            var testSh = t_sh.ToArray();
            // Without a license the three ranges become zero-length intervals before the cup is
            // built, overriding inputs 3 to 5.
            if(flag) // 没有许可
            {
                rr = new Interval(0.0, 0.0);
                rsl = new Interval(0.0, 0.0);
                rsh = new Interval(0.0, 0.0);
            }
            // The constructor's argument order differs from the input order: the slope factor bfo
            // comes before the sink bsout, and the lift cLO comes after it.
            var cup = new DM_Cup(bp, re, rd, rr, rsl, rsh, testE, testD, testR, testSl, testSh, v, d, 
                s, r, 
                nout, cfout, bfo, bsout, cLO, 
                nin, ein, fr, cfin, 
                wt, waFin, 
                nr, ltr,
                tol);
            // ComputeCup receives the seam and mode switches and fills every out value. The lists
            // cs, csIn and pls are indexed below by first and last element.
            bool success = cup.ComputeCup(asmr, icm, 
                out List<Circle> chs,
                out List<double> es, out List<double> rs, 
                out List<Plane> pls, out List<Curve> cs, out Brep bb, 
                out List<Curve> csOut, out Brep bncOut, out Brep bc, out Brep bjOut, 
                out List<Curve> csIn, out Brep bbIn, out Brep bjIn, 
                out List<Curve> csr, out Brep br, out Brep bj, out Brep bv
            );
            // On failure all outputs are left unset and the preview fields keep their values from
            // the previous solve.
            if (!success) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"FAILED"); return; }          

            // 容积
            double volume = double.NaN;
            // The volume stays NaN unless the switch is on and bv is a closed solid. Output 17
            // carries NaN in the other cases.
            if (cv)
            {
                if (success && bv.IsSolid) { volume = new DM_Brep().ComputeCupVolume(bv); }
                else { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"The VolBrep is not a closed brep."); }
            }

            // 上下边线
            List<Curve> curveTopBtm = new List<Curve> { cs[cs.Count - 1], csIn[csIn.Count - 1] };

            // 注释
            List<object> sug = new List<object>();
            // svg collects front-view items plus the volume text and goes to output 18. sug
            // collects top-view items and goes to output 19.
            List<object> svg = new List<object>();
            if (cd)
            {
                //将bb转换为box
                BoundingBox boxCup = bb.GetBoundingBox(true);
                // Fixed drawing constants in millimetres: an axis offset of 30, a text size of 4,
                // a text gap of 6, a width factor of 1.2 and zero decimal places.
                double height = 30; // 尺寸标注轴向之间的偏移距离，单位mm
                double textOffXY = 4;  // 字体大小，单位mm
                double textOffXZ = textOffXY + 2; // 字位距离尺寸线的偏移距离，单位mm
                double textDis = 1.2; // 文字宽度距离倍数
                string unitString = "mm"; // 单位，如"mm"与"毫米"，注意公制单位米为"m"与"米"
                int Precision = 0; // 小数点后的精度为0位，比如102.56mm为103mm
                DM_Dimension dmd = new DM_Dimension(textOffXY, textOffXZ, textDis, unitString, Precision);
                // diXZX from the first call is reused later to push the volume dimension and the
                // volume text further out along X. Each item list is added only when its call
                // reports success.
                bool sugs = dmd.LinearDimTX(boxCup, height, out double diXZX, out DM_Text drt0, out List<NurbsCurve> drc0, out List<object> sug0);
                bool sugs1 = dmd.LinearDimTY(boxCup, height, out double diXZY, out DM_Text drt1, out List<NurbsCurve> drc1, out List<object> sug1);
                if (sugs) { sug.AddRange(sug0); }
                if (sugs1) { sug.AddRange(sug1); }

                //标注容积
                Point3d po = pls[0].Origin; //第一个直径控制线所在的平面的中心点
                // The first and last planes' origins are the ends of the control-curve stack, so
                // this dimension spans from the first control curve to the last.
                Point3d pn = pls[pls.Count - 1].Origin; //最后一个直径控制线所在的平面的中心点
                DM_Dimension dme = new DM_Dimension(textOffXY, textOffXZ, textDis, unitString, Precision);
                // diXZY is overwritten by each of these calls and never read afterwards. Only the
                // returned lists are used.
                bool sugv = dme.LinearDim2PtsFZSimple(po, pn, height + 0.5 * diXZX, out diXZY, out List<object> sug2);
                Curve c01 = cs[0];
                Curve c02 = cs[cs.Count - 1];
                // The boxes of the first and last basic curves are dimensioned at offset 0, and
                // the whole cup box at offset 30.
                bool sugs2 = dme.LinearDimFX(c01.GetBoundingBox(true), 0, out diXZY, out DM_Text drt2, out List<NurbsCurve> drc2, out List<object> sug3);
                bool sugs3 = dme.LinearDimFX(c02.GetBoundingBox(true), 0, out diXZY, out DM_Text drt3, out List<NurbsCurve> drc3, out List<object> sug4);
                bool sugs4 = dme.LinearDimFX(boxCup, height, out diXZY, out DM_Text drt4, out List<NurbsCurve> drc4, out List<object> sug5);

                //显示容积
                List<DM_Text> drtv = new List<DM_Text>();
                // The plane's x-axis points toward (1,0,0) and its y-axis toward (0,0,1), giving
                // the world XZ plane, so the text stands upright in the front view.
                Plane plv = new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 0, 1)); // 标注主平面
                // The origin sits at the box centre in X and Y at the bottom height. It is shifted
                // along X by 30 + 0.5 × diXZX and raised by 4 × 2.2 = 8.8.
                plv.Origin = new Point3d(boxCup.Center.X, boxCup.Center.Y, boxCup.Min.Z) + new Vector3d(height + 0.5 * diXZX, 0, textOffXY * 2.2);
                // Uses the default ToString. When no volume was computed, the text reads "NaNml".
                Text3d text3dplv = new Text3d(volume.ToString() + "ml", plv, textOffXY);
                drtv.Add(new DM_Text(text3dplv));

                if (sugv) { svg.AddRange(sug2); }
                if (sugs2) { svg.AddRange(sug3); }
                if (sugs3) { svg.AddRange(sug4); }
                if (sugs4) { svg.AddRange(sug5); }
                svg.AddRange(drtv); // 容积字
            }

            // 输出
            DA.SetDataList(0, chs);
            DA.SetDataList(1, es);
            DA.SetDataList(2, rs);
            DA.SetDataList(3, pls);
            DA.SetDataList(4, cs);
            DA.SetData(5, bb);
            DA.SetDataList(6, csOut);
            DA.SetData(7, bncOut);
            DA.SetData(8, bc);
            DA.SetData(9, bjOut);
            DA.SetDataList(10, csIn);
            DA.SetData(11, bbIn);
            DA.SetData(12, bjIn);
            DA.SetDataList(13, csr);
            DA.SetData(14, br);
            DA.SetData(15, bj);
            DA.SetData(16, bv);
            DA.SetData(17, volume);
            DA.SetDataList(18, svg); // 正视尺寸，含容积
            DA.SetDataList(19, sug); // 俯视尺寸
            // The last outer curve and the last inner curve from ComputeCup.
            DA.SetDataList(20, curveTopBtm); // 两个上边线 
            // The same DM_Cup instance that produced the geometry, passed on for downstream
            // components.
            DA.SetData(21, cup);

            // 预览
            List<IGH_PreviewObject> pps = new List<IGH_PreviewObject>();
            // Hides the preview of every previewable output. pps holds only those outputs, so its
            // positions count previewable outputs, not Params.Output indexes.
            foreach (var o in Params.Output)
                if (o is IGH_PreviewObject)
                {
                    IGH_PreviewObject p = o as IGH_PreviewObject;
                    p.Hidden = true;
                    pps.Add(p);
                }
            // Turns preview back on for the entries at positions 15 and 16 of that filtered list.
            pps[15].Hidden = false; // BJ
            pps[16].Hidden = false; // BV

            // Every case assigns all six preview fields, so nothing from the previous mode
            // survives. DrawViewportMeshes then picks a drawing path from which fields are
            // non-null or non-empty.
            switch (iem)
            {
                case 0: // 0 - 不显示
                    previewOverrideBrep = null;
                    previewOverrideMesh = null;
                    wireColor = System.Drawing.Color.Empty;
                    materialOverrideBrep = null;
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                // Wire-only mode: a colour is set and no material, so only the wire branch in
                // DrawViewportMeshes fires.
                case 1: // 1 - 轮廓线  
                    previewOverrideBrep = bj;
                    previewOverrideMesh = null;
                    wireColor = System.Drawing.Color.FromArgb(64, 114, 120);
                    materialOverrideBrep = null;
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                // Modes 2 to 5 differ only in the DM_Material preset. A brep material with an
                // Empty wire colour selects the shaded-brep branch.
                case 2: // 2 - 石膏
                    previewOverrideBrep = bj;
                    previewOverrideMesh = null;
                    wireColor = System.Drawing.Color.Empty;
                    materialOverrideBrep = new Rhino.Display.DisplayMaterial(new DM_Material().Plaster());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                case 3: // 3 - 不锈钢
                    previewOverrideBrep = bj;
                    previewOverrideMesh =  null;
                    wireColor = System.Drawing.Color.Empty;
                    materialOverrideBrep = new Rhino.Display.DisplayMaterial(new DM_Material().Steel());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                case 4: // 4 - 塑料
                    previewOverrideBrep = bj;
                    previewOverrideMesh = null;
                    wireColor = System.Drawing.Color.Empty;
                    materialOverrideBrep = new Rhino.Display.DisplayMaterial(new DM_Material().Plastic());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                case 5: // 5 - 玻璃（快）
                    previewOverrideBrep = bj;
                    previewOverrideMesh = null;
                    wireColor = System.Drawing.Color.Empty;
                    materialOverrideBrep = new Rhino.Display.DisplayMaterial(new DM_Material().Glass());
                    materialOverrideMesh = null;
                    previewZebraMesh = null;
                    break;
                // Builds a mesh from the joined brep with argument 0.06 and shades it with the
                // glass preset, instead of shading the brep directly.
                case 6: // 6 - 玻璃（慢）
                    previewOverrideBrep = null;
                    previewOverrideMesh = new DM_Mesh().CreateFromBrep(bj, 0.06);
                    wireColor = System.Drawing.Color.Empty;
                    materialOverrideBrep = null;
                    materialOverrideMesh = new Rhino.Display.DisplayMaterial(new DM_Material().Glass());
                    previewZebraMesh = null;
                    break;
                // Builds a mesh with argument 0.02 for the zebra preview. The black wire colour
                // has no effect because the brep field is null.
                case 7: // 7 - 斑马纹
                    previewOverrideBrep = null;
                    previewOverrideMesh = null;
                    wireColor = System.Drawing.Color.Black;
                    materialOverrideMesh = null;
                    materialOverrideBrep = null;
                    previewZebraMesh = new DM_Mesh().CreateFromBrep(bj, 0.02);
                    break;
            }

            // 绘制控制环
            if (ch)
            {
                // Dash spacing is 1.8% of the average hoop circumference. For example,
                // circumferences of 188.5 and 260.8 average 224.65, giving a spacing of about
                // 4.04.
                double dRadiusAll = 0; // 计算平均周长，并取1.8%为虚线间距
                for (int i = 0; i < chs.Count; i++)
                {
                    double circleLength = chs[i].Circumference;
                    dRadiusAll += circleLength;
                }
                double dashDis = dRadiusAll / chs.Count * 0.018;
                List<Line> lineGrp = new List<Line>();
                foreach (Circle circle in chs)
                {
                    Curve crv = circle.ToNurbsCurve();
                    List<Line> lines = new DM_Curve().DashLine(crv, dashDis);
                    // If DashLine returns null, the solve ends here. Outputs are already set, but
                    // the hoop previews and the clipping box keep their previous values.
                    if (lines == null) { return; }
                    lineGrp.AddRange(lines);
                }
                previewOverrideLine = lineGrp;
                List<Text3d> txtall = new List<Text3d>();
                // Each label is two spaces, the hoop index in brackets, and the diameter rounded
                // to a whole number. For example, radius 41.26 gives 82.52, shown as "  [3] 83".
                for (int i = 0; i < chs.Count; i++)
                {
                    Plane pl00 = new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 0, 1));
                    // The text sits on an XZ-oriented plane at the circle's +X side, 2 units below
                    // its centre, with height 4.
                    pl00.Origin = chs[i].Center + new Vector3d(chs[i].Radius, 0, -2);
                    double numB = chs[i].Radius * 2;
                    numB = Math.Round(numB, 0);
                    Text3d t3 = new Text3d("  [" + i.ToString() + "] " + numB.ToString(), pl00, 4);
                    txtall.Add(t3);
                }
                previewOverrideText3d = txtall;

            } else
            {
                // Clearing both lists stops DrawViewportMeshes from drawing hoops left over from
                // an earlier solve.
                previewOverrideLine = null;
                previewOverrideText3d = null;
            }

            // 扩展标志盒的大小
            clippingBox = bj.GetBoundingBox(false);
        }      

        /// <summary>
        /// Grasshopper uses this box for viewport clipping. It is the joined brep's box from the
        /// last completed solve, computed with accuracy switched off.
        /// </summary>
        public override BoundingBox ClippingBox => clippingBox;

        /// <summary>
        /// Draws, in order: hoop dashes, hoop labels, zebra mesh, shaded brep, brep wires, shaded
        /// mesh. Each step draws only when its fields were set by the last solve.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if(previewOverrideLine != null) // 如果预览几何体不为空
            {
                foreach (Line ln in previewOverrideLine) args.Display.DrawLine(ln, System.Drawing.Color.Gold, 0);
            }
            if(previewOverrideText3d != null)
            {
                foreach (Text3d t3 in previewOverrideText3d) args.Display.Draw3dText(t3, System.Drawing.Color.Gold);
            }
            if(previewZebraMesh != null)
            {
                args.Display.DrawZebraPreview(previewZebraMesh, System.Drawing.Color.White);
            }
            // Shaded brep only when a material is set and the wire colour is Empty, which holds in
            // modes 2 to 5.
            if (previewOverrideBrep != null && materialOverrideBrep != null && wireColor == System.Drawing.Color.Empty)
            {
                args.Display.DrawBrepShaded(previewOverrideBrep, materialOverrideBrep);
            }
            // Wires only when a colour is set and there is no brep material, which holds only in
            // mode 1.
            if (previewOverrideBrep != null && wireColor != System.Drawing.Color.Empty && materialOverrideBrep == null)
            {
                args.Display.DrawBrepWires(previewOverrideBrep, wireColor, -1);
            }
            // Shaded mesh, which only mode 6 sets up together with its glass material.
            if (previewOverrideMesh != null && materialOverrideMesh != null)
            {
                args.Display.DrawMeshShaded(previewOverrideMesh, materialOverrideMesh);
            }
        }
             
        /// <summary>
        /// No icon is supplied.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;        
        /// <summary>
        /// Grasshopper uses this GUID to identify the component type in saved documents, so it must
        /// stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{fea24e95-17a4-473c-b295-675784164565}");

    }
}
