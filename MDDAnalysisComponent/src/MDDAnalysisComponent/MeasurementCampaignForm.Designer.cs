namespace MDDAnalysisComponent
{
    public partial class MeasurementCampaignForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            panel2 = new System.Windows.Forms.Panel();
            timeoutNUD = new System.Windows.Forms.NumericUpDown();
            label6 = new System.Windows.Forms.Label();
            createSubfolderCB = new System.Windows.Forms.CheckBox();
            browseBtn = new System.Windows.Forms.Button();
            emailTB = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            modelTB = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            folderTB = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            groupBox4 = new System.Windows.Forms.GroupBox();
            scriptTB = new System.Windows.Forms.TextBox();
            timesNUD = new System.Windows.Forms.NumericUpDown();
            saveBtn = new System.Windows.Forms.Button();
            loadBtn = new System.Windows.Forms.Button();
            addBtn = new System.Windows.Forms.Button();
            groupBox3 = new System.Windows.Forms.GroupBox();
            algorithmCBX = new System.Windows.Forms.ComboBox();
            label5 = new System.Windows.Forms.Label();
            benchmarkCB = new System.Windows.Forms.CheckBox();
            groupBox2 = new System.Windows.Forms.GroupBox();
            optAutCB = new System.Windows.Forms.CheckBox();
            optExprCB = new System.Windows.Forms.CheckBox();
            validityRB = new System.Windows.Forms.RadioButton();
            satisfiabiltyRB = new System.Windows.Forms.RadioButton();
            expressionTB = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            runBtn = new System.Windows.Forms.Button();
            groupBox1 = new System.Windows.Forms.GroupBox();
            saveCB = new System.Windows.Forms.CheckBox();
            printCB = new System.Windows.Forms.CheckBox();
            folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
            removeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            clearMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            tableLayoutPanel1.SuspendLayout();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)timeoutNUD).BeginInit();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)timesNUD).BeginInit();
            groupBox3.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox1.SuspendLayout();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(panel2, 0, 0);
            tableLayoutPanel1.Controls.Add(splitContainer1, 0, 1);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel1.Size = new System.Drawing.Size(634, 355);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // panel2
            // 
            panel2.Controls.Add(timeoutNUD);
            panel2.Controls.Add(label6);
            panel2.Controls.Add(createSubfolderCB);
            panel2.Controls.Add(browseBtn);
            panel2.Controls.Add(emailTB);
            panel2.Controls.Add(label3);
            panel2.Controls.Add(modelTB);
            panel2.Controls.Add(label2);
            panel2.Controls.Add(folderTB);
            panel2.Controls.Add(label1);
            panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            panel2.Location = new System.Drawing.Point(3, 3);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(628, 94);
            panel2.TabIndex = 1;
            // 
            // timeoutNUD
            // 
            timeoutNUD.Location = new System.Drawing.Point(513, 37);
            timeoutNUD.Maximum = new decimal(new int[] { 31556926, 0, 0, 0 });
            timeoutNUD.Name = "timeoutNUD";
            timeoutNUD.Size = new System.Drawing.Size(103, 20);
            timeoutNUD.TabIndex = 15;
            timeoutNUD.ValueChanged += new System.EventHandler(timeoutNUD_ValueChanged);
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(444, 40);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(62, 13);
            label6.TabIndex = 14;
            label6.Text = "Timeout (s):";
            // 
            // createSubfolderCB
            // 
            createSubfolderCB.AutoSize = true;
            createSubfolderCB.Checked = true;
            createSubfolderCB.CheckState = System.Windows.Forms.CheckState.Checked;
            createSubfolderCB.Location = new System.Drawing.Point(513, 13);
            createSubfolderCB.Name = "createSubfolderCB";
            createSubfolderCB.Size = new System.Drawing.Size(103, 17);
            createSubfolderCB.TabIndex = 13;
            createSubfolderCB.Text = "Create subfolder";
            createSubfolderCB.UseVisualStyleBackColor = true;
            createSubfolderCB.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // browseBtn
            // 
            browseBtn.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            browseBtn.Location = new System.Drawing.Point(431, 9);
            browseBtn.Name = "browseBtn";
            browseBtn.Size = new System.Drawing.Size(75, 23);
            browseBtn.TabIndex = 12;
            browseBtn.Text = "Browse";
            browseBtn.UseVisualStyleBackColor = true;
            browseBtn.Click += new System.EventHandler(this.browseBtn_Click);
            // 
            // emailTB
            // 
            emailTB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            emailTB.Location = new System.Drawing.Point(67, 63);
            emailTB.Name = "emailTB";
            emailTB.Size = new System.Drawing.Size(549, 20);
            emailTB.TabIndex = 11;
            emailTB.TextChanged += new System.EventHandler(this.emailTB_TextChanged);
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(26, 66);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(35, 13);
            label3.TabIndex = 10;
            label3.Text = "Email:";
            // 
            // modelTB
            // 
            modelTB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            modelTB.Location = new System.Drawing.Point(67, 37);
            modelTB.Name = "modelTB";
            modelTB.ReadOnly = true;
            modelTB.Size = new System.Drawing.Size(358, 20);
            modelTB.TabIndex = 9;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(22, 40);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(39, 13);
            label2.TabIndex = 8;
            label2.Text = "Model:";
            // 
            // folderTB
            // 
            folderTB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            folderTB.Location = new System.Drawing.Point(67, 11);
            folderTB.Name = "folderTB";
            folderTB.Size = new System.Drawing.Size(358, 20);
            folderTB.TabIndex = 6;
            folderTB.TextChanged += new System.EventHandler(this.folderTB_TextChanged);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(22, 14);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(39, 13);
            label1.TabIndex = 5;
            label1.Text = "Folder:";
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            splitContainer1.Location = new System.Drawing.Point(3, 103);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(groupBox4);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(timesNUD);
            splitContainer1.Panel2.Controls.Add(saveBtn);
            splitContainer1.Panel2.Controls.Add(loadBtn);
            splitContainer1.Panel2.Controls.Add(addBtn);
            splitContainer1.Panel2.Controls.Add(groupBox3);
            splitContainer1.Panel2.Controls.Add(groupBox2);
            splitContainer1.Panel2.Controls.Add(runBtn);
            splitContainer1.Panel2.Controls.Add(groupBox1);
            splitContainer1.Size = new System.Drawing.Size(628, 249);
            splitContainer1.SplitterDistance = 253;
            splitContainer1.TabIndex = 2;
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(scriptTB);
            groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            groupBox4.Location = new System.Drawing.Point(0, 0);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new System.Drawing.Size(253, 249);
            groupBox4.TabIndex = 0;
            groupBox4.TabStop = false;
            groupBox4.Text = "Script";
            // 
            // scriptTB
            // 
            scriptTB.Dock = System.Windows.Forms.DockStyle.Fill;
            scriptTB.Location = new System.Drawing.Point(3, 16);
            scriptTB.Multiline = true;
            scriptTB.Name = "scriptTB";
            scriptTB.ReadOnly = true;
            scriptTB.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            scriptTB.Size = new System.Drawing.Size(247, 230);
            scriptTB.TabIndex = 0;
            // 
            // timesNUD
            // 
            timesNUD.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            timesNUD.Location = new System.Drawing.Point(190, 219);
            timesNUD.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            timesNUD.Name = "timesNUD";
            timesNUD.Size = new System.Drawing.Size(32, 20);
            timesNUD.TabIndex = 5;
            timesNUD.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // saveBtn
            // 
            saveBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            saveBtn.Location = new System.Drawing.Point(95, 218);
            saveBtn.Name = "saveBtn";
            saveBtn.Size = new System.Drawing.Size(75, 23);
            saveBtn.TabIndex = 4;
            saveBtn.Text = "Save";
            saveBtn.UseVisualStyleBackColor = true;
            saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
            // 
            // loadBtn
            // 
            loadBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            loadBtn.Location = new System.Drawing.Point(14, 218);
            loadBtn.Name = "loadBtn";
            loadBtn.Size = new System.Drawing.Size(75, 23);
            loadBtn.TabIndex = 1;
            loadBtn.Text = "Load";
            loadBtn.UseVisualStyleBackColor = true;
            loadBtn.Click += new System.EventHandler(this.loadBtn_Click);
            // 
            // addBtn
            // 
            addBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            addBtn.Location = new System.Drawing.Point(223, 218);
            addBtn.Name = "addBtn";
            addBtn.Size = new System.Drawing.Size(55, 23);
            addBtn.TabIndex = 2;
            addBtn.Text = "Add";
            addBtn.UseVisualStyleBackColor = true;
            addBtn.Click += new System.EventHandler(this.addBtn_Click);
            // 
            // groupBox3
            // 
            groupBox3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            groupBox3.Controls.Add(algorithmCBX);
            groupBox3.Controls.Add(label5);
            groupBox3.Controls.Add(benchmarkCB);
            groupBox3.Location = new System.Drawing.Point(14, 167);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(345, 45);
            groupBox3.TabIndex = 3;
            groupBox3.TabStop = false;
            groupBox3.Text = "Special";
            // 
            // algorithmCBX
            // 
            algorithmCBX.DisplayMember = "Generic";
            algorithmCBX.FormattingEnabled = true;
            algorithmCBX.Location = new System.Drawing.Point(75, 14);
            algorithmCBX.Name = "algorithmCBX";
            algorithmCBX.Size = new System.Drawing.Size(121, 21);
            algorithmCBX.TabIndex = 4;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(22, 19);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(47, 13);
            label5.TabIndex = 3;
            label5.Text = "Product:";
            // 
            // benchmarkCB
            // 
            benchmarkCB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            benchmarkCB.AutoSize = true;
            benchmarkCB.Location = new System.Drawing.Point(220, 18);
            benchmarkCB.Name = "benchmarkCB";
            benchmarkCB.Size = new System.Drawing.Size(107, 17);
            benchmarkCB.TabIndex = 2;
            benchmarkCB.Text = "Benchmark filters";
            benchmarkCB.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            groupBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            groupBox2.Controls.Add(optAutCB);
            groupBox2.Controls.Add(optExprCB);
            groupBox2.Controls.Add(validityRB);
            groupBox2.Controls.Add(satisfiabiltyRB);
            groupBox2.Controls.Add(expressionTB);
            groupBox2.Controls.Add(label4);
            groupBox2.Location = new System.Drawing.Point(14, 12);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(345, 98);
            groupBox2.TabIndex = 1;
            groupBox2.TabStop = false;
            groupBox2.Text = "Specification";
            // 
            // optAutCB
            // 
            optAutCB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            optAutCB.AutoSize = true;
            optAutCB.Checked = true;
            optAutCB.CheckState = System.Windows.Forms.CheckState.Checked;
            optAutCB.Location = new System.Drawing.Point(220, 70);
            optAutCB.Name = "optAutCB";
            optAutCB.Size = new System.Drawing.Size(119, 17);
            optAutCB.TabIndex = 5;
            optAutCB.Text = "Optimize automaton";
            optAutCB.UseVisualStyleBackColor = true;
            // 
            // optExprCB
            // 
            optExprCB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            optExprCB.AutoSize = true;
            optExprCB.Checked = true;
            optExprCB.CheckState = System.Windows.Forms.CheckState.Checked;
            optExprCB.Location = new System.Drawing.Point(220, 47);
            optExprCB.Name = "optExprCB";
            optExprCB.Size = new System.Drawing.Size(119, 17);
            optExprCB.TabIndex = 4;
            optExprCB.Text = "Optimize expression";
            optExprCB.UseVisualStyleBackColor = true;
            // 
            // validityRB
            // 
            validityRB.AutoSize = true;
            validityRB.Checked = true;
            validityRB.Location = new System.Drawing.Point(75, 69);
            validityRB.Name = "validityRB";
            validityRB.Size = new System.Drawing.Size(58, 17);
            validityRB.TabIndex = 3;
            validityRB.TabStop = true;
            validityRB.Text = "Validity";
            validityRB.UseVisualStyleBackColor = true;
            // 
            // satisfiabiltyRB
            // 
            satisfiabiltyRB.AutoSize = true;
            satisfiabiltyRB.Location = new System.Drawing.Point(75, 46);
            satisfiabiltyRB.Name = "satisfiabiltyRB";
            satisfiabiltyRB.Size = new System.Drawing.Size(79, 17);
            satisfiabiltyRB.TabIndex = 2;
            satisfiabiltyRB.Text = "Satisfiability";
            satisfiabiltyRB.UseVisualStyleBackColor = true;
            // 
            // expressionTB
            // 
            expressionTB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            expressionTB.Location = new System.Drawing.Point(75, 20);
            expressionTB.Name = "expressionTB";
            expressionTB.Size = new System.Drawing.Size(264, 20);
            expressionTB.TabIndex = 1;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(8, 23);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(61, 13);
            label4.TabIndex = 0;
            label4.Text = "Specification:";
            // 
            // runBtn
            // 
            runBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            runBtn.Location = new System.Drawing.Point(295, 218);
            runBtn.Name = "runBtn";
            runBtn.Size = new System.Drawing.Size(64, 23);
            runBtn.TabIndex = 0;
            runBtn.Text = "Run";
            runBtn.UseVisualStyleBackColor = true;
            runBtn.Click += new System.EventHandler(this.runBtn_Click);
            // 
            // groupBox1
            // 
            groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            groupBox1.Controls.Add(saveCB);
            groupBox1.Controls.Add(printCB);
            groupBox1.Location = new System.Drawing.Point(14, 116);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(345, 45);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Profiling";
            // 
            // saveCB
            // 
            saveCB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            saveCB.AutoSize = true;
            saveCB.Checked = true;
            saveCB.CheckState = System.Windows.Forms.CheckState.Checked;
            saveCB.Location = new System.Drawing.Point(220, 19);
            saveCB.Name = "saveCB";
            saveCB.Size = new System.Drawing.Size(79, 17);
            saveCB.TabIndex = 2;
            saveCB.Text = "Save to file";
            saveCB.UseVisualStyleBackColor = true;
            // 
            // printCB
            // 
            printCB.AutoSize = true;
            printCB.Location = new System.Drawing.Point(75, 19);
            printCB.Name = "printCB";
            printCB.Size = new System.Drawing.Size(99, 17);
            printCB.TabIndex = 1;
            printCB.Text = "Print to console";
            printCB.UseVisualStyleBackColor = true;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { removeMenuItem, clearMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(139, 48);
            contextMenuStrip1.Text = "Choose the folder you would like your results to be placed.";
            contextMenuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip1_ItemClicked);
            // 
            // removeMenuItem
            // 
            removeMenuItem.Name = "removeMenuItem";
            removeMenuItem.Size = new System.Drawing.Size(138, 22);
            removeMenuItem.Text = "Remove last";
            // 
            // clearMenuItem
            // 
            clearMenuItem.Name = "clearMenuItem";
            clearMenuItem.Size = new System.Drawing.Size(138, 22);
            clearMenuItem.Text = "Clear";
            // 
            // saveFileDialog1
            // 
            saveFileDialog1.DefaultExt = "cpg";
            saveFileDialog1.FileName = "MyCampaign.cpg";
            saveFileDialog1.Filter = "PDN measurement campaign|*.cpg|All files|*.*";
            saveFileDialog1.Title = "Save campaign";
            // 
            // openFileDialog1
            // 
            openFileDialog1.DefaultExt = "cpg";
            openFileDialog1.Filter = "PDN measurement campaign|*.cpg|All files|*.*";
            openFileDialog1.Title = "Open campaign";
            // 
            // MeasurementCampaignForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(634, 355);
            Controls.Add(tableLayoutPanel1);
            Name = "MeasurementCampaignForm";
            Text = "Campaign editor";
            tableLayoutPanel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)timeoutNUD).EndInit();
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            groupBox4.ResumeLayout(false);
            groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)timesNUD).EndInit();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox modelTB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox folderTB;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button runBtn;
        private System.Windows.Forms.TextBox emailTB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button addBtn;
        private System.Windows.Forms.Button loadBtn;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox optAutCB;
        private System.Windows.Forms.CheckBox optExprCB;
        private System.Windows.Forms.RadioButton validityRB;
        private System.Windows.Forms.RadioButton satisfiabiltyRB;
        private System.Windows.Forms.TextBox expressionTB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox saveCB;
        private System.Windows.Forms.CheckBox printCB;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox benchmarkCB;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TextBox scriptTB;
        private System.Windows.Forms.Button browseBtn;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.CheckBox createSubfolderCB;
        private System.Windows.Forms.Button saveBtn;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem clearMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.NumericUpDown timesNUD;
        private System.Windows.Forms.NumericUpDown timeoutNUD;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox algorithmCBX;
    }
}
