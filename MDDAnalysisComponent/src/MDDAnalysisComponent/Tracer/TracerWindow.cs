/*
 * Shows a trace tree in a form: the tree view on the left fills in its nodes on demand, and
 * selecting a node shows that entry's Text and GraphViz text in two read-only boxes on the right.
 * Setting Root rebuilds the tree from a single node and expands it. Deeper levels load through the
 * BeforeExpand handler when the user opens them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MDDAnalysisComponent.Tracer
{
    /// <summary>
    /// Shows a trace tree: the entries in a tree view (children are loaded when a node is
    /// expanded), and the text and GraphViz text of the selected entry.
    /// </summary>
    public class TracerWindow : Form
    {
        private ITracerEntry root;
        private TreeView tvEntries;
        private TextBox tbText;
        private TextBox tbGraphViz;

        public TracerWindow()
        {
            tvEntries = new TreeView();
            tvEntries.Dock = DockStyle.Fill;
            tvEntries.HideSelection = false;
            // Loading runs before the node opens, so the placeholder is replaced by real nodes
            // before it can be seen.
            tvEntries.BeforeExpand += (s, e) => LoadChildren(e.Node);
            tvEntries.AfterSelect += (s, e) => ShowEntry((ITracerEntry)e.Node.Tag);

            tbText = NewTextBox();
            tbGraphViz = NewTextBox();

            SplitContainer details = new SplitContainer();
            details.Dock = DockStyle.Fill;
            details.Orientation = Orientation.Horizontal;
            details.Panel1.Controls.Add(tbText);
            details.Panel2.Controls.Add(tbGraphViz);

            SplitContainer main = new SplitContainer();
            main.Dock = DockStyle.Fill;
            main.Panel1.Controls.Add(tvEntries);
            main.Panel2.Controls.Add(details);

            this.Text = "Trace";
            this.ClientSize = new Size(900, 600);
            this.Controls.Add(main);
        }

        private static TextBox NewTextBox()
        {
            TextBox tb = new TextBox();
            tb.Multiline = true;
            tb.ReadOnly = true;
            tb.ScrollBars = ScrollBars.Both;
            tb.WordWrap = false;
            tb.Dock = DockStyle.Fill;
            return tb;
        }

        /// <summary>
        /// The root entry of the trace shown.
        /// </summary>
        public ITracerEntry Root
        {
            get { return root; }
            set
            {
                root = value;
                tvEntries.Nodes.Clear();
                if (root != null)
                {
                    TreeNode node = NewNode(root);
                    tvEntries.Nodes.Add(node);
                    node.Expand();
                }
            }
        }

        private static TreeNode NewNode(ITracerEntry entry)
        {
            TreeNode node = new TreeNode(entry.Name ?? "") { Tag = entry };
            // A placeholder child gives the node its expand mark until the real ones are loaded.
            if (entry.Children != null)
                node.Nodes.Add(new TreeNode());
            return node;
        }

        private static void LoadChildren(TreeNode node)
        {
            // Only a node whose single child is the untagged placeholder gets loaded; real child
            // nodes always carry their entry in Tag, so expanding a node again leaves it as it is.
            // An entry with an empty but non-null Children list also gets a placeholder, and it
            // ends up with no children after loading.
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null)
                return;
            node.Nodes.Clear();
            foreach (ITracerEntry child in ((ITracerEntry)node.Tag).Children)
                node.Nodes.Add(NewNode(child));
        }

        private void ShowEntry(ITracerEntry entry)
        {
            // A null Text or GraphViz clears the box instead of leaving the previous entry's text
            // in it.
            tbText.Text = entry.Text ?? "";
            tbGraphViz.Text = entry.GraphViz ?? "";
        }
    }
}
