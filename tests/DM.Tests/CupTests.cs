/*
 * Exercises the cup components end to end by building small definitions through the Def helper,
 * which runs each line on a fresh Runner and reads outputs back by "id.NICK". Most tests first
 * make a body with CupBasicBrep or CupCreateComplete. Later components take that body's outputs
 * and the DM_Cup record it carries. The tests then check the geometry through bounding boxes,
 * solidity and volumes. Beside each main case there is usually a "bad" or "off" component, so that
 * error and warning texts and the not-run behaviour are checked in the same document.
 */
using System;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using RENRITIA;
using Rhino;
using Rhino.Display;
using RENRITIA.DMComponent;
using Rhino.Geometry;
using Xunit;

namespace DM.Tests
{
    public class CupTests
    {
        /// <summary>
        /// An 80-high body whose diameters run from 40 to 60, reused by most tests; its largest
        /// radius is therefore 30.
        /// </summary>
        private const string Basic = "b = CupBasicBrep RE=80 RD=\"40 To 60\"";
        /// <summary>
        /// A 100-high complete cup; several tests take its BJ, BV, BB and DM_C outputs as their
        /// inputs.
        /// </summary>
        private const string Cup = "c = CupCreateComplete RE=100 31=true";

        /// <summary>
        /// Every output read through this helper must be a GeometryBase, or the cast throws; the
        /// box is computed accurately rather than estimated.
        /// </summary>
        private static BoundingBox Box(object geometry) => ((GeometryBase)geometry).GetBoundingBox(true);
        /// <summary>
        /// Runtime messages of one level are joined with spaces, so one Contains call can search
        /// them all.
        /// </summary>
        private static string Errors(Def d, string id) => string.Join(" ", d.Messages(id, GH_RuntimeMessageLevel.Error));
        private static string Warnings(Def d, string id) => string.Join(" ", d.Messages(id, GH_RuntimeMessageLevel.Warning));
        /// <summary>
        /// The runner writes to the shared Output writer and that text only grows. The count is
        /// therefore of every matching line since the Def was made, not just the last run.
        /// </summary>
        private static int Lines(Def d, string start) => d.Output.ToString().Split('\n').Count(l => l.TrimStart().StartsWith(start));

        // ---- creating the cup ----

        [Fact]
        public void CupCreate_BuildsAClosedCupAndItsVolume_DemoKeepsTheHoopsLevel()
        {
            // Three components in one document: the cup is given a rotation range, nine tR values
            // and input 33; "bad" gets an out-of-range BFOut; "icm" gets inner-wall mode 2.
            var d = new Def(Cup + " RR=\"0 To 1\" tR=[0;1;0;1;0;1;0;1;0] 33=true", "bad = CupCreateComplete BFOut=1", "icm = CupCreateComplete ICM=2");
            Assert.Contains("DEMO", Warnings(d, "c"));
            var bj = (Brep)d.Out("c.BJ").Single(); var bv = (Brep)d.Out("c.BV").Single();
            Assert.True(bj.IsSolid && bv.IsSolid);
            Assert.Equal(100, Box(bj).Max.Z, 6);
            // The V output is the inner volume scaled by 0.001 and rounded. For example, a BV
            // volume of 250 400 gives 250.
            Assert.Equal(Math.Round(bv.GetVolume() * 0.001), (double)d.Out("c.V").Single());
            // One control hoop is expected for each of the nine tR values.
            Assert.Equal(9, d.Out("c.CHs").Length);
            Assert.All(d.Out("c.Pls").Cast<Plane>(), p => Assert.Equal(1, p.ZAxis.Z, 9));
            Assert.Equal(new Interval(0, 0), ((DM_Cup)d.Out("c.DM_C").Single()).RotationRange);
            Assert.Contains(d.Out("c.DF"), o => o.ToString().Contains("\"100mm\""));
            Assert.Contains("between (0, 1)", Errors(d, "bad"));
            Assert.Equal("FAILED", Errors(d, "icm")); // no inner wall for a mode other than 0 or 1
            // The menu's Brep param, still on the canvas, is found again: a second click leaves it as the user moved it.
            d.Run("menu c \"自动展开电池\"");
            // Added returns every object of that type now in the document, so Single also proves
            // the menu has made exactly one Brep param.
            var param = d.Added<Grasshopper.Kernel.Parameters.Param_Brep>().Single();
            param.Attributes.Pivot = new System.Drawing.PointF(-500, -500);
            d.Run("menu c \"自动展开电池\"");
            Assert.Equal(new System.Drawing.PointF(-500, -500), param.Attributes.Pivot);
            // The reused param stays wired to output 15 of the cup component, and to nothing else.
            Assert.Same(d["c"].Params.Output[15], param.Sources.Single());
        }

