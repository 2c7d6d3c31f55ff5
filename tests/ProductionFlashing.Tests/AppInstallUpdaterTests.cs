using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ProductionFlashing;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class AppInstallUpdaterTests
    {
        /// <summary>
        /// Bundle tab with a bundle for pulse, loaded, and master reset checked.
        /// </summary>
        static string BundleFor(PenStation st)
        {
            string bundle = Path.Combine(st.Dir, "pulse.bnd");
            using (ZipArchive zip = new ZipArchive(File.Create(bundle), ZipArchiveMode.Create))
            {
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("update.xml").Open()))
                    w.Write("<UpdateInfo><Description>pulse</Description><GroupList><UpdateGroup><Folder>Files</Folder>"
                        + "<PenTypeList><int>1</int></PenTypeList><FileList><UpdateFile><FileName>Files/pulse.dfu</FileName>"
                        + "<FileType>Firmware</FileType></UpdateFile></FileList></UpdateGroup></GroupList></UpdateInfo>");
                using (Stream s = zip.CreateEntry("Files/pulse.dfu").Open())
                    s.Write(Helpers.Dfu("2.1.0"), 0, Helpers.Dfu("2.1.0").Length);
            }
            PenAppInfoControl_Bundles tab = (PenAppInfoControl_Bundles)Helpers.Find(st.Form, "penAppInfo_Bundles");
            tab.BundlePath = bundle;
            Thread load = (Thread)Helpers.Find(tab, "extractThread");
            PenStation.WaitFor(() => load == null || !load.IsAlive, "the bundle to load");
            Assert.True(tab.Ready);
            ((CheckBox)Helpers.Find(st.Form, "MasterResetCheckbox")).Checked = true;
            return bundle;
        }

        [Fact]
        public void BundleFlashingInstallsTheBundleOnADockedPulsePen()
        {
            using (PenStation st = new PenStation())
            {
                string bundle = BundleFor(st);
                string pen = st.Dock(91, 9101, 1, "old.jar");

                st.Click();
                IPenUpdater u = PenStation.WaitForEnd(9101);

                Assert.Equal("P 9101: Finished", u.ToString());
                Assert.Equal(File.ReadAllBytes(bundle), File.ReadAllBytes(Path.Combine(pen, "bundle.bnd")));
                Assert.Empty(Directory.GetFiles(Path.Combine(pen, "apps")));
                st.Click();
            }
        }

        [Fact]
        public void AbortEndsARunningInstallAsErrorAndStopClearsTheList()
        {
            using (PenStation st = new PenStation())
            {
                BundleFor(st);
                string pen = st.Dock(92, 9201, 1);

                st.Click();
                PenStation.WaitFor(() => PenStation.Updaters().Any(u => u.ToString().StartsWith("P 9201: Installing ") && u.ToString().Contains(" of ")), "the install");
                FlashingUtil.AppInstallAbort();
                IPenUpdater failed = PenStation.WaitForEnd(9201);

                Assert.Equal("P 9201: Error: LS_INS_ABORT", failed.ToString());
                Assert.False(File.Exists(Path.Combine(pen, "bundle.bnd")));
                st.Click();
                Assert.Empty(PenStation.Updaters());
                Assert.False((bool)Helpers.Find(st.Form, "m_fRunning"));
            }
        }
    }
}
