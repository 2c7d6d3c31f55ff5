using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class BundleTabTests
    {
        const string UpdateXml = "<UpdateInfo><Description>Factory 1.2</Description><GroupList>"
            + "<UpdateGroup><Folder>Files</Folder><PenTypeList><int>1</int></PenTypeList><FileList><UpdateFile><FileName>Files/pulse.dfu</FileName><FileType>Firmware</FileType></UpdateFile></FileList></UpdateGroup>"
            + "<UpdateGroup><Folder>Files</Folder><PenTypeList><int>2</int></PenTypeList><FileList><UpdateFile><FileName>Files/cham.dfu</FileName><FileType>Firmware</FileType></UpdateFile></FileList></UpdateGroup>"
            + "</GroupList></UpdateInfo>";

        static void Load(PenAppInfoControl_Bundles tab, string bundle)
        {
            ((TextBox)Helpers.Find(tab, "txtBundle")).Text = bundle;
            Thread load = (Thread)Helpers.Find(tab, "extractThread");
            Assert.True(load.Join(30000));
        }

        [Fact]
        public void ATypedBundleIsReadAndItsFirmwareExtractedPerPenType()
        {
            string bundle = Path.Combine(Helpers.NewFolder(), "factory.bnd");
            using (ZipArchive zip = new ZipArchive(File.Create(bundle), ZipArchiveMode.Create))
            {
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("update.xml").Open())) w.Write(UpdateXml);
                using (Stream s = zip.CreateEntry("Files/pulse.dfu").Open()) s.Write(Helpers.Dfu("1.2.3", build: "45"), 0, Helpers.Dfu("1.2.3", build: "45").Length);
                using (Stream s = zip.CreateEntry("Files/cham.dfu").Open()) s.Write(Helpers.Dfu("2.0.1", build: ""), 0, Helpers.Dfu("2.0.1", build: "").Length);
            }
            Helpers.ClearLastInfo();
            using (MainForm form = new MainForm())
            {
                PenAppInfoControl_Bundles tab = (PenAppInfoControl_Bundles)Helpers.Find(form, "penAppInfo_Bundles");
                Load(tab, bundle);
                Application.DoEvents();

                Assert.Equal("P(1.2.3) (build 45) C(2.0.1) ", ((Label)Helpers.Find(tab, "FirmwareVersionText")).Text);
                Assert.Equal("Factory 1.2", ((Control)Helpers.Find(tab, "txtBundleDesc")).Text);
                Assert.Equal(Helpers.Dfu("1.2.3", build: "45"), File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "Flashing", "PulsePenFirmware", "pulse.dfu")));
                Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "Flashing", "ChameleonPenFirmware", "cham.dfu")));
                Assert.Equal("Ready (Click to start listening for pens)", ((Button)Helpers.Find(form, "FlashingStatusButton")).Text);

                string bad = Path.Combine(Helpers.NewFolder(), "bad.bnd");
                File.WriteAllText(bad, "not a zip");
                Load(tab, bad);
                Assert.Equal("Invalid Bundle", ((Control)Helpers.Find(tab, "txtBundleDesc")).Text);
                Assert.False(tab.Ready);
            }
        }
    }
}
