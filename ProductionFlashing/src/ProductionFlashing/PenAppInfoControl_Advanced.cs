using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GARTATRO.Common.Util.Logger;

namespace ProductionFlashing
{
    /// <summary>
    /// The Advanced tab: one PenResourceControl row per pen, each with its own firmware file and
    /// apps folder, plus the apps folder common to all pens.
    /// </summary>
    public partial class PenAppInfoControl_Advanced : UserControl, IPenAppInfoCtrl
    {
        public delegate void NotifyEvent();

        Hashtable m_penletsAttribs = new Hashtable();
        List<PenResourceInfo> penResourceInfos;
        List<PenResourceControl> penResourceControls = new List<PenResourceControl>();

        public event NotifyEvent ConfigurationChanged;

        private bool m_bInfoChange = false;

        public PenAppInfoControl_Advanced()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds one row per pen below the common apps folder. Each row edits its PenResourceInfo in
        /// place, and its ConfigurationChanged is passed on as this control's.
        /// </summary>
        public void Initialize(List<PenResourceInfo> penResourceInfos)
        {
            this.penResourceInfos = penResourceInfos;

            int top = btnCommonAppsBrowse.Bottom + 4;
            foreach (PenResourceInfo penResourceInfo in penResourceInfos)
            {
                PenResourceControl penResourceControl = new PenResourceControl(penResourceInfo, penResourceInfos);
                penResourceControl.Location = new Point(0, top);
                penResourceControl.Width = btnCommonAppsBrowse.Right + 2;
                penResourceControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                penResourceControl.ConfigurationChanged += new PenResourceControl.NotifyEvent(NotifyChanged);
                this.Controls.Add(penResourceControl);
                penResourceControls.Add(penResourceControl);
                top += penResourceControl.Height;
            }
        }

        public bool AllowFirmware
        {
            get
            {
                return allowFirmware.Checked;
            }
            set
            {
                // Same one-level recursion through the CheckedChanged handler as on the Bundle tab.
                allowFirmware.Checked = value;

                // Each row writes the flag into its PenResourceInfo and enables its firmware box.
                foreach (PenResourceControl penResourceControl in penResourceControls)
                {
                    penResourceControl.AllowFirmware = value;
                }
                m_bInfoChange = true;
                NotifyChanged();
            }
        }

        public bool AllowApp
        {
            get
            {
                return allowApplications.Checked;
            }
            set
            {
                allowApplications.Checked = value;

                foreach (PenResourceControl penResourceControl in penResourceControls)
                {
                    penResourceControl.AllowApps = value;
                }
                m_bInfoChange = true;
                NotifyChanged();
            }
        }

        public bool Ready
        {
            get
            {
                return IsReady();
            }
        }

        /// <summary>
        /// Kept in the text box. Like the Bundle tab, a change marks the info as changed without
        /// raising ConfigurationChanged.
        /// </summary>
        public string CommonAppsFolder
        {
            get
            {
                return txtCommonApps.Text;
            }
            set
            {
                txtCommonApps.Text = value;
                m_bInfoChange = true;
            }
        }

        public string NoFlashingMsg
        {
            get
            {
                return "Incorrect Firmware Type";
            }
        }

        /// <summary>
        /// Only a bundle carries penlet attributes, so this stays empty.
        /// </summary>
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

        public bool AllowSync
        {
            get { return false; }
        }

        /// <summary>
        /// Neither tab allows sync: each keeps its own pens and check boxes (saved apart as last
        /// info), so nothing is copied. Only the other control's change flag is reset.
        /// </summary>
        public void Sync(IPenAppInfoCtrl penAppInfoCtrl)
        {
            penAppInfoCtrl.ResetInfoChange();
        }

        public void ResetInfoChange()
        {
            m_bInfoChange = false;
        }

        /// <summary>
        /// Ready needs at least one enabled pen and every enabled pen reporting ready. A null list,
        /// or no enabled pens, gives false.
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

            return enablePenCount > 0;
        }

        private void NotifyChanged()
        {
            if (ConfigurationChanged != null) ConfigurationChanged();
        }

        #region IPenAppInfoCtrl methods
        public List<PenResourceInfo> GetPenResourceInfos()
        {
            return penResourceInfos;
        }

        /// <summary>
        /// Also refuses drops, so a dropped folder cannot refill the locked rows.
        /// </summary>
        public void LockUI()
        {
            allowFirmware.Enabled = false;
            allowApplications.Enabled = false;
            txtCommonApps.ReadOnly = true;
            btnCommonAppsBrowse.Enabled = false;
            AllowDrop = false;
            foreach (PenResourceControl penResourceControl in penResourceControls)
            {
                penResourceControl.LockUI();
            }
        }
        #endregion

        #region Event Handlers
        private void allowFirmware_CheckedChanged(object sender, EventArgs e)
        {
            AllowFirmware = allowFirmware.Checked;
        }

        private void allowApplications_CheckedChanged(object sender, EventArgs e)
        {
            AllowApp = allowApplications.Checked;
        }

        private void txtCommonApps_TextChanged(object sender, EventArgs e)
        {
            // Writing the same text back raises no TextChanged, so this does not loop.
            CommonAppsFolder = txtCommonApps.Text;
        }

        private void btnCommonAppsBrowse_Click(object sender, EventArgs e)
        {
            folderBrowserDialog.Description = "Select Common Application Folder...";
            if (!String.IsNullOrEmpty(CommonAppsFolder))
            {
                folderBrowserDialog.SelectedPath = CommonAppsFolder;
            }
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                CommonAppsFolder = folderBrowserDialog.SelectedPath;
                Logger.LogCategory("Select Common Apps folder: " + CommonAppsFolder, "AdvancedTab");
            }
        }

        private void PenAppInfoControl_Advanced_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// A dropped folder laid out as LoadPenApps expects (target\Production with the .dfu files,
        /// Apps with a folder per pen and common) fills the pens and the common apps folder. Only
        /// the first dropped item is read; anything else is logged and changes nothing.
        /// </summary>
        private void PenAppInfoControl_Advanced_DragDrop(object sender, DragEventArgs e)
        {
            string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (paths == null || paths.Length == 0 || penResourceInfos == null)
            {
                return;
            }

            string commonAppsFolder = CommonAppsFolder;
            if (!FlashingUtil.LoadPenApps(paths[0], penResourceInfos, ref commonAppsFolder))
            {
                Logger.LogCategory("Dropped folder has no target\\Production and Apps: " + paths[0], "AdvancedTab");
                return;
            }

            Logger.LogCategory("Load pen apps from dropped folder: " + paths[0], "AdvancedTab");
            CommonAppsFolder = commonAppsFolder;
            // Each row re-reads its PenResourceInfo, and a changed box raises ConfigurationChanged.
            foreach (PenResourceControl penResourceControl in penResourceControls)
            {
                penResourceControl.RefreshControls();
            }
        }
        #endregion
    }
}
