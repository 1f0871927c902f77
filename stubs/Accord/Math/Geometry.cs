// Replacement of Accord.NET: shape checks on blob edge points (Accord.Math.Geometry). No Circle or Line type is
// defined here, so that Rhino's types of those names stay unambiguous in the plug-in.
using System;
using System.Collections.Generic;

namespace Accord.Math.Geometry
{
    public enum PolygonSubType { Unknown, Trapezoid, Parallelogram, Rectangle, Rhombus, Square }

    public static class PointsCloud
    {
        /// <summary>Corners of a quadrilateral (or triangle) around a point cloud, in order around the shape:
        /// the point farthest from the centre, the point farthest from it, and on each side of the line through
        /// the two the point farthest from that line (left out when it lies within 10 % of that line's length).</summary>
        public static List<IntPoint> FindQuadrilateralCorners(List<IntPoint> cloud)
        {
            var corners = new List<IntPoint>();
            if (cloud == null || cloud.Count == 0) return corners;
            double cx = 0, cy = 0;
            foreach (var p in cloud) { cx += p.X; cy += p.Y; }
            cx /= cloud.Count; cy /= cloud.Count;
            IntPoint p1 = cloud[0], p2 = cloud[0];
            double best = -1;
            foreach (var p in cloud) { double d = (p.X - cx) * (p.X - cx) + (p.Y - cy) * (p.Y - cy); if (d > best) { best = d; p1 = p; } }
            best = -1;
            foreach (var p in cloud) { double d = Dist2(p, p1); if (d > best) { best = d; p2 = p; } }
            double len = System.Math.Sqrt(Dist2(p1, p2));
            if (len == 0) { corners.Add(p1); return corners; }
            IntPoint left = p1, right = p1; double dl = 0, dr = 0;
            foreach (var p in cloud)
            {
                double d = ((p2.X - p1.X) * (p.Y - p1.Y) - (p2.Y - p1.Y) * (p.X - p1.X)) / len;
                if (d > dl) { dl = d; left = p; }
                if (-d > dr) { dr = -d; right = p; }
            }
            double min = 0.1 * len;
            corners.Add(p1);
            if (dl > min) corners.Add(left);
            corners.Add(p2);
            if (dr > min) corners.Add(right);
            return corners;
        }

        internal static double Dist2(IntPoint a, IntPoint b) => (double)(a.X - b.X) * (a.X - b.X) + (double)(a.Y - b.Y) * (a.Y - b.Y);

        /// <summary>Distance of a point to the segment a-b.</summary>
        internal static double SegmentDistance(IntPoint p, IntPoint a, IntPoint b)
        {
            double vx = b.X - a.X, vy = b.Y - a.Y, l2 = vx * vx + vy * vy;
            double t = l2 == 0 ? 0 : System.Math.Max(0, System.Math.Min(1, ((p.X - a.X) * vx + (p.Y - a.Y) * vy) / l2));
            double dx = a.X + t * vx - p.X, dy = a.Y + t * vy - p.Y;
            return System.Math.Sqrt(dx * dx + dy * dy);
        }
    }

    /// <summary>Checks whether blob edge points form a circle, a triangle or a kind of quadrilateral; a shape
    /// passes when the mean distance of the points from it is within max(0.5, 3 % of the shape's size).</summary>
    public class SimpleShapeChecker
    {
        const float minAcceptableDistortion = 0.5f, relativeDistortionLimit = 0.03f;
        const float angleError = 7, lengthError = 0.1f;

        static void Bounds(List<IntPoint> pts, out double minX, out double minY, out double maxX, out double maxY)
        {
            minX = minY = double.MaxValue; maxX = maxY = double.MinValue;
            foreach (var p in pts) { minX = System.Math.Min(minX, p.X); minY = System.Math.Min(minY, p.Y); maxX = System.Math.Max(maxX, p.X); maxY = System.Math.Max(maxY, p.Y); }
        }

        public bool IsCircle(List<IntPoint> edgePoints) => IsCircle(edgePoints, out _, out _);

