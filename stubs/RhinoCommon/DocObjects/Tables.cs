// Plain stand-in of RhinoCommon (the host's document): the object, layer, view and light tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable
    {
        private readonly RhinoDoc m_doc;
        private readonly List<RhinoObject> m_objects = new List<RhinoObject>();
        internal ObjectTable(RhinoDoc doc) { m_doc = doc; }
        internal IEnumerable<RhinoObject> All => m_objects.Where(o => !o.IsDeleted);

        private Guid AddShape(object shape, ObjectAttributes attributes)
        {
            if (shape == null) return Guid.Empty;
            // Only the layer index is carried over from the given attributes, and null attributes
            // give the document's defaults. RhinoCommon's Add keeps the whole set of attributes
            // with the new object.
            var attr = attributes == null ? m_doc.CreateDefaultAttributes() : new ObjectAttributes { LayerIndex = attributes.LayerIndex };
            var obj = new RhinoObject(shape, attr);
            m_objects.Add(obj);
            return obj.Id;
        }
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes) => AddShape(geometry, attributes);
        public Guid AddBrep(Brep brep) => AddShape(brep, null);
        public Guid AddBrep(Brep brep, ObjectAttributes attributes) => AddShape(brep, attributes);
        public Guid AddCurve(Curve curve) => AddShape(curve, null);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => AddShape(curve, attributes);
        public Guid AddMesh(Mesh mesh) => AddShape(mesh, null);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => AddShape(mesh, attributes);
        public Guid AddSubD(SubD subD) => AddShape(subD, null);
        public Guid AddSubD(SubD subD, ObjectAttributes attributes) => AddShape(subD, attributes);
        public Guid AddHatch(Hatch hatch, ObjectAttributes attributes) => AddShape(hatch, attributes);
        public Guid AddPoint(Point3d point) => AddPoint(point, null);
        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => point.IsValid ? AddShape(point, attributes) : Guid.Empty;
        public Guid AddLine(Line line) => AddShape(line, null);
        public Guid AddLine(Line line, ObjectAttributes attributes) => AddShape(line, attributes);
        public Guid AddCircle(Circle circle) => AddShape(circle, null);
        public Guid AddCircle(Circle circle, ObjectAttributes attributes) => AddShape(circle, attributes);
        public Guid AddArc(Arc arc) => AddShape(arc, null);
        public Guid AddBox(Box box) => AddShape(box, null);
        public Guid AddBox(Box box, ObjectAttributes attributes) => AddShape(box, attributes);
        public Guid AddRectangle(Rectangle3d rectangle) => AddShape(rectangle, null);
        public Guid AddText(Text3d text3d, ObjectAttributes attributes) => AddShape(text3d, attributes);

        public RhinoObject FindId(Guid id) => All.FirstOrDefault(o => o.Id == id);
        public RhinoObject[] FindByLayer(Layer layer) => layer == null ? new RhinoObject[0] : All.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();

        public bool Delete(RhinoObject obj, bool quiet) => obj != null && Delete(obj.Id, quiet);
        /// <summary>
        /// The quiet flag is ignored here. RhinoCommon uses it only to control whether a failure is
        /// reported. Deleting here just marks the object, so FindId and All skip it afterwards
        /// while it stays in the list.
        /// </summary>
        public bool Delete(Guid objectId, bool quiet)
        {
            var obj = FindId(objectId);
            if (obj == null) return false;
            obj.IsDeleted = true; obj.IsSelected = false;
            return true;
        }
        public int Delete(IEnumerable<Guid> objectIds, bool quiet) => objectIds.Count(id => Delete(id, quiet));

        /// <summary>Selects the objects with these ids; returns how many were found and selected.</summary>
        public int Select(IEnumerable<Guid> objectIds)
        {
            int n = 0;
            foreach (var id in objectIds) { var o = FindId(id); if (o != null) { o.IsSelected = true; n++; } }
            return n;
        }

        /// <summary>Clears the selection of every object; returns how many were selected.</summary>
        public int UnselectAll()
        {
            int n = 0;
            foreach (var o in All) { if (o.IsSelected) n++; o.IsSelected = false; }
            return n;
        }

        /// <summary>Writes a plain text file listing the objects (the stand-in's export and save).</summary>
        internal bool WriteFile(string path, IList<RhinoObject> objects, string what)
        {
            try
            {
                using (var w = new StreamWriter(path))
                {
                    // The file is this plain listing whatever extension the path has. The host's
                    // export writes the format that the extension names.
                    w.WriteLine(string.Format(CultureInfo.InvariantCulture, "# plain {0} file of the document stand-in ({1}): {2} objects", what, Path.GetExtension(path), objects.Count));
                    foreach (var o in objects)
                        w.WriteLine(o.Describe(m_doc, false) + (o.Shape is Rhino.Geometry.GeometryBase g ? " | box " + g.GetBoundingBox(true) : ""));
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException) { return false; }
        }
    }

    public class LayerTable : IEnumerable<Layer>
    {
        private readonly RhinoDoc m_doc;
        private readonly List<Layer> m_layers = new List<Layer>();
        internal LayerTable(RhinoDoc doc) { m_doc = doc; m_layers.Add(new Layer("Default", Color.Black, 0)); }
        /// <summary>
        /// Fixed at the first layer, the one the constructor adds, so Delete always refuses it. In
        /// RhinoCommon the current layer index can be set to any layer.
        /// </summary>
        internal int CurrentLayerIndex => 0;

        /// <summary>The layer of this name (names compare without case, as the host does), or null.</summary>
        public Layer FindName(string layerName) => m_layers.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));
        internal Layer FindIndex(int index) => index >= 0 && index < m_layers.Count && !m_layers[index].IsDeleted ? m_layers[index] : null;

        /// <summary>Adds a layer; returns its index, or -1 when the name is empty or already taken.</summary>
        public int Add(string layerName, Color layerColor)
        {
            if (string.IsNullOrWhiteSpace(layerName) || FindName(layerName) != null) return -1;
            m_layers.Add(new Layer(layerName, layerColor, m_layers.Count));
            return m_layers.Count - 1;
        }

        /// <summary>Deletes a layer that holds no objects and is not the current layer.</summary>
        public bool Delete(Layer layer, bool quiet)
        {
            if (layer == null || layer.IsDeleted || layer.Index == CurrentLayerIndex || m_doc.Objects.FindByLayer(layer).Length > 0) return false;
            layer.IsDeleted = true;
            return true;
        }

        // Deleted layers keep their place (indices stay valid), so the table can be changed while it is enumerated.
        public IEnumerator<Layer> GetEnumerator()
        {
            for (int i = 0; i < m_layers.Count; i++) if (!m_layers[i].IsDeleted) yield return m_layers[i];
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ViewTable : IEnumerable<RhinoView>
    {
        private readonly List<RhinoView> m_views = new List<RhinoView>();
        internal ViewTable()
        {
            // the four views of a new document; Perspective is active
            var size = new Rectangle(0, 0, 800, 600);
            foreach (var p in new[] { DefinedViewportProjection.Top, DefinedViewportProjection.Front, DefinedViewportProjection.Right, DefinedViewportProjection.Perspective })
                m_views.Add(new RhinoView(this, p.ToString(), p, size, false));
            ActiveView = m_views[3];
        }
        public RhinoView ActiveView { get; private set; }

        public RhinoView Find(string mainViewportName, bool compareCase) =>
            m_views.FirstOrDefault(v => string.Equals(v.ActiveViewport.Name, mainViewportName, compareCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));

        /// <summary>Adds a view of this projection and window size; it becomes the active view.</summary>
        public RhinoView Add(string title, DefinedViewportProjection projection, Rectangle position, bool floating)
        {
            var view = new RhinoView(this, title, projection, position, floating);
            m_views.Add(view);
            ActiveView = view;
            return view;
        }

        internal bool Remove(RhinoView view)
        {
            if (!m_views.Remove(view)) return false;
            if (ActiveView == view) ActiveView = m_views.Count > 0 ? m_views[m_views.Count - 1] : null;
            return true;
        }

        public IEnumerator<RhinoView> GetEnumerator() => m_views.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LightTable
    {
        internal LightTable() { }
        public Rhino.Render.Sun Sun { get; } = new Rhino.Render.Sun();
        public Rhino.Render.Skylight Skylight { get; } = new Rhino.Render.Skylight();

        internal string Describe(IEnumerable<RhinoObject> objects)
        {
            int n = objects.Count(o => o.Shape is Light);
            return Sun.Describe() + ", skylight " + (Skylight.Enabled ? "on" : "off") + ", " + n + " light object" + (n == 1 ? "" : "s");
        }
    }
}
