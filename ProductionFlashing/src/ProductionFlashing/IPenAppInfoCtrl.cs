/*
 * Declares what a pen application-info control exposes: permission and readiness flags, a settable
 * folder path, a message, penlet attributes, resource infos, a change flag and a UI lock.
 */
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace ProductionFlashing
{
    public interface IPenAppInfoCtrl
    {
        bool AllowFirmware { get;}
        bool AllowApp { get;}
        bool Ready { get;}
        string CommonAppsFolder { get; set; }
        string NoFlashingMsg { get;}
        Hashtable PenletsAttributes { get; }
        bool InfoChange { get; }
        bool AllowSync { get; }

        List<PenResourceInfo> GetPenResourceInfos();

        void ResetInfoChange();

        void LockUI();
    }
}
