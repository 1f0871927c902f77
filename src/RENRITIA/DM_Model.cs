using System;

namespace RENRITIA
{
    internal partial class DM_Model
    {
        /// <summary>
        /// Base64 keeps the serialised geometry as plain text that can be stored or passed along.
        /// </summary>
        public string ConvertGeoToString(Rhino.Runtime.CommonObject geo)
        {
            byte[] byteArray = Grasshopper.Kernel.GH_Convert.CommonObjectToByteArray(geo);

            // Output length is four characters per three input bytes, rounded up.
            string base64String = Convert.ToBase64String( byteArray );
            return base64String;
        }

        /// <summary>
        /// The human arm of the cup scenery, modelled at WorldXY. The arm's mesh data is missing from
        /// the tree, so this is a plain placeholder of an arm's rough size: a closed tube 450 long on
        /// +X, 35 thick at the wrist (X = 0) and 55 at the upper end, lying on the XY plane.
        /// </summary>
        public Rhino.Geometry.Mesh Arm()
        {
            const int segments = 12;
            double[] xs = { 0, 450 };
            double[] radii = { 35, 55 };
            var mesh = new Rhino.Geometry.Mesh();
            for (int ring = 0; ring < 2; ring++)
            {
                for (int i = 0; i < segments; i++)
                {
                    double a = 2 * Math.PI * i / segments;
                    mesh.Vertices.Add(xs[ring], radii[ring] * Math.Cos(a), radii[1] + radii[ring] * Math.Sin(a));
                }
            }
            int wrist = mesh.Vertices.Add(xs[0], 0, radii[1]);
            int shoulder = mesh.Vertices.Add(xs[1], 0, radii[1]);
            for (int i = 0; i < segments; i++)
            {
                int j = (i + 1) % segments;
                mesh.Faces.AddFace(i, j, segments + j, segments + i);
                mesh.Faces.AddFace(wrist, j, i);
                mesh.Faces.AddFace(shoulder, segments + i, segments + j);
            }
            return mesh;
        }
    }
}
