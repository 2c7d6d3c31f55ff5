using System;

using Quabenor.DesktopSDK.PenComm;
using Quabenor.DesktopSDK.PenComm.Interop;
using Quabenor.DesktopSDK.AppInstall;

using GARTATRO.Common.Util.Logger;

namespace ProductionFlashing
{
    /// <summary>
    /// Bundle-mode updater: an optional master reset, then the install of UpdaterCfg.BundleFile
    /// through AppInstall, which does the firmware and apps of the bundle itself. Row text, colours,
    /// status and locking are PenUpdater's.
    /// </summary>
    public class AppInstallUpdater : PenUpdater
    {
        // Kept in a field for the whole install, so the collector can't free the delegate while
        // the native code still calls it.
        private AppInstallAPI.PenUpdateProgressCallback m_ProgressCallback;
        private ulong m_ullProgress = 0;
        private ulong m_ullTotal = 0;
        private string m_sItemName = "";

        public AppInstallUpdater(PenHandle penHandle, UpdaterCfg config)
            : base(penHandle, config)
        {
            m_ProgressCallback = new AppInstallAPI.PenUpdateProgressCallback(ProgressCallback);
        }

        /// <summary>
        /// True only when AppInstall verifies the bundle file.
        /// </summary>
        public static bool VerifyBundle(string bundleFile)
        {
            try
            {
                AppInstallAPI.InsResCode res = AppInstallAPI.insVerifyBundleFile(bundleFile, new AppInstallAPI.PenUpdateCfg());
                Logger.LogCategory(string.Format("Verify bundle {0}: {1}", bundleFile, res), "AppInstall");
                return res == AppInstallAPI.InsResCode.LS_INS_SUCCESS;
            }
            catch (Exception e)
            {
                Logger.LogCategory(string.Format("Verify bundle {0} failed. Exception: {1}", bundleFile, e.ToString()), "AppInstall");
                return false;
            }
        }

        public override string ProcessStateString
        {
            get
            {
                if (State == ProcessState.AppInstallRunning && m_ullTotal > 0)
                {
                    return string.Format("Installing {0} of {1}: {2}", m_ullProgress, m_ullTotal, m_sItemName);
                }
                return base.ProcessStateString;
            }
        }

        /// <summary>
        /// The one step, run on the thread that Update starts at the first attach. Reconnects
        /// during the install are ignored (MainForm already skips them in AppInstallRunning).
        /// </summary>
        protected override void Step()
        {
            if (Config.AllowMasterReset)
            {
                EnterStage(ProcessState.MasterReset);
                PenAPI.MasterReset(Handle);
            }

            AppInstallAPI.PenUpdateCfg cfg = new AppInstallAPI.PenUpdateCfg();
            if (Config.AllowDFU) cfg.installModes |= (int)AppInstallAPI.InsInstallMode.InsMode_InstallFirmware;
            if (Config.AllowInstallApps) cfg.installModes |= (int)AppInstallAPI.InsInstallMode.InsMode_InstallApps;
            if (Config.ForceInstall) cfg.installModes |= (int)AppInstallAPI.InsInstallMode.InsMode_ForceInstall;

            EnterStage(ProcessState.AppInstallRunning);
            PenHandle handle = Handle;
            AppInstallAPI.InsResCode res = AppInstallAPI.insStartInstallFile(ref handle, Config.BundleFile, cfg, m_ProgressCallback, IntPtr.Zero);
            Logger.LogCategory(string.Format("Pen {0}: install of {1} returned {2}", Config.PenID, Config.BundleFile, res), "AppInstall");

            if (res == AppInstallAPI.InsResCode.LS_INS_SUCCESS || res == AppInstallAPI.InsResCode.LS_INS_NOT_INSTALL)
            {
                State = ProcessState.AppInstallDone;
                EndStep(ProcessState.Finished);
            }
            else
            {
                Fail(res.ToString());
            }
        }

        private int ProgressCallback(PenHandle penHandle, AppInstallAPI.PenUpdateProgressCallbackInfo progressInfo, IntPtr userData)
        {
            m_ullProgress = progressInfo.progress;
            m_ullTotal = progressInfo.total;
            m_sItemName = (progressInfo.itemInfo == null) ? "" : progressInfo.itemInfo.name;
            Touch();
            return 0;
        }

        /// <summary>
        /// Aborts this pen's running install (FlashingUtil.AppInstallAbort aborts all first).
        /// </summary>
        public override void Abort()
        {
            base.Abort();
            try
            {
                AppInstallAPI.insAbort(Config.PenID);
            }
            catch (Exception e)
            {
                Logger.LogCategory(string.Format("Abort install of pen {0} failed. Exception: {1}", Config.PenID, e.ToString()), "AppInstall");
            }
        }
    }
}
