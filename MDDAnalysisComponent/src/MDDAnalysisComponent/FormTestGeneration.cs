/*
 * Collects test requirements as lines of CTL state expressions and, on Generate, parses every
 * non-blank line against the given state space and net. The lines become one requirement object,
 * which the caller reads from TestRequirement once DialogResult becomes OK. The limit box's
 * maximum follows the number of non-blank lines as the user types. A line that fails to parse
 * stops the whole build with a message and leaves the dialog open, so the properties keep their
 * earlier values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PetriNetBase;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// R3-COP test requirement dialog: one CTL state expression per line, each a requirement on
    /// the generated state space, to be reached in the given order or in any order (at least
    /// "limit" of them; 0 means all). A single line is a simple requirement, several lines make a
    /// complex one.
    /// </summary>
    public class FormTestGeneration : Form
    {
        private PetriNet petriNet;
        private MDDSaturationWithMDD2KData ssgData;

        private TextBox tbRequirements;
        private RadioButton rbOrdered;
        private RadioButton rbUnordered;
        private NumericUpDown nudLimit;

        public FormTestGeneration(PetriNet petriNet, MDDSaturationWithMDD2KData ssgData)
        {
            this.petriNet = petriNet;
            this.ssgData = ssgData;

            Label lbRequirements = new Label();
            lbRequirements.Text = "Test requirements (one CTL state expression per line):";
            lbRequirements.AutoSize = true;
            lbRequirements.Location = new Point(12, 9);
            tbRequirements = new TextBox();
            tbRequirements.Name = "tbRequirements";
            tbRequirements.Multiline = true;
            tbRequirements.ScrollBars = ScrollBars.Vertical;
            tbRequirements.Location = new Point(12, 30);
            tbRequirements.Size = new Size(416, 150);
            // The handler reads nudLimit only when the text changes, so it is fine that the field
            // is assigned further down. Lowering Maximum also pulls Value down: with limit 3,
            // deleting one of three lines makes both the maximum and the value 2. Blank lines are
            // not counted, matching the filter in btnOK_Click.
            tbRequirements.TextChanged += (s, e) => nudLimit.Maximum = tbRequirements.Lines.Count(l => !String.IsNullOrWhiteSpace(l));

            rbOrdered = new RadioButton();
            rbOrdered.Text = "In the given order";
            rbOrdered.Checked = true;
            rbOrdered.AutoSize = true;
            rbOrdered.Location = new Point(12, 190);
            rbUnordered = new RadioButton();
            rbUnordered.Text = "In any order, at least (0 = all):";
            rbUnordered.AutoSize = true;
            rbUnordered.Location = new Point(12, 214);
            nudLimit = new NumericUpDown();
            nudLimit.Minimum = 0;
            // Starts at 0 because the text box starts empty; 0 is also the setting the label
            // describes as all.
            nudLimit.Maximum = 0;
            nudLimit.Location = new Point(230, 212);
            nudLimit.Width = 60;

            Button btnOK = new Button();
            btnOK.Text = "Generate";
            btnOK.Location = new Point(272, 250);
            // Generate has no DialogResult of its own, so a click that fails validation does not
            // close the dialog; the handler sets DialogResult only on success.
            btnOK.Click += btnOK_Click;
            Button btnCancel = new Button();
            btnCancel.Text = "Close";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(353, 250);

            this.Text = "R3-COP test input generation";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(440, 285);
            this.CancelButton = btnCancel;
            this.Controls.AddRange(new Control[] { lbRequirements, tbRequirements, rbOrdered, rbUnordered, nudLimit, btnOK, btnCancel });
        }

        /// <summary>
        /// The requirement built from the lines on OK.
        /// </summary>
        public TestRequirement TestRequirement { get; private set; }

        /// <summary>
        /// True when the requirement is made of several lines.
        /// </summary>
        public bool ComplexStategy { get; private set; }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string[] lines = tbRequirements.Lines.Where(l => !String.IsNullOrWhiteSpace(l)).ToArray();
            // Only blank lines: returns silently, nothing is set and the dialog stays open.
            if (lines.Length == 0)
            {
                return;
            }
            // Built once per click and reused to parse every line.
            var modelChecking = new ColouredConsSatModelChecking(ssgData.MDD2KGroups as MDD2KColouredGroups, ssgData.StateSpace, petriNet);
            List<TestRequirement> requirements = new List<TestRequirement>();
            foreach (string line in lines)
            {
                Expression expression = null;
                string error = null;
                try
                {
                    expression = modelChecking.BuildCtlExpressionTree(line.Trim());
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                // Covers both a thrown exception and a parser that returns null; when there is an
                // exception message, it appears below the line in the error box.
                if (expression == null)
                {
                    MessageBox.Show(this, "Invalid requirement: " + line + (error == null ? "" : Environment.NewLine + error), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                requirements.Add(new SingleTestRequirement(expression));
            }

            // Set from the count of parsed lines, so a single line never becomes ordered or
            // unordered, whichever radio button is checked.
            ComplexStategy = requirements.Count > 1;
            if (!ComplexStategy)
            {
                TestRequirement = requirements[0];
            }
            else if (rbOrdered.Checked)
            {
                // Keeps the requirements in the order of the text lines.
                TestRequirement = new OrderedTestRequirements(requirements);
            }
            else
            {
                // The limit cannot exceed the number of non-blank lines, because the TextChanged
                // handler caps it; for example, with three lines it ranges from 0 to 3.
                TestRequirement = new UnorderedTestRequirements(requirements, (int)nudLimit.Value);
            }
            // Setting DialogResult closes the form when it is shown modally; this is reached only
            // after every line has parsed.
            this.DialogResult = DialogResult.OK;
        }
    }
}
