// TEMPORARY build placeholder, replaced by the real control.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
namespace ProductionFlashing
{
    public class PenAppInfoControl_Advanced : UserControl, IPenAppInfoCtrl
    {
        public delegate void NotifyEvent();
        public event NotifyEvent ConfigurationChanged;
        public bool AllowFirmware { get; set; }
        public bool AllowApp { get; set; }
        public bool Ready { get { return ConfigurationChanged == null; } }
        public string CommonAppsFolder { get; set; }
        public string NoFlashingMsg { get { return ""; } }
        public Hashtable PenletsAttributes { get { return null; } }
        public bool InfoChange { get { return false; } }
        public bool AllowSync { get { return false; } }
        public List<PenResourceInfo> GetPenResourceInfos() { return null; }
        public void ResetInfoChange() { }
        public void LockUI() { }
        public void Initialize(List<PenResourceInfo> penResourceInfos) { }
        public void Sync(IPenAppInfoCtrl penAppInfoCtrl) { }
    }
}
