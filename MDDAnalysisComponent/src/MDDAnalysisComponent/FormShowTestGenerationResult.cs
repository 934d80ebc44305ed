/*
 * Displays a generated test trace as one numbered row per fired coloured transition with its
 * variable binding, under a header naming the requirement and the step count. The rows are filled
 * when the form loads, not in the constructor. ComplexStrategy can only be set after construction,
 * so filling at load time means it already has its final value when each step is asked which
 * requirements it met.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Shows a generated test input: the fired transitions with their bindings. For a complex
    /// requirement each step also lists the requirements met when it was reached.
    /// </summary>
    public class FormShowTestGenerationResult : Form
    {
        private TestRequirement requirement;
        private IList<ColouredEventBindingPair> trace;
        private ListView lvTrace;

        public FormShowTestGenerationResult(TestRequirement requirement, IList<ColouredEventBindingPair> trace, PetriNet petriNet)
        {
            this.requirement = requirement;
            this.trace = trace;

            Label lbRequirement = new Label();
            lbRequirement.Text = "Requirement: " + requirement + "    Steps: " + trace.Count;
            // Stops an '&' in the requirement's text from being taken as an access-key marker and
            // hidden.
            lbRequirement.UseMnemonic = false;
            lbRequirement.AutoSize = true;
            lbRequirement.Location = new Point(12, 9);
            lvTrace = new ListView();
            lvTrace.View = View.Details;
            lvTrace.FullRowSelect = true;
            lvTrace.Columns.Add("Step", 45);
            lvTrace.Columns.Add("Transition", 150);
            lvTrace.Columns.Add("Binding", 180);
            lvTrace.Columns.Add("Satisfied requirements", 200);
            lvTrace.Location = new Point(12, 30);
            lvTrace.Size = new Size(596, 260);
            lvTrace.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(533, 298);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.Text = "Test input of " + petriNet.Name;
            this.ClientSize = new Size(620, 333);
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = btnOK;
            // OK is both the accept and the cancel button, so Enter and Esc both close the form
            // with OK when it is shown as a dialog.
            this.CancelButton = btnOK;
            this.Controls.AddRange(new Control[] { lbRequirement, lvTrace, btnOK });
            this.Load += (s, e) => FillTrace();
        }

        /// <summary>
        /// When set, each step lists the requirements it satisfied.
        /// </summary>
        public bool ComplexStrategy { get; set; }

        private void FillTrace()
        {
            // An empty trace gives no rows; the header still reads Steps: 0.
            for (int i = 0; i < trace.Count; i++)
            {
                string satisfied = "";
                if (ComplexStrategy)
                {
                    // requirements record the trace length at which they were met
                    ICollection<SingleTestRequirement> met = new List<SingleTestRequirement>();
                    // Asks with the 1-based step count: row 3 passes 3, so it lists the
                    // requirements recorded as met at trace length 3. A fresh list for each row
                    // keeps one row's results out of the next.
                    requirement.SatisfiedRequirements(i + 1, ref met);
                    satisfied = string.Join(", ", met.Select(r => r.ToString()));
                }
                lvTrace.Items.Add(new ListViewItem(new string[]
                {
                    (i + 1).ToString(), trace[i].ColouredEvent.ColouredTransition.Name, trace[i].Binding.VariableValueString, satisfied
                }));
            }
        }
    }
}
