/*
 * Drives the main form through one listening session on the Advanced tab with only master reset
 * enabled. It checks that the two pens docked before the start and a pen docked while listening
 * each end with a finished PenUpdater, that the old apps are removed, and that stopping empties
 * the updater list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class ListenTests
    {
        [Fact]
        public void ListeningGivesEachDockedPenAnUpdaterAndTakesPensDockedLater()
        {
            using (PenStation st = new PenStation())
            {
                // Advanced tab, master reset only, for every pen type.
                List<PenResourceInfo> infos = st.Advanced();
                PenAppInfoControl_Advanced advanced = (PenAppInfoControl_Advanced)Helpers.Find(st.Form, "penAppInfo_Advanced");
                advanced.AllowFirmware = false;
                advanced.AllowApp = false;
                ((CheckBox)Helpers.Find(st.Form, "MasterResetCheckbox")).Checked = true;
                string pulse = st.Dock(1, 1001, 1, "old.jar");
                st.Dock(2, 1002, 2, "old.jar");

                st.Click();
                // Both pre-docked pens are waited for before the third is docked, so pen 1003 can
                // only be picked up while listening is already running.
                PenStation.WaitForEnd(1001);
                PenStation.WaitForEnd(1002);
                st.Dock(3, 1003, 5);
                PenStation.WaitForEnd(1003);

                Assert.Equal(new[] { "C 1002: Finished", "P 1001: Finished", "V 1003: Finished" },
                    PenStation.Updaters().Select(u => u.ToString()).OrderBy(t => t));
                Assert.True(PenStation.Updaters().All(u => u is PenUpdater));
                Assert.Empty(Directory.GetFiles(Path.Combine(pulse, "apps")));
                st.Click();
                Assert.Empty(PenStation.Updaters());
            }
        }
    }
}