        [Fact]
        public void CupBasicBrep_LoftsTheWallThroughTheHoops()
        {
            // "bad" gets a diameter list of 0 and 2, which is expected to be refused with an error
            // naming t_Diameter.
            var d = new Def(Basic + " 18=true", "bad = CupBasicBrep tD=[0;2]");
            var bb = (Brep)d.Out("b.BB").Single();
            // The loft makes the wall from one face. Its two naked edges, at the bottom and at the
            // top, show that it is open at both ends.
            Assert.Single(bb.Faces);
            Assert.Equal(2, bb.DuplicateNakedEdgeCurves(true, false).Length);
            Assert.Equal(80, Box(bb).Max.Z - Box(bb).Min.Z, 6);
            // The Rs output is expected to peak at 30, half the 60 end of the diameter range in
            // Basic.
            Assert.Equal(30, d.Out("b.Rs").Cast<double>().Max(), 9);
            // ET, the top edge, sits at the RE height of 80.
            Assert.Equal(80, Box(d.Out("b.ET").Single()).Min.Z, 6);
            Assert.Contains(d.Out("b.DF"), o => o.ToString().Contains("\"80mm\""));
            Assert.Contains("t_Diameter", Errors(d, "bad"));
        }

        [Fact]
        public void CupBasicBrep_MenuPlacesBottomAndInnerComponentsOnTheBody()
        {
            // The menu click is given as a runner line, so it runs right after b is built and
            // solved.
            var d = new Def(Basic, "menu b \"自动展开电池\"");
            var bottom = d.Added<CupBottomBrepGhc>().Single();
            var inner = d.Added<CupInnerBrepGhc>().Single();
            var bb = d.Added<Grasshopper.Kernel.Parameters.Param_Brep>().Single();
            // Output 5 of the body feeds a single new Brep param. Both added components read BB
            // from that param, not from b directly.
            Assert.Same(d["b"].Params.Output[5], bb.Sources.Single());
            Assert.Same(bb, bottom.Params.Input.Single(p => p.NickName == "BB").Sources.Single());
            Assert.Same(bb, inner.Params.Input.Single(p => p.NickName == "BB").Sources.Single());
            // Besides the two components, the menu is expected to add five list-making components.
            Assert.Equal(5, d.Added<UtiTListCreateGhc>().Length);
        }

        [Fact]
        public void CupBottomBrep_ClosesTheBottomOfTheBody()
        {
            // "bad" gives CF=0, which needs a value larger than 0; the same R=true is set there,
            // so only that input differs.
            var d = new Def(Basic, "o = CupBottomBrep BB=b.BB DM_C*=b.DM_C N=5 R=true", "bad = CupBottomBrep BB=b.BB CF=0 R=true");
            Assert.Equal(5, d.Out("o.Cs").Length);
            var bj = (Brep)d.Out("o.BJ").Single();
            // Two faces are expected: the lofted wall plus the face that closes the bottom.
            Assert.Equal(2, bj.Faces.Count);
            var rim = bj.DuplicateNakedEdgeCurves(true, false).Single();
            Assert.Equal(0, Box(rim).Max.Z, 6);
            // N=5 is recorded in the DM_Cup handed on, matching the five curves of Cs.
            Assert.Equal(5, ((DM_Cup)d.Out("o.DM_C").Single()).OuterBtmCrvsCount);
            Assert.Equal(new object[] { true }, d.Out("o.R"));
            Assert.Contains("larger than 0", Errors(d, "bad"));
        }

