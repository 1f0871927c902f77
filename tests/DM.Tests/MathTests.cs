/*
 * Each test builds a Def from script lines and reads results back by "name.Output" wire. The cases
 * are rounding to a digit, clamping between optional bounds, and one component's output wired into
 * another's input, with the log line that the wiring prints.
 */
using Grasshopper.Kernel;
using Xunit;

namespace DM.Tests
{
    public class MathTests
    {
        [Fact]
        public void MathRound_RoundsEachNumberToTheDigit()
        {
            // 5678/100 = 56.78 gives 5700 and 149.6 gives 100. 250/100 = 2.5 lands on the even 2,
            // giving 200, and 15 falls to 0.
            var d = new Def("r = MR N=[1234;5678;15;250;149.6] D=100");
            Assert.Equal(new object[] { 1200.0, 5700.0, 0.0, 200.0, 100.0 }, d.Out("r.N"));
        }

        [Fact]
        public void MathRound_DigitBelowOneIsRaisedToOne()
        {
            // With D=0 the numbers round to whole units, 12.6 to 13 and -3.2 to -3, as with D=1.
            var d = new Def("r = MR N=[12.6;-3.2] D=0");
            Assert.Equal(new object[] { 13.0, -3.0 }, d.Out("r.N"));
        }

        [Fact]
        public void MathThreshold_ClampsToTheGivenBounds()
        {
            var d = new Def("t = Thre N=[5;50;500] L=10 H=100", "lo = Thre N=[5;50] L=10", "hi = Thre N=[5;500] H=100", "free = Thre N=[5;500]");
            Assert.Equal(new object[] { 10.0, 50.0, 100.0 }, d.Out("t.N"));
            Assert.Equal(new object[] { 10.0, 50.0 }, d.Out("lo.N"));
            Assert.Equal(new object[] { 5.0, 100.0 }, d.Out("hi.N"));
            Assert.Equal(new object[] { 5.0, 500.0 }, d.Out("free.N"));
        }

        [Fact]
        public void MathThreshold_WarnsWhenLowIsAboveHigh_AndSkipsWithoutNumber()
        {
            // With L=10 above H=2, the low bound wins after the warning, so 7 becomes 10.
            var d = new Def("bad = Thre N=7 L=10 H=2", "none = Thre L=1");
            Assert.Single(d.Messages("bad", GH_RuntimeMessageLevel.Warning));
            Assert.Equal(new object[] { 10.0 }, d.Out("bad.N"));
            Assert.Empty(d.Out("none.N"));
            Assert.Contains("failed to collect data", d.Messages("none", GH_RuntimeMessageLevel.Warning)[0]);
        }

        [Fact]
        public void Wire_CarriesOneOutputIntoAnotherInput_AlongTheLongestList()
        {
            // Longest-list matching pairs 1200 with L=0 and H=3000, giving 1200. It pairs 5700
            // with L=2000 and the reused H=3000, giving 3000.
            var d = new Def("r = MR N=[1234;5678] D=100", "t = Thre N=r.N L=[0;2000] H=3000");
            Assert.Equal(new object[] { 1200.0, 3000.0 }, d.Out("t.N"));
            Assert.Contains("t.N (2): 1200 | 3000", d.Output.ToString());
        }
    }
}
