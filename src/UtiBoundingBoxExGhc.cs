/*
 * Finds an oriented bounding box for each geometry, or one box around all of them, by trying a
 * fixed set of rotated planes and keeping the best one. SolveInstance first builds num³ candidate
 * planes by stepping world XY through equal fractions of a right angle about the world Z, Y and X
 * axes in turn. Each plane gives a box that is scored either by smallest volume or by longest
 * extent along the plane's X axis, and the first plane with the best score wins. The four outputs
 * are parallel lists, with one entry per geometry, or a single entry in union mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace RENRITIA.DMComponent
{
    public class UtiBoundingBoxExGhc : GH_Component
    {
        public UtiBoundingBoxExGhc()
            : base("物件框体增强",
                   "BBoxEx",
                   "Rotate a bounding box by minimum volume or along the longest axis of object.",
                   "RENRITIA", "实用工具")
        {
        }

        /// <summary>
        /// Exposure in panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Input parameters.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("物件", "G", "Geometry", GH_ParamAccess.list);
            // N sets both the step angle and the search size; with the default of 11 each box is
            // tried in 11³ = 1331 orientations.
            pManager.AddIntegerParameter("N", "N", "The number divided by 0.5 * Pi, using for iteration.", GH_ParamAccess.item, 11);
            pManager.AddBooleanParameter("VorA", "V", "False = Minimum Volume, True = Long Axis", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("联合", "U", "True = Union bounding box", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Output parameters.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("信息", "I", "Info", GH_ParamAccess.list);
            pManager.AddNumberParameter("值", "V", "Minimum volum or Longest axis length", GH_ParamAccess.list);
            pManager.AddPlaneParameter("作业面", "Pln", "Plane of bounding box", GH_ParamAccess.list);
            pManager.AddBoxParameter("框体", "B", "Bounding box", GH_ParamAccess.list);

            ((IGH_PreviewObject)pManager[2]).Hidden = true;
        }

        /// <summary>
        /// SolveInstance.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GeometryBase> geos = new List<GeometryBase>();
            int num = 0;
            bool voa = false;
            bool union = false;

            if (!DA.GetDataList(0, geos)) { return; }
            if (!DA.GetData(1, ref num)) { return; }
            if (!DA.GetData(2, ref voa)) { return; }
            if (!DA.GetData(3, ref union)) { return; }


            List<string> ins = new List<string>();
            List<double> outs = new List<double>();
            // A right angle is split into num steps, so num = 11 gives about 0.1428 rad (8.18°),
            // and num steps add up to exactly a quarter turn.
            double deg = Math.PI / 2.0 / num;
            // Plane is a struct, so Rotate changes tempPlane in place and Add stores a copy;
            // xPlanes therefore holds the cumulative turns deg, 2·deg … num·deg about world Z.
            Plane tempPlane = Plane.WorldXY;
            List<Plane> xPlanes = new List<Plane>();
            List<Plane> yxPlanes = new List<Plane>();
            List<Plane> zyxPlanes = new List<Plane>();
            List<Plane> planes = new List<Plane>();
            List<Box> boxes = new List<Box>();

            // x
            for (int i = 0; i < num; i++)
            {
                tempPlane.Rotate(deg, Vector3d.ZAxis, Point3d.Origin);
                xPlanes.Add(tempPlane);
            }
            // x, y
            for (int i = 0; i < xPlanes.Count; i++)
            {
                for (int j = 0; j < num; j++)
                {
                    // Indexing a List<Plane> returns a copy, so each plane is copied out, rotated
                    // and written back; each xPlanes entry is turned step by step about world Y
                    // and every step is saved, giving num × num planes (121 for num = 11).
                    Plane pln = xPlanes[i];
                    pln.Rotate(deg, Vector3d.YAxis, Point3d.Origin);
                    xPlanes[i] = pln;
                    yxPlanes.Add(xPlanes[i]);
                }
            }
            // x, y, z
            for (int i = 0; i < yxPlanes.Count; i++)
            {
                for (int j = 0; j < num; j++)
                {
                    // Each of those planes is then turned step by step about world X, giving num³
                    // planes; the cost of every search below grows with the cube of N.
                    Plane pln = yxPlanes[i];
                    pln.Rotate(deg, Vector3d.XAxis, Point3d.Origin);
                    yxPlanes[i] = pln;
                    zyxPlanes.Add(yxPlanes[i]);
                }
            }
            // Run
            if (!union) // Boxes
            {
                if (!voa) //Volume
                {
                    foreach (GeometryBase geo in geos)
                    {
                        int idx = 0;
                        // Starting at double.MaxValue lets the first plane's volume replace it,
                        // and the strict comparison keeps the earliest index when volumes tie.
                        double vol = double.MaxValue;
                        for (int i = 0; i < zyxPlanes.Count; i++)
                        {
                            Plane plane = zyxPlanes[i];
                            // GetBoundingBox(plane) measures the geometry in that plane's
                            // coordinates, so the volume reflects the rotated axes.
                            Box b = new Box(geo.GetBoundingBox(plane));
                            double v = Math.Abs(b.Volume);
                            if (vol > v)
                            {
                                vol = v;
                                idx = i;
                            }
                        }
                        ins.Add("Minimum Volume");
                        outs.Add(vol);
                        planes.Add(zyxPlanes[idx]);
                        // The winning box is rebuilt in plane coordinates, and mapping world XY
                        // onto the winning plane moves it back around the geometry in world space.
                        Box tempBox = new Box(geo.GetBoundingBox(zyxPlanes[idx]));
                        tempBox.Transform(Transform.PlaneToPlane(Plane.WorldXY, zyxPlanes[idx]));
                        boxes.Add(tempBox);
                    }
                }
                if (voa) // Longest Axis
                {
                    foreach (GeometryBase geo in geos)
                    {
                        int idx = 0;
                        // Starting at double.MinValue lets the first plane's extent replace it,
                        // and on ties the earliest plane is kept.
                        double axis = double.MinValue;
                        for (int i = 0; i < zyxPlanes.Count; i++)
                        {
                            Plane plane = zyxPlanes[i];
                            Box b = new Box(geo.GetBoundingBox(plane));
                            // b.X is the box's interval along the plane's X axis, so its length is
                            // the geometry's extent in that direction; only this axis is
                            // maximised.
                            double ax = b.X.Length;
                            if (axis < ax)
                            {
                                axis = ax;
                                idx = i;
                            }
                        }
                        ins.Add("Longest Axis");
                        outs.Add(axis);
                        planes.Add(zyxPlanes[idx]);
                        Box tempBox = new Box(geo.GetBoundingBox(zyxPlanes[idx]));
                        tempBox.Transform(Transform.PlaneToPlane(Plane.WorldXY, zyxPlanes[idx]));
                        boxes.Add(tempBox);
                    }
                }
            }
            if (union)
            {
                if (!voa) //Volume
                {
                    int idx = 0;
                    double vol = double.MaxValue;
                    for (int i = 0; i < zyxPlanes.Count; i++)
                    {
                        Plane plane = zyxPlanes[i];
                        // In union mode all geometries are measured in the same candidate plane
                        // and merged into one box, which is scored as a whole, so only one result
                        // is produced.
                        BoundingBox unionBbox = BoundingBox.Empty;
                        foreach (GeometryBase geo in geos)
                        {
                            BoundingBox tempBbox = geo.GetBoundingBox(plane);
                            unionBbox.Union(tempBbox);
                        }
                        Box b = new Box(unionBbox);
                        double v = Math.Abs(b.Volume);
                        if (vol > v)
                        {
                            vol = v;
                            idx = i;
                        }
                    }
                    ins.Add("Minimum Volume");
                    outs.Add(vol);
                    planes.Add(zyxPlanes[idx]);
                    Plane tempPln = zyxPlanes[idx];
                    // The union box for the winning plane is rebuilt and moved to world space in
                    // the same way as a single box.
                    BoundingBox tempTotalBbox = BoundingBox.Empty;
                    foreach (GeometryBase geo in geos)
                    {
                        BoundingBox tempBbox = geo.GetBoundingBox(tempPln);
                        tempTotalBbox.Union(tempBbox);
                    }
                    Box tempBox = new Box(tempTotalBbox);
                    tempBox.Transform(Transform.PlaneToPlane(Plane.WorldXY, zyxPlanes[idx]));
                    boxes.Add(tempBox);
                }
                if (voa)// Longest Axis
                {
                    int idx = 0;
                    double axis = double.MinValue;
                    for (int i = 0; i < zyxPlanes.Count; i++)
                    {
                        Plane plane = zyxPlanes[i];
                        // The longest-axis union search merges boxes per plane the same way and
                        // scores the combined X extent.
                        BoundingBox unionBbox = BoundingBox.Empty;
                        foreach (GeometryBase geo in geos)
                        {
                            BoundingBox tempBbox = geo.GetBoundingBox(plane);
                            unionBbox.Union(tempBbox);
                        }
                        Box b = new Box(unionBbox);
                        double ax = b.X.Length;
                        if (axis < ax)
                        {
                            axis = ax;
                            idx = i;
                        }
                    }
                    ins.Add("Longest Axis");
                    outs.Add(axis);
                    planes.Add(zyxPlanes[idx]);
                    Plane tempPln = zyxPlanes[idx];
                    BoundingBox tempTotalBbox = BoundingBox.Empty;
                    foreach (GeometryBase geo in geos)
                    {
                        BoundingBox tempBbox = geo.GetBoundingBox(tempPln);
                        tempTotalBbox.Union(tempBbox);
                    }
                    // The merged box lies in the winning plane's coordinates until the
                    // plane-to-plane transform places it in world space.
                    Box tempBox = new Box(tempTotalBbox);
                    tempBox.Transform(Transform.PlaneToPlane(Plane.WorldXY, zyxPlanes[idx]));
                    boxes.Add(tempBox);
                }
            }
            // Set Data
            DA.SetDataList(0, ins);
            DA.SetDataList(1, outs);
            DA.SetDataList(2, planes);
            DA.SetDataList(3, boxes);
        }

        /// <summary>
        /// Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("21f0ef7a-c43d-4892-80e2-fbf469e58bf1");
    }
}
