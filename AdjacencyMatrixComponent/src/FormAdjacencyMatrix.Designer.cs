namespace AdjacencyMatrixComponent
{
	partial class FormAdjacencyMatrix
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

		private void InitializeComponent()
		{
			this.gbMainFrame = new System.Windows.Forms.GroupBox();
			this.btnTranspose = new System.Windows.Forms.Button();
			this.cbShownProperty = new System.Windows.Forms.ComboBox();
			this.lbShownPropertyCaption = new System.Windows.Forms.Label();
			this.dgAdjacencyMatrix = new System.Windows.Forms.DataGridView();
			this.btnOK = new System.Windows.Forms.Button();
			this.gbMainFrame.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgAdjacencyMatrix)).BeginInit();
			this.SuspendLayout();
			// 
			// gbMainFrame
			// 
			this.gbMainFrame.Controls.Add(this.btnTranspose);
			this.gbMainFrame.Controls.Add(this.cbShownProperty);
			this.gbMainFrame.Controls.Add(this.lbShownPropertyCaption);
			this.gbMainFrame.Controls.Add(this.dgAdjacencyMatrix);
			this.gbMainFrame.Location = new System.Drawing.Point(12, 12);
			this.gbMainFrame.Margin = new System.Windows.Forms.Padding(8);
			this.gbMainFrame.Name = "gbMainFrame";
			this.gbMainFrame.Size = new System.Drawing.Size(670, 470);
			this.gbMainFrame.TabIndex = 0;
			this.gbMainFrame.TabStop = false;
			this.gbMainFrame.Text = "Adjacency matrix";
			// 
			// btnTranspose
			// 
			this.btnTranspose.Location = new System.Drawing.Point(589, 23);
			this.btnTranspose.Name = "btnTranspose";
			this.btnTranspose.Size = new System.Drawing.Size(75, 23);
			this.btnTranspose.TabIndex = 3;
			this.btnTranspose.Text = "Transpose";
			this.btnTranspose.UseVisualStyleBackColor = true;
			this.btnTranspose.Click += new System.EventHandler(this.btnTranspose_Click);
			// 
			// cbShownProperty
			// 
			this.cbShownProperty.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbShownProperty.FormattingEnabled = true;
			this.cbShownProperty.Items.AddRange(new object[] {
				"Id",
				"Name"});
			this.cbShownProperty.Location = new System.Drawing.Point(96, 23);
			this.cbShownProperty.Name = "cbShownProperty";
			this.cbShownProperty.Size = new System.Drawing.Size(121, 21);
			this.cbShownProperty.TabIndex = 2;
			this.cbShownProperty.SelectedIndexChanged += new System.EventHandler(this.cbShownProperty_SelectedIndexChanged);
			// 
			// lbShownPropertyCaption
			// 
			this.lbShownPropertyCaption.AutoSize = true;
			this.lbShownPropertyCaption.Location = new System.Drawing.Point(6, 26);
			this.lbShownPropertyCaption.Name = "lbShownPropertyCaption";
			this.lbShownPropertyCaption.Size = new System.Drawing.Size(84, 13);
			this.lbShownPropertyCaption.TabIndex = 1;
			this.lbShownPropertyCaption.Text = "Shown property:";
			// 
			// dgAdjacencyMatrix
			// 
			this.dgAdjacencyMatrix.AllowUserToAddRows = false;
			this.dgAdjacencyMatrix.AllowUserToDeleteRows = false;
			this.dgAdjacencyMatrix.AllowUserToResizeRows = false;
			this.dgAdjacencyMatrix.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgAdjacencyMatrix.ColumnHeadersVisible = false;
			this.dgAdjacencyMatrix.Location = new System.Drawing.Point(6, 56);
			this.dgAdjacencyMatrix.MultiSelect = false;
			this.dgAdjacencyMatrix.Name = "dgAdjacencyMatrix";
			this.dgAdjacencyMatrix.ReadOnly = true;
			this.dgAdjacencyMatrix.RowHeadersVisible = false;
			this.dgAdjacencyMatrix.Size = new System.Drawing.Size(658, 408);
			this.dgAdjacencyMatrix.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(607, 493);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// FormAdjacencyMatrix
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(694, 528);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.gbMainFrame);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAdjacencyMatrix";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Adjacency matrix";
			this.Load += new System.EventHandler(this.FormAdjacencyMatrix_Load);
			this.gbMainFrame.ResumeLayout(false);
			this.gbMainFrame.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgAdjacencyMatrix)).EndInit();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.GroupBox gbMainFrame;
		private System.Windows.Forms.ComboBox cbShownProperty;
		private System.Windows.Forms.Label lbShownPropertyCaption;
		private System.Windows.Forms.DataGridView dgAdjacencyMatrix;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnTranspose;
	}
}
