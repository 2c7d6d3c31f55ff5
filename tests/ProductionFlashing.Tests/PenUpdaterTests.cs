/*
 * Exercises PenUpdater through the form and directly. The cases are a full Advanced run with
 * firmware, pen apps and common apps; per-stage allow flags and a missing firmware file; DFU
 * reattach across pen types with a failed pen retried; which updaters a detach and the status
 * timer drop; and a pen search on a null service object. Updaters made by Direct bypass the form
 * and are added to FlashingUtil.Pens by hand where the form must see them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ProductionFlashing;
using Quabenor.DesktopSDK.PenComm;
using Quabenor.DesktopSDK.PenComm.Interop;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class PenUpdaterTests
    {
        [Fact]
        public void AdvancedFlashingTakesADockedPulsePenThroughDfuToFinished()
        {
            using (PenStation st = new PenStation())
            {
                List<PenResourceInfo> infos = st.Advanced();
                // These exact bytes are later expected on the pen as firmware.dfu.
                byte[] fw = Helpers.Dfu("2.1.0");
                infos[0].FirmwareFile = st.Write("fw/pulse.dfu", fw);
                // The app folder is the folder of a.jar, so b.jar beside it is installed too;
                // c.jar comes from the common apps folder, and old.jar on the pen is expected gone
                // after master reset.
                infos[0].AppFolder = Path.GetDirectoryName(st.Write("apps/a.jar", PenStation.Jar("a.A")));
                st.Write("apps/b.jar", PenStation.Jar("b.B"));
                ((IPenAppInfoCtrl)Helpers.Find(st.Form, "penAppInfo_Advanced")).CommonAppsFolder =
                    Path.GetDirectoryName(st.Write("common/c.jar", PenStation.Jar("c.C")));
                ((CheckBox)Helpers.Find(st.Form, "MasterResetCheckbox")).Checked = true;
                string pen = st.Dock(81, 8101, 1, "old.jar");

                st.Click();
                IPenUpdater u = PenStation.WaitForEnd(8101);

                Assert.Equal("P 8101: Finished", u.ToString());
                Assert.Equal(fw, File.ReadAllBytes(Path.Combine(pen, "firmware.dfu")));
                // pen.txt is expected to name the firmware by its file name, pulse.dfu.
                Assert.Contains("firmware=pulse.dfu", File.ReadAllText(Path.Combine(pen, "pen.txt")));
                Assert.Equal(new[] { "a.jar", "b.jar", "c.jar" },
                    Directory.GetFiles(Path.Combine(pen, "apps")).Select(Path.GetFileName).OrderBy(n => n));
                // The second click stops listening, after which the shared list is expected empty.
                st.Click();
                Assert.Empty(PenStation.Updaters());
            }
        }

        [Fact]
        public void StagesRunOnlyWhenAllowedAndAMissingFirmwareFails()
        {
            using (PenStation st = new PenStation())
            {
                string apps = Path.GetDirectoryName(st.Write("apps/a.jar", PenStation.Jar("a.A")));
                string fw = st.Write("fw/pulse.dfu", Helpers.Dfu("2.1.0"));
                string noDfu = st.Dock(71, 7101, 1, "old.jar");
                string missing = st.Dock(72, 7201, 1, "old.jar");
                string noApps = st.Dock(73, 7301, 1, "old.jar");
                // Pen 71 allows apps only, 72 allows DFU but gets a firmware path that does not
                // exist, and 73 allows neither; all share the same app folder.
                PenUpdater[] us =
                {
                    Direct(71, 7101, false, true, apps, fw),
                    Direct(72, 7201, true, true, apps, fw + ".gone"),
                    Direct(73, 7301, false, false, apps, fw),
                };
                // Update is called straight with each updater's handle, with no form or listening
                // involved.
                foreach (PenUpdater u in us) u.Update(u.Handle);
                PenStation.WaitFor(() => us.All(u => u.State == ProcessState.Finished || u.State == ProcessState.Error), "the updaters");

                Assert.Equal(ProcessState.Finished, us[0].State);
                // With DFU off, no firmware.dfu is written and pen.txt keeps mode=normal; a.jar is
                // added beside old.jar.
                Assert.False(File.Exists(Path.Combine(noDfu, "firmware.dfu")));
                Assert.Contains("mode=normal", File.ReadAllText(Path.Combine(noDfu, "pen.txt")));
                Assert.Equal(new[] { "a.jar", "old.jar" }, Directory.GetFiles(Path.Combine(noDfu, "apps")).Select(Path.GetFileName).OrderBy(n => n));

                Assert.True(us[1].Error);
                Assert.StartsWith("P 7201: Error: ", us[1].ToString());
                // The error text is expected to carry the missing path, and the pen is left in
                // normal mode.
                Assert.Contains("pulse.dfu.gone", us[1].ToString());
                Assert.Contains("mode=normal", File.ReadAllText(Path.Combine(missing, "pen.txt")));

                Assert.Equal(ProcessState.Finished, us[2].State);
                // With both stages off, the pen's apps are left as docked.
                Assert.Equal(new[] { "old.jar" }, Directory.GetFiles(Path.Combine(noApps, "apps")).Select(Path.GetFileName));
            }
        }

        static PenUpdater Direct(int handle, ulong id, bool dfu, bool apps, string appFolder, string firmware)
        {
            // MajorType is 1, as for the pens these tests dock with type 1; all other config comes
            // from the arguments.
            return new PenUpdater((PenHandle)handle, new UpdaterCfg
            {
                PenID = id, PenType = new PenTypeInfo { MajorType = 1 }, AllowDFU = dfu, AllowInstallApps = apps,
                AppFolder = appFolder, FirmwareFile = firmware
            });
        }

        [Fact]
        public void DfuReattachFindsItsUpdaterByTypeAndAFailedPenStartsAfresh()
        {
            using (PenStation st = new PenStation())
            {
                List<PenResourceInfo> infos = st.Advanced();
                byte[] pulseFw = Helpers.Dfu("2.1.0"), chamFw = Helpers.Dfu("3.0.1");
                infos[0].FirmwareFile = st.Write("fw/pulse.dfu", pulseFw);
                infos[1].FirmwareFile = st.Write("fw/cham.dfu", chamFw);
                infos[2].FirmwareFile = st.Write("fw/beetle.dfu", pulseFw);
                // Moving the beetle firmware away makes pen 6301, docked with type 3, end in
                // Error; it is moved back below for the retry.
                File.Move(infos[2].FirmwareFile, infos[2].FirmwareFile + ".away");
                foreach (PenResourceInfo info in infos) info.AllowInstallApps = false;
                infos[3].Enable = false;
                string pulse = st.Dock(61, 6101, 1), cham = st.Dock(62, 6201, 2);
                st.Dock(63, 6301, 3);
                // First in the list, waiting for a roach pen in DFU mode: no pulse or chameleon
                // pen may take it.
                st.Dock(69, 6901, 4);
                // Its id, 6999, matches no docked pen, and it is expected to stay DFUDetached to
                // the end.
                PenUpdater roach = Direct(69, 6999, true, false, "", "");
                roach.Config.PenType.MajorType = 4;
                roach.State = ProcessState.DFUDetached;
                lock (FlashingUtil.Pens) FlashingUtil.Pens.Add(roach);

                st.Click();
                IPenUpdater failed = PenStation.WaitForEnd(6301);
                PenStation.WaitForEnd(6101);
                PenStation.WaitForEnd(6201);

                Assert.Equal(pulseFw, File.ReadAllBytes(Path.Combine(pulse, "firmware.dfu")));
                Assert.Equal(chamFw, File.ReadAllBytes(Path.Combine(cham, "firmware.dfu")));
                Assert.Equal(ProcessState.Error, failed.State);

                // The beetle pen attaches again once its firmware is back: a new updater takes it.
                File.Move(infos[2].FirmwareFile + ".away", infos[2].FirmwareFile);
                Smartpen beetle = PenStation.Smartpens.Pens.First(p => p.PenHandle == (PenHandle)63);
                // Calls the form's attach handler directly with the still-docked beetle pen.
                Helpers.Call(st.Form, "SmartpenAttachEvent", beetle);
                IPenUpdater again = PenStation.WaitForEnd(6301);
                Assert.NotSame(failed, again);
                Assert.Equal(ProcessState.Finished, again.State);
                Assert.Equal(ProcessState.DFUDetached, roach.State);
                // Four updaters are left: the roach, the two finished ones and the new beetle one,
                // so the failed updater was replaced rather than joined.
                Assert.Equal(4, PenStation.Updaters().Length);
            }
        }

        [Fact]
        public void DetachDropsIdleFinishedAndFailedPensAndTheStatusCheckDropsUndockedOnes()
        {
            using (PenStation st = new PenStation())
            {
                // One start and stop, so the form has its Smartpens.
                st.Click();
                st.Click();
                for (int h = 51; h <= 54; h++) st.Dock(h, 5001 + h, 1);
                Smartpens pens = PenStation.Smartpens;
                Smartpen[] docked = null;
                // Waits until the service object lists all four of handles 51 to 54 before
                // detaching them.
                PenStation.WaitFor(() => (docked = pens.Pens.Where(p => p.PenHandle >= 51 && p.PenHandle <= 54).ToArray()).Length == 4, "the pens to dock");

                // Pens 51 to 54 get ids 5052 to 5055, in Ready, Finished, Error and DFUDetached;
                // after all four detach, only the DFUDetached one is expected to remain.
                ProcessState[] states = { ProcessState.Ready, ProcessState.Finished, ProcessState.Error, ProcessState.DFUDetached };
                PenUpdater[] us = new PenUpdater[4];
                for (int i = 0; i < 4; i++)
                {
                    us[i] = Direct(51 + i, (ulong)(5052 + i), true, false, "", "");
                    us[i].State = states[i];
                    us[i].Error = states[i] == ProcessState.Error;
                    lock (FlashingUtil.Pens) FlashingUtil.Pens.Add(us[i]);
                }
                foreach (Smartpen pen in docked) Helpers.Call(st.Form, "SmartpenDetachEvent", pen);
                Assert.Equal(new IPenUpdater[] { us[3] }, PenStation.Updaters());

                // The mid-step pen goes; one that is still docked stays.
                Directory.Delete(Path.Combine(st.Pens, "54"), true);
                // us[1], Finished, is put back while pen 52 is still docked; pen 54's folder is
                // gone, so the timer handler is expected to drop us[3] and keep us[1], whose
                // status checks Okay.
                lock (FlashingUtil.Pens) FlashingUtil.Pens.Add(us[1]);
                Helpers.Call(st.Form, "EventHandler_DisplayTimerElapsed", null, EventArgs.Empty);
                Assert.Equal(new IPenUpdater[] { us[1] }, PenStation.Updaters());
                Assert.Equal(StatusState.Okay, us[1].CheckStatus());
            }
        }

        [Fact]
        public void ASearchThatKeepsFailingIsGivenUp()
        {
            // The pen service object is gone, as after the window closed while a pen stalled.
            Smartpens gone = null;
            // Runs on a background thread, so a search that never returns fails the Join without
            // keeping the test process alive; DoFind must end within five seconds.
            Thread search = new Thread(() => FlashingUtil.DoFind(ref gone)) { IsBackground = true };
            search.Start();
            Assert.True(search.Join(5000));
        }
    }
}
