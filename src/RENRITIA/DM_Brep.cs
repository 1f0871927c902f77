/*
 * Builds, splits, lofts, measures and reshapes Rhino Breps and surfaces for a Grasshopper plug-in,
 * and turns bitmaps into relief surfaces. Every method takes its geometry as arguments, and
 * methods that need each other create fresh DM_Brep, DM_Curve, DM_Point, DM_Bitmap or DM_Math
 * instances on the spot. Several methods run Grasshopper components through Rhino.NodeInCode
 * (Isotrim, ControlPointLoft, Taper, FilletEdge) and read item 0 of branch {0} of the first output
 * tree. The static Loft(curves, degree) is the shared back end: the plane-guided loft, the
 * Greville and control-point rebuilds, both protrusions, the pipe clean-up, the relax step and the
 * bitmap reliefs all end by lofting a list of section curves through it. The relief path runs from
 * TrimmedSurfaceReliefAI, which paints an edge-and-hole mask into the image, to SurfaceReliefAI,
 * which clamps and blurs the image, and then to SurfaceRecreateByBitmapBrightness, which pushes a
 * sample grid along the surface normals by pixel brightness.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.NodeInCode;
using Rhino.Collections;

using Accord;
using Accord.Imaging;
using Accord.Imaging.Filters;
using Accord.Statistics;
using Accord.Statistics.Models.Regression.Linear;


#endregion

namespace RENRITIA
{
    /// <summary>
    /// This is the class for Brep operations.
    /// </summary>
    public class DM_Brep
    {
        #region members
        
        /// <summary>
        /// Brep held by an instance. Only the two-argument constructor or a direct set fills it;
        /// the methods below take their geometry as parameters instead.
        /// </summary>
        public Brep Brep { get; set; }
        /// <summary>
        /// Flag held with the Brep. It starts false and changes only through the two-argument
        /// constructor or a direct set.
        /// </summary>
        public bool Gp { get; set; } = false;        
                
        #endregion

        #region constructor
        
        /// Default constructor
        public DM_Brep() {}
        /// Constructor of Midpoint Derivative
        public DM_Brep(Brep brep, bool gp)
        {
            // Both arguments are stored as given, without validation. For the Brep this stores the
            // caller's reference, so later edits through either reference affect the same object.
            Brep = brep;
            Gp = gp;
        }

        #endregion

        #region methods
                       
        /// <summary>
        /// Basically same as Brep.CreatePlaneBrep(). Differs in the way of base plane as it's adjustable.
        /// </summary>
        /// <param name="flatBox"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public Brep FlatBoxBrep(Box flatBox, double tolerance)
        {
            // The rectangle reuses the box's plane and its X and Y intervals, so any offset of
            // those intervals from the plane origin carries over, and the box's Z interval is
            // ignored. Only the first planar Brep built from the closed rectangle outline is
            // returned.
            Rectangle3d rec = new Rectangle3d(flatBox.Plane, flatBox.X, flatBox.Y);
            Brep flatBrep = Brep.CreatePlanarBreps(rec.ToNurbsCurve(), tolerance)[0];
            return flatBrep;
        }

        public Brep FlatCutterBrep(Plane plane, double width, double height, double tolerance)
        {
            // Symmetric intervals centre the rectangle on the plane origin: width 4 and height 2
            // give X [-2, 2] and Y [-1, 1], so the cutter can be placed by its centre point and
            // oriented by the plane alone.
            Rectangle3d rectangle = new Rectangle3d(plane, new Interval(-width * 0.5, width * 0.5), new Interval(-height * 0.5, height * 0.5));
            Brep flatBrep = Brep.CreatePlanarBreps(rectangle.ToNurbsCurve(), tolerance)[0];
            return flatBrep;
        }

        /// <summary>
        /// Split a Brep by another Brep
        /// </summary>
        /// <param name="brep"></param>
        /// <param name="cutterList"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public List<Brep> BrepSplit(Brep brep, List<Brep> cutterList, double tolerance)
        {
            List<Brep> brepList = new List<Brep>();
            
            // Every cutter in the list takes part in one Split call, so the pieces come from all
            // cutters together and not from one cutter after another.
            Brep[] breps = brep.Split(cutterList, tolerance);

            // When nothing is cut, the result is an empty list, not a list holding the input Brep,
            // so callers must treat an empty list as "no split happened".
            if (breps.Length == 0) return brepList;

            foreach (Brep b in breps)
            {
                // Null or invalid pieces are dropped silently, so the result can hold fewer Breps
                // than Split produced.
                if (b != null && b.IsValid)
                {
                    // Shrinking the first face to its trimming edges cuts the underlying surface
                    // down to the piece, so later UV work on that face matches its visible extent.
                    b.Faces[0].ShrinkSurfaceToEdge();
                    // Inserting at index 0 reverses the order Split produced: pieces A, B, C come
                    // back as C, B, A.
                    brepList.Insert(0, b);
                }                    
            }
            return brepList;
        }

        /// <summary>
        /// Splits GH_Surface by passing lists of interval bounds to GH Isotrim, as Rhino.Geometry.Brep.Split() doesn't work for a Grasshopper type brep.
        /// </summary>
        /// <param name="srf"></param>
        /// <param name="lowLeftCornerX"></param>
        /// <param name="lowLeftCornerY"></param>
        /// <param name="upRightCornerX"></param>
        /// <param name="upRightCornerY"></param>
        /// <param name="tolerance"></param>
        /// <param name="largestSrf"></param>
        /// <returns></returns>
        public List<GH_Surface> BrepFaceSplit(GH_Surface srf, List<double> lowLeftCornerX, List<double> lowLeftCornerY, List<double> upRightCornerX, List<double> upRightCornerY, double tolerance, out GH_Surface largestSrf)
        {
            // Splits a trimmed Grasshopper surface with rectangular UV windows. It trims one patch
            // per window with Isotrim, turns each four-sided patch outline into a closed cutting
            // curve, splits the original with all of them, and returns every piece except the one
            // with the largest bounding box, which goes to largestSrf.
            List<GH_Surface> gHSrfList = new List<GH_Surface>();
            List<Brep> brepList = new List<Brep>();
            List<Curve> crvList = new List<Curve>();

            // check if list counts are equal
            if (!(lowLeftCornerX.Count == lowLeftCornerY.Count && upRightCornerX.Count == upRightCornerY.Count) || !(lowLeftCornerX.Count == upRightCornerX.Count))
            {
                // The four corner lists must all have the same length, one entry per window. For
                // example, three X lows with two Y lows end here: largestSrf is the untouched
                // input and the list is empty.
                largestSrf = srf;
                return gHSrfList;
            }      

            // make a list of Grasshopper Interval2D
            List<GH_Interval2D> intBoundsUV = new List<GH_Interval2D>();
            // Entry i pairs its lows and highs into one window. Lows (0, 0) and highs (0.5, 1)
            // give U [0, 0.5] and V [0, 1], read in the surface's own parameter domain as the
            // caller supplied it.
            for (int i = 0; i < lowLeftCornerX.Count; i++)
            {
                UVInterval interval2D = new UVInterval(new Interval(lowLeftCornerX[i], upRightCornerX[i]), new Interval(lowLeftCornerY[i], upRightCornerY[i]));
                intBoundsUV.Add(new GH_Interval2D(interval2D));
            }

            // split by individual interval2D as surface trims
            ComponentFunctionInfo isotrim = Components.FindComponent("Isotrim");
            string[] msgs;
            // Isotrim gets the surface and the whole list of windows, so one call produces one
            // trimmed patch per window. The warnings array is filled but not read.
            object[] result = isotrim.Evaluate(new object[] { srf, intBoundsUV }, true, out msgs);
            // The first component output is cast to a DataTree<object>; any other runtime type
            // ends in an InvalidCastException.
            DataTree<object> outTree = (DataTree<object>)result[0];

            // Only branch 0 is read, so all patches are expected in one branch. Null items are
            // skipped and the rest are cast to Brep.
            if (outTree != null && outTree.AllData().Count > 0)
            {
                foreach (object o in outTree.Branch(0))
                    if (o != null) brepList.Add((Brep)o);
            }

            // check if all breps are closed
            for (int i = 0; i < brepList.Count; i++)
            {
                // The 3D curves of each patch Brep make up its outline; a patch from a rectangular
                // UV window has four.
                BrepCurveList brepEdges = brepList[i].Curves3D;

                // Patches whose outline does not have exactly four 3D curves, for example where a
                // window falls partly off the surface, add no cutting curve.
                if (brepEdges.Count == 4)
                {
                    // The join tolerance is the square of the input: 0.01 gives 0.0001. Only the
                    // first joined curve is kept.
                    Curve crv = Curve.JoinCurves(brepEdges, tolerance * tolerance)[0];
      
                    // Only closed loops can cut a clean window out of the face, so open joins are
                    // dropped.
                    if (crv.IsClosed) crvList.Add(crv);
                }
            }

            // split original srf by all edges
            Brep[] splitted = srf.Value.Split(crvList, tolerance);
            // If the cutting loops split nothing, the caller gets the input as largestSrf and an
            // empty list, the same as for mismatched lists.
            if (splitted.Length == 0)
            {
                largestSrf = srf;
                return gHSrfList;
            }
            
            // output            
            // Pieces of a flat surface in a world plane all have a box volume of 0; their area
            // decides then.
            splitted = splitted.OrderByDescending(b => b.GetBoundingBox(true).Volume).ThenByDescending(b => b.GetArea()).ToArray();
            // After sorting, index 0 has the largest box volume, or the largest area among
            // zero-volume flat pieces. It becomes largestSrf unshrunk, so it keeps the original
            // surface extent.
            largestSrf = new GH_Surface(splitted[0]);
            // The loop starts at 1 so the largest piece is not repeated in the returned list.
            for (int i = 1; i < splitted.Length; i++)
            {
                // Each window piece is shrunk to its edges before wrapping, so its underlying
                // surface fits the cut-out patch.
                splitted[i].Faces[0].ShrinkSurfaceToEdge();
                gHSrfList.Add(new GH_Surface(splitted[i]));
            }

            return gHSrfList;
        }

        /// <summary>
        /// Lofts a list of curves to a Brep.
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static Brep Loft(List<Curve> curves, int degree)
        {
            // Lofts the sections and chooses the method by the requested degree and the degree of
            // the first curve. Degree 1 or less uses a straight loft; higher degrees use a loose
            // loft for degree-1 input and the Grasshopper ControlPointLoft component for degree 2
            // or more, with a loose loft as the fallback.
            Brep brep = null;

            // fail to keep knot
            if (degree <= 1)
            {
                // Straight loft with no start or end point and not closed; only the first Brep
                // returned is used.
                brep = Brep.CreateFromLoft(curves, Point3d.Unset, Point3d.Unset, LoftType.Straight, false)[0];
                // Transposing swaps the face's U and V. Every CreateFromLoft branch here does the
                // same, so code that reads Degree(1) or rebuilds curves from the result sees the
                // same layout whichever CreateFromLoft branch ran.
                brep.Faces[0].Transpose(true);
            }
            
            // with control point lofting added, all surfaces are with proper knot vector whenever possible to follow the original knot	
            if (degree > 1)
            {
                // Only the first section's degree is checked, so a list mixing degree-1 and
                // higher-degree curves is routed by curves[0] alone.
                if (curves[0].Degree == 1)
                {
                    // A loose loft keeps the control points of the degree-1 sections in place
                    // rather than interpolating through them.
                    brep = Brep.CreateFromLoft(curves, Point3d.Unset, Point3d.Unset, LoftType.Loose, false)[0];
                    brep.Faces[0].Transpose(true);
                }

                if (curves[0].Degree >= 2)
                {
                    // ControlPointLoft gets the curves and the requested degree. The first output
                    // tree is read below and the warnings array is not.
                    ComponentFunctionInfo controlPointLoft = Components.FindComponent("ControlPointLoft");
                    string[] msgs;
                    object[] loftingResult = controlPointLoft.Evaluate(new object[] { curves, degree }, true, out msgs);
                    DataTree<object> loftedTree = (DataTree<object>)loftingResult[0];

                    // Item 0 of path {0} is the lofted Brep; if the tree is null, brep stays null
                    // and the fallback below takes over.
                    if (loftedTree != null) brep = (Brep)loftedTree[new GH_Path(0), 0];
                }
            }

            // Runs when no branch above set brep, for example when the ControlPointLoft tree came
            // back null, so every path ends in a loose-lofted Brep.
            if (brep == null)
            {
                brep = Brep.CreateFromLoft(curves, Point3d.Unset, Point3d.Unset, LoftType.Loose, false)[0];
                brep.Faces[0].Transpose(true);
            }

            return brep;
        }

        /// <summary>
        /// Implemented control point lofting algorithm 
        /// </summary>
        /// <param name="planes"></param>
        /// <param name="crvs"></param>
        /// <param name="majorCrvIndex"></param>
        /// <param name="segmentDiv"></param>
        /// <param name="degree"></param>
        /// <param name="brep"></param>
        /// <returns></returns>
        public bool Loft(List<Plane> plns, List<Curve> crvs, int majorCrvIndex, int segmentDiv, int degree, out Brep brep)
        {
            // An empty Brep rather than null is the out value on every false return, so callers
            // get a non-null object even when they skip the flag check.
            brep = new Brep();

            // Either list being null fails the loft before any geometry work.
            if (plns == null || crvs == null) return false;
            if (plns.Count == 0 || crvs.Count == 0) return false;
            // Planes and curves pair by index, so their counts must match.
            if (plns.Count != crvs.Count) return false;

            // A single section is duplicated so the loft has two sections. This adds to the
            // caller's own lists, and the loop below also replaces their curves, so callers see
            // both changes.
            if (plns.Count == 1) plns.Add(plns[0]);
            if (crvs.Count == 1) crvs.Add(crvs[0]);

            // The major index is clamped into range: index 5 with three curves becomes 2, and -1
            // becomes 0.
            majorCrvIndex = Math.Max(0, Math.Min(crvs.Count - 1, majorCrvIndex));
            
            // The major curve sets the point layout that every other section is rebuilt to follow.
            Curve majorCurve = crvs[majorCrvIndex].ToNurbsCurve();

            List<Curve> crvsExploded = new List<Curve>();
            // DM_Curve.CurveExplosion fills crvsExploded with the segments of the major curve, so
            // each segment is rebuilt separately and its corners survive the rebuild.
            new DM_Curve().CurveExplosion(crvsExploded, majorCurve, true);

            // Length of the longest segment. The ordering only finds that maximum; the segment
            // list itself keeps its original order.
            double majorException = crvsExploded.OrderByDescending(s => s.GetLength()).ToList()[0].GetLength();

            for (int i = 0; i < crvsExploded.Count; i++)
            {
                int newDiv = Convert.ToInt32(crvsExploded[i].GetLength() / majorException * segmentDiv);
                // Each segment is rebuilt with segmentDiv points and the requested degree, so all
                // segments get the same point count whatever their length.
                NurbsCurve rebuildCrv = crvsExploded[i].Rebuild(segmentDiv, degree, true); //by experience, with inconsistent control point count, the curve seems to follow the control polygon more tightly			
                crvsExploded[i] = rebuildCrv;
            }

            RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;
            // The join below uses the active Rhino document's absolute tolerance, so the result
            // depends on the open document's settings rather than on a parameter.
            double tol = rhinoDoc.ModelAbsoluteTolerance;

            // Rebuilt segments are joined with the squared tolerance (0.01 gives 0.0001), keeping
            // their direction, and the first joined curve replaces the major curve in the caller's
            // list.
            majorCurve = Curve.JoinCurves(crvsExploded.ToArray(), tol * tol, true)[0];
            crvs[majorCrvIndex] = majorCurve;
            // These Greville points of the rebuilt major curve are the targets every section is
            // matched against.
            List<Point3d> grevillePoints = new DM_Curve().GrevillePoints(majorCurve);
            
            for (int i = 0; i < crvs.Count; i++)
            {
                List<Point3d> pts = new List<Point3d>();
                Curve crv = crvs[i].ToNurbsCurve();
                // Each section is moved from its own plane into the major curve's plane, so the
                // closest-point matching below takes place in one shared frame.
                crv.Transform(Transform.PlaneToPlane(plns[i], plns[majorCrvIndex]));

                List<double> cvTts = new List<double>();

                for (int j = 0; j < grevillePoints.Count; j++)
                {
                    // For each Greville point of the major curve, the nearest parameter on this
                    // section is recorded, one parameter per target.
                    crv.ClosestPoint(grevillePoints[j], out double t);
                    cvTts.Add(t);
                }

                //sort closestTs
                List<double> cvTsSorted = cvTts.OrderBy(d => d).ToList();

                // return points on the curve
                List<Point3d> cvPts = new List<Point3d>();
                for (int j = 0; j < grevillePoints.Count; j++)
                {
                    // Points are taken in the order of the Greville targets, not sorted by
                    // parameter, so point j on every section answers to Greville point j of the
                    // major curve.
                    Point3d cvPt = crv.PointAt(cvTts[j]);
                    cvPts.Add(cvPt);
                }

                // recreate curve with the points
                Curve recrv = majorCurve.DuplicateCurve();
                // A copy of the major curve is reshaped so its Greville points land on this
                // section's points, giving every section the major curve's degree, knots and point
                // count, which a clean loft needs.
                new DM_Curve().RecreateByGrevillePoints(ref recrv, cvPts);
                // The rebuilt section is moved back from the major plane to its own plane and
                // replaces the original in the list.
                recrv.Transform(Transform.PlaneToPlane(plns[majorCrvIndex], plns[i]));
                crvs[i] = recrv;
            }

            // The true result means the sections were prepared; the loft itself can still return a
            // fallback loose loft, and the flag does not reflect that.
            brep = Loft(crvs, degree);

            return true;
        }

        /// <summary>
        /// Basically same as Rhino.Geometry.Transform.Taper()
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="axis"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="flat"></param>
        /// <param name="infinite"></param>
        /// <param name="rigid"></param>
        /// <returns></returns>
        public GeometryBase Taper(GeometryBase geo, Line axis, double start, double end, bool flat, bool infinite, bool rigid)
        {
            // Runs the Grasshopper Taper component with the geometry, axis, start and end sizes
            // and the three flags, in that order.
            ComponentFunctionInfo taper = Components.FindComponent("Taper");
            string[] msgs;
            object[] result = taper.Evaluate(new object[] { geo, axis, start, end, flat, infinite, rigid }, true, out msgs);
            DataTree<object> geoTree = (DataTree<object>)result[0];

            // Item 0 of path {0} replaces the input; if the tree is null, the original geometry is
            // returned unchanged.
            if (geoTree != null) geo = (GeometryBase)geoTree[new GH_Path(0), 0];

            return geo;
        }

        /// <summary>
        /// Returns control points and control points tree contained within a surface.
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="cpList"></param>
        /// <param name="cpTree"></param>
        public void SurfaceControlPoints(Surface surface, out List<Point3d> cpList, out DataTree<Point3d> cpTree)
        {
            cpList = new List<Point3d>();
            cpTree = new DataTree<Point3d>();
            // Control points are read from a NURBS version of the surface, so any surface type
            // works.
            NurbsSurfacePointList ctrlPts = surface.ToNurbsSurface().Points;

            // V is the outer loop and U the inner one, so the flat list is stored row by row: with
            // CountU = 4, point (u = 1, v = 2) lands at index 2 × 4 + 1 = 9, and tree branch {v}
            // holds row v.
            for (int v = 0; v < ctrlPts.CountV; v++)
            {
                for (int u = 0; u < ctrlPts.CountU; u++)
                {
                    Point3d pt = ctrlPts.GetControlPoint(u, v).Location;
                    cpList.Add(pt);
                    cpTree.Add(pt, new GH_Path(v));
                }
            }
        }

        /// <summary>
        /// Returns control points tree contained within a Grasshopper surfaceTree structure
        /// </summary>
        /// <param name="surfaceTree"></param>
        /// <param name="cpTree"></param>
        public void SurfaceControlPoints(GH_Structure<GH_Surface> surfaceTree, out GH_Structure<GH_Point> cpTree)
        {
            cpTree = new GH_Structure<GH_Point>();
            GH_Structure<GH_Surface> branchesToUse = new GH_Structure<GH_Surface>();

            // Empty branches are left out so the loop below can read item 0 of every kept branch;
            // kept branches keep their original paths.
            for (int i = 0; i < surfaceTree.Branches.Count; i++)
                if (surfaceTree.Branches[i].Count != 0) branchesToUse.AppendRange(surfaceTree.Branches[i], surfaceTree.Paths[i]);

            for (int i = 0; i < branchesToUse.Branches.Count; i++)
            {
                Surface surface = null;
                // Only the first surface of each branch is converted; any further surfaces in a
                // branch are ignored.
                GH_Convert.ToSurface(branchesToUse.Branches[i][0], ref surface, GH_Conversion.Both);
                NurbsSurfacePointList ctrlPts = surface.ToNurbsSurface().Points;
                GH_Path path = branchesToUse.Paths[i];

                for (int v = 0; v < ctrlPts.CountV; v++)
                {
                    // The row index is added to the source path: branch {0;2} and row v = 1 give
                    // {0;2;1}, so every surface gets one sub-branch per control row.
                    GH_Path path2 = path.AppendElement(v);

                    for (int u = 0; u < ctrlPts.CountU; u++)
                    {
                        Point3d pt = ctrlPts.GetControlPoint(u, v).Location;
                        cpTree.Append(new GH_Point(pt), path2);
                    }
                }
            }
        }

        /// <summary>
        /// Returns surface constructing curves (or iso-curves with v constant) from a Rhino.Geometry.Surface
        /// </summary>
        /// <param name="surface"></param>
        /// <returns></returns>
        public List<Curve> SurfaceConstructingCurves(Surface surface)
        {
            List<Curve> crvList = new List<Curve>();
            // Only cpList is used below; it holds the control points row by row, as built by
            // SurfaceControlPoints.
            SurfaceControlPoints(surface, out List<Point3d> cpList, out DataTree<Point3d> cpTree);

            NurbsSurfacePointList ctrlPts = surface.ToNurbsSurface().Points;

            // The first edge curve of the surface's Brep is only a starting curve that
            // RecreateByControlPoints reshapes for each row.
            Curve crv = surface.ToBrep().DuplicateEdgeCurves(true)[0];
            
            for (int v = 0; v < ctrlPts.CountV; v++)
            {
                List<Point3d> pts = new List<Point3d>();

                for (int u = 0; u < ctrlPts.CountU; u++)
                {
                    // The index v + (CountU - 1) × v + u equals v × CountU + u. With CountU = 4, v
                    // = 2 and u = 1 it is 2 + 6 + 1 = 9, the same slot SurfaceControlPoints filled
                    // for that point.
                    pts.Add(cpList[v + (ctrlPts.CountU - 1) * v + u]);
                }

                // Each row of control points reshapes the curve, which is passed by ref; the
                // resulting curve is what gets added for that row.
                new DM_Curve().RecreateByControlPoints(ref crv, pts);
                crvList.Add(crv);
            }

            return crvList;
        }

        /// <summary>
        /// Recreate srf by moving control grid grid contained within a surface so as to change the shape.
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="cpList"></param>
        public void SurfaceRecreateByControlPoints(ref Surface surface, List<Point3d> cpList)
        {
            // The grid is edited on a NURBS version of the input, and the ref parameter receives
            // that edited surface at the end.
            NurbsSurface nSrf = surface.ToNurbsSurface();
            NurbsSurfacePointList ctrlPts = nSrf.Points;

            for (int v = 0; v < ctrlPts.CountV; v++)
            {
                for (int u = 0; u < ctrlPts.CountU; u++)
                {
                    // The list must hold at least CountU × CountV points in row order. The index v
                    // + (CountU - 1) × v + u is v × CountU + u, the same layout
                    // SurfaceControlPoints produces, so a list read there, moved and passed back
                    // here lines up point for point.
                    bool set = ctrlPts.SetPoint(u, v, cpList[v + (ctrlPts.CountU - 1) * v + u]);
                }
            }
            surface = nSrf;
        }

        /// <summary>
        /// Gets greville points and tree contained with a Rhino.Geometry.Surface
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="gpList"></param>
        /// <param name="gpTree"></param>
        public void SurfaceGrevillePoints(Surface surface, out List<Point3d> gpList, out DataTree<Point3d> gpTree)
        {
            gpList = new List<Point3d>();
            gpTree = new DataTree<Point3d>();
            // One constructing curve per V control row; each curve's Greville points become one
            // branch {i} and are also appended to the flat list in the same order.
            List<Curve> crvList = new DM_Brep().SurfaceConstructingCurves(surface);

            for (int i = 0; i < crvList.Count; i++)
            {
                List<Point3d> ptList = new DM_Curve().GrevillePoints(crvList[i]);

                for (int j = 0; j < ptList.Count; j++)
                {
                    gpList.Add(ptList[j]);
                    gpTree.Add(ptList[j], new GH_Path(i));
                }
            }
        }

        /// <summary>
        /// Gets greville points tree contained within a Grasshopper surfaceTree structure
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="gpTree"></param>
        public void SurfaceGrevillePoints(GH_Structure<GH_Surface> surface, out GH_Structure<GH_Point> gpTree)
        {
            gpTree = new GH_Structure<GH_Point>();
            GH_Structure<GH_Surface> branchesToUse = new GH_Structure<GH_Surface>();

            // Empty branches are dropped first so every kept branch has an item 0 to convert.
            for (int i = 0; i < surface.Branches.Count; i++)
                if (surface.Branches[i].Count != 0) branchesToUse.AppendRange(surface.Branches[i], surface.Paths[i]);

            for (int i = 0; i < branchesToUse.Branches.Count; i++)
            {
                Surface surface2 = null;
                // Only the first surface of each branch is converted to a Rhino surface.
                GH_Convert.ToSurface(branchesToUse.Branches[i][0], ref surface2, GH_Conversion.Both);
                List<Curve> crvList = new DM_Brep().SurfaceConstructingCurves(surface2);

                GH_Path path = branchesToUse.Paths[i];

                for (int j = 0; j < crvList.Count; j++)
                {
                    List<Point3d> ptList = new DM_Curve().GrevillePoints(crvList[j]);
                    // Row j of constructing curves becomes a sub-branch under the source path: {1}
                    // and j = 3 give {1;3}.
                    GH_Path path2 = path.AppendElement(j);

                    for (int k = 0; k < ptList.Count; k++)
                    {
                        Point3d pt = ptList[k];
                        gpTree.Append(new GH_Point(pt), path2);
                    }
                }
            }
        }

        /// <summary>
        /// Recreate srf by moving Greville grid grid contained within a Rhino.Geometry.Surface to change the shape, to return Brep and recreated constructing curves.
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="gpList"></param>
        /// <param name="crvList"></param>
        /// <returns></returns>
        public Brep SurfaceRecreateByGrevillePoints(Surface surface, List<Point3d> gpList, out List<Curve> crvList)
        {
            // get constructing curve list
            crvList = new DM_Brep().SurfaceConstructingCurves(surface);

            // move curves by move Greville points
            for (int i = 0; i < crvList.Count; i++)
            {
                List<Point3d> pts = new List<Point3d>();
                // The flat list is split evenly among the curves: 20 points and 4 curves give 5
                // per curve. A remainder is ignored.
                int count = gpList.Count / crvList.Count;

                for (int j = 0; j < count; j++)
                {
                    // The index i + (count - 1) × i + j equals i × count + j, so curve 2 with
                    // count 5 reads points 10 to 14.
                    pts.Add(gpList[i + (count - 1) * i + j]);
                }

                Curve crv = crvList[i];
                bool move = new DM_Curve().RecreateByGrevillePoints(ref crv, pts);

                // If any curve cannot take its points, the method returns null at once; crvList
                // then holds the curves already moved plus the untouched rest.
                if (!move) return null;

                crvList[i] = crv;
            }

            // re-brep
            Brep brep = Loft(crvList, surface.Degree(1));

            // The loft uses the original surface's degree in direction 1.
            return brep;
        }

        /// <summary>
        /// Recreate a Brep by moving control points to generate new constructing curves, and loft to get new Brep.
        /// </summary>
        /// <param name="originalCurves"></param>
        /// <param name="originalBrep"></param>
        /// <param name="ptTree"></param>
        /// <param name="curves"></param>
        /// <param name="brep"></param>
        /// <returns></returns>
        public bool BrepRecreateFromGrevillePoints(List<Curve> originalCurves, Brep originalBrep, DataTree<Point3d> ptTree, out List<Curve> curves, out Brep brep)
        {
            brep = null;
            curves = new List<Curve>();

            for (int i = 0; i < originalCurves.Count; i++)
            {
                NurbsCurve nCrv = originalCurves[i].ToNurbsCurve();
                // Branch i of the tree supplies the Greville points of curve i, so the tree needs
                // one branch per curve. The first failure returns false with curves partly filled
                // and brep null.
                bool set = nCrv.SetGrevillePoints(ptTree.Branch(i));
                if (!set) return false;
                curves.Add(nCrv);
            }

            // The loft degree comes from direction 1 of the first face, matching the layout Loft
            // produces by transposing.
            int degree = originalBrep.Faces[0].Degree(1);
            brep = Loft(curves, degree);

            return true;
        }

        /// <summary>
        /// Creates a Rhino.Geometry.Box with defined Plane, and adjustable corner point. 
        /// </summary>
        /// <param name="basePlane"></param>
        /// <param name="lengthX"></param>
        /// <param name="lengthY"></param>
        /// <param name="lengthZ"></param>
        /// <returns></returns>
        public Box CreateBoxBase(Plane basePlane, double lengthX, double lengthY, double lengthZ)
        {
            // X and Y are centred on the plane origin and Z starts at 0: lengths 10, 6 and 4 give
            // [-5, 5], [-3, 3] and [0, 4], so the plane marks the bottom centre of the box.
            Box box = new Box(basePlane,
                new Interval(-lengthX * 0.5, lengthX * 0.5),
                new Interval(-lengthY * 0.5, lengthY * 0.5),
                new Interval(0, lengthZ));
            return box;
        }

        /// <summary>
        /// Gets the difference of two breps. May have erroneous result when the Breps are not entirely overlaped.
        /// </summary>
        /// <param name="brepToCarve"></param>
        /// <param name="cutterBreps"></param>
        /// <param name="tolerance"></param>
        /// <param name="carvedBrep"></param>
        /// <returns></returns>
        public bool ComputeBooleanDifference(Brep brepToCarve, List<Brep> cutterBreps, double tolerance, out Brep carvedBrep)
        {
            // The input is duplicated, so the Brep passed in is never changed.
            carvedBrep = brepToCarve.DuplicateBrep();

            for (int i = 0; i < cutterBreps.Count; i++)
            {
                // Cutters are subtracted one after another, each from the result of the previous
                // step, and only the first piece of each result is kept. On a failed step the
                // method returns false with carvedBrep holding the last good result.
                Brep[] differenceBrep = Brep.CreateBooleanDifference(carvedBrep, cutterBreps[i], tolerance);
                if (differenceBrep == null || differenceBrep.Length == 0) return false;
                carvedBrep = differenceBrep[0];
            }
            return true;
        }

        /// <summary>
        /// Get cup volume, with 100% rounded output
        /// </summary>
        /// <param name="volBrep"></param>
        /// <returns></returns>
        public double ComputeCupVolume(Brep volBrep)
        {
            // Open or invalid Breps return NaN instead of a volume.
            if (!volBrep.IsValid || !volBrep.IsSolid) return Double.NaN;

            double volume = volBrep.GetVolume();
            // Rounds the raw volume, scales by 1/1000 and rounds again. Math.Round uses
            // round-half-to-even by default: 250400.6 becomes 250401, then 250.401, then 250, and
            // 2500 gives 2.5, which rounds to 2.
            volume = Math.Round(volume, 0);
            volume *= 0.001;
            volume = Math.Round(volume, 0);
            // The absolute value makes an inward-facing solid, whose volume comes out negative,
            // report the same amount.
            volume = Math.Abs(volume);
            return volume;
        }

        public List<double> ComputeCupVolumeParallel(List<Brep> breps)
        {
            // Non-solid Breps are filtered out first, so result index k belongs to the k-th solid
            // and not to the k-th input.
            breps = breps.Where(b => b.IsSolid).ToList();
            if (breps == null || breps.Count == 0) return null;
            List<double> result = new List<double>();

            // PLINQ computes volumes in parallel, and AsOrdered keeps them in the order of the
            // filtered list. The values are raw volumes, without the rounding and scaling of
            // ComputeCupVolume.
            result = breps.AsParallel().AsOrdered().Select(b => b.GetVolume()).ToList();

            return result;
        }

        /// <summary>
        /// Scale a brep and cut it by a box
        /// </summary>
        /// <param name="volBrep"></param>
        /// <param name="tz"></param>
        /// <param name="scale"></param>
        /// <param name="tolerance"></param>
        /// <param name="waterBrep"></param>
        /// <returns></returns>
        public bool CreateWaterBrep(Brep volBrep, double tz, double scale, double tolerance, out Brep waterBrep)
        {
            // An inward-facing solid is flipped in place, so the caller's Brep is changed before
            // it is copied.
            if (volBrep.SolidOrientation == BrepSolidOrientation.Inward) volBrep.Flip();

            waterBrep = volBrep.DuplicateBrep();

            // Splitting kinked faces on the copy gives the Boolean step below smooth faces to work
            // with.
            waterBrep.Faces.SplitKinkyFaces();

            // cojure a Brep
            if (waterBrep.GetVolume() < 0) waterBrep.Flip();

            // get min and max
            BoundingBox box = waterBrep.GetBoundingBox(false);
            // The copy is scaled uniformly about the centre of the box taken before scaling, so
            // scale 0.9 shrinks it toward its centre, leaving an inner shell.
            waterBrep.Transform(Transform.Scale(new Plane(box.Center, Vector3d.ZAxis), scale, scale, scale));

            // split to make the surface accurate
            double lift = box.PointAt(0.5, 0.5, tz).Z;

            // The cutting plane comes from a box built on the unscaled bounding box and is moved
            // along its normal by lift, the Z of the box point at fraction tz. For a box from Z 0
            // to 10 and tz 0.7, lift is 7.
            Plane plane = new Box(box).Plane;
            plane.Transform(Transform.Translation(plane.Normal * lift));
            // The cutting box is ten times the bounding box size in each direction, centred in X
            // and Y on the moved plane and rising from it, so it covers everything above the cut
            // height.
            Box cutBox = new DM_Brep().CreateBoxBase(plane, new Box(box).X.Length * 10, new Box(box).Y.Length * 10, new Box(box).Z.Length * 10);
            Brep baseBrep = Brep.CreateFromBox(cutBox);            

            // Subtracting that box keeps the part below the cut plane, the fill up to fraction tz.
            // Only the first resulting piece is used, and a failed subtraction returns false.
            Brep[] waterAndTable = Brep.CreateBooleanDifference(waterBrep, baseBrep, tolerance);
            if (waterAndTable == null || waterAndTable.Length == 0) return false;
            waterBrep = waterAndTable[0];            
            // Naked edges are joined within the tolerance so the result closes up where the cut
            // met the scaled faces.
            waterBrep.JoinNakedEdges(tolerance);
            
            return true;
        }

        /// <summary>
        /// Create a cylinder from the top center of a cup. Must make sure the base is perfect
        /// </summary>
        /// <param name="outerBtmBrep"></param>
        /// <param name="radius"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public Brep CreateTableBrep(Brep outerBtmBrep, double radius, double height)
        {
            BoundingBox box = outerBtmBrep.GetBoundingBox(false);
            // The base plane is at the bottom centre of the bounding box, lowered by height. With
            // a minimum Z of 0 and height 5, the capped cylinder runs from Z -5 to 0, directly
            // under the Brep.
            Plane plane = new Plane(box.PointAt(0.5, 0.5, 0) - new Vector3d(0, 0, height), Vector3d.ZAxis);
            Cylinder cylinder = new Cylinder(new Circle(plane, radius), height);
            Brep brep = Brep.CreateFromCylinder(cylinder, true, true);
            return brep;
        }

        /// <summary>
        /// Creates a Rhino.Geometry.Box with defined Plane, and locates the origin at the center of the box
        /// </summary>
        /// <param name="basePlane"></param>
        /// <param name="lengthX"></param>
        /// <param name="lengthY"></param>
        /// <param name="lengthZ"></param>
        /// <returns></returns>
        public Box CreateBoxCenter(Plane basePlane, double lengthX, double lengthY, double lengthZ)
        {
            // All three intervals are symmetric, so the plane origin is the centre of the box:
            // lengths 10, 6 and 4 give [-5, 5], [-3, 3] and [-2, 2].
            Box box = new Box(basePlane,
                new Interval(-lengthX * 0.5, lengthX * 0.5),
                new Interval(-lengthY * 0.5, lengthY * 0.5),
                new Interval(-lengthZ * 0.5, lengthZ * 0.5));
            return box;
        }

        /// <summary>
        /// Fillet a brep with a list of base curves
        /// </summary>
        /// <param name="brep"></param>
        /// <param name="refCurves"></param>
        /// <param name="radius"></param>
        /// <param name="blendType"></param>
        /// <param name="railType"></param>
        /// <param name="edgeLengthTolerence"></param>
        /// <param name="filletBrep"></param>
        /// <returns></returns>
        public bool BrepFillet(Brep brep, List<Curve> refCurves, double radius, BlendType blendType, RailType railType, double edgeLengthTolerence, out Brep filletBrep)
        {
            // Finds which edges of the Brep lie under the reference curves by comparing parameter
            // midpoints, then runs the FilletEdge component on those edge indices with one radius.
            filletBrep = null;

            // identify base curve to be filleted
            BrepEdgeList brepEdges = brep.Edges;
            List<int> idList = new List<int>();

            List<Curve> edgesRef = new List<Curve>();

            for (int i = 0; i < refCurves.Count; i++)
            {
                List<Curve> splitSimpleCurve = new List<Curve>();
                // Each reference curve is broken into simple segments first, so one polyline
                // reference can select several Brep edges.
                new DM_Curve().CurveExplosion(splitSimpleCurve, refCurves[i], true);
                edgesRef.AddRange(splitSimpleCurve);
            }

            for (int j = 0; j < edgesRef.Count; j++)
            {
                Curve curR = edgesRef[j].DuplicateCurve();
                // Setting the domain to [0, 1] makes t = 0.5 the parameter midpoint on both
                // curves. This is not the arc-length midpoint unless the curve is evenly
                // parameterised.
                curR.Domain = new Interval(0, 1);
                double t = 0.5;
                Point3d ptR = curR.PointAt(t);

                for (int i = 0; i < brepEdges.Count; i++)
                {
                    Curve curE = brepEdges[i].DuplicateCurve();
                    curE.Domain = new Interval(0, 1);
                    Point3d ptE = curE.PointAt(t);
                    // An edge matches when its midpoint lies within 0.001 of the segment's
                    // midpoint. The loop stops at the first match, so each segment picks at most
                    // one edge, and two segments on the same edge add its index twice.
                    if (ptE.DistanceTo(ptR) <= 0.001)
                    {
                        idList.Add(i);
                        break;
                    }
                }
            }

            // No matching edge means nothing to fillet, and the out Brep stays null.
            if (idList.Count == 0) return false;

            // fillet
            ComponentFunctionInfo filletEdge = Components.FindComponent("FilletEdge");
            string[] msgs = null;
            // FilletEdge gets the Brep, blend and rail types, the edge indices and a one-item
            // radius list, so every selected edge gets the same radius.
            object[] result = filletEdge.Evaluate(new object[] { brep, blendType, railType, idList, new List<double> { radius } }, true, out msgs);
            DataTree<object> filletTree = (DataTree<object>)result[0];
            // Item 0 of path {0} holds the filleted Brep.
            filletBrep = (Brep)filletTree[new GH_Path(0), 0];

            if (filletBrep == null) return false;
            return true;
        }

        /// <summary>
        /// Compare edges between brepA and brepB, returns closest edge
        /// </summary>
        /// <param name="brepA"></param>
        /// <param name="brepB"></param>
        /// <returns></returns>
        public Curve FindCurveCloseToBrep(Brep brepA, Brep brepB)
        {
            // Returns the 3D curve of brepA whose parameter midpoint lies nearest to brepB.
            // Squared distances give the same order as distances without a square root, and on a
            // tie the earlier curve wins.
            BrepCurveList brepListA_Crv = brepA.Curves3D;
            
            // the curves with the closest midpoints to the other brep is the curves to bridge
            int idCrv = 0;
            double minLength = Double.MaxValue;

            for (int i = 0; i < brepListA_Crv.Count; i++)
            {
                // The domain is reset so 0.5 is the parameter midpoint of each curve.
                brepListA_Crv[i].Domain = new Interval(0, 1);
                Point3d R = brepListA_Crv[i].PointAt(0.5);
                Point3d C = brepB.ClosestPoint(R);
                double squareLength = R.DistanceToSquared(C);               

                if (squareLength < minLength)
                {
                    minLength = squareLength;
                    idCrv = i;
                }
            }
            Curve crvClosest = brepListA_Crv[idCrv];
            
            return crvClosest;
        }

        /// <summary>
        /// Compare edges of brepA and brepB, returns closest edge
        /// </summary>
        /// <param name="brepA"></param>
        /// <param name="brepB"></param>
        /// <returns></returns>
        public BrepEdge FindEdgeCloseToBrep(Brep brepA, Brep brepB)
        {
            // Same search as FindCurveCloseToBrep, but over edges, so the result keeps its
            // topology link to brepA.
            BrepEdgeList brepListA_Crv = brepA.Edges;

            // the curves with the closest midpoints to the other brep is the curves to bridge
            int idCrv = 0;
            double minLength = Double.MaxValue;

            for (int i = 0; i < brepListA_Crv.Count; i++)
            {
                // The domain is reset so 0.5 is the parameter midpoint of each edge.
                brepListA_Crv[i].Domain = new Interval(0, 1);
                Point3d R = brepListA_Crv[i].PointAt(0.5);
                Point3d C = brepB.ClosestPoint(R);
                double squareLength = R.DistanceToSquared(C);

                if (squareLength < minLength)
                {
                    minLength = squareLength;
                    idCrv = i;
                }
            }
            BrepEdge edgeClosest = brepListA_Crv[idCrv];

            return edgeClosest;
        }

        /// <summary>
        /// Finds the lowest naked edge contained in a Brep
        /// </summary>
        /// <param name="basePlane"></param>
        /// <param name="brep"></param>
        /// <returns></returns>
        public Curve[] BrepBtmLoop(Plane basePlane, Brep brep)
        {
            // Only outer naked edges are taken (true, false), so boundaries of holes never count
            // as the bottom loop.
            Curve[] nakedEdges = brep.DuplicateNakedEdgeCurves(true, false);

            List<Curve> btmNakedEdge = new List<Curve>();
            double minHgt = Double.MaxValue;

            for (int i = 0; i < nakedEdges.Length; i++)
            {
                // The bounding box is taken in basePlane coordinates, so Center.Z measures height
                // along the plane normal and the plane can be tilted.
                BoundingBox bBox = nakedEdges[i].GetBoundingBox(basePlane);

                if (bBox.Center.Z < minHgt)
                {
                    minHgt = bBox.Center.Z;
                }
            }

            for (int i = 0; i < nakedEdges.Length; i++)
            {
                // Every edge within 0.1 of the lowest centre height counts as part of the bottom:
                // a lowest centre of 2.0 accepts edges up to 2.1. The 0.1 is in model units.
                if (nakedEdges[i].GetBoundingBox(basePlane).Center.Z <= minHgt + 0.1)
                {
                    btmNakedEdge.Add(nakedEdges[i]);
                }
            }

            // Closed bottom edges are preferred; open ones are used only when no closed edge
            // qualified, so that segments of a split bottom loop can still be joined.
            List<Curve> closed = new List<Curve>();
            for (int i = 0; i < btmNakedEdge.Count; i++)
                if (btmNakedEdge[i] != null)
                    if (btmNakedEdge[i].IsValid)
                        if (btmNakedEdge[i].IsClosed)
                        {
                            closed.Add(btmNakedEdge[i]);
                        }

            if (closed.Count == 0)
            {
                for (int i = 0; i < btmNakedEdge.Count; i++)
                    if (btmNakedEdge[i] != null)
                        if (btmNakedEdge[i].IsValid)
                            if (!btmNakedEdge[i].IsClosed)
                            {
                                closed.Add(btmNakedEdge[i]);
                            }
            }

            // Joining can return several curves, for example two separate bottom rings, so the
            // result is an array.
            Curve[] close = Curve.JoinCurves(closed);

            return close;
        }

        /// <summary>
        /// Gets top loop of a naked Brep based on if the the curve is closed
        /// </summary>
        /// <param name="basePlane"></param>
        /// <param name="brep"></param>
        /// <returns></returns>
        public Curve[] BrepTopLoop(Plane basePlane, Brep brep)
        {
            // The mirror of BrepBtmLoop: outer naked edges are measured along the normal of
            // basePlane, and every edge within 0.1 of the highest centre is kept.
            Curve[] nakedEdges = brep.DuplicateNakedEdgeCurves(true, false);

            List<Curve> btmNakedEdge = new List<Curve>();
            double maxHgt = double.MinValue;

            for (int i = 0; i < nakedEdges.Length; i++)
            {
                BoundingBox bBox = nakedEdges[i].GetBoundingBox(basePlane);

                if (bBox.Center.Z > maxHgt)
                {
                    maxHgt = bBox.Center.Z;
                }
            }

            for (int i = 0; i < nakedEdges.Length; i++)
            {
                // An edge counts as top when its centre is at least the highest centre minus 0.1:
                // a highest centre of 8.0 accepts edges from 7.9 upward.
                if (nakedEdges[i].GetBoundingBox(basePlane).Center.Z >= maxHgt - 0.1)
                {
                    btmNakedEdge.Add(nakedEdges[i]);
                }
            }

            // Closed edges are preferred here too, and open edges are joined only when no closed
            // one was found.
            List<Curve> closed = new List<Curve>();
            for (int i = 0; i < btmNakedEdge.Count; i++)
                if (btmNakedEdge[i] != null)
                    if (btmNakedEdge[i].IsValid)
                        if (btmNakedEdge[i].IsClosed)
                        {
                            closed.Add(btmNakedEdge[i]);
                        }

            if (closed.Count == 0)
            {
                for (int i = 0; i < btmNakedEdge.Count; i++)
                    if (btmNakedEdge[i] != null)
                        if (btmNakedEdge[i].IsValid)
                            if (!btmNakedEdge[i].IsClosed)
                            {
                                closed.Add(btmNakedEdge[i]);
                            }
            }

            Curve[] close = Curve.JoinCurves(closed);

            return close;
        }

        /// <summary>
        /// Use loft to create bridge of two separated Breps
        /// </summary>
        /// <param name="brepA"></param>
        /// <param name="brepB"></param>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <returns></returns>
        public Brep CreateBridgeBrep(Brep brepA, Brep brepB, out Curve curveA, out Curve curveB)
        {
            // Each Brep contributes the curve whose midpoint is nearest to the other Brep, giving
            // the two facing edges that the ruled surface spans.
            curveA = new DM_Brep().FindCurveCloseToBrep(brepA, brepB);
            curveB = new DM_Brep().FindCurveCloseToBrep(brepB, brepA);

            // Domains become [0, 1] so the quarter-point test below compares the same relative
            // positions on both curves.
            curveA.Domain = new Interval(0, 1);
            curveB.Domain = new Interval(0, 1);

            // If A's quarter point is farther from B's quarter point than from B's three-quarter
            // point, the curves run in opposite directions, and B is reversed so the ruled surface
            // does not twist.
            if (curveA.PointAt(0.25).DistanceTo(curveB.PointAt(0.25)) > curveA.PointAt(0.25).DistanceTo(curveB.PointAt(0.75))) curveB.Reverse();

            // The ruled surface joins matching parameters of the two curves with straight lines.
            NurbsSurface nSrf = NurbsSurface.CreateRuledSurface(curveA, curveB);

            return nSrf.ToBrep();
        }

        /// <summary>
        /// Explode by faces. Please perform before DM_Brep.CreatePavillion()
        /// </summary>
        /// <param name="brep"></param>
        /// <param name="splitKinkyFaces_ON"></param>
        public List<Brep> BrepExplode(Brep brep, bool splitKinkyFaces_ON)
        {
            // Kinked faces are split on the caller's Brep itself, so the input changes and its
            // face count can grow.
            if (splitKinkyFaces_ON) brep.Faces.SplitKinkyFaces();

            List<Brep> outputBrepList = new List<Brep>();

            for (int i = 0; i < brep.Faces.Count; i++)
            {
                BrepFace brepFace = brep.Faces[i];
                // Each face becomes its own single-face Brep, without meshes, so the result has
                // one Brep per face, in face order.
                Brep brep2 = brepFace.DuplicateFace(false);
                outputBrepList.Add(brep2);
            }

            return outputBrepList;
        }

        /// <summary>
        /// Get the size of bounding box
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <param name="direction"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public double GetBoundingBoxSize(BoundingBox boundingBox, int direction, double tolerance)
        {
            // NaN is returned for an invalid box or for a direction other than 0, 1 or 2.
            double length = Double.NaN;

            if (!boundingBox.IsValid) return length;

            // A Box built from the bounding box gives the X, Y and Z intervals whose lengths are
            // read below.
            Box bBox = new Box(boundingBox);

            // direction: X:0; Y:1; Z:2
            if (direction == 0)
            {
                length = bBox.X.Length;
            }

            if (direction == 1)
            {
                length = bBox.Y.Length;
            }

            if (direction == 2)
            {
                length = bBox.Z.Length;
            }

            // adjust the digits using the tolerance
            int num = tolerance.ToString().Length - 2;
            // The number of digits comes from the text length of the tolerance minus two: 0.001 is
            // "0.001", five characters, so 3 digits; 0.01 gives 2. A tolerance of 1 gives -1,
            // which is raised to 0.
            if (0 > num) num = 0;
            length = Math.Round(length, num);

            return length;
        }

        /// <summary>
        /// Create a Brep from a surface to a diamond pavilion-seat. Valid only when the surface is seam-closed along the U (crvs.Count) direction
        /// </summary>
        /// <param name="brepFace"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="ptTree"></param>
        /// <param name="btmSurface"></param>
        /// <param name="btmQuadSurfaces"></param>
        /// <param name="btmTriSurfaces"></param>
        /// <param name="pavilionSurfaces"></param>
        /// <param name="topQuadSurfaces"></param>
        /// <param name="topTriSurfaces"></param>
        /// <param name="topSurface"></param>
        /// <returns></returns>
        public bool CreateDiamondPavilion(BrepFace brepFace, int u, int v, double tolerance, out DataTree<Point3d> ptTree, out Brep btmSurface, out List<Brep> btmQuadSurfaces, out List<Brep> btmTriSurfaces, out List<Brep> pavilionSurfaces, out List<Brep> topQuadSurfaces, out List<Brep> topTriSurfaces, out Brep topSurface)
        {
            // Samples a grid of points on the face and builds diamond faceting from it: a bottom
            // cap polygon, bottom and top triangles or quads, pavilion diamonds between rows two
            // apart, and a top cap. Every out value starts empty so false returns hand back empty
            // lists and Breps.
            ptTree = new DataTree<Point3d>();
            btmSurface = new Brep();
            btmQuadSurfaces = new List<Brep>();
            btmTriSurfaces = new List<Brep>();
            pavilionSurfaces = new List<Brep>();
            topQuadSurfaces = new List<Brep>();
            topTriSurfaces = new List<Brep>();
            topSurface = new Brep();

            // The grid wraps around the U direction, so the face must be closed there.
            if (!brepFace.IsClosed(0)) return false;
            // Odd U counts are rejected before the clamp below, so u = 5 returns false while u = 4
            // is raised to 6.
            if (u % 2 == 1) return false;

            // main cycle
            u = Math.Max(6, u);
            // At least four rows are used, so indices such as v - 3 below are never negative.
            v = Math.Max(4, v);
            // Normalised domains let the grid be given as fractions of the face.
            brepFace.SetDomain(0, new Interval(0, 1));
            brepFace.SetDomain(1, new Interval(0, 1));

            // Loop counters are doubles so i / u and j / (v - 1) are real fractions rather than
            // integer divisions.
            for (double j = 0; j < v; j++)
            {
                GH_Path path = new GH_Path((int)j);

                for (double i = 0; i < u; i++)
                {
                    // U stops short of 1 so the closed seam is not sampled twice, while V covers
                    // both ends. With u = 6 and v = 4, U runs 0, 1/6, … 5/6 and V runs 0, 1/3,
                    // 2/3, 1, and branch {j} holds row j.
                    Point3d pt = brepFace.PointAt(i / u, j / (v - 1));
                    ptTree.Add(pt, path);
                }
            }

            // btm only
            List<Point3d> pts = new List<Point3d>();

            // Odd columns of row 0 form the bottom polygon: u = 6 gives columns 1, 3 and 5.
            for (int i = 1; i < ptTree.Branch(0).Count; i += 2)
            {
                pts.Add(ptTree[new GH_Path(0), i]);
            }

            // Column 1 is added again so the polyline closes before it becomes the planar cap.
            pts.Add(ptTree[new GH_Path(0), 1]);

            Polyline polyline = new Polyline(pts);
            Curve crv = polyline.ToNurbsCurve();
            // Only the first planar Brep from the closed polygon becomes the bottom cap.
            btmSurface = Brep.CreatePlanarBreps(crv, tolerance)[0];

            // Even row counts start with bottom triangles between rows 0 and 1 and alternate
            // pavilion diamonds upward.
            if (v % 2 == 0)
            {
                DataTree<Point3d> ptTree2 = new DataTree<Point3d>();

                // The loop runs for i = 0 only, so the triangles sit between rows 0 and 1.
                for (int i = 0; i < 1; i += 2)
                {
                    // j runs while j < u / 2 - 1: for u = 6 that is j = 0 and 1, giving triangles
                    // on row-0 columns 1 and 3 and columns 3 and 5, each tipped at row-1 columns 2
                    // and 4.
                    for (int j = 0; j < 0.5 * u - 1; j++)
                    {
                        Point3d pt1 = ptTree[new GH_Path(i), 2 * j + 1];
                        Point3d pt2 = ptTree[new GH_Path(i + 1), 2 * j + 2];
                        Point3d pt3 = ptTree[new GH_Path(i), 2 * j + 3];
                        ptTree2.Add(pt1, new GH_Path(j));
                        ptTree2.Add(pt2, new GH_Path(j));
                        ptTree2.Add(pt3, new GH_Path(j));
                        btmTriSurfaces.Add(Brep.CreateFromCornerPoints(pt1, pt2, pt3, tolerance));
                    }

                    // This triangle wraps across the seam, from column u - 1 through row-1 column
                    // 0 back to column 1, closing the ring.
                    Point3d pt3b = ptTree[new GH_Path(i), u - 1];
                    Point3d pt4 = ptTree[new GH_Path(i + 1), 0];
                    Point3d pt5 = ptTree[new GH_Path(i), 1];
                    ptTree2.Add(pt3b, new GH_Path(v - 1));
                    ptTree2.Add(pt4, new GH_Path(v - 1));
                    ptTree2.Add(pt5, new GH_Path(v - 1));
                    btmTriSurfaces.Add(Brep.CreateFromCornerPoints(pt3b, pt4, pt5, tolerance));
                }

                DataTree<Point3d> pavPts = new DataTree<Point3d>();

                // Diamonds span rows i to i + 2 with i = 0, 2, … below v - 2. Each one takes an
                // odd column on the outer rows and the even columns either side on the middle row.
                for (int i = 0; i < v - 2; i += 2)
                {
                    // i branches
                    for (int j = 0; j < 0.5 * u - 1; j++)
                    {
                        Point3d pt1 = ptTree[new GH_Path(i), 2 * j + 1];
                        Point3d pt2 = ptTree[new GH_Path(i + 1), 2 * j];
                        Point3d pt3 = ptTree[new GH_Path(i + 2), 2 * j + 1];
                        Point3d pt4 = ptTree[new GH_Path(i + 1), 2 * j + 2];

                        pavPts.Add(pt1, new GH_Path(j));
                        pavPts.Add(pt2, new GH_Path(j));
                        pavPts.Add(pt3, new GH_Path(j));
                        pavPts.Add(pt4, new GH_Path(j));

                        pavilionSurfaces.Add(Brep.CreateFromCornerPoints(pt1, pt2, pt3, pt4, tolerance));
                    }

                    // The wrap diamond uses columns u - 1 and u - 2 and column 0 of the middle
                    // row, closing the ring across the seam.
                    Point3d pt1b = ptTree[new GH_Path(i), u - 1];
                    Point3d pt2b = ptTree[new GH_Path(i + 1), u - 2];
                    Point3d pt3b = ptTree[new GH_Path(i + 2), u - 1];
                    Point3d pt4b = ptTree[new GH_Path(i + 1), 0];


                    pavPts.Add(pt1b, new GH_Path(v - 1));
                    pavPts.Add(pt2b, new GH_Path(v - 1));
                    pavPts.Add(pt3b, new GH_Path(v - 1));
                    pavPts.Add(pt4b, new GH_Path(v - 1));
                    pavilionSurfaces.Add(Brep.CreateFromCornerPoints(pt1b, pt2b, pt3b, pt4b, tolerance));
                }

                // The second set starts at row 1 and shifts one column, filling the gaps between
                // the first set. For v = 4 this loop does not run; for v = 6 it runs once, with i
                // = 1.
                for (int i = 1; i < v - 3; i += 2)
                {
                    // i + 1 branches
                    for (int j = 0; j < 0.5 * u - 1; j++)
                    {
                        Point3d pt1 = ptTree[new GH_Path(i), 2 * j + 2];
                        Point3d pt2 = ptTree[new GH_Path(i + 1), 2 * j + 1];
                        Point3d pt3 = ptTree[new GH_Path(i + 2), 2 * j + 2];
                        Point3d pt4 = ptTree[new GH_Path(i + 1), 2 * j + 3];

                        pavPts.Add(pt1, new GH_Path(j));
                        pavPts.Add(pt2, new GH_Path(j));
                        pavPts.Add(pt3, new GH_Path(j));
                        pavPts.Add(pt4, new GH_Path(j));
                        pavilionSurfaces.Add(Brep.CreateFromCornerPoints(pt1, pt2, pt3, pt4, tolerance));
                    }

                    // The wrap diamond of the shifted set uses column 0 on the outer rows and
                    // columns u - 1 and 1 on the middle row.
                    Point3d pt1b = ptTree[new GH_Path(i), 0];
                    Point3d pt2b = ptTree[new GH_Path(i + 1), u - 1];
                    Point3d pt3b = ptTree[new GH_Path(i + 2), 0];
                    Point3d pt4b = ptTree[new GH_Path(i + 1), 1];

                    pavPts.Add(pt1b, new GH_Path(v - 1));
                    pavPts.Add(pt2b, new GH_Path(v - 1));
                    pavPts.Add(pt3b, new GH_Path(v - 1));
                    pavPts.Add(pt4b, new GH_Path(v - 1));
                    pavilionSurfaces.Add(Brep.CreateFromCornerPoints(pt1b, pt2b, pt3b, pt4b, tolerance));
                }
            }

            // if v is odd in quantity...
            if (v % 2 == 1)
            {
                // Odd row counts start with a ring of bottom quads between rows 0 and 1 on the odd
                // columns.
                DataTree<Point3d> btmPts2 = new DataTree<Point3d>();

                // Runs once, for i = 0. Each quad takes columns 2j + 1 and 2j + 3 on rows 0 and 1.
                for (int i = 0; i < 1; i++)
                {
                    for (int j = 0; j < 0.5 * u - 1; j++)
                    {
                        Point3d pt1 = ptTree[new GH_Path(i), 2 * j + 1];
                        Point3d pt2 = ptTree[new GH_Path(i + 1), 2 * j + 1];
                        Point3d pt3 = ptTree[new GH_Path(i + 1), 2 * j + 3];
                        Point3d pt4 = ptTree[new GH_Path(i), 2 * j + 3];
                        btmPts2.Add(pt1, new GH_Path(j));
                        btmPts2.Add(pt2, new GH_Path(j));
                        btmPts2.Add(pt3, new GH_Path(j));
                        btmPts2.Add(pt3, new GH_Path(j));
                        btmQuadSurfaces.Add(Brep.CreateFromCornerPoints(pt1, pt2, pt3, pt4, tolerance));
                    }

                    // The closing quad links column u - 1 back to column 1 across the seam.
                    Point3d pt1b = ptTree[new GH_Path(i), u - 1];
                    Point3d pt2b = ptTree[new GH_Path(i + 1), u - 1];
                    Point3d pt3b = ptTree[new GH_Path(i + 1), 1];
                    Point3d pt4b = ptTree[new GH_Path(i), 1];
                    btmPts2.Add(pt1b, new GH_Path(v - 1));
                    btmPts2.Add(pt2b, new GH_Path(v - 1));
                    btmPts2.Add(pt3b, new GH_Path(v - 1));
                    btmPts2.Add(pt4b, new GH_Path(v - 1));
                    btmQuadSurfaces.Add(Brep.CreateFromCornerPoints(pt1b, pt2b, pt3b, pt4b, tolerance));
                }

                DataTree<Point3d> btmPts3 = new DataTree<Point3d>();

                // Runs once, for i = 1, placing triangles between rows 1 and 2 above the bottom
                // quads.
                for (int i = 1; i < 2; i++)
                {
                    for (int j = 0; j < 0.5 * u - 1; j++)
                    {
                        Point3d pt1 = ptTree[new GH_Path(i), 2 * j + 1];
                        Point3d pt2 = ptTree[new GH_Path(i + 1), 2 * j + 2];
                        Point3d pt3 = ptTree[new GH_Path(i), 2 * j + 3];
                        btmPts3.Add(pt1, new GH_Path(j));
                        btmPts3.Add(pt2, new GH_Path(j));
                        btmPts3.Add(pt3, new GH_Path(j));
                        btmTriSurfaces.Add(Brep.CreateFromCornerPoints(pt1, pt2, pt3, tolerance));
                    }

                    Point3d pt1b = ptTree[new GH_Path(i), u - 1];
                    Point3d pt2b = ptTree[new GH_Path(i + 1), 0];
                    Point3d pt3b = ptTree[new GH_Path(i), 1];
                    btmPts3.Add(pt1b, new GH_Path(v - 1));
                    btmPts3.Add(pt2b, new GH_Path(v - 1));
                    btmPts3.Add(pt3b, new GH_Path(v - 1));
                    btmTriSurfaces.Add(Brep.CreateFromCornerPoints(pt1b, pt2b, pt3b, tolerance));
                }

                DataTree<Point3d> pavPts2 = new DataTree<Point3d>();

                // For odd counts the diamonds start at row 1 because rows 0 and 1 are taken by the
                // bottom quads: v = 5 gives i = 1 only, spanning rows 1 to 3.
                for (int i = 1; i < v - 2; i += 2)
                {
                    // i branches
                    for (int j = 0; j < 0.5 * u - 1; j++)
                    {
                        Point3d pt1 = ptTree[new GH_Path(i), 2 * j + 1];
                        Point3d pt2 = ptTree[new GH_Path(i + 1), 2 * j];
                        Point3d pt3 = ptTree[new GH_Path(i + 2), 2 * j + 1];
                        Point3d pt4 = ptTree[new GH_Path(i + 1), 2 * j + 2];

                        pavPts2.Add(pt1, new GH_Path(j));
                        pavPts2.Add(pt2, new GH_Path(j));
                        pavPts2.Add(pt3, new GH_Path(j));
                        pavPts2.Add(pt4, new GH_Path(j));

                        pavilionSurfaces.Add(Brep.CreateFromCornerPoints(pt1, pt2, pt3, pt4, tolerance));
                    }

                    Point3d pt1b = ptTree[new GH_Path(i), u - 1];
                    Point3d pt2b = ptTree[new GH_Path(i + 1), u - 2];
                    Point3d pt3b = ptTree[new GH_Path(i + 2), u - 1];
                    Point3d pt4b = ptTree[new GH_Path(i + 1), 0];

                    pavPts2.Add(pt1b, new GH_Path(v - 1));
                    pavPts2.Add(pt2b, new GH_Path(v - 1));
                    pavPts2.Add(pt3b, new GH_Path(v - 1));
                    pavPts2.Add(pt4b, new GH_Path(v - 1));
                    pavilionSurfaces.Add(Brep.CreateFromCornerPoints(pt1b, pt2b, pt3b, pt4b, tolerance));
                }

                // The shifted set starts at row 2; for v = 5 the test 2 < 2 fails, so there is
                // none.
                for (int i = 2; i < v - 3; i += 2)
                {
                    // i + 1 branches
                    for (int j = 0; j < 0.5 * u - 1; j++)
                    {
                        Point3d pt1 = ptTree[new GH_Path(i), 2 * j + 2];
                        Point3d pt2 = ptTree[new GH_Path(i + 1), 2 * j + 1];
                        Point3d pt3 = ptTree[new GH_Path(i + 2), 2 * j + 2];
                        Point3d pt4 = ptTree[new GH_Path(i + 1), 2 * j + 3];

                        pavPts2.Add(pt1, new GH_Path(j));
                        pavPts2.Add(pt2, new GH_Path(j));
                        pavPts2.Add(pt3, new GH_Path(j));
                        pavPts2.Add(pt4, new GH_Path(j));
                        pavilionSurfaces.Add(Brep.CreateFromCornerPoints(pt1, pt2, pt3, pt4, tolerance));
                    }

                    Point3d pt1b = ptTree[new GH_Path(i), 0];
                    Point3d pt2b = ptTree[new GH_Path(i + 1), u - 1];
                    Point3d pt3b = ptTree[new GH_Path(i + 2), 0];
                    Point3d pt4b = ptTree[new GH_Path(i + 1), 1];

                    pavPts2.Add(pt1b, new GH_Path(v - 1));
                    pavPts2.Add(pt2b, new GH_Path(v - 1));
                    pavPts2.Add(pt3b, new GH_Path(v - 1));
                    pavPts2.Add(pt4b, new GH_Path(v - 1));
                    pavilionSurfaces.Add(Brep.CreateFromCornerPoints(pt1b, pt2b, pt3b, pt4b, tolerance));
                }
            }

            // triangle surfaces top
            DataTree<Point3d> topPts = new DataTree<Point3d>();
            List<Plane> topTrianglePlanes = new List<Plane>();

            // Runs once, for i = v - 3, giving the top triangles between rows v - 3 and v - 2.
            for (int i = v - 3; i < v - 2; i++)
            {
                for (int j = 0; j < 0.5 * u - 1; j++)
                {
                    Point3d pt1 = ptTree[new GH_Path(i), 2 * j + 2];
                    Point3d pt2 = ptTree[new GH_Path(i + 1), 2 * j + 1];
                    Point3d pt3 = ptTree[new GH_Path(i + 1), 2 * j + 3];
                    topPts.Add(pt1, new GH_Path(j));
                    topPts.Add(pt2, new GH_Path(j));
                    topPts.Add(pt3, new GH_Path(j));
                    topTriSurfaces.Add(Brep.CreateFromCornerPoints(pt1, pt2, pt3, tolerance));
                    // Each triangle's plane is built from its three corners and collected in a
                    // local list.
                    Plane topPavPlane = new Plane(pt1, pt2, pt3);
                    topTrianglePlanes.Add(topPavPlane);
                }

                // The wrap triangle pairs column 0 of row v - 3 with columns u - 1 and 1 of the
                // row above.
                Point3d pt1b = ptTree[new GH_Path(i), 0];
                Point3d pt2b = ptTree[new GH_Path(i + 1), u - 1];
                Point3d pt3b = ptTree[new GH_Path(i + 1), 1];
                topPts.Add(pt1b, new GH_Path(v - 1));
                topPts.Add(pt2b, new GH_Path(v - 1));
                topPts.Add(pt3b, new GH_Path(v - 1));
                topTriSurfaces.Add(Brep.CreateFromCornerPoints(pt1b, pt2b, pt3b, tolerance));
                Plane topPavPlane2 = new Plane(pt1b, pt2b, pt3b);
                topTrianglePlanes.Add(topPavPlane2);
            }

            // quad surfaces top
            DataTree<Point3d> topPts2 = new DataTree<Point3d>();

            // Runs once, for i = v - 2, giving quads between the last two rows on odd columns.
            for (int i = v - 2; i < v - 1; i++)
            {
                for (int j = 0; j < 0.5 * u - 1; j++)
                {
                    Point3d pt1 = ptTree[new GH_Path(i), 2 * j + 1];
                    Point3d pt2 = ptTree[new GH_Path(i + 1), 2 * j + 1];
                    Point3d pt3 = ptTree[new GH_Path(i + 1), 2 * j + 3];
                    Point3d pt4 = ptTree[new GH_Path(i), 2 * j + 3];
                    topPts2.Add(pt1, new GH_Path(j));
                    topPts2.Add(pt2, new GH_Path(j));
                    topPts2.Add(pt3, new GH_Path(j));
                    topPts2.Add(pt3, new GH_Path(j));
                    topQuadSurfaces.Add(Brep.CreateFromCornerPoints(pt1, pt2, pt3, pt4, tolerance));
                }

                // The closing quad links column u - 1 to column 1 across the seam.
                Point3d pt1b = ptTree[new GH_Path(i), u - 1];
                Point3d pt2b = ptTree[new GH_Path(i + 1), u - 1];
                Point3d pt3b = ptTree[new GH_Path(i + 1), 1];
                Point3d pt4b = ptTree[new GH_Path(i), 1];
                topPts2.Add(pt1b, new GH_Path(v - 1));
                topPts2.Add(pt2b, new GH_Path(v - 1));
                topPts2.Add(pt3b, new GH_Path(v - 1));
                topPts2.Add(pt4b, new GH_Path(v - 1));
                topQuadSurfaces.Add(Brep.CreateFromCornerPoints(pt1b, pt2b, pt3b, pt4b, tolerance));
            }

            // trim and top
            List<Point3d> pts2 = new List<Point3d>();

            // Odd columns of the last row, closed by repeating column 1, outline the planar top
            // cap, mirroring the bottom cap.
            for (int i = 1; i < ptTree.Branch(v - 1).Count; i += 2)
            {
                pts2.Add(ptTree[new GH_Path(v - 1), i]);
            }

            pts2.Add(ptTree[new GH_Path(v - 1), 1]);

            Polyline polyline2 = new Polyline(pts2);
            Curve crv2 = polyline2.ToNurbsCurve();
            topSurface = Brep.CreatePlanarBreps(crv2, tolerance)[0];

            return true;
        }

        /// <summary>
        /// Protrude a Rhino.Geometry.Brep from a closed Rhino.Geometry.Curve representing its base
        /// </summary>
        /// <param name="baseCrvPlane"></param>
        /// <param name="baseCurve"></param>
        /// <param name="crvCount"></param>
        /// <param name="iniOffsetFactor"></param>
        /// <param name="height"></param>
        /// <param name="cntOffsetFactor"></param>
        /// <param name="cntLift"></param>
        /// <param name="slopeFactor"></param>
        /// <param name="degree"></param>
        /// <param name="tolerance"></param>
        /// <param name="curves"></param>
        /// <param name="brepNoCenter"></param>
        /// <param name="brep"></param>
        /// <returns></returns>
        public bool BrepProtrude(Plane baseCrvPlane, Curve baseCurve, int crvCount, double iniOffsetFactor, double height, double cntOffsetFactor, double cntLift, double slopeFactor, int degree, double tolerance, out List<Curve> curves, out Brep brepNoCenter, out Brep brep)
        {
            // Lofts a stack of scaled, lifted copies of a closed base curve back to the base
            // curve, then caps the stack. Lift and scale follow per-curve factor lists.
            curves = null;
            brepNoCenter = null;
            brep = null;

            // shape error prevention
            if (!baseCurve.IsClosed) return false;

            // base crv must be planar, implemented curve planarisation
            Vector3d v = baseCrvPlane.Normal;
            // The caller's curve is used as is when it is already planar; otherwise it is
            // projected onto the base plane along the plane normal.
            Curve baseCurve2 = baseCurve;
            if (!baseCurve.IsPlanar()) baseCurve2 = new DM_Curve().ProjectionCurveToPlane(baseCurve, baseCrvPlane, v);

            // With no height and no lift there is nothing to loft, so the result is only the flat
            // cap and the single base curve.
            if (height == 0 && cntLift == 0)
            {
                brep = Brep.CreatePlanarBreps(baseCurve2, tolerance)[0];
                brepNoCenter = null;
                curves = new List<Curve> { baseCurve2 };
                return true;
            }

            // the two shape-makers
            iniOffsetFactor = Math.Max(cntOffsetFactor + 0.001, iniOffsetFactor); // errors when 0

            // The same factor seeds both X and Y scaling; the scale transform below uses only X
            // from this list and reuses it for Y.
            double offsetFactrX = iniOffsetFactor;
            double offsetFctrY = iniOffsetFactor;
            List<double> cntList = new List<double>();
            
            // create center cut factor list
            for (double i = 0; i < crvCount; i++)
            {
                double fctr = offsetFactrX;                

                // Factors step linearly from iniOffsetFactor down to cntOffsetFactor: three curves
                // with 1.0 and 0.5 give 1.0, 0.75, 0.5. With a single curve the factor stays at
                // iniOffsetFactor.
                if (crvCount > 1) fctr = offsetFactrX - (offsetFactrX - cntOffsetFactor) * i / Convert.ToDouble(crvCount - 1);

                cntList.Add(fctr);
            }

            // After reversing, the list runs 0.5, 0.75, 1.0, so the first curve is the smallest.
            cntList.Reverse();
                        
            List<double> vList = new List<double>();

            // create vertical factor list
            for (double i = 0; i < crvCount; i++)
            {
                // t is i / crvCount, so it never reaches 1. Four curves give t = 0, 0.25, 0.5 and
                // 0.75; with slopeFactor 0.5 the first three are lifted by height + cntLift and
                // the last by height alone.
                double t = i / Convert.ToDouble(crvCount);
                double vector;

                if (t > slopeFactor) vector = height;

                else vector = height + cntLift;

                vList.Add(vector);
            }

            // curves from bottom to top
            curves = new List<Curve>();

            for (int i = 0; i < crvCount; i++)
            {
                Curve crv = baseCurve2.DuplicateCurve();
                // Scaling is about the base plane origin, in plane X and Y only, so a curve not
                // centred on that origin moves sideways as it shrinks.
                crv.Transform(Transform.Scale(baseCrvPlane, cntList[i], cntList[i], 1)); // center-up
                // Each copy is moved along the plane normal by its entry in the lift list.
                crv.Transform(Transform.Translation(v * vList[i])); // lift, pass basePlane to CurveOffset() to get precise offset
                curves.Add(crv);
            }

            // add top cap or round relief to prevent sharp ending
            curves.Add(baseCurve);

            // With zero height, the last scaled copy would sit on top of the base curve, so it is
            // removed.
            if (height == 0) curves.RemoveAt(curves.Count - 2);
            
            // create protrusion
            if (degree <= 1) // fail to keep knot if degree = 1 in this implementation
            {
                // For degree 1 or less, a straight loft is used, and its kinked faces are split so
                // each flat facet becomes its own face.
                brep = Brep.CreateFromLoft(curves, Point3d.Unset, Point3d.Unset, LoftType.Straight, false)[0];
                brep.Faces.SplitKinkyFaces(tolerance, true);
            }
                // with control point lofting added, all surfaces are with proper knot vector whenever possible to follow the original knot
            else brep = Loft(curves, degree);
            
            // Only the straight loft can end here with null; the Loft helper falls back to a loose
            // loft.
            if (brep == null) return false;

            // brepNoCenter is copied before capping, so it is the open loft without the cap on
            // curves[0].
            brepNoCenter = brep.DuplicateBrep();

            // create bottom cap
            Brep baseCap = Brep.CreatePlanarBreps(curves[0], tolerance)[0];

            // The cap on the first curve, the smallest after the reversal above, is joined into
            // the loft to close that end.
            brep.Join(baseCap, tolerance, true);

            return true;
        }

        /// <summary>
        /// Protrude a Rhino.Geometry.Brep from a closed Rhino.Geometry.Curve representing its base, next to another Brep as reference
        /// </summary>
        /// <param name="baseCrvPlane"></param>
        /// <param name="baseCurve"></param>
        /// <param name="bodyBrep"></param>
        /// <param name="crvCount"></param>
        /// <param name="height"></param>
        /// <param name="cntOffsetFactor"></param>
        /// <param name="cntLift"></param>
        /// <param name="slopeFactor"></param>
        /// <param name="degree"></param>
        /// <param name="tolerance"></param>
        /// <param name="curves"></param>
        /// <param name="brepNoCenter"></param>
        /// <param name="brep"></param>
        /// <returns></returns>
        public bool BrepProtrude(Plane baseCrvPlane, Curve baseCurve, Brep bodyBrep, int crvCount, double height, double cntOffsetFactor, double cntLift, double slopeFactor, int degree, double tolerance, out List<Curve> curves, out Brep brepNoCenter, out Brep brep)
        {
            // Like the other BrepProtrude, but the X and Y scale factors come from sections of a
            // reference body. The base outline and a cut 0.1 units into the body give half-widths,
            // and a regression through them predicts the half-width at the protrusion height.
            curves = null;
            brepNoCenter = null;
            brep = null;

            // shape error prevention
            if (!baseCurve.IsClosed) return false;

            // base crv must be planar, implemented curve planarisation
            Vector3d v = baseCrvPlane.Normal;
            // A non-planar base curve is projected onto the base plane along its normal before it
            // is measured.
            Curve baseCurve2 = baseCurve;
            if (!baseCurve.IsPlanar()) baseCurve2 = new DM_Curve().ProjectionCurveToPlane(baseCurve, baseCrvPlane, v);

            // With no height and no lift, only the flat cap is returned.
            if (height == 0 && cntLift == 0)
            {
                brep = Brep.CreatePlanarBreps(baseCurve2, tolerance)[0];
                brepNoCenter = null;
                curves = new List<Curve> { baseCurve2 };
                return true;
            }

            // the shape-makers
            List<double> cntListX = new List<double>();
            List<double> cntListY = new List<double>();
            List<double> heightList = new List<double>();

            // create center cut factor list, by comparing the Extrusion and the Brep                      
            BoundingBox iniBbox = baseCurve2.GetBoundingBox(baseCrvPlane);
          
            // Half of the outline's X size in base-plane coordinates, rounded to the tolerance's
            // digit count, is the first X sample.
            double iniOffsetFactorX = new DM_Brep().GetBoundingBoxSize(iniBbox, 0, tolerance) * 0.5;
            cntListX.Add(iniOffsetFactorX);

            double iniOffsetFactorY = new DM_Brep().GetBoundingBoxSize(iniBbox, 1, tolerance) * 0.5;
            cntListY.Add(iniOffsetFactorY);

            List<double> zTransList = new List<double>();
            // The Z of the plane origin pairs with the first half-widths as the first regression
            // sample.
            zTransList.Add(baseCrvPlane.OriginZ);
            
            // The cut goes 0.1 model units into the body, below the base along the normal.
            double intervalFactor = 0.1; // 0.1 may be a proper interval number

            // look into the body to get cutting factor individually
            for (int i = 0; i < 1; i++)
            {
                // transform the base plane along its normal to cut the body                
                Plane shiftedPlane = baseCrvPlane;
                // The loop runs once, so the shifted plane sits at -0.1 × normal from the base
                // plane. Plane is a value type, so baseCrvPlane itself stays put.
                shiftedPlane.Transform(Transform.Translation(-v * ((i + 1) * intervalFactor)));
                zTransList.Add(shiftedPlane.OriginZ);

                // cut a curve profile out of the body with a shifted base plane
                Curve[] cutCrvs;
                Point3d[] pts;
                // Intersecting the body with the shifted plane gives the section whose size is
                // compared with the base outline.
                bool intCrv = Rhino.Geometry.Intersect.Intersection.BrepPlane(bodyBrep, shiftedPlane, tolerance, out cutCrvs, out pts);
                Curve cutCrv = baseCurve2;

                // Only the first section curve is used; without one, the base curve stands in and
                // the half-widths repeat.
                if (intCrv && cutCrvs.Length != 0) cutCrv = cutCrvs[0];

                // Record a same-length cutting factor with Bbox size.
                BoundingBox intBbox = cutCrv.GetBoundingBox(shiftedPlane);

                // Half of the section's X size, rounded the same way, is the second X sample.
                double cntOffsetFactorX = new DM_Brep().GetBoundingBoxSize(intBbox, 0, tolerance) * 0.5;
                cntListX.Add(cntOffsetFactorX);

                double cntOffsetFactorY = new DM_Brep().GetBoundingBoxSize(intBbox, 1, tolerance) * 0.5;
                cntListY.Add(cntOffsetFactorY);
            }
            
            // Transform a CenterOffsetFactor to control the curve protrusion
            Interval intervalX = new Interval(iniOffsetFactorX - height * 2, iniOffsetFactorX + height * 2);
            // The regression is searched within the initial half-width plus or minus twice the
            // height: half-width 5 and height 1 give [3, 7].
            Interval intervalY = new Interval(iniOffsetFactorY - height * 2, iniOffsetFactorY + height * 2);

            // Fit X and Y axis separately, so as to get the X and Y scaling factors separately.
            double normal_fctrX = 1;
            double normal_fctrY = 1;

            // Regression runs only when the X half-width changed by more than the tolerance
            // between the two samples; otherwise both scale factors stay 1.
            if (Math.Abs(cntListX[cntListX.Count - 1] - cntListX[cntListX.Count - 2]) > tolerance)
            {
                // DM_Math.PolynomialRegression gets the X half-widths against their Z values, the
                // target Z OriginZ - height, and the search interval. The Y call below does the
                // same with the Y half-widths.
                double intepol_fctrX = new DM_Math().PolynomialRegression(cntListX, zTransList, baseCrvPlane.OriginZ - height, intervalX,
                iterations: 100000,
                tolerance: tolerance);

                double intepol_fctrY = new DM_Math().PolynomialRegression(cntListY, zTransList, baseCrvPlane.OriginZ - height, intervalY,
                iterations: 100000,
                tolerance: tolerance);

                // Predicted half-widths become scale factors relative to the base: 3.0 predicted
                // against 4.0 initial gives 0.75.
                normal_fctrX = intepol_fctrX / iniOffsetFactorX;
                normal_fctrY = intepol_fctrY / iniOffsetFactorY;
            }

            // create center cut factor list
            List<double> cntListX2 = new List<double>();

            for (double i = 0; i < crvCount; i++)
            {
                double fctr = normal_fctrX;

                // As in the other overload, the factors step linearly from the fitted factor down
                // to cntOffsetFactor: 1, 0.75, 0.5 for three curves.
                if (crvCount > 1) fctr = normal_fctrX - (normal_fctrX - cntOffsetFactor) * i / Convert.ToDouble(crvCount - 1);

                cntListX2.Add(fctr);
            }

            // create center cut factor list
            List<double> cntListY2 = new List<double>();

            for (double i = 0; i < crvCount; i++)
            {
                double fctr = normal_fctrY;

                // The Y factors step the same way, from the fitted Y factor down to
                // cntOffsetFactor.
                if (crvCount > 1) fctr = normal_fctrY - (normal_fctrY - cntOffsetFactor) * i / Convert.ToDouble(crvCount - 1);

                cntListY2.Add(fctr);
            }
            
            List<double> vList = new List<double>();

            // create vertical factor list
            for (double i = 0; i < crvCount; i++)
            {
                // t = i / crvCount selects height + cntLift while t is at most slopeFactor, and
                // height alone above it.
                double t = i / Convert.ToDouble(crvCount);
                double vector;

                if (t > slopeFactor) vector = height;

                else vector = height + cntLift;

                vList.Add(vector);
            }

            // curves from bottom to top
            curves = new List<Curve>();

            for (int i = 0; i < crvCount; i++)
            {
                Curve crv = baseCurve2.DuplicateCurve();
                // X and Y are scaled separately about the plane origin, so the section narrows by
                // different amounts in the two plane directions.
                crv.Transform(Transform.Scale(baseCrvPlane, cntListX2[i], cntListY2[i], 1)); // center-up
                crv.Transform(Transform.Translation(v * vList[i])); // lift, pass basePlane to CurveOffset() to get precise offset
                // Inserting at index 0 reverses the build order, so the last-built curve, the one
                // scaled by cntOffsetFactor, comes first in the list.
                curves.Insert(0, crv);
            }

            // add top cap or round relief to prevent sharp ending
            curves.Add(baseCurve);

            // With zero height, the last scaled copy before the base curve is removed.
            if (height == 0) curves.RemoveAt(curves.Count - 2);
            
            // create protrusion
            if (degree <= 1)  // fail to keep knot if degree = 1 in this implementation
            {
                // Straight loft with kinked faces split, as in the other overload.
                brep = Brep.CreateFromLoft(curves, Point3d.Unset, Point3d.Unset, LoftType.Straight, false)[0];
                brep.Faces.SplitKinkyFaces(tolerance, true);
            }
            // with control point lofting added, all surfaces are with proper knot vector whenever possible to follow the original knot
            else brep = Loft(curves, degree);
            
            // The open loft is copied before the cap is joined.
            brepNoCenter = brep.DuplicateBrep();
            
            // create bottom cap
            Brep baseCap = Brep.CreatePlanarBreps(curves[0], tolerance)[0];            

            // The cap on curves[0], the smallest section, closes the protrusion at that end.
            brep.Join(baseCap, tolerance, true);

            return true;
        }

        /// <summary>
        /// Project edges of a Rhino.Geometry.Brep to a Rhino.Geometry.Plane
        /// </summary>
        /// <param name="brep"></param>
        /// <param name="projectPlane"></param>
        /// <returns></returns>
        public List<Curve> BrepEdgeProject(Brep brep, Plane projectPlane)
        {
            BrepEdgeList brepEdges = brep.Edges;
            // Each edge curve is projected onto the plane along the plane's normal, one result per
            // edge, in edge order.
            List<Curve> brepEdgesCrvs = brepEdges.Select(edge => edge.EdgeCurve).Select(curve => new DM_Curve().ProjectionCurveToPlane(curve, projectPlane, projectPlane.Normal)).ToList();
            return brepEdgesCrvs;
        }

        /// <summary>
        /// Project curves of a Rhino.Geometry.Brep to a Rhino.Geometry.Plane
        /// </summary>
        /// <param name="brep"></param>
        /// <param name="projectPlane"></param>
        /// <returns></returns>
        public List<Curve> BrepCurveProject(Brep brep, Plane projectPlane)
        {
            BrepCurveList brepCurves = brep.Curves3D;
            // The Brep's 3D curves are turned into NURBS curves before projection; the list order
            // follows Curves3D.
            List<Curve> brepCurvesNurb = brepCurves.Select(curve => curve.ToNurbsCurve()).Select(curve => new DM_Curve().ProjectionCurveToPlane(curve, projectPlane, projectPlane.Normal)).ToList();
            return brepCurvesNurb;
        }

        /// <summary>
        /// Trim a surface with all of its edges and return the incomplete-one.
        /// </summary>
        /// <param name="brepFace"></param>
        /// <param name="tolerance"></param>
        /// <param name="intsCrvs"></param>
        /// <param name="trimmedBreps"></param>
        /// <returns></returns>
        public bool BrepFaceTrimSelfIntersection(BrepFace brepFace, double tolerance, out Curve[] intsCrvs, out List<Brep> trimmedBreps)
        {
            // Splits the face's Brep with an offset copy of its own surface and keeps the group of
            // pieces, closed or open, with the larger total area.
            trimmedBreps = new List<Brep>();
            intsCrvs = null;
            if (!brepFace.IsValid)
            {
                // An invalid face returns its whole Brep and false.
                trimmedBreps.Add(brepFace.Brep);
                return false;
            }

            Brep[] splitBreps = null;

            // get potential intersection point on single surface brep
            if (brepFace.IsValid)
            {
                Surface srfOfSet = brepFace.DuplicateSurface();
                // The surface is offset by 0.1 model units, and that copy is the cutter, so it
                // meets the face where the face folds back on itself.
                srfOfSet = srfOfSet.Offset(0.1, tolerance);
                splitBreps = brepFace.Brep.Split(srfOfSet.ToBrep(), tolerance);
            }

            // split by surface-from-edge, take larger naked-edged breps
            if (splitBreps.Length == 0)
            {
                // No split pieces means no self-intersection was cut, so the original Brep comes
                // back with false.
                trimmedBreps.Add(brepFace.Brep);
                return false;
            }

            if (splitBreps.Length != 0)
            {
                List<Brep> splitBreps2 = new List<Brep>();
                List<Brep> splitBreps3 = new List<Brep>();

                for (int i = 0; i < splitBreps.Length; i++)
                {
                    // Each piece's first face is duplicated and shrunk so the closed-direction
                    // test below looks at the piece's own extent.
                    BrepFace trimFace = splitBreps[i].Faces[0].Duplicate() as BrepFace;
                    trimFace.ShrinkSurfaceToEdge();
                    // Pieces closed in either direction go to one group and fully open pieces to
                    // the other.
                    if (trimFace.IsClosed(0) || trimFace.IsClosed(1)) splitBreps2.Add(trimFace.Brep);
                    if (!trimFace.IsClosed(0) && !trimFace.IsClosed(1)) splitBreps3.Add(trimFace.Brep);

                    double areaClosed = 0;

                    foreach (Brep crv in splitBreps2)
                    {
                        // Area totals are recomputed over both groups each time a piece is added,
                        // so the group chosen after the last piece is the one returned.
                        double area = Math.Abs(AreaMassProperties.Compute(crv).Area);
                        areaClosed += area;
                    }

                    double areaOpen = 0;

                    foreach (Brep crv in splitBreps3)
                    {
                        double area = Math.Abs(AreaMassProperties.Compute(crv).Area);
                        areaOpen += area;
                    }

                    // Ties go to the closed group: areas of 12 and 12 choose the closed pieces.
                    if (areaClosed >= areaOpen)
                    {
                        trimmedBreps = splitBreps2;
                    }

                    if (areaClosed < areaOpen)
                    {
                        trimmedBreps = splitBreps3;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fix Rhino.Geometry.Brep created from Rhino.Geometry.Pipe but with corner shape error
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="pipeRail"></param>
        /// <param name="pipeSeam"></param>
        /// <param name="cornerSmooth"></param>
        /// <param name="filletRadius"></param>
        /// <param name="ribCount"></param>
        /// <param name="sameHeight"></param>
        /// <param name="tolerance"></param>
        /// <param name="cleanPipe"></param>
        /// <param name="frames"></param>
        /// <param name="ribs"></param>
        /// <param name="profiles"></param>
        /// <returns></returns>
        public bool BrepFacePipeCornerClean(Brep pipe, Curve pipeRail, double pipeSeam, double cornerSmooth, double filletRadius, double railOffset0, double railOffset1, int ribCount, double heightAdj, bool sameHeight, double tolerance, out Brep cleanPipe, out List<Plane> frames, out List<Curve> ribs, out List<Curve> profiles)
        {
            // Rebuilds a single-face pipe whose corners fold. Two trimmed profile curves along the
            // pipe give rib points, arcs through those points give circular ribs scaled to a
            // target height, and lofting the ribs yields the clean pipe. Every early return leaves
            // cleanPipe as the input.
            cleanPipe = pipe;
            frames = new List<Plane>();
            ribs = new List<Curve>();
            profiles = new List<Curve>();

            // Only open rails are handled.
            if (pipeRail.IsClosed)
            {
                return false;
            }

            // Non-planar rails are rejected.
            if (!pipeRail.IsPlanar())
            {
                // method not reliable 
                return false;
            }

            // The pipe must be a single face.
            if (pipe.Faces.Count > 1)
            {
                return false;
            }

            Surface srf = null;
            srf = pipe.Faces[0].DuplicateSurface();
            
            if (srf == null)
            {
                return false;
            }

            // A surface closed in neither direction is not a tube.
            if (!srf.IsClosed(0) && !srf.IsClosed(1))
            {
                return false;
            }

            // A surface closed in both directions is a torus-like shape, which this rebuild does
            // not handle.
            if (srf.IsClosed(0) && srf.IsClosed(1))
            {
                return false;
            }

            // Normalised domains let the seam and rib positions below be given as fractions.
            srf.SetDomain(0, new Interval(0, 1));

            srf.SetDomain(1, new Interval(0, 1));

            // When direction 1 is open, the surface is transposed so direction 1 is the closed way
            // around the pipe and direction 0 runs along it.
            bool swap = !srf.IsClosed(1);
            if(swap) srf = srf.Transpose();

            // Negative corner smoothing is treated as 0.
            if (cornerSmooth < 0) cornerSmooth = 0;
                          
            List<bool> trims = new List<bool>();

            if (!Double.IsNaN(pipeSeam))
            {
                // iteratively getting profile points
                if (pipeSeam < 0) pipeSeam = 0;
                // The seam is clamped to [0, 0.5] so seam + 0.5 stays inside the normalised
                // domain.
                if (pipeSeam > 0.5) pipeSeam = 0.5;

                // Two profiles run along the pipe at V = seam and V = seam + 0.5, on opposite
                // sides of the tube: seam 0.1 gives 0.1 and 0.6.
                for (double k = 0; k < 2; k++)
                {
                    List<Point2d> crvPts = new List<Point2d>();
                    crvPts.Add(new Point2d(0, pipeSeam + k * 0.5));
                    crvPts.Add(new Point2d(1, pipeSeam + k * 0.5));
                    NurbsCurve profile = srf.InterpolatedCurveOnSurfaceUV(crvPts, tolerance);
                    // DM_Curve.CurveTrimSelfIntercation trims each profile where it crosses itself
                    // and reports whether it did; the trimmed curve is kept either way.
                    bool trim = new DM_Curve().CurveTrimSelfIntercation(profile, cornerSmooth, filletRadius, tolerance, out Curve trimmedCurve, out List<Point3d> ptsCrv);
                    trims.Add(trim);
                    trimmedCurve.Domain = new Interval(0, 1);
                    profiles.Add(trimmedCurve);                    
                }

                // If neither profile needed trimming, the pipe has no corner to fix.
                if (!trims[0] && !trims[1])
                {
                    return false;
                }
            }

            // same goes with double edged pipe
            if (Double.IsNaN(pipeSeam))
            {
                // With no seam given, the profiles at V 0 and 0.5 are tried first.
                pipeSeam = 0;
                for (double k = 0; k < 2; k++)
                {
                    List<Point2d> crvPts = new List<Point2d>();
                    crvPts.Add(new Point2d(0, 0 + k * 0.5));
                    crvPts.Add(new Point2d(1, 0 + k * 0.5));
                    NurbsCurve profile = srf.InterpolatedCurveOnSurfaceUV(crvPts, tolerance);
                    bool trims2 = new DM_Curve().CurveTrimSelfIntercation(profile, cornerSmooth, filletRadius, tolerance, out Curve trimmedCrv, out List<Point3d> ptsCrv);
                    trims.Add(trims2);
                    trimmedCrv.Domain = new Interval(0, 1);
                    profiles.Add(trimmedCrv);
                }

                if (!trims[0] && !trims[1])
                {
                    trims.Clear();
                    profiles.Clear();
                    // If neither of those was trimmed, the pair at V 0.25 and 0.75 is tried, and
                    // the seam becomes 0.25 for the steps below.
                    pipeSeam = 0.25;

                    for (double k = 0; k < 2; k++)
                    {
                        List<Point2d> crvPts = new List<Point2d>();
                        crvPts.Add(new Point2d(0, 0.25 + k * 0.5));
                        crvPts.Add(new Point2d(1, 0.25 + k * 0.5));
                        NurbsCurve profile = srf.InterpolatedCurveOnSurfaceUV(crvPts, tolerance);
                        bool trims2 = new DM_Curve().CurveTrimSelfIntercation(profile, cornerSmooth, filletRadius, tolerance, out Curve trimmedCrv, out List<Point3d> ptsCrv);
                        trims.Add(trims2);
                        trimmedCrv.Domain = new Interval(0, 1);
                        profiles.Add(trimmedCrv);
                    }

                    if (!trims[0] && !trims[1])
                    {
                        return false;
                    }
                }
            }

            // trim pipe rail
            List<Curve> centerCrvList = new List<Curve>();

            // IsoCurve(1, k) varies in V at U = k, so k = 0 and 1 give the cross-section rings at
            // the two ends of the pipe. Each is trimmed to the half between the seam and seam +
            // 0.5.
            for (double k = 0; k < 2; k++)
            {
                Curve isocurve = srf.IsoCurve(1, k);
                Curve segCurve = isocurve.Trim(pipeSeam, pipeSeam + 0.5);
                centerCrvList.Add(segCurve);
            }

            // create rib params
            bool arc = centerCrvList[0].TryGetArc(out Arc arc1); // assume isoCrv at pipeSeam=0 to be the rib wher radius is required

            // The half ring at U = 0 must be an arc, because its radius sets the target rib
            // height.
            if (!arc)
            {
                return false;
            }

            double radius = arc1.Radius;
            // The radius is at least the tolerance, so the scale factors below never divide by
            // zero.
            radius = Math.Max(tolerance, radius);

            // evaluate plane of interest for single-ribbed surface projection
            pipeRail.Domain = new Interval(0, 1);
            // The rail's frame at its parameter midpoint is the plane in which the rail is offset.
            pipeRail.FrameAt(0.5, out Plane planeOfInterest);
            Point3d visiblePoint = planeOfInterest.Origin;
            visiblePoint += planeOfInterest.YAxis * 100.34; // opposite direction to minus plane Y axis
            
            RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;
            double tol = rhinoDoc.ModelAbsoluteTolerance;
            double ang = rhinoDoc.ModelAngleToleranceRadians;
            // The rail is turned into a polyline within the document's absolute and angle
            // tolerances, then into NURBS, and that is what the offsets use.
            NurbsCurve pipeRailNurb = pipeRail.ToPolyline(tol, ang, 0, 0).ToNurbsCurve();

            // offset the base curve, or outer rail curve
            Curve offsetCurve = pipeRail;
                        
            // A non-zero railOffset0 offsets the outer rail; zero keeps the rail itself.
            if (railOffset0 != 0)
            {
                offsetCurve = new DM_Curve().CurveOffsetLoose(pipeRailNurb, planeOfInterest, railOffset0);
            }

            offsetCurve.Domain = new Interval(0, 1);

            // offset the reference rail curve, or inner rail curve
            Curve refCurve = pipeRail;

            // railOffset1 offsets the inner rail the other way; zero keeps the rail itself.
            if (railOffset1 != 0)
            {
                refCurve = new DM_Curve().CurveOffsetLoose(pipeRailNurb, planeOfInterest, -railOffset1);
            }

            refCurve.Domain = new Interval(0, 1);

            // default rib count
            if (ribCount < 1) ribCount = srf.ToNurbsSurface().Points.CountU - 1;

            // A zero or negative ribCount defaults to one less than the U control point count; if
            // that is still below 1, the method gives up.
            if (ribCount < 1)
            {
                cleanPipe = pipe;
                return false;
            }

            // create rip params            
            List<double> t = new List<double>();
            double n = 0;
            t.Add(n);

            // Rib parameters step from 0 by 1 / ribCount: four ribs give 0, 0.25, 0.5, 0.75 and
            // 1.0, five parameters in all, so both ends get a rib.
            for (int i = 0; i < ribCount; i++)
            {
                n += 1 / Convert.ToDouble(ribCount);
                t.Add(n);
            }

            List<Point3d> pts0 = new List<Point3d>();

            for (int i = 0; i < t.Count; i++)
            {
                // Rib positions on the outer rail at each parameter.
                Point3d pt0 = offsetCurve.PointAt(t[i]);
                pts0.Add(pt0);
            }

            List<Point3d> pts1 = new List<Point3d>();

            for (int i = 0; i < t.Count; i++)
            {
                // Matching positions on the inner rail.
                Point3d pt1 = refCurve.PointAt(t[i]);
                pts1.Add(pt1);
            }

            // re-evaluate parameters on profile curve fro projection
            List<double> closestTs0 = new List<double>();

            for (int i = 0; i < pts0.Count; i++)
            {
                double t0 = 0;
                // Each outer-rail point is mapped to its nearest parameter on the first profile.
                profiles[0].ClosestPoint(pts0[i], out t0);
                closestTs0.Add(t0);
            }

            // Sorting keeps the rib points in order along the profile even where the closest-point
            // mapping jumps around a corner.
            List<double> closestTsSorted0 = closestTs0.OrderBy(d => d).ToList();

            // return sorted points on profile curve to measure intrinsic closest point information
            List<double> closestTs1 = new List<double>();

            for (int i = 0; i < pts0.Count; i++)
            {
                double t1 = 0;
                // Inner-rail points are mapped onto the second profile the same way.
                profiles[1].ClosestPoint(pts1[i], out t1);
                closestTs1.Add(t1);
            }

            List<double> closestTsSorted1 = closestTs1.OrderBy(d => d).ToList();
            
            // return sorted points on profile curve to measure intrinsic closest point information
            List<Circle> circles = new List<Circle>();

            for (int i = 0; i < t.Count; i++)
            {
                // Rib i joins the i-th sorted point on each profile.
                Point3d ribPt0 = profiles[0].PointAt(closestTsSorted0[i]);
                Point3d ribPt1 = profiles[1].PointAt(closestTsSorted1[i]);

                srf.ClosestPoint(ribPt0, out double uu, out double vv);
                // The pipe frame at the first rib point supplies the tangent for the arc below.
                srf.FrameAt(uu, vv, out Plane framePlane);
                frames.Add(framePlane);

                // arc and circle
                Arc ribArc = new Arc(ribPt0, framePlane.YAxis, ribPt1);
                // The full circle of the arc becomes the rib, so every rib is a complete ring.
                Circle circle = new Circle(ribArc.Plane, ribArc.Radius);
                circles.Add(circle);
                ribs.Add(circle.ToNurbsCurve());
            }

            // circle squash or squeeze to match target height, resample to match target rib count
            if (sameHeight)
            {
                // squash or squeeze for some equal-height ribs
                for (int i = 0; i < circles.Count; i++)
                {
                    // The same-height mode scales each ring in its plane's Y by radius / ring
                    // radius: target 2 and ring 4 give 0.5, squashing the ring to the target
                    // height.
                    double fctr = radius / circles[i].Radius;
                    ribs[i].Transform(Transform.Scale(circles[i].Plane, 1.0, fctr, 1.0));
                }
            }

            if (!sameHeight)
            {
                // squash or squeeze for height control
                for (int i = 0; i < circles.Count; i++)
                {
                    // heightAdj blends between no change and full squash. With target 2 and ring
                    // 4, heightAdj 0 gives factor 1, heightAdj 0.5 gives 2 / 3 ≈ 0.667, and
                    // heightAdj 1 gives 0.5.
                    double dif = circles[i].Radius - radius;
                    double fctrRadius = radius + dif * heightAdj;
                    double fctr = radius / fctrRadius;
                    ribs[i].Transform(Transform.Scale(circles[i].Plane, 1.0, fctr, 1.0));
                }
            }

            // loft ribs and uniform the division
            Surface loft = Loft(ribs, srf.Degree(0)).Faces[0].ToNurbsSurface();

            // The loft comes out already transposed, so it is transposed again only when the input
            // was not swapped, which brings it back to the input's layout.
            if(!swap) loft = loft.Transpose();

            cleanPipe = loft.ToBrep();

            return true;
        }

        /// <summary>
        /// Estimates a pixels-per-unit factor from the average size of a surface.
        /// </summary>
        /// <param name="surface"></param>
        /// <returns></returns>
        public double InPixelPreUnitFloat(Surface surface)
        {
            // Picks a sample density from the surface's mean size; larger surfaces get fewer
            // samples per unit. A mean size of 5 gives 35 - 10 / 5 = 33, 20 gives 5 + 100 / 20 =
            // 10, and 200 gives 1.2 + 90 / 200 = 1.65.
            double inPixelPreUnitFactor = 0;
            surface.GetSurfaceSize(out double x, out double y);
            double factor = (x + y) * 0.5;

            // Each range is tested on its own without else, and the ranges do not overlap, so
            // exactly one formula applies to any positive size.
            if (factor <= 5) inPixelPreUnitFactor = 35 - 10 / factor;
            if (factor > 5 && factor <= 10) inPixelPreUnitFactor = 15 + 100 / factor;
            if (factor > 10 && factor <= 50) inPixelPreUnitFactor = 5 + 100 / factor;
            if (factor > 50 && factor <= 100) inPixelPreUnitFactor = 2.2 + 100 / factor;
            if (factor > 100 && factor <= 250) inPixelPreUnitFactor = 1.2 + 90 / factor;
            if (factor > 250 && factor <= 500) inPixelPreUnitFactor = 1 + 10 / factor;
            if (factor > 500 && factor <= 1000) inPixelPreUnitFactor = 0.5 + 1 / factor;
            if (factor > 1000 && factor <= 2500) inPixelPreUnitFactor = 0.2 - 0.2 / factor;
            if (factor > 2500 && factor <= 5000) inPixelPreUnitFactor = 0.1 - 0.1 / factor;
            // Above 5000 units, the density approaches 0.05 from below: 10000 gives 0.05 -
            // 0.000005.
            if (factor > 5000) inPixelPreUnitFactor = 0.05 - 0.05 / factor;

            return inPixelPreUnitFactor;
        }

        /// <summary>
        /// Relax a surface. Designed for continuous edge.
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="collisionDistance"></param>
        /// <param name="angleLimit"></param>
        internal void SurfaceRelax(ref Surface surface, double collisionDistance, double angleLimit)
        {
            // Moves the Greville points of the surface's constructing curves with
            // DM_Point.Point3dRelax, rebuilds each curve from its moved points, and lofts them
            // back, transposing where needed so a closed direction is handled as direction 0.
            bool swap = false;

            if (surface.IsClosed(1) || surface.IsClosed(0)) // work-around only for cloed surface
            {
                if (surface.IsClosed(1))
                {
                    // A surface closed in direction 1 is transposed so its closed direction is 0
                    // for the curve work below.
                    surface = surface.Transpose().ToBrep().Faces[0];
                    swap = true;
                }
            }

            // get the status of closeness
            bool swapClosed = surface.IsClosed(0);

            // crvs
            List<Curve> crvList = new DM_Brep().SurfaceConstructingCurves(surface);
            // One constructing curve per V control row, so countV is the row count of the grid.
            int countV = crvList.Count;
            // The grid width comes from the first curve's Greville points, so all curves are
            // expected to have the same count.
            int countU = new DM_Curve().GrevillePoints(crvList[0]).Count; // not necessarily needed here            

            // pts
            List<Point3d> gpList = new List<Point3d>();
            for (int i = 0; i < crvList.Count; i++)
            {
                List<Point3d> gpList2 = new DM_Curve().GrevillePoints(crvList[i]);
                gpList.AddRange(gpList2);
            }

            // The flat list holds countU × countV points row by row. The empty list means no point
            // is held fixed during relaxation.
            new DM_Point().Point3dRelax(ref gpList, collisionDistance, countU, countV, new List<int>());

            // sorting
            for (int i = 0; i < countV; i++)
            {
                List<Point3d> newPts = new List<Point3d>();

                for (int j = 0; j < countU; j++)
                {
                    // Row i, column j is at j + i × countU: with countU 5, row 2 column 3 is index
                    // 13.
                    Point3d pt = gpList[j + i * countU];
                    newPts.Add(pt);
                }
                Curve crv = crvList[i];
                new DM_Curve().RecreateByGrevillePoints(ref crv, newPts);
                crvList[i] = crv;
            }

            Brep brep = Loft(crvList, surface.Degree(1));

            // A transposed input gets its face transposed back so the result matches the input's
            // layout.
            if (swap) brep.Faces[0].Transpose();

            surface = brep.Faces[0];
        }

        /// <summary>
        /// Project and subdivid a surface, sample closest targetPixel, and create a reliefed surface from source bitmap image.
        /// </summary>
        /// <param name="projectPlanes"></param>
        /// <param name="surface"></param>
        /// <param name="bitmapClamped"></param>
        /// <param name="inPixelsPreUnit"></param>
        /// <param name="degree"></param>
        /// <param name="depth"></param>
        /// <param name="crvList"></param>
        /// <returns></returns>
        internal Surface SurfaceRecreateByBitmapBrightnessUV(List<Plane> projectPlanes, Surface surface, Bitmap bitmapClamped, double inPixelsPreUnit, int degreeU, int degreeV, Rhino.Geometry.Interval depth, out List<Curve> crvList)
        {
            // Samples the surface on a grid sized by its real size times the sample density, moves
            // each sample along its normal by the brightness of the pixel at its world X and
            // negated Y, and lofts one open curve per row.
            Brep brep = null;
            crvList = new List<Curve>();
                        
            surface.GetSurfaceSize(out double a, out double b);

            // A surface 10 units wide at 3.5 samples per unit gives floor(35) = 35 samples in U.
            int sampNumU = Convert.ToInt32(Math.Floor((a * inPixelsPreUnit) - 0));
            
            int sampNumV = Convert.ToInt32(Math.Floor((b * inPixelsPreUnit) - 0));
                        
            surface.SetDomain(0, new Interval(0, 1));
            surface.SetDomain(1, new Interval(0, 1));

            // Converting to double keeps 1 / 35 from becoming the integer 0.
            double stepU = 1 / Convert.ToDouble(sampNumU);
            double stepV = 1 / Convert.ToDouble(sampNumV);
            
            // V runs 0 to sampNumV inclusive, so both V edges are sampled, while U stops one short
            // of the far edge.
            for (int v = 0; v < sampNumV + 1; v++)
            {
                List<Point3d> pts = new List<Point3d>();

                for (int u = 0; u < sampNumU; u++)
                {
                    surface.FrameAt(u * stepU, v * stepV, out Plane pl);
                    Point3d pt = pl.Origin;

                    // The pixel is read at the point's world X and minus its world Y, each rounded
                    // to an integer. The surface's position in world space therefore decides which
                    // pixel is read, and GetPixel throws for any point outside the bitmap.
                    Color color = bitmapClamped.GetPixel(Convert.ToInt32(pt.X), -Convert.ToInt32(pt.Y));
                    // Color.GetBrightness returns HSL lightness from 0 (black) to 1 (white).
                    double brightness = color.GetBrightness(); 
                    // Brightness maps linearly into the depth interval: depth [-1, 3] and
                    // brightness 0.5 give -1 + 4 × 0.5 = 1.
                    double vector = depth.Length * brightness + depth.T0;

                    Vector3d dir = pl.Normal;

                    if (projectPlanes.Count != 0)
                    {
                        for (int j = 0; j < projectPlanes.Count; j++)
                        {
                            // Each valid plane projects the move direction onto itself in turn, so
                            // the offset can be limited to a plane; Plane.Unset and invalid planes
                            // are skipped.
                            if (projectPlanes[j] != Plane.Unset && projectPlanes[j].IsValid) dir.Transform(Transform.PlanarProjection(projectPlanes[j]));
                        }
                    }

                    pt += dir * vector;
                    pts.Add(pt);
                }
                // Each row becomes an open NURBS curve of degree U through the moved points as
                // control points.
                Curve crv = NurbsCurve.Create(false, degreeU, pts);
                crvList.Add(crv);
            }

            brep = Loft(crvList, degreeV);

            return brep.Faces[0];
        }

        /// <summary>
        /// Project and subdivid a surface, sample closest targetPixel, and create a reliefed surface from source bitmap image.
        /// </summary>
        /// <param name="projectPlanes"></param>
        /// <param name="surface"></param>
        /// <param name="bitmapClamped"></param>
        /// <param name="inPixelsPreUnit"></param>
        /// <param name="degree"></param>
        /// <param name="depth"></param>
        /// <param name="crvList"></param>
        /// <returns></returns>
        internal Surface SurfaceRecreateByBitmapBrightness(List<Plane> projectPlanes, Surface surface, Bitmap bitmapClamped, double inPixelsPreUnit, int degreeU, int degreeV, Rhino.Geometry.Interval depth, bool depthRemap, bool[] edgeLockESWN, bool[] edgeAlignESWN, double[] alignHgtESWN, double[] alignDistESWN, bool moveSeamTo0, double seamTol, double collisionDistance, out List<Curve> crvList)
        {
            // Builds a relief surface from pixel brightness on a (sampNumU + 1) × (sampNumV + 1)
            // grid. Each grid point moves along its normal by brightness, either raw or remapped
            // to the depth range, with edge bands forced to fixed heights or locked at zero. The
            // grid is optionally relaxed, turned into row curves, and lofted.
            Brep brep = null;
            crvList = new List<Curve>();

            // work-around only for cloed surface
            bool transposed = false;

            if (surface.IsClosed(1) || surface.IsClosed(0))
            {
                if (surface.IsClosed(1))
                {
                    // A surface closed in direction 1 is transposed so the closed rows run in U,
                    // which the periodic curves below need.
                    surface = surface.Transpose().ToBrep().Faces[0];
                    transposed = true;
                }
            }

            bool closed = surface.IsClosed(0);

            surface.GetSurfaceSize(out double a, out double b);

            int sampNumU = 0;

            // A closed surface gets one U sample fewer because its last column falls on the seam
            // and is dropped later: width 10 at 3 per unit gives 29 instead of 30.
            if (closed) sampNumU = Convert.ToInt32(Math.Floor((a * inPixelsPreUnit) - 1));
            if (!closed) sampNumU = Convert.ToInt32(Math.Floor((a * inPixelsPreUnit) - 0));

            int sampNumV = Convert.ToInt32(Math.Floor((b * inPixelsPreUnit) - 0));
            
            surface.SetDomain(0, new Interval(0, 1));
            surface.SetDomain(1, new Interval(0, 1));
            
            double stepU = 1 / Convert.ToDouble(sampNumU);
            // Converting to double keeps the steps from being integer divisions.
            double stepV = 1 / Convert.ToDouble(sampNumV);

            // CoordinatesUV
            if (closed) bitmapClamped = new Bitmap(bitmapClamped, bitmapClamped.Width, bitmapClamped.Height + 1);
            // The image is stretched one pixel larger in each sampled direction so the last column
            // and row, u = sampNumU and v = sampNumV, still land inside it. The closed case skips
            // the width because its last column is the dropped seam.
            if (!closed) bitmapClamped = new Bitmap(bitmapClamped, bitmapClamped.Width + 1, bitmapClamped.Height + 1);

            // Integer pixel steps: a width of 301 with 30 samples gives 10, so column 30 reads x =
            // 300, the last pixel.
            int stepPixelU = bitmapClamped.Width / sampNumU;
            // Rows are read from (sampNumV - v) × step, so v = 0 reads the bottom of the image.
            // This flips between the top-down image rows and the upward V direction.
            int stepPixelV = bitmapClamped.Height / sampNumV;            

            // depthRemap
            if (depthRemap)
            {
                // Every brightness is collected first, so the minimum and maximum for the remap
                // are known before any point moves.
                List<double> vList = new List<double>();

                for (int v = 0; v < sampNumV + 1; v++)
                {
                    for (int u = 0; u < sampNumU + 1; u++)
                    {
                        // Same pixel layout as the offset pass below, one value per grid point,
                        // row by row.
                        Color color = bitmapClamped.GetPixel(u * stepPixelU, (sampNumV - v) * stepPixelV);
                        double brightness = color.GetBrightness();
                        vList.Add(brightness);
                    }
                }

                double vMin = vList.Min();
                double vMax = vList.Max();
                // The out list is cleared before the rows are rebuilt.
                crvList.Clear();

                // offset points
                List<Point3d> pts = new List<Point3d>();
                List<int> fixedPts = new List<int>();

                for (int v = 0; v < sampNumV + 1; v++)
                {
                    for (int u = 0; u < sampNumU + 1; u++)
                    {
                        surface.FrameAt(u * stepU, v * stepV, out Plane pl);
                        Point3d pt = pl.Origin;

                        // remapped distance
                        double vector = 0.0;

                        // If every sample has the same brightness, the remap would divide by zero,
                        // so the offset stays 0.
                        if ((vMax - vMin) != 0)
                        {
                            double ntvMin = depth.T0;
                            double ntvMax = depth.T1;

                            double tvMin = vMin;
                            double tvMax = vMax;

                            // The index v + sampNumU × v + u equals v × (sampNumU + 1) + u, the
                            // slot where this grid point's brightness was stored.
                            double tValue = vList[v + sampNumU * v + u];
                            // Linear remap from the observed range to the depth range: with
                            // observed [0.2, 0.8], depth [0, 3] and brightness 0.5, the result is
                            // 3 / 0.6 × 0.3 = 1.5.
                            vector = (ntvMax - ntvMin) / (tvMax - tvMin) * (tValue - tvMin) + ntvMin;
                        }

                        // offset Edge Alignment
                        if (edgeAlignESWN[0])
                            if (u >= sampNumU - alignDistESWN[0] * sampNumU)
                            {
                                // East band: columns within the last alignDist fraction of U take
                                // a fixed height. With sampNumU 30 and fraction 0.1, u ≥ 27 is set
                                // to T0 + length × alignHgt.
                                vector = depth.Length * alignHgtESWN[0] + depth.T0;
                            }

                        if (edgeAlignESWN[2])
                            if (u <= alignDistESWN[2] * sampNumU)
                            {
                                // West band: columns up to alignDist × sampNumU from u = 0 take
                                // the west height.
                                vector = depth.Length * alignHgtESWN[2] + depth.T0;
                            }

                        if (edgeAlignESWN[1])
                            if (v <= alignDistESWN[1] * sampNumV)
                            {
                                // South band: rows near v = 0. It is applied after east and west,
                                // so at corners it overrides them.
                                vector = depth.Length * alignHgtESWN[1] + depth.T0;
                            }

                        if (edgeAlignESWN[3])
                            if (v >= sampNumV - alignDistESWN[3] * sampNumV)
                            {
                                // North band: rows near v = sampNumV, applied last of the four
                                // bands, so it wins at northern corners.
                                vector = depth.Length * alignHgtESWN[3] + depth.T0;
                            }

                        // offset Edge Locking
                        if (edgeLockESWN[0])
                            if (u == sampNumU)
                            {
                                // Locking the east column sets its offset to 0 and records its
                                // flat index so the relaxation leaves it in place. Locks come
                                // after the bands, so a lock overrides a band.
                                vector = 0;
                                // The Contains test stops a corner that is on two locked edges
                                // from being recorded twice.
                                if (!fixedPts.Contains(u + v * (sampNumU + 1)))
                                    fixedPts.Add(u + v * (sampNumU + 1));
                            }

                        if (edgeLockESWN[2])
                            if (u == 0)
                            {
                                vector = 0;
                                if (!fixedPts.Contains(u + v * (sampNumU + 1)))
                                    fixedPts.Add(u + v * (sampNumU + 1));
                            }

                        if (edgeLockESWN[1])
                            if (v == 0)
                            {
                                vector = 0;
                                if (!fixedPts.Contains(u + v * (sampNumU + 1)))
                                    fixedPts.Add(u + v * (sampNumU + 1));
                            }

                        if (edgeLockESWN[3])
                            if (v == sampNumV)
                            {
                                vector = 0;
                                if (!fixedPts.Contains(u + v * (sampNumU + 1)))
                                    fixedPts.Add(u + v * (sampNumU + 1));
                            }

                        // perturb point
                        Vector3d dir = pl.Normal;

                        if (projectPlanes.Count != 0)
                        {
                            for (int j = 0; j < projectPlanes.Count; j++)
                            {
                                // Each valid plane projects the move direction onto itself in
                                // turn; unset or invalid planes are skipped.
                                if (projectPlanes[j] != Plane.Unset && projectPlanes[j].IsValid) dir.Transform(Transform.PlanarProjection(projectPlanes[j]));
                            }
                        }

                        // The grid point moves along its normal, possibly projected, by the
                        // computed offset.
                        pt += dir * vector;
                        pts.Add(pt);
                    }
                }

                // Relaxation runs only for a non-zero collision distance. The loop makes exactly
                // one pass, and the recorded locked points stay fixed.
                if (collisionDistance != 0)
                {
                    for (int i = 0; i < 1; i++)
                        new DM_Point().Point3dRelax(ref pts, collisionDistance, sampNumU + 1, sampNumV + 1, fixedPts);
                }

                // list all curves sorting in V direction
                for (int v = 0; v < sampNumV + 1; v++)
                {
                    List<Point3d> ptsList = new List<Point3d>();

                    for (int u = 0; u < sampNumU + 1; u++)
                    {
                        // Row v, column u is at u + v × (sampNumU + 1), the same layout the points
                        // were added in.
                        Point3d pt = pts[u + v * (sampNumU + 1)];
                        ptsList.Add(pt);
                    }

                    if (closed)
                    {
                        // For a closed row the last point, at U = 1, coincides with U = 0, so it
                        // is dropped and a periodic curve is built from the rest.
                        ptsList.RemoveAt(ptsList.Count - 1);
                        Curve crv = NurbsCurve.Create(true, degreeU, ptsList);
                        crvList.Add(crv);
                    }

                    if (!closed)
                    {
                        Curve crv = NurbsCurve.Create(false, degreeU, ptsList);
                        crvList.Add(crv);
                    }
                }
            }

            // no depth remap
            if (!depthRemap)
            {
                // Without a remap, raw brightness maps straight into the depth range and the edge
                // rules match the remap branch.
                crvList.Clear();

                // offset points
                List<Point3d> pts = new List<Point3d>();
                List<int> fixedPts = new List<int>();

                for (int v = 0; v < sampNumV + 1; v++)
                {
                    for (int u = 0; u < sampNumU + 1; u++)
                    {
                        surface.FrameAt(u * stepU, v * stepV, out Plane pl);
                        Point3d pt = pl.Origin;

                        Color color = bitmapClamped.GetPixel(u * stepPixelU, (sampNumV - v) * stepPixelV);
                        double brightness = color.GetBrightness();
                        // Raw mapping: depth [0, 2] and brightness 0.25 give an offset of 0.5.
                        double vector = depth.Length * brightness + depth.T0;
                        
                        // offset Edge Alignment
                        if (edgeAlignESWN[0])
                            if (u >= sampNumU - alignDistESWN[0] * sampNumU)
                            {
                                vector = depth.Length * alignHgtESWN[0] + depth.T0;
                            }

                        if (edgeAlignESWN[2])
                            if (u <= alignDistESWN[2] * sampNumU)
                            {
                                vector = depth.Length * alignHgtESWN[2] + depth.T0;
                            }

                        if (edgeAlignESWN[1])
                            if (v <= alignDistESWN[1] * sampNumV)
                            {
                                vector = depth.Length * alignHgtESWN[1] + depth.T0;
                            }

                        if (edgeAlignESWN[3])
                            if (v >= sampNumV - alignDistESWN[3] * sampNumV)
                            {
                                vector = depth.Length * alignHgtESWN[3] + depth.T0;
                            }

                        // offset Edge Locking
                        if (edgeLockESWN[0])
                            if (u == sampNumU)
                            {
                                vector = 0;
                                if (!fixedPts.Contains(u + v * (sampNumU + 1)))
                                    fixedPts.Add(u + v * (sampNumU + 1));
                            }

                        if (edgeLockESWN[2])
                            if (u == 0)
                            {
                                vector = 0;
                                if (!fixedPts.Contains(u + v * (sampNumU + 1)))
                                    fixedPts.Add(u + v * (sampNumU + 1));
                            }

                        if (edgeLockESWN[1])
                            if (v == 0)
                            {
                                vector = 0;
                                if (!fixedPts.Contains(u + v * (sampNumU + 1)))
                                    fixedPts.Add(u + v * (sampNumU + 1));
                            }

                        if (edgeLockESWN[3])
                            if (v == sampNumV)
                            {
                                vector = 0;
                                if (!fixedPts.Contains(u + v * (sampNumU + 1)))
                                    fixedPts.Add(u + v * (sampNumU + 1));
                            }

                        // perturb point
                        Vector3d dir = pl.Normal;

                        if (projectPlanes.Count != 0)
                        {
                            for (int j = 0; j < projectPlanes.Count; j++)
                            {
                                if (projectPlanes[j] != Plane.Unset && projectPlanes[j].IsValid) dir.Transform(Transform.PlanarProjection(projectPlanes[j]));
                            }
                        }

                        pt += dir * vector;
                        pts.Add(pt);
                    }
                }
                
                if (collisionDistance != 0)
                {
                    for (int i = 0; i < 1; i++)
                        new DM_Point().Point3dRelax(ref pts, collisionDistance, sampNumU + 1, sampNumV + 1, fixedPts);
                }

                // list all curves sorting in V direction
                for (int v = 0; v < sampNumV + 1; v++)
                {
                    List<Point3d> ptsList = new List<Point3d>();

                    for (int u = 0; u < sampNumU + 1; u++)
                    {
                        Point3d pt = pts[u + v * (sampNumU + 1)];
                        ptsList.Add(pt);
                    }

                    if (closed)
                    {
                        ptsList.RemoveAt(ptsList.Count - 1);
                        Curve crv = NurbsCurve.Create(true, degreeU, ptsList);
                        crvList.Add(crv);
                    }

                    if (!closed)
                    {
                        Curve crv = NurbsCurve.Create(false, degreeU, ptsList);
                        crvList.Add(crv);
                    }
                }
            }

            // adjust seam location, move IsoCurveAt(vDir, 0) to line up with YAxis of a plane
            if (closed & moveSeamTo0)
            {
                // The frame at UV (0, 0) marks where the rows start on the surface.
                surface.FrameAt(0, 0, out Plane pl);
                Plane pl2 = pl;

                // The frame is turned 90° about its own Y axis before DM_Curve.MoveSeam uses it to
                // place each closed row's seam, within seamTol.
                pl2.Transform(Transform.Rotation(Math.PI * 0.5, pl.YAxis, pl.Origin));
                new DM_Curve().MoveSeam(crvList, pl2, seamTol);
            }

            brep = Loft(crvList, degreeV);

            // A transposed input is transposed back so the result keeps the input's parameter
            // layout.
            if (transposed) brep = brep.Faces[0].Transpose().ToBrep();

            // The curve list is cleared, so callers get an empty crvList and only the surface.
            crvList.Clear();

            return brep.Faces[0];
        }

        /// <summary>
        /// Do relief algorithm with AI blur ON
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="bitmap"></param>
        /// <param name="inPixelsPreUnit"></param>
        /// <param name="compenFa"></param>
        /// <param name="iteration"></param>
        /// <param name="ai_ON"></param>
        /// <param name="demo_ON"></param>
        /// <param name="degreeU"></param>
        /// <param name="degreeV"></param>
        /// <param name="bmpTexture"></param>
        /// <returns></returns>
        internal Surface SurfaceReliefAI(List<RENRITIA.DMClass.DMDM.LicenseStatus> licStatusList, Surface surface, Bitmap bitmap, double inPixelsPreUnit, int puMulti, int kernalSize, double puDecline, double compenFa, int iteration, bool ai_ON, List<Plane> projectPlanes, int degreeU, int degreeV, Rhino.Geometry.Interval depth, bool depthRemap, bool[] edgeLockESWN, bool[] edgeAlignESWN, double[] alignHgtESWN, double[] alignDistESWN, bool moveSeamTo0, double seamTol, double collisionDistance, out bool demo_ON, out Bitmap bmpTexture)
        {
            // demo_ON stays true unless the list holds a SCULPT or FULL status; when it is true, a
            // watermark is drawn into the bitmap before the relief is built.
            demo_ON = true;
            int statusIndex = 0; 
            for(; statusIndex < licStatusList.Count; statusIndex++)
            {
                if (licStatusList[statusIndex] == DMClass.DMDM.LicenseStatus.SCULPT || licStatusList[statusIndex] == DMClass.DMDM.LicenseStatus.FULL)
                {
                    demo_ON = false;
                    break;
                }
            }

            Surface srf = null;
            // bmpTexture starts as the input image and is replaced by the last clamped bitmap of
            // whichever path runs.
            bmpTexture = bitmap;

            if (!ai_ON)
            {
                // Work happens on a copy so the caller's bitmap is not filtered or resized.
                Bitmap bitmapClone = (Bitmap)bitmap.Clone();
                if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed || bitmap.PixelFormat != PixelFormat.Format24bppRgb)
                    bitmapClone = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb);

                double inPixelPreUnit = inPixelsPreUnit;
                // A density of 0 means "choose one", and InPixelPreUnitFloat estimates it from the
                // surface size.
                if (inPixelsPreUnit == 0) inPixelPreUnit = new DM_Brep().InPixelPreUnitFloat(surface);

                // DM_Bitmap.ClampBySurface prepares the image at the chosen density for this
                // surface; its size outputs are not used here.
                Bitmap bitmapClamped = new DM_Bitmap().ClampBySurface(surface, bitmapClone, inPixelPreUnit, puMulti, out double x, out double y, out int userWidth, out int userHeight);
                
                if (demo_ON) DM_Bitmap.Watermark(ref bitmapClamped, inPixelPreUnit);

                // The path without blur passes a collision distance of 0, so no relaxation runs.
                srf = SurfaceRecreateByBitmapBrightness(projectPlanes, surface, bitmapClamped, inPixelPreUnit, degreeU, degreeV, depth, depthRemap, edgeLockESWN, edgeAlignESWN, alignHgtESWN, alignDistESWN, moveSeamTo0, seamTol, 0, out List<Curve> crvList);

                bmpTexture = bitmapClamped;
                // The working copy is disposed; the clamped bitmap lives on as bmpTexture.
                bitmapClone.Dispose();
            }

            if (ai_ON)
            {
                Bitmap bitmapClone = (Bitmap)bitmap.Clone();
                if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed || bitmap.PixelFormat != PixelFormat.Format24bppRgb)
                    bitmapClone = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb);

                // plain relief, no compensation
                Bitmap bitmapClamped = null;
                GaussianBlur gaussianBlur = null;
                // The blur sigma is a third of the given density: 9 samples per unit give sigma 3.
                double sigma = inPixelsPreUnit / 3;
                
                // remove factor, or else the earth would be flattened, add relief
                if (compenFa == 0)
                {
                    double inPixelPreUnit = inPixelsPreUnit;
                    if (inPixelsPreUnit == 0) inPixelPreUnit = new DM_Brep().InPixelPreUnitFloat(surface);
                    bitmapClamped = new DM_Bitmap().ClampBySurface(surface, bitmapClone, inPixelPreUnit, puMulti, out double y, out double x, out int userWidth, out int userHeight);
                    // The Gaussian blur is applied iteration times in place, so more iterations
                    // smooth the relief further.
                    gaussianBlur = new GaussianBlur(sigma, kernalSize);
                    for (int i = 0; i < iteration; i++) gaussianBlur.ApplyInPlace(bitmapClamped);
                    if (demo_ON) DM_Bitmap.Watermark(ref bitmapClamped, inPixelPreUnit);
                    
                    srf = SurfaceRecreateByBitmapBrightness(projectPlanes, surface, bitmapClamped, inPixelPreUnit, degreeU, degreeV, depth, depthRemap, edgeLockESWN, edgeAlignESWN, alignHgtESWN, alignDistESWN, moveSeamTo0, seamTol, collisionDistance, out List<Curve> crvList);
                }

                // with remove factor, or else the earth would be flattened                
                if (compenFa > 0)
                {
                    double depthMin = depth.T0;
                    double depthMax = depth.T1;
                    surface.GetSurfaceSize(out double x, out double y);
                    double compen = 0;
                    double delate = 0;

                    if (depthMin != 0)
                    {
                        // compen takes the sign of the lower depth bound and a size no larger than
                        // that bound or compenFa × the shorter side. With depth [-2, 5], compenFa
                        // 0.1 and a 30 × 20 surface, the cap is 2, so compen = -2.
                        compen = (Math.Abs(depthMin) / depthMin) * Math.Min(Math.Abs(depth.T0), compenFa * Math.Min(x, y));
                    }

                    if (depthMax != 0)
                    {
                        // delate works the same way on the upper bound: +min(5, 2) = 2 in the same
                        // example.
                        delate = (Math.Abs(depthMax) / depthMax) * Math.Min(Math.Abs(depth.T1), compenFa * Math.Min(x, y));
                        delate *= 1;
                    }

                    double inPixelPreUnit = inPixelsPreUnit;
                    if (inPixelsPreUnit == 0) inPixelPreUnit = new DM_Brep().InPixelPreUnitFloat(surface);
                    // This first pass uses the density scaled by puDecline, so a value below 1
                    // samples more coarsely.
                    bitmapClamped = new DM_Bitmap().ClampBySurface(surface, bitmapClone, inPixelPreUnit * puDecline, puMulti, out double a, out double b, out int userWidth, out int userHeight);
                    // The first pass blurs with half the sigma and twice the kernel size.
                    gaussianBlur = new GaussianBlur(sigma * 0.5, kernalSize * 2);

                    for (int i = 0; i < iteration; i++) gaussianBlur.ApplyInPlace(bitmapClamped);
                    // In this branch the watermark is drawn on the first pass only when there are
                    // no iterations; otherwise the last iteration draws it.
                    if (iteration == 0 & demo_ON) DM_Bitmap.Watermark(ref bitmapClamped, inPixelPreUnit * puDecline);

                    // sink positive, lift negative                    
                    srf = SurfaceRecreateByBitmapBrightness(projectPlanes, surface, bitmapClamped, inPixelPreUnit * puDecline, degreeU, degreeV, new Interval(depthMin - compen * iteration + delate * iteration, depthMax - delate * iteration), depthRemap, edgeLockESWN, edgeAlignESWN, alignHgtESWN, alignDistESWN, moveSeamTo0, seamTol, collisionDistance, out List<Curve> crvList);

                    // The first pass above used depth [depthMin - compen × n + delate × n,
                    // depthMax - delate × n] for n iterations; with the example and n = 1 that is
                    // [-2 + 2 + 2, 5 - 2] = [2, 3]. Each iteration then re-clamps the image to the
                    // current surface, blurs it n times and offsets the surface again within
                    // [compen - delate, delate], here [-4, 2], with depth remap off.
                    for (int i = 0; i < iteration; i++)
                    {
                        double inPixelPreUnit2 = inPixelsPreUnit;

                        if (i < iteration - 1)
                        {
                            // With density 0, each pass re-estimates it from the current surface,
                            // whose size changes as the relief grows.
                            if (inPixelsPreUnit == 0) inPixelPreUnit2 = new DM_Brep().InPixelPreUnitFloat(srf);
                            bitmapClamped = new DM_Bitmap().ClampBySurface(srf, bitmapClone, inPixelPreUnit2, puMulti, out a, out b, out userWidth, out userHeight);
                            gaussianBlur = new GaussianBlur(sigma, kernalSize);
                            for (int j = 0; j < iteration; j++) gaussianBlur.ApplyInPlace(bitmapClamped);                            
                            srf = SurfaceRecreateByBitmapBrightness(projectPlanes, srf, bitmapClamped, inPixelPreUnit2, degreeU, degreeV, new Interval(compen - delate * 1, delate), false, edgeLockESWN, edgeAlignESWN, alignHgtESWN, alignDistESWN, moveSeamTo0, seamTol, collisionDistance, out crvList);
                        }

                        if (i == iteration - 1)
                        {
                            if (inPixelsPreUnit == 0) inPixelPreUnit2 = new DM_Brep().InPixelPreUnitFloat(srf);
                            bitmapClamped = new DM_Bitmap().ClampBySurface(srf, bitmapClone, inPixelPreUnit2, puMulti, out a, out b, out userWidth, out userHeight);
                            gaussianBlur = new GaussianBlur(sigma, kernalSize);
                            for (int j = 0; j < iteration; j++) gaussianBlur.ApplyInPlace(bitmapClamped);
                            if (demo_ON) DM_Bitmap.Watermark(ref bitmapClamped, inPixelPreUnit2);
                            srf = SurfaceRecreateByBitmapBrightness(projectPlanes, srf, bitmapClamped, inPixelPreUnit2, degreeU, degreeV, new Interval(compen - delate * 1, delate), false, edgeLockESWN, edgeAlignESWN, alignHgtESWN, alignDistESWN, moveSeamTo0, seamTol, collisionDistance, out crvList);
                        }
                    }
                }
                // The texture is the bitmap used by the last pass.
                bmpTexture = bitmapClamped;
                bitmapClone.Dispose();
            }
            return srf;
            
        }

        /// <summary>
        /// Do relief trimmed algorithm with AI blur ON
        /// </summary>
        /// <param name="srfGH"></param>
        /// <param name="bitmap"></param>
        /// <param name="inPixelsPreUnit"></param>
        /// <param name="compenFa"></param>
        /// <param name="iteration"></param>
        /// <param name="ai_ON"></param>
        /// <param name="demo_ON"></param>
        /// <param name="degreeU"></param>
        /// <param name="degreeV"></param>
        /// <param name="bmpTexture"></param>
        /// <param name="srfReliefUntrim"></param>
        /// <param name="edgesOnSrf"></param>
        /// <param name="holesOnSrf"></param>
        /// <param name="splitFaces"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        internal Brep TrimmedSurfaceReliefAI(List<RENRITIA.DMClass.DMDM.LicenseStatus> licStatusList, GH_Surface srfGH, Bitmap bitmap, double inPixelsPreUnit, int puMulti, int kernalSize, double puDecline, double compenFa, double collisionDistance, int iteration, bool ai_ON, List<Plane> projecPlanes, int degreeU, int degreeV, Rhino.Geometry.Interval depth, bool depthRemap, bool[] edgeLockESWN, bool[] edgeAlignESWN, double[] alignHgtESWN, double[] alignDistESWN, bool moveSeamTo0, double marginEdgeRatio, double marginHoleRatio, double liftEdge, double liftHole, double maskScale, double tolerance, bool split_ON, bool relief_ON, out bool demo_ON, out Bitmap bmpTexture, out Brep srfReliefUntrim, out List<Curve> edgesOnSrf, out List<Curve> holesOnSrf, out Brep[] splitFaces, out string message)
        {
            Brep brep = null;
            bmpTexture = bitmap;
            srfReliefUntrim = null;
            edgesOnSrf = new List<Curve>();
            holesOnSrf = new List<Curve>();
            splitFaces = null;
            message = null;
            // demo_ON defaults to true and is overwritten whenever SurfaceReliefAI runs.
            demo_ON = true;

            Brep srfBrep = srfGH.Value;
            // Only the first face of the surface is examined.
            BrepFace brepFace = srfGH.Value.Faces[0];

            if (!relief_ON)
            {
                // With relief off, the input is returned together with its outer naked edges
                // (true, false) and hole edges (false, true).
                brep = srfBrep;
                bmpTexture = bitmap;
                edgesOnSrf = srfBrep.DuplicateNakedEdgeCurves(true, false).ToList();
                holesOnSrf = srfBrep.DuplicateNakedEdgeCurves(false, true).ToList();
            }            

            if (relief_ON)
            {
                Bitmap bitmapClone = (Bitmap)bitmap.Clone();
                // The filters below work on a copy, so the caller's bitmap is not changed.
                if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed || bitmap.PixelFormat != PixelFormat.Format24bppRgb)
                    bitmapClone = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb);

                // create relief base, need to distinguish openFace and closedFace
                if (brepFace.IsSurface)
                {
                    // An untrimmed face goes straight to SurfaceReliefAI on its underlying
                    // surface, with tolerance² as the seam tolerance.
                    Surface reliefSrf = SurfaceReliefAI(licStatusList, brepFace.UnderlyingSurface(), bitmapClone, inPixelsPreUnit, puMulti, kernalSize, puDecline, compenFa, iteration, ai_ON, projecPlanes, degreeU, degreeV, depth, depthRemap, edgeLockESWN, edgeAlignESWN, alignHgtESWN, alignDistESWN, moveSeamTo0, tolerance * tolerance, collisionDistance, out demo_ON, out bmpTexture);
                    if (reliefSrf == null)
                    {
                        // A null relief leaves brep null and records the message.
                        message = "Relief operation failed";
                    }                    
                    
                    if (reliefSrf != null)
                    {
                        brep = reliefSrf.ToBrep();
                    }
                }                

                if (!brepFace.IsSurface)
                {
                    // capping for close-surface
                    double sampleLength = 1;

                    if (brepFace.IsClosed(0) || brepFace.IsClosed(1))
                    {
                        // collect edge curves and joint for closed relief
                        Curve[] brepEdge = srfBrep.DuplicateNakedEdgeCurves(true, false);
                        // Outer edges are joined into as few loops as possible and become the
                        // returned edges.
                        brepEdge = Curve.JoinCurves(brepEdge);
                        edgesOnSrf = brepEdge.ToList();

                        Curve[] brepHoles = srfBrep.DuplicateNakedEdgeCurves(false, true);
                        brepHoles = Curve.JoinCurves(brepHoles);
                        holesOnSrf = new List<Curve>();

                        // Only closed joined hole curves are kept.
                        for (int i = 0; i < brepHoles.Length; i++)
                            if (brepHoles[i].IsClosed) holesOnSrf.Add(brepHoles[i]);
                        
                        // test an unroller to get an UV checker
                        Unroller unroller = new Unroller(srfBrep);
                        unroller.AbsoluteTolerance = tolerance;
                        // Unrolling the closed surface flat gives a UV reference whose naked edges
                        // show where the seam was cut.
                        Brep[] checker = unroller.PerformUnroll(out Curve[] foldedCrvs, out Point3d[] foldedPts, out TextDot[] textDots);

                        Brep checkerBrep = null;
                        // Only the first unrolled Brep is used.
                        if (checker.Length != 0) checkerBrep = checker[0];

                        // When unrolling fails, the mask is drawn by mapping edges through the
                        // surface's own UV instead.
                        if (checkerBrep == null)
                        {
                            message = "Unroller failure";

                            Surface srf = brepFace.UnderlyingSurface();
                            srf.SetDomain(0, new Interval(0, 1));
                            srf.SetDomain(1, new Interval(0, 1));

                            BrepFace surfaceFace = brepFace;
                            double x = 0;
                            double y = 0;
                            bool get = srf.GetSurfaceSize(out x, out y);

                            // The mask size in pixels is the surface size times density times
                            // multiplier: a 12 × 8 surface at 5 per unit and multiplier 2 gives
                            // 120 × 80.
                            int userWidth = Convert.ToInt32(x * inPixelsPreUnit * puMulti);
                            int userHeight = Convert.ToInt32(y * inPixelsPreUnit * puMulti);
                            // Stroke widths use the mean side: (12 + 8) / 2 × 5 × 2 × 0.05 × 1
                            // gives 5 pixels for a margin ratio of 0.05 and a mask scale of 1.
                            int marginEdge = Convert.ToInt32((x + y) * 0.5 * inPixelsPreUnit * puMulti * marginEdgeRatio * maskScale);
                            int marginHole = Convert.ToInt32((x + y) * 0.5 * inPixelsPreUnit * puMulti * marginHoleRatio * maskScale);
                            Plane pl = Plane.WorldXY;
                            // The plane is moved down by the height, so the rectangle spans X [0,
                            // width] and Y [-height, 0], a frame where x and -y map onto pixel
                            // columns and rows.
                            Vector3d shift = pl.YAxis * -userHeight;
                            pl.Transform(Transform.Translation(shift));
                            Rectangle3d rec = new Rectangle3d(pl, userWidth, userHeight);
                            NurbsSurface trimSrf = NurbsSurface.CreateFromPlane(pl, rec.X, rec.Y, 1, 1, 2, 2);
                            trimSrf.SetDomain(0, new Interval(0, 1));
                            trimSrf.SetDomain(1, new Interval(0, 1));

                            List<Curve> edgeCrvs = new List<Curve>();

                            for (int i = 0; i < edgesOnSrf.Count; i++)
                            {
                                // Each edge is divided into pieces about sampleLength (1 unit)
                                // long: a length of 12.4 gives 12.
                                int rebuildCount = Convert.ToInt32(edgesOnSrf[i].GetLength() / sampleLength);
                                edgesOnSrf[i].DivideByCount(rebuildCount, true, out Point3d[] pts);

                                List<Point3d> ptsProj = new List<Point3d>();

                                for (int j = 0; j < pts.Length; j++)
                                {
                                    // Each edge point's UV on the surface is carried to the same
                                    // UV on the pixel rectangle.
                                    srf.ClosestPoint(pts[j], out double s, out double t);
                                    ptsProj.Add(trimSrf.PointAt(s, t));
                                }

                                if (!edgesOnSrf[i].IsClosed)
                                {
                                    // Points of an open edge are sorted by X before the curve is
                                    // rebuilt, so the curve runs left to right in the mask frame.
                                    List<Point3d> ptsSorted = ptsProj.OrderBy(p => p.X).ToList();
                                    Curve crvSorted = NurbsCurve.Create(false, edgesOnSrf[i].Degree, ptsSorted);
                                    edgeCrvs.Add(crvSorted);
                                }

                                if (edgesOnSrf[i].IsClosed)
                                {
                                    Curve crvSorted = NurbsCurve.Create(true, edgesOnSrf[i].Degree, ptsProj);
                                    edgeCrvs.Add(crvSorted);
                                }
                            }

                            List<Curve> edgeRows = new List<Curve>();

                            // Exactly two open edges, such as the two rims of a band, are joined
                            // at their starts and at their ends by lines, closing the outline.
                            if (edgeCrvs.Count == 2)
                            {
                                if (!edgeCrvs[0].IsClosed && !edgeCrvs[1].IsClosed)
                                {
                                    Line line1 = new Line(edgeCrvs[0].PointAtStart, edgeCrvs[1].PointAtStart);
                                    edgeRows.Add(line1.ToNurbsCurve());

                                    Line line2 = new Line(edgeCrvs[0].PointAtEnd, edgeCrvs[1].PointAtEnd);
                                    edgeRows.Add(line2.ToNurbsCurve());
                                }
                            }

                            Bitmap masked = new Bitmap(userWidth, userHeight, PixelFormat.Format32bppArgb);

                            // test text drawing approach
                            System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
                            // Winding fill mode fills every area enclosed by the path, including
                            // overlaps.
                            graphicsPath.FillMode = System.Drawing.Drawing2D.FillMode.Winding;

                            List<System.Drawing.Drawing2D.GraphicsPath> graphicsPathList = new List<System.Drawing.Drawing2D.GraphicsPath>();

                            System.Drawing.Drawing2D.GraphicsPath graphicsPath2 = new System.Drawing.Drawing2D.GraphicsPath();
                            graphicsPath2.FillMode = System.Drawing.Drawing2D.FillMode.Winding;

                            // draw masks
                            using (Graphics g = System.Drawing.Graphics.FromImage(masked))
                            {
                                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                                g.CompositingQuality = CompositingQuality.GammaCorrected;

                                // drawing the mask pictures, making it work                            
                                SolidBrush solidBrushWhite = new SolidBrush(System.Drawing.Color.White);
                                // The mask starts all white.
                                g.FillRectangle(solidBrushWhite, new Rectangle(0, 0, masked.Width, masked.Height));
                                List<Curve> edgeAndRow = new List<Curve>();
                                edgeAndRow.AddRange(edgeCrvs);

                                if (edgeRows.Count > 0)
                                    edgeAndRow.AddRange(edgeRows);

                                // Edges and connector lines are joined, and the first loop is the
                                // outline to fill.
                                Curve crWhole = Curve.JoinCurves(edgeAndRow)[0];

                                // draw whole
                                if (crWhole.Degree > 1)
                                {
                                    int count = Convert.ToInt32(crWhole.GetLength() / sampleLength);
                                    // At least four points are used, so short curves still give a
                                    // drawable shape.
                                    count = Math.Max(4, count);
                                    crWhole.DivideByCount(count, false, out Point3d[] ptsWhole);
                                    // DM_Point.Point3dArrayToMirrorPointFArray turns the 3D points
                                    // into PointF values for drawing.
                                    var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsWhole);
                                    graphicsPath.AddClosedCurve(pointFs);

                                    // draw black background
                                    solidBrushWhite = new SolidBrush(System.Drawing.Color.Black);
                                    // The inside of the outline is filled black.
                                    g.FillPath(solidBrushWhite, graphicsPath);

                                    Pen penW = new Pen(System.Drawing.Color.White, marginEdge);
                                    penW.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                    penW.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                    // The outline is then stroked white at the edge margin width,
                                    // turning a band along the edge white again.
                                    g.DrawClosedCurve(penW, pointFs);
                                    penW.Dispose();
                                    solidBrushWhite.Dispose();
                                }

                                if (crWhole.Degree <= 1)
                                {
                                    crWhole.TryGetPolyline(out Polyline PlWhole);
                                    NurbsCurve nurbWhole = PlWhole.ToNurbsCurve();
                                    // A degree-1 outline is drawn from its control points, which
                                    // are its corners.
                                    Point3d[] ptsWhole = new DM_Curve().ControlPoints(nurbWhole).ToArray();
                                    var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsWhole);
                                    graphicsPath.AddPolygon(pointFs);

                                    // draw black background
                                    solidBrushWhite = new SolidBrush(System.Drawing.Color.Black);
                                    g.FillPath(solidBrushWhite, graphicsPath);

                                    Pen penW = new Pen(System.Drawing.Color.White, marginEdge);
                                    penW.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                    penW.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                    g.DrawPolygon(penW, pointFs);
                                    penW.Dispose();
                                    solidBrushWhite.Dispose();
                                }

                                // Connector lines are stroked black, so their margin band stays
                                // part of the black interior.
                                for (int i = 0; i < edgeRows.Count; i++)
                                {
                                    if (edgeRows[i].Degree > 1)
                                    {
                                        int count = Convert.ToInt32(edgeRows[i].GetLength() / sampleLength);
                                        count = Math.Max(4, count);
                                        edgeRows[i].DivideByCount(count, false, out Point3d[] ptsWhole);
                                        var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsWhole);

                                        // for stroking
                                        Pen penW = new Pen(System.Drawing.Color.Black, marginEdge);
                                        penW.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                        penW.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                        g.DrawCurve(penW, pointFs);
                                        penW.Dispose();
                                    }

                                    if (edgeRows[i].Degree <= 1)
                                    {
                                        edgeRows[i].TryGetPolyline(out Polyline PlWhole);
                                        NurbsCurve nurbWhole = PlWhole.ToNurbsCurve();
                                        Point3d[] ptsWhole = new DM_Curve().ControlPoints(nurbWhole).ToArray();
                                        var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsWhole);

                                        // for stroking
                                        Pen penW = new Pen(System.Drawing.Color.Black, marginEdge);
                                        penW.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                        penW.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                        g.DrawLines(penW, pointFs);
                                        penW.Dispose();
                                    }
                                }

                                // Real edges are stroked white, and their paths are kept in
                                // graphicsPathList for the lift pass below.
                                for (int i = 0; i < edgeCrvs.Count; i++)
                                {
                                    if (edgeCrvs[i].Degree > 1)
                                    {
                                        int count = Convert.ToInt32(edgeCrvs[i].GetLength() / sampleLength);
                                        count = Math.Max(4, count);
                                        edgeCrvs[i].DivideByCount(count, false, out Point3d[] ptsDetail);
                                        var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);
                                        System.Drawing.Drawing2D.GraphicsPath edgePath = new System.Drawing.Drawing2D.GraphicsPath();
                                        edgePath.AddCurve(pointFs);
                                        graphicsPathList.Add(edgePath);

                                        // for stroking
                                        Pen penW = new Pen(System.Drawing.Color.White, marginEdge);
                                        penW.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                        penW.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                        g.DrawCurve(penW, pointFs);
                                        penW.Dispose();
                                    }

                                    if (edgeCrvs[i].Degree <= 1)
                                    {
                                        edgeCrvs[i].TryGetPolyline(out Polyline PlWhole);
                                        NurbsCurve nurbWhole = PlWhole.ToNurbsCurve();
                                        Point3d[] ptsWhole = new DM_Curve().ControlPoints(nurbWhole).ToArray();
                                        var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsWhole);
                                        System.Drawing.Drawing2D.GraphicsPath edgePath = new System.Drawing.Drawing2D.GraphicsPath();
                                        edgePath.AddCurve(pointFs);
                                        graphicsPathList.Add(edgePath);

                                        // for stroking
                                        Pen penW = new Pen(System.Drawing.Color.White, marginEdge);
                                        penW.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                        penW.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                        g.DrawLines(penW, pointFs);
                                        penW.Dispose();
                                    }
                                }

                                // holes
                                for (int i = 0; i < holesOnSrf.Count; i++)
                                {
                                    // Hole curves are mapped into the mask through their Greville
                                    // points and rebuilt by DM_Curve.RecreateByGrevillePoints.
                                    List<Point3d> gp = new DM_Curve().GrevillePoints(holesOnSrf[i]);
                                    List<Point3d> ptsProj = new List<Point3d>();

                                    for (int j = 0; j < gp.Count; j++)
                                    {
                                        srf.ClosestPoint(gp[j], out double uu, out double vv);
                                        ptsProj.Add(trimSrf.PointAt(uu, vv));
                                    }

                                    Curve cw = holesOnSrf[i].DuplicateCurve();
                                    new DM_Curve().RecreateByGrevillePoints(ref cw, ptsProj);

                                    if (cw.Degree > 1)
                                    {
                                        int count = Convert.ToInt32(cw.GetLength() / sampleLength);
                                        count = Math.Max(4, count);
                                        cw.DivideByCount(count, false, out Point3d[] ptsHole);
                                        var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsHole);
                                        // graphicsPath2 collects every hole, so each fill repaints
                                        // all holes so far, as well as this one, white.
                                        graphicsPath2.AddClosedCurve(pointFs);

                                        // fill hole white
                                        SolidBrush solidBrushW = new SolidBrush(System.Drawing.Color.White);
                                        g.FillPath(solidBrushW, graphicsPath2);

                                        Pen penW = new Pen(System.Drawing.Color.White, marginHole);
                                        g.DrawClosedCurve(penW, pointFs);
                                        penW.Dispose();
                                        solidBrushW.Dispose();
                                    }

                                    if (cw.Degree <= 1)
                                    {
                                        cw.TryGetPolyline(out Polyline PlHole);
                                        NurbsCurve nurbHole = PlHole.ToNurbsCurve();
                                        Point3d[] ptsHole = new DM_Curve().ControlPoints(nurbHole).ToArray();
                                        var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsHole);
                                        graphicsPath2.AddPolygon(pointFs);

                                        // fill hole white
                                        SolidBrush solidBrushW = new SolidBrush(System.Drawing.Color.White);
                                        g.FillPath(solidBrushW, graphicsPath2);

                                        Pen penW = new Pen(System.Drawing.Color.White, marginHole);
                                        g.DrawPolygon(penW, pointFs);
                                        penW.Dispose();
                                        solidBrushW.Dispose();
                                    }
                                }
                            }
                            // The drawing is copied to 24-bit RGB and inverted, so the interior
                            // becomes white and the edge margins and holes black.
                            masked = masked.Clone(new Rectangle(0, 0, masked.Width, masked.Height), PixelFormat.Format24bppRgb);
                            Invert invert = new Invert();
                            masked = invert.Apply(masked);

                            // The 8-bit copy is the mask for Accord's ApplyMask.
                            Bitmap mask = masked.Clone(new Rectangle(0, 0, masked.Width, masked.Height), PixelFormat.Format8bppIndexed);
                            ApplyMask applyMask = new ApplyMask(mask);
                            // The source image is resized to the mask size so pixels line up one
                            // to one.
                            ResizeBilinear resize = new ResizeBilinear(masked.Width, masked.Height);
                            bitmapClone = resize.Apply(bitmapClone);
                            // ApplyMask sets to zero every pixel whose mask value is 0, blacking
                            // out the margins and holes.
                            bitmapClone = applyMask.Apply(bitmapClone);
                            bitmapClone = invert.Apply(bitmapClone);
                            bitmapClone = invert.Apply(bitmapClone);

                            using (Graphics g = System.Drawing.Graphics.FromImage(bitmapClone))
                            {
                                // lift texts
                                Color colorEdge = System.Drawing.Color.FromArgb((int)(liftEdge * 225), (int)(liftEdge * 225), (int)(liftEdge * 225));
                                Pen penEdge = new Pen(colorEdge, marginEdge);
                                penEdge.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                penEdge.EndCap = System.Drawing.Drawing2D.LineCap.Square;

                                // Each stored edge path is stroked in the lift grey at the margin
                                // width, giving the rim a set height.
                                foreach (System.Drawing.Drawing2D.GraphicsPath path in graphicsPathList)
                                {
                                    g.DrawPath(penEdge, path);
                                }

                                // Holes are filled and outlined in their own lift grey.
                                Color colorHole = System.Drawing.Color.FromArgb((int)(liftHole * 225), (int)(liftHole * 225), (int)(liftHole * 225));
                                SolidBrush solidBrush = new SolidBrush(colorHole);
                                g.FillPath(solidBrush, graphicsPath2);
                                Pen penHole = new Pen(colorHole, marginHole);
                                penHole.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                penHole.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                g.DrawPath(penHole, graphicsPath2);

                                penEdge.Dispose();
                                graphicsPath.Dispose();
                                // The list is replaced with an empty one once the lift pass has
                                // used it.
                                graphicsPathList = new List<System.Drawing.Drawing2D.GraphicsPath>();
                                solidBrush.Dispose();
                                penHole.Dispose();
                                graphicsPath2.Dispose();
                            }
                            
                            // create with final bitmap and return proper surface                             
                            srfReliefUntrim = SurfaceReliefAI(licStatusList, srfBrep.Faces[0].UnderlyingSurface(), bitmapClone, inPixelsPreUnit, puMulti, kernalSize, puDecline, compenFa, iteration, ai_ON, projecPlanes, degreeU, degreeV, depth, depthRemap, edgeLockESWN, edgeAlignESWN, alignHgtESWN, alignDistESWN, moveSeamTo0, tolerance * tolerance, collisionDistance, out demo_ON, out bmpTexture).ToBrep();

                            // split back edge
                            if (!split_ON) brep = srfReliefUntrim;

                            // With splitting on, the relief is trimmed back to the original
                            // outline and holes.
                            if (split_ON)
                            {
                                List<Curve> edgeProj = new List<Curve>();
                                for (int i = 0; i < edgesOnSrf.Count; i++)
                                {
                                    // Each edge is pulled onto the relief face and joined, so it
                                    // can cut the relief.
                                    Curve[] curveOnSrf = Curve.PullToBrepFace(edgesOnSrf[i], srfReliefUntrim.Faces[0], tolerance);
                                    curveOnSrf = Curve.JoinCurves(curveOnSrf);
                                    edgeProj.AddRange(curveOnSrf);
                                }                             

                                splitFaces = srfReliefUntrim.Split(edgeProj, tolerance);

                                // Among several pieces, the one whose box centre is nearest the
                                // original surface's box centre is kept.
                                if (splitFaces.Length > 1)
                                {
                                    BoundingBox baseBrepBox = srfBrep.GetBoundingBox(true);
                                    int idSplit = 0;
                                    double min = Double.MaxValue;

                                    for (int i = 0; i < splitFaces.Length; i++)
                                    {
                                        double dis = splitFaces[i].GetBoundingBox(true).Center.DistanceTo(baseBrepBox.Center);
                                        if (dis < min)
                                        {
                                            min = dis;
                                            idSplit = i;
                                        }
                                    }
                                    brep = splitFaces[idSplit];
                                }
                                
                                if (splitFaces.Length == 1)
                                    brep = splitFaces[0];

                                if (splitFaces.Length == 0)
                                    brep = srfReliefUntrim;

                                // Non-planar holes are pulled onto the relief face; planar holes
                                // are projected along the normal of the curve's plane. Only the
                                // first joined curve is used, and only if it is closed.
                                if (holesOnSrf.Count > 0)
                                {
                                    List<Curve> edgeProj2 = new List<Curve>();

                                    for (int i = 0; i < holesOnSrf.Count; i++)
                                    {
                                        if (!holesOnSrf[i].IsPlanar())
                                        {
                                            Curve[] curveOnSrf2 = Curve.PullToBrepFace(holesOnSrf[i], srfReliefUntrim.Faces[0], tolerance);
                                            curveOnSrf2 = Curve.JoinCurves(curveOnSrf2);
                                            if (curveOnSrf2[0].IsClosed)
                                                edgeProj2.Add(curveOnSrf2[0]);
                                        }

                                        if (holesOnSrf[i].IsPlanar())
                                        {
                                            Curve[] curveOnSrf2 = Curve.ProjectToBrep(holesOnSrf[i], srfReliefUntrim, new DM_Curve().CurvePlane(holesOnSrf[i]).Normal, tolerance);
                                            curveOnSrf2 = Curve.JoinCurves(curveOnSrf2);
                                            if (curveOnSrf2[0].IsClosed)
                                                edgeProj2.Add(curveOnSrf2[0]);
                                        }
                                    }

                                    Brep[] holeSplitFaces = brep.Split(edgeProj2, tolerance);                                    
                                    int idSplit = 0;
                                    double min = Double.MaxValue;

                                    // Among the pieces, the one whose box volume is closest to the
                                    // whole Brep's is kept, which is the body with holes rather
                                    // than a small plug cut out by a hole.
                                    if (holeSplitFaces.Length > 1)
                                    {
                                        BoundingBox multiPiercedBrepBox = brep.GetBoundingBox(true);

                                        for (int i = 0; i < holeSplitFaces.Length; i++)
                                        {
                                            BoundingBox piercedBrepBox = holeSplitFaces[i].GetBoundingBox(true);
                                            double volDif = Math.Abs(multiPiercedBrepBox.Volume - piercedBrepBox.Volume);

                                            if (volDif < min)
                                            {
                                                min = volDif; idSplit = i;
                                            }
                                        }

                                        brep = holeSplitFaces[idSplit];
                                    }
                                }
                            }
                        }

                        // With a successful unroll, the unrolled piece is the UV reference, and
                        // the seam is found by matching edge lengths.
                        if (checkerBrep != null)
                        {
                            // edge and hole crvs                                       
                            Curve[] edges = checkerBrep.DuplicateNakedEdgeCurves(true, false);
                            // Naked hole edges of the unrolled piece.
                            Curve[] holes = checkerBrep.DuplicateNakedEdgeCurves(false, true);
                            // Edges of the original Brep, whose interior (seam) edges are compared
                            // against the unrolled boundary.
                            BrepEdgeList edge2D = srfBrep.Edges;

                            // find and join correct edges and holes
                            List<Curve> edgeFinded = new List<Curve>();
                            List<Curve> holeFinded = new List<Curve>();
                            List<int> idEdge = new List<int>();

                            for (int i = 0; i < edges.Length; i++)
                            {
                                for (int j = 0; j < edge2D.Count; j++)
                                {
                                    // Only interior edges of the original, where two faces meet or
                                    // a closed face joins itself, are candidates.
                                    if (edge2D[j].Valence == EdgeAdjacency.Interior)
                                    {
                                        double length = edge2D[j].GetLength();
                                        double difLength = Math.Abs(edges[i].GetLength() - length);

                                        // A boundary segment whose length matches an interior edge
                                        // within the tolerance goes to edgeFinded; the others go
                                        // to holeFinded.
                                        if (difLength <= tolerance)
                                        {
                                            if (!idEdge.Contains(i))
                                            {
                                                idEdge.Add(i);
                                                edgeFinded.Add(edges[i]);
                                                // The break stops one boundary segment from matching
                                                // more than one interior edge.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            for (int i = 0; i < edges.Length; i++)
                            {
                                if (!idEdge.Contains(i)) holeFinded.Add(edges[i]);
                            }

                            edgeFinded = Curve.JoinCurves(edgeFinded).ToList();
                            holeFinded = Curve.JoinCurves(holeFinded).ToList();                            
                            
                            // testing edge iso method
                            edges = Curve.JoinCurves(edges);
                            // The first curve from joining the outer boundary once more is the
                            // outline tested for closure.
                            Curve edgees = Curve.JoinCurves(edges)[0];
                            holes = Curve.JoinCurves(holes);

                            // new surface bounding box
                            List<Curve> holesOk = new List<Curve>();

                            for (int i = 0; i < holes.Length; i++)
                                if (holes[i].IsClosed) holesOk.Add(holes[i]);

                            if (!edgees.IsClosed)
                            {
                                message = "Edge NOT closed";
                            }

                            if (edgees.IsClosed)
                            {
                                // The unrolled piece's underlying surface maps the boundary into
                                // pixel space.
                                Surface trimmedSrf = checker[0].Faces[0].UnderlyingSurface();
                                trimmedSrf.SetDomain(0, new Interval(0, 1));
                                trimmedSrf.SetDomain(1, new Interval(0, 1));

                                BrepFace surfaceFace = brepFace;
                                double x = 0;
                                double y = 0;
                                bool get = trimmedSrf.GetSurfaceSize(out x, out y);                                

                                // Sizes are floored here: 120.7 pixels becomes 120.
                                int userWidth = Convert.ToInt32(Math.Floor(x * inPixelsPreUnit * puMulti));
                                int userHeight = Convert.ToInt32(Math.Floor(y * inPixelsPreUnit * puMulti));
                                int marginEdge = Convert.ToInt32((x + y) * 0.5 * inPixelsPreUnit * puMulti * marginEdgeRatio * maskScale);
                                int marginHole = Convert.ToInt32((x + y) * 0.5 * inPixelsPreUnit * puMulti * marginHoleRatio * maskScale);
                                Plane pl = Plane.WorldXY;
                                Vector3d shift = pl.YAxis * -userHeight;
                                pl.Transform(Transform.Translation(shift));
                                Rectangle3d rec = new Rectangle3d(pl, userWidth, userHeight);
                                NurbsSurface nSrf = NurbsSurface.CreateFromPlane(pl, rec.X, rec.Y, 1, 1, 2, 2);
                                nSrf.SetDomain(0, new Interval(0, 1));
                                nSrf.SetDomain(1, new Interval(0, 1));
                                                             
                                // test text drawing approach
                                System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
                                graphicsPath.FillMode = System.Drawing.Drawing2D.FillMode.Winding;

                                List<System.Drawing.Drawing2D.GraphicsPath> graphicsPathList = new List<System.Drawing.Drawing2D.GraphicsPath>();

                                System.Drawing.Drawing2D.GraphicsPath graphicsPath2 = new System.Drawing.Drawing2D.GraphicsPath();
                                graphicsPath2.FillMode = System.Drawing.Drawing2D.FillMode.Winding;

                                Bitmap masked = new Bitmap(userWidth, userHeight, PixelFormat.Format32bppArgb);

                                // draw masks
                                using (Graphics g = System.Drawing.Graphics.FromImage(masked))
                                {
                                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                                    g.CompositingQuality = CompositingQuality.GammaCorrected;

                                    // drawing the mask pictures, making it work
                                    SolidBrush solidBrushWhite = new SolidBrush(System.Drawing.Color.White);
                                    g.FillRectangle(solidBrushWhite, new Rectangle(0, 0, masked.Width, masked.Height));

                                    // The outline is mapped through its Greville points, from the
                                    // UV on the unrolled surface to the pixel rectangle.
                                    List<Point3d> gp1 = new DM_Curve().GrevillePoints(edgees);
                                    List<Point3d> ptsProj = new List<Point3d>();

                                    for (int i = 0; i < gp1.Count; i++)
                                    {
                                        trimmedSrf.ClosestPoint(gp1[i], out double uu, out double vv);
                                        ptsProj.Add(nSrf.PointAt(uu, vv));
                                    }

                                    Curve ce = edgees.DuplicateCurve();
                                    new DM_Curve().RecreateByGrevillePoints(ref ce, ptsProj);

                                    if (ce.Degree > 1)
                                    {
                                        int count = Convert.ToInt32(ce.GetLength() / sampleLength);
                                        count = Math.Max(4, count);
                                        ce.DivideByCount(count, false, out Point3d[] ptsDetail);
                                        var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);
                                        graphicsPath.AddClosedCurve(pointFs);

                                        // draw black background
                                        solidBrushWhite = new SolidBrush(System.Drawing.Color.Black);
                                        g.FillPath(solidBrushWhite, graphicsPath);

                                        Pen penW = new Pen(System.Drawing.Color.White, marginEdge);
                                        penW.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                        penW.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                        g.DrawClosedCurve(penW, pointFs);
                                        penW.Dispose();
                                        solidBrushWhite.Dispose();
                                    }

                                    if (ce.Degree <= 1)
                                    {
                                        ce.TryGetPolyline(out Polyline PlDetail);
                                        NurbsCurve nurbDetail = PlDetail.ToNurbsCurve();
                                        Point3d[] ptsDetail = new DM_Curve().ControlPoints(nurbDetail).ToArray();
                                        var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);
                                        graphicsPath.AddPolygon(pointFs);

                                        // draw black background
                                        solidBrushWhite = new SolidBrush(System.Drawing.Color.Black);
                                        g.FillPath(solidBrushWhite, graphicsPath);

                                        Pen penW = new Pen(System.Drawing.Color.White, marginEdge);
                                        penW.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                        penW.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                        g.DrawPolygon(penW, pointFs);
                                        penW.Dispose();
                                        solidBrushWhite.Dispose();
                                    }

                                    // edgeFinded segments are stroked black with flat caps, so no
                                    // white margin appears along them in the mask.
                                    for (int i = 0; i < edgeFinded.Count; i++)
                                    {
                                        List<Point3d> gp2 = new DM_Curve().GrevillePoints(edgeFinded[i]);
                                        List<Point3d> ptsProj2 = new List<Point3d>();

                                        for (int j = 0; j < gp2.Count; j++)
                                        {
                                            trimmedSrf.ClosestPoint(gp2[j], out double uu, out double vv);
                                            ptsProj2.Add(nSrf.PointAt(uu, vv));
                                        }

                                        Curve cd = edgeFinded[i].DuplicateCurve();
                                        new DM_Curve().RecreateByGrevillePoints(ref cd, ptsProj2);

                                        if (cd.Degree > 1)
                                        {
                                            int count = Convert.ToInt32(cd.GetLength() / sampleLength);
                                            count = Math.Max(4, count);
                                            cd.DivideByCount(count, false, out Point3d[] ptsDetail);
                                            var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);

                                            // for stroking
                                            Pen penW = new Pen(System.Drawing.Color.Black, marginEdge);
                                            penW.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                                            penW.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                                            g.DrawCurve(penW, pointFs);
                                            penW.Dispose();
                                        }

                                        if (cd.Degree <= 1)
                                        {
                                            cd.TryGetPolyline(out Polyline PlDetail);
                                            NurbsCurve nurbDetail = PlDetail.ToNurbsCurve();
                                            Point3d[] ptsDetail = new DM_Curve().ControlPoints(nurbDetail).ToArray();
                                            var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);

                                            // for stroking
                                            Pen penW = new Pen(System.Drawing.Color.Black, marginEdge);
                                            penW.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                                            penW.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                                            g.DrawLines(penW, pointFs);
                                            penW.Dispose();
                                        }
                                    }

                                    // holeFinded segments are stroked white and kept for the lift
                                    // pass, like the real edges in the fallback branch.
                                    for (int i = 0; i < holeFinded.Count; i++)
                                    {
                                        List<Point3d> gp2 = new DM_Curve().GrevillePoints(holeFinded[i]);
                                        List<Point3d> ptsProj2 = new List<Point3d>();

                                        for (int j = 0; j < gp2.Count; j++)
                                        {
                                            trimmedSrf.ClosestPoint(gp2[j], out double uu, out double vv);
                                            ptsProj2.Add(nSrf.PointAt(uu, vv));
                                        }

                                        Curve cd = holeFinded[i].DuplicateCurve();
                                        new DM_Curve().RecreateByGrevillePoints(ref cd, ptsProj2);

                                        if (cd.Degree > 1)
                                        {
                                            int count = Convert.ToInt32(cd.GetLength() / sampleLength);
                                            count = Math.Max(4, count);
                                            cd.DivideByCount(count, false, out Point3d[] ptsDetail);
                                            var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);
                                            System.Drawing.Drawing2D.GraphicsPath edgePath = new System.Drawing.Drawing2D.GraphicsPath();
                                            edgePath.AddCurve(pointFs);
                                            graphicsPathList.Add(edgePath);

                                            // for stroking
                                            Pen penW = new Pen(System.Drawing.Color.White, marginEdge);
                                            penW.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                            penW.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                            g.DrawCurve(penW, pointFs);
                                            penW.Dispose();
                                        }

                                        if (cd.Degree <= 1)
                                        {
                                            cd.TryGetPolyline(out Polyline PlDetail);
                                            NurbsCurve nurbDetail = PlDetail.ToNurbsCurve();
                                            Point3d[] ptsDetail = new DM_Curve().ControlPoints(nurbDetail).ToArray();
                                            var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);
                                            System.Drawing.Drawing2D.GraphicsPath edgePath = new System.Drawing.Drawing2D.GraphicsPath();
                                            edgePath.AddCurve(pointFs);
                                            graphicsPathList.Add(edgePath);

                                            // for stroking
                                            Pen penW = new Pen(System.Drawing.Color.White, marginEdge);
                                            penW.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                            penW.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                                            g.DrawLines(penW, pointFs);
                                            penW.Dispose();
                                        }
                                    }

                                    // Closed holes from the unrolled piece are filled and outlined
                                    // white and added to graphicsPath2.
                                    for (int i = 0; i < holesOk.Count; i++)
                                    {
                                        List<Point3d> gp2 = new DM_Curve().GrevillePoints(holesOk[i]);
                                        List<Point3d> ptsProj2 = new List<Point3d>();

                                        for (int j = 0; j < gp2.Count; j++)
                                        {
                                            trimmedSrf.ClosestPoint(gp2[j], out double uu, out double vv);
                                            ptsProj2.Add(nSrf.PointAt(uu, vv));
                                        }

                                        Curve cd = holesOk[i].DuplicateCurve();
                                        new DM_Curve().RecreateByGrevillePoints(ref cd, ptsProj2);

                                        if (cd.Degree > 1)
                                        {
                                            int count = Convert.ToInt32(cd.GetLength() / sampleLength);
                                            count = Math.Max(4, count);
                                            cd.DivideByCount(count, false, out Point3d[] ptsDetail);
                                            var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);
                                            graphicsPath2.AddClosedCurve(pointFs);

                                            // fill hole white
                                            SolidBrush solidBrushW = new SolidBrush(System.Drawing.Color.White);
                                            g.FillPath(solidBrushW, graphicsPath2);

                                            Pen penW = new Pen(System.Drawing.Color.White, marginHole);
                                            g.DrawClosedCurve(penW, pointFs);
                                            penW.Dispose();
                                            solidBrushW.Dispose();
                                        }

                                        if (cd.Degree <= 1)
                                        {
                                            cd.TryGetPolyline(out Polyline PlDetail);
                                            NurbsCurve nurbDetail = PlDetail.ToNurbsCurve();
                                            Point3d[] ptsDetail = new DM_Curve().ControlPoints(nurbDetail).ToArray();
                                            var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);
                                            graphicsPath2.AddPolygon(pointFs);

                                            // fill hole white
                                            SolidBrush solidBrushW = new SolidBrush(System.Drawing.Color.White);
                                            g.FillPath(solidBrushW, graphicsPath2);

                                            Pen penW = new Pen(System.Drawing.Color.White, marginHole);
                                            g.DrawPolygon(penW, pointFs);
                                            penW.Dispose();
                                            solidBrushW.Dispose();
                                        }
                                    }
                                }
                                // Same mask steps as the fallback branch: invert, use as an 8-bit
                                // mask, resize the source, and black out the masked areas.
                                masked = masked.Clone(new Rectangle(0, 0, masked.Width, masked.Height), PixelFormat.Format24bppRgb);
                                Invert invert = new Invert();
                                masked = invert.Apply(masked);

                                Bitmap mask = masked.Clone(new Rectangle(0, 0, masked.Width, masked.Height), PixelFormat.Format8bppIndexed);
                                ApplyMask applyMask = new ApplyMask(mask);
                                ResizeBilinear resize = new ResizeBilinear(masked.Width, masked.Height);
                                bitmapClone = resize.Apply(bitmapClone);
                                bitmapClone = applyMask.Apply(bitmapClone);
                                bitmapClone = invert.Apply(bitmapClone);
                                bitmapClone = invert.Apply(bitmapClone);

                                using (Graphics g = System.Drawing.Graphics.FromImage(bitmapClone))
                                {
                                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                                    g.CompositingQuality = CompositingQuality.GammaCorrected;

                                    // lift texts
                                    Color colorEdge = System.Drawing.Color.FromArgb((int)(liftEdge * 225), (int)(liftEdge * 225), (int)(liftEdge * 225));
                                    Pen penEdge = new Pen(colorEdge, marginEdge);
                                    penEdge.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                                    penEdge.EndCap = System.Drawing.Drawing2D.LineCap.Square;

                                    foreach (System.Drawing.Drawing2D.GraphicsPath path in graphicsPathList)
                                    {
                                        g.DrawPath(penEdge, path);
                                    }

                                    Color colorHole = System.Drawing.Color.FromArgb((int)(liftHole * 225), (int)(liftHole * 225), (int)(liftHole * 225));
                                    SolidBrush solidBrush = new SolidBrush(colorHole);
                                    g.FillPath(solidBrush, graphicsPath2);
                                    Pen penHole = new Pen(colorHole, marginHole);
                                    // Hole outlines here use round caps.
                                    penHole.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                    penHole.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                    g.DrawPath(penHole, graphicsPath2);

                                    penEdge.Dispose();
                                    graphicsPath.Dispose();
                                    graphicsPathList = new List<System.Drawing.Drawing2D.GraphicsPath>();
                                    solidBrush.Dispose();
                                    penHole.Dispose();
                                    graphicsPath2.Dispose();
                                }

                                // create with final bitmap and return proper surface
                                srfReliefUntrim = SurfaceReliefAI(licStatusList, srfBrep.Faces[0].UnderlyingSurface(), bitmapClone, inPixelsPreUnit, puMulti, kernalSize, puDecline, compenFa, iteration, ai_ON, projecPlanes, degreeU, degreeV, depth, depthRemap, edgeLockESWN, edgeAlignESWN, alignHgtESWN, alignDistESWN, moveSeamTo0, tolerance * tolerance, collisionDistance, out demo_ON, out bmpTexture).ToBrep();

                                // Without splitting, the untrimmed relief is the result.
                                if (!split_ON) brep = srfReliefUntrim;

                                if (split_ON)
                                {
                                    List<Curve> edgeProj = new List<Curve>();

                                    for (int i = 0; i < edgesOnSrf.Count; i++)
                                    {
                                        // Edges are pulled onto the relief face and joined before
                                        // splitting.
                                        Curve[] curveOnSrf = Curve.PullToBrepFace(edgesOnSrf[i], srfReliefUntrim.Faces[0], tolerance);
                                        curveOnSrf = Curve.JoinCurves(curveOnSrf);
                                        edgeProj.AddRange(curveOnSrf);
                                    }                                    

                                    splitFaces = srfReliefUntrim.Split(edgeProj, tolerance);

                                    // jugdement if split by closed edge crvs
                                    if (splitFaces.Length > 1)
                                    {
                                        BoundingBox baseBrepBox = srfBrep.GetBoundingBox(true);
                                        int idSplit = 0;
                                        double min = Double.MaxValue;

                                        for (int i = 0; i < splitFaces.Length; i++)
                                        {
                                            double dis = splitFaces[i].GetBoundingBox(true).Center.DistanceTo(baseBrepBox.Center);
                                            if (dis < min)
                                            {
                                                min = dis;
                                                idSplit = i;
                                            }
                                        }
                                        brep = splitFaces[idSplit];                                        
                                    }

                                    if (splitFaces.Length == 1)
                                        brep = splitFaces[0];

                                    if (splitFaces.Length == 0)
                                        brep = srfReliefUntrim;

                                    // jugdement if split by closed inner edge crvs
                                    if (holesOnSrf.Count > 0)
                                    {
                                        List<Curve> edgeProj2 = new List<Curve>();

                                        for (int i = 0; i < holesOnSrf.Count; i++)
                                        {
                                            if (!holesOnSrf[i].IsPlanar())
                                            {
                                                Curve[] curveOnSrf2 = Curve.PullToBrepFace(holesOnSrf[i], srfReliefUntrim.Faces[0], tolerance);
                                                curveOnSrf2 = Curve.JoinCurves(curveOnSrf2);
                                                if (curveOnSrf2[0].IsClosed)
                                                    edgeProj2.Add(curveOnSrf2[0]);
                                            }

                                            if (holesOnSrf[i].IsPlanar())
                                            {
                                                Curve[] curveOnSrf2 = Curve.ProjectToBrep(holesOnSrf[i], srfReliefUntrim, new DM_Curve().CurvePlane(holesOnSrf[i]).Normal, tolerance);
                                                curveOnSrf2 = Curve.JoinCurves(curveOnSrf2);
                                                if (curveOnSrf2[0].IsClosed)
                                                    edgeProj2.Add(curveOnSrf2[0]);
                                            }
                                        }

                                        Brep[] holeSplitFaces = brep.Split(edgeProj2, tolerance);                                        
                                        int idSplit = 0;
                                        double min = Double.MaxValue;

                                        // The piece whose box volume is closest to the whole is
                                        // the one with holes.
                                        if (holeSplitFaces.Length > 1)
                                        {
                                            BoundingBox multiPiercedBrepBox = brep.GetBoundingBox(true);

                                            for (int i = 0; i < holeSplitFaces.Length; i++)
                                            {
                                                BoundingBox piercedBrepBox = holeSplitFaces[i].GetBoundingBox(true);
                                                double volDif = Math.Abs(multiPiercedBrepBox.Volume - piercedBrepBox.Volume);

                                                if (volDif < min)
                                                {
                                                    min = volDif; idSplit = i;
                                                }
                                            }

                                            brep = holeSplitFaces[idSplit];
                                        }
                                    }                                    
                                }
                            }
                        }
                    }
                        
                    // create relief base, need to distinguish openFace and closedFace
                    if (!brepFace.IsClosed(0) && !brepFace.IsClosed(1))
                    {                        
                        
                        // make sure the edge is a closed curve
                        Curve[] brepEdge = srfBrep.DuplicateNakedEdgeCurves(true, false);
                        // For an open trimmed face, the outer edges are joined and become the
                        // returned edges.
                        brepEdge = Curve.JoinCurves(brepEdge);
                        edgesOnSrf = brepEdge.ToList();
                        // The outline is the first curve from joining again; the mask path runs
                        // only when it is closed.
                        Curve joinedEdge = Curve.JoinCurves(brepEdge)[0];                        

                        // new surface fitting original bounding box area
                        if (!joinedEdge.IsClosed)
                        {
                            message = "Fail to return surface edge.";
                        }

                        if (joinedEdge.IsClosed)
                        {
                            // The face's own underlying surface is the UV reference, so edges map
                            // through the untrimmed surface's parameters.
                            Surface trimmedSrf = brepFace.UnderlyingSurface();
                            trimmedSrf.SetDomain(0, new Interval(0, 1));
                            trimmedSrf.SetDomain(1, new Interval(0, 1));

                            BrepFace surfaceFace = brepFace;
                            double x = 0;
                            double y = 0;
                            bool get = trimmedSrf.GetSurfaceSize(out x, out y);
                                
                            // Pixel size of the mask, rounded as in the other branches: 12 × 8
                            // units at 5 per unit and multiplier 2 gives 120 × 80.
                            int userWidth = Convert.ToInt32(x * inPixelsPreUnit * puMulti);
                            int userHeight = Convert.ToInt32(y * inPixelsPreUnit * puMulti);
                            int marginEdge = Convert.ToInt32((x + y) * 0.5 * inPixelsPreUnit * puMulti * marginEdgeRatio * maskScale);
                            int marginHole = Convert.ToInt32((x + y) * 0.5 * inPixelsPreUnit * puMulti * marginHoleRatio * maskScale);
                            Plane pl = Plane.WorldXY;
                            Vector3d shift = pl.YAxis * -userHeight;
                            pl.Transform(Transform.Translation(shift));
                            Rectangle3d rec = new Rectangle3d(pl, userWidth, userHeight);
                            NurbsSurface nSrf = NurbsSurface.CreateFromPlane(pl, rec.X, rec.Y, 1, 1, 2, 2);
                            nSrf.SetDomain(0, new Interval(0, 1));
                            nSrf.SetDomain(1, new Interval(0, 1));                       

                            Bitmap masked = new Bitmap(userWidth, userHeight, PixelFormat.Format32bppArgb);

                            // test text drawing approach
                            System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
                            graphicsPath.FillMode = System.Drawing.Drawing2D.FillMode.Winding;

                            System.Drawing.Drawing2D.GraphicsPath graphicsPath2 = new System.Drawing.Drawing2D.GraphicsPath();
                            graphicsPath2.FillMode = System.Drawing.Drawing2D.FillMode.Winding;

                            // draw masks
                            using (Graphics g = System.Drawing.Graphics.FromImage(masked))
                            {
                                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                                g.CompositingQuality = CompositingQuality.GammaCorrected;

                                // drawing the mask pictures, making it work
                                List<Point3d> gp1 = new DM_Curve().GrevillePoints(joinedEdge);
                                // Outline points are moved to the same UV on the pixel rectangle.
                                List<Point3d> ptsProj = new List<Point3d>();

                                for (int i = 0; i < gp1.Count; i++)
                                {
                                    trimmedSrf.ClosestPoint(gp1[i], out double uu, out double vv);
                                    ptsProj.Add(nSrf.PointAt(uu, vv));
                                }

                                Curve cd = joinedEdge.DuplicateCurve();
                                new DM_Curve().RecreateByGrevillePoints(ref cd, ptsProj);

                                SolidBrush solidBrushW = new SolidBrush(System.Drawing.Color.White);
                                // The mask starts white before the outline is filled black.
                                g.FillRectangle(solidBrushW, new Rectangle(0, 0, masked.Width, masked.Height));

                                if (cd.Degree > 1)
                                {
                                    int count = Convert.ToInt32(cd.GetLength() / sampleLength);
                                    count = Math.Max(4, count);
                                    cd.DivideByCount(count, false, out Point3d[] ptsDetail);
                                    var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);
                                    graphicsPath.AddClosedCurve(pointFs);

                                    // draw black background
                                    solidBrushW = new SolidBrush(System.Drawing.Color.Black);
                                    // The outline interior is filled black.
                                    g.FillPath(solidBrushW, graphicsPath);

                                    // The edge margin is stroked white with round caps.
                                    Pen penW = new Pen(System.Drawing.Color.White, marginEdge);
                                    penW.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                    penW.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                    g.DrawClosedCurve(penW, pointFs);
                                    penW.Dispose();
                                    solidBrushW.Dispose();
                                }

                                if (cd.Degree <= 1)
                                {
                                    cd.TryGetPolyline(out Polyline PlDetail);
                                    NurbsCurve nurbDetail = PlDetail.ToNurbsCurve();
                                    Point3d[] ptsDetail = new DM_Curve().ControlPoints(nurbDetail).ToArray();
                                    var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsDetail);
                                    graphicsPath.AddPolygon(pointFs);

                                    // draw black background
                                    solidBrushW = new SolidBrush(System.Drawing.Color.Black);
                                    g.FillPath(solidBrushW, graphicsPath);

                                    Pen penW = new Pen(System.Drawing.Color.White, marginEdge);
                                    penW.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                    penW.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                    g.DrawPolygon(penW, pointFs);
                                    penW.Dispose();
                                    solidBrushW.Dispose();
                                }

                                // collect closed holes
                                Curve[] brepHoles = srfBrep.DuplicateNakedEdgeCurves(false, true);
                                // Holes are collected again here, and only the closed ones are
                                // kept.
                                brepHoles = Curve.JoinCurves(brepHoles);
                                holesOnSrf = new List<Curve>();

                                for (int i = 0; i < brepHoles.Length; i++)
                                    if (brepHoles[i].IsClosed) holesOnSrf.Add(brepHoles[i]);

                                for (int i = 0; i < holesOnSrf.Count; i++)
                                {
                                    List<Point3d> gp2 = new DM_Curve().GrevillePoints(holesOnSrf[i]);
                                    List<Point3d> ptsProj2 = new List<Point3d>();

                                    for (int j = 0; j < gp2.Count; j++)
                                    {
                                        trimmedSrf.ClosestPoint(gp2[j], out double uu, out double vv);
                                        ptsProj2.Add(nSrf.PointAt(uu, vv));
                                    }

                                    Curve cw = holesOnSrf[i].DuplicateCurve();
                                    new DM_Curve().RecreateByGrevillePoints(ref cw, ptsProj2);

                                    if (cw.Degree > 1)
                                    {
                                        int count = Convert.ToInt32(cw.GetLength() / sampleLength);
                                        count = Math.Max(4, count);
                                        cw.DivideByCount(count, false, out Point3d[] ptsHole);
                                        var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsHole);
                                        graphicsPath2.AddClosedCurve(pointFs);

                                        // fill hole white
                                        SolidBrush solidBrushWi = new SolidBrush(System.Drawing.Color.White);
                                        // The hole is filled white, so the relief is masked out
                                        // inside it.
                                        g.FillPath(solidBrushWi, graphicsPath2);

                                        Pen penW = new Pen(System.Drawing.Color.White, marginHole);
                                        penW.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                        penW.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                        g.DrawClosedCurve(penW, pointFs);
                                        penW.Dispose();
                                        solidBrushWi.Dispose();
                                    }

                                    if (cw.Degree <= 1)
                                    {
                                        cw.TryGetPolyline(out Polyline PlHole);
                                        NurbsCurve nurbHole = PlHole.ToNurbsCurve();
                                        Point3d[] ptsHole = new DM_Curve().ControlPoints(nurbHole).ToArray();
                                        var pointFs = new DM_Point().Point3dArrayToMirrorPointFArray(ptsHole);
                                        graphicsPath2.AddPolygon(pointFs);

                                        // fill hole white
                                        SolidBrush solidBrushWi = new SolidBrush(System.Drawing.Color.White);
                                        g.FillPath(solidBrushWi, graphicsPath2);

                                        Pen penW = new Pen(System.Drawing.Color.White, marginHole);
                                        penW.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                        penW.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                        g.DrawPolygon(penW, pointFs);
                                        penW.Dispose();
                                        solidBrushWi.Dispose();
                                    }
                                }
                            }
                            masked = masked.Clone(new Rectangle(0, 0, masked.Width, masked.Height), PixelFormat.Format24bppRgb);
                            Invert invert = new Invert();
                            masked = invert.Apply(masked);

                            Bitmap mask = masked.Clone(new Rectangle(0, 0, masked.Width, masked.Height), PixelFormat.Format8bppIndexed);
                            ApplyMask applyMask = new ApplyMask(mask);
                            ResizeBilinear resize = new ResizeBilinear(masked.Width, masked.Height);
                            bitmapClone = resize.Apply(bitmapClone);
                            bitmapClone = applyMask.Apply(bitmapClone);
                            bitmapClone = invert.Apply(bitmapClone);
                            bitmapClone = invert.Apply(bitmapClone);

                            using (Graphics g = System.Drawing.Graphics.FromImage(bitmapClone))
                            {
                                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                                g.CompositingQuality = CompositingQuality.GammaCorrected;

                                // lift texts
                                Color colorEdge = System.Drawing.Color.FromArgb((int)(liftEdge * 225), (int)(liftEdge * 225), (int)(liftEdge * 225));
                                Pen penEdge = new Pen(colorEdge, marginEdge);
                                penEdge.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                penEdge.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                // Here the whole outline path is stroked in the edge lift grey.
                                g.DrawPath(penEdge, graphicsPath);
                                penEdge.Dispose();
                                graphicsPath.Dispose();

                                Color colorHole = System.Drawing.Color.FromArgb((int)(liftHole * 225), (int)(liftHole * 225), (int)(liftHole * 225));
                                SolidBrush solidBrush = new SolidBrush(colorHole);
                                // Holes are filled and outlined in the hole lift grey.
                                g.FillPath(solidBrush, graphicsPath2);
                                Pen penHole = new Pen(colorHole, marginHole);
                                penHole.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                penHole.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                g.DrawPath(penHole, graphicsPath2);
                                solidBrush.Dispose();
                                penHole.Dispose();
                                graphicsPath2.Dispose();
                            }

                            // create with final bitmap and return proper surface
                            srfReliefUntrim = SurfaceReliefAI(licStatusList, srfBrep.Faces[0].UnderlyingSurface(), bitmapClone, inPixelsPreUnit, puMulti, kernalSize, puDecline, compenFa, iteration, ai_ON, projecPlanes, degreeU, degreeV, depth, depthRemap, edgeLockESWN, edgeAlignESWN, alignHgtESWN, alignDistESWN, moveSeamTo0, tolerance * tolerance, collisionDistance, out demo_ON, out bmpTexture).ToBrep();

                            if (!split_ON) brep = srfReliefUntrim;                            

                            // split back edge
                            if (split_ON)
                            {
                                List<Curve> edgeProj = new List<Curve>();

                                if (joinedEdge.IsPlanar())
                                {
                                    // A planar outline splits the relief by projecting the curve
                                    // along its plane's normal.
                                    splitFaces = srfReliefUntrim.Split(new List<Curve> { joinedEdge }, new DM_Curve().CurvePlane(joinedEdge).Normal, true, tolerance);
                                }

                                else
                                {
                                    // A non-planar outline is pulled onto the relief face, and
                                    // only closed joined curves cut.
                                    Curve[] curveOnSrf = Curve.PullToBrepFace(joinedEdge, srfReliefUntrim.Faces[0], tolerance);
                                    curveOnSrf = Curve.JoinCurves(curveOnSrf);
                                    foreach (Curve crv in curveOnSrf)
                                    {
                                        if (crv.IsClosed) edgeProj.Add(crv);
                                    }

                                    splitFaces = srfReliefUntrim.Split(edgeProj, tolerance);
                                }                                

                                // jugdement to return a proper base curve for interpolated relief
                                if (splitFaces.Length > 1)
                                {
                                    // Among several pieces, the one whose outer naked edge length
                                    // is closest to the original's wins: an original perimeter of
                                    // 40 and pieces of 40.2 and 120 choose the first.
                                    Curve[] edgeCrvs = srfBrep.DuplicateNakedEdgeCurves(true, false);
                                    double oriLen = 0;

                                    foreach (Curve crv in edgeCrvs)
                                    {
                                        oriLen += crv.GetLength();
                                    }

                                    int idSplit = 0;
                                    double min = Double.MaxValue;

                                    for (int i = 0; i < splitFaces.Length; i++)
                                    {
                                        edgeCrvs = splitFaces[i].DuplicateNakedEdgeCurves(true, false);
                                        double newLen = 0;
                                        foreach (Curve crv in edgeCrvs)
                                        {
                                            newLen += crv.GetLength();
                                        }

                                        double difLen = Math.Abs(newLen - oriLen);

                                        if (difLen < min)
                                        {
                                            min = difLen;
                                            idSplit = i;
                                        }
                                    }

                                    brep = splitFaces[idSplit];
                                }

                                if (splitFaces.Length == 1)
                                    brep = splitFaces[0];

                                // No split pieces leaves the untrimmed relief as the result.
                                if (splitFaces.Length == 0)
                                    brep = srfReliefUntrim;

                                // jugdement if split by closed innter edge crvs
                                if (holesOnSrf.Count > 0)
                                {
                                    // Holes trim the chosen piece as in the closed-face branches.
                                    List<Curve> edgeProj2 = new List<Curve>();

                                    for (int i = 0; i < holesOnSrf.Count; i++)
                                    {
                                        if (!holesOnSrf[i].IsPlanar())
                                        {
                                            Curve[] curveOnSrf2 = Curve.PullToBrepFace(holesOnSrf[i], srfReliefUntrim.Faces[0], tolerance);
                                            curveOnSrf2 = Curve.JoinCurves(curveOnSrf2);
                                            if (curveOnSrf2[0].IsClosed)
                                                edgeProj2.Add(curveOnSrf2[0]);
                                        }

                                        if (holesOnSrf[i].IsPlanar())
                                        {
                                            Curve[] curveOnSrf2 = Curve.ProjectToBrep(holesOnSrf[i], srfReliefUntrim, new DM_Curve().CurvePlane(holesOnSrf[i]).Normal, tolerance);
                                            curveOnSrf2 = Curve.JoinCurves(curveOnSrf2);
                                            if (curveOnSrf2[0].IsClosed)
                                                edgeProj2.Add(curveOnSrf2[0]);
                                        }
                                    }

                                    Brep[] holeSplitFaces = brep.Split(edgeProj2, tolerance);
                                    int idSplit = 0;
                                    double min = Double.MaxValue;

                                    // The piece whose box volume is closest to the pierced whole
                                    // is kept.
                                    if (holeSplitFaces.Length > 1)
                                    {
                                        BoundingBox multiPiercedBrepBox = brep.GetBoundingBox(true);

                                        for (int i = 0; i < holeSplitFaces.Length; i++)
                                        {
                                            BoundingBox piercedBrepBox = holeSplitFaces[i].GetBoundingBox(true);
                                            double volDif = Math.Abs(multiPiercedBrepBox.Volume - piercedBrepBox.Volume);

                                            if (volDif < min)
                                            {
                                                min = volDif; idSplit = i;
                                            }
                                        }
                                        brep = holeSplitFaces[idSplit];
                                    }
                                }                                
                            }
                        }
                    }
                }                
                // The working copy of the image is disposed after every mask and relief pass has
                // used it.
                bitmapClone.Dispose();
            }

            // brep stays null when relief is on and no branch produced a surface, for example a
            // closed face with an open outline.
            return brep;
        }

        /// <summary>
        /// Cut down a reliefed surface by surface-surface intersection. Please note this method is quite powerful and time costing, directy parent surface doesn't work here.
        /// </summary>
        /// <param name="relief"></param>
        /// <param name="bitmap"></param>
        /// <param name="inPixelsPreUnit"></param>
        /// <param name="iteration"></param>
        /// <param name="projecPlanes"></param>
        /// <param name="degreeU"></param>
        /// <param name="degreeV"></param>
        /// <param name="depthRemap"></param>
        /// <param name="moveSeamTo0"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        internal Brep[] CullReliefBackground(Brep relief, Bitmap bitmap, double inPixelsPreUnit, int puMulti, int kernalSize, int iteration, double collisionDistance, List<Plane> projecPlanes, int degreeU, int degreeV, Rhino.Geometry.Interval depth, bool depthRemap, bool[] edgeLockESWN, bool[] edgeAlignESWN, double[] alignHgtESWN, double[] alignDistESWN, bool moveSeamTo0, double tolerance)
        {
            Brep[] breps;

            // Re-runs the relief on the face of an existing relief with a blurred copy of the
            // image, intersects the two surfaces, and splits the relief along the joined
            // intersection curves, returning every piece.
            Bitmap bitmapClone = (Bitmap)bitmap.Clone();

            if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed || bitmap.PixelFormat != PixelFormat.Format24bppRgb)
                bitmapClone = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb);

            // The image is clamped to the relief's first face at the given density and multiplier.
            Bitmap bitmapClamped = new DM_Bitmap().ClampBySurface(relief.Faces[0], bitmapClone, inPixelsPreUnit, puMulti, out double x, out double y, out int userWidth, out int userHeight);
            double sigma = inPixelsPreUnit / 3;

            // The blur uses half of density / 3 as sigma and twice the kernel size, applied
            // iteration times.
            GaussianBlur gaussianBlur = new GaussianBlur(sigma * 0.5, kernalSize * 2);
            for (int i = 0; i < iteration; i++) gaussianBlur.ApplyInPlace(bitmapClamped);

            // A second relief is built from the relief's underlying surface and the blurred image,
            // with tolerance² as the seam tolerance.
            Surface srf = SurfaceRecreateByBitmapBrightness(projecPlanes, relief.Faces[0].UnderlyingSurface(), bitmapClamped, inPixelsPreUnit, degreeU, degreeV, depth, depthRemap, edgeLockESWN, edgeAlignESWN, alignHgtESWN, alignDistESWN, moveSeamTo0, tolerance * tolerance, collisionDistance, out List<Curve> crvList);

            Curve[] curves;
            // The curves where the relief and the second surface cross mark where the two differ.
            Rhino.Geometry.Intersect.Intersection.BrepSurface(relief, srf, tolerance, out curves, out Point3d[] points);
            
            curves = Curve.JoinCurves(curves);
            // The relief is split along those curves, and every piece is returned without any
            // selection.
            breps = relief.Split(curves, tolerance);

            return breps;
        }

        #endregion
    }
}
