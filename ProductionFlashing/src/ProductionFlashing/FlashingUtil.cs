/*
 * Tracks one updater per attached smartpen, matches pen attach and detach events to those
 * updaters, and holds helpers the flashing screens share. Attach events go through
 * FindUpdaterForAttachedPen, which reads the pen's ID and type with retries, then looks up an
 * updater in the shared Pens list or prunes a failed one from it. DetachPen and CheckUpdaterStatus
 * remove updaters whose work is over or whose pen has left, and CheckUpdaterStatus then searches
 * for pens again. Every read or change of Pens takes its lock. The other helpers save and restore
 * the last chosen folders and flags in the current user's registry, find firmware and app folders
 * on disk, read app versions from jar and afd archives, set control properties from worker
 * threads, and convert string arrays to and from native memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms; 
using System.Reflection;
using System.IO;

using Quabenor.DesktopSDK.PenComm.Interop;
using Quabenor.DesktopSDK.PenComm;
using Quabenor.DesktopSDK.AppInstall;
using Quabenor.DesktopSDK.FileXferManager;

using com.Quabenor.Desktop.Utilities.Zip;
using ProductionFlashing.Configuration;
using GARTATRO.Common.Util.Logger;

namespace ProductionFlashing
{
    public static class FlashingUtil
    {

        /// <summary>
        /// Entry names read from app archives: a jar's manifest gives its version and class, while
        /// an afd gives its version from the manifest and its guid from main.info.
        /// </summary>
        const string MANIFEST = "META-INF/MANIFEST.MF";
        const string PENLET_VERSION = "Penlet-Version";
        const string PENLET_CLASS = "Penlet-Class";
        const string AFD_INFO = "main.info";
        const string AFD_GUID = "guid";

        /// <summary>
        /// Holds one updater per pen being flashed; the finders and every change take the list's
        /// lock.
        /// </summary>
        public static List<IPenUpdater> Pens = new List<IPenUpdater>(1);

        /// <summary>
        /// Linear search under the list lock that returns the first updater whose configured PenID
        /// matches. It returns null when none matches, including when the list is empty.
        /// </summary>
        public static IPenUpdater FindUpdaterByID(ulong ullPenID)
        {
            lock (Pens)
            {
                foreach (IPenUpdater updater in Pens)
                {
                    if (updater.Config.PenID == ullPenID)
                        return updater;
                }
            }

            return null;
        }

        /// <summary>
        /// Works like FindUpdaterByID but matches on the handle the updater holds, compared with
        /// ==, so it finds the updater tied to one connection rather than to one pen ID.
        /// </summary>
        public static IPenUpdater FindUpdaterByHandle(PenHandle oPenHandle)
        {
            lock (Pens)
            {
                foreach (IPenUpdater updater in Pens)
                {
                    if (updater.Handle == oPenHandle)
                        return updater;
                }
            }

            return null;
        }

        /// <summary>
        /// Decides which existing updater, if any, should handle a pen that just attached, and
        /// hands back the ID and type it read through the ref arguments. It returns null when the
        /// ID stayed 0 and no detached updater of that type waits, when no updater has the ID, or
        /// when the one that had it was in Error and was dropped from the list.
        /// </summary>
        public static IPenUpdater FindUpdaterForAttachedPen(Smartpen pen, ref ulong penID,
                                                            ref PenTypeInfo penType)
        {
            IPenUpdater oPenUpdater = null;

            // If reading PenID throws, penID keeps the value the caller passed in; a 0 passed in
            // is what lets the retry below run.
            try
            {
                penID = pen.PenID;
            }
            catch { }

            // This call seems to have timing issues associated with 
            // enumeration callbacks on the PenAttached event.  It consistently 
            // returns 0 if we ask for the PenID right away.  You must either 
            // delay the query or re-ask.
            if (penID == 0 &&
                pen.State() == PenAPI.PenStateTypes.PenStateConnected )
            {
                // Allows up to six tries in all, attempts 0 to 5, with no pause between them. Only
                // an exception causes another try; a read that succeeds but still gives 0 ends the
                // loop.
                int retryCount = 5;
                for (int attempt = 0; attempt <= retryCount; attempt++)
                {
                    if (attempt > 0)
                        Logger.LogCategory("Retry Getting Pen ID", "PenAttached");

                    try
                    {
                        // Refreshes the hardware info before PenID is read a second time.
                        pen.Hardware.Update();

                        //after updating, get the penID again.
                        penID = pen.PenID;
                    }
                    catch (Exception exc)
                    {
                        Logger.LogCategory(string.Format("Cannot Get Pen ID. Exception: {0}", exc.ToString()),
                                           "PenAttached");
                        continue;
                    }
                    break;
                }
            }

            // Uses the same pattern for the pen type: six tries, with a retry only on an
            // exception. If every try fails, penType keeps the caller's value, and the matching
            // below uses that value.
            int penTypeRetryCount = 5;
            for (int attempt = 0; attempt <= penTypeRetryCount; attempt++)
            {
                if (attempt > 0)
                    Logger.LogCategory("Retry Getting Pen Type", "PenAttached");

                try
                {
                    penType = pen.PenType;
                }
                catch (Exception exc)
                {
                    Logger.LogCategory(string.Format("Cannot Get Pen Type. Exception: {0}", exc.ToString()),
                                       "PenAttached");
                    continue;
                }
                break;
            }

            // An undocked pen whose ID reads as 0 is paired by major type with an updater waiting
            // in DFUDetached, and the log marks this as the start of the firmware download. The
            // first fitting updater in list order wins.
            if (pen.State() == PenAPI.PenStateTypes.PenStateUndocked && penID == 0)
            {
                lock (Pens) 
                {
                    // 
                    // Find the updater with the same the pen type
                    // 
                    foreach (IPenUpdater tempUpdater in Pens)
                    {
                        if (tempUpdater.State == ProcessState.DFUDetached &&
                            tempUpdater.Config.PenType.MajorType == penType.MajorType)
                        {
                            Logger.LogCategory("Starting firmware download", "PenAttached");
                            oPenUpdater = tempUpdater;
                            break;
                        }
                    }
                }
            }

            // Try to find an updater in our list
            if (oPenUpdater == null)
            {
                // Without an ID there is nothing to look up by, so the attach gets no updater.
                if (penID == 0)
                {
                    Logger.LogCategory("PenID is invalid", "PenAttached");
                    return null;
                }
                oPenUpdater = FindUpdaterByID(penID);
                if (oPenUpdater != null)
                {
                    // An updater left in Error is taken out of the list, and the caller gets null
                    // exactly as if no updater had matched.
                    if (oPenUpdater.State == ProcessState.Error)
                    {
                        lock (Pens)
                        {
                            Pens.Remove(oPenUpdater);
                        }
                        oPenUpdater = null;
                    }
                }
            }
            
            return oPenUpdater;
        }
        
        /// <summary>
        /// Removes the pen's updater only when its state is Ready or Finished, or when its Error
        /// flag is set. An updater in any other state, such as one waiting in DFUDetached, stays in
        /// the list so that FindUpdaterForAttachedPen can pair it with the pen when the pen
        /// attaches again.
        /// </summary>
        public static void DetachPen(Smartpen pen)
        {
            // 
            // Find and remove the detachable updater in our list
            // 
            IPenUpdater oPenUpdater = FlashingUtil.FindUpdaterByHandle(pen.PenHandle);
            if (oPenUpdater != null)
            {
                Logger.LogCategory(string.Format("Pen detached event for pen {0}.", oPenUpdater.Config.PenID),
                                   "PenDetached");

                // Takes the updater's lock first and the list's lock inside it, holding the
                // updater's lock while its state is tested. Any other code that nests these two
                // locks should take them in the same order.
                lock (oPenUpdater)
                {
                    if (oPenUpdater.State == ProcessState.Ready ||
                        oPenUpdater.State == ProcessState.Finished ||
                        oPenUpdater.Error)
                    {
                        lock (Pens)
                        {
                            Pens.Remove(oPenUpdater);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Maps the major pen type to a one-letter code; for example, PEN_TYPE_PULSE gives "P". The
        /// minor type is ignored, and any type not listed gives "Unknown".
        /// </summary>
        public static string PenTypeString(PenTypeInfo penType)
        {
            String retval;
            if (penType.MajorType == (int)PenAPI.PenTypeTypes.PEN_TYPE_PULSE)
            {
                retval = "P"; 
            }
            else if (penType.MajorType == (int)PenAPI.PenTypeTypes.PEN_TYPE_CHAMELEON)
            {
                retval = "C";
            }
            else if (penType.MajorType == (int)PenAPI.PenTypeTypes.PEN_TYPE_BEETLE)
            {
                retval = "B";
            }
            else if (penType.MajorType == (int)PenAPI.PenTypeTypes.PEN_TYPE_ROACH)
            {
                retval = "R";
            }
            else if (penType.MajorType == (int)PenAPI.PenTypeTypes.PEN_TYPE_VECTOR)
            {
                retval = "V";
            }
            else
            {
                retval = "Unknown";
            }

            return retval;
        }

        /// <summary>
        /// Thread entry point whose argument must be an IPenUpdater, or the cast throws on the new
        /// thread. It runs one Update step against the updater's current handle.
        /// </summary>
        public static void NextStepThread(object oPenUpdater)
        {
            IPenUpdater updater = (IPenUpdater)oPenUpdater;
            updater.Update(updater.Handle);
        }

        /// <summary>
        /// Runs the next update step on a new thread so the caller isn't blocked. A new Thread is a
        /// foreground thread by default, so the process does not exit while a step is still
        /// running.
        /// </summary>
        public static void KickoffNextStep(IPenUpdater oPenUpdater)
        {
            Thread thread = new Thread(NextStepThread);
            thread.Start(oPenUpdater);
        }

        /// <summary>
        /// Tells every updater to abort while holding the list lock, then sleeps one second after
        /// releasing the lock, which gives the aborts time to act before the caller goes on.
        /// </summary>
        public static void AbortOperations()
        {
            lock (Pens)
            {
                foreach (IPenUpdater p in Pens)
                {
                    p.Abort();
                }
            }

            Thread.Sleep(1000);
        }

        /// <summary>
        /// Cancels all app installs through the install API before aborting the updaters. If that
        /// call throws, the updaters are not aborted, and the error is only logged.
        /// </summary>
        public static void AppInstallAbort()
        {
            try
            {
                AppInstallAPI.insAbortAll();

                lock (Pens)
                {
                    foreach (IPenUpdater p in Pens)
                    {
                        p.Abort();
                    }
                }

                Thread.Sleep(1000);
            }
            catch (System.Exception e)
            {
                Logger.LogCategory(string.Format("Abort AppInstall error. Exception: {0}", e.ToString()),
                                   "AbortFlashing");
            }

        }

        /// <summary>
        /// Saves the last choices to the tool's key under HKEY_CURRENT_USER, creating the key if it
        /// is absent; in reconfigure mode nothing is written. A null string leaves the stored value
        /// as it was, and flags are stored as "1" or "0", which GetLastInfo compares against.
        /// </summary>
        public static void SetLastInfo(string sAppFolder, string sFirmwareFolder, string sPulseFirmwareFile, 
                                           string sChamFirmwareFile, string sCommonAppsFolder, 
                                           string sPulseAppsFolder, string sChamAppsFolder, string sBundlePath,
                                           bool masterReset, bool bundleAllowFw, bool bundleAllowApps, bool advancedAllowFw, bool advancedAllowApps)
        {
            if (FlashingConfig.ReconfigMode == true)
                return;

            try
            {
                Microsoft.Win32.RegistryKey mReg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    @"Software\Quabenor\FlashingTools", true);
                if (mReg == null)
                    mReg = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Quabenor\FlashingTools");

                if (sAppFolder != null) mReg.SetValue("AppFolder", sAppFolder);
                if (sFirmwareFolder != null) mReg.SetValue("FirmwareFolder", sFirmwareFolder);
                if (sPulseFirmwareFile != null) mReg.SetValue("PulseFirmwareFile", sPulseFirmwareFile);
                if (sChamFirmwareFile != null) mReg.SetValue("ChamFirmwareFile", sChamFirmwareFile);
                if (sCommonAppsFolder != null) mReg.SetValue("CommonAppsFolder", sCommonAppsFolder);
                if (sPulseAppsFolder != null) mReg.SetValue("PulseAppsFolder", sPulseAppsFolder);
                if (sChamAppsFolder != null) mReg.SetValue("ChamAppsFolder", sChamAppsFolder);
                if (sBundlePath != null) mReg.SetValue("BundlePath", sBundlePath);
                // The five flags are written every time, even when all the strings are null.
                mReg.SetValue("MasterReset", (masterReset == true) ? "1" : "0");
                mReg.SetValue("BundleAllowFirmware", (bundleAllowFw == true) ? "1" : "0");
                mReg.SetValue("BundleAllowApps", (bundleAllowApps == true) ? "1" : "0");
                mReg.SetValue("AdvancedAllowFirmware", (advancedAllowFw == true) ? "1" : "0");
                mReg.SetValue("AdvancedAllowApps", (advancedAllowApps == true) ? "1" : "0");

                mReg.Close();
            }
            catch (System.Exception e)
            {
                Logger.LogCategory(string.Format("Set last settings in registry failed. Exception: {0}", e.ToString()),
                                    "GetLastInfo");
            }
        }

        /// <summary>
        /// Per-pen variant where each resource's values are stored under names built from its
        /// FullName; for example, FullName "X" gives XFirmwareFile, XAppsFolder and XEnable.
        /// </summary>
        public static void SetLastInfo(string sCommonAppsFolder, string sBundlePath, List<PenResourceInfo> penResourceInfos,
                                   bool masterReset, bool bundleAllowFw, bool bundleAllowApps, bool advancedAllowFw, bool advancedAllowApps)
        {
            if (FlashingConfig.ReconfigMode == true)
                return;

            try
            {
                Microsoft.Win32.RegistryKey mReg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    @"Software\Quabenor\FlashingTools", true);
                if (mReg == null)
                    mReg = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Quabenor\FlashingTools");
                if (sCommonAppsFolder != null) mReg.SetValue("CommonAppsFolder", sCommonAppsFolder);
                if (sBundlePath != null) mReg.SetValue("BundlePath", sBundlePath);
                foreach (PenResourceInfo info in penResourceInfos)
                {
                    if (info.FirmwareFile != null) mReg.SetValue(info.FullName + "FirmwareFile", info.FirmwareFile);
                    if (info.AppFolder != null) mReg.SetValue(info.FullName + "AppsFolder", info.AppFolder);
                    // Enable is passed as a bool, so the registry holds its text form, "True" or
                    // "False", which the per-pen GetLastInfo compares against.
                    mReg.SetValue(info.FullName + "Enable", info.Enable);
                }
                mReg.SetValue("MasterReset", (masterReset == true) ? "1" : "0");
                mReg.SetValue("BundleAllowFirmware", (bundleAllowFw == true) ? "1" : "0");
                mReg.SetValue("BundleAllowApps", (bundleAllowApps == true) ? "1" : "0");
                mReg.SetValue("AdvancedAllowFirmware", (advancedAllowFw == true) ? "1" : "0");
                mReg.SetValue("AdvancedAllowApps", (advancedAllowApps == true) ? "1" : "0");

                mReg.Close();
            }
            catch (System.Exception e)
            {
                Logger.LogCategory(string.Format("Set last settings in registry failed. Exception: {0}", e.ToString()),
                                    "GetLastInfo");
            }
        }

        /// <summary>
        /// Reads back what the matching SetLastInfo stored, with the key opened read-only. If the
        /// key doesn't exist it is created empty, and every ref keeps the caller's value.
        /// </summary>
        public static void GetLastInfo(ref string sAppFolder, ref string sFirmwareFolder, ref string sPulseFirmwareFile, 
                                           ref string sChamFirmwareFile, ref string sCommonAppsFolder, 
                                           ref string sPulseAppsFolder, ref string sChamAppsFolder, ref string sBundlePath,
                                           ref bool masterReset, ref bool bundleAllowFw, ref bool bundleAllowApps, ref bool advancedAllowFw, ref bool advancedAllowApps)
        {
            Microsoft.Win32.RegistryKey mReg = null;
            try
            {
                mReg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                     @"Software\Quabenor\FlashingTools");
                if (mReg == null)
                {
                    mReg = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Quabenor\FlashingTools");
                    mReg.Close();
                    return;
                }

                sAppFolder = (string)mReg.GetValue("AppFolder");
                sFirmwareFolder = (string)mReg.GetValue("FirmwareFolder");
                sPulseFirmwareFile = (string)mReg.GetValue("PulseFirmwareFile");
                sChamFirmwareFile = (string)mReg.GetValue("ChamFirmwareFile");
                sCommonAppsFolder = (string)mReg.GetValue("CommonAppsFolder");
                sPulseAppsFolder = (string)mReg.GetValue("PulseAppsFolder");
                sChamAppsFolder = (string)mReg.GetValue("ChamAppsFolder");
                sBundlePath = (string)mReg.GetValue("BundlePath");
                // A flag missing from the key makes this cast and Equals throw. The catch logs it,
                // and this ref and every later one keep the caller's values, while the earlier
                // ones are already set.
                bundleAllowFw = ((string)mReg.GetValue("BundleAllowFirmware")).Equals("1");
                bundleAllowApps = ((string)mReg.GetValue("BundleAllowApps")).Equals("1");
                advancedAllowFw = ((string)mReg.GetValue("AdvancedAllowFirmware")).Equals("1");
                advancedAllowApps = ((string)mReg.GetValue("AdvancedAllowApps")).Equals("1");
                masterReset = ((string)mReg.GetValue("MasterReset")).Equals("1");

                mReg.Close();
            }
            catch (System.Exception e)
            {
                Logger.LogCategory(string.Format("Get last settings from registry failed. Exception: {0}", e.ToString()),
                                    "GetLastInfo");
                if (mReg != null) mReg.Close();
            }
        }

        /// <summary>
        /// Per-pen variant that fills each PenResourceInfo in place from the values named after its
        /// FullName.
        /// </summary>
        public static void GetLastInfo(ref string sCommonAppsFolder, ref string sBundlePath, List<PenResourceInfo> penResourceInfos,
                                   ref bool masterReset, ref bool bundleAllowFw, ref bool bundleAllowApps, ref bool advancedAllowFw, ref bool advancedAllowApps)
        {
            Microsoft.Win32.RegistryKey mReg = null;
            try
            {
                mReg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                      @"Software\Quabenor\FlashingTools");
                if (mReg == null)
                {
                    mReg = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Quabenor\FlashingTools");
                    mReg.Close();
                    return;
                }

                sCommonAppsFolder = (string)mReg.GetValue("CommonAppsFolder");
                sBundlePath = (string)mReg.GetValue("BundlePath");

                foreach (PenResourceInfo info in penResourceInfos)
                {
                    string firmwareFile = (string)mReg.GetValue(info.FullName + "FirmwareFile");
                    string appsFolder = (string)mReg.GetValue(info.FullName + "AppsFolder");
                    string enable = (string)mReg.GetValue(info.FullName + "Enable");

                    // A missing or empty value becomes "" rather than null, and Enable is true
                    // only for the exact text "True".
                    info.FirmwareFile = (string.IsNullOrEmpty(firmwareFile)) ? "" : firmwareFile;
                    info.AppFolder = (string.IsNullOrEmpty(appsFolder)) ? "" : appsFolder;
                    
                    info.Enable = (enable == "True") ? true : false;
                }
                // As in the other overload, a missing flag ends the read here, and the remaining
                // refs keep the caller's values.
                masterReset = ((string)mReg.GetValue("MasterReset")).Equals("1");
                bundleAllowFw = ((string)mReg.GetValue("BundleAllowFirmware")).Equals("1");
                bundleAllowApps = ((string)mReg.GetValue("BundleAllowApps")).Equals("1");
                advancedAllowFw = ((string)mReg.GetValue("AdvancedAllowFirmware")).Equals("1");
                advancedAllowApps = ((string)mReg.GetValue("AdvancedAllowApps")).Equals("1");
                mReg.Close();
            }
            catch (System.Exception e)
            {
                Logger.LogCategory(string.Format("Get last settings from registry failed. Exception: {0}", e.ToString()),
                                    "GetLastInfo");
                if (mReg != null) mReg.Close();
            }
        }

        /// <summary>
        /// Finds the apps root from where the firmware file sits, trying layouts in order. With the
        /// file at C:\r\x\y\z\fw.dfu, parentPath is C:\r\x\y\z\ and three levels up is C:\r\. It
        /// returns "" if the file doesn't exist or no layout fits.
        /// </summary>
        public static string GetAppRootFolder(string sFWFilePath)
        {
            string rtn = "";
            if(System.IO.File.Exists(sFWFilePath))
            {
                // Rebuilds the parent folder by hand, with a trailing backslash. For example,
                // C:\a\b\fw.dfu gives "C:\a\b\". Forward slashes are split too, so /a/b/fw.dfu
                // gives "\a\b\".
                string[] folders = sFWFilePath.Split("\\/".ToCharArray());
                
                string parentPath = "";
                for (int i = 0; i < folders.Length - 1; i ++)
                {
                    parentPath = parentPath + folders[i] + "\\";
                }

                // The first match wins, and the result is sometimes the Apps folder and sometimes
                // its parent. In the example, if C:\r\Apps holds pulse, chameleon, beetle and
                // cayenne, C:\r\Apps\ is returned; if only C:\r\Apps exists, C:\r\ is returned.
                // After that come two levels up, then an Apps folder beside the file.
                if (System.IO.Directory.Exists(parentPath + "..\\..\\..\\Apps\\pulse") &&
                    System.IO.Directory.Exists(parentPath + "..\\..\\..\\Apps\\chameleon") &&
                    System.IO.Directory.Exists(parentPath + "..\\..\\..\\Apps\\beetle") &&
                    System.IO.Directory.Exists(parentPath + "..\\..\\..\\Apps\\cayenne"))
                {
                    rtn = parentPath + "..\\..\\..\\Apps\\";
                }
                else if (System.IO.Directory.Exists(parentPath + "..\\..\\..\\Apps"))
                {
                    rtn = parentPath + "..\\..\\..\\";
                }
                else if (System.IO.Directory.Exists(parentPath + "..\\..\\Apps"))
                {
                    rtn = parentPath + "..\\..\\";
                }
                else if (System.IO.Directory.Exists(parentPath + "\\Apps\\pulse") &&
                    System.IO.Directory.Exists(parentPath + "\\Apps\\chameleon") &&
                    System.IO.Directory.Exists(parentPath + "\\Apps\\beetle") &&
                    System.IO.Directory.Exists(parentPath + "\\Apps\\cayenne"))
                
                {
                    rtn = parentPath + "Apps\\";
                }
                else if (System.IO.Directory.Exists(parentPath + "\\Apps"))
                {
                    rtn = parentPath;
                }
            }
            return rtn;
        }

        /// <summary>
        /// Returns true when every resource whose firmware requirement isn't Disabled has a folder
        /// named after its FullName in parentFolder, which must end in a separator. An empty list
        /// gives true.
        /// </summary>
        private static bool FoldersExist(string parentFolder, List<PenResourceInfo> penResourceInfos)
        {
            foreach (PenResourceInfo info in penResourceInfos)
            {
                if (info.FwRequire != Require_Type.Disabled && 
                    !System.IO.Directory.Exists(parentFolder + info.FullName))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fills in firmware files and app folders from a build tree. penAppsFolder must contain
        /// target\Production and Apps, or false is returned and nothing changes. commonAppsFolder
        /// is set to Apps\common without checking that it exists.
        /// </summary>
        public static bool LoadPenApps(string penAppsFolder, List<PenResourceInfo> penResourceInfos, ref string commonAppsFolder)
        {
            if (!System.IO.Directory.Exists(penAppsFolder + "\\target\\Production") ||
                !System.IO.Directory.Exists(penAppsFolder + "\\Apps"))
            {
                return false;
            }

            commonAppsFolder = penAppsFolder + "\\Apps\\common";
            string[] files = System.IO.Directory.GetFiles(penAppsFolder + "\\target\\Production", "*.dfu", SearchOption.AllDirectories);
            // Each .dfu file under target\Production, at any depth, is assigned to every resource
            // whose lowercased FullName appears in the lowercased file name. When several files
            // match one resource, the last one enumerated wins.
            foreach (string file in files)
            {
                string name = System.IO.Path.GetFileName(file).ToLower();
                foreach (PenResourceInfo info in penResourceInfos)
                {
                    if (name.Contains(info.FullName.ToLower()))
                    {
                        info.FirmwareFile = file;
                    }
                }
            }

            // Applies the same name matching to the top-level folders of Apps to set AppFolder; a
            // resource with no match keeps its earlier value.
            string[] folders = System.IO.Directory.GetDirectories(penAppsFolder + "\\Apps", "*", SearchOption.TopDirectoryOnly);
            foreach (string folder in folders)
            {
                string name = System.IO.Path.GetFileName(folder).ToLower();
                foreach (PenResourceInfo info in penResourceInfos)
                {
                    if (name.Contains(info.FullName.ToLower()))
                    {
                        info.AppFolder = folder;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the same layout search as the other overload, but the full-tree tests look for one
        /// folder per enabled resource instead of the four fixed names.
        /// </summary>
        public static string GetAppRootFolder(string sFWFilePath, List<PenResourceInfo> penResourceInfos)
        {
            string rtn = "";
            if (System.IO.File.Exists(sFWFilePath))
            {
                string[] folders = sFWFilePath.Split("\\/".ToCharArray());

                string parentPath = "";
                for (int i = 0; i < folders.Length - 1; i++)
                {
                    parentPath = parentPath + folders[i] + "\\";
                }

                if (FoldersExist(parentPath + "..\\..\\..\\Apps\\", penResourceInfos))
                {
                    rtn = parentPath + "..\\..\\..\\Apps\\";
                }
                else if (System.IO.Directory.Exists(parentPath + "..\\..\\..\\Apps"))
                {
                    rtn = parentPath + "..\\..\\..\\";
                }
                else if (System.IO.Directory.Exists(parentPath + "..\\..\\Apps"))
                {
                    rtn = parentPath + "..\\..\\";
                }
                else if (FoldersExist(parentPath + "\\Apps\\", penResourceInfos))
                {
                    rtn = parentPath + "Apps\\";
                }
                else if (System.IO.Directory.Exists(parentPath + "\\Apps"))
                {
                    rtn = parentPath;
                }
            }
            return rtn;
        }

        /// <summary>
        /// Returns only the version string; the build, date and branch are just logged. On failure
        /// the error is logged and "" is returned.
        /// </summary>
        public static string GetFirmwareVersion(string sFirmwareFile)
        {
            string FirmwareVer = "";
            string FirmwareDate = "";
            string FirmwareBranch = "";
            string FirmwareBuildNumber = "";
            
            try
            {
                // The helper fills version, build number, date and branch, in that order.
                DFUVersionHelper.GetDFUVersionInfo(sFirmwareFile, ref FirmwareVer, ref FirmwareBuildNumber, ref FirmwareDate, ref FirmwareBranch);
                string log = string.Format("Selected firmware file {0}, ver={1}, build={2}, date={3}, branch={4}",
                    sFirmwareFile, FirmwareVer, FirmwareBuildNumber, FirmwareDate, FirmwareBranch);
                Logger.LogCategory(log, "GetFirmwareVersion");
            }
            catch (Exception ex)
            {
                Logger.LogCategory(string.Format("GetFirmwareVersion Failed. Exception {0}", ex.ToString()),
                   "GetFirmwareVersion");
            }

            return FirmwareVer;
        }

        /// <summary>
        /// Delegate with the same signature as SetControlPropertyValue, so that the call can be
        /// handed to Control.Invoke.
        /// </summary>
        public delegate void SetControlValueCallback(Control oControl, string propName, object propValue);

        /// <summary>
        /// Sets a property by name, ignoring case, from any thread. Off the UI thread, the call is
        /// passed to Invoke, which waits and re-enters here on the UI thread, where InvokeRequired
        /// is false. An unknown name does nothing, and a value of the wrong type makes SetValue
        /// throw.
        /// </summary>
        public static void SetControlPropertyValue(Control oControl, string propName, object propValue)
        {
            if (oControl.InvokeRequired)
            {
                SetControlValueCallback d = new SetControlValueCallback(SetControlPropertyValue);

                oControl.Invoke(d, new object[] { oControl, propName, propValue });
            }

            else
            {
                Type t = oControl.GetType();

                PropertyInfo[] props = t.GetProperties();


                foreach (PropertyInfo prop in props)
                {

                    // Sets every property whose name matches when case is ignored, not just the
                    // first.
                    if (prop.Name.ToUpper() == propName.ToUpper())
                    {
                        prop.SetValue(oControl, propValue, null);

                    }

                }

            }

        }

        #region FindPens

        /// <summary>
        /// Repeats the pen search until it succeeds. A missing pen service asks the user to retry
        /// or cancel. Any other exception is logged and the search given up; the next stalled or
        /// undocked pen searches again.
        /// </summary>
        public static void DoFind(ref Smartpens smartpens)
        {
            while (true)
            {
                try
                {
                    smartpens.Find();

                }
                catch (SmartpenExceptions.SdkServiceUnavailable)
                {
                    DialogResult r;
                    r = MessageBox.Show("Please make sure the \"Pen Communication Service\" is installed and running.",
                                        "Service Error", MessageBoxButtons.RetryCancel);
                    if (r != DialogResult.Retry)
                    {
                        break;
                    }
                    // Retry loops back and calls Find again, while any other answer leaves the
                    // method without pens found.
                    continue;
                }
                catch (System.Exception ex)
                {
                    Logger.LogCategory(string.Format("Find pens failed. Exception {0}", ex.ToString()),
                        "FindPens");
                    break;
                }
                // Find succeeded, so the loop ends.
                break;
            }
        }

        /// <summary>
        /// Polls each updater once. A stalled pen starts a new search but keeps its updater, an
        /// undocked pen's updater is removed and also starts a search, and a failed pen is left as
        /// it is.
        /// </summary>
        public static void CheckUpdaterStatus(ref Smartpens smartpens)
        {
            List<IPenUpdater> removedPens = new List<IPenUpdater>(1);
            bool bForceFind = false;

            lock (Pens)
            {
                foreach (IPenUpdater oPenUpdater in Pens)
                {
                    StatusState state = oPenUpdater.CheckStatus();
                    if (state == StatusState.PenStalled)
                    {
                        bForceFind = true;
                    }
                    else if (state == StatusState.PenFailed)
                    {
                    }
                    else if (state == StatusState.PenUndocked)
                    {
                        bForceFind = true;
                        // Removal waits for the second loop, because removing from Pens inside the
                        // foreach over it would make the enumerator throw.
                        removedPens.Add(oPenUpdater);
                    }
                }

                // Remove updaters that are no longer valid
                foreach (IPenUpdater removedPen in removedPens)
                {
                    Pens.Remove(removedPen);
                }
            }

            // The search runs after the list lock is released, so a service dialog shown by DoFind
            // doesn't block callers waiting on Pens.
            if (bForceFind)
            {
                DoFind(ref smartpens);
            }
        }
        #endregion

        /// <summary>
        /// Returns true when the folder directly holds at least one .jar or .afd file, without
        /// searching subfolders. A null or empty path gives false, but a path that doesn't exist
        /// makes GetFiles throw.
        /// </summary>
        public static bool IsAppsFolder(string sAppsPath)
        {
            if (string.IsNullOrEmpty(sAppsPath))
                return false;

            DirectoryInfo appsDirInfo = new DirectoryInfo(sAppsPath);

            int nTotalFiles = appsDirInfo.GetFiles("*.jar").Length + appsDirInfo.GetFiles("*.afd").Length;
            if (nTotalFiles > 0)
                return true;

            return false;
        }

        #region AboutWindow

        /// <summary>
        /// Loads a zip archive and returns a reader over one entry extracted into memory, or null
        /// when the archive can't be read. The caller owns the reader and disposes of it.
        /// </summary>
        public static StreamReader ReadInternalZip(string filePath, string internalFile)
        {
            LSZipFile zip = new LSZipFile();

            if (zip.Read(filePath) == false)
            {
                return null;
            }

            MemoryStream stream = new MemoryStream();
            zip.ExtractItem(internalFile, stream);

            // Extraction leaves the stream at its end, so it is rewound to let the reader start at
            // the first byte.
            stream.Position = 0;
            return new StreamReader(stream);
        }

        /// <summary>
        /// Parses "key: value" lines and skips lines that start with ';', '#' or '\''. The value is
        /// all the text after the first colon. A repeated key, a blank line repeated or a key of a
        /// later manifest section, keeps its first value.
        /// </summary>
        public static Dictionary<string, string> ReadProperties(StreamReader stream)
        {
            string strLine;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            while ((strLine = stream.ReadLine()) != null)
            {
                if (!(strLine.StartsWith(";")
                    || strLine.StartsWith("#")
                    || strLine.StartsWith("'")))
                {
                    // Splits only at the first colon, so later colons stay in the value: "Main:
                    // a:b" gives key "Main" and value "a:b". A line without a colon gives its
                    // trimmed text as a key with an empty value.
                    String[] keyValue = strLine.Split(new char[] { ':' }, 2);
                    String key = keyValue[0];
                    String value = (keyValue.Length > 1) ? keyValue[1] : "";
                    if (!dictionary.ContainsKey(key.Trim())) dictionary.Add(key.Trim(), value.Trim());

                }
            }
            return dictionary;
        }

        /// <summary>
        /// Reads an app's version and identifier. A .jar takes both from its manifest,
        /// Penlet-Version and Penlet-Class, while any other file is read as an afd, with the
        /// version from its manifest and the guid from main.info. A missing archive, entry or key
        /// throws, the error is logged, and null is returned.
        /// </summary>
        public static AppInfo ReadAppInfo(string filePath)
        {
            try
            {
                AppInfo info = new AppInfo();
                info.FileName = filePath;
                
                if (Path.GetExtension(filePath).ToUpper().Equals(".JAR"))
                {
                    using (StreamReader streamReader = ReadInternalZip(filePath, MANIFEST))
                    {
                        Dictionary<String, String> dictionary = ReadProperties(streamReader);
                        info.Version = dictionary[PENLET_VERSION];
                        info.Guid = dictionary[PENLET_CLASS];
                    }
                }
                else
                {
                    using (StreamReader streamReader = ReadInternalZip(filePath, MANIFEST))
                    {
                        Dictionary<String, String> dictionary = ReadProperties(streamReader);
                        info.Version = dictionary[PENLET_VERSION];
                    }
                    using (StreamReader streamReader = ReadInternalZip(filePath, AFD_INFO))
                    {
                        Dictionary<String, String> dictionary = ReadProperties(streamReader);
                        info.Guid = dictionary[AFD_GUID];
                    }
                }
                // If the first underscore is past index 0, it is removed along with one character
                // on each side, so "2.1x_y" gives "2.1". Otherwise, when "AFD:" appears past the
                // start, only the text after it is kept, trimmed.
                if (info.Version.IndexOf("_") > 0)
                {
                    info.Version = info.Version.Remove(info.Version.IndexOf("_") - 1, 3);
                }
                else if (info.Version.IndexOf("AFD:") > 0)
                {
                    info.Version = info.Version.Substring(info.Version.IndexOf("AFD:") + 4);
                    info.Version = info.Version.Trim();
                }
                return info;
            }
            catch (Exception ex)
            {
                Logger.LogCategory(string.Format("Read properties for {0} failed. Exception: {1}", filePath, ex.ToString()),
                            "ReadProperties");
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Inverse of CreateCStrings: reads size pointers from the array at ptr, copying and then
        /// freeing each ANSI string, and finally frees the array. The array and every string must
        /// come from HGlobal allocations, and size must equal the number of entries.
        /// </summary>
        public static List<String> ReleaseCStrings(IntPtr ptr, int size)
        {
            List<String> releasedList = new List<string>();
            IntPtr firstPtr = ptr;
            for (int i=0; i<size; i++)
            {
                IntPtr str = (IntPtr)Marshal.PtrToStructure(ptr,typeof(IntPtr));
                releasedList.Add(Marshal.PtrToStringAnsi(str));
                Marshal.FreeHGlobal(str);
                // Steps one pointer width to the next slot, which is 8 bytes in a 64-bit process
                // and 4 in a 32-bit one.
                ptr = new IntPtr(ptr.ToInt64() + IntPtr.Size);
            }
            Marshal.FreeHGlobal(firstPtr);
            return releasedList;
        }

        /// <summary>
        /// Builds a native array of pointers to ANSI copies of the strings. The caller owns all of
        /// this memory and releases it with ReleaseCStrings, passing strings.Length as the size.
        /// </summary>
        public static IntPtr CreateCStrings(string[] strings)
        {
            IntPtr[] native_strings = new IntPtr[strings.Length];
            IntPtr marshalledList = Marshal.AllocHGlobal(IntPtr.Size * strings.Length);

            for (int i = 0; i < strings.Length; i++)
            {
                native_strings[i] = Marshal.StringToHGlobalAnsi(strings[i]);
                Marshal.WriteIntPtr(marshalledList, i * IntPtr.Size, native_strings[i]);
            }
            return marshalledList;
        }
    }
}
