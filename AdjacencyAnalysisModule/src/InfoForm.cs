/*
 * Collects result text under a lock from any thread through SetTitle, Write and WriteLine. The
 * text is copied into the read-only monospace text box once, when the window loads, so text
 * written after loading does not reach the box.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace AdjacencyAnalysisModule
{
    /// <summary>
    /// Text window for the result of one analysis run. The analysis writes it from its worker
    /// thread before the window is shown, so the text is collected first and put into the text
    /// box when the window loads.
    /// </summary>
    public class InfoForm : Form
    {
        private readonly StringBuilder text = new StringBuilder();
        private string description = "";

        private Label lbDescription;
        private TextBox tbInfo;
        private Button btnClose;

        public InfoForm()
        {
            InitializeComponent();
        }

        public void SetTitle(string title, string description)
        {
            // The builder doubles as the lock object, so OnLoad reads the title, description and
            // text together.
            lock (text)
            {
                Text = title;
                this.description = description;
            }
        }

        public void Write(string s)
        {
            lock (text)
            {
                text.Append(s);
            }
        }

        public void WriteLine()
        {
            Write(Environment.NewLine);
        }

        public void WriteLine(string s)
        {
            Write(s + Environment.NewLine);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            lock (text)
            {
                lbDescription.Text = description;
                tbInfo.Text = text.ToString();
            }
            // Puts the caret at the start so the text shows from its first line with nothing
            // selected.
            tbInfo.Select(0, 0);
        }

        private void InitializeComponent()
        {
            this.lbDescription = new System.Windows.Forms.Label();
            this.tbInfo = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbDescription
            // 
            this.lbDescription.AutoSize = true;
            this.lbDescription.Location = new System.Drawing.Point(12, 9);
            this.lbDescription.Name = "lbDescription";
            // 
            // tbInfo
            // 
            this.tbInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbInfo.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F);
            this.tbInfo.Location = new System.Drawing.Point(12, 32);
            this.tbInfo.Multiline = true;
            this.tbInfo.Name = "tbInfo";
            this.tbInfo.ReadOnly = true;
            this.tbInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbInfo.Size = new System.Drawing.Size(560, 330);
            this.tbInfo.WordWrap = false;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(472, 372);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 27);
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler((s, e) => Close());
            // 
            // InfoForm
            // 
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(584, 411);
            this.Controls.Add(this.lbDescription);
            this.Controls.Add(this.tbInfo);
            this.Controls.Add(this.btnClose);
            this.Name = "InfoForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
