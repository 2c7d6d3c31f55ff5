using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Quabenor.DesktopSDK.PenComm;
using Quabenor.DesktopSDK.PenComm.Interop;
using Quabenor.DesktopSDK.FileXferManager;

using GARTATRO.Common.Util.Logger;

namespace ProductionFlashing
{
    /// <summary>
    /// Takes one pen through the Advanced-mode stages: DFU (switch, download), master reset,
    /// install of the apps folders, verification. Each attach event calls Update, which starts the
    /// stage the pen was waiting for; the long work runs on a thread of FlashingUtil.KickoffNextStep.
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
        // Set when a step has been handed to KickoffNextStep; the Update call that takes it runs
        // the step.
        private bool m_bKicked = false;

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
        /// Called on each attach of the pen and on the kicked-off thread. An attach starts the
        /// stage the pen waits for (Ready, DFUDetached, DFUDownloaded); one in any other state is
        /// ignored, since a step is then under way.
        /// </summary>
        public virtual void Update(PenHandle penHandle)
        {
            if (!TakeStep(penHandle))
            {
                return;
            }

            try
            {
                switch (State)
                {
                    case ProcessState.Init:
                        if (Config.AllowDFU)
                        {
                            // Checked before the pen leaves normal mode, so a missing file
                            // doesn't leave it waiting in DFU.
                            if (!File.Exists(Config.FirmwareFile))
                            {
                                throw new FileNotFoundException("Firmware file not found: " + Config.FirmwareFile);
                            }
                            EnterStage(ProcessState.DFUDetaching);
                            PenAPI.EnterDfuMode(Handle);
                            // The pen re-attaches in DFU mode with ID 0; FindUpdaterForAttachedPen
                            // finds this updater by its type in this state.
                            State = ProcessState.DFUDetached;
                        }
                        else
                        {
                            InstallSteps();
                        }
                        break;
                    case ProcessState.DFUDownloading:
                        EnterStage(ProcessState.DFUDownloading);
                        PenAPI.DfuDownload(Handle, Config.FirmwareFile);
                        // The pen reboots and re-attaches with its ID.
                        State = ProcessState.DFUDownloaded;
                        break;
                    case ProcessState.DFUDownloaded:
                        InstallSteps();
                        break;
                }
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
        }

        /// <summary>
        /// Returns true for the call that runs a kicked-off step. For an attach it moves the pen
        /// to its next stage and kicks the step off, then returns false.
        /// </summary>
        protected bool TakeStep(PenHandle penHandle)
        {
            lock (this)
            {
                Handle = penHandle;
                if (m_bKicked)
                {
                    m_bKicked = false;
                    return true;
                }

                switch (State)
                {
                    case ProcessState.None:
                    case ProcessState.Ready:
                        State = ProcessState.Init;
                        break;
                    case ProcessState.DFUDetached:
                        State = ProcessState.DFUDownloading;
                        break;
                    case ProcessState.DFUDownloaded:
                        break;
                    default:
                        Logger.LogCategory(string.Format("Pen {0} attached in state {1}; no step started.", Config.PenID, State), "PenUpdater");
                        return false;
                }
                Logger.LogCategory(string.Format("Pen {0}: {1}", Config.PenID, ProcessStateString), "PenUpdater");
                m_bKicked = true;
                FlashingUtil.KickoffNextStep(this);
            }
            return false;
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

            EnterStage(ProcessState.Finished);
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
        /// Ends the update with its reason in the pen's row and in the log.
        /// </summary>
        protected void Fail(string reason)
        {
            lock (this)
            {
                m_sErrorReason = reason;
                Error = true;
                State = ProcessState.Error;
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
