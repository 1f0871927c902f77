/*
 * Validates one single-face brep and its carving settings, then passes them to
 * DM_Carve.CreateCutterByEquatorialLine and publishes that call's nine results on the outputs.
 * Inputs are read and checked in index order, and the first failing check ends the solve. A
 * context-menu action connects default source objects to unconnected inputs, seeding each from the
 * input's stored default, and then re-solves. After a successful solve, every previewable output
 * is hidden except the last one collected, so only the cutter breps draw in the viewport.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper;
using Rhino;

namespace RENRITIA.DMComponent
{
    public class CarveCutterByEquatorialLineGhc : GH_Component
    {
        public CarveCutterByEquatorialLineGhc() : 
            base("车刻刀刃生成纬线方向",
                "CutterByEquatorialLine",
                "Create cutter breps by equatorial lines",
                "RENRITIA",
                "杯子")
        { }
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// The menu action gives inputs 1, 2, 3, 4 and 7 a source object when they have none,
        /// places it to the left of the input grip, adds it to the document and connects it. Inputs
        /// 0, 5 and 6 are not given a source here.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = this.OnPingDocument();

                // OnPingDocument returns null when the component is not in a document, and then
                // the click does nothing.
                if (doc != null)
                {
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var mEP = Params.Input[1];
                        Grasshopper.Kernel.Special.GH_Panel newComponent = new Grasshopper.Kernel.Special.GH_Panel();
                        newComponent.CreateAttributes();
                        newComponent.Name = mEP.Name;
                        newComponent.NickName = mEP.Name;
                        newComponent.Properties.DrawPaths = false;
                        // This reads the first item of the first branch of the persistent data,
                        // which is the (0, 1) default registered in RegisterInputParams unless the
                        // user set another value. The panel then shows that interval as text.
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Interval> pl1 = mEP as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Interval>;
                        newComponent.SetUserText(((Grasshopper.Kernel.Types.GH_Interval)pl1.PersistentData.Branches[0][0]).Value.ToString());
                        newComponent.Attributes.Pivot = new PointF(mEP.Attributes.Pivot.X - 130, mEP.Attributes.Pivot.Y - 19);
                        newComponent.Attributes.Bounds = new RectangleF(0, 0, 80, 20);
                        doc.AddObject(newComponent, false, int.MaxValue);
                        mEP.AddSource(newComponent);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var mEP = Params.Input[2];
                        // Input 2 is a list input, so it is fed by a UtiTListCreateGhc component,
                        // and its first output is connected instead of the component itself.
                        var newComponent = new UtiTListCreateGhc();
                        newComponent.CreateAttributes();
                        newComponent.Name = mEP.Name;
                        newComponent.NickName = mEP.Name;
                        newComponent.Attributes.Pivot = new PointF(mEP.Attributes.Pivot.X - 290, mEP.Attributes.Pivot.Y - 0);
                        doc.AddObject(newComponent, false, int.MaxValue);
                        mEP.AddSource(newComponent.Params.Output[0]);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var mEP = Params.Input[3];
                        var newComponent = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        newComponent.CreateAttributes();
                        newComponent.Name = mEP.Name;
                        newComponent.NickName = mEP.Name;
                        // The depth slider spans 0 to 1 with two decimals and starts at the
                        // input's stored value, which defaults to 0.5.
                        newComponent.Slider.Minimum = new decimal(0);
                        newComponent.Slider.Maximum = new decimal(1);
                        newComponent.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number> pnum = mEP as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        newComponent.SetSliderValue((decimal)((Grasshopper.Kernel.Types.GH_Number)pnum.PersistentData.Branches[0][0]).Value);
                        newComponent.Attributes.Pivot = new PointF(mEP.Attributes.Pivot.X - 250, mEP.Attributes.Pivot.Y - 10);
                        doc.AddObject(newComponent, false, int.MaxValue);
                        mEP.AddSource(newComponent);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var mEP = Params.Input[4];
                        var newComponent = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        newComponent.CreateAttributes();
                        newComponent.Name = mEP.Name;
                        newComponent.NickName = mEP.Name;
                        // The width slider spans 0 to 10 and starts at the stored width, which
                        // defaults to 4.
                        newComponent.Slider.Minimum = new decimal(0);
                        newComponent.Slider.Maximum = new decimal(10);
                        newComponent.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number> pnum = mEP as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        newComponent.SetSliderValue((decimal)((Grasshopper.Kernel.Types.GH_Number)pnum.PersistentData.Branches[0][0]).Value);
                        newComponent.Attributes.Pivot = new PointF(mEP.Attributes.Pivot.X - 250, mEP.Attributes.Pivot.Y - 10);
                        doc.AddObject(newComponent, false, int.MaxValue);
                        mEP.AddSource(newComponent);
                    }
                    // Input 7 is the run switch, so the toggle starts from its stored value, which
                    // defaults to true.
                    if (Params.Input[7].SourceCount == 0)
                    {
                        var mEP = Params.Input[7];
                        var newComponent = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        newComponent.CreateAttributes();
                        newComponent.Name = mEP.Name;
                        newComponent.NickName = mEP.Name;
                        GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> pbool = mEP as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        newComponent.Value = ((Grasshopper.Kernel.Types.GH_Boolean)pbool.PersistentData.Branches[0][0]).Value;
                        newComponent.Attributes.Pivot = new PointF(mEP.Attributes.Pivot.X - 140, mEP.Attributes.Pivot.Y - 11);
                        doc.AddObject(newComponent, false, int.MaxValue);
                        mEP.AddSource(newComponent);
                    }
                    // Expiring with recompute makes the newly connected sources feed their values
                    // into a fresh solution straight away.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        /// <summary>
        /// SolveInstance reads these inputs by index 0 to 7, and the menu action addresses inputs
        /// 1, 2, 3, 4 and 7 by index, so reordering them means changing both places.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "Brep face to be referred", GH_ParamAccess.item);
            pManager.AddIntervalParameter("范围v", "Rv", "The domain of V direction, effects lines' length", GH_ParamAccess.item, new Interval(0, 1));
            pManager.AddNumberParameter("高度参数表", "t", "The V parameters between [0, 1].", GH_ParamAccess.list, new List<double>() { 0.5, 0.7 });
            pManager.AddNumberParameter("刀刃深度", "D", "The depth cutting in brep", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("刀刃宽度", "W", "The width of cutter's blade", GH_ParamAccess.item, 4);
            pManager.AddBooleanParameter("刀刃收尾", "E", "True = taper ends", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            pManager[6].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("信息", "I", "Output running information", GH_ParamAccess.item);
            pManager.AddCurveParameter("uv线", "uvL", "The drawing line curves on [0, 1]", GH_ParamAccess.list);
            pManager.AddPointParameter("uv点", "uvP", "The uv cooridinates of dividing points of drawing curves", GH_ParamAccess.tree);
            pManager.AddCurveParameter("刀刃曲线", "BC", "The edge of blade", GH_ParamAccess.tree);
            pManager.AddNumberParameter("刀刃参数", "t", "The parameters t on the edge of blade", GH_ParamAccess.tree);
            pManager.AddPointParameter("刀刃点", "P", "The dividing points on the edge of blade", GH_ParamAccess.tree);
            pManager.AddVectorParameter("刀刃法线", "N", "The normals of blade points on referring brep face", GH_ParamAccess.tree);
            pManager.AddVectorParameter("刀刃切线", "T", "The tangents of blade points on referring brep and perpandicular to blade edge", GH_ParamAccess.tree);
            pManager.AddBrepParameter("刀刃", "CB", "The cutter brep", GH_ParamAccess.list);
        }
        /// <summary>
        /// The locals hold fallback values, but any required input that yields no data ends the
        /// solve without a message from this method.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //.... Input Setting
            Brep refBrepFace = null;
            Interval intervalV = new Interval(0, 1);
            List<double> tElevations = new List<double>();
            double cutDepth = 0.5;
            double bladeWidth = 4.0;
            double tol = double.NaN;
            bool taper = false;
            bool run = true;

            //.... Input Check
            if (!DA.GetData(0, ref refBrepFace))
                return;

            if (!refBrepFace.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input refBrepFace is not a valid brep");
                return;
            }
            // Exactly one face is required. For example, a closed box with six faces is rejected.
            if (refBrepFace.Faces.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input refBrepFace should only contains one face.");
                return;
            }

            if (!DA.GetData(1, ref intervalV))
                return;
            // Both ends must lie within [0, 1]. For example, (0.2, 0.8) passes and (-0.1, 0.5)
            // fails. IsIncreasing then rejects reversed intervals such as (0.8, 0.2) and singular
            // ones such as (0.5, 0.5).
            if (intervalV.T0 < 0 || intervalV.T1 > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input IntervalV should be in [0, 1].");
                return;
            }
            if (!intervalV.IsIncreasing)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input IntervalV should be increased.");
                return;
            }
            if (!DA.GetDataList(2, tElevations))
                return;
            // Bounds are inclusive, so 0 and 1 are accepted. A single value outside them aborts
            // the whole solve.
            foreach (var tEle in tElevations)
            {
                if(tEle < 0 || tEle > 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input t_Elevation parameters should be between 0 and 1.");
                    return;
                }
            }

            // Depth gets no range check here, so whatever value arrives is passed to the carve
            // call.
            if (!DA.GetData(3, ref cutDepth))
                return;

            if (!DA.GetData(4, ref bladeWidth))
                return;
            // Width must be strictly positive, so 0 is rejected along with negative values.
            if(bladeWidth <= 0){
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "BladeWidth should large than 0.");
                return;
            }

            if (!DA.GetData(5, ref taper))
                return;

            // The return value is ignored because the input is optional. With nothing supplied,
            // tol keeps its NaN initial value.
            DA.GetData(6, ref tol);
            // NaN falls back to the active Rhino document's absolute tolerance. For example, a
            // document tolerance of 0.01 makes tol 0.01.
            if (double.IsNaN(tol))
            {
                RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;
                double tol1 = rhinoDoc.ModelAbsoluteTolerance;
                double angleTol = rhinoDoc.ModelAngleToleranceRadians;
                tol = tol1;
            }
            // This check also applies to a fallback value, so an explicit zero or a negative
            // tolerance stops the solve here.
            if (tol <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }

            if (!DA.GetData(7, ref run))
                return;
            // With run false the method returns after validation, so nothing is set on any output.
            if (run == false)
                return;
            string info = "Success";
            // The array keeps the list order, and duplicate heights are passed through as they
            // are.
            double[] tDIVs = tElevations.ToArray();

            // One call computes every output through its out parameters, and the return value
            // decides whether any of them are published.
            bool check = new DM_Carve(refBrepFace).CreateCutterByEquatorialLine(
                intervalV, tDIVs,
                cutDepth,bladeWidth,
                tol, taper,
                out var drawCurves,
                out var uvPtsDataTree,
                out var uvBladeCurveDataTree,
                out var tBladeDataTree,
                out var bladePtsDataTree,
                out var normalsDataTree,
                out var bladeTangentsDataTree,
                out var cutterBreps);
            // On failure only an error message is added and no outputs are set, so the info output
            // only ever carries "Success".
            if (!check)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "FAILED");
            }
            else
            {
                DA.SetData(0, info);
                DA.SetDataList(1, drawCurves);
                DA.SetDataTree(2, uvPtsDataTree);
                DA.SetDataTree(3, uvBladeCurveDataTree);
                DA.SetDataTree(4, tBladeDataTree);
                DA.SetDataTree(5, bladePtsDataTree);
                DA.SetDataTree(6, normalsDataTree);
                DA.SetDataTree(7, bladeTangentsDataTree);
                DA.SetDataList(8, cutterBreps);
                // Every previewable output is hidden first, then the last one collected is shown
                // again. That last one is the cutter brep list registered last in
                // RegisterOutputParams.
                List<IGH_PreviewObject> objs = new List<IGH_PreviewObject>();
                foreach (IGH_Param param in Params.Output)
                {
                    if (param is IGH_PreviewObject)
                    {
                        IGH_PreviewObject o = param as IGH_PreviewObject;
                        o.Hidden = true;
                        objs.Add(o);
                    }
                }
                objs[objs.Count - 1].Hidden = false;
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Returning null leaves the component without a custom icon.
                return null;
            }
        }
        /// <summary>
        /// This fixed GUID identifies the component in saved Grasshopper files, so changing it
        /// stops existing definitions from finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("4b9451cd-9651-431f-94b8-8199b35c4f19"); }
        }
    }
}
