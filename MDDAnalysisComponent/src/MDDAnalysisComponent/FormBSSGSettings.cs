/*
 * Collects the three parameters of a bounded state space generation in a fixed-size modal dialog
 * and hands them back through read-only properties once it closes. Each input starts with a
 * default (bound 10, first entry of each list), so the properties give usable values even when the
 * user only presses OK. OK and Cancel close the dialog through their DialogResult alone, and the
 * caller reads Bound, TruncateMethod and LevelingMethod afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Settings of a bounded state space generation: the bound, the truncation method and the
    /// leveling. The texts of the two lists are what EDDBoundedSaturationData matches on.
    /// </summary>
    public class FormBSSGSettings : Form
    {
        private NumericUpDown nudBound;
        private ComboBox cbTruncateMethod;
        private ComboBox cbLevelingMethod;

        public FormBSSGSettings()
        {
            nudBound = new NumericUpDown();
            // The bound is at least 1, and the maximum is int.MaxValue, so the decimal Value
            // always fits the int cast in Bound.
            nudBound.Minimum = 1;
            nudBound.Maximum = int.MaxValue;
            nudBound.Value = 10;
            cbTruncateMethod = new ComboBox();
            // DropDownList stops the user from typing text, so SelectedItem is always one of the
            // listed strings and the string casts in the properties hold.
            cbTruncateMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            cbTruncateMethod.Items.AddRange(new object[] { "Approximate", "Exact" });
            cbTruncateMethod.SelectedIndex = 0;
            cbLevelingMethod = new ComboBox();
            cbLevelingMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            cbLevelingMethod.Items.AddRange(new object[] { "Smart heuristic", "P-invariants", "Manual" });
            cbLevelingMethod.SelectedIndex = 0;

            string[] captions = { "Bound:", "Truncate method:", "Leveling method:" };
            Control[] inputs = { nudBound, cbTruncateMethod, cbLevelingMethod };
            // captions and inputs are paired by index, so both arrays must keep the same length
            // and order. Each row sits 30 pixels below the one before it, with the label 3 pixels
            // lower than its input so their text lines up. For example, row 2 puts its label at y
            // 75 and its combo box at y 72.
            for (int i = 0; i < inputs.Length; i++)
            {
                Label label = new Label();
                label.Text = captions[i];
                label.AutoSize = true;
                label.Location = new Point(12, 15 + i * 30);
                inputs[i].Location = new Point(130, 12 + i * 30);
                inputs[i].Width = 150;
                this.Controls.Add(label);
                this.Controls.Add(inputs[i]);
            }

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(124, 105);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(205, 105);
            this.Controls.Add(btnOK);
            this.Controls.Add(btnCancel);

            this.Text = "Bounded state space generation";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(292, 140);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        public int Bound
        {
            get { return (int)nudBound.Value; }
        }

        public string TruncateMethod
        {
            get { return (string)cbTruncateMethod.SelectedItem; }
        }

        public string LevelingMethod
        {
            get { return (string)cbLevelingMethod.SelectedItem; }
        }
    }
}
