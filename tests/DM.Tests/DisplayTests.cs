/*
 * Checks the display, material, texture, text, font and bake components by building definitions
 * with Def and reading what they draw or add to the Rhino document. Png writes small bitmaps to
 * the temp folder, and the A and B lines load them through BmpRead for the components to use. Draw
 * runs "draw id" and keeps only the draw calls printed after that point, so several draws on one
 * Def stay apart. The bake tests read the process-wide active document through Describe and
 * OnLayer, and each test uses its own layer names.
 */
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace DM.Tests
{
    public class DisplayTests
    {
        /// <summary>A tiny PNG of one colour, split black on its right half when asked.</summary>
        private static string Png(string name, int w, int h, Color c, bool blackRight = false)
        {
            // The name goes into the file name, so A and B write separate files.
            string path = Path.Combine(Path.GetTempPath(), "dm-display-" + name + ".png");
            using (var b = new Bitmap(w, h))
            {
                // With blackRight, every column from w/2 on is black; for w=8 that is columns 4 to
                // 7.
                for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) b.SetPixel(x, y, blackRight && x >= w / 2 ? Color.Black : c);
                b.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// A is an 8×4 bitmap, red with a black right half, and B is a 6×6 blue one. Both files are
        /// written when the class's static fields are first initialised.
        /// </summary>
        private static readonly string A = "a = BmpRead P=\"" + Png("a", 8, 4, Color.Red, true) + "\"";
        private static readonly string B = "b = BmpRead P=\"" + Png("b", 6, 6, Color.Blue) + "\"";

        /// <summary>The draw calls the pipeline printed for "draw id".</summary>
        private static string[] Draw(Def d, string id)
        {
            // Recording the output length first lets the slice hold only this draw's lines, even
            // after earlier draws on the same Def.
            int start = d.Output.ToString().Length;
            d.Run("draw " + id);
            // Lines are split on \n and lose a trailing \r, and then the 7-character "  draw "
            // prefix is cut off.
            return d.Output.ToString().Substring(start).Split('\n').Where(l => l.StartsWith("  draw ")).Select(l => l.Substring(7).TrimEnd('\r')).ToArray();
        }

        /// <summary>
        /// Looks the layer up by name in the active document and returns the objects on it.
        /// </summary>
        private static RhinoObject[] OnLayer(string name) => RhinoDoc.ActiveDoc.Objects.FindByLayer(RhinoDoc.ActiveDoc.Layers.FindName(name));

        [Fact]
        public void DisplayBitmap_DrawsResizedOverlays_AtTheirPositionsOrStaircase()
        {
            // d gives each bitmap its own place and size: a is resized from 8×4 to 16×8, while b
            // with W=0 and H=0 keeps 6×6. m has one width but two heights, so no size is applied
            // and the bitmaps fall on the staircase at 20,20 and then 40,40.
            var d = new Def(A, B, "d = DisBmp B=a.B B=b.B X=[5;100] Y=[7;200] W=[16;0] H=[8;0]", "m = DisBmp B=a.B B=b.B W=[16] H=[8;9]");
            Assert.Equal(new[] { "Bitmap: bitmap 16x8 at 5,7", "Bitmap: bitmap 6x6 at 100,200" }, Draw(d, "d"));
            Assert.Equal(new[] { "Bitmap: bitmap 8x4 at 20,20", "Bitmap: bitmap 6x6 at 40,40" }, Draw(d, "m"));
            Assert.Equal("DM_Bitmap 6 * 6", d.Out("b.B")[0].ToString()); // the bitmap drawn at its own size is not disposed
            // R=false draws nothing.
            Assert.Empty(Draw(new Def(A, "o = DisBmp B=a.B R=false"), "o"));
        }

        [Fact]
        public void DisplayBitmapOld_DrawsAllAtTheCorner_OrNothingWhenOff()
        {
            // This version puts every bitmap at 20,20, and with D=false it draws none.
            var d = new Def(A, B, "o = DisBmpOB B=a.B B=b.B", "off = DisBmpOB B=a.B D=false");
            Assert.Equal(new[] { "Bitmap: bitmap 8x4 at 20,20", "Bitmap: bitmap 6x6 at 20,20" }, Draw(d, "o"));
            Assert.Empty(Draw(d, "off"));
        }

        [Fact]
        public void DisplayBitmapOlder_UsesPositionsOnlyWhenCountsMatch()
        {
            // Two X and two Y values match the two bitmaps and are used. A single X for two
            // bitmaps is ignored, giving the 20,20 and 40,40 staircase.
            var d = new Def(A, B, "o = DisBmpOBB B=a.B B=b.B X=[1;2] Y=[3;4]", "m = DisBmpOBB B=a.B B=b.B X=[1]");
            Assert.Equal(new[] { "Bitmap: bitmap 8x4 at 1,3", "Bitmap: bitmap 6x6 at 2,4" }, Draw(d, "o"));
            Assert.Equal(new[] { "Bitmap: bitmap 8x4 at 20,20", "Bitmap: bitmap 6x6 at 40,40" }, Draw(d, "m"));
        }

        [Fact]
        public void DisplayCurve_DrawsCurvesWithIndexLabels_SkippingOtherItems()
        {
            // The point {1,1,1} among the curves is skipped. Two curves are drawn in colour
            // 200,96,96 at thickness 2, labelled with their indices 0 and 1.
            var d = new Def("s = Spiral N=3", "p = PNCreate R=3 S=5", "c = DisCrv C=s.C C=p.Cir C={1,1,1} T=2 H=5");
            var draws = Draw(d, "c");
            Assert.Equal(2, draws.Count(x => x.StartsWith("Curve:") && x.EndsWith("colour 200,96,96 thickness 2")));
            // The second space-separated field of a 2dText line is the quoted label.
            Assert.Equal(new[] { "\"0\"", "\"1\"" }, draws.Where(x => x.StartsWith("2dText")).Select(x => x.Split(' ')[1]));
            Assert.Equal(((Curve)new Def("s = Spiral N=3").Out("s.C")[0]).Domain, ((Curve)d.Out("s.C")[0]).Domain); // the spiral keeps its domain
        }

        [Fact]
        public void DisplayGeometry_ShadesWithTheMaterial_OrDrawsWiresInTheColour()
        {
            // The clipping box line shows the box running from -5,-10,0 to 5,10,5, so each label
            // sits at its centre, 0,0,2.5.
            var d = new Def("bx = BoxOnPln X=10 Y=20 Z=5", "ms = MshHQ B=bx.B R=true", "m = M S=4",
                "g = DisGeo G=bx.B G=ms.G M=m.M H=3", "w = DisGeo G=bx.B G=ms.G C=\"255,0,0\"");
            var shaded = Draw(d, "g");
            Assert.StartsWith("BrepShaded: Brep", shaded[0]);
            Assert.StartsWith("MeshShaded: Mesh Mesh (24 vertices", shaded[1]);
            // Preset S=4 puts the Glass material, at transparency 0.9, on both the brep and the
            // mesh.
            Assert.All(shaded.Take(2), x => Assert.Contains("material Glass 255,255,255 t=0.9", x));
            Assert.Equal(2, shaded.Count(x => x.StartsWith("2dText: \"0\" at 0,0,2.5 height 3")));
            Assert.Equal(new[] { "BrepWires", "MeshWires" }, Draw(d, "w").Select(x => x.Split(':')[0]));
            Assert.All(Draw(d, "w"), x => Assert.Contains("colour 255,0,0", x));
            // The last line starting with "draw w" carries the clipping box of the wired items.
            Assert.Equal("draw w: clipping box -5,-10,0 - 5,10,5", d.Output.ToString().Split('\n').Last(l => l.StartsWith("draw w")).TrimEnd('\r'));
        }

        [Fact]
        public void DisplayMaterialCreate_SetsColoursAndValues_EditingAnIncomingMaterial()
        {
            // e edits the material from m, and x feeds a number where a material is expected.
            var d = new Def("m = DisMatCreate DC=\"10,20,30\" EC=\"0,0,90\" T=0.3 S=50", "e = DisMatCreate M*=m.M R=0.8", "x = DisMatCreate M*=5");
            var m = (Material)d.Out("m.M")[0];
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), m.DiffuseColor.ToArgb());
            Assert.Equal(90, m.EmissionColor.B);
            var e = (Material)d.Out("e.M")[0];
            Assert.Equal(new[] { 0.0, 200, 0.8 }, new[] { e.Transparency, e.Shine, e.Reflectivity }); // e wrote all its numbers into a copy of m
            Assert.Equal(m.DiffuseColor.ToArgb(), e.DiffuseColor.ToArgb());
            // m keeps its own transparency 0.3 and shine 50 after e runs.
            Assert.Equal(new[] { 0.3, 50 }, new[] { m.Transparency, m.Shine });
            // x raises one error yet still gives a material, with a white diffuse colour.
            Assert.Single(d.Messages("x", GH_RuntimeMessageLevel.Error));
            Assert.Equal(Color.White.ToArgb(), ((Material)d.Out("x.M")[0]).DiffuseColor.ToArgb());
        }

        [Fact]
        public void DisplayMaterialSimple_GivesPresets_AndNothingForNoneOrUnknown()
        {
            // S=4 gives glass and no S still gives a material, while S=0 and the unknown S=12 give
            // null.
            var d = new Def("g = M S=4", "p = M", "n = M S=0", "u = M S=12");
            var glass = (Material)d.Out("g.M")[0];
            Assert.Equal(("Glass", 0.9), (glass.Name, glass.Transparency));
            // The glass material's text ends with the name of its environment bitmap.
            Assert.EndsWith("fluorescent_tube.bmp\"", glass.ToString());
            Assert.NotNull(d.Out("p.M")[0]);
            Assert.Null(d.Out("n.M")[0]);
            Assert.Null(d.Out("u.M")[0]);
        }

        [Fact]
        public void DisplayTexture_PutsTheBitmapIntoTheChosenSlotsOfACopy()
        {
            // The expected text shows t's copy carrying the bitmap in the Bitmap, Bump,
            // Transparency and Emap slots, with Bump switched off. m itself has no bitmap texture
            // afterwards.
            var d = new Def(A, "m = DisMatCreate DC=\"10,20,30\"", "t = DisTexture M=m.M B=a.B I=true C=0.2 T=0.4 O=true E=true", "n = DisTexture M=m.M B=a.B D=false");
            var t = (Material)d.Out("t.M")[0];
            Assert.Equal("Material (unnamed): diffuse 10,20,30 transparency 0 reflectivity 0.24 shine 200 | Bitmap bitmap 8x4 | Bump bitmap 8x4 (off) | Transparency bitmap 8x4 | Emap bitmap 8x4", t.ToString());
            Assert.Null(((Material)d.Out("m.M")[0]).GetBitmapTexture());
            Assert.Equal("BitmapTexture \"\" bitmap 8x4", d.Out("t.T")[0].ToString());
            Assert.Same(d.Out("m.M")[0], d.Out("n.M")[0]); // no slot chosen: the material passes through
            Assert.Empty(d.Out("n.T"));
        }

        [Fact]
        public void DisplayTextureOld_FillsDiffuseAndBump_AndBumpGivesTheRenderTexture()
        {
            // D=true and input 4 fill the diffuse and bump slots, and the bump yields the render
            // texture RT. n, without them, passes m on and gives a null RT.
            var d = new Def(A, "m = DisMatCreate", "t = DisplayTextureGhcOB M=m.M B=a.B D=true 4=true", "n = DisplayTextureGhcOB M=m.M B=a.B");
            var t = (Material)d.Out("t.M")[0];
            Assert.Contains("| Bitmap bitmap 8x4 | Bump bitmap 8x4 | Transparency bitmap 8x4 (off) | Emap bitmap 8x4 (off)", t.ToString());
            Assert.Equal("BitmapTexture \"\" bitmap 8x4", d.Out("t.RT")[0].ToString());
            Assert.Same(d.Out("m.M")[0], d.Out("n.M")[0]);
            Assert.Null(d.Out("n.RT")[0]);
        }

        [Fact]
        public void DisplayTextureOlder_AppliesTransparency_AndGivesTextureOnlyForBumpOrEnvironment()
        {
            // Input 5 turns on bump, which here is what yields RT. n still gets the Bitmap slot
            // but no texture.
            var d = new Def(A, "m = DisMatCreate", "t = DisTextureOBB M=m.M B=a.B T=0.7 5=true", "n = DisTextureOBB M=m.M B=a.B");
            Assert.Contains("| Bitmap bitmap 8x4 | Bump bitmap 8x4 | Transparency bitmap 8x4 (off) | Emap bitmap 8x4 (off)", d.Out("t.M")[0].ToString());
            Assert.Equal("BitmapTexture \"\" bitmap 8x4", d.Out("t.RT")[0].ToString());
            Assert.Contains("| Bitmap bitmap 8x4 | Transparency bitmap 8x4 (off)", d.Out("n.M")[0].ToString());
            Assert.Null(d.Out("n.RT")[0]);
        }

        [Fact]
        public void DisplayTwoSided_ShadesFrontAndBackEmission_WithWires()
        {
            // Gives one shaded draw with front emission 255,0,0 and the expected back colours,
            // then one wire draw at density D=2. R=false draws nothing.
            var d = new Def("bx = BoxOnPln X=10 Y=20 Z=5", "t = Dis2Sided G=bx.B D=2 CF=\"255,0,0\"", "off = Dis2Sided G=bx.B R=false");
            var draws = Draw(d, "t");
            Assert.Equal(2, draws.Length);
            Assert.EndsWith("emission 255,0,0 two-sided back 0,0,0 back emission 128,8,139", draws[0]);
            Assert.EndsWith("colour 200,96,96 wire density 2", draws[1]);
            Assert.Empty(Draw(d, "off"));
        }

        [Fact]
        public void DisplayZebra_MeshesBrepsAndDrawsStripesInTheColour()
        {
            // The box is meshed into 24 vertices and 12 faces and striped in blue.
            var d = new Def("bx = BoxOnPln X=10 Y=20 Z=5", "z = DisZebra G=bx.B C=\"0,0,255\"");
            Assert.Equal(new[] { "ZebraPreview: Mesh Mesh (24 vertices, 12 faces) | colour 0,0,255" }, Draw(d, "z"));
        }

        [Fact]
        public void BmpPlane_PlacesPixelSizedRectangles_AndDrawsTexturedQuads()
        {
            // The rectangles take the bitmaps' pixel sizes, 8×4 and 6×6. Each is drawn as a
            // textured mesh of 9 vertices and 4 faces.
            var d = new Def(A, B, "p = BmpPln B=a.B B=b.B P={20,0,0}", "off = BmpPln B=a.B D=false");
            var r = d.Out("p.R").Cast<Rectangle3d>().ToArray();
            Assert.Equal(new Point3d(20, -4, 0), r[0].Plane.Origin); // the plane is the upper-left corner
            Assert.Equal(new Point3d(8, -6, 0), r[1].Plane.Origin); // no plane: after the widths before it
            Assert.Equal((6.0, 6.0), (r[1].Width, r[1].Height));
            Assert.Equal(new[] { "MeshShaded: Mesh Mesh (9 vertices, 4 faces) | material 255,255,255 t=0 textures: Bitmap bitmap 8x4",
                "MeshShaded: Mesh Mesh (9 vertices, 4 faces) | material 255,255,255 t=0 textures: Bitmap bitmap 6x6" }, Draw(d, "p"));
            Assert.Empty(Draw(d, "off"));
        }

        [Fact]
        public void BmpPlaneOld_TakesSizesOnlyWhenOnePerBitmap()
        {
            // Two widths and two heights fit the two bitmaps and are used. A single width for two
            // bitmaps is dropped, so the pixel widths 8 and 6 come back.
            var d = new Def(A, B, "p = BmpPlaneGhcOB B=a.B B=b.B W=[2;3] H=[1;3]", "m = BmpPlaneGhcOB B=a.B B=b.B W=[2]");
            Assert.Equal(new[] { (2.0, 1.0, 0.0), (3.0, 3.0, 3.0) }, d.Out("p.R").Cast<Rectangle3d>().Select(r => (r.Width, r.Height, r.Plane.OriginX)));
            Assert.Equal(new[] { 8.0, 6.0 }, d.Out("m.R").Cast<Rectangle3d>().Select(r => r.Width));
            Assert.Equal(2, Draw(d, "p").Length);
        }

        [Fact]
        public void TextCharOutline_LaysOutCharacterOutlines_DroppingBlanks()
        {
            // t lays out "Hi A" at height 10 with spacing 1, v is vertical in a font that does not
            // exist, and z has height 0 and gives no curves.
            var d = new Def("t = TextCharOutline C=\"Hi A\" F=\"DejaVu Serif\" H=10 D=1", "v = TextCharOutline C=\"ab\" F=\"No Such Font\" VW=true", "z = TextCharOutline C=\"x\" H=0");
            Assert.Equal(new[] { 0.0, 7.0, 21.0 }, d.Out("t.P").Cast<Plane>().Select(p => p.OriginX)); // advance 0.6 H plus D
            var tree = d["t"].Params.Output[1].VolatileData;
            // The blank at index 2 leaves no branch and no plane, so A keeps index 3 and origin 3
            // × 7 = 21.
            Assert.Equal(new[] { "{0}", "{1}", "{3}" }, tree.Paths.Select(p => p.ToString()));
            Assert.Equal(new[] { 1, 2, 2 }, tree.Paths.Select(p => tree.get_Branch(p).Count)); // H; dot and stem of i; A and its hole
            var curves = d.Out("t.C").Cast<Curve>().ToArray();
            Assert.All(curves, c => Assert.True(c.IsClosed));
            // The outline of H must be about as large as a height-10 character: 5 to 9 across and
            // 6 to 10 up.
            var h = curves[0].GetBoundingBox(true);
            Assert.InRange(h.Max.X - h.Min.X, 5, 9);
            Assert.InRange(h.Max.Y - h.Min.Y, 6, 10);
            // DM_T gives one Text3d for each non-blank character.
            Assert.Equal(new[] { "H", "i", "A" }, d.Out("t.DM_T").Select(x => ((Rhino.Display.Text3d)x).Text));
            Assert.Equal(new[] { 0.0, -2.5 }, d.Out("v.P").Cast<Plane>().Select(p => p.OriginY)); // vertical, in a missing font
            // The two characters give four curves.
            Assert.Equal(4, d.Out("v.C").Length);
            Assert.Empty(d.Out("z.C"));
        }

        [Fact]
        public void TextFontSelect_ListsInstalledFonts_ClampsTheIndex_AndPreviewsThem()
        {
            // The expected names come from the fonts installed where the test runs, so it holds on
            // any font set.
            var names = new InstalledFontCollection().Families.Select(f => f.Name).ToArray();
            var d = new Def("f = FontSelect I=99 M=3 C=\"hello\"", "n = FontSelect M=0");
            Assert.Equal(names, d.Out("f.T"));
            // I=99 lies past the end and clamps to the last font.
            Assert.Equal(names.Last(), d.Out("f.F")[0]);
            var draws = Draw(d, "f");
            // The draws are one 3d text of hello plus one 2d label per font, each label prefixed
            // with its index in brackets.
            Assert.Equal(names.Length + 1, draws.Length);
            Assert.Equal("3dText: Text3d \"hello\" height 2.5 at 0,0,0 (" + names.Last() + ") | colour 0,0,0", draws[0]);
            Assert.Contains("\"[0] " + names[0] + " | ", draws[1]);
            // M=0 draws nothing.
            Assert.Empty(Draw(d, "n"));
        }

        [Fact]
        public void BakeGeo_AddsEachKindOnTheLayer_WithMaterial_AndDeletesTheLayersObjects()
        {
            // g bakes a box, a brep, a curve, circles and the two characters of OK, and q adds two
            // points, all on one layer. off has no B and bakes nothing.
            var d = new Def("bx = BoxOnPln X=4 Y=4 Z=4", "s = Spiral N=2", "p = PNCreate R=3", "t = TextCharOutline C=\"OK\" H=3",
                "g = BakeGeo G=bx.1 G=bx.B G=s.C G=p.Cir G=t.DM_T L*=\"DisplayTests parts\" B=true",
                "q = BakeGeo G=[{1,2,3};{4,5,6}] L*=\"DisplayTests parts\" B=true", "off = BakeGeo G=s.C L*=\"DisplayTests off\"");
            // Describe gives one line per object, and the kind before the colon is kept for lines
            // on the parts layer, in the order the items were given.
            Assert.Equal(new[] { "Box", "Brep", "NurbsCurve", "Circle", "Text", "Text", "Point3d", "Point3d" },
                RhinoDoc.ActiveDoc.Describe().Split('\n').Where(l => l.Contains("| layer DisplayTests parts")).Select(l => l.Trim().Split(':')[0]));
            // Without B the layer is never created.
            Assert.Null(RhinoDoc.ActiveDoc.Layers.FindName("DisplayTests off"));
            // Baking with the PBR material assigns it to the baked object and adds it to the
            // document's render materials.
            d.Run("pbr = PBRMaterialCreate BC=\"255,0,0\"", "m = BakeGeo G=s.C L*=\"DisplayTests shiny\" R*=pbr.R B=true");
            Assert.Equal("PBR No Texture", OnLayer("DisplayTests shiny").Single().RenderMaterial.Name);
            Assert.Contains(RhinoDoc.ActiveDoc.RenderMaterials, m => m.Name == "PBR No Texture");
            // D=true deletes every object on the parts layer, and on a missing layer it creates
            // nothing.
            d.Run("x = BakeGeo G=s.C L*=\"DisplayTests parts\" D=true B=true", "y = BakeGeo G=s.C L*=\"DisplayTests none\" D=true");
            Assert.Empty(OnLayer("DisplayTests parts"));
            Assert.Null(RhinoDoc.ActiveDoc.Layers.FindName("DisplayTests none"));
        }

        [Fact]
        public void BakeHatch_AddsHatchesOnTheLayer_RefusesCurves_AndDeletes()
        {
            // h gets two hatches as persistent data and is expired without a recompute, then
            // solved, so exactly two hatches land on its layer.
            var d = new Def("h = BakeHatch L*=\"DisplayTests hatches\" B=true", "s = Spiral", "c = BakeHatch H=s.C B=true");
            ((Param_GenericObject)d["h"].Params.Input[0]).SetPersistentData(new Hatch(), new Hatch());
            d["h"].ExpireSolution(false);
            d.Run("solve");
            Assert.All(OnLayer("DisplayTests hatches"), o => Assert.IsType<Hatch>(o.Geometry));
            Assert.Equal(2, OnLayer("DisplayTests hatches").Length);
            // A curve wired to H fails conversion with exactly this message.
            Assert.Equal(new[] { "Data conversion failed from Curve to Hatch" }, d.Messages("c", GH_RuntimeMessageLevel.Error));
            // D=true empties the hatch layer.
            d.Run("x = BakeHatch H=s.C L*=\"DisplayTests hatches\" D=true");
            Assert.Empty(OnLayer("DisplayTests hatches"));
        }

        [Fact]
        public void BakeClean_DeletesEveryObjectAndLayerOnlyWhenOn()
        {
            // off has no C and deletes nothing, so the baked spiral stays on its layer.
            var d = new Def("s = Spiral", "g = BakeGeo G=s.C L*=\"DisplayTests clean\" B=true", "off = BakeClear");
            Assert.Single(OnLayer("DisplayTests clean"));
            // With C=true every object is deleted and only the Default layer remains.
            d.Run("c = BakeClear C=true");
            var after = RhinoDoc.ActiveDoc.Describe();
            Assert.Contains("objects (0):", after);
            Assert.Contains("layers (1): Default (0,0,0)", after);
        }
    }
}
