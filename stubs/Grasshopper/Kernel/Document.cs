// Plain stand-in of Grasshopper (the host's visual programming kernel): document objects and a document
// that holds them and solves them in wire order. Attributes are plain fields; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_Exposure { hidden = -1, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32, senary = 64, septenary = 128, octonary = 256, obscure = 65536 }
    public enum GH_RuntimeMessageLevel { Blank = 0, Remark = 1, Warning = 10, Error = 20 }
    public enum GH_SolutionPhase { Blank, Collecting, Collected, Computing, Computed, Failed }
    public enum GH_GetterResult { success, cancel, accept }
    public enum GH_ParameterSide { Input, Output }

    public interface IGH_Attributes
    {
        PointF Pivot { get; set; }
        RectangleF Bounds { get; set; }
        IGH_Attributes Parent { get; set; }
        IGH_Attributes GetTopLevel { get; }
        IGH_DocumentObject DocObject { get; }
    }

    /// <summary>Attributes as plain fields: a pivot and bounds, and the owner they belong to.</summary>
    public class GH_Attributes : IGH_Attributes
    {
        public GH_Attributes(IGH_DocumentObject owner) { DocObject = owner; }
        public PointF Pivot { get; set; }
        public RectangleF Bounds { get; set; }
        public IGH_Attributes Parent { get; set; }
        public IGH_Attributes GetTopLevel => Parent == null ? this : Parent.GetTopLevel;
        public IGH_DocumentObject DocObject { get; }
    }

    public interface IGH_InstanceDescription
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
    }

    public interface IGH_DocumentObject : IGH_InstanceDescription
    {
        IGH_Attributes Attributes { get; set; }
        void CreateAttributes();
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
        bool AppendMenuItems(ToolStripDropDown menu);
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        GH_SolutionPhase Phase { get; set; }
        void CollectData();
        void ComputeData();
        void ClearData();
    }

    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(IGH_PreviewArgs args);
        void DrawViewportMeshes(IGH_PreviewArgs args);
    }

    public interface IGH_PreviewArgs
    {
        Rhino.Display.DisplayPipeline Display { get; }
        int DefaultCurveThickness { get; }
    }

    public class GH_InstanceDescription : IGH_InstanceDescription
    {
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
        }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; internal set; } = Guid.NewGuid();
        public virtual Guid ComponentGuid => GetType().GUID;
    }

    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        private IGH_Attributes m_attributes;
        internal GH_Document m_document;
        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }
        public IGH_Attributes Attributes { get => m_attributes ?? (m_attributes = new GH_Attributes(this)); set => m_attributes = value; }
        public virtual void CreateAttributes() { m_attributes = new GH_Attributes(this); }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;
        public virtual GH_Document OnPingDocument()
        {
            if (m_document != null) return m_document;
            var top = Attributes.GetTopLevel?.DocObject;
            return top != null && !ReferenceEquals(top, this) ? top.OnPingDocument() : null;
        }
        public virtual void ExpireSolution(bool recompute) { }
        /// <summary>
        /// This does nothing in this stub; in Grasshopper, ExpirePreview marks the object's preview
        /// as out of date and, with redraw, redraws the viewports.
        /// </summary>
        public virtual void ExpirePreview(bool redraw) { }
        /// <summary>Fills a context menu as Grasshopper does: the object's own items follow the standard ones.</summary>
        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            // No standard menu items are added in this stub, only the object's own; Grasshopper
            // puts its standard entries ahead of them.
            AppendAdditionalMenuItems(menu);
            return true;
        }
        protected virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }
        /// <summary>
        /// Write and Read store and load nothing in this stub and always report success;
        /// Grasshopper's base object writes and reads its instance data, such as its guid and
        /// names.
        /// </summary>
        public virtual bool Write(GH_IO.Serialization.GH_IWriter writer) => true;
        public virtual bool Read(GH_IO.Serialization.GH_IReader reader) => true;
        public override string ToString() => NickName ?? Name;
    }

    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> m_messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }
        public bool Locked { get; set; }
        public GH_SolutionPhase Phase { get; set; } = GH_SolutionPhase.Blank;
        public virtual void CollectData() { }
        public virtual void ComputeData() { }
        public virtual void ClearData() { ClearRuntimeMessages(); Phase = GH_SolutionPhase.Blank; }
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => m_messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        public IList<KeyValuePair<GH_RuntimeMessageLevel, string>> AllRuntimeMessages => m_messages.ToList();
        public virtual void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            if (!m_messages.Any(m => m.Key == level && m.Value == text)) m_messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }
        public void ClearRuntimeMessages() => m_messages.Clear();
        /// <summary>Clears this object and everything downstream; with recompute, the document solves again.</summary>
        public override void ExpireSolution(bool recompute)
        {
            var doc = OnPingDocument();
            ExpireDownStreamObjects();
            if (recompute && doc != null) doc.NewSolution(false);
        }
        public virtual void ExpireDownStreamObjects()
        {
            if (Phase == GH_SolutionPhase.Blank) return;
            var next = DownstreamObjects().ToList();
            ClearData();
            foreach (var r in next) r.ExpireDownStreamObjects();
        }
        internal virtual IEnumerable<GH_ActiveObject> DownstreamObjects() => Enumerable.Empty<GH_ActiveObject>();
        internal virtual void RecipientAdded(IGH_Param recipient) { }
        internal virtual void RecipientRemoved(IGH_Param recipient) { }
    }

    public delegate void GH_ScheduleDelegate(GH_Document doc);

    public class GH_Document
    {
        private readonly List<IGH_DocumentObject> m_objects = new List<IGH_DocumentObject>();
        private readonly List<GH_ScheduleDelegate> m_scheduled = new List<GH_ScheduleDelegate>();
        private bool m_solving;
        public string FilePath { get; set; }
        public bool IsFilePathDefined => !string.IsNullOrEmpty(FilePath);
        public bool Enabled { get; set; } = true;
        public bool SolutionInProgress => m_solving;
        public IList<IGH_DocumentObject> Objects => m_objects.AsReadOnly();

        public bool AddObject(IGH_DocumentObject obj, bool update) => AddObject(obj, update, -1);
        public bool AddObject(IGH_DocumentObject obj, bool update, int index)
        {
            if (obj == null || m_objects.Contains(obj)) return false;
            if (index < 0 || index > m_objects.Count) m_objects.Add(obj); else m_objects.Insert(index, obj);
            if (obj is GH_DocumentObject d) d.m_document = this;
            return true;
        }
        public bool RemoveObject(IGH_DocumentObject obj, bool update)
        {
            if (!m_objects.Remove(obj)) return false;
            foreach (var p in AllParams()) foreach (var s in OwnParams(obj).ToList()) p.RemoveSource(s);
            if (obj is GH_DocumentObject d) d.m_document = null;
            return true;
        }
        public IGH_DocumentObject FindObject(Guid id, bool topLevelOnly)
        {
            foreach (var o in m_objects)
            {
                if (o.InstanceGuid == id) return o;
                if (!topLevelOnly) foreach (var p in OwnParams(o)) if (p.InstanceGuid == id) return p;
            }
            return null;
        }
        public T FindObject<T>(Guid id, bool topLevelOnly) where T : class, IGH_DocumentObject => FindObject(id, topLevelOnly) as T;

        private static IEnumerable<IGH_Param> OwnParams(IGH_DocumentObject o)
        {
            if (o is GH_Component c) return c.Params.Input.Concat(c.Params.Output);
            if (o is IGH_Param p) return new[] { p };
            return Enumerable.Empty<IGH_Param>();
        }
        private IEnumerable<IGH_Param> AllParams() => m_objects.SelectMany(OwnParams);

        /// <summary>Grasshopper's scheduled solutions: kept until the host runs them (DMRun's "solve").</summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback) { m_scheduled.Add(callback); }
        /// <summary>
        /// Scheduled callbacks run only when this is called, whatever delay they were given;
        /// Grasshopper starts a scheduled solution on its own once that many milliseconds have
        /// passed.
        /// </summary>
        public void RunScheduledSolutions()
        {
            var todo = m_scheduled.ToList(); m_scheduled.Clear();
            foreach (var cb in todo) cb?.Invoke(this);
            NewSolution(false);
        }

        /// <summary>Solves every object whose data is expired, each after the objects wired into it.</summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (m_solving || !Enabled) return;
            if (expireAllObjects) foreach (var o in m_objects.OfType<GH_ActiveObject>()) o.ClearData();
            m_solving = true;
            try
            {
                var done = new HashSet<IGH_DocumentObject>();
                foreach (var o in m_objects.ToList()) Solve(o, done, new HashSet<IGH_DocumentObject>());
            }
            finally { m_solving = false; }
        }

        private void Solve(IGH_DocumentObject obj, HashSet<IGH_DocumentObject> done, HashSet<IGH_DocumentObject> path)
        {
            // An object expired during this solution (e.g. by a component writing its persistent data) is solved again.
            if (obj == null || path.Contains(obj) || (done.Contains(obj) && (obj as IGH_ActiveObject)?.Phase != GH_SolutionPhase.Blank)) return;
            path.Add(obj);
            IEnumerable<IGH_Param> inputs = obj is GH_Component c ? c.Params.Input : obj is IGH_Param p ? new[] { p } : Enumerable.Empty<IGH_Param>();
            foreach (var input in inputs)
                foreach (var src in input.Sources.ToList())
                    Solve(TopLevel(src), done, path);
            if (obj is IGH_ActiveObject a && a.Phase != GH_SolutionPhase.Computed)
            {
                a.CollectData();
                a.ComputeData();
                a.Phase = GH_SolutionPhase.Computed;
            }
            done.Add(obj);
        }

        private static IGH_DocumentObject TopLevel(IGH_DocumentObject o) => o.Attributes?.GetTopLevel?.DocObject ?? o;
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
    }
}

namespace Grasshopper.Kernel
{
    /// <summary>The preview arguments a host viewport hands to a component: the stand-in's printing pipeline.</summary>
    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public Rhino.Display.DisplayPipeline Display { get; } = new Rhino.Display.DisplayPipeline();
        /// <summary>The curve thickness the host's preview settings give (Grasshopper's default of 2 pixels).</summary>
        public int DefaultCurveThickness { get; set; } = 2;
    }
}

namespace Grasshopper
{
    public static class CentralSettings
    {
        /// <summary>Whether the canvas shows full names instead of nicknames (off, as Grasshopper ships).</summary>
        public static bool CanvasFullNames { get; set; }
    }
}

namespace Grasshopper
{
    /// <summary>Grasshopper's settings: values stored by key; a key never stored gives the default asked for.</summary>
    public class GH_SettingsServer
    {
        private readonly System.Collections.Generic.Dictionary<string, object> m_values = new System.Collections.Generic.Dictionary<string, object>();
        public double GetValue(string key, double defaultValue) => m_values.TryGetValue(key, out var v) && v is double d ? d : defaultValue;
    }

    public static class Instances
    {
        public static GH_SettingsServer Settings { get; } = new GH_SettingsServer();
    }
}
