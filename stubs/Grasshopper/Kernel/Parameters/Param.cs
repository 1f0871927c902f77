// Plain stand-in of Grasshopper (the host's visual programming kernel): the standard parameter types.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>A standard parameter: persistent data, no prompting (nothing is picked in a viewport here).</summary>
    public abstract class GH_StandardParam<T> : GH_PersistentParam<T> where T : class, IGH_Goo
    {
        protected GH_StandardParam(string name, string nickname, string description) : base(name, nickname, description, "Params", "Primitive") { }
        /// <summary>
        /// Always cancels in this stub, unlike Grasshopper, where the standard parameters ask the
        /// user in Rhino for one value or several.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;
    }

    public class Param_Number : GH_StandardParam<GH_Number>
    {
        public Param_Number() : base("Number", "Num", "Contains a collection of floating point numbers") { }
        public override Guid ComponentGuid => new Guid("3e8ca6be-fda8-4aaf-b5c0-3c54c8bb7312");
    }

    public class Param_Integer : GH_StandardParam<GH_Integer>
    {
        /// <summary>
        /// In this stub the named values are only stored and nothing reads them, so no menu entries
        /// appear, unlike Grasshopper, which lists them in the parameter's menu.
        /// </summary>
        private readonly List<KeyValuePair<string, int>> m_named = new List<KeyValuePair<string, int>>();
        public Param_Integer() : base("Integer", "Int", "Contains a collection of integer numbers") { }
        public override Guid ComponentGuid => new Guid("2e3ab970-8545-46bb-836c-1c11e5610bce");
        /// <summary>Named values offered in the input's menu; a pick sets the persistent value.</summary>
        public void AddNamedValue(string name, int value) => m_named.Add(new KeyValuePair<string, int>(name, value));
    }

    public class Param_Boolean : GH_StandardParam<GH_Boolean>
    {
        public Param_Boolean() : base("Boolean", "Bool", "Contains a collection of boolean values") { }
        public override Guid ComponentGuid => new Guid("cb95db89-6165-43b6-9c41-5702bc5bf137");
    }

    public class Param_String : GH_StandardParam<GH_String>
    {
        public Param_String() : base("Text", "Txt", "Contains a collection of text fragments") { }
        public override Guid ComponentGuid => new Guid("3ede854e-c753-40eb-84cb-b48008f14fd4");
    }

    public class Param_FilePath : GH_StandardParam<GH_String>
    {
        public Param_FilePath() : base("File Path", "File", "Contains a collection of file paths") { }
        public override Guid ComponentGuid => new Guid("06953bda-1d37-4d58-9b38-4b3c74e54c8f");
    }

    public class Param_Colour : GH_StandardParam<GH_Colour>
    {
        public Param_Colour() : base("Colour", "Col", "Contains a collection of RGB colours") { }
        public override Guid ComponentGuid => new Guid("203a91c3-287a-43b6-a9c5-ebb96240a650");
    }

    public class Param_Interval : GH_StandardParam<GH_Interval>
    {
        public Param_Interval() : base("Domain", "Dom", "Contains a collection of numeric domains") { }
        public override Guid ComponentGuid => new Guid("15b7afe5-d0d0-43e1-b894-34fcfe3be384");
    }

    public class Param_GenericObject : GH_StandardParam<IGH_Goo>
    {
        public Param_GenericObject() : base("Data", "D", "Contains a collection of generic data") { }
        public override Guid ComponentGuid => new Guid("8ec86459-bf01-4409-baee-174d0d2b13d0");
    }
}
