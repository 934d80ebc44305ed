/*
 * Drop-down control for choosing which node a node refers to. OnLoad lists "(none)", then the
 * containing net's non-referenced nodes, passing whether Instance is a Place and leaving out
 * Instance itself. It then selects the current EditorValue. OK or a double-click stores the
 * selected item in EditorValue and closes the drop-down.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace PetriNetBase
{
    /// <summary>
    /// Drop-down of ReferenceNodeEditor: picks the node of the edited node's net (of the same
    /// kind, not yet referenced) that it refers to; "(none)" clears the reference.
    /// </summary>
    public class ReferenceNodeEditorForm : UserControl
    {
        public Node Instance;
        public Node EditorValue;
        public IWindowsFormsEditorService _wfes;

        private ListBox lbNodes = new ListBox { Width = 220, Height = 140 };

        public ReferenceNodeEditorForm()
        {
            Button btnOK = new Button { Text = "OK" };
            btnOK.Click += (s, e) => Choose();
            lbNodes.DoubleClick += (s, e) => Choose();
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            panel.Controls.Add(lbNodes);
            panel.Controls.Add(btnOK);
            Controls.Add(panel);
            AutoSize = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            lbNodes.Items.Add("(none)");
            if (Instance != null)
            {
                foreach (Node node in Instance.ContainingNet.GetNonReferencedNodes(Instance is Place))
                {
                    if (node != Instance)
                        lbNodes.Items.Add(node);
                }
            }
            // The current target may be missing from that list, so it is added to keep it
            // selectable.
            if (EditorValue != null && !lbNodes.Items.Contains(EditorValue))
                lbNodes.Items.Add(EditorValue);
            lbNodes.SelectedItem = EditorValue ?? lbNodes.Items[0];
        }

        private void Choose()
        {
            // "(none)" is a string, so the as-cast yields null and clears the reference.
            EditorValue = lbNodes.SelectedItem as Node;
            if (_wfes != null)
                _wfes.CloseDropDown();
        }
    }
}
