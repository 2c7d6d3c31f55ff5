/*
 * Lets the user pick a bundle file, loads it on a worker thread, and enables each matching pen
 * entry with the extracted firmware path. A pick from the browse button, a text edit, BundlePath
 * or the Load event goes through loadBundle to ExtractBundle. ExtractBundle either starts a worker
 * or, when one is running, sets the shared ExtractInfo reload flag so the worker drops its pass
 * and starts again. The worker resets the pens and labels, validates and extracts the bundle,
 * copies firmware into per-pen-type temp folders, then publishes the description and sets
 * m_verifyBundle, which IsReady needs. Label updates and events are marshalled to the UI thread
 * with Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ProductionFlashing
{
    public partial class PenAppInfoControl_Bundles : UserControl, IPenAppInfoCtrl
    {
        /// <summary>
        /// Parameterless signature shared by the three events, so handlers receive no sender or
        /// arguments.
        /// </summary>
        public delegate void NotifyEvent();

        /// <summary>
        /// Path of the last bundle whose pass completed; the worker writes it only on success,
        /// while the BundlePath setter writes it directly.
        /// </summary>
        private string m_sBundleFile = "";
        private string m_sCommonAppsFolder = "";
        /// <summary>
        /// Description of the last loaded bundle; UpdateBundleDescText shows it in green, or "None"
        /// in red when it is empty.
        /// </summary>
        private string m_sBundleDesc = "";
        Hashtable m_penletsAttribs = new Hashtable();
        /// <summary>
        /// The caller's own list object from Initialize; the worker enables its entries and fills
        /// in their file paths.
        /// </summary>
        List<PenResourceInfo> penResourceInfos;

        public event NotifyEvent ConfigurationChanged;
        public event NotifyEvent EnableAllControls;
        public event NotifyEvent DisableAllControls;

        /// <summary>
        /// Reset at the start of every worker pass and set only once a pass has published a bundle;
        /// IsReady returns it.
        /// </summary>
        private bool m_verifyBundle = false;
        /// <summary>
        /// Dirty flag set by the Allow setters, CommonAppsFolder and BundlePath, and read through
        /// InfoChange until ResetInfoChange clears it.
        /// </summary>
        private bool m_bInfoChange = false;

        public PenAppInfoControl_Bundles()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Should run before any bundle loads, because the worker's pen matching iterates this list
        /// directly.
        /// </summary>
        public void Initialize(List<PenResourceInfo> penResourceInfos)
        {
            this.penResourceInfos = penResourceInfos;
        }

        /// <summary>
        /// The setter writes the check box and every pen entry, marks the info changed and raises
        /// ConfigurationChanged. Giving Checked the value it already has raises no CheckedChanged,
        /// so the handler that calls back into this setter does not loop.
        /// </summary>
        public bool AllowFirmware
        {
            get
            {
                return allowFirmware.Checked;
            }
            set
            {
                allowFirmware.Checked = value;

                if (penResourceInfos != null)
                {
                    foreach (PenResourceInfo penResourceInfo in penResourceInfos)
                    {
                        penResourceInfo.AllowInstallFirmware = value;
                    }
                }
                m_bInfoChange = true;
                NotifyChanged();
            }
        }

        /// <summary>
        /// Same flow as AllowFirmware, applied to the applications flag of each pen entry.
        /// </summary>
        public bool AllowApp
        {
            get
            {
                return allowApplications.Checked;
            }
            set
            {
                allowApplications.Checked = value;
                
                if (penResourceInfos != null)
                {
                    foreach (PenResourceInfo penResourceInfo in penResourceInfos)
                    {
                        penResourceInfo.AllowInstallApps = value;
                    }
                }
                m_bInfoChange = true; NotifyChanged();
            }
        }

        public bool Ready
        {
            get
            {
                return IsReady();
            }
        }

        public string CommonAppsFolder
        {
            get
            {
                return m_sCommonAppsFolder; 
            }
            set
            {
                m_sCommonAppsFolder = value;
                m_bInfoChange = true; 
            }
        }

        /// <summary>
        /// Assigning the text box raises TextChanged when the text differs, and that handler starts
        /// a load of the path, so setting this property loads the bundle.
        /// </summary>
        public string BundlePath
        {
            get 
            { 
                return m_sBundleFile; 
            }
            set 
            { 
                m_sBundleFile = value; 
                m_bInfoChange = true;
                txtBundle.Text = m_sBundleFile;
            }
        }

        /// <summary>
        /// A fixed message; nothing in the control's state changes it.
        /// </summary>
        public string NoFlashingMsg
        {
            get
            {
                return "Incorrect Bundle Type";
            }
        }

        public Hashtable PenletsAttributes
        {
            get { return m_penletsAttribs; }
        }

        public bool InfoChange
        {
            get
            {
                return m_bInfoChange;
            }
        }

        /// <summary>
        /// Always false; Sync below copies no settings and only clears the other control's change
        /// flag.
        /// </summary>
        public bool AllowSync
        {
            get { return false; }
        }

        public void Sync(IPenAppInfoCtrl penAppInfoCtrl)
        {
            penAppInfoCtrl.ResetInfoChange();
        }

        public void ResetInfoChange()
        {
            m_bInfoChange = false;
        }

        /// <summary>
        /// Every enabled pen must be ready, at least one must be enabled, and a bundle must be
        /// verified. Example: three pens, two enabled and ready, bundle verified gives true; with
        /// none enabled it gives false.
        /// </summary>
        bool IsReady()
        {
            if (penResourceInfos == null)
            {
                return false;
            }

            int enablePenCount = 0;

            foreach (PenResourceInfo info in penResourceInfos)
            {
                if (info.Enable)
                {
                    enablePenCount++;
                    if (!info.IsReady())
                    {
                        return false;
                    }
                }
            }

            if (enablePenCount > 0)
            {
                return m_verifyBundle;
            }

            return false;
        }

        /// <summary>
        /// Disables every pen and blanks its firmware file and app folder, so no pen keeps stale
        /// paths. It is called from both the UI thread and the worker, and raises
        /// ConfigurationChanged on the UI thread.
        /// </summary>
        void ClearResourceInfo()
        {
            if (penResourceInfos == null)
            {
                return;
            }

            foreach (PenResourceInfo penResourceInfo in penResourceInfos)
            {
                penResourceInfo.Enable = false;
                penResourceInfo.FirmwareFile = penResourceInfo.AppFolder = "";
            }

            NotifyChanged();
        }

        /// <summary>
        /// Invoke is synchronous, so a worker calling this waits until the UI thread has reset both
        /// labels to red "None".
        /// </summary>
        private void ClearBundleDescText()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(ClearBundleDescText));
                return;
            }
            FirmwareVersionText.ForeColor = Color.Red;
            FirmwareVersionText.Text = "None";
            txtBundleDesc.ForeColor = Color.Red;
            this.txtBundleDesc.Text = "None";
        }
        /// <summary>
        /// Like ClearBundleDescText, but the description reads "Invalid Bundle"; the worker shows
        /// this after its last pass when that pass verified nothing.
        /// </summary>
        private void ShowLoadFailure()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(ShowLoadFailure));
                return;
            }
            FirmwareVersionText.ForeColor = Color.Red;
            FirmwareVersionText.Text = "None";
            txtBundleDesc.ForeColor = Color.Red;
            this.txtBundleDesc.Text = "Invalid Bundle";
        }

        /// <summary>
        /// Runs after a successful pass. It lists each enabled pen's version in green and shows the
        /// bundle description, or red "None" when the description is empty.
        /// </summary>
        private void UpdateBundleDescText()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(UpdateBundleDescText));
                return;
            }
            if (penResourceInfos != null)
            {
                string s = "";
                foreach (PenResourceInfo info in penResourceInfos)
                {
                    if (info.Enable)
                    {
                        // Example: an enabled pen with short name P, build version 1.2 and build
                        // number 34 adds "P(1.2) (build 34) "; with an empty build number it adds
                        // only "P(1.2) ".
                        s += info.ShortName + "(" + info.FirmwareInfo.BuildVersion + ") ";
                        if (!string.IsNullOrEmpty(info.FirmwareInfo.BuildNumber))
                        {
                            s += "(build " + info.FirmwareInfo.BuildNumber + ") ";
                        }
                    }
                }

                FirmwareVersionText.ForeColor = Color.Green;
                FirmwareVersionText.Text = s;
            }
            // When m_sBundleFile already equals the box text, as after a pick, this assignment
            // raises no TextChanged.
            txtBundle.Text = m_sBundleFile;
            if (!string.IsNullOrEmpty(m_sBundleDesc))
            {
                txtBundleDesc.ForeColor = Color.Green;
                this.txtBundleDesc.Text = m_sBundleDesc;
            }
            else
            {
                txtBundleDesc.ForeColor = Color.Red;
                this.txtBundleDesc.Text = "None";
            }
        }

        /// <summary>
        /// Marshalling here means ConfigurationChanged handlers always run on the UI thread, even
        /// when the worker triggers them.
        /// </summary>
        private void NotifyChanged()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(NotifyChanged));
                return;
            }

            if (ConfigurationChanged != null) ConfigurationChanged();
        }

        /// <summary>
        /// Shows the loading label, disables every other direct child control, then raises
        /// DisableAllControls; EnableAll reverses both steps.
        /// </summary>
        void DisableAll()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(DisableAll));
                return;
            }

            ExtractingText.Visible = true;

            foreach (Control control in this.Controls)
            {
                if (control != ExtractingText)
                {
                    control.Enabled = false;
                }
            }

            if (DisableAllControls != null) DisableAllControls();
        }

        void EnableAll()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(EnableAll));
                return;
            }

            ExtractingText.Visible = false;

            foreach (Control control in this.Controls)
            {
                if (control != ExtractingText)
                {
                    control.Enabled = true;
                }
            }

            if (EnableAllControls != null) EnableAllControls();
        }

        /// <summary>
        /// The lambda captures the argument, so the marshalled call repeats with the same value.
        /// </summary>
        void ShowLoading(bool show)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ShowLoading(show)));
                return;
            }

            ExtractingText.Visible = show;
        }

        void ShowLoading(bool show, string text)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ShowLoading(show, text)));
                return;
            }

            ExtractingText.Text = text;
            ExtractingText.Visible = show;
        }

        /// <summary>
        /// Shared between the UI thread and the worker. The UI writes BundleFile and reload; the
        /// worker reads both and clears reload. running is true from a worker's start until it
        /// takes no next pass.
        /// </summary>
        private class ExtractInfo
        {
            public string BundleFile;
            /// <summary>
            /// Also passed by ref into ExtractFiles, so that call works on this field itself rather
            /// than on a copy.
            /// </summary>
            public bool reload = false;
            public bool running = false;
        }
        /// <summary>
        /// One instance is reused for every load and also serves as the lock object for
        /// ExtractBundle and TakeNextPass.
        /// </summary>
        private ExtractInfo extractInfo = new ExtractInfo();
        Thread extractThread;
        /// <summary>
        /// Worker body. Each pass validates and reads the bundle, extracts its group folders to a
        /// random temp directory, copies the firmware for each matched pen, then publishes the
        /// result. A failure or a new pick ends the pass early.
        /// </summary>
        public void ExtractBundleThread(Object extractInfoObject)
        {
            do
            {
                ClearBundleDescText();
                ShowLoading(true);
                ExtractInfo extractInfo = (ExtractInfo)extractInfoObject;
                // Cleared before the file is read, so a pick made from here on is caught by the
                // reload checks below or by TakeNextPass.
                extractInfo.reload = false;
                m_verifyBundle = false;
                // The pass clears the pens itself, so none keeps what a pass it broke off enabled.
                ClearResourceInfo();
                if (!System.IO.File.Exists(extractInfo.BundleFile))
                {
                    string log = string.Format("Bundle file {0} doesn't exist", extractInfo.BundleFile);
                    GARTATRO.Common.Util.Logger.Logger.LogCategory(log, "BundleTab");
                    ShowLoading(false);
                    // In a do-while, continue jumps to the loop test, so a failed pass either
                    // yields to a newer pick or ends the worker.
                    continue;
                }

                if (!AppInstallUpdater.VerifyBundle(extractInfo.BundleFile))
                {
                    string log = string.Format("Bundle file {0} invalid", extractInfo.BundleFile);
                    GARTATRO.Common.Util.Logger.Logger.LogCategory(log, "BundleTab");
                    ShowLoading(false);
                    continue;
                }

                var bundle = new com.Quabenor.Desktop.Updates.UpdateBundle(extractInfo.BundleFile);
                com.Quabenor.Desktop.Updates.UpdateInfo updateInfo = null;
                try
                {
                    bundle.Read();
                    updateInfo = bundle.GetUpdateInfo();
                }
                catch (Exception x)
                {
                    GARTATRO.Common.Util.Logger.Logger.LogError(x);
                    string log = string.Format("Cannot extract. Invalid bundle file: {0}.\nException: {1}", extractInfo.BundleFile, x);
                    GARTATRO.Common.Util.Logger.Logger.LogCategory(log, "BundleTab");
                    ShowLoading(false);
                    continue;
                }

                // A bundle that reads but has no group list fails the pass the same way as an
                // unreadable one.
                if (updateInfo == null || updateInfo.GroupList == null)
                {
                    string log = string.Format("Cannot extract. Invalid bundle file: {0}", extractInfo.BundleFile);
                    GARTATRO.Common.Util.Logger.Logger.LogCategory(log, "BundleTab");
                    ShowLoading(false);
                    continue;
                }

                // Example: groups with folders "A", "" and "B" give [A, B]; when no group names a
                // folder, the list is just "Files".
                List<string> folderList = new List<string>();
                foreach (com.Quabenor.Desktop.Updates.UpdateGroup group in updateInfo.GroupList)
                {
                    if (!string.IsNullOrEmpty(group.Folder))
                    {
                        folderList.Add(group.Folder);
                    }
                }
                if (folderList.Count == 0)
                {
                    folderList.Add("Files");
                }

                // A fresh random directory for each pass, deleted at the end of the pass whether
                // or not it succeeds.
                string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                System.IO.Directory.CreateDirectory(tempPath);
                bundle.ExtractFiles(folderList, tempPath, ref extractInfo.reload);
                // A newer pick arrived during extraction, so these files are discarded and the
                // next pass loads the new path.
                if (extractInfo.reload)
                {
                    System.IO.Directory.Delete(tempPath, true);
                    continue;
                }

                bool restart = false;
                foreach (com.Quabenor.Desktop.Updates.UpdateGroup group in updateInfo.GroupList)
                {
                    // Only a group's first firmware file matters; groups without one are skipped,
                    // and their pens stay disabled.
                    bool hasFirmware = false;
                    com.Quabenor.Desktop.Updates.UpdateFile firmwareFile = null;
                    foreach (com.Quabenor.Desktop.Updates.UpdateFile file in group.FileList)
                    {
                        if (file.FileType == com.Quabenor.Desktop.Updates.UpdateFile.FileTypes.Firmware)
                        {
                            hasFirmware = true;
                            firmwareFile = file;
                            break;
                        }
                    }
                    if (hasFirmware)
                    {
                        PenResourceInfo penResourceInfo = null;
                        // Takes the first pen whose type appears in the group's type list.
                        // Example: pens of types 2 and 5 with group types [5, 7] select the type 5
                        // pen.
                        foreach (PenResourceInfo resourceInfo in penResourceInfos)
                        {
                            List<int> penTypes = group.PenTypeList;
                            foreach (int ptype in penTypes)
                            {
                                if ((int)resourceInfo.PenType == ptype)
                                {
                                    penResourceInfo = resourceInfo;
                                    break;
                                }
                            }
                            if (penResourceInfo != null)
                            {
                                break;
                            }
                        }
                        if (penResourceInfo != null)
                        {
                            // Folder names depend only on the pen type, so each pass deletes and
                            // recreates the same two folders; the apps folder is left empty here.
                            PenType penType = (PenType)penResourceInfo.PenType;
                            string bundleFirmwareFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                                string.Format("Flashing\\{0}Firmware", penType.ToString()));
                            string bundleAppFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                                string.Format("Flashing\\{0}Apps", penType.ToString()));

                            if (System.IO.Directory.Exists(bundleFirmwareFolder))
                            {
                                System.IO.Directory.Delete(bundleFirmwareFolder, true);
                            }
                            if (System.IO.Directory.Exists(bundleAppFolder))
                            {
                                System.IO.Directory.Delete(bundleAppFolder, true);
                            }

                            System.IO.Directory.CreateDirectory(bundleFirmwareFolder);
                            System.IO.Directory.CreateDirectory(bundleAppFolder);

                            // Only firmware entries are copied in this loop, and a new pick is
                            // checked before each file.
                            foreach (com.Quabenor.Desktop.Updates.UpdateFile file in group.FileList)
                            {
                                if (extractInfo.reload)
                                {
                                    restart = true;
                                    break;
                                }

                                string sourceFile = System.IO.Path.Combine(tempPath, file.FileName);
                                string destinationFile = "";

                                if (file.FileType == com.Quabenor.Desktop.Updates.UpdateFile.FileTypes.Firmware)
                                {
                                    destinationFile = System.IO.Path.Combine(bundleFirmwareFolder, System.IO.Path.GetFileName(file.FileName));
                                    try
                                    {
                                        // A failed copy fails the pass: the pen info below is not
                                        // enabled and the bundle is not verified.
                                        System.IO.File.Copy(sourceFile, destinationFile, true);
                                    }
                                    catch (Exception x)
                                    {
                                        GARTATRO.Common.Util.Logger.Logger.LogCategory(string.Format(
                                            "Loading Bundle. Exception: {0}", x.ToString()), "Bundle");
                                        ShowLoading(false);
                                        // The catch does not break, so the group's remaining files
                                        // are still attempted before the check below ends the
                                        // group loop.
                                        restart = true;
                                    }
                                }
                            }
                            if (restart)
                            {
                                break;
                            }

                            // Reached only when every copy succeeded; the pen points at the
                            // group's first firmware file.
                            penResourceInfo.Enable = true;
                            penResourceInfo.FirmwareFile = System.IO.Path.Combine(bundleFirmwareFolder,
                                System.IO.Path.GetFileName(firmwareFile.FileName));
                            penResourceInfo.AppFolder = bundleAppFolder;
                        }
                    }
                }
                // A failed copy or a new pick during copying skips the publishing below. The
                // while test then starts the next pass for a new pick, or ends a failed load.
                System.IO.Directory.Delete(tempPath, true);
                if (restart || extractInfo.reload)
                {
                    continue;
                }

                // Publishing happens only when no failure and no newer pick occurred; the path and
                // description are stored before the labels are refreshed.
                m_sBundleDesc = updateInfo.Description;
                m_sBundleFile = extractInfo.BundleFile;
                UpdateBundleDescText();

                m_verifyBundle = true;

                ShowLoading(false);

                NotifyChanged();
            } while (TakeNextPass((ExtractInfo)extractInfoObject));

            // Runs once after the last pass: a failed final pass turns the description into
            // "Invalid Bundle".
            if (!m_verifyBundle)
            {
                ShowLoadFailure();
            }
        }

        /// <summary>
        /// The worker's loop test, under the lock that ExtractBundle takes, so a pick either makes
        /// this worker take another pass or finds it ending and starts a new one.
        /// </summary>
        private bool TakeNextPass(ExtractInfo info)
        {
            // Example: reload true keeps running true and the loop repeats; reload false sets
            // running false, so the next ExtractBundle starts a fresh thread.
            lock (info)
            {
                info.running = info.reload;
                return info.running;
            }
        }

        /// <summary>
        /// Runs on the UI thread and disables every pen at once, so IsReady is false from the
        /// moment of a pick until a worker pass succeeds.
        /// </summary>
        private void ExtractBundle()
        {
            ClearBundleDescText();
            ClearResourceInfo();

            ShowLoading(true, string.Format("Loading {0}. Please wait...", System.IO.Path.GetFileName(extractInfo.BundleFile)));

            // Only one worker runs at a time. If one is running, flagging reload makes it drop the
            // current pass and load the BundleFile just stored.
            lock (extractInfo)
            {
                if (extractInfo.running)
                {
                    extractInfo.reload = true;
                    return;
                }
                // Set under the lock before the thread starts, so a second pick arriving before
                // the worker runs sets reload instead of starting a second worker.
                extractInfo.running = true;
                extractThread = new Thread(ExtractBundleThread);
                extractThread.Start(extractInfo);
            }
        }

        /// <summary>
        /// Stores the path in the shared info and the text box, then starts or redirects the worker
        /// and logs the pick.
        /// </summary>
        private void loadBundle(string bundleFile)
        {
            extractInfo.BundleFile = txtBundle.Text = bundleFile;
            ExtractBundle();
            string s = string.Format("Select bundle File: {0}", extractInfo.BundleFile);
            GARTATRO.Common.Util.Logger.Logger.LogCategory(s, "BundleTab");
        }

        private void btnBundle_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Select a bundle file for pen.";
            if (!string.IsNullOrEmpty(m_sBundleFile))
            {
                // GetFullPath lets a relative stored path still yield a directory to open in. A
                // typed path that is no valid path leaves the dialog in its default folder.
                try
                {
                    dlg.InitialDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(m_sBundleFile));
                }
                catch (Exception) { }
            }
            dlg.Filter = "Bundle files (*.bnd)|*.bnd|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            // Restores the process's current directory after the dialog closes.
            dlg.RestoreDirectory = true;
            dlg.CheckFileExists = true;
            try
            {
                // Any exception from the path call leaves the dialog's file name unset.
                dlg.FileName = System.IO.Path.GetFileName(m_sBundleFile);
            }
            catch (Exception) { }

            // Only an OK result loads; cancelling keeps the current bundle.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                loadBundle(dlg.FileName);
            }
        }

        /// <summary>
        /// Every change to the text, including each keystroke, requests a load of the current text;
        /// a running worker is redirected rather than a new one started.
        /// </summary>
        private void txtBundle_TextChanged(object sender, EventArgs e)
        {
            loadBundle(txtBundle.Text);
        }

        /// <summary>
        /// The catch swallows any exception here, including the one thrown when the control has no
        /// parent form, so closing is simply not hooked in that case.
        /// </summary>
        protected override void OnCreateControl()
        {
            try
            {
                base.OnCreateControl();
                this.ParentForm.FormClosing += new FormClosingEventHandler(ParentForm_FormClosing);
            }
            catch { }
        }

        /// <summary>
        /// Empties the path and flags a reload, so a running worker's next pass finds no file,
        /// clears reload and ends.
        /// </summary>
        private void ParentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            extractInfo.BundleFile = "";
            extractInfo.reload = true;
        }

        /// <summary>
        /// A path set through BundlePath before the control loaded is loaded here.
        /// </summary>
        private void PenAppInfoControl_Bundles_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(m_sBundleFile))
            {
                loadBundle(m_sBundleFile);
            }
        }

        #region IPenAppInfoCtrl methods
        /// <summary>
        /// Returns the same list object the worker updates, not a copy.
        /// </summary>
        public List<PenResourceInfo> GetPenResourceInfos()
        {
            return penResourceInfos;
        }

        /// <summary>
        /// Blocks new picks: the browse button and both check boxes are disabled, and the text box
        /// becomes read-only rather than disabled.
        /// </summary>
        public void LockUI()
        {
            btnBundleBrowse.Enabled = false;
            allowFirmware.Enabled = false;
            allowApplications.Enabled = false;
            txtBundle.ReadOnly = true;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Routes the user's click through the property, so the pens and listeners are updated the
        /// same way as when it is set in code.
        /// </summary>
        private void allowFirmware_CheckedChanged(object sender, EventArgs e)
        {
            AllowFirmware = allowFirmware.Checked;
        }

        private void allowApplications_CheckedChanged(object sender, EventArgs e)
        {
            AllowApp = allowApplications.Checked;
        }
        #endregion
    }
}
