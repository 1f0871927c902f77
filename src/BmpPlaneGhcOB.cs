/*
 * Places bitmaps as textured rectangles in the Rhino viewport. Each input bitmap that is not null
 * gets a width, a height and a top-left plane, taken either from the matching input lists or from
 * defaults, and the component outputs the bitmaps with their rectangles. SolveInstance also builds
 * a plane mesh and a textured display material for each bitmap and stores them in fields along
 * with a clipping box, which DrawViewportMeshes and ClippingBox read when Grasshopper redraws. The
 * mesh and material lists are rebuilt on every solve, while the clipping box is cleared only on
 * the first iteration and grows across later ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino;
using Grasshopper.Kernel;
using RENRITIA.Properties;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Marked obsolete, and its exposure is hidden, so it does not appear on the toolbar.
    /// </summary>
    [Obsolete]
    public  class BmpPlaneGhcOB : GH_Component  
    {
        /// <summary>
        /// Union of the bounding boxes of every preview mesh, reported through ClippingBox so the
        /// viewport does not clip the drawn bitmaps.
        /// </summary>
        private BoundingBox clippingBox = BoundingBox.Empty;
        /// <summary>
        /// Meshes and materials are added in step, so index i of one list pairs with index i of the
        /// other in DrawViewportMeshes.
        /// </summary>
        private  List<Mesh> previewOverrideMesh = new List<Mesh>();
        private  List<DisplayMaterial> materialOverrideMesh = new List<DisplayMaterial>();

        public  BmpPlaneGhcOB()
            :
            base("位图平面", "BmpPln", "Plane a bitmap in World space", "DM", "位图")
             
        { }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.list);
            pManager.AddPlaneParameter("左上", "L", "Up-Left corner plane", GH_ParamAccess.list);
            pManager.AddIntegerParameter("宽", "W", "Width", GH_ParamAccess.list);
            pManager.AddIntegerParameter("高", "H", "Height", GH_ParamAccess.list);
            pManager.AddBooleanParameter("显示", "D", "True = Display", GH_ParamAccess.item, true);

            pManager[1].Hidden = true;

            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.list);
            pManager.AddRectangleParameter("矩形", "R", "Rectangle", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Reset only on the first iteration, so the box can accumulate when the component runs
            // several times in one solution.
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;

            var inputBmp = new List<DM_Bitmap>();

            var inputPlanes = new List<GH_Plane>();
            var inputDimWidths = new List<GH_Integer>();
            var inputDimHeights = new List<GH_Integer>();

            var inputToDisplay = false;


            if (!DA.GetDataList(0, inputBmp)) return;
            DA.GetDataList(1, inputPlanes);
            DA.GetDataList(2, inputDimWidths);
            DA.GetDataList(3, inputDimHeights);
            if (!DA.GetData(4, ref inputToDisplay)) return;


            // List for Outputs
            var bitmapList = new List<Bitmap>();
            var rectList = new List<Rectangle3d>();
            var widthList = new List<int>();
            var heightList = new List<int>();
            var planeList = new List<Plane>();



            for (var i = 0; i < inputBmp.Count; i++)
            {
                if (inputBmp[i] == null) continue;
                bitmapList.Add(inputBmp[i].Bmp);

                var wDim = 0;
                var hDim = 0;
                var newPlane = Plane.Unset;

                // The width list is used only when its count equals the bitmap count exactly;
                // otherwise each bitmap's own pixel width is used. Heights and planes follow the
                // same rule.
                if (inputDimWidths.Count() != inputBmp.Count())
                {
                    wDim = inputBmp[i].Bmp.Width;
                    widthList.Add(wDim);
                }
                else
                {
                    wDim = inputDimWidths.ToList()[i].Value;
                    widthList.Add(wDim);
                }

                if (inputDimHeights.Count() != inputBmp.Count())
                {
                    hDim = inputBmp[i].Bmp.Height;
                    heightList.Add(hDim);
                }
                else
                {
                    hDim = inputDimHeights.ToList()[i].Value;
                    heightList.Add(hDim);
                }

                // Without matching planes, the bitmaps are laid out in a row on world XY: with
                // width 100 and height 50, bitmap i = 2 gets its plane origin at (200, -50, 0).
                if (inputPlanes.Count() != inputBmp.Count())
                {
                    newPlane = Plane.WorldXY;

                    var v = newPlane.YAxis * -hDim;
                    v += newPlane.XAxis * wDim * i;
                    newPlane.Transform(Transform.Translation(v));

                    var rect = new Rectangle3d(newPlane, wDim, hDim);
                    rectList.Add(rect);

                    planeList.Add(newPlane);
                }
                else
                {
                    newPlane = inputPlanes.ToList()[i].Value;

                    // Moving the origin down by the height makes the given plane the top-left
                    // corner, because Rectangle3d extends along the plane's +X and +Y from the
                    // shifted origin.
                    var v = newPlane.YAxis * -hDim;
                    newPlane.Transform(Transform.Translation(v));


                    var rect = new Rectangle3d(newPlane, wDim, hDim);
                    rectList.Add(rect);
                    planeList.Add(newPlane);
                }
            }


            // The first output returns the input list as it was read, nulls included, while
            // rectangles are produced only for bitmaps that are not null.
            DA.SetDataList(0, inputBmp);
            DA.SetDataList(1, rectList);

           


            // When display is off or no bitmaps are given, the preview lists are emptied so
            // nothing from an earlier solve is drawn.
            if (inputBmp.Count == 0 || !inputToDisplay)
            {
                previewOverrideMesh = new List<Mesh>();
                materialOverrideMesh = new List<DisplayMaterial>();
            }
            else if (inputBmp.Count > 0 & inputToDisplay)
            {
                previewOverrideMesh = new List<Mesh>();
                materialOverrideMesh = new List<DisplayMaterial>();

                for (var i = 0; i < bitmapList.Count; i++)
                {
                    // bitmapList, planeList and rectList were filled in the same loop iterations,
                    // so index i refers to the same bitmap in all three.
                    if (bitmapList[i] == null) continue;



                    // The mesh covers the rectangle's X and Y intervals on its plane, with 2 by 2
                    // faces.
                    var m = Mesh.CreateFromPlane(planeList[i], rectList[i].X, rectList[i].Y, 2, 2);
                    previewOverrideMesh.Add(m);

                    var b = m.GetBoundingBox(false);
                    clippingBox = BoundingBox.Union(clippingBox, b);

                    // The material is white diffuse with black ambient and emission, and has no
                    // reflection or transparency; the bitmap texture is set on it below.
                    var mat = new Material();
                    mat.DiffuseColor = Color.White;
                    mat.AmbientColor = Color.Black;
                    mat.EmissionColor = Color.Black;
                    mat.Reflectivity = 0;
                    mat.Transparency = 0;

                    var doc = RhinoDoc.ActiveDoc;
                    // The bitmap is wrapped as a render texture in the active Rhino document, then
                    // converted to a simulated Texture that the material can carry.
                    var nt = RenderTexture.NewBitmapTexture(bitmapList[i], doc);
                    var src = new Texture();
                    src = nt.SimulatedTexture(RenderTexture.TextureGeneration.Disallow, -1, null).Texture();
                    src.Enabled = true;
                   
                    mat.SetTexture(src, TextureType.Bitmap);


                    materialOverrideMesh.Add(new DisplayMaterial(mat));
                }
            }
        }

        public override BoundingBox ClippingBox => clippingBox;

        /// <summary>
        /// Draws each stored mesh shaded with the material at the same index; nothing is drawn
        /// until a solve has filled both lists.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (previewOverrideMesh.Count > 0 && materialOverrideMesh.Count > 0)
            {
                for (var i = 0; i < previewOverrideMesh.Count; i++)
                    args.Display.DrawMeshShaded(previewOverrideMesh[i], materialOverrideMesh[i]);
            }
        }

        protected override Bitmap Icon => Resources.BmpPlaneIcon;

        public override Guid ComponentGuid => new Guid("9813310A-C9B4-4A32-B765-F91E32E49FB9");
    }
}
