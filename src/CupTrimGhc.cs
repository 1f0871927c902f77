/*
 * Cuts away part of a cup brep with a large tilted box. A plane through an anchor point, by
 * default the top of the bounding box's max-X side, is tilted about its Y axis by the slant angle,
 * and a box ten times the brep's bounding-box size is built on it. The Boolean difference is
 * computed only when the run input is true. The plane and cutter are output either way, so the cut
 * can be previewed first. A context-menu item wires a slider and a toggle to the slant and run
 * inputs.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Windows.Forms;

namespace RENRITIA.DMComponent {
    public class CupTrimGhc : GH_Component {

        public CupTrimGhc() : base("杯子裁剪", "CupTrim", "Trim a cup brep", "RENRITIA", "杯子") { }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Adds a menu entry that creates and connects input objects for whichever of the slant and
        /// run inputs has no source yet, then re-solves.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) {
            var newMenu = new ToolStripMenuItem();
            newMenu.Text = "自动展开电池";
            newMenu.Click += delegate (object o, EventArgs e) {
                GH_Document doc = OnPingDocument();
                if (doc != null) {
                    // Input index 2 is the slant angle as registered in RegisterInputParams, so
                    // the registration order there must match these indices.
                    if (Params.Input[2].SourceCount == 0) { // Double Slider
                        IGH_Param param = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The range -1 to 0 covers the default slant of -π/20, about -0.157.
                        slider.Slider.Minimum = -1;
                        slider.Slider.Maximum = 0;
                        slider.Slider.DecimalPlaces = 3;
                        GH_PersistentParam<GH_Number> sp = param as GH_PersistentParam<GH_Number>;
                        // Starts the slider at the value currently stored in the parameter, read
                        // from its first branch and first item.
                        slider.SetSliderValue((decimal)sp.PersistentData.Branches[0][0].Value);
                        // The offsets place the new object to the left of the input grip so that
                        // it does not overlap the component.
                        slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 210, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    // Input index 3 is the run flag.
                    if (Params.Input[3].SourceCount == 0) { // Toggle
                        IGH_Param param = Params.Input[3];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> tp = param as GH_PersistentParam<GH_Boolean>;
                        // The toggle starts from the stored run value, which defaults to false.
                        toggle.Value = tp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }
                    // Re-solves so that the new sources are read at once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(newMenu);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddBrepParameter("曲面", "B", "Brep to be Trimmed", GH_ParamAccess.item);
            pManager.AddPointParameter("锚点*", "P*", "Anchor point", GH_ParamAccess.item);
            pManager.AddNumberParameter("倾斜", "S", "Slant angle in rad", GH_ParamAccess.item, -Math.PI / 20);
            // Run defaults to false, so by default only the plane and cutter previews are
            // produced.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
            pManager.AddPlaneParameter("切割面", "CP", "Cutting plane", GH_ParamAccess.item);
            pManager.AddBrepParameter("切割块", "CB", "Cutter brep", GH_ParamAccess.item);
            pManager[2].Hidden = true;
        }
        protected override void SolveInstance(IGH_DataAccess DA) {
            Brep cupBrep = null;
            Point3d anchor = Point3d.Unset;
            double slant = double.NaN;
            bool run = false;

            if (!DA.GetData(0, ref cupBrep)) return;
            DA.GetData(1, ref anchor);
            if (!DA.GetData(2, ref slant)) return;
            if (!DA.GetData(3, ref run)) return;

            var bbox = cupBrep.GetBoundingBox(true);
            var box = new Box(bbox);

            // PointAt(1, 0.5, 1) is the max-X, mid-Y, max-Z point of the bounding box.
            if (anchor == Point3d.Unset) anchor = bbox.PointAt(1, 0.5, 1);

            var plane = Plane.WorldXY;
            plane.Origin = anchor;
            // The slant is taken in radians and applied about the plane's own Y axis through the
            // anchor.
            plane.Transform(Transform.Rotation(slant, plane.YAxis, anchor));

            var method = new DM_Brep();
            // Each side is ten times the matching bounding-box dimension; for example, an 80 × 80
            // × 100 cup gives 800 × 800 × 1000.
            var cutterBox = method.CreateBoxBase(plane, box.X.Length * 10, box.Y.Length * 10, box.Z.Length * 10);
            if (run) {
                bool result = method.ComputeBooleanDifference(cupBrep, new List<Brep> { cutterBox.ToBrep()} ,
                                                GH_Component.DocumentTolerance(),out var newBrep);
                // If the difference fails, the input brep is passed through unchanged.
                if (result) cupBrep = newBrep;
            }
            DA.SetData(0, cupBrep);
            DA.SetData(1, plane);
            DA.SetData(2, cutterBox.ToBrep());
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("05E1954F-8817-4258-8605-08EEDED9AD18");
    }
}
