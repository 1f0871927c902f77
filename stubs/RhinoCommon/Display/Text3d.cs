// Plain stand-in of RhinoCommon's display: a text placed in 3d, with a bounding box estimated from its characters.
using System;
using System.Globalization;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class Text3d
    {
        public Text3d(string text) : this(text, Plane.WorldXY, 1.0) { }
        public Text3d(string text, Plane plane, double height) { Text = text; TextPlane = plane; Height = height; }
        public string Text { get; set; }
        public Plane TextPlane { get; set; }
        public double Height { get; set; }
        public string FontFace { get; set; } = "Arial";
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public TextHorizontalAlignment HorizontalAlignment { get; set; } = TextHorizontalAlignment.Left;
        public TextVerticalAlignment VerticalAlignment { get; set; } = TextVerticalAlignment.BottomOfBoundingBox;

        /// <summary>
        /// World box of the text: each line is Height tall and lines are 1.6 Height apart; a character is
        /// 0.6 Height wide (0.65 bold), a wide (CJK) character one Height. Placed on TextPlane by the alignments.
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                var lines = (Text ?? "").Replace("\r", "").Split('\n');
                double width = 0;
                foreach (var line in lines)
                {
                    double w = 0;
                    foreach (char c in line) w += c >= 0x2E80 ? Height : (Bold ? 0.65 : 0.6) * Height;
                    width = Math.Max(width, w);
                }
                double height = Height + (lines.Length - 1) * 1.6 * Height;
                double x0 = HorizontalAlignment == TextHorizontalAlignment.Left ? 0 : HorizontalAlignment == TextHorizontalAlignment.Center ? -width / 2 : -width;
                double y0 = VerticalAlignment == TextVerticalAlignment.BottomOfBoundingBox ? 0 : VerticalAlignment == TextVerticalAlignment.Middle ? -height / 2 : -height;
                var plane = TextPlane;
                return new BoundingBox(new[] { plane.PointAt(x0, y0), plane.PointAt(x0 + width, y0), plane.PointAt(x0, y0 + height), plane.PointAt(x0 + width, y0 + height) });
            }
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Text3d \"{0}\" height {1} at {2} ({3}{4}{5})",
            (Text ?? "").Replace("\r", "").Replace("\n", "\\n"), Height, TextPlane.Origin, FontFace, Bold ? " bold" : "", Italic ? " italic" : "");
    }
}
