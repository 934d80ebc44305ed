/*
 * Drop-down control for choosing a transition's distribution. The combo lists "(none)" followed by
 * one entry per DistributionType in enum order. OnLoad selects the entry of EditorValue and fills
 * the parameter boxes, and ShowParams shows only the boxes whose parameter has a name. OK parses
 * the boxes into a new Distribution in EditorValue and closes the drop-down through _wfes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace PetriNetBase
{
    /// <summary>
    /// Drop-down of DistributionEditor: the distribution type and its parameters. "(none)" gives
    /// no distribution (an untimed transition).
    /// </summary>
    public class DistributionEditorForm : UserControl
    {
        public Distribution EditorValue;
        public IWindowsFormsEditorService _wfes;

        private ComboBox cbType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
        private Label[] lbParams = { new Label { AutoSize = true }, new Label { AutoSize = true } };
        private TextBox[] tbParams = { new TextBox { Width = 180 }, new TextBox { Width = 180 } };
        private Button btnOK = new Button { Text = "OK" };

        public DistributionEditorForm()
        {
            cbType.Items.Add("(none)");
            // Parameter name 0 serves as the type's caption. SelectedType casts the combo index
            // minus one back to the enum, which matches only while Enum.GetValues yields the
            // values 0, 1, 2 … in this order.
            foreach (Distribution.DistributionType type in Enum.GetValues(typeof(Distribution.DistributionType)))
                cbType.Items.Add(Distribution.GetParamName(type, 0));
            cbType.SelectedIndexChanged += (s, e) => ShowParams();
            btnOK.Click += btnOK_Click;

            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(4) };
            panel.Controls.Add(cbType);
            for (int i = 0; i < 2; i++)
            {
                panel.Controls.Add(lbParams[i]);
                panel.Controls.Add(tbParams[i]);
            }
            panel.Controls.Add(btnOK);
            Controls.Add(panel);
            AutoSize = true;
        }

        /// <summary>
        /// Index 0, and -1 before anything is selected, give null, meaning no distribution; for
        /// example, index 3 gives the enum value 2.
        /// </summary>
        private Distribution.DistributionType? SelectedType
        {
            get { return cbType.SelectedIndex <= 0 ? (Distribution.DistributionType?)null : (Distribution.DistributionType)(cbType.SelectedIndex - 1); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            cbType.SelectedIndex = EditorValue == null ? 0 : (int)EditorValue.Type + 1;
            for (int i = 0; i < 2; i++)
                tbParams[i].Text = EditorValue == null ? "" : EditorValue.GetParam(i + 1).ToString(CultureInfo.InvariantCulture);
            ShowParams();
        }

        private void ShowParams()
        {
            for (int i = 0; i < 2; i++)
            {
                // A null parameter name hides both its label and its text box.
                string name = SelectedType == null ? null : Distribution.GetParamName(SelectedType.Value, i + 1);
                lbParams[i].Text = name ?? "";
                lbParams[i].Visible = tbParams[i].Visible = name != null;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (SelectedType == null)
                {
                    EditorValue = null;
                }
                else
                {
                    Distribution.DistributionType type = SelectedType.Value;
                    // Only the first GetParamNumber boxes are read, so a hidden box with old text
                    // is ignored. A non-number throws FormatException, which shows a warning and
                    // keeps the drop-down open.
                    double[] p = tbParams.Take(Distribution.GetParamNumber(type))
                        .Select(tb => double.Parse(tb.Text, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
                    // Take on the two boxes caps p at two values; the count picks the constructor
                    // overload.
                    switch (p.Length)
                    {
                        case 0: EditorValue = new Distribution(type); break;
                        case 1: EditorValue = new Distribution(type, p[0]); break;
                        default: EditorValue = new Distribution(type, p[0], p[1]); break;
                    }
                }
            }
            catch (FormatException)
            {
                MessageBox.Show("The parameters must be numbers, e.g. 0.5.", "Distribution", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (_wfes != null)
                _wfes.CloseDropDown();
        }
    }
}
