/*
 * Shows geometry as a zebra-striped preview in the Rhino viewport; the component has no outputs.
 * SolveInstance converts breps, boxes, surfaces and SubDs to meshes, keeps meshes as they are, and
 * stores the result in previewZebraMesh together with the chosen colour. DrawViewportMeshes later
 * draws from those fields. ClippingBox reports the union of the meshes' bounding boxes so the
 * viewport does not clip them. These fields are the only state shared between solving and drawing.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Display;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System.Linq;

namespace RENRITIA.DMComponent
{
    public class DisplayZebraGhc : GH_Component
    {
        /// <summary>
        /// 用以定义边界框
        /// </summary>
        private BoundingBox clippingBox = BoundingBox.Empty;

        /// <summary>
        /// This list is replaced in each iteration, not appended to, so after several iterations
        /// only the last one's meshes are drawn.
        /// </summary>
        private List<Mesh> previewZebraMesh = new List<Mesh>();
        /// <summary>
        /// The colour starts as white and changes only when a colour input arrives. Disconnecting C
        /// therefore keeps the last colour used.
        /// </summary>
        private System.Drawing.Color colourZebra = System.Drawing.Color.White;
        /// <summary>
        /// Initializes a new instance of the DisplayZebraGhc class.
        /// </summary>
        public DisplayZebraGhc()
          : base("显示斑马纹", "DisZebra",
              "Zebra display",
              "DM", "显示")
        {
        }

        /// <summary>
        /// 设置参数显示位置。
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // 开放GH决议，接入任意数据格式
            pManager.AddGenericParameter("几何体", "G", "Geometry to display", GH_ParamAccess.tree);
            // T has no default value. When it is unconnected, the tolerance stays NaN, and
            // SolveInstance then uses the default brep meshing.
            pManager.AddNumberParameter("精度", "T", "if input geometry is brep, this Tolerance is used to convert the brep to rendering mesh (0.02).", GH_ParamAccess.item);
            pManager.AddColourParameter("颜色", "C", "Custom colour", GH_ParamAccess.item);
            pManager.AddBooleanParameter("显示", "D", "True = Display content", GH_ParamAccess.item, true);
            // 有默认值时不需要作为必要选项接入必要信息

            pManager[0].Optional = true;
            // G, T and C may all be left unconnected. D has a default value, so it always supplies
            // a value.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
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
            // Clearing the box only on the first iteration lets the later iterations of the same
            // solution add their bounds to it.
            if (DA.Iteration == 0)
                clippingBox = BoundingBox.Empty;

            // 输入参数
            GH_Structure<IGH_Goo> geometryDataGoo = new GH_Structure<IGH_Goo>();
            double tolerance = double.NaN;
            System.Drawing.Color colour = System.Drawing.Color.Empty;
            bool display = false;

            // The whole tree is read in one call. Enumerating the structure below visits every
            // item across all branches.
            DA.GetDataTree(0, out geometryDataGoo);

            DA.GetData(1, ref tolerance);
            // A NaN tolerance compares false against 0.000001, so an unconnected T passes this
            // check. Only an explicit value below the threshold raises the warning and stops the
            // solve.
            if(tolerance < 0.000001)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input Tolerance should be larger than 0.000001.");
                return;
            }

            // An unconnected C leaves Color.Empty here, and that value is what the colour check
            // below tests for.
            DA.GetData(2, ref colour);

            if (!DA.GetData(3, ref display))
                return;

            // An empty tree or D set to false clears the preview, so nothing is drawn.
            if (geometryDataGoo.IsEmpty || !display)
            {
                previewZebraMesh = new List<Mesh>();
            }
            else if (!geometryDataGoo.IsEmpty & display)
            {
                previewZebraMesh = new List<Mesh>();
                List<Mesh> meshes = new List<Mesh>();

                // Each item is tested against every supported type, and items of any other type,
                // such as curves or points, are skipped without a message.
                foreach (var goo in geometryDataGoo)
                {
                    // 按brep拆分
                    if (goo is GH_Brep brepGoo)
                    {
                        Mesh mesh = new Mesh();
                        // NaN picks the default conversion; any other value reaching this point is
                        // at least 0.000001 and is used as the meshing tolerance.
                        if (double.IsNaN(tolerance))
                            mesh = new DM_Mesh().CreateFromBrepDefault(brepGoo.Value);
                        if (!double.IsNaN(tolerance))
                            mesh = new DM_Mesh().CreateFromBrep(brepGoo.Value, tolerance);
                        meshes.Add(mesh);
                    }

                    // 按box拆分
                    if (goo is GH_Box boxGoo)
                    {
                        Mesh mesh = new Mesh();
                        if (double.IsNaN(tolerance))
                            mesh = new DM_Mesh().CreateFromBrepDefault(boxGoo.Value.ToBrep());
                        if (!double.IsNaN(tolerance))
                            mesh = new DM_Mesh().CreateFromBrep(boxGoo.Value.ToBrep(), tolerance);
                        meshes.Add(mesh);
                    }

                    // 按Surface拆分
                    if (goo is GH_Surface surfaceGoo)
                    {
                        Mesh mesh = new Mesh();
                        if (double.IsNaN(tolerance))
                            mesh = new DM_Mesh().CreateFromBrepDefault(surfaceGoo.Value);
                        if (!double.IsNaN(tolerance))
                            mesh = new DM_Mesh().CreateFromBrep(surfaceGoo.Value, tolerance);
                        meshes.Add(mesh);
                    }

                    // 按Mesh拆分
                    if (goo is GH_Mesh meshGoo)
                    {
                        // Meshes are added as given, without being remeshed, so the tolerance has
                        // no effect on them.
                        meshes.Add(meshGoo.Value);
                    }

                    // 按SubD拆分
                    if (goo is GH_SubD subdGoo)
                    {
                        // A SubD is converted to a brep first and then meshed like the other
                        // cases.
                        Mesh mesh = new Mesh();
                        if (double.IsNaN(tolerance))
                            mesh = new DM_Mesh().CreateFromBrepDefault(subdGoo.Value.ToBrep());
                        if (!double.IsNaN(tolerance))
                            mesh = new DM_Mesh().CreateFromBrep(subdGoo.Value.ToBrep(), tolerance);
                        meshes.Add(mesh);
                    }
                }

                // Clipping box
                foreach (var mesh in meshes)
                {
                    BoundingBox boundingBoxSingle = mesh.GetBoundingBox(false);
                    // For example, meshes spanning x 0..10 and x 5..20 give a clipping box from 0
                    // to 20 in x.
                    clippingBox = BoundingBox.Union(clippingBox, boundingBoxSingle);
                }

                // Preview colour
                if (colour != System.Drawing.Color.Empty)
                {
                    colourZebra = colour;
                }

                // 判断显示
                if (meshes.Count == 0)
                    return;

                previewZebraMesh = meshes;
            }
        }

        /// <summary>
        /// 开放ClippingBox。
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                // Rhino queries this box to set its near and far clipping planes, so geometry
                // outside it could be cut off in the viewport.
                return clippingBox;
            }
        }

        /// <summary>
        /// Draws the display meshes.
        /// </summary>
        /// <param name="args">The IGH_PreviewArgs object is used to store and exchange objects when drawing previews.</param>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // A locked (disabled) component draws nothing, although its stored meshes are kept.
            if (Locked) { return; }
            // 在rhino viewport上显示图形
            if (previewZebraMesh != null)
            {
                // Every mesh is drawn with the same colour, which is the last one received.
                foreach (var mesh in previewZebraMesh)
                    args.Display.DrawZebraPreview(mesh, this.colourZebra);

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
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("772e4fc8-3787-4dd8-9fdc-c0c20eccb847"); }
        }
    }
}
