/*
 * Works out per-axis scale factors that would make one geometry's box size match another's. Each
 * input is kept as its Grasshopper wrapper object. Its wrapper type is checked against a fixed set
 * of geometry goo types to get a box. The factors are the target box's X, Y and Z lengths divided
 * by the source box's lengths. Both inputs go through the same sequence of type checks, so a type
 * supported for one is supported for the other. The outputs are only ratios, and the geometry
 * itself is not scaled.
 */
using System;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters.Hints;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class UtiSizeMatchGhc : GH_Component
    {
        public UtiSizeMatchGhc() : base("尺寸匹配", "SizeMatch", "Scale geomtery, so its new size match to aim one", "RENRITIA", "实用工具") { }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("几何体", "G", "Geometry to resize", GH_ParamAccess.item);//0
            pManager.AddGenericParameter("目标物", "O", "Object geometry to match", GH_ParamAccess.item);//1
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Fx", "Fx", "Ratio x", GH_ParamAccess.item);//0
            pManager.AddNumberParameter("Fy", "Fy", "Ratio y", GH_ParamAccess.item);//1
            pManager.AddNumberParameter("Fz", "Fz", "Ratio z", GH_ParamAccess.item);//2
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Kept as plain objects so the goo wrapper survives and its type can be tested below.
            object G = null;
            object O = null;

            if (!DA.GetData(0, ref G)) return;
            if (!DA.GetData(1, ref O)) return;

            // These defaults of 1 are always overwritten by the division below before anything is
            // output.
            double fx = 1;
            double fy = 1;
            double fz = 1;

            //通过容器来获取数据的类型
            //----用于G------------
            Box G_box = Box.Empty;
            var Gb = G as GH_Brep;
            if (Gb != null)
            {
                // ClippingBox is world-axis aligned, so for most types the size is measured along
                // world X, Y and Z.
                G_box = new Box(Gb.ClippingBox);
            }
            var Gm = G as GH_Mesh;
            if (Gm != null)
            {
                G_box = new Box(Gm.ClippingBox);
            }
            var Gbox = G as GH_Box;
            if (Gbox != null)
            {
                // A Box input keeps its own plane, so its sizes follow the box's own axes instead
                // of world axes.
                G_box = Gbox.Value;
            }
            var Gs = G as GH_Surface;
            if (Gs != null)
            {
                G_box = new Box(Gs.ClippingBox);
            }
            var Gd = G as GH_SubD;
            if (Gd != null)
            {
                G_box = new Box(Gd.ClippingBox);
            }
            var Gc = G as GH_Curve;
            if (Gc != null)
            {
                // Curves, circles, lines, arcs and rectangles are often planar, so their clipping
                // box can be flat on one axis.
                G_box = new Box(Gc.ClippingBox);
            }
            var Gci = G as GH_Circle;
            if (Gci != null)
            {
                G_box = new Box(Gci.ClippingBox);
            }
            var Gf = G as GH_Field;
            if (Gf != null)
            {
                G_box = new Box(Gf.ClippingBox);
            }
            var Gl = G as GH_Line;
            if (Gl != null)
            {
                G_box = new Box(Gl.ClippingBox);
            }
            var Glc = G as GH_LineCharge;
            if (Glc != null)
            {
                G_box = new Box(Glc.ClippingBox);
            }
            var Gp = G as GH_Point;
            if (Gp != null)
            {
                // A single point has a clipping box of zero size.
                G_box = new Box(Gp.ClippingBox);
            }
            var Gpc = G as GH_PointCharge;
            if (Gpc != null)
            {
                G_box = new Box(Gpc.ClippingBox);
            }
            var Ga = G as GH_Arc;
            if (Ga != null)
            {
                G_box = new Box(Ga.ClippingBox);
            }
            var Gr = G as GH_Rectangle;
            if (Gr != null)
            {
                G_box = new Box(Gr.ClippingBox);
            }

            //----用于O------------
            Box O_box = Box.Empty;
            var Ob = O as GH_Brep;
            if (Ob != null)
            {
                O_box = new Box(Ob.ClippingBox);
            }
            var Om = O as GH_Mesh;
            if (Om != null)
            {
                O_box = new Box(Om.ClippingBox);
            }
            var Obox = O as GH_Box;
            if (Obox != null)
            {
                // As for G, a Box target is measured along its own axes, not world axes.
                O_box = Obox.Value;
            }
            var Os = O as GH_Surface;
            if (Os != null)
            {
                O_box = new Box(Os.ClippingBox);
            }
            var Od = O as GH_SubD;
            if (Od != null)
            {
                O_box = new Box(Od.ClippingBox);
            }
            var Oc = O as GH_Curve;
            if (Oc != null)
            {
                O_box = new Box(Oc.ClippingBox);
            }
            var Oci = O as GH_Circle;
            if (Oci != null)
            {
                O_box = new Box(Oci.ClippingBox);
            }
            var Of = O as GH_Field;
            if (Of != null)
            {
                O_box = new Box(Of.ClippingBox);
            }
            var Ol = O as GH_Line;
            if (Ol != null)
            {
                O_box = new Box(Ol.ClippingBox);
            }
            var Olc = O as GH_LineCharge;
            if (Olc != null)
            {
                O_box = new Box(Olc.ClippingBox);
            }
            var Op = O as GH_Point;
            if (Op != null)
            {
                O_box = new Box(Op.ClippingBox);
            }
            var Opc = O as GH_PointCharge;
            if (Opc != null)
            {
                O_box = new Box(Opc.ClippingBox);
            }
            var Oa = O as GH_Arc;
            if (Oa != null)
            {
                O_box = new Box(Oa.ClippingBox);
            }
            var Or = O as GH_Rectangle;
            if (Or != null)
            {
                O_box = new Box(Or.ClippingBox);
            }

            //计算
            fx = O_box.X.Length / G_box.X.Length;
            fy = O_box.Y.Length / G_box.Y.Length;
            fz = O_box.Z.Length / G_box.Z.Length;

            // Outputs follow axis order: index 0 is X, 1 is Y and 2 is Z.
            DA.SetData(0, fx);
            DA.SetData(1, fy);
            DA.SetData(2, fz);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("00A23B5E-E8F3-4AF8-AECC-9F2703E99165");
    }
}
