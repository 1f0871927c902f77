/*
 * A Grasshopper component that groups a tree of points and outputs the grouped points plus an
 * index tree. SolveInstance reads the seven inputs, falls back to the active Rhino document's
 * absolute tolerance when none is given, and, only while the Run toggle is true, passes the tree
 * to DM_Point.PointCluster. It can then repeat: each resulting branch is averaged with
 * DM_Point.PointsAvg, filed back under its input path, and the averaged points are clustered
 * again. A context-menu item builds sliders and toggles for inputs 1 to 6 that have no source and
 * then triggers a recompute.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;


using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Input positions 0 to 6 are fixed by RegisterInputParams; both the menu handler and
    /// SolveInstance address inputs by these indexes.
    /// </summary>
    public class PointClusterGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PointClusterGhc class.
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public PointClusterGhc()
          : base("点分组", "PtCluster",
              "Cluster points",
              "RENRITIA", "点")
        {
        }

        /// <summary>
        /// Secondary exposure places the component in the second group of its panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

        /// <summary>
        /// Adds a menu item that wires a default control to each unconnected input, so the user can
        /// tune the component without placing sliders by hand.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object sende, EventArgs ex)
            {
                // The handler runs later from the canvas, so the owning document is looked up at
                // click time and nothing is added if there is none.
                GH_Document doc = this.OnPingDocument();
                if (doc != null)
                {

                    // Only inputs with no wire get a control, which leaves existing connections
                    // untouched and lets a second click add nothing new.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[1];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 1;
                        var temp = param as GH_PersistentParam<GH_Number>;
                        // The slider starts at the input's stored default, which is Branches[0][0]
                        // of its persistent data, so Radius starts at 5 on a fresh component.
                        slider.SetSliderValue((Decimal)temp.PersistentData.Branches[0][0].Value);
                        // Each control sits 200 units left of and 10 units above its input grip so
                        // it lands beside the wire it feeds.
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        // Adds the slider to the document before AddSource wires it, so the new
                        // source is already on the canvas.
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }

                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 100;
                        slider.Slider.DecimalPlaces = 0;
                        var temp = param as GH_PersistentParam<GH_Integer>;
                        // The Iterations slider starts at 50 from the registered default, inside
                        // its 0 to 100 range.
                        slider.SetSliderValue((Decimal)temp.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }

                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = (Decimal)0.1;
                        slider.Slider.DecimalPlaces = 3;
                        var temp = param as GH_PersistentParam<GH_Number>;
                        // Tolerance is registered without a default, so there is no persistent
                        // value to read; the slider is set to a fixed 0.001 instead, inside its 0
                        // to 0.1 range with three decimals.
                        slider.SetSliderValue((Decimal)0.001);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }

                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 5;
                        slider.Slider.DecimalPlaces = 0;
                        var temp = param as GH_PersistentParam<GH_Integer>;
                        // The Recursive slider starts at the registered default of 0, which means
                        // a single clustering pass.
                        slider.SetSliderValue((Decimal)temp.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }

                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[5];
                        GH_BooleanToggle booleanToggle = new GH_BooleanToggle();
                        booleanToggle.CreateAttributes();
                        // Toggles sit 130 units left of the grip, closer than the sliders.
                        booleanToggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        booleanToggle.Name = param.Name;
                        booleanToggle.NickName = param.Name;
                        var temp = param as GH_PersistentParam<GH_Boolean>;
                        // Both toggles start from their registered default of false, so adding
                        // them does not switch on the computation.
                        booleanToggle.Value = temp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(booleanToggle, false, int.MaxValue);
                        param.AddSource(booleanToggle);
                    }

                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[6];
                        GH_BooleanToggle booleanToggle = new GH_BooleanToggle();
                        booleanToggle.CreateAttributes();
                        booleanToggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        booleanToggle.Name = param.Name;
                        booleanToggle.NickName = param.Name;
                        var temp = param as GH_PersistentParam<GH_Boolean>;
                        booleanToggle.Value = temp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(booleanToggle, false, int.MaxValue);
                        param.AddSource(booleanToggle);
                    }

                    // Expiring the solution makes the component recompute with the newly wired
                    // sources.
                    this.ExpireSolution(true);
                }

            };
            menu.Items.Add(item);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Tree access means one solve receives every branch, so the component handles branch
            // matching itself in SolveInstance.
            pManager.AddPointParameter("点集", "P", "Points", GH_ParamAccess.tree);
            pManager.AddNumberParameter("半径", "R", "Radius of each point", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("迭代", "I", "Iteration for compute", GH_ParamAccess.item, 50);
            // Having no default here is what makes the document-tolerance fallback in
            // SolveInstance reachable.
            pManager.AddNumberParameter("精度", "T", "Tolerance. If input = null, this will use document tolerance.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("递归", "Re", "Recursive averge points", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("二维", "2d", "True = 2d point", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);

            // Optional keeps the component from erroring when Tolerance is unwired; GetData then
            // leaves the NaN sentinel in place.
            pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("点集", "P", "Points in cluster", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("索引", "I", "Index in cluster", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> ghPoints = new GH_Structure<GH_Point>();
            // NaN marks "not supplied", and for tolerance that is what triggers the fallback
            // below.
            double radiu = double.NaN;
            int iterator = 0;
            double tolerance = double.NaN;
            bool pTwo = false;
            int recursiveTime = 0;
            bool process = false;

            // An empty point tree ends the solve before any output is set.
            DA.GetDataTree<GH_Point>(0, out ghPoints);if (ghPoints.DataCount == 0) return;
            if (!DA.GetData<double>(1, ref radiu)) return;
            if (!DA.GetData<int>(2, ref iterator)) return;
            DA.GetData<double>(3, ref tolerance);
            
            // Tolerance stays NaN when input 3 has no data, so the model absolute tolerance of the
            // active document is used instead.
            if (double.IsNaN( tolerance))
            {
                RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;
                var currentTol = rhinoDoc.ModelAbsoluteTolerance;
                var currentAngleTol = rhinoDoc.ModelAngleToleranceRadians;
                tolerance = currentTol;
            }
            // A zero or negative tolerance only adds an error message and sets no outputs.
            if (tolerance <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
            }
            else
            {
                // Inputs 4 to 6 are read only once the tolerance is valid; a failed read ends the
                // solve without setting outputs.
                if (!DA.GetData<int>(4, ref recursiveTime)) return;
                if (!DA.GetData<bool>(5, ref pTwo)) return;
                if (!DA.GetData<bool>(6, ref process)) return;

                // Both trees start empty, so with Run false the component still outputs empty
                // trees.
                GH_Structure<GH_Point> resultPoint = new GH_Structure<GH_Point>();
                GH_Structure<GH_Integer> resultIndex = new GH_Structure<GH_Integer>();

                if (process)
                {
                    // The first pass clusters the raw input; resultIndex comes back through the
                    // out parameter.
                    resultPoint = new DM_Point().PointCluster(ghPoints, radiu, iterator, tolerance, pTwo, out resultIndex);
                    // The total count of PointCluster calls is recursiveTime + 1; for example Re =
                    // 2 gives one initial pass and two re-clustering passes.
                    for (int i = 0; i < recursiveTime; i++)
                    {
                        var tempPoint = new GH_Structure<GH_Point>();
                        // Each cluster's averaged point goes back under the input path it came from
                        // (its path less the cluster label), so branches are clustered apart.
                        for (int j = 0; j < ghPoints.PathCount; j++)
                        {
                            for (int k = 0; k < resultPoint.PathCount; k++)
                            {
                                // CullElement drops the last path index, so a result branch
                                // {0;1;3} reduces to {0;1} and matches input path {0;1}, while
                                // {2;3} would not match and is skipped.
                                if (!resultPoint.Paths[k].CullElement().Equals(ghPoints.Paths[j])) continue;
                                // Each matching branch collapses to one point, with pTwo passed
                                // through to PointsAvg.
                                var point = new DM_Point().PointsAvg(resultPoint.Branches[k], pTwo);
                                tempPoint.Append(point, ghPoints.Paths[j]);
                            }
                        }

                        // The averaged points become the new input, and resultIndex is overwritten
                        // too, so after recursion both outputs come from the last pass.
                        resultPoint = new DM_Point().PointCluster(tempPoint, radiu, iterator, tolerance, pTwo, out resultIndex);
                    }
                }

                // Output 0 holds the points and output 1 the index tree, in the order
                // RegisterOutputParams declared them.
                DA.SetDataTree(0, resultPoint);
                DA.SetDataTree(1, resultIndex);
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            // Returning null leaves the component without a custom icon.
            get { return null; }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // The same GUID is returned on every call, and Grasshopper uses it to match saved
            // instances to this class.
            get { return new Guid("6BBA9CC9-85A3-4F90-96B0-F3CF01805361"); }
        }
    }
}
