// Plain stand-in of RhinoCommon's render content (no renderer behind it): materials, textures and environments
// keep their settings and child slots, and give them back as XML, as simulated materials and as texture bitmaps.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Render
{
    [Flags] public enum RenderContentStyles { None = 0, TextureSummary = 1, GraphDisplay = 2, LocalTextureMapping = 4, ModalEditing = 8 }
    public enum TextureProjectionMode { EnvironmentMap }

    public abstract partial class RenderContent : IDisposable
    {
        public enum ChangeContexts { Ignore }

        /// <summary>A child slot: the content in it, whether it is on, and its amount (percent).</summary>
        internal class Slot { public RenderContent Child; public bool On; public double Amount = 100.0; }

        private string m_kind, m_typeName;
        private Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        private Dictionary<string, Slot> m_slots = new Dictionary<string, Slot>();
        private RenderContentStyles m_styles;

        internal RenderContent(string kind, string typeName) { m_kind = kind; m_typeName = typeName; }
        public string Name { get; set; } = "";
        public virtual string TypeName => m_typeName;
        public virtual string TypeDescription => m_typeName;
        /// <summary>Where the content was loaded from, if it was.</summary>
        internal string FileName { get; set; }

        public bool SetParameter(string parameterName, object value)
        {
            if (string.IsNullOrEmpty(parameterName)) return false;
            m_parameters[parameterName] = value;
            return true;
        }
        /// <summary>Puts a copy of the content into the named child slot (null empties the slot).</summary>
        public bool SetChild(RenderContent renderContent, string childSlotName)
        {
            if (string.IsNullOrEmpty(childSlotName)) return false;
            GetSlot(childSlotName).Child = renderContent?.MakeCopy();
            return true;
        }
        public bool SetChildSlotOn(string childSlotName, bool bOn, ChangeContexts cc)
        {
            if (string.IsNullOrEmpty(childSlotName)) return false;
            GetSlot(childSlotName).On = bOn;
            return true;
        }
        public bool SetChildSlotAmount(string childSlotName, double amount, ChangeContexts cc)
        {
            if (string.IsNullOrEmpty(childSlotName)) return false;
            GetSlot(childSlotName).Amount = amount;
            return true;
        }
        private Slot GetSlot(string name) => m_slots.TryGetValue(name, out var s) ? s : (m_slots[name] = new Slot());
        internal RenderContent ChildIn(string slotName) => m_slots.TryGetValue(slotName, out var s) ? s.Child : null;
        internal IEnumerable<KeyValuePair<string, Slot>> Slots => m_slots;

        protected void ModifyRenderContentStyles(RenderContentStyles stylesToAdd, RenderContentStyles stylesToRemove) { m_styles = (m_styles | stylesToAdd) & ~stylesToRemove; }

        /// <summary>A copy of the content, its parameters and (copies of) its children.</summary>
        public RenderContent MakeCopy()
        {
            var copy = (RenderContent)MemberwiseClone();
            copy.m_parameters = new Dictionary<string, object>(m_parameters);
            copy.m_slots = m_slots.ToDictionary(kv => kv.Key, kv => new Slot { Child = kv.Value.Child?.MakeCopy(), On = kv.Value.On, Amount = kv.Value.Amount });
            copy.CopyOwnData();
            return copy;
        }
        /// <summary>Lets a kind of content deep-copy its own data after MakeCopy.</summary>
        internal virtual void CopyOwnData() { }
        public void Dispose() { }

        /// <summary>The content as XML: its name, type, parameters and child slots.</summary>
        public string Xml => ToXml().ToString();
        internal XElement ToXml()
        {
            var e = new XElement(m_kind, new XAttribute("name", Name ?? ""), new XAttribute("type", TypeName ?? ""));
            if (FileName != null) e.Add(new XAttribute("file", FileName));
            if (m_styles != RenderContentStyles.None) e.Add(new XAttribute("styles", m_styles));
            foreach (var kv in OwnParameters().Concat(m_parameters.Select(p => new KeyValuePair<string, string>(p.Key, Text(p.Value)))))
                e.Add(new XElement("parameter", new XAttribute("name", kv.Key), new XAttribute("value", kv.Value)));
            foreach (var kv in m_slots)
                e.Add(new XElement("child", new XAttribute("slot", kv.Key), new XAttribute("on", kv.Value.On), new XAttribute("amount", Text(kv.Value.Amount)), kv.Value.Child?.ToXml()));
            return e;
        }
        /// <summary>The settings particular to a kind of content, for the XML.</summary>
        internal virtual IEnumerable<KeyValuePair<string, string>> OwnParameters() { yield break; }
        internal static string Text(object v) => v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v is Color c ? string.Format("{0},{1},{2},{3}", c.A, c.R, c.G, c.B) : v?.ToString() ?? "";

        internal virtual string Describe()
        {
            var s = TypeName + " \"" + Name + "\"";
            var slots = m_slots.Where(kv => kv.Value.Child != null || kv.Value.On).Select(kv => kv.Key + (kv.Value.On ? "" : " (off)") + "=" + (kv.Value.Child == null ? "empty" : kv.Value.Child.DescribeShort()));
            if (slots.Any()) s += " slots: " + string.Join(", ", slots);
            if (m_parameters.Count > 0) s += " parameters: " + string.Join(", ", m_parameters.Select(p => p.Key + "=" + Text(p.Value)));
            return s + (FileName != null ? " from " + FileName : "");
        }
        internal virtual string DescribeShort() => TypeName;
        public override string ToString() => GetType().Name + " \"" + Name + "\"";

        /// <summary>
        /// Loads a content file: .rmtl is a material, .renv an environment, .rtex a texture (other files by the
        /// name of their XML root). The name is the first "name" attribute of the file's XML, else the file name.
        /// Null when the file does not exist.
        /// </summary>
        public static RenderContent LoadFromFile(string filename)
        {
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename)) return null;
            string name = Path.GetFileNameWithoutExtension(filename), root = "";
            try
            {
                var x = XDocument.Parse(File.ReadAllText(filename)); // the file itself: a name may hold '\\'
                root = x.Root.Name.LocalName.ToLowerInvariant();
                var named = x.Root.DescendantsAndSelf().Select(el => el.Attribute("name")).FirstOrDefault(a => a != null && a.Value.Length > 0);
                if (named != null) name = named.Value;
            }
            catch (System.Xml.XmlException) { }
            string ext = Path.GetExtension(filename).ToLowerInvariant();
            RenderContent content;
            if (ext == ".renv" || (ext != ".rmtl" && ext != ".rtex" && root.Contains("environment"))) content = new RenderEnvironment();
            else if (ext == ".rtex" || (ext != ".rmtl" && root.Contains("texture"))) content = new BitmapTexture(null);
            else content = new RenderMaterial("Basic Material", new Material { Name = name });
            content.Name = name;
            content.FileName = Path.GetFullPath(filename);
            return content;
        }
    }

    public class RenderMaterial : RenderContent
    {
        private Material m_material;
        internal RenderMaterial(string typeName, Material material) : base("material", typeName) { m_material = material ?? new Material(); Name = m_material.Name; }

        public enum StandardChildSlots { Diffuse, Transparency, Bump, Environment, PbrBaseColor, PbrSubsurface, PbrSubsurfaceScattering, PbrOpacity }

        /// <summary>A basic material made from the material: its colours and settings, its textures in the child slots.</summary>
        public static RenderMaterial CreateBasicMaterial(Material material, RhinoDoc doc) => Create("Basic Material", material);
        /// <summary>A physically based material when the material's physically based settings are set, else a basic one.</summary>
        public static RenderMaterial FromMaterial(Material material, RhinoDoc doc) => Create(material != null && material.IsPhysicallyBased ? "Physically Based" : "Basic Material", material);
        private static RenderMaterial Create(string typeName, Material material)
        {
            if (material == null) return null;
            var rm = new RenderMaterial(typeName, material.Duplicate());
            rm.m_material.ClearTextures(); // the textures live in the child slots
            foreach (StandardChildSlots slot in Enum.GetValues(typeof(StandardChildSlots)))
            {
                var tex = Usage(slot, rm.IsPbr) is TextureType tt ? material.GetTexture(tt) : null;
                if (tex == null) continue;
                string slotName = rm.TextureChildSlotName(slot);
                rm.SetChild(new BitmapTexture(tex.Bitmap) { FileName = tex.FileName, Name = Path.GetFileNameWithoutExtension((tex.FileName ?? "").Split('\\', '/').Last()) }, slotName);
                rm.SetChildSlotOn(slotName, tex.Enabled, ChangeContexts.Ignore);
            }
            return rm;
        }
        internal bool IsPbr => TypeName == "Physically Based";
        /// <summary>The material texture type a child slot stands for in a simulated material.</summary>
        private static TextureType? Usage(StandardChildSlots slot, bool pbr)
        {
            switch (slot)
            {
                case StandardChildSlots.Diffuse: return pbr ? (TextureType?)null : TextureType.Bitmap;
                case StandardChildSlots.PbrBaseColor: return pbr ? TextureType.Bitmap : (TextureType?)null;
                case StandardChildSlots.Transparency: return TextureType.Transparency;
                case StandardChildSlots.PbrOpacity: return pbr ? TextureType.Transparency : (TextureType?)null;
                case StandardChildSlots.Bump: return TextureType.Bump;
                case StandardChildSlots.Environment: return TextureType.Emap;
                default: return null;
            }
        }

        /// <summary>The slot name: the words of the slot, lower case, joined by "-" ("pbr-base-color", "bump-texture").</summary>
        public string TextureChildSlotName(StandardChildSlots slot)
        {
            var words = System.Text.RegularExpressions.Regex.Replace(slot.ToString(), "(?<=[a-z])([A-Z])", "-$1").ToLowerInvariant();
            return slot.ToString().StartsWith("Pbr") ? words : words + "-texture";
        }
        /// <summary>A copy of the texture in this slot, or null.</summary>
        public RenderTexture GetTextureFromUsage(StandardChildSlots slot) => (ChildIn(TextureChildSlotName(slot)) as RenderTexture)?.MakeCopy() as RenderTexture;

        /// <summary>The material this content stands for; with Allow, the bitmaps of the slots that are on become its textures.</summary>
        public Material SimulatedMaterial(RenderTexture.TextureGeneration tg)
        {
            var m = m_material.Duplicate();
            m.Name = Name;
            foreach (StandardChildSlots slot in Enum.GetValues(typeof(StandardChildSlots)))
            {
                if (!(Usage(slot, IsPbr) is TextureType tt)) continue;
                var s = Slots.FirstOrDefault(kv => kv.Key == TextureChildSlotName(slot)).Value;
                if (s == null || s.Child == null) continue;
                var tex = ((RenderTexture)s.Child).SimulatedTexture(tg, -1, null).Texture();
                tex.Enabled = s.On;
                m.SetTexture(tex, tt);
            }
            return m;
        }
        internal Color DisplayColor => m_material.DiffuseColor;
        internal override void CopyOwnData() { m_material = m_material.Duplicate(); }
        internal override IEnumerable<KeyValuePair<string, string>> OwnParameters()
        {
            var m = m_material;
            yield return new KeyValuePair<string, string>("diffuse", Text(m.DiffuseColor));
            yield return new KeyValuePair<string, string>("transparency", Text(m.Transparency));
            yield return new KeyValuePair<string, string>("reflectivity", Text(m.Reflectivity));
            yield return new KeyValuePair<string, string>("shine", Text(m.Shine));
            yield return new KeyValuePair<string, string>("emission", Text(m.EmissionColor));
            if (IsPbr) foreach (var kv in m.PhysicallyBased.Parameters()) yield return new KeyValuePair<string, string>("pbr-" + kv.Key, kv.Value);
        }
        internal override string Describe() => base.Describe() + " | " + m_material.Describe();
    }

    public class RenderEnvironment : RenderContent
    {
        internal RenderEnvironment() : base("environment", "Environment") { }
    }

    public abstract class RenderTexture : RenderContent
    {
        protected RenderTexture() : base("texture", "Texture") { }
        internal RenderTexture(string typeName) : base("texture", typeName) { }
        public enum TextureGeneration { Allow, Disallow }
        public enum TextureEvaluatorFlags { Normal }

        private TextureProjectionMode? m_projection;
        private Vector3d m_repeat = new Vector3d(1, 1, 1), m_rotation = Vector3d.Zero;

        /// <summary>A bitmap texture holding a copy of the bitmap.</summary>
        public static RenderTexture NewBitmapTexture(Bitmap bitmap, RhinoDoc doc) => bitmap == null ? null : new BitmapTexture(new Bitmap(bitmap));

        public void SetProjectionMode(TextureProjectionMode value, ChangeContexts cc) { m_projection = value; }
        public void SetRepeat(Vector3d value, ChangeContexts cc) { m_repeat = value; }
        public void SetRotation(Vector3d value, ChangeContexts cc) { m_rotation = value; }

        /// <summary>The evaluator of the texture's colours; null when the texture has none.</summary>
        public virtual TextureEvaluator CreateEvaluator(TextureEvaluatorFlags evaluatorFlags) => null;

        /// <summary>
        /// The texture as a bitmap: a bitmap texture gives its bitmap; another texture, with Allow, is sampled
        /// through its evaluator on a size x size grid (256 when size is not positive).
        /// </summary>
        public SimulatedTexture SimulatedTexture(TextureGeneration tg, int size, RhinoObject obj)
        {
            if (this is BitmapTexture bt) return new SimulatedTexture(new Texture { Bitmap = bt.Image, FileName = bt.FileName });
            var tex = new Texture();
            var ev = tg == TextureGeneration.Allow ? CreateEvaluator(TextureEvaluatorFlags.Normal) : null;
            if (ev != null)
            {
                int n = size > 0 ? size : 256;
                var bmp = new Bitmap(n, n, PixelFormat.Format32bppArgb);
                for (int j = 0; j < n; j++)
                    for (int i = 0; i < n; i++)
                        bmp.SetPixel(i, n - 1 - j, ev.GetColor(new Point3d((i + 0.5) / n, (j + 0.5) / n, 0), Vector3d.Zero, Vector3d.Zero).AsSystemColor());
                tex.Bitmap = bmp;
            }
            return new SimulatedTexture(tex);
        }
        internal override IEnumerable<KeyValuePair<string, string>> OwnParameters()
        {
            if (m_projection.HasValue) yield return new KeyValuePair<string, string>("projection", m_projection.ToString());
            yield return new KeyValuePair<string, string>("repeat", m_repeat.ToString());
            yield return new KeyValuePair<string, string>("rotation", m_rotation.ToString());
        }
    }

    /// <summary>A texture made from a bitmap (or a bitmap file).</summary>
    internal sealed class BitmapTexture : RenderTexture
    {
        public BitmapTexture(Bitmap image) : base("Bitmap Texture") { Image = image; }
        public Bitmap Image { get; }
        public override TextureEvaluator CreateEvaluator(TextureEvaluatorFlags evaluatorFlags) => Image == null ? null : new BitmapEvaluator(this);
        internal override IEnumerable<KeyValuePair<string, string>> OwnParameters() =>
            base.OwnParameters().Prepend(new KeyValuePair<string, string>("bitmap", Image == null ? "none" : Image.Width + "x" + Image.Height));
        internal override string DescribeShort() => Image != null ? "bitmap " + Image.Width + "x" + Image.Height : "file " + FileName;
        public override string ToString() => base.ToString() + " " + DescribeShort();

        private sealed class BitmapEvaluator : TextureEvaluator
        {
            private readonly Bitmap m_bitmap;
            public BitmapEvaluator(BitmapTexture t) : base(TextureEvaluatorFlags.Normal) { m_bitmap = t.Image; }
            public override Color4f GetColor(Point3d uvw, Vector3d duvwdx, Vector3d duvwdy)
            {
                double u = uvw.X - Math.Floor(uvw.X), v = uvw.Y - Math.Floor(uvw.Y);
                lock (m_bitmap) return new Color4f(m_bitmap.GetPixel(Math.Min(m_bitmap.Width - 1, (int)(u * m_bitmap.Width)), Math.Min(m_bitmap.Height - 1, (int)((1 - v) * m_bitmap.Height))));
            }
        }
    }

    public class SimulatedTexture
    {
        private readonly Texture m_texture;
        internal SimulatedTexture(Texture texture) { m_texture = texture; }
        public Texture Texture() => m_texture.Copy();
    }

    public abstract class TextureEvaluator
    {
        protected TextureEvaluator(RenderTexture.TextureEvaluatorFlags evaluatorFlags) { }
        public abstract Color4f GetColor(Point3d uvw, Vector3d duvwdx, Vector3d duvwdy);
    }

    public static class RenderContentType
    {
        /// <summary>A new content of this type (the physically based material type), or null for an unknown type.</summary>
        public static RenderContent NewContentFromTypeId(Guid typeId)
        {
            if (typeId != ContentUuids.PhysicallyBasedMaterialType) return null;
            var m = new Material { Name = "Physically Based" };
            var pbr = m.PhysicallyBased;
            pbr.BaseColor = pbr.BaseColor; // the simulated diffuse colour is the base colour
            pbr.Opacity = 1.0;
            return new RenderMaterial("Physically Based", m);
        }
    }

    public static class ContentUuids
    {
        public static Guid PhysicallyBasedMaterialType { get; } = new Guid("6a7f7c3b-3c52-4f0e-9d4e-2b8a1c4e5d61");
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomRenderContentAttribute : Attribute
    {
        public bool ImageBased { get; set; }
        public bool IsBuiltIn { get; set; }
        public bool IsElevated { get; set; }
        public bool IsPrivate { get; set; }
        public string Category { get; set; }
    }
}
