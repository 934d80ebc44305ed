/*
 * Gathers an LTL formula, a goal choice and two optimisation flags in a resizable dialog and
 * exposes them as read-only properties. OK is enabled only while the formula box holds something
 * other than whitespace. The two goal radio buttons share one group box, so exactly one is
 * checked, starting with validity. Both optimisation flags start on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Dialog asking for an LTL formula over the places of the net, the verification goal
    /// (validity or satisfiability) and the two optimisation switches. The form is shown again
    /// after a parse error, so it keeps its values between shows.
    /// </summary>
    public class FormLTLExpressionEditor : Form
    {
        private TextBox tbExpression;
        private RadioButton rbValidity;
        private RadioButton rbSatisfiability;
        private CheckBox cbOptimizeFormula;
        private CheckBox cbOptimizeAutomaton;
        private Button btnOK;

        public FormLTLExpressionEditor()
        {
            Label lbExpression = new Label();
            lbExpression.Text = "LTL expression over place markings, e.g. G(\"p1>0\" -> F \"p2=1\"):";
            lbExpression.AutoSize = true;
            lbExpression.Location = new Point(12, 12);

            tbExpression = new TextBox();
            tbExpression.Name = "tbExpression";
            tbExpression.Multiline = true;
            tbExpression.ScrollBars = ScrollBars.Vertical;
            tbExpression.Font = new Font(FontFamily.GenericMonospace, 10f);
            tbExpression.Location = new Point(12, 32);
            tbExpression.Size = new Size(456, 80);
            // Anchored on all four sides, the text box takes up any growth of the window, while
            // the controls below are anchored to the bottom and move with it.
            tbExpression.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            // The handler reads btnOK, which is assigned further down. This works because no text
            // is set on tbExpression before that assignment.
            tbExpression.TextChanged += (s, e) => btnOK.Enabled = !String.IsNullOrWhiteSpace(tbExpression.Text);

            GroupBox gbGoal = new GroupBox();
            gbGoal.Text = "Goal";
            gbGoal.Location = new Point(12, 120);
            gbGoal.Size = new Size(220, 70);
            gbGoal.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            rbValidity = new RadioButton();
            rbValidity.Text = "Validity (every run)";
            rbValidity.Checked = true;
            rbValidity.AutoSize = true;
            rbValidity.Location = new Point(10, 20);
            rbSatisfiability = new RadioButton();
            rbSatisfiability.Text = "Satisfiability (some run)";
            rbSatisfiability.AutoSize = true;
            rbSatisfiability.Location = new Point(10, 44);
            gbGoal.Controls.Add(rbValidity);
            gbGoal.Controls.Add(rbSatisfiability);

            cbOptimizeFormula = new CheckBox();
            cbOptimizeFormula.Text = "Optimize formula";
            cbOptimizeFormula.Checked = true;
            cbOptimizeFormula.AutoSize = true;
            cbOptimizeFormula.Location = new Point(248, 130);
            cbOptimizeFormula.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cbOptimizeAutomaton = new CheckBox();
            cbOptimizeAutomaton.Text = "Optimize automaton";
            cbOptimizeAutomaton.Checked = true;
            cbOptimizeAutomaton.AutoSize = true;
            cbOptimizeAutomaton.Location = new Point(248, 156);
            cbOptimizeAutomaton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

            btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            // OK starts disabled because the text box starts empty and TextChanged has not fired
            // yet.
            btnOK.Enabled = false;
            btnOK.Location = new Point(312, 200);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(393, 200);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.Text = "LTL expression";
            this.ClientSize = new Size(480, 235);
            this.MinimumSize = new Size(400, 260);
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.Controls.AddRange(new Control[] { lbExpression, tbExpression, gbGoal, cbOptimizeFormula, cbOptimizeAutomaton, btnOK, btnCancel });
        }

        /// <summary>
        /// The formula as typed.
        /// </summary>
        public string Expression
        {
            // Leading and trailing spaces and line breaks are dropped, so " G \"p1>0\"\r\n" yields
            // G "p1>0". Line breaks inside the multiline text stay.
            get { return tbExpression.Text.Trim(); }
        }

        /// <summary>
        /// True when a run satisfying the formula is searched; false when validity is checked
        /// (the callers then negate the formula).
        /// </summary>
        public bool Satisfiability
        {
            // Only this button is read. Validity is the case where it is unchecked, because the
            // group box then has the other button checked.
            get { return rbSatisfiability.Checked; }
        }

        public bool OptimizeFormula
        {
            // Both flags default to true and are returned as the user left them.
            get { return cbOptimizeFormula.Checked; }
        }

        public bool OptimizeAutomaton
        {
            get { return cbOptimizeAutomaton.Checked; }
        }
    }
}
