namespace StochasticAnalysisComponent.Windows
{
    partial class RewardsToCalculateForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.btnUnselectReward = new System.Windows.Forms.Button();
            this.btnSelectReward = new System.Windows.Forms.Button();
            this.lbAvailableRewards = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.lbSelectedRewards = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.panRewardSettings = new System.Windows.Forms.Panel();
            this.panSensitivitySettings = new System.Windows.Forms.Panel();
            this.clbSensitivityVariables = new System.Windows.Forms.CheckedListBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cbAccumulated = new System.Windows.Forms.CheckBox();
            this.cbInst = new System.Windows.Forms.CheckBox();
            this.lblCurrentName = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.panRewardSettings.SuspendLayout();
            this.panSensitivitySettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.btnUnselectReward);
            this.splitContainer1.Panel1.Controls.Add(this.btnSelectReward);
            this.splitContainer1.Panel1.Controls.Add(this.lbAvailableRewards);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1MinSize = 180;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel2MinSize = 400;
            this.splitContainer1.Size = new System.Drawing.Size(600, 270);
            this.splitContainer1.SplitterDistance = 180;
            this.splitContainer1.TabIndex = 0;
            // 
            // btnUnselectReward
            // 
            this.btnUnselectReward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUnselectReward.Location = new System.Drawing.Point(147, 58);
            this.btnUnselectReward.Name = "btnUnselectReward";
            this.btnUnselectReward.Size = new System.Drawing.Size(30, 23);
            this.btnUnselectReward.TabIndex = 3;
            this.btnUnselectReward.Text = "<---";
            this.btnUnselectReward.UseVisualStyleBackColor = true;
            this.btnUnselectReward.Click += new System.EventHandler(this.btnUnselectReward_Click);
            // 
            // btnSelectReward
            // 
            this.btnSelectReward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectReward.Location = new System.Drawing.Point(147, 29);
            this.btnSelectReward.Name = "btnSelectReward";
            this.btnSelectReward.Size = new System.Drawing.Size(30, 23);
            this.btnSelectReward.TabIndex = 2;
            this.btnSelectReward.Text = "--->";
            this.btnSelectReward.UseVisualStyleBackColor = true;
            this.btnSelectReward.Click += new System.EventHandler(this.btnSelectReward_Click);
            // 
            // lbAvailableRewards
            // 
            this.lbAvailableRewards.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbAvailableRewards.FormattingEnabled = true;
            this.lbAvailableRewards.Location = new System.Drawing.Point(16, 29);
            this.lbAvailableRewards.Name = "lbAvailableRewards";
            this.lbAvailableRewards.Size = new System.Drawing.Size(125, 225);
            this.lbAvailableRewards.TabIndex = 1;
            this.lbAvailableRewards.SelectedIndexChanged += new System.EventHandler(this.lbAvailableRewards_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(93, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Available rewards:";
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.lbSelectedRewards);
            this.splitContainer2.Panel1.Controls.Add(this.label2);
            this.splitContainer2.Panel1MinSize = 150;
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.panRewardSettings);
            this.splitContainer2.Panel2.Controls.Add(this.lblCurrentName);
            this.splitContainer2.Panel2MinSize = 200;
            this.splitContainer2.Size = new System.Drawing.Size(416, 270);
            this.splitContainer2.SplitterDistance = 150;
            this.splitContainer2.TabIndex = 0;
            // 
            // lbSelectedRewards
            // 
            this.lbSelectedRewards.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbSelectedRewards.FormattingEnabled = true;
            this.lbSelectedRewards.Location = new System.Drawing.Point(6, 29);
            this.lbSelectedRewards.Name = "lbSelectedRewards";
            this.lbSelectedRewards.Size = new System.Drawing.Size(141, 225);
            this.lbSelectedRewards.TabIndex = 1;
            this.lbSelectedRewards.SelectedIndexChanged += new System.EventHandler(this.lbSelectedRewards_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(92, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Selected rewards:";
            // 
            // panRewardSettings
            // 
            this.panRewardSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panRewardSettings.Controls.Add(this.panSensitivitySettings);
            this.panRewardSettings.Controls.Add(this.cbAccumulated);
            this.panRewardSettings.Controls.Add(this.cbInst);
            this.panRewardSettings.Location = new System.Drawing.Point(6, 29);
            this.panRewardSettings.Name = "panRewardSettings";
            this.panRewardSettings.Size = new System.Drawing.Size(253, 238);
            this.panRewardSettings.TabIndex = 1;
            // 
            // panSensitivitySettings
            // 
            this.panSensitivitySettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panSensitivitySettings.Controls.Add(this.clbSensitivityVariables);
            this.panSensitivitySettings.Controls.Add(this.label4);
            this.panSensitivitySettings.Location = new System.Drawing.Point(4, 53);
            this.panSensitivitySettings.Name = "panSensitivitySettings";
            this.panSensitivitySettings.Size = new System.Drawing.Size(240, 182);
            this.panSensitivitySettings.TabIndex = 2;
            // 
            // clbSensitivityVariables
            // 
            this.clbSensitivityVariables.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.clbSensitivityVariables.CheckOnClick = true;
            this.clbSensitivityVariables.FormattingEnabled = true;
            this.clbSensitivityVariables.Location = new System.Drawing.Point(4, 21);
            this.clbSensitivityVariables.Name = "clbSensitivityVariables";
            this.clbSensitivityVariables.Size = new System.Drawing.Size(233, 139);
            this.clbSensitivityVariables.TabIndex = 1;
            this.clbSensitivityVariables.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbSensitivityVariables_ItemCheck);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(4, 4);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(168, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Instantaneous reward sensitivities:";
            // 
            // cbAccumulated
            // 
            this.cbAccumulated.AutoSize = true;
            this.cbAccumulated.Location = new System.Drawing.Point(4, 29);
            this.cbAccumulated.Name = "cbAccumulated";
            this.cbAccumulated.Size = new System.Drawing.Size(123, 17);
            this.cbAccumulated.TabIndex = 1;
            this.cbAccumulated.Text = "Accumulated reward";
            this.cbAccumulated.UseVisualStyleBackColor = true;
            this.cbAccumulated.CheckedChanged += new System.EventHandler(this.cbAccumulated_CheckedChanged);
            // 
            // cbInst
            // 
            this.cbInst.AutoSize = true;
            this.cbInst.Location = new System.Drawing.Point(4, 5);
            this.cbInst.Name = "cbInst";
            this.cbInst.Size = new System.Drawing.Size(128, 17);
            this.cbInst.TabIndex = 0;
            this.cbInst.Text = "Instantaneous reward";
            this.cbInst.UseVisualStyleBackColor = true;
            this.cbInst.CheckedChanged += new System.EventHandler(this.cbInst_CheckedChanged);
            // 
            // lblCurrentName
            // 
            this.lblCurrentName.AutoSize = true;
            this.lblCurrentName.Location = new System.Drawing.Point(3, 13);
            this.lblCurrentName.Name = "lblCurrentName";
            this.lblCurrentName.Size = new System.Drawing.Size(81, 13);
            this.lblCurrentName.TabIndex = 0;
            this.lblCurrentName.Text = "Select a reward";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(525, 276);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(444, 276);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // RewardsToCalculateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(614, 311);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(630, 350);
            this.Name = "RewardsToCalculateForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Rewards to Calculate";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RewardsToCalculateForm_FormClosed);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.panRewardSettings.ResumeLayout(false);
            this.panRewardSettings.PerformLayout();
            this.panSensitivitySettings.ResumeLayout(false);
            this.panSensitivitySettings.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button btnUnselectReward;
        private System.Windows.Forms.Button btnSelectReward;
        private System.Windows.Forms.ListBox lbAvailableRewards;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.ListBox lbSelectedRewards;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panRewardSettings;
        private System.Windows.Forms.Panel panSensitivitySettings;
        private System.Windows.Forms.CheckedListBox clbSensitivityVariables;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox cbAccumulated;
        private System.Windows.Forms.CheckBox cbInst;
        private System.Windows.Forms.Label lblCurrentName;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
    }
}