        public bool IsCircle(List<IntPoint> edgePoints, out FloatPoint center, out float radius)
        {
            center = new FloatPoint(); radius = 0;
            if (edgePoints == null || edgePoints.Count < 8) return false;
            Bounds(edgePoints, out double minX, out double minY, out double maxX, out double maxY);
            double cx = (minX + maxX) / 2, cy = (minY + maxY) / 2, w = maxX - minX, h = maxY - minY;
            center = new FloatPoint((float)cx, (float)cy);
            radius = (float)((w + h) / 4);
            double mean = 0;
            foreach (var p in edgePoints) mean += System.Math.Abs(System.Math.Sqrt((p.X - cx) * (p.X - cx) + (p.Y - cy) * (p.Y - cy)) - radius);
            mean /= edgePoints.Count;
            return mean <= System.Math.Max(minAcceptableDistortion, relativeDistortionLimit * (w + h) / 2);
        }

        public bool IsTriangle(List<IntPoint> edgePoints, out List<IntPoint> corners)
        {
            corners = PointsCloud.FindQuadrilateralCorners(edgePoints ?? new List<IntPoint>());
            return corners.Count == 3 && FitsPolygon(edgePoints, corners);
        }

        static bool FitsPolygon(List<IntPoint> pts, List<IntPoint> corners)
        {
            if (pts.Count < corners.Count) return false;
            Bounds(pts, out double minX, out double minY, out double maxX, out double maxY);
            double mean = 0;
            foreach (var p in pts)
            {
                double d = double.MaxValue;
                for (int i = 0; i < corners.Count; i++) d = System.Math.Min(d, PointsCloud.SegmentDistance(p, corners[i], corners[(i + 1) % corners.Count]));
                mean += d;
            }
            mean /= pts.Count;
            return mean <= System.Math.Max(minAcceptableDistortion, relativeDistortionLimit * ((maxX - minX) + (maxY - minY)) / 2);
        }

        /// <summary>Kind of a quadrilateral from its corners: square (sides equal within 10 %, angles 90 +- 7 degrees),
        /// rectangle, rhombus, parallelogram, trapezoid (one pair of parallel sides) or unknown.</summary>
        public PolygonSubType CheckPolygonSubType(List<IntPoint> corners)
        {
            if (corners == null || corners.Count != 4) return PolygonSubType.Unknown;
            var ang = new double[4]; var len = new double[4]; var dir = new double[4];
            for (int i = 0; i < 4; i++)
            {
                IntPoint a = corners[i], b = corners[(i + 1) % 4];
                len[i] = System.Math.Sqrt(PointsCloud.Dist2(a, b));
                dir[i] = System.Math.Atan2(b.Y - a.Y, b.X - a.X) * 180 / System.Math.PI;
            }
            for (int i = 0; i < 4; i++)
            {
                double d = System.Math.Abs(dir[(i + 1) % 4] - dir[i]) % 180;
                ang[i] = 180 - d > d ? 180 - d : d;   // interior angle modulo orientation, 0..180
            }
            bool Parallel(int i, int j) { double d = System.Math.Abs(dir[i] - dir[j]) % 180; return System.Math.Min(d, 180 - d) <= angleError; }
            bool p02 = Parallel(0, 2), p13 = Parallel(1, 3);
            double maxLen = System.Math.Max(System.Math.Max(len[0], len[1]), System.Math.Max(len[2], len[3]));
            double minLen = System.Math.Min(System.Math.Min(len[0], len[1]), System.Math.Min(len[2], len[3]));
            bool equalSides = maxLen > 0 && (maxLen - minLen) / maxLen <= lengthError;
            if (p02 && p13)
            {
                bool right = true;
                for (int i = 0; i < 4; i++) if (System.Math.Abs(ang[i] - 90) > angleError) right = false;
                if (right) return equalSides ? PolygonSubType.Square : PolygonSubType.Rectangle;
                return equalSides ? PolygonSubType.Rhombus : PolygonSubType.Parallelogram;
            }
            return p02 || p13 ? PolygonSubType.Trapezoid : PolygonSubType.Unknown;
        }
    }
}