        [Fact]
        public void CupInnerBrep_HollowsTheCupByCurvesOrByScaling()
        {
            // "i" hollows by the body's planes and curves in mode 0. "s" gets only the body and a
            // thickness, so it works by scaling. "bad" gives a zero thickness.
            var d = new Def("b = CupBasicBrep RE=100", "o = CupBottomBrep BB=b.BB DM_C*=b.DM_C R=true",
                "i = CupInnerBrep Pls*=b.Pls Cs*=b.Cs BB=b.BB DM_C*=o.DM_C WT=4 ICM=0 V=true R=true",
                "s = CupInnerBrep BB=b.BB WT=4 V=true R=true", "bad = CupInnerBrep BB=b.BB WT=0 R=true");
            // Both ways must give a solid inner body whose V follows the same 0.001-and-round rule
            // as the complete cup.
            foreach (var id in new[] { "i", "s" })
            {
                var bv = (Brep)d.Out(id + ".BV").Single();
                Assert.True(bv.IsSolid);
                Assert.Equal(Math.Round(bv.GetVolume() * 0.001), (double)d.Out(id + ".V").Single());
                var outer = Box(d.Out(id + ".ETO").Single()); var inner = Box(d.Out(id + ".ETI").Single());
                // The inner top edge stays at the full height of 100.
                Assert.Equal(100, inner.Max.Z, 6);
                // The X gap between the outer and inner top edges is expected to lie near the wall
                // thickness of 4, with a margin of 1 either side.
                Assert.InRange(outer.Max.X - inner.Max.X, 3, 5);
            }
            // The thickness given to "i" is written into the DM_Cup it outputs.
            Assert.Equal(4, ((DM_Cup)d.Out("i.DM_C").Single()).InnerWallThick);
            Assert.Contains("Thickness", Errors(d, "bad"));
        }

        [Fact]
        public void CupInnerBrepScale_CutsTheScaledBodyAboveTheInnerBottom()
        {
            // "bad" sets N=1, and N must be larger than 1.
            var d = new Def("b = CupBasicBrep RE=100", "i = CupInnerBrepScale BB=b.BB WT=3 V=true", "bad = CupInnerBrepScale BB=b.BB N=1");
            var bv = (Brep)d.Out("i.BV").Single();
            Assert.True(bv.IsSolid);
            Assert.Equal(100, Box(bv).Max.Z, 6);
            // The inner body's floor lies between 2 and about 9 above the outer bottom, so the cut
            // sits above the inner bottom rather than at Z 0.
            Assert.InRange(Box(bv).Min.Z, 2, 9.001);
            // The volume, in the same units as V elsewhere, is only bounded between 200 and 400
            // here.
            Assert.InRange((double)d.Out("i.V").Single(), 200, 400);
            Assert.Contains("larger than 1", Errors(d, "bad"));
        }

        [Fact]
        public void CupRimBrep_JoinsTheTopEdgesOverTheLift()
        {
            // N=4 with a lift of 2; "bad" uses N=3, and N must be even.
            var d = new Def("b = CupBasicBrep RE=100", "i = CupInnerBrep BB=b.BB R=true",
                "r = CupRimBrep ETO=i.ETO ETI=i.ETI N=4 L=2 R=true", "bad = CupRimBrep ETO=i.ETO ETI=i.ETI N=3 R=true");
            // The outer top edge at 100 comes first, then four curves lifted to 100+2, then the
            // inner top edge back at 100.
            Assert.Equal(new[] { 100.0, 102, 102, 102, 102, 100 }, d.Out("r.Cs").Select(c => Math.Round(Box(c).Max.Z, 6)));
            var br = Box(d.Out("r.BR").Single());
            // The rim surface rises above the edges but no higher than the lift.
            Assert.InRange(br.Max.Z, 100.5, 102.001);
            // The rim reaches out as far as the outer top edge, to 3 decimals.
            Assert.Equal(Box(d.Out("i.ETO").Single()).Max.X, br.Max.X, 3);
            Assert.Contains("even number", Errors(d, "bad"));
        }

        [Fact]
        public void CupRimBrepDouble_BridgesTheTwoLayers()
        {
            // Outer layer 100 high, inner layer 90 high and narrower; here an odd N only warns,
            // while CupRimBrep treats it as an error.
            var d = new Def("a = CupCreateComplete RE=100", "n = CupCreateComplete RE=90 RD=\"40 To 60\"",
                "r = CupRimBrepDouble ETsEx=a.ETs ETsIN=n.ETs", "bad = CupRimBrepDouble ETsEx=a.ETs ETsIN=n.ETs N=3");
            var ex = Box(d.Out("r.BREx").Single()); var inn = Box(d.Out("r.BRIn").Single());
            // ETs[0] is the outer layer's outer top edge and ETs[1] its inner one. The two bridges
            // reach the same X as those edges.
            Assert.Equal(Box(d.Out("a.ETs")[0]).Max.X, ex.Max.X, 3);
            Assert.Equal(Box(d.Out("a.ETs")[1]).Max.X, inn.Max.X, 3);
            // The inner bridge starts at 90, the height of the inner layer n.
            Assert.Equal(90, inn.Min.Z, 6);
            Assert.Contains("even number", Warnings(d, "bad"));
        }

