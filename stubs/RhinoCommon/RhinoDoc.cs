// Plain stand-in of RhinoCommon (the host's document): an in-memory document, no CAD system behind it.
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
        public double ModelRelativeTolerance { get; set; } = 0.0;
        public string Path { get; set; }
        public string Name => Path == null ? null : System.IO.Path.GetFileName(Path);

        /// <summary>A plain text account of the document, for the start program's "doc" line.</summary>
        public string Describe()
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "  tolerance {0}, angle {1} rad\n", ModelAbsoluteTolerance, ModelAngleToleranceRadians);
            return sb.ToString();
        }
    }
}
