// Plain stand-in of RhinoCommon (the host's geometry library): the type hierarchy. Members are in the
// partial parts beside this file; only members the plug-in calls exist.
namespace Rhino.Runtime
{
    public abstract partial class CommonObject { }
}

namespace Rhino.Collections
{
    public partial class Point3dList { }
}

namespace Rhino.Geometry
{
    public abstract partial class GeometryBase : Rhino.Runtime.CommonObject { }
    public partial class Curve : GeometryBase { }
    public partial class NurbsCurve : Curve { }
    public partial class PolylineCurve : Curve { }
    public partial class LineCurve : Curve { }
    public partial class ArcCurve : Curve { }
    public partial class PolyCurve : Curve { }
    public partial class BrepEdge : Curve { }
    public partial class Surface : GeometryBase { }
    public partial class NurbsSurface : Surface { }
    public partial class PlaneSurface : Surface { }
    public partial class BrepFace : Surface { }
    public partial class Brep : GeometryBase { }
    public partial class Mesh : GeometryBase { }
    public partial class SubD : GeometryBase { }
    public partial class Point : GeometryBase { }
    public partial class Hatch : GeometryBase { }
    public partial class TextDot : GeometryBase { }
    public partial class Light : GeometryBase { }
    public partial struct Line { }
    public partial struct Circle { }
    public partial struct Arc { }
    public partial struct Rectangle3d { }
    public partial struct Box { }
    public partial struct Cylinder { }
    public partial struct Sphere { }
    public partial class Polyline : Rhino.Collections.Point3dList { }
}

namespace Rhino.Geometry.Collections
{
    public partial class BrepFaceList { }
    public partial class BrepEdgeList { }
    public partial class BrepCurveList { }
    public partial class NurbsSurfacePointList { }
    public partial class NurbsCurvePointList { }
    public partial class MeshVertexList { }
}

namespace Rhino.Geometry.Intersect
{
    public static partial class Intersection { }
    public partial class CurveIntersections { }
}

namespace Rhino.DocObjects
{
    public partial class ObjectAttributes : Rhino.Runtime.CommonObject { }
}

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable { }
}

namespace Rhino.Render
{
    public abstract partial class RenderContent { }
}
