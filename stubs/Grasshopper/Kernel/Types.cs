// Plain stand-in of Grasshopper (the host's visual programming kernel): the data types ("goo") that travel on wires.
using System;
using System.Drawing;
using System.Globalization;
using GH_IO;
using GH_IO.Serialization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_GooProxy { }

    public interface IGH_Goo : GH_ISerializable
    {
        bool IsValid { get; }
        string IsValidWhyNot { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        IGH_GooProxy EmitProxy();
        bool CastFrom(object source);
        bool CastTo<T>(out T target);
        object ScriptVariable();
        string ToString();
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;
        protected GH_Goo() { }
        protected GH_Goo(T value) { m_value = value; }
        public virtual T Value { get => m_value; set => m_value = value; }
        public virtual bool IsValid => m_value != null;
        public virtual string IsValidWhyNot => IsValid ? string.Empty : "No data";
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public virtual IGH_GooProxy EmitProxy() => null;
        public virtual object ScriptVariable() => m_value;
        public virtual bool CastFrom(object source) => false;
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (m_value is Q q) { target = q; return true; }
            return false;
        }
        bool IGH_Goo.CastTo<Q>(out Q target) { target = default(Q); return CastTo(ref target); }
        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;
        public override string ToString() => m_value == null ? "Null" : Convert.ToString(m_value, CultureInfo.InvariantCulture);
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double v) : base(v) { }
        public override string TypeName => "Number";
        public override string TypeDescription => "Represents a floating point value";
        public override IGH_Goo Duplicate() => new GH_Number(m_value);
        public override bool CastFrom(object source) => GH_Convert.ToDouble(source, out m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override bool Write(GH_IWriter w) { w.SetDouble("number", m_value); return true; }
        public override bool Read(GH_IReader r) { m_value = r.GetDouble("number"); return true; }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int v) : base(v) { }
        public override string TypeName => "Integer";
        public override string TypeDescription => "Represents an integer value";
        public override IGH_Goo Duplicate() => new GH_Integer(m_value);
        public override bool CastFrom(object source) => GH_Convert.ToInt32(source, out m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override bool Write(GH_IWriter w) { w.SetInt32("number", m_value); return true; }
        public override bool Read(GH_IReader r) { m_value = r.GetInt32("number"); return true; }
    }

    /// <summary>
    /// GH_Boolean, GH_String, GH_Colour and GH_Interval keep the base Write and Read in this stub.
    /// Those store nothing and report success, unlike Grasshopper, where each type saves its value.
    /// So InternaliseData's round trip yields a fresh default item: false for a boolean, empty
    /// text, Color.Empty or the default Interval, not the incoming value.
    /// </summary>
    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool v) : base(v) { }
        public override string TypeName => "Boolean";
        public override string TypeDescription => "Represents a boolean value";
        public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
        public override bool CastFrom(object source) => GH_Convert.ToBoolean(source, out m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => m_value ? "True" : "False";
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { m_value = string.Empty; }
        public GH_String(string v) : base(v) { }
        public override string TypeName => "Text";
        public override string TypeDescription => "Represents a text string";
        public override IGH_Goo Duplicate() => new GH_String(m_value);
        public override bool CastFrom(object source) => GH_Convert.ToString(source, out m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => m_value ?? "";
    }

    public class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour() { }
        public GH_Colour(Color c) : base(c) { }
        public override string TypeName => "Colour";
        public override string TypeDescription => "Represents an ARGB colour";
        public override IGH_Goo Duplicate() => new GH_Colour(m_value);
        public override bool CastFrom(object source) => GH_Convert.ToColor(source, out m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => string.Format("{0},{1},{2},{3}", m_value.A, m_value.R, m_value.G, m_value.B);
    }

    public class GH_Interval : GH_Goo<Interval>
    {
        public GH_Interval() { }
        public GH_Interval(Interval v) : base(v) { }
        public override string TypeName => "Domain";
        public override string TypeDescription => "Represents a numeric domain";
        public override IGH_Goo Duplicate() => new GH_Interval(m_value);
        public override bool CastFrom(object source) => GH_Convert.ToInterval(source, out m_value);
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} To {1}", m_value.T0, m_value.T1);
    }

    /// <summary>
    /// GH_Interval2D also keeps the base CastFrom, which always returns false in this stub, so no
    /// value converts into it. Grasshopper does convert compatible values into a two-dimensional
    /// domain.
    /// </summary>
    public class GH_Interval2D : GH_Goo<UVInterval>
    {
        public GH_Interval2D() { }
        public GH_Interval2D(UVInterval v) : base(v) { }
        public override string TypeName => "Domain²";
        public override string TypeDescription => "Represents a two-dimensional domain";
        public override IGH_Goo Duplicate() => new GH_Interval2D(m_value);
    }

    public struct UVInterval
    {
        public Interval U, V;
        public UVInterval(Interval u, Interval v) { U = u; V = v; }
        public override string ToString() => U + " x " + V;
    }

    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object v) : base(v) { }
        public override string TypeName => m_value == null ? "Null" : m_value.GetType().Name;
        public override string TypeDescription => "A wrapped object";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
        public override bool CastFrom(object source) { m_value = source is IGH_Goo g ? g.ScriptVariable() : source; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override string ToString() => m_value == null ? "Null" : Convert.ToString(m_value, CultureInfo.InvariantCulture);
    }
}
