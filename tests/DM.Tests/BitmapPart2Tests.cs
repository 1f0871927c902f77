/*
 * Each test builds a definition from three shared image-reading lines, the shared geometry lines
 * and its own component lines, solves it through Def, and then checks sizes, pixels and other
 * outputs of named wires. The images are written to the temp folder once, when the static Images
 * array is initialised, and each image line reads its file back by path, so every definition
 * starts from the same pixels. Helpers turn an output item into a Bitmap and read RGB triples or
 * sizes from it. The last test also runs menu commands and points the added read components at a
 * file before solving.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using RENRITIA;
using RENRITIA.DMComponent;
using Rhino.Geometry;
using Xunit;

namespace DM.Tests
{
    /// <summary>Bitmap jobs, part 2: edges, outlines, shapes, drawing, transforms and the surface-mapped bitmaps.</summary>
    public class BitmapPart2Tests
    {
        // sq: grey 40 x 30 with a white 10 x 10 square at (10, 10); sh: 80 x 60 black with a white disc (r 10 at 20, 20),
        // a white 24 x 24 square at (45, 8) and a white triangle; bg: white 30 x 30 with a red 10 x 10 square at (10, 10).
        static readonly string[] Images =
        {
            Read("sq", 40, 30, (x, y) => x >= 10 && x < 20 && y >= 10 && y < 20 ? Color.White : Color.FromArgb(100, 100, 100)),
            Read("sh", 80, 60, (x, y) => (x - 20) * (x - 20) + (y - 20) * (y - 20) <= 100 || x >= 45 && x <= 68 && y >= 8 && y <= 31
                || y >= 35 && y <= 55 && Math.Abs(x - 25) <= (y - 35) * 0.75 ? Color.White : Color.Black),
            Read("bg", 30, 30, (x, y) => x >= 10 && x < 20 && y >= 10 && y < 20 ? Color.FromArgb(200, 30, 30) : Color.FromArgb(250, 250, 250)),
        };

        // Curves in mirrored pixel space (model y = -row), rebuilt from control points; a tilted loft of 40 x 20.8 units
        // (l), a flat one of 40 x 10 (l2), and a flat one lying over the pixels of sq, lofted bottom to top (px).
        static readonly string[] Geometry =
        {
            "b1 = CMP P=[{1,1,0};{2,2,0}] D=1", "cp1 = CPt C=b1.C",
            "k1 = CRP DM_C=cp1.DM_C Pts=[{3,-3,0};{36,-3,0};{36,-26,0};{3,-26,0}]",
            "box = CRP DM_C=cp1.DM_C Pts=[{5,-5,0};{25,-5,0};{25,-25,0};{5,-5,0}]",
            "c1 = CMP P=[{-20,0,0};{-10,0,0}] D=1", "c2 = CMP P=[{-20,0,10};{-10,0,10}] D=1", "c3 = CMP P=[{-20,5,20};{-10,5,20}] D=1",
            "l = BFLoft Cs=c1.C Cs=c2.C Cs=c3.C Dv=2", "l2 = BFLoft Cs=c1.C Cs=c2.C Dv=1",
            "ka = CRP DM_C=cp1.DM_C Pts=[{0,-29,0};{13,-29,0};{26,-29,0};{39,-29,0}]",
            "kc = CRP DM_C=cp1.DM_C Pts=[{0,0,0};{13,0,0};{26,0,0};{39,0,0}]", "px = BFLoft Cs=ka.C Cs=kc.C Dv=1",
        };

        /// <summary>
        /// Writes a w x h image whose pixel at column x, row y (counted from the top) is f(x, y).
        /// It returns the definition line that reads that image back under the name id.
        /// </summary>
        static string Read(string id, int w, int h, Func<int, int, Color> f)
        {
            // The file name depends only on id, so each run overwrites the same file. The last
            // test rebuilds the bg path by hand to reuse it.
            string path = Path.Combine(Path.GetTempPath(), "dm-bitmap2-" + id + ".png");
            using (var b = new Bitmap(w, h))
            {
                for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) b.SetPixel(x, y, f(x, y));
                b.Save(path);
            }
            // The path goes in double quotes as the value of P.
            return id + " = BmpRead P=\"" + path + "\"";
        }

        /// <summary>
        /// The test's own lines are appended after the image and geometry lines, so they can use
        /// sq, sh, bg, k1, box, l, l2 and px by name.
        /// </summary>
        static Def D(params string[] lines) => new Def(Images.Concat(Geometry).Concat(lines).ToArray());

        /// <summary>
        /// An output item is either a plain Bitmap or a DM_Bitmap wrapper. Any other type makes the
        /// cast throw.
        /// </summary>
        static Bitmap Bmp(object o) => o as Bitmap ?? ((DM_Bitmap)o).Bmp;

        /// <summary>
        /// i picks the item from the wire's output list, for components that give one bitmap per
        /// input, edge or mode.
        /// </summary>
        static Bitmap Bmp(Def d, string wire, int i = 0) => Bmp(d.Out(wire)[i]);

        /// <summary>
        /// Only R, G and B are returned. Tests that care about transparency read A from GetPixel
        /// directly.
        /// </summary>
        static int[] Rgb(Def d, string wire, int x, int y, int i = 0) { var c = Bmp(d, wire, i).GetPixel(x, y); return new int[] { c.R, c.G, c.B }; }

        static int[] Size(Def d, string wire, int i = 0) { var b = Bmp(d, wire, i); return new[] { b.Width, b.Height }; }

        /// <summary>
        /// Grey and Red are the fill colours Read uses for sq and bg, so an equal triple means an
        /// untouched pixel.
        /// </summary>
        static readonly int[] White = { 255, 255, 255 }, Black = { 0, 0, 0 }, Grey = { 100, 100, 100 }, Red = { 200, 30, 30 };

        [Fact]
        public void BackgroundClean_FloodsTheBackgroundFromEdgeSeeds()
        {
            // c seeds the flood from all four edges, p seeds it from one point inside the red
            // square, and k and n use only the D value.
            var d = D("c = BmpBGClean B=bg.B E=1 S=1 W=1 N=1 T=0.15 R=true", "p = BmpBGClean B=bg.B P*=[{15,-15,0}] R=true",
                "k = BmpBGClean B=bg.B D=0.3 R=true", "n = BmpBGClean B=bg.B D=0.5 R=true");
            Assert.Equal(Black, Rgb(d, "c.B", 0, 0));
            Assert.Equal(Red, Rgb(d, "c.B", 15, 15));
            // Model point (29, -15) is pixel column 29, row 15: the middle of the east edge of the
            // 30 x 30 image.
            Assert.Equal(new Point3d(29, -15, 0), d.Out("c.P")[0]);
            // A seed inside the red square blackens the square itself.
            Assert.Equal(Black, Rgb(d, "p.B", 15, 15));
            Assert.Equal(5, d.Out("p.P").Length);
            // D=0.3 leaves the red square alone, while D=0.5 also blackens it.
            Assert.Equal(Red, Rgb(d, "k.B", 15, 15));
            Assert.Equal(Black, Rgb(d, "n.B", 15, 15));
        }

        [Fact]
        public void BackgroundCleanOld_FillsGreyFromTheEdgesAndCorners()
        {
            var d = D("c = BmpBGClearOB B=bg.B C=50 N=2 T=0.2 R=true");
            // Pixel (0, 29) is the bottom-left corner, which is expected to take the grey level
            // C=50.
            Assert.Equal(new[] { 50, 50, 50 }, Rgb(d, "c.B", 0, 29));
            Assert.Equal(Red, Rgb(d, "c.B", 12, 12));
        }

        [Fact]
        public void Draw_DrawsEachCurveWithItsPen_AndPassesThroughWithoutTraces()
        {
            // k1 is the rectangle with pixel corners (3, 3) and (36, 26). box repeats its first
            // point, so it is a triangle with corners (5, 5), (25, 5) and (25, 25).
            var d = D("d = BmpDraw B=sq.B 1=k1.C N=50 C=0 5=0 W=3 S=0 8=0 H=-1 C0=2 C1=2 12=false U=false",
                "f = BmpDraw B=sq.B 1=box.C N=50 C=255 5=0 W=1 S=0 8=0 H=-1 C0=2 C1=2 12=true U=false",
                "n = BmpDraw B=sq.B N=50 C=0 5=0 W=3 S=0 8=0 H=-1 C0=2 C1=2 12=false U=false");
            // (20, 3) lies on k1's top side under the 3-pixel pen, while (30, 20) lies inside the
            // rectangle and stays grey.
            Assert.Equal(Black, Rgb(d, "d.B", 20, 3));
            Assert.Equal(Grey, Rgb(d, "d.B", 30, 20));
            // With 12=true, (22, 8), which lies inside the triangle, is expected white.
            Assert.Equal(White, Rgb(d, "f.B", 22, 8));
            // With no curve, the output is the very same Bitmap object as the input, not a copy.
            Assert.Same(Bmp(d, "sq.B"), Bmp(d, "n.B"));
        }

        [Fact]
        public void DrawOld_DrawsCurvesOnEveryBitmap()
        {
            var d = D("d = BmpCrvOB B=sq.B B=sh.B C=k1.C N=50 3=255 4=0 W=3 S=0 7=0 H=-1 E0=2 E1=2 11=false U=false");
            // One curve drawn on two bitmaps gives one output per bitmap.
            Assert.Equal(2, d.Out("d.B").Length);
            Assert.Equal(White, Rgb(d, "d.B", 20, 3));
            Assert.Equal(White, Rgb(d, "d.B", 20, 3, 1));
            // On sh, pixel (5, 40) is away from both the curve and the shapes, so it stays black.
            Assert.Equal(Black, Rgb(d, "d.B", 5, 40, 1));
        }

        [Fact]
        public void DrawHeightMap_FillsEachBranchWithItsGrey_OnlyWhenRun()
        {
            // off lacks 6=true and is expected to give no bitmap at all.
            var d = D("h = BmpDrawHgtMap W=40 H=30 C=k1.C Col=[200] 4=[1] I=[1] 6=true", "off = BmpDrawHgtMap W=40 H=30 C=k1.C Col=[200] 4=[1] I=[1]");
            Assert.Equal(new[] { 40, 30 }, Size(d, "h.B"));
            Assert.Equal(new[] { 200, 200, 200 }, Rgb(d, "h.B", 20, 15));
            // (0, 29) lies outside k1, so it keeps the black background.
            Assert.Equal(Black, Rgb(d, "h.B", 0, 29));
            Assert.Empty(d.Out("off.B"));
        }

        [Fact]
        public void EdgeCrop_CutsFractionsOffTheEdges_ClampedToOne()
        {
            var d = D("c = BmpEdgeCrop B=sq.B E=0.1 S=0.2 W=0.1 N=0 R=true", "all = BmpEdgeCrop B=sq.B E=1.5 R=true");
            // The east and west cuts are 0.1 x 40 = 4 pixels each, leaving 32 columns. South takes
            // 0.2 x 30 = 6 rows and north takes none, leaving 24. The square shifts left by 4, so
            // the old pixel (10, 10) becomes (6, 10).
            Assert.Equal(new[] { 32, 24 }, Size(d, "c.B"));
            Assert.Equal(White, Rgb(d, "c.B", 6, 10));
            // E=1.5 is treated as 1, and the test expects a width of 1 rather than 0.
            Assert.Equal(new[] { 1, 30 }, Size(d, "all.B"));
        }

        [Fact]
        public void EdgeExtend_AddsColouredMarginsAndKeepsTheSize()
        {
            var d = D("e = BmpEdgeExd B=sq.B E=0.5 R=true", "t = BmpEdgeExd B=sq.B S=-0.5 R=true");
            Assert.Equal(new[] { 40, 30 }, Size(d, "e.B"));
            // E=0.5 turns the east half black while the west stays grey. The size is kept at 40 x
            // 30.
            Assert.Equal(Black, Rgb(d, "e.B", 35, 15));
            Assert.Equal(Grey, Rgb(d, "e.B", 2, 15));
            // A negative S still blackens the bottom band at (20, 25) and leaves (2, 5) near the
            // top grey.
            Assert.Equal(Black, Rgb(d, "t.B", 20, 25));
            Assert.Equal(Grey, Rgb(d, "t.B", 2, 5));
        }

        [Fact]
        public void EdgeExtendOld_FillsWithGrey_AndClampsTheFraction()
        {
            var d = D("e = BmpEdgeExtendOB B=sq.B C=128 N=0.5 R=true", "x = BmpEdgeExtendOB B=sq.B C=128 E=-7 R=true");
            // N=0.5 fills the top half with level 128 and leaves the bottom row grey.
            Assert.Equal(new[] { 128, 128, 128 }, Rgb(d, "e.B", 20, 2));
            Assert.Equal(Grey, Rgb(d, "e.B", 2, 28));
            // E=-7 is clamped, and the fill still reaches the image centre.
            Assert.Equal(new[] { 128, 128, 128 }, Rgb(d, "x.B", 15, 15));
        }

        [Fact]
        public void EdgeExtendSingle_ExtendsTheChosenEdge()
        {
            var d = D("e = BmpEdgeExdS B=sq.B E=[0;1;2;3;7] D=0.5 R=true");
            // Edge 7 is out of range and comes back as 3.
            Assert.Equal(new object[] { 0, 1, 2, 3, 3 }, d.Out("e.E"));
            // The checked pixels map edge 0 to east, 1 to south, 2 to west and 3 to north.
            Assert.Equal(Black, Rgb(d, "e.B", 38, 15, 0));
            Assert.Equal(Black, Rgb(d, "e.B", 20, 28, 1));
            Assert.Equal(Black, Rgb(d, "e.B", 1, 15, 2));
            Assert.Equal(Black, Rgb(d, "e.B", 20, 1, 3));
            Assert.Equal(Grey, Rgb(d, "e.B", 20, 28, 3));
        }

        [Fact]
        public void EdgeGradient_DarkensAllFourEdges()
        {
            var d = D("g = BmpEdgeGdt B=sq.B E=0.2 S=0.2 W=0.2 N=0.2 R=true", "x = BmpEdgeGdt B=sq.B E=-0.3 R=true");
            // E, S, W and N of 0.2 darken every border, but the centre square stays white.
            Assert.True(Rgb(d, "g.B", 0, 15)[0] < 20);
            Assert.True(Rgb(d, "g.B", 39, 29)[0] < 20);
            Assert.Equal(White, Rgb(d, "g.B", 15, 15));
            // A negative E leaves the east border grey.
            Assert.Equal(Grey, Rgb(d, "x.B", 39, 15));
        }

        [Fact]
        public void EdgeGradientOld_BlendsGreyLevelInFromTheGivenEdges()
        {
            var d = D("g = BmpEdgeGdtOB B=sq.B C=300 E=0.2 R=true");
            // C=300 is above a byte, yet the east border still comes out brighter than 150.
            Assert.True(Rgb(d, "g.B", 39, 15)[0] > 150);
            Assert.Equal(Grey, Rgb(d, "g.B", 0, 15));
        }

        [Fact]
        public void EdgeGradientSingle_FadesFromOneEdge()
        {
            var d = D("g = BmpEdgeGdtS B=sq.B E=[1;9] D=0.3 R=true");
            // Edge 9 is clamped to 3, so item 1 fades from the top edge instead.
            Assert.Equal(new object[] { 1, 3 }, d.Out("g.E"));
            Assert.True(Rgb(d, "g.B", 20, 29)[0] < 20);
            Assert.Equal(Grey, Rgb(d, "g.B", 20, 0));
            Assert.True(Rgb(d, "g.B", 20, 0, 1)[0] < 20);
        }

        [Fact]
        public void EdgeGradientSingleOld_DrawsAGradientBandOfPixels()
        {
            // Item 0 draws a 6-pixel band along edge 3 (the top) and item 1 draws one along edge 0
            // (the east).
            var d = D("g = BmpEdgeGdtSglOB B=sq.B C=0 D=6 E=[3;0] R=true");
            Assert.True(Rgb(d, "g.B", 20, 0)[0] < 50);
            Assert.Equal(Grey, Rgb(d, "g.B", 20, 25));
            Assert.Equal(Grey, Rgb(d, "g.B", 0, 15, 1));
            Assert.True(Rgb(d, "g.B", 39, 15, 1)[0] < 50);
        }

        [Fact]
        public void EdgeShrink_ShrinksTheImageInsideAGreyBorder()
        {
            var d = D("s = BmpEdgeShrink B=sq.B C=999 E=0.1 S=0.1 W=0.1 N=0.1 R=true");
            Assert.Equal(new[] { 40, 30 }, Size(d, "s.B"));
            // C=999 is expected to give a white border. At (6, 6) the shrunk image shows its grey
            // background.
            Assert.Equal(White, Rgb(d, "s.B", 0, 0));
            Assert.Equal(Grey, Rgb(d, "s.B", 6, 6));
        }

        [Fact]
        public void ObjectOutline_RunsEachDetector_AndOnlyKnownModes()
        {
            var d = D("o = BmpOtl B=sh.B M=[0;1;2;3;4;9]");
            // Modes 0 to 4 report their detector name, and mode 9 reports null.
            Assert.Equal(new object[] { "Sobel", "Kirsch", "Robinson", "Canny", "Homogenity", null }, d.Out("o.M"));
            for (int i = 0; i < 5; i++)
            {
                // The disc's centre has no edge, so every detector leaves it black. The square's
                // left side at column 45 must show an outline at column 44 or 45.
                Assert.Equal(Black, Rgb(d, "o.B", 20, 20, i));
                Assert.True(Rgb(d, "o.B", 44, 20, i)[0] + Rgb(d, "o.B", 45, 20, i)[0] > 100);
            }
            // For mode 9 the output keeps the white pixel of the source image.
            Assert.Equal(White, Rgb(d, "o.B", 20, 20, 5));
            // Canny takes the gradients relative to the strongest: a grey-100 image with a white square has its outline.
            var c = D("c = BmpOtl B=sq.B M=3");
            Assert.Equal(White, Rgb(c, "c.B", 10, 15));
            Assert.Equal(Black, Rgb(c, "c.B", 15, 15));
        }

        [Fact]
        public void PointByBrightness_SamplesBrightPixelsOnAGrid()
        {
            var d = D("p = BmpPtBight B=sh.B PU=0.25 T=0.5 M=0 R=true");
            var pts = d.Out("p.P").Cast<Point3d>().ToArray();
            // PU=0.25 gives a grid step of 1 / 0.25 = 4 pixels.
            Assert.Equal(4.0, d.Out("p.R")[0]);
            Assert.Contains(new Point3d(20, -20, 0), pts);
            // Each point maps back to the pixel (X, -Y), which must be white in sh.
            Assert.All(pts, p => Assert.Equal(White, Rgb(d, "sh.B", (int)p.X, -(int)p.Y)));
        }

        [Fact]
        public void PointCornerDetect_FindsTheSquareCornersAndMarksThem()
        {
            var d = D("c = BmpPtCD B=sq.B R=true");
            var pts = d.Out("c.P").Cast<Point3d>().ToArray();
            // Found on the image itself, not on the copy that carries the red marks.
            Assert.Equal(new[] { new Point3d(10, -10, 0), new Point3d(19, -10, 0), new Point3d(10, -19, 0), new Point3d(19, -19, 0) }, pts.OrderByDescending(p => p.Y).ThenBy(p => p.X));
            var b = Bmp(d, "c.B");
            // All 1200 pixels are scanned for pure red, and ToArgb compares alpha as well.
            Assert.Contains(Enumerable.Range(0, 40 * 30), i => b.GetPixel(i % 40, i / 40).ToArgb() == Color.Red.ToArgb());
        }

        [Fact]
        public void ShapeDetectBlob_GivesEachBlobCentre()
        {
            var d = D("s = BmpSDB B=sh.B");
            var pts = d.Out("s.P").Cast<Point3d>().ToArray();
            // The three blobs are the disc, the square and the triangle. The square spans columns
            // 45 to 68 and rows 8 to 31, so its centre is (56.5, 19.5), or (56.5, -19.5) in model
            // space.
            Assert.Equal(3, pts.Length);
            Assert.Contains(new Point3d(20, -20, 0), pts);
            Assert.Contains(new Point3d(56.5, -19.5, 0), pts);
            // The blob mark is expected red at the disc centre.
            Assert.Equal(new[] { 255, 0, 0 }, Rgb(d, "s.B", 20, 20));
        }

        [Fact]
        public void ShapeDetectSimple_ClassifiesCircleTriangleAndSquare()
        {
            var d = D("s = BmpSDSimple B=sh.B W=5 H=5 C=true T=true 5=true M=2", "none = BmpSDSimple B=sh.B C=true T=true 5=true M=5");
            var c = (Circle)d.Out("s.C").Single();
            Assert.Equal(new Point3d(20, -20, 0), c.Center);
            Assert.Equal(10, c.Radius, 6);
            // The triangle is expected as a closed polyline with 4 control points, its start point
            // repeated.
            Assert.Equal(4, ((Curve)d.Out("s.T").Single()).ToNurbsCurve().Points.Count);
            var r = (Rectangle3d)d.Out("s.R").Single();
            // The square spans 24 pixels, but the expected side is 68 - 45 = 23.
            Assert.Equal(23, r.Width, 6);
            Assert.Equal(23, r.Height, 6);
            Assert.Equal(new[] { 255, 0, 0 }, Rgb(d, "s.B", 10, 20));
            // M=5 is expected to find no circle, triangle or rectangle.
            Assert.Empty(d.Out("none.C").Concat(d.Out("none.T")).Concat(d.Out("none.R")));
        }

        [Fact]
        public void TransformPolar_WarpsToAndFromPolar()
        {
            var d = D("p = BmpTransPolar B=sq.B M=[0;1;4] W=60 H=60 R=true");
            // Mode 4 reports the same text as mode 1.
            Assert.Equal(new object[] { "XY To Polar\r\niteration: 1", "Polar To XY\r\niteration: 1", "Polar To XY\r\niteration: 1" }, d.Out("p.I"));
            // The output keeps the source size of 40 x 30 despite W=60 and H=60.
            Assert.Equal(new[] { 40, 30 }, Size(d, "p.B"));
            Assert.Equal(Black, Rgb(d, "p.B", 0, 0));
            Assert.Equal(Grey, Rgb(d, "p.B", 20, 2));
        }

        [Fact]
        public void TransformQuadrilateral_RectifiesTheQuad()
        {
            var d = D("q = BmpQT B=sq.B P=[{10,10,0};{19,10,0};{19,19,0};{10,19,0}] W=20 H=10 R=true", "z = BmpQT B=sq.B P=[{0,0,0};{39,0,0};{39,29,0};{0,29,0}] W=0 H=-5 R=true");
            // The quad is the white square's outline, so every pixel of the 20 x 10 result is
            // white, corners included.
            Assert.Equal(new[] { 20, 10 }, Size(d, "q.B"));
            Assert.Equal(White, Rgb(d, "q.B", 0, 0));
            Assert.Equal(White, Rgb(d, "q.B", 19, 9));
            // W=0 gives the source width of 40, and H=-5 gives 1 row.
            Assert.Equal(new[] { 40, 1 }, Size(d, "z.B"));
        }

        [Fact]
        public void TransformSrfUV_SamplesThroughTheSurface()
        {
            var d = D("u = BmpTransSrfUV B=sq.B S=px.S R=true", "off = BmpTransSrfUV B=sq.B S=px.S");
            // px covers sq's pixel area, so sampling through it reproduces the source pixels at
            // full alpha.
            Assert.Equal(White, Rgb(d, "u.B", 15, 15));
            Assert.Equal(Grey, Rgb(d, "u.B", 5, 25));
            Assert.Equal(255, Bmp(d, "u.B").GetPixel(5, 25).A);
            // Without R=true, the input object is passed through unchanged.
            Assert.Same(Bmp(d, "sq.B"), Bmp(d, "off.B"));
        }

        [Fact]
        public void SplitBySrfIso_CropsEachRectangleAndPaintsIt()
        {
            var d = D("s = BmpSplitBySrfIso B=sq.B LLx=[0;0.5] LLy=[0;0.5] URx=[0.5;1] URy=[0.5;1] PU=1 Mu=1 C=128",
                "n = BmpSplitBySrfIso B=sq.B LLx=[0] LLy=[0] URx=[0.5] URy=[0.5] PU=1 Mu=1 C=0");
            // Fractions count from the bottom, so the first crop is the bottom-left quarter:
            // columns 0 to 19 and rows 15 to 29. Its pixel (15, 0) is source pixel (15, 15),
            // inside the square.
            Assert.Equal(new[] { 20, 15 }, Size(d, "s.S", 0));
            Assert.Equal(White, Rgb(d, "s.S", 15, 0, 0));
            // Both cropped rectangles are painted with C=128 on the L image.
            Assert.Equal(new[] { 128, 128, 128 }, Rgb(d, "s.L", 5, 25));
            Assert.Equal(new[] { 128, 128, 128 }, Rgb(d, "s.L", 35, 5));
            // With C=0, the region at (5, 25) is expected to stay grey.
            Assert.Equal(Grey, Rgb(d, "n.L", 5, 25));
        }

        [Fact]
        public void TextureClamp_RemapsBetweenSurfacesWithTransparency()
        {
            var d = D("t = BmpTexCla Sn=l.S So=l2.S B*=sq.B T=0.5", "o = BmpTexCla Sn=l.S So=l2.S B*=sq.B T=3");
            Assert.Equal(new[] { 40, 30 }, Size(d, "t.B"));
            // T=0.5 gives alpha 128 at the centre, and T=3 gives full alpha.
            Assert.Equal(128, Bmp(d, "t.B").GetPixel(20, 15).A);
            Assert.Equal(255, Bmp(d, "o.B").GetPixel(20, 15).A);
            Assert.Equal(Grey, Rgb(d, "o.B", 2, 2));
        }

        [Fact]
        public void TextureClampOld_RemapsEveryBitmap()
        {
            var d = D("t = BmpTexClaOBB Sn=l.S So=l2.S B*=sq.B B*=sh.B", "x = BmpTexClaOBB Sn=l.S B*=sq.B");
            Assert.Equal(new[] { 40, 30 }, Size(d, "t.B", 0));
            Assert.Equal(new[] { 80, 60 }, Size(d, "t.B", 1));
            // Without So, no bitmap is produced.
            Assert.Empty(d.Out("x.B"));
        }

        [Fact]
        public void BySurface_SizesTheBitmapToTheSurface()
        {
            var d = D("s = BmpBySurfaceGhc S=l.S B*=sq.B Mu=1", "b = BmpBySurfaceGhc S=l.S Mu=2", "off = BmpBySurfaceGhc S=l.S R=false");
            // l is 40 x 20.8 units, giving a 40 x 21 bitmap at Mu=1.
            Assert.Equal(new[] { 40, 21 }, Size(d, "s.B"));
            // At Mu=2 the size doubles to 80 x 42.
            Assert.Equal(new object[] { 80, 42 }, d.Out("b.W").Concat(d.Out("b.H")));
            Assert.Equal(White, Rgb(d, "b.B", 40, 20));
            // R=false reports a width and height of 0.
            Assert.Equal(new object[] { 0, 0 }, d.Out("off.W").Concat(d.Out("off.H")));
        }

        [Fact]
        public void BySurfaceOld_MakesATemplateAtPixelsPerUnit()
        {
            var d = D("s = BmpBySurfaceGhcOB S=l.S PU=0.5");
            // PU=0.5 turns 40 x 20.8 units into 20 x 10 pixels.
            Assert.Equal(new[] { 20, 10 }, Size(d, "s.B"));
            Assert.Equal(new object[] { 20.0, 10.0 }, d.Out("s.W").Concat(d.Out("s.H")));
        }

        [Fact]
        public void ClampBySurface_ResamplesToTheFace_WithMultipleAtLeastOne()
        {
            var d = D("c = BmpClamp S=l.S B*=sq.B PU=2 Mu=0");
            // At PU=2 the face of 40 x 20.8 gives 80 x 41.6, which becomes 42 rows.
            Assert.Equal(new[] { 80, 42 }, Size(d, "c.B"));
            Assert.Equal(new object[] { 80.0, 42.0 }, d.Out("c.BS"));
            // Mu=0 is reported back as 1.
            Assert.Equal(1, d.Out("c.Mu")[0]);
            Assert.Equal(40.0, (double)d.Out("c.SS")[0], 6);
        }

        [Fact]
        public void ClampBySurfaceOld_ResamplesEveryBitmap()
        {
            var d = D("c = BmpClampOB S=l.S B*=sq.B B*=sh.B PU=1 Mu=-3");
            // Both bitmaps are resampled to the same 40 x 21, whatever their source size. Mu=-3
            // still gives a result.
            Assert.Equal(new[] { 40, 21 }, Size(d, "c.B", 0));
            Assert.Equal(new[] { 40, 21 }, Size(d, "c.B", 1));
        }

        [Fact]
        public void SrfReliefMap_ClampsAtTheDensityAndBlurs()
        {
            var d = D("m = BmpSrfRelMap S=l.S B=sq.B N=0.5 Mu=1", "x = BmpSrfRelMap S=l.S B=sq.B N=0.5 Mu=0 AI=false");
            Assert.Equal(new object[] { 20.0, 10.0 }, d.Out("m.BS"));
            Assert.Equal(new[] { 20, 10 }, Size(d, "m.B"));
            Assert.Contains("AI = ON", (string)d.Out("m.I")[0]);
            Assert.Equal(1, d.Out("x.Mu")[0]);
            Assert.Contains("AI = OFF", (string)d.Out("x.I")[0]);
        }

        [Fact]
        public void ClampChains_BuildThroughConcatenate_AndSolve()
        {
            var d = D("c = BmpClamp S=l.S PU=1 Mu=1", "o = BmpClampOB S=l.S PU=1 Mu=1", "m = BmpSrfRelMap S=l.S N=0.5 Mu=1");
            // Each menu command adds components around its target, including one BmpConcateOB
            // whose output feeds exactly one recipient.
            d.Run("menu c \"自动展开电池\"", "menu o \"自动展开电池\"", "menu m \"自动展开电池\"");
            var concat = d.Added<GH_Component>().Where(k => k.NickName == "BmpConcateOB").ToArray();
            Assert.Equal(3, concat.Length);
            Assert.All(concat, k => Assert.Single(k.Params.Output[0].Recipients));
            foreach (var read in d.Added<BmpReadGhc>())
            {
                ((Grasshopper.Kernel.Parameters.Param_String)read.Params.Input[0]).SetPersistentData(Path.Combine(Path.GetTempPath(), "dm-bitmap2-bg.png"));
                // Passing false only marks the component expired. The explicit solve that follows
                // recomputes it.
                read.ExpireSolution(false);
            }
            d.Run("solve");
            // The first and third concatenated results are expected to be 60 pixels wide, twice
            // bg's width.
            Assert.Equal(60, Bmp(concat[0].Params.Output[0].VolatileData.AllGoo.Single().ScriptVariable()).Width);
            Assert.Equal(60, Bmp(concat[2].Params.Output[0].VolatileData.AllGoo.Single().ScriptVariable()).Width);
            Assert.Equal(new object[] { 40.0, 21.0 }, d.Out("c.BS"));
            Assert.Equal(new object[] { 20.0, 10.0 }, d.Out("m.BS"));
        }
    }
}
