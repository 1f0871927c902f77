/*
 * Checks the file-writing and media components, plus the trace, sound and person samples, by
 * running definitions and then reading the files and outputs they leave. Each test that writes
 * gets its own temporary folder from NewFolder. Def.At sets the definition's file path, from which
 * exports without an explicit name take theirs. Sequence numbers such as _0 and _1 come from files
 * already in the folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Xunit;

namespace DM.Tests
{
    /// <summary>Exports, animation, trace, sound and the person sample.</summary>
    public class ExportTests
    {
        private static string NewFolder()
        {
            // A random GUID name keeps runs from finding each other's numbered files.
            string dir = Path.Combine(Path.GetTempPath(), "dm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A 40x30 white image with a black 15x12 rectangle from (10,8) to (25,20), for tracing.
        /// </summary>
        private static string Square(string dir)
        {
            string path = Path.Combine(dir, "square.png");
            using (var b = new Bitmap(40, 30))
            {
                using (var g = Graphics.FromImage(b)) { g.Clear(Color.White); g.FillRectangle(Brushes.Black, 10, 8, 15, 12); }
                b.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void Exports_WriteTheGivenGeometry_NumberedInSequence()
        {
            string dir = NewFolder();
            // Files without a given folder and name follow the definition path, giving run_0.
            var d = Def.At(Path.Combine(dir, "run.def"),
                "b = BoxOnPln X=10 Y=20 Z=5", "m = MshHQ B=b.B R=true", "s = Spiral",
                "g = Expo3dm G=b.B E=true",
                "e = ExpoBrep B=b.B R=true F*=\"" + dir + "\" N*=\"part\"",
                "c = ExportCrv C=s.C E=true Ex=\"dwg\"",
                "x = ExpoMesh M=m.G R=true");
            Assert.Equal(Path.Combine(dir, "run_0.3dm"), d.Out("g.N").Single());
            Assert.Contains("box -5,-10,0 - 5,10,5", File.ReadAllText(Path.Combine(dir, "part_0.stp")));
            Assert.Contains("Curve", File.ReadAllText((string)d.Out("c.N").Single()));
            Assert.Contains("Mesh", File.ReadAllText(Path.Combine(dir, "run_0.stl")));
            d.Run("e2 = ExpoBrep B=b.B R=true F*=\"" + dir + "\" N*=\"part\"");
            // part_0 already exists, so the next file is part_1 and N lists only it.
            Assert.Equal(new object[] { Path.Combine(dir, "part_1.stp") }, d.Out("e2.N")); // only the file written
            // Without a definition path, Expo3dm writes nothing and gives no name.
            Assert.Empty(new Def("n = Expo3dm E=true").Out("n.N"));
        }

        [Fact]
        public void Save3dm_WritesTheDocumentWhereAsked()
        {
            string dir = NewFolder();
            var d = new Def("s = Save3dm S=true F*=\"" + dir + "\" N*=\"model\"");
            Assert.Equal(Path.Combine(dir, "model.3dm"), d.Out("s.P").Single());
            // The file is expected to start with that header text.
            Assert.StartsWith("# plain document file", File.ReadAllText(Path.Combine(dir, "model.3dm")));
        }

        [Fact]
        public void ExportAnimation_WritesEveryFrame_AndWarnsOfAMissingFolder()
        {
            string dir = NewFolder(), frames = Path.Combine(dir, "frames");
            Directory.CreateDirectory(frames);
            for (int i = 0; i < 3; i++)
                using (var b = new Bitmap(16, 12)) b.Save(Path.Combine(frames, "f" + i + ".png"), ImageFormat.Png);
            // "a" turns three 16x12 frames into an 8x6 clip; "m" points at a folder that does not
            // exist.
            var d = new Def("a = ExportAnimation IF=\"" + frames + "\" W=8 H=6 Fr=2 E=true F*=\"" + dir + "\" N*=\"clip\"",
                "m = ExportAnimation IF=\"" + Path.Combine(dir, "none") + "\" W=8 H=6 Fr=2 E=true");
            byte[] avi = File.ReadAllBytes((string)d.Out("a.N").Single());
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(avi, 0, 4));
            // In the AVI main header, offset 48 holds the total frame count (3) and offset 64 the
            // width (8).
            Assert.Equal(3, BitConverter.ToInt32(avi, 48));
            Assert.Equal(8, BitConverter.ToInt32(avi, 64));
            Assert.Single(d.Messages("m", GH_RuntimeMessageLevel.Warning));
            // The folder dialog chooses a folder that holds ffmpeg.exe.
            File.WriteAllText(Path.Combine(dir, "ffmpeg.exe"), "");
            // The dialog line answers the folder dialog before the menu item opens it.
            var f = new Def("dialog \"" + dir + "\"", "a = ExportAnimation IF=\"" + frames + "\" W=8 H=6 Fr=2", "menu a \"选择...\\ffmpeg\\bin路径\"");
            Assert.Equal("mp4解码器已加载", f["a"].Message);
        }

        [Fact]
        public void Trace_OutlinesTheBlackShape_ToSvgAndBitmap()
        {
            string dir = NewFolder();
            // T=128 sets the threshold and S=0 the smoothing; S=true also saves the SVG next to
            // t.def as t_0.
            var d = Def.At(Path.Combine(dir, "t.def"), "r = BmpRead P=\"" + Square(dir) + "\"", "t = TrcCreate B=r.B T=128 S=0",
                "b = Trc->Bmp DM_T=t.DM_T R=true", "s = Trc->Svg DM_T=t.DM_T E=true S=true");
            string svg = (string)d.Out("s.S").Single();
            Assert.Contains("M17.5,20 L10,20", svg);
            Assert.Equal(svg, File.ReadAllText(Path.Combine(dir, "t_0.svg")));
            var traced = (Bitmap)d.Out("b.B").Single();
            Assert.Equal(new Size(40, 30), traced.Size);
            // (15,12) lies inside the black rectangle and (2,2) outside it.
            Assert.Equal(0, traced.GetPixel(15, 12).R);
            Assert.Equal(255, traced.GetPixel(2, 2).R);
        }

        [Fact]
        public void ContourClean_KeepsContoursHoldingAPoint_AndRejectsOthers()
        {
            // Circles of radius 1 and 5 around the origin, checked against the origin and (10,10).
            var d = new Def("p = PNCreate R=[1;5] S=0", "c = ContourClean C=p.Crv P=[{0,0,0};{10,10,0}]");
            Assert.Equal(2, d.Out("c.Ca").Length);
            Assert.Single(d.Out("c.Cb"));
        }

        [Fact]
        public void SoundRandom_WritesFiveSecondsOfMonoWav()
        {
            string dir = NewFolder(), cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = dir;
                new Def("s = SR R=true");
                byte[] wav = File.ReadAllBytes(Directory.GetFiles(dir, "*.wav").Single());
                Assert.Equal("WAVE", System.Text.Encoding.ASCII.GetString(wav, 8, 4));
                // 16-bit mono at 44100 Hz for 5 seconds is 441000 data bytes, plus 46 bytes of
                // header.
                Assert.Equal(44100 * 2 * 5, wav.Length - 46);
            }
            finally { Environment.CurrentDirectory = cwd; }
        }

        [Fact]
        public void Person_TravelsThroughItsParameterAndBack()
        {
            var d = new Def("c = PersonCreate Name=\"Ann\" Money=[1;2;3]", "p = Person 0=c.Person", "r = PersonReader Person=p", "m = MR N=c.Person D=1");
            // A person cast to a number gives the age.
            Assert.Equal(new object[] { 39.0 }, d.Out("m.N"));
            Assert.Equal(new object[] { "Ann" }, d.Out("r.Name"));
            Assert.Equal(new object[] { 1.0, 2.0, 3.0 }, d.Out("r.Money"));
        }
    }
}
