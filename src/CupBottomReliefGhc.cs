/*
 * Grasshopper component that turns an image into a relief on the first face of an input brep,
 * labelled as a cup bottom. SolveInstance checks the inputs and a license list. Only when run is
 * true and a bitmap is given does it build the relief. It passes the bitmap through
 * DM_Bitmap.ClampBySurface, blackens everything outside an inset ellipse, blurs the image and, for
 * a demo license, stamps a blurred watermark. SurfaceRecreateByBitmapBrightness then offsets
 * sampled surface points along their normals by pixel brightness and lofts the rows, and the
 * face's first loop cuts the inner piece out of the result. A context-menu item can wire panels
 * and a toggle, seeded with stored defaults, to unconnected inputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using static RENRITIA.DMClass.DMDM;
using Rhino;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Inputs are read by index everywhere (0 brep through 9 licenses), so reordering the
    /// registrations in RegisterInputParams changes what both SolveInstance and the menu handler
    /// read.
    /// </summary>
    public class CupBottomReliefGhc : GH_Component
    {
        /// <summary>
        /// Registers the component under category RENRITIA, subcategory 杯子, with the bilingual name
        /// and description shown to users.
        /// </summary>
        public CupBottomReliefGhc()
            : base("杯子底部浮雕", "CupBottomRelief", "创建一个杯底浮雕 Create cup bottom relief",
                "RENRITIA", "杯子")
        {
        }

        #region Custom UI

        /// <summary>
        /// Hidden exposure keeps the component off the ribbon tabs.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Adds one menu entry. For each listed input with no source, it creates a panel or toggle
        /// left of the input's grip, copies the input's stored default into it and connects it.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var menuItem = new ToolStripMenuItem();
            menuItem.Text = "自动展开电池";
            menuItem.Click += (o, e) =>
            {
                GH_Document doc = OnPingDocument();
                // OnPingDocument returns null when the component is not in a document, and then
                // nothing is created.
                if (doc != null)
                {
                    // auto create panel for first param 
                    if (Params.Input[2].SourceCount == 0)
                    {
                        // Index 2 is the pixels-per-unit number. Its panel sits 100 px left of and
                        // 19 px above the input's pivot, in a 55 by 20 box.
                        var param = Params.Input[2];

                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 55f, 20f);
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        //use the panel to preserve de file as well
                        panel.Properties.DrawPaths = false;
                        var param_num = param as GH_PersistentParam<GH_Number>;
                        // Reads item 0 of branch 0 of the persistent data, which holds the 5.5
                        // default registered for this input, so the panel starts with that text.
                        panel.SetUserText(param_num.PersistentData.Branches[0][0].Value.ToString());
                        
                        doc.AddObject(panel, false, Int32.MaxValue);
                        // Once the panel is a source, the input takes its value from the panel
                        // text instead of from its persistent data.
                        param.AddSource(panel);
                    }
                    // Input 3 (Mul) is an integer parameter, so the cast is to the integer type;
                    // its panel sits 150 px left, further out than input 2's.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];

                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 150, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 55f, 20f);
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        //use the panel to preserve de file as well
                        panel.Properties.DrawPaths = false;
                        var param_num = param as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(param_num.PersistentData.Branches[0][0].Value.ToString());

                        doc.AddObject(panel, false, Int32.MaxValue);
                        param.AddSource(panel);
                    }
                    // Input 4 (Deg), default 11, placed like input 2.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];

                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 55f, 20f);
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        //use the panel to preserve de file as well
                        panel.Properties.DrawPaths = false;
                        var param_num = param as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(param_num.PersistentData.Branches[0][0].Value.ToString());

                        doc.AddObject(panel, false, Int32.MaxValue);
                        param.AddSource(panel);
                    }
                    // Input 5 is the depth interval. The panel text is the interval's ToString
                    // output, and setting the pivot after the text has no effect on the result.
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var param = Params.Input[5];

                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        //use the panel to preserve de file as well
                        panel.Properties.DrawPaths = false;
                        var param_num = param as GH_PersistentParam<GH_Interval>;
                        panel.SetUserText(param_num.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 150, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 55f, 20f);

                        doc.AddObject(panel, false, Int32.MaxValue);
                        param.AddSource(panel);
                    }
                    // Input 6 is the margin factor, default 0.06.
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var param = Params.Input[6];

                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        //use the panel to preserve de file as well
                        panel.Properties.DrawPaths = false;
                        var param_num = param as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(param_num.PersistentData.Branches[0][0].Value.ToString());
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 55f, 20f);

                        doc.AddObject(panel, false, Int32.MaxValue);
                        param.AddSource(panel);
                    }
                    // Input 7 (tolerance) has no persistent default to copy and gets nothing.
                    // Input 8 (run) gets a boolean toggle, initialised from its stored value,
                    // which is false by default.
                    if (Params.Input[8].SourceCount == 0)
                    {
                        var param = Params.Input[8];

                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 150, param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var param_Bool = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = param_Bool.PersistentData.Branches[0][0].Value;

                        doc.AddObject(toggle, false, Int32.MaxValue);
                        param.AddSource(toggle);
                    }
                    // Expiring with recompute true makes the component solve again with the newly
                    // connected sources.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(menuItem);
        }

        #endregion

        #region I/O

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Only the first face of this brep is used by the solve.
            pManager.AddBrepParameter("底部中岛", "BC", "The bottom center", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "Bmp", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("像素密度", "PU", "In pixels pre unit (mm)", GH_ParamAccess.item, 5.5);
            // Mul is read into degreeU, which is passed only to ClampBySurface and never used as a
            // surface degree.
            pManager.AddIntegerParameter("采样倍数", "Mul", "In pixels pre unit Multiple", GH_ParamAccess.item, 2);
            // Deg is read into degreeV, which serves as both the row-curve degree and the loft
            // degree.
            pManager.AddIntegerParameter("曲面阶数", "Deg", "Degree of new brep face. Set to '0' to keep degrees from old.", GH_ParamAccess.item, 11);
            // The default runs from 0 to -0.5, so brighter pixels move the surface against its
            // normal.
            pManager.AddIntervalParameter("浮雕深度", "Dep", "Depth", GH_ParamAccess.item, new Interval(0.0, -0.5));
            // SolveInstance enforces this range and stops with an error outside 0.05 to 0.5.
            pManager.AddNumberParameter("页边距比", "MF", "Increase this factor to make relief smaller, ranged in 0.05 to 0.5.", GH_ParamAccess.item, 0.06);
            // Has no default. When empty, the active Rhino document's absolute tolerance is used.
            pManager.AddNumberParameter("精度", "T", "Tolerance. Default value use model tolerance.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
            pManager.AddGenericParameter("证书", "L", "License", GH_ParamAccess.list);
            // Bitmap and tolerance are optional, while the brep and license inputs have no
            // defaults and must be connected.
            pManager[1].Optional = true;
            pManager[7].Optional = true;

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Holds the relief piece after a run; otherwise it holds the input brep passed
            // straight through.
            pManager.AddBrepParameter("底部中岛", "BC", "The outer bottom center brep face", GH_ParamAccess.item);
            pManager.AddCurveParameter("中岛边缘", "EC", "Center brep face edge curve", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "Bmp", "Bitmap", GH_ParamAccess.item);
        }

        #endregion

        #region Solution
        /// <summary>
        /// Reads and checks the inputs in index order, and returns early with no outputs set when a
        /// required value is missing or invalid. After the checks it either builds the relief or
        /// forwards the inputs.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region retrieve inputs
            Brep surface = null;
            Bitmap bitmap = null;
            double inPixelsPuseUnit = double.NaN;
            int degreeU = 0;
            int degreeV = 0;
            Interval depth = Interval.Unset;
            bool depthRemap = true; //can't input parameter because it changed program's behaviors when set to "false".
            double shrink_margin = double.NaN;
            double tol_user = double.NaN;
            // Fixed edge settings for the rebuild: all four edges are clamped to depth.T1 times 0,
            // which is height 0, across the outer 1% of samples. Indices 0 and 2 act on the high
            // and low u ends, and 1 and 3 on the low and high v ends.
            var edgeClampESWN = new bool[] { true, true, true, true };
            var alignHgt = new double[4] { 0, 0, 0, 0 };
            var frameRatio = new double[] { 0.01, 0.01, 0.01, 0.01 };



            bool run = false;
            List<LicenseStatus> licenses = new List<LicenseStatus>();

            // A missing brep ends the solve silently. The bitmap is read without a check because
            // it is optional, and it stays null when absent.
            if (!DA.GetData(0, ref surface)) return;
            DA.GetData(1, ref bitmap);
            if (!DA.GetData(2, ref inPixelsPuseUnit)) return;
            if (!DA.GetData(3, ref degreeU)) return;
            if (!DA.GetData(4, ref degreeV)) return;
            if (!DA.GetData(5, ref depth)) return;
            if (!DA.GetData(6, ref shrink_margin)) return;
            // The bounds are inclusive, so 0.05 and 0.5 themselves pass.
            if (shrink_margin < 0.05 || shrink_margin > 0.5)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "页边距比必须大于0.05并小于0.5。 Input ShrinkFactor should between 0.05 to 0.5");
                return;
            }
            DA.GetData(7, ref tol_user);

            // tol_user stays NaN when input 7 is empty, and that case selects the active
            // document's absolute tolerance.
            if (double.IsNaN(tol_user))
            {
                var Doc = RhinoDoc.ActiveDoc;
                var Tol = Doc.ModelAbsoluteTolerance;
                var AngleTol = Doc.ModelAngleToleranceRadians;
                tol_user = Tol;
            }
            // Rejects a zero or negative user value, and also a document tolerance of zero.
            if (tol_user <= 0.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }

            if (!DA.GetData(8, ref run)) return;
            // GetDataList fails when nothing is connected to the license input.
            if (!DA.GetDataList(9, licenses))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "缺少证书。Missing license");
                return;
            }

            // One CUP, FULL or DEMO entry anywhere in the list is enough, and other entries are
            // ignored.
            bool CorrectLicense = false;
            for (int a = 0; a < licenses.Count; ++a)
            {
                if (licenses[a] == LicenseStatus.CUP || licenses[a] == LicenseStatus.FULL || licenses[a] == LicenseStatus.DEMO)
                {
                    CorrectLicense = true;
                    break;
                }
            }
            if (!CorrectLicense)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "证书错误。Wrong license");
                return;
            }

            // A DEMO entry turns on the watermark even when a CUP or FULL entry is also present.
            bool DemoVersion = false;
            for (int a = 0; a < licenses.Count; ++a)
            {
                if (licenses[a] == LicenseStatus.DEMO)
                {
                    DemoVersion = true;
                    break;
                }
            }

            // The face's first loop, as a 3D curve, is later pulled onto the rebuilt surface to
            // cut out the centre. It is also sent to output EC on every solve.
            var face = surface.Faces[0];
            var edgeCurve = face.Loops[0].To3dCurve();

            #endregion

            // Without run or a bitmap this block is skipped. The outputs then carry the unchanged
            // brep, the loop curve and the bitmap, which is null if none was given.
            if (run && bitmap != null)
            {
                // The four out values are discarded and only the returned bitmap is kept. Its size
                // sets the mask and watermark sizes below.
                bitmap = new DM_Bitmap().ClampBySurface(face, bitmap, inPixelsPuseUnit, degreeU, out _, out _, out _, out _);
                int bbmp_wid = bitmap.Width;
                int bbmp_hgt = bitmap.Height;
                var fullRegion = new Region(new Rectangle(0, 0, bbmp_wid, bbmp_hgt));

                // The margin is a fraction of the width and is applied on every side. Example:
                // width 400 with factor 0.06 gives 24 px, so the ellipse starts at (24,24) with
                // width 352 and height bbmp_hgt minus 48.
                float margin = (float)(bbmp_wid * shrink_margin);
                var insideCircle = new System.Drawing.Drawing2D.GraphicsPath();
                insideCircle.AddEllipse(margin, margin, bbmp_wid - margin * 2.0f, bbmp_hgt - margin * 2.0f);
                // Removing the ellipse from the full rectangle leaves only the area outside it.
                fullRegion.Exclude(insideCircle);

                var chart1 = new Bitmap(bbmp_wid, bbmp_hgt);
                using (Graphics graphics = Graphics.FromImage(chart1))
                {
                    Brush b = new SolidBrush(Color.Black);
                    // chart1 starts fully transparent, so after the fill it is black outside the
                    // ellipse and transparent inside.
                    graphics.FillRegion(b, fullRegion);
                }
                insideCircle.Dispose();
                fullRegion.Dispose();

                //NEW PIC
                using (Graphics gc = Graphics.FromImage(bitmap))
                {
                    // Drawing the mask over the bitmap in place paints the outside black, and its
                    // transparent interior leaves the image inside the ellipse unchanged.
                    gc.DrawImage(bitmap, new System.Drawing.Point(0, 0));
                    gc.DrawImage(chart1, new System.Drawing.Point(0, 0));
                }
                chart1.Dispose();

                //GaussianBlur blurring filter  
                var gaussianFilter = new GaussianBlurParallel(bitmap);
                // The counter steps by 2 per pass (here and at the loop end), so Process runs
                // ceil(n/2) times, where n is PU rounded by Convert.ToInt32 with halves going to
                // even. Example: PU 5.5 rounds to 6, i takes 0, 2 and 4, giving three passes.
                for (int i = 0; i < Convert.ToInt32(inPixelsPuseUnit); i++)
                {
                    bitmap = gaussianFilter.Process(1);
                    i++;
                }
                //NEW PIC END

                #region add watermark
                if (DemoVersion)
                {
                    // Runs only when a DEMO entry was found in the license list.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "试用版输出带水印。DEMO version with watermark 'D.M Simple'.");
                    //MakeWaterMark
                    bbmp_wid = bitmap.Width;
                    bbmp_hgt = bitmap.Height;
                    var chartWatermark = new Bitmap(bbmp_wid, bbmp_hgt);
                    using (Graphics Watermark = Graphics.FromImage(chartWatermark))
                    {
                        string watermark = "D.M Sample";
                        // The font size is 10% of the bitmap width in points. The text starts at
                        // 5% of the width and halfway down, drawn black on a transparent bitmap.
                        var font = new Font("Microsoft Sans Serif", Convert.ToInt32(bbmp_wid * 0.1));
                        var brush = new SolidBrush(Color.Black);
                        var point_x = (float)Convert.ToSingle(bbmp_wid * 0.05);
                        var point_y = (float)Convert.ToSingle(bbmp_hgt * 0.5);
                        var drawFmt = new StringFormat();
                        Watermark.DrawString(watermark, font, brush, point_x, point_y, drawFmt);
                        font.Dispose();
                        brush.Dispose();
                        Watermark.Dispose();
                    }

                    // The watermark gets the same number of blur passes as the image, so its edges
                    // soften by the same amount.
                    var watermarkFilter = new GaussianBlurParallel(chartWatermark);
                    for (int i = 0; i < Convert.ToInt32(inPixelsPuseUnit); i++)
                    {
                        chartWatermark = watermarkFilter.Process(1);
                        i++;
                    }
                    //ADD WaterMark
                    var chartWatermarkNew = new Bitmap(bbmp_wid, bbmp_hgt);
                    // Composites the blurred watermark over the image into a fresh bitmap, which
                    // replaces the one passed on to the rebuild.
                    using (Graphics graphics = Graphics.FromImage(chartWatermarkNew))
                    {
                        graphics.DrawImage(bitmap, new PointF(0, 0));
                        graphics.DrawImage(chartWatermark, new PointF(0, 0));
                    }
                    bitmap = chartWatermarkNew;
                }
                #endregion

                #region SurfaceRecreateByBitmapBrightness()

                // Called with Plane.Unset so normals stay unprojected, and with degreeV as both
                // curve and loft degree. Depth remapping is on, all edges are pinned to zero
                // height, there is no seam move, and the seam tolerance is the tolerance squared.
                // The out curve list comes back empty.
                var recreateBrep = SurfaceRecreateByBitmapBrightness(Plane.Unset, face, bitmap, inPixelsPuseUnit,
                degreeV, degreeV, depth, depthRemap, edgeClampESWN, alignHgt, frameRatio,
                false, tol_user * tol_user, out List<Curve> crvList);
                #endregion

                // Projects the original loop onto the rebuilt face so the relief is cut along the
                // same outline.
                var curves = Curve.PullToBrepFace(edgeCurve, recreateBrep.Faces[0], tol_user);

                // If no split piece passes the test below, innerBrep remains the whole rebuilt
                // brep.
                var splitBreps = recreateBrep.Split(curves, tol_user);

                var innerBrep = recreateBrep;
                // Each piece's first face is reparameterised to the unit square so (0.5, 0.5) is
                // its parameter centre. The last piece whose centre lies inside its trimmed face
                // is kept, so a piece whose centre falls in a trimmed-away hole is passed over.
                for (int i = 0; i < splitBreps.Length; i++)
                {
                    var f = splitBreps[i].Faces[0];
                    f.SetDomain(0, new Interval(0, 1));
                    f.SetDomain(1, new Interval(0, 1));
                    if (f.IsPointOnFace(0.5, 0.5) == PointFaceRelation.Interior)
                        innerBrep = splitBreps[i];
                }

                // The chosen piece replaces the input brep and becomes output 0.
                surface = innerBrep;

            }

            DA.SetData(0, surface);
            DA.SetData(1, edgeCurve);
            DA.SetData(2, bitmap);

        }


        /// <summary>
        /// 返回块中心浮雕。Return wave brep
        /// </summary>
        private static Brep SurfaceRecreateByBitmapBrightness(
        Plane planeProject, Surface surface, Bitmap bitmap, double inPixelsPreUnit, int degreeU, int degreeV,
        Interval depth, bool depthRemap, bool[] edgeClampESWN, double[] alignHgt, double[] frameRatio, bool moveSeamTo0,
        double seamTol, out List<Curve> crvList)
        {
            // Samples a grid of points on the surface and reads a pixel brightness for each. Each
            // point is offset along the surface normal by a height taken from that brightness, one
            // NURBS curve is built through each row of constant v, and the rows are lofted into
            // the returned brep.
            Brep outputBrep = new Brep();
            crvList = new List<Curve>();
            // Sample counts come from the approximate surface size times pixel density. Example:
            // 40 mm at 5.5 per mm gives floor(220) - 1 = 219 divisions, or 220 samples per row.
            bool getSurfaceSize = surface.GetSurfaceSize(out double sur_u, out double sur_v);
            int divU = Convert.ToInt32(Math.Floor(sur_u * inPixelsPreUnit) - 1);
            int divV = Convert.ToInt32(Math.Floor(sur_v * inPixelsPreUnit) - 1);

            // Unit domains make each sample parameter a plain multiple of the step.
            surface.SetDomain(0, new Interval(0, 1));
            surface.SetDomain(1, new Interval(0, 1));
            double parameterDivU = double.NaN;
            bool toggleUV = false;
            // When v is closed, the surface is transposed so the closed direction becomes u, where
            // row curves can be closed. toggleUV records this so the result is transposed back,
            // and the division counts above stay as computed.
            if (surface.IsClosed(1) || surface.IsClosed(0))
            {
                if (surface.IsClosed(1))
                {
                    surface = surface.Transpose().ToBrep().Faces[0];
                    toggleUV = true;
                }
            }
            bool isClosed = surface.IsClosed(0);
            // For closed u the step is 1/(divU+1), so divU+1 samples stop one step short of 1 and
            // the seam point is not repeated. For open u the step is 1/divU, so samples run from 0
            // to 1 inclusive.
            if (isClosed) parameterDivU = 1.0 / Convert.ToDouble(divU + 1);
            if (!isClosed) parameterDivU = 1.0 / Convert.ToDouble(divU);
            var parameterDivV = 1.0 / Convert.ToDouble(divV);
            // Integer division gives the pixel stride between samples. Example: width 440 with
            // divU 219 gives a stride of 2.
            int pixelStepU = bitmap.Width / divU;
            int pixelStepV = bitmap.Height / divV;

            //REMAP DEPTH
            if (depthRemap)
            {
                // A first pass stores the brightness (HSL lightness, 0 to 1) of every sample in
                // row-major order to find the minimum and maximum.
                var brightnessList = new List<double>();
                for (int dV = 0; dV < divV + 1; dV++)
                {
                    for (int dU = 0; dU < divU + 1; dU++)
                    {
                        // The image row is (divV - dV) * stride, so dV = 0 reads the bottom of the
                        // image and increasing v moves up the picture.
                        var pixelColor = bitmap.GetPixel(dU * pixelStepU, (divV - dV) * pixelStepV);
                        double temp_pixelBrightness = pixelColor.GetBrightness();
                        brightnessList.Add(temp_pixelBrightness);
                    }
                }
                double minBrightness = brightnessList.Min<double>();
                double maxBrightness = brightnessList.Max<double>();
                crvList.Clear();
                //mesh vertices Alignment
                for (int dV = 0; dV < divV + 1; dV++)
                {
                    var tempVertices = new List<Point3d>();
                    for (int dU = 0; dU < divU + 1; dU++)
                    {
                        surface.FrameAt(dU * parameterDivU, dV * parameterDivV, out Plane frame);
                        Point3d tt = frame.Origin;
                        double hgt = 0.0;
                        // When every sample is equally bright the span is zero and each height
                        // stays 0.
                        if ((maxBrightness - minBrightness) != 0.0)
                        {
                            double UDepths_T0 = depth.T0;
                            double UDepths_T1 = depth.T1;
                            double source_min = minBrightness;
                            double source_max = maxBrightness;
                            // The index reduces to dV * (divU + 1) + dU, the order in which the
                            // list was filled. Example: divU 3, dV 2, dU 1 gives 2 + 6 + 1 = 9.
                            double source_n = brightnessList[dV + (divU + 1 - 1) * dV + dU];
                            // Height is the depth span divided by the brightness span, times this
                            // sample's brightness, plus T0. Example: depth (0, -0.5), min 0, max 1
                            // and brightness 0.5 give -0.25.
                            hgt = (UDepths_T1 - (UDepths_T0)) / (source_max - (source_min)) * (source_n) + (UDepths_T0);
                        }

                        //EDGE CLAMP ALIGHMENT
                        if (edgeClampESWN[0])
                            if (dU >= divU - frameRatio[0] * divU)
                            {
                                // Edge clamps run after the height and override it, and where
                                // regions overlap the later check wins, so corners take the index
                                // 1 or 3 value. Example: ratio 0.01 with divU 219 gives index 0
                                // the samples dU >= 216.81 (217 to 219) and index 2 the samples dU
                                // <= 2.19 (0 to 2).
                                hgt = depth.T1 * alignHgt[0];
                            }
                        if (edgeClampESWN[2])
                            if (dU <= frameRatio[2] * divU)
                            {
                                hgt = depth.T1 * alignHgt[2];
                            }
                        if (edgeClampESWN[1])
                            if (dV <= frameRatio[1] * divV)
                            {
                                hgt = depth.T1 * alignHgt[1];
                            }
                        if (edgeClampESWN[3])
                            if (dV >= divV - frameRatio[3] * divV)
                            {
                                hgt = depth.T1 * alignHgt[3];
                            }

                        // The offset direction is the surface normal, projected onto planeProject
                        // only when a valid, set plane is given.
                        Vector3d v = frame.Normal;
                        if (planeProject != Plane.Unset && planeProject.IsValid)
                            v.Transform(Transform.PlanarProjection(planeProject));

                        tt = tt + v * hgt;
                        tempVertices.Add(tt);
                    }
                    // Builds one curve of the given degree through the row's offset points,
                    // periodic when u is closed.
                    var loftCurve = NurbsCurve.Create(isClosed, degreeU, tempVertices);
                    crvList.Add(loftCurve);
                }
            }
            //KEEP ORIGINAL DEPTH
            if (!depthRemap)
            {
                // In this branch height is brightness times depth.Length, with no min/max stretch
                // and no T0 offset. It runs only when depthRemap is false, and SolveInstance
                // always passes true.
                crvList.Clear();
                //mesh vertices Alignment
                for (int dV = 0; dV < divV + 1; dV++)
                {
                    var tempVertices = new List<Point3d>();
                    for (int dU = 0; dU < divU + 1; dU++)
                    {
                        surface.FrameAt(dU * parameterDivU, dV * parameterDivV, out Plane frame);
                        Point3d tt = frame.Origin;
                        var pixelColor = bitmap.GetPixel(dU * pixelStepU, (divV - dV) * pixelStepV);
                        double pixelBrightness = pixelColor.GetBrightness();
                        // Interval.Length is T1 - T0 and keeps its sign, so the default (0, -0.5)
                        // gives -0.5 times brightness.
                        double hgt = pixelBrightness * depth.Length;

                        Vector3d v = frame.Normal;
                        if (planeProject != Plane.Unset && planeProject.IsValid)
                            v.Transform(Transform.PlanarProjection(planeProject));
                        //EDGE CLAMP ALIGHMENT
                        if (edgeClampESWN[0])
                            if (dU >= divU - frameRatio[0] * divU)
                            {
                                hgt = depth.T1 * alignHgt[0];
                            }
                        if (edgeClampESWN[2])
                            if (dU <= frameRatio[2] * divU)
                            {
                                hgt = depth.T1 * alignHgt[2];
                            }
                        if (edgeClampESWN[1])
                            if (dV <= frameRatio[1] * divV)
                            {
                                hgt = depth.T1 * alignHgt[1];
                            }
                        if (edgeClampESWN[3])
                            if (dV >= divV - frameRatio[3] * divV)
                            {
                                hgt = depth.T1 * alignHgt[3];
                            }


                        tt = tt + v * hgt;
                        tempVertices.Add(tt);
                    }
                    var loftCurve = NurbsCurve.Create(isClosed, degreeU, tempVertices);
                    crvList.Add(loftCurve);
                }
            }

            // isClosed?
            if (isClosed & moveSeamTo0)
            {
                // For closed rows, the frame at (0,0) is rotated a quarter turn about its y axis,
                // and DM_Curve.MoveSeam receives that plane together with seamTol.
                surface.FrameAt(0, 0, out Plane seamFrame);
                Plane planeToRotate = seamFrame;
                planeToRotate.Transform(Transform.Rotation(Math.PI / 2, seamFrame.YAxis, seamFrame.Origin));

                var crv_class = new DM_Curve();
                crv_class.MoveSeam(crvList, planeToRotate, seamTol);
            }
            // Lofts the row curves in order of increasing v, using degreeV across the rows.
            outputBrep = DM_Brep.Loft(crvList, degreeV);

            // Undoes the earlier transpose so the result keeps the original u and v directions.
            if (toggleUV) outputBrep.Faces[0].Transpose();
            // The out list is emptied before returning, so callers always receive an empty
            // crvList.
            crvList.Clear();
            return outputBrep;
        }
        #endregion

        #region Assembly Info
        /// <summary>
        /// The component has no icon image.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        public override System.Guid ComponentGuid
        {
            // This GUID identifies the component type in saved Grasshopper files, so changing it
            // stops existing definitions from finding the component.
            get { return new Guid("E875C10A-D75C-47F3-B5CA-8EB24D666E5F"); }
        }
        #endregion
    }
}
