// Plain stand-in of RhinoCommon (the host's document): an in-memory document, no CAD system behind it.
using System.Globalization;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Render;

namespace Rhino
{
    public partial class RhinoDoc
    {
        private static RhinoDoc s_active;
        /// <summary>The one document of this stand-in, created on first use.</summary>
        public static RhinoDoc ActiveDoc => s_active ?? (s_active = new RhinoDoc());
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = System.Math.PI / 180.0;
        public double ModelAngleToleranceDegrees { get => RhinoMath.ToDegrees(ModelAngleToleranceRadians); set => ModelAngleToleranceRadians = RhinoMath.ToRadians(value); }
        public double ModelRelativeTolerance { get; set; } = 0.01;

        private RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            Views = new ViewTable();
        }
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public ViewTable Views { get; }
        public LightTable Lights { get; } = new LightTable();
        public RenderSettings RenderSettings { get; } = new RenderSettings();
        public GroundPlane GroundPlane { get; } = new GroundPlane();
        public RenderMaterialTable RenderMaterials { get; } = new RenderMaterialTable();
        public RenderEnvironmentTable RenderEnvironments { get; } = new RenderEnvironmentTable();
        public CurrentEnvironment CurrentEnvironment { get; } = new CurrentEnvironment();

        /// <summary>Attributes of a new object: the current (first) layer.</summary>
        public ObjectAttributes CreateDefaultAttributes() => new ObjectAttributes { LayerIndex = Layers.CurrentLayerIndex };

        /// <summary>A plain text account of the document, for the start program's "doc" line.</summary>
        public string Describe()
        {
            var sb = new System.Text.StringBuilder();
            var ci = CultureInfo.InvariantCulture;
            sb.AppendFormat(ci, "  tolerance {0}, angle {1} rad\n", ModelAbsoluteTolerance, ModelAngleToleranceRadians);
            var objs = Objects.All.ToList();
            sb.AppendFormat(ci, "  objects ({0}):\n", objs.Count);
            foreach (var o in objs) sb.Append("    ").Append(o.Describe(this)).Append('\n');
            var layers = Layers.ToList();
            sb.AppendFormat(ci, "  layers ({0}): {1}\n", layers.Count, string.Join(", ", layers.Select(l => l.ToString())));
            sb.AppendFormat(ci, "  render materials ({0}):\n", RenderMaterials.Count());
            foreach (var m in RenderMaterials) sb.Append("    ").Append(m.Describe()).Append('\n');
            sb.AppendFormat(ci, "  render environments ({0}):\n", RenderEnvironments.Count);
            foreach (var e in RenderEnvironments) sb.Append("    ").Append(e.Describe()).Append('\n');
            sb.Append("  current environment: ").Append(CurrentEnvironment.Describe()).Append('\n');
            sb.Append("  lights: ").Append(Lights.Describe(Objects.All)).Append('\n');
            sb.Append("  render settings: ").Append(RenderSettings.Describe()).Append(", ground plane ").Append(GroundPlane.Enabled ? "on" : "off").Append('\n');
            var views = Views.ToList();
            sb.AppendFormat(ci, "  views ({0}):\n", views.Count);
            foreach (var v in views) sb.Append("    ").Append(v.Describe(v == Views.ActiveView)).Append('\n');
            return sb.ToString();
        }
    }

    public static class RhinoApp
    {
        /// <summary>
        /// Carries out the command lines the plug-in sends: "-_Export "path"" writes the selected objects and
        /// "-_SaveAs "path"" the whole document as a plain text file. Any other script is not run (false).
        /// </summary>
        public static bool RunScript(string script, bool echo)
        {
            // The echo argument is ignored here; in Rhino it decides whether the script's commands
            // are echoed to the command line.
            var words = Words(script ?? "");
            if (words.Count < 2) return false;
            var doc = RhinoDoc.ActiveDoc;
            string command = words[0].TrimStart('-', '_').ToLowerInvariant();
            string path = words[1];
            if (command == "export")
            {
                var selected = doc.Objects.All.Where(o => o.IsSelected).ToList();
                if (selected.Count == 0) return false;
                return doc.Objects.WriteFile(path, selected, "export");
            }
            if (command == "saveas")
            {
                if (System.IO.Path.GetExtension(path) == "") path += ".3dm";
                if (!doc.Objects.WriteFile(path, doc.Objects.All.ToList(), "document")) return false;
                return true;
            }
            return false;
        }

        /// <summary>Splits a command line into words; a quoted text is one word.</summary>
        private static System.Collections.Generic.List<string> Words(string s)
        {
            var list = new System.Collections.Generic.List<string>();
            int i = 0;
            while (i < s.Length)
            {
                if (char.IsWhiteSpace(s[i])) { i++; continue; }
                if (s[i] == '"') { int e = s.IndexOf('"', i + 1); if (e < 0) e = s.Length; list.Add(s.Substring(i + 1, e - i - 1)); i = e + 1; }
                else { int e = i; while (e < s.Length && !char.IsWhiteSpace(s[e])) e++; list.Add(s.Substring(i, e - i)); i = e; }
            }
            return list;
        }
    }
}
