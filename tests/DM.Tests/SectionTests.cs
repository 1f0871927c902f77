/*
 * Documents are built in Def from script lines, and typed outputs are read back by "name.Output"
 * wire along with messages by level. The constants supply a base curve and a goblet body, whose BB
 * and BJ outputs feed the carve, canvas, annotation and face tests. One and All unpack wire values
 * into geometry. Rad gives distance from the Z axis, so curve ends can be checked against the
 * radius-10 circle. Some tests call Run to solve again or draw, then search Def.Output for logged
 * lines.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using RENRITIA;
using RENRITIA.DMComponent;
using Rhino.Geometry;
using Xunit;

namespace DM.Tests
{
    /// <summary>Section, goblet and carve jobs with the vessel library, through DMRun's document building.</summary>
    public class SectionTests
    {
        /// <summary>
        /// The later checks expect a section radius of 10 from this curve, and some of its points
        /// lie off the radius-10 circle.
        /// </summary>
        private const string Square = "a = PNCreate R=10 S=4 D=5";
        private const string Body = "g = GobletCreate D=false H=false";
        private const GH_RuntimeMessageLevel Error = GH_RuntimeMessageLevel.Error;

        /// <summary>
        /// Single throws unless the wire holds exactly one value, so One also checks the count; the
        /// cast throws on any other type.
        /// </summary>
        private static T One<T>(Def d, string wire) => (T)d.Out(wire).Single();
        private static T[] All<T>(Def d, string wire) => d.Out(wire).Cast<T>().ToArray();
        private static double Rad(Point3d p) => Math.Sqrt(p.X * p.X + p.Y * p.Y);

        [Fact]
        public void SectionCreate_LoftsPairedCurvesOnTheMajorCurvesStructure()
        {
            // The three curves sit at heights 0, 20 and 40. I=1 picks the second, whose R=6
            // becomes the section radius.
            var d = new Def(Square, "b = PNCreate P={0,0,20} R=6 S=0 D=5", "c = PNCreate P={0,0,40} R=8 S=3 D=5",
                "s = SectionCreate P=[{0,0,0};{0,0,20};{0,0,40}] C=a.Crv C=b.Crv C=c.Crv I=1 S=6 D=3", "u = SectionCreate");
            var s = One<DM_Section>(d, "s.DM_S");
            Assert.Equal(6, s.Radius, 6);
            Assert.Equal(new[] { 0.0, 20, 40 }, s.UCurves.Select(c => Math.Round(c.PointAtStart.Z, 6)));
            Assert.All(s.UCurves, c => Assert.Equal(6, c.ToNurbsCurve().Points.Count));
            Assert.Equal(6, s.VCurves.Count);
            // With only three U curves, the V curves reach degree 2, below the requested D=3.
            Assert.All(s.VCurves, v => { Assert.Equal(2, v.Degree); Assert.Equal(0, v.PointAtStart.Z, 6); Assert.Equal(40, v.PointAtEnd.Z, 6); });
            var unit = One<DM_Section>(d, "u.DM_S");
            // With no inputs, the defaults give two U curves and ten V curves, each twice the
            // radius long.
            Assert.Equal(2, unit.UCurves.Count);
            Assert.Equal(10, unit.VCurves.Count);
            Assert.All(unit.VCurves, v => Assert.Equal(2 * unit.Radius, v.GetLength(), 6));
        }

        [Fact]
        public void SectionCreate_RejectsAMajorIndexOutOfRange_AndReportsUnequalCounts()
        {
            // I=3 indexes past the single curve. Two planes against one curve still yield one
            // section next to the error.
            var d = new Def(Square, "bad = SectionCreate C=a.Crv I=3", "mis = SectionCreate P=[{0,0,0};{0,0,9}] C=a.Crv", "off = SectionCreate R=false");
            Assert.Equal(new[] { "Cannot get section." }, d.Messages("bad", Error));
            Assert.Equal(new[] { "The count of planes and curvs MUST be equal." }, d.Messages("mis", Error));
            Assert.Single(d.Out("mis.DM_S"));
            Assert.Empty(d.Out("off.DM_S"));
        }

        [Fact]
        public void SectionCurve_StacksTheCurveTwoRadiiHigh()
        {
            var d = new Def(Square, "s = \"S: Curve\" P={0,0,0} C=a.Crv S=6 D=3");
            Assert.Equal(2, d.Out("s.Cu").Length);
            Assert.Equal(6, d.Out("s.Cv").Length);
            // Each V curve is 20 long, twice the base radius of 10.
            Assert.All(All<Curve>(d, "s.Cv"), v => Assert.Equal(20, v.GetLength(), 6));
        }

        [Fact]
        public void SectionCurveToCircle_EndsOnTheCircle_AndFlipSwapsTheEnds()
        {
            var d = new Def(Square, "s = \"S: Crv2Cir\" P={0,0,0} C=a.Crv S=8 D=3", "f = \"S: Crv2Cir\" P={0,0,0} C=a.Crv S=8 D=3 F=true");
            // Each V curve ends on the radius-10 circle at height 20. With F=true the circle moves
            // to the start, at height 0.
            Assert.All(All<Curve>(d, "s.Cv"), v => { Assert.Equal(10, Rad(v.PointAtEnd), 6); Assert.Equal(20, v.PointAtEnd.Z, 6); });
            Assert.All(All<Curve>(d, "f.Cv"), v => { Assert.Equal(10, Rad(v.PointAtStart), 6); Assert.Equal(0, v.PointAtStart.Z, 6); });
            // Some unflipped starts lie more than 0.1 off the circle, so the start is not forced
            // onto it.
            Assert.Contains(All<Curve>(d, "s.Cv"), v => Math.Abs(Rad(v.PointAtStart) - 10) > 0.1);
        }

        [Fact]
        public void SectionCircleToCurveToCircle_PutsTheCurveHalfWay()
        {
            var d = new Def(Square, "s = \"S: Cir2Crv2Cir\" P={0,0,0} C=a.Crv S=8 D=3", "f = \"S: Cir2Crv2Cir\" P={0,0,0} C=a.Crv S=8 D=3 F=true");
            var s = One<DM_Section>(d, "s.DM_S");
            // The base curve sits at 10, half way between circles at 0 and 20.
            Assert.Equal(new[] { 0.0, 10, 20 }, s.UCurves.Select(c => Math.Round(c.PointAtStart.Z, 6)));
            Assert.All(s.VCurves, v => { Assert.Equal(2, v.Degree); Assert.Equal(10, Rad(v.PointAtStart), 6); Assert.Equal(10, Rad(v.PointAtEnd), 6); });
            Assert.Contains(One<DM_Section>(d, "f.DM_S").VCurves, v => Math.Abs(Rad(v.PointAtStart) - 10) > 0.1);
        }

        [Fact]
        public void SectionCurveToCurve_PutsCurveBTwoRadiiAboveCurveA()
        {
            var d = new Def(Square, "b = PNCreate P={0,0,30} R=6 S=3 D=5", "s = \"S: CrvA2B\" PA={0,0,0} CA=a.Crv PB={0,0,30} CB=b.Crv S=8 D=3");
            var s = One<DM_Section>(d, "s.DM_S");
            Assert.Equal(10, s.Radius, 6);
            var b = One<Curve>(d, "b.Crv");
            // Curve B is drawn at 30, but the V curves end at 20, two radii of A's 10 above PA.
            // Lifting each end by 10 must land exactly on B, so B keeps its shape and only its
            // height changes.
            Assert.All(s.VCurves, v => { Assert.Equal(20, v.PointAtEnd.Z, 6); Assert.Equal(0, b.PointAt(b.ClosestPoint(v.PointAtEnd + new Vector3d(0, 0, 10), out double t) ? t : 0).DistanceTo(v.PointAtEnd + new Vector3d(0, 0, 10)), 6); });
        }

        [Fact]
        public void SectionSimCircle_AndReader_ClampTheDegree()
        {
            var d = new Def("c = SC S=[8;20] D=[3;14]", "r = SectionReader DM_S=c.DM_S");
            // Both sections report radius 1, and the requested degrees 3 and 14 come back as 5 and
            // 11.
            Assert.Equal(new object[] { 1.0, 1.0 }, d.Out("r.R"));
            Assert.Equal(new object[] { 5, 11 }, d.Out("r.D"));
            // Cu holds two curves per section, and Cv counts 8 + 20 = 28, one per requested S.
            Assert.Equal(4, d.Out("r.Cu").Length);
            Assert.Equal(28, d.Out("r.Cv").Length);
        }

        [Fact]
        public void SectionAndCupParams_InternaliseTheirData_ThroughGH_IO()
        {
            var d = new Def("c = SC S=12", "p = DM_Section 0=c.DM_S", "menu p \"Internalise data\"", "r = SectionReader DM_S=p",
                "cb = CupBasicBrep S*=c.DM_S D=false H=false", "q = DM_Cup 0=cb.DM_C", "menu q \"Internalise data\"", "cr = CupReader DM_C=q");
            // After internalising, p has no wired source and holds a separate section instance.
            // The reader still sees the same U curve lengths and 12 V curves.
            var p = (DM_SectionParam)d.Obj("p");
            Assert.Equal(0, p.SourceCount);
            Assert.NotSame(d.Out("c.DM_S")[0], p.PersistentData.AllData(true).Single());
            Assert.Equal(All<Curve>(d, "c.Cu").Select(x => x.GetLength()), All<Curve>(d, "r.Cu").Select(x => x.GetLength()));
            Assert.Equal(12, d.Out("r.Cv").Length);
            Assert.Equal(1, ((DM_CupParam)d.Obj("q")).PersistentDataCount);
            Assert.Equal(12, One<DM_Section>(d, "cr.S").VCurves.Count);
            Assert.Equal(150, One<Interval>(d, "cr.RE").T1);
        }

        [Fact]
        public void GobletCreate_BuildsTheVessel_AndDemoKeepsTheDefaultProfile()
        {
            var d = new Def("g = GobletCreate V=true",
                "c = GobletCreate RE=\"0 To 200\" RD=\"10 To 80\" tE=[0;0.1;0.2;0.3;0.5;0.8;1] tD=[1;0.5;0;0;0.5;1;1] D=false");
            // With V=true the goblet gives 10 circles, 20 planes, a solid joined brep with
            // positive volume and 10 info lines, plus a 225mm dimension text.
            Assert.Equal(10, d.Out("g.CHs").Length);
            Assert.Equal(20, d.Out("g.Pls").Length);
            Assert.True(One<Brep>(d, "g.BJ").IsSolid);
            double v = One<double>(d, "g.V");
            Assert.True(v > 0);
            Assert.Equal(10, d.Out("g.Info").Length);
            Assert.Contains(d.Out("g.DF"), o => o is Rhino.Display.Text3d t && t.Text == "225mm");
            var demo = One<DM_Goblet>(d, "c.DM_G");
            // The seven-member tE and tD lists are not taken up: the goblet keeps the ten-value
            // default profile, while RD still sets the diameter range.
            Assert.Equal(new[] { 0, 0.02, 0.04, 0.11, 0.31, 0.41, 0.52, 0.64, 0.75, 1 }, demo.TEle);
            Assert.Equal(new Interval(10, 80), demo.DiameterRange);
            Assert.Equal(200, All<Circle>(d, "c.CHs").Last().Center.Z, 6);
            // 5 is half the smallest diameter, 10, and 35 is half the span, 80 - 10 = 70.
            Assert.Equal(5 + 0.79 * 35, All<Circle>(d, "c.CHs").Last().Radius, 6);
            d.Run("draw g");
            Assert.Contains("draw 3dText: Text3d \"  [9] 72\"", d.Output.ToString());
            Assert.Contains("material Plaster", d.Output.ToString());
        }

        [Fact]
        public void GobletCreate_ChecksItsInputs()
        {
            var d = new Def("s = GobletCreate tE=[0;0.5;1] tD=[0;0.5;1]", "z = GobletCreate RD=\"0 To 90\"", "w = GobletCreate WT=0", "t = GobletCreate T=0");
            // Three-member lists fall short of seven, and an RD starting at 0 fails the diameter
            // check. Zero thickness or tolerance is rejected, each with a single error.
            Assert.Equal(new[] { "The input lists 't_Elelation' and 't_Diameter' should have 7 members at least." }, d.Messages("s", Error));
            Assert.Equal(new[] { "The input diameter should be larger than zero." }, d.Messages("z", Error));
            Assert.Equal(new[] { "The input Thickness should be larger than zero." }, d.Messages("w", Error));
            Assert.Equal(new[] { "The input Tolerance should be larger than 0." }, d.Messages("t", Error));
            Assert.Empty(d.Out("s.DM_G"));
        }

        [Fact]
        public void GobletInternalise_KeepsTheGobletInTheParam_AndTheReaderReadsIt()
        {
            // The two trailing solves rerun the document after the internaliser writes to p, so
            // the reader reads p's stored goblet. bad wires a goblet output, not a DM_Goblet
            // param, into C.
            var d = new Def("g = GobletCreate RE=\"0 To 200\" D=false H=false", "p = DM_Goblet", "i = GobletInt C=p DM_G=g.DM_G I=true",
                "r = GobletReader DM_G=p", "bad = GobletInt C=g.DM_G DM_G=g.DM_G I=true", "solve", "solve");
            Assert.Equal(1, ((DM_GobletParam)d.Obj("p")).PersistentDataCount);
            Assert.Equal(new Interval(0, 200), One<Interval>(d, "r.RE"));
            Assert.Equal(10, d.Out("r.tD").Length);
            Assert.Equal(-0.0041, One<double>(d, "r.WTFa"));
            Assert.Equal(new[] { "The input 'Component' MUST be 'DM_Goblet' param component." }, d.Messages("bad", Error));
        }

        [Fact]
        public void GobletRecorder_KeepsTheLastMax_AndExhibitLaysThemOut()
        {
            // The counter feeds CLOut, so successive solves give goblets that differ, and the
            // recorder keeps at most Max=2.
            var d = new Def("c = AnimCounter 6=true M=5", "g = GobletCreate CLOut=c.C D=false H=false", "r = GobletRecorder DM_G=g.DM_G R=true Max=2",
                "e = GobletExhibit DM_G=r.DM_G", "bad = GobletRecorder DM_G=g.DM_G Max=0");
            d.Run("solve", "solve");
            // After the two solves, the recorder holds two goblets whose OuterBtmZAdj values are 1
            // and 2.
            Assert.Equal(2.0, d.Out("r.N")[0]);
            Assert.Equal(new[] { 1.0, 2.0 }, All<DM_Goblet>(d, "r.DM_G").Select(x => x.OuterBtmZAdj));
            var at = All<Brep>(d, "e.BB").Select(b => b.GetBoundingBox(true).Center).ToArray();
            // The exhibit places the two bodies 135 apart along X, at 135 and 270, on a common Y
            // of 135.
            Assert.Equal(new[] { 135.0, 270 }, at.Select(p => Math.Round(p.X, 1)));
            Assert.All(at, p => Assert.Equal(135, p.Y, 1));
            Assert.Equal(new[] { "0", "1" }, All<Rhino.Display.Text3d>(d, "e.N").Select(t => t.Text));
            Assert.Equal(new[] { "The input MaxRecord should be larger than 1." }, d.Messages("bad", Error));
            // The cast assumes input index 1 is the integer Max input; any other type there
            // throws.
            var r = d["r"];
            ((Grasshopper.Kernel.Parameters.Param_Integer)r.Params.Input[1]).SetPersistentData(1); // a lower Max keeps only the newest
            // ExpireSolution(false) marks r stale without solving, and the next solve recomputes
            // it with Max=1.
            r.ExpireSolution(false); d.Run("solve");
            Assert.Equal(1.0, d.Out("r.N")[0]);
            Assert.Single(d.Out("r.DM_G"));
        }

        [Fact]
        public void CarveCanvas_IsTheUnrolledFace_BesideTheBody()
        {
            var d = new Def(Body, "cf = CF S=g.BB", "bad = CF S=g.BJ");
            // The rectangle's X interval starts at half the body's box width, and its width lies
            // between the circumferences of circles of radius 3 and 45.
            var canvas = One<Rectangle3d>(d, "cf.C");
            var box = One<Brep>(d, "g.BB").GetBoundingBox(false);
            Assert.Equal((box.Max.X - box.Min.X) / 2, canvas.X.T0, 6);
            Assert.InRange(canvas.X.Length, 2 * Math.PI * 3, 2 * Math.PI * 45);
            Assert.True(canvas.Y.Length > box.Max.Z - box.Min.Z);
            // BJ is given instead of BB and is rejected for holding more than one face.
            Assert.Equal(new[] { "The input refBrepFace should only contains one face." }, d.Messages("bad", Error));
        }

        [Fact]
        public void CutterByBipolarLine_MakesOneClosedCutterPerMeridian()
        {
            var d = new Def(Body, "b = CutterByBipolarLine S=g.BB Cu=3 Rv=\"0.6 To 0.9\"", "bad = CutterByBipolarLine S=g.BB Rv=\"0 To 0.5\"");
            // Cu=3 yields three lines and three solid cutters. The uv points span Rv exactly, 0.6
            // to 0.9, at three distinct X values.
            Assert.Equal("Success", d.Out("b.I")[0]);
            Assert.Equal(3, d.Out("b.uvL").Length);
            Assert.All(All<Brep>(d, "b.CB"), c => Assert.True(c.IsSolid));
            Assert.Equal(3, d.Out("b.CB").Length);
            var uv = All<Point3d>(d, "b.uvP");
            Assert.Equal(0.6, uv.Min(p => p.Y), 6);
            Assert.Equal(0.9, uv.Max(p => p.Y), 6);
            Assert.Equal(3, uv.Select(p => Math.Round(p.X, 6)).Distinct().Count());
            Assert.Single(d.Messages("bad", Error));
        }

        [Fact]
        public void CutterByEquatorialLine_CutsAtTheHeightsWithinTheRange()
        {
            var d = new Def(Body, "e = CutterByEquatorialLine S=g.BB t=[0.7;0.8] Rv=\"0.2 To 0.4\"", "bad = CutterByEquatorialLine S=g.BB T=0");
            Assert.Equal(2, d.Out("e.CB").Length);
            // Each t maps into Rv as 0.2 + t × (0.4 - 0.2), so 0.7 gives 0.34 and 0.8 gives 0.36.
            Assert.Equal(new[] { 0.34, 0.36 }, All<Point3d>(d, "e.uvP").Select(p => Math.Round(p.Y, 6)).Distinct());
            Assert.Equal(2, All<Point3d>(d, "e.P").Select(p => Math.Round(p.Z, 6)).Distinct().Count());
            Assert.Equal(new[] { "The input Tolerance should be larger than 0." }, d.Messages("bad", Error));
        }

        [Fact]
        public void CutterByDrawCurve_MapsCanvasCurvesOntoTheBody()
        {
            // The two curves are given in canvas coordinates. They must come back as two cutters,
            // with normalised X in 0 to 1 and body curves starting within 1 unit of the surface.
            var d = new Def(Body, "cf = CF S=g.BB", "r = PNCreate P={170,130,0} R=30 S=0", "l = PNCreate P={120,200,0} R=10 S=3",
                "c = CutterByDrawCurve S=g.BB C=r.Crv C=l.Crv");
            Assert.Equal(One<Rectangle3d>(d, "cf.C").X, One<Rectangle3d>(d, "c.C").X);
            Assert.Equal(2, d.Out("c.DC").Length);
            Assert.Equal(2, d.Out("c.CB").Length);
            Assert.All(All<Point3d>(d, "c.unP"), p => Assert.InRange(p.X, 0, 1));
            var body = One<Brep>(d, "g.BB");
            Assert.All(All<Curve>(d, "c.BC"), e => Assert.True(body.ClosestPoint(e.PointAtStart).DistanceTo(e.PointAtStart) < 1));
        }

        [Fact]
        public void CarveSubtract_CutsWhenRun_AndPreviewsInTheChosenStyle()
        {
            // Only s has R=true. off must pass the body through unchanged, compared by ToString,
            // and T=0 is refused.
            var d = new Def(Body, "e = CutterByEquatorialLine S=g.BB", "s = CarveSubtract B=g.BB CB=e.CB R=true M=3", "off = CarveSubtract B=g.BB CB=e.CB",
                "bad = CarveSubtract B=g.BB CB=e.CB T=0");
            Assert.Equal("Boolean Success.", d.Out("s.I")[0]);
            Assert.Single(d.Out("s.B"));
            Assert.Equal(d.Out("g.BB")[0].ToString(), d.Out("off.B")[0].ToString());
            Assert.Equal(new[] { "The input Tolerance should be larger than 0." }, d.Messages("bad", Error));
            d.Run("draw s", "draw off");
            Assert.Contains("material Steel", d.Output.ToString());
            Assert.Contains("draw BrepWires", d.Output.ToString());
        }

        [Fact]
        public void AnnotationLinear_MeasuresTheBoxInFrontAndTopViews()
        {
            // The component is used under this name. D sets the decimals and U only the suffix, so
            // with D=0 88.8 becomes 89 and is labelled cm without rescaling.
            var d = new Def(Body, "a = 正交标注 G=g.BB H=10", "z = 正交标注 G=g.BB D=0 U=\"cm\"", "bad = 正交标注 G=g.BB D=11");
            var box = One<Brep>(d, "g.BB").GetBoundingBox(true);
            Assert.Equal(new object[] { Math.Round(box.Max.X - box.Min.X, 1), Math.Round(box.Max.Y - box.Min.Y, 1), 225.0 }, d.Out("a.V"));
            Assert.Equal(new[] { "88.8mm", "225mm" }, All<Rhino.Display.Text3d>(d, "a.TF").Select(t => t.Text));
            Assert.All(All<Rhino.Display.Text3d>(d, "a.TT"), t => Assert.Equal(10, t.Height));
            Assert.Equal(6, d.Out("a.LF").Length);
            Assert.Equal(new[] { "89cm", "225cm" }, All<Rhino.Display.Text3d>(d, "z.TF").Select(t => t.Text));
            Assert.Single(d.Messages("bad", GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void BitmapTransparency_AndTextureClamp()
        {
            string png = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dm-section-grad.png");
            // This is an 8 by 6 opaque gradient with red x × 30, green y × 40 and blue 100, so
            // pixel (3,2) is (90, 80, 100).
            using (var b = new Bitmap(8, 6)) { for (int x = 0; x < 8; x++) for (int y = 0; y < 6; y++) b.SetPixel(x, y, Color.FromArgb(x * 30, y * 40, 100)); b.Save(png); }
            var d = new Def("b = BmpRead P=\"" + png + "\"", Body, "t = BmpTrans B=b.B T=0.25", "o = BmpTrans B=b.B T=0.25 R=false",
                "c = BmpTexClaOB S=g.BB B*=b.B PU=0.2", "n = BmpTexClaOB S=g.BB");
            var t = One<DM_Bitmap>(d, "t.B").Bmp;
            // T=0.25 gives alpha 255 × 0.25 = 63.75, rounded to 64, while the colour channels
            // stay.
            Assert.Equal(64, t.GetPixel(3, 2).A);
            Assert.Equal(Color.FromArgb(64, 90, 80, 100), t.GetPixel(3, 2));
            // With R=false, the same bitmap object comes through, not a copy.
            Assert.Same(d.Out("b.B")[0], d.Out("o.B")[0]);
            One<Brep>(d, "g.BB").Faces[0].GetSurfaceSize(out double w, out double h);
            var c = One<Bitmap>(d, "c.B");
            // The size is the face's surface size times PU, rounded per side. n, with no bitmap,
            // yields a single null.
            Assert.Equal(new Size((int)Math.Round(w * 0.2), (int)Math.Round(h * 0.2)), c.Size);
            Assert.Null(d.Out("n.B").Single());
        }

        [Fact]
        public void BrepFaceTools_FlipShrinkAndSplitAtKinks()
        {
            var plain = One<Brep>(new Def(Body), "g.BB").Faces[0];
            // A point at 30 percent of U and 60 percent of V is sampled on a face from a separate
            // Def, to compare normals later.
            double u0 = plain.Domain(0).ParameterAt(0.3), v0 = plain.Domain(1).ParameterAt(0.6);
            Point3d at = plain.PointAt(u0, v0);
            var d = new Def("a = PNCreate R=10 S=4 N=2 D=1", "s = \"S: Curve\" C=a.Crv P={0,0,0} S=4 D=3", "l = BFLoft Cs=s.Cu Dv=2",
                "k = BSKG1 B=l.S", Body, "f = BF B=g.BB", "r = BF B=f.B A=true", "n = BS B=g.BJ");
            Assert.Equal(4, One<Brep>(d, "k.B").Faces.Count);
            var face = One<Brep>(d, "r.B").Faces[0];
            Assert.False(face.OrientationIsReversed);
            face.ClosestPoint(at, out double u, out double v);
            // A dot product below -0.99 means the normals at the matching spot point nearly
            // opposite, though r's face reports no reversed orientation.
            Assert.True(face.NormalAt(u, v) * plain.NormalAt(u0, v0) < -0.99);
            Assert.True(One<bool>(d, "n.R"));
            Assert.True(One<Brep>(d, "n.B").IsSolid);
        }
    }
}
