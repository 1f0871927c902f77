/*
 * Moves point lists by fixed or wave-shaped steps, scatters randomly oriented planes in a box,
 * grows a recursive branching structure into Grasshopper data trees, clusters points by mean
 * shift, averages points, converts between Rhino, Accord and System.Drawing point types, and
 * relaxes a grid of points to smooth out folds. The plane scatter reuses the wave mover, and the
 * signed-angle helper feeds every fold test in the relaxation. PlantGrowth calls itself once per
 * child branch, sharing the three output trees and the Random instance across the whole recursion.
 * The list movers take the list by ref and overwrite its entries in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Accord.MachineLearning;
using Accord.Statistics.Distributions.DensityKernels;
using Accord;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace RENRITIA
{
    public class DM_Point
    {
        /// <summary>
        /// Every step adds the same offset, so the total shift per axis is stepTotal * stepLength *
        /// value; stepTotal 3, stepLength 0.5 and valueX 2 move each point 3 along X.
        /// </summary>
        public void Point3dWave( ref List<Point3d> pts, int stepTotal, double stepLength, double valueX, double valueY, double valueZ )
        {
            for( int step = 0; step < stepTotal; step++ )
            {
                for( int i = 0; i < pts.Count; i++ )
                {
                    double x = pts[i].X;
                    double y = pts[i].Y;
                    double z = pts[i].Z;

                    x = x + ( valueX * stepLength );
                    y = y + ( valueY * stepLength );
                    z = z + ( valueZ * stepLength );

                    Point3d pt = new Point3d( x, y, z );

                    pts[i] = pt;
                }
            }
        }

        /// <summary>
        /// Same wave as the mesh curtain deformation but kept in doubles, and here zlock true
        /// freezes Z instead of enabling it; each step updates x first, then y from the new x, then
        /// z from both.
        /// </summary>
        public void Point3dMoveWaveCurtain( ref List<Point3d> pts, int stepTotal, double stepLength, double waveSize, bool zlock )
        {
            for( int step = 0; step < stepTotal; step++ )
            {
                for( int i = 0; i < pts.Count; i++ )
                {
                    double x = pts[i].X;
                    double y = pts[i].Y;
                    double z = pts[i].Z;

                    // A zero waveSize skips the move, avoiding division by zero.
                    if( waveSize != 0 )
                    {
                        x = x + ( stepLength * waveSize * Math.Sin( y / waveSize ) );
                        y = y + ( stepLength * waveSize * Math.Cos( x / waveSize ) );
                        if( !zlock )
                            z = z + ( stepLength * waveSize * Math.Sin( y / waveSize ) * Math.Cos( x / waveSize ) );
                    }
                    Point3d pt = new Point3d( x, y, z );

                    pts[i] = pt;
                }
            }

        }

        /// <summary>
        /// Returns null for a non-positive count; otherwise returns one plane per point, each
        /// facing the same direction vector that placed it.
        /// </summary>
        public List<Plane> CreatePlaneCluster( Box box, int count )
        {

            List<Plane> planes = new List<Plane>();
            if( count <= 0 )
            {
                planes = null;
                return null;
            }

            // Tall boxes (height over twice the X side) shrink to 19% in X and Y and to half
            // height about their center; others shrink to 19% on every axis about their top-face
            // center.
            if( box.Z.Length > box.X.Length * 2 )
                box.Transform( Transform.Scale( new Plane( box.PointAt( 0.5, 0.5, 0.5 ), Vector3d.ZAxis ), 0.19, 0.19, 0.5 ) );
            else
                box.Transform( Transform.Scale( new Plane( box.PointAt( 0.5, 0.5, 1 ), Vector3d.ZAxis ), 0.19, 0.19, 0.19 ) );

            double step = 1.0 / Convert.ToDouble( count );

            List<Point3d> pts = new List<Point3d>();
            List<Vector3d> directions = new List<Vector3d>();
            // Unseeded, so each call gives a different cluster.
            Random r = new Random();

            for( int i = 0; i < count; i++ )
            {
                // r1 lies in [step, step + 1), and multiplying it by i spreads the angle further
                // for later points.
                double r1 = step + r.NextDouble();
                double cosU = Math.Cos( r1 * i );
                double sinV = Math.Sin( r1 * i );
                // The Z parameter walks down from 0 to -(count-1)/count; count 4 gives 0, -0.25,
                // -0.5 and -0.75.
                double z = -i * step;
                // Box.PointAt takes normalized parameters, so values below 0 fall outside the
                // scaled box; for i = 0 the parameters are (1, 0, 0) and the direction is the X
                // axis.
                Point3d pt = box.PointAt( cosU, sinV, z );
                pts.Add( pt );
                Vector3d dir = new Vector3d( cosU, sinV, z );
                directions.Add( dir );
            }

            // One wave step of length 1 with waveSize 0.01 jitters the points, Z included, while
            // the stored directions stay unchanged.
            new DM_Point().Point3dMoveWaveCurtain( ref pts, 1, 1, 0.01, false );


            for( int i = 0; i < pts.Count; i++ )
            {
                // The direction becomes the plane normal, so each plane's Z axis points along
                // (cosU, sinV, z).
                Plane pln = new Plane( pts[i], directions[i] );
                planes.Add( pln );
            }

            return planes;
        }

        /// <summary>
        /// Each call records one branch segment and its tip plane; at positive depth it spawns
        /// splitCount children one depth lower, and at depth 0 the tip plane also goes to
        /// endsDataTree. Every item is filed under the start path plus the depth number, so the
        /// trees group segments by level, not by parent. With splitCount 2 and branchDepth 2 there
        /// are 1 + 2 + 4 = 7 main segments plus any zip segments. Angles are in radians.
        /// </summary>
        public void PlantGrowth( ref GH_Structure<GH_Line> branchesDataTree, ref GH_Structure<GH_Plane> nodesDataTree, ref GH_Structure<GH_Plane> endsDataTree, Plane plnStart, GH_Path plnStartDTPath, Plane plnOri, double initialLength, int branchDepth, int splitCount, double spreadAngle, double spreadAngleVary, double lengthRatio, double lengthRatioVary, double zipPositionRatio, double zipPositionRatioVary, Random random )
        {

            // The start plane's normal sets the growth direction, and branchEnd keeps the start
            // plane's orientation, moved to the tip.
            Vector3d branchDir = plnStart.Normal * initialLength;
            Plane branchEnd = plnStart;
            branchEnd.Transform( Transform.Translation( branchDir ) );

            if( branchDepth <= 0 )
            {
                branchesDataTree.Append( new GH_Line( new Line( plnStart.Origin, branchEnd.Origin ) ), plnStartDTPath.AppendElement( branchDepth ) );
                nodesDataTree.Append( new GH_Plane( branchEnd ), plnStartDTPath.AppendElement( branchDepth ) );
                endsDataTree.Append( new GH_Plane( branchEnd ), plnStartDTPath.AppendElement( branchDepth ) );
            }
            else if( branchDepth > 0 )
            {
                branchesDataTree.Append( new GH_Line( new Line( plnStart.Origin, branchEnd.Origin ) ), plnStartDTPath.AppendElement( branchDepth ) );
                nodesDataTree.Append( new GH_Plane( branchEnd ), plnStartDTPath.AppendElement( branchDepth ) );

                Plane zipPln = Plane.Unset;

                // Children are spaced evenly around the tip's Z axis; splitCount 4 gives a quarter
                // turn between them.
                double angleStep = 2 * Math.PI / Convert.ToDouble( splitCount );
                for( int i = 0; i < splitCount; i++ )
                {
                    // Plane is a struct, so each child starts from its own copy of the tip plane.
                    Plane splitPln = branchEnd;

                    // With zipping on, every child after the first starts further along the parent
                    // direction instead of at the tip.
                    if( zipPositionRatio > 0 && i > 0 )
                    {
                        if( zipPln == Plane.Unset )
                            zipPln = branchEnd;

                        Point3d zipPreviousPt = zipPln.Origin;
                        // zipPln is not reset between children, so the offsets add up; for a
                        // parent of length 10 with ratio 0.2 and no variation, the second child
                        // starts 2 past the tip and the third 4 past.
                        Vector3d zipTranslation = branchDir * ( zipPositionRatio + ( random.NextDouble() * zipPositionRatioVary ) );
                        zipPln.Transform( Transform.Translation( zipTranslation ) );
                        nodesDataTree.Append( new GH_Plane( zipPln ), plnStartDTPath.AppendElement( branchDepth ) );
                        // Line(point, vector) spans exactly the zip move, from the previous zip
                        // origin to the new one.
                        Line zipLine = new Line( zipPreviousPt, zipTranslation );
                        branchesDataTree.Append( new GH_Line( zipLine ), plnStartDTPath.AppendElement( branchDepth ) );

                        splitPln = zipPln;
                    }

                    // Plane.Rotate turns about the plane's own origin: first a half step about the
                    // parent Z axis, then a tilt of spreadAngle plus or minus up to
                    // spreadAngleVary about the parent Y axis, then i whole steps around Z.
                    splitPln.Rotate( angleStep * 0.5, branchEnd.ZAxis );
                    splitPln.Rotate( spreadAngle + -spreadAngleVary + ( random.NextDouble() * 2 * spreadAngleVary ), branchEnd.YAxis );
                    splitPln.Rotate( angleStep * i, branchEnd.ZAxis );

                    Vector3d splitVec = splitPln.Normal * branchDir.Length;
                    // Child length is the parent length times lengthRatio, plus or minus up to
                    // lengthRatioVary; with length 10, ratio 0.7 and no variation the levels
                    // measure 7, then 4.9.
                    splitVec *= ( lengthRatio + -lengthRatioVary + ( random.NextDouble() * 2 * lengthRatioVary ) );

                    // Passing the start path unchanged keeps every level under the same root path.
                    PlantGrowth( ref branchesDataTree, ref nodesDataTree, ref endsDataTree, splitPln, plnStartDTPath, plnOri, splitVec.Length, branchDepth - 1, splitCount, spreadAngle, spreadAngleVary, lengthRatio, lengthRatioVary, zipPositionRatio, zipPositionRatioVary, random );
                }

            }
        }

        /// <summary>
        /// For each branch of the input tree, mean shift groups the points, and each point is
        /// copied to a sub-branch made of its original path plus its cluster label. index mirrors
        /// that layout and holds each point's position in its original branch, so clustered points
        /// can be traced back. The clusterer settings are shared across branches, but Learn runs
        /// again on each branch.
        /// </summary>
        public GH_Structure<GH_Point> PointCluster(
            GH_Structure<GH_Point> ptTree,
            double radius,
            int iteration,
            double tolerance,
            bool pt2d_ON,
            out GH_Structure<GH_Integer> index
            )
        {
            GH_Structure<GH_Point> dataTree = new GH_Structure<GH_Point>();
            index = new GH_Structure<GH_Integer>();
            // With a uniform kernel of bandwidth radius, every point within radius of a mean
            // weighs equally; iteration and tolerance bound the convergence.
            var clustering = new MeanShift()
            {
                Kernel = new UniformKernel(),
                Bandwidth = radius,

                MaxIterations = iteration,

                Tolerance = tolerance,
                ComputeLabels = false,
                ComputeProportions = false,
                UseSeeding = false
            };

            for( int i = 0; i < ptTree.PathCount; i++ )
            {
                double[][] ptArr = new double[ptTree.Branches[i].Count][];
                for( int j = 0; j < ptTree.Branches[i].Count; j++ )
                {
                    GH_Point ghPt = ptTree.Branches[i][j];
                    double[] pt;
                    // 2D mode drops Z, so points at different heights can fall into one cluster.
                    if( !pt2d_ON )
                    {
                        pt = new double[] { ghPt.Value.X, ghPt.Value.Y, ghPt.Value.Z };
                        ptArr[j] = pt;
                    }
                    if( pt2d_ON )
                    {
                        pt = new double[] { ghPt.Value.X, ghPt.Value.Y };
                        ptArr[j] = pt;
                    }
                }

                // Compute the algorithm
                var MeanShiftClusterCollection = clustering.Learn( ptArr );

                // Use the algorithm to classify the points
                int[] labels = MeanShiftClusterCollection.Decide( ptArr );

                //comine points, labels, index to dataTree
                for( int j = 0; j < ptTree.Branches[i].Count; j++ )
                {
                    GH_Path dataTreePath = ptTree.Paths[i];
                    // A point on path {0} labelled 1 lands on {0;1}.
                    dataTreePath = dataTreePath.AppendElement( labels[j] );

                    GH_Point pt = ptTree.Branches[i][j];
                    GH_Integer idx = new GH_Integer( j );

                    dataTree.Append( pt, dataTreePath );
                    index.Append( idx, dataTreePath );

                }

            }
            return dataTree;
        }

        /// <summary>
        /// Returns the arithmetic mean of the points; in 2D mode Z is never summed, so the result
        /// lies at Z = 0, and an empty list divides 0 by 0 and yields NaN coordinates.
        /// </summary>
        public GH_Point PointsAvg( List<GH_Point> ptList, bool pt2d_ON )
        {
            double x = 0;
            double y = 0;
            double z = 0;

            if( pt2d_ON )
            {
                for( int i = 0; i < ptList.Count; i++ )
                {
                    x += ptList[i].Value.X;
                    y += ptList[i].Value.Y;
                }
            }
            else
            {
                for( int i = 0; i < ptList.Count; i++ )
                {
                    x += ptList[i].Value.X;
                    y += ptList[i].Value.Y;
                    z += ptList[i].Value.Z;
                }
            }

            Point3d ptAvg = new Point3d( x / ptList.Count, y / ptList.Count, z / ptList.Count );
            GH_Point ghPtAvg = new GH_Point( ptAvg );

            return ghPtAvg;
        }

        /// <summary>
        /// Negating Y mirrors the point across the X axis, and applying it twice restores the
        /// point.
        /// </summary>
        public Point3d pt2DBmpMirrorFlip( Point3d ptInput )
        {
            Point3d pt = new Point3d( ptInput.X, -ptInput.Y, ptInput.Z );
            return pt;
        }

        /// <summary>
        /// Integer Accord points are narrowed to single-precision PointF, one per input, in the
        /// same order.
        /// </summary>
        public PointF[] AccordIntPtListToPointFArray( List<IntPoint> ptIList )
        {
            PointF[] pts = new PointF[ptIList.Count];
            for( int i = 0; i < ptIList.Count; i++ )
            {
                PointF pt = new PointF( (float)ptIList[i].X, (float)ptIList[i].Y );
                pts[i] = pt;
            }
            return pts;
        }

        /// <summary>
        /// Each integer point is placed on the world XY plane.
        /// </summary>
        public List<Point3d> AccordIntPtListToPoint3dList( List<IntPoint> ptIList )
        {
            List<Point3d> output = new List<Point3d>();
            for( int i = 0; i < ptIList.Count; i++ )
            {
                Point3d pt = new Point3d( (double)ptIList[i].X, (double)ptIList[i].Y, 0 );
                output.Add( pt );
            }
            return output;
        }

        /// <summary>
        /// Z is dropped and Y negated, the same as pt2DBmpMirrorFlip followed by conversion to
        /// PointF.
        /// </summary>
        public PointF[] Point3dArrayToMirrorPointFArray( Point3d[] pts3d )
        {
            PointF[] pts = new PointF[pts3d.Length];
            for( int i = 0; i < pts3d.Length; i++ )
            {
                PointF pt = new PointF( (float)pts3d[i].X, -(float)pts3d[i].Y );
                pts[i] = pt;
            }
            return pts;
        }

        /// <summary>
        /// Z is dropped and the coordinates are narrowed to float.
        /// </summary>
        public PointF[] Point3dArrayToPointFArray( Point3d[] pts3d )
        {
            PointF[] pts = new PointF[pts3d.Length];
            for( int i = 0; i < pts3d.Length; i++ )
            {
                PointF pt = new PointF( (float)pts3d[i].X, (float)pts3d[i].Y );
                pts[i] = pt;
            }
            return pts;
        }

        /// <summary>
        /// Works on unitized copies, so input lengths don't matter, and returns Atan2 of the cross
        /// product's component along the plane's Z axis over the dot product, in degrees between
        /// -180 and 180; perpendicular vectors have a zero dot product and give a magnitude of 90.
        /// </summary>
        public double SignedVectorAngleToDegree( Vector3d v1, Vector3d v2 )
        {
            v1.Unitize();
            v2.Unitize();
            var normal = Vector3d.CrossProduct( v1, v2 );

            // The change of basis transformation from
            // the world xy plane to the v1, v2 plane.
            var plane = new Plane( Point3d.Origin, v1, v2 );
            var transform = Transform.ChangeBasis( Plane.WorldXY, plane );

            // Apply the transform to the vectors.
            // This will transform them onto the XY plane.
            v1.Transform( transform );
            v2.Transform( transform );

            // Calculate the angle.
            double angle = Math.Atan2( Vector3d.CrossProduct( v1, v2 ) * plane.ZAxis, ( v1 * v2 ) );

            return Rhino.RhinoMath.ToDegrees( angle );
        }

        /// <summary>
        /// Runs one relaxation pass over a uCount by vCount grid stored row by row (index = u + v *
        /// uCount), so pts needs at least uCount * vCount points. The fold tests add correction
        /// vectors and weights per point, and the final loop moves each point by its weighted
        /// average. Points in noMoveIndex and points that got no weight stay put.
        /// </summary>
        public void Point3dRelax( ref List<Point3d> pts, double collisionDistance, int uCount, int vCount, List<int> noMoveIndex )
        {
            // collisionDistance scales the normal pushes and the neighbour search; at zero the
            // points are returned unchanged.
            if( collisionDistance == 0 )
                return;

            //force vector
            List<Vector3d> f = new List<Vector3d>();
            //division number
            List<double> divisionNum = new List<double>();
            double weighting2 = 0;
            double normalStrength = 0.5;
            double normalRelaxLevel = 1;
            // Fold thresholds in degrees: a signed angle of 170 or more, or of -90 or less,
            // between adjacent normals counts as a fold.
            double orthogAngle1_Max = 170;
            double orthogAngle1_Min = -90;


            // f and divisionNum hold one accumulated force and one weight per point, parallel to
            // pts.
            for( int i = 0; i < pts.Count; i++ )
            {
                f.Add( Vector3d.Zero );
                divisionNum.Add( 0 );
            }

            // Stopping at count - 2 keeps the +2 neighbours in range, so the base corner runs only
            // up to uCount - 3 and vCount - 3.
            for( int vCounter = 0; vCounter < vCount - 2; vCounter++ )
            {
                for( int uCounter = 0; uCounter < uCount - 2; uCounter++ )
                {
                    // Neighbour layout around base (u, v): 1 = (u, v), 4 = (u+1, v), 3 = (u, v+1),
                    // 2 = (u+1, v+1), 6 = (u+2, v), 5 = (u+2, v+1), 7 = (u, v+2), 8 = (u+1, v+2);
                    // with uCount 5, u 1 and v 2 give index1 11 and index2 17.
                    int index1 = uCounter + ( vCounter * uCount );
                    int index2 = ( uCounter + 1 ) + ( ( vCounter + 1 ) * uCount );
                    int index3 = uCounter + ( ( vCounter + 1 ) * uCount );
                    int index4 = ( uCounter + 1 ) + ( vCounter * uCount );
                    int index5 = ( uCounter + 2 ) + ( ( vCounter + 1 ) * uCount );
                    int index6 = ( uCounter + 2 ) + ( vCounter * uCount );
                    int index7 = uCounter + ( ( vCounter + 2 ) * uCount );
                    int index8 = ( uCounter + 1 ) + ( ( vCounter + 2 ) * uCount );

                    Point3d pt1 = pts[index1];
                    Point3d pt2 = pts[index2];
                    Point3d pt3 = pts[index3];
                    Point3d pt4 = pts[index4];
                    Point3d pt5 = pts[index5];
                    Point3d pt6 = pts[index6];
                    Point3d pt7 = pts[index7];
                    Point3d pt8 = pts[index8];

                    //check 1,2,3,4
                    Vector3d vec1_1 = new Vector3d( pt1 - pt2 );
                    Vector3d vec1_2 = new Vector3d( pt1 - pt3 );
                    // Normals of two triangles of the quad 1-4-2-3, one taken at corner 1 and one
                    // at corner 4.
                    Vector3d cross1 = Vector3d.CrossProduct( vec1_1, vec1_2 );

                    Vector3d vec2_1 = new Vector3d( pt4 - pt2 );
                    Vector3d vec2_2 = new Vector3d( pt4 - pt1 );
                    Vector3d cross2 = Vector3d.CrossProduct( vec2_1, vec2_2 );

                    cross1.Unitize();
                    cross2.Unitize();

                    double orthogAngle1 = this.SignedVectorAngleToDegree( cross1, cross2 );

                    // On a fold, each corner is pulled half way (normalStrength 0.5) toward a
                    // plane through the quad's centroid with the averaged normal, and gains weight
                    // 0.5.
                    if( orthogAngle1 >= orthogAngle1_Max || orthogAngle1 <= orthogAngle1_Min )
                    {
                        Vector3d normalSum1 = cross1 + cross2;
                        normalSum1.Unitize();
                        Point3d normalPlaneOrigin1 = ( ( pt1 + pt2 + pt3 + pt4 ) * 0.25 );
                        Plane normalPlane1 = new Plane( normalPlaneOrigin1, normalSum1 );
                        f[index1] += normalStrength * ( normalPlane1.ClosestPoint( pt1 ) - pt1 );
                        f[index2] += normalStrength * ( normalPlane1.ClosestPoint( pt2 ) - pt2 );
                        f[index3] += normalStrength * ( normalPlane1.ClosestPoint( pt3 ) - pt3 );
                        f[index4] += normalStrength * ( normalPlane1.ClosestPoint( pt4 ) - pt4 );
                        //weighting for clplane
                        divisionNum[index1] += normalStrength;
                        divisionNum[index2] += normalStrength;
                        divisionNum[index3] += normalStrength;
                        divisionNum[index4] += normalStrength;
                    }

                    //check 1,2,4,3
                    Vector3d vec1_3 = new Vector3d( pt1 - pt4 );
                    Vector3d vec1_4 = new Vector3d( pt1 - pt3 );
                    Vector3d cross3 = Vector3d.CrossProduct( vec1_3, vec1_4 );

                    Vector3d vec2_3 = new Vector3d( pt2 - pt3 );
                    Vector3d vec2_4 = new Vector3d( pt2 - pt4 );
                    Vector3d cross4 = Vector3d.CrossProduct( vec2_3, vec2_4 );

                    cross3.Unitize();
                    cross4.Unitize();

                    double orthogAngle2 = this.SignedVectorAngleToDegree( cross3, cross4 );

                    if( orthogAngle2 >= orthogAngle1_Max || orthogAngle2 <= orthogAngle1_Min )
                    {
                        Vector3d normalSum2 = cross3 + cross4;
                        normalSum2.Unitize();
                        Point3d normalPlaneOrigin2 = ( ( pt1 + pt2 + pt3 + pt4 ) * 0.25 );
                        Plane normalPlane2 = new Plane( normalPlaneOrigin2, normalSum2 );
                        f[index1] += normalStrength * ( normalPlane2.ClosestPoint( pt1 ) - pt1 );
                        f[index2] += normalStrength * ( normalPlane2.ClosestPoint( pt2 ) - pt2 );
                        f[index3] += normalStrength * ( normalPlane2.ClosestPoint( pt3 ) - pt3 );
                        f[index4] += normalStrength * ( normalPlane2.ClosestPoint( pt4 ) - pt4 );
                        //weighting for clplane
                        divisionNum[index1] += normalStrength;
                        divisionNum[index2] += normalStrength;
                        divisionNum[index3] += normalStrength;
                        divisionNum[index4] += normalStrength;
                    }

                    //relax the surface so that the height doesnt change.
                    Plane pln1 = new Plane( pt1, pt4, pt2 );
                    Plane pln2 = new Plane( pt4, pt6, pt5 );
                    Plane pln3 = new Plane( pt3, pt2, pt8 );

                    Vector3d nml1 = pln1.Normal;
                    Vector3d nml2 = pln2.Normal;
                    Vector3d nml3 = pln3.Normal;

                    nml1.Unitize();
                    nml2.Unitize();
                    nml3.Unitize();

                    double orthogAngle = 0;
                    //vertical direction
                    orthogAngle = this.SignedVectorAngleToDegree( nml1, nml2 );
                    if( orthogAngle >= orthogAngle1_Max || orthogAngle <= orthogAngle1_Min )
                    {
                        Vector3d nmlSum = nml1 + nml2;
                        nmlSum.Unitize();
                        Point3d normalPlaneOrigin = ( pt2 + pt4 ) / 2;
                        Plane normalPlane = new Plane( normalPlaneOrigin, nmlSum );

                        // On a fold, corners 1 and 3 move along the base normal and corners 5 and
                        // 6 along the neighbour's normal, each by half of collisionDistance with
                        // weight 1; collisionDistance 2 gives a push of length 1.
                        f[index1] += normalRelaxLevel * nml1 * 0.5 * collisionDistance;
                        f[index3] += normalRelaxLevel * nml1 * 0.5 * collisionDistance;
                        f[index5] += normalRelaxLevel * nml2 * 0.5 * collisionDistance;
                        f[index6] += normalRelaxLevel * nml2 * 0.5 * collisionDistance;

                        divisionNum[index1] += normalRelaxLevel * 1;
                        divisionNum[index3] += normalRelaxLevel * 1;
                        divisionNum[index5] += normalRelaxLevel * 1;
                        divisionNum[index6] += normalRelaxLevel * 1;
                    }

                    //horizontal direction
                    orthogAngle = this.SignedVectorAngleToDegree( nml1, nml3 );
                    if( orthogAngle >= orthogAngle1_Max || orthogAngle <= orthogAngle1_Min )
                    {
                        Vector3d nmlSum = nml1 + nml3;
                        nmlSum.Unitize();
                        Point3d normalPlaneOrigin = ( pt3 + pt2 ) / 2;
                        Plane normalPlane = new Plane( normalPlaneOrigin, nmlSum );

                        f[index1] += normalRelaxLevel * nml1 * 0.5 * collisionDistance;
                        f[index4] += normalRelaxLevel * nml1 * 0.5 * collisionDistance;
                        f[index7] += normalRelaxLevel * nml3 * 0.5 * collisionDistance;
                        f[index8] += normalRelaxLevel * nml3 * 0.5 * collisionDistance;

                        divisionNum[index1] += normalRelaxLevel * 1;
                        divisionNum[index4] += normalRelaxLevel * 1;
                        divisionNum[index7] += normalRelaxLevel * 1;
                        divisionNum[index8] += normalRelaxLevel * 1;
                    }


                }

            }

            //distance attraction
            if( weighting2 > 0 )
            {

                // Neighbours come from an RTree search in a cube of half-size collisionDistance
                // around each point, and keeping only larger ids records each pair once.
                RTree rTree = new RTree();
                for( int i = 0; i < pts.Count; i++ )
                {
                    rTree.Insert( pts[i], i );
                }

                var collisionIndices = new List<int>[pts.Count];
                for( int i = 0; i < pts.Count; i++ )
                {
                    collisionIndices[i] = new List<int>();
                }

                for( int i = 0; i < pts.Count; i++ )
                {
                    Box collisionBox = new Box( new Plane( pts[i], Vector3d.ZAxis ), new Interval( -collisionDistance, collisionDistance ), new Interval( -collisionDistance, collisionDistance ), new Interval( -collisionDistance, collisionDistance ) );
                    BoundingBox collisionBBox = collisionBox.BoundingBox;
                    rTree.Search( collisionBBox, ( sender, args ) =>
                    {
                        // ignore previous indices to prevent collisions being calculated more than once
                        if( i < args.Id )
                            collisionIndices[i].Add( args.Id );
                    } );
                }

                for( int i = 0; i < collisionIndices.Length; i++ )
                {
                    // Pinned points skip their own pair lists, so a pair whose lower index is
                    // pinned adds no force.
                    if( noMoveIndex.Count > 0 )
                    {
                        if( noMoveIndex.Contains( i ) )
                            continue;
                    }

                    foreach( int collidingIndex in collisionIndices[i] )
                    {
                        Vector3d distanceAttraction = pts[collidingIndex] - pts[i];
                        double distance = distanceAttraction.Length;
                        if( distance > collisionDistance )
                            continue;
                        // Since distance is at most collisionDistance, the factor is zero or
                        // negative, so the pair is pushed apart by half the shortfall each:
                        // distance 1 with collisionDistance 2 gives a factor of -0.5, moving each
                        // point 0.5 away before weighting.
                        distanceAttraction *= 0.5 * ( distance - collisionDistance ) / distance;

                        f[i] += weighting2 * distanceAttraction;
                        f[collidingIndex] -= weighting2 * distanceAttraction;
                        divisionNum[i] += weighting2;
                        divisionNum[collidingIndex] += weighting2;
                    }
                }
            }

            // The final move is the weighted average of the accumulated forces, so a point with f
            // = (0.2, 0.4, 0) and total weight 1 moves by (0.2, 0.4, 0); points with zero weight
            // are skipped to avoid dividing by zero.
            for( int i = 0; i < pts.Count; i++ )
            {
                if( divisionNum[i] == 0 )
                {
                    continue;
                }
                if( noMoveIndex.Count > 0 )
                {
                    if( noMoveIndex.Contains( i ) )
                        continue;
                }
                Vector3d finalForce = f[i] / divisionNum[i];
                pts[i] += finalForce;
            }
        }


    }
}
