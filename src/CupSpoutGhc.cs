/*
 * A Grasshopper component that builds a cup spout from a base brep, the section curves of its
 * surface, and a plane for each curve. SolveInstance reads the inputs in registration order and
 * checks that the brep, curves and planes are valid. It fills in any curves or planes left empty
 * from the brep. Only when the run flag is true does it pass them to DM_Cup.CreateSpout; otherwise
 * the inputs go to the outputs unchanged. A context menu item wires sliders and a toggle into
 * unconnected inputs 3 to 8, so the menu code depends on the input order fixed in
 * RegisterInputParams.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class CupSpoutGhc : GH_Component
    {
        /// <summary>
        /// The first two strings are the display name and nickname; the last two place the
        /// component under the RENRITIA tab in the 杯子 subcategory.
        /// </summary>
        public CupSpoutGhc() : base("杯子出水口", "CupSpout",
            "Create a spout of a cup",
            "RENRITIA", "杯子")
        {
        }

        /// <summary>
        /// Secondary exposure puts the component in the second group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Adds a menu item that creates a value source for each of inputs 3 to 8 that has no wire,
        /// then recomputes the component.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem menuItemP = new ToolStripMenuItem();
            menuItemP.Text = "自动展开电池";
            menuItemP.Click += (o, e) => {
                // OnPingDocument gives null when the component is not in a document, and then the
                // click does nothing.
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Only inputs with no source get a new slider, so existing wires are left as
                    // they are.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The spout length slider runs from 0 to 64; its registered default of 20
                        // lies inside this range.
                        slider.Slider.Minimum = new decimal(0);
                        slider.Slider.Maximum = new decimal(64);
                        slider.Slider.DecimalPlaces = (int)(2);
                        GH_PersistentParam<GH_Number> param2 = param as GH_PersistentParam<GH_Number>;
                        // Starts the slider at the first item of the input's persistent data,
                        // which is the value given in RegisterInputParams unless the user has
                        // changed it.
                        slider.SetSliderValue((decimal)((GH_Number)param2.PersistentData.Branches[0][0]).Value);
                        // Puts the slider 250 units left of and 10 units above the input's pivot,
                        // so it sits beside the component.
                        slider.Attributes.Pivot = new PointF((float)(param.Attributes.Pivot.X - 250), (float)(param.Attributes.Pivot.Y - 10));
                        doc.AddObject(slider, false, int.MaxValue);
                        // Wiring the slider as the source makes its value replace the persistent
                        // default in later solutions.
                        param.AddSource(slider);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = new decimal(0);
                        // The width and height coefficients are both limited to 0 to 1 (defaults
                        // 0.23 and 0.75).
                        slider.Slider.Maximum = new decimal(1);
                        slider.Slider.DecimalPlaces = (int)(2);
                        GH_PersistentParam<GH_Number> param2 = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)((GH_Number)param2.PersistentData.Branches[0][0]).Value);
                        slider.Attributes.Pivot = new PointF((float)(param.Attributes.Pivot.X - 250), (float)(param.Attributes.Pivot.Y - 10));
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[5];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = new decimal(0);
                        slider.Slider.Maximum = new decimal(1);
                        slider.Slider.DecimalPlaces = (int)(2);
                        GH_PersistentParam<GH_Number> param2 = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)((GH_Number)param2.PersistentData.Branches[0][0]).Value);
                        slider.Attributes.Pivot = new PointF((float)(param.Attributes.Pivot.X - 250), (float)(param.Attributes.Pivot.Y - 10));
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[6];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The bend slider starts at 0.01 rather than 0, so zero bend cannot be
                        // chosen from it.
                        slider.Slider.Minimum = new decimal(0.01);
                        slider.Slider.Maximum = new decimal(10);
                        slider.Slider.DecimalPlaces = (int)(2);
                        GH_PersistentParam<GH_Number> param2 = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)((GH_Number)param2.PersistentData.Branches[0][0]).Value);
                        slider.Attributes.Pivot = new PointF((float)(param.Attributes.Pivot.X - 250), (float)(param.Attributes.Pivot.Y - 10));
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[7];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The tip Z adjustment may be negative, so the slider spans -10 to 10
                        // around its default of 0.
                        slider.Slider.Minimum = new decimal(-10);
                        slider.Slider.Maximum = new decimal(10);
                        slider.Slider.DecimalPlaces = (int)(2);
                        GH_PersistentParam<GH_Number> param2 = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)((GH_Number)param2.PersistentData.Branches[0][0]).Value);
                        slider.Attributes.Pivot = new PointF((float)(param.Attributes.Pivot.X - 250), (float)(param.Attributes.Pivot.Y - 10));
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[8];
                        // The run flag gets a boolean toggle instead of a slider, placed at a
                        // different offset from the input.
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> param2 = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = ((GH_Boolean)param2.PersistentData.Branches[0][0]).Value;
                        toggle.Attributes.Pivot = new PointF((float)(param.Attributes.Pivot.X - 140), (float)(param.Attributes.Pivot.Y - 11));
                        doc.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle);
                    }
                    // Recomputes the component with the newly wired sources.
                    ExpireSolution(recompute: true);
                }
            };
            menu.Items.Add(menuItemP);
        }

        /// <summary>
        /// Input indices matter: SolveInstance reads by index and the menu code addresses inputs 3
        /// to 8 by index.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("平面表*", "Pls*", "The planes of basic curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线表*", "Cs*", "The basic curves", GH_ParamAccess.list);
            pManager.AddBrepParameter("基本体", "BB", "Basic brep", GH_ParamAccess.item);
            pManager.AddNumberParameter("嘴长", "L", "Spout lenght", GH_ParamAccess.item, 20);
            pManager.AddNumberParameter("宽度系数", "tW", "The parameters of width", GH_ParamAccess.item, 0.23);
            pManager.AddNumberParameter("高度系数", "tH", "The parameters of height", GH_ParamAccess.item, 0.75);
            pManager.AddNumberParameter("弯曲", "B", "Spout bend", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("尖端调整z", "Ez", "Spout end point move Z ", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);

            pManager[0].Hidden = true;
            pManager[1].Hidden = true;
            // Planes and curves are optional because SolveInstance derives them when none are
            // supplied.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("平面表", "Pls", "The planes of basic curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线表", "Cs", "The curves make the inner surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("基本体", "BB", "The inner brep with no bottom", GH_ParamAccess.item);

            pManager[0].Hidden = true;
            pManager[1].Hidden = true;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var basicCrvPlanes = new List<Plane>();
            var basicCurves = new List<Curve>();

            Brep basicBrep = null;

            var length = double.NaN;
            var widthC = double.NaN;
            var heightC = double.NaN;
            var bending = double.NaN;
            var extractZ = double.NaN;
            var run = false;

            // The return values are ignored because these inputs are optional; if nothing is
            // connected the lists just stay empty.
            DA.GetDataList(0, basicCrvPlanes);
            DA.GetDataList(1, basicCurves);
            // With no brep the solution stops and no output is set.
            if (!DA.GetData(2, ref basicBrep)) return;

            if (!basicBrep.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BasicBrep is not valid.");
                return;
            }

            if (!DA.GetData(3, ref length)) return;
            if (!DA.GetData(4, ref widthC)) return;
            if (!DA.GetData(5, ref heightC)) return;
            if (!DA.GetData(6, ref bending)) return;
            if (!DA.GetData(7, ref extractZ)) return;
            if (!DA.GetData(8, ref run)) return;

            // With no curves given, the j-th construction curve of every face goes into branch j,
            // and each branch is joined with a 1e-6 tolerance, keeping direction. For example, 3
            // faces that each give 4 curves produce 4 branches of 3 pieces, which become 4 joined
            // curves. Only the first result of each join is kept.
            if (basicCurves.Count == 0)
            {
                var curvesTree = new DataTree<Curve>();
                for (var i = 0; i < basicBrep.Faces.Count; i++)
                {
                    var crvs = new DM_Brep().SurfaceConstructingCurves(basicBrep.Faces[i]);
                    for (var j = 0; j < crvs.Count; j++)
                    {
                        curvesTree.Add(crvs[j], new GH_Path(j));
                    }
                }

                for (var i = 0; i < curvesTree.BranchCount; i++)
                {
                    basicCurves.Add(Curve.JoinCurves(curvesTree.Branches[i], 1e-06, true)[0]);
                }
            }

            foreach (var crv in basicCurves)
            {
                if (!crv.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The BasicCurve is not valid.");
                    return;
                }
            }

            // Planes are derived only when curves exist and no planes were given, one plane per
            // curve in the same order.
            if (basicCurves.Count != 0 && basicCrvPlanes.Count == 0)
            {
                foreach (var crv in basicCurves)
                {
                    var plane = new DM_Curve().CurvePlane(crv);
                    basicCrvPlanes.Add(plane); 
                }
            }

            foreach (var pl in basicCrvPlanes)
            {
                if (!pl.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The BasicCrvPlane is not valid.");
                    return;
                }
            }

            // These start as the unchanged inputs, so when run is false or a list is empty the
            // outputs repeat the inputs.
            var basicCrvsNew = basicCurves;
            var spoutBrep = basicBrep;

            if (basicCrvPlanes.Count > 0 && basicCurves.Count > 0 && run)
            {
                // The out argument replaces the curve output with the curves returned by
                // CreateSpout.
                spoutBrep = new DM_Cup().CreateSpout(basicCrvPlanes, basicCurves, basicBrep, length, widthC, heightC, bending, extractZ, out basicCrvsNew);
            }

            // Outputs are set whenever every check passes, whether or not the spout was built.
            DA.SetDataList(0, basicCrvPlanes);
            DA.SetDataList(1, basicCrvsNew);
            DA.SetData(2, spoutBrep);

        }

        protected override Bitmap Icon => null;

        /// <summary>
        /// The GUID identifies this component in saved definitions, so changing it breaks existing
        /// files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("194F773A-19EE-45A5-8052-0236C1ED8CD4");
    }
}
