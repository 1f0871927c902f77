/*
 * Builds a Grasshopper component that splits a surface closed in one direction, such as a
 * cylinder, into a diamond pavilion: a point tree, bottom and top seal faces, quad and triangle
 * faces near each end, and the middle faces. SolveInstance reads and checks the inputs in order,
 * and returns with an error message at the first failure. It then passes the brep's first face to
 * DM_Brep.CreateDiamondPavilion and writes the eight results to the outputs. A context menu item
 * adds sliders to the two count inputs when they have no source, then solves again.
 */
using System;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using DMLicenseCore;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Rhino;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public class SurfaceDiamondPavilionGhc : GH_Component
    {
       public SurfaceDiamondPavilionGhc() : base("曲面钻石分割", "BFDiamond", "Create diamond pavilion for closed surface like cylinder",
           "RENRITIA", "曲面") { }

        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Adds one menu item whose click handler runs later, so the input checks happen when the
        /// user clicks, not when the menu is built.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem addu = new System.Windows.Forms.ToolStripMenuItem();
            addu.Text = "自动展开电池";
            addu.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = this.OnPingDocument();
                if (doc != null)
                {
                    // A slider is created only when the input has no wire, so clicking again never
                    // adds a second slider to a connected input.
                    if (this.Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param pu = this.Params.Input[1];
                        GH_NumberSlider uslider = new GH_NumberSlider();
                        uslider.CreateAttributes();
                        uslider.Name = pu.Name;
                        uslider.NickName = pu.Name;
                        uslider.Slider.Minimum = 6;
                        uslider.Slider.Maximum = 64;
                        uslider.Slider.DecimalPlaces = 0;
                        // The slider starts at the input's stored value, read from the first item
                        // of the first branch of its persistent data; left unedited that is the
                        // registered default of 12.
                        GH_PersistentParam<GH_Integer> p_u = pu as GH_PersistentParam<GH_Integer>;
                        uslider.SetSliderValue(((GH_Integer)p_u.PersistentData.Branches[0][0]).Value);
                        // Places the slider 201 units left of and 10 units above the input grip,
                        // so it sits just beside the component.
                        uslider.Attributes.Pivot = new PointF(pu.Attributes.Pivot.X - 201, pu.Attributes.Pivot.Y - 10);
                        doc.AddObject(uslider, false);
                        pu.AddSource(uslider);
                    }

                    // Same steps for the v count, with a lower minimum of 4 and a default of 10.
                    if (this.Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param pv = this.Params.Input[2];
                        GH_NumberSlider vslider = new GH_NumberSlider();
                        vslider.CreateAttributes();
                        vslider.Name = pv.Name;
                        vslider.NickName = pv.Name;
                        vslider.Slider.Minimum = 4;
                        vslider.Slider.Maximum = 64;
                        vslider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> p_v = pv as GH_PersistentParam<GH_Integer>;
                        vslider.SetSliderValue(((GH_Integer)p_v.PersistentData.Branches[0][0]).Value);
                        vslider.Attributes.Pivot = new PointF(pv.Attributes.Pivot.X - 201, pv.Attributes.Pivot.Y - 10);
                        doc.AddObject(vslider, false);
                        pv.AddSource(vslider);
                    }

                    // Expiring the component makes it solve again with the newly wired sliders as
                    // sources.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(addu);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "BrepFace to offset", GH_ParamAccess.item);
            pManager.AddIntegerParameter("数量u", "Cu", "Count on u direction, even number >= 6.", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter("数量v", "Cv", "Count on v direction, integer number >= 4.", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            pManager.AddGenericParameter("证书", "L", "License", GH_ParamAccess.list);
            // Only the tolerance is optional; when it stays unconnected it keeps the NaN it is
            // given in SolveInstance.
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // SolveInstance writes outputs by index 0 to 7, so adding or moving a parameter here
            // shifts every later SetData call.
            pManager.AddPointParameter("点表", "Pts", "Point tree", GH_ParamAccess.tree);
            pManager.AddBrepParameter("底平面", "BtmSrf", "Bottom seal face", GH_ParamAccess.item);
            pManager.AddBrepParameter("底周4", "BtmQuad", "Quad faces near bottom", GH_ParamAccess.list);
            pManager.AddBrepParameter("底周3", "BtmTri", "Triangle faces near bottom", GH_ParamAccess.list);

            pManager.AddBrepParameter("中间", "Pavilion", "Pavilion faces", GH_ParamAccess.list);
            pManager.AddBrepParameter("顶周4", "TopQuad", "Quad faces near top", GH_ParamAccess.list);
            pManager.AddBrepParameter("顶周3", "TopTri", "Trianle faces near top", GH_ParamAccess.list);
            pManager.AddBrepParameter("顶平面", "TopSrf", "Top seal face", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep surface = null;
            int uNum = 0;
            int vNum = 0;
            double tol = double.NaN;
            bool run = false;
            List<LicenseStatus> licenses = new List<LicenseStatus>();

            // Each failed read or check returns before any output is set, so the component shows
            // no results.
            if (!DA.GetData(0, ref surface)) return;
            if (!surface.IsValid)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input BrepFace is no valid");
                return;
            }
            if (!DA.GetData(1, ref uNum)) return;
            // Example: 13 % 2 is 1 and the solve stops; 12 passes.
            if (uNum % 2 == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input U should be even.");
                return;
            }
            if (!DA.GetData(2, ref vNum)) return;
            DA.GetData(3, ref tol);
            // NaN means no tolerance was supplied, so the active Rhino document's absolute model
            // tolerance is used instead.
            if (double.IsNaN(tol))
            {
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                double dt = doc.ModelAbsoluteTolerance;
                double da = doc.ModelAngleToleranceRadians;
                tol = dt;
            }
            // A zero or negative value, whether from the input or from the document, stops the
            // solve.
            if (tol <= 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            if (!DA.GetData(4, ref run)) return;
            if (!DA.GetDataList(5, licenses)) return;
            // The loop stops at the first accepted entry; an empty license list leaves right false
            // and ends the solve with an error.
            bool right = false;
            for (int i = 0; i < licenses.Count; i++)
            {
                if (!(licenses[i] != LicenseStatus.limited && licenses[i] != LicenseStatus.none) || licenses[i] == LicenseStatus.exported)
                {
                    right = true;
                    break;
                }
            }
            if (!right)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Wrong license");
                return;
            }

            // Any exported entry marks a demo run, which later replaces the counts the user gave.
            bool demo = false;
            for (int i = 0; i < licenses.Count; i++)
            {
                if (licenses[i] == LicenseStatus.exported)
                {
                    demo = true;
                    break;
                }
            }

            // These defaults are written when run is false: an empty tree, null seal faces and
            // empty lists. Downstream components then get empty data rather than results from an
            // earlier solve.
            DataTree<Point3d> tree = new DataTree<Point3d>();
            Brep btmSRF = null;
            List<Brep> btmTriList = new List<Brep>();
            List<Brep> btmquadlist = new List<Brep>();
            List<Brep> triqualist = new List<Brep>();
            List<Brep> pavilionlist = new List<Brep>();
            List<Brep> quadtrilist = new List<Brep>();
            Brep topSRF = null;

            if (run)
            {
                if (demo)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "DEMO version can't change uv count.");
                    // The demo counts equal the registered defaults of the two count inputs.
                    uNum = 12;
                    vNum = 10;
                }

                // Only the first face of the brep is used; IsClosed(0) tests closure in its u
                // direction, which the pavilion needs in order to wrap around.
                BrepFace bf = surface.Faces[0];
                if (!bf.IsClosed(0))
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input BrepFace is not closed like cylinder.");
                    return;
                }
                DM_Brep dm_Brep = new DM_Brep();
                // The out arguments replace the empty defaults above; when ok is false the method
                // returns before any output is written.
                bool ok = dm_Brep.CreateDiamondPavilion(bf, uNum, vNum, tol, out tree, out btmSRF, out btmquadlist, out btmTriList, out pavilionlist, out triqualist, out quadtrilist, out topSRF);
                if (!ok)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Operation failed.");
                    return;
                }
            }

            // The face lists reach outputs 2 to 6 in the same order that the out arguments return
            // them.
            DA.SetDataTree(0, tree);
            DA.SetData(1, btmSRF);
            DA.SetDataList(2, btmquadlist);
            DA.SetDataList(3, btmTriList);
            DA.SetDataList(4, pavilionlist);
            DA.SetDataList(5, triqualist);
            DA.SetDataList(6, quadtrilist);
            DA.SetData(7, topSRF);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("97ebb7ca-2065-488c-b368-1a86fa9a3d40");
    }
}
