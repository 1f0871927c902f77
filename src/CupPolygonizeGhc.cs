/*
 * Turns a cup's section curves into a faceted body. Each curve is divided into u points and
 * rebuilt as a closed polyline, and the polylines are lofted straight or loose with the surface's
 * U and V swapped. The first loft is split at its kinks, and a second body is kept whole as a
 * reference; both go out along with the polylines. With the run switch off, the input curves and
 * brep pass through unchanged and the third output is a copy of the input brep. A context-menu
 * item wires a slider and a toggle to inputs that have no source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System.Security.Cryptography;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// 杯身多面体化
    /// </summary>
    public class CupPolygonizeGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CupPolygonizeGhc class.
        /// </summary>
        public CupPolygonizeGhc()
            : base("杯身多面体化", "CupPolygonize",
                "转换杯身成多面体 Polygonize a cup",
                "RENRITIA", "杯子")
        {
        }



        public override GH_Exposure Exposure => GH_Exposure.secondary;



        /// <summary>
        /// The menu entry only acts when the component sits in a document. It then creates and
        /// wires a slider for input 2 and a toggle for input 4 where those inputs have no sources,
        /// and re-solves.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem expandBtn = new ToolStripMenuItem();
            expandBtn.Text = "自动展开电池";
            expandBtn.Click += delegate
            {
                GH_Document ghDocument = base.OnPingDocument();
                if (ghDocument != null)
                {
                    //如果没有外部输入作为N
                    if (base.Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param ghResult = base.Params.Input[2];
                        GH_NumberSlider ghNumberSlider = new GH_NumberSlider();
                        ghNumberSlider.CreateAttributes();
                        ghNumberSlider.Name = ghResult.Name;
                        ghNumberSlider.NickName = ghResult.Name;
                        // A range of 3 to 64 with no decimals keeps the count a whole number of at
                        // least three, so each section is at least a triangle.
                        ghNumberSlider.Slider.Minimum = new decimal(3);
                        ghNumberSlider.Slider.Maximum = new decimal(64);
                        ghNumberSlider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> persistedData2 = ghResult as GH_PersistentParam<GH_Integer>;
                        // The slider starts at the input's stored value, 12 unless changed, read
                        // from the first item of the first branch of its persistent data.
                        ghNumberSlider.SetSliderValue((decimal)persistedData2.PersistentData.Branches[0][0].Value);
                        // Places the slider 220 units left of the input's pivot and 10 units above
                        // it.
                        ghNumberSlider.Attributes.Pivot = new System.Drawing.PointF((ghResult.Attributes.Pivot.X - 220), (ghResult.Attributes.Pivot.Y - 10));
                        ghDocument.AddObject(ghNumberSlider, false);
                        // AddSource wires the slider into the input, so the slider now supplies
                        // the value instead of the stored data.
                        ghResult.AddSource(ghNumberSlider);
                    }

                    //如果没有外部输入作为SplitV
                    if (base.Params.Input[4].SourceCount == 0)
                    {
                        //添加BOOL输入
                        IGH_Param ghResult = base.Params.Input[4];
                        GH_BooleanToggle ghBooleanToggle = new GH_BooleanToggle();
                        ghBooleanToggle.CreateAttributes();
                        ghBooleanToggle.Name = ghResult.Name;
                        ghBooleanToggle.NickName = ghResult.Name;
                        GH_PersistentParam<GH_Boolean> persistedData2 = ghResult as GH_PersistentParam<GH_Boolean>;
                        // The toggle copies the stored value of input 4, the run switch R, which
                        // defaults to true.
                        ghBooleanToggle.Value = persistedData2.PersistentData.Branches[0][0].Value;

                        ghBooleanToggle.Attributes.Pivot = new System.Drawing.PointF(ghResult.Attributes.Pivot.X - 140, ghResult.Attributes.Pivot.Y - 11);
                        ghDocument.AddObject(ghBooleanToggle, false);
                        ghResult.AddSource(ghBooleanToggle);
                    }

                    // Re-solving makes the new sources feed the next solution at once.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(expandBtn);
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线表", "Cs", "The basic curves", GH_ParamAccess.list);
            pManager.AddBrepParameter("杯子基本体", "BB", "The basic brep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("数量U", "Cu", "Count of side on u direction", GH_ParamAccess.item, 12);
            pManager.AddBooleanParameter("分割V", "S", "True = Split v direction", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // Marking the count optional, alongside its default of 12, lets it be disconnected
            // without an error.
            pManager[2].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线表", "Cs", "The basic curves", GH_ParamAccess.list);
            pManager.AddBrepParameter("组合", "BJ", "The basic brep", GH_ParamAccess.item);
            pManager.AddBrepParameter("未分割", "BU", "Unsplited basic brep, using for carve ref brep face.", GH_ParamAccess.item);

            // Outputs 0 and 2 are hidden in the viewport, so only the split body previews.
            pManager[0].Hidden = true;
            pManager[2].Hidden = true;
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            Brep brep = null;
            int u = 0;
            bool si = false;
            bool flag = false;


            if (!DA.GetDataList(0, curves)) return;
            if (!DA.GetData(1, ref brep)) return;
            // There is no return here: if the count cannot be read, u stays 0 and the fallback
            // below applies.
            DA.GetData(2, ref u);
            if (!DA.GetData(3, ref si)) return;
            if (!DA.GetData(4, ref flag)) return;  //新增控制执行开关

            Brep MergedBrep = null;
            // The copy is made up front, so with the run switch off the third output is a separate
            // copy of the input brep.
            Brep MergedBrep_2 = brep.DuplicateBrep() ;
            if (flag)
            {
                var doc = RhinoDoc.ActiveDoc;
                double tol = doc.ModelAbsoluteTolerance;
                double angleTol = doc.ModelAngleToleranceRadians;
                // A count of 0 falls back to the control-point count of the first curve's NURBS
                // form, so 9 points give 9 segments per curve.
                if (u == 0) u = curves[0].ToNurbsCurve().Points.Count;  //从源头修改问题
                List<Curve> newcs = new List<Curve>();
                for (int i = 0; i < curves.Count; i++)
                {
                    Point3d[] pts;
                    // For a closed curve, DivideByCount with ends included returns u points
                    // without repeating the start, so u = 12 gives 12 points.
                    curves[i].DivideByCount(u, true, out pts);
                    List<Point3d> onPts = pts.ToList(); 
                    // Repeating the first point closes the ring: 12 points plus the repeat make 13
                    // vertices and 12 sides.
                    onPts.Add(pts[0]);

                    Polyline poly = new Polyline(onPts);
                    NurbsCurve nc = poly.ToNurbsCurve();
                    nc.MakeClosed(tol);
                    newcs.Add(nc);
                }
                // A straight loft gives flat strips between neighbouring sections, so the body is
                // faceted in V as well as U; a loose loft keeps V smooth.
                if (si)
                {
                    MergedBrep = Brep.CreateFromLoft(newcs, Point3d.Unset, Point3d.Unset, LoftType.Straight, false)[0];
                    // Transpose(true) swaps the face's U and V directions in place.
                    MergedBrep.Faces[0].Transpose(true);  //UV调换

                    // The same straight loft is built a second time and kept unsplit as the
                    // reference body.
                    MergedBrep_2 = Brep.CreateFromLoft(newcs, Point3d.Unset, Point3d.Unset, LoftType.Straight, false)[0];
                    MergedBrep_2.Faces[0].Transpose(true);  //UV调换
                }
                else
                {
                    MergedBrep = Brep.CreateFromLoft(newcs, Point3d.Unset, Point3d.Unset, LoftType.Loose, false)[0];
                    MergedBrep.Faces[0].Transpose(true);  //UV调换
                    // The reference body comes from DM_Brep.Loft, given the V-direction degree of
                    // the loose face just built.
                    MergedBrep_2 = DM_Brep.Loft(newcs, MergedBrep.Faces[0].Degree(1)); //杯子只需要V向的细分
                }
                // SplitKinkyFaces cuts the face wherever its surface turns more sharply than the
                // model angle tolerance. For polyline sections this happens at every vertex,
                // leaving one face per facet strip, while the reference body stays whole.
                MergedBrep.Faces.SplitKinkyFaces(angleTol, true);   //分割面
                curves = newcs;
                // The polylines and the split body replace the inputs, so the three outputs below
                // serve both the run and pass-through cases.
                brep = MergedBrep;
            }

            DA.SetDataList(0, curves);
            DA.SetData(1, brep);
            DA.SetData(2, MergedBrep_2);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("b0d5643b-0232-4645-bab5-b5e60c4b5411"); }
        }
    }

}
