// Plain stand-in of RhinoCommon (the host's document): document objects, their attributes and layers.
using System;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    /// <summary>An object of the document: what was added (geometry, or a value shape such as a point or line), its attributes and render material.</summary>
    public class RhinoObject
    {
        internal RhinoObject(object shape, ObjectAttributes attributes)
        {
            Shape = shape;
            Attributes = attributes ?? RhinoDoc.ActiveDoc.CreateDefaultAttributes();
        }
        public Guid Id { get; } = Guid.NewGuid();
        /// <summary>The geometry of the object; null for shapes kept as values (points, lines, circles, arcs, boxes, rectangles, texts).</summary>
        public GeometryBase Geometry => Shape as GeometryBase;
        public ObjectAttributes Attributes { get; internal set; }
        public Rhino.Render.RenderMaterial RenderMaterial { get; set; }
        /// <summary>The object is kept by reference, so changes are already in the document.</summary>
        public bool CommitChanges() => !IsDeleted;

        internal object Shape { get; }
        internal bool IsSelected { get; set; }
        internal bool IsDeleted { get; set; }
        internal string Kind => Shape is Rhino.Display.Text3d ? "Text" : Shape.GetType().Name;

        internal string Describe(RhinoDoc doc, bool withSelection = true)
        {
            var layer = doc.Layers.FindIndex(Attributes.LayerIndex);
            return Kind + ": " + Shape + " | layer " + (layer == null ? Attributes.LayerIndex.ToString() : layer.Name)
                + (RenderMaterial == null ? "" : " | material " + RenderMaterial.Name) + (withSelection && IsSelected ? " | selected" : "");
        }
    }

    public partial class ObjectAttributes
    {
        public int LayerIndex { get; set; }
    }

    public class Layer : Rhino.Runtime.CommonObject
    {
        internal Layer(string name, Color color, int index) { Name = name; Color = color; Index = index; }
        internal string Name { get; set; }
        internal Color Color { get; set; }
        public int Index { get; }
        internal bool IsDeleted { get; set; }
        public override string ToString() => string.Format("{0} ({1},{2},{3})", Name, Color.R, Color.G, Color.B);
    }

    public enum TextHorizontalAlignment { Left, Center, Right }
    public enum TextVerticalAlignment { Top, Middle, BottomOfBoundingBox }
}