        [Fact]
        public void CupRecreate_RebuildsTheCupAroundANewBody()
        {
            // The recorded cup c is rebuilt around a taller, wider body. "off" has the same inputs
            // but no R, so it is not run.
            var d = new Def(Cup, "n = CupBasicBrep RE=120 RD=\"70 To 90\"", "r = CupRB BB=n.BB DM_C=c.DM_C R=true", "off = CupRB BB=n.BB DM_C=c.DM_C");
            var bj = (Brep)d.Out("r.BJ").Single();
            Assert.True(bj.IsSolid);
            // The rebuilt cup follows the new body's height of 120, not the recorded 100.
            Assert.Equal(120, Box(bj).Max.Z, 6);
            Assert.True(((Brep)d.Out("r.BV").Single()).IsSolid);
            // When not run, BJ gives either nothing or only null items.
            Assert.Empty(d.Out("off.BJ").Where(o => o != null));
        }

        // ---- reading, recording, internalising ----

        [Fact]
        public void CupReader_GivesBackTheCupsSettings()
        {
            // "bad" has no DM_C input at all and is expected to warn rather than fail with an
            // error.
            var d = new Def("c = CupCreateComplete RE=100 NOut=7 NIn=4 WT=2.5", "r = CupReader DM_C=c.DM_C", "bad = CupReader");
            // RE comes back as the interval from 0 to the given height.
            Assert.Equal(new Interval(0, 100), d.Out("r.RE").Single());
            Assert.Equal(new object[] { 7 }, d.Out("r.NOut"));
            Assert.Equal(new object[] { 4 }, d.Out("r.NIn"));
            Assert.Equal(new object[] { 2.5 }, d.Out("r.WT"));
            // No tE is given, yet nine values are expected, the same count as the nine hoops made
            // from tR earlier.
            Assert.Equal(9, d.Out("r.tE").Length);
            Assert.Contains("failed to collect data", Warnings(d, "bad"));
        }

        [Fact]
        public void CupRecorder_KeepsTheLastCupsOfEachSolution()
        {
            // The counter feeds DegreeV of the body, so each solution records a different cup.
            // Max=2 keeps two; Max=0 needs to be larger than 1.
            var d = new Def("k = AnimCounter 6=true M=5", "b = CupBasicBrep RE=60 D=k.C", "r = CupRecorder DM_C=b.DM_C Max=2 R=true", "bad = CupRecorder DM_C=b.DM_C Max=0");
            // With the first solve when the Def is made, the counter has given 0, 1 and 2.
            d.Run("solve", "solve");
            Assert.Equal(new object[] { 2.0 }, d.Out("r.N"));
            // Only the last two cups stay, so the kept degrees are 1 and 2; the cup of degree 0
            // has been dropped.
            Assert.Equal(new[] { 1, 2 }, d.Out("r.DM_C").Cast<DM_Cup>().Select(c => c.DegreeV));
            Assert.Contains("larger than 1", Errors(d, "bad"));
        }

        [Fact]
        public void CupExhibit_LaysTheCupsOutInAGrid()
        {
            // DM_C is given twice, once per cup; Max=1 keeps only one of them.
            var d = new Def("a = CupBasicBrep RE=60", "b = CupBasicBrep RE=90", "x = CupExhibit DM_C=a.DM_C DM_C=b.DM_C", "one = CupExhibit DM_C=a.DM_C DM_C=b.DM_C Max=1");
            var boxes = d.Out("x.BB").Select(Box).ToList();
            // The cups are spaced 135 apart along X and sit on the same row at Y 135, in input
            // order.
            Assert.Equal(new[] { 135.0, 270.0 }, boxes.Select(b => Math.Round(b.Center.X, 6)));
            Assert.All(boxes, b => Assert.Equal(135, b.Center.Y, 6));
            // The second box belongs to the 90-high cup, so the input order is kept.
            Assert.Equal(90, boxes[1].Max.Z, 6);
            Assert.Equal(new[] { "0", "1" }, d.Out("x.N").Cast<Text3d>().Select(t => t.Text));
            // With Max=1 the one remaining cup is the second, 90-high one.
            Assert.Equal(90, Box(d.Out("one.BB").Single()).Max.Z, 6);
        }

