/*
 * Modal dialog that returns an element name and a multiplier once OK validates them. The element
 * list comes from the caller, and a preselection not found in it falls back to the first entry;
 * the multiplier box starts at "1" when none is given. SelectedElement and SetMultiplier are set
 * only by a successful OK, so callers should read them only after an OK result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace StochasticAnalysisComponent.Windows
{
    /// <summary>
    /// Picks one place or transition for a rate or impulse reward and its multiplier. The
    /// multiplier is kept as text in the invariant culture, e.g. "0.5".
    /// </summary>
    public class ElementRewardEditorForm : Form
    {
        private readonly ComboBox cbElements;
        private readonly TextBox tbMultiplier;
        private readonly Label lblError;

        public ElementRewardEditorForm(List<string> elements, string selected, string multiplier)
        {
            cbElements = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 12), Width = 220 };
            cbElements.Items.AddRange(elements.ToArray());
            cbElements.SelectedItem = selected;
            // A name missing from the list leaves no selection, so the first element is taken
            // instead; an empty list stays unselected and OK then reports the error.
            if (cbElements.SelectedIndex < 0 && cbElements.Items.Count > 0)
            {
                cbElements.SelectedIndex = 0;
            }
            tbMultiplier = new TextBox { Text = String.IsNullOrEmpty(multiplier) ? "1" : multiplier, Location = new Point(100, 42), Width = 220 };
            lblError = new Label { ForeColor = Color.Red, Location = new Point(12, 72), AutoSize = true };
            var btnOK = new Button { Text = "OK", Location = new Point(164, 100) };
            // Cancel closes through its DialogResult without validation, leaving both properties
            // null.
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(245, 100) };
            btnOK.Click += btnOK_Click;

            Text = "Element Reward";
            ClientSize = new Size(332, 135);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.Add(new Label { Text = "Element:", Location = new Point(12, 15), AutoSize = true });
            Controls.Add(new Label { Text = "Multiplier:", Location = new Point(12, 45), AutoSize = true });
            Controls.AddRange(new Control[] { cbElements, tbMultiplier, lblError, btnOK, btnCancel });
        }

        public string SelectedElement { get; private set; }

        public string SetMultiplier { get; private set; }

        private void btnOK_Click(object sender, EventArgs e)
        {
            double value;
            if (cbElements.SelectedItem == null)
            {
                lblError.Text = "Select an element!";
                return;
            }
            // Parsed with the invariant culture and NumberStyles.Any, so a comma is a group
            // separator: "1,5" is read as 15.
            if (!double.TryParse(tbMultiplier.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                lblError.Text = "The multiplier is not a number!";
                return;
            }
            SelectedElement = (string)cbElements.SelectedItem;
            // Re-formatted in the invariant culture, so "1e3" is stored as "1000" and ".5" as
            // "0.5".
            SetMultiplier = value.ToString(CultureInfo.InvariantCulture);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
