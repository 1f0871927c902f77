/*
 * Converts Breps into single joined meshes under three meshing presets, deforms mesh vertices with
 * a repeated sine/cosine wave, and reports mesh self-intersections. The three converters differ
 * only in their meshing settings, and each merges the per-face meshes returned by RhinoCommon into
 * one output mesh.
 */
using System;
using System.Linq;
using Rhino.FileIO;
using Rhino.Geometry;

namespace RENRITIA
{
    public class DM_Mesh
    {
        public Mesh CreateFromBrep( Brep brep, double m_Tolerance )
        {
            // All three converters turn jagged seams off and closed-object post-processing on;
            // only the tolerance, taken here from the caller, or the preset differs.
            MeshingParameters mp = MeshingParameters.Default;
            mp.Tolerance = m_Tolerance;
            mp.JaggedSeams = false;
            mp.ClosedObjectPostProcess = true;
            var temp_meshes = Mesh.CreateFromBrep( brep, mp );
            var output = new Mesh();
            // Mesh.CreateFromBrep gives one mesh per Brep face; appending them gathers all faces
            // into one mesh.
            foreach( var temp in temp_meshes )
                output.Append( temp );
            return output;
        }
        public Mesh CreateFromBrepDefault( Brep brep )
        {
            MeshingParameters mp = MeshingParameters.Default;
            mp.JaggedSeams = false;
            mp.ClosedObjectPostProcess = true;
            var temp_meshes = Mesh.CreateFromBrep( brep, mp );
            var output = new Mesh();
            foreach( var temp in temp_meshes )
                output.Append( temp );
            return output;
        }
        public Mesh CreateFromBrepAnalysis( Brep brep )
        {
            MeshingParameters mp = MeshingParameters.DefaultAnalysisMesh;
            mp.JaggedSeams = false;
            mp.ClosedObjectPostProcess = true;
            Mesh[] temp_meshes = Mesh.CreateFromBrep( brep, mp );
            Mesh output = new Mesh();
            foreach( var temp in temp_meshes )
                output.Append( temp );
            return output;
        }
        /// <summary>
        /// The mesh is changed in place, and each outer step moves every vertex once more, so the
        /// distortion compounds with stepTotal.
        /// </summary>
        public void DeformWaveCurtain( ref Mesh mesh, double waveSize, int stepTotal, double stepLength, bool zMove_ON )
        {
            for( int step = 0; step < stepTotal; step++ )
            {
                for( int i = 0; i < mesh.Vertices.Count; i++ )
                {
                    Point3d pt = mesh.Vertices[i];
                    double x = pt.X;
                    double y = pt.Y;
                    double z = pt.Z;

                    // A zero waveSize would divide by zero in the sine terms, so those vertices
                    // are written back unmoved.
                    if( waveSize != 0 )
                    {
                        x = x + ( stepLength * waveSize * Math.Sin( y / waveSize ) );
                        // y uses the x already moved on the line above, and z uses both new
                        // values, so reordering these lines changes the shape; with waveSize 1 and
                        // stepLength 0.1, vertex (0,0,0) keeps x 0 and gets y 0.1 and z about
                        // 0.00998.
                        y = y + ( stepLength * waveSize * Math.Cos( x / waveSize ) );
                        if( zMove_ON )
                            z = z + ( stepLength * waveSize * Math.Sin( y / waveSize ) * Math.Cos( x / waveSize ) );
                    }
                    // Mesh vertices store single-precision coordinates, so the doubles are
                    // narrowed here.
                    Point3f pt_output = new Point3f( Convert.ToSingle( x ), Convert.ToSingle( y ), Convert.ToSingle( z ) );

                    mesh.Vertices[i] = pt_output;
                }
            }

        }

        public bool CheckSelfIntersction( Mesh mesh, out Polyline[] polylines, Polyline[] overlaps, out Mesh mesh_overlaps )
        {
            bool intersect = false;
            var doc = Rhino.RhinoDoc.ActiveDoc;
            // The tolerance comes from the active Rhino document, so the result depends on that
            // document's model settings.
            double tolerance = doc.ModelAbsoluteTolerance;

            polylines = null;
            overlaps = null;
            mesh_overlaps = null;
            TextLog textLog = null;
            var cancellationToken = new System.Threading.CancellationToken();
            IProgress<double> progress = null;
            // The returned flag, polylines and mesh_overlaps are passed straight through from
            // GetSelfIntersections.
            intersect = mesh.GetSelfIntersections( tolerance, out polylines, false, out overlaps, false, out mesh_overlaps, textLog, cancellationToken, progress );

            return intersect;
        }
    }
}