        [Fact]
        public void CupInternalise_WritesTheCupsIntoACupParameter()
        {
            // The two solves at the end let the param's stored data reach the reader. "bad" points
            // C at a cup output rather than a DM_Cup param.
            var d = new Def(Basic, "a = CupBasicBrep RE=50", "p = DM_Cup", "i = CupInt C=p DM_C=b.DM_C DM_C=a.DM_C I=true", "r = CupReader DM_C=p",
                "bad = CupInt C=b.DM_C DM_C=b.DM_C I=true", "solve", "solve");
            // PersistentData holds what was internalised; it stays in the param itself rather than
            // in volatile data.
            var stored = ((DM_CupParam)d.Obj("p")).PersistentData.AllData(true).Cast<DM_Cup>().ToList();
            // Cups are stored in input order, 80 high then 50 high.
            Assert.Equal(new[] { 80.0, 50 }, stored.Select(c => c.ElevationRange.T1));
            Assert.Equal(new object[] { new Interval(0, 80), new Interval(0, 50) }, d.Out("r.RE"));
            Assert.Contains("MUST be 'DM_Cup'", Warnings(d, "bad"));
        }

        // ---- display and annotation ----

        [Fact]
        public void CupControlHoops_DrawDashedHoopsAndDiameterLabels()
        {
            // H=6 sets the label height; "off" has D=false.
            var d = new Def(Basic, "h = CHDis DM_C=b.DM_C H=6", "off = CHDis DM_C=b.DM_C D=false");
            d.Run("draw h");
            // One 3dText draw per hoop, and nine hoops on Basic.
            Assert.Equal(9, Lines(d, "draw 3dText"));
            // The labels carry the hoop index in brackets, up to [8] for the ninth hoop.
            Assert.Contains("\"  [8] ", d.Output.ToString());
            Assert.Contains("height 6", d.Output.ToString());
            int lines = Lines(d, "draw Line");
            // More than ten line draws per hoop means each hoop is drawn as a dashed series, not
            // as a single curve.
            Assert.True(lines > 9 * 10);
            d.Run("draw off");
            // Output is cumulative, so unchanged counts after drawing "off" mean it draws no text
            // and no lines at all.
            Assert.Equal(9, Lines(d, "draw 3dText"));
            Assert.Equal(lines, Lines(d, "draw Line"));
        }

        [Fact]
        public void CupAnnotation_DimensionsTheCupAndLabelsItsVolume()
        {
            // D=1 picks the annotation style. "bad" uses a negative H, which must be positive.
            var d = new Def(Cup, "a = CupAnnotation Cup=c.BJ Btm=c.BJOut Rim=c.BR Vol=c.V D=1", "bad = CupAnnotation Cup=c.BJ H=-1");
            var values = d.Out("a.V").Cast<double>().ToList();
            // Item 2 of V is the height, 100 for this cup, and item 3 is the cup's own volume.
            Assert.Equal(100, values[2], 6);
            Assert.Equal((double)d.Out("c.V").Single(), values[3]);
            var front = d.Out("a.DF").Select(o => o.ToString()).ToList();
            Assert.Contains(front, t => t.Contains("\"100mm\""));
            // The volume label joins the number with "ml", so the text must match the value of
            // item 3 exactly.
            Assert.Contains(front, t => t.Contains("\"" + values[3] + "ml\""));
            Assert.Equal(8, d.Out("a.DT").Length);
            Assert.Contains("positive", Errors(d, "bad"));
        }

        // ---- cutting and shaping ----

        [Fact]
        public void CupSplit_CutsEndsAndBridgeSlices()
        {
            // Ends of 2 at the bottom and 3 at the top, each followed by a 1-wide gap slice. "g"
            // drops the bottom gap, "p" cuts at two planes, and "bad" gives T=0.
            var d = new Def(Basic, "s = CupSplit BB=b.BB DB=2 DT=3 GB=1 GT=1", "g = CupSplit BB=b.BB DB=2 DT=3 GB=0 GT=1",
                "p = CupSplit BB=b.BB Pls*=[{0,0,10};{0,0,70}] DB=1 DT=1 GB=1 GT=1", "bad = CupSplit BB=b.BB T=0");
            var pieces = d.Out("s.Bs").Select(Box).Select(b => (Math.Round(b.Min.Z, 6), Math.Round(b.Max.Z, 6))).ToList();
            // On the 80-high body the bottom end runs 0 to 2 and its gap 2 to 3. The top end runs
            // 80-3=77 to 80 and its gap 76 to 77. That leaves a middle of 3 to 76.
            Assert.Equal(new[] { (0.0, 2.0), (2.0, 3.0), (3.0, 76.0), (76.0, 77.0), (77.0, 80.0) }, pieces.OrderBy(p => p.Item1));
            Assert.Equal((3.0, 76.0), d.Out("s.BMs").Select(Box).Select(b => (Math.Round(b.Min.Z, 6), Math.Round(b.Max.Z, 6))).Single());
            Assert.Equal(2, d.Out("s.BEs").Length);
            // Ds echoes the four distances, for CupBridge to reuse.
            Assert.Equal(new object[] { 2.0, 3.0, 1.0, 1.0 }, d.Out("s.Ds"));
            // With GB=0 the bottom gap slice disappears, so four pieces remain.
            Assert.Equal(4, d.Out("g.Bs").Length);
            Assert.Equal(76, Box(d.Out("g.BMs").Single()).Max.Z, 6);
            var middle = Box(d.Out("p.BMs").Single());
            // The planes replace the body's ends. For example, 10+1+1 gives 12 and 70-1-1 gives 68
            // for the middle.
            Assert.Equal((12.0, 68.0), (Math.Round(middle.Min.Z, 6), Math.Round(middle.Max.Z, 6)));
            Assert.Contains("larger than 0", Errors(d, "bad"));
        }

