namespace ProductionFlashing
{
    partial class PenAppInfoControl_Bundles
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
            this.label1 = new System.Windows.Forms.Label();
            this.btnBundleBrowse = new System.Windows.Forms.Button();
            this.txtBundleDesc = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.FirmwareVersionText = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ExtractingText = new System.Windows.Forms.Label();
            this.txtBundle = new System.Windows.Forms.TextBox();
            this.allowApplications = new System.Windows.Forms.CheckBox();
            this.allowFirmware = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(3, 95);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 20);
            this.label1.TabIndex = 1;
            this.label1.Text = "Bundle:";
            // 
            // btnBundleBrowse
            // 
            this.btnBundleBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBundleBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBundleBrowse.ForeColor = System.Drawing.Color.Black;
            this.btnBundleBrowse.Location = new System.Drawing.Point(582, 90);
            this.btnBundleBrowse.Margin = new System.Windows.Forms.Padding(2);
            this.btnBundleBrowse.Name = "btnBundleBrowse";
            this.btnBundleBrowse.Size = new System.Drawing.Size(31, 30);
            this.btnBundleBrowse.TabIndex = 8;
            this.btnBundleBrowse.Text = "...";
            this.btnBundleBrowse.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnBundleBrowse.UseVisualStyleBackColor = true;
            this.btnBundleBrowse.Click += new System.EventHandler(this.btnBundle_Click);
            // 
            // txtBundleDesc
            // 
            this.txtBundleDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBundleDesc.AutoSize = true;
            this.txtBundleDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtBundleDesc.ForeColor = System.Drawing.Color.Red;
            this.txtBundleDesc.Location = new System.Drawing.Point(110, 67);
            this.txtBundleDesc.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.txtBundleDesc.Name = "txtBundleDesc";
            this.txtBundleDesc.Size = new System.Drawing.Size(47, 20);
            this.txtBundleDesc.TabIndex = 10;
            this.txtBundleDesc.Text = "None";
            this.txtBundleDesc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(3, 67);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(89, 20);
            this.label4.TabIndex = 1;
            this.label4.Text = "Description";
            // 
            // FirmwareVersionText
            // 
            this.FirmwareVersionText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.FirmwareVersionText.AutoSize = true;
            this.FirmwareVersionText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FirmwareVersionText.ForeColor = System.Drawing.Color.Red;
            this.FirmwareVersionText.Location = new System.Drawing.Point(140, 40);
            this.FirmwareVersionText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.FirmwareVersionText.Name = "FirmwareVersionText";
            this.FirmwareVersionText.Size = new System.Drawing.Size(47, 20);
            this.FirmwareVersionText.TabIndex = 16;
            this.FirmwareVersionText.Text = "None";
            this.FirmwareVersionText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(3, 40);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(136, 20);
            this.label3.TabIndex = 15;
            this.label3.Text = "Firmware Version:";
            // 
            // ExtractingText
            // 
            this.ExtractingText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ExtractingText.AutoSize = true;
            this.ExtractingText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExtractingText.ForeColor = System.Drawing.Color.Blue;
            this.ExtractingText.Location = new System.Drawing.Point(111, 121);
            this.ExtractingText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.ExtractingText.Name = "ExtractingText";
            this.ExtractingText.Size = new System.Drawing.Size(164, 16);
            this.ExtractingText.TabIndex = 16;
            this.ExtractingText.Text = "Loading. Please wait...";
            this.ExtractingText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ExtractingText.Visible = false;
            // 
            // txtBundle
            // 
            this.txtBundle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBundle.BackColor = System.Drawing.SystemColors.Window;
            this.txtBundle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.txtBundle.Location = new System.Drawing.Point(114, 92);
            this.txtBundle.Name = "txtBundle";
            this.txtBundle.Size = new System.Drawing.Size(463, 26);
            this.txtBundle.TabIndex = 17;
            this.txtBundle.TextChanged += new System.EventHandler(this.txtBundle_TextChanged);
            // 
            // allowApplications
            // 
            this.allowApplications.AutoSize = true;
            this.allowApplications.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.allowApplications.ForeColor = System.Drawing.Color.Blue;
            this.allowApplications.Location = new System.Drawing.Point(129, -1);
            this.allowApplications.Name = "allowApplications";
            this.allowApplications.Size = new System.Drawing.Size(126, 24);
            this.allowApplications.TabIndex = 19;
            this.allowApplications.Text = "Applications";
            this.allowApplications.UseVisualStyleBackColor = true;
            this.allowApplications.CheckedChanged += new System.EventHandler(this.allowApplications_CheckedChanged);
            // 
            // allowFirmware
            // 
            this.allowFirmware.AutoSize = true;
            this.allowFirmware.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.allowFirmware.ForeColor = System.Drawing.Color.Blue;
            this.allowFirmware.Location = new System.Drawing.Point(2, -1);
            this.allowFirmware.Name = "allowFirmware";
            this.allowFirmware.Size = new System.Drawing.Size(101, 24);
            this.allowFirmware.TabIndex = 18;
            this.allowFirmware.Text = "Firmware";
            this.allowFirmware.UseVisualStyleBackColor = true;
            this.allowFirmware.CheckedChanged += new System.EventHandler(this.allowFirmware_CheckedChanged);
            // 
            // PenAppInfoControl_Bundles
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.allowApplications);
            this.Controls.Add(this.allowFirmware);
            this.Controls.Add(this.txtBundle);
            this.Controls.Add(this.ExtractingText);
            this.Controls.Add(this.FirmwareVersionText);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtBundleDesc);
            this.Controls.Add(this.btnBundleBrowse);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Name = "PenAppInfoControl_Bundles";
            this.Size = new System.Drawing.Size(626, 250);
            this.Load += new System.EventHandler(this.PenAppInfoControl_Bundles_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnBundleBrowse;
        private System.Windows.Forms.Label txtBundleDesc;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label FirmwareVersionText;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label ExtractingText;
        private System.Windows.Forms.TextBox txtBundle;
        private System.Windows.Forms.CheckBox allowApplications;
        private System.Windows.Forms.CheckBox allowFirmware;
    }
}
