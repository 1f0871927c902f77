/*
 * Drives the animation, data, tree, document, gene-pool, slider and file components through the
 * Def helper, which builds a definition from text lines, solves it and reads flattened output
 * items by "id.NICK". Each test builds its own Def. It then either reads outputs straight away or
 * calls Run with "solve" or "menu" commands, which advance counters, feed recorders or click
 * context-menu items, before checking the results. One test changes the process-wide Rhino active
 * document and sets its tolerance back before it ends.
 */
using System.IO;
using System.Linq;
using GalapagosComponents;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Xunit;

namespace DM.Tests
{
    public class CanvasTests
    {
        [Fact]
        public void AnimControl_MapsTimeWindowToValueAndRatio()
        {
            // The last time, 2, lies past t1=1, so the ratio clamps to 1. A = A0 + R·(A1−A0) then
            // gives 10+0.25·10 = 12.5, then 15 and 20.
            var d = new Def("a = AnimControl t=[0.25;0.5;2] t0=0 t1=1 A0=10 A1=20");
            Assert.Equal(new object[] { 12.5, 15.0, 20.0 }, d.Out("a.A"));
            Assert.Equal(new object[] { 0.25, 0.5, 1.0 }, d.Out("a.R"));
        }

        [Fact]
        public void AnimCounter_AdvancesOncePerScheduledSolution_AndStopsAtMax()
        {
            // The counter reads 0 at first and 1 after one solve. With M=2 it holds at 2 through
            // three more solves, where its ratio R reads 2/2 = 1.
            var d = new Def("c = AnimCounter 6=true M=2");
            Assert.Equal(0.0, d.Out("c.C")[0]);
            d.Run("solve");
            Assert.Equal(1.0, d.Out("c.C")[0]);
            d.Run("solve", "solve", "solve");
            Assert.Equal(2.0, d.Out("c.C")[0]);
            Assert.Equal(1.0, d.Out("c.R")[0]);
            var pendulum = new Def("c = AnimCounter 0=10 1=2 3=2 6=true"); // mode 2 with step 2 starts at 0, not at half of max
            Assert.Equal(0.0, pendulum.Out("c.C")[0]);
        }

        [Fact]
        public void AnimFrame_CountsFramesOfTheLength()
        {
            // Length 3 at 24 frames gives 3 × 24 = 72 frames.
            var d = new Def("f = AnimF L=3 F=24");
            Assert.Equal(72.0, d.Out("f.C")[0]);
        }

        [Fact]
        public void DataGate_PassesOnlyWhileOpen()
        {
            // o is open and passes both items, c has no P and passes nothing, and m opens item by
            // item.
            var d = new Def("o = DG D=[1;2] P=true", "c = DG D=[1;2]", "m = DG D=[1;2;3] P=[true;false;true]");
            Assert.Equal(new object[] { 1, 2 }, d.Out("o.D"));
            Assert.Empty(d.Out("c.D"));
            // An iteration that sets nothing leaves a null, so later items stay in line with their inputs.
            Assert.Equal(new object[] { 1, null, 3 }, d.Out("m.D"));
        }

        [Fact]
        public void DataRecorder_RecordsEachSolution_AndRejectsMaxBelowOne()
        {
            // Over the two solves c feeds r with 1 and then 2, so r holds both and its count C is
            // 2. Max=0 on bad raises exactly one error.
            var d = new Def("c = AnimCounter 6=true M=5", "r = DataRecord D=c.C Max=2 R=true", "bad = DataRecord D=[1] Max=0 R=true");
            d.Run("solve", "solve");
            Assert.Equal(new object[] { 1.0, 2.0 }, d.Out("r.D"));
            Assert.Equal(2.0, d.Out("r.C")[0]);
            Assert.Single(d.Messages("bad", GH_RuntimeMessageLevel.Error));
            var once = new Def("x = DataRecord D=[7] R=true");
            // Input 2 is switched off and input 3 on. The component is then expired without a
            // recompute and solved by hand twice, and it must end with count 0 and no error.
            var x = once["x"];
            ((Grasshopper.Kernel.Parameters.Param_Boolean)x.Params.Input[2]).SetPersistentData(false);
            ((Grasshopper.Kernel.Parameters.Param_Boolean)x.Params.Input[3]).SetPersistentData(true);
            x.ExpireSolution(false); once.Run("solve");
            x.ExpireSolution(false); once.Run("solve"); // a second remove finds nothing to remove
            Assert.Empty(once.Messages("x", GH_RuntimeMessageLevel.Error));
            Assert.Equal(0.0, once.Out("x.C")[0]);
        }

        [Fact]
        public void TreeTools_CleanPathsAndTransplantByIndex()
        {
            // PC gives its data the single path {0;0}. ST picks items 2 and 0 of [10;20;30],
            // giving 30 then 10.
            var d = new Def("p = PC D=[1;2]", "t = ST D=[10;20;30] I=[2;0]");
            var tree = d["p"].Params.Output[0].VolatileData;
            Assert.Equal("{0;0}", tree.Paths.Single().ToString());
            Assert.Equal(new object[] { 30, 10 }, d.Out("t.D"));
        }

