// Plain stand-in of RhinoCommon: host namespaces that the plug-in's files import. Each holds one type of
// the host's own name so that the `using` lines resolve; a type grows members only where a file calls them.
namespace Rhino.DocObjects { public partial class ObjectAttributes { } }
namespace Rhino.DocObjects.Tables { public partial class ObjectTable { } }
namespace Rhino.Render { public abstract partial class RenderContent { } }
namespace Rhino.Render.Fields { public class Field { } }
namespace Rhino.Collections { public partial class Point3dList { } }
namespace Rhino.Geometry.Intersect { public static partial class Intersection { } }
namespace Rhino.Geometry.Collections { public partial class BrepFaceList { } }
namespace Rhino.Runtime { public abstract partial class CommonObject { } }
namespace Rhino.UI { public static partial class Dialogs { } }
namespace Rhino.Input { public static partial class RhinoGet { } }
namespace Rhino.Input.Custom { public partial class GetObject { } }
namespace Rhino.Commands { public enum Result { Success, Cancel, Nothing, Failure } }
namespace Rhino.FileIO { public partial class File3dm { } }
