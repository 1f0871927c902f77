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

        public Def(params string[] lines) : this(null, lines) { }

        /// <summary>With a path: the definition's file path, as DMRun gives the document.</summary>
        public static Def At(string filePath, params string[] lines) => new Def(filePath, lines);

        private Def(string filePath, string[] lines)
        {
            Runner = new Runner(typeof(RENRITIA.DMInfo).Assembly, Output);
            Runner.Document.FilePath = filePath;
            Runner.Execute(lines);
        }

        public void Run(params string[] lines) => Runner.Execute(lines);

        public IGH_DocumentObject Obj(string id) => Runner.Objects[id];

        public GH_Component this[string id] => (GH_Component)Runner.Objects[id];

        /// <summary>The objects of a type that a menu click added to the document.</summary>
        public T[] Added<T>() => Runner.Document.Objects.OfType<T>().ToArray();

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
