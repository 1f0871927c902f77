/*
 * Lofts a list of curves paired with a list of planes into one Brep by calling DM_Brep.Loft with a
 * major-curve index, a per-segment subdivision count and a curve degree. A context-menu item
 * creates number sliders for the index, subdivision and degree inputs and a toggle for Run. It
 * only does this for inputs that have no wires, seeds each control from the input's stored value,
 * and then re-solves. When Run is false the solve stops before lofting and sets no outputs. On
 * success the Brep is output, and the input planes and curves are echoed to outputs whose previews
 * are hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class SurfaceLoftEXGhc : GH_Component
    {
        public SurfaceLoftEXGhc() : base("曲面放样EX", "BFLoftEX", "Super loft tool", "RENRITIA", "曲面")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Each click checks inputs 2–5 in turn. For every input with no source it builds a
        /// control, sets its range and starting value, places it to the left of the input grip,
        /// adds it to the document and wires it. The solution is then expired.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var item = new ToolStripMenuItem { Text = "自动展开电池" };
            item.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                // OnPingDocument gives null when the component is not in a document, and in that
                // case the click does nothing.
                if (doc != null)
                {
                    // Only inputs with no sources get a control, so clicking again does not stack
                    // a second slider onto an input that is already wired.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var p = Params.Input[2];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = p.Name;
                        slider.NickName = p.Name;
                        // The index slider allows whole numbers from 0 to 10, and the registered
                        // default of 0 falls inside that range.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 0;
                        var param = p as GH_PersistentParam<GH_Integer>;
                        // This reads the first item of the first branch of the input's persistent
                        // data, which is the registered default or a value the user set. The cast
                        // matches the integer type this input was registered with.
                        slider.SetSliderValue(param.PersistentData.Branches[0][0].Value);
                        // The pivot is moved 201 units left and 10 units up from the input's
                        // pivot, which puts the slider beside the input grip.
                        slider.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 201, p.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        p.AddSource(slider);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var p = Params.Input[3];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = p.Name;
                        slider.NickName = p.Name;
                        // The subdivision slider runs from 2 to 100, so the default of 10 fits
                        // inside it.
                        slider.Slider.Minimum = 2;
                        slider.Slider.Maximum = 100;
                        slider.Slider.DecimalPlaces = 0;
                        var param = p as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(param.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 201, p.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        p.AddSource(slider);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var p = Params.Input[4];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = p.Name;
                        slider.NickName = p.Name;
                        // The degree slider runs from 0 to 11, so the default of 5 fits inside it.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 11;
                        slider.Slider.DecimalPlaces = 0;
                        var param = p as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue(param.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 201, p.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        p.AddSource(slider);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var p = Params.Input[5];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        // The toggle uses its own offset of 140 left and 11 up rather than the
                        // sliders' 201 and 10.
                        toggle.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 140, p.Attributes.Pivot.Y - 11);
                        toggle.Name = p.Name;
                        toggle.NickName = p.Name;
                        var param = p as GH_PersistentParam<GH_Boolean>;
                        // Run was registered with a default of true, so the new toggle starts on
                        // unless the stored value was changed.
                        toggle.Value = param.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggle, false);
                        p.AddSource(toggle);
                    }
                    // Expiring with recompute set to true re-solves right away, so the newly wired
                    // sources are read.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("平面表", "P", "Planes of the curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线表", "C", "Curves for lofting", GH_ParamAccess.list);
            // Inputs 2–5 carry defaults so the component can solve without them being wired. The
            // menu's sliders and toggle take their starting values from these defaults.
            pManager.AddIntegerParameter("序号", "I", "Major curve index.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("细分", "S", "The count of divide each segment.", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("阶数", "D", "The degree of curves.", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
            pManager.AddPlaneParameter("平面表", "P", "Planes", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线表", "C", "Curves", GH_ParamAccess.list);

            // These calls hide the previews of the plane and curve outputs, so only the Brep is
            // drawn in the viewport.
            pManager.HideParameter(1);
            pManager.HideParameter(2);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var inputPlanes = new List<Plane>();
            var inputCurves = new List<Curve>();
            var index = 0;
            var setCount = 0;
            var degree = 0;
            var inputRun = false;
            // Any input that cannot be collected ends the solve with no outputs set.
            if (!DA.GetDataList(0, inputPlanes)) return;
            if (!DA.GetDataList(1, inputCurves)) return;
            if (!DA.GetData(2, ref index)) return;
            if (!DA.GetData(3, ref setCount)) return;
            if (!DA.GetData(4, ref degree)) return;

            if (!DA.GetData(5, ref inputRun)) return;
            // With Run false the component returns here, before the count check and the loft, and
            // leaves every output empty.
            if (!inputRun) return;

            // There must be one plane per curve, for example 4 planes with 4 curves. A mismatch
            // posts an error message.
            if (inputPlanes.Count != inputCurves.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The count of planes and curvs MUST be equal.");
            }

            // Loft reports success through its return value and hands the result back through
            // brep. On false, the error below is posted and nothing is output.
            bool flag = new DM_Brep().Loft(inputPlanes, inputCurves, index, setCount, degree, out Brep brep);

            if (!flag)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot get section.");
                return;
            }

            DA.SetData(0, brep);
            // The input lists are echoed unchanged so downstream components can pick them up from
            // this component.
            DA.SetDataList(1, inputPlanes);
            DA.SetDataList(2, inputCurves);
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("36701E38-FDC0-420A-A612-B346778D099E");
    }
}
