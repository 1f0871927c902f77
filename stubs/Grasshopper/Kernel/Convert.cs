// Plain stand-in of Grasshopper (the host's visual programming kernel): the casts Grasshopper applies to data.
using System;
using System.Drawing;
using System.Globalization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_Conversion { Primary, Secondary, Both }

    public static partial class GH_Convert
    {
        private static object Unwrap(object o) => o is IGH_Goo g ? g.ScriptVariable() : o;

        /// <summary>Wraps a plain value in the goo Grasshopper uses for its type; unknown types get an object wrapper.</summary>
        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo g: return g;
                case double d: return new GH_Number(d);
                case float f: return new GH_Number(f);
                case decimal m: return new GH_Number((double)m);
                case int i: return new GH_Integer(i);
                case long l: return new GH_Integer((int)l);
                case short s: return new GH_Integer(s);
                case byte b: return new GH_Integer(b);
                case bool b: return new GH_Boolean(b);
                case string s: return new GH_String(s);
                case Color c: return new GH_Colour(c);
                case Interval iv: return new GH_Interval(iv);
            }
            return GeometryToGoo(data) ?? new GH_ObjectWrapper(data);
        }

        /// <summary>Converts goo to another goo type: the target's CastFrom, then the source's CastTo.</summary>
        public static T ConvertGoo<T>(IGH_Goo item) where T : class, IGH_Goo
        {
            if (item == null) return null;
            if (item is T same) return same;
            if (!typeof(T).IsAbstract && !typeof(T).IsInterface && typeof(T).GetConstructor(Type.EmptyTypes) != null)
            {
                var target = (T)Activator.CreateInstance(typeof(T));
                if (target.CastFrom(item)) return target;
                var raw = item.ScriptVariable();
                if (raw != null && !ReferenceEquals(raw, item) && target.CastFrom(raw)) return target;
            }
            if (item.CastTo(out T cast) && cast != null) return cast;
            return null;
        }

        /// <summary>Casts a plain value (or goo) to the type asked for, with Grasshopper's conversions of numbers, text and colours.</summary>
        public static bool CastValue<Q>(object value, ref Q target)
        {
            if (value is Q q) { target = q; return true; }
            var t = typeof(Q);
            if (typeof(IGH_Goo).IsAssignableFrom(t))
            {
                var goo = ToGoo(value);
                if (goo == null) return false;
                if (goo is Q g) { target = g; return true; }
                if (!t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var created = (IGH_Goo)Activator.CreateInstance(t);
                    if (created.CastFrom(goo) || created.CastFrom(Unwrap(goo))) { target = (Q)created; return true; }
                }
                return false;
            }
            object result = null; bool ok = false;
            if (t == typeof(double)) { ok = ToDouble(value, out double d, GH_Conversion.Both); result = d; }
            else if (t == typeof(int)) { ok = ToInt32(value, out int i, GH_Conversion.Both); result = i; }
            else if (t == typeof(bool)) { ok = ToBoolean(value, out bool b, GH_Conversion.Both); result = b; }
            else if (t == typeof(string)) { ok = ToString(value, out string s, GH_Conversion.Both); result = s; }
            else if (t == typeof(Color)) { ok = ToColor(value, out Color c, GH_Conversion.Both); result = c; }
            else if (t == typeof(Interval)) { ok = ToInterval(value, out Interval iv); result = iv; }
            else if (t == typeof(float)) { ok = ToDouble(value, out double d, GH_Conversion.Both); result = (float)d; }
            else if (t == typeof(decimal)) { ok = ToDouble(value, out double d, GH_Conversion.Both) && !double.IsNaN(d) && !double.IsInfinity(d); result = ok ? (decimal)d : 0m; }
            else if (t == typeof(object)) { ok = value != null; result = Unwrap(value); }
            else { ok = CastGeometry(value, t, out result); }
            if (ok) target = (Q)result;
            return ok;
        }

        /// <summary>
        /// The conversion level is ignored in this stub, as it is in ToInt32, ToBoolean, ToString
        /// and ToColor, so each accepted type converts whatever level is asked for; Grasshopper
        /// makes some conversions, such as parsing text, depend on Secondary or Both.
        /// </summary>
        public static bool ToDouble(object data, out double value, GH_Conversion type)
        {
            value = 0;
            switch (Unwrap(data))
            {
                case double d: value = d; return true;
                case float f: value = f; return true;
                case int i: value = i; return true;
                case long l: value = l; return true;
                case decimal m: value = (double)m; return true;
                case bool b: value = b ? 1 : 0; return true;
                case string s: return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            }
            return false;
        }

        public static bool ToInt32(object data, out int value, GH_Conversion type)
        {
            value = 0;
            switch (Unwrap(data))
            {
                case int i: value = i; return true;
                case long l: value = (int)l; return true;
                case bool b: value = b ? 1 : 0; return true;
                case double d: if (double.IsNaN(d) || double.IsInfinity(d) || Math.Abs(d) > int.MaxValue) return false; value = (int)Math.Round(d); return true;
                case float f: value = (int)Math.Round(f); return true;
                case string s:
                    if (int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return true;
                    if (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double x) && Math.Abs(x) <= int.MaxValue) { value = (int)Math.Round(x); return true; }
                    return false;
            }
            return false;
        }

        public static bool ToBoolean(object data, out bool value, GH_Conversion type)
        {
            value = false;
            switch (Unwrap(data))
            {
                case bool b: value = b; return true;
                case int i: value = i != 0; return true;
                case double d: if (double.IsNaN(d)) return false; value = d != 0; return true;
                case string s:
                    switch (s.Trim().ToLowerInvariant())
                    {
                        case "true": case "yes": case "y": case "1": value = true; return true;
                        case "false": case "no": case "n": case "0": value = false; return true;
                    }
                    return false;
            }
            return false;
        }

        public static bool ToString(object data, out string value, GH_Conversion type)
        {
            value = null;
            if (data == null) return false;
            if (data is IGH_Goo g) { value = g.ToString(); return true; }
            value = Convert.ToString(data, CultureInfo.InvariantCulture);
            return true;
        }

        public static bool ToColor(object data, out Color value, GH_Conversion type)
        {
            value = Color.Empty;
            switch (Unwrap(data))
            {
                case Color c: value = c; return true;
                case int i: value = Color.FromArgb(i); return true;
                case string s:
                    var parts = s.Split(',');
                    if (parts.Length == 3 || parts.Length == 4)
                    {
                        var v = new int[parts.Length];
                        for (int k = 0; k < parts.Length; k++) if (!int.TryParse(parts[k].Trim(), out v[k]) || v[k] < 0 || v[k] > 255) return false;
                        value = parts.Length == 3 ? Color.FromArgb(v[0], v[1], v[2]) : Color.FromArgb(v[0], v[1], v[2], v[3]);
                        return true;
                    }
                    var named = Color.FromName(s.Trim());
                    if (named.IsKnownColor) { value = named; return true; }
                    return false;
            }
            return false;
        }

        public static bool ToInterval(object data, out Interval value)
        {
            value = Interval.Unset;
            object raw = Unwrap(data);
            if (raw is Interval iv) { value = iv; return true; }
            if (raw is string s)
            {
                var parts = s.Split(new[] { " To ", " to ", "," }, StringSplitOptions.None);
                if (parts.Length == 2 && ToDouble(parts[0], out double a, GH_Conversion.Both) && ToDouble(parts[1], out double b, GH_Conversion.Both)) { value = new Interval(a, b); return true; }
            }
            if (ToDouble(raw, out double x, GH_Conversion.Both)) { value = new Interval(0, x); return true; }
            return false;
        }
    }
}
