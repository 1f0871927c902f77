/*
 * Traces a raster image into vector outlines with the Potrace routines and returns the result in
 * one of three forms: a redrawn bitmap, Rhino curves, or an SVG string. The constructor or the
 * property setters store the tracing settings. Each trace method then copies those settings into
 * Potrace's static fields, enlarges the source by inPixelsPreUnit, converts it to a binary grid
 * using thred, and traces it into a shared ArrayList of paths. Only the final export step differs
 * between the three methods.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Collections;
using Rhino.Runtime;
using Rhino;
using GH_IO;
using GH_IO.Serialization;

using System.Drawing;
using System.IO;
using System.Windows.Forms;

using RENRITIA;
using Grasshopper.Kernel.Types;

namespace RENRITIA
{
    public class DM_Trace
    {
        Bitmap srcBmp;
        /// <summary>
        /// Threshold handed to Potrace.BitMapToBinary together with the enlarged bitmap to decide
        /// which pixels count as foreground.
        /// </summary>
        int thred;
        int ignoreSize;
        double cornerThr;
        double optTol;
        /// <summary>
        /// Scale applied to the source before tracing. For example, a 200-pixel-wide image at 2.5
        /// is traced at 500 pixels, and curve output is then scaled by 1/2.5 = 0.4 back to source
        /// pixel units.
        /// </summary>
        double inPixelsPreUnit;

        public DM_Trace()
        { }
        public DM_Trace(Bitmap SrcBmp, int Thred, int IgnoreSize, double CornerThr,double OptTol, double InPixelsPreUnit)
        {
            srcBmp = SrcBmp;
            thred = Thred;
            ignoreSize = IgnoreSize;
            cornerThr = CornerThr;
            optTol = OptTol;
            inPixelsPreUnit = InPixelsPreUnit;
        }

        public Bitmap SrcBmp
        {
            get { return srcBmp; }
            set
            {
                // A null bitmap is ignored, so the previously stored source stays in place.
                if (value == null) { return; }
                srcBmp = value;
            }

        }
        public int Thred
        {
            get { return thred; }
            set
            {
                if (value.Equals(null)) { return; }
                thred = value;
            }
        }
        public int IgnoreSize
        {
            get { return ignoreSize; }
            set
            {
                if (value.Equals(null)) { return; }
                ignoreSize = value;
            }
        }
        public double CornerThr
        {
            get { return cornerThr; }
            set
            {
                if (value.Equals(null)) { return; }
                cornerThr = value;
            }
        }
        public double OptTol
        {
            get { return optTol; }
            set
            {
                if (value.Equals(null)) { return; }
                optTol = value;
            }
        }
        public double InPixelsPreUnit
        {
            get { return inPixelsPreUnit; }
            set
            {
                if (value.Equals(null)) { return; }
                inPixelsPreUnit = value;
            }
        }

        /// <summary>
        /// Draws the traced paths at the enlarged size, then resizes that drawing back with bicubic
        /// interpolation, so the returned bitmap has the same width and height as srcBmp.
        /// </summary>
        public Bitmap TraceToBitmap()
        {
            // The Potrace settings are static and shared by every DM_Trace instance, which is why
            // each trace method writes all of them before tracing. A negative optTol passes
            // neither test below, so curveoptimizing keeps whatever value the last run left.
            Potrace.turdsize = ignoreSize;
            Potrace.alphamax = cornerThr;
            Potrace.opttolerance = optTol;
            if (optTol == 0) { Potrace.curveoptimizing = false; }
            if (optTol > 0) { Potrace.curveoptimizing = true; }
            Bitmap bmp = null;
            ArrayList pathList = new ArrayList();
            // Convert.ToInt32 rounds to the nearest integer with ties going to even, so a
            // 201-pixel width at 0.5 gives 100.5, which becomes 100.
            Bitmap srcShowBmp = new DM_Bitmap().Resize(srcBmp, Convert.ToInt32(srcBmp.Width * inPixelsPreUnit), Convert.ToInt32(srcBmp.Height * inPixelsPreUnit), System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);
            bool[,] bmpBinary = Potrace.BitMapToBinary(srcShowBmp, thred);
            Potrace.potrace_trace(bmpBinary, pathList);
            bmp = Potrace.ExportCurve2GDIPlus(pathList, Convert.ToInt32(srcBmp.Width * inPixelsPreUnit), Convert.ToInt32(srcBmp.Height * inPixelsPreUnit));
            bmp = new DM_Bitmap().Resize(bmp, srcBmp.Width, srcBmp.Height, System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);
            if (pathList == null) { return srcBmp; }
            return bmp;
        }
        /// <summary>
        /// Rebuilds each traced outline as one Rhino curve: Bezier segments become cubic NURBS,
        /// other segments become lines, and the pieces are joined and scaled back by
        /// 1/inPixelsPreUnit.
        /// </summary>
        public List<Curve> TracePathToCurve3d()
        {
            Potrace.turdsize = ignoreSize;
            Potrace.alphamax = cornerThr;
            Potrace.opttolerance = optTol;
            if (optTol == 0) { Potrace.curveoptimizing = false; }
            if (optTol > 0) { Potrace.curveoptimizing = true; }
            List<Curve> list = new List<Curve>();
            ArrayList pathList = new ArrayList();
            Point3d origin = new Point3d(0, 0, 0);
            Bitmap srcShowBmp = new DM_Bitmap().Resize(srcBmp, Convert.ToInt32(srcBmp.Width * inPixelsPreUnit), Convert.ToInt32(srcBmp.Height * inPixelsPreUnit), System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);
            bool[,] bmpBinary = Potrace.BitMapToBinary(srcShowBmp, thred);
            Potrace.potrace_trace(bmpBinary, pathList);
            if (pathList == null) { return null; }
            for (int i = 0; i <pathList.Count; i++)
            {
                // Each entry of pathList is itself an ArrayList whose items are Potrace.Curve
                // arrays, and each array holds the segments of one outline.
                ArrayList paths = (ArrayList)pathList[i];
                for (int j = 0; j < paths.Count; j++)
                {
                    Potrace.Curve[] curves = (Potrace.Curve[])paths[j];
                    List<Curve> curveSegmentList = new List<Curve>();
                    for (int n = 0; n < curves.Length; n++)
                    {
                        if (curves[n].Kind == Potrace.CurveKind.Bezier)
                        {
                            // Four points at degree 3 give a single cubic span whose control
                            // polygon is A, ControlPointA, ControlPointB, B, matching the Bezier
                            // segment exactly.
                            List<Point3d> pts = new List<Point3d>()
                            {curves[n].A.ToPoint3d(),curves[n].ControlPointA.ToPoint3d(),curves[n].ControlPointB.ToPoint3d(),curves[n].B.ToPoint3d()};
                            Curve bezierCurve = NurbsCurve.Create(false, 3, pts);
                            // Segments that fail to build or are invalid are skipped instead of
                            // being passed to JoinCurves.
                            if (bezierCurve != null && bezierCurve.IsValid)
                            { curveSegmentList.Add(bezierCurve); }
                        }
                        else
                        {
                            List<Point3d> pts = new List<Point3d>() { curves[n].A.ToPoint3d(), curves[n].B.ToPoint3d() };
                            Curve line = new Line(pts[0], pts[1]).ToNurbsCurve();
                            if (line != null && line.IsValid)
                            { curveSegmentList.Add(line); }
                        }
                    }
                    if (curveSegmentList != null)
                    {
                        // Only the first joined curve is kept, so if the segments join into more
                        // than one piece, the remaining pieces are not added to the list.
                        Curve[] joinCurves = Curve.JoinCurves(curveSegmentList);
                        if (joinCurves.Length != 0)
                        { 
                            // Scaling about the world origin undoes the enlargement from the
                            // resize step, putting coordinates back in source pixel units.
                            joinCurves[0].Transform(Transform.Scale(origin,1/ inPixelsPreUnit));
                            list.Add(joinCurves[0]); 
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns SVG text from Potrace.ExportCurve2SVG, sized to the enlarged dimensions and not
        /// scaled back to the source size.
        /// </summary>
        public string TraceToSVG()
        {
            Potrace.turdsize = ignoreSize;
            Potrace.alphamax = cornerThr;
            Potrace.opttolerance = optTol;
            if (optTol == 0) { Potrace.curveoptimizing = false; }
            if (optTol > 0) { Potrace.curveoptimizing = true; }
            string svg = null;
            ArrayList pathList = new ArrayList();
            Bitmap srcShowBmp = new DM_Bitmap().Resize(srcBmp, Convert.ToInt32(srcBmp.Width * inPixelsPreUnit), Convert.ToInt32(srcBmp.Height * inPixelsPreUnit), System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);
            bool[,] bmpBinary = Potrace.BitMapToBinary(srcShowBmp, thred);
            Potrace.potrace_trace(bmpBinary, pathList);
            svg = Potrace.ExportCurve2SVG(pathList, Convert.ToInt32(srcBmp.Width * inPixelsPreUnit), Convert.ToInt32(srcBmp.Height * inPixelsPreUnit));
            if (pathList == null) { return null; }
            return svg;
        }
    }
}
