/*
 * Builds carving cutter solids from a Brep that must have exactly one face. Each cutter method
 * makes guide curves in the face's normalized UV space, samples them, maps the samples onto the
 * face and fits a cubic blade curve through them. At each sample it then sinks a point below the
 * surface along the face normal and builds a closed triangular profile from it, and lofts the
 * profiles of one guide curve into a cutter Brep. The three cutter methods differ only in where
 * the guide curves come from: draw curves laid out on a flat canvas from CreateCanvas, constant-u
 * lines, or constant-v lines placed by DM_Interpolation. Every method first resets the stored
 * face's UV domains to [0,1], which changes the Brep held by the instance, and outputs are
 * DataTrees with one branch per guide curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Data;

namespace RENRITIA
{
    /// <summary>
    /// Wraps one reference Brep and derives canvases and cutter Breps from its first face.
    /// </summary>
    public class DM_Carve
    {
        /// <summary>
        /// Reference Brep shared by all methods; each method returns false unless it has exactly
        /// one face.
        /// </summary>
        Brep refBrepFace = null;


        /// <summary>
        /// Stores the Brep without the null and validity check the property setter applies, so a
        /// null here makes every method throw when it reads Faces.
        /// </summary>
        public DM_Carve(Brep RefBrepFace)
        {  
            refBrepFace = RefBrepFace;
        }

        /// <summary>
        /// Gives direct access to the stored Brep, so methods act on the caller's object rather
        /// than on a copy.
        /// </summary>
        public Brep RefBrepFace
        {
            get { return refBrepFace; }

            set
            {
                // Null or invalid values are ignored without error, and the previous Brep stays in
                // place.
                if (value == null || !value.IsValid) return;
                refBrepFace = value;
            }
        }
        /// <summary>
        /// 첫번째 FACE 기준 캔버스 생성
        /// </summary>
        public bool CreateCanvas(double tolerance, out Rectangle3d canvas, out BrepFace canvasFace)
        {
            // Outputs are set before the face-count check so that a false return leaves canvas
            // Unset and canvasFace null.
            canvas = Rectangle3d.Unset;
            canvasFace = null;
            if (refBrepFace.Faces.Count != 1) return false;
            BrepFace refFace = refBrepFace.Faces[0];
            // Normalizing both domains to [0,1] changes the stored Brep's face in place, so later
            // PointAt calls can use UV fractions directly.
            refFace.SetDomain(0, new Interval(0, 1));
            refFace.SetDomain(1, new Interval(0, 1));

            double uLength = double.NaN, vLength = double.NaN;
            // GetSurfaceSize gives approximate u and v lengths of the face; if it fails, newCanvas
            // keeps its default value.
            bool lengthResult = refFace.GetSurfaceSize(out uLength, out vLength);
            Rectangle3d newCanvas = new Rectangle3d();
            // Half the bounding-box size along world X becomes the canvas's start offset in x, so
            // the canvas begins beside the origin rather than at it.
            Box bb = new Box(refBrepFace.GetBoundingBox(false));
            double thickH = bb.X.Length * 0.5;
            // The plane through (0,0,0), (1,0,0) and (1,1,0) is world XY. Example: bbox 10 wide in
            // X and face lengths 30 by 20 give a rectangle from x 5 to 35 and y 0 to 20.
            if (lengthResult) newCanvas = new Rectangle3d(new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0)), new Interval(thickH, thickH + uLength), new Interval(0, vLength));
            Curve nurbsCrvCanvas = newCanvas.ToNurbsCurve();
            // Only the first planar Brep is taken, and indexing [0] assumes the call returned at
            // least one.
            Brep planerBrepCanvas = Brep.CreatePlanarBreps(nurbsCrvCanvas, tolerance)[0];
            canvasFace = planerBrepCanvas.Faces[0];
            // 캔버스 Domain 조정
            canvasFace.SetDomain(0, new Interval(0, 1));
            // The canvas face also gets [0,1] domains, so a closest-point query on it returns
            // fractions of its width and height.
            canvasFace.SetDomain(1, new Interval(0, 1));


            canvas = newCanvas;
            return true;
        }


        /// <summary>
        /// 드로우 커브 기준 커터 브랩 생성
        /// </summary>
        public bool CreateCutterByDrawCurve(List<Curve> inputCurves, Interval intervalV, double cutInDepth, double bladeWidth, double tolerance, bool taperEnd_ON,
    out Rectangle3d canvas, out List<Curve> drawCurves, out DataTree<Point2d> uvPts, out DataTree<Curve> bladeCurves, out DataTree<double> t_BladeCrvs, out DataTree<Point3d> bladePts,
    out DataTree<Vector3d> normals, out DataTree<Vector3d> tangents, out List<Brep> cutterBreps)
        {
            // All outputs are created before any check, so every early false return hands back
            // empty containers and an Unset canvas.
            canvas = Rectangle3d.Unset;
            drawCurves = new List<Curve>();
            uvPts = new DataTree<Point2d>();
            bladeCurves = new DataTree<Curve>();
            t_BladeCrvs = new DataTree<double>();
            bladePts = new DataTree<Point3d>();
            normals = new DataTree<Vector3d>();
            tangents = new DataTree<Vector3d>();
            cutterBreps = new List<Brep>();

            // An empty curve list or a Brep without exactly one face fails before any geometry is
            // built.
            if (inputCurves.Count <= 0) return false;
            if (refBrepFace.Faces.Count != 1) return false;


            BrepFace refFace = refBrepFace.Faces[0];
            // Normalized domains make later uv values usable as fractions of the reference face.
            refFace.SetDomain(0, new Interval(0, 1));
            refFace.SetDomain(1, new Interval(0, 1));


            bool res;
            List<Curve> resCrvs = new List<Curve>();
            BrepFace tempCanvasFace;
            // The canvas comes from a fresh DM_Carve on the same Brep; it sets the plane the input
            // curves are projected onto and part of the extent they are measured against.
            res = new DM_Carve(refBrepFace).CreateCanvas(tolerance, out canvas, out tempCanvasFace);
            if (!res) return false;
            for (int i = 0; i < inputCurves.Count; i++)
            {
                // Each input curve goes to DM_Curve together with the canvas plane and that
                // plane's normal as the projection direction.
                Curve resProCrv = new DM_Curve().ProjectionCurveToPlane(inputCurves[i], canvas.Plane, canvas.Plane.Normal);
                resCrvs.Add(resProCrv);
            }

            // Starting from the canvas box and adding each projected curve's box makes the
            // measuring face cover the canvas and every curve, even curves that reach past it.
            BoundingBox inputBb = canvas.BoundingBox;
            for (int i = 0; i < resCrvs.Count; i++)
            {
                inputBb.Union(resCrvs[i].GetBoundingBox(false));
            }
            Box newBb = new Box(inputBb);
            // The rectangle uses the box's own plane and X and Y extents, so it lies flat under
            // the projected curves.
            Rectangle3d newR = new Rectangle3d(newBb.Plane, newBb.X, newBb.Y);

            BrepFace solidFace = Brep.CreatePlanarBreps(newR.ToNurbsCurve(), tolerance)[0].Faces[0];
            solidFace.SetDomain(0, new Interval(0, 1));
            // u runs over [0,1] while v takes intervalV, so closest-point t values fall in
            // intervalV. Example: intervalV (0.2, 0.8) squeezes the full layout height into that
            // band of the reference face's v range.
            solidFace.SetDomain(1, new Interval(intervalV.T0, intervalV.T1));


            DataTree<Curve> refCrvTr = new DataTree<Curve>();
            for (int i = 0; i < resCrvs.Count; i++)
            {
                List<Curve> explodeCrvs = new List<Curve>();
                // Each projected curve is split by DM_Curve into a list and stored under path {i};
                // a failed split leaves that curve out.
                bool crvExplodeResult = new DM_Curve().CurveExplosion(explodeCrvs, resCrvs[i], true);
                if (crvExplodeResult) refCrvTr.AddRange(explodeCrvs, new GH_Path(i));
            }
            // Flattening merges every piece into one branch, so the code then reads all segments
            // from branch 0 and the original input grouping is lost.
            refCrvTr.Flatten();
            if (refCrvTr.Branch(0).Count == 0) return false;
            drawCurves = refCrvTr.Branch(0);

            List<int> eleCnt = new List<int>();
            for (int i = 0; i < drawCurves.Count; i++)
            {
                double crvCrvLength = drawCurves[i].GetLength();
                // A zero-length segment fails the whole method.
                if (crvCrvLength == 0) return false;
                int dCnt = 0;
                if (crvCrvLength < 1) dCnt = 3;
                // Sample density grows with length: 3 + round(length * 0.2). Example: length 20
                // gives 3 + 4 = 7 segments and 8 points. Convert.ToInt32 rounds halves to even, so
                // length 12.5 gives 2.5, which becomes 2.
                dCnt = 3 + Convert.ToInt32(crvCrvLength * 0.2);
                eleCnt.Add(dCnt);
            }




            for (int i = 0; i < drawCurves.Count; i++)
            {
                Point3d[] explodePtsArr = null;

                // With ends included, an open curve yields eleCnt + 1 points, and a closed curve
                // yields eleCnt points because its end equals its start.
                double[] dArr = drawCurves[i].DivideByCount(eleCnt[i], true, out explodePtsArr);
                if (dArr.Length == 0) return false;
                List<Point3d> explodePtsList = new List<Point3d>{};
                for (int j = 0; j < dArr.Length; j++)
                {
                    explodePtsList.Add(explodePtsArr[j]);
                }
                // Repeating the first point on closed curves gives them eleCnt + 1 samples as
                // well, matching the eleCnt + 1 depth values built below.
                if (drawCurves[i].IsClosed) explodePtsList.Add(explodePtsArr[0]);

              

                for (int j = 0; j < explodePtsList.Count; j++)
                {
                    double s = double.NaN;
                    double t = double.NaN;
                    // (s, t) is the sample's position on the measuring face: s is a fraction of
                    // its width and t lies in intervalV. These serve as uv on the reference face.
                    solidFace.ClosestPoint(explodePtsList[j], out s, out t);

                    Point2d pt = new Point2d(s, t);
                    uvPts.Add(pt, new GH_Path(i));

                }
            }
            DataTree<double> distTree = new DataTree<double>();
            for (int i = 0; i < drawCurves.Count; i++)
            {
                for (int j = 0; j <= eleCnt[i]; j++)
                {
                    // xPt runs from -cutInDepth to +cutInDepth in eleCnt equal steps. With taper
                    // the depth is cutInDepth² - xPt², which is zero at both ends and peaks in the
                    // middle. Example: depth 2 and eleCnt 4 give x = -2, -1, 0, 1, 2 and depths 0,
                    // 3, 4, 3, 0; without taper every depth is 4.
                    double xPt = -cutInDepth + (cutInDepth / Convert.ToDouble(eleCnt[i])) * j * 2;
                    double yPt = double.NaN;
                    if (taperEnd_ON) yPt = Math.Pow(cutInDepth, 2) - Math.Pow(xPt, 2);
                    else yPt = Math.Pow(cutInDepth, 2);
                    distTree.Add(yPt,new GH_Path(i));
                }
            }


            DataTree<Point3d> crvPts_OnSurface = new DataTree<Point3d>();
            // Both domains are [0,1] after the reset above, so ParameterAt passes the uv fractions
            // through unchanged.
            Interval dU = refFace.Domain(0);
            Interval dV = refFace.Domain(1);
            for (int i = 0; i < drawCurves.Count; i++)
            {
                for (int j = 0; j < uvPts.Branch(i).Count; j++)
                {
                    double u = dU.ParameterAt(uvPts[new GH_Path(i), j].X);
                    double v = dV.ParameterAt(uvPts[new GH_Path(i), j].Y);
                    Point3d pt = refFace.PointAt(u, v);
                    crvPts_OnSurface.Add(pt, new GH_Path(i));
                }
            }


            for (int i = 0; i < drawCurves.Count; i++)
            {
                // A degree-3 curve is fitted through the surface points. Its domain is reset to
                // [0,1] so the parameters found next are on a fixed scale.
                Curve c = Curve.CreateInterpolatedCurve(crvPts_OnSurface.Branch(i), 3);
                c.Domain = new Interval(0,1);
                bladeCurves.Add(c, new GH_Path(i));

            }


            for (int i = 0; i < drawCurves.Count; i++)
            {
                for (int j = 0; j < uvPts.Branch(i).Count; j++)
                {
                    double tVal = double.NaN;
                    // Each surface sample is located on its blade curve to get the parameter used
                    // to place frames.
                    bladeCurves[new GH_Path(i),0].ClosestPoint(crvPts_OnSurface[new GH_Path(i), j], out tVal);
                    t_BladeCrvs.Add(tVal, new GH_Path(i));
                }

                if (drawCurves[i].IsClosed)
                {
                    // The repeated start point of a closed curve is dropped here, leaving eleCnt
                    // parameters. The frame count, and so the profile loop below, therefore skips
                    // that duplicate sample.
                    t_BladeCrvs.Branch(i).RemoveAt(t_BladeCrvs.Branch(i).Count-1);
                }
            }



            DataTree<Plane> planeTree = new DataTree<Plane>();
            for (int i = 0; i < drawCurves.Count; i++)
            {
                // Perpendicular frames have their Z axis along the blade curve's tangent, one
                // frame per parameter.
                Plane[] planeArr = bladeCurves[new GH_Path(i), 0].GetPerpendicularFrames(t_BladeCrvs.Branch(i));
                List<Plane> planeList = new List<Plane>();
                for (int j = 0; j < planeArr.Length; j++)
                {
                    planeList.Add(planeArr[j]);
                }
                planeTree.AddRange(planeList, new GH_Path(i));

            }




            DataTree<Point3d> cutterPoints = new DataTree<Point3d>();
            DataTree<Point3d> topPoints = new DataTree<Point3d>();
            DataTree<Point3d> botPoints = new DataTree<Point3d>();
            for (int i = 0; i < drawCurves.Count; i++)
            {

                for (int j = 0; j < planeTree.Branch(i).Count; j++)
                {
                    double u = dU.ParameterAt(uvPts[new GH_Path(i), j].X);
                    double v = dV.ParameterAt(uvPts[new GH_Path(i), j].Y);
                    Plane pl;
                    // FrameAt gives the face frame whose Z axis is the surface normal; a failure
                    // returns false after some outputs are already filled.
                    bool flag = refFace.FrameAt(u, v, out pl);
                    if (!flag) return false;
                    Point3d outP = refFace.PointAt(u, v);
                    // The apex point is pushed into the material, against the normal, by that
                    // sample's depth from distTree.
                    outP.Transform(Transform.Translation(-distTree[new GH_Path(i), j] * pl.ZAxis));
                    normals.Add(pl.ZAxis, new GH_Path(i));
                    cutterPoints.Add(outP, new GH_Path(i));

                    // The signed angle from the blade frame's X axis to the normal is measured in
                    // the frame's plane. Turning the frame's Y axis by the same angle about the
                    // tangent puts it at a right angle to the normal in that plane, across the
                    // blade along the surface. This vector is reported as the tangent.
                    double angle = Vector3d.VectorAngle(planeTree[new GH_Path(i), j].XAxis, pl.ZAxis, planeTree[new GH_Path(i), j]);
                    Vector3d planeYaxis = planeTree[new GH_Path(i), j].YAxis;
                    planeYaxis.Rotate(angle, planeTree[new GH_Path(i), j].ZAxis);
                    tangents.Add(planeYaxis, new GH_Path(i));

                    Point3d topPt = outP;
                    topPt.Transform(Transform.Translation(bladeWidth * 0.5 * planeYaxis));
                    // Both side points rise by cutInDepth² + cutInDepth from the apex. Example:
                    // depth 2 puts them 2 above the surface where the sink is 4, and 6 above at
                    // tapered ends where the sink is 0.
                    topPt.Transform(Transform.Translation(( Math.Pow(cutInDepth, 2) + cutInDepth) * pl.ZAxis));
                    topPoints.Add(topPt, new GH_Path(i));

                    Point3d botPt = outP;
                    botPt.Transform(Transform.Translation(-bladeWidth * 0.5 * planeYaxis));
                    // The bottom point mirrors the top point across the blade, half the blade
                    // width the other way.
                    botPt.Transform(Transform.Translation((Math.Pow(cutInDepth, 2) + cutInDepth) * pl.ZAxis));
                    botPoints.Add(botPt, new GH_Path(i));
                }
            }
            // bladePts holds the sunk apex points, the same tree object as cutterPoints.
            bladePts = cutterPoints;


            DataTree<Curve> verticalCrvs = new DataTree<Curve>();
            for (int i = 0; i < drawCurves.Count; i++)
            {
                for (int j = 0; j < planeTree.Branch(i).Count; j++)
                {
                    List<Point3d> refPtsList = new List<Point3d>();
                    refPtsList.Add(cutterPoints[new GH_Path(i), j]);
                    refPtsList.Add(topPoints[new GH_Path(i), j]);
                    refPtsList.Add(botPoints[new GH_Path(i), j]);
                    refPtsList.Add(cutterPoints[new GH_Path(i), j]);

                    // Degree 1 through apex, top, bottom and apex again makes a closed triangular
                    // polyline profile.
                    Curve pCrv = Curve.CreateInterpolatedCurve(refPtsList, 1);
                    verticalCrvs.Add(pCrv, new GH_Path(i));
                }
            }
            for (int i = 0; i < drawCurves.Count; i++)
            {
                Brep[] bTop = null;
                if (drawCurves[i].IsClosed)
                {
                    // Closed draw curves loft with closed set true, joining the last profile back
                    // to the first. Only a single-Brep loft result is kept; any other result gives
                    // no cutter for that curve.
                    bTop = Brep.CreateFromLoft(verticalCrvs.Branch(i), Point3d.Unset, Point3d.Unset, LoftType.Normal , true);
                    if (bTop.Length == 1)
                    {
                        Brep refBrep = bTop[0];
                        // SplitKinkyFaces splits the loft at its sharp creases from the triangle
                        // corners, and Flip makes an inward-facing solid face outward.
                        refBrep.Faces.SplitKinkyFaces(tolerance, true);
                        if (BrepSolidOrientation.Inward == refBrep.SolidOrientation) refBrep.Flip();
                        cutterBreps.Add(refBrep);
                    }
                }
                else
                {
                    bTop = Brep.CreateFromLoft(verticalCrvs.Branch(i), Point3d.Unset, Point3d.Unset, LoftType.Normal, false);

                    if (bTop.Length == 1)
                    {
                        Brep refBrep = bTop[0];
                        refBrep.Faces.SplitKinkyFaces(tolerance, true);
                        // Open curves leave triangular openings at both ends, which CapPlanarHoles
                        // closes with planar faces.
                        refBrep = refBrep.CapPlanarHoles(tolerance);
                        if (BrepSolidOrientation.Inward == refBrep.SolidOrientation) refBrep.Flip();
                        cutterBreps.Add(refBrep);
                    }
                }
            }
            // Returns true even when some curves produced no cutter, so cutterBreps may have fewer
            // entries than drawCurves.
            return true;
        }


        /// <summary>
        /// UV Line 기준 커터 브랩 생성
        /// </summary>
        public bool CreateCutterByBipolarLine(Interval intervalU, Interval intervalV, int uCount, double cutInDepth, double bladeWidth, double tolerance, bool taperEnd_ON,
    out List<LineCurve> uvLines,  out DataTree<Point2d> uvPts, out DataTree<Curve> bladeCurves, out DataTree<double> t_BladeCrvs, out DataTree<Point3d> bladePts, out DataTree<Vector3d> normals, out DataTree<Vector3d> tangents, out List<Brep> cutterBreps)
        {
            uvLines = new List<LineCurve>();
            uvPts = new DataTree<Point2d>();
            bladeCurves = new DataTree<Curve>();
            t_BladeCrvs = new DataTree<double>();
            bladePts = new DataTree<Point3d>();
            normals = new DataTree<Vector3d>();
            tangents = new DataTree<Vector3d>();
            cutterBreps = new List<Brep>();
            // intervalU must lie inside [0,1] and increase. intervalV only has to increase and is
            // not range-checked.
            if (intervalU.T0 < 0 || intervalU.T1 > 1) return false;
            if (!intervalU.IsIncreasing) return false;
            if (!intervalV.IsIncreasing) return false;
            if (refBrepFace.Faces.Count != 1) return false;

            BrepFace refFace = refBrepFace.Faces[0];
            // Normalized domains let line coordinates be used directly as face uv.
            refFace.SetDomain(0, new Interval(0, 1));
            refFace.SetDomain(1, new Interval(0, 1));

            List<double> uValues = new List<double>();
            uValues.Add(intervalU.T0);
            for (int i = 1; i < uCount; i++)
            {
                // uCount values start at T0 and step by (T1 - T0) / uCount, so T1 itself is never
                // a line position. Example: (0, 1) with uCount 4 gives 0, 0.25, 0.5 and 0.75. A
                // uCount of 1 or less gives only T0.
                double val = intervalU.T0 + (intervalU.T1 - intervalU.T0) / Convert.ToDouble(uCount) * i;
                uValues.Add(val);
            }

            List<LineCurve> refLineCrvs = new List<LineCurve>();
            for (int i = 0; i < uValues.Count; i++)
            {
                // Each guide is a line in UV space drawn in the XY plane: u is fixed and v runs
                // from intervalV.T0 to T1.
                Line refL = new Line(uValues[i], intervalV.T0, 0, uValues[i], intervalV.T1, 0);
                refLineCrvs.Add(new LineCurve(refL));
            }
            uvLines = refLineCrvs;

            List<int> eleCnt = new List<int>();
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                double crvCrvLength = refLineCrvs[i].GetLength();
                if (crvCrvLength == 0) return false;
                int dCnt = 0;
                if (crvCrvLength < 0.01) dCnt = 3;
                // The length is a span in UV units, so the factor is 80: 3 + round(length * 80).
                // Example: a v span of 0.5 gives 43 segments and 44 samples.
                dCnt = 3 + Convert.ToInt32(crvCrvLength * 80);
                eleCnt.Add(dCnt);
            }

            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                Point3d[] explodePtsArr = null;

                // An open line divided with ends included gives eleCnt + 1 points, which the loop
                // below reads in full.
                double[] dArr = refLineCrvs[i].DivideByCount(eleCnt[i], true, out explodePtsArr);
                if (dArr.Length == 0) return false;


                for (int j = 0; j <= eleCnt[i]; j++)
                {
                    // The point's X and Y are taken directly as uv, with no closest-point step as
                    // in the draw-curve path.
                    Point2d pt = new Point2d(explodePtsArr[j].X, explodePtsArr[j].Y);
                    uvPts.Add(pt, new GH_Path(i));

                }
            }

            DataTree<double> distTree = new DataTree<double>();
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                for (int j = 0; j <= eleCnt[i]; j++)
                {
                    // Same depth profile as the draw-curve path, one value per sample along each
                    // line.
                    double xPt = -cutInDepth + (cutInDepth / Convert.ToDouble(eleCnt[i])) * j * 2;
                    double yPt = double.NaN; 
                    if (taperEnd_ON) yPt = Math.Pow(cutInDepth, 2) - Math.Pow(xPt, 2);
                    else yPt = Math.Pow(cutInDepth, 2);
                    distTree.Add(yPt,new GH_Path(i));
                }
            }


            DataTree<Point3d> crvPts_OnSurface = new DataTree<Point3d>();
            Interval dU = refFace.Domain(0);
            Interval dV = refFace.Domain(1);
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
              
                for (int j = 0; j <= eleCnt[i]; j++)
                {
                    double u = dU.ParameterAt(uvPts[new GH_Path(i), j].X);
                    double v = dV.ParameterAt(uvPts[new GH_Path(i), j].Y);
                    Point3d pt = refFace.PointAt(u, v);
                    crvPts_OnSurface.Add(pt, new GH_Path(i));
                }
            }


            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                // The blade curve is the cubic fit through the samples mapped onto the face, with
                // its domain reset to [0,1].
                Curve c = Curve.CreateInterpolatedCurve(crvPts_OnSurface.Branch(i), 3);
                c.Domain = new Interval(0, 1);
                bladeCurves.Add(c, new GH_Path(i));

            }


            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                for(int j = 0; j <= eleCnt[i]; j++)
                {
                    double tVal = double.NaN;
                    // Every sample, including both ends, gets a blade parameter, so frames,
                    // profiles and samples all have eleCnt + 1 entries per line.
                    bladeCurves[new GH_Path(i), 0].ClosestPoint(crvPts_OnSurface[new GH_Path(i),j], out tVal);
                    t_BladeCrvs.Add(tVal, new GH_Path(i));
                }
            }



            DataTree<Plane> planeTree = new DataTree<Plane>();
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                Plane[] planeArr = bladeCurves[new GH_Path(i), 0].GetPerpendicularFrames(t_BladeCrvs.Branch(i));
                planeTree.AddRange(planeArr, new GH_Path(i));
            }



            DataTree<Point3d> cutterPoints = new DataTree<Point3d>();
            DataTree<Point3d> topPoints = new DataTree<Point3d>();
            DataTree<Point3d> botPoints = new DataTree<Point3d>();
            for (int i = 0; i < refLineCrvs.Count; i++)
            {

                for (int j = 0; j <= eleCnt[i]; j++)
                {
                    double u = dU.ParameterAt(uvPts[new GH_Path(i), j].X);
                    double v = dV.ParameterAt(uvPts[new GH_Path(i), j].Y);
                    Plane pl;
                    // A failed surface frame aborts with partially filled normals, tangents and
                    // points.
                    bool flag = refFace.FrameAt(u, v, out pl);
                    if (!flag) return false;

                    Point3d outP = refFace.PointAt(u, v);
                    outP.Transform(Transform.Translation(-distTree[new GH_Path(i), j] * pl.ZAxis));
                    normals.Add(pl.ZAxis, new GH_Path(i));
                    cutterPoints.Add(outP, new GH_Path(i));

                    // Same frame alignment as the draw-curve path: the blade frame's Y axis is
                    // turned about the tangent to lie across the blade.
                    double angle = Vector3d.VectorAngle(planeTree[new GH_Path(i), j].XAxis, pl.ZAxis, planeTree[new GH_Path(i), j]);
                    Vector3d planeYaxis = planeTree[new GH_Path(i), j].YAxis;
                    planeYaxis.Rotate(angle, planeTree[new GH_Path(i), j].ZAxis);
                    tangents.Add(planeYaxis, new GH_Path(i));

                    Point3d topPt = outP;
                    topPt.Transform(Transform.Translation(bladeWidth * 0.5 * planeYaxis));
                    topPt.Transform(Transform.Translation(( Math.Pow(cutInDepth, 2) + cutInDepth) * pl.ZAxis));
                    topPoints.Add(topPt, new GH_Path(i));

                    Point3d botPt = outP;
                    botPt.Transform(Transform.Translation(-bladeWidth * 0.5 * planeYaxis));
                    botPt.Transform(Transform.Translation((Math.Pow(cutInDepth, 2) + cutInDepth) * pl.ZAxis));
                    botPoints.Add(botPt, new GH_Path(i));
                }
            }
            // Returns the same tree object as the apex points.
            bladePts = cutterPoints;


            DataTree<Curve> verticalCrvs = new DataTree<Curve>();
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                for (int j = 0; j <= eleCnt[i]; j++)
                {
                    List<Point3d> refPtsList = new List<Point3d>();
                    refPtsList.Add(cutterPoints[new GH_Path(i), j]);
                    refPtsList.Add(topPoints[new GH_Path(i), j]);
                    refPtsList.Add(botPoints[new GH_Path(i), j]);
                    refPtsList.Add(cutterPoints[new GH_Path(i), j]);

                    Curve pCrv = Curve.CreateInterpolatedCurve(refPtsList, 1);
                    verticalCrvs.Add(pCrv, new GH_Path(i));
                }
            }
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                // Every line lofts open, so each cutter needs end caps.
                Brep[] bTop = Brep.CreateFromLoft(verticalCrvs.Branch(i), Point3d.Unset, Point3d.Unset, LoftType.Normal, false);

                if (bTop.Length == 1)
                {
                    Brep refBrep = bTop[0];
                    refBrep.Faces.SplitKinkyFaces(tolerance, true);
                    // Capping closes the two triangular ends. Orientation is then checked so the
                    // solid faces outward.
                    refBrep = refBrep.CapPlanarHoles(tolerance);

                    if (BrepSolidOrientation.Inward == refBrep.SolidOrientation) refBrep.Flip();
                    cutterBreps.Add(refBrep);
                }
            }
            // Lines whose loft does not give exactly one Brep are skipped while still returning
            // true.
            return true;
        }
        /// <summary>
        /// 스캔라인 기준 커터 브랩 생성
        /// </summary>
        public bool CreateCutterByEquatorialLine(Interval intervalV, double[] tEle, double cutInDepth, double bladeWidth, double tolerance, bool taperEnd_ON,
    out List<LineCurve> uvLines, out DataTree<Point2d> uvPts, out DataTree<Curve> bladeCurves, out DataTree<double> t_BladeCrvs, out DataTree<Point3d> bladePts, out DataTree<Vector3d> normals, out DataTree<Vector3d> tangents, out List<Brep> cutterBreps)
        {
            uvLines = new List<LineCurve>();
            uvPts = new DataTree<Point2d>();
            bladeCurves = new DataTree<Curve>();
            t_BladeCrvs = new DataTree<double>();
            bladePts = new DataTree<Point3d>();
            normals = new DataTree<Vector3d>();
            tangents = new DataTree<Vector3d>();
            cutterBreps = new List<Brep>();


            // Every element of tEle must lie in [0,1].
            foreach (var item in tEle)
            {
                if (item < 0 || item > 1) return false;
            }
            if (refBrepFace.Faces.Count != 1) return false;

            BrepFace refFace = refBrepFace.Faces[0];
            refFace.SetDomain(0, new Interval(0, 1));
            refFace.SetDomain(1, new Interval(0, 1));

            // DM_Interpolation takes intervalV, the element count and tEle, and its Indicator list
            // becomes the v positions of the lines, held here under the name uValues.
            List<double> uValues = new DM_Interpolation(intervalV.T0, intervalV.T1, tEle.Length, tEle).Indicator();

            List<LineCurve> refLineCrvs = new List<LineCurve>();
            Interval targetInterval = new Interval(0, 1);
            for (int i = 0; i < uValues.Count; i++)
            {
                // Each guide is a horizontal UV line across the full u range [0,1] at one v value.
                Line refL = new Line(targetInterval.T0, uValues[i], 0, targetInterval.T1, uValues[i], 0);
                refLineCrvs.Add(new LineCurve(refL));
            }
            uvLines = refLineCrvs;

            List<int> eleCnt = new List<int>();
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                double crvCrvLength = refLineCrvs[i].GetLength();
                if (crvCrvLength == 0) return false;
                int dCnt = 0;
                if (crvCrvLength < 0.01) dCnt = 3;
                // Every line is 1 unit long, so each gets 3 + 80 = 83 segments and 84 samples.
                dCnt = 3 + Convert.ToInt32(crvCrvLength * 80);
                eleCnt.Add(dCnt);
            }

            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                Point3d[] explodePtsArr = null;

                double[] dArr = refLineCrvs[i].DivideByCount(eleCnt[i], true, out explodePtsArr);
                if (dArr.Length == 0) return false;


                for (int j = 0; j <= eleCnt[i]; j++)
                {
                    Point2d pt = new Point2d(explodePtsArr[j].X, explodePtsArr[j].Y);
                    uvPts.Add(pt, new GH_Path(i));

                }
            }
            DataTree<double> distTree = new DataTree<double>();
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                for (int j = 0; j <= eleCnt[i]; j++)
                {
                    // Builds eleCnt + 1 depths, but the loops below read only the first eleCnt of
                    // them, so the final taper value is not used.
                    double xPt = -cutInDepth + (cutInDepth / Convert.ToDouble(eleCnt[i])) * j * 2;
                    double yPt = double.NaN;
                    if (taperEnd_ON) yPt = Math.Pow(cutInDepth, 2) - Math.Pow(xPt, 2);
                    else yPt = Math.Pow(cutInDepth, 2);
                    distTree.Add(yPt,new GH_Path(i));
                }
            }


            DataTree<Point3d> crvPts_OnSurface = new DataTree<Point3d>();
            Interval dU = refFace.Domain(0);
            Interval dV = refFace.Domain(1);
            for (int i = 0; i < refLineCrvs.Count; i++)
            {

                for (int j = 0; j <= eleCnt[i]; j++)
                {
                    double u = dU.ParameterAt(uvPts[new GH_Path(i), j].X);
                    double v = dV.ParameterAt(uvPts[new GH_Path(i), j].Y);
                    Point3d pt = refFace.PointAt(u, v);
                    crvPts_OnSurface.Add(pt, new GH_Path(i));
                }
            }


            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                // Cubic blade curve through all eleCnt + 1 surface samples, domain reset to [0,1].
                Curve c = Curve.CreateInterpolatedCurve(crvPts_OnSurface.Branch(i), 3);
                c.Domain = new Interval(0, 1);
                bladeCurves.Add(c, new GH_Path(i));

            }


            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                // Only the first eleCnt samples get a parameter, so frames, profiles and the loft
                // leave out the sample at u = 1.
                for (int j = 0; j < eleCnt[i]; j++)
                {
                    double tVal = double.NaN;
                    bladeCurves[new GH_Path(i), 0].ClosestPoint(crvPts_OnSurface[new GH_Path(i), j], out tVal);
                    t_BladeCrvs.Add(tVal, new GH_Path(i));
                }
            }


            DataTree<Plane> planeTree = new DataTree<Plane>();
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                Plane[] planeArr = bladeCurves[new GH_Path(i), 0].GetPerpendicularFrames(t_BladeCrvs.Branch(i));
                planeTree.AddRange(planeArr, new GH_Path(i));
            }



            DataTree<Point3d> cutterPoints = new DataTree<Point3d>();
            DataTree<Point3d> topPoints = new DataTree<Point3d>();
            DataTree<Point3d> botPoints = new DataTree<Point3d>();
            for (int i = 0; i < refLineCrvs.Count; i++)
            {

                // The loop bound matches the frame count of eleCnt per line.
                for (int j = 0; j < eleCnt[i]; j++)
                {
                    double u = dU.ParameterAt(uvPts[new GH_Path(i), j].X);
                    double v = dV.ParameterAt(uvPts[new GH_Path(i), j].Y);
                    Plane pl;
                    bool flag = refFace.FrameAt(u, v, out pl);
                    if (!flag) return false;

                    Point3d outP = refFace.PointAt(u, v);
                    outP.Transform(Transform.Translation(-distTree[new GH_Path(i), j] * pl.ZAxis));
                    normals.Add(pl.ZAxis, new GH_Path(i));
                    cutterPoints.Add(outP, new GH_Path(i));

                    // Same alignment of the frame's Y axis across the blade as in the other two
                    // methods.
                    double angle = Vector3d.VectorAngle(planeTree[new GH_Path(i), j].XAxis, pl.ZAxis, planeTree[new GH_Path(i), j]);
                    Vector3d planeYaxis = planeTree[new GH_Path(i), j].YAxis;
                    planeYaxis.Rotate(angle, planeTree[new GH_Path(i), j].ZAxis);
                    tangents.Add(planeYaxis, new GH_Path(i));

                    Point3d topPt = outP;
                    topPt.Transform(Transform.Translation(bladeWidth * 0.5 * planeYaxis));
                    topPt.Transform(Transform.Translation(( Math.Pow(cutInDepth, 2) + cutInDepth) * pl.ZAxis));
                    topPoints.Add(topPt, new GH_Path(i));

                    Point3d botPt = outP;
                    botPt.Transform(Transform.Translation(-bladeWidth * 0.5 * planeYaxis));
                    botPt.Transform(Transform.Translation((Math.Pow(cutInDepth, 2) + cutInDepth) * pl.ZAxis));
                    botPoints.Add(botPt, new GH_Path(i));
                }
            }
            // Returns the same tree object as the apex points, eleCnt per line.
            bladePts = cutterPoints;


            DataTree<Curve> verticalCrvs = new DataTree<Curve>();
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                for (int j = 0; j < eleCnt[i]; j++)
                {
                    List<Point3d> refPtsList = new List<Point3d>();
                    refPtsList.Add(cutterPoints[new GH_Path(i), j]);
                    refPtsList.Add(topPoints[new GH_Path(i), j]);
                    refPtsList.Add(botPoints[new GH_Path(i), j]);
                    refPtsList.Add(cutterPoints[new GH_Path(i), j]);

                    Curve pCrv = Curve.CreateInterpolatedCurve(refPtsList, 1);
                    verticalCrvs.Add(pCrv, new GH_Path(i));
                }
            }
            for (int i = 0; i < refLineCrvs.Count; i++)
            {
                // Every scanline lofts closed, joining the profile at the last sample back to the
                // one at u = 0. No caps are added.
                Brep[] bTop = Brep.CreateFromLoft(verticalCrvs.Branch(i), Point3d.Unset, Point3d.Unset, LoftType.Normal, true);

                if (bTop.Length == 1)
                {
                    Brep refBrep = bTop[0];
                    // After splitting at creases, an inward-facing result is flipped to face
                    // outward before it is stored.
                    refBrep.Faces.SplitKinkyFaces(tolerance, true);
                    if (BrepSolidOrientation.Inward == refBrep.SolidOrientation) refBrep.Flip();
                    cutterBreps.Add(refBrep);
                }
            }
            // Returns true whether or not every line produced a cutter.
            return true;
        }
    }
}
