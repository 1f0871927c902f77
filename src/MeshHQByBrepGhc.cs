/*
 * Meshes a Brep when the run input is true, and otherwise passes the Brep through unchanged.
 * SolveInstance reads and checks the Brep, mode, tolerance and run flag in that order. It then
 * picks one of three DM_Mesh methods by mode, unifies the mesh normals and reports whether the
 * mesh is closed. A right-click menu item can add a panel and a toggle, wired to the tolerance and
 * run inputs, so both can be edited on the canvas.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// MeshHQByBrepGhc类
    /// </summary>

    public class MeshHQByBrepGhc : GH_Component
    {
        /// <summary>
        /// Registers the component with its name, canvas nickname and description under the
        /// RENRITIA tab and the 网格 panel.
        /// </summary>
        public MeshHQByBrepGhc() : base("高精网格", "MshHQ", "Create a high quality mesh by a brep", "RENRITIA", "网格") { }
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// The menu item creates a helper object only for an input that has no source yet, so
        /// clicking it again adds nothing to inputs already wired.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem
            {
                Text = "自动展开电池"
            };
            item.Click += ((object o, EventArgs e) =>
            {
                GH_Document doc = base.OnPingDocument();
                if (doc is null)
                    return;
                // Input 2 is the tolerance; the panel text comes from the first item of its first
                // persistent branch, which is 0.03 unless the user set another value.
                if (base.Params.Input[2].SourceCount == 0)
                {
                    IGH_Param inputD = base.Params.Input[2];
                    var booView = new Grasshopper.Kernel.Special.GH_Panel();
                    booView.CreateAttributes();
                    booView.Name = inputD.Name;
                    booView.NickName = inputD.Name;
                    booView.Properties.DrawPaths = false;
                    var param = inputD as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                    booView.SetUserText(param.PersistentData.Branches[0][0].Value.ToString());
                    // Places the panel 110 units left of the input grip and 19 above it, sized 60
                    // by 20.
                    booView.Attributes.Pivot = new System.Drawing.PointF(inputD.Attributes.Pivot.X - 110, inputD.Attributes.Pivot.Y - 19);
                    booView.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                    doc.AddObject(booView, false);
                    inputD.AddSource(booView);
                }
                // Input 3 is the run flag; the toggle starts at the value the input already holds,
                // so wiring it in does not change the result.
                if (base.Params.Input[3].SourceCount == 0)
                {
                    IGH_Param inputReset = base.Params.Input[3];
                    Grasshopper.Kernel.Special.GH_BooleanToggle booReset = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                    booReset.CreateAttributes();
                    booReset.Attributes.Pivot = new System.Drawing.PointF(inputReset.Attributes.Pivot.X - 130, inputReset.Attributes.Pivot.Y - 11);
                    booReset.Name = inputReset.Name;
                    booReset.NickName = inputReset.Name;
                    var param = inputReset as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                    booReset.Value = param.PersistentData.Branches[0][0].Value;
                    doc.AddObject(booReset, false);
                    inputReset.AddSource(booReset);
                }
                // Recomputes the component so the new sources take effect at once.
                ExpireSolution(true);
            });
            menu.Items.Add(item);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager) //register input plug
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("模式", "M", "0 - Default, 1 - Analysis, 2 - Tolerance", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("精度", "T", "M_Tolerance", GH_ParamAccess.item, 0.03);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);

            // The named values let the mode input offer its three choices from its menu.
            Grasshopper.Kernel.Parameters.Param_Integer paramM =
                pManager[1] as Grasshopper.Kernel.Parameters.Param_Integer;
            paramM.AddNamedValue("0 - 默认", 0);
            paramM.AddNamedValue("1 - 分析", 1);
            paramM.AddNamedValue("2 - 自定义", 2);

            // Hides the Brep input's preview so the viewport shows only the output geometry.
            pManager[0].Hidden = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) //register output plug
        {
            pManager.AddGeometryParameter("物体", "G", "Geometry", GH_ParamAccess.item);
            pManager.AddBooleanParameter("封闭", "C", "Is mesh closed", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //hub
            Brep inputB = null;
            int inputMode = 0;
            double inputTolerance = double.NaN;
            bool inputO = false;

            //input data from grasshopper
            if (!DA.GetData(0, ref inputB)) { return; }
            if (!inputB.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Brep is NOT valid.");
                return;
            }
            if (!DA.GetData(1, ref inputMode)) { return; }
            if (!DA.GetData(2, ref inputTolerance)) { return; }
            // The tolerance is checked in every mode, although only mode 2 passes it to the
            // mesher; for example, 0.0000005 stops the solve with an error.
            if (inputTolerance < 0.000001)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.000001.");
                return;
            }
            if (!DA.GetData(3, ref inputO)) { return; }

            //process data
            GeometryBase geoRe = null;
            bool boolRe = false;
            string modeRe = null;
            // With run off, the input Brep goes out unchanged, the closed flag stays false and
            // modeRe stays null.
            if (!inputO)
            {
                geoRe = inputB;
            }
            if (inputO)
            {
                Mesh mE = null;
                // Only modes 0, 1 and 2 assign a mesher; any other mode leaves mE null and stops
                // the solve with an error.
                if (inputMode == 0)
                {
                    modeRe = "默认";
                    mE = new DM_Mesh().CreateFromBrepDefault(inputB);
                }
                if (inputMode == 1)
                {
                    modeRe = "分析";
                    mE = new DM_Mesh().CreateFromBrepAnalysis(inputB);
                }
                if (inputMode == 2)
                {
                    modeRe = "自定义";
                    mE = new DM_Mesh().CreateFromBrep(inputB, inputTolerance);
                }
                if (mE == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No mesh was created; the input Mode should be 0, 1 or 2.");
                    return;
                }
                // Makes the face normals consistent before the closed state is read and the mesh
                // is output.
                mE.UnifyNormals();
                geoRe = mE;
                boolRe = mE.IsClosed;
            }
            // Concatenating the null modeRe adds nothing, so with run off the second line reads
            // 模式: with no mode; with run on and mode 0 it reads 模式: 默认.
            base.Message = "高精网格开启: " + inputO + "\r\n模式: " + modeRe;

            //output data to Grasshopper
            DA.SetData(0, geoRe);
            DA.SetData(1, boolRe);
        }

        protected override System.Drawing.Bitmap Icon => RENRITIA.Properties.Resources.MeshHQByBrepIcon; //Icon: 24x24 pixels
        /// <summary>
        /// This GUID identifies the component type in saved documents, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5797f073-78c3-4285-a4c2-ff5d6a148bb8"); //message searching locations
    }
}
