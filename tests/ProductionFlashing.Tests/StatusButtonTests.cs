/*
 * Checks the text and enabled state of the flashing status button. Before listening it covers each
 * mix of bundle firmware and app flags and master reset alone on the Advanced tab; while listening
 * it covers no updater, a busy one and a finished one. The second test sets m_fRunning by
 * reflection and calls the status handler itself instead of starting listening.
 */
using System;
using System.Windows.Forms;
using Quabenor.DesktopSDK.PenComm;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class StatusButtonTests
    {
        [Fact]
        public void TheButtonTellsWhatIsMissing()
        {
            // Clears saved settings so the form opens without values left by other tests.
            Helpers.ClearLastInfo();
            using (MainForm form = new MainForm())
            {
                Button button = (Button)Helpers.Find(form, "FlashingStatusButton");
                PenAppInfoControl_Bundles bundles = (PenAppInfoControl_Bundles)Helpers.Find(form, "penAppInfo_Bundles");

                // Each flag change is expected to refresh the button text at once, with no further
                // call.
                bundles.AllowFirmware = false;
                bundles.AllowApp = false;
                Assert.Equal("Nothing to do. Please enable firmware, master reset or apps.", button.Text);
                Assert.False(button.Enabled);

                bundles.AllowApp = true;
                Assert.Equal("Set applications folder", button.Text);
                bundles.AllowFirmware = true;
                Assert.Equal("Set firmware file and applications folder", button.Text);
                bundles.AllowApp = false;
                Assert.Equal("Set firmware file", button.Text);
                Assert.False(button.Enabled);

                // Master reset alone is work, and the Advanced tab's pens then need nothing else.
                PenAppInfoControl_Advanced advanced = (PenAppInfoControl_Advanced)Helpers.Find(form, "penAppInfo_Advanced");
                advanced.AllowFirmware = false;
                advanced.AllowApp = false;
                Helpers.SelectTab(form, 1);
                ((CheckBox)Helpers.Find(form, "MasterResetCheckbox")).Checked = true;
                Assert.Equal("Ready (Click to start listening for pens)", button.Text);
                Assert.True(button.Enabled);
            }
        }

        [Fact]
        public void WhileListeningTheButtonTellsWhetherPensAreBusy()
        {
            using (MainForm form = new MainForm())
            {
                Button button = (Button)Helpers.Find(form, "FlashingStatusButton");
                Helpers.Set(form, "m_fRunning", true);
                PenUpdater updater = new PenUpdater((PenHandle)1, new UpdaterCfg());
                try
                {
                    Helpers.Call(form, "EventHandler_StatusUpdate");
                    Assert.Equal("Waiting (Dock a pen to flash it)", button.Text);

                    // The finally block clears the shared list and resets m_fRunning, so later
                    // tests see neither.
                    FlashingUtil.Pens.Add(updater);
                    // MasterReset counts as busy and Finished as idle for the button text.
                    updater.State = ProcessState.MasterReset;
                    Helpers.Call(form, "EventHandler_StatusUpdate");
                    Assert.Equal("Flashing (Click to abort all)", button.Text);

                    updater.State = ProcessState.Finished;
                    Helpers.Call(form, "EventHandler_StatusUpdate");
                    Assert.Equal("Waiting (Dock a pen to flash it)", button.Text);
                }
                finally
                {
                    FlashingUtil.Pens.Clear();
                    Helpers.Set(form, "m_fRunning", false);
                }
            }
        }
    }
}
