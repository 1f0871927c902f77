// Plain stand-in of RhinoCommon (the host's services): file references, the text log, localisation and the
// running of Grasshopper components from code.
using System;
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Grasshopper")]

namespace Rhino.FileIO
{
    public class FileReference
    {
        private FileReference(string fullPath) { FullPath = fullPath; }
        internal string FullPath { get; }
        public static FileReference CreateFromFullPath(string fullPath) => new FileReference(fullPath);
    }

    /// <summary>A text log the host may write messages to (the plug-in only passes null).</summary>
    public class TextLog { }
}

namespace Rhino.UI
{
    public static class Localization
    {
        /// <summary>The stand-in host runs in English: the English text is the localised text.</summary>
        public static string LocalizeString(string english, int contextId) => english;
    }
}

namespace Rhino.NodeInCode
{
    /// <summary>
    /// Grasshopper components that can be run from code. As in the host, Grasshopper supplies them: the
    /// Grasshopper stand-in registers each by name (internal, visible to that assembly only).
    /// </summary>
    public static class Components
    {
        private static readonly Dictionary<string, Func<object[], bool, List<string>, object[]>> s_functions =
            new Dictionary<string, Func<object[], bool, List<string>, object[]>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Registers a component function: inputs in component input order, keepTree, warnings → outputs.</summary>
        internal static void Register(string name, Func<object[], bool, List<string>, object[]> function) => s_functions[name] = function;

        /// <summary>The component of this name, or null when no such component is loaded.</summary>
        public static ComponentFunctionInfo FindComponent(string fullName) =>
            fullName != null && s_functions.TryGetValue(fullName, out var f) ? new ComponentFunctionInfo(f) : null;
    }

    public class ComponentFunctionInfo
    {
        private readonly Func<object[], bool, List<string>, object[]> m_function;
        internal ComponentFunctionInfo(Func<object[], bool, List<string>, object[]> function) { m_function = function; }

        /// <summary>Runs the component on the inputs; returns one item per output (a data tree when keepTree is true).</summary>
        public object[] Evaluate(object[] args, bool keepTree, out string[] warnings)
        {
            var messages = new List<string>();
            var result = m_function(args ?? new object[0], keepTree, messages);
            warnings = messages.ToArray();
            return result;
        }
    }
}
