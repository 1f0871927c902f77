/*
 * Previews curve-like inputs in the Rhino viewport, with a numbered label on each curve, and
 * produces no outputs. SolveInstance reads the inputs and converts every curve, circle, line, arc
 * or rectangle item into a Curve. It builds one index label per curve and stores the curves,
 * labels, colour, thickness and a growing clipping box in fields. DrawViewportMeshes and
 * ClippingBox read those fields on each redraw, so the preview shows whatever the last completed
 * solve stored. When display is off or no curves arrive, the stored lists are replaced with empty
 * ones and nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Display;

namespace RENRITIA.DMComponent
{
    public class DisplayCurveGhc : GH_Component
    {
        /// <summary>
        /// Pixel width passed to DrawCurve; it is updated only on a solve that actually shows
        /// curves.
        /// </summary>
        int thickness;
        // Private member variables.
        BoundingBox clippingBox = BoundingBox.Empty;
        /// <summary>
        /// Curves drawn by DrawViewportMeshes, replaced as a whole on each solve that reaches the
        /// display branches below.
        /// </summary>
        List<Curve> previewOverrideCurve = new List<Curve>();
        Color colour = Color.Empty;
        /// <summary>
        /// One label per entry of the curve list, matched by index.
        /// </summary>
        List<Text3d> previewOverrideText = new List<Text3d>();
        /// Default constructor
        public DisplayCurveGhc()
          : base("显示曲线", "DisCrv",
            "Curve display", "RENRITIA", "显示")
        {}
        
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // This input is read as a whole tree in SolveInstance, so items of any type can
            // arrive; those that are not one of the handled curve types are skipped.
            pManager.AddGenericParameter("曲线", "C", "Curve to display.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("粗细", "T", "Thickness (in pixels) of curve.", GH_ParamAccess.item, 1);
            pManager.AddColourParameter("颜色", "C", "Colour to draw with", GH_ParamAccess.item, Color.FromArgb(200, 96, 96));
            pManager.AddNumberParameter("字高", "H", "Text height", GH_ParamAccess.item, 12.0);
            pManager.AddBooleanParameter("显示", "D", "True = Display content", GH_ParamAccess.item, true);
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
           
            // The box is cleared only on the first iteration, so when the component runs several
            // times in one solution the union further down accumulates the curves of every
            // iteration.
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;

            var cs = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo>();
            int t = 0;
            Color c = Color.Empty;
            double h = Double.NaN;
            bool d = false;

            DA.GetDataTree(0, out cs);
            DA.GetData(1, ref t);
            // A colour warning stops the solve here and leaves the previous preview fields
            // untouched; missing height or display values below likewise return without clearing
            // them.
            if (DA.GetData(2, ref c))
              if (c == Color.Empty)
              {
                  AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input Colour is not a Color.");
                  return;
              }

            if (!DA.GetData(3, ref h)) return;
            if (!DA.GetData(4, ref d)) return;
            
            if (cs.IsEmpty || !d)
            {
                this.previewOverrideCurve = new List<Curve>();
                this.previewOverrideText = new List<Text3d>();
            }
            else if (!cs.IsEmpty & d)
            {
                this.previewOverrideCurve = new List<Curve>();
                this.previewOverrideText = new List<Text3d>();

                List<Curve> crvs = new List<Curve>();
                // Each item is tested against every handled type in turn. Circles, lines, arcs and
                // rectangles become NURBS curves, and curve items are duplicated so the domain
                // change below does not alter the incoming geometry.
                foreach (object obj in cs)
                {
                    var crv = obj as Grasshopper.Kernel.Types.GH_Curve;
                    if (crv != null)
                    {
                        crvs.Add(crv.Value?.DuplicateCurve());
                    }
                    var cir = obj as Grasshopper.Kernel.Types.GH_Circle;
                    if (cir != null)
                    {
                        crvs.Add(cir.Value.ToNurbsCurve());
                    }
                    var ln = obj as Grasshopper.Kernel.Types.GH_Line;
                    if (ln != null)
                    {
                        crvs.Add(ln.Value.ToNurbsCurve());
                    }
                    var arc = obj as Grasshopper.Kernel.Types.GH_Arc;
                    if (arc != null)
                    {
                        crvs.Add(arc.Value.ToNurbsCurve());
                    }
                    var rec = obj as Grasshopper.Kernel.Types.GH_Rectangle;
                    if (rec != null)
                    {
                        crvs.Add(rec.Value.ToNurbsCurve());
                    }
                }

                List<Text3d> tests =new List<Text3d>();
                for (int id= 0;id< crvs.Count; id++)
                {
                    Text3d aaa = new Text3d(id.ToString());                   
                    // Reparameterising to 0..1 makes 0.25 a quarter of the parameter range, not
                    // necessarily a quarter of the length; the frame origin there becomes the
                    // label position. For example, the third curve gets the label "2".
                    crvs[id].Domain = new Interval(0, 1);
                    Plane doma;
                    crvs[id]. PerpendicularFrameAt(0.25,out doma);
                    aaa.TextPlane= doma;
                    // The height is later rounded with Convert.ToInt32 and used as a 2D text size,
                    // so the default 12.0 draws 12-pixel labels.
                    aaa.Height = h;
                    tests.Add(aaa);
                }

                this.previewOverrideCurve = crvs;
                this.previewOverrideText = tests;
                this.colour = c;
                this.thickness = t;
                
                foreach (Curve crv in crvs)
                {
                    BoundingBox bbox = crv.GetBoundingBox(false);
                    // The union starts from the Empty box, so after the first curve the box is
                    // just that curve's bounds.
                    this.clippingBox = BoundingBox.Union(this.clippingBox, bbox);
                }
            }
          
        }

        // Custom preview for the curves
        public override BoundingBox ClippingBox
        {
            get
            {
                // Grasshopper uses this box when setting the viewport's clipping planes, so the
                // preview is not cut off.
                return this.clippingBox;
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            //Default: "Locked", don't display
            if (Locked) return;

            if (this.previewOverrideCurve != null)
            {
                foreach (Curve crv in this.previewOverrideCurve)
                {
                    // Curves are drawn in this mesh pass with the stored colour and thickness.
                    args.Display.DrawCurve(crv, this.colour, this.thickness);
                }
            }
            if (this.previewOverrideText != null)
            {
                foreach (Text3d txt in this.previewOverrideText)
                {
                    // Labels are drawn as screen-space text in black at each label plane's origin;
                    // the plane's orientation is not used.
                    args.Display.Draw2dText(txt.Text, Color.Black, txt.TextPlane.Origin, false, Convert.ToInt32(txt.Height));
                }
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("16f808ff-b296-4d15-bf41-1e4794f2bb83"); }
        }
    }
}
