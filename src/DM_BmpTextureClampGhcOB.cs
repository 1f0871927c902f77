/*
 * Defines Grasshopper components in the RENRITIA tab for bitmap and Brep work. An obsolete, hidden
 * component texture-maps a bitmap onto a surface's first face through DM_Bitmap.TextureBySurface.
 * A transparency component clones a DM_Bitmap's image to 32bpp ARGB and runs DM_Bitmap.Transparent
 * on the copy. Three Brep components flip, shrink or kink-split faces, and a persistent parameter
 * carries DM_Cup values. Each SolveInstance reads its inputs in registration order and returns
 * with no output when a required input is missing. When a run flag is false, the component passes
 * its input through unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;
using System.Windows.Forms;
using Grasshopper;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Hidden plus obscure exposure keeps this component off the toolbar.
    /// </summary>
    [Obsolete]
    public class BmpTextureClampGhcOB : GH_Component
    {
        public BmpTextureClampGhcOB() : base("位图贴图修正*旧", "BmpTexClaOB", "Create texture that clamp to surface", "RENRITIA", "位图")
        {

        }
        public override GH_Exposure Exposure => GH_Exposure.hidden | GH_Exposure.obscure;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "Referring surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图*", "B*", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("像素密度", "PU", "In pixels pre unit (mm)", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Marking the bitmap optional lets the solve go ahead without it; the output is then
            // null, because bmp keeps its initial value.
            this.Params.Input[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var srf = new Brep();
            Bitmap bmp = null;
            var PU = double.NaN;
            var run = false;

            if (!DA.GetData(0, ref srf)) return;
            // The return value is ignored, so a missing bitmap is caught by the null check below
            // rather than by an early return.
            DA.GetData(1, ref bmp);
            if (!DA.GetData(2, ref PU)) return;
            if (!DA.GetData(3, ref run)) return;

            // If run is false or no bitmap arrived, the input bitmap (or null) goes straight to
            // the output.
            if (run && bmp != null)
            {
                // Only Faces[0] is used, so any other faces of a multi-face Brep have no effect on
                // the texture.
                var b = new DM_Bitmap().TextureBySurface(srf.Faces[0], bmp, PU, 1, 0);
                bmp = b;
            }
            DA.SetData(0, bmp);
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Grasshopper uses this GUID to find the component in saved definitions, so changing it
        /// breaks existing files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F275DC54-50D3-4305-9433-45CF3D0D4E77");
    }

    public class BmpTransparencyGhc : GH_Component
    {
        public BmpTransparencyGhc() : base("位图透明", "BmpTrans", "Transparent bitmap", "RENRITIA", "位图")
        {

        }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Adds a context-menu item that wires a slider to T and a toggle to R. Each one starts
        /// from the input's current persistent value, and the component then recomputes.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var button = new ToolStripMenuItem();
            button.Text = "自动展开电池";
            button.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // Only an input with no sources gets a new control, so clicking again after
                    // wiring adds no duplicates.
                    if (this.Params.Input[1].SourceCount == 0)
                    {
                        var param = this.Params.Input[1];
                        var slider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The slider spans 0 to 1 with two decimals, matching the transparency
                        // range stated on input T.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        var tp = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        // Reads the first item of the first branch of the persistent data, which
                        // is the registered default of 0.5 unless the user has set it.
                        slider.SetSliderValue((decimal)(tp.PersistentData.Branches[0][0] as Grasshopper.Kernel.Types.GH_Number).Value);
                        List<Grasshopper.GUI.Base.SliderSnapRange> srs = new List<Grasshopper.GUI.Base.SliderSnapRange>();
                        // A snap range at 0.5 makes the slider stick to the default value when
                        // dragged near it.
                        srs.Add(new Grasshopper.GUI.Base.SliderSnapRange(0.5M));
                        slider.Slider.SetSnapRanges(srs);
                        // Places the slider 205 units left of and 10 units above the input's
                        // pivot, so it sits beside the input grip. For example, a pivot at (400,
                        // 100) puts the slider at (195, 90).
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200 - 5, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        param.AddSource(slider);
                    }
                    if (this.Params.Input[2].SourceCount == 0)
                    {
                        var param = this.Params.Input[2];
                        var tog = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        tog.CreateAttributes();
                        tog.Name = param.Name;
                        tog.NickName = param.Name;
                        var tp = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        tog.Value = (tp.PersistentData.Branches[0][0] as Grasshopper.Kernel.Types.GH_Boolean).Value;
                        // The toggle is narrower than the slider, so it is offset 140 units left
                        // and 11 up instead.
                        tog.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 135 - 5, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(tog, false);
                        param.AddSource(tog);
                    }

                    // Passing true recomputes the solution right away, so the new sources feed the
                    // component.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(button);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("透明度", "T", "Transparent value [0, 1]", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap b = null;
            var t = double.NaN;
            var run = false;

            if (!DA.GetData(0, ref b)) return;
            if (!DA.GetData(1, ref t)) return;
            if (!DA.GetData(2, ref run)) return;

            // When run is false or the wrapper holds no image, the incoming DM_Bitmap object is
            // returned as it is.
            if (run && b.Bmp != null)
            {
                var tmp1 = b.Bmp;
                // Cloning the full rectangle into Format32bppArgb gives Transparent a copy that
                // has an alpha channel, so the upstream image is not edited in place.
                var tmp2 = tmp1.Clone(new Rectangle(0, 0, tmp1.Width, tmp1.Height), PixelFormat.Format32bppArgb);
                new DM_Bitmap().Transparent(tmp2, t);
                // The edited copy is wrapped in a new DM_Bitmap, so the output never aliases the
                // input wrapper.
                b = new DM_Bitmap(tmp2);
            }
            DA.SetData(0, b);
        }

        protected override Bitmap Icon => Properties.Resources.BmpTransparencyIcon;

        public override Guid ComponentGuid => new Guid("92837732-7573-49FA-80C7-652E139BAEAC");
    }

    public class BrepFilpFacesGhc : GH_Component
    {
        public BrepFilpFacesGhc() : base("曲面内外翻转", "BF", "Flip faces in a brep", "RENRITIA", "曲面")
        {

        }
        public override GH_Exposure Exposure => GH_Exposure.senary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
            // The A flag is handed to BrepFaceList.Flip as its onlyReversedFaces argument.
            pManager.AddBooleanParameter("自动", "A", "If true, clears all BrepFace.OrientationIsReversed flags by calling BrepFace.Transpose() on each face with a true OrientationIsReversed setting. If false, all of the faces are flipped regardless of their orientation.", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep = null;
            bool filp = false;

            if (!DA.GetData(0, ref brep)) return;
            if (!DA.GetData(1, ref filp)) return;
            // Flipping a duplicate keeps the Brep held by the upstream component unchanged.
            brep = brep.DuplicateBrep();

            // With filp true, only faces whose OrientationIsReversed flag is set are transposed;
            // with false, every face is flipped.
            brep.Faces.Flip(filp);
            DA.SetData(0, brep);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("441C328C-1727-4A43-BF0D-302099BC06FF");
    }

    public class BrepShrinkFacesGhc : GH_Component
    {
        public BrepShrinkFacesGhc() : base("曲面缩面", "BS", "Shrinks all the underlying surfaces in this Brep.", "RENRITIA", "曲面")
        {

        }
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
            pManager.AddBooleanParameter("结果", "R", "True = Success", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep = null;

            if (!DA.GetData(0, ref brep)) return;
            // Shrinking works on a copy, so the upstream Brep keeps its untrimmed surfaces.
            brep = brep.DuplicateBrep();
            // ShrinkFaces returns whether the operation succeeded; that flag goes to output R, and
            // the Brep is output either way.
            var b = brep.Faces.ShrinkFaces();
            DA.SetData(0, brep);
            DA.SetData(1, b);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("264493ED-C1B1-4094-8B45-06F59E53CC61");
    }
    
    public class BrepSplitG1Ghc : GH_Component
    {
        public BrepSplitG1Ghc() : base("曲面分割G1", "BSKG1", "Splits any faces with creases into G1 pieces.", "RENRITIA", "曲面")
        {

        }
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
            pManager.AddBooleanParameter("正切", "S", "True = Split at tangent", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep = null;
            bool split = false;
            bool run = false;

            if (!DA.GetData(0, ref brep)) return;
            if (!DA.GetData(1, ref split)) return;
            if (!DA.GetData(2, ref run)) return;

            // Unlike the flip and shrink components, this one modifies the Brep instance it
            // receives.
            if (run)
            {
                var doc = RhinoDoc.ActiveDoc;
                var tol = doc.ModelAbsoluteTolerance;
                // The value is the active document's angle tolerance in radians, used as the kink
                // threshold.
                var cos_angleTol = doc.ModelAngleToleranceRadians;
                // The second argument asks SplitKinkyFaces to compact the Brep after splitting.
                brep.Faces.SplitKinkyFaces(cos_angleTol, true);
                // Tangent splitting runs only when S is true, and always after the kink split.
                if(split) brep.Faces.SplitFacesAtTangents();
            }
            
            DA.SetData(0, brep);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("EDECFE10-CD11-4C3B-8D71-FC212A1E0F01");
    }

    /// <summary>
    /// Persistent parameter that stores DM_Cup values in the 杯子 panel.
    /// </summary>
    public sealed class DM_CupParam : GH_PersistentParam<DM_Cup>
    {
        public DM_CupParam() : base("DM杯子", "DM_Cup", "The parameters which present a DM_Cup.", "RENRITIA", "杯子")
        {

        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Returns accept without prompting, so the parameter's Set One menu item leaves the value
        /// unchanged.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref DM_Cup value)
        {
            return GH_GetterResult.accept;
        }
        /// <summary>
        /// As with the singular prompt, Set Multiple accepts at once and leaves the list unchanged.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<DM_Cup> values)
        {
            return GH_GetterResult.accept;
        }

        /// <summary>
        /// The parameter's saved identity in definitions; it must stay fixed for existing files to
        /// load.
        /// </summary>
        public override Guid ComponentGuid => new Guid("795CAC04-F0A7-4A7F-B820-C0B73B5CA661");
    }
}