        [Fact]
        public void DocTolerance_SetsTheActiveDocument()
        {
            // S=true writes Td into RhinoDoc.ActiveDoc and passes Td and Tad through; Tad is
            // compared to 6 decimal places.
            var d = new Def("t = DocTolSet Td=0.05 Tad=2 S=true");
            Assert.Equal(0.05, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            Assert.Equal(0.05, d.Out("t.Td")[0]);
            Assert.Equal(2.0, (double)d.Out("t.Tad")[0], 6);
            // Sets the tolerance back to 0.001, because RhinoDoc.ActiveDoc is process-wide and
            // would otherwise keep 0.05 for later tests.
            new Def("t = DocTolSet Td=0.001 S=true");
        }

        [Fact]
        public void GenePool_InsertAndRemoveWriteBackOnlyWhenOn()
        {
            // Only i is wired to the on toggle, so the insert grows the pool from 3 to 4 genes
            // while r's removal of index 0 writes nothing back.
            var d = new Def("g = GenePool V=[0.1;0.2;0.3]", "on = Toggle V=true", "i = GPIn GP=g In=9 ON=on", "r = GPRe GP=g Re=0");
            Assert.Equal(4, ((GalapagosGeneListObject)d.Obj("g")).Count);
            Assert.Equal(0.5, d.Out("i.V").Last());
            // Without ON the remove still shows [0.2;0.3] on its output, yet the pool keeps its 3
            // genes.
            var e = new Def("g = GenePool V=[0.1;0.2;0.3]", "r = GPRe GP=g Re=0");
            Assert.Equal(new object[] { 0.2, 0.3 }, e.Out("r.V"));
            Assert.Equal(3, ((GalapagosGeneListObject)e.Obj("g")).Count);
        }

        [Fact]
        public void Steps_AdvanceWithTheTrigger_InTheGivenRange()
        {
            // Four solves drive the counter to 4, while Steps with R=3 reads step S=3 and ratio
            // R=1.
            var d = new Def("c = AnimCounter 6=true M=10", "s = Steps R=3 T=c.C");
            d.Run("solve", "solve", "solve", "solve");
            Assert.Equal(3.0, d.Out("s.S")[0]);
            Assert.Equal(1.0, d.Out("s.R")[0]);
        }

        [Fact]
        public void TList_ListsSliderValues_AndMenuSpreadsThem()
        {
            // The menu item rewrites the three sliders evenly from 0 to 1, and the list output
            // follows with 0, 0.5 and 1.
            var d = new Def("a = Slider Min=0 Max=1 V=0.3", "b = Slider Min=0 Max=1 V=0.9", "c = Slider Min=0 Max=1 V=0.1", "t = TList 0=a 1=b 2=c");
            Assert.Equal(new object[] { 0.3, 0.9, 0.1 }, d.Out("t."));
            d.Run("menu t \"线性递增\"");
            Assert.Equal(new object[] { 0.0, 0.5, 1.0 }, d.Out("t."));
            // Grown to input 2 before its own slider: inputs 0 and 1 get the component's sliders once it is placed.
            var g = new Def("s = Slider Min=0 Max=1 V=0.3", "t = TList 2=s");
            Assert.Equal(new object[] { 0.5, 0.5, 0.3 }, g.Out("t."));
            g.Run("menu t \"线性递增\"");
            Assert.Equal(new object[] { 0.0, 0.5, 1.0 }, g.Out("t."));
        }

        [Fact]
        public void FilePaths_FromTheDocument_AndDialogsStayShutWhenOff()
        {
            // Def.At gives the document a file path. CurFile returns it whole and by name without
            // extension, RC gives a path ending in Localization\\, and SF gives an empty name.
            var d = Def.At("/tmp/defs/run.def", "f = CurFile", "r = RC", "s = SF", "o = Open");
            Assert.Equal(new object[] { "/tmp/defs/run.def" }, d.Out("f.F"));
            Assert.Equal(new object[] { "run" }, d.Out("f.N"));
            Assert.EndsWith("Localization\\", (string)d.Out("r.P")[0]);
            Assert.Equal(new object[] { "" }, d.Out("s.N"));
            // With O=true, Open on the temp folder raises no error, while in a document with no
            // path it raises exactly one.
            var opened = new Def("o = Open O=true P*=\"" + Path.GetTempPath() + "\"");
            Assert.Empty(opened["o"].RuntimeMessages(GH_RuntimeMessageLevel.Error));
            var unsaved = new Def("o = Open O=true");
            Assert.Single(unsaved.Messages("o", GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void AutoExpandMenu_CreatesAndWiresInputObjects()
        {
            // The menu click adds one source to every input of s, including a number slider at 10
            // on input 0 and one timer in the document. On AnimControl the same click adds two
            // panels.
            var d = new Def("s = Steps", "menu s \"自动展开电池\"");
            var steps = d["s"];
            Assert.All(steps.Params.Input, p => Assert.Equal(1, p.SourceCount));
            Assert.IsType<GH_NumberSlider>(steps.Params.Input[0].Sources[0]);
            Assert.Equal(10m, ((GH_NumberSlider)steps.Params.Input[0].Sources[0]).CurrentValue);
            Assert.Single(d.Added<GH_Timer>());
            var a = new Def("a = AnimControl", "menu a \"自动展开电池\"");
            Assert.Equal(2, a.Added<GH_Panel>().Length);
        }
    }
}
