using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AggregatedNetAnalysis
{
    partial class FormPNAnalysis
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Label lblTitle;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private Button btnInvariantAnalysis;
        private Button btnShowGeneralProperties;
        private Button btnBoundedSaturationCtlMDD2K;
        private Button btnUnboundedSaturationCtlMDD2K;
        private Button btnHybMcLTL;
        private Button btnCompactingBoundedSaturationCtlMDD2K;
        private GroupBox groupBox4;
        private Button btnCegarReachBfs;
        private Button btnCegarReachNew;
        private Button btnCegarReachHybrid;
        private GroupBox groupBox5;
        private Button btnMTFF;
        private Button btnStochasticAnalysis;
        private Button btnRewardSensitivitySettings;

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
            var resources = new ComponentResourceManager(typeof(FormPNAnalysis));

            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.lblTitle = new Label();
            this.groupBox1 = new GroupBox();
            this.btnInvariantAnalysis = new Button();
            this.btnShowGeneralProperties = new Button();
            this.groupBox2 = new GroupBox();
            this.btnCompactingBoundedSaturationCtlMDD2K = new Button();
            this.btnBoundedSaturationCtlMDD2K = new Button();
            this.btnUnboundedSaturationCtlMDD2K = new Button();
            this.groupBox3 = new GroupBox();
            this.btnHybMcLTL = new Button();
            this.groupBox4 = new GroupBox();
            this.btnCegarReachNew = new Button();
            this.btnCegarReachHybrid = new Button();
            this.btnCegarReachBfs = new Button();
            this.groupBox5 = new GroupBox();
            this.btnMTFF = new Button();
            this.btnStochasticAnalysis = new Button();
            this.btnRewardSensitivitySettings = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((AnchorStyles)((((AnchorStyles.Top
            | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblTitle, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.groupBox2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.groupBox3, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.groupBox4, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.groupBox5, 0, 5);
            this.tableLayoutPanel1.Location = new Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 120F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 75F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 120F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(387, 583);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new Font("Segoe UI Light", 14F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = Color.DodgerBlue;
            this.lblTitle.Location = new Point(3, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(173, 25);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Analysis of Net {0}";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnInvariantAnalysis);
            this.groupBox1.Controls.Add(this.btnShowGeneralProperties);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new Point(3, 53);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(381, 94);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Petri Net Properties";
            // 
            // btnInvariantAnalysis
            // 
            this.btnInvariantAnalysis.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnInvariantAnalysis.BackColor = Color.LightSkyBlue;
            this.btnInvariantAnalysis.FlatStyle = FlatStyle.Flat;
            this.btnInvariantAnalysis.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnInvariantAnalysis.Location = new Point(6, 48);
            this.btnInvariantAnalysis.Name = "btnInvariantAnalysis";
            this.btnInvariantAnalysis.Size = new Size(369, 23);
            this.btnInvariantAnalysis.TabIndex = 2;
            this.btnInvariantAnalysis.Text = "Petri Net Invariants";
            this.btnInvariantAnalysis.UseVisualStyleBackColor = false;
            this.btnInvariantAnalysis.Click += new System.EventHandler(this.btnInvariantAnalysis_Click);
            // 
            // btnShowGeneralProperties
            // 
            this.btnShowGeneralProperties.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnShowGeneralProperties.BackColor = Color.LightSkyBlue;
            this.btnShowGeneralProperties.FlatStyle = FlatStyle.Flat;
            this.btnShowGeneralProperties.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnShowGeneralProperties.Location = new Point(6, 19);
            this.btnShowGeneralProperties.Name = "btnShowGeneralProperties";
            this.btnShowGeneralProperties.Size = new Size(369, 23);
            this.btnShowGeneralProperties.TabIndex = 1;
            this.btnShowGeneralProperties.Text = "Show General Properties for Simple Nets";
            this.btnShowGeneralProperties.UseVisualStyleBackColor = false;
            this.btnShowGeneralProperties.Click += new System.EventHandler(this.btnShowGeneralProperties_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.AutoSize = true;
            this.groupBox2.Controls.Add(this.btnCompactingBoundedSaturationCtlMDD2K);
            this.groupBox2.Controls.Add(this.btnBoundedSaturationCtlMDD2K);
            this.groupBox2.Controls.Add(this.btnUnboundedSaturationCtlMDD2K);
            this.groupBox2.Dock = DockStyle.Fill;
            this.groupBox2.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.Location = new Point(3, 153);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(381, 114);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "CTL Model Checking";
            // 
            // btnCompactingBoundedSaturationCtlMDD2K
            // 
            this.btnCompactingBoundedSaturationCtlMDD2K.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnCompactingBoundedSaturationCtlMDD2K.BackColor = Color.LightSkyBlue;
            this.btnCompactingBoundedSaturationCtlMDD2K.FlatStyle = FlatStyle.Flat;
            this.btnCompactingBoundedSaturationCtlMDD2K.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnCompactingBoundedSaturationCtlMDD2K.Location = new Point(6, 76);
            this.btnCompactingBoundedSaturationCtlMDD2K.Name = "btnCompactingBoundedSaturationCtlMDD2K";
            this.btnCompactingBoundedSaturationCtlMDD2K.Size = new Size(369, 23);
            this.btnCompactingBoundedSaturationCtlMDD2K.TabIndex = 5;
            this.btnCompactingBoundedSaturationCtlMDD2K.Text = "Compacting Bounded Saturation CTL (MDD2K, ConsSat)";
            this.btnCompactingBoundedSaturationCtlMDD2K.UseVisualStyleBackColor = false;
            this.btnCompactingBoundedSaturationCtlMDD2K.Click += new System.EventHandler(this.btnCompactingBoundedSaturationCtlMDD2K_Click);
            // 
            // btnBoundedSaturationCtlMDD2K
            // 
            this.btnBoundedSaturationCtlMDD2K.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnBoundedSaturationCtlMDD2K.BackColor = Color.LightSkyBlue;
            this.btnBoundedSaturationCtlMDD2K.FlatStyle = FlatStyle.Flat;
            this.btnBoundedSaturationCtlMDD2K.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnBoundedSaturationCtlMDD2K.Location = new Point(6, 48);
            this.btnBoundedSaturationCtlMDD2K.Name = "btnBoundedSaturationCtlMDD2K";
            this.btnBoundedSaturationCtlMDD2K.Size = new Size(369, 23);
            this.btnBoundedSaturationCtlMDD2K.TabIndex = 4;
            this.btnBoundedSaturationCtlMDD2K.Text = "Bounded Saturation CTL (MDD2K, ConsSat)";
            this.btnBoundedSaturationCtlMDD2K.UseVisualStyleBackColor = false;
            this.btnBoundedSaturationCtlMDD2K.Click += new System.EventHandler(this.btnBoundedSaturationCtlMDD2K_Click);
            // 
            // btnUnboundedSaturationCtlMDD2K
            // 
            this.btnUnboundedSaturationCtlMDD2K.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnUnboundedSaturationCtlMDD2K.BackColor = Color.LightSkyBlue;
            this.btnUnboundedSaturationCtlMDD2K.FlatStyle = FlatStyle.Flat;
            this.btnUnboundedSaturationCtlMDD2K.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnUnboundedSaturationCtlMDD2K.Location = new Point(6, 19);
            this.btnUnboundedSaturationCtlMDD2K.Name = "btnUnboundedSaturationCtlMDD2K";
            this.btnUnboundedSaturationCtlMDD2K.Size = new Size(369, 23);
            this.btnUnboundedSaturationCtlMDD2K.TabIndex = 3;
            this.btnUnboundedSaturationCtlMDD2K.Text = "Unbounded Saturation CTL (MDD2K)";
            this.btnUnboundedSaturationCtlMDD2K.UseVisualStyleBackColor = false;
            this.btnUnboundedSaturationCtlMDD2K.Click += new System.EventHandler(this.btnUnboundedSaturationCtlMDD2K_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.btnHybMcLTL);
            this.groupBox3.Dock = DockStyle.Fill;
            this.groupBox3.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.groupBox3.Location = new Point(3, 273);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(381, 69);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "LTL Model Checking";
            // 
            // btnHybMcLTL
            // 
            this.btnHybMcLTL.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnHybMcLTL.BackColor = Color.LightSkyBlue;
            this.btnHybMcLTL.FlatStyle = FlatStyle.Flat;
            this.btnHybMcLTL.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnHybMcLTL.Location = new Point(6, 19);
            this.btnHybMcLTL.Name = "btnHybMcLTL";
            this.btnHybMcLTL.Size = new Size(369, 23);
            this.btnHybMcLTL.TabIndex = 5;
            this.btnHybMcLTL.Text = "Hyb-MC LTL";
            this.btnHybMcLTL.UseVisualStyleBackColor = false;
            this.btnHybMcLTL.Click += new System.EventHandler(this.btnHybMcLTL_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btnCegarReachNew);
            this.groupBox4.Controls.Add(this.btnCegarReachHybrid);
            this.groupBox4.Controls.Add(this.btnCegarReachBfs);
            this.groupBox4.Dock = DockStyle.Fill;
            this.groupBox4.Location = new Point(3, 348);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new Size(381, 114);
            this.groupBox4.TabIndex = 4;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "CEGAR-based Reachability";
            // 
            // btnCegarReachNew
            // 
            this.btnCegarReachNew.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnCegarReachNew.BackColor = Color.LightSkyBlue;
            this.btnCegarReachNew.FlatStyle = FlatStyle.Flat;
            this.btnCegarReachNew.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnCegarReachNew.Location = new Point(5, 77);
            this.btnCegarReachNew.Name = "btnCegarReachNew";
            this.btnCegarReachNew.Size = new Size(369, 23);
            this.btnCegarReachNew.TabIndex = 8;
            this.btnCegarReachNew.Text = "CEGAR-based Reachability (DFS strategy)";
            this.btnCegarReachNew.UseVisualStyleBackColor = false;
            this.btnCegarReachNew.Click += new System.EventHandler(this.btnCegarReachNew_Click);
            // 
            // btnCegarReachHybrid
            // 
            this.btnCegarReachHybrid.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnCegarReachHybrid.BackColor = Color.LightSkyBlue;
            this.btnCegarReachHybrid.FlatStyle = FlatStyle.Flat;
            this.btnCegarReachHybrid.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnCegarReachHybrid.Location = new Point(5, 48);
            this.btnCegarReachHybrid.Name = "btnCegarReachHybrid";
            this.btnCegarReachHybrid.Size = new Size(369, 23);
            this.btnCegarReachHybrid.TabIndex = 7;
            this.btnCegarReachHybrid.Text = "CEGAR-based Reachability (Hybrid strategy)";
            this.btnCegarReachHybrid.UseVisualStyleBackColor = false;
            this.btnCegarReachHybrid.Enabled = false; // no Hybrid strategy (PDN_CEGAR_plugin.Hybrid.PluginForm) exists to open
            // 
            // btnCegarReachBfs
            // 
            this.btnCegarReachBfs.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnCegarReachBfs.BackColor = Color.LightSkyBlue;
            this.btnCegarReachBfs.FlatStyle = FlatStyle.Flat;
            this.btnCegarReachBfs.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnCegarReachBfs.Location = new Point(6, 19);
            this.btnCegarReachBfs.Name = "btnCegarReachBfs";
            this.btnCegarReachBfs.Size = new Size(369, 23);
            this.btnCegarReachBfs.TabIndex = 6;
            this.btnCegarReachBfs.Text = "CEGAR-based Reachability (BFS strategy)";
            this.btnCegarReachBfs.UseVisualStyleBackColor = false;
            this.btnCegarReachBfs.Click += new System.EventHandler(this.btnCegarReachBfs_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.btnMTFF);
            this.groupBox5.Controls.Add(this.btnStochasticAnalysis);
            this.groupBox5.Controls.Add(this.btnRewardSensitivitySettings);
            this.groupBox5.Dock = DockStyle.Fill;
            this.groupBox5.Location = new Point(3, 468);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new Size(381, 112);
            this.groupBox5.TabIndex = 5;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Stochastic Analysis";
            // 
            // btnMTFF
            // 
            this.btnMTFF.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnMTFF.BackColor = Color.LightSkyBlue;
            this.btnMTFF.FlatStyle = FlatStyle.Flat;
            this.btnMTFF.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnMTFF.Location = new Point(6, 77);
            this.btnMTFF.Name = "btnMTFF";
            this.btnMTFF.Size = new Size(369, 23);
            this.btnMTFF.TabIndex = 9;
            this.btnMTFF.Text = "Mean Time to First Failure";
            this.btnMTFF.UseVisualStyleBackColor = false;
            this.btnMTFF.Click += new System.EventHandler(this.btnMTFF_Click);
            // 
            // btnStochasticAnalysis
            // 
            this.btnStochasticAnalysis.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnStochasticAnalysis.BackColor = Color.LightSkyBlue;
            this.btnStochasticAnalysis.FlatStyle = FlatStyle.Flat;
            this.btnStochasticAnalysis.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnStochasticAnalysis.Location = new Point(6, 48);
            this.btnStochasticAnalysis.Name = "btnStochasticAnalysis";
            this.btnStochasticAnalysis.Size = new Size(369, 23);
            this.btnStochasticAnalysis.TabIndex = 8;
            this.btnStochasticAnalysis.Text = "Stochastic Analysis";
            this.btnStochasticAnalysis.UseVisualStyleBackColor = false;
            this.btnStochasticAnalysis.Click += new System.EventHandler(this.btnStochasticAnalysis_Click);
            // 
            // btnRewardSensitivitySettings
            // 
            this.btnRewardSensitivitySettings.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.btnRewardSensitivitySettings.BackColor = Color.LightSkyBlue;
            this.btnRewardSensitivitySettings.FlatStyle = FlatStyle.Flat;
            this.btnRewardSensitivitySettings.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnRewardSensitivitySettings.Location = new Point(6, 19);
            this.btnRewardSensitivitySettings.Name = "btnRewardSensitivitySettings";
            this.btnRewardSensitivitySettings.Size = new Size(369, 23);
            this.btnRewardSensitivitySettings.TabIndex = 7;
            this.btnRewardSensitivitySettings.Text = "Reward and Sensitivity Settings";
            this.btnRewardSensitivitySettings.UseVisualStyleBackColor = false;
            this.btnRewardSensitivitySettings.Click += new System.EventHandler(this.btnRewardSensitivitySettings_Click);
            // 
            // FormPNAnalysis
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(411, 607);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = SystemIcons.Application;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPNAnalysis";
            this.Text = "Petri Net Analysis";
            this.Load += new System.EventHandler(this.FormPNAnalysis_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
