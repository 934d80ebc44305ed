namespace StochasticAnalysisComponent.Controls
{
    partial class EventRewardConfigurationControl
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
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.btnRemoveReward = new System.Windows.Forms.Button();
            this.btnAddReward = new System.Windows.Forms.Button();
            this.lbRewardConfigurations = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tlpEvents = new System.Windows.Forms.TableLayoutPanel();
            this.btnSelectEvent = new System.Windows.Forms.Button();
            this.btnDeselectEvent = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.lbSelectedEvents = new System.Windows.Forms.ListBox();
            this.lbNotSelectedEvents = new System.Windows.Forms.ListBox();
            this.label7 = new System.Windows.Forms.Label();
            this.btnEditEventExpr = new System.Windows.Forms.Button();
            this.tbEventExpr = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btnEditCtlTarget = new System.Windows.Forms.Button();
            this.tbCtlTarget = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnEditCtlSource = new System.Windows.Forms.Button();
            this.tbCtlSource = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblConfigNameError = new System.Windows.Forms.Label();
            this.btnSetName = new System.Windows.Forms.Button();
            this.tbConfigName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lblConfigName = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tlpEvents.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.btnRemoveReward);
            this.splitContainer1.Panel1.Controls.Add(this.btnAddReward);
            this.splitContainer1.Panel1.Controls.Add(this.lbRewardConfigurations);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(5);
            this.splitContainer1.Panel1MinSize = 150;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tlpEvents);
            this.splitContainer1.Panel2.Controls.Add(this.btnEditEventExpr);
            this.splitContainer1.Panel2.Controls.Add(this.tbEventExpr);
            this.splitContainer1.Panel2.Controls.Add(this.label4);
            this.splitContainer1.Panel2.Controls.Add(this.btnEditCtlTarget);
            this.splitContainer1.Panel2.Controls.Add(this.tbCtlTarget);
            this.splitContainer1.Panel2.Controls.Add(this.label3);
            this.splitContainer1.Panel2.Controls.Add(this.btnEditCtlSource);
            this.splitContainer1.Panel2.Controls.Add(this.tbCtlSource);
            this.splitContainer1.Panel2.Controls.Add(this.label2);
            this.splitContainer1.Panel2.Controls.Add(this.lblConfigNameError);
            this.splitContainer1.Panel2.Controls.Add(this.btnSetName);
            this.splitContainer1.Panel2.Controls.Add(this.tbConfigName);
            this.splitContainer1.Panel2.Controls.Add(this.label5);
            this.splitContainer1.Panel2.Controls.Add(this.lblConfigName);
            this.splitContainer1.Panel2MinSize = 250;
            this.splitContainer1.Size = new System.Drawing.Size(500, 300);
            this.splitContainer1.SplitterDistance = 198;
            this.splitContainer1.TabIndex = 1;
            // 
            // btnRemoveReward
            // 
            this.btnRemoveReward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemoveReward.Location = new System.Drawing.Point(167, 55);
            this.btnRemoveReward.Name = "btnRemoveReward";
            this.btnRemoveReward.Size = new System.Drawing.Size(23, 23);
            this.btnRemoveReward.TabIndex = 3;
            this.btnRemoveReward.Text = "-";
            this.btnRemoveReward.UseVisualStyleBackColor = true;
            this.btnRemoveReward.Click += new System.EventHandler(this.btnRemoveReward_Click);
            // 
            // btnAddReward
            // 
            this.btnAddReward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddReward.Location = new System.Drawing.Point(167, 26);
            this.btnAddReward.Name = "btnAddReward";
            this.btnAddReward.Size = new System.Drawing.Size(23, 23);
            this.btnAddReward.TabIndex = 2;
            this.btnAddReward.Text = "+";
            this.btnAddReward.UseVisualStyleBackColor = true;
            this.btnAddReward.Click += new System.EventHandler(this.btnAddReward_Click);
            // 
            // lbRewardConfigurations
            // 
            this.lbRewardConfigurations.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbRewardConfigurations.FormattingEnabled = true;
            this.lbRewardConfigurations.Location = new System.Drawing.Point(12, 26);
            this.lbRewardConfigurations.Name = "lbRewardConfigurations";
            this.lbRewardConfigurations.Size = new System.Drawing.Size(149, 251);
            this.lbRewardConfigurations.TabIndex = 1;
            this.lbRewardConfigurations.SelectedIndexChanged += new System.EventHandler(this.lbRewardConfigurations_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(116, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Reward configurations:";
            // 
            // tlpEvents
            // 
            this.tlpEvents.ColumnCount = 3;
            this.tlpEvents.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpEvents.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpEvents.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpEvents.Controls.Add(this.btnSelectEvent, 1, 2);
            this.tlpEvents.Controls.Add(this.btnDeselectEvent, 1, 1);
            this.tlpEvents.Controls.Add(this.label6, 0, 0);
            this.tlpEvents.Controls.Add(this.lbSelectedEvents, 0, 1);
            this.tlpEvents.Controls.Add(this.lbNotSelectedEvents, 2, 1);
            this.tlpEvents.Controls.Add(this.label7, 2, 0);
            this.tlpEvents.Location = new System.Drawing.Point(7, 180);
            this.tlpEvents.Name = "tlpEvents";
            this.tlpEvents.RowCount = 3;
            this.tlpEvents.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpEvents.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpEvents.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpEvents.Size = new System.Drawing.Size(288, 97);
            this.tlpEvents.TabIndex = 27;
            this.tlpEvents.Visible = false;
            // 
            // btnSelectEvent
            // 
            this.btnSelectEvent.Location = new System.Drawing.Point(132, 45);
            this.btnSelectEvent.Name = "btnSelectEvent";
            this.btnSelectEvent.Size = new System.Drawing.Size(23, 23);
            this.btnSelectEvent.TabIndex = 1;
            this.btnSelectEvent.Text = "<";
            this.btnSelectEvent.UseVisualStyleBackColor = true;
            // 
            // btnDeselectEvent
            // 
            this.btnDeselectEvent.Location = new System.Drawing.Point(132, 16);
            this.btnDeselectEvent.Name = "btnDeselectEvent";
            this.btnDeselectEvent.Size = new System.Drawing.Size(23, 23);
            this.btnDeselectEvent.TabIndex = 0;
            this.btnDeselectEvent.Text = ">";
            this.btnDeselectEvent.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(80, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Include events:";
            // 
            // lbSelectedEvents
            // 
            this.lbSelectedEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbSelectedEvents.FormattingEnabled = true;
            this.lbSelectedEvents.Location = new System.Drawing.Point(3, 16);
            this.lbSelectedEvents.Name = "lbSelectedEvents";
            this.tlpEvents.SetRowSpan(this.lbSelectedEvents, 2);
            this.lbSelectedEvents.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbSelectedEvents.Size = new System.Drawing.Size(123, 78);
            this.lbSelectedEvents.TabIndex = 3;
            // 
            // lbNotSelectedEvents
            // 
            this.lbNotSelectedEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbNotSelectedEvents.FormattingEnabled = true;
            this.lbNotSelectedEvents.Location = new System.Drawing.Point(161, 16);
            this.lbNotSelectedEvents.Name = "lbNotSelectedEvents";
            this.tlpEvents.SetRowSpan(this.lbNotSelectedEvents, 2);
            this.lbNotSelectedEvents.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbNotSelectedEvents.Size = new System.Drawing.Size(124, 78);
            this.lbNotSelectedEvents.TabIndex = 4;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(161, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(72, 13);
            this.label7.TabIndex = 5;
            this.label7.Text = "Don\'t include:";
            // 
            // btnEditEventExpr
            // 
            this.btnEditEventExpr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditEventExpr.Location = new System.Drawing.Point(227, 151);
            this.btnEditEventExpr.Name = "btnEditEventExpr";
            this.btnEditEventExpr.Size = new System.Drawing.Size(68, 23);
            this.btnEditEventExpr.TabIndex = 26;
            this.btnEditEventExpr.Text = "Edit";
            this.btnEditEventExpr.UseVisualStyleBackColor = true;
            this.btnEditEventExpr.Click += new System.EventHandler(this.btnEditEventExpr_Click);
            // 
            // tbEventExpr
            // 
            this.tbEventExpr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbEventExpr.Location = new System.Drawing.Point(7, 153);
            this.tbEventExpr.Name = "tbEventExpr";
            this.tbEventExpr.ReadOnly = true;
            this.tbEventExpr.Size = new System.Drawing.Size(214, 20);
            this.tbEventExpr.TabIndex = 25;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(4, 136);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(149, 13);
            this.label4.TabIndex = 24;
            this.label4.Text = "Function expression for event:";
            // 
            // btnEditCtlTarget
            // 
            this.btnEditCtlTarget.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditCtlTarget.Location = new System.Drawing.Point(227, 110);
            this.btnEditCtlTarget.Name = "btnEditCtlTarget";
            this.btnEditCtlTarget.Size = new System.Drawing.Size(68, 23);
            this.btnEditCtlTarget.TabIndex = 23;
            this.btnEditCtlTarget.Text = "Edit";
            this.btnEditCtlTarget.UseVisualStyleBackColor = true;
            this.btnEditCtlTarget.Click += new System.EventHandler(this.btnEditCtlTarget_Click);
            // 
            // tbCtlTarget
            // 
            this.tbCtlTarget.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbCtlTarget.Location = new System.Drawing.Point(7, 112);
            this.tbCtlTarget.Name = "tbCtlTarget";
            this.tbCtlTarget.ReadOnly = true;
            this.tbCtlTarget.Size = new System.Drawing.Size(214, 20);
            this.tbCtlTarget.TabIndex = 22;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 95);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(106, 13);
            this.label3.TabIndex = 21;
            this.label3.Text = "CTL for target states:";
            // 
            // btnEditCtlSource
            // 
            this.btnEditCtlSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditCtlSource.Location = new System.Drawing.Point(227, 70);
            this.btnEditCtlSource.Name = "btnEditCtlSource";
            this.btnEditCtlSource.Size = new System.Drawing.Size(68, 23);
            this.btnEditCtlSource.TabIndex = 20;
            this.btnEditCtlSource.Text = "Edit";
            this.btnEditCtlSource.UseVisualStyleBackColor = true;
            this.btnEditCtlSource.Click += new System.EventHandler(this.btnEditCtlSource_Click);
            // 
            // tbCtlSource
            // 
            this.tbCtlSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbCtlSource.Location = new System.Drawing.Point(7, 72);
            this.tbCtlSource.Name = "tbCtlSource";
            this.tbCtlSource.ReadOnly = true;
            this.tbCtlSource.Size = new System.Drawing.Size(214, 20);
            this.tbCtlSource.TabIndex = 19;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 13);
            this.label2.TabIndex = 18;
            this.label2.Text = "CTL for source states:";
            // 
            // lblConfigNameError
            // 
            this.lblConfigNameError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblConfigNameError.AutoSize = true;
            this.lblConfigNameError.ForeColor = System.Drawing.Color.Red;
            this.lblConfigNameError.Location = new System.Drawing.Point(256, 31);
            this.lblConfigNameError.Name = "lblConfigNameError";
            this.lblConfigNameError.Size = new System.Drawing.Size(39, 13);
            this.lblConfigNameError.TabIndex = 17;
            this.lblConfigNameError.Text = "In use!";
            this.lblConfigNameError.Visible = false;
            // 
            // btnSetName
            // 
            this.btnSetName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSetName.Location = new System.Drawing.Point(190, 26);
            this.btnSetName.Name = "btnSetName";
            this.btnSetName.Size = new System.Drawing.Size(60, 23);
            this.btnSetName.TabIndex = 16;
            this.btnSetName.Text = "Rename";
            this.btnSetName.UseVisualStyleBackColor = true;
            this.btnSetName.Click += new System.EventHandler(this.btnSetName_Click);
            // 
            // tbConfigName
            // 
            this.tbConfigName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbConfigName.Location = new System.Drawing.Point(48, 28);
            this.tbConfigName.Name = "tbConfigName";
            this.tbConfigName.Size = new System.Drawing.Size(136, 20);
            this.tbConfigName.TabIndex = 7;
            this.tbConfigName.TextChanged += new System.EventHandler(this.tbConfigName_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(4, 31);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(38, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Name:";
            // 
            // lblConfigName
            // 
            this.lblConfigName.AutoSize = true;
            this.lblConfigName.Location = new System.Drawing.Point(4, 9);
            this.lblConfigName.Name = "lblConfigName";
            this.lblConfigName.Size = new System.Drawing.Size(110, 13);
            this.lblConfigName.TabIndex = 5;
            this.lblConfigName.Text = "Select a configuration";
            // 
            // EventRewardConfigurationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "EventRewardConfigurationControl";
            this.Size = new System.Drawing.Size(500, 300);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tlpEvents.ResumeLayout(false);
            this.tlpEvents.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button btnRemoveReward;
        private System.Windows.Forms.Button btnAddReward;
        private System.Windows.Forms.ListBox lbRewardConfigurations;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblConfigNameError;
        private System.Windows.Forms.Button btnSetName;
        private System.Windows.Forms.TextBox tbConfigName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblConfigName;
        private System.Windows.Forms.TableLayoutPanel tlpEvents;
        private System.Windows.Forms.Button btnSelectEvent;
        private System.Windows.Forms.Button btnDeselectEvent;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ListBox lbSelectedEvents;
        private System.Windows.Forms.ListBox lbNotSelectedEvents;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnEditEventExpr;
        private System.Windows.Forms.TextBox tbEventExpr;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnEditCtlTarget;
        private System.Windows.Forms.TextBox tbCtlTarget;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnEditCtlSource;
        private System.Windows.Forms.TextBox tbCtlSource;
        private System.Windows.Forms.Label label2;
    }
}
