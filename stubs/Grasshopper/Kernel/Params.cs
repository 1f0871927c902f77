// Plain stand-in of Grasshopper (the host's visual programming kernel): parameters, their sources and data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_DataMapping { None, Flatten, Graft }

    public interface IGH_Param : IGH_ActiveObject, IGH_PreviewObject
    {
        IList<IGH_Param> Sources { get; }
        int SourceCount { get; }
        IList<IGH_Param> Recipients { get; }
        bool AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        IGH_Structure VolatileData { get; }
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_DataMapping DataMapping { get; set; }
        void AddVolatileData(GH_Path path, int index, object data);
        void AddVolatileDataList(GH_Path path, System.Collections.IEnumerable list);
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
    {
        private readonly List<IGH_Param> m_sources = new List<IGH_Param>();
        private readonly List<IGH_Param> m_recipients = new List<IGH_Param>();
        protected GH_Structure<T> m_data = new GH_Structure<T>();

        protected GH_Param(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subCategory) { Access = access; }
        protected GH_Param(IGH_InstanceDescription tag) : this(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory, GH_ParamAccess.item) { }

        public IList<IGH_Param> Sources => m_sources.AsReadOnly();
        public int SourceCount => m_sources.Count;
        public IList<IGH_Param> Recipients => m_recipients.AsReadOnly();
        public GH_Structure<T> VolatileData => m_data;
        IGH_Structure IGH_Param.VolatileData => m_data;
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public GH_DataMapping DataMapping { get; set; }
        public bool Hidden { get; set; }
        public virtual Rhino.Geometry.BoundingBox ClippingBox => Rhino.Geometry.BoundingBox.Empty;
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }

        public bool AddSource(IGH_Param source) => AddSource(source, m_sources.Count);
        public bool AddSource(IGH_Param source, int index)
        {
            if (source == null || m_sources.Contains(source)) return false;
            m_sources.Insert(Math.Min(index, m_sources.Count), source);
            if (source is GH_ActiveObject a) a.RecipientAdded(this);
            ExpireSolution(false);
            return true;
        }
        public void RemoveSource(IGH_Param source)
        {
            if (m_sources.Remove(source)) { (source as GH_ActiveObject)?.RecipientRemoved(this); ExpireSolution(false); }
        }
        public void RemoveAllSources() { foreach (var s in m_sources.ToList()) RemoveSource(s); }
        internal override void RecipientAdded(IGH_Param r) { if (!m_recipients.Contains(r)) m_recipients.Add(r); }
        internal override void RecipientRemoved(IGH_Param r) => m_recipients.Remove(r);
        internal override IEnumerable<GH_ActiveObject> DownstreamObjects()
        {
            foreach (var r in m_recipients)
            {
                var top = r.Attributes.GetTopLevel.DocObject as GH_ActiveObject;
                yield return top ?? (GH_ActiveObject)r;
            }
        }

        public override GH_Document OnPingDocument() => base.OnPingDocument();

        public override void ClearData() { base.ClearData(); m_data = new GH_Structure<T>(); }

        /// <summary>Gathers the data of all sources, converting each item to this parameter's type.</summary>
        public override void CollectData()
        {
            if (m_sources.Count > 0)
            {
                m_data = new GH_Structure<T>();
                foreach (var s in m_sources)
                {
                    var tree = s.VolatileData;
                    foreach (var path in tree.Paths)
                    {
                        var target = m_data.EnsurePath(path);
                        foreach (var item in tree.get_Branch(path)) target.Add(Convert((IGH_Goo)item));
                    }
                }
            }
            else m_data = CollectLocalData();
            PostProcessData();
        }
        protected virtual GH_Structure<T> CollectLocalData() => new GH_Structure<T>();
        protected virtual void PostProcessData()
        {
            if (DataMapping == GH_DataMapping.Flatten) m_data.Flatten();
            else if (DataMapping == GH_DataMapping.Graft)
            {
                var g = new GH_Structure<T>();
                foreach (var path in m_data.Paths) { int i = 0; foreach (var x in m_data[path]) g.Append(x, path.AppendElement(i++)); }
                m_data = g;
            }
        }
        /// <summary>Puts the item at its index, as Grasshopper does: iterations that set nothing leave nulls, so items stay in line.</summary>
        public void AddVolatileData(GH_Path path, int index, object data)
        {
            var branch = m_data.EnsurePath(path);
            while (branch.Count < index) branch.Add(null);
            if (index < branch.Count) branch[index] = Convert(GH_Convert.ToGoo(data)); else branch.Add(Convert(GH_Convert.ToGoo(data)));
        }
        public void AddVolatileDataList(GH_Path path, System.Collections.IEnumerable list) { var b = m_data.EnsurePath(path); foreach (var x in list) b.Add(Convert(GH_Convert.ToGoo(x))); }

        /// <summary>Converts one item to this parameter's goo type, as Grasshopper does when data crosses a wire.</summary>
        protected T Convert(IGH_Goo item)
        {
            if (item == null) return null;
            if (item is T t) return t;
            if (typeof(T) == typeof(IGH_Goo)) return (T)item;
            T converted = GH_Convert.ConvertGoo<T>(item);
            if (converted == null)
            {
                string msg = string.Format("Data conversion failed from {0} to {1}", item.TypeName, InstanceTypeName);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, msg);
                (Attributes.GetTopLevel.DocObject as GH_ActiveObject)?.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, msg);
            }
            return converted;
        }
        private string InstanceTypeName { get { try { return typeof(T).IsAbstract ? typeof(T).Name : ((T)Activator.CreateInstance(typeof(T))).TypeName; } catch { return typeof(T).Name; } } }
    }

    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        private GH_Structure<T> m_persistent = new GH_Structure<T>();
        protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory, GH_ParamAccess.item) { }
        protected GH_PersistentParam(IGH_InstanceDescription tag) : base(tag) { }
        public GH_Structure<T> PersistentData => m_persistent;
        public int PersistentDataCount => m_persistent.DataCount;
        /// <summary>Sets the persistent data from values or goo; each converts to this parameter's type.</summary>
        public void SetPersistentData(params object[] values)
        {
            m_persistent.Clear();
            foreach (var v in values)
            {
                if (v is System.Collections.IEnumerable list && !(v is string)) { foreach (var x in list) m_persistent.Append(Convert(GH_Convert.ToGoo(x))); }
                else m_persistent.Append(Convert(GH_Convert.ToGoo(v)));
            }
        }
        protected override GH_Structure<T> CollectLocalData() => m_persistent.ShallowDuplicate();
        /// <summary>The standard "Internalise data" item comes before the parameter's own items.</summary>
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            // Only this item is added here, unlike Grasshopper, whose persistent parameters also
            // offer items for setting one or several values and clearing them.
            var item = new ToolStripMenuItem("Internalise data") { Enabled = SourceCount > 0 };
            item.Click += (s, e) => InternaliseData();
            menu.Items.Add(item);
            return base.AppendMenuItems(menu);
        }
        /// <summary>
        /// Keeps the incoming data as persistent data and drops the wires. Each item is stored as a saved document
        /// holds it: written into a GH_IO chunk and read back into a new item (a duplicate when it cannot be read).
        /// </summary>
        private void InternaliseData()
        {
            var kept = new GH_Structure<T>();
            foreach (var path in m_data.Paths)
                foreach (var goo in m_data[path])
                {
                    T copy = null;
                    if (goo != null && typeof(T).GetConstructor(Type.EmptyTypes) != null)
                    {
                        var chunk = new GH_IO.Serialization.GH_Chunk("Data");
                        copy = (T)Activator.CreateInstance(typeof(T));
                        if (!goo.Write(chunk) || !copy.Read(chunk)) copy = null;
                    }
                    kept.Append(copy ?? (T)goo?.Duplicate(), path);
                }
            m_persistent = kept;
            RemoveAllSources();
            ExpireSolution(true);
        }
        protected abstract GH_GetterResult Prompt_Singular(ref T value);
        protected abstract GH_GetterResult Prompt_Plural(ref List<T> values);
    }
}
