// Plain stand-in of RhinoCommon (the host's document): materials, their physically based settings and textures.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino.Display;

namespace Rhino.DocObjects
{
    public enum TextureType { Bitmap = 1, Diffuse = 1, Bump = 2, Transparency = 3, Emap = 4 }

    /// <summary>A texture: a bitmap (kept in memory) or a file name.</summary>
    public class Texture : Rhino.Runtime.CommonObject
    {
        public Texture() { }
        public bool Enabled { get; set; } = true;
        public Rhino.FileIO.FileReference FileReference { get => FileName == null ? null : Rhino.FileIO.FileReference.CreateFromFullPath(FileName); set => FileName = value?.FullPath; }
        /// <summary>Nothing native to free; the bitmap may be shared with copies of this texture.</summary>
        public void Dispose() { }

        internal Bitmap Bitmap { get; set; }
        internal string FileName { get; set; }
        internal Texture Copy() => new Texture { Enabled = Enabled, Bitmap = Bitmap, FileName = FileName };
        internal string Describe() => (Bitmap != null ? "bitmap " + Bitmap.Width + "x" + Bitmap.Height : "file \"" + FileName + "\"") + (Enabled ? "" : " (off)");
    }

    public class Material : Rhino.Runtime.CommonObject
    {
        private readonly Dictionary<TextureType, Texture> m_textures = new Dictionary<TextureType, Texture>();
        private PhysicallyBasedMaterial m_pbr;

        public Material() { }
        public string Name { get; set; } = "";
        public Color DiffuseColor { get; set; } = Color.White;
        public Color AmbientColor { get; set; } = Color.Black;
        public Color EmissionColor { get; set; } = Color.Black;
        public Color SpecularColor { get; set; } = Color.White;
        public Color ReflectionColor { get; set; } = Color.White;
        public double Transparency { get; set; }
        public double Reflectivity { get; set; }
        public double ReflectionGlossiness { get; set; }
        public double Shine { get; set; }
        public double IndexOfRefraction { get; set; } = 1.0;
        public double FresnelIndexOfRefraction { get; set; } = 1.56;
        public bool FresnelReflections { get; set; }
        /// <summary>The physically based settings of this material (setting any makes the material physically based).</summary>
        public PhysicallyBasedMaterial PhysicallyBased => m_pbr ?? (m_pbr = new PhysicallyBasedMaterial(this));
        internal bool IsPhysicallyBased => m_pbr != null && m_pbr.IsSet;

        /// <summary>Keeps a copy of the texture in the slot of this type.</summary>
        public bool SetTexture(Texture texture, TextureType which)
        {
            if (texture == null) return false;
            m_textures[which] = texture.Copy();
            return true;
        }
        /// <summary>Sets an environment texture from a file; false when the file does not exist (the name is kept).</summary>
        public bool SetEnvironmentTexture(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return false;
            m_textures[TextureType.Emap] = new Texture { FileName = filename };
            return System.IO.File.Exists(filename);
        }
        public Texture GetBitmapTexture() => GetTexture(TextureType.Bitmap);
        public Texture GetBumpTexture() => GetTexture(TextureType.Bump);
        public Texture GetTransparencyTexture() => GetTexture(TextureType.Transparency);
        public Texture GetEnvironmentTexture() => GetTexture(TextureType.Emap);
        internal Texture GetTexture(TextureType which) => m_textures.TryGetValue(which, out var t) ? t.Copy() : null;
        internal IEnumerable<KeyValuePair<TextureType, Texture>> Textures => m_textures;
        internal void ClearTextures() => m_textures.Clear();

        public void CopyFrom(Material other)
        {
            if (other == null || other == this) return;
            Name = other.Name; DiffuseColor = other.DiffuseColor; AmbientColor = other.AmbientColor; EmissionColor = other.EmissionColor;
            SpecularColor = other.SpecularColor; ReflectionColor = other.ReflectionColor; Transparency = other.Transparency;
            Reflectivity = other.Reflectivity; ReflectionGlossiness = other.ReflectionGlossiness; Shine = other.Shine;
            IndexOfRefraction = other.IndexOfRefraction; FresnelIndexOfRefraction = other.FresnelIndexOfRefraction; FresnelReflections = other.FresnelReflections;
            m_textures.Clear();
            foreach (var kv in other.m_textures) m_textures[kv.Key] = kv.Value.Copy();
            m_pbr = other.m_pbr?.CopyFor(this);
        }
        internal Material Duplicate() { var m = new Material(); m.CopyFrom(this); return m; }

        /// <summary>A material outside any table has nothing to write back to.</summary>
        public bool CommitChanges() => true;

