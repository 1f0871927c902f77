/*
 * Builds dimension annotations for an object described by an overall box, optional bottom and rim
 * boxes and an optional volume, as a Grasshopper component. One DM_Dimension makes the X and Y
 * dimensions of the overall box. A second makes the height, the front width and the bottom and rim
 * widths, with offsets that reuse text heights returned by the first calls, so those must run
 * first. A text label with the volume is added. The results go to a front list, a top list and a
 * list of numbers, and the view input chooses which list previews. A menu item wires a toggle into
 * the run input.
 */
using RENRITIA.DMComponent;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class CupAnnotationGhc : GH_Component
    {
        public CupAnnotationGhc() : base("杯子标注", "CupAnnotation", "标注一个杯子 Annotate a cup", "RENRITIA", "杯子") { }

        /// <summary>
        /// Quinary places the component in the fifth exposure group of its panel, one group ahead
        /// of the cutter component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // Only the run input, index 8, gets a helper, and only when it has no sources.
                    if (Params.Input[8].SourceCount == 0)
                    {
                        var param = Params.Input[8];
                        var currPar = new GH_BooleanToggle();
                        currPar.CreateAttributes();
                        currPar.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        currPar.Name = param.Name;
                        currPar.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> parPar = param as GH_PersistentParam<GH_Boolean>;
                        // The toggle copies the input's stored run value, true by default.
                        currPar.Value = (parPar.PersistentData.Branches[0][0] as GH_Boolean).Value;
                        doc.AddObject(currPar, false, int.MaxValue);
                        param.AddSource(currPar);
                        // Here the recompute sits inside the check, so it only happens when a
                        // toggle was added.
                        ExpireSolution(true);
                    }
                }
            };
            menu.Items.Add(item);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBoxParameter("杯子框体", "Cup", "Cup Boundingbox", GH_ParamAccess.item);
            pManager.AddBoxParameter("杯底框体", "Btm", "The bottom brep to measure", GH_ParamAccess.item);
            pManager.AddBoxParameter("沿口框体", "Rim", "The rim brep to measure", GH_ParamAccess.item);
            // Volume has no default, so an unwired Vol leaves the variable at NaN.
            pManager.AddNumberParameter("指定容积", "Vol", "Override volume if input", GH_ParamAccess.item);
            pManager.AddNumberParameter("标注偏移", "O", "Offset distance, can be negative number", GH_ParamAccess.item, 25);
            pManager.AddNumberParameter("字高", "H", "Set the height of text", GH_ParamAccess.item, 4);
            pManager.AddIntegerParameter("小数", "D", "Round digits, take input as 0, 1, 2...", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("视图", "V", "0 - Showing both views, 1 - Front view, 2 - Top view", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // Bottom box, rim box and volume are the optional inputs; the rest must have data.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            // Params.Input already holds the integer param added above, so named values can be
            // attached here; they give the choices 0, 1 and 2 for the view input.
            var type = (Params.Input[7] as Param_Integer);
            type.AddNamedValue("0 - 全部", 0);
            type.AddNamedValue("1 - 正视", 1);
            type.AddNamedValue("2 - 俯视", 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("正视", "DF", "Dimension on front view plane", GH_ParamAccess.list);
            pManager.AddGenericParameter("俯视", "DT", "Dimension on top view plane", GH_ParamAccess.list);
            pManager.AddNumberParameter("数据", "V", "X, Y, Z and volume", GH_ParamAccess.list);
        }

        protected override System.Drawing.Bitmap Icon => null;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Box.Empty serves as the marker for an unsupplied optional box and is tested against
            // later.
            Box cupBox = Box.Empty;
            Box btmBrep = Box.Empty;
            Box rimBrep = Box.Empty;
            double volume = double.NaN;
            double disOffset = 30;
            double txtHeight = 4;
            int digit = 0;
            int viewType = 0;
            // Run starts false, but the input's default of true replaces it whenever GetData
            // succeeds.
            bool run = false;
            if (!DA.GetData(0, ref cupBox)) return;
            if (!cupBox.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input cupBox is not valid.");
                return;
            }
            DA.GetData(1, ref btmBrep);
            // A supplied box must be valid; with no data the variable keeps Box.Empty and its
            // dimension is skipped.
            if (DA.GetData(1, ref btmBrep))
            {
                if (!btmBrep.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BtmBrep is not valid.");
                    return;
                }
            }
            DA.GetData(2, ref rimBrep);
            if (DA.GetData(2, ref rimBrep))
            {
                if (!rimBrep.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input RimBrep is not valid.");
                    return;
                }
            }
            // Without a Vol value the volume stays NaN, and that is what the label and the fourth
            // data value carry.
            DA.GetData(3, ref volume);
            if (!DA.GetData(4, ref disOffset)) return;
            if (!DA.GetData(5, ref txtHeight)) return;
            // Only negative heights are rejected; a height of 0 passes.
            if (txtHeight < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input textHeight should be positive.");
                return;
            }
            if (!DA.GetData(6, ref digit)) return;
            // Rounding digits must lie from 0 to 10 inclusive.
            if (digit < 0 || digit > 10)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Round should be between 0 to 10.");
                return;
            }
            if (!DA.GetData(7, ref viewType)) return;
            // Out-of-range views are clamped rather than rejected: 5 becomes 2 and -1 becomes 0.
            viewType = Math.Max(0, Math.Min(2, viewType));
            if (!DA.GetData(8, ref run)) return;
            if (!run) return;

            BoundingBox bdrBox = cupBox.BoundingBox;
            List<object> geoResult = new List<object>();
            //构建通用器
            double txtHeight0 = txtHeight;
            // The second height is the text height plus 2, so 4 gives 6.
            double txtHeight20 = txtHeight0 + 2;
            double DimFactor = 1.2;
            string unit = "mm";
            DM_Dimension dmDim0 = new DM_Dimension(txtHeight0, txtHeight20, DimFactor, unit, digit);

            //顶部标注
            bool tSec = dmDim0.LinearDimTX(bdrBox, disOffset, out double maxTxtHeightX, out _, out _, out List<Object> dimBoxGeo);
            bool lSec = dmDim0.LinearDimTY(bdrBox, disOffset, out double maxTxtHeightY, out _, out _, out List<Object> dimBxGeo);
            if (tSec) geoResult.AddRange(dimBoxGeo);
            if (lSec) geoResult.AddRange(dimBxGeo);

            //杯高
            List<object> geoResult2 = new List<object>();
            // The height dimension runs from bottom centre to top centre of the overall box.
            Point3d ptb = new Point3d(bdrBox.Center.X, bdrBox.Center.Y, bdrBox.Min.Z);
            Point3d pt = new Point3d(bdrBox.Center.X, bdrBox.Center.Y, bdrBox.Max.Z);
            DM_Dimension dmDim1 = new DM_Dimension(txtHeight0, txtHeight20, DimFactor, unit, digit);
            // The offset adds half of maxTxtHeightX: with offset 25 and a value of 6 it becomes
            // 28.
            bool LD = dmDim1.LinearDim2PtsFZSimple(ptb, pt, disOffset + maxTxtHeightX * 0.5, out double maxTxtHeight, out List<Object> dimHeightGeo);
            if (LD) geoResult2.AddRange(dimHeightGeo);
            // The front width sits three text heights beyond the base offset, 25 + 4 × 3 = 37 with
            // the defaults.
            bool fSec = dmDim1.LinearDimFX(bdrBox, disOffset + txtHeight0 * 3, out double _, out _, out _, out List<Object> dimFrontGeo);
            if (fSec) geoResult2.AddRange(dimFrontGeo);
            // This compares against the Box.Empty marker, so the bottom width is only drawn when a
            // bottom box arrived.
            if (!btmBrep.Equals(Box.Empty))
            {
                bool bSec = dmDim1.LinearDimFX(
                btmBrep.BoundingBox, disOffset, out double _, out _, out _, out List<Object> dimBtmGeo);
                if (bSec) geoResult2.AddRange(dimBtmGeo);
            }
            if (!rimBrep.Equals(Box.Empty))
            {
                // The negated offset puts the rim dimension on the opposite side from the bottom
                // one.
                bool rSec = dmDim1.LinearDimFX(
                    rimBrep.BoundingBox, -disOffset, out double _, out _, out _, out List<Object> dimRimGeo);
                if (rSec) geoResult2.AddRange(dimRimGeo);
            }

            //右下角容积
            List<DM_Text> volTagText = new List<DM_Text>();
            // The plane's X axis follows world X and its Y axis world Z, so the label stands
            // upright in the front view.
            Plane targetPlane = new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 0, 1));
            // With offset 25, maxTxtHeightX 6 and text height 4, the label sits 27.4 along X and
            // 12 up from the bottom centre.
            Point3d volLoc = new Point3d(bdrBox.Center.X, bdrBox.Center.Y, bdrBox.Min.Z) + new Vector3d(disOffset + 0.4 * maxTxtHeightX, 0, txtHeight0 * 3);
            targetPlane.Origin = volLoc;
            Text3d PlotVolume = new Text3d(volume.ToString() + "ml", targetPlane, txtHeight0);
            volTagText.Add(new DM_Text(PlotVolume));
            geoResult2.AddRange(volTagText);

            // The data output lists maxTxtHeightX, maxTxtHeightY, maxTxtHeight and volume, in that
            // order.
            List<double> outDims = new List<double>() { maxTxtHeightX, maxTxtHeightY, maxTxtHeight, volume };

            // Output 0, the front view, receives the height, width, bottom, rim and volume
            // objects; output 1, the top view, receives the two dimensions of the overall box.
            DA.SetDataList(0, geoResult2);
            DA.SetDataList(1, geoResult);
            DA.SetDataList(2, outDims);

            // Every previewable output is hidden first; the view value then turns the front and
            // top lists back on.
            List<IGH_PreviewObject> parPrev = new List<IGH_PreviewObject>();
            foreach (IGH_Param par in Params.Output)
            {
                if (par is IGH_PreviewObject)
                {
                    IGH_PreviewObject pPrev = par as IGH_PreviewObject;

                    pPrev.Hidden = true;
                    parPrev.Add(pPrev);
                }
            }
            // View 0 shows both lists, 1 only the front one and 2 only the top one; after clamping
            // no other value arrives.
            if (viewType == 0)
            {
                parPrev[0].Hidden = false;
                parPrev[1].Hidden = false;
            }
            if (viewType == 1)
            {
                parPrev[0].Hidden = false;
                parPrev[1].Hidden = true;
            }
            if (viewType == 2)
            {
                parPrev[0].Hidden = true;
                parPrev[1].Hidden = false;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("cdd10a71-7b28-4c57-89c5-5bae34246f54"); }
        }
    }

}
