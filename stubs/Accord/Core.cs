// Replacement of Accord.NET: the core value types (namespace Accord) that the plug-in uses.
namespace Accord
{
    /// <summary>A point with integer coordinates (pixel positions).</summary>
    public struct IntPoint
    {
        public int X, Y;
        public IntPoint(int x, int y) { X = x; Y = y; }
    }

    /// <summary>A point with single-precision coordinates (blob centres, circle centres).
    /// Not called Point, so that it never clashes with System.Drawing.Point.</summary>
    public struct FloatPoint
    {
        public float X, Y;
        public FloatPoint(float x, float y) { X = x; Y = y; }
    }

    /// <summary>A range of single-precision values.</summary>
    public struct Range
    {
        public float Min, Max;
        public Range(float min, float max) { Min = min; Max = max; }
    }

    /// <summary>A range of integer values.</summary>
    public struct IntRange
    {
        public int Min, Max;
        public IntRange(int min, int max) { Min = min; Max = max; }
    }
}
