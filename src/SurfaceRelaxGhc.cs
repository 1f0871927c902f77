/*
 * When Run is true, takes the untrimmed surface under the first face of the input, passes it by
 * reference to DM_Brep.SurfaceRelax along with the collision distance and a fixed angle of 0, and
 * outputs the surface that comes back. When Run is false, the input surface is output unchanged.
 * Tolerance falls back to the active document's absolute tolerance when not supplied; a tolerance
 * of zero or less raises an error and sets no output. A context-menu item connects a panel to the
 * distance input and a toggle to Run.
 */
using RENRITIA.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// 曲面放松
    /// </summary>
    public class SurfaceRelaxGhc : GH_Component
    {
        public SurfaceRelaxGhc() : base("曲面放松", "曲面放松", "Surface Relax", "RENRITIA", "曲面") { }
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem itemButton = new ToolStripMenuItem();
            itemButton.Text = "自动展开电池";
            itemButton.Click += (o, e) =>
            {
                GH_Document doc = this.OnPingDocument();//电池所在的文档
                if (doc != null)
                {
                    // The panel shows the distance input's first persistent value as text, 0.1 by
                    // default. It hides the tree-path header and is sized 60 by 20.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param = Params.Input[1];
                        GH_Panel basePoint = new GH_Panel();
                        basePoint.CreateAttributes();
                        basePoint.Name = param.Name;
                        basePoint.NickName = param.Name;
                        basePoint.Properties.DrawPaths = false;
                        var paramData = param as GH_PersistentParam<GH_Number>;
                        basePoint.SetUserText(paramData.PersistentData.Branches[0][0].Value.ToString());
                        basePoint.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 110, (float)param.Attributes.Pivot.Y - 18);
                        basePoint.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(basePoint, false, int.MaxValue);
                        param.AddSource(basePoint);
                    }
                    // The toggle starts from Run's persistent value, false by default. The
                    // optional tolerance input gets no source and keeps its fallback.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        GH_BooleanToggle pointAddShow = new GH_BooleanToggle();
                        pointAddShow.CreateAttributes();
                        pointAddShow.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 134, (float)param.Attributes.Pivot.Y - 11);
                        pointAddShow.Name = param.Name;
                        pointAddShow.NickName = param.Name;
                        var paramData = param as GH_PersistentParam<GH_Boolean>;
                        pointAddShow.Value = (bool)paramData.PersistentData.Branches[0][0].Value;
                        doc.AddObject(pointAddShow, false, int.MaxValue);
                        param.AddSource(pointAddShow);
                    }
                    // Re-solves with the newly connected sources.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(itemButton);//添加自定义添加输入端选项
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.item);
            pManager.AddNumberParameter("距离", "D", "Collision distance", GH_ParamAccess.item, 0.1);
            // No default is registered, so this input stays optional and empty unless wired.
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "Run", "True = Run", GH_ParamAccess.item, false);

            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface surface = new GH_Surface();
            double distance = 0;
            // This stays 0; no input sets it.
            double angle = 0;
            // NaN marks "not supplied". GetData on the empty optional input leaves it unchanged,
            // which triggers the document-tolerance fallback below.
            double tolerance = double.NaN;
            bool run = false;

            //输入
            if (!DA.GetData(0, ref surface)) return;
            if (!DA.GetData(1, ref distance)) return;
            DA.GetData(2, ref tolerance);
            if (double.IsNaN(tolerance))
            {
                Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
                var t = doc.ModelAbsoluteTolerance;
                tolerance = t;
            }
            // For example, a tolerance of -0.01 adds this error, and the else branch, including
            // setting the output, is skipped.
            if (tolerance <= 0) AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
            else
            {
                if (!DA.GetData(3, ref run)) return;
                
                if (run)
                {
                    // Only face 0 of the brep is used, and UnderlyingSurface drops its trims.
                    var rhSurface = surface.Value.Faces[0].UnderlyingSurface();
                    new DM_Brep().SurfaceRelax(ref rhSurface, distance, angle);
                    surface = new GH_Surface(rhSurface);
                }
                // Outputs either the relaxed surface or, when Run is false, the input as received.
                DA.SetData(0, surface);//输出
            }
        }

        protected override Bitmap Icon => null;
        /// <summary>
        /// Grasshopper uses this Guid to identify the component in saved definitions, so it must
        /// stay the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("DF2AB80A-F317-4E0A-A099-77CFC02A3266");
    }
}
