namespace ProductionFlashing
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.StatusGroup = new System.Windows.Forms.GroupBox();
            this.PenStatusList = new System.Windows.Forms.ListBox();
            this.FlashingStatusButton = new System.Windows.Forms.Button();
            this.FlashingStatusButtonToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.MasterResetGroup = new System.Windows.Forms.GroupBox();
            this.MasterResetCheckbox = new System.Windows.Forms.CheckBox();
            this.tabCtrlFWAPP = new System.Windows.Forms.TabControl();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.penAppInfo_Bundles = new ProductionFlashing.PenAppInfoControl_Bundles();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.penAppInfo_Advanced = new ProductionFlashing.PenAppInfoControl_Advanced();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mainFormBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.programBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.StatusGroup.SuspendLayout();
            this.MasterResetGroup.SuspendLayout();
            this.tabCtrlFWAPP.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainFormBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.programBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // StatusGroup
            // 
            this.StatusGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.StatusGroup.Controls.Add(this.PenStatusList);
            this.StatusGroup.Controls.Add(this.FlashingStatusButton);
            this.StatusGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StatusGroup.Location = new System.Drawing.Point(2, 437);
            this.StatusGroup.Margin = new System.Windows.Forms.Padding(2);
            this.StatusGroup.Name = "StatusGroup";
            this.StatusGroup.Padding = new System.Windows.Forms.Padding(2);
            this.StatusGroup.Size = new System.Drawing.Size(855, 250);
            this.StatusGroup.TabIndex = 1;
            this.StatusGroup.TabStop = false;
            this.StatusGroup.Text = "Status";
            // 
            // PenStatusList
            // 
            this.PenStatusList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PenStatusList.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PenStatusList.FormattingEnabled = true;
            this.PenStatusList.ItemHeight = 20;
            this.PenStatusList.Location = new System.Drawing.Point(4, 79);
            this.PenStatusList.Margin = new System.Windows.Forms.Padding(2);
            this.PenStatusList.Name = "PenStatusList";
            this.PenStatusList.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.PenStatusList.Size = new System.Drawing.Size(847, 164);
            this.PenStatusList.TabIndex = 9;
            // 
            // FlashingStatusButton
            // 
            this.FlashingStatusButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FlashingStatusButton.Enabled = false;
            this.FlashingStatusButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FlashingStatusButton.ForeColor = System.Drawing.Color.Red;
            this.FlashingStatusButton.Location = new System.Drawing.Point(4, 29);
            this.FlashingStatusButton.Margin = new System.Windows.Forms.Padding(2);
            this.FlashingStatusButton.Name = "FlashingStatusButton";
            this.FlashingStatusButton.Size = new System.Drawing.Size(846, 46);
            this.FlashingStatusButton.TabIndex = 8;
            this.FlashingStatusButton.Text = "Set firmware file";
            this.FlashingStatusButton.UseVisualStyleBackColor = true;
            this.FlashingStatusButton.Click += new System.EventHandler(this.FlashingStatusButton_Click);
            // 
            // MasterResetGroup
            // 
            this.MasterResetGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MasterResetGroup.Controls.Add(this.MasterResetCheckbox);
            this.MasterResetGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MasterResetGroup.Location = new System.Drawing.Point(3, 378);
            this.MasterResetGroup.Margin = new System.Windows.Forms.Padding(2);
            this.MasterResetGroup.Name = "MasterResetGroup";
            this.MasterResetGroup.Padding = new System.Windows.Forms.Padding(2);
            this.MasterResetGroup.Size = new System.Drawing.Size(854, 55);
            this.MasterResetGroup.TabIndex = 4;
            this.MasterResetGroup.TabStop = false;
            this.MasterResetGroup.Text = "Master Reset";
            // 
            // MasterResetCheckbox
            // 
            this.MasterResetCheckbox.AutoSize = true;
            this.MasterResetCheckbox.Checked = true;
            this.MasterResetCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.MasterResetCheckbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MasterResetCheckbox.Location = new System.Drawing.Point(4, 27);
            this.MasterResetCheckbox.Margin = new System.Windows.Forms.Padding(2);
            this.MasterResetCheckbox.Name = "MasterResetCheckbox";
            this.MasterResetCheckbox.Size = new System.Drawing.Size(536, 24);
            this.MasterResetCheckbox.TabIndex = 8;
            this.MasterResetCheckbox.Text = "Current applications, audio, and stroke data will be deleted from the pen.";
            this.MasterResetCheckbox.UseVisualStyleBackColor = true;
            this.MasterResetCheckbox.CheckedChanged += new System.EventHandler(this.MasterResetCheckbox_CheckedChanged);
            // 
            // tabCtrlFWAPP
            // 
            this.tabCtrlFWAPP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabCtrlFWAPP.Controls.Add(this.tabPage3);
            this.tabCtrlFWAPP.Controls.Add(this.tabPage2);
            this.tabCtrlFWAPP.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabCtrlFWAPP.Location = new System.Drawing.Point(10, 26);
            this.tabCtrlFWAPP.Name = "tabCtrlFWAPP";
            this.tabCtrlFWAPP.SelectedIndex = 0;
            this.tabCtrlFWAPP.Size = new System.Drawing.Size(840, 341);
            this.tabCtrlFWAPP.TabIndex = 5;
            this.tabCtrlFWAPP.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabCtrlFWAPP_Selecting);
            this.tabCtrlFWAPP.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabCtrlFWAPP_Selected);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.penAppInfo_Bundles);
            this.tabPage3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tabPage3.Location = new System.Drawing.Point(4, 29);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(832, 308);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Bundle";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // penAppInfo_Bundles
            // 
            this.penAppInfo_Bundles.AllowApp = false;
            this.penAppInfo_Bundles.AllowFirmware = false;
            this.penAppInfo_Bundles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.penAppInfo_Bundles.BundlePath = "";
            this.penAppInfo_Bundles.CommonAppsFolder = "";
            this.penAppInfo_Bundles.Location = new System.Drawing.Point(6, 6);
            this.penAppInfo_Bundles.Name = "penAppInfo_Bundles";
            this.penAppInfo_Bundles.Size = new System.Drawing.Size(820, 250);
            this.penAppInfo_Bundles.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.penAppInfo_Advanced);
            this.tabPage2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tabPage2.Location = new System.Drawing.Point(4, 29);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(832, 308);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Advanced";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // penAppInfo_Advanced
            // 
            this.penAppInfo_Advanced.AllowApp = true;
            this.penAppInfo_Advanced.AllowDrop = true;
            this.penAppInfo_Advanced.AllowFirmware = true;
            this.penAppInfo_Advanced.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.penAppInfo_Advanced.AutoScroll = true;
            this.penAppInfo_Advanced.CommonAppsFolder = "";
            this.penAppInfo_Advanced.Location = new System.Drawing.Point(6, 0);
            this.penAppInfo_Advanced.Name = "penAppInfo_Advanced";
            this.penAppInfo_Advanced.Size = new System.Drawing.Size(820, 306);
            this.penAppInfo_Advanced.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tabPage1.Location = new System.Drawing.Point(4, 29);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(832, 308);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Basic";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.tabCtrlFWAPP);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(2, 6);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox1.Size = new System.Drawing.Size(855, 368);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Firmware and Applications";
            // 
            // mainFormBindingSource
            // 
            this.mainFormBindingSource.DataSource = typeof(ProductionFlashing.MainForm);
            // 
            // programBindingSource
            // 
            this.programBindingSource.DataSource = typeof(ProductionFlashing.Program);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(859, 698);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.MasterResetGroup);
            this.Controls.Add(this.StatusGroup);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Inkwell Flashing Station";
            this.StatusGroup.ResumeLayout(false);
            this.MasterResetGroup.ResumeLayout(false);
            this.MasterResetGroup.PerformLayout();
            this.tabCtrlFWAPP.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainFormBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.programBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox StatusGroup;
        private System.Windows.Forms.Button FlashingStatusButton;
        private System.Windows.Forms.BindingSource mainFormBindingSource;
        private System.Windows.Forms.BindingSource programBindingSource;
        private System.Windows.Forms.ToolTip FlashingStatusButtonToolTip;
        private System.Windows.Forms.ListBox PenStatusList;
        private System.Windows.Forms.GroupBox MasterResetGroup;
        private System.Windows.Forms.CheckBox MasterResetCheckbox;
        private System.Windows.Forms.TabControl tabCtrlFWAPP;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.GroupBox groupBox1;
        private PenAppInfoControl_Advanced penAppInfo_Advanced;
        private System.Windows.Forms.TabPage tabPage3;
        private PenAppInfoControl_Bundles penAppInfo_Bundles;
    }
}
