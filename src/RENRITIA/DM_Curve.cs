/*
 * Geometry helpers for Rhino curves: a point-in-polygon test, seam moving, plane fitting,
 * projection, explosion into segments, dashing, intersection-based splitting, self-intersection
 * cleanup, rebuilding through control or Greville points, and builders for polygons, spirals and
 * mirrored curves. The methods keep no state between calls apart from the static Tolerance used by
 * the polygon test. Several helpers build on each other: offsetting and loft rebuilding go through
 * GrevillePoints and RecreateByGrevillePoints, the spiral through ControlPoints and
 * RecreateByControlPoints, the polygon builder through CurveExplosion, and the periodic rebuild
 * through CurveLineIntersetion. Many methods change the curves or lists they are given, and some
 * read tolerances from the active Rhino document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace RENRITIA
{
    /// <summary>
    /// Holds a curve with a boolean flag and hosts the helpers; some helpers create a fresh
    /// instance just to call another helper, which works because the helpers do not read these
    /// properties.
    /// </summary>
    public class DM_Curve
    {
        public Curve Curve { get; set; }
        public bool Gp { get; set; }
        public DM_Curve() { }
        public DM_Curve(Rhino.Geometry.Curve curve, bool gp) { Curve = curve; Gp = gp;}
 
        /// <summary>
        /// Used by PolygonContainsPt to skip zero-length edges, to detect horizontal edges and as
        /// the distance within which a point counts as lying on an edge; it is public and static,
        /// so changing it affects every later call.
        /// </summary>
        public static double Tolerance = 2.3283064365386963E-10;//RhinoMath.ZeroTolerance
        /// <summary>
        /// Even-odd ray test toward +X. Each edge the ray crosses to the right of the point adds
        /// one, and an odd count means Inside. Example: square (0,0),(2,0),(2,2),(0,2) and point
        /// (1,1): only edge (2,0)-(2,2) crosses to the right at x = 2, so the count is 1 and the
        /// result is Inside. An empty array runs no edges and gives Outside. A point found on any
        /// edge returns Coincident at once.
        /// </summary>
        public static PointContainment PolygonContainsPt(Point2d[] polygon, Point2d ptr)
        {
            int num = 0;
            int num2 = polygon.Length;
            for (int i = 0; i < num2; i++)
            {
                // Wrapping the last index to 0 closes the polygon, so callers need not repeat the
                // first vertex; if they do, the repeated closing edge has zero length and is
                // skipped below.
                int num3 = i + 1;
                if (num3 == num2)
                {
                    num3 = 0;
                }
                Point2d point2d = polygon[i];
                Point2d point2d2 = polygon[num3];
                double y = point2d.Y;
                double y2 = point2d2.Y;
                double x = point2d.X;
                double x2 = point2d2.X;
                // Consecutive duplicate vertices give a zero-length edge, which can neither be
                // crossed nor be used in the interpolation, so it is skipped.
                if (Math.Abs(x - x2) < Tolerance && Math.Abs(y - y2) < Tolerance)
                {
                    continue;
                }
                double num4 = Math.Min(y, y2);
                double num5 = Math.Max(y, y2);
                // The y-range is inclusive, so a point at either end of an edge is still found on
                // it. A crossing is counted only below the edge's upper end (see below), so a ray
                // passing exactly through a shared vertex counts once, and one that only touches a
                // corner counts none or two.
                if (ptr.Y < num4 || ptr.Y > num5)
                {
                    continue;
                }
                // A horizontal edge cannot be intersected by the division below because y2 - y
                // would be near zero. It is handled here instead: a point within its x-span is on
                // the boundary. It adds no crossing, as the edges at its two ends count the ray.
                if (Math.Abs(num4 - num5) < Tolerance)
                {
                    double num6 = Math.Min(x, x2);
                    double num7 = Math.Max(x, x2);
                    if (ptr.X >= num6 && ptr.X <= num7)
                    {
                        return PointContainment.Coincident;
                    }
                    continue;
                }
                // The x where the edge meets the horizontal line through the point, by linear
                // interpolation. Example: edge (0,0)-(4,2) with ptr.Y = 1 gives 4 * 1 / 2 + 0 = 2.
                double num8 = (x2 - x) * (ptr.Y - y) / (y2 - y) + x;
                // A point within Tolerance of the crossing lies on this edge, so the boundary case
                // is settled before any counting.
                if (Math.Abs(num8 - ptr.X) <= Tolerance)
                {
                    return PointContainment.Coincident;
                }
                if (ptr.X < num8 && ptr.Y < num5)
                {
                    num++;
                }
            }
            // The lowest bit of the crossing count gives its parity: even means Outside, odd means
            // Inside.
            return (num & 1) == 0 ? PointContainment.Outside : PointContainment.Inside;
        }
        /// <summary>
        /// Finds the parameter t of the point on the first curve that is closest to ptRef, then
        /// moves the seam of every curve in the list to that same t. The seams line up only when
        /// the curves share a compatible parameterization. An empty list throws on index 0. The
        /// method returns false at the first failure, leaving the curves before it already changed.
        /// </summary>
        public bool MoveSeam(List<Curve> crvList, Point3d ptRef)
        {
            bool b = crvList[0].ClosestPoint(ptRef,out double t);
            if (!b) return false;
            bool c1 = crvList[0].ChangeClosedCurveSeam(t);
            if (!c1) return false;
            for (int i = 1; i < crvList.Count; i++)
            {
                bool c2 = crvList[i].ChangeClosedCurveSeam(t);
                if (!c2) return false;
            }
            return true;
        }
        /// <summary>
        /// Uses the plane instead of a point: the first curve is cut with cutterPlane at the given
        /// tolerance, and one intersection point becomes the seam reference, which then follows the
        /// same closest-point and shared-parameter path as the other overload.
        /// </summary>
        public bool MoveSeam(List<Curve> crvList, Plane cutterPlane, double tolerance)
        {
            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            double AbsoluteTol = doc.ModelAbsoluteTolerance;
            double AngleTol = doc.ModelAngleToleranceRadians;
            CurveIntersections intersection = Intersection.CurvePlane(crvList[0], cutterPlane, tolerance);
            if (intersection == null || intersection.Count == 0) return false;
            // The last reported intersection event is taken as the seam location.
            Point3d ptRef = intersection[intersection.Count - 1].PointA;
            bool b = crvList[0].ClosestPoint(ptRef, out double t);
            if (!b) return false;
            bool c1 = crvList[0].ChangeClosedCurveSeam(t);
            if (!c1) return false;
            for (int i = 1; i < crvList.Count; i++)
            {
                bool c2 = crvList[i].ChangeClosedCurveSeam(t);
                if (!c2) return false;
            }
            return true;
        }
        /// <summary>
        /// Moves the seam to where the curve crosses the positive X axis of plnCnt. A strip surface
        /// is built along that axis: a line from the plane origin, ten times the curve's X extent
        /// in plane coordinates, copied 10 units below and above along the plane's Z and ruled
        /// between the two copies. Example: an X extent of 5 gives a strip 50 long and 20 high. The
        /// first curve-surface hit becomes the new seam.
        /// </summary>
        public bool MoveSeamToXAxis(Curve curve, Plane plnCnt)
        {
            // create temp surface
            Line line = new Line(plnCnt.Origin, plnCnt.XAxis * new Box(curve.GetBoundingBox(plnCnt)).X.Length * 10);
            NurbsCurve nc0 = line.ToNurbsCurve();
            nc0.Transform(Transform.Translation(plnCnt.ZAxis * -10));
            Curve nc1 = nc0.DuplicateCurve();
            nc0.Transform(Transform.Translation(plnCnt.ZAxis * 20));
            NurbsSurface surface = NurbsSurface.CreateRuledSurface(nc0, nc1);

            // intersect curve with surface
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            double tol = doc.ModelAbsoluteTolerance;
            // The squared document tolerance is passed as both the intersection and overlap
            // tolerance, which makes the test much tighter than the model tolerance when that
            // tolerance is below 1.
            CurveIntersections intersection = Intersection.CurveSurface(curve, surface, tol * tol, tol * tol);

            if (intersection.Count == 0) return false;

            // get closest point and its parameter
            Point3d ptRef = intersection[0].PointA;
            // ClosestPoint recovers the curve parameter of the hit point. Each step returns false
            // on failure, and the curve stays as it was up to that point.
            bool b = curve.ClosestPoint(ptRef, out double t);
            if (!b) return false;
            bool c1 = curve.ChangeClosedCurveSeam(t);
            if (!c1) return false;

            return true;
        }
        /// <summary>
        /// Same strip method as the plane overload, but in world axes: the strip starts at crvCnt,
        /// runs along world X and extends 10 units each way along world Z. Its length comes from
        /// the curve's world bounding box.
        /// </summary>
        public bool MoveSeamToXAxis(Curve curve, Point3d crvCnt)
        {
            // create temp surface
            Line line = new Line(crvCnt, Vector3d.XAxis * new Box(curve.GetBoundingBox(false)).X.Length * 10);
            NurbsCurve nc0 = line.ToNurbsCurve();
            nc0.Transform(Transform.Translation(Vector3d.ZAxis * -10));
            Curve nc1 = nc0.DuplicateCurve();
            nc0.Transform(Transform.Translation(Vector3d.ZAxis * 20));
            NurbsSurface surface = NurbsSurface.CreateRuledSurface(nc0, nc1);

            // intersect curve with surface
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            double tol = doc.ModelAbsoluteTolerance;
            CurveIntersections intersection = Intersection.CurveSurface(curve, surface, tol * tol, tol * tol);

            if (intersection.Count == 0) return false;

            // get closest point and its parameter
            Point3d ptRef = intersection[0].PointA;
            bool b = curve.ClosestPoint(ptRef, out double t);
            if (!b) return false;
            bool c1 = curve.ChangeClosedCurveSeam(t);
            if (!c1) return false;

            return true;
        }
        /// <summary>
        /// Picks a plane for the curve by trying, in order, an exact circle, an exact arc, a
        /// polyline and finally a sampled fit. When no plane can be found it returns Plane.Unset.
        /// If a try fails, its out value is not valid and the next case is tried.
        /// </summary>
        public Plane CurvePlane(Curve curve)
        {
            Plane plane = Plane.Unset;
            curve.TryGetCircle(out Rhino.Geometry.Circle circle);
            if (circle.IsValid)
            {
                plane = circle.Plane;
                return plane;
            }

            curve.TryGetArc(out Rhino.Geometry.Arc arc);
            if (arc.IsValid)
            {
                plane = arc.Plane;
                return plane;
            }

            // The polyline plane uses vertex 2 as origin, X toward vertex 0 and Y toward vertex 1,
            // so it needs at least two segments (three points). With fewer segments Plane.Unset is
            // returned.
            if (curve.IsPolyline())
            {
                curve.TryGetPolyline(out Rhino.Geometry.Polyline polyline);
                if (polyline.SegmentCount < 2) return plane;
                plane = new Plane(polyline.PointAt(2), polyline.PointAt(0), polyline.PointAt(1));
                // Moving the origin to the polyline's center point keeps the orientation but
                // centres the frame on the curve.
                plane.Origin = polyline.CenterPoint();
                // When the normal equals world Z exactly and the origin is within 1e-6 of the
                // world origin, WorldXY is returned, so that its X and Y axes match the world
                // axes.
                if (plane.Normal == Vector3d.ZAxis && plane.Origin.DistanceTo(Plane.WorldXY.Origin) <= 0.000001) plane = Plane.WorldXY;
                return plane;
            }

            // Reparameterizing to 0..1 changes the caller's curve in place; after this, the sample
            // parameters below are fractions of the domain.
            curve.Domain = new Interval(0, 1);
            List<double> divisions = new List<double>();
            // Samples are taken at the normalized parameters 0, 0.25, 0.5 and 0.75.
            double numberOfDivisions = 4;
            for (int i = 0; i < numberOfDivisions; i++)
            {
                double itemLength = i / numberOfDivisions;
                divisions.Add(itemLength);
            }
            List<Point3d> planePtList = new List<Point3d>();
            for (int i = 0; i < 4; i++)
            {
                Point3d planePt = curve.PointAt(divisions[i]);
                planePtList.Add(planePt);
            }
            Point3d accPt = new Point3d();
            // The origin is the average of the points from dividing the curve into 100
            // equal-length segments, so it approximates the curve's centroid along its length.
            curve.DivideByCount(100, true, out Point3d[] crvPts);

            for (int i = 0; i < crvPts.Length; i++)
            {
                accPt += crvPts[i];
            }
            Point3d ori = accPt / crvPts.Length;
            // The fitted plane passes through that average, with X toward the curve's start point
            // and Y toward its quarter-domain point.
            plane = new Plane(ori, planePtList[0], planePtList[1]);
            plane.Origin = ori;
            if (plane.Normal == Vector3d.ZAxis && plane.Origin.DistanceTo(Plane.WorldXY.Origin) <= 0.000001) plane = Plane.WorldXY;

            return plane;
            

        }
        /// <summary>
        /// Projects a curve onto a plane along a fixed direction by moving each control point along
        /// vector until it meets the plane, keeping its weight. Because this projection is an
        /// affine map, moving the control points projects the whole curve. Example: control point
        /// (0,0,5), vector (0,0,-1), plane world XY: the line runs from (0,0,5) to (0,0,4), t = 5,
        /// and the new point is (0,0,0).
        /// </summary>
        public Curve ProjectionCurveToPlane(Curve curve, Plane plane, Vector3d vector)
        {
            NurbsCurve nc = curve.DuplicateCurve().ToNurbsCurve();

            for (int i = 0; i < nc.Points.Count; i++)
            {
                ControlPoint pt = nc.Points[i];
                Line line = new Line(pt.Location, pt.Location + vector);
                Intersection.LinePlane(line, plane, out double t);
                pt = new ControlPoint(line.PointAt(t),pt.Weight);
                nc.Points[i] = pt;
            }

            return nc;
        }
        /// <summary>
        /// Appends the pieces of crv to crvSegments. With recursive set, nesting is removed and
        /// each piece is broken down again, so polylines end as single LineCurves. A curve that is
        /// not a polycurve, polyline, line or arc is cut at its C1 kinks. Returns false for null
        /// input or a polycurve that gives no pieces. Pieces already in the list are kept.
        /// </summary>
        public bool CurveExplosion(List<Curve> crvSegments, Curve crv, bool recursive)
        {
            if (crv == null)
            {
                return false;
            }
            if (crv is PolyCurve polyCurve)
            {
                if (recursive)
                {
                    // Flattening changes the caller's polycurve in place.
                    polyCurve.RemoveNesting();
                }
                Curve[] pieces = polyCurve.Explode();
                if (pieces == null)
                {
                    return false;
                }
                if (pieces.Length == 0)
                {
                    return false;
                }
                if (recursive)
                {
                    Curve[] array = pieces;
                    foreach (Curve curve in array)
                    {
                        // The recursive calls add straight into the same list, and their return
                        // values are not checked.
                        CurveExplosion(crvSegments, curve, recursive);
                    }
                }
                else
                {
                    Curve[] array = pieces;
                    foreach (Curve curve2 in array)
                    {
                        crvSegments.Add((curve2.DuplicateShallow() as Curve));
                    }
                }
                return true;
            }
            if (crv is PolylineCurve polylineCurve)
            {
                if (recursive)
                {
                    for (int k = 0; k < polylineCurve.PointCount - 1; k++)
                    {
                        crvSegments.Add(new LineCurve(polylineCurve.Point(k), polylineCurve.Point(k + 1)));
                    }
                }
                else
                {
                    crvSegments.Add(polylineCurve.DuplicateCurve());
                }
                return true;
            }
            // Catches curves that are not PolylineCurve objects but are polylines in shape, for
            // example degree-1 NURBS, and treats them like polylines.
            if (crv.TryGetPolyline(out var pl))
            {
                if (recursive)
                {
                    for (int j = 0; j < pl.Count - 1; j++)
                    {
                        crvSegments.Add(new LineCurve(pl[j], pl[j + 1]));
                    }
                }
                else
                {
                    crvSegments.Add(new PolylineCurve(pl));
                }
                return true;
            }
            if (crv is LineCurve l)
            {
                crvSegments.Add(l.DuplicateCurve());
                return true;
            }
            if (crv is ArcCurve a)
            {
                crvSegments.Add(a.DuplicateCurve());
                return true;
            }
            NurbsCurve nurbsCrv = crv.ToNurbsCurve();
            if (nurbsCrv == null)
            {
                return false;
            }
            double d0 = nurbsCrv.Domain.Min;
            double end = nurbsCrv.Domain.Max;
            // The count before splitting is stored so the check after the loop looks only at
            // pieces added by this call.
            int num = crvSegments.Count;
            // Each discontinuity parameter d2 closes a piece that starts at the previous parameter
            // d0.
            while (nurbsCrv.GetNextDiscontinuity(Continuity.C1_locus_continuous, d0, end, out var d2))
            {
                Interval sub_curve = new Interval(d0, d2);
                // Pieces shorter than 1e-10 in parameter length are skipped, but d0 still moves
                // past them.
                if (sub_curve.Length < 1E-10)
                {
                    d0 = d2;
                    continue;
                }
                Curve temp_crv = nurbsCrv.DuplicateCurve();
                temp_crv = temp_crv.Trim(sub_curve);
                if (temp_crv.IsValid)
                {
                    crvSegments.Add(temp_crv);
                }
                d0 = d2;
            }
            // No kinks were found (a closed curve smooth at its seam), so the whole NURBS curve is
            // added as a single segment.
            if (crvSegments.Count == num)
            {
                crvSegments.Add(nurbsCrv);
            }
            return true;
        }
        /// <summary>
        /// Splits the curve into straight dashes of length dashLength with equal gaps between them.
        /// For a curve no longer than 8 dashes, the dash becomes one eighth of its length. Example:
        /// length 10 and dash 2 gives dash 1.25 and nine points at 0, 1.25, ..., 10. Pairing points
        /// 0-1, 2-3, 4-5, 6-7 gives four dashes. Returns null for a null or invalid curve.
        /// </summary>
        public List<Line> DashLine(Curve curve, double dashLength)
        {
            if (curve == null) return null;
            if (!curve.IsValid) return null;
            if (curve.GetLength() <= 8 * dashLength) dashLength = 0.125 * curve.GetLength();
            List<Line> lineList = new List<Line>();
            curve.DivideByLength(dashLength, true, out Point3d[] dividePts);
            // Stepping by 2 keeps every other interval as a dash and leaves the rest as gaps; with
            // an odd number of intervals, the last one is left out.
            for (int i = 0; i < dividePts.Length - 1; i+=2)
            {
                Line line = new Line(dividePts[i],dividePts[i+1]);
                lineList.Add(line);
            }
            return lineList;
        }
        /// <summary>
        /// Intersects a curve with a finite line at 1e-6. It keeps only point events, with their
        /// points and the curve's parameters. It returns true whenever any event exists, so a
        /// result made only of overlaps gives true with empty lists.
        /// </summary>
        public bool CurveLineIntersetion(Curve curve, Line line, out List<Point3d> pts, out List<double> curveParams) // Intersect.Intersection
        {
            double intTolerance = 0.000001;
            pts = new List<Point3d>();
            curveParams = new List<double>();
            Curve LineCrv = line.ToNurbsCurve();
            CurveIntersections curveInter = Intersection.CurveCurve(curve, LineCrv, intTolerance, intTolerance);
            if (curveInter.Count == 0) return false;
            for (int i = 0; i < curveInter.Count; i++)
            {
                if (curveInter[i].IsPoint)
                {
                    Point3d pt = curveInter[i].PointA;
                    pts.Add(pt);
                    curveParams.Add(curveInter[i].ParameterA);
                }
            }
            return true;
        }
        /// <summary>
        /// Splits curves at their crossings with each other. Each intersecting pair adds the pieces
        /// of both of its curves, split at that pair's point events only. Curves that meet no other
        /// curve are added whole at the end.
        /// </summary>
        public List<Curve> CurveShatter(List<Curve> curves, double tolerance)
        {
            List<Curve> finCurves = new List<Curve>();
            List<int> crvsIntersample = new List<int>();
            for (int i = 0; i < curves.Count; i++)
            {
                for (int j = i; j < curves.Count; j++)
                {
                    // j starts at i, so each unordered pair is tested once, and this line skips
                    // the pair made of a curve with itself.
                    if (j == i) continue; // ignore the same curves
                    CurveIntersections curveInter = Intersection.CurveCurve(curves[i], curves[j], tolerance, tolerance);
                    if (curveInter.Count>0)
                    {
                        // Both indices are recorded so that the final loop can tell which curves
                        // were already added as split pieces.
                        crvsIntersample.Add(i);
                        crvsIntersample.Add(j);
                        List<double> listParams = new List<double>();

                        for (int k = 0; k < curveInter.Count; k++)
                        {
                            if (curveInter[k].IsPoint)
                            {
                                listParams.Add(curveInter[k].ParameterA);
                            }
                        }
                        Curve[] temp = curves[i].Split(listParams);
                        finCurves.AddRange(temp);

                        listParams = new List<double>();
                        for (int k = 0; k < curveInter.Count; k++)
                        {
                            if (curveInter[k].IsPoint)
                            {
                                listParams.Add(curveInter[k].ParameterB);
                            }
                        }
                        temp = curves[j].Split(listParams);
                        finCurves.AddRange(temp);
                    }
                }
            }
            for (int i = 0; i < curves.Count; i++)
            {
                if (!crvsIntersample.Contains(i)) finCurves.Add(curves[i]);
            }

            return finCurves;
        }
        /// <summary>
        /// Breaks a self-intersecting curve apart. At each crossing, either the main loop or the
        /// open parts is kept in trimmedCrv, and the rest is added to finCrvs. When smooth &gt; 0,
        /// curves of degree above 1 are refit. When filletRadius &gt; 0, corners are filleted. With
        /// recursive set, each piece in finCrvs is processed the same way. Returns false for a null
        /// or invalid curve, or for one with no self-intersection.
        /// </summary>
        public bool CurveSplitSelfIntercation(List<Curve> finCrvs, Curve curve, double smooth, double filletRadius, double tolerance, bool recursive, out Curve trimmedCrv, out List<Point3d> pts)
        {
            trimmedCrv = curve?.DuplicateCurve();
            pts = new List<Point3d>();
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            double AbsoluteTol = doc.ModelAbsoluteTolerance;
            double AngleTol = doc.ModelAngleToleranceRadians;
            if (curve == null || !curve.IsValid)
            {
                return false;
            }
            else
            {
                CurveIntersections curveInter = Intersection.CurveSelf(curve, tolerance);
                if (curveInter.Count == 0)
                {
                    return false;
                }
                else
                {
                    if (curveInter.Count > 0)
                    {
                        for (int i = 0; i < curveInter.Count; i++)
                        {
                            //record pt
                            if (curveInter[i].IsPoint)
                            {
                                // The working curve is intersected again on every pass because
                                // each split replaces it. Parameters from the first intersection
                                // no longer apply, so each pass uses the first crossing the
                                // working curve still has. There is one pass for each point event
                                // found on the original curve.
                                CurveIntersections curveInter2 = Intersection.CurveSelf(trimmedCrv, tolerance);
                                if (curveInter2.Count > 0)
                                {
                                    Point3d pt = curveInter2[0].PointA;
                                    pts.Add(pt);

                                    // separate curve
                                    List<double> listParams = new List<double>();
                                    listParams.Add(curveInter2[0].ParameterA);
                                    listParams.Add(curveInter2[0].ParameterB);
                                    // Splitting at both parameters of one crossing usually gives a
                                    // tail, a loop that is closed because both its ends lie at the
                                    // crossing point, and another tail.
                                    Curve[] temp = trimmedCrv.Split(listParams);
                                    if (temp.Length != 0)
                                    {
                                        List<Curve> circleList = new List<Curve>();
                                        List<Curve> lineList = new List<Curve>();
                                        foreach (Curve c in temp)
                                        {
                                            if (c.IsClosed) circleList.Add(c);
                                            if (!c.IsClosed) lineList.Add(c);
                                        }

                                        double sumCircleLength = 0;
                                        foreach (Curve c in circleList) sumCircleLength += c.GetLength();
                                        double sumLineLength = 0;
                                        foreach(Curve c in lineList) sumLineLength += c.GetLength();
                                        // Whichever group has the larger total length is kept.
                                        // Example: a loop of 30 and tails of 10 and 15: 30 >= 25,
                                        // so the loop is kept and the tails go to finCrvs. With
                                        // tails of 20 and 20, the tails are joined and kept, and
                                        // the loop goes to finCrvs.
                                        if (sumCircleLength >= sumLineLength)
                                        {
                                            // With two closed pieces, as when a closed
                                            // figure-eight is split, the longer one is kept and
                                            // the shorter one goes to finCrvs.
                                            if(circleList.Count > 1)
                                            {
                                                if(circleList[0].GetLength()>= circleList[1].GetLength())
                                                {
                                                    trimmedCrv = circleList[0];
                                                    finCrvs.Add(circleList[1]);
                                                }
                                                else
                                                {
                                                    trimmedCrv = circleList[1];
                                                    finCrvs.Add(circleList[0]);
                                                }
                                            }
                                            if (circleList.Count == 1)
                                            {
                                                trimmedCrv = circleList[0];
                                                finCrvs.AddRange(lineList);
                                            }
                                        }
                                        if(sumCircleLength< sumLineLength)
                                        {
                                            if(lineList.Count > 1)
                                            {
                                                // The open pieces meet at the crossing point, so
                                                // joining them with preserved direction gives one
                                                // curve, and the first joined result is kept.
                                                trimmedCrv = Curve.JoinCurves(lineList, tolerance, true)[0];
                                                finCrvs.AddRange(circleList);
                                            }
                                            if(lineList.Count == 1)
                                            {
                                                trimmedCrv = lineList[0];
                                                finCrvs.AddRange(circleList);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // smooth is both a switch and the fit tolerance. Below 1 it makes a
                        // non-periodic closed curve; at 1 or above it makes a periodic one.
                        // Degree-1 curves are never refit, so polylines keep their corners. Closed
                        // results are reversed unless their orientation is reported
                        // counterclockwise.
                        if (trimmedCrv.Degree > 1 && smooth > 0 && trimmedCrv.IsClosed)
                        {
                            bool periodic = false;
                            if (smooth > 0 && smooth < 1) periodic = false;
                            if (smooth >=1) periodic = true;
                            Curve cid = Curve.CreatePeriodicCurve(trimmedCrv, periodic); // ensure the circle curve is a periodic
                            if(cid != null) trimmedCrv = cid;
                            if(trimmedCrv.ClosedCurveOrientation() != CurveOrientation.CounterClockwise) trimmedCrv.Reverse();
                        }
                        if (trimmedCrv.Degree > 1 && smooth > 0)
                        {
                            // Fit refits the curve at its own degree, using smooth as the fitting
                            // tolerance and 0 as the angle tolerance.
                            trimmedCrv = trimmedCrv.Fit(trimmedCrv.Degree, smooth, 0);
                        }
                        // Pieces in finCrvs go through the same treatment: closed ones are made
                        // periodic and counterclockwise, and open ones are refit.
                        for (int i = 0; i < finCrvs.Count; i++)
                        {
                            if (finCrvs[i].Degree > 1 && smooth > 0 && finCrvs[i].IsClosed)
                            {
                                bool periodic = false;
                                if (smooth > 0 && smooth < 1) periodic = false;
                                if (smooth >= 1) periodic = true;
                                Curve cid = Curve.CreatePeriodicCurve(finCrvs[i], periodic); // ensure the circle curve is a periodic
                                if (cid != null) finCrvs[i] = cid;
                                if (finCrvs[i].ClosedCurveOrientation() != CurveOrientation.CounterClockwise) finCrvs[i].Reverse();
                            }
                            if (finCrvs[i].Degree > 1 && smooth > 0 && !finCrvs[i].IsClosed)
                            {
                                finCrvs[i] = finCrvs[i].Fit(finCrvs[i].Degree, smooth, 0);
                            }
                        }

                        // fillet
                        if(filletRadius > 0)
                        {
                            // Corners are filleted using the document's absolute and angle
                            // tolerances; when filleting gives null, the unfilleted curve is kept.
                            Curve cf0 = Curve.CreateFilletCornersCurve(trimmedCrv, filletRadius, AbsoluteTol, AngleTol);
                            if (cf0 != null)
                            {
                                trimmedCrv = cf0;
                            }
                            for (int i = 0; i < finCrvs.Count; i++)
                            {
                                Curve cf1 = Curve.CreateFilletCornersCurve(finCrvs[i], filletRadius, AbsoluteTol, AngleTol);
                                if (cf1 != null)
                                {
                                    finCrvs[i] = cf1;
                                }
                            }
                        }


                    }
                    curve = trimmedCrv;

                    // split self-intersections recursively
                    if (recursive)
                    {
                        // The loop bound is read again each time, so pieces that the recursive
                        // calls append to finCrvs are visited in later iterations. Each piece is
                        // replaced by the curve its own call kept. A piece with no
                        // self-intersection comes back as an unchanged copy.
                        for (int i = 0; i < finCrvs.Count; i++)
                        {
                            Curve crv = finCrvs[i].DuplicateCurve();
                            List<Curve> crvList = new List<Curve>();
                            Curve trimmedCrv1;
                            List<Point3d> pts1;
                            CurveSplitSelfIntercation(crvList, crv, smooth, filletRadius, tolerance, recursive, out trimmedCrv1, out pts1);
                            finCrvs[i] = trimmedCrv1;
                            crv = trimmedCrv1;
                            if (crvList.Count > 0)
                                finCrvs.AddRange(crvList);
                        }
                    }

                    return true;
                }
            }
            
        }
        /// <summary>
        /// Works like the split method but returns only the curve that is kept, drops the other
        /// pieces and does not recurse. trimmedCrv starts as the input object itself, not a copy.
        /// If the curve is invalid or has no self-intersection, the caller therefore gets back the
        /// same curve it passed in.
        /// </summary>
        public bool CurveTrimSelfIntercation(Curve curve, double smooth, double filletRadius, double tolerance, out Curve trimmedCrv, out List<Point3d> pts)
        {
            trimmedCrv = curve;
            pts = new List<Point3d>();
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            double AbsoluteTol = doc.ModelAbsoluteTolerance;
            double AngleTol = doc.ModelAngleToleranceRadians;
            if (!curve.IsValid)
            {
                return false;
            }
            else
            {
                CurveIntersections curveInter = Intersection.CurveSelf(curve, tolerance);
                if (curveInter.Count == 0)
                {
                    return false;
                }
                else
                {
                    if (curveInter.Count > 0)
                    {
                        for (int i = 0; i < curveInter.Count; i++)
                        {
                            //record pt
                            if (curveInter[i].IsPoint)
                            {
                                CurveIntersections curveInter2 = Intersection.CurveSelf(trimmedCrv, tolerance);
                                if (curveInter2.Count > 0)
                                {
                                    Point3d pt = curveInter2[0].PointA;
                                    pts.Add(pt);

                                    // separate curve
                                    List<double> listParams = new List<double>();
                                    listParams.Add(curveInter2[0].ParameterA);
                                    listParams.Add(curveInter2[0].ParameterB);
                                    Curve[] temp = trimmedCrv.Split(listParams);
                                    if (temp.Length != 0)
                                    {
                                        List<Curve> circleList = new List<Curve>();
                                        List<Curve> lineList = new List<Curve>();
                                        foreach (Curve c in temp)
                                        {
                                            if (c.IsClosed) circleList.Add(c);
                                            if (!c.IsClosed) lineList.Add(c);
                                        }

                                        double sumCircleLength = 0;
                                        foreach (Curve c in circleList) sumCircleLength += c.GetLength();
                                        double sumLineLength = 0;
                                        foreach (Curve c in lineList) sumLineLength += c.GetLength();
                                        if (sumCircleLength >= sumLineLength)
                                        {
                                            if (circleList.Count > 1)
                                            {
                                                if (circleList[0].GetLength() >= circleList[1].GetLength())
                                                {
                                                    trimmedCrv = circleList[0];
                                                }
                                                else
                                                {
                                                    trimmedCrv = circleList[1];
                                                }
                                            }
                                            if (circleList.Count == 1)
                                            {
                                                trimmedCrv = circleList[0];
                                            }
                                        }
                                        if (sumCircleLength < sumLineLength)
                                        {
                                            if (lineList.Count > 1)
                                            {
                                                // The open pieces meet at the crossing, so joining
                                                // them gives a single curve; only the first result
                                                // of the join is kept.
                                                trimmedCrv = Curve.JoinCurves(lineList, tolerance, true)[0];
                                            }
                                            if (lineList.Count == 1)
                                            {
                                                trimmedCrv = lineList[0];
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (trimmedCrv.Degree > 1 && smooth > 0 && trimmedCrv.IsClosed)
                        {
                            bool periodic = false;
                            if (smooth > 0 && smooth < 1) periodic = false;
                            if (smooth >= 1) periodic = true;
                            Curve cid = Curve.CreatePeriodicCurve(trimmedCrv, periodic); // ensure the circle curve is a periodic
                            if (cid != null) trimmedCrv = cid;
                            if (trimmedCrv.ClosedCurveOrientation() != CurveOrientation.CounterClockwise) trimmedCrv.Reverse();
                        }
                        if (trimmedCrv.Degree > 1 && smooth > 0)
                        {
                            trimmedCrv = trimmedCrv.Fit(trimmedCrv.Degree, smooth, 0);
                        }

                        // fillet
                        if (filletRadius > 0)
                        {
                            Curve cf0 = Curve.CreateFilletCornersCurve(trimmedCrv, filletRadius, AbsoluteTol, AngleTol);
                            if (cf0 != null)
                            {
                                trimmedCrv = cf0;
                            }
                        }
                    }

                    return true;
                }
            }
        }
        /// <summary>
        /// Returns the control point locations of the curve's NURBS form in order, without their
        /// weights.
        /// </summary>
        public List<Point3d> ControlPoints(Curve curve)
        {
            List<Point3d> pts = new List<Point3d>();
            Rhino.Geometry.Collections.NurbsCurvePointList nurbspts = curve.ToNurbsCurve().Points;
            for(int i = 0;i < nurbspts.Count;i++)
            {
                Point3d pt = nurbspts[i].Location;
                pts.Add(pt);
            }
            return pts;
        }
        /// <summary>
        /// Replaces each control point location with the matching new point and keeps the old
        /// weights, so a rational curve keeps its weighting. The number of points must equal the
        /// control point count, or nothing changes and false is returned. On success, the ref
        /// argument points to the new NURBS curve.
        /// </summary>
        public bool RecreateByControlPoints(ref Curve curve, List<Point3d> ptListNew) 
        {
            NurbsCurve nc = curve.ToNurbsCurve();
            if (nc.Points.Count != ptListNew.Count) return false;
            for(int i = 0;i < nc.Points.Count;i++)
            {
                ControlPoint ptwt = nc.Points[i];
                ptwt = new ControlPoint(ptListNew[i],ptwt.Weight);
                nc.Points[i] = ptwt;
            }
            curve = nc;
            return true;

        }
        public List<Point3d> GrevillePoints(Curve curve)
        {
            List<Point3d> pts = new List<Point3d>();
            Rhino.Collections.Point3dList nurbspts = curve.ToNurbsCurve().GrevillePoints(false);
            for (int i = 0; i < nurbspts.Count; i++)
            {
                Point3d pt = nurbspts[i];
                pts.Add(pt);
            }
            return pts;
        }
        /// <summary>
        /// Moves the control points so that the curve's Greville points land on ptListNew. A count
        /// mismatch returns false and leaves the ref argument unchanged.
        /// </summary>
        public bool RecreateByGrevillePoints(ref Curve curve, List<Point3d> ptListNew)
        {
            NurbsCurve nc = curve.ToNurbsCurve();
            if (nc.GrevillePoints(false).Count != ptListNew.Count) return false;
            nc.SetGrevillePoints(ptListNew);
            curve = nc;
            return true;

        }
        /// <summary>
        /// Builds a non-rational periodic curve of the given degree that approximates the circle.
        /// The circle's NURBS form is raised in degree, and its Greville points become the control
        /// points of a periodic curve. That curve is then scaled in the circle plane's X and Y so
        /// that its half-extents equal the radius. Example: a half-width of 4.8 for radius 5 gives
        /// sx = 5 / 4.8.
        /// </summary>
        public Curve PeriodicCurveByCircle(Circle circle, int degree)
        {
            Plane pln = circle.Plane;
            NurbsCurve crv = circle.ToNurbsCurve();
            crv.IncreaseDegree(degree);
            List<Point3d> ptList = new DM_Curve().GrevillePoints(crv);
            NurbsCurve pcrv = NurbsCurve.Create(true, degree, ptList);
            // The bounding box is taken in circle-plane coordinates, so the box's X and Y follow
            // the plane axes, and scaling about the plane origin keeps the circle's center fixed.
            BoundingBox bbox = pcrv.GetBoundingBox(pln);
            double x = new Box(bbox).X.Length * 0.5;
            double y = new Box(bbox).Y.Length * 0.5;
            double sx = circle.Radius / x;
            double sy = circle.Radius / y;
            pcrv.Transform(Transform.Scale(pln, sx, sy, 1));
            return pcrv;

        }
        /// <summary>
        /// For each Greville point of refCurve, a line of length twice the radius is cast from the
        /// plane origin and cut with curveToRebuild, and the first hit becomes a control point of a
        /// new periodic curve of the same degree. Returns false at the first line that finds
        /// nothing, with the points found so far left in the list.
        /// </summary>
        public bool RebuildPeriodicCurve(Curve curveToRebuild, Plane curveCenterPlane, double curveRadius, Curve refCurve, out List<Point3d> pointsProjectOntoInputCurve, out Curve rebuildedCurve)
        {
            rebuildedCurve = null;
            pointsProjectOntoInputCurve = new List<Point3d>();
            Rhino.Collections.Point3dList pts_grev = refCurve.ToNurbsCurve().GrevillePoints(false);
            for (int i = 0; i < pts_grev.Count; i++)
            {
                // v points from the Greville point toward the origin, so the line leaves the
                // origin on the side away from that point. Example: origin (0,0,0) and point
                // (3,0,0) give a line toward (-2r,0,0).
                Vector3d v = curveCenterPlane.Origin - pts_grev[i]; // the direction of the line
                Line line = new Line(curveCenterPlane.Origin, v, 2 * curveRadius);
                bool b0 = new DM_Curve().CurveLineIntersetion(curveToRebuild, line, out List<Point3d> pts_curveLine, out List<double> curveParams);
                if (!b0) return false;
                Point3d pt = pts_curveLine[0];
                pointsProjectOntoInputCurve.Add(pt);
            }
            rebuildedCurve = NurbsCurve.Create(true, curveToRebuild.Degree, pointsProjectOntoInputCurve);
            return true;
        }
        /// <summary>
        /// Gives each curve new Greville points at its closest points to the Greville points of
        /// refCurve. A curve whose Greville count differs from the reference count is left
        /// unchanged, because the rebuild rejects it, and the method still returns true.
        /// </summary>
        public bool RebuildCurveListForLoft(List<Curve> curves, Curve refCurve)
        {
            List<Point3d> grevillePts = GrevillePoints(refCurve);
            for (int i = 0; i < curves.Count; i++)
            {
                List<Point3d> pts = new List<Point3d>();
                for (int j = 0; j < grevillePts.Count; j++)
                {
                    // find crv closest point
                    curves[i].ClosestPoint(grevillePts[j], out double t);
                    Point3d pt = curves[i].PointAt(t);
                    pts.Add(pt);
                }
                Curve crv = curves[i];
                RecreateByGrevillePoints(ref crv, pts);
                curves[i] = crv;
            }


            return true;
        }
        /// <summary>
        /// Approximate offset. Each Greville point is moved offsetDistance along its tangent
        /// rotated by -90 degrees about the plane normal, then the curve is rebuilt through the
        /// moved points. Example: with normal +Z and tangent (1,0,0), the move is toward (0,-1,0),
        /// which is outward at the bottom of a counterclockwise circle. Returns the input curve
        /// itself if it is invalid or a closest point fails.
        /// </summary>
        public Curve CurveOffsetLoose(Curve curve, Plane curvePlane, double offsetDistance)
        {

            if (!curve.IsValid) return curve;
            Curve crv = curve.DuplicateCurve();
            List<Point3d> pts = GrevillePoints(crv);
            List<Point3d> pts2 = new List<Point3d>();
            // offset greville points
            for (int i = 0; i < pts.Count; i++)
            {
                bool b = crv.ClosestPoint(pts[i], out double t);
                if (!b) return curve;
                // get greville point
                Point3d pt = crv.PointAt(t);
                // get greville tan
                Vector3d tan = crv.TangentAt(t);
                tan.Unitize();
                tan *= offsetDistance;
                tan.Rotate(-Math.PI * 0.5, curvePlane.Normal);
                pt += tan;
                pts2.Add(pt);

            }

            RecreateByGrevillePoints(ref crv, pts2);
            return crv;
        }
        /// <summary>
        /// Builds a regular polygon with n sides, where n is at least 3, whose edges are replaced
        /// by copies of customSeg. The segment is scaled so its width matches one edge and placed
        /// on the first edge. It is then rotated n times by 2 pi / n about the base origin, and the
        /// copies are joined. customSeg is transformed in place.
        /// </summary>
        public List<Curve> PolygonCustomSegment(Plane basePlane, double polygonRad, int polygonSegNum, Curve customSeg)
        {
            polygonSegNum = Math.Max(3, polygonSegNum);
            List<Curve> poly = new List<Curve>();
            // A degree-1 NURBS with polygonSegNum spans turns the circle into an inscribed
            // polygon, and exploding it gives one LineCurve for each edge.
            NurbsCurve polygon = new Circle(basePlane, polygonRad).ToNurbsCurve(1, polygonSegNum);
            List<Curve> polycrvs = new List<Curve>();
            bool b = new DM_Curve().CurveExplosion(polycrvs, polygon, true);
            Curve polycrv = polycrvs[0];
            Point3d polyStart = polycrv.PointAtStart;
            Point3d polyEnd = polycrv.PointAtEnd;
            Vector3d polyVec = polycrv.TangentAtEnd;
            // Rotating a vector ignores the center point, so this just turns the end tangent 90
            // degrees within the base plane, giving a direction perpendicular to the first edge.
            polyVec.Transform(Transform.Rotation(-Math.PI * 0.5, basePlane.Normal, polyEnd));

            // scale custom length, get custom length End pt
            BoundingBox b01 = customSeg.GetBoundingBox(true);
            Box box = new Box(b01);
            // The segment's height-to-width ratio fixes how far pt4 lies from the edge. Example: a
            // 4 by 1 segment on an edge of length 2 gives len0 = 0.5.
            double LWRatio = box.Y.Length / box.X.Length;
            double len0 = LWRatio * polycrv.GetLength();
            Point3d pt4 = polyEnd + polyVec * len0;
            // Uniform scaling about the box center makes the segment's width equal to the edge
            // length.
            customSeg.Transform(Transform.Scale(box.Center, (polycrv.GetLength() / box.X.Length)));
            b01 = customSeg.GetBoundingBox(true);
            // The segment, drawn in world XY, has its end mapped to the polygon edge start, with
            // the frame X axis toward the edge end.
            Plane pln1 = new Plane(customSeg.PointAtEnd, Vector3d.ZAxis);

            // move custom seg
            customSeg.Transform(Transform.PlaneToPlane(pln1, new Plane(polyStart, polyEnd, pt4)));
            // Example: 6 sides give a step of pi / 3, so the copies are rotated by 0, 60, ..., 300
            // degrees.
            double rotateStep = (2 * Math.PI) / Convert.ToDouble(polygonSegNum);
            List<Curve> polyCusSegList = new List<Curve>();
            for (int i = 0; i < polygonSegNum; i++)
            {
                Curve crv2 = customSeg.DuplicateCurve();
                crv2.Transform(Transform.Rotation(rotateStep * i, basePlane.Normal, basePlane.Origin));
                polyCusSegList.Add(crv2);
            }
            // Copies whose ends do not meet within the document tolerance stay apart, so the list
            // can hold more than one curve. Orientation is set to counterclockwise only when the
            // result is a single closed curve.
            poly = Curve.JoinCurves(polyCusSegList, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, true).ToList();
            if (poly.Count == 1)
            {
                if (poly[0].IsClosed)
                {
                    if (poly[0].ClosedCurveOrientation() == CurveOrientation.Clockwise)
                        poly[0].Reverse();
                }
            }
            return poly;

        }
        /// <summary>
        /// Builds a flat spiral from half-circle arcs whose radius changes linearly from r0 to r1,
        /// then lifts the control points step by step along the normal to spread it over length.
        /// Each pair of arcs makes one full turn, so turns counts half-turns. Example: turns = 4
        /// gives 5 points on each side and four arcs, making two revolutions. With an odd value,
        /// the last division is left out.
        /// </summary>
        public Curve CreateSpiral(Plane plane, double r0, double r1, double length, int turns)
        {
            //uses the rational arc feature of NURBS curves to create a set of full circles
            Line liner = new Line(plane.Origin + r0 * plane.XAxis, plane.Origin + r1 * plane.XAxis + 10 * plane.Normal);
            Line linel = new Line(plane.Origin - r0 * plane.XAxis, plane.Origin - r1 * plane.XAxis + 10 * plane.Normal);
            liner.ToNurbsCurve().DivideByCount(turns, true, out Point3d[] divPtR);
            linel.ToNurbsCurve().DivideByCount(turns, true, out Point3d[] divPtL);
            for (int i = 0; i < divPtR.Length; i++)
            {
                Point3d pt = divPtR[i];
                // Setting world Z to the origin's Z removes the 10-unit lift used to build the
                // lines. For a plane whose normal is world Z, this leaves the points in the plane.
                pt.Z = plane.OriginZ;
                divPtR[i] = pt;

                pt = divPtL[i];
                pt.Z = plane.OriginZ;
                divPtL[i] = pt;
            }
            PolyCurve pc = new PolyCurve();
            for (int i = 0; i < divPtR.Length - 2; i += 2)
            {
                // Each arc starts at one point with the given start tangent and ends at the next
                // point on the other side, so the arcs alternate between the right and left
                // points.
                Arc arc1 = new Arc(divPtR[i], plane.YAxis, divPtL[i + 1]);
                Arc arc2 = new Arc(divPtL[i + 1], -plane.YAxis, divPtR[i + 2]);
                pc.Append(arc1);
                pc.Append(arc2);
            }
            Curve spiral = pc.ToNurbsCurve();

            // distribute along z-dir
            List<Point3d> ptList0 = new DM_Curve().ControlPoints(spiral);
            // Control point i is raised by i times length divided by the number of control points.
            // Example: 9 points and a length of 18 give steps of 2, and the last point is raised
            // by 16.
            double dt = length / Convert.ToDouble(ptList0.Count);
            for (int i = 0; i < ptList0.Count; i++)
            {
                Point3d pt = ptList0[i];
                pt += i * dt * plane.Normal;
                ptList0[i] = pt;
            }
            new DM_Curve().RecreateByControlPoints(ref spiral, ptList0);
            return spiral;
        }
        /// <summary>
        /// Returns points on the curve at the sorted closest-point parameters of pts; these are the
        /// projections onto the curve, not the input points themselves. Example: closest parameters
        /// 0.8 and 0.2 give PointAt(0.2) and then PointAt(0.8). If any closest-point search fails,
        /// the input list is returned as it is.
        /// </summary>
        public List<Point3d> SortPtsAlongCurve(List<Point3d> pts, Curve curveRef)
        {
            Curve crv = curveRef.DuplicateCurve();
            crv.Domain = new Interval(0, 1);
            List<double> tList = new List<double>();
            double t = double.NaN;
            for (int i = 0; i < pts.Count; i++)
            {
                bool b = crv.ClosestPoint(pts[i], out t);
                if (!b) return pts;
                tList.Add(t);
            }
            List<double> tListOrderedByValue = tList.OrderBy(d => d).ToList();
            List<Point3d> pts_ordered = new List<Point3d>();
            for (int i = 0; i < pts.Count; i++)
            {
                Point3d pt = crv.PointAt(tListOrderedByValue[i]);
                pts_ordered.Add(pt);
            }

            return pts_ordered;

        }
        /// <summary>
        /// Control points are the input points followed by their mirror images in reverse order, so
        /// the curve runs out and back across the plane. Points within the squared tolerance of the
        /// plane are not mirrored, so no control point is doubled on the plane. The degree is
        /// capped at the number of points minus one.
        /// </summary>
        public Curve CurveByMirrorPoints(List<Point3d> pts, Plane mirrorPln, int degree, out List<Point3d> controlPoints)
        {
            controlPoints = new List<Point3d>();
            foreach (Point3d p in pts) controlPoints.Add(p);
            RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            double AbsoluteTol = doc.ModelAbsoluteTolerance;

            for (int i = pts.Count - 1; i >= 0; i--)
            {
                Point3d ptOnMirrorPln = mirrorPln.ClosestPoint(pts[i]);
                Vector3d vec = pts[i] - ptOnMirrorPln;
                if (vec.Length > AbsoluteTol * AbsoluteTol)
                {
                    // Subtracting the offset from the foot of the perpendicular reflects the point
                    // across the plane. Example: plane x = 0 and point (2,1,0) give (-2,1,0).
                    ptOnMirrorPln -= vec;

                    controlPoints.Add(ptOnMirrorPln);
                }
            }

            Curve nc = NurbsCurve.Create(false, Math.Min(controlPoints.Count - 1, degree), controlPoints);
            return nc;


        }
    }
}