        internal string Describe()
        {
            var s = string.Format(CultureInfo.InvariantCulture, "diffuse {0},{1},{2} transparency {3} reflectivity {4} shine {5}",
                DiffuseColor.R, DiffuseColor.G, DiffuseColor.B, Transparency, Reflectivity, Shine);
            if (IsPhysicallyBased) s += " | " + m_pbr.Describe();
            foreach (var kv in m_textures.OrderBy(k => k.Key)) s += " | " + kv.Key + " " + kv.Value.Describe();
            return s;
        }
        public override string ToString() => "Material " + (string.IsNullOrEmpty(Name) ? "(unnamed)" : Name) + ": " + Describe();
    }

    /// <summary>The physically based settings of a material; base colour and opacity also set its diffuse colour and transparency.</summary>
    public class PhysicallyBasedMaterial
    {
        private Color4f m_base = new Color4f(0.8f, 0.8f, 0.8f, 1f);
        private double m_opacity = 1.0;
        internal PhysicallyBasedMaterial(Material owner) { Material = owner; }
        internal bool IsSet { get; set; }
        public enum BRDFs { GGX, Principled }

        public Material Material { get; private set; }
        public Color4f BaseColor { get => m_base; set { m_base = value; Material.DiffuseColor = value.AsSystemColor(); IsSet = true; } }
        public double Opacity { get => m_opacity; set { m_opacity = value; Material.Transparency = 1.0 - value; IsSet = true; } }
        public double OpacityIOR { get => Get(1.52); set => Set(value); }
        public double Roughness { get => Get(0.5); set => Set(value); }
        public double Specular { get => Get(0.5); set => Set(value); }
        public double Metallic { get => Get(0.0); set => Set(value); }
        public double Anisotropic { get => Get(0.0); set => Set(value); }
        public double AnisotropicRotation { get => Get(0.0); set => Set(value); }
        public double Alpha { get => Get(1.0); set => Set(value); }
        public double Clearcoat { get => Get(0.0); set => Set(value); }
        public double ReflectiveIOR { get => Get(1.52); set => Set(value); }
        public double Sheen { get => Get(0.0); set => Set(value); }
        public double SheenTint { get => Get(0.0); set => Set(value); }
        public double SpecularTint { get => Get(0.0); set => Set(value); }
        public double Subsurface { get => Get(0.0); set => Set(value); }
        public double SubsurfaceScatteringRadius { get => Get(0.0); set => Set(value); }
        public Color4f Emission { get => GetColor(new Color4f(0f, 0f, 0f, 1f)); set { SetColor(value); Material.EmissionColor = value.AsSystemColor(); } }
        public Color4f SubsurfaceScatteringColor { get => GetColor(new Color4f(1f, 1f, 1f, 1f)); set => SetColor(value); }
        public BRDFs BRDF { get; set; } = BRDFs.GGX;

        private readonly SortedDictionary<string, double> m_values = new SortedDictionary<string, double>();
        private readonly SortedDictionary<string, Color4f> m_colors = new SortedDictionary<string, Color4f>();
        private double Get(double dflt, [System.Runtime.CompilerServices.CallerMemberName] string name = null) => m_values.TryGetValue(name, out var v) ? v : dflt;
        private void Set(double v, [System.Runtime.CompilerServices.CallerMemberName] string name = null) { m_values[name] = v; IsSet = true; }
        private Color4f GetColor(Color4f dflt, [System.Runtime.CompilerServices.CallerMemberName] string name = null) => m_colors.TryGetValue(name, out var v) ? v : dflt;
        private void SetColor(Color4f v, [System.Runtime.CompilerServices.CallerMemberName] string name = null) { m_colors[name] = v; IsSet = true; }

        internal PhysicallyBasedMaterial CopyFor(Material owner)
        {
            var p = new PhysicallyBasedMaterial(owner) { m_base = m_base, m_opacity = m_opacity, BRDF = BRDF, IsSet = IsSet };
            foreach (var kv in m_values) p.m_values[kv.Key] = kv.Value;
            foreach (var kv in m_colors) p.m_colors[kv.Key] = kv.Value;
            return p;
        }
        internal IEnumerable<KeyValuePair<string, string>> Parameters()
        {
            yield return new KeyValuePair<string, string>("BaseColor", m_base.ToString());
            yield return new KeyValuePair<string, string>("Opacity", m_opacity.ToString(CultureInfo.InvariantCulture));
            foreach (var kv in m_values) yield return new KeyValuePair<string, string>(kv.Key, kv.Value.ToString(CultureInfo.InvariantCulture));
            foreach (var kv in m_colors) yield return new KeyValuePair<string, string>(kv.Key, kv.Value.ToString());
            yield return new KeyValuePair<string, string>("BRDF", BRDF.ToString());
        }
        internal string Describe() => "PBR " + string.Join(" ", Parameters().Select(kv => kv.Key + "=" + kv.Value));
    }
}
