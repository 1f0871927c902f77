/*
 * Subtracts a flattened list of cutter breps from one brep with DM_Brep.ComputeBooleanDifference
 * when the run switch is on. It outputs a status text and the resulting brep, or the uncut brep
 * when run is off. SolveInstance stores display state in instance fields (clipping box, brep or
 * mesh to draw, wire colour, materials, zebra mesh). ClippingBox and DrawViewportMeshes later read
 * those fields, so the viewport shows whatever the latest solve stored. A context-menu action can
 * attach a toggle to an unconnected run input and re-solve.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

using Rhino;
using Rhino.Geometry;
using Rhino.Display;

using Grasshopper.Kernel;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper;


namespace RENRITIA.DMComponent
{
    public class CarveSubtractGhc : GH_Component 
    {
        /// <summary>
        /// This holds the extent of the custom drawing that Grasshopper uses for viewport clipping.
        /// It is reset on the first iteration and set from the result brep's bounding box.
        /// </summary>
        BoundingBox clippingBox = BoundingBox.Empty;
        /// <summary>
        /// The preview fields start non-null, and each display mode nulls the ones it does not use,
        /// because DrawViewportMeshes picks its drawing path purely from which fields are non-null.
        /// </summary>
        Brep previewOverrideBrep = new Brep();
        Mesh previewOverrideMesh = new Mesh();
        Mesh previewZebraMesh = new Mesh();
        /// <summary>
        /// Color.Empty marks "no wire colour", and DrawViewportMeshes compares against it before
        /// drawing wires alone.
        /// </summary>
        Color wireColor = Color.Empty;
        DisplayMaterial materialOverrideBrep = null;
        DisplayMaterial materialOverrideMesh = null;
        public CarveSubtractGhc() : base("车刻打磨", "CarveSubtract", "Subtract cutter breps", "RENRITIA", "杯子") { }
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Only input 4, the run switch, gets a toggle. The toggle starts from that input's stored
        /// value, which defaults to false.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e) {
                GH_Document doc = this.OnPingDocument();

                if (doc != null)
                {
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var mEP = Params.Input[4];
                        var newComponent = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        newComponent.CreateAttributes();
                        newComponent.Name = mEP.Name;
                        newComponent.NickName = mEP.Name;
                        GH_PersistentParam<GH_Boolean> pbool = mEP as GH_PersistentParam<GH_Boolean>;
                        newComponent.Value = ((GH_Boolean)pbool.PersistentData.Branches[0][0]).Value;
                        newComponent.Attributes.Pivot = new PointF(mEP.Attributes.Pivot.X - 140, mEP.Attributes.Pivot.Y - 11);
                        doc.AddObject(newComponent, false, int.MaxValue);
                        mEP.AddSource(newComponent);
                    }
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("被切", "B", "The brep to be carved", GH_ParamAccess.item);
            pManager.AddBrepParameter("刀刃", "CB", "The cutter breps", GH_ParamAccess.list);
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager.AddIntegerParameter("显示", "M", "0 - Null, 1 - WireFrame, 2 - Plaster, 3 - Steel, 4 - Plastic, 5 - Glass(fast), 6 - Glass(slow), 7 - Zebra(slower)", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("计算", "R", "The switch to run boolean difference operation", GH_ParamAccess.item, false);
            // Flatten collapses any cutter tree into one list, so a single iteration receives
            // every cutter at once.
            pManager[1].DataMapping = GH_DataMapping.Flatten;
            pManager[2].Optional = true;

            //set named value
            Param_Integer pModel = (Param_Integer)pManager[3];
            // These named values let the mode be picked from the input's menu, and their numbers
            // match the switch cases in SolveInstance.
            pModel.AddNamedValue("0 - 不显示", 0);
            pModel.AddNamedValue("1 - 轮廓线", 1);
            pModel.AddNamedValue("2 - 石膏", 2);
            pModel.AddNamedValue("3 - 不锈钢", 3);
            pModel.AddNamedValue("4 - 塑料", 4);
            pModel.AddNamedValue("5 - 玻璃（快）", 5);
            pModel.AddNamedValue("6 - 玻璃（慢）", 6);
            pModel.AddNamedValue("7 - 斑马纹", 7);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("信息", "I", "Info", GH_ParamAccess.item);
            pManager.AddBrepParameter("曲面", "B", "The carved brep", GH_ParamAccess.item);
            pManager[1].Hidden = true;//the carved brep is drawn by the component's own preview
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //...Input Settings
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;//Display Settings
            Brep bout = null;
            List<Brep> cuts = new List<Brep>();
            double tol = 0.01;
            int model = 0;
            bool run = false;
            string info = null;
            //...Input Check
            if (!DA.GetData(0, ref bout))
                return;
            if (!bout.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BrepToCarve is not a valid brep");
                return;
            }
            if (!DA.GetDataList(1, cuts))
                return;
            foreach (var cut in cuts)
            {
                if (!cut.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input CutterBreps is not a valid brep");
                    return;
                }
            }
            // With no tolerance supplied, GetData leaves tol at its 0.01 initial value. The
            // document tolerance is used only when NaN is actually passed in.
            DA.GetData(2, ref tol);
            if (double.IsNaN(tol))
            {
                RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;
                double tol1 = rhinoDoc.ModelAbsoluteTolerance;
                double angleTol = rhinoDoc.ModelAngleToleranceRadians;
                tol = tol1;
            }
            if (tol <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            if (!DA.GetData(3, ref model))
                return;
            // The clamp maps out-of-range modes to the nearest valid one. For example, 9 becomes 7
            // and -2 becomes 0.
            model = Math.Max(0, Math.Min(7, model));
            if (!DA.GetData(4, ref run))
                return;

            // When run is false no boolean is attempted, info stays null, and the input brep is
            // output and previewed unchanged.
            if (run)
            {
                // After the call, bout is replaced by boutcut in both the success and failure
                // branches, so the output and the preview show whatever ComputeBooleanDifference
                // returned.
                bool success = new DM_Brep().ComputeBooleanDifference(bout, cuts, tol, out var boutcut);
                if (success)
                    info = "Boolean Success.";
                if(!success)
                {
                    info = "Boolean Failed.";
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Boolean Failed");
                }
                    bout = boutcut;
            }
            DA.SetData(0, info);
            DA.SetData(1, bout);
            // Display fields are updated only for a non-null result. Otherwise they keep the
            // values stored by an earlier solve.
            if (bout != null)
            {
                clippingBox = bout.GetBoundingBox(false);
                // Mode 0 clears every field, so nothing is drawn. Mode 1 keeps the brep with only
                // a wire colour. Modes 2 to 5 add a shaded material to the brep. Mode 6 draws a
                // glass mesh, and mode 7 draws a zebra mesh.
                switch (model)
                {
                    case 0:
                        previewOverrideBrep = null;
                        previewOverrideMesh = null;
                        wireColor = Color.Empty;
                        materialOverrideBrep = null;
                        materialOverrideMesh = null;
                        previewZebraMesh = null;
                        break;
                    case 1:
                        previewOverrideBrep = bout;
                        previewOverrideMesh = null;
                        wireColor = Color.FromArgb(64, 114, 120);

                        materialOverrideBrep = null;
                        materialOverrideMesh = null;
                        previewZebraMesh = null;
                        break;
                    case 2:
                        previewOverrideBrep = bout;
                        previewOverrideMesh = null;
                        wireColor = Color.FromArgb(64, 114, 120);
                        materialOverrideBrep = new DisplayMaterial(new DM_Material().Plaster());
                        materialOverrideMesh = null;
                        previewZebraMesh = null;
                        break;
                    case 3:
                        previewOverrideBrep = bout;
                        previewOverrideMesh = null;
                        wireColor = Color.FromArgb(64, 114, 120);
                        materialOverrideBrep = new DisplayMaterial(new DM_Material().Steel());
                        materialOverrideMesh = null;
                        previewZebraMesh = null;
                        break;
                    case 4:
                        previewOverrideBrep = bout;
                        previewOverrideMesh = null;
                        wireColor = Color.FromArgb(64, 114, 120);
                        materialOverrideBrep = new DisplayMaterial(new DM_Material().Plastic());
                        materialOverrideMesh = null;
                        previewZebraMesh = null;
                        break;
                    case 5:
                        previewOverrideBrep = bout;
                        previewOverrideMesh = null;
                        wireColor = Color.FromArgb(64, 114, 120);
                        materialOverrideBrep = new DisplayMaterial(new DM_Material().Glass());
                        materialOverrideMesh = null;
                        previewZebraMesh = null;
                        break;
                    case 6:
                        previewOverrideBrep = null;
                        // Mode 6 nulls the brep, so although wireColor is set, no wires are drawn.
                        // Only the mesh built by DM_Mesh.CreateFromBrep with 0.06 is shaded in
                        // glass.
                        previewOverrideMesh = new DM_Mesh().CreateFromBrep(bout, 0.06);
                        wireColor = Color.FromArgb(64, 114, 120);
                        materialOverrideBrep = null;
                        materialOverrideMesh = new DisplayMaterial(new DM_Material().Glass());
                        previewZebraMesh = null;
                        break;
                    case 7:
                        previewOverrideBrep = null;
                        previewOverrideMesh = null;
                        wireColor = Color.FromArgb(64, 114, 120);
                        materialOverrideMesh = null;
                        materialOverrideBrep = null;
                        // Mode 7 leaves only the zebra mesh non-null, built with 0.02, so neither
                        // wires nor shaded material are drawn.
                        previewZebraMesh = new DM_Mesh().CreateFromBrep(bout, 0.02);
                        break;
                }
            }
        }
        public override BoundingBox ClippingBox
        {
            get { return clippingBox; }
        }
        /// <summary>
        /// The four checks are independent. Mode 7 takes the first, modes 2 to 5 the second (shaded
        /// plus wires), mode 1 the third (wires only because no material is set), and mode 6 the
        /// fourth.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (previewZebraMesh != null)
            {
                args.Display.DrawZebraPreview(previewZebraMesh, Color.White);
            }
            if (previewOverrideBrep != null && materialOverrideBrep != null)
            {
                args.Display.DrawBrepShaded(previewOverrideBrep, materialOverrideBrep);
                args.Display.DrawBrepWires(previewOverrideBrep, wireColor, -1);
            }
            if (previewOverrideBrep != null && wireColor != Color.Empty && materialOverrideBrep == null)
            {
                args.Display.DrawBrepWires(previewOverrideBrep, wireColor, -1);
            }
            if (previewOverrideMesh != null && materialOverrideMesh != null)
            {
                args.Display.DrawMeshShaded(previewOverrideMesh, materialOverrideMesh);
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }
        
        /// <summary>
        /// This fixed GUID identifies the component in saved Grasshopper files, so changing it
        /// stops existing definitions from finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("ea9715b5-cb73-4708-9e91-5775c7fa6285"); }
        }
    }
}
