/*
 * Lets the user pick a replacement firmware file for one pen and stages the result in a private
 * copy of its PenResourceInfo; the caller's record changes only when Commit copies the staged
 * values over it. Picking a file also locates the matching apps folder and a common folder under
 * the app root that FlashingUtil.GetAppRootFolder derives from it, and fails with a message when
 * no apps folder is found. CommonApps, unlike the firmware and apps paths, is written directly
 * when a pick succeeds, so skipping Commit does not undo it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ProductionFlashing
{
    public class PenResourceSelector : UserControl
    {
        private string commonApps = "";
        public string CommonApps
        {
            get { return commonApps; }
            set { commonApps = value; }
        }
        /// <summary>
        /// Commit target; replacing it does not reset the staged copy, which was taken from the
        /// record passed to the constructor.
        /// </summary>
        private PenResourceInfo penResourceInfo = null;
        public PenResourceInfo PenResourceInfo
        {
            get { return this.penResourceInfo; }
            set { this.penResourceInfo = value; }
        }
        public string FwText
        {
            get { return this.lblFW.Text; }
            set { this.lblFW.Text = value; }
        }
        private List<PenResourceInfo> penResourceInfos = null;
        public List<PenResourceInfo> PenResourceInfos
        {
            get { return this.penResourceInfos; }
            set { this.penResourceInfos = value; }
        }
        private PenResourceInfo currentPenResourceInfo = null;
        public PenResourceSelector(PenResourceInfo penResourceInfo, List<PenResourceInfo> penResourceInfos)
        {
            InitializeComponent();
            this.penResourceInfo = penResourceInfo;
            this.penResourceInfos = penResourceInfos;
            // Staged copy made with PenResourceInfo's copy constructor, so the caller's record
            // stays untouched until Commit.
            this.currentPenResourceInfo = new PenResourceInfo(penResourceInfo);
            this.lblFW.Text = String.Format("({0}) FW", penResourceInfo.ShortName);
            this.txtFirmwarePath.Text = this.currentPenResourceInfo.FirmwareFile;
        }
        public void Commit()
        {
            this.penResourceInfo.CopyFrom(this.currentPenResourceInfo);
        }
        /// <summary>
        /// Returns true, and updates the staged FirmwareFile and AppFolder, only when a file is
        /// chosen and an apps folder is found. Paths are joined by plain concatenation, so the root
        /// must end with a separator: for root R and pen name N it looks for LS_Movies.jar under R
        /// followed by N and a backslash first, then in R itself.
        /// </summary>
        private bool SelectFirmware()
        {

            using OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Change the pen firmware - use this feature with caution!";
            openFileDialog.Filter = "DFU files (*.dfu)|*.dfu";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.CheckFileExists = true;
            if (!String.IsNullOrEmpty(currentPenResourceInfo.FirmwareFile))
                openFileDialog.InitialDirectory = Path.GetDirectoryName(currentPenResourceInfo.FirmwareFile);
            DialogResult result = openFileDialog.ShowDialog();
            if(result != DialogResult.OK) return false;

            FileInfo fi = new FileInfo(openFileDialog.FileName);
            string sAppRoot = FlashingUtil.GetAppRootFolder(fi.FullName, this.penResourceInfos);

            string sPenAppFolder = "";
            sPenAppFolder = sAppRoot + currentPenResourceInfo.FullName + "\\";

            fi = new FileInfo(sPenAppFolder + "LS_Movies.jar");
            if (!fi.Exists)
            {
                sPenAppFolder = sAppRoot;
                fi = new FileInfo(sPenAppFolder + "LS_Movies.jar");
                if (!fi.Exists)
                {
                    MessageBox.Show("Unable to find app file: " + fi.FullName);
                    return false;
                }
            }

            // Check Common App
            string sCommonFolder = "";
            // The common folder is recorded only if it holds LS_Tutorial_Pages_pen.afd; otherwise
            // CommonApps becomes empty.
            fi = new FileInfo(sAppRoot + "common\\LS_Tutorial_Pages_pen.afd");
            if (fi.Exists)
            {
                sCommonFolder = sAppRoot + "common\\";
            }
            else
            {
                sCommonFolder = "";
            }
            

            commonApps = sCommonFolder;
            currentPenResourceInfo.AppFolder = sPenAppFolder;
            currentPenResourceInfo.FirmwareFile = openFileDialog.FileName;
            return true;

        }
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            if (this.SelectFirmware())
            {
                this.txtFirmwarePath.Text = currentPenResourceInfo.FirmwareFile;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblFW;
        private System.Windows.Forms.TextBox txtFirmwarePath;
        private System.Windows.Forms.Button btnBrowse;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblFW = new System.Windows.Forms.Label();
            this.txtFirmwarePath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblFW
            // 
            this.lblFW.AutoSize = true;
            this.lblFW.Location = new System.Drawing.Point(3, 7);
            this.lblFW.Name = "lblFW";
            this.lblFW.Size = new System.Drawing.Size(40, 13);
            this.lblFW.TabIndex = 0;
            this.lblFW.Text = "(T) FW";
            // 
            // txtFirmwarePath
            // 
            this.txtFirmwarePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFirmwarePath.Location = new System.Drawing.Point(54, 4);
            this.txtFirmwarePath.Name = "txtFirmwarePath";
            this.txtFirmwarePath.ReadOnly = true;
            this.txtFirmwarePath.Size = new System.Drawing.Size(243, 20);
            this.txtFirmwarePath.TabIndex = 1;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowse.Location = new System.Drawing.Point(302, 3);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(27, 23);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // PenResourceSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtFirmwarePath);
            this.Controls.Add(this.lblFW);
            this.Name = "PenResourceSelector";
            this.Size = new System.Drawing.Size(335, 29);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
