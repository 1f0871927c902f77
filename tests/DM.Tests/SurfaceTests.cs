/*
 * Exercises the plug-in's surface components by building small definitions from text lines, each
 * naming an instance, its component nickname and its inputs, and then reading back the outputs and
 * runtime messages. The shared Surfaces lines are placed first in every definition made through
 * With, so later lines can wire to s, f and g by name. B and N turn a wire's first output into a
 * Brep or into the Nurbs surface of its first face, while OutAt, Errors and Warnings read an
 * output by position or the messages at one level. Each test builds its own definition and
 * compares evaluated geometry within tolerances.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace DM.Tests
{
    /// <summary>The surface jobs, on surfaces lofted from curves made by the plug-in's own components.</summary>
    public class SurfaceTests
    {
        // s: a wavy loft of three curves (V degree 2); f: a flat 10 x 8 loft in world XY; g: a flat loft beside f
        private static readonly string[] Surfaces =
        {
            "c1 = CMP P=[{0,0,0};{2,0,1};{4,0,0}] M={10,0,0} D=3",
            "c2 = CMP P=[{0,5,0};{2,5,2};{4,5,1}] M={10,0,0} D=3",
            "c3 = CMP P=[{0,10,0};{2,10,1};{4,10,0}] M={10,0,0} D=3",
            "s = BFLoft Cs=c1.C Cs=c2.C Cs=c3.C Dv=2",
            "l1 = CMP P=[{-5,0,0};{-2,0,0}]", "l2 = CMP P=[{-5,8,0};{-2,8,0}]", "f = BFLoft Cs=l1.C Cs=l2.C Dv=1",
            "m1 = CMP P=[{-5,12,0};{-2,12,0}]", "m2 = CMP P=[{-5,20,0};{-2,20,0}]", "g = BFLoft Cs=m1.C Cs=m2.C Dv=1",
        };

        /// <summary>
        /// The shared surface lines go first so the extra lines can refer to s, f, g and the curves
        /// they were lofted from.
        /// </summary>
        private static Def With(params string[] lines) => new Def(Surfaces.Concat(lines).ToArray());
        /// <summary>
        /// Casts the first item on the wire; this throws if the wire is empty or holds something
        /// other than a Brep.
        /// </summary>
        private static Brep B(Def d, string wire) => (Brep)d.Out(wire)[0];
        /// <summary>
        /// Only the first face is converted, which covers the single-face lofts these tests make.
        /// </summary>
        private static NurbsSurface N(Def d, string wire) => B(d, wire).Faces[0].ToNurbsSurface();
        /// <summary>
        /// Reads an output by index rather than by name, flattening all of its branches and
        /// unwrapping each goo to its plain value through ScriptVariable; used for outputs
        /// addressed as 4 or 27.
        /// </summary>
        private static object[] OutAt(Def d, string id, int output) => d[id].Params.Output[output].VolatileData.AllGoo.Select(g => g.ScriptVariable()).ToArray();
        private static string[] Errors(Def d, string id) => d.Messages(id, GH_RuntimeMessageLevel.Error);
        private static string[] Warnings(Def d, string id) => d.Messages(id, GH_RuntimeMessageLevel.Warning);
        /// <summary>
        /// Takes the highest Z over the control points, not over evaluated points; for a flat face
        /// in world XY it is 0.
        /// </summary>
        private static double MaxZ(NurbsSurface n) => Enumerable.Range(0, n.Points.CountU).SelectMany(i => Enumerable.Range(0, n.Points.CountV).Select(j => n.Points.GetControlPoint(i, j).Location.Z)).Max();

        /// <summary>A 40 x 30 grey image, white in a disc at its centre, black at its rim.</summary>
        private static string Dome()
        {
            // Uses a fixed name in the temp folder, so each call overwrites the previous image.
            string path = Path.Combine(Path.GetTempPath(), "dm-surface-dome.png");
            using (var bmp = new Bitmap(40, 30))
            {
                for (int x = 0; x < 40; x++)
                    for (int y = 0; y < 30; y++) { int v = Math.Max(0, 255 - (int)(14 * Math.Sqrt((x - 20) * (x - 20) + (y - 15) * (y - 15)))); bmp.SetPixel(x, y, Color.FromArgb(v, v, v)); }
                // Written as PNG so the BmpRead lines in the relief tests can load it from the
                // returned path.
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void Loft_LoftsTheCurvesAtTheDegree()
        {
            // one lofts a single curve and bad feeds a curve where a surface is expected; each
            // should raise exactly one error.
            var d = With("deg = SrfDeg S=s.S", "fd = SrfDeg S=f.S", "one = BFLoft Cs=c1.C", "bad = SrfDeg S=c1.C");
            // Three curves at D=3 with Dv=2 give U degree 3 and V degree 2, while the two-line
            // loft f with Dv=1 has V degree 1.
            Assert.Equal(new object[] { 3, 2 }, new[] { d.Out("deg.U")[0], d.Out("deg.V")[0] });
            Assert.Equal(new object[] { 3, 1 }, new[] { d.Out("fd.U")[0], d.Out("fd.V")[0] });
            var n = N(d, "s.S");
            // The loft begins at c1's first point, and at the far V end it lies on c3 at y = 10.
            Assert.Equal(new Point3d(0, 0, 0), n.PointAt(n.Domain(0).T0, n.Domain(1).T0));
            Assert.Equal(10, n.PointAt(n.Domain(0).T0, n.Domain(1).T1).Y, 9);
            Assert.Single(Errors(d, "one"));
            Assert.Single(Errors(d, "bad"));
        }

        [Fact]
        public void SurfacePoints_GivesControlOrGrevillePointsPerRow()
        {
            // G=true asks for Greville points instead of control points.
            var d = With("cp = BFPts S=s.S", "gp = BFPts S=s.S G=true");
            var cp = d.Out("cp.P").Cast<Point3d>().ToArray(); var gp = d.Out("gp.P").Cast<Point3d>().ToArray();
            // s gives 15 points in 3 branches.
            Assert.Equal(15, cp.Length);
            Assert.Equal(3, d["cp"].Params.Output[0].VolatileData.PathCount);
            Assert.Equal(cp.Length, gp.Length);
            // The corner Greville point coincides with the corner control point, while the next
            // one differs, which tells the two modes apart.
            Assert.Equal(cp[0], gp[0]);
            Assert.NotEqual(cp[1], gp[1]);
        }

        [Fact]
        public void ConstructingCurves_AndRecreateFromCurves_RebuildTheSurface()
        {
            // cc extracts curves from s, and rc rebuilds a surface from them; its V degree should
            // match s's Dv=2.
            var d = With("cc = CC S=s.S", "rc = BFRC S=s.S C=cc.C", "deg = SrfDeg S=rc.S");
            var curves = d.Out("cc.C").Cast<Curve>().ToArray();
            Assert.Equal(3, curves.Length);
            // The third curve starts where c3 does, at {0,10,0}.
            Assert.Equal(new Point3d(0, 10, 0), curves[2].PointAtStart);
            Assert.Equal(2, d.Out("deg.V")[0]);
            var a = N(d, "s.S"); var b = N(d, "rc.S");
            // The rebuilt surface matches s at the interior parameter pair (0.3, 0.6) to within
            // 1e-9.
            Assert.True(a.PointAt(0.3, 0.6).DistanceTo(b.PointAt(0.3, 0.6)) < 1e-9);
        }

        [Fact]
        public void RecreateFromPoints_MovesTheSurfaceToNewPoints_AndRejectsAPlainBrep()
        {
            // r starts with a single dummy point so its inputs can be replaced below; bad passes
            // the plain surface through the RENRITIA input and expects one error.
            var d = With("cp = BFPts S=s.S", "r = BFRP Pt=[{0,0,0}]", "bad = BFRP RENRITIA=s.S Pt=[{0,0,0}]");
            // Raises each control point of s by 1 in z.
            var moved = d.Out("cp.P").Cast<Point3d>().Select(p => p + new Vector3d(0, 0, 1)).Cast<object>().ToArray();
            var r = d["r"];
            ((Grasshopper.Kernel.Parameters.Param_GenericObject)r.Params.Input[0]).SetPersistentData(new RENRITIA.DM_Brep(B(d, "s.S"), false));
            ((Grasshopper.Kernel.Parameters.Param_Point)r.Params.Input[1]).SetPersistentData(moved);
            // Expiring without recompute and then running makes r solve again with the persistent
            // data set above.
            r.ExpireSolution(false); d.Run("solve");
            var curves = d.Out("r.C").Cast<Curve>().ToArray();
            Assert.Equal(3, curves.Length);
            // The middle row's first point moves from {0,5,0} up to {0,5,1}.
            Assert.Equal(new Point3d(0, 5, 1), curves[1].PointAtStart);
            Assert.Single(Errors(d, "bad"));
        }

        [Fact]
        public void RecreateFromGrevillePoints_LoftsTheMovedRows()
        {
            var d = With("gp = BFPts S=s.S G=true", "r = BFRP Pt=[{0,0,0}]");
            var moved = d.Out("gp.P").Cast<Point3d>().Select(p => p + new Vector3d(0, 0, 2)).Cast<object>().ToArray();
            var r = d["r"];
            ((Grasshopper.Kernel.Parameters.Param_GenericObject)r.Params.Input[0]).SetPersistentData(new RENRITIA.DM_Brep(B(d, "s.S"), true));
            ((Grasshopper.Kernel.Parameters.Param_Point)r.Params.Input[1]).SetPersistentData(moved);
            r.ExpireSolution(false); d.Run("solve");
            var a = N(d, "s.S"); var b = N(d, "r.B");
            // Every Greville point was raised by 2, and the rebuilt surface sits 2 higher at the
            // interior point (0.4, 0.5), to 6 decimals.
            Assert.Equal(2, a.PointAt(0.4, 0.5).DistanceTo(b.PointAt(0.4, 0.5)), 6);
        }

        [Fact]
        public void SwapUV_TransposesTheSurface()
        {
            // R=false switches the swap off, so off keeps f's degrees while sw reverses them.
            var d = With("sw = U<>V S=f.S", "deg = SrfDeg S=sw.S", "off = U<>V S=f.S R=false", "od = SrfDeg S=off.S");
            Assert.Equal(new object[] { 1, 3 }, new[] { d.Out("deg.U")[0], d.Out("deg.V")[0] });
            Assert.Equal(new object[] { 3, 1 }, new[] { d.Out("od.U")[0], d.Out("od.V")[0] });
            var a = N(d, "f.S"); var b = N(d, "sw.S");
            // The swapped surface evaluated at (0.7, 0.2) matches f at (0.2, 0.7).
            Assert.True(a.PointAt(0.2, 0.7).DistanceTo(b.PointAt(0.7, 0.2)) < 1e-9);
        }

        [Fact]
        public void Offset_MovesTheFaceAlongItsNormal_AndChecksTheTolerance()
        {
            // bad keeps the default distance but gives a tolerance of -1.
            var d = With("o = BFOffset 0=f.S D=0.5", "b = BFOffset 0=f.S D=0.5 B=true", "bad = BFOffset 0=f.S T=-1");
            var bb = B(d, "o.B").GetBoundingBox(true);
            // f lies at z = 0, so an offset of 0.5 along its normal gives a flat face at z = 0.5
            // or -0.5; Abs accepts either normal direction.
            Assert.Equal(0.5, Math.Abs(bb.Min.Z), 9);
            Assert.Equal(bb.Min.Z, bb.Max.Z, 9);
            Assert.Equal(2, B(d, "b.B").Faces.Count);
            Assert.Equal(new[] { "The input Tolerance should be larger than 0." }, Errors(d, "bad"));
        }

        [Fact]
        public void Bridge_AndJoin_JoinTheTwoSurfacesThroughABridge()
        {
            // f ends at y = 8 and g starts at y = 12, so the bridge crosses the 4-unit gap between
            // them; bad and badj each set T=0.
            var d = With("br = BBridge BA=f.S BB=g.S R=true", "j = BFJoin B=br.Bs", "apart = BFJoin B=f.S B=g.S", "bad = BBridge BA=f.S BB=g.S T=0", "badj = BFJoin B=f.S T=0");
            // br returns three separate breps and one joined brep with three faces.
            Assert.Equal(3, d.Out("br.Bs").Length);
            Assert.Equal(3, B(d, "br.BJ").Faces.Count);
            Assert.Equal(8, ((Curve)d.Out("br.CA")[0]).PointAtStart.Y, 9);
            Assert.Equal(12, ((Curve)d.Out("br.CB")[0]).PointAtStart.Y, 9);
            Assert.Equal(3, B(d, "j.B").Faces.Count);
            Assert.Equal(new object[] { "False" }, d.Out("j.C"));
            // f and g lie 4 units apart, so joining them alone gives both back unjoined.
            Assert.Equal(2, d.Out("apart.B").Length);
            Assert.Single(Errors(d, "bad"));
            Assert.Single(Errors(d, "badj"));
        }

        [Fact]
        public void Edge2D_ProjectsTheEdgesOntoThePlane()
        {
            var d = With("e = BEdge2D B=s.S");
            var edges = d.Out("e.E").Cast<Curve>().ToArray();
            // A single-face loft has four edges, and each projected copy has a maximum Z of 0.
            Assert.Equal(4, edges.Length);
            Assert.All(edges, c => Assert.Equal(0, c.GetBoundingBox(true).Max.Z, 9));
            Assert.Equal(4, d.Out("e.C").Length);
        }

        [Fact]
        public void SplitIso_CutsOutTheParameterRectangles()
        {
            // Index i pairs LLx[i], LLy[i], URx[i] and URy[i] into one rectangle; odd gives LLy
            // one value too few and yields no surfaces.
            var d = With("i = SrfSplitIso S=s.S LLx=[0.1;0.5] LLy=[0.1;0.1] URx=[0.3;0.9] URy=[0.6;0.4]",
                "odd = SrfSplitIso S=s.S LLx=[0.1;0.5] LLy=[0.1] URx=[0.3;0.9] URy=[0.6;0.4]", "bad = SrfSplitIso S=s.S LLx=0 LLy=0 URx=1 URy=1 T=0");
            var s = N(d, "s.S"); var parts = d.Out("i.S").Cast<Brep>().Select(b => b.Faces[0].ToNurbsSurface()).ToArray();
            Assert.Equal(2, parts.Length);
            // A part's lower-left corner equals s at (0.1, 0.1), and the second part's upper-right
            // corner equals s at (0.9, 0.4).
            Assert.True(s.PointAt(0.1, 0.1).DistanceTo(parts[0].PointAt(parts[0].Domain(0).T0, parts[0].Domain(1).T0)) < 1e-9);
            Assert.True(s.PointAt(0.9, 0.4).DistanceTo(parts[1].PointAt(parts[1].Domain(0).T1, parts[1].Domain(1).T1)) < 1e-9);
            Assert.Single(d.Out("i.L"));
            Assert.Empty(d.Out("odd.S"));
            Assert.Single(Errors(d, "bad"));
        }

        [Fact]
        public void TrimSelfIntersection_KeepsASurfaceThatDoesNotCrossItself()
        {
            // s does not cross itself, so t returns one brep, no curves and one remark.
            var d = With("t = TrimSelf S=s.S");
            Assert.Single(d.Out("t.B"));
            Assert.Empty(d.Out("t.C"));
            Assert.Single(d.Messages("t", GH_RuntimeMessageLevel.Remark));
        }

        [Fact]
        public void Relax_MovesCrowdedPoints_OnlyWhenRun()
        {
            // z folds back on itself along U (its control rows run x = 0, 4, 1)
            var z = Enumerable.Range(0, 3).Select(i => $"z{i} = CMP P=[{{0,{5 * i},0}};{{4,{5 * i},0.2}};{{1,{5 * i},0.4}}] M={{0,0,-10}} D=3").ToList();
            z.Add("z = BFLoft Cs=z0.C Cs=z1.C Cs=z2.C Dv=2");
            // The nickname is used as it stands; off leaves out Run, and bad sets T=0 with
            // Run=true.
            var d = With(z.Concat(new[] { "r = 曲面放松 S=z.S D=1 Run=true", "off = 曲面放松 S=z.S D=1", "bad = 曲面放松 S=z.S T=0 Run=true" }).ToArray());
            var a = N(d, "z.S"); var b = N(d, "r.S"); var c = N(d, "off.S");
            // With Run=true the second control point of the first row moves more than 0.1, while
            // off leaves it exactly in place.
            Assert.True(a.Points.GetControlPoint(1, 0).Location.DistanceTo(b.Points.GetControlPoint(1, 0).Location) > 0.1);
            Assert.Equal(a.Points.GetControlPoint(1, 0).Location, c.Points.GetControlPoint(1, 0).Location);
            Assert.Single(Errors(d, "bad"));
        }

        [Fact]
        public void Protrude_RaisesADomeFromAClosedCurve()
        {
            // pn makes a closed curve from R=5 and S=6; bad asks for N=0 and expects one error.
            var d = With("pn = PNCreate R=5 S=6", "p = BrepProtrude P={0,0,0} C=pn.Crv N=3 H=2", "bad = BrepProtrude P={0,0,0} C=pn.Crv N=0");
            var bb = B(d, "p.BJ").GetBoundingBox(true);
            // The dome rises from z = 0 to the height H=2.
            Assert.Equal(2, bb.Max.Z, 6);
            Assert.Equal(0, bb.Min.Z, 6);
            Assert.Equal(4, d.Out("p.Cs").Length);
            Assert.Single(d.Out("p.BnC"));
            Assert.Single(Errors(d, "bad"));
        }

        [Fact]
        public void LoftEX_LoftsPlanarSectionsAlongTheMajorCurve()
        {
            // Three planes at z = 0, 5 and 10 with radii 5, 4 and 6; bad has only one plane and
            // expects two errors.
            var d = With("pn = PNCreate P=[{0,0,0};{0,0,5};{0,0,10}] R=[5;4;6] S=6", "l = BFLoftEX P=pn.BP C=pn.Crv I=1 S=8 D=3",
                "bad = BFLoftEX P=[{0,0,0}] C=pn.Crv");
            var bb = B(d, "l.B").GetBoundingBox(true);
            Assert.Equal(0, bb.Min.Z, 6);
            Assert.Equal(10, bb.Max.Z, 6);
            Assert.Equal(3, d.Out("l.C").Length);
            // each section goes back to its own plane
            Assert.Equal(new[] { 0.0, 5.0, 10.0 }, d.Out("l.C").Cast<Curve>().Select(c => Math.Round(c.PointAtStart.Z, 6)));
            Assert.Equal(2, Errors(d, "bad").Length);
        }

        [Fact]
        public void PipeCornerClean_RebuildsAPipeThatCrossesItselfAtItsCorners()
        {
            // a U-shaped rail in world XY; circles of radius 4 in vertical planes across it (planes from trapezoids)
            var lines = new List<string> { "rail = CMP P=[{-10,10,0};{-10,0,0}] D=1" }; var src = new List<string>(); double q = Math.Sqrt(0.5);
            // Each tuple holds a station point (x, y) and the tangent (tx, ty) there.
            var st = new[] { (-10.0, 10.0, 0.0, -1.0), (-10, 6, 0, -1), (-10, 2, 0, -1), (-10, 0, q, -q), (-8, 0, 1, 0), (-3, 0, 1, 0), (3, 0, 1, 0), (8, 0, 1, 0), (10, 0, q, q), (10, 2, 0, 1), (10, 6, 0, 1), (10, 10, 0, 1) };
            for (int i = 0; i < st.Length; i++)
            {
                // P shifts the station by s * 0.01 along (ty, -tx), the tangent turned a quarter
                // turn in XY, at z = 1, so each two-point segment runs across the tangent;
                // Invariant keeps '.' as the decimal separator in any culture.
                var (x, y, tx, ty) = st[i]; string P(double s) => FormattableString.Invariant($"{{{x + s * ty * 0.01},{y - s * tx * 0.01},1}}");
                // Each segment becomes a plane through CPl, and that plane is added as one P input
                // of pn.
                lines.Add($"t{i} = CMP P=[{P(1)};{P(-1)}] M={{0,0,0}} D=1"); lines.Add($"p{i} = CPl C=t{i}.C"); src.Add($"P=p{i}.P");
            }
            lines.Add("pn = PNCreate " + string.Join(" ", src) + " R=4");
            lines.AddRange(new[] { "pipe = BFLoft Cs=pn.Cir Dv=3", "c = BFPipeCornerClean C=rail.C S=pipe.S", "ring = PNCreate R=5", "bad = BFPipeCornerClean C=ring.Crv S=pipe.S" });
            var d = new Def(lines.ToArray());
            // Output 4 is true for the pipe built on the rail, while bad, built on a closed ring,
            // reports false and one warning.
            Assert.Equal(new object[] { true }, OutAt(d, "c", 4));
            Assert.Equal(12, d.Out("c.F").Length);
            Assert.Equal(2, d.Out("c.P").Length);
            // c returns a brep object distinct from the lofted pipe.
            Assert.NotSame(B(d, "pipe.S"), B(d, "c.B"));
            Assert.Equal(new object[] { false }, OutAt(d, "bad", 4));
            Assert.Single(Warnings(d, "bad"));
        }

        [Fact]
        public void DraftAngle_FindsWallsThatScratchOrBlock()
        {
            // w is a vertical wall in the plane y = 0; bend adds a third section below f, at z =
            // -3; mix passes the wall before f.
            var d = With("w1 = CMP P=[{-5,0,0};{-2,0,0}]", "w2 = CMP P=[{-5,0,5};{-2,0,5}]", "w = BFLoft Cs=w1.C Cs=w2.C Dv=1",
                "scratch = BFDraftAngle F=w.S", "block = BFDraftAngle F=w.S A=5", "ok = BFDraftAngle F=f.S", "ok2 = BFDraftAngle F=f.S R=true",
                "b3 = CMP P=[{-5,7.5,-3};{-2,7.5,-3}]", "bend = BFLoft Cs=l1.C Cs=l2.C Cs=b3.C Dv=2", "edge = BFDraftAngle F=bend.S", "mix = BFDraftAngle F=w.S F=f.S R=true");
            // A vertical wall at the default angle is reported as scratching, with one draft value
            // of 0 per entry in F.
            Assert.Equal(new object[] { "Scratch" }, d.Out("scratch.I"));
            Assert.Equal(d.Out("scratch.D").Length, d.Out("scratch.F").Length);
            Assert.All(d.Out("scratch.D"), a => Assert.Equal(0.0, (double)a, 9));
            // Asking for A=5 turns the same wall into one that cannot be pulled out.
            Assert.Equal(new object[] { "Cannot pull out" }, d.Out("block.I"));
            // Sorting puts OK first, so the test only needs one of f and f with R=true to give OK
            // and the other Cannot pull out.
            Assert.Equal(new[] { "OK", "Cannot pull out" }, new[] { d.Out("ok.I")[0], d.Out("ok2.I")[0] }.Cast<string>().OrderByDescending(x => x == "OK").ToArray());
            // A face that curls under only at its far edge, and a scratching wall listed before a blocked face.
            Assert.Equal(new object[] { "Cannot pull out" }, d.Out("edge.I"));
            Assert.Equal(new object[] { "Cannot pull out" }, d.Out("mix.I"));
        }

        [Fact]
        public void DiamondPavilion_WithoutALicence_DoesNotRun()
        {
            // No L input is wired, so the component stops at the failed-collection warning and
            // gives no Pavilion output.
            var d = With("pn = PNCreate P=[{0,0,0};{0,0,5}] R=5 S=6", "t = BFLoft Cs=pn.Cir Dv=1", "dp = BFDiamond S=t.S");
            Assert.Equal(new[] { "Input parameter L failed to collect data" }, Warnings(d, "dp"));
            Assert.Empty(d.Out("dp.Pavilion"));
        }

        [Fact]
        public void Relief_LiftsTheSurfaceByBrightness_InDemoMode()
        {
            // The image path is quoted inside the P input.
            string img = "b = BmpRead P=\"" + Dome() + "\"";
            // none has no inputs, off leaves out R, trim relieves a flat protruded face, split
            // also sets input 26, and rv uses a tube whose u and v were swapped.
            var d = With(img, "r = BFRelief 0=f.S B=b.B R=true WH=1 De=3 AI=false", "r3 = BFReliefOBBB 0=f.S B=b.B R=true WH=1 De=3",
                "none = BFRelief", "off = BFRelief 0=f.S B=b.B", "pn = PNCreate R=5 S=6", "flat = BrepProtrude P={0,0,0} C=pn.Crv H=0", "trim = BFRelief 0=flat.BJ B=b.B R=true De=2",
                "split = BFRelief 0=flat.BJ B=b.B R=true De=2 26=true",
                "pc = PNCreate P=[{0,0,0};{0,0,5}] R=5 S=6", "tube = BFLoft Cs=pc.Cir Dv=1", "tv = U<>V S=tube.S", "rv = BFRelief 0=tv.S B=b.B R=true WH=1 De=1 AI=false");
            var n = N(d, "r.S"); var u = n.Domain(0); var v = n.Domain(1);
            // The white centre lifts the middle to between 0.8 and 1 with WH=1, while the black
            // corner stays at 0 to two decimals.
            Assert.InRange(n.PointAt(u.Mid, v.Mid).Z, 0.8, 1);
            Assert.Equal(0, n.PointAt(u.T0, v.T0).Z, 2);
            Assert.True(MaxZ(N(d, "r3.S")) > 0.1);
            Assert.Contains(Warnings(d, "r"), w => w.Contains("DEMO"));
            Assert.Contains(Warnings(d, "r3"), w => w.Contains("DEMO"));
            // Skip(1) drops the first warning; each remaining warning is compared by its text
            // after the character '。'.
            Assert.Equal(new[] { "No surface input.", "No bitmap input", "Relief is OFF." }, Warnings(d, "none").Skip(1).Select(w => w.Substring(w.IndexOf('。') + 1)));
            // Without R=true the relief lifts no control point above 0.
            Assert.Equal(0, MaxZ(N(d, "off.S")), 9);
            Assert.Single(d.Out("trim.E"));
            Assert.Empty(d.Out("trim.H"));
            Assert.True(MaxZ(N(d, "trim.S")) > 0.1);
            // Split along the trimmed face's edge projected onto the relief: its inside and the rest.
            Assert.Equal(2, OutAt(d, "split", 27).Length);
            // A surface closed in v keeps its u and v.
            Assert.True(N(d, "tv.S").IsClosed(1) && N(d, "rv.S").IsClosed(1) && !N(d, "rv.S").IsClosed(0));
        }

        [Fact]
        public void OlderReliefs_WithoutALicence_DoNotRun()
        {
            // Neither older relief is given L, so each gives only the failed-collection warning.
            var d = With("b = BmpRead P=\"" + Dome() + "\"", "r1 = BF->BmpOB S=f.S B=b.B", "r2 = BFReliefOBB S=f.S B=b.B");
            Assert.Equal(new[] { "Input parameter L failed to collect data" }, Warnings(d, "r1"));
            Assert.Equal(new[] { "Input parameter L failed to collect data" }, Warnings(d, "r2"));
            Assert.Empty(d.Out("r2.S"));
        }
    }
}
