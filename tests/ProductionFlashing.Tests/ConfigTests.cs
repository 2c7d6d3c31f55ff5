/*
 * Checks that a config.xml in the working folder at startup puts the window into pre-configured
 * mode. StartWith writes the file into a fresh folder and makes that the current directory only
 * while MainForm is being constructed, so the form must read the config in its constructor. The
 * first test expects every setting applied and locked, with tab switching refused. The second
 * expects a config holding only SelectTab to enter the mode but keep the defaults.
 * FlashingConfig.ReconfigMode is static, so each test resets it afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ProductionFlashing.Configuration;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// missing.bnd does not exist; the test only checks that the bundle path is taken from the
        /// config.
        /// </summary>
        const string Config = @"<Config>
  <SelectTab>Bundle</SelectTab>
  <MasterReset>true</MasterReset>
  <FirmwareAndApplications>
    <BundleTab><BundleFile>missing.bnd</BundleFile><EnableFirmware>true</EnableFirmware><EnableApplications>false</EnableApplications></BundleTab>
    <AdvancedTab>
      <Options><EnableFirmware>true</EnableFirmware><EnableApplications>true</EnableApplications><CommonApps>common</CommonApps></Options>
      <Pens><!-- one row a pen type --><Pulse><Enable>true</Enable><Firmware>pulse.dfu</Firmware><Apps>pulse</Apps></Pulse></Pens>
    </AdvancedTab>
  </FirmwareAndApplications>
</Config>";

        /// <summary>
        /// Starts the form in a working folder that holds the given config.xml.
        /// </summary>
        static MainForm StartWith(string config)
        {
            string folder = Helpers.NewFolder();
            File.WriteAllText(Path.Combine(folder, "config.xml"), config);
            string before = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            try
            {
                return new MainForm();
            }
            finally
            {
                // Restored in finally, so a constructor that throws can't leave later tests
                // running in the temp folder.
                Environment.CurrentDirectory = before;
            }
        }

        [Fact]
        public void AConfigFileLocksTheWindowInItsSettings()
        {
            try
            {
                using (MainForm form = StartWith(Config))
                {
                    Assert.EndsWith(" -- Pre-configured mode", form.Text);
                    CheckBox masterReset = (CheckBox)Helpers.Find(form, "MasterResetCheckbox");
                    Assert.True(masterReset.Checked);
                    Assert.False(masterReset.Enabled);
                    PenAppInfoControl_Bundles bundles = (PenAppInfoControl_Bundles)Helpers.Find(form, "penAppInfo_Bundles");
                    Assert.Equal("missing.bnd", bundles.BundlePath);
                    Assert.True(bundles.AllowFirmware);
                    Assert.False(bundles.AllowApp);

                    // Selecting tab 1 while pre-configured must be refused by setting Cancel.
                    TabControlCancelEventArgs switching = new TabControlCancelEventArgs(null, 1, false, TabControlAction.Selecting);
                    Helpers.Call(form, "tabCtrlFWAPP_Selecting", null, switching);
                    Assert.True(switching.Cancel);
                }
            }
            finally
            {
                FlashingConfig.ReconfigMode = false;
            }
        }

        [Fact]
        public void ABrokenConfigFileFallsBackToTheDefaults()
        {
            try
            {
                // Only SelectTab is given; the tab stays at index 0 instead of moving to Advanced,
                // and master reset and firmware stay off.
                using (MainForm form = StartWith("<Config><SelectTab>Advanced</SelectTab></Config>"))
                {
                    Assert.EndsWith(" -- Pre-configured mode", form.Text);
                    Assert.Equal(0, ((TabControl)Helpers.Find(form, "tabCtrlFWAPP")).SelectedIndex);
                    Assert.False(((CheckBox)Helpers.Find(form, "MasterResetCheckbox")).Checked);
                    Assert.False(((PenAppInfoControl_Bundles)Helpers.Find(form, "penAppInfo_Bundles")).AllowFirmware);
                }
            }
            finally
            {
                FlashingConfig.ReconfigMode = false;
            }
        }
    }
}