        [Fact]
        public void CupBridge_ReassemblesTheSplitBodyWithRuledBridges()
        {
            // The end pieces, the middle and the distances from the same split are fed back in.
            var d = new Def(Basic, "s = CupSplit BB=b.BB DB=2 DT=3 GB=1 GT=1", "br = CupBridge BE=s.BEs BM=s.BMs Ds=s.Ds", "bad = CupBridge BE=s.BEs BM=s.BMs Ds=s.Ds T=0");
            var parts = d.Out("br.Bs").Select(Box).Select(b => (Math.Round(b.Min.Z, 6), Math.Round(b.Max.Z, 6))).ToList();
            // Pieces come out top first, unlike the split's output, and the gap slices are filled
            // again.
            Assert.Equal(new[] { (77.0, 80.0), (76.0, 77.0), (3.0, 76.0), (2.0, 3.0), (0.0, 2.0) }, parts);
            // The piece at 76 to 77 is degree 1 in its second direction, so it is ruled between
            // the cut edges.
            Assert.Equal(1, ((Brep)d.Out("br.Bs")[1]).Faces[0].Degree(1));
            Assert.Contains("larger than 0", Errors(d, "bad"));
        }

        [Fact]
        public void CupGetSurface_KeepsTheMiddleFaceOfTheCup()
        {
            // Default cup; "bad" sets T=0.
            var d = new Def("c = CupCreateComplete", "g = CupRh B=c.BJ", "bad = CupRh B=c.BJ T=0");
            var face = (Brep)d.Out("g.B").Single();
            Assert.Single(face.Faces);
            // The kept face reaches the body's outer X, so it is the outer wall and not a cap.
            Assert.Equal(Box(d.Out("c.BB").Single()).Max.X, Box(face).Max.X, 6);
            // R stays empty on success.
            Assert.Empty(d.Out("g.R"));
            Assert.Contains("larger than 0", Errors(d, "bad"));
        }

        [Fact]
        public void CupEdges_GiveTheBottomAndTopLoops()
        {
            // "p" supplies a base point at the top height of 80.
            var d = new Def(Basic, "e = CupEdges BB=b.BB", "p = CupEdges BB=b.BB BP*={0,0,80}");
            var eb = (Curve)d.Out("e.EB").Single(); var et = (Curve)d.Out("e.ET").Single();
            Assert.True(eb.IsClosed && et.IsClosed);
            Assert.Equal(0, Box(eb).Max.Z, 6);
            Assert.Equal(80, Box(et).Min.Z, 6);
            // The top loop has the length of the body's last section curve, so Cs runs bottom to
            // top.
            Assert.Equal(((Curve)d.Out("b.Cs").Last()).GetLength(), et.GetLength(), 3);
            Assert.Equal(80, Box(d.Out("p.ET").Single()).Min.Z, 6);
        }

