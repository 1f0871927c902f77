/*
 * Holds camera settings as plain properties and builds cameras placed on a sphere around a scaled,
 * lifted box, aimed at its center. The orbit builder returns a fresh camera and neither reads nor
 * changes the instance it is called on.
 */
using System;
using System.Linq;
using Rhino.Geometry;

namespace RENRITIA
{
    public class DM_Camera
    {
        public BoundingBox Bbox { get; set; }
        public double ZoomDistance { get; set; }
        public double LensLength { get; set; }
        public double TiltAngle { get; set; }
        public Point3d Target { get; set; }
        public Point3d Location { get; set; }
        public Line Axis { get; set; }
        public Vector3d Direction { get; set; }
        public bool FitView_ON { get; set; }

        public DM_Camera()
        {
            this.Bbox = BoundingBox.Empty;
            this.ZoomDistance = 1;
            this.LensLength = 200;
            this.TiltAngle = 0;
            this.Target = Point3d.Unset;
            this.Location = Point3d.Unset;
            this.Axis = Line.Unset;
            this.Direction = Vector3d.Unset;
            this.FitView_ON = true;
        }
        /// <summary>
        /// Axis and Direction are not assigned here, so they keep their struct defaults rather than
        /// the Unset values the parameterless constructor gives.
        /// </summary>
        public DM_Camera(BoundingBox bbox, double zoomDistance, double lensLength, double tiltAngle, Point3d target, Point3d location, bool fitView_ON)
        {
            this.Bbox = bbox;
            this.ZoomDistance = zoomDistance;
            this.LensLength = lensLength;
            this.TiltAngle = tiltAngle;
            this.Target = target;
            this.Location = location;
            this.FitView_ON = fitView_ON;
        }

        /// <summary>
        /// Box is a struct passed by value, so scaling and lifting it here leave the caller's box
        /// untouched; TiltAngle stays at its default of 0.
        /// </summary>
        public DM_Camera CreateOrbitingCamera( Box box, double zAdjust, double u, double v, double zoomDistance, double lensLength, bool fitView )
        {
            DM_Camera camera = new DM_Camera();
            box.Transform( Transform.Scale( box.Center, zoomDistance ) );
            box.Transform( Transform.Translation( Vector3d.ZAxis * zAdjust ) );
            Point3d target = box.Center;
            camera.Bbox = box.BoundingBox;
            // The orbit radius is twice the longer horizontal side of the scaled box; a 10 by 4
            // box scaled by 2 has sides 20 and 8, so the radius is 40.
            NurbsSurface srf = NurbsSurface.CreateFromSphere( new Sphere( target, Math.Max( box.X.Length, box.Y.Length ) * 2 ) );
            // A quarter turn about the world Z axis through the target shifts where u = 0 lands on
            // the sphere.
            srf.Transform( Transform.Rotation( -Math.PI / 2.0, target ) );
            // Normalizing both domains to 0..1 lets u and v be given as fractions around and up
            // the sphere, whatever the radius.
            srf.SetDomain( 0, new Interval( 0, 1 ) );
            srf.SetDomain( 1, new Interval( 0, 1 ) );
            Point3d location = srf.PointAt( u, v );
            Line axis = new Line( location, target );
            // Direction is left unnormalized; its length equals the sphere radius because the
            // location lies on the sphere.
            Vector3d direction = new Vector3d( target ) - new Vector3d( location );
            camera.Location = location;
            camera.Target = target;
            camera.LensLength = lensLength;
            camera.ZoomDistance = zoomDistance;
            camera.Axis = axis;
            camera.Direction = direction;
            camera.FitView_ON = fitView;
            return camera;
        }
    }
}
