using System;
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
            Helpers.ClearLastInfo();
            Environment.SetEnvironmentVariable("SMARTPENS_DIR", Helpers.NewFolder());
            string folder = Helpers.NewFolder();
            string dfu = Helpers.WriteDfu(Path.Combine(folder, "pulse.dfu"), "1.2.3");
            using (MainForm form = new MainForm())
            {
                List<PenResourceInfo> pens = (List<PenResourceInfo>)Helpers.Find(form, "penResourceInfosAdvanced");
                pens[0].FirmwareFile = dfu;
                pens[0].AppFolder = folder;
                pens[1].Enable = false;
                ((PenAppInfoControl_Advanced)Helpers.Find(form, "penAppInfo_Advanced")).CommonAppsFolder = "common";
                PenAppInfoControl_Bundles bundles = (PenAppInfoControl_Bundles)Helpers.Find(form, "penAppInfo_Bundles");
                bundles.BundlePath = "factory.bnd";
                bundles.AllowApp = false;
                ((CheckBox)Helpers.Find(form, "MasterResetCheckbox")).Checked = true;

                Helpers.Call(form, "FlashingStatusButton_Click", null, EventArgs.Empty);
                Helpers.Call(form, "FlashingStatusButton_Click", null, EventArgs.Empty);
            }

            using (MainForm form = new MainForm())
            {
                List<PenResourceInfo> pens = (List<PenResourceInfo>)Helpers.Find(form, "penResourceInfosAdvanced");
                Assert.Equal(new object[] { dfu, folder, true, "1.2.3" }, new object[] { pens[0].FirmwareFile, pens[0].AppFolder, pens[0].Enable, pens[0].FirmwareInfo.BuildVersion });
                Assert.False(pens[1].Enable);
                Assert.Equal("common", ((PenAppInfoControl_Advanced)Helpers.Find(form, "penAppInfo_Advanced")).CommonAppsFolder);
                PenAppInfoControl_Bundles bundles = (PenAppInfoControl_Bundles)Helpers.Find(form, "penAppInfo_Bundles");
                Assert.Equal("factory.bnd", bundles.BundlePath);
                Assert.Equal(new[] { true, false }, new[] { bundles.AllowFirmware, bundles.AllowApp });
                Assert.True(((CheckBox)Helpers.Find(form, "MasterResetCheckbox")).Checked);
            }
        }
    }
}
