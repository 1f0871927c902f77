/*
 * Softens the sharp edges of a mesh with either a rounded fillet or a flat chamfer, using
 * RhinoCommon's Mesh.WithEdgeSoftening. SolveInstance validates the mesh, clamps the radius and
 * converts the angle threshold from radians to degrees before the call. The edit runs only when
 * the compute input is True; otherwise the input mesh passes through and the angle output is NaN.
 * A context menu item creates a panel holding the current radius and a toggle holding the current
 * compute value, and wires each one into its input if that input is unconnected.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class MeshFilletGhc : GH_Component
    {
        public MeshFilletGhc()
          : base("网格倒角", "MeshFillet", "Fillet mesh edge", "RENRITIA", "网格")
        { }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem itemFacet = new System.Windows.Forms.ToolStripMenuItem();
            itemFacet.Text = "自动展开电池";
            itemFacet.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[1];
                        Grasshopper.Kernel.Special.GH_Panel panel = new Grasshopper.Kernel.Special.GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        // The panel's text comes from the first item of the first branch of the
                        // radius input's persistent data, which holds the 0.1 default unless the
                        // user changed it.
                        var gh_number = param as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(gh_number.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19);
                        // The bounds fix the panel at 60 by 20 units, placed 110 units left and 19
                        // units up from the radius socket.
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false, int.MaxValue);
                        param.AddSource(panel);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        Grasshopper.Kernel.Special.GH_BooleanToggle compute = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        compute.CreateAttributes();
                        compute.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        compute.Name = param.Name;
                        compute.NickName = param.Name;
                        var gh_bool = param as GH_PersistentParam<GH_Boolean>;
                        // The toggle starts with the compute input's stored value, so wiring it in
                        // does not change the current result.
                        compute.Value = gh_bool.PersistentData.Branches[0][0].Value;
                        doc.AddObject(compute, false, int.MaxValue);
                        param.AddSource(compute);
                    }
                    // A single re-solve after both objects are wired picks up their values.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(itemFacet);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("网格", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("半径", "R", "Radius", GH_ParamAccess.item, 0.1);
            pManager.AddAngleParameter("阈值", "A", "Angle of thredhold", GH_ParamAccess.item, Math.PI * 0.4);
            pManager.AddIntegerParameter("类型", "C", "0 = Fillet, 1 = Chamfer", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算", "R", "True = Compute fillet", GH_ParamAccess.item, false);

            // The named values let the user choose 0 for fillet or 1 for chamfer from the integer
            // input's menu.
            Grasshopper.Kernel.Parameters.Param_Integer param = pManager[3] as Grasshopper.Kernel.Parameters.Param_Integer;
            param.AddNamedValue("0 - 圆角", 0);
            param.AddNamedValue("1 - 切角", 1);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("网格", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("阈值", "A", "Angle of thredhold (degree)", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = null;
            double radius = double.NaN;
            double thredhold = double.NaN;
            int type = 0;
            Boolean compute = false;

            // Get Mesh
            if (!DA.GetData(0, ref mesh)) return;
            if (!mesh.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Mesh is not valid.");
                return;
            }

            // Get Radius
            if (!DA.GetData(1, ref radius)) return;
            // Negative radii are clamped, so -0.5 becomes 0.
            if (radius < 0) radius = 0;

            // Get Threshold
            if (!DA.GetData(2, ref thredhold)) return;

            // Get Type
            if (!DA.GetData(3, ref type)) return;

            // Get Compute
            if (!DA.GetData(4, ref compute)) return;

            double feature = double.NaN;
            Boolean chamfer = false;
            if (compute)
            {
                // Any type other than 1 keeps chamfer false, so a value such as 2 gives a fillet.
                if (type == 0) chamfer = false;
                if (type == 1) chamfer = true;

                // The threshold is read as radians and turned into degrees for the softening call
                // and for the angle output. For example, the default 0.4π gives 0.4π × 180 / π =
                // 72.
                feature = thredhold * 180 / Math.PI;

                // Apply
                mesh = mesh.WithEdgeSoftening(radius, chamfer, false, false, feature);
            }

            // Output 0 is either the softened mesh or, when compute is False, the validated input
            // mesh. Output 1 is the threshold in degrees, or NaN when compute is False.
            DA.SetData(0, mesh);
            DA.SetData(1, feature);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("c6341658-303d-486f-9486-ca0ed5e92775");
    }
}
