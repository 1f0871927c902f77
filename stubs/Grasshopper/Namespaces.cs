// Plain stand-in of Grasshopper: host namespaces that the plug-in's files import. Each holds one type of
// the host's own name so that the `using` lines resolve; a type grows members only where a file calls them.
namespace Grasshopper.GUI { public partial class GH_DocumentEditor { } }
namespace Grasshopper.GUI.Canvas { public partial class GH_Canvas { } }
namespace Grasshopper.GUI.Canvas.Interaction { public abstract class GH_AbstractInteraction { } }
namespace Grasshopper.GUI.Gradient { public partial class GH_Gradient { } }
namespace Grasshopper.Kernel.Parameters.Hints { public class GH_NullHint { } }
namespace Grasshopper.Kernel.Attributes { public partial class GH_ComponentAttributes { } }
namespace Grasshopper.Kernel.Types.Transforms { public interface ITransform { } }
namespace Grasshopper.Kernel.Undo { public partial class GH_UndoRecord { } }
namespace Grasshopper.Kernel.Undo.Actions { public abstract class GH_UndoAction { } }
namespace Grasshopper.Kernel.Geometry { public static partial class Node2List { } }
namespace Grasshopper.Documentation { public partial class GH_Documentation { } }
namespace Grasshopper.Plugin { public partial class GH_RhinoScriptInterface { } }
