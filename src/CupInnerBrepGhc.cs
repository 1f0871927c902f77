/*
 * Builds the inner wall of a cup as a Grasshopper component, either by scaling construction curves
 * (mode 0) or by scaling the basic brep (mode 1); the geometry work is handed to DM_Cup and the
 * DM_Brep and DM_Curve helpers. SolveInstance reads and checks the inputs, copies the inner-wall
 * settings onto a DM_Cup, and builds geometry only when Run is true. It then writes curves, breps,
 * edge curves, volume and the cup object to the outputs and hides every preview except the sealed
 * brep. A context menu item attaches panels and toggles to unconnected inputs and places a rim
 * component and a brep parameter downstream. The rimExist and brepExist lists remember those
 * placed objects, so later clicks put the same instances back instead of creating new ones.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;

namespace RENRITIA.DMComponent
{
    public class CupInnerBrepGhc : GH_Component
    {
        /// <summary>
        /// Holds the rim component created from the menu; only index 0 is ever read, and one is
        /// added only when the list is empty.
        /// </summary>
        private List<CupRimBrepGhc> rimExist = new List<CupRimBrepGhc>();
        /// <summary>
        /// Holds the brep parameter created from the menu, with the same single-entry use as
        /// rimExist.
        /// </summary>
        public List<Param_Brep> brepExist = new List<Param_Brep>();

        /// <summary>
        /// Registers the display name, nickname, description, category "RENRITIA" and subcategory
        /// under which the component appears on the toolbar.
        /// </summary>
        public CupInnerBrepGhc() : base("杯子内壁", "CupInnerBrep",
            "创建一个杯子内壁 Create a cup inner brep. Input mark with * is opinion.",
            "RENRITIA", "杯子")
        { }

        /// <summary>
        /// Places the component in the secondary group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        #region Add Componnent
        private void SetRim(CupRimBrepGhc component, int output)
        {
            // Positions the rim component 240 units right of and 70 units below the pivot of the
            // output it will listen to.
            component.Attributes.Pivot = new PointF((float)Params.Output[output].Attributes.Pivot.X + 240, (float)Params.Output[output].Attributes.Pivot.Y + 70);
            OnPingDocument().AddObject(component, false, int.MaxValue);
            // Wires two consecutive outputs into the rim's first two inputs; the menu passes 3, so
            // ETO (outer top edge) feeds input 0 and ETI (inner top edge) feeds input 1.
            component.Params.Input[0].AddSource(Params.Output[output]);
            component.Params.Input[1].AddSource(Params.Output[output + 1]);
            // When the canvas shows full names, copies each Name to its NickName so the new
            // component matches that setting.
            if (CentralSettings.CanvasFullNames)
            {
                component.NickName = component.Name;
                foreach (IGH_Param input in component.Params.Input)
                    input.NickName = input.Name;
                foreach (IGH_Param output2 in component.Params.Output)
                    output2.NickName = output2.Name;
            }
            // Expires this component so the new wiring takes part in the next solution.
            ExpireSolution(true);
        }
        /// <summary>
        /// Adds a brep parameter named after the output it listens to and placed 80 units to its
        /// right at the same height; the menu passes 2, the BJ sealed inner brep.
        /// </summary>
        public void SetBrep(Param_Brep component, int output)
        {
            component.Name = Params.Output[output].Name;
            component.NickName = Params.Output[output].NickName;
            component.Attributes.Pivot = new PointF((float)Params.Output[output].Attributes.Pivot.X + 80, (float)Params.Output[output].Attributes.Pivot.Y + 0f);
            OnPingDocument().AddObject(component, false, int.MaxValue);
            component.AddSource(Params.Output[output]);
            if (CentralSettings.CanvasFullNames)
            {
                component.NickName = component.Name;
            }
            ExpireSolution(true);
        }
        /// <summary>
        /// Adds a menu item that expands the component: it gives unconnected inputs an editable
        /// source and places the downstream rim and brep objects.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += (object o, EventArgs e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // Each panel block runs only when the input has no wire. It seeds the panel
                    // with the input's stored value, meaning the first item of the first branch,
                    // which the defaults set in RegisterInputParams provide. The panel is placed
                    // 120 left and 19 up from the input, at 60 by 20.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        // Inputs 3 (N) and 9 (D) are integer parameters, so the cast is to
                        // GH_Integer here and at input 9; inputs 4 to 8 are numbers and cast to
                        // GH_Number.
                        var p = param as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(p.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 120, (float)param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        var p = param as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(p.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 120, (float)param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var param = Params.Input[5];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        var p = param as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(p.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 120, (float)param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var param = Params.Input[6];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        var p = param as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(p.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 120, (float)param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                    }
                    if (Params.Input[7].SourceCount == 0)
                    {
                        var param = Params.Input[7];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        var p = param as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(p.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 120, (float)param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                    }
                    if (Params.Input[8].SourceCount == 0)
                    {
                        var param = Params.Input[8];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        var p = param as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(p.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 120, (float)param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                    }
                    if (Params.Input[9].SourceCount == 0)
                    {
                        var param = Params.Input[9];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        var p = param as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(p.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 120, (float)param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                    }
                    // Boolean inputs 12 (V) and 14 (R) get toggles instead of panels, placed 150
                    // left and 11 up and set to the stored value; inputs 10, 11 and 13 are left
                    // unconnected.
                    if (Params.Input[12].SourceCount == 0)
                    {
                        var param = Params.Input[12];
                        GH_BooleanToggle bt = new GH_BooleanToggle();
                        bt.CreateAttributes();
                        bt.Name = param.Name;
                        bt.NickName = param.Name;
                        var p = param as GH_PersistentParam<GH_Boolean>;
                        bt.Value = p.PersistentData.Branches[0][0].Value;
                        bt.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 150, (float)param.Attributes.Pivot.Y - 11);
                        doc.AddObject(bt, false, int.MaxValue);
                        param.AddSource(bt);
                    }
                    if (Params.Input[14].SourceCount == 0)
                    {
                        var param = Params.Input[14];
                        GH_BooleanToggle bt = new GH_BooleanToggle();
                        bt.CreateAttributes();
                        bt.Name = param.Name;
                        bt.NickName = param.Name;
                        var p = param as GH_PersistentParam<GH_Boolean>;
                        bt.Value = p.PersistentData.Branches[0][0].Value;
                        bt.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 150, (float)param.Attributes.Pivot.Y - 11);
                        doc.AddObject(bt, false, int.MaxValue);
                        param.AddSource(bt);
                    }
                    // If a rim was created on an earlier click but is no longer in the document,
                    // the same instance is added back and rewired rather than building a new one.
                    if (rimExist.Count > 0)
                        if (doc.FindObject<CupRimBrepGhc>(rimExist[0].InstanceGuid, false) == null)
                            SetRim(rimExist[0], 3);

                    // On the first click the rim component is created, placed and wired, then
                    // remembered so later clicks can find it.
                    if (rimExist.Count == 0)
                    {
                        CupRimBrepGhc CR = new CupRimBrepGhc();
                        CR.CreateAttributes();
                        SetRim(CR, 3);
                        rimExist.Add(CR);
                    }
                    // Applies the same reuse rule to the brep parameter that listens to output 2.
                    if (brepExist.Count > 0)
                        if (doc.FindObject<Param_Brep>(brepExist[0].InstanceGuid, false) == null)
                            SetBrep(brepExist[0], 2);

                    if (brepExist.Count == 0)
                    {
                        Param_Brep PB = new Param_Brep();
                        PB.CreateAttributes();
                        SetBrep(PB, 2);
                        brepExist.Add(PB);
                    }

                    // Expires once more so the newly attached panels and toggles feed the next
                    // solution.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        #endregion

        /// <summary>
        /// Input indexes are fixed and read by number in SolveInstance and the menu: 0 planes, 1
        /// curves, 2 basic brep, 3 N, 4 E, 5 FR, 6 CF, 7 WT, 8 WTFa, 9 D, 10 tolerance, 11 mode, 12
        /// volume switch, 13 cup, 14 run. Reordering them would break both places.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("平面表*", "Pls*", "The planes of basic curves",
                GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线表*", "Cs*", "The basic curves",
                GH_ParamAccess.list);
            pManager.AddBrepParameter("基本体", "BB", "The basic brep",
                GH_ParamAccess.item);
            pManager.AddIntegerParameter("构造线数", "N", "The count of inner bottom curves)",
                GH_ParamAccess.item, 5);
            pManager.AddNumberParameter("内底高度", "E", "The millimeters of inner cup bottom elevation",
                GH_ParamAccess.item, 7.0);
            pManager.AddNumberParameter("内底圆角", "FR", "The millimeters of inner bottom fillet distance",
                GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("中岛缩小", "CF", "The minimal scale factor of Inner bottom center ring",
                GH_ParamAccess.item, 0.8);
            pManager.AddNumberParameter("壁厚", "WT", "The thickness of wall",
                GH_ParamAccess.item, 3.0);
            pManager.AddNumberParameter("壁厚变化", "WTFa", "The factor of inner shape taper",
                GH_ParamAccess.item, 0.0);
            pManager.AddIntegerParameter("曲面阶数", "D", "Degree override, will not replace cup degree.",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps",
                GH_ParamAccess.item, 1E-6);
            pManager.AddIntegerParameter("构建模式", "ICM", "Mode: 0 - Curve scale, 1 - Brep scale",
                GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("容积", "V", "The switch of volume computing",
                GH_ParamAccess.item, false);
            pManager.AddGenericParameter("DM杯子*", "DM_C*", "DM_Cup",
                GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run",
                GH_ParamAccess.item, false);

            // Index 11 is the mode input; named values let users pick 0 (scale curves) or 1 (scale
            // brep) from the parameter menu.
            var ModeText = (Param_Integer)pManager[11];
            ModeText.AddNamedValue("0 - 缩放构造线", 0);
            ModeText.AddNamedValue("1 - 缩放基本体", 1);

            // Planes and curves can be left empty because SolveInstance derives them from the
            // basic brep; the cup input is also optional, while the basic brep stays required.
            pManager[0].Hidden = true;
            pManager[1].Hidden = true;
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[13].Optional = true;
        }

        /// <summary>
        /// Output order matters: the menu wires outputs 2, 3 and 4, and SolveInstance writes
        /// outputs 0 to 8 and picks the preview by position.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线表", "Cs",
                "The curves make the inner surface",
                GH_ParamAccess.list);
            pManager.AddBrepParameter("内壁基本体", "BB",
                "The inner brep with no bottom",
                GH_ParamAccess.item);
            pManager.AddBrepParameter("内壁组合", "BJ",
                "The inner brep with sealing inner bottom center",
                GH_ParamAccess.item);
            pManager.AddCurveParameter("顶部外边缘", "ETO",
                "The outer top edge curve",
                GH_ParamAccess.item);
            pManager.AddCurveParameter("顶部内边缘", "ETI",
                "The inner top edge curve",
                GH_ParamAccess.item);
            pManager.AddBrepParameter("容积实体", "BV",
                "The inner volume brep",
                GH_ParamAccess.item);
            pManager.AddNumberParameter("容积ml", "V",
                "The volume of cup",
                GH_ParamAccess.item);
            pManager.AddGenericParameter("DM杯子", "DM_C", "DM_Cup",
                GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run",
                GH_ParamAccess.item);


        }

        /// <summary>
        /// Every required input that fails to read returns early without writing any outputs, and
        /// each range check adds an error before returning.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var BCPs = new List<Plane>();
            var BCs = new List<Curve>();
            var BB = new Brep();
            var N = 0;
            var E = double.NaN;
            var FR = double.NaN;
            var CF = double.NaN;
            var T = double.NaN;
            var WT = double.NaN;
            var D = 0;
            var Ts = double.NaN;
            var Mod = 0;
            var Calc = false;
            DM_Cup uConInputCup = null;
            var Run = false;

            DA.GetDataList(0, BCPs);
            DA.GetDataList(1, BCs);
            if (!DA.GetData(2, ref BB))
            {
                return;
            }
            if (!BB.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BasicBrep is not valid.");
                return;
            }
            if (!DA.GetData(3, ref N))
            {
                return;
            }
            // N counts the inner bottom curves and must be at least 2.
            if (N < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input InnerBtmCrvsCount should be larger than 1.");
                return;
            }
            if (!DA.GetData(4, ref E))
            {
                return;
            }
            if (!DA.GetData(5, ref FR))
            {
                return;
            }
            if (!DA.GetData(6, ref CF))
            {
                return;
            }
            // CF must lie strictly between 0 and 1, so 0.8 passes while 0 and 1 are rejected.
            if (CF <= 0 || CF >= 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input InnerBtmOffsetFactor should be between (0, 1).");
                return;
            }
            // T reads index 7, the wall thickness WT, and WT reads index 8, the taper factor; the
            // tolerance is read into Ts from index 10.
            if (!DA.GetData(7, ref T))
            {
                return;
            }
            if (T <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Thickness should not be negtive number.");
                return;
            }
            if (!DA.GetData(8, ref WT))
            {
                return;
            }
            if (!DA.GetData(9, ref D))
            {
                return;
            }
            // A degree of 0 or less is replaced by a value derived from the curve count and N.
            // With 3 input curves and N = 5 that gives 2 * (3 + 5) - 1 = 15, which the next line
            // caps at 11. With no curves connected and N = 5 it gives 9, because BCs is counted
            // before mode 0 extracts curves from the brep.
            if (D <= 0)
            {
                D = 2 * (BCs.Count + N) - 1;
            }
            // The cap also applies to a degree the user enters, so 14 becomes 11.
            D = Math.Min(11, D);
            if (!DA.GetData(10, ref Ts))
            {
                return;
            }
            if (Ts <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            if (!DA.GetData(11, ref Mod))
            {
                return;
            }
            if (!DA.GetData(12, ref Calc))
            {
                return;
            }
            // The cup input is optional, so its read result is ignored and a missing cup leaves
            // the variable null.
            DA.GetData(13, ref uConInputCup);
            if (!DA.GetData(14, ref Run))
            {
                return;
            }

            var InnerBtmCrv = new List<Curve>();
            Brep InnerSurface = null;
            Brep InnerSurfaceTopSeal = null;
            Curve OuterEdgeCurve = null;
            Curve InnerEdgeCurve = null;
            Brep VolumeBrep = null;
            double Volume = double.NaN;

            // Without an incoming cup a new one is created carrying all settings, including the
            // degree D.
            if (uConInputCup == null)
            {
                uConInputCup = new DM_Cup();
                uConInputCup.InnerBtmCrvsCount = N;
                uConInputCup.InnerBtmEle = E;
                uConInputCup.InnerBtmFilletDist = FR;
                uConInputCup.InnerBtmOffsetFactor = CF;
                uConInputCup.InnerWallThick = T;
                uConInputCup.InnerWallTaper = WT;
                uConInputCup.DegreeV = D;
                uConInputCup.Tolerance = Ts;
            }
            // This block runs for every cup, since one was created just above if none came in. It
            // reapplies the settings but leaves DegreeV untouched, so an incoming cup keeps its
            // own degree as the D input description says.
            if (uConInputCup != null)
            {
                uConInputCup.InnerBtmCrvsCount = N;
                uConInputCup.InnerBtmEle = E;
                uConInputCup.InnerBtmFilletDist = FR;
                uConInputCup.InnerBtmOffsetFactor = CF;
                uConInputCup.InnerWallThick = T;
                uConInputCup.InnerWallTaper = WT;
                uConInputCup.Tolerance = Ts;
            }

            // When Run is false no geometry is built: the outputs receive empty lists, nulls and
            // NaN volume, and the cup and Run flag are still passed on.
            if (Run)
            {
                if (Mod == 0)
                {
                    // With no curves given, construction curves are taken from every brep face and
                    // the j-th curve of each face is grouped into branch j. Each branch is then
                    // joined at 1E-6 and the first joined piece is kept. For example, 4 faces each
                    // giving 6 curves produce 6 branches of 4 pieces, which become 6 joined basic
                    // curves.
                    if (BCs.Count == 0)
                    {
                        var BasicCrvs = new DataTree<Curve>();
                        for (int i = 0; i < BB.Faces.Count; i++)
                        {
                            var Cs = new DM_Brep().SurfaceConstructingCurves(BB.Faces[i]);
                            for (int j = 0; j < Cs.Count; j++)
                            {
                                BasicCrvs.Add(Cs[j], new GH_Path(j));
                            }
                        }
                        for (int i = 0; i < BasicCrvs.BranchCount; i++)
                        {
                            BCs.Add(Curve.JoinCurves(BasicCrvs.Branches[i], 1E-6, true)[0]);
                        }
                    }

                    foreach (var item in BCs)
                    {
                        if (!item.IsValid)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The BasicCurve is not valid.");
                            return;
                        }
                    }
                    // When planes are missing, each curve's own plane is used but moved so its X
                    // and Y origin match the first curve's plane, keeping its own Z; every plane
                    // then sits over one shared point.
                    if (BCs.Count != 0 && BCPs.Count == 0)
                    {
                        var BCPln = new DM_Curve().CurvePlane(BCs[0]);
                        foreach (var item in BCs)
                        {
                            var TmpBCPln = new DM_Curve().CurvePlane(item);
                            TmpBCPln.OriginX = BCPln.OriginX;
                            TmpBCPln.OriginY = BCPln.OriginY;
                            BCPs.Add(TmpBCPln);
                        }
                    }
                    foreach (var item in BCPs)
                    {
                        if (!item.IsValid)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The BasicCrvPlane is not valid.");
                            return;
                        }
                    }
                    // The inner bottom curves, inner brep, sealed brep and volume brep all come
                    // back through the out arguments.
                    var bInnerSuf = uConInputCup.InnerBrepByScaleBC(BCPs, BCs, BB, out InnerBtmCrv, out InnerSurface, out InnerSurfaceTopSeal, out VolumeBrep);
                    // The outer top edge is the last basic curve and the inner top edge is the
                    // last inner bottom curve, so both depend on the order of those lists.
                    OuterEdgeCurve = BCs[BCs.Count - 1];
                    InnerEdgeCurve = InnerBtmCrv[InnerBtmCrv.Count - 1];
                }
                // Mode 1 needs only two planes. Without input planes they sit at the bottom centre
                // and top centre of the brep's bounding box: a box spanning z 0 to 90 centred on
                // the origin gives origins (0,0,0) and (0,0,90). With input planes, the first and
                // last are used instead. Mode values other than 0 and 1 run neither branch.
                if (Mod == 1)
                {
                    var BndPt0 = Plane.WorldXY;
                    var BndPt1 = Plane.WorldXY;
                    if (BCPs.Count == 0)
                    {
                        var BndBox = BB.GetBoundingBox(true);
                        BndPt0.Origin = BndBox.PointAt(0.5, 0.5, 0);
                        BndPt1.Origin = BndBox.PointAt(0.5, 0.5, 1);
                    }
                    else
                    {
                        BndPt0 = BCPs[0];
                        BndPt1 = BCPs[BCPs.Count - 1];
                    }
                    var bInnerSuf = uConInputCup.InnerBrepByScaleBB(BndPt0, BndPt1, BB, out InnerBtmCrv, out InnerSurface, out InnerSurfaceTopSeal, out VolumeBrep);
                    // The top loop of the basic brep is found using the plane of its bounding box,
                    // and the first loop returned becomes the outer top edge.
                    var TempBox = new Box(BB.GetBoundingBox(true));
                    OuterEdgeCurve = new DM_Brep().BrepTopLoop(TempBox.Plane, BB)[0];
                    InnerEdgeCurve = InnerBtmCrv[InnerBtmCrv.Count - 1];
                }
                // Volume is computed only when requested, the volume brep is valid and it is
                // closed; an open brep gives a warning and leaves Volume as NaN.
                if (Calc && VolumeBrep.IsValid)
                {
                    if (VolumeBrep.IsSolid)
                        Volume = new DM_Brep().ComputeCupVolume(VolumeBrep);
                    else
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The VolBrep is not a closed brep.");
                }
            }

            // Output indexes match the order registered in RegisterOutputParams.
            DA.SetDataList(0, InnerBtmCrv);
            DA.SetData(1, InnerSurface);
            DA.SetData(2, InnerSurfaceTopSeal);
            DA.SetData(3, OuterEdgeCurve);
            DA.SetData(4, InnerEdgeCurve);
            DA.SetData(5, VolumeBrep);
            DA.SetData(6, Volume);
            DA.SetData(7, uConInputCup);
            DA.SetData(8, Run);

            // Hides the preview of every output that supports one and collects those outputs in
            // order. The first three outputs are curve and brep parameters, so Outs[2] is the BJ
            // sealed brep, the only preview left visible.
            var Outs = new List<IGH_PreviewObject>();
            foreach (var item in Params.Output)
                if (item is IGH_PreviewObject o)
                {
                    o.Hidden = true;
                    Outs.Add(o);
                }
            Outs[2].Hidden = false;


        }

        /// <summary>
        /// No icon is supplied, so the component shows without a custom image.
        /// </summary>
        protected override Bitmap Icon => null;
        /// <summary>
        /// This GUID identifies the component type in saved Grasshopper files, so changing it would
        /// break existing definitions that use it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("3f67fd4c-1d2d-4982-a570-d5c6b0334dad"); }
        }
    }
}
