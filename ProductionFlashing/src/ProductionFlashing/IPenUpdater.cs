/*
 * Declares what a pen updater exposes: handle, configuration, process state and its text, error
 * flag, display brushes, and Update, Abort and CheckStatus operations.
 */
using Quabenor.DesktopSDK.PenComm;
using System.Collections;
using System.Drawing;

namespace ProductionFlashing
{
    public interface IPenUpdater
    {
        PenHandle Handle { get; set; }

        ProcessState State { get; set; }
        string ProcessStateString { get; }

        UpdaterCfg Config { get; set; }

        string NoFlashingMsg { get; set; }

        Hashtable PenletsAttributes { get; set; }

        bool Error { get; set; }

        Brush HighlightColor { get; }
        Brush TextColor { get; }

        void Abort();

        void Update(PenHandle penHandle);

        StatusState CheckStatus();
    }
    /// <summary>
    /// Return type of CheckStatus: Okay or one of three pen conditions.
    /// </summary>
    public enum StatusState
    {
        Okay,
        PenStalled,
        PenFailed,
        PenUndocked
    }
}
