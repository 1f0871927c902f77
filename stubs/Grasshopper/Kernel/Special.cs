// Plain stand-in of Grasshopper (the host's visual programming kernel): the canvas objects that hold and
// supply values (sliders, toggles, panels, colour swatches, buttons, timers) and the Galapagos gene pool.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.GUI.Base
{
    public class SliderSnapRange
    {
        public SliderSnapRange(decimal value) { Value = value; }
        public SliderSnapRange(int value) { Value = value; }
        public decimal Value { get; }
    }

    public class GH_SliderBase
    {
        private decimal m_min = 0, m_max = 1, m_value = 0;
        private int m_decimals = 3;
        public decimal Minimum { get => m_min; set { m_min = value; Value = m_value; } }
        public decimal Maximum { get => m_max; set { m_max = value; Value = m_value; } }
        public int DecimalPlaces { get => m_decimals; set { m_decimals = Math.Max(0, value); Value = m_value; } }
        /// <summary>The value, kept inside the range and rounded to the decimals: a value set from code stays as set.</summary>
        public decimal Value
        {
            get => m_value;
            set => m_value = Math.Round(Math.Max(Math.Min(m_min, m_max), Math.Min(Math.Max(m_min, m_max), value)), m_decimals);
        }
        /// <summary>Snap ranges catch only a slider being dragged, and nothing drags one here.</summary>
        public void SetSnapRanges(List<SliderSnapRange> ranges) { }
    }
}

namespace Grasshopper.Kernel.Special
{
    public class GH_PanelProperties
    {
        public bool DrawPaths { get; set; } = true;
        public bool Multiline { get; set; } = true;
    }

    /// <summary>A canvas object that supplies its own value; expiring it makes the wired components solve again.</summary>
    public abstract class GH_ValueObject<T> : GH_Param<T> where T : class, IGH_Goo
    {
        protected GH_ValueObject(string name, string nick, string description) : base(name, nick, description, "Params", "Input", GH_ParamAccess.item) { }
        protected abstract IEnumerable<T> Values();
        protected override GH_Structure<T> CollectLocalData()
        {
            var s = new GH_Structure<T>();
            foreach (var v in Values()) s.Append(v, new GH_Path(0));
            return s;
        }
        /// <summary>A changed value expires this object; in a document it solves again at once.</summary>
        protected void Changed()
        {
            var doc = OnPingDocument();
            if (doc == null) { ClearData(); return; }
            ExpireSolution(!doc.SolutionInProgress);
        }
    }

    public class GH_NumberSlider : GH_ValueObject<GH_Number>
    {
        public GH_NumberSlider() : base("Number Slider", "Slider", "Numeric slider for single values") { }
        public override Guid ComponentGuid => new Guid("57da07bd-ecab-415d-9d86-af36d7073abc");
        public GH_SliderBase Slider { get; } = new GH_SliderBase();
        public decimal CurrentValue => Slider.Value;
        public bool SetSliderValue(decimal value) { Slider.Value = value; Changed(); return true; }
        protected override IEnumerable<GH_Number> Values() { yield return new GH_Number((double)Slider.Value); }
    }

    public class GH_BooleanToggle : GH_ValueObject<GH_Boolean>
    {
        private bool m_value;
        public GH_BooleanToggle() : base("Boolean Toggle", "Toggle", "Boolean (true/false) toggle") { }
        public override Guid ComponentGuid => new Guid("2e78987b-9dfb-42a2-8b76-3923ac8bd91a");
        public bool Value { get => m_value; set { m_value = value; ClearData(); } }
        protected override IEnumerable<GH_Boolean> Values() { yield return new GH_Boolean(m_value); }
    }

