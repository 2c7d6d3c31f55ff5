/*
 * Loads a generated bundle into the Bundle tab and checks four results: the version line, the
 * description, the firmware extracted per pen type into the temp Flashing folder, and the Ready
 * status. It then feeds two bad inputs, a file that is not a zip and a bundle lacking one firmware
 * file it names. Both must show "Invalid Bundle" and leave the tab not ready.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class BundleTabTests
    {
        [Fact]
        public void ATypedBundleIsReadAndItsFirmwareExtractedPerPenType()
        {
            string bundle = Helpers.WriteBundle(Path.Combine(Helpers.NewFolder(), "factory.bnd"));
            Helpers.ClearLastInfo();
            using (MainForm form = new MainForm())
            {
                PenAppInfoControl_Bundles tab = (PenAppInfoControl_Bundles)Helpers.Find(form, "penAppInfo_Bundles");
                Helpers.LoadBundle(tab, bundle);

                // Pulse shows its build number after the version, while chameleon's empty build
                // adds nothing; each entry ends with a space.
                Assert.Equal("P(1.2.3) (build 45) C(2.0.1) ", ((Label)Helpers.Find(tab, "FirmwareVersionText")).Text);
                Assert.Equal("Factory 1.2", ((Control)Helpers.Find(tab, "txtBundleDesc")).Text);
                // The extracted pulse firmware must equal the bytes that Helpers.Dfu put into the
                // bundle.
                Assert.Equal(Helpers.Dfu("1.2.3", build: "45"), File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "Flashing", "PulsePenFirmware", "pulse.dfu")));
                Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "Flashing", "ChameleonPenFirmware", "cham.dfu")));
                Assert.Equal("Ready (Click to start listening for pens)", ((Button)Helpers.Find(form, "FlashingStatusButton")).Text);

                string bad = Path.Combine(Helpers.NewFolder(), "bad.bnd");
                File.WriteAllText(bad, "not a zip");
                Helpers.LoadBundle(tab, bad);
                Assert.Equal("Invalid Bundle", ((Control)Helpers.Find(tab, "txtBundleDesc")).Text);
                Assert.False(tab.Ready);

                // A firmware file that the bundle names and doesn't hold fails the load too.
                tab.AllowFirmware = false;
                Helpers.LoadBundle(tab, Helpers.WriteBundle(Path.Combine(Helpers.NewFolder(), "short.bnd"), false));
                Assert.Equal("Invalid Bundle", ((Control)Helpers.Find(tab, "txtBundleDesc")).Text);
                Assert.False(tab.Ready);
            }
        }
    }
}
