using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DMRun
{
    /// <summary>DMRun FILE.def [plug-in.dll]: loads the plug-in, builds the definition's document, solves and prints it.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: DMRun FILE.def [DM.dll]");
                return 2;
            }
            string plugin = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DM.dll");
            var runner = new Runner(Assembly.LoadFrom(plugin), Console.Out);
            try
            {
                runner.Run(Path.GetFullPath(args[0]));
                return 0;
            }
            catch (DefinitionException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