    public class GH_ButtonObject : GH_ValueObject<GH_Boolean>
    {
        private bool m_down;
        public GH_ButtonObject() : base("Button", "Button", "Button object with two values") { }
        public override Guid ComponentGuid => new Guid("a8b97322-2d53-47cd-905e-b932c3ccd74e");
        /// <summary>Pressing or releasing the button solves the wired components again.</summary>
        public bool ButtonDown { get => m_down; set { m_down = value; Changed(); } }
        protected override IEnumerable<GH_Boolean> Values() { yield return new GH_Boolean(m_down); }
    }

    public class GH_ColourSwatch : GH_ValueObject<GH_Colour>
    {
        private Color m_colour = Color.White;
        public GH_ColourSwatch() : base("Colour Swatch", "Swatch", "Colour (palette) swatch") { }
        public override Guid ComponentGuid => new Guid("9c53bac0-ba66-40bd-8154-ce9829b9db1a");
        public Color SwatchColour { get => m_colour; set { m_colour = value; ClearData(); } }
        protected override IEnumerable<GH_Colour> Values() { yield return new GH_Colour(m_colour); }
    }

    /// <summary>A panel shows what is wired into it, or supplies its own text (one item, or one per line when Multiline is off).</summary>
    public class GH_Panel : GH_ValueObject<IGH_Goo>
    {
        public GH_Panel() : base("Panel", "Panel", "A panel for custom notes and text values") { }
        public override Guid ComponentGuid => new Guid("59e0b89a-e487-49f8-bab8-b5bab16be14c");
        public GH_PanelProperties Properties { get; } = new GH_PanelProperties();
        public string UserText { get; private set; } = string.Empty;
        public void SetUserText(string text) { UserText = text ?? string.Empty; ClearData(); }
        protected override IEnumerable<IGH_Goo> Values()
        {
            if (UserText.Length == 0) yield break;
            if (Properties.Multiline) { yield return new GH_String(UserText); yield break; }
            foreach (var line in UserText.Replace("\r\n", "\n").Split('\n')) yield return new GH_String(line);
        }
    }

    /// <summary>A timer on the canvas: placed and found in the document; nothing gives it targets, so it expires nothing.</summary>
    public class GH_Timer : GH_DocumentObject
    {
        public GH_Timer() : base("Timer", "Timer", "Fire document solutions at regular intervals", "Params", "Util") { }
        public override Guid ComponentGuid => new Guid("f00b1a2e-f6ac-4a02-9aae-4b7b3c1f0f11");
    }
}

namespace GalapagosComponents
{
    using Grasshopper.Kernel;

    /// <summary>The Galapagos gene pool: a list of decimal genes within a range, read and written by index.</summary>
    public class GalapagosGeneListObject : GH_ValueObjectAccess
    {
        private readonly List<decimal> m_genes = new List<decimal>();
        public GalapagosGeneListObject() : base("Gene Pool", "Genepool", "A pool of genes for evolutionary solvers") { }
        public override Guid ComponentGuid => new Guid("e5c33a79-53d5-4f2b-9a97-d3d45c780edc");
        public decimal Minimum { get; set; } = 0;
        public decimal Maximum { get; set; } = 1;
        public int Decimals { get; set; } = 2;
        public int Count
        {
            get => m_genes.Count;
            set { while (m_genes.Count < value) m_genes.Add(Minimum); if (value >= 0 && m_genes.Count > value) m_genes.RemoveRange(value, m_genes.Count - value); ClearData(); }
        }
        [System.Runtime.CompilerServices.IndexerName("Value")]
        public decimal this[int index]
        {
            get => m_genes[index];
            set { m_genes[index] = Math.Round(Math.Max(Minimum, Math.Min(Maximum, value)), Decimals); ClearData(); }
        }
        protected override IEnumerable<GH_Number> Values() => m_genes.Select(g => new GH_Number((double)g));
    }

    public abstract class GH_ValueObjectAccess : Grasshopper.Kernel.Special.GH_ValueObject<GH_Number>
    {
        protected GH_ValueObjectAccess(string name, string nick, string description) : base(name, nick, description) { }
    }
}
