// Plain stand-in of Grasshopper (the host's visual programming kernel): data trees with paths and branches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public enum GH_SimplificationMode { None, CollapseLeadingOverlaps, CollapseAllOverlaps }

    public class GH_Path : IComparable<GH_Path>, IEquatable<GH_Path>
    {
        private int[] m_idx;
        public GH_Path(int index) { m_idx = new[] { index }; }
        public GH_Path(params int[] indices) { m_idx = (int[])indices.Clone(); }
        public GH_Path(GH_Path other) { m_idx = (int[])other.m_idx.Clone(); }
        public int[] Indices => (int[])m_idx.Clone();
        public GH_Path AppendElement(int e) => new GH_Path(m_idx.Concat(new[] { e }).ToArray());
        public GH_Path PrependElement(int e) => new GH_Path(new[] { e }.Concat(m_idx).ToArray());
        public GH_Path CullElement() => new GH_Path(m_idx.Take(m_idx.Length - 1).ToArray());
        public int CompareTo(GH_Path o)
        {
            for (int i = 0; i < Math.Min(m_idx.Length, o.m_idx.Length); i++) if (m_idx[i] != o.m_idx[i]) return m_idx[i].CompareTo(o.m_idx[i]);
            return m_idx.Length.CompareTo(o.m_idx.Length);
        }
        public bool Equals(GH_Path o) => !(o is null) && m_idx.SequenceEqual(o.m_idx);
        public override bool Equals(object o) => Equals(o as GH_Path);
        public override int GetHashCode() { int h = 17; foreach (var i in m_idx) h = h * 31 + i; return h; }
        public override string ToString() => "{" + string.Join(";", m_idx) + "}";
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        int PathCount { get; }
        int DataCount { get; }
        bool IsEmpty { get; }
        IList get_Branch(GH_Path path);
        IList get_Branch(int index);
        IEnumerable<IGH_Goo> AllGoo { get; }
    }

    public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        private readonly SortedDictionary<GH_Path, List<T>> m_data = new SortedDictionary<GH_Path, List<T>>();
        public GH_Structure() { }
        public GH_Structure(GH_Structure<T> other, bool shallow)
        {
            foreach (var kv in other.m_data) m_data[new GH_Path(kv.Key)] = kv.Value.Select(x => shallow || x == null ? x : (T)x.Duplicate()).ToList();
        }
        public IList<GH_Path> Paths => m_data.Keys.ToList();
        public IList<List<T>> Branches => m_data.Values.ToList();
        public int PathCount => m_data.Count;
        public int DataCount => m_data.Values.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;
        public IEnumerable<T> AllData(bool skipNulls) => m_data.Values.SelectMany(b => b).Where(x => !skipNulls || x != null);
        public List<T> FlattenData() => AllData(false).ToList();
        public List<T> NonNulls => AllData(true).ToList();
        public IEnumerable<IGH_Goo> AllGoo => AllData(false).Cast<IGH_Goo>();
        public List<T> this[GH_Path path] => get_Branch(path) as List<T>;
        public List<T> this[int index] => m_data.Values.ElementAt(index);
        public GH_Path get_Path(int index) => m_data.Keys.ElementAt(index);
        public List<T> get_DataList(int index) => m_data.Values.ElementAt(index);
        public IList get_Branch(GH_Path path) => m_data.TryGetValue(path, out var b) ? b : null;
        public IList get_Branch(int index) => m_data.Values.ElementAt(index);
        public List<T> EnsurePath(GH_Path path)
        {
            if (!m_data.TryGetValue(path, out var b)) { b = new List<T>(); m_data[new GH_Path(path)] = b; }
            return b;
        }
        public void Append(T data) => Append(data, new GH_Path(0));
        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public void MergeStructure(GH_Structure<T> other) { foreach (var kv in other.m_data) EnsurePath(kv.Key).AddRange(kv.Value); }
        public bool ReplacePath(GH_Path find, GH_Path replace)
        {
            if (!m_data.TryGetValue(find, out var b)) return false;
            m_data.Remove(find); EnsurePath(replace).AddRange(b); return true;
        }
        public void Clear() => m_data.Clear();
        public void ClearData() => m_data.Clear();
        public void Flatten() => Flatten(new GH_Path(0));
        public void Flatten(GH_Path path) { var all = FlattenData(); m_data.Clear(); m_data[path] = all; }
        public GH_Structure<T> ShallowDuplicate() => new GH_Structure<T>(this, true);
        /// <summary>Removes the leading (or all) path elements that every path shares.</summary>
        public void Simplify(GH_SimplificationMode mode)
        {
            if (mode == GH_SimplificationMode.None || m_data.Count == 0) return;
            var paths = m_data.Keys.Select(p => p.Indices).ToList();
            int minLen = paths.Min(p => p.Length);
            var keep = new List<int>();
            for (int i = 0; i < minLen; i++)
            {
                bool shared = paths.All(p => p[i] == paths[0][i]);
                if (!shared) { keep.Add(i); if (mode == GH_SimplificationMode.CollapseLeadingOverlaps) { for (int j = i + 1; j < minLen; j++) keep.Add(j); break; } }
            }
            var copy = m_data.ToList(); m_data.Clear();
            foreach (var kv in copy)
            {
                var idx = kv.Key.Indices;
                var n = keep.Where(i => i < idx.Length).Select(i => idx[i]).Concat(idx.Skip(minLen)).ToArray();
                if (n.Length == 0) n = new[] { 0 };
                EnsurePath(new GH_Path(n)).AddRange(kv.Value);
            }
        }
        public IEnumerator<T> GetEnumerator() => AllData(false).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => string.Format("Tree (Paths={0}, Data={1})", PathCount, DataCount);
    }
}

namespace Grasshopper
{
    using Grasshopper.Kernel.Data;

    public interface IGH_DataTree
    {
        IList<GH_Path> Paths { get; }
        int BranchCount { get; }
        IList get_Branch(int index);
    }

    public class DataTree<T> : IGH_DataTree
    {
        private readonly SortedDictionary<GH_Path, List<T>> m_data = new SortedDictionary<GH_Path, List<T>>();
        public DataTree() { }
        public DataTree(IEnumerable<T> data, GH_Path path) { AddRange(data, path); }
        public IList<GH_Path> Paths => m_data.Keys.ToList();
        public IList<List<T>> Branches => m_data.Values.ToList();
        public int BranchCount => m_data.Count;
        public int DataCount => m_data.Values.Sum(b => b.Count);
        public List<T> Branch(int index) => m_data.Values.ElementAt(index);
        IList IGH_DataTree.get_Branch(int index) => Branch(index);
        public List<T> EnsurePath(GH_Path path)
        {
            if (!m_data.TryGetValue(path, out var b)) { b = new List<T>(); m_data[new GH_Path(path)] = b; }
            return b;
        }
        public T this[GH_Path path, int index]
        {
            get => m_data[path][index];
            set { var b = EnsurePath(path); while (b.Count <= index) b.Add(default(T)); b[index] = value; }
        }
        public void Add(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AddRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public List<T> AllData() => m_data.Values.SelectMany(b => b).ToList();
        public void Flatten() => Flatten(new GH_Path(0));
        public void Flatten(GH_Path path) { var all = AllData(); m_data.Clear(); m_data[path] = all; }
        public bool RemovePath(GH_Path path) => m_data.Remove(path);
        public override string ToString() => string.Format("Tree (Branches={0}, Items={1})", BranchCount, DataCount);
    }
}
