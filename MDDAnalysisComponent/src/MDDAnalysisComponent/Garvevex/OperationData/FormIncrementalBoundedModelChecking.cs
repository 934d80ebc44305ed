/*
 * Shows a modal dialog that collects settings for incremental bounded model checking of a Petri
 * net and packs them into an IncrementalBoundadSaturationDescriptor. On load it restores the
 * values last confirmed with OK from static fields, so each opening starts where the previous one
 * ended. The CTL expression can only be set through the editor button, and OK stays disabled while
 * it is blank. Clicking OK maps each combo box caption to an enum value, saves the state, attaches
 * the net and sets DialogResult.OK, after which callers read Descriptor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public class FormIncrementalBoundedModelChecking : Form
    {
        /// <summary>
        /// Net handed to the CTL editor and attached to the descriptor on OK.
        /// </summary>
        PetriNet pn;

        private IContainer components;
        private NumericUpDown nudBound;
        private Button btnOK;
        private ComboBox cbTruncMethod;
        private ComboBox cbLevelingMethod;
        private Label lblBound;
        private Label lblTruncateMethod;
        private Label lblLevelingMethod;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private NumericUpDown nudIncrement;
        private Label label2;
        private Label label3;
        private ComboBox cbExpectedResult;
        private FlowLayoutPanel flowLayoutPanel1;
        private TextBox tbCTLExpression;
        private Button btnCTLEditor;
        private Label label4;
        private ComboBox cbNextState;

        public FormIncrementalBoundedModelChecking(PetriNet pn)
        {
            InitializeComponent();
            this.pn = pn;
        }

        /// <summary>
        /// Stays null unless OK is clicked; only btnOK_Click sets it.
        /// </summary>
        public IncrementalBoundadSaturationDescriptor Descriptor { get; private set; }

        /// <summary>
        /// Each index selects by position in the item lists built in InitializeComponent; for
        /// example lastLevelingIndex 2 selects "Manual" and lastNextStateIndex 1 selects "MDD2K
        /// (restarting)". The saved numbers must lie within 1 to 100000, or NumericUpDown rejects
        /// them.
        /// </summary>
        private void FormBSSGSettings_Load(object sender, EventArgs e)
        {
            this.nudBound.Value = lastInitialBound;
            this.nudIncrement.Value = lastIncrement;
            this.cbTruncMethod.SelectedIndex = lastTruncateIndex;
            this.cbLevelingMethod.SelectedIndex = lastLevelingIndex;
            this.cbNextState.SelectedIndex = lastNextStateIndex;
            this.tbCTLExpression.Text = lastCTLExpression;
            this.cbExpectedResult.SelectedIndex = lastExpectedResultIndex;

            // The designer starts OK disabled, so a restored non-blank expression needs this call
            // to enable it.
            RefreshOKButtonState();
        }

        private void RefreshOKButtonState()
        {
            this.btnOK.Enabled = !String.IsNullOrWhiteSpace(tbCTLExpression.Text);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            IncrementalBoundadSaturationDescriptor descriptor = new IncrementalBoundadSaturationDescriptor();

            // "true" contains "rue" and "false" does not, so the chosen item becomes the matching
            // bool.
            descriptor.ExpectedResult = this.cbExpectedResult.SelectedItem.ToString().Contains("rue");
            descriptor.Expression = this.tbCTLExpression.Text;
            descriptor.Increment = (int)this.nudIncrement.Value;
            descriptor.InitialBound = (int)this.nudBound.Value;

            // Each case must match an item string exactly; renaming an item without its case falls
            // through to default and throws.
            switch (cbLevelingMethod.SelectedItem.ToString())
            {
                case "P-invariants":
                    descriptor.LevelingMethod = LevelDecompositionMode.PInvariants;
                    break;
                case "Smart heuristic":
                    descriptor.LevelingMethod = LevelDecompositionMode.Heuristic;
                    break;
                case "Manual":
                    descriptor.LevelingMethod = LevelDecompositionMode.Manual;
                    break;
                case "Every 1":
                    descriptor.LevelingMethod = LevelDecompositionMode.Every1;
                    break;
                case "Every 3":
                    descriptor.LevelingMethod = LevelDecompositionMode.Every3;
                    break;
                case "Every 4":
                    descriptor.LevelingMethod = LevelDecompositionMode.Every4;
                    break;
                default:
                    throw new NotImplementedException("Not implemented case.");
            }

            switch (cbTruncMethod.SelectedItem.ToString())
            {
                case "Approximate":
                    descriptor.TruncateMethod = EDDBoundedSaturationData.TruncateMethod.TruncateApprox;
                    break;
                case "Exact":
                    descriptor.TruncateMethod = EDDBoundedSaturationData.TruncateMethod.TruncateExact;
                    break;
                default:
                    throw new NotImplementedException("Not implemented case.");
            }

            switch (cbNextState.SelectedItem.ToString())
            {
                case "Kronecker":
                    descriptor.NextStateStorageType = IncrementalBoundadSaturationDescriptor.NextStateStorage.Kronecker;
                    break;
                case "MDD2K (restarting)":
                    descriptor.NextStateStorageType = IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2K;
                    break;
                case "MDD2K (continuing)":
                    descriptor.NextStateStorageType = IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2KContinuing;
                    break;
                default:
                    throw new NotImplementedException("Not implemented case.");
            }

            // Runs only after all three mappings succeed, so a throwing case leaves the previously
            // saved settings in place.
            SaveState();

            descriptor.PetriNet = pn;
            this.Descriptor = descriptor;
            // Setting DialogResult on a modal form closes it and returns this value from
            // ShowDialog.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Shared by every instance for the life of the process; the defaults equal the designer's
        /// initial values.
        /// </summary>
        static decimal lastInitialBound = 10;
        static decimal lastIncrement = 5;
        static int lastTruncateIndex = 0;
        static int lastLevelingIndex = 2;
        static int lastNextStateIndex = 1;
        static string lastCTLExpression = "";
        static int lastExpectedResultIndex = 0;

        private void SaveState()
        {
            lastInitialBound = this.nudBound.Value;
            lastIncrement = this.nudIncrement.Value;
            lastTruncateIndex = this.cbTruncMethod.SelectedIndex;
            lastLevelingIndex = this.cbLevelingMethod.SelectedIndex;
            lastNextStateIndex = this.cbNextState.SelectedIndex;
            lastCTLExpression = this.tbCTLExpression.Text;
            lastExpectedResultIndex = this.cbExpectedResult.SelectedIndex;
        }

        private void btnCTLEditor_Click(object sender, EventArgs e)
        {
            // The editor starts from the current text, and its result replaces the text before OK
            // is re-evaluated.
            tbCTLExpression.Text = MDDModelChecking.GetCTLExpressionFromGUI(pn, this, tbCTLExpression.Text);
            RefreshOKButtonState();
        }

        /// <summary>
        /// Only locks the input; its current value is still copied into the descriptor on OK.
        /// </summary>
        public void DisableInitialBound()
        {
            this.nudBound.Enabled = false;
        }

        public void DisableIncrement()
        {
            this.nudIncrement.Enabled = false;
        }

        public void DisableTruncateMethod()
        {
            this.cbTruncMethod.Enabled = false;
        }

        public void DisableNextStateStorage()
        {
            this.cbNextState.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places each label in column 0 and its input in column 1 of rows 1 to 7, with OK in row
        /// 8. The item strings here are what the OK switches compare and what the saved indexes
        /// point at. The expression box is read-only and disabled, so the editor button is the only
        /// way to fill it.
        /// </summary>
        private void InitializeComponent()
        {
            this.nudBound = new NumericUpDown();
            this.btnOK = new Button();
            this.cbTruncMethod = new ComboBox();
            this.cbLevelingMethod = new ComboBox();
            this.lblBound = new Label();
            this.lblTruncateMethod = new Label();
            this.lblLevelingMethod = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.nudIncrement = new NumericUpDown();
            this.label2 = new Label();
            this.label3 = new Label();
            this.cbExpectedResult = new ComboBox();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.tbCTLExpression = new TextBox();
            this.btnCTLEditor = new Button();
            this.label4 = new Label();
            this.cbNextState = new ComboBox();
            ((ISupportInitialize)this.nudBound).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)this.nudIncrement).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // nudBound
            // 
            this.nudBound.Location = new Point(159, 23);
            this.nudBound.Maximum = 100000;
            this.nudBound.Minimum = 1;
            this.nudBound.Name = "nudBound";
            this.nudBound.Size = new Size(120, 20);
            this.nudBound.TabIndex = 0;
            this.nudBound.Value = 10;
            // 
            // btnOK
            // 
            this.btnOK.Enabled = false;
            this.btnOK.Location = new Point(159, 303);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // cbTruncMethod
            // 
            this.cbTruncMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbTruncMethod.FormattingEnabled = true;
            this.cbTruncMethod.Items.AddRange(new object[] { "Approximate", "Exact" });
            this.cbTruncMethod.Location = new Point(159, 103);
            this.cbTruncMethod.Name = "cbTruncMethod";
            this.cbTruncMethod.Size = new Size(121, 21);
            this.cbTruncMethod.TabIndex = 2;
            // 
            // cbLevelingMethod
            // 
            this.cbLevelingMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbLevelingMethod.FormattingEnabled = true;
            this.cbLevelingMethod.Items.AddRange(new object[] { "P-invariants", "Smart heuristic", "Manual", "Every 1", "Every 3", "Every 4" });
            this.cbLevelingMethod.Location = new Point(159, 143);
            this.cbLevelingMethod.Name = "cbLevelingMethod";
            this.cbLevelingMethod.Size = new Size(121, 21);
            this.cbLevelingMethod.TabIndex = 3;
            // 
            // lblBound
            // 
            this.lblBound.AutoSize = true;
            this.lblBound.Location = new Point(3, 27);
            this.lblBound.Margin = new Padding(3, 7, 3, 0);
            this.lblBound.Name = "lblBound";
            this.lblBound.Size = new Size(67, 13);
            this.lblBound.TabIndex = 4;
            this.lblBound.Text = "Initial bound:";
            // 
            // lblTruncateMethod
            // 
            this.lblTruncateMethod.AutoSize = true;
            this.lblTruncateMethod.Location = new Point(3, 107);
            this.lblTruncateMethod.Margin = new Padding(3, 7, 3, 0);
            this.lblTruncateMethod.Name = "lblTruncateMethod";
            this.lblTruncateMethod.Size = new Size(91, 13);
            this.lblTruncateMethod.TabIndex = 5;
            this.lblTruncateMethod.Text = "Truncate method:";
            // 
            // lblLevelingMethod
            // 
            this.lblLevelingMethod.AutoSize = true;
            this.lblLevelingMethod.Location = new Point(3, 147);
            this.lblLevelingMethod.Margin = new Padding(3, 7, 3, 0);
            this.lblLevelingMethod.Name = "lblLevelingMethod";
            this.lblLevelingMethod.Size = new Size(145, 13);
            this.lblLevelingMethod.TabIndex = 6;
            this.lblLevelingMethod.Text = "Level decomposition method:";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40.8377F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 59.1623F));
            this.tableLayoutPanel1.Controls.Add(this.lblBound, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cbLevelingMethod, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.lblLevelingMethod, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.cbTruncMethod, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblTruncateMethod, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.nudBound, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnOK, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.nudIncrement, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.cbExpectedResult, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.cbNextState, 1, 5);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 10;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 8F));
            this.tableLayoutPanel1.Size = new Size(382, 332);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 67);
            this.label1.Margin = new Padding(3, 7, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(57, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Increment:";
            // 
            // nudIncrement
            // 
            this.nudIncrement.Location = new Point(159, 63);
            this.nudIncrement.Maximum = 100000;
            this.nudIncrement.Minimum = 1;
            this.nudIncrement.Name = "nudIncrement";
            this.nudIncrement.Size = new Size(120, 20);
            this.nudIncrement.TabIndex = 0;
            this.nudIncrement.Value = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(3, 227);
            this.label2.Margin = new Padding(3, 7, 3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(128, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "CTL expression to check:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(3, 267);
            this.label3.Margin = new Padding(3, 7, 3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(83, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Expected result:";
            // 
            // cbExpectedResult
            // 
            this.cbExpectedResult.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbExpectedResult.FormattingEnabled = true;
            this.cbExpectedResult.Items.AddRange(new object[] { "true", "false" });
            this.cbExpectedResult.Location = new Point(159, 263);
            this.cbExpectedResult.Name = "cbExpectedResult";
            this.cbExpectedResult.Size = new Size(121, 21);
            this.cbExpectedResult.TabIndex = 3;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.tbCTLExpression);
            this.flowLayoutPanel1.Controls.Add(this.btnCTLEditor);
            this.flowLayoutPanel1.Dock = DockStyle.Fill;
            this.flowLayoutPanel1.Location = new Point(159, 223);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(220, 34);
            this.flowLayoutPanel1.TabIndex = 7;
            // 
            // tbCTLExpression
            // 
            this.tbCTLExpression.Enabled = false;
            this.tbCTLExpression.Location = new Point(3, 3);
            this.tbCTLExpression.Name = "tbCTLExpression";
            this.tbCTLExpression.ReadOnly = true;
            this.tbCTLExpression.Size = new Size(180, 20);
            this.tbCTLExpression.TabIndex = 0;
            // 
            // btnCTLEditor
            // 
            this.btnCTLEditor.Location = new Point(189, 3);
            this.btnCTLEditor.Name = "btnCTLEditor";
            this.btnCTLEditor.Size = new Size(23, 23);
            this.btnCTLEditor.TabIndex = 1;
            this.btnCTLEditor.Text = "...";
            this.btnCTLEditor.UseVisualStyleBackColor = true;
            this.btnCTLEditor.Click += new EventHandler(this.btnCTLEditor_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(3, 187);
            this.label4.Margin = new Padding(3, 7, 3, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(134, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Next-state storage method:";
            // 
            // cbNextState
            // 
            this.cbNextState.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbNextState.FormattingEnabled = true;
            this.cbNextState.Items.AddRange(new object[] { "Kronecker", "MDD2K (restarting)", "MDD2K (continuing)" });
            this.cbNextState.Location = new Point(159, 183);
            this.cbNextState.Name = "cbNextState";
            this.cbNextState.Size = new Size(121, 21);
            this.cbNextState.TabIndex = 8;
            // 
            // FormIncrementalBoundedModelChecking
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(382, 332);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormIncrementalBoundedModelChecking";
            this.Text = "Bounded model checking";
            this.Load += new EventHandler(this.FormBSSGSettings_Load);
            ((ISupportInitialize)this.nudBound).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)this.nudIncrement).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
