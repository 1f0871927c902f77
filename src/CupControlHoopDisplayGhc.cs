/*
 * Draws each hoop of a DM_Cup as a dashed circle in the viewport, with an index-and-diameter label
 * beside it, and has no outputs. SolveInstance reads the cup, colour, text height and display
 * switch, asks the cup for its hoop circles, and breaks each circle into dash segments. It also
 * builds one upright label per hoop and then stores the lines, labels, colour and a clipping box
 * in fields. ClippingBox and DrawViewportMeshes read those fields whenever Grasshopper redraws, so
 * they show whatever the last completed solve stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Display;
using Grasshopper.GUI;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino.Collections;
using Rhino.UI;
using Grasshopper.Kernel.Data;
using Rhino;
using Grasshopper.Kernel.Special;
using System.Windows.Forms;
using System.Media;
using DMLicenseCore;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// 显示/隐藏控制环
    /// </summary>
    public class CupControlHoopDisplayGhc : GH_Component
    {


        #region overrides for prevew mesh
        //set the bounding box for preview rendering
        private BoundingBox clippingBox = BoundingBox.Empty;

        /// <summary>
        /// Drawn as a zebra preview on each redraw; it starts as an empty mesh and this class does
        /// not replace it.
        /// </summary>
        private Mesh previewZebraMesh = new Mesh();


        /// <summary>
        /// Holds the dash segments of every hoop; each solve that gets past its input checks
        /// replaces it with a new list.
        /// </summary>
        private List<Line> previewOverrideLine = new List<Line>();
        /// <summary>
        /// Holds one label per hoop, in the order in which the cup returns its hoops.
        /// </summary>
        private List<Rhino.Display.Text3d> previewOverrideText3d = new List<Rhino.Display.Text3d>();
        /// <summary>
        /// Drawn as wires only when no brep material is set and a wire colour is; it starts as an
        /// empty brep.
        /// </summary>
        private Brep previewOverrideBrep = new Brep();
        private Mesh previewOverrideMesh = new Mesh();

        /// <summary>
        /// Color.Empty means no colour has been chosen. It stays so until a solve with display on
        /// and valid hoops copies the input colour here, and the brep branches of
        /// DrawViewportMeshes test against it.
        /// </summary>
        private Color wireColor = Color.Empty;
        /// <summary>
        /// While this is null, the shaded brep branch of DrawViewportMeshes is skipped.
        /// </summary>
        private DisplayMaterial materialOverrideBrep = null;
        private DisplayMaterial materialOverrideMesh = null;
        #endregion


        /// <summary>
        /// Initializes a new instance of the CupControlHoopDisplayGhc class.
        /// </summary>
        public CupControlHoopDisplayGhc()
          : base("杯子控制环", "CHDis",
              "显示/隐藏控制环 Display cup control hoop",
              "RENRITIA", "杯子")
        {
        }



        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("DM杯子", "DM_C", "input DM_Cup class", GH_ParamAccess.item);
            pManager.AddColourParameter("颜色", "C", "Color", GH_ParamAccess.item, Color.Purple);
            pManager.AddNumberParameter("字高", "H", "FontSize", GH_ParamAccess.item, 4.0);
            pManager.AddBooleanParameter("显示", "D", "True = Display ON", GH_ParamAccess.item, true);
            // Only the cup is optional, so a missing cup does not block the solve. It reaches the
            // branch that clears the preview, the same as switching display off.
            pManager[0].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

        }


        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The box is emptied at the first iteration, so an extent from an earlier solve is not
            // kept when display is off or the cup is missing.
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;

            DM_Cup MyCup = null;
            Color myColor = Color.Empty;
            double textHeight = 0;
            bool isDisplayOn = false;

            DA.GetData(0, ref MyCup);
            // These inputs have defaults, so the returns fire only when data cannot be read, and
            // returning leaves the previous preview fields as they were.
            if (!DA.GetData(1, ref myColor)) return;
            if (!DA.GetData(2, ref textHeight)) return;
            if (!DA.GetData(3, ref isDisplayOn)) return;

            // Either condition clears the lines and labels, so nothing is drawn, while wireColor
            // and clippingBox keep their last values.
            if (!isDisplayOn || MyCup == null)
            {
                previewOverrideLine = new List<Line>();
                previewOverrideText3d = new List<Text3d>();
            }
            else
            {
                //创建控制环
                List<Circle> controlHoops = new List<Circle>();
                // ControlHoop reports through its return value whether hoops could be made; on
                // false the preview is cleared just as with display off.
                bool flag = MyCup.ControlHoop(out controlHoops);
                if (!flag)
                {
                    previewOverrideLine = new List<Line>();
                    previewOverrideText3d = new List<Text3d>();
                }
                else
                {
                    previewOverrideLine = new List<Line>();
                    previewOverrideText3d = new List<Text3d>();
                    //虚线模式
                    double totalLength = 0;
                    for (int i = 0; i < controlHoops.Count; i++)
                    {
                        double refLength = controlHoops[i].Circumference;
                        totalLength += refLength;
                    }
                    // The dash length scales with the mean hoop circumference, so dashes look
                    // alike on small and large cups. Hoops of 100 and 200 give a mean of 150 and
                    // dashes of 150 × 0.018 = 2.7.
                    double dashLength = (totalLength / controlHoops.Count) * 0.018; //虚线长度

                    List<Line> lines = new List<Line>();
                    foreach (var circle in controlHoops)
                    {
                        Curve nurbsCircle = circle.ToNurbsCurve();
                        List<Line> dashLines = new DM_Curve().DashLine(nurbsCircle, dashLength);
                        // If any hoop cannot be dashed, the solve stops here with the lists
                        // already cleared above. No hoop or label then shows, and the colour and
                        // clipping box are not refreshed.
                        if (dashLines == null) return;
                        lines.AddRange(dashLines);
                    }
                    previewOverrideLine = lines;

                    double d = textHeight;
                    //文本标记
                    List<Text3d> cp_markers = new List<Text3d>();
                    for (int i = 0; i < controlHoops.Count; i++)
                    {
                        // The plane runs through the world origin with its X along world X and its
                        // Y along world Z. Labels therefore stand upright facing world −Y,
                        // whatever the cup's base plane is.
                        Plane textpl = new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 0, 1));
                        // The text origin sits on the hoop's point in world +X from its centre,
                        // lowered by half the text height, so the text is centred vertically on
                        // that point.
                        textpl.Origin = (controlHoops[i].Center + new Vector3d(controlHoops[i].Radius, 0, -d * 0.5));  //让字符原点在圆心,
                        double num = controlHoops[i].Radius * 2;
                        // Rounding to whole units keeps label lengths steady as the cup changes; a
                        // radius of 37.26 gives 74.52 and then 75.
                        num = Math.Round(num, 0);  //防止TEXT文本基准高度有差异。必须四舍五入,这样好歹还显示五种状态

                        // The leading spaces push the text away from the hoop, so hoop 2 with a
                        // diameter of 75 reads "  [2] 75".
                        Rhino.Display.Text3d c_marker = new Rhino.Display.Text3d("  [" + i.ToString() + "] " + num.ToString(), textpl, d);
                        cp_markers.Add(c_marker);
                    }
                    previewOverrideText3d = cp_markers;

                    //获取观察几何对象
                    wireColor = myColor;

                    //预览范围
                    Box b = new Box(MyCup.BasePlane,
                        new Interval(-MyCup.DiameterRange.Max, MyCup.DiameterRange.Max),
                        new Interval(-MyCup.DiameterRange.Max, MyCup.DiameterRange.Max),
                        new Interval(0, MyCup.ElevationRange.Max));
                    // The box spans plus and minus the maximum diameter in base-plane X and Y,
                    // twice what the widest hoop needs, and 0 to the maximum elevation in Z.
                    // Inflate then grows every side by 1.5 units so edge lines and labels are not
                    // clipped.
                    b.Inflate(1.5);  //放大
                    // The oriented box is turned into a world-aligned bounding box because
                    // ClippingBox must return a BoundingBox.
                    clippingBox = b.BoundingBox;
                }
            }






        }




        /// <summary>
        /// Overrides the component clipping box to force Grasshopper
        /// bounding box to contain our custom preview.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            // Grasshopper adds this box to the scene extent used for viewport clipping; an empty
            // box adds nothing.
            get { return clippingBox; }
        }

        /// <summary>
        /// Dash lines and labels are drawn in wireColor. The remaining branches draw the zebra
        /// mesh, brep and mesh fields, depending on which materials and colour are set.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (this.previewOverrideLine != null)
            {
                // The loop variable shares the field's name but holds one dash segment at a time.
                foreach (var previewOverrideLine in this.previewOverrideLine)
                    args.Display.DrawLine(previewOverrideLine, this.wireColor, 0);
            }

            if (this.previewOverrideText3d != null)
            {
                foreach (var previewOverrideText3d in this.previewOverrideText3d)
                    args.Display.Draw3dText(previewOverrideText3d, this.wireColor);
            }

            if (previewZebraMesh != null)
            {
                args.Display.DrawZebraPreview(previewZebraMesh, System.Drawing.Color.White);
            }

            if (previewOverrideBrep != null)
            {
                if (materialOverrideBrep != null)
                {
                    // A shaded brep is drawn only when a material is set and no wire colour is, so
                    // shaded and wire brep drawing never happen together.
                    if (wireColor == Color.Empty)
                    {
                        //绘制着色面
                        args.Display.DrawBrepShaded(previewOverrideBrep, materialOverrideBrep);
                    }
                }
                else
                {
                    if (wireColor != Color.Empty) args.Display.DrawBrepWires(previewOverrideBrep, wireColor, -1);
                }
            }
            if (previewOverrideMesh != null)
            {
                if (materialOverrideMesh != null)
                {
                    //绘制着色面
                    args.Display.DrawMeshShaded(previewOverrideMesh, materialOverrideMesh);
                }
            }
        }

        #region others
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper stores this ID in saved definitions to find the component again, so it
            // must stay the same.
            get { return new Guid("7CCAB6C2-A7EB-4D84-9983-52291C020129"); }
        }
        #endregion
    }




}
