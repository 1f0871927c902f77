using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace DMRun
{
    /// <summary>The stand-in's canvas objects (sliders, toggles, panels...), placed by name in a definition.</summary>
    public static class CanvasObjects
    {
        private static readonly Dictionary<string, Func<IGH_DocumentObject>> s_create = new Dictionary<string, Func<IGH_DocumentObject>>();

        public static bool TryCreate(string name, out IGH_DocumentObject obj)
        {
            obj = s_create.TryGetValue(name, out var make) ? make() : null;
            return obj != null;
        }

        /// <summary>Sets one setting of a canvas object; false when it has no such setting.</summary>
        public static bool Set(IGH_DocumentObject obj, string key, object value) => false;
    }
}
