/*
 * Builds scene meshes in Rhino: rounded cube meshes, clusters of such cubes placed inside another
 * geometry's bounding box, a capped cylinder beneath a box, and an open tilted cylinder through a
 * brep's bounding box. Brep-to-mesh conversion is delegated to DM_Mesh, and cube placement to
 * DM_Point and DM_Brep.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using RENRITIA;
using Accord;
using Accord.MachineLearning;
using Accord.Math.Distances;
using Accord.Statistics.Distributions.Univariate;
using Rhino.Geometry.Collections;

namespace RENRITIA
{
    partial class DM_Model
    {
        public Mesh CreateIceCubeMesh(Box cube)
        {
            // The box goes through a brep so DM_Mesh's default meshing can be applied before
            // subdivision rounds the corners.
            Mesh localCube = new DM_Mesh().CreateFromBrepDefault(cube.ToBrep());

            // smoothen mesh
            localCube = Mesh.CreateFromSubD(SubD.CreateFromMesh(localCube), 2);

            // Repair mesh
            localCube.UnifyNormals();
            // Normals are unified first so welding sees consistent faces; Weld merges vertices
            // along edges whose angle is under this radian tolerance.
            localCube.Weld(1.413716694115407);

            return localCube;
        }

        public List<Mesh> CreateCubeCluster(GeometryBase brep, int cubeCount, double cubeSize)
        {
            List<Mesh> cubeCluster = new List<Mesh>();

            // A count of zero or less returns null rather than an empty list, so callers must
            // check for null.
            if (cubeCount > 0)
            {
                BoundingBox bdBox = brep.GetBoundingBox(false);

                List<Plane> clusterLocs = new DM_Point().CreatePlaneCluster(new Box(bdBox), cubeCount);

                for (int i = 0; i < clusterLocs.Count; i++)
                {
                    // Each cube is centred on its cluster plane with all three sides equal to
                    // cubeSize.
                    Box cube = new DM_Brep().CreateBoxCenter(clusterLocs[i], cubeSize, cubeSize, cubeSize);
                    cubeCluster.Add(new DM_Model().CreateIceCubeMesh(cube));
                }
                return cubeCluster;
            }
            return null;
        }

        public Mesh CreateTable(Box boxOnTable, double radius, double height)
        {
            Mesh table = null;
            // Non-positive sizes yield null instead of a degenerate cylinder.
            if (radius <= 0 || height <= 0)
            {
                table = null;
                return null;
            }

            // Create Plane
            Plane plane = new Plane(boxOnTable.PointAt(0.5, 0.5, 0) - new Vector3d(0, 0, height), Vector3d.ZAxis);
            // The base sits height below the box's bottom centre, so the top meets the box; for
            // example, bottom z 0 with height 5 spans z -5 to 0.
            Cylinder cylinder = new Cylinder(new Circle(plane, radius), height);
            Brep cylBrep = Brep.CreateFromCylinder(cylinder, true, true);
            table = new DM_Mesh().CreateFromBrepAnalysis(cylBrep);

            return table;
        }

        public Mesh CreateStraw(Brep volBrep, double radius, double length)
        {
            Mesh straw = null;
            Brep cylBrep = null;
            if (radius <= 0 || length <= 0)
            {
                straw = null;
                return null;
            }

            // Create Plane
            BoundingBox pathBrepBBox = volBrep.GetBoundingBox(false);
            Point3d point1 = pathBrepBBox.PointAt(0.2, 0.5, 0.05);
            Point3d point2 = pathBrepBBox.PointAt(0.9, 0.5, 1);
            // The axis runs from near the low-x bottom to the high-x top; length is independent of
            // this distance.
            Vector3d normalDir = new Vector3d(point2) - new Vector3d(point1);


            Plane plane = new Plane(point1, normalDir);
            Cylinder cylinder = new Cylinder(new Circle(plane, radius), length);
            // Both ends are left uncapped, giving an open tube.
            cylBrep = cylinder.ToBrep(false, false);
            straw = new DM_Mesh().CreateFromBrepAnalysis(cylBrep);

            return straw;
        }
    }
}
