// Plain stand-in of Grasshopper (the host's visual programming kernel): components, their parameter
// managers and the solver that runs SolveInstance per iteration as Grasshopper does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_Component : IGH_ActiveObject
    {
    }

    public interface IGH_DataAccess
    {
        int Iteration { get; }
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataTree(int index, IGH_DataTree tree);
        bool SetDataTree(int index, IGH_Structure tree);
    }

    public interface IGH_VariableParameterComponent
    {
        bool CanInsertParameter(GH_ParameterSide side, int index);
        bool CanRemoveParameter(GH_ParameterSide side, int index);
        IGH_Param CreateParameter(GH_ParameterSide side, int index);
        bool DestroyParameter(GH_ParameterSide side, int index);
        void VariableParameterMaintenance();
    }

    public class GH_ComponentParamServer
    {
        private readonly GH_Component m_owner;
        internal GH_ComponentParamServer(GH_Component owner) { m_owner = owner; }
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
        public bool RegisterInputParam(IGH_Param p) => RegisterInputParam(p, Input.Count);
        public bool RegisterInputParam(IGH_Param p, int index) { Attach(p); Input.Insert(Math.Min(index, Input.Count), p); return true; }
        public bool RegisterOutputParam(IGH_Param p) => RegisterOutputParam(p, Output.Count);
        public bool RegisterOutputParam(IGH_Param p, int index) { Attach(p); Output.Insert(Math.Min(index, Output.Count), p); return true; }
        private void Attach(IGH_Param p) { p.Attributes.Parent = m_owner.Attributes; }
        internal void ReattachAll() { foreach (var p in Input.Concat(Output)) Attach(p); }
        public int IndexOfInputParam(string name) => Input.FindIndex(p => p.Name == name || p.NickName == name);
        public int IndexOfOutputParam(string name) => Output.FindIndex(p => p.Name == name || p.NickName == name);
        public void HideParameter(int index) { if (index >= 0 && index < Output.Count) Output[index].Hidden = true; }
    }

    public abstract partial class GH_ParamManager
    {
        protected readonly GH_Component m_owner;
        internal GH_ParamManager(GH_Component owner) { m_owner = owner; }
        protected abstract List<IGH_Param> List { get; }
        protected abstract bool IsInput { get; }
        public int ParamCount => List.Count;
        public IGH_Param this[int index] => List[index];

        /// <summary>Adds a parameter and hands it back (older Grasshopper returned the parameter, so `.Optional` may follow).</summary>
        protected IGH_Param Add<P>(P p, string name, string nick, string desc, GH_ParamAccess access) where P : IGH_Param
        {
            p.Name = name; p.NickName = nick; p.Description = desc; p.Access = access;
            if (IsInput) m_owner.Params.RegisterInputParam(p); else m_owner.Params.RegisterOutputParam(p);
            return p;
        }
        protected IGH_Param AddWithDefault<P, G>(P p, string name, string nick, string desc, GH_ParamAccess access, IEnumerable values) where P : GH_PersistentParam<G> where G : class, IGH_Goo
        {
            Add(p, name, nick, desc, access);
            if (values != null) { var list = values.Cast<object>().ToArray(); if (list.Length > 0) p.SetPersistentData(list); }
            return p;
        }
        public void HideParameter(int index) { if (index >= 0 && index < List.Count) List[index].Hidden = true; }

        public IGH_Param AddNumberParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Number(), n, k, d, a);
        public IGH_Param AddNumberParameter(string n, string k, string d, GH_ParamAccess a, double v) => AddWithDefault<Param_Number, GH_Number>(new Param_Number(), n, k, d, a, new[] { v });
        public IGH_Param AddNumberParameter(string n, string k, string d, GH_ParamAccess a, IEnumerable<double> v) => AddWithDefault<Param_Number, GH_Number>(new Param_Number(), n, k, d, a, v);
        /// <summary>
        /// In this stub the angle parameter is a plain number parameter with no angle flag, so
        /// values pass through as given; Grasshopper's angle parameter has a degrees option that
        /// converts them to radians.
        /// </summary>
        public IGH_Param AddAngleParameter(string n, string k, string d, GH_ParamAccess a, double v) => AddWithDefault<Param_Number, GH_Number>(new Param_Number(), n, k, d, a, new[] { v });
        public IGH_Param AddIntegerParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Integer(), n, k, d, a);
        public IGH_Param AddIntegerParameter(string n, string k, string d, GH_ParamAccess a, int v) => AddWithDefault<Param_Integer, GH_Integer>(new Param_Integer(), n, k, d, a, new[] { v });
        public IGH_Param AddIntegerParameter(string n, string k, string d, GH_ParamAccess a, IEnumerable<int> v) => AddWithDefault<Param_Integer, GH_Integer>(new Param_Integer(), n, k, d, a, v);
        public IGH_Param AddBooleanParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Boolean(), n, k, d, a);
        public IGH_Param AddBooleanParameter(string n, string k, string d, GH_ParamAccess a, bool v) => AddWithDefault<Param_Boolean, GH_Boolean>(new Param_Boolean(), n, k, d, a, new[] { v });
        public IGH_Param AddBooleanParameter(string n, string k, string d, GH_ParamAccess a, IEnumerable<bool> v) => AddWithDefault<Param_Boolean, GH_Boolean>(new Param_Boolean(), n, k, d, a, v);
        public IGH_Param AddTextParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_String(), n, k, d, a);
        public IGH_Param AddTextParameter(string n, string k, string d, GH_ParamAccess a, string v) => AddWithDefault<Param_String, GH_String>(new Param_String(), n, k, d, a, new[] { v });
        public IGH_Param AddColourParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Colour(), n, k, d, a);
        public IGH_Param AddColourParameter(string n, string k, string d, GH_ParamAccess a, Color v) => AddWithDefault<Param_Colour, GH_Colour>(new Param_Colour(), n, k, d, a, new[] { v });
        public IGH_Param AddIntervalParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Interval(), n, k, d, a);
        public IGH_Param AddIntervalParameter(string n, string k, string d, GH_ParamAccess a, Interval v) => AddWithDefault<Param_Interval, GH_Interval>(new Param_Interval(), n, k, d, a, new[] { v });
        public IGH_Param AddGenericParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_GenericObject(), n, k, d, a);
    }

    public abstract partial class GH_Component : GH_ActiveObject, IGH_Component, IGH_PreviewObject
    {
        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(GH_Component owner) : base(owner) { }
            protected override List<IGH_Param> List => m_owner.Params.Input;
            protected override bool IsInput => true;
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(GH_Component owner) : base(owner) { }
            protected override List<IGH_Param> List => m_owner.Params.Output;
            protected override bool IsInput => false;
        }

        /// <summary>
        /// The first use of any component class registers the NodeInCode component functions with
        /// the RhinoCommon stub; Grasshopper's own component class has no such hook.
        /// </summary>
        static GH_Component() => Components.NodeInCodeComponents.Register();

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; }
        public string Message { get; set; }
        public bool Hidden { get; set; }
        /// <summary>
        /// In this stub the clipping box is empty and both draw methods do nothing, so a component
        /// previews nothing unless it overrides them; Grasshopper's component by default previews
        /// the geometry in its output parameters.
        /// </summary>
        public virtual BoundingBox ClippingBox => BoundingBox.Empty;
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }
        public abstract override Guid ComponentGuid { get; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void BeforeSolveInstance() { }
        protected virtual void AfterSolveInstance() { }
        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }
        /// <summary>
        /// Only the component's own menu hook runs here; Grasshopper first adds its standard menu
        /// items, such as preview, enable and bake, and then calls the hook.
        /// </summary>
        protected override void AppendAdditionalMenuItems(ToolStripDropDown menu) => AppendAdditionalComponentMenuItems(menu);

        public override void CreateAttributes() { base.CreateAttributes(); Params.ReattachAll(); }
        public static double DocumentTolerance() => Rhino.RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 0.001;

        internal override IEnumerable<GH_ActiveObject> DownstreamObjects() => Params.Output.OfType<GH_ActiveObject>().SelectMany(p => p.DownstreamObjects());
        public override void ClearData()
        {
            base.ClearData();
            foreach (var p in Params.Input.Concat(Params.Output)) p.ClearData();
        }

        public override void CollectData() { foreach (var p in Params.Input) p.CollectData(); }

        /// <summary>Runs SolveInstance once per iteration: item inputs along the longest list, list inputs per branch, tree inputs whole.</summary>
        public override void ComputeData()
        {
            Compute();
            Phase = GH_SolutionPhase.Computed;
            foreach (var p in Params.Input.Concat(Params.Output)) p.Phase = GH_SolutionPhase.Computed;
        }

        private void Compute()
        {
            foreach (var p in Params.Output) p.ClearData();
            foreach (var p in Params.Input)
                foreach (var m in p.AllMessagesOf()) AddRuntimeMessage(m.Key, m.Value);
            for (int i = 0; i < Params.Input.Count; i++)
            {
                var p = Params.Input[i];
                if (!p.Optional && p.VolatileData.IsEmpty)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format("Input parameter {0} failed to collect data", p.NickName));
                    return;
                }
            }
            var access = new GH_DataAccess(this);
            BeforeSolveInstance();
            try { access.Run(SolveInstance); }
            catch (Exception ex)
            {
                var e = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + e.Message);
            }
            AfterSolveInstance();
        }
    }

    internal static class ParamMessages
    {
        public static IEnumerable<KeyValuePair<GH_RuntimeMessageLevel, string>> AllMessagesOf(this IGH_Param p)
            => p is GH_ActiveObject a ? a.AllRuntimeMessages : Enumerable.Empty<KeyValuePair<GH_RuntimeMessageLevel, string>>();
    }

    /// <summary>The per-iteration view of a component's inputs and outputs.</summary>
    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component m_c;
        private readonly IList[] m_branch;
        private readonly int[] m_item;
        private GH_Path m_basePath = new GH_Path(0);
        private int m_iterInBranch, m_itersInBranch;
        public GH_DataAccess(GH_Component c) { m_c = c; m_branch = new IList[c.Params.Input.Count]; m_item = new int[c.Params.Input.Count]; }
        public int Iteration { get; private set; }

        public void Run(Action<IGH_DataAccess> solve)
        {
            var inputs = m_c.Params.Input;
            var driving = inputs.Where(p => p.Access != GH_ParamAccess.tree).ToList();
            int branchCount = driving.Count == 0 ? 1 : Math.Max(1, driving.Max(p => p.VolatileData.PathCount));
            IGH_Param master = driving.OrderByDescending(p => p.VolatileData.PathCount).FirstOrDefault();
            for (int b = 0; b < branchCount; b++)
            {
                int items = 1;
                for (int i = 0; i < inputs.Count; i++)
                {
                    var p = inputs[i];
                    if (p.Access == GH_ParamAccess.tree) { m_branch[i] = null; continue; }
                    var tree = p.VolatileData;
                    m_branch[i] = tree.PathCount == 0 ? new List<IGH_Goo>() : tree.get_Branch(Math.Min(b, tree.PathCount - 1));
                    if (p.Access == GH_ParamAccess.item) items = Math.Max(items, m_branch[i].Count);
                }
                m_basePath = master != null && master.VolatileData.PathCount > 0 ? master.VolatileData.Paths[Math.Min(b, master.VolatileData.PathCount - 1)] : new GH_Path(0);
                m_itersInBranch = items;
                for (int k = 0; k < items; k++)
                {
                    m_iterInBranch = k;
                    for (int i = 0; i < inputs.Count; i++)
                        if (m_branch[i] != null) m_item[i] = Math.Min(k, Math.Max(0, m_branch[i].Count - 1));
                    solve(this);
                    Iteration++;
                }
            }
        }

        private int IndexOf(string name, bool input) => input ? m_c.Params.IndexOfInputParam(name) : m_c.Params.IndexOfOutputParam(name);

        private bool Cast<T>(IGH_Param p, IGH_Goo goo, ref T destination)
        {
            if (goo == null) return false;
            if (goo is T same) { destination = same; return true; }
            if (GH_Convert.CastValue(goo, ref destination))
            {
                // as Grasshopper does, geometry taken out of a goo is a copy: the component may change it freely
                if (destination is GeometryBase g && ReferenceEquals(g, goo.ScriptVariable())) destination = (T)(object)g.Duplicate();
                return true;
            }
            if (goo.CastTo(out T cast)) { destination = cast; return true; }
            m_c.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Data conversion failed from {0} to {1}", goo.TypeName, typeof(T).Name));
            return false;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            if (index < 0 || index >= m_branch.Length) return false;
            var b = m_branch[index];
            if (b == null || b.Count == 0) return false;
            return Cast(m_c.Params.Input[index], (IGH_Goo)b[m_item[index]], ref destination);
        }
        public bool GetData<T>(string name, ref T destination) => GetData(IndexOf(name, true), ref destination);

        public bool GetDataList<T>(int index, List<T> list)
        {
            if (index < 0 || index >= m_branch.Length || list == null) return false;
            var b = m_branch[index];
            if (b == null || b.Count == 0) return false;
            foreach (IGH_Goo goo in b)
            {
                T v = default(T);
                if (goo == null) { list.Add(v); continue; }
                if (Cast(m_c.Params.Input[index], goo, ref v)) list.Add(v);
            }
            return true;
        }
        public bool GetDataList<T>(string name, List<T> list) => GetDataList(IndexOf(name, true), list);

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            if (index < 0 || index >= m_c.Params.Input.Count) return false;
            var src = m_c.Params.Input[index].VolatileData;
            if (src is GH_Structure<T> same) { tree = same; return true; }
            foreach (var path in src.Paths)
            {
                var target = tree.EnsurePath(path);
                foreach (IGH_Goo goo in src.get_Branch(path))
                {
                    T v = default(T);
                    if (goo == null || Cast(m_c.Params.Input[index], goo, ref v)) target.Add(v);
                }
            }
            return true;
        }

        private IGH_Param Out(int index) => index >= 0 && index < m_c.Params.Output.Count ? m_c.Params.Output[index] : null;

        public bool SetData(int index, object data)
        {
            var p = Out(index); if (p == null) return false;
            var path = m_basePath;
            p.AddVolatileData(path, m_iterInBranch, data);
            return true;
        }

        private GH_Path ListPath => m_itersInBranch > 1 ? m_basePath.AppendElement(m_iterInBranch) : m_basePath;
        public bool SetDataList(int index, IEnumerable data)
        {
            var p = Out(index); if (p == null) return false;
            p.AddVolatileDataList(ListPath, data ?? new object[0]);
            return true;
        }

        public bool SetDataTree(int index, IGH_DataTree tree)
        {
            var p = Out(index); if (p == null || tree == null) return false;
            for (int i = 0; i < tree.BranchCount; i++) p.AddVolatileDataList(tree.Paths[i], tree.get_Branch(i));
            return true;
        }
        public bool SetDataTree(int index, IGH_Structure tree)
        {
            var p = Out(index); if (p == null || tree == null) return false;
            foreach (var path in tree.Paths) p.AddVolatileDataList(path, tree.get_Branch(path));
            return true;
        }
    }
}
