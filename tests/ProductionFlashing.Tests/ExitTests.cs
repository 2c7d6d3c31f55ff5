/*
 * Starts an app install directly on a docked pen and calls the form's exit handler while the copy
 * is running. The handler is expected to close the logger's stream and abort the update, which
 * then ends in the LS_INS_ABORT error. The form's running flag and the static pen service are
 * restored in finally, so later tests see them as before.
 */
using System;
using GARTATRO.Common.Util.Logger;
using Quabenor.DesktopSDK.PenComm;
using Quabenor.DesktopSDK.PenComm.Interop;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class ExitTests
    {
        [Fact]
        public void ExitAbortsRunningUpdatesAndClosesTheLog()
        {
            using (PenStation st = new PenStation())
            {
                string bundle = st.Write("pulse.bnd", new byte[100]);
                st.Dock(31, 3101, 1);
                AppInstallUpdater updater = new AppInstallUpdater((PenHandle)31, new UpdaterCfg { PenID = 3101, PenType = new PenTypeInfo { MajorType = 1 }, BundleFile = bundle });
                // Added under the Pens lock because the pen list is shared across the whole
                // program.
                lock (FlashingUtil.Pens) FlashingUtil.Pens.Add(updater);
                updater.Update(updater.Handle);
                PenStation.WaitFor(() => updater.ToString().Contains(" of "), "the install");
                // The exit forgets the pen service; the next test gets it back.
                Smartpens smartpens = PenStation.Smartpens;
                Helpers.Set(st.Form, "m_fRunning", true);
                try
                {
                    Helpers.Call(st.Form, "EventHandler_ApplicationExit", null, EventArgs.Empty);
                    // A null logStream field shows the log was closed.
                    Assert.Null(Helpers.Find(typeof(Logger), "logStream"));
                }
                finally
                {
                    Helpers.Set(st.Form, "m_fRunning", false);
                    Helpers.Set(typeof(MainForm), "m_Smartpens", smartpens);
                }

                // The abort finishes on the updater's own thread, so the test waits for the Error
                // state before checking the text.
                PenStation.WaitFor(() => updater.State == ProcessState.Error, "the abort");
                Assert.Equal("P 3101: Error: LS_INS_ABORT", updater.ToString());
            }
        }
    }
}
