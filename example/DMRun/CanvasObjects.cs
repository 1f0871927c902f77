using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GalapagosComponents;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;

namespace DMRun
{
    /// <summary>The stand-in's canvas objects (sliders, toggles, panels...), placed by name in a definition.</summary>
    public static class CanvasObjects
    {
        private static readonly Dictionary<string, Func<IGH_DocumentObject>> s_create = new Dictionary<string, Func<IGH_DocumentObject>>
        {
            { "Slider", () => new GH_NumberSlider() },
            { "Toggle", () => new GH_BooleanToggle() },
            { "Panel", () => new GH_Panel() },
            { "Swatch", () => new GH_ColourSwatch() },
            { "Button", () => new GH_ButtonObject() },
            { "GenePool", () => new GalapagosGeneListObject() },
        };

        public static bool IsCanvasObject(IGH_DocumentObject obj) => obj is GH_NumberSlider || obj is GH_BooleanToggle || obj is GH_Panel
            || obj is GH_ColourSwatch || obj is GH_ButtonObject || obj is GalapagosGeneListObject;

        public static bool TryCreate(string name, out IGH_DocumentObject obj)
        {
            obj = s_create.TryGetValue(name, out var make) ? make() : null;
            return obj != null;
        }

        /// <summary>Settings are applied in the order given, except the value (V), which comes after the range.</summary>
        public static IEnumerable<string> Order(IEnumerable<string> assignments) => assignments.OrderBy(a => a.StartsWith("V=") ? 1 : 0);

        /// <summary>Sets one setting of a canvas object; false when it has no such setting.</summary>
        public static bool Set(IGH_DocumentObject obj, string key, object value)
        {
            switch (obj)
            {
                case GH_NumberSlider s:
                    if (key == "Min") s.Slider.Minimum = Convert.ToDecimal(value);
                    else if (key == "Max") s.Slider.Maximum = Convert.ToDecimal(value);
                    else if (key == "Decimals") s.Slider.DecimalPlaces = Convert.ToInt32(value);
                    else if (key == "V") s.SetSliderValue(Convert.ToDecimal(value));
                    else return false;
                    return true;
                case GH_BooleanToggle t when key == "V": t.Value = Convert.ToBoolean(value); return true;
                case GH_ButtonObject b when key == "V": b.ButtonDown = Convert.ToBoolean(value); return true;
                case GH_Panel p when key == "V": p.SetUserText(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)); return true;
                case GH_Panel p when key == "Multiline": p.Properties.Multiline = Convert.ToBoolean(value); return true;
                case GH_ColourSwatch c when key == "V":
                    if (!GH_Convert.ToColor(value, out Color colour, GH_Conversion.Both)) return false;
                    c.SwatchColour = colour; return true;
                case GalapagosGeneListObject g:
                    if (key == "Count") g.Count = Convert.ToInt32(value);
                    else if (key == "Min") g.Minimum = Convert.ToDecimal(value);
                    else if (key == "Max") g.Maximum = Convert.ToDecimal(value);
                    else if (key == "Decimals") g.Decimals = Convert.ToInt32(value);
                    else if (key == "V")
                    {
                        var values = value is IList list ? list.Cast<object>().ToList() : new List<object> { value };
                        g.Count = values.Count;
                        for (int i = 0; i < values.Count; i++) g[i] = Convert.ToDecimal(values[i]);
                    }
                    else return false;
                    return true;
            }
            return false;
        }
    }
}
