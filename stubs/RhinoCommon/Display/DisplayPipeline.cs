// Plain stand-in of RhinoCommon's display (the host's renderer is not rebuilt): the pipeline prints each
// draw call with what it draws, so a viewport preview can be followed as text.
using System;
using System.Drawing;
using System.IO;

namespace Rhino.Display
{
    public class DisplayPipeline
    {
        /// <summary>Where draw calls are printed (DMRun sets standard output).</summary>
        public static TextWriter Log { get; set; } = TextWriter.Null;
        protected static void Print(string call, string what) => Log.WriteLine("  draw " + call + ": " + what);
    }

    public class RhinoViewport
    {
        public string Name { get; set; } = "Perspective";
    }

    public class DisplayMaterial
    {
        public DisplayMaterial() { }
        public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
        public DisplayMaterial(Color diffuse, double transparency) { Diffuse = diffuse; Transparency = transparency; }
        public Color Diffuse { get; set; } = Color.White;
        public double Transparency { get; set; }
        public override string ToString() => string.Format("material {0},{1},{2} t={3}", Diffuse.R, Diffuse.G, Diffuse.B, Transparency);
    }
}
