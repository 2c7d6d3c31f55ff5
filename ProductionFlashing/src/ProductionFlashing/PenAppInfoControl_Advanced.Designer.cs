namespace ProductionFlashing
{
    partial class PenAppInfoControl_Advanced
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.allowFirmware = new System.Windows.Forms.CheckBox();
            this.allowApplications = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtCommonApps = new System.Windows.Forms.TextBox();
            this.btnCommonAppsBrowse = new System.Windows.Forms.Button();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.SuspendLayout();
            // 
            // allowFirmware
            // 
            this.allowFirmware.AutoSize = true;
            this.allowFirmware.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.allowFirmware.ForeColor = System.Drawing.Color.Blue;
            this.allowFirmware.Location = new System.Drawing.Point(2, -1);
            this.allowFirmware.Name = "allowFirmware";
            this.allowFirmware.Size = new System.Drawing.Size(101, 24);
            this.allowFirmware.TabIndex = 0;
            this.allowFirmware.Text = "Firmware";
            this.allowFirmware.UseVisualStyleBackColor = true;
            this.allowFirmware.CheckedChanged += new System.EventHandler(this.allowFirmware_CheckedChanged);
            // 
            // allowApplications
            // 
            this.allowApplications.AutoSize = true;
            this.allowApplications.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.allowApplications.ForeColor = System.Drawing.Color.Blue;
            this.allowApplications.Location = new System.Drawing.Point(129, -1);
            this.allowApplications.Name = "allowApplications";
            this.allowApplications.Size = new System.Drawing.Size(126, 24);
            this.allowApplications.TabIndex = 1;
            this.allowApplications.Text = "Applications";
            this.allowApplications.UseVisualStyleBackColor = true;
            this.allowApplications.CheckedChanged += new System.EventHandler(this.allowApplications_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(3, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(105, 20);
            this.label1.TabIndex = 2;
            this.label1.Text = "Common Apps";
            // 
            // txtCommonApps
            // 
            this.txtCommonApps.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCommonApps.BackColor = System.Drawing.SystemColors.Window;
            this.txtCommonApps.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.txtCommonApps.Location = new System.Drawing.Point(114, 29);
            this.txtCommonApps.Name = "txtCommonApps";
            this.txtCommonApps.Size = new System.Drawing.Size(642, 26);
            this.txtCommonApps.TabIndex = 3;
            this.txtCommonApps.TextChanged += new System.EventHandler(this.txtCommonApps_TextChanged);
            // 
            // btnCommonAppsBrowse
            // 
            this.btnCommonAppsBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCommonAppsBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCommonAppsBrowse.ForeColor = System.Drawing.Color.Black;
            this.btnCommonAppsBrowse.Location = new System.Drawing.Point(761, 27);
            this.btnCommonAppsBrowse.Margin = new System.Windows.Forms.Padding(2);
            this.btnCommonAppsBrowse.Name = "btnCommonAppsBrowse";
            this.btnCommonAppsBrowse.Size = new System.Drawing.Size(31, 30);
            this.btnCommonAppsBrowse.TabIndex = 4;
            this.btnCommonAppsBrowse.Text = "...";
            this.btnCommonAppsBrowse.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCommonAppsBrowse.UseVisualStyleBackColor = true;
            this.btnCommonAppsBrowse.Click += new System.EventHandler(this.btnCommonAppsBrowse_Click);
            // 
            // PenAppInfoControl_Advanced
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnCommonAppsBrowse);
            this.Controls.Add(this.txtCommonApps);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.allowApplications);
            this.Controls.Add(this.allowFirmware);
            this.Name = "PenAppInfoControl_Advanced";
            this.Size = new System.Drawing.Size(820, 306);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.PenAppInfoControl_Advanced_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.PenAppInfoControl_Advanced_DragEnter);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.CheckBox allowFirmware;
        private System.Windows.Forms.CheckBox allowApplications;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtCommonApps;
        private System.Windows.Forms.Button btnCommonAppsBrowse;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
    }
}
