/*
 * Shows a fixed-size dialog, with no control box or taskbar entry, that has a caption above a
 * progress bar running from min to max; callers move the bar through Value.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Small progress window with a caption and a bar from min to max.
    /// </summary>
    public class GenericProgress : Form
    {
        private ProgressBar pbProgress;

        public GenericProgress(int min, int max, string text)
        {
            Label lbText = new Label();
            lbText.Text = text;
            lbText.AutoSize = true;
            lbText.Location = new Point(12, 12);
            pbProgress = new ProgressBar();
            pbProgress.Minimum = min;
            pbProgress.Maximum = max;
            pbProgress.Location = new Point(12, 36);
            pbProgress.Size = new Size(316, 23);

            this.Text = text;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            // With the title-bar buttons gone, closing the window is left to the code that shows
            // it.
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(340, 72);
            this.Controls.Add(lbText);
            this.Controls.Add(pbProgress);
        }

        public int Value
        {
            get { return pbProgress.Value; }
            // The value must lie between the min and max given to the constructor; ProgressBar
            // throws ArgumentOutOfRangeException otherwise.
            set { pbProgress.Value = value; }
        }
    }
}