        [Fact]
        public void CupPolygonize_MakesAFacetedBody()
        {
            // Six corners per section; "off" has R=false and must leave the curves unchanged.
            var d = new Def(Basic, "p = CupPolygonize Cs=b.Cs BB=b.BB Cu=6", "off = CupPolygonize Cs=b.Cs BB=b.BB R=false");
            var cs = d.Out("p.Cs").Cast<Curve>().ToList();
            Assert.Equal(d.Out("b.Cs").Length, cs.Count);
            // Each polygon is degree 1, with 7 control points: the six corners and the repeated
            // closing point.
            Assert.All(cs, c => { Assert.True(c.IsClosed); Assert.Equal(1, c.Degree); Assert.Equal(7, c.ToNurbsCurve().Points.Count); });
            var bj = (Brep)d.Out("p.BJ").Single();
            // The face count is a whole multiple of 6, one band of six facets for each gap between
            // sections.
            Assert.Equal(0, bj.Faces.Count % 6);
            Assert.True(bj.Faces.Count > 6);
            Assert.Single(((Brep)d.Out("p.BU").Single()).Faces);
            // When off, Cs passes the input curves through with the same runtime type.
            Assert.Same(d.Out("b.Cs")[0].GetType(), d.Out("off.Cs")[0].GetType());
        }

        [Fact]
        public void CupSpout_PullsTheRimOutIntoASpout()
        {
            var d = new Def(Basic, "s = CupSpout Pls*=b.Pls Cs*=b.Cs BB=b.BB L=30 R=true", "off = CupSpout BB=b.BB L=30");
            var body = Box(d.Out("b.BB").Single()); var spout = Box(d.Out("s.BB").Single());
            // The spout pulls the rim out past the body on the negative X side only.
            Assert.True(spout.Min.X < body.Min.X - 1);
            Assert.Equal(body.Max.X, spout.Max.X, 6);
            // Without R the body is handed on with its extent unchanged.
            Assert.Equal(body.Min.X, Box(d.Out("off.BB").Single()).Min.X, 6);
        }

        [Fact]
        public void CupTrim_CutsTheCupUnderTheSlantedPlane()
        {
            // "t" cuts at Z 80 with S=0; "s" uses all defaults and is read only for its cutting
            // plane; "off" is not run.
            var d = new Def(Cup, "t = CupTrim B=c.BJ P*={0,0,80} S=0 R=true", "s = CupTrim B=c.BJ", "off = CupTrim B=c.BJ P*={0,0,80} S=0");
            var trimmed = (Brep)d.Out("t.B").Single();
            Assert.True(trimmed.IsSolid);
            Assert.Equal(80, Box(trimmed).Max.Z, 3);
            var cp = (Plane)d.Out("s.CP").Single();
            // The default plane tilts by PI/20, about 9 degrees, so its Z axis has that cosine as
            // its Z part.
            Assert.Equal(Math.Cos(Math.PI / 20), cp.ZAxis.Z, 9);
            // The default cutting plane passes through the rim height of 100.
            Assert.Equal(100, cp.Origin.Z, 6);
            Assert.Equal(100, Box(d.Out("off.B").Single()).Max.Z, 6);
        }

        [Fact]
        public void CupVolume_FillsTheCupToTheLevel()
        {
            // "v" fills fully; "h" fills half and rounds to steps of 10; "o" measures the outer
            // body BB instead of the inner BV.
            var d = new Def(Cup, "v = CupVol B=c.BV", "h = CupVol B=c.BV F=0.5 D=10", "o = CupVol B=c.BB F=0.5");
            Assert.Equal(d.Out("c.V"), d.Out("v.V"));
            double half = (double)d.Out("h.V").Single();
            Assert.Equal(0, half % 10);
            // The half fill only has to fall between 20 and 60 per cent of the full volume,
            // because the inner section is not constant.
            Assert.InRange(half, 0.2 * (double)d.Out("c.V").Single(), 0.6 * (double)d.Out("c.V").Single());
            var bv = Box(d.Out("c.BV").Single());
            // The fill level is measured on BV's box, halfway between its bottom and top.
            Assert.Equal((bv.Min.Z + bv.Max.Z) / 2, Box(d.Out("h.B").Single()).Max.Z, 3);
            Assert.True(((Brep)d.Out("o.B").Single()).IsSolid);
            // On the outer 100-high body, F=0.5 makes a solid that ends at 50.
            Assert.Equal(50, Box(d.Out("o.B").Single()).Max.Z, 3);
        }

        // ---- scenery ----

