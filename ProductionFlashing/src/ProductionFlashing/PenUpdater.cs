using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;

using Quabenor.DesktopSDK.PenComm;
using Quabenor.DesktopSDK.PenComm.Interop;
using Quabenor.DesktopSDK.FileXferManager;

using GARTATRO.Common.Util.Logger;

namespace ProductionFlashing
{
    /// <summary>
    /// Takes one pen through the Advanced-mode stages: DFU (switch, download), master reset,
    /// install of the apps folders, verification. Each attach event calls Update, which starts the
    /// step the pen was waiting for on a thread of its own.
    /// </summary>
    /// <remarks>
    /// Only Update and the state changes lock the updater, and none of them takes FlashingUtil.Pens,
    /// so the order of FlashingUtil.DetachPen (updater before Pens) holds. Abort, CheckStatus and
    /// the row text are called under the Pens lock and so take no lock of their own.
    /// </remarks>
    public class PenUpdater : IPenUpdater
    {
        /// <summary>
        /// A stage (other than Finished) that has not moved for this long counts as stalled.
        /// </summary>
        public static readonly TimeSpan StallTime = TimeSpan.FromMinutes(2);

        private ProcessState m_eState = ProcessState.Ready;
        private DateTime m_dtStateTime = DateTime.Now;
        private string m_sErrorReason = "";
        private volatile bool m_bAbort = false;
        // Set while a step thread runs; changed only under the updater's lock.
        private bool m_bStepRunning = false;

        public PenUpdater(PenHandle penHandle, UpdaterCfg config)
        {
            Handle = penHandle;
            Config = config;
        }

        #region Properties

        public PenHandle Handle { get; set; }

        public UpdaterCfg Config { get; set; }

        public string NoFlashingMsg { get; set; }

        public Hashtable PenletsAttributes { get; set; }

        public bool Error { get; set; }

        /// <summary>
        /// Every set restarts the stall clock.
        /// </summary>
        public ProcessState State
        {
            get { return m_eState; }
            set
            {
                lock (this)
                {
                    m_eState = value;
                    m_dtStateTime = DateTime.Now;
                }
            }
        }

        public virtual string ProcessStateString
        {
            get
            {
                switch (m_eState)
                {
                    case ProcessState.None: return "Waiting";
                    case ProcessState.Ready: return "Ready";
                    case ProcessState.Init: return "Starting";
                    case ProcessState.DFUDetaching: return "Switching to firmware update mode";
                    case ProcessState.DFUDetached: return "Waiting for the pen in firmware update mode";
                    case ProcessState.DFUDownloading: return "Downloading firmware";
                    case ProcessState.DFUDownloaded: return "Firmware downloaded, pen restarting";
                    case ProcessState.MasterReset: return "Master reset";
                    case ProcessState.InstallApps: return "Installing applications";
                    case ProcessState.Verification: return "Verifying";
                    case ProcessState.Finished: return "Finished";
                    case ProcessState.AppInstallRunning: return "Installing bundle";
                    case ProcessState.AppInstallDone: return "Bundle installed";
                    default: return "Error: " + m_sErrorReason;
                }
            }
        }

        public Brush HighlightColor
        {
            get
            {
                if (m_eState == ProcessState.Error) return Brushes.Red;
                if (m_eState == ProcessState.Finished) return Brushes.LightGreen;
                if (m_eState == ProcessState.None || m_eState == ProcessState.Ready) return Brushes.White;
                return Brushes.Yellow;
            }
        }

        public Brush TextColor
        {
            get { return (m_eState == ProcessState.Error) ? Brushes.White : Brushes.Black; }
        }

        #endregion

        #region Steps

        /// <summary>
        /// Called on each attach of the pen. In a state that waits for the pen (Ready, DFUDetached,
        /// DFUDownloaded) it starts the next step on a thread of its own; otherwise a step is under
        /// way or the pen is not yet back, and the attach is ignored.
        /// </summary>
        /// <remarks>
        /// FlashingUtil.KickoffNextStep is not used: it calls Update again, and such a call can't
        /// be told from an attach that comes at the same time (the replay of known pens on a start
        /// does this), which would then run the step on the event thread.
        /// </remarks>
        public void Update(PenHandle penHandle)
        {
            lock (this)
            {
                Handle = penHandle;
                if (m_bStepRunning || !WaitsFor(penHandle))
                {
                    Logger.LogCategory(string.Format("Pen {0} attached in state {1}; no step started.", Config.PenID, State), "PenUpdater");
                    return;
                }
                if (State == ProcessState.None || State == ProcessState.Ready)
                {
                    State = ProcessState.Init;
                }
                Logger.LogCategory(string.Format("Pen {0}: step from {1} started", Config.PenID, State), "PenUpdater");
                m_bStepRunning = true;
                new Thread(RunStep).Start();
            }
        }

        /// <summary>
        /// Whether the state waits for this attach: the first one, the pen back in DFU mode after
        /// DFUDetached, or back in normal mode after DFUDownloaded (a replayed attach of the pen
        /// in its old mode starts nothing).
        /// </summary>
        private bool WaitsFor(PenHandle penHandle)
        {
            switch (State)
            {
                case ProcessState.None:
                case ProcessState.Ready:
                    return true;
                case ProcessState.DFUDetached:
                    return PenAPI.GetPenState(penHandle) == PenAPI.PenStateTypes.PenStateUndocked;
                case ProcessState.DFUDownloaded:
                    return PenAPI.GetPenState(penHandle) == PenAPI.PenStateTypes.PenStateConnected;
                default:
                    return false;
            }
        }

