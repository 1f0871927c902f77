/*
 * Each test builds a Def from script lines, then reads outputs by "name.Output" wire and messages
 * by level. The cases cover a missing path, a file that is refused, a default input, and the UID
 * shared by two instances.
 */
using System.IO;
using Grasshopper.Kernel;
using Xunit;

namespace DM.Tests
{
    /// <summary>The licence check stays in force: no file gives nothing, and the stand-in library refuses every file.</summary>
    public class LicenceTests
    {
        /// <summary>
        /// Returns a path under a fixed temp name, filled with text that is no licence. Each run
        /// overwrites the same file, so every test that uses it sees identical content.
        /// </summary>
        private static string RefusedFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "dm-refused.lic");
            File.WriteAllText(path, "not a licence");
            return path;
        }

        [Fact]
        public void License_WithoutFile_WarnsAndGivesNoTier()
        {
            var d = new Def("l = Lic");
            Assert.Equal(new[] { "License NOT found" }, d.Messages("l", GH_RuntimeMessageLevel.Warning));
            Assert.Empty(d.Out("l.L"));
        }

        [Fact]
        public void License_WithAFile_IsRefused()
        {
            string path = RefusedFile();
            var d = new Def("l = Lic P=\"" + path + "\"", "o = LicOBB P=\"" + path + "\"", "ob = LicOB P=\"" + path + "\"");
            // A refused file raises no warning, unlike the missing-file case, so the refusal shows
            // only as empty outputs.
            Assert.Empty(d.Messages("l", GH_RuntimeMessageLevel.Warning));
            Assert.Empty(d.Out("l.L"));
            Assert.Empty(d.Out("o.L"));
            Assert.Empty(d.Out("o.I"));
            Assert.Empty(d.Out("ob.L"));
        }

        [Fact]
        public void OldLicense_WithoutFile_ReportsAnError()
        {
            // LicOB reports the same missing-file text at Error level, where Lic uses Warning.
            var d = new Def("ob = LicOB");
            Assert.Equal(new[] { "License NOT found" }, d.Messages("ob", GH_RuntimeMessageLevel.Error));
            Assert.Empty(d.Out("ob.L"));
        }

        [Fact]
        public void HiddenLicenseValue_WithItsDefaultInput_StaysUndefined()
        {
            var d = new Def("v = V");
            Assert.Equal("UNDEFINED", d.Out("v.L")[0].ToString());
        }

        [Fact]
        public void LicenseUID_IsThisMachinesAndStable()
        {
            // Two separate UID components in one document must agree, so the value cannot depend
            // on the instance.
            var d = new Def("a = UID", "b = UID");
            string uid = (string)d.Out("a.U")[0];
            Assert.False(string.IsNullOrEmpty(uid));
            Assert.Equal(uid, d.Out("b.U")[0]);
        }
    }
}
