using System.IO;
using System.Linq;
using DMRun;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

namespace DM.Tests
{
    /// <summary>Builds and solves a definition through DMRun's own document building.</summary>
    public sealed class Def
    {
        public Runner Runner { get; }
        public StringWriter Output { get; } = new StringWriter();

        public Def(params string[] lines)
        {
            Runner = new Runner(typeof(RENRITIA.DMInfo).Assembly, Output);
            Runner.Execute(lines);
        }

        public GH_Component this[string id] => (GH_Component)Runner.Objects[id];

        /// <summary>The items of one output ("id.NICK"), flattened.</summary>
        public object[] Out(string wire)
        {
            int dot = wire.IndexOf('.');
            var c = this[wire.Substring(0, dot)];
            var p = c.Params.Output.First(o => o.NickName == wire.Substring(dot + 1));
            return p.VolatileData.AllGoo.Select(g => g?.ScriptVariable()).ToArray();
        }

        public string[] Messages(string id, GH_RuntimeMessageLevel level) => this[id].RuntimeMessages(level).ToArray();
    }
}
