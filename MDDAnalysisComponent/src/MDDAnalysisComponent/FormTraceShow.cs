/*
 * Builds, entirely in its constructor, a window listing a trace of uncoloured transitions. A
 * header gives the target state text and the trace length, followed by one row per step with the
 * transition's hierarchical name and id. Nothing is refreshed afterwards; Close or Esc closes it.
 */
using System.Drawing;
using System.Windows.Forms;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.Events;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Read-only window listing a trace found to a state: the state expression, then the fired
    /// transitions in order.
    /// </summary>
    public class FormTraceShow : Form
    {
        public FormTraceShow(string endState, IUnColouredEvent[] trace, PetriNet petriNet, IWin32Window owner)
        {
            Label lbEndState = new Label();
            lbEndState.Text = "Target state: " + endState + "    Length: " + trace.Length;
            lbEndState.AutoSize = true;
            lbEndState.Location = new Point(12, 9);

            ListView lvTrace = new ListView();
            lvTrace.View = View.Details;
            lvTrace.FullRowSelect = true;
            lvTrace.Columns.Add("Step", 50);
            lvTrace.Columns.Add("Transition", 180);
            lvTrace.Columns.Add("Id", 120);
            lvTrace.Location = new Point(12, 30);
            lvTrace.Size = new Size(376, 230);
            lvTrace.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            // Steps are numbered from 1 in trace order; an empty trace leaves the list empty, and
            // the header shows Length: 0.
            for (int i = 0; i < trace.Length; i++)
            {
                Transition transition = trace[i].Transition;
                lvTrace.Items.Add(new ListViewItem(new string[] { (i + 1).ToString(), transition.HierarchicalName, transition.Id }));
            }

            Button btnClose = new Button();
            btnClose.Text = "Close";
            btnClose.Location = new Point(313, 268);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.Click += (s, e) => Close();

            this.Text = "Trace in " + petriNet.Name;
            this.ClientSize = new Size(400, 300);
            this.StartPosition = FormStartPosition.CenterParent;
            // Esc triggers the Close button, whose handler closes the form.
            this.CancelButton = btnClose;
            this.Controls.AddRange(new Control[] { lbEndState, lvTrace, btnClose });
        }
    }
}
