/*
 * Deforms a mesh by copying its vertex positions into a point list and handing that list to
 * DM_Point.Point3dMoveWaveCurtain. The call also gets a step count, a step length, a wave size and
 * a Z-lock flag. The moved points are then written back into the same mesh's vertices. Inputs are
 * clamped before the call, so the counts and lengths it receives are never negative. A
 * context-menu item adds a number slider to each of the step, length and wave-size inputs that has
 * no source, seeds it from that input's persistent value, then recomputes.
 */
using System;
using RENRITIA;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public class MeshDeformWaveCurtainGhc : GH_Component
    {
        public MeshDeformWaveCurtainGhc() : base("网格波动", "MDWaveC", "Deform Mesh vertices like waving curtain", "RENRITIA", "网格") { }

        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// The click handler works on the document that contains the component and does nothing
        /// when there is none.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += (o, e) =>
            {
                GH_Document doc = OnPingDocument();

                if (!(doc is null))
                {
                    // Only unconnected inputs get a slider, so clicking again does not stack new
                    // sliders on inputs that are already wired.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[1];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();

                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // Integer slider from 1 to 10 for the step count, with zero decimal
                        // places.
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> pInt = param as GH_PersistentParam<GH_Integer>;
                        // Seeds the slider with the first item of the first branch of the input's
                        // persistent data, which is 10 unless the user has set another value.
                        slider.SetSliderValue((decimal)pInt.PersistentData.Branches[0][0].Value);
                        // Puts the slider 201 units left of and 10 units above the input's pivot,
                        // so it sits beside the component rather than on top of it.
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 201, param.Attributes.Pivot.Y - 10);


                        doc.AddObject(slider, false, int.MaxValue);

                        param.AddSource(slider);
                    }

                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();

                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The step-length slider spans 0 to 1 with two decimals, which covers the
                        // default of 0.1.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> pInt = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)pInt.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 201, param.Attributes.Pivot.Y - 10);


                        doc.AddObject(slider, false, int.MaxValue);

                        param.AddSource(slider);
                    }

                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];

                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();

                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The wave-size slider spans 0 to 10 with two decimals, which covers the
                        // default of 7.5; a slider value of 0 is still raised to 0.01 in
                        // SolveInstance.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> pInt = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)pInt.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 201, param.Attributes.Pivot.Y - 10);


                        doc.AddObject(slider, false, int.MaxValue);

                        param.AddSource(slider);
                    }

                    // Forces a new solve so the values of the newly wired sliders are used at
                    // once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("网格", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("步数", "N", "Total steps of computing", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("步长", "L", "Length of each step", GH_ParamAccess.item, 0.1);
            pManager.AddNumberParameter("波长", "S", "Size of wave", GH_ParamAccess.item, 7.5);
            // This fifth input, the Z lock, gets no slider from the menu item.
            pManager.AddBooleanParameter("锁定z", "Z", "True = Z axis lock", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("网格", "M", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = null;
            int N = 0;
            double L = double.NaN;
            double S = double.NaN;
            bool Z = false;

            if (!DA.GetData(0, ref mesh)) return;
            if (!DA.GetData(1, ref N)) return;
            // Clamping example: N = -5 becomes 0 and L = -0.2 becomes 0, while S has a floor of
            // 0.01, so S = 0 becomes 0.01.
            N = Math.Max(0, N);
            if (!DA.GetData(2, ref L)) return;
            L = Math.Max(0, L);
            if (!DA.GetData(3, ref S)) return;
            S = Math.Max(0.01, S);
            if (!DA.GetData(4, ref Z)) return;

            // Vertices are copied as Point3d, so the deformation works in double precision.
            List<Point3d> points = new List<Point3d>();
            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                Point3d point = mesh.Vertices[i];
                points.Add(point);
            }

            DM_Point pts = new DM_Point();
            // The list is passed by ref, so the method may alter or replace it; the results are
            // read back from the same variable afterwards.
            pts.Point3dMoveWaveCurtain(ref points, N, L, S, Z);

            // Point i is written back to vertex i and narrowed to Point3f, the type that mesh
            // vertices store.
            for (int i = 0; i < mesh.Vertices.Count; i++)
                mesh.Vertices[i] = (Point3f)points[i];

            DA.SetData(0, mesh);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("c0e5ea74-8ea9-4841-88e9-b8565c386adb");
    }
}