        [Fact]
        public void CupScenery_BuildsWaterIceStrawTableAndArm()
        {
            // Fill 0.5, three ice cubes, a table of size 600 and an arm height of 40. "bad" fills
            // 1.5 and gets a warning, not an error.
            var d = new Def(Cup, "s = CupSceneryCreate BB=c.BB BV=c.BV F=0.5 CN=3 TD=600 AH=40", "bad = CupSceneryCreate BB=c.BB F=1.5");
            var bv = Box(d.Out("c.BV").Single()); var water = Box(d.Out("s.W").Single());
            // Water reaches half the inner body's height, checked to whole units.
            Assert.Equal(bv.Min.Z + 0.5 * (bv.Max.Z - bv.Min.Z), water.Max.Z, 0);
            Assert.Equal(3, d.Out("s.I").Length);
            // The table reaches 300 in X, half of TD=600.
            Assert.Equal(300, Box(d.Out("s.T").Single()).Max.X, 3);
            // The arm begins at the cup top of 100 plus AH=40.
            Assert.Equal(140, Box(d.Out("s.A").Single()).Min.Z, 3);
            Assert.Single(d.Out("s.S"));
            Assert.Single(d.Out("s.O"));
            Assert.Contains("between 0 and 1", Warnings(d, "bad"));
        }

        [Fact]
        public void CupSceneryBake_BakesEachListOnItsLayer_AndDeletes()
        {
            // Baking goes into the active Rhino document, which every Def shares.
            var doc = RhinoDoc.ActiveDoc;
            // A missing layer counts as 0, so the sum after deletion holds whether or not the
            // layers remain.
            int OnLayer(string name) { var layer = doc.Layers.FindName(name); return layer == null ? 0 : doc.Objects.FindByLayer(layer).Length; }
            // CN=2 bakes two ice cubes; B=true bakes on creation.
            var d = new Def(Cup, "s = CupSceneryCreate BB=c.BB BV=c.BV CN=2", "k = CupSceneryBake BJ=c.BJ W=s.W I=s.I B=true");
            Assert.Equal(1, OnLayer("CupBrep"));
            Assert.Equal(2, OnLayer("IceCube"));
            Assert.Equal(1, OnLayer("Water"));
            d.Run("menu k \"自动添加开关\"");
            // The menu item adds two boolean toggles to the document.
            Assert.Equal(2, d.Added<Grasshopper.Kernel.Special.GH_BooleanToggle>().Length);
            // A second, separate definition deletes what the first baked, so the bake's reach is
            // the shared document and not one Def.
            new Def("k = CupSceneryBake D=true");
            Assert.Equal(0, OnLayer("CupBrep") + OnLayer("IceCube") + OnLayer("Water"));
        }

        [Fact]
        public void CupSceneryMaterial_GivesTheSceneMaterials()
        {
            // A fresh folder per run, so config files do not collide with other tests.
            string dir = Path.Combine(Path.GetTempPath(), "dm-cup-" + Guid.NewGuid().ToString("N")); Directory.CreateDirectory(dir);
            string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // XDG_CONFIG_HOME is redirected here and restored in finally, even when an assertion
            // fails.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "cfg"));
            try
            {
                // Two library material files are written at the Rhino 7 path under
                // ApplicationData. The plastic and wood outputs are expected to name them.
                string lib = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\McNeel\\Rhinoceros\\7.0\\Localization\\en-US\\Render Content\\";
                File.WriteAllText(lib + "Plastic\\Black Opaque Plastic.rmtl", "<material name=\"Black Opaque Plastic\"/>");
                File.WriteAllText(lib + "Wood\\African teak polished.rmtl", "<material name=\"African teak polished\"/>");
                // C gives the glass colour. Water=1 and Table=2 choose options, and Water=7 lies
                // outside the offered choices.
                var d = new Def("m = CupSceneryMaterial C=\"0,128,255\" Water=1 Table=2", "bad = CupSceneryMaterial Water=7");
                Assert.Contains("PBR Crystal Glass", (string)d.Out("m.G").Single());
                Assert.Contains("0,128,255", (string)d.Out("m.G").Single());
                Assert.Contains("PBR Water", (string)d.Out("m.W").Single());
                Assert.Contains("African teak polished", (string)d.Out("m.T").Single());
                Assert.Contains("Black Opaque Plastic", (string)d.Out("m.S").Single());
                Assert.Contains("PBR Ice", (string)d.Out("m.I").Single());
                // An out-of-range water choice gives a single null item, not an empty output.
                Assert.Null(d.Out("bad.W").Single());
            }
            finally { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old); }
        }

        [Fact]
        public void CupBottomRelief_WithoutALicenceDoesNotRun()
        {
            // The relief is fed the cup's BC with R=true, but its L input is never given.
            var d = new Def(Cup, "r = CupBottomRelief BC=c.BC R=true");
            Assert.Contains("L failed to collect data", Warnings(d, "r"));
            // No bottom curve comes out when the component cannot collect L.
            Assert.Empty(d.Out("r.BC"));
        }
    }
}
