/*
 * Fits a bitmap to the first face of a brep at a given pixel density and reports the sizes
 * involved. The main work is done by DM_Bitmap.ClampBySurface. SolveInstance passes it the face,
 * the bitmap, the density and a sampling multiple (at least 1). It outputs the resampled bitmap
 * together with two surface measurements and two pixel counts. The brep and the density are passed
 * through unchanged. A context-menu item fills unconnected inputs with a brep parameter, a
 * concatenate component, value panels and a run toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// With the hidden exposure below, this keeps the component off the toolbar, while saved
    /// instances still resolve through the GUID at the end of the class.
    /// </summary>
    [System.Obsolete]
    public class BmpClampBySurfaceGhcOB : GH_Component
    {
        public BmpClampBySurfaceGhcOB() : base("位图夹板*旧", "BmpClampOB", "Clamp a bitmap to a brep face", "DM", "位图") { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Each input gets a default source only if nothing is already connected, so repeated
        /// clicks do not add duplicates.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem auto = new ToolStripMenuItem { Text = "自动展开电池" };
            auto.Click += (o, e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc is null) return;
                if (Params.Input[0].SourceCount == 0) { var param = Params.Input[0];
                    Param_Brep create = new Param_Brep();
                    create.Name = param.Name;
                    create.NickName = param.NickName;
                    create.CreateAttributes();
                    create.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 75, param.Attributes.Pivot.Y + 0);
                    doc.AddObject(create, false); param.AddSource(create);
                    // When the canvas shows full names, the new parameter's nickname is switched
                    // to its full name to match the other objects.
                    if (CentralSettings.CanvasFullNames)
                    {
                        create.NickName = create.Name;
                    }
                }
                if (Params.Input[1].SourceCount == 0) { var param = Params.Input[1];
                    // A BmpConcatenateGhcOB component is placed to the left, and its first output
                    // feeds the bitmap input.
                    BmpConcatenateGhcOB concatenate = new BmpConcatenateGhcOB();
                    concatenate.CreateAttributes();
                    concatenate.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 220, param.Attributes.Pivot.Y + 19);
                    doc.AddObject(concatenate, false);
                    // The connection is made to the component's output parameter, not to the
                    // component itself.
                    param.AddSource(concatenate.Params.Output[0]);
                    if (CentralSettings.CanvasFullNames)
                    {
                        concatenate.NickName = concatenate.Name;
                        foreach (var p in concatenate.Params.Input)
                        {
                            p.NickName = p.Name;
                        }
                        foreach (var p in concatenate.Params.Output)
                        {
                            p.NickName = p.Name;
                        }
                    }
                }
                if (Params.Input[2].SourceCount == 0) { var param = Params.Input[2];
                    GH_Panel panel = new GH_Panel();
                    panel.CreateAttributes();
                    panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 150, param.Attributes.Pivot.Y - 19);
                    // Panels get a fixed 60×20 box, so the single value fits without resizing.
                    panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                    panel.Name = param.Name;
                    panel.NickName = param.Name;
                    panel.Properties.DrawPaths = false;
                    GH_PersistentParam<GH_Number> number = param as GH_PersistentParam<GH_Number>;
                    // The panel is seeded with the stored value as text, e.g. the default density
                    // 1.2 becomes "1.2".
                    panel.SetUserText(number.PersistentData.Branches[0][0].Value.ToString());
                    doc.AddObject(panel, false); param.AddSource(panel); }
                if (Params.Input[3].SourceCount == 0) { var param = Params.Input[3];
                    GH_Panel panel = new GH_Panel();
                    panel.CreateAttributes();
                    panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100, param.Attributes.Pivot.Y - 19);
                    panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                    panel.Name = param.Name;
                    panel.NickName = param.Name;
                    panel.Properties.DrawPaths = false;
                    GH_PersistentParam<GH_Integer> integer = param as GH_PersistentParam<GH_Integer>;
                    panel.SetUserText(integer.PersistentData.Branches[0][0].Value.ToString());
                    doc.AddObject(panel, false); param.AddSource(panel); }
                // Run toggle seeded from the stored value, which defaults to true for this
                // component.
                if (Params.Input[4].SourceCount == 0) { var param = Params.Input[4];
                    GH_BooleanToggle toggle = new GH_BooleanToggle();
                    toggle.CreateAttributes();
                    toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 150, param.Attributes.Pivot.Y - 11);
                    toggle.Name = param.Name;
                    toggle.NickName = param.Name;
                    GH_PersistentParam<GH_Boolean> boolean = param as GH_PersistentParam<GH_Boolean>;
                    toggle.Value = boolean.PersistentData.Branches[0][0].Value;
                    doc.AddObject(toggle, false); param.AddSource(toggle);
                }
                // Recomputes so the new sources take effect at once.
                ExpireSolution(true); };
            menu.Items.Add(auto);
        }
        /// <summary>
        /// Unlike the background cleaner, Run defaults to true, so the component computes as soon
        /// as a brep and a bitmap arrive.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "Referring surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B*", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("像素密度", "PU", "In pixels pre unit (mm)", GH_ParamAccess.item, 1.2);
            pManager.AddIntegerParameter("采样倍数", "Mu", "PU multiple", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "Referring brep face", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("像素密度", "PU", "In pixels pre unit (mm)", GH_ParamAccess.item);
            pManager.AddNumberParameter("曲面尺寸", "SS", "The size of input BrepFace in unit (mm)", GH_ParamAccess.list);
            pManager.AddNumberParameter("位图尺寸", "BS", "The size of output bitmap in pixel", GH_ParamAccess.list);
            // Hides the passed-through brep preview so the viewport is not drawn twice.
            pManager[0].Hidden = true;
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare Variables
            Brep input = new Brep();
            // The generic bitmap input is read directly as a System.Drawing.Bitmap here.
            System.Drawing.Bitmap bitmap = null;
            double ppu = double.NaN;
            Int32 pm = 1;
            bool run = false;
            // Check Input
            if (!DA.GetData(0, ref input)) { return; }
            // The bitmap is optional, so a failed read is ignored and only blocks processing
            // below.
            DA.GetData(1, ref bitmap);
            if (!DA.GetData(2, ref ppu)) { return; }
            // Multiples below 1 are raised to 1, e.g. 0 or -3 become 1.
            if (!DA.GetData(3, ref pm)) { return; } pm = System.Math.Max(1, pm);
            if (!DA.GetData(4, ref run)) { return; }
            // Process
            List<double> sizeBrepList = new List<double>();
            List<Int32> sizeBitmapList = new List<Int32>();
            // Processing needs both Run and a bitmap; otherwise the size lists stay empty.
            if (run && bitmap != null)
            {
                // Only the brep's first face is used. The two doubles go to the surface-size
                // output and the two integers go to the bitmap-size output, in that order.
                var bmp = new DM_Bitmap().ClampBySurface(input.Faces[0], bitmap, ppu, pm, out double x, out double y, out Int32 i, out Int32 j);
                sizeBrepList.Add(x); sizeBrepList.Add(y);
                sizeBitmapList.Add(i); sizeBitmapList.Add(j);
                bitmap = bmp;
            }
            // Output
            DA.SetData(0, input);
            // Outputs the resampled bitmap, or the input bitmap (possibly null) when nothing was
            // processed.
            DA.SetData(1, bitmap);
            DA.SetData(2, ppu);
            // These lists hold two values each after processing, and are empty otherwise.
            DA.SetDataList(3, sizeBrepList);
            DA.SetDataList(4, sizeBitmapList);

        }
        /// <summary>
        /// No icon is supplied for this component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;
        /// <summary>
        /// Fixed GUID by which Grasshopper recognises saved instances; it must stay unchanged.
        /// </summary>
        public override Guid ComponentGuid { get => new Guid("9a2d11f3-0e6a-464c-bc29-a310d33ee6f8"); }
    }
}
