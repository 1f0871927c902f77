/*
 * Xunit tests that build Grasshopper definitions through the Def helper and check what they leave
 * in the active Rhino document: backdrop, sun and ground settings, environments, lights, render
 * materials, views and saved captures. Every test works on the one shared document, so settings,
 * views, lights and materials from one definition stay visible to later definitions and tests. The
 * helpers make unique temporary folders, small bitmaps and content files, and can point the
 * application-data folder at a temporary folder so lookups in Rhino content find only the files a
 * test writes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Render;
using Xunit;

namespace DM.Tests
{
    public class RenderTests
    {
        /// <summary>
        /// The active document is static and shared, so each assertion reads whatever the latest
        /// definition wrote into it.
        /// </summary>
        private static RhinoDoc Doc => RhinoDoc.ActiveDoc;
        /// <summary>
        /// Joins a component's error messages with single spaces; yields an empty string when there
        /// are none, so equality checks against one message also prove there is exactly one.
        /// </summary>
        private static string Errors(Def d, string id) => string.Join(" ", d.Messages(id, GH_RuntimeMessageLevel.Error));

        private static string TempDir()
        {
            // A GUID in "N" form gives each call its own folder, so files from different tests or
            // repeated calls never meet.
            string dir = Path.Combine(Path.GetTempPath(), "dm-render-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A bitmap file of this size, for BmpRead.</summary>
        private static string Png(string dir, int w, int h)
        {
            string path = Path.Combine(dir, "b.png");
            // The whole bitmap is one colour and the file is always named b.png, so a second call
            // in the same folder replaces the first file.
            using (var b = new Bitmap(w, h)) { using (var g = Graphics.FromImage(b)) g.Clear(Color.FromArgb(90, 140, 200)); b.Save(path); }
            return path;
        }

        /// <summary>
        /// Disposing the bitmap before returning releases the file, so later steps can read or
        /// remove it.
        /// </summary>
        private static Size SizeOf(string file) { using (var b = new Bitmap(file)) return b.Size; }

        /// <summary>The document's line for a view (camera, projection, display mode).</summary>
        private static string ViewLine(string name) => Doc.Describe().Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(name + " ")).Replace(" (active)", "");

        /// <summary>
        /// Runs with the user's application-data folder moved into dir, so the Rhino content paths the code builds
        /// (application data + "\McNeel\Rhinoceros\7.0\Localization\...") lie there; gives that application-data folder.
        /// </summary>
        private static T WithAppData<T>(string dir, Func<string, T> run)
        {
            // The old value is kept so the finally block can put it back even when run throws.
            string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // On non-Windows .NET, SpecialFolder.ApplicationData is resolved from XDG_CONFIG_HOME,
            // so this redirects it into dir/cfg for the duration of run.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "cfg"));
            try { return run(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)); }
            finally { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old); }
        }

        /// <summary>
        /// Joins with backslashes by string concatenation rather than Path.Combine, and ends with a
        /// separator so callers append a relative path directly.
        /// </summary>
        private static string Localization(string appData) => appData + "\\McNeel\\Rhinoceros\\7.0\\Localization\\";

        private static void Content(string folder, string file, string xml)
        {
            // Creates every missing parent folder first, because callers pass nested relative
            // paths such as "en-US/Render Content/Sky Blue.renv".
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
            File.WriteAllText(Path.Combine(folder, file), xml);
        }

        // ---- environment and backdrop ----

        [Fact]
        public void EnvironmentBackdrop_WritesBackgroundSunSkylightAndGround()
        {
            // Top and bottom swatches feed a gradient backdrop; the assertions check both colours
            // exactly and the sun's azimuth, altitude and intensity through the document
            // description.
            var d = new Def("t = Swatch V=\"10,20,30\"", "b = Swatch V=\"200,210,220\"",
                "e = EnvironmentBackDrop TC=t BC=b 3=true AZ=120 AL=30 I=2 7=true G=true 9=true 10=true");
            Assert.Equal(BackgroundStyle.Gradient, Doc.RenderSettings.BackgroundStyle);
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), Doc.RenderSettings.BackgroundColorTop.ToArgb());
            Assert.Equal(Color.FromArgb(200, 210, 220).ToArgb(), Doc.RenderSettings.BackgroundColorBottom.ToArgb());
            Assert.True(Doc.Lights.Sun.Enabled && Doc.Lights.Skylight.Enabled && Doc.GroundPlane.Enabled);
            Assert.Contains("sun on azimuth 120 altitude 30 intensity 2", Doc.Describe());
        }

        [Fact]
        public void EnvironmentBackdropOB_SkylightSwitchesTheSun_MenuTurnsGroundOn()
        {
            // This earlier definition runs first, so the ground plane's later state comes from the
            // second definition and its menu item, not from a fresh document.
            new Def("e = EnvironmentBackDrop 10=true");
            var d = new Def("t = Swatch V=\"1,2,3\"", "e = EnvBDOB CT=t S=true");
            Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), Doc.RenderSettings.BackgroundColorTop.ToArgb());
            Assert.True(Doc.Lights.Sun.Enabled && Doc.Lights.Skylight.Enabled);
            Assert.False(Doc.GroundPlane.Enabled);
            // The menu item is chosen by its displayed text, exactly as the component shows it.
            d.Run("menu e \"地面开启\"");
            Assert.True(Doc.GroundPlane.Enabled);
        }

        [Fact]
        public void EnvironmentBackdropOBB_PlacesTheSun_OnlyWhenRun()
        {
            new Def("e = EnvironmentBackDropOBB 3=true AZ=270 AL=10 I=3 9=true");
            // The direction's 0.985 and 0.174 are cos 10° and sin 10°; at azimuth 270 all of the
            // horizontal part lies on −X, giving -0.985,0,0.174.
            Assert.Contains("sun on azimuth 270 altitude 10 intensity 3 direction -0.985,0,0.174", Doc.Describe());
            // Neither later definition passes 3=true, and the sun keeps intensity 3 from the
            // first, though the second asks for I=5.
            new Def("e = EnvironmentBackDropOBB AZ=90");
            new Def("e = EnvironmentBackDrop AZ=90 I=5");
            Assert.Equal(3.0, Doc.Lights.Sun.Intensity);
        }

        [Fact]
        public void EnvironmentLoad_FindsTheFileInRhinoContent_AndAddsIt()
        {
            string dir = TempDir();
            // The environment file is written only under the redirected Rhino content folder, so
            // the wildcard "Sky*.renv" can match nothing else.
            var d = WithAppData(dir, appData =>
            {
                Content(Localization(appData), "en-US/Render Content/Sky Blue.renv", "<environment name=\"Sky Blue\"/>");
                return new Def("e = Env F=[\"Sky*.renv\";\"none.renv\"] A=true");
            });
            var env = (RenderEnvironment)d.Out("e.E").Single();
            Assert.Equal(new object[] { "Sky Blue" }, d.Out("e.N"));
            Assert.Contains(env, Doc.RenderEnvironments);
            // "none.renv" matches no file and yields exactly this one error, while the matching
            // file is still loaded and added.
            Assert.Equal("The file is NOT found.", Errors(d, "e"));
        }

        [Fact]
        public void EnvironmentSearch_ListsMatchingEnvironmentsBelowTheFolder()
        {
            string dir = TempDir();
            Content(dir, "Studio.renv", "<environment name=\"Studio\"/>");
            Content(dir, "sub/Sky.renv", "<environment name=\"Sky Dome\"/>");
            // The empty key matches both files, "Sky" matches one and "zz" none, giving three
            // names; the name comes from the file's name attribute plus ".renv", so sub/Sky.renv
            // is listed as "Sky Dome.renv". The second component points at a folder that does not
            // exist.
            var d = new Def($"s = EnvSearch P=\"{dir}\" K=[\"\";\"Sky\";\"zz\"] A=true", "m = EnvSearch P=\"/no/such/folder\"");
            Assert.Equal(new[] { "Sky Dome.renv", "Sky Dome.renv", "Studio.renv" }, d.Out("s.N").Cast<string>().OrderBy(n => n));
            // Each match is added as its own environment, so the two "Sky Dome" results are two
            // separate entries in the document.
            Assert.Equal(2, Doc.RenderEnvironments.Count(e => e.Name == "Sky Dome" && d.Out("s.E").Contains(e)));
            Assert.Single(d["s"].RuntimeMessages(GH_RuntimeMessageLevel.Remark));
            Assert.Single(d.Messages("m", GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void EnvironmentSet_MakesTheEnvironmentCurrent_OffRestoresStudioWhereItsFileIs()
        {
            string dir = TempDir();
            Content(dir, "a.renv", "<environment name=\"Alpha\"/>");
            Content(dir, "b.renv", "<environment name=\"Beta\"/>");
            // a.E goes to any-usage and b.E to lighting; with S=true both become current and the
            // any-usage one is also added to the document.
            new Def($"a = EnvSearch P=\"{dir}\" K=\"a\"", $"b = EnvSearch P=\"{dir}\" K=\"b\"", "s = EnvSet A=a.E L=b.E S=true");
            Assert.Equal("Alpha", Doc.CurrentEnvironment.ForAnyUsage.Name);
            Assert.Equal("Beta", Doc.CurrentEnvironment.ForLighting.Name);
            Assert.Contains(Doc.CurrentEnvironment.ForAnyUsage, Doc.RenderEnvironments);
            // Without S=true the current any-usage environment is set to the Studio file looked up
            // in Rhino content.
            new Def($"a = EnvSearch P=\"{dir}\" K=\"a\"", "s = EnvSet A=a.E");
            Assert.Null(Doc.CurrentEnvironment.ForAnyUsage); // no Rhino content here: the Studio file is missing
            WithAppData(dir, appData =>
            {
                // With a Studio.renv under Default Content in the redirected folder, the same
                // definition now finds it and makes it current.
                File.WriteAllText(Localization(appData) + "en-US\\Render Content\\Default Content\\Studio.renv", "<environment name=\"Studio\"/>");
                return new Def($"a = EnvSearch P=\"{dir}\" K=\"a\"", "s = EnvSet A=a.E");
            });
            Assert.Equal("Studio", Doc.CurrentEnvironment.ForAnyUsage.Name);
        }

        // ---- lights ----

        [Fact]
        public void LightCreate_MakesPointLinearAndRectangularLights_OnTheLightsLayer()
        {
            // The 6 by 4 bitmap gives BmpPln a rectangle of area 24 for the rectangular light; the
            // camera's aim line becomes the linear light; "off" omits 4=true.
            string png = Png(TempDir(), 6, 4);
            var d = new Def("c = Swatch V=\"255,200,100\"", "cam = ViewCamera P={0,-50,77} A={0,0,77}", $"bm = BmpRead P=\"{png}\"", "r = BmpPln B=bm.B",
                "l = LightCreate G=[{0,0,77};{10,0,77}] C=c I=0.7 4=true", "ln = LightCreate G=cam.A 4=true", "re = LightCreate G=r.R I=2 4=true", "off = LightCreate G={0,5,77}");
            // Keeps only lights at Z = 77 or rectangular ones of intensity 2, so lights left on
            // the shared Lights layer by other tests are not counted.
            Light[] Lights() => Doc.Objects.FindByLayer(Doc.Layers.FindName("Lights")).Select(o => (Light)o.Geometry)
                .Where(x => Math.Abs(x.Location.Z - 77) < 1e-9 || x.LightStyle == LightStyle.WorldRectangular && x.Intensity == 2).ToArray();
            var lights = Lights();
            // Two points, one linear and one rectangular light: the "off" component adds none.
            Assert.Equal(4, lights.Length);
            Assert.Equal(new[] { 0.0, 10.0 }, lights.Where(x => x.LightStyle == LightStyle.WorldPoint).Select(x => x.Location.X));
            Assert.All(lights.Where(x => x.LightStyle == LightStyle.WorldPoint), x => Assert.Equal(Color.FromArgb(255, 200, 100).ToArgb(), x.Diffuse.ToArgb()));
            // The aim line runs from (0,-50,77) to (0,0,77), so the linear light's length vector
            // is (0,50,0).
            Assert.Equal(new Vector3d(0, 50, 0), lights.Single(x => x.LightStyle == LightStyle.WorldLinear).Length);
            var rect = lights.Single(x => x.LightStyle == LightStyle.WorldRectangular);
            // Width times length of the rectangle light equals the 6 by 4 bitmap's area, 24, to
            // six decimals.
            Assert.Equal(24.0, rect.Width.Length * rect.Length.Length, 6);
            d.Run("solve");
            Assert.Equal(4, Lights().Length); // the lights of the last solve are replaced, not added to
            var v = new Def("v = LightCreate I=4 4=true"); // no geometry: nothing is made
            // The first input of the geometry-less component is given a vector directly, then the
            // component is expired and re-solved so the new data is used.
            var g = (Grasshopper.Kernel.Parameters.Param_GenericObject)v["v"].Params.Input[0];
            g.SetPersistentData(new Vector3d(0, 0, -1));
            v["v"].ExpireSolution(false);
            v.Run("solve");
            // A downward vector yields exactly one directional light of intensity 4 on the Lights
            // layer.
            Assert.Single(Doc.Objects.FindByLayer(Doc.Layers.FindName("Lights")), o => o.Geometry is Light x && x.LightStyle == LightStyle.WorldDirectional && x.Intensity == 4);
        }
        // ---- render materials ----

        [Fact]
        public void RenderMaterialSample_GivesThePresets_ClampsTheIndex_AndLoadsRhinoContentWhereItIs()
        {
            // Index 0 and -5 give null, 2 gives Plaster, 10 gives PBR Crystal Glass, and 14 gives
            // null because its file lives in Rhino content that is empty here.
            var d = new Def("s = RM S=[0;2;10;-5;14]");
            var r = d.Out("s.R");
            Assert.Null(r[0]);
            Assert.Null(r[3]);
            Assert.Equal(new[] { "Plaster", "PBR Crystal Glass" }, new[] { r[1], r[2] }.Cast<RenderMaterial>().Select(m => m.Name));
            Assert.Contains("type=\"Physically Based\"", (string)d.Out("s.M")[2]);
            Assert.Null(r[4]); // Rhino's library material is not here
            // With White Matte.rmtl written under the redirected Render Content folder and no S
            // given, the single output is that material.
            var w = WithAppData(TempDir(), appData =>
            {
                File.WriteAllText(Localization(appData) + "en-US\\Render Content\\White Matte.rmtl", "<material name=\"White Matte\"/>");
                return new Def("s = RM");
            });
            Assert.Equal("White Matte", ((RenderMaterial)w.Out("s.R").Single()).Name);
        }

        [Fact]
        public void RenderMaterialAdd_AddsOnlyWhenAsked()
        {
            // The string input is not a render material, so "n" reports exactly one error.
            var d = new Def("s = RM S=[2;3]", "a = RMAdd RM=s.R A=true", "n = RMAdd RM=\"text\" A=true");
            Assert.All(d.Out("s.R"), m => Assert.Contains((RenderMaterial)m, Doc.RenderMaterials));
            Assert.Single(d.Messages("n", GH_RuntimeMessageLevel.Error));
            // Without A=true the material is produced but not added to the document.
            var off = new Def("s = RM S=4", "a = RMAdd RM=s.R");
            Assert.DoesNotContain((RenderMaterial)off.Out("s.R")[0], Doc.RenderMaterials);
        }

        [Fact]
        public void RenderMaterialCrystal_IsPhysicallyBasedWithTheGivenSettings()
        {
            // Two opacity values give two materials; the diffuse value "255,200,30,40" is the
            // swatch with alpha 255 written first.
            var d = new Def("c = Swatch V=\"200,30,40\"", "m = RMCrystal C=c O=[0;0.5] I=1.52 M=0.1 R=0.2");
            var xml = d.Out("m.M").Cast<string>().ToArray();
            Assert.Equal(2, xml.Length);
            Assert.All(xml, x => Assert.Contains("<parameter name=\"pbr-OpacityIOR\" value=\"1.52\" />", x));
            Assert.Contains("<parameter name=\"transparency\" value=\"0.5\" />", xml[1]);
            Assert.Contains("<parameter name=\"diffuse\" value=\"255,200,30,40\" />", xml[0]);
            Assert.All(d.Out("m.R"), m => Assert.Equal("PBR Crystal Glass", ((RenderMaterial)m).Name));
        }

        [Fact]
        public void RenderMaterialEmission_SetsTheEmissionColour_AndAddsWhenAsked()
        {
            // A=[true;false] adds only the first material; I=0.5 halves red 255 to 127.5, written
            // as 128; "off" lacks R=true and outputs no material.
            var d = new Def("c = Swatch V=\"255,0,0\"", "e = RMEmi C=c A=[true;false] R=true", "h = RMEmi C=c I=0.5 R=true", "off = RMEmi C=c A=true");
            var r = d.Out("e.R").Cast<RenderMaterial>().ToArray();
            Assert.Contains("<parameter name=\"emission\" value=\"255,255,0,0\" />", r[0].Xml);
            Assert.Contains(r[0], Doc.RenderMaterials);
            Assert.DoesNotContain(r[1], Doc.RenderMaterials);
            Assert.Contains("<parameter name=\"emission\" value=\"255,128,0,0\" />", (string)d.Out("h.M").Single());
            Assert.Empty(d.Out("off.R"));
        }

        [Fact]
        public void RenderMaterialLoad_LoadsEveryMatchInRhinoContent()
        {
            var d = WithAppData(TempDir(), appData =>
            {
                Content(Localization(appData), "en-US/Render Content/Metal/Polished Gold.rmtl", "<material name=\"Polished Gold\"/>");
                Content(Localization(appData), "en-US/Render Content/Metal/Matte Steel.rmtl", "<material name=\"Matte Steel\"/>");
                // Both .rmtl files sit in a Metal subfolder of Render Content and are still found;
                // "none.rmtl" adds the single not-found error.
                return new Def("m = RML F=[\"*.rmtl\";\"none.rmtl\"] A=true");
            });
            var names = d.Out("m.R").Cast<RenderMaterial>().Select(m => m.Name).OrderBy(n => n);
            Assert.Equal(new[] { "Matte Steel", "Polished Gold" }, names);
            Assert.All(d.Out("m.R"), m => Assert.Contains((RenderMaterial)m, Doc.RenderMaterials));
            Assert.Equal("The file is NOT found.", Errors(d, "m"));
        }

        [Fact]
        public void RenderMaterialSearch_ListsFoldersAndMaterials_SubfoldersOnlyWhenAsked()
        {
            var d = WithAppData(TempDir(), appData =>
            {
                string lib = Localization(appData);
                Content(lib, "Clay.rmtl", "<material name=\"Red Clay\"/>");
                Content(lib, "en-US/Gold.rmtl", "<material name=\"Polished Gold\"/>");
                // S=true lists Clay.rmtl and en-US/Gold.rmtl, S=false only Clay.rmtl, so "Red
                // Clay" appears twice and "Polished Gold" once, while both runs report the
                // sub-folder "/en-US".
                return new Def($"s = MatFetch P=\"{lib}\" S=[true;false]", "k = MatFetch P=\"/no/such/folder\"");
            });
            Assert.Equal(new object[] { "/en-US", "/en-US" }, d.Out("s.S"));
            Assert.Equal(new[] { "Polished Gold", "Red Clay", "Red Clay" }, d.Out("s.N").Cast<string>().OrderBy(n => n));
            Assert.Equal("The input folder is not found", Errors(d, "k"));
            // A folder path of this machine, with a real sub-folder.
            string plain = TempDir(); Directory.CreateDirectory(Path.Combine(plain, "metals"));
            // Sub-folders are reported relative to the given folder with a leading slash, here
            // "/metals".
            Assert.Equal(new object[] { "/metals" }, new Def($"p = MatFetch P=\"{plain}\"").Out("p.S"));
        }

        [Fact]
        public void RenderMaterialTexture_PutsTheBitmapInTheChosenSlots()
        {
            string png = Png(TempDir(), 6, 4);
            // D=true and 4=true put the bitmap in the diffuse and bump slots; "n" with A=false
            // passes the same material object through and outputs null for RT.
            var d = new Def($"b = BmpRead P=\"{png}\"", "s = RM S=2", "t = RMTexture RM=s.R B=b.B D=true 4=true", "n = RMTexture RM=s.R B=b.B A=false");
            string xml = (string)d.Out("t.M")[0];
            Assert.Contains("slot=\"diffuse-texture\"", xml);
            Assert.Contains("slot=\"bump-texture\"", xml);
            Assert.Contains("<parameter name=\"bitmap\" value=\"6x4\" />", xml);
            Assert.NotNull(d.Out("t.RT")[0]);
            Assert.Same(d.Out("s.R")[0], d.Out("n.R")[0]);
            Assert.Null(d.Out("n.RT")[0]);
        }

        [Fact]
        public void PBRMaterialCreate_BuildsTexturedAndPlainMaterials()
        {
            string png = Png(TempDir(), 6, 4);
            // The starred inputs build a textured material whose child slots carry T*=0.5 as
            // amount 50; the plain output has no child slots; "q" gives opacity 0.4, written as
            // transparency 0.6; "off" with R=false outputs nothing.
            var d = new Def($"b = BmpRead P=\"{png}\"", "c = Swatch V=\"180,120,60\"",
                "p = PBRMaterialCreate B*=b.B T*=0.5 BC=c Met=0.8 A=true", "q = PBRMaterialCreate Opa=0.4", "off = PBRMaterialCreate R=false");
            var textured = (RenderMaterial)d.Out("p.R*")[0];
            var plain = (RenderMaterial)d.Out("p.R")[0];
            Assert.Contains("<child slot=\"pbr-base-color\" on=\"true\" amount=\"50\">", textured.Xml);
            Assert.Contains("<child slot=\"pbr-opacity\" on=\"true\" amount=\"50\">", textured.Xml);
            Assert.DoesNotContain("<child", plain.Xml);
            Assert.Contains("<parameter name=\"pbr-Metallic\" value=\"0.8\" />", plain.Xml);
            Assert.Contains(textured, Doc.RenderMaterials);
            Assert.Contains(plain, Doc.RenderMaterials);
            Assert.Contains("<parameter name=\"transparency\" value=\"0.6\" />", (string)d.Out("q.M")[0]);
            Assert.Empty(d.Out("q.RT"));
            Assert.Empty(d.Out("off.R"));
        }

        [Fact]
        public void RenderSetting_RunsWithAndWithoutOpeningThePages()
        {
            // Only checks that both settings, with and without the extra flags, raise no error.
            var d = new Def("s = RS", "o = RS R=true P=true");
            Assert.Empty(d["s"].RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(d["o"].RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }
        // ---- views, cameras and captures ----

        [Fact]
        public void ViewCamera_AimsAtTheBoxFromTheFront_OrFromTheGivenPoints()
        {
            // For a 100 by 40 by 30 box, the camera aims at the box's mid-height, z 15, from 1000
            // units straight in front along −Y.
            var d = new Def("b = BoxOnPln X=100 Y=40 Z=30", "c = ViewCamera B=b.1 L=120 T=0.3", "p = ViewCamera P={0,-50,10} A={5,0,10}");
            var c = (RENRITIA.DM_Camera)d.Out("c.C")[0];
            Assert.Equal(new Point3d(0, 0, 15), c.Target);
            Assert.Equal(new Point3d(0, -1000, 15), c.Location);
            Assert.Equal(120.0, c.LensLength);
            Assert.Equal(0.3, c.TiltAngle);
            Assert.Equal(new Line(new Point3d(0, -50, 10), new Point3d(5, 0, 10)), d.Out("p.A")[0]);
        }

        [Fact]
        public void ViewCameraOrbit_CirclesTheScaledBox()
        {
            // U=0 and U=0.25 place two cameras on the orbit; "n" has no box and gives one warning.
            var d = new Def("b = BoxOnPln X=100 Y=40 Z=30", "o = ViewCameraOrbit B=b.1 Z=2 L=80 H=5 U=[0;0.25] V=0.5", "n = ViewCameraOrbit");
            var cams = d.Out("o.C").Cast<RENRITIA.DM_Camera>().ToArray();
            Assert.All(cams, c => Assert.Equal(new Point3d(0, 0, 20), c.Target));
            Assert.All(cams, c => Assert.Equal(400.0, c.Location.DistanceTo(c.Target), 6)); // twice the longer side of the box scaled by 2
            // Two points a quarter turn apart on a circle of radius 400 are 400√2 apart, so
            // dividing by √2 gives 400 again.
            Assert.Equal(400.0, cams[0].Location.DistanceTo(cams[1].Location) / Math.Sqrt(2), 6); // a quarter turn apart
            Assert.Single(d.Messages("n", GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void ViewAdd_CreatesANamedFloatingViewAndSetsItsCamera()
        {
            // W=[400;5] uses one view named T-Add for both widths and gives widths 400 and 10, so
            // 5 is raised to 10; M=12 is an unknown display mode and creates no view; "n" has no
            // camera and creates none.
            var d = new Def("b = BoxOnPln X=100 Y=40 Z=30", "c = ViewCamera B=b.1 L=120 T=0.3",
                "v = ViewAdd C=c.C N=\"T-Add\" W=[400;5] H=300 M=9 P=false A=true", "m = ViewAdd C=c.C N=\"T-Bad\" M=12 A=true", "n = ViewAdd N=\"T-None\" W=300");
            var view = Doc.Views.Find("T-Add", true);
            Assert.All(d.Out("v.V"), v => Assert.Same(view, v));
            Assert.Equal(new object[] { 400, 10 }, d.Out("v.W"));
            Assert.Equal("Raytraced", view.ActiveViewport.DisplayMode.EnglishName);
            Assert.Equal(120.0, view.ActiveViewport.Camera35mmLensLength);
            // A tilt of 0.3 rad leans the camera's up vector toward +X by sin(0.3).
            Assert.Equal(Math.Sin(0.3), view.ActiveViewport.CameraUp.X, 9);
            Assert.StartsWith("T-Add 400x300 floating: Raytraced, perspective", ViewLine("T-Add"));
            Assert.Equal("The DisplayMode is not found.", Errors(d, "m"));
            Assert.Null(Doc.Views.Find("T-Bad", true));
            Assert.Equal(new object[] { 300 }, d.Out("n.W"));
            Assert.Null(Doc.Views.Find("T-None", true));
        }

        [Fact]
        public void ViewAddOB_TakesTheDisplayModeByName()
        {
            // Two names give two distinct views; without P the assertions find a parallel
            // projection.
            var d = new Def("c = ViewCamera", "v = ViewAddOB C=c.C N=[\"T-OB1\";\"T-OB2\"] W=300 H=200 M=\"Ghosted\" A=true");
            Assert.Equal(2, d.Out("v.V").Distinct().Count());
            Assert.StartsWith("T-OB2 300x200 floating: Ghosted, parallel", ViewLine("T-OB2"));
        }

        [Fact]
        public void ViewAddOBB_TakesTheDisplayModeByName_AndRejectsAnUnknownOne()
        {
            // Each display-mode entry gives a width output, 310 twice; "Foo" yields the single
            // not-found error while "Arctic" is applied.
            var d = new Def("c = ViewCamera", "v = ViewAddOBB C=c.C N=\"T-OBB\" W=310 H=210 M=[\"Arctic\";\"Foo\"] P=false A=true");
            Assert.StartsWith("T-OBB 310x210 floating: Arctic, perspective", ViewLine("T-OBB"));
            Assert.Equal(new object[] { 310, 310 }, d.Out("v.W"));
            Assert.Equal("The DisplayMode is not found.", Errors(d, "v"));
        }

        [Fact]
        public void ViewDisplayMode_SetsEveryView_AndRejectsAnUnknownName()
        {
            var d = new Def("v = VD M=\"Pen\" S=true", "x = VD M=\"nothing\" S=true");
            Assert.All(Doc.Views, v => Assert.Equal("Pen", v.ActiveViewport.DisplayMode.EnglishName));
            Assert.Equal("The DisplayMode is not found.", Errors(d, "x"));
            // Puts every view back to Wireframe, so the Pen mode does not carry over to later
            // tests through the shared document.
            new Def("v = VD M=\"Wireframe\" S=true");
        }

        [Fact]
        public void ViewCapture_SavesJpgsOfTheSizeNextToTheDefinition_NumberedInSequence()
        {
            string dir = TempDir();
            string[] lines = { "c = ViewCamera", "v = ViewAdd C=c.C N=\"T-Cap\" A=true", "k = ViewCapture V=v.V W=64 H=48 C=true" };
            // A first run at run.def saves one snapshot, so the second definition's snapshots
            // follow on in the same numbered sequence.
            Def.At(Path.Combine(dir, "run.def"), lines);
            // "m" names a missing folder, "n" has no view, and "t" asks for a transparent 8 by 6
            // capture named "a" in the test folder.
            var d = Def.At(Path.Combine(dir, "run.def"), lines.Concat(new[] { "m = ViewCapture V=v.V F*=\"/no/such/folder\" C=true", "n = ViewCapture C=true",
                $"t = ViewCapture V=v.V F*=\"{dir}\" N*=\"a\" W=8 H=6 T=true S=false C=true" }).ToArray());
            string snap = Path.Combine(dir, "Snapshot");
            // Default captures go to a Snapshot folder beside the definition, named after it with
            // a running number: run_Snapshot_0.jpg and run_Snapshot_1.jpg.
            Assert.Equal(new object[] { Path.Combine(snap, "run_Snapshot_0.jpg"), Path.Combine(snap, "run_Snapshot_1.jpg") }, d.Out("k.N"));
            Assert.Equal(new Size(64, 48), SizeOf(Path.Combine(snap, "run_Snapshot_1.jpg")));
            // A transparent background is saved as a PNG that keeps it.
            Assert.Equal(new object[] { Path.Combine(dir, "a_Snapshot_.png") }, d.Out("t.N"));
            using (var bmp = new Bitmap(Path.Combine(dir, "a_Snapshot_.png"))) Assert.Equal(0, bmp.GetPixel(0, 0).A);
            // Once the folder and name are cleared, the defaults apply again.
            ((Grasshopper.Kernel.Parameters.Param_String)d["t"].Params.Input[1]).PersistentData.Clear();
            ((Grasshopper.Kernel.Parameters.Param_String)d["t"].Params.Input[2]).PersistentData.Clear();
            // Clearing persistent data does not re-solve by itself, so the component is expired
            // and the definition solved again.
            d["t"].ExpireSolution(false); d.Run("solve");
            Assert.Equal(new object[] { Path.Combine(snap, "run_Snapshot_.png") }, d.Out("t.N"));
            Assert.Equal("The input Path does NOT exist.", Errors(d, "m"));
            Assert.Single(d.Messages("n", GH_RuntimeMessageLevel.Warning));
            Assert.Empty(d.Out("n.N"));
        }

        [Fact]
        public void ViewCaptureOB_DrawsTheBackgroundAndTheOutlinesOfTheDocument()
        {
            string dir = TempDir();
            string[] view = { "t = Swatch V=\"250,250,255\"", "b = Swatch V=\"60,60,90\"", "e = EnvironmentBackDrop TC=t BC=b 10=true", "c = ViewCamera P={150,-200,1120} A={0,0,1015}",
                "v = ViewAdd C=c.C N=\"T-OB\" W=400 H=300 M=2 P=false A=true" };
            // The view shows a gradient backdrop, so the top-centre pixel should be near the top
            // swatch and the bottom-centre pixel near the bottom swatch.
            var d = new Def(view.Concat(new[] { $"k = ViewCaptureOB V=v.V F*=\"{dir}\" N*=\"a\" W=160 H=120 C=true" }).ToArray());
            Assert.Equal(new object[] { Path.Combine(dir, "a_Capture.png") }, d.Out("k.P"));
            using (var bmp = new Bitmap(Path.Combine(dir, "a_Capture.png")))
            {
                Assert.Equal(new Size(160, 120), bmp.Size);
                // Compared with ColourClose, so small rendering differences in the gradient still
                // pass.
                Assert.Equal(Color.FromArgb(250, 250, 255).ToArgb(), bmp.GetPixel(80, 0).ToArgb(), new ColourClose());
                Assert.Equal(Color.FromArgb(60, 60, 90).ToArgb(), bmp.GetPixel(80, 119).ToArgb(), new ColourClose());
            }
            // The camera aims at (0,0,1015), 15 above the box placed at z 1000, the same
            // half-height offset that put the target at z 15 for this box at the origin; B=true
            // gives the transparent background checked below.
            new Def(view.Concat(new[] { "x = BoxOnPln X=100 Y=40 Z=30 P={0,0,1000}", "bake = BakeGeo G=x.0 B=true", $"k = ViewCaptureOB V=v.V F*=\"{dir}\" N*=\"t\" W=160 H=120 B=true C=true" }).ToArray());
            using (var bmp = new Bitmap(Path.Combine(dir, "t_Capture.png")))
            {
                Assert.Equal(0, bmp.GetPixel(0, 0).A); // transparent background
                Assert.Contains(Enumerable.Range(0, 160), x => bmp.GetPixel(x, 60).A > 0); // the baked box's outline
            }
        }

        /// <summary>
        /// Treats two ARGB ints as equal when their red, green and blue differ by at most 16 in
        /// total, ignoring alpha; for example (250,250,255) and (245,248,250) differ by 12 and
        /// match.
        /// </summary>
        private sealed class ColourClose : System.Collections.Generic.IEqualityComparer<int>
        {
            public bool Equals(int a, int b) { var x = Color.FromArgb(a); var y = Color.FromArgb(b); return Math.Abs(x.R - y.R) + Math.Abs(x.G - y.G) + Math.Abs(x.B - y.B) <= 16; }
            /// <summary>
            /// A constant hash keeps every pair that Equals accepts hashing alike, which a tolerant
            /// comparison needs.
            /// </summary>
            public int GetHashCode(int a) => 0;
        }

        [Fact]
        public void ViewCaptureOBB_SavesNumberedPngsBesideTheDefinition()
        {
            string dir = TempDir();
            // Captures without a folder are saved beside m.def as m_0.png, and the folder output
            // names that directory.
            var d = Def.At(Path.Combine(dir, "m.def"), "c = ViewCamera", "v = ViewAdd C=c.C N=\"T-OBB-Cap\" A=true", "k = ViewCaptureOBB V=v.V W=30 H=20 C=true");
            Assert.Equal(new object[] { Path.Combine(dir, "m_0.png") }, d.Out("k.N"));
            Assert.Equal(new Size(30, 20), SizeOf(Path.Combine(dir, "m_0.png")));
            Assert.Equal(new object[] { dir }, d.Out("k.F"));
            // A folder once given and then cleared falls back to the definition's folder.
            d.Run($"o = ViewCaptureOBB V=v.V F*=\"{TempDir()}\" W=30 H=20 C=true");
            ((Grasshopper.Kernel.Parameters.Param_String)d["o"].Params.Input[1]).PersistentData.Clear();
            // As with ViewCapture, the cleared input takes effect only after the component is
            // expired and solved again.
            d["o"].ExpireSolution(false); d.Run("solve");
            Assert.Equal(new object[] { dir }, d.Out("o.F"));
        }

        [Fact]
        public void ViewCapturePatent_SavesTheEightProjections_ThenClosesItsView()
        {
            string dir = TempDir();
            // "p" saves eight projections of the box; "m" names an unknown display mode and "e" a
            // mode of only a space.
            var d = Def.At(Path.Combine(dir, "pat.def"), "b = BoxOnPln", "p = ViewCapturePatent B=b.1 W=60 H=40 M=\"Shaded\" C=true",
                "m = ViewCapturePatent B=b.1 M=\"Nope\" C=true", "e = ViewCapturePatent B=b.1 M=\" \"");
            var files = d.Out("p.P").Cast<string>().ToArray();
            Assert.Equal(8, files.Length);
            // Files go to a Patent folder beside pat.def, named pat_Patent_ plus the view, with
            // Top first and TwoPointPerspective last.
            Assert.Equal(Path.Combine(dir, "Patent", "pat_Patent_Top.png"), files[0]);
            Assert.EndsWith("pat_Patent_TwoPointPerspective.png", files[7]);
            Assert.All(files, f => Assert.Equal(new Size(60, 40), SizeOf(f)));
            // The view used for the captures is gone after the run.
            Assert.Null(Doc.Views.Find("Patent_TwoPointPerspective", true));
            Assert.Equal("The DisplayMode is not found.", Errors(d, "m"));
            // A mode made only of whitespace is reported as empty, not as an unknown mode.
            Assert.Equal("The input DisplayMode should not empty.", Errors(d, "e"));
        }
    }
}
