/*
 * Checks that settings in force when listening starts are saved and restored by the next MainForm.
 * The saved settings are per-pen firmware, app folder and enable flags, the Advanced common apps
 * folder, the bundle path and allow flags, and master reset.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void TheSettingsInForceWhenListeningStartsComeBackAtTheNextStart()
        {
            string folder = Helpers.NewFolder();
            string dfu = Helpers.WriteDfu(Path.Combine(folder, "pulse.dfu"), "1.2.3");
            using (PenStation st = new PenStation())
            {
                List<PenResourceInfo> pens = (List<PenResourceInfo>)Helpers.Find(st.Form, "penResourceInfosAdvanced");
                pens[0].FirmwareFile = dfu;
                pens[0].AppFolder = folder;
                pens[1].Enable = false;
                ((PenAppInfoControl_Advanced)Helpers.Find(st.Form, "penAppInfo_Advanced")).CommonAppsFolder = "common";
                PenAppInfoControl_Bundles bundles = (PenAppInfoControl_Bundles)Helpers.Find(st.Form, "penAppInfo_Bundles");
                bundles.BundlePath = "factory.bnd";
                bundles.AllowApp = false;
                ((CheckBox)Helpers.Find(st.Form, "MasterResetCheckbox")).Checked = true;

                // Start then stop; the values set above are the ones in force at this start.
                st.Click();
                st.Click();
            }

            using (MainForm form = new MainForm())
            {
                List<PenResourceInfo> pens = (List<PenResourceInfo>)Helpers.Find(form, "penResourceInfosAdvanced");
                // BuildVersion is expected as 1.2.3, the version the firmware file was written
                // with.
                Assert.Equal(new object[] { dfu, folder, true, "1.2.3" }, new object[] { pens[0].FirmwareFile, pens[0].AppFolder, pens[0].Enable, pens[0].FirmwareInfo.BuildVersion });
                Assert.False(pens[1].Enable);
                Assert.Equal("common", ((PenAppInfoControl_Advanced)Helpers.Find(form, "penAppInfo_Advanced")).CommonAppsFolder);
                PenAppInfoControl_Bundles bundles = (PenAppInfoControl_Bundles)Helpers.Find(form, "penAppInfo_Bundles");
                Assert.Equal("factory.bnd", bundles.BundlePath);
                // AllowFirmware is expected true though it was never set here, while AllowApp
                // keeps the false set above.
                Assert.Equal(new[] { true, false }, new[] { bundles.AllowFirmware, bundles.AllowApp });
                Assert.True(((CheckBox)Helpers.Find(form, "MasterResetCheckbox")).Checked);
            }
        }
    }
}
