/*
 * Binds one pen's PenResourceInfo to a group box holding an enable check box, a firmware path row
 * and an apps folder row, each filled by typing or through a browse dialog. Every edit writes
 * straight into the shared PenResourceInfo, logs under the "PenResource" category and raises
 * ConfigurationChanged, so subscribers see the model already updated. Whether a row accepts input
 * is recomputed as its Allow flag and Enable both being true, by the Allow setters and the check
 * box handler. RefreshControls pushes model values back into the controls, and LockUI freezes
 * every input.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using GARTATRO.Common.Util.Logger;

namespace ProductionFlashing
{
    public class PenResourceControl : UserControl
    {
        // These data are for flashing.
        private PenResourceInfo penResourceInfo = null;
        /// <summary>
        /// Records for all pens; used only to let FlashingUtil.GetAppRootFolder suggest a default
        /// apps folder.
        /// </summary>
        private List<PenResourceInfo> penResourceInfos;
        /// <summary>
        /// penResourceInfo must be assigned before any control text is set, because setting the
        /// text boxes raises their TextChanged handlers, which dereference it; no one can have
        /// subscribed to ConfigurationChanged yet, so those early notifications reach nobody.
        /// </summary>
        public PenResourceControl(PenResourceInfo penResourceInfo, List<PenResourceInfo> penResourceInfos)
        {
            InitializeComponent();
            this.penResourceInfo = penResourceInfo;
            this.penResourceInfos = penResourceInfos;
            penGroup.Text = penResourceInfo.FullName.ToUpper();
            txtFirmware.Text = penResourceInfo.FirmwareFile;
            txtAppFolder.Text = penResourceInfo.AppFolder;
            // penEnable starts checked from InitializeComponent, so this raises
            // penEnable_CheckedChanged, and greys out the rows, only for a disabled pen.
            this.IsEnabled = penResourceInfo.Enable;
            lblVersion.Text = penResourceInfo.FirmwareInfo.BuildVersion;
            // With BuildVersion "2.1" and BuildNumber "7" the label reads "2.1(build 7) "; an
            // empty BuildNumber leaves just the version.
            if (!String.IsNullOrEmpty(penResourceInfo.FirmwareInfo.BuildNumber)) lblVersion.Text += "(build " + penResourceInfo.FirmwareInfo.BuildNumber + ") ";

        }
        /// <summary>
        /// Re-reads the model into the controls; the group title keeps the text set at
        /// construction. A text box whose text changes here fires its TextChanged handler, which
        /// writes the same value back, logs it and raises ConfigurationChanged.
        /// </summary>
        public void RefreshControls()
        {
           
            txtFirmware.Text = penResourceInfo.FirmwareFile;
            txtAppFolder.Text = penResourceInfo.AppFolder;
            this.IsEnabled = penResourceInfo.Enable;
            lblVersion.Text = penResourceInfo.FirmwareInfo.BuildVersion;
            if (!String.IsNullOrEmpty(penResourceInfo.FirmwareInfo.BuildNumber)) lblVersion.Text += "(build " + penResourceInfo.FirmwareInfo.BuildNumber + ") ";
        }
        /// <summary>
        /// Opens a .dfu picker seeded from the current firmware path; on OK it stores the choice in
        /// the model and the text box and notifies, on cancel nothing changes.
        /// </summary>
        private void btnFWBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select a firmware upgrade (.dfu) file.";
            if (!String.IsNullOrEmpty(penResourceInfo.FirmwareFile))
            {
                // GetFullPath runs first so that a bare or relative file name still yields a
                // folder. GetDirectoryName of a bare name is empty. A typed path that is no valid
                // path leaves the dialog in its default folder.
                try
                {
                    openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(penResourceInfo.FirmwareFile));
                }
                catch (Exception) { }
            }
            openFileDialog.Filter = "DFU files (*.dfu)|*.dfu|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            // RestoreDirectory puts the process's current directory back after the dialog, which
            // matters because GetFullPath above resolves relative names against it.
            openFileDialog.RestoreDirectory = true;
            openFileDialog.CheckFileExists = true;
            // If GetFileName throws on the stored path, the dialog simply opens with no file name
            // preselected.
            try
            {
                openFileDialog.FileName = Path.GetFileName(penResourceInfo.FirmwareFile);
            }
            catch (Exception) { }
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                penResourceInfo.FirmwareFile = openFileDialog.FileName;
                // When the new path differs from the box text, this assignment also runs
                // txtFirmware_TextChanged, which logs a "Change Firmware file" entry and raises
                // ConfigurationChanged before the notification at the end of this block.
                txtFirmware.Text = openFileDialog.FileName;
                lblVersion.Text = penResourceInfo.FirmwareInfo.BuildVersion;
                if (!String.IsNullOrEmpty(penResourceInfo.FirmwareInfo.BuildNumber)) lblVersion.Text += "(build " + penResourceInfo.FirmwareInfo.BuildNumber + ") ";
                string msg = "PenType: " + penResourceInfo.PenType.ToString() + ", Select Firmware file: " + penResourceInfo.FirmwareFile;
                Logger.LogCategory(msg, "PenResource");
                NotifyChanged();
            }
        }

        /// <summary>
        /// Runs on every text change, typed or set in code, so each keystroke updates FirmwareFile,
        /// rebuilds the version label, writes a log entry and raises ConfigurationChanged.
        /// </summary>
        private void txtFirmware_TextChanged(object sender, EventArgs e)
        {
            penResourceInfo.FirmwareFile = txtFirmware.Text;
            lblVersion.Text = penResourceInfo.FirmwareInfo.BuildVersion;
            if (!String.IsNullOrEmpty(penResourceInfo.FirmwareInfo.BuildNumber)) lblVersion.Text += "(build " + penResourceInfo.FirmwareInfo.BuildNumber + ") ";
            string msg = "PenType: " + penResourceInfo.PenType.ToString() + ", Change Firmware file to: " + penResourceInfo.FirmwareFile;
            Logger.LogCategory(msg, "PenResource");
            NotifyChanged();
        }

        /// <summary>
        /// Only on OK does it write the chosen path into sAppFolder and return true; on cancel
        /// sAppFolder keeps its value. The start folder is the current apps folder if set, else the
        /// root GetAppRootFolder derives from the firmware path; when both are empty the dialog
        /// keeps its last SelectedPath, since it is a field reused across calls.
        /// </summary>
        private bool SelectAppsFolder(ref string sAppFolder, string firmwarePath)
        {
            folderBrowserDialog.Description = "Select Penlet Application Folder...";
            if (!String.IsNullOrEmpty(sAppFolder))
            {
                folderBrowserDialog.SelectedPath = sAppFolder;
            }
            else if (!String.IsNullOrEmpty(firmwarePath))
            {
                string appRootPath = FlashingUtil.GetAppRootFolder(firmwarePath, this.penResourceInfos);
                if (!String.IsNullOrEmpty(appRootPath))
                {

                    // GetFullPath turns a relative root into an absolute one, resolved against the
                    // current directory.
                    folderBrowserDialog.SelectedPath = System.IO.Path.GetFullPath(appRootPath);
                }
            }

            DialogResult result = folderBrowserDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                sAppFolder = folderBrowserDialog.SelectedPath;
                return true;
            }
            return false;
            
        }

        /// <summary>
        /// Passes a local copy of AppFolder by ref, so a cancelled dialog leaves the model
        /// untouched.
        /// </summary>
        private void btnAppBrowse_Click(object sender, EventArgs e)
        {
            string strPath = penResourceInfo.AppFolder;
            if (this.SelectAppsFolder(ref strPath, penResourceInfo.FirmwareFile))
            {
                penResourceInfo.AppFolder = strPath;
                txtAppFolder.Text = strPath;
                string msg = string.Format("PenType {0}, Select Apps folder: {1}", penResourceInfo.PenType, strPath);
                Logger.LogCategory(msg, "PenResource");
                NotifyChanged();
            }
        }

        /// <summary>
        /// Like txtFirmware_TextChanged, this commits every keystroke to AppFolder, logs it and
        /// notifies.
        /// </summary>
        private void txtAppFolder_TextChanged(object sender, EventArgs e)
        {
            penResourceInfo.AppFolder = txtAppFolder.Text;

            string msg = string.Format("PenType {0}, Change Apps folder to: {1}", penResourceInfo.PenType, txtAppFolder.Text);
            Logger.LogCategory(msg, "PenResource");

            NotifyChanged();
        }

        public delegate void NotifyEvent();
        /// <summary>
        /// Private backing delegate, so only NotifyChanged can invoke the subscribers.
        /// </summary>
        event NotifyEvent configurationChanged;

        public event NotifyEvent ConfigurationChanged
        {
            add { configurationChanged += value; }
            remove { configurationChanged -= value; }
        }

        /// <summary>
        /// Calls subscribers synchronously on the calling thread; with none attached it does
        /// nothing.
        /// </summary>
        private void NotifyChanged()
        {
            if (configurationChanged != null)
                configurationChanged();
        }

        /// <summary>
        /// The setter enables the firmware box and browse button only when this flag and the pen's
        /// Enable are both true, and greys the box otherwise; it raises no ConfigurationChanged.
        /// </summary>
        public bool AllowFirmware
        {
            get
            {
                return this.penResourceInfo.AllowInstallFirmware;
            }
            set
            {
                this.penResourceInfo.AllowInstallFirmware = value;
                this.txtFirmware.Enabled = this.btnFWBrowse.Enabled = value && this.penResourceInfo.Enable;
                this.txtFirmware.BackColor = (value && this.penResourceInfo.Enable) ? SystemColors.Window : SystemColors.Control;
            }
        }
        public bool AllowApps
        {
            get
            {
                return this.penResourceInfo.AllowInstallApps;
            }
            set
            {
                this.penResourceInfo.AllowInstallApps = value;
                this.txtAppFolder.Enabled = this.btnAppBrowse.Enabled = value && this.penResourceInfo.Enable;
                this.txtAppFolder.BackColor = (value && this.penResourceInfo.Enable) ? SystemColors.Window : SystemColors.Control;
            }
        }

        /// <summary>
        /// Backed by the check box, not the model; setting a different value raises
        /// penEnable_CheckedChanged, which copies it into penResourceInfo.Enable.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return penEnable.Checked;
            }
            set
            {
                penEnable.Checked = value;
            }
        }

        /// <summary>
        /// Uses the same rule as the Allow setters: with AllowFirmware true and AllowApps false,
        /// checking Enable turns on only the firmware box and button, and unchecking turns both
        /// rows off.
        /// </summary>
        private void penEnable_CheckedChanged(object sender, EventArgs e)
        {
            this.penResourceInfo.Enable = penEnable.Checked;
            this.txtFirmware.Enabled = this.AllowFirmware && this.penResourceInfo.Enable;
            this.txtAppFolder.Enabled = this.AllowApps && this.penResourceInfo.Enable;
            this.btnFWBrowse.Enabled = this.AllowFirmware && this.penResourceInfo.Enable;
            this.btnAppBrowse.Enabled = this.AllowApps && this.penResourceInfo.Enable;
            this.txtFirmware.BackColor = (this.AllowFirmware && this.penResourceInfo.Enable) ? SystemColors.Window : SystemColors.Control;
            this.txtAppFolder.BackColor = (this.AllowApps && this.penResourceInfo.Enable) ? SystemColors.Window : SystemColors.Control;
            NotifyChanged();
        }
        /// <summary>
        /// Text boxes become read-only, so their text stays selectable. Nothing here reverses the
        /// lock, but a later AllowFirmware or AllowApps assignment recomputes the browse buttons'
        /// Enabled state.
        /// </summary>
        public void LockUI()
        {
            this.txtFirmware.ReadOnly = true;
            this.txtAppFolder.ReadOnly = true;
            this.penEnable.Enabled = false;
            this.btnFWBrowse.Enabled = false;
            this.btnAppBrowse.Enabled = false;
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtFirmware;
        private System.Windows.Forms.Button btnFWBrowse;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtAppFolder;
        private System.Windows.Forms.Button btnAppBrowse;
        private System.Windows.Forms.GroupBox penGroup;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.CheckBox penEnable;
        private System.Windows.Forms.Label lblVersion;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// penEnable is set checked before its CheckedChanged handler is attached, so that
        /// assignment raises nothing.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtFirmware = new System.Windows.Forms.TextBox();
            this.btnFWBrowse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtAppFolder = new System.Windows.Forms.TextBox();
            this.btnAppBrowse = new System.Windows.Forms.Button();
            this.penGroup = new System.Windows.Forms.GroupBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.penEnable = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.penGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Firmware";
            // 
            // txtFirmware
            // 
            this.txtFirmware.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFirmware.BackColor = System.Drawing.SystemColors.Window;
            this.txtFirmware.Location = new System.Drawing.Point(108, 40);
            this.txtFirmware.Name = "txtFirmware";
            this.txtFirmware.Size = new System.Drawing.Size(330, 26);
            this.txtFirmware.TabIndex = 1;
            this.txtFirmware.TextChanged += new System.EventHandler(this.txtFirmware_TextChanged);
            // 
            // btnFWBrowse
            // 
            this.btnFWBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFWBrowse.Location = new System.Drawing.Point(444, 40);
            this.btnFWBrowse.Name = "btnFWBrowse";
            this.btnFWBrowse.Size = new System.Drawing.Size(29, 27);
            this.btnFWBrowse.TabIndex = 2;
            this.btnFWBrowse.Text = "...";
            this.btnFWBrowse.UseVisualStyleBackColor = true;
            this.btnFWBrowse.Click += new System.EventHandler(this.btnFWBrowse_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 75);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(95, 20);
            this.label2.TabIndex = 3;
            this.label2.Text = "Applications";
            // 
            // txtAppFolder
            // 
            this.txtAppFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAppFolder.BackColor = System.Drawing.SystemColors.Window;
            this.txtAppFolder.Location = new System.Drawing.Point(108, 72);
            this.txtAppFolder.Name = "txtAppFolder";
            this.txtAppFolder.Size = new System.Drawing.Size(330, 26);
            this.txtAppFolder.TabIndex = 4;
            this.txtAppFolder.TextChanged += new System.EventHandler(this.txtAppFolder_TextChanged);
            // 
            // btnAppBrowse
            // 
            this.btnAppBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAppBrowse.Location = new System.Drawing.Point(444, 72);
            this.btnAppBrowse.Name = "btnAppBrowse";
            this.btnAppBrowse.Size = new System.Drawing.Size(29, 26);
            this.btnAppBrowse.TabIndex = 5;
            this.btnAppBrowse.Text = "...";
            this.btnAppBrowse.UseVisualStyleBackColor = true;
            this.btnAppBrowse.Click += new System.EventHandler(this.btnAppBrowse_Click);
            // 
            // penGroup
            // 
            this.penGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.penGroup.Controls.Add(this.lblVersion);
            this.penGroup.Controls.Add(this.penEnable);
            this.penGroup.Controls.Add(this.txtFirmware);
            this.penGroup.Controls.Add(this.btnAppBrowse);
            this.penGroup.Controls.Add(this.label1);
            this.penGroup.Controls.Add(this.btnFWBrowse);
            this.penGroup.Controls.Add(this.txtAppFolder);
            this.penGroup.Controls.Add(this.label2);
            this.penGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.penGroup.Location = new System.Drawing.Point(3, 3);
            this.penGroup.Name = "penGroup";
            this.penGroup.Size = new System.Drawing.Size(483, 109);
            this.penGroup.TabIndex = 6;
            this.penGroup.TabStop = false;
            this.penGroup.Text = "Type";
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVersion.ForeColor = System.Drawing.Color.Green;
            this.lblVersion.Location = new System.Drawing.Point(324, 17);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(156, 20);
            this.lblVersion.TabIndex = 7;
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // penEnable
            // 
            this.penEnable.AutoSize = true;
            this.penEnable.Checked = true;
            this.penEnable.CheckState = System.Windows.Forms.CheckState.Checked;
            this.penEnable.Location = new System.Drawing.Point(9, 17);
            this.penEnable.Name = "penEnable";
            this.penEnable.Size = new System.Drawing.Size(78, 24);
            this.penEnable.TabIndex = 6;
            this.penEnable.Text = "Enable";
            this.penEnable.UseVisualStyleBackColor = true;
            this.penEnable.CheckedChanged += new System.EventHandler(this.penEnable_CheckedChanged);
            // 
            // PenResourceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.penGroup);
            this.Name = "PenResourceControl";
            this.Size = new System.Drawing.Size(489, 115);
            this.penGroup.ResumeLayout(false);
            this.penGroup.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
