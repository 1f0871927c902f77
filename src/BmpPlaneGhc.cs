/*
 * Grasshopper component that lays bitmaps out as pixel-sized rectangles in world space and
 * previews each as a textured quad. SolveInstance computes one rectangle per non-null bitmap,
 * either hung from a supplied plane or tiled along world X. It outputs the bitmaps and rectangles,
 * then rebuilds the parallel mesh and material lists that DrawViewportMeshes draws. ClippingBox
 * exposes the accumulated box of those quads to the viewport.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using System.Drawing;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.Render;
using Rhino.DocObjects;
using Rhino.Render.ChangeQueue;
using Rhino;
using Rhino.DocObjects.Tables;

namespace RENRITIA.DMComponent
{
    public class BmpPlaneGhc : GH_Component
    {

        /// <summary>
        /// Union of every preview quad's box; it is reset on the first iteration so boxes from
        /// earlier solutions do not linger.
        /// </summary>
        private Rhino.Geometry.BoundingBox clippingBox = Rhino.Geometry.BoundingBox.Empty;
        /// <summary>
        /// Index-matched with materialOverrideMesh: mesh i is drawn with material i.
        /// </summary>
        private List<Mesh> previewOverrideMesh = new List<Mesh>();
        private List<DisplayMaterial> materialOverrideMesh = new List<DisplayMaterial>();

        #region Name and Ribbon layout
        // This region handles how the component in displayed on the ribbon
        // including name, exposure level and icon
        public BmpPlaneGhc()
          : base("位图平面", "BmpPln",
            "Plane a bitmap in World space",
            "RENRITIA", "位图")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.primary;

        #endregion

        #region Input and output

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.list);
            pManager.AddPlaneParameter("平面", "P", "[Optional] Up-Left corner plane", GH_ParamAccess.list);
            pManager.AddBooleanParameter("显示", "D", "True = Display", GH_ParamAccess.item, true);
            // The optional plane list is hidden so its planes are not drawn in the viewport.
            pManager[1].Hidden = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.list);
            pManager.AddRectangleParameter("矩形", "R", "Rectangle", GH_ParamAccess.list);
        }

        #endregion

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (DA.Iteration == 0) clippingBox = Rhino.Geometry.BoundingBox.Empty;
            // Settings
            List<DM_Bitmap> BL = new List<DM_Bitmap>();
            List<Plane> PL = new List<Plane>();
            bool display = false;
            if (!DA.GetDataList(0, BL)) { return; }
            DA.GetDataList(1, PL);
            if (!DA.GetData(2, ref display)) { return; }
            // To Mesh
            List<Bitmap> Bmps = new List<Bitmap>();
            List<Rectangle3d> Rs = new List<Rectangle3d>();
            int Total = 0;
            for (int i = 0; i < BL.Count; i++)
            {
                if (BL[i] == null || BL[i].Bmp == null) { continue; }
                Bmps.Add(BL[i].Bmp);
                Plane p = new Plane();
                // A supplied plane marks the bitmap's top-left corner. It is moved down its own Y
                // axis by the height because Rectangle3d grows from its origin along +X and +Y.
                // For example, a 200×100 bitmap on WorldXY spans (0,-100) to (200,0).
                if (PL.Count > i)
                {
                    p = PL[i];
                    var vy = p.YAxis * -BL[i].Bmp.Height;
                    p.Transform(Transform.Translation(vy));
                    var r = new Rectangle3d(p, BL[i].Bmp.Width, BL[i].Bmp.Height);
                    Rs.Add(r);
                    // The shifted plane is written back so the preview mesh is built on the same
                    // corner as the rectangle.
                    PL[i] = p;
                }
                else
                {
                    // Without a plane, bitmaps are tiled left to right from the world origin with
                    // their top edges on Y=0; widths 200 then 300 put the second at X=200.
                    p = Plane.WorldXY;
                    Vector3d v = p.YAxis * -BL[i].Bmp.Height;
                    v += p.XAxis * Total;
                    p.Transform(Transform.Translation(v));
                    var r = new Rectangle3d(p, BL[i].Bmp.Width, BL[i].Bmp.Height);
                    Rs.Add(r);
                    PL.Add(p);
                }
                // Total adds the width of every non-null bitmap, including ones placed on supplied
                // planes.
                Total += BL[i].Bmp.Width;
            }
            // Outputs are set before the preview step, so they are produced even when display is
            // off.
            DA.SetDataList(0, BL);
            DA.SetDataList(1, Rs);
            

            // Preview
            if (BL.Count == 0 || display == false)
            {
                // Clearing the lists stops DrawViewportMeshes from drawing the previous solution's
                // quads.
                previewOverrideMesh = new List<Mesh>();
                materialOverrideMesh = new List<DisplayMaterial>();
                return;
            }
            else if (BL.Count > 0 & display == true)
            {
                previewOverrideMesh = new List<Mesh>();
                materialOverrideMesh = new List<DisplayMaterial>();
                for (int i = 0; i < Bmps.Count; i++)
                {
                    if (Bmps[i] != null)
                    {
                        // Rs[i].X and Rs[i].Y are the rectangle's width and height intervals in
                        // its plane, so the quad covers the rectangle exactly, split into 2 by 2
                        // faces.
                        var quad = Mesh.CreateFromPlane(PL[i], Rs[i].X, Rs[i].Y, 2, 2);
                        
                        previewOverrideMesh.Add(quad);
                        var b = quad.GetBoundingBox(false);

                        clippingBox = Rhino.Geometry.BoundingBox.Union(clippingBox, b);

                        Material material = new Material();
                        material.DiffuseColor = Color.White;
                        material.AmbientColor = Color.Black;
                        material.EmissionColor = Color.Black;
                        material.Reflectivity = 0;
                        material.Transparency = 0;

                        RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;
                        // The bitmap becomes a render texture in the active Rhino document, then a
                        // simulated plain Texture that the material can carry.
                        RenderTexture r2 = RenderTexture.NewBitmapTexture(Bmps[i], rhinoDoc);
                        Texture texture = new Texture();
                        texture = r2.SimulatedTexture(RenderTexture.TextureGeneration.Allow, -1, null).Texture();
                        texture.Enabled = true;

                        material.SetTexture(texture, TextureType.Bitmap);

                        materialOverrideMesh.Add(new DisplayMaterial(material));
                    }
                }
            }

            return;
        }
        public override BoundingBox ClippingBox
        {
            get { return clippingBox; }
        }

        //Adding preview to Viewport
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // A disabled (locked) component draws nothing.
            if (Locked) return;
            //Display the data in preview mode
            if (previewOverrideMesh.Count > 0 && materialOverrideMesh.Count > 0)
            {
                for (int i = 0; i < previewOverrideMesh.Count; i++) args.Display.DrawMeshShaded(previewOverrideMesh[i], materialOverrideMesh[i]);
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return RENRITIA.Properties.Resources.BmpPlaneIcon;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("912E5A53-06AD-4BD7-B2FD-E3A313E7E5F1"); }
        }
    }


}
