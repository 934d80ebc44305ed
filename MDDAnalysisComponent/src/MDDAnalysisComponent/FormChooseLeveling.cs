/*
 * Lets the user pick one of eight level decomposition modes and, for the file mode, a file path,
 * and returns them through Result and LevelDecompositionFilePath after OK. The choice is kept
 * across instances in static fields, restored in the constructor and stored again only when OK
 * succeeds. RefreshState runs on every mode or path change to enable the path controls and OK. The
 * OK click checks that the file exists before it closes the dialog itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Dialog choosing how the places of the net are split into the levels of the decision
    /// diagram. "From file" also asks for a decomposition file (one level per line, place names
    /// separated by commas). The last choice is remembered for the next dialog.
    /// </summary>
    public class FormChooseLeveling : Form
    {
        /// <summary>
        /// modes and modeNames are parallel arrays. The combo box lists modeNames, and its selected
        /// index is read back as modes[index], so both arrays must keep the same order and length.
        /// </summary>
        private static readonly LevelDecompositionMode[] modes =
        {
            LevelDecompositionMode.Heuristic, LevelDecompositionMode.PInvariants, LevelDecompositionMode.Manual,
            LevelDecompositionMode.Every1, LevelDecompositionMode.Every2, LevelDecompositionMode.Every3,
            LevelDecompositionMode.Every4, LevelDecompositionMode.FromFile
        };
        private static readonly string[] modeNames =
        {
            "Smart heuristic", "P-invariants", "Manual", "Every 1", "Every 2", "Every 3", "Every 4", "From file"
        };
        /// <summary>
        /// These are shared by all instances for the life of the process, and lastIndex must stay a
        /// valid index into modes.
        /// </summary>
        private static int lastIndex = 0;
        private static string lastPath = "";

        private ComboBox cbMode;
        private TextBox tbPath;
        private Button btnBrowse;
        private Button btnOK;

        public FormChooseLeveling()
        {
            Label lbMode = new Label();
            lbMode.Text = "Level decomposition:";
            lbMode.AutoSize = true;
            lbMode.Location = new Point(12, 15);
            cbMode = new ComboBox();
            cbMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cbMode.Items.AddRange(modeNames);
            cbMode.Location = new Point(140, 12);
            cbMode.Width = 220;
            cbMode.SelectedIndexChanged += (s, e) => RefreshState();

            tbPath = new TextBox();
            tbPath.Name = "tbPath";
            tbPath.Location = new Point(12, 44);
            tbPath.Width = 268;
            // The path is restored before the TextChanged handler is attached, so RefreshState
            // does not run while cbMode still has no selection, when it would read modes[-1].
            tbPath.Text = lastPath;
            tbPath.TextChanged += (s, e) => RefreshState();
            btnBrowse = new Button();
            btnBrowse.Text = "Browse...";
            btnBrowse.Location = new Point(285, 42);
            btnBrowse.Click += btnBrowse_Click;

            btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Location = new Point(204, 80);
            // OK has no DialogResult of its own, so a click, or Enter as AcceptButton, closes the
            // dialog only when btnOK_Click sets one.
            btnOK.Click += btnOK_Click;
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(285, 80);

            this.Text = "Choose leveling";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(372, 115);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.Controls.AddRange(new Control[] { lbMode, cbMode, tbPath, btnBrowse, btnOK, btnCancel });
            // The index is set last, so SelectedIndexChanged fires only after tbPath, btnBrowse
            // and btnOK exist, which RefreshState needs. This call also sets the initial enabled
            // state.
            cbMode.SelectedIndex = lastIndex;
        }

        /// <summary>
        /// The chosen decomposition mode.
        /// </summary>
        public LevelDecompositionMode Result { get; private set; }

        /// <summary>
        /// The decomposition file when Result is FromFile, otherwise null.
        /// </summary>
        public string LevelDecompositionFilePath { get; private set; }

        private bool FromFile
        {
            get { return modes[cbMode.SelectedIndex] == LevelDecompositionMode.FromFile; }
        }

        private void RefreshState()
        {
            tbPath.Enabled = btnBrowse.Enabled = FromFile;
            // With "From file" and a blank or whitespace-only path, OK is disabled. Any other mode
            // enables OK whatever the path box holds.
            btnOK.Enabled = !FromFile || !String.IsNullOrWhiteSpace(tbPath.Text);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Level decomposition (*.dcd)|*.dcd|All files (*.*)|*.*";
                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    tbPath.Text = ofd.FileName;
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // On a missing file the dialog stays open, and Result and the remembered values keep
            // what they held before.
            if (FromFile && !System.IO.File.Exists(tbPath.Text))
            {
                MessageBox.Show(this, "File not found: " + tbPath.Text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            Result = modes[cbMode.SelectedIndex];
            LevelDecompositionFilePath = FromFile ? tbPath.Text : null;
            lastIndex = cbMode.SelectedIndex;
            // The path text is remembered even for modes that do not use it, so it reappears when
            // "From file" is picked later.
            lastPath = tbPath.Text;
            this.DialogResult = DialogResult.OK;
        }
    }
}
