/*
 * Runs the invariant analysis window. Each function added through AddFunction gets the shared
 * AnalysisMaster and a start button, and the master writes its task rows into dgTasks. A
 * one-second timer asks every added function to refresh its elapsed time. The stop link of a row
 * reaches its function through the cell's Tag. The two export buttons forward to the owning
 * AdjacencyAnalysis, so Parent must be set before either is clicked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AdjacencyAnalysisModule
{
    /// <summary>
    /// The window of the invariant analysis: one button per analysis function, a grid of the
    /// running tasks (name, elapsed time, progress, stop link) and the matrix export buttons.
    /// </summary>
    public class AnalysisForm : Form
    {
        private AnalysisMaster master;
        /// <summary>
        /// Only functions in this list get RefreshTime calls from the timer, so a function must
        /// come in through AddFunction to have its time updated.
        /// </summary>
        private List<AnalysisFunction> functions = new List<AnalysisFunction>();

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel flpFunctions;
        private GroupBox gbFunctions;
        private GroupBox gbTasks;
        private DataGridView dgTasks;
        private DataGridViewTextBoxColumn NameColumn;
        private DataGridViewTextBoxColumn TimeColumn;
        private DataGridViewTextBoxColumn ProgressColumn;
        private DataGridViewLinkColumn StopColumn;
        private Button btnSaveMatrix;
        private Button btnSaveMMLMatrix;
        private Button btnClose;
        private Timer tmRefresh;

        /// <summary>
        /// The analysis this window belongs to (not a Windows Forms parent).
        /// </summary>
        public new AdjacencyAnalysis Parent
        {
            get;
            set;
        }

        public AnalysisForm()
        {
            InitializeComponent();
            // Created after InitializeComponent because the master is handed dgTasks, which exists
            // only from then on.
            master = new AnalysisMaster();
            master.StatusGrid = dgTasks;
            master.AnalysisForm = this;
            master.RefreshProgress = true;
        }

        /// <summary>
        /// Registers an analysis function and puts its start button on the form.
        /// </summary>
        public void AddFunction(AnalysisFunction f)
        {
            f.AnalysisMaster = master;
            // The buttons are 300 by 30 pixels in a top-down panel that scrolls instead of
            // wrapping.
            f.AddButton(flpFunctions, 300, 30);
            functions.Add(f);
        }

        /// <summary>
        /// A new window for the result of one run.
        /// </summary>
        public InfoForm CreateInfoForm()
        {
            return new InfoForm();
        }

        private void dgTasks_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks have RowIndex -1, and clicks outside the stop column stop nothing; a
            // stop cell whose Tag is not an AnalysisFunction is ignored.
            if (e.RowIndex < 0 || e.ColumnIndex != StopColumn.Index)
                return;
            AnalysisFunction f = dgTasks.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as AnalysisFunction;
            if (f != null)
                f.StopTask();
        }

        private void tmRefresh_Tick(object sender, EventArgs e)
        {
            foreach (AnalysisFunction f in functions)
                f.RefreshTime();
        }

        private void btnSaveMatrix_Click(object sender, EventArgs e)
        {
            Parent.SaveAdjacencyMatrix();
        }

        private void btnSaveMMLMatrix_Click(object sender, EventArgs e)
        {
            Parent.SaveMMLAdjacencyMatrixAsk();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The elapsed times tick only while the window is shown.
            tmRefresh.Start();
        }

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
            this.components = new System.ComponentModel.Container();
            this.gbFunctions = new System.Windows.Forms.GroupBox();
            this.flpFunctions = new System.Windows.Forms.FlowLayoutPanel();
            this.gbTasks = new System.Windows.Forms.GroupBox();
            this.dgTasks = new System.Windows.Forms.DataGridView();
            this.NameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ProgressColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StopColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.btnSaveMatrix = new System.Windows.Forms.Button();
            this.btnSaveMMLMatrix = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.tmRefresh = new System.Windows.Forms.Timer(this.components);
            this.gbFunctions.SuspendLayout();
            this.gbTasks.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgTasks)).BeginInit();
            this.SuspendLayout();
            // 
            // gbFunctions
            // 
            this.gbFunctions.Controls.Add(this.flpFunctions);
            this.gbFunctions.Location = new System.Drawing.Point(12, 12);
            this.gbFunctions.Name = "gbFunctions";
            this.gbFunctions.Size = new System.Drawing.Size(330, 250);
            this.gbFunctions.TabStop = false;
            this.gbFunctions.Text = "Analysis functions";
            // 
            // flpFunctions
            // 
            this.flpFunctions.AutoScroll = true;
            this.flpFunctions.Location = new System.Drawing.Point(6, 19);
            this.flpFunctions.Size = new System.Drawing.Size(318, 225);
            this.flpFunctions.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpFunctions.Name = "flpFunctions";
            this.flpFunctions.WrapContents = false;
            // 
            // gbTasks
            // 
            this.gbTasks.Controls.Add(this.dgTasks);
            this.gbTasks.Location = new System.Drawing.Point(352, 12);
            this.gbTasks.Name = "gbTasks";
            this.gbTasks.Size = new System.Drawing.Size(420, 250);
            this.gbTasks.TabStop = false;
            this.gbTasks.Text = "Running tasks";
            // 
            // dgTasks
            // 
            this.dgTasks.AllowUserToAddRows = false;
            this.dgTasks.AllowUserToDeleteRows = false;
            this.dgTasks.ReadOnly = true;
            this.dgTasks.RowHeadersVisible = false;
            this.dgTasks.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.NameColumn,
            this.TimeColumn,
            this.ProgressColumn,
            this.StopColumn});
            this.dgTasks.Location = new System.Drawing.Point(6, 19);
            this.dgTasks.Size = new System.Drawing.Size(408, 225);
            this.dgTasks.Name = "dgTasks";
            this.dgTasks.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgTasks_CellContentClick);
            // 
            // NameColumn
            // 
            this.NameColumn.HeaderText = "Task";
            this.NameColumn.Name = "NameColumn";
            this.NameColumn.Width = 200;
            // 
            // TimeColumn
            // 
            this.TimeColumn.HeaderText = "Time";
            this.TimeColumn.Name = "TimeColumn";
            this.TimeColumn.Width = 70;
            // 
            // ProgressColumn
            // 
            this.ProgressColumn.HeaderText = "Progress";
            this.ProgressColumn.Name = "ProgressColumn";
            this.ProgressColumn.Width = 70;
            // 
            // StopColumn
            // 
            this.StopColumn.HeaderText = "";
            this.StopColumn.Name = "StopColumn";
            this.StopColumn.Width = 60;
            // 
            // btnSaveMatrix
            // 
            this.btnSaveMatrix.Location = new System.Drawing.Point(12, 275);
            this.btnSaveMatrix.Name = "btnSaveMatrix";
            this.btnSaveMatrix.Size = new System.Drawing.Size(200, 27);
            this.btnSaveMatrix.Text = "Save adjacency matrix...";
            this.btnSaveMatrix.Click += new System.EventHandler(this.btnSaveMatrix_Click);
            // 
            // btnSaveMMLMatrix
            // 
            this.btnSaveMMLMatrix.Location = new System.Drawing.Point(222, 275);
            this.btnSaveMMLMatrix.Name = "btnSaveMMLMatrix";
            this.btnSaveMMLMatrix.Size = new System.Drawing.Size(240, 27);
            this.btnSaveMMLMatrix.Text = "Save adjacency matrix as MathML...";
            this.btnSaveMMLMatrix.Click += new System.EventHandler(this.btnSaveMMLMatrix_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(672, 275);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 27);
            this.btnClose.Text = "Close";
            // 
            // tmRefresh
            // 
            this.tmRefresh.Interval = 1000;
            this.tmRefresh.Tick += new System.EventHandler(this.tmRefresh_Tick);
            // 
            // AnalysisForm
            // 
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(784, 314);
            this.Controls.Add(this.gbFunctions);
            this.Controls.Add(this.gbTasks);
            this.Controls.Add(this.btnSaveMatrix);
            this.Controls.Add(this.btnSaveMMLMatrix);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AnalysisForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Invariant analysis";
            this.gbFunctions.ResumeLayout(false);
            this.gbTasks.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgTasks)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
