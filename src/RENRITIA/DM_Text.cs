using System;

using Grasshopper.Kernel.Types;

using Rhino.Display;
using Rhino.Geometry;

namespace RENRITIA
{
    /// <summary>
    /// A text that travels on wires and can be baked: the goo of a Rhino Text3d. Its bounding box is
    /// the text's own, in world space, so dimension labels can be centred on it.
    /// </summary>
    public class DM_Text : GH_GeometricGoo<Text3d>
    {
        public DM_Text() { }

        public DM_Text(Text3d text) : base(text) { }

        /// <summary>
        /// The text to hand to the document when baking; a copy, so that baking does not share the
        /// goo's own text.
        /// </summary>
        public Text3d ToText3d(DM_Text text)
        {
            return Copy(text.Value);
        }

        private static Text3d Copy(Text3d t)
        {
            if (t == null) return null;
            return new Text3d(t.Text, t.TextPlane, t.Height)
            {
                FontFace = t.FontFace,
                Bold = t.Bold,
                Italic = t.Italic,
                HorizontalAlignment = t.HorizontalAlignment,
                VerticalAlignment = t.VerticalAlignment,
            };
        }

        public override BoundingBox Boundingbox => Value == null ? BoundingBox.Empty : Value.BoundingBox;

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            BoundingBox box = Boundingbox;
            box.Transform(xform);
            return box;
        }

        public override IGH_GeometricGoo DuplicateGeometry() => new DM_Text(Copy(Value));

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            Text3d text = Copy(Value);
            if (text == null) return new DM_Text();
            Plane plane = text.TextPlane;
            plane.Transform(xform);
            text.TextPlane = plane;
            return new DM_Text(text);
        }

        public override string TypeName => "DM_Text";

        public override string TypeDescription => "Text of DM, as Rhino's 3D text";

        public override string ToString() => Value == null ? "No text" : string.Format("DM_Text \"{0}\"", Value.Text);
    }
}
