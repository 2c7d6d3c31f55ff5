/*
 * Runs bundle installs end to end on a PenStation. A bundle is loaded on the Bundle tab with
 * master reset checked, a pen is docked, and the status button is clicked to start listening. Each
 * test then waits for that pen's updater to end and checks its ToString text and the files left in
 * the pen's folder. A second click stops listening; the abort test shows that this empties the
 * updater list and clears m_fRunning.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ProductionFlashing;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class AppInstallUpdaterTests
    {
        /// <summary>
        /// Bundle tab with a bundle for pulse and chameleon, loaded, and master reset checked.
        /// </summary>
        static string BundleFor(PenStation st)
        {
            string bundle = Helpers.WriteBundle(Path.Combine(st.Dir, "factory.bnd"));
            PenAppInfoControl_Bundles tab = (PenAppInfoControl_Bundles)Helpers.Find(st.Form, "penAppInfo_Bundles");
            Helpers.LoadBundle(tab, bundle);
            // Ready holds only once the load thread has finished, which LoadBundle waits for.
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
                // The bundle must reach the pen byte for byte as bundle.bnd.
                Assert.Equal(File.ReadAllBytes(bundle), File.ReadAllBytes(Path.Combine(pen, "bundle.bnd")));
                // The apps folder is expected to be empty afterwards, even though the pen was
                // docked with old.jar.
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
                // Waits for progress text of the form "Installing … of …", so the abort lands
                // while the copy is under way and not before it starts.
                PenStation.WaitFor(() => PenStation.Updaters().Any(u => u.ToString().StartsWith("P 9201: Installing ") && u.ToString().Contains(" of ")), "the install");
                FlashingUtil.AppInstallAbort();
                IPenUpdater failed = PenStation.WaitForEnd(9201);

                Assert.Equal("P 9201: Error: LS_INS_ABORT", failed.ToString());
                // An aborted install leaves no bundle.bnd on the pen.
                Assert.False(File.Exists(Path.Combine(pen, "bundle.bnd")));
                st.Click();
                Assert.Empty(PenStation.Updaters());
                // m_fRunning is read by reflection; false means the second click stopped
                // listening.
                Assert.False((bool)Helpers.Find(st.Form, "m_fRunning"));
            }
        }
    }
}