        private void RunStep()
        {
            try
            {
                Step();
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
        }

        /// <summary>
        /// The step that follows the current state; it ends in EndStep (a state that waits for the
        /// pen, or Finished) or throws.
        /// </summary>
        protected virtual void Step()
        {
            switch (State)
            {
                case ProcessState.Init:
                    if (!Config.AllowDFU)
                    {
                        InstallSteps();
                        break;
                    }
                    // Checked before the pen leaves normal mode, so a missing file doesn't leave
                    // it waiting in DFU.
                    if (!File.Exists(Config.FirmwareFile))
                    {
                        throw new FileNotFoundException("Firmware file not found: " + Config.FirmwareFile);
                    }
                    EnterStage(ProcessState.DFUDetaching);
                    PenAPI.EnterDfuMode(Handle);
                    // The pen re-attaches in DFU mode with ID 0; FindUpdaterForAttachedPen finds
                    // this updater by its type in this state.
                    EndStep(ProcessState.DFUDetached);
                    break;
                case ProcessState.DFUDetached:
                    EnterStage(ProcessState.DFUDownloading);
                    PenAPI.DfuDownload(Handle, Config.FirmwareFile);
                    // The pen reboots and re-attaches with its ID.
                    EndStep(ProcessState.DFUDownloaded);
                    break;
                case ProcessState.DFUDownloaded:
                    InstallSteps();
                    break;
            }
        }

        /// <summary>
        /// Master reset, the apps of AppFolder and CommonAppFolder, verification, Finished.
        /// </summary>
        private void InstallSteps()
        {
            if (Config.AllowMasterReset)
            {
                EnterStage(ProcessState.MasterReset);
                PenAPI.MasterReset(Handle);
            }

            List<string> installed = new List<string>();
            if (Config.AllowInstallApps)
            {
                EnterStage(ProcessState.InstallApps);
                foreach (string folder in new string[] { Config.AppFolder, Config.CommonAppFolder })
                {
                    if (!FlashingUtil.IsAppsFolder(folder))
                    {
                        continue;
                    }
                    List<string> files = new List<string>(Directory.GetFiles(folder, "*.jar"));
                    files.AddRange(Directory.GetFiles(folder, "*.afd"));
                    foreach (string file in files)
                    {
                        EnterStage(ProcessState.InstallApps);
                        AppInfo info = FlashingUtil.ReadAppInfo(file);
                        Logger.LogCategory(string.Format("Pen {0}: installing {1}, version {2}, id {3}", Config.PenID,
                            Path.GetFileName(file), (info == null) ? "?" : info.Version, (info == null) ? "?" : info.Guid), "PenUpdater");
                        FileXfer.SendFile(Handle, file);
                        installed.Add(Path.GetFileName(file));
                    }
                }
            }

            EnterStage(ProcessState.Verification);
            List<string> onPen = FileXfer.GetFileList(Handle);
            foreach (string app in installed)
            {
                if (!onPen.Contains(app))
                {
                    throw new Exception(string.Format("{0} is not on the pen", app));
                }
            }

            EndStep(ProcessState.Finished);
            Logger.LogCategory(string.Format("Pen {0} finished.", Config.PenID), "PenUpdater");
        }

        /// <summary>
        /// Moves to the next stage unless Abort was called.
        /// </summary>
        protected void EnterStage(ProcessState state)
        {
            if (m_bAbort)
            {
                throw new OperationCanceledException("Aborted");
            }
            State = state;
        }

        /// <summary>
        /// Ends the running step in the given state, so the next attach can start the next one.
        /// </summary>
        protected void EndStep(ProcessState state)
        {
            lock (this)
            {
                State = state;
                m_bStepRunning = false;
            }
        }

        /// <summary>
        /// Ends the update with its reason in the pen's row and in the log.
        /// </summary>
        protected void Fail(string reason)
        {
            lock (this)
            {
                m_sErrorReason = reason;
                Error = true;
                EndStep(ProcessState.Error);
            }
            Logger.LogCategory(string.Format("Pen {0} failed: {1}", Config.PenID, reason), "PenUpdater");
        }

        /// <summary>
        /// Stops the pen at its next step.
        /// </summary>
        public virtual void Abort()
        {
            m_bAbort = true;
        }

        /// <summary>
        /// Restarts the stall clock, e.g. on install progress.
        /// </summary>
        protected void Touch()
        {
            m_dtStateTime = DateTime.Now;
        }

        #endregion

        public StatusState CheckStatus()
        {
            try
            {
                if (PenAPI.GetPenState(Handle) == PenAPI.PenStateTypes.PenStateUnknown)
                {
                    return StatusState.PenUndocked;
                }
            }
            catch (Exception)
            {
                return StatusState.PenUndocked;
            }

            if (Error)
            {
                return StatusState.PenFailed;
            }
            if (m_eState != ProcessState.Finished && DateTime.Now - m_dtStateTime > StallTime)
            {
                return StatusState.PenStalled;
            }
            return StatusState.Okay;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}: {2}", FlashingUtil.PenTypeString(Config.PenType), Config.PenID, ProcessStateString);
        }
    }
}
