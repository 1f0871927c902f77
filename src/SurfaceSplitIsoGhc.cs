/*
 * Splits a surface by calling DM_Brep.BrepFaceSplit with four parallel coordinate lists for
 * lower-left and upper-right corners and a tolerance. It returns the largest part and a list of
 * small parts. The tolerance is optional and falls back to the active document's model absolute
 * tolerance, and a non-positive value stops the solve with an error. A context-menu item creates
 * 0–1 sliders for the four corner inputs and a toggle for Run, but only on unwired inputs, and
 * then re-solves. When Run is false the input surface passes through as the largest part with no
 * small parts. The corner lists are always echoed to outputs 2–5.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
    public class SurfaceSplitIsoGhc : GH_Component
    {
        public SurfaceSplitIsoGhc() : base("曲面分割Iso", "SrfSplitIso", "Split a brep face by iso trim", "RENRITIA", "曲面")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Each click checks inputs 1–4 and 6. Every one that has no source gets a control that is
        /// placed left of its grip, added to the document and wired, and then the solution is
        /// expired.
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
                    // Only unwired inputs get a control, so clicking again adds nothing to inputs
                    // that already have sources.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var p = Params.Input[1];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = p.Name;
                        slider.NickName = p.Name;
                        // Each corner slider runs from 0 to 1 with two decimal places, so it moves
                        // in steps of 0.01.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        var param = p as GH_PersistentParam<GH_Number>;
                        // A fixed 0.1 is used here. These list inputs are registered without a
                        // default, so their persistent data holds no item to read.
                        slider.SetSliderValue((decimal)0.1);
                        slider.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 230, p.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        p.AddSource(slider);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var p = Params.Input[2];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = p.Name;
                        slider.NickName = p.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        var param = p as GH_PersistentParam<GH_Number>;
                        // The lower-left y also starts at 0.1.
                        slider.SetSliderValue((decimal)0.1);
                        slider.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 230, p.Attributes.Pivot.Y - 10);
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
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        var param = p as GH_PersistentParam<GH_Number>;
                        // The upper-right corners start at 0.2. Together with the 0.1 lower-left
                        // values, this gives a default corner pair spanning 0.1 to 0.2 on both
                        // axes, with a positive width and height.
                        slider.SetSliderValue((decimal)0.2);
                        slider.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 230, p.Attributes.Pivot.Y - 10);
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
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        var param = p as GH_PersistentParam<GH_Number>;
                        // The upper-right y also starts at 0.2.
                        slider.SetSliderValue((decimal)0.2);
                        slider.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 230, p.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        p.AddSource(slider);
                    }
                    // Input 5, the tolerance, is given no control. Unless it is wired it stays
                    // empty, and the document tolerance is used.
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var p = Params.Input[6];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        var param = p as GH_PersistentParam<GH_Boolean>;
                        // Run was registered with a default of true, so reading its first stored
                        // item gives the toggle's starting state.
                        toggle.Value = param.PersistentData.Branches[0][0].Value;
                        // The toggle is offset 150 left and 11 up, compared with 230 and 10 for
                        // the sliders.
                        toggle.Attributes.Pivot = new PointF(p.Attributes.Pivot.X - 150, p.Attributes.Pivot.Y - 11);
                        toggle.Name = p.Name;
                        toggle.NickName = p.Name;
                        doc.AddObject(toggle, false);
                        p.AddSource(toggle);
                    }
                    // Expiring with recompute set to true re-solves right away, so the new sources
                    // are read.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("曲面", "S", "Surface to split", GH_ParamAccess.item);
            // The four corner inputs are read as whole lists and passed together to BrepFaceSplit.
            // They are also echoed unchanged to outputs 2–5.
            pManager.AddNumberParameter("左下角x", "LLx", "Lower left corner X coordinate", GH_ParamAccess.list);
            pManager.AddNumberParameter("左下角y", "LLy", "Lower left corner Y coordinate", GH_ParamAccess.list);
            pManager.AddNumberParameter("右上角x", "URx", "Upper right corner X coordinate", GH_ParamAccess.list);
            pManager.AddNumberParameter("右上角y", "URy", "Upper right corner Y coordinate", GH_ParamAccess.list);
            pManager.AddNumberParameter("精度", "T", "Tolerance", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // Only the tolerance is optional. Run has a default of true, and the four corner lists
            // have no default, so they must be supplied.
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output L takes BrepFaceSplit's out value, and output S takes its returned list.
            pManager.AddSurfaceParameter("大", "L", "The largest part", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("小", "S", "Small parts", GH_ParamAccess.list);
            pManager.AddNumberParameter("左下角x", "LLx", "Lower left corner X coordinate", GH_ParamAccess.list);
            pManager.AddNumberParameter("左下角y", "LLy", "Lower left corner Y coordinate", GH_ParamAccess.list);
            pManager.AddNumberParameter("右上角x", "URx", "Upper right corner X coordinate", GH_ParamAccess.list);
            pManager.AddNumberParameter("右上角y", "URy", "Upper right corner Y coordinate", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var inputSurface = new GH_Surface();
            var inputLLx = new List<double>();
            var inputLLy = new List<double>();
            var inputURx = new List<double>();
            var inputURy = new List<double>();
            var inputTolerance = double.NaN;
            var inputRun = false;

            if (!DA.GetData(0, ref inputSurface)) return;
            if (!DA.GetDataList(1, inputLLx)) return;
            if (!DA.GetDataList(2, inputLLy)) return;
            if (!DA.GetDataList(3, inputURx)) return;
            if (!DA.GetDataList(4, inputURy)) return;
            // The return value is ignored because the input is optional. Unset, the tolerance
            // stays NaN and is replaced by the document's model absolute tolerance.
            DA.GetData(5, ref inputTolerance);
            if (double.IsNaN(inputTolerance))
            {
                // 使用文档默认公差
                var doc = Rhino.RhinoDoc.ActiveDoc;
                double tolerance = doc.ModelAbsoluteTolerance;
                double angle = doc.ModelAngleToleranceRadians;
                inputTolerance = tolerance;
            }
            // This check covers a zero or negative value that was wired in. NaN has already been
            // replaced by the time it runs.
            if (inputTolerance <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }

            // Run is read only after the tolerance checks, so a bad tolerance posts an error even
            // when Run is false.
            if (!DA.GetData(6, ref inputRun)) return;

            // These are the results used when Run is false: the input surface unchanged as the
            // largest part and an empty list of small parts, so every output still receives data.
            var outputSmallParts = new List<GH_Surface>();
            var outputLargestPart = inputSurface;
            if (inputRun)
            {
                // BrepFaceSplit returns the small parts and hands the largest part back through
                // the out argument, which replaces the passthrough value set above.
                outputSmallParts = new DM_Brep().BrepFaceSplit(inputSurface, inputLLx, inputLLy, inputURx, inputURy, inputTolerance, out outputLargestPart);
            }

            DA.SetData(0, outputLargestPart);
            DA.SetDataList(1, outputSmallParts);
            // The corner lists are echoed unchanged whether or not the split ran.
            DA.SetDataList(2, inputLLx);
            DA.SetDataList(3, inputLLy);
            DA.SetDataList(4, inputURx);
            DA.SetDataList(5, inputURy);
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("DFBB7432-DA96-4E5A-9A27-618ACCFD8343");
    }
}
