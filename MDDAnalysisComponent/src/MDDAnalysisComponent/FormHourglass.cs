using System.Drawing;
using System.Windows.Forms;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Small borderless window with a wait cursor, shown by Common.Hourglass while a long
    /// operation blocks the user interface.
    /// </summary>
    public class FormHourglass : Form
    {
        public FormHourglass()
        {
            Label lbWait = new Label();
            lbWait.Text = "Working, please wait...";
            lbWait.TextAlign = ContentAlignment.MiddleCenter;
            lbWait.Dock = DockStyle.Fill;

            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(220, 60);
            this.Text = "Analysis";
            this.UseWaitCursor = true;
            this.Controls.Add(lbWait);
        }
    }
}
