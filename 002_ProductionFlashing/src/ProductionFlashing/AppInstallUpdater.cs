// TEMPORARY build placeholder, replaced by the real updater.
using System.Collections;
using System.Drawing;
using Quabenor.DesktopSDK.PenComm;
namespace ProductionFlashing
{
    public class AppInstallUpdater : IPenUpdater
    {
        public AppInstallUpdater(PenHandle penHandle, UpdaterCfg config) { Handle = penHandle; Config = config; }
        public static bool VerifyBundle(string bundleFile) { return false; }
        public PenHandle Handle { get; set; }
        public ProcessState State { get; set; }
        public string ProcessStateString { get { return ""; } }
        public UpdaterCfg Config { get; set; }
        public string NoFlashingMsg { get; set; }
        public Hashtable PenletsAttributes { get; set; }
        public bool Error { get; set; }
        public Brush HighlightColor { get { return Brushes.White; } }
        public Brush TextColor { get { return Brushes.Black; } }
        public void Abort() { }
        public void Update(PenHandle penHandle) { }
        public StatusState CheckStatus() { return StatusState.Okay; }
    }
}
