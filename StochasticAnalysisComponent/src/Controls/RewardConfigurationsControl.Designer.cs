namespace StochasticAnalysisComponent.Controls {
	partial class RewardConfigurationsControl {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent() {
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.btnRemoveReward = new System.Windows.Forms.Button();
			this.btnAddReward = new System.Windows.Forms.Button();
			this.lbRewardConfigurations = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblConfigNameError = new System.Windows.Forms.Label();
			this.btnSetName = new System.Windows.Forms.Button();
			this.tbConfigName = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.lblConfigName = new System.Windows.Forms.Label();
			this.btnAddTransition = new System.Windows.Forms.Button();
			this.btnAddPlace = new System.Windows.Forms.Button();
			this.btnAddCtl = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.tlpCtlDefinitions = new System.Windows.Forms.TableLayoutPanel();
			this.button7 = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button6 = new System.Windows.Forms.Button();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.button8 = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.tlpElementDefinitions = new System.Windows.Forms.TableLayoutPanel();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.textBox4 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.tlpCtlDefinitions.SuspendLayout();
			this.tlpElementDefinitions.SuspendLayout();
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
			this.splitContainer1.Panel2.Controls.Add(this.lblConfigNameError);
			this.splitContainer1.Panel2.Controls.Add(this.btnSetName);
			this.splitContainer1.Panel2.Controls.Add(this.tbConfigName);
			this.splitContainer1.Panel2.Controls.Add(this.label5);
			this.splitContainer1.Panel2.Controls.Add(this.lblConfigName);
			this.splitContainer1.Panel2.Controls.Add(this.btnAddTransition);
			this.splitContainer1.Panel2.Controls.Add(this.btnAddPlace);
			this.splitContainer1.Panel2.Controls.Add(this.btnAddCtl);
			this.splitContainer1.Panel2.Controls.Add(this.label2);
			this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
			this.splitContainer1.Panel2MinSize = 250;
			this.splitContainer1.Size = new System.Drawing.Size(500, 300);
			this.splitContainer1.SplitterDistance = 198;
			this.splitContainer1.TabIndex = 0;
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
			this.btnSetName.Location = new System.Drawing.Point(191, 26);
			this.btnSetName.Name = "btnSetName";
			this.btnSetName.Size = new System.Drawing.Size(59, 23);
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
			this.tbConfigName.Size = new System.Drawing.Size(137, 20);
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
			// btnAddTransition
			// 
			this.btnAddTransition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAddTransition.Location = new System.Drawing.Point(169, 267);
			this.btnAddTransition.Name = "btnAddTransition";
			this.btnAddTransition.Size = new System.Drawing.Size(75, 23);
			this.btnAddTransition.TabIndex = 4;
			this.btnAddTransition.Text = "Transition";
			this.btnAddTransition.UseVisualStyleBackColor = true;
			this.btnAddTransition.Click += new System.EventHandler(this.btnAddTransition_Click);
			// 
			// btnAddPlace
			// 
			this.btnAddPlace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAddPlace.Location = new System.Drawing.Point(88, 267);
			this.btnAddPlace.Name = "btnAddPlace";
			this.btnAddPlace.Size = new System.Drawing.Size(75, 23);
			this.btnAddPlace.TabIndex = 3;
			this.btnAddPlace.Text = "Place";
			this.btnAddPlace.UseVisualStyleBackColor = true;
			this.btnAddPlace.Click += new System.EventHandler(this.btnAddPlace_Click);
			// 
			// btnAddCtl
			// 
			this.btnAddCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAddCtl.Location = new System.Drawing.Point(7, 267);
			this.btnAddCtl.Name = "btnAddCtl";
			this.btnAddCtl.Size = new System.Drawing.Size(75, 23);
			this.btnAddCtl.TabIndex = 2;
			this.btnAddCtl.Text = "CTL";
			this.btnAddCtl.UseVisualStyleBackColor = true;
			this.btnAddCtl.Click += new System.EventHandler(this.btnAddCtl_Click);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(4, 251);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(124, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Add reward definition for:";
			// 
			// splitContainer2
			// 
			this.splitContainer2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer2.Location = new System.Drawing.Point(4, 55);
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.tlpCtlDefinitions);
			this.splitContainer2.Panel1.Controls.Add(this.label3);
			this.splitContainer2.Panel1MinSize = 90;
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.tlpElementDefinitions);
			this.splitContainer2.Panel2.Controls.Add(this.label4);
			this.splitContainer2.Panel2MinSize = 90;
			this.splitContainer2.Size = new System.Drawing.Size(291, 193);
			this.splitContainer2.SplitterDistance = 99;
			this.splitContainer2.TabIndex = 0;
			// 
			// tlpCtlDefinitions
			// 
			this.tlpCtlDefinitions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tlpCtlDefinitions.AutoScroll = true;
			this.tlpCtlDefinitions.ColumnCount = 5;
			this.tlpCtlDefinitions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpCtlDefinitions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpCtlDefinitions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpCtlDefinitions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpCtlDefinitions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpCtlDefinitions.Controls.Add(this.button7, 3, 0);
			this.tlpCtlDefinitions.Controls.Add(this.textBox1, 0, 0);
			this.tlpCtlDefinitions.Controls.Add(this.button6, 1, 0);
			this.tlpCtlDefinitions.Controls.Add(this.textBox2, 2, 0);
			this.tlpCtlDefinitions.Controls.Add(this.button8, 4, 0);
			this.tlpCtlDefinitions.Location = new System.Drawing.Point(3, 22);
			this.tlpCtlDefinitions.Name = "tlpCtlDefinitions";
			this.tlpCtlDefinitions.RowCount = 2;
			this.tlpCtlDefinitions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpCtlDefinitions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpCtlDefinitions.Size = new System.Drawing.Size(285, 74);
			this.tlpCtlDefinitions.TabIndex = 1;
			// 
			// button7
			// 
			this.button7.Location = new System.Drawing.Point(228, 3);
			this.button7.Name = "button7";
			this.button7.Size = new System.Drawing.Size(25, 23);
			this.button7.TabIndex = 3;
			this.button7.Text = "...";
			this.button7.UseVisualStyleBackColor = true;
			// 
			// textBox1
			// 
			this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox1.Location = new System.Drawing.Point(3, 3);
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(91, 20);
			this.textBox1.TabIndex = 0;
			// 
			// button6
			// 
			this.button6.Location = new System.Drawing.Point(100, 3);
			this.button6.Name = "button6";
			this.button6.Size = new System.Drawing.Size(25, 23);
			this.button6.TabIndex = 1;
			this.button6.Text = "...";
			this.button6.UseVisualStyleBackColor = true;
			// 
			// textBox2
			// 
			this.textBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox2.Location = new System.Drawing.Point(131, 3);
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			this.textBox2.Size = new System.Drawing.Size(91, 20);
			this.textBox2.TabIndex = 2;
			// 
			// button8
			// 
			this.button8.Location = new System.Drawing.Point(259, 3);
			this.button8.Name = "button8";
			this.button8.Size = new System.Drawing.Size(23, 23);
			this.button8.TabIndex = 4;
			this.button8.Text = "-";
			this.button8.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(4, 5);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "CTL definitions:";
			// 
			// tlpElementDefinitions
			// 
			this.tlpElementDefinitions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tlpElementDefinitions.AutoScroll = true;
			this.tlpElementDefinitions.ColumnCount = 4;
			this.tlpElementDefinitions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpElementDefinitions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpElementDefinitions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpElementDefinitions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpElementDefinitions.Controls.Add(this.button2, 3, 0);
			this.tlpElementDefinitions.Controls.Add(this.button1, 2, 0);
			this.tlpElementDefinitions.Controls.Add(this.textBox3, 0, 0);
			this.tlpElementDefinitions.Controls.Add(this.textBox4, 1, 0);
			this.tlpElementDefinitions.Location = new System.Drawing.Point(3, 20);
			this.tlpElementDefinitions.Name = "tlpElementDefinitions";
			this.tlpElementDefinitions.RowCount = 2;
			this.tlpElementDefinitions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpElementDefinitions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpElementDefinitions.Size = new System.Drawing.Size(285, 67);
			this.tlpElementDefinitions.TabIndex = 1;
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(258, 3);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(23, 23);
			this.button2.TabIndex = 5;
			this.button2.Text = "-";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(227, 3);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(25, 23);
			this.button1.TabIndex = 5;
			this.button1.Text = "...";
			this.button1.UseVisualStyleBackColor = true;
			// 
			// textBox3
			// 
			this.textBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox3.Location = new System.Drawing.Point(3, 3);
			this.textBox3.Name = "textBox3";
			this.textBox3.ReadOnly = true;
			this.textBox3.Size = new System.Drawing.Size(106, 20);
			this.textBox3.TabIndex = 0;
			// 
			// textBox4
			// 
			this.textBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox4.Location = new System.Drawing.Point(115, 3);
			this.textBox4.Name = "textBox4";
			this.textBox4.ReadOnly = true;
			this.textBox4.Size = new System.Drawing.Size(106, 20);
			this.textBox4.TabIndex = 1;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(7, 4);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(98, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Element definitions:";
			// 
			// RewardConfigurationsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.MinimumSize = new System.Drawing.Size(500, 300);
			this.Name = "RewardConfigurationsControl";
			this.Size = new System.Drawing.Size(500, 300);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel1.PerformLayout();
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.tlpCtlDefinitions.ResumeLayout(false);
			this.tlpCtlDefinitions.PerformLayout();
			this.tlpElementDefinitions.ResumeLayout(false);
			this.tlpElementDefinitions.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Button btnRemoveReward;
		private System.Windows.Forms.Button btnAddReward;
		private System.Windows.Forms.ListBox lbRewardConfigurations;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnAddTransition;
		private System.Windows.Forms.Button btnAddPlace;
		private System.Windows.Forms.Button btnAddCtl;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TableLayoutPanel tlpCtlDefinitions;
		private System.Windows.Forms.Button button7;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button button6;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Button button8;
		private System.Windows.Forms.TableLayoutPanel tlpElementDefinitions;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.TextBox textBox4;
		private System.Windows.Forms.TextBox tbConfigName;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lblConfigName;
		private System.Windows.Forms.Button btnSetName;
		private System.Windows.Forms.Label lblConfigNameError;
	}
}
