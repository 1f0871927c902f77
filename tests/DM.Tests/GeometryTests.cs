/*
 * Covers the curve, point, mesh, brep and utility components, each test building a small
 * definition and checking outputs numerically. A 10x20x30 box centred on the world origin, with
 * its base at Z 0, is the shared input for most mesh, brep and utility tests. "bad" components
 * check that a bad tolerance or input gives an error. The helpers read one output item as a type,
 * take its accurate bounding box and check that two points agree within 1e-9.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Xunit;

namespace DM.Tests
{
    public class GeometryTests
    {
        private const string Box = "bx = BoxOnPln X=10 Y=20 Z=30";
        /// <summary>
        /// Single throws unless the output holds exactly one item.
        /// </summary>
        private static T One<T>(Def d, string wire) => (T)d.Out(wire).Single();
        private static BoundingBox BBox(Def d, string wire) => One<GeometryBase>(d, wire).GetBoundingBox(true);
        private static bool Errors(Def d, string id) => d.Messages(id, GH_RuntimeMessageLevel.Error).Length > 0;
        private static void Near(Point3d expected, Point3d actual) => Assert.True(expected.DistanceTo(actual) < 1e-9, expected + " != " + actual);

        // ---- curves ----

        [Fact]
        public void CurveByMirrorPts_AppendsMirroredPointsInReverse()
        {
            // (3,0,0), (2,1,0) and (1,1,0) gain their mirror images in reverse: (-1,1,0), (-2,1,0)
            // and (-3,0,0).
            var d = new Def("m = CMP P=[{3,0,0};{2,1,0};{1,1,0}] D=3");
            Assert.Equal(new Point3d(-3, 0, 0), d.Out("m.P").Cast<Point3d>().Last());
            var c = One<Curve>(d, "m.C");
            Assert.Equal(3, c.Degree);
            Assert.Equal(-3, c.PointAtEnd.X, 9);
        }

        [Fact]
        public void CurvePolygonCustomSeg_JoinsRotatedSegments_AndRejectsNonPlanarCurve()
        {
            // "bad" feeds a spiral, which is not planar. "t" uses the plane of a mirrored curve
            // drawn in the YZ plane.
            var d = new Def("m = CMP P=[{3,0,0};{2,1,0};{1,1,0}]", "p = PCS R=10 S=5 C=m.C", "sp = Spiral R0=5 R1=10 L=20 N=4", "bad = PCS C=sp.C",
                "y = CMP P=[{0,3,0};{0,2,1};{0,1,1}]", "yz = CPl C=y.C", "t = PCS P=yz.P R=10 S=5 C=m.C");
            Assert.Equal("Closed curve", d.Out("p.R")[0]);
            Assert.True(One<Curve>(d, "p.C").IsClosed);
            // On a plane standing upright the polygon lies in that plane, around its origin.
            var tilted = One<Curve>(d, "t.C").GetBoundingBox(true);
            Assert.True(One<Curve>(d, "t.C").IsClosed);
            // Both X bounds are 0, so the whole polygon lies in the upright YZ plane.
            Assert.Equal(0, tilted.Min.X, 6);
            Assert.Equal(0, tilted.Max.X, 6);
            Assert.True(tilted.Center.DistanceTo(One<Plane>(d, "yz.P").Origin) < 3);
            // The input curve still runs from (3,0,0) to (-3,0,0), a distance of 6.
            Assert.Equal(6, One<Curve>(d, "m.C").PointAtEnd.DistanceTo(One<Curve>(d, "m.C").PointAtStart), 9); // the input is not changed
            Assert.True(Errors(d, "bad"));
        }

        [Fact]
        public void CurveSpiral_RisesFromInnerRadius_AndRejectsNegativeRadius()
        {
            var d = new Def("s = Spiral R0=5 R1=10 L=20 N=4", "bad = Spiral R0=-1");
            var c = (NurbsCurve)One<Curve>(d, "s.C");
            // The spiral starts at radius R0 on the X axis and ends below the full height L=20.
            Assert.Equal(new Point3d(5, 0, 0), c.PointAtStart);
            Assert.True(c.PointAtEnd.Z > 15 && c.PointAtEnd.Z < 20);
            Assert.True(Errors(d, "bad"));
        }

        [Fact]
        public void CurvePolygonNurbsCreate_ScalesToDiameter_AndWarnsOnNonPositiveRadius()
        {
            var d = new Def("p = PNCreate R=[10;20] S=[4;6]", "bad = PNCreate R=-1");
            var crvs = d.Out("p.Crv").Cast<Curve>().ToArray();
            // Radii 10 and 20 give X widths of 20 and 40, so R is a radius and the curves are
            // scaled to twice it.
            Assert.Equal(new[] { 20.0, 40.0 }, crvs.Select(c => Math.Round(c.GetBoundingBox(true).Diagonal.X, 6)));
            Assert.True(crvs.All(c => c.IsClosed));
            // The second circle has radius 20, the second R.
            Assert.Equal(20.0, ((Circle)d.Out("p.Cir")[1]).Radius);
            Assert.Single(d.Messages("bad", GH_RuntimeMessageLevel.Warning));
            // R=-1 only warns, and no curve comes out.
            Assert.Empty(d.Out("bad.Crv"));
            // A custom pentagon keeps all its sides, the one after the last kink too: 5 corners and the closing point.
            var c = new Def("m = CMP P=[{3,0,0};{2,1,0};{1,1,0}]", "p = PCS R=10 S=5 C=m.C", "n = PNCreate C*=p.C N=2 D=1");
            // D=1 makes a polyline: five corners plus the closing point.
            Assert.Equal(6, ((NurbsCurve)c.Out("n.Crv")[0]).Points.Count);
        }

        [Fact]
        public void CurvePlane_IsTheCurvesOwnPlane()
        {
            var d = new Def("p = PNCreate R=10 P={0,0,5}", "c = CPl C=p.Crv");
            var pl = One<Plane>(d, "c.P");
            Assert.Equal(5, pl.OriginZ, 6);
            // Its normal may point up or down, so only the absolute value is checked.
            Assert.Equal(1, Math.Abs(pl.ZAxis.Z), 6);
        }

        [Fact]
        public void CurvePoints_GivesControlOrGrevillePoints()
        {
            var d = new Def("p = PNCreate R=10 S=4", "c = CPt C=p.Crv", "g = CPt C=p.Crv G=true");
            Assert.Equal(31, d.Out("c.Pts").Length); // periodic: 20 points and 11 wrapped
            var g = d.Out("g.Pts").Cast<Point3d>().ToArray();
            Assert.Equal(20, g.Length);
            // The Greville points are all distinct, with no wrapped duplicates.
            Assert.Equal(20, g.Distinct().Count());
            // Gp records that the points given out were Greville points.
            Assert.True(One<RENRITIA.DM_Curve>(d, "g.DM_C").Gp);
        }

        [Fact]
        public void CurveRecreateByPoints_FollowsMovedGrevillePoints()
        {
            // PtMove lifts every Greville point by 2 in Z. "few" gives one point, where the curve
            // has 20.
            var d = new Def("p = PNCreate R=10 S=4", "g = CPt C=p.Crv G=true", "m = PtMove P=g.Pts N=1 L=1 X=0 Y=0 Z=2", "r = CRP DM_C=g.DM_C Pts=m.P", "few = CRP DM_C=g.DM_C Pts=[{0,0,0}]");
            var bb = BBox(d, "r.C");
            // A curve rebuilt from the lifted points lies flat at Z 2.
            Assert.Equal(2, bb.Min.Z, 6);
            Assert.Equal(2, bb.Max.Z, 6);
            Assert.Empty(d.Out("few.C")); // the point count must match
        }

        [Fact]
        public void CurveMoveSeamCutPln_PutsSeamOnThePlane_AndRejectsOpenCurve()
        {
            var d = new Def("p = PNCreate R=[10;12] S=4", "s = SeamCP C=p.Crv", "sp = Spiral", "bad = SeamCP C=sp.C");
            Assert.Equal("移动成功。", d.Out("s.I")[0]);
            // The plane here is the XZ plane at the origin, so every seam lands at Y 0.
            Assert.All(d.Out("s.C").Cast<Curve>(), c => Assert.Equal(0, c.PointAtStart.Y, 4));
            Assert.True(Errors(d, "bad"));
        }

        [Fact]
        public void CurveMoveSeamRefPt_PutsSeamNearThePoint()
        {
            var d = new Def("p = PNCreate R=10 S=4", "s = SeamPt C=p.Crv P={0,-20,0}", "sp = Spiral", "bad = SeamPt C=sp.C P={0,0,0}");
            Assert.True(Errors(d, "bad"));
            var c = One<Curve>(d, "s.C");
            Assert.True(c.IsClosed);
            Assert.Equal(0, c.PointAtStart.X, 4);
            // The reference point (0,-20,0) draws the seam to the circle's point nearest it, near
            // (0,-10,0).
            Assert.True(c.PointAtStart.Y < -9);
        }

        [Fact]
        public void CurveShatter_SplitsCrossingCurves()
        {
            // Two radius-10 circles 5 apart in Y cross twice. "far" lies 100 away and crosses
            // neither.
            var d = new Def("a = PNCreate R=10 S=4", "b = PNCreate R=10 S=4 P={0,5,0}", "s = CrvShr C=a.Crv C=b.Crv",
                "far = PNCreate R=10 S=4 P={100,0,0}", "three = CrvShr C=far.Crv C=a.Crv C=b.Crv");
            var parts = d.Out("s.C").Cast<Curve>().ToArray();
            // Each circle is cut at the two crossings, giving four open arcs.
            Assert.Equal(4, parts.Length);
            Assert.True(parts.All(c => !c.IsClosed));
            // The second and third of three curves cross: both are split, the first is kept whole.
            Assert.Equal(1, d.Out("three.C").Cast<Curve>().Count(c => c.IsClosed));
            // The far circle stays whole, and the two crossing circles give four arcs: five
            // curves.
            Assert.Equal(5, d.Out("three.C").Length);
        }

        // ---- points ----

        [Fact]
        public void PointCluster_GroupsByRadius_AverageOnRecursion_AndRejectsBadTolerance()
        {
            // R=5 groups points closer than 5: three near the origin, two near (20,0,0), and
            // (50,50,0) alone.
            const string pts = "P=[{0,0,0};{1,0,0};{0,1,0};{20,0,0};{21,1,0};{50,50,0}] R=5 6=true";
            var d = new Def("c = PtCluster " + pts, "r = PtCluster Re=1 " + pts, "bad = PtCluster P={0,0,0} T=-1 6=true", "t = PtCluster P=c.P Re=1 R=5 6=true");
            // Each branch of a tree is averaged and clustered apart: one point per branch of c.
            Assert.Equal(new object[] { new Point3d(1 / 3.0, 1 / 3.0, 0), new Point3d(20.5, 0.5, 0), new Point3d(50, 50, 0) }, d.Out("t.P"));
            Assert.Equal(new[] { 3, 2, 1 }, d["c"].Params.Output[0].VolatileData.Paths.Select(p => d["c"].Params.Output[0].VolatileData.get_Branch(p).Count));
            // Re=1 replaces each cluster with its mean, and index 1 is the middle cluster.
            Assert.Equal(new Point3d(20.5, 0.5, 0), d.Out("r.P")[1]);
            Assert.True(Errors(d, "bad"));
        }

        [Fact]
        public void PointMove_StepsByTheFactors()
        {
            var d = new Def("m = PtMove P=[{0,0,0};{5,5,0}] N=5 L=1 X=1 Y=0.5 Z=0");
            // The offset is N times the factor: 5x(1,0.5,0)=(5,2.5,0), added to each point.
            Assert.Equal(new object[] { new Point3d(5, 2.5, 0), new Point3d(10, 7.5, 0) }, d.Out("m.P"));
        }

        [Fact]
        public void PointMoveWaveCurtain_MovesPoints_ZLockKeepsHeight()
        {
            var d = new Def("w = PMWaveC P=[{0,0,0};{1,0,0};{5,5,0}] N=5 L=1", "z = PMWaveC P=[{0,0,0};{1,0,0};{5,5,0}] N=5 L=1 Z=true");
            var w = d.Out("w.P").Cast<Point3d>().ToArray(); var z = d.Out("z.P").Cast<Point3d>().ToArray();
            Assert.Contains(w, p => Math.Abs(p.Z) > 1);
            // With Z locked no point leaves Z 0, while X moves the same as without the lock.
            Assert.All(z, p => Assert.Equal(0, p.Z));
            Assert.Equal(w.Select(p => p.X), z.Select(p => p.X));
        }

        [Fact]
        public void PointPlantGrowth_GrowsBranchesPerPlane_OnlyWhenRun()
        {
            var d = new Def("g = PlantGrowth P=[{0,0,0};{10,0,0}] L=2 D=3 N=2 S=1", "off = PlantGrowth P={0,0,0} 11=false");
            Assert.Equal(30, d.Out("g.L").Length); // 1 + 2 + 4 + 8 per plane
            // 8 end points per plane, for two planes.
            Assert.Equal(16, d.Out("g.E").Length);
            // With input 11 false nothing grows.
            Assert.Empty(d.Out("off.L"));
        }

        [Fact]
        public void PointRecorder_AccumulatesEachSolution_AndClears()
        {
            var d = new Def("c = AnimCounter 6=true M=5", "m = PtMove P={0,0,0} N=c.C L=1 X=1 Y=0 Z=0", "r = PR P=m.P");
            d.Run("solve", "solve");
            // The counter gives 0, 1 and 2 over the first and two more solves, and the recorder
            // keeps each moved point.
            Assert.Equal(new object[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(2, 0, 0) }, d.Out("r.P"));
            Assert.Equal(3.0, d.Out("r.C")[0]);
            // C=true clears, so nothing is kept even on the first solution.
            Assert.Empty(new Def("r = PR P={1,2,3} C=true").Out("r.P"));
        }

        // ---- meshes ----

        [Fact]
        public void MeshHQByBrep_MeshesWhenRun_PassesBrepWhenOff_AndRejectsTinyTolerance()
        {
            // "bad" sets mode 2 with T=0.
            var d = new Def(Box, "h = MshHQ B=bx.B R=true", "off = MshHQ B=bx.B", "bad = MshHQ B=bx.B M=2 T=0 R=true");
            Assert.IsType<Mesh>(d.Out("h.G")[0]);
            Assert.Equal(true, d.Out("h.C")[0]);
            // When off, the Brep itself is handed on.
            Assert.IsType<Brep>(d.Out("off.G")[0]);
            Assert.True(Errors(d, "bad"));
        }

        [Fact]
        public void MeshIsClosed_TellsClosedFromOpen()
        {
            var d = new Def(Box, "s = BSplit B=bx.B D=[10]", "h = MshHQ B=bx.B B=s.Bs R=true", "c = MC M=h.G");
            // The whole box is closed, but both halves cut at 10 are open.
            Assert.Equal(new object[] { "True", "False", "False" }, d.Out("c.R"));
        }

        [Fact]
        public void MeshFix_FillsHolesOfOpenMesh()
        {
            var d = new Def(Box, "s = BSplit B=bx.B D=[10]", "h = MshHQ B=s.Bs R=true", "f = MF M=h.G", "c = MC M=f.M", "closed = MshHQ B=bx.B R=true", "k = MF M=closed.G");
            Assert.Equal(new object[] { "True", "True" }, d.Out("c.R"));
            Assert.Equal("Success to fix.", d.Out("f.I")[0]);
            // An already closed mesh is reported and not fixed.
            Assert.Equal("The input mesh is already closed.", d.Out("k.I")[0]);
        }

        [Fact]
        public void MeshFillet_SoftensWhenRun_AndGivesTheAngleInDegrees()
        {
            var d = new Def(Box, "h = MshHQ B=bx.B R=true", "f = MeshFillet M=h.G R=1 C=1 4=true");
            Assert.Equal(72, (double)d.Out("f.A")[0], 9);
            // The filleted box mesh keeps 24 vertices, six faces of four.
            Assert.Equal(24, One<Mesh>(d, "f.M").Vertices.Count);
        }

        [Fact]
        public void MeshRecreateFromVertices_MovesEachVertexToItsPoint()
        {
            // 24 points along X from 0 to 23, one per vertex.
            var pts = string.Join(";", Enumerable.Range(0, 24).Select(i => "{" + i + ",0,0}"));
            var d = new Def(Box, "h = MshHQ B=bx.B R=true", "r = MRV M=h.G V=[" + pts + "]");
            var m = One<Mesh>(d, "r.M");
            Assert.Equal(12, m.Faces.Count);
            // Faces stay, but every vertex now lies on the X axis, so the box diagonal is 23.
            Assert.Equal(23, m.GetBoundingBox(true).Diagonal.Length, 6);
        }

        [Fact]
        public void MeshDeformWaveCurtain_MovesVerticesKeepingFaces()
        {
            var d = new Def(Box, "h = MshHQ B=bx.B R=true", "w = MDWaveC M=h.G N=3 L=1");
            var m = One<Mesh>(d, "w.M");
            Assert.Equal(12, m.Faces.Count);
            // Same face count, but the top corner moves.
            Assert.NotEqual(BBox(d, "h.G").Max, m.GetBoundingBox(true).Max);
        }

        // ---- breps ----

        [Fact]
        public void BrepBoxOnPln_CentresTheBoxOnThePlane()
        {
            var d = new Def("b = BoxOnPln X=10 Y=20 Z=30 P={0,0,5}");
            var brep = (Brep)d.Out("b.B")[0];
            Assert.Equal(6000, brep.GetVolume(), 6);
            var bb = brep.GetBoundingBox(true);
            // The box is centred in X and Y on the plane and rises from its Z 5: half of 10x20
            // each side, 5+30 on top.
            Near(new Point3d(-5, -10, 5), bb.Min);
            Near(new Point3d(5, 10, 35), bb.Max);
        }

        [Fact]
        public void BrepBySubD_MakesFacesFromTheSubD()
        {
            var d = new Def(Box, "h = MshHQ B=bx.B R=true", "b = D2B D=h.G O=2");
            var brep = One<Brep>(d, "b.B");
            Assert.True(brep.Faces.Count >= 12);
            Assert.InRange(brep.GetBoundingBox(true).Diagonal.Z, 10, 30 + 1e-9);
        }

        [Fact]
        public void BrepFillet_FilletsTheMatchingEdge_PassesThroughWhenOff_AndRejectsBadTolerance()
        {
            // the fillet runs Grasshopper's FilletEdge component (Rhino.NodeInCode), which the Grasshopper stand-in registers
            var d = new Def(Box, "e = CMP P=[{5,-10,0}] D=1", "f = BrepFillet B=bx.B C=e.C R=1 6=true", "off = BrepFillet B=bx.B C=e.C R=1", "bad = BrepFillet B=bx.B T=-1 6=true");
            // The fillet runs without an error message; only the type of its output is checked.
            Assert.False(Errors(d, "f"));
            Assert.IsType<Brep>(d.Out("f.B")[0]);
            // Without input 6 the box passes unchanged, with six faces.
            Assert.Equal(6, One<Brep>(d, "off.B").Faces.Count);
            Assert.True(Errors(d, "bad"));
        }

        [Fact]
        public void BrepJoinNakedEdge_CountsJoins_AndRejectsBadTolerance()
        {
            var d = new Def(Box, "j = BJoinN B=bx.B", "bad = BJoinN B=bx.B T=-1");
            // The box is already joined, so no join is made.
            Assert.Equal(0, d.Out("j.N")[0]);
            Assert.True(One<Brep>(d, "j.B").IsSolid);
            Assert.True(Errors(d, "bad"));
            // The faces of an offset box, 2.8 apart, joined at 3: the joins stay in the brep handed on (and its copies).
            var o = new Def(Box, "o = BrepOffset B=bx.B D=2", "j = BJoinN B=o.B T=3", "v = BV B=j.B");
            // Twelve joins, one for each edge of the box.
            Assert.Equal(12, o.Out("j.N")[0]);
            Assert.True(One<Brep>(o, "j.B").DuplicateBrep().IsSolid);
            // The joined brep is solid, so BV gives its volume.
            Assert.Single(o.Out("v.V"));
        }

        [Fact]
        public void BrepOffset_MovesFacesOutward_AndRejectsBadTolerance()
        {
            var d = new Def(Box, "o = BrepOffset B=bx.B D=2", "bad = BrepOffset B=bx.B T=0");
            var bb = BBox(d, "o.B");
            Near(new Point3d(-7, -12, -2), bb.Min);
            // Every face moves 2 outward: -5-2=-7, 10+2=12, 30+2=32.
            Near(new Point3d(7, 12, 32), bb.Max);
            Assert.True(Errors(d, "bad"));
        }

        [Fact]
        public void BrepSplit_CutsAtEachDistanceFromTheBase()
        {
            var d = new Def(Box, "s = BSplit B=bx.B D=[5;10;15]", "bad = BSplit B=bx.B D=[5] T=0");
            Assert.True(Errors(d, "bad"));
            // Three cut distances give three cut curves and four pieces.
            Assert.Equal(3, d.Out("s.BC").Length);
            var pieces = d.Out("s.Bs").Cast<Brep>().ToArray();
            Assert.Equal(4, pieces.Length);
            // Uncapped pieces: the sides 2x(10+20)x30=1800 plus top and bottom 200 each make 2200.
            Assert.Equal(2200, pieces.Sum(b => b.GetArea()), 6);
            Assert.Equal(new[] { 0.0, 5, 10, 15 }, pieces.Select(b => Math.Round(b.GetBoundingBox(true).Min.Z, 6)).OrderBy(z => z));
        }

        [Fact]
        public void BrepVolume_GivesVolumesOfSolidsOnly()
        {
            var d = new Def(Box, "b2 = BoxOnPln X=[5;6] Y=5 Z=5", "s = BSplit B=bx.B D=[10]", "v = BV B=bx.B B=b2.B B=s.Bs");
            // Box 6000, and 5x5x5 and 6x5x5 for X=[5;6]. The two open halves of the split add
            // nothing.
            Assert.Equal(new[] { 6000.0, 125, 150 }, d.Out("v.V").Select(x => Math.Round((double)x, 6)));
        }

        // ---- utilities ----

        [Fact]
        public void UtiBoundingBoxFast_BoxPerItemOrOneUnion()
        {
            // m's curve runs from (100,0,0) to its mirror (-100,0,0), so the union spans 200 in X.
            var d = new Def(Box, "m = CMP P=[{100,0,0}]", "each = BBF G=bx.B G=m.C U=false", "u = BBF G=bx.B G=m.C");
            Assert.Equal(2, d.Out("each.B").Length);
            var u = One<Rhino.Geometry.Box>(d, "u.B");
            Assert.Equal(200, u.X.Length, 6);
            Near(new Point3d(0, 0, 15), One<Plane>(d, "u.C").Origin);
        }

        [Fact]
        public void UtiBoundingBoxEx_FindsMinimumVolumeBox_WithPointsInTheUnion()
        {
            var d = new Def(Box, "m = CMP P=[{100,0,0}]", "b = BBoxEx G=bx.B N=5", "u = BBoxEx G=m.P G=bx.B U=true N=3");
            Assert.Equal("Minimum Volume", d.Out("b.I")[0]);
            Assert.Equal(6000, (double)d.Out("b.V")[0], 6);
            // The union box is 200x20x30=120000.
            Assert.Equal(120000, (double)d.Out("u.V")[0], 6);
        }

        [Fact]
        public void UtiDupicateShadow_CopiesEachGeometry()
        {
            var d = new Def(Box, "m = CMP P=[{100,0,0}]", "s = S G=m.P G=bx.B");
            var o = d.Out("s.G");
            // Items 0 and 1 are the two mirrored points, and item 2 is the box copy.
            Assert.Equal(new Point3d(100, 0, 0), o[0]);
            Assert.Equal(6, ((Brep)o[2]).Faces.Count);
        }

        [Fact]
        public void UtiSizeMatch_GivesPerAxisFactors()
        {
            var d = new Def(Box, "o = BoxOnPln X=4 Y=4 Z=4", "s = SizeMatch G=bx.B O=o.B");
            Assert.Equal(0.4, (double)d.Out("s.Fx")[0], 9);
            Assert.Equal(0.2, (double)d.Out("s.Fy")[0], 9);
            // Each factor is the other size over this one: 4/10, 4/20 and 4/30.
            Assert.Equal(4 / 30.0, (double)d.Out("s.Fz")[0], 9);
        }

        [Fact]
        public void UtiSizeMeasure_MeasuresGeometryBoxOrPoint()
        {
            // the nickname "Size" belongs to the bitmap-size component too: the class name places this one
            var d = new Def(Box, "g = UtiSizeMeasureGhc G=bx.B", "b = UtiSizeMeasureGhc B=bx.1", "p = UtiSizeMeasureGhc G={1,2,3}", "both = UtiSizeMeasureGhc G={1,2,3} B=bx.1");
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, new[] { "X", "Y", "Z" }.Select(n => Math.Round((double)d.Out("g." + n)[0], 9)));
            Assert.Equal(30.0, (double)d.Out("b.Z")[0], 9);
            Assert.Equal(30.0, (double)d.Out("both.Z")[0], 9); // a box given with the geometry is measured
            Assert.False(Errors(d, "p"));
            // A lone point is measured without error and gives a size of 0.
            Assert.Equal(0.0, d.Out("p.X")[0]);
        }

        [Fact]
        public void UtiListSplit_SplitsIndicesAtTheFractions()
        {
            var d = new Def("s = LS L=[1;2;3;4;5;6;7;8;9;10] T=[0.3;0.6]");
            var tree = d["s"].Params.Output[0].VolatileData;
            // Ten items cut at 0.3 and 0.6 give 3, 3 and the remaining 4.
            Assert.Equal(new[] { 3, 3, 4 }, tree.Paths.Select(p => tree.get_Branch(p).Count));
            Assert.Equal(Enumerable.Range(0, 10).Cast<object>(), d.Out("s.I"));
        }

        [Fact]
        public void UtiModelArm_PlacesTheArmOnThePlane()
        {
            var d = new Def("a = Arm P={0,0,10}");
            var bb = BBox(d, "a.M");
            // The arm spans 450 in X and stands on the plane at Z 10.
            Assert.Equal(450, bb.Diagonal.X, 6);
            Assert.Equal(10, bb.Min.Z, 6);
        }

        [Fact]
        public void UtiModelConvertToString_RoundTripsTheGeometry()
        {
            var d = new Def(Box, "s = GeoToString G=bx.B");
            // The string is Base64 of the brep's bytes; decoding it rebuilds the 6000-volume box.
            var bytes = Convert.FromBase64String((string)d.Out("s.S")[0]);
            Assert.Equal(6000, GH_Convert.ByteArrayToCommonObject<Brep>(bytes).GetVolume(), 6);
        }

        [Fact]
        public void UtiDataInternalise_WritesDataIntoTheDataParam()
        {
            // The menu adds a generic param that DataInt writes into. "w" points C at the button,
            // which is not such a param.
            var d = new Def("b = Button V=true", "i = DataInt D=[1;2;3] I=b", "menu i \"自动展开电池\"", "w = DataInt C=b D=[1] I=b");
            var p = d.Added<Param_GenericObject>().Single();
            Assert.Single(d.Messages("w", GH_RuntimeMessageLevel.Warning)); // a source that is no Data param
            Assert.Equal(new object[] { 1, 2, 3 }, p.PersistentData.AllData(true).Select(g => g.ScriptVariable()));
        }

        [Fact]
        public void TextOutline_GivesOutlinesAndBakeableText()
        {
            var d = new Def("t = TextOutline C=\"AB\" H=5");
            Assert.True(d.Out("t.C").Cast<Curve>().All(c => c.IsClosed));
            // At least one closed outline per letter of "AB".
            Assert.True(d.Out("t.C").Length >= 2);
            // Output 1 holds the text itself as a single DM_Text item.
            Assert.Equal("DM_Text \"AB\"", d["t"].Params.Output[1].VolatileData.AllGoo.Single().ToString());
        }
    }
}
