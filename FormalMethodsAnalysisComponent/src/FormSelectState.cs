/*
 * Dialog for entering a state expression: OK and Cancel, also bound to Enter and Escape, close it
 * with their DialogResult, and Result then returns the text box contents.
 */
using System.Windows.Forms;

namespace FormalMethodsAnalysisComponent
{
    /// <summary>
    /// Bekéri a vizsgálandó állapotot. A Result szövege változatlanul kerül az EF(...) kifejezésbe,
    /// pl. "p1=0 &amp; p2=1".
    /// </summary>
    public class FormSelectState : Form
    {
        private Label lblState;
        private TextBox tbState;
        private Button btnOK;
        private Button btnCancel;

        public FormSelectState()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The state expression the user entered.
        /// </summary>
        public string Result
        {
            // No trimming or checking is done, so an empty box gives an empty string.
            get { return tbState.Text; }
        }

        private void InitializeComponent()
        {
            this.lblState = new System.Windows.Forms.Label();
            this.tbState = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblState
            // 
            this.lblState.AutoSize = true;
            this.lblState.Location = new System.Drawing.Point(12, 12);
            this.lblState.Name = "lblState";
            this.lblState.Text = "Állapot (pl. p1=0 & p2=1):";
            // 
            // tbState
            // 
            this.tbState.Location = new System.Drawing.Point(12, 32);
            this.tbState.Name = "tbState";
            this.tbState.Size = new System.Drawing.Size(300, 20);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(156, 64);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(237, 64);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Mégse";
            // 
            // FormSelectState
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(324, 99);
            this.Controls.Add(this.lblState);
            this.Controls.Add(this.tbState);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelectState";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Állapot elérhetősége";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
