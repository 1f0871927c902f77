// Plain stand-in of RhinoCommon: host namespaces that the plug-in's files import. Each holds one type of
// the host's own name so that the `using` lines resolve; a type grows members only where a file calls them.
namespace Rhino.Render.Fields { public class Field { } }
namespace Rhino.Input { public static partial class RhinoGet { } }
namespace Rhino.Input.Custom { public partial class GetObject { } }
namespace Rhino.Commands { public enum Result { Success, Cancel, Nothing, Failure } }
namespace Rhino.ApplicationSettings { public static partial class AppearanceSettings { } }
namespace Rhino.Render.ChangeQueue { public abstract partial class ChangeQueue { } }
