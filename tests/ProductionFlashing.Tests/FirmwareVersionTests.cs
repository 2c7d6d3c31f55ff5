/*
 * Checks how version details are read from firmware files, using four cases: a file with a $VER
 * table, an older layout without one, a file with neither, and a file that does not exist.
 */
using System.IO;
using System.Text;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class FirmwareVersionTests
    {
        [Fact]
        public void VersionComesFromTheVerTable()
        {
            string dfu = Helpers.WriteDfu(Path.Combine(Helpers.NewFolder(), "pulse.dfu"), "1.2.3", "2026/12/01", "trunk", "45");
            string version = "", build = "", date = "", branch = "";

            // Results come back through ref parameters; the build number is taken from the table's
            // last pointer, here 45.
            Assert.True(DFUVersionHelper.GetDFUVersionInfo(dfu, ref version, ref build, ref date, ref branch));
            Assert.Equal(new[] { "1.2.3", "45", "2026/12/01", "trunk" }, new[] { version, build, date, branch });
            Assert.Equal("1.2.3", FlashingUtil.GetFirmwareVersion(dfu));
        }

        [Fact]
        public void OlderFilesAreReadFromTheElfLayoutAndOthersGiveNothing()
        {
            string folder = Helpers.NewFolder();
            string elf = Path.Combine(folder, "old.dfu");
            File.WriteAllBytes(elf, Encoding.ASCII.GetBytes("\x01\x02\x03\02009/05/04\0fw.elf\0\0\01.0.7\0branch-x\0"));
            string version = "", build = "", date = "", branch = "";

            Assert.True(DFUVersionHelper.GetDFUVersionInfo(elf, ref version, ref build, ref date, ref branch));
            // The older layout carries no build number, so build comes back empty.
            Assert.Equal(new[] { "1.0.7", "", "2009/05/04", "branch-x" }, new[] { version, build, date, branch });

            string plain = Path.Combine(folder, "plain.dfu");
            File.WriteAllText(plain, "no version here");
            // Text with neither layout returns false.
            Assert.False(DFUVersionHelper.GetDFUVersionInfo(plain, ref version, ref build, ref date, ref branch));
            // A missing file gives an empty version rather than an exception.
            Assert.Equal("", FlashingUtil.GetFirmwareVersion(Path.Combine(folder, "missing.dfu")));
        }
    }
}
