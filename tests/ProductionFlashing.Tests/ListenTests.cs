using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class ListenTests
    {
        /// <summary>
        /// Polls the condition under the pen list's lock, pumping the form's messages between
        /// tries; false after a minute.
        /// </summary>
        static bool Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                lock (FlashingUtil.Pens)
                {
                    if (condition())
                        return true;
                }
                if (watch.Elapsed > TimeSpan.FromMinutes(1))
                    return false;
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void ListeningGivesEachDockedPenAnUpdaterThatRunsMasterReset()
        {
            string pens = Path.Combine(Path.GetTempPath(), "pens-" + Guid.NewGuid().ToString("N"));
            foreach (int pen in new[] { 1, 2 })
            {
                Directory.CreateDirectory(Path.Combine(pens, pen.ToString(), "apps"));
                File.WriteAllText(Path.Combine(pens, pen.ToString(), "apps", "old.jar"), "old");
                File.WriteAllText(Path.Combine(pens, pen.ToString(), "pen.txt"),
                    string.Format("id={0}\ntype={1}\nmode=normal\nfirmware=1.0.0\n", 1000 + pen, pen));
            }
            string pensBefore = Environment.GetEnvironmentVariable("SMARTPENS_DIR");
            Environment.SetEnvironmentVariable("SMARTPENS_DIR", pens);
            try
            {
                using (MainForm form = new MainForm())
                {
                    // Advanced tab, master reset only, for pulse and chameleon pens.
                    // A form never shown has no handle, so the tab control raises no Selected event.
                    TabControl tabs = (TabControl)Helpers.Find(form, "tabCtrlFWAPP");
                    tabs.SelectedIndex = 1;
                    Helpers.Call(form, "tabCtrlFWAPP_Selected", tabs, new TabControlEventArgs(tabs.TabPages[1], 1, TabControlAction.Selected));
                    PenAppInfoControl_Advanced advanced = (PenAppInfoControl_Advanced)Helpers.Find(form, "penAppInfo_Advanced");
                    Assert.Same(advanced, Helpers.Find(form, "penAppInfoCtrl"));
                    advanced.AllowFirmware = false;
                    advanced.AllowApp = false;
                    foreach (PenResourceInfo info in (List<PenResourceInfo>)Helpers.Find(form, "penResourceInfosAdvanced"))
                    {
                        info.Enable = true;
                        info.AllowInstallFirmware = false;
                        info.AllowInstallApps = false;
                    }
                    ((CheckBox)Helpers.Find(form, "MasterResetCheckbox")).Checked = true;

                    Helpers.Call(form, "FlashingStatusButton_Click", form, EventArgs.Empty);
                    try
                    {
                        Assert.True(Until(() => FlashingUtil.Pens.Count == 2 && FlashingUtil.Pens.All(p => p is PenUpdater)),
                            "an updater for each docked pen");
                        Assert.True(Until(() => FlashingUtil.Pens.All(p => p.State == ProcessState.Finished)), "both pens finished");
                        Assert.Equal(new ulong[] { 1001, 1002 }, FlashingUtil.Pens.Select(p => p.Config.PenID).OrderBy(id => id));
                        Assert.False(File.Exists(Path.Combine(pens, "1", "apps", "old.jar")) || File.Exists(Path.Combine(pens, "2", "apps", "old.jar")));
                    }
                    finally
                    {
                        // Stop listening; a pen still busy would make the stop ask in a MessageBox.
                        lock (FlashingUtil.Pens)
                        {
                            if (FlashingUtil.Pens.Any(p => p.State != ProcessState.Finished && p.State != ProcessState.Error))
                            {
                                FlashingUtil.Pens.ForEach(p => p.Abort());
                                FlashingUtil.Pens.Clear();
                            }
                        }
                        Helpers.Call(form, "FlashingStatusButton_Click", form, EventArgs.Empty);
                    }
                    Assert.Empty(FlashingUtil.Pens);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SMARTPENS_DIR", pensBefore);
                Directory.Delete(pens, true);
            }
        }
    }
}
