// Plain stand-in of RhinoCommon's display (the host's renderer is not rebuilt): the pipeline prints each
// draw call with what it draws, so a viewport preview can be followed as text.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class DisplayPipeline
    {
        /// <summary>Where draw calls are printed (DMRun sets standard output).</summary>
        public static TextWriter Log { get; set; } = TextWriter.Null;
        protected static void Print(string call, string what) => Log.WriteLine("  draw " + call + ": " + what);

        internal static string Col(Color c) => c.A == 255 ? string.Format("colour {0},{1},{2}", c.R, c.G, c.B) : string.Format("colour {0},{1},{2},{3}", c.A, c.R, c.G, c.B);
        private static string Geo(object g) => g == null ? "nothing (null)" : g.GetType().Name + " " + g;
        private static string F(double v) => v.ToString("0.###", CultureInfo.InvariantCulture);

        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Print("MeshShaded", Geo(mesh) + " | " + material);
        public void DrawMeshWires(Mesh mesh, Color color, int thickness) => Print("MeshWires", Geo(mesh) + " | " + Col(color) + " thickness " + thickness);
        public void DrawZebraPreview(Mesh mesh, Color color) => Print("ZebraPreview", Geo(mesh) + " | " + Col(color));
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Print("BrepShaded", Geo(brep) + " | " + material);
        public void DrawBrepWires(Brep brep, Color color) => DrawBrepWires(brep, color, 1);
        public void DrawBrepWires(Brep brep, Color color, int wireDensity) => Print("BrepWires", Geo(brep) + " | " + Col(color) + " wire density " + wireDensity);
        public void DrawSubDShaded(SubD subd, DisplayMaterial material) => Print("SubDShaded", Geo(subd) + " | " + material);
        public void DrawSubDWires(SubD subd, Color color, float thickness) => Print("SubDWires", Geo(subd) + " | " + Col(color) + " thickness " + F(thickness));
        public void DrawCurve(Curve curve, Color color, int thickness) => Print("Curve", Geo(curve) + " | " + Col(color) + " thickness " + thickness);
        public void DrawLine(Line line, Color color) => DrawLine(line, color, 1);
        public void DrawLine(Line line, Color color, int thickness) => Print("Line", "line " + line + " | " + Col(color) + " thickness " + thickness);
        public void DrawArrow(Line line, Color color) => Print("Arrow", "line " + line + " | " + Col(color));
        public void DrawDirectionArrow(Point3d location, Vector3d direction, Color color) => Print("DirectionArrow", "at " + location + " direction " + direction + " | " + Col(color));
        public void Draw3dText(Text3d text, Color color) => Print("3dText", (text == null ? "nothing (null)" : text.ToString()) + " | " + Col(color));
        public void Draw2dText(string text, Color color, Point3d worldLocation, bool middleJustified, int height) =>
            Print("2dText", "\"" + text + "\" at " + worldLocation + " height " + height + (middleJustified ? " centred" : "") + " | " + Col(color));
        public void DrawBitmap(DisplayBitmap bitmap, int left, int top) => Print("Bitmap", (bitmap == null ? "nothing (null)" : bitmap.ToString()) + " at " + left + "," + top);
    }

    public class RhinoViewport
    {
        internal RhinoViewport(string name, DefinedViewportProjection projection) { Name = name; SetProjection(projection, name, false); }
        public string Name { get; set; } = "Perspective";
        public DisplayModeDescription DisplayMode { get; set; } = DisplayModeDescription.FindByName("Wireframe");
        public double Camera35mmLensLength { get; set; } = 50.0;
        public Vector3d CameraUp { get => m_up; set { if (!value.IsTiny()) m_up = value; } }

        private Vector3d m_up = Vector3d.ZAxis;
        internal Point3d CameraLocation { get; private set; } = new Point3d(60, -60, 60);
        internal Point3d CameraTarget { get; private set; } = Point3d.Origin;
        internal bool IsParallelProjection { get; private set; }
        /// <summary>Half the width of the parallel view, in world units.</summary>
        internal double ParallelHalfWidth { get; private set; } = 30.0;
        /// <summary>Tangent of half the narrower (24 mm) opening angle of the 35 mm frame.</summary>
        internal double HalfAngleTangent => 12.0 / Math.Max(1e-6, Camera35mmLensLength);

        public void SetCameraLocations(Point3d targetLocation, Point3d cameraLocation)
        {
            if (!targetLocation.IsValid || !cameraLocation.IsValid || targetLocation.DistanceTo(cameraLocation) <= RhinoMath.ZeroTolerance) return;
            CameraTarget = targetLocation; CameraLocation = cameraLocation;
        }
        /// <summary>
        /// symmetricFrustum is ignored in this stub. RhinoCommon makes the frustum symmetric when
        /// it is true.
        /// </summary>
        public bool ChangeToParallelProjection(bool symmetricFrustum)
        {
            if (!IsParallelProjection) ParallelHalfWidth = CameraLocation.DistanceTo(CameraTarget) * HalfAngleTangent;
            IsParallelProjection = true;
            return true;
        }
        /// <summary>
        /// symmetricFrustum is ignored here too, unlike RhinoCommon.
        /// </summary>
        public bool ChangeToPerspectiveProjection(bool symmetricFrustum, double lensLength)
        {
            if (lensLength > 0) Camera35mmLensLength = lensLength;
            IsParallelProjection = false;
            return true;
        }

        /// <summary>Moves the camera along its direction so the box fills the view.</summary>
        public bool ZoomBoundingBox(BoundingBox box)
        {
            if (!box.IsValid) return false;
            var centre = box.Center;
            double radius = Math.Max(box.Diagonal.Length / 2, 1e-3);
            var back = CameraLocation - CameraTarget; back.Unitize();
            double distance = radius / Math.Sin(Math.Atan(HalfAngleTangent));
            CameraTarget = centre;
            CameraLocation = centre + back * distance;
            ParallelHalfWidth = radius;
            return true;
        }

        /// <summary>Looks at the target from the side the projection names; the six standard views are parallel.</summary>
        public bool SetProjection(DefinedViewportProjection projection, string viewportName, bool updateConstructionPlane)
        {
            // updateConstructionPlane is ignored in this stub. RhinoCommon sets the viewport's
            // construction plane to match the view when it is true.
            Vector3d back, up = Vector3d.ZAxis;
            switch (projection)
            {
                case DefinedViewportProjection.Top: back = Vector3d.ZAxis; up = Vector3d.YAxis; break;
                case DefinedViewportProjection.Bottom: back = -Vector3d.ZAxis; up = Vector3d.YAxis; break;
                case DefinedViewportProjection.Left: back = -Vector3d.XAxis; break;
                case DefinedViewportProjection.Right: back = Vector3d.XAxis; break;
                case DefinedViewportProjection.Front: back = -Vector3d.YAxis; break;
                case DefinedViewportProjection.Back: back = Vector3d.YAxis; break;
                case DefinedViewportProjection.Perspective: back = new Vector3d(1, -1, 1); break;
                case DefinedViewportProjection.TwoPointPerspective: back = new Vector3d(1, -1, 0); break;
                default: return false;
            }
            back.Unitize();
            double distance = CameraLocation.DistanceTo(CameraTarget);
            CameraLocation = CameraTarget + back * distance;
            m_up = up;
            bool parallel = projection != DefinedViewportProjection.Perspective && projection != DefinedViewportProjection.TwoPointPerspective;
            if (parallel) ChangeToParallelProjection(true); else IsParallelProjection = false;
            if (viewportName != null) Name = viewportName;
            return true;
        }

        /// <summary>The camera frame: right, up and forward unit vectors.</summary>
        internal void Frame(out Vector3d right, out Vector3d up, out Vector3d forward)
        {
            forward = CameraTarget - CameraLocation; forward.Unitize();
            right = Vector3d.CrossProduct(forward, m_up);
            if (right.IsTiny(1e-9)) right = Vector3d.CrossProduct(forward, Math.Abs(forward.Z) < 0.9 ? Vector3d.ZAxis : Vector3d.YAxis);
            right.Unitize();
            up = Vector3d.CrossProduct(right, forward); up.Unitize();
        }

        internal string Describe() => string.Format(CultureInfo.InvariantCulture, "{0}, {1}, camera {2} -> {3}, lens {4}, up {5}",
            DisplayMode?.EnglishName, IsParallelProjection ? "parallel" : "perspective", CameraLocation, CameraTarget, Camera35mmLensLength, m_up);
    }

    public class DisplayMaterial
    {
        public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
        /// <summary>Takes the colours, transparency and textures of a material.</summary>
        public DisplayMaterial(Rhino.DocObjects.Material material)
        {
            if (material == null) return;
            Name = material.Name; Diffuse = material.DiffuseColor; Transparency = material.Transparency; Emission = material.EmissionColor;
            foreach (var kv in material.Textures) Textures += " " + kv.Key + " " + kv.Value.Describe();
        }
        public Color Diffuse { get; set; } = Color.White;
        public double Transparency { get; set; }
        public Color Emission { get; set; } = Color.Black;
        public bool IsTwoSided { get; set; }
        public Color BackDiffuse { get; set; } = Color.White;
        public Color BackEmission { get; set; } = Color.Black;
        internal string Name { get; }
        internal string Textures { get; } = "";
        public override string ToString()
        {
            var s = string.Format(CultureInfo.InvariantCulture, "material {0}{1},{2},{3} t={4}", string.IsNullOrEmpty(Name) ? "" : Name + " ", Diffuse.R, Diffuse.G, Diffuse.B, Transparency);
            if (Emission.ToArgb() != Color.Black.ToArgb()) s += string.Format(" emission {0},{1},{2}", Emission.R, Emission.G, Emission.B);
            if (IsTwoSided) s += string.Format(" two-sided back {0},{1},{2} back emission {3},{4},{5}", BackDiffuse.R, BackDiffuse.G, BackDiffuse.B, BackEmission.R, BackEmission.G, BackEmission.B);
            return s + (Textures.Length > 0 ? " textures:" + Textures : "");
        }
    }
}
