// Plain stand-in of RhinoCommon's render settings of the document: background, sun, skylight, ground plane,
// the material and environment tables and the current environment.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino.Display;

namespace Rhino.Render
{
    public class RenderSettings
    {
        internal RenderSettings() { }
        public BackgroundStyle BackgroundStyle { get; set; } = BackgroundStyle.SolidColor;
        public Color BackgroundColorTop { get; set; } = Color.White;
        public Color BackgroundColorBottom { get; set; } = Color.FromArgb(190, 190, 190);
        public Color AmbientLight { get; set; } = Color.Black;
        internal string Describe() => string.Format("background {0} top {1} bottom {2}, ambient light {3}", BackgroundStyle,
            DisplayPipeline.Col(BackgroundColorTop), DisplayPipeline.Col(BackgroundColorBottom), DisplayPipeline.Col(AmbientLight));
    }

    public class Sun
    {
        internal Sun() { }
        public bool Enabled { get; set; }
        public double Intensity { get; set; } = 1.0;
        internal double Azimuth { get; private set; }
        internal double Altitude { get; private set; } = 45.0;
        /// <summary>Places the sun by azimuth (degrees clockwise from north, the y axis) and altitude (degrees above the horizon).</summary>
        public void SetPosition(double azimuthDegrees, double altitudeDegrees) { Azimuth = azimuthDegrees; Altitude = altitudeDegrees; }
        /// <summary>Unit vector from the scene towards the sun.</summary>
        internal Rhino.Geometry.Vector3d Direction
        {
            get
            {
                double az = RhinoMath.ToRadians(Azimuth), al = RhinoMath.ToRadians(Altitude);
                return new Rhino.Geometry.Vector3d(Math.Sin(az) * Math.Cos(al), Math.Cos(az) * Math.Cos(al), Math.Sin(al));
            }
        }
        internal string Describe() => string.Format(CultureInfo.InvariantCulture, "sun {0} azimuth {1} altitude {2} intensity {3} direction {4:0.###},{5:0.###},{6:0.###}",
            Enabled ? "on" : "off", Azimuth, Altitude, Intensity, Direction.X, Direction.Y, Direction.Z);
    }

    public class Skylight
    {
        internal Skylight() { }
        public bool Enabled { get; set; }
    }

    public class GroundPlane
    {
        internal GroundPlane() { }
        public bool Enabled { get; set; }
    }

    /// <summary>The render materials of the document; a material is in the table at most once.</summary>
    public class RenderMaterialTable : IEnumerable<RenderMaterial>
    {
        private readonly List<RenderMaterial> m_items = new List<RenderMaterial>();
        internal RenderMaterialTable() { }
        public bool Add(RenderMaterial material)
        {
            if (material == null || m_items.Contains(material)) return false;
            m_items.Add(material);
            return true;
        }
        public IEnumerator<RenderMaterial> GetEnumerator() => m_items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The render environments of the document; an environment is in the table at most once.</summary>
    public class RenderEnvironmentTable : IEnumerable<RenderEnvironment>
    {
        private readonly List<RenderEnvironment> m_items = new List<RenderEnvironment>();
        internal RenderEnvironmentTable() { }
        public int Count => m_items.Count;
        public RenderEnvironment this[int index] => m_items[index];
        public bool Add(RenderEnvironment environment)
        {
            if (environment == null || m_items.Contains(environment)) return false;
            m_items.Add(environment);
            return true;
        }
        public bool Remove(RenderEnvironment environment) => m_items.Remove(environment);
        public IEnumerator<RenderEnvironment> GetEnumerator() => m_items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The environments the document renders with: one for any use, optional overrides for lighting and reflections.</summary>
    public class CurrentEnvironment
    {
        internal CurrentEnvironment() { }
        public RenderEnvironment ForAnyUsage { get; set; }
        public RenderEnvironment ForLighting { get; set; }
        public RenderEnvironment ForReflectionAndRefraction { get; set; }
        internal string Describe() => "any usage " + Name(ForAnyUsage) + ", lighting " + Name(ForLighting) + ", reflection/refraction " + Name(ForReflectionAndRefraction);
        private static string Name(RenderEnvironment e) => e == null ? "(none)" : "\"" + e.Name + "\"";
    }

    /// <summary>The progressive (raytraced) display of a view: its pass limit and state.</summary>
    public class RealtimeDisplayMode
    {
        internal RealtimeDisplayMode() { }
        public int MaxPasses { get; set; } = 1000;
        public bool PostEffectsOn { get; set; }
        public bool Paused { get; set; }
    }
}
