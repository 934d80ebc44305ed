/*
 * Builds a plain-text report of a whole net hierarchy whenever PNet is set. CreateReport goes to
 * the root net and writes its name, file and NetType flags. WriteNet then walks the root and,
 * depth-first, every subnet, listing places, transitions and edges. While walking, WriteNet and
 * CheckConnected collect problems into one list that CreateReport prints last: duplicate ids,
 * guard or expression errors, edges without an end, and nodes without edges. A user close only
 * hides the window, so the same instance can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PetriNetBase;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;

namespace DebugComponent
{
    /// <summary>
    /// Read-only report of a Petri net: net type flags, elements, markings, edges and the
    /// problems found. The plug-in keeps one instance and shows it again on every click, so
    /// closing the window only hides it.
    /// </summary>
    public class DiagnosticsForm : Form
    {
        /// <summary>
        /// Kept as it was given, possibly a subnet; the report always starts from its root net.
        /// </summary>
        private PetriNet pNet;
        private TextBox tbReport;

        /// <summary>
        /// Default constructor
        /// </summary>
        public DiagnosticsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The net to report on; setting it rebuilds the report.
        /// </summary>
        public PetriNet PNet
        {
            get { return pNet; }
            set
            {
                pNet = value;
                // Setting null clears the report; any other net is reported from its root, so a
                // subnet gives the same text as its root.
                tbReport.Text = pNet == null ? "" : CreateReport(pNet);
                tbReport.Select(0, 0);
            }
        }

        private void InitializeComponent()
        {
            this.tbReport = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tbReport
            // 
            this.tbReport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbReport.Font = new System.Drawing.Font(FontFamily.GenericMonospace, 9F);
            this.tbReport.Multiline = true;
            this.tbReport.Name = "tbReport";
            this.tbReport.ReadOnly = true;
            this.tbReport.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbReport.WordWrap = false;
            // 
            // DiagnosticsForm
            // 
            this.ClientSize = new System.Drawing.Size(560, 480);
            this.Controls.Add(this.tbReport);
            this.Name = "DiagnosticsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Diagnostics";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The same instance is shown again on the next click, so a close by the user only hides it.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Other close reasons, such as the application exiting or Windows shutting down, are
            // let through so the process can end.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        private static string CreateReport(PetriNet pn)
        {
            StringBuilder sb = new StringBuilder();
            PetriNet root = pn.GetRootNet();
            sb.AppendLine(string.Format("Net: {0} (Id: {1})", root.Name, root.Id));
            if (root.FileName != null)
                sb.AppendLine("File: " + root.FileName);
            sb.AppendLine();

            NetType nt = root.GetNetType();
            sb.AppendLine("Net type");
            sb.AppendLine("  Coloured nodes:    " + YesNo(nt.HasColouredNode));
            sb.AppendLine("  Inhibitor arcs:    " + YesNo(nt.HasInhibitorArc));
            sb.AppendLine("  Capacities:        " + YesNo(nt.HasCapacity));
            sb.AppendLine("  Priorities:        " + YesNo(nt.HasPriority));
            sb.AppendLine("  Timed transitions: " + YesNo(nt.HasTimedTransition));
            sb.AppendLine("  Hierarchy:         " + YesNo(nt.HasHierarchy));

            List<string> problems = new List<string>();
            // Shared by every WriteNet call, so an id used in two different subnets is also
            // reported as a duplicate; the first element seen keeps the id.
            Dictionary<string, Element> ids = new Dictionary<string, Element>();
            WriteNet(sb, root, ids, problems);

            sb.AppendLine();
            sb.AppendLine("Problems");
            if (problems.Count == 0)
                sb.AppendLine("  none");
            foreach (string problem in problems)
                sb.AppendLine("  " + problem);
            return sb.ToString();
        }

        /// <summary>
        /// Writes one net, then its subnets; ids are checked over the whole hierarchy.
        /// </summary>
        private static void WriteNet(StringBuilder sb, PetriNet pn, Dictionary<string, Element> ids, List<string> problems)
        {
            List<Node> places = new List<Node>();
            List<Node> transitions = new List<Node>();
            List<Edge> edges = new List<Edge>();
            foreach (Element el in pn.Elements)
            {
                // Elements with a null id are neither checked nor registered.
                if (el.Id != null)
                {
                    if (ids.ContainsKey(el.Id))
                        problems.Add(string.Format("Duplicate id {0}: {1} and {2}", el.Id, Describe(ids[el.Id]), Describe(el)));
                    else
                        ids.Add(el.Id, el);
                }
                // The tests run in this order, so every element that is a Node but neither a
                // PlaceNode nor an Edge, coarse transitions included, lands in the transitions
                // list; other elements are only id-checked.
                if (el is PlaceNode)
                    places.Add((Node)el);
                else if (el is Edge)
                    edges.Add((Edge)el);
                else if (el is Node)
                    transitions.Add((Node)el);
            }

            sb.AppendLine();
            sb.AppendLine(string.Format("{0} {1} (Id: {2})", pn.Parent == null ? "Root net" : "Subnet", pn.Name, pn.Id));

            sb.AppendLine(string.Format("Places ({0})", places.Count));
            foreach (Node n in places)
            {
                sb.Append("  " + Describe(n) + " at " + n.Coordinate.X + "," + n.Coordinate.Y);
                // ColouredPlace is tested first, so a coloured place is described by its colour
                // set and multiset markings; only other Place instances get counts and capacity.
                if (n is ColouredPlace)
                {
                    ColouredPlace cp = (ColouredPlace)n;
                    sb.Append(": colour set " + cp.TokenType
                        + ", initial " + Marking(cp.InitialTokens) + ", tokens " + Marking(cp.Tokens));
                }
                else if (n is Place)
                {
                    Place p = (Place)n;
                    sb.Append(": initial " + p.InitialTokenCount + ", tokens " + p.TokenCount + ", capacity " + p.Capacity);
                    // A ReferenceParent of null is printed as (none) instead of being described.
                    if (p is ReferencePlace)
                        sb.Append(", reference of " + (p.ReferenceParent == null ? "(none)" : Describe(p.ReferenceParent)));
                }
                sb.AppendLine();
                CheckConnected(n, problems);
            }

            sb.AppendLine(string.Format("Transitions ({0})", transitions.Count));
            foreach (Node n in transitions)
            {
                sb.Append("  " + Describe(n) + " at " + n.Coordinate.X + "," + n.Coordinate.Y);
                if (n is TransitionNode)
                {
                    TransitionNode t = (TransitionNode)n;
                    sb.Append(": priority " + t.Priority);
                    if (t is ColouredTransition)
                    {
                        ColouredTransition ct = (ColouredTransition)t;
                        sb.Append(", guard " + (string.IsNullOrEmpty(ct.Guard) ? "-" : ct.Guard));
                        // A coloured transition with HasError adds a problem but is still listed
                        // in full.
                        if (ct.HasError)
                            problems.Add("Error in the guard or arcs of " + Describe(ct));
                    }
                    sb.Append(t.ConnectedEdgesEnabled ? ", enabled" : ", not enabled");
                }
                else if (n is CoarseTransition)
                {
                    sb.Append(": subnet " + ((CoarseTransition)n).AttachedNet.Id);
                }
                sb.AppendLine();
                CheckConnected(n, problems);
            }

            sb.AppendLine(string.Format("Edges ({0})", edges.Count));
            foreach (Edge e in edges)
            {
                // A missing source or target is printed as (none), and once the line is finished
                // it is recorded as a problem; when both ends are missing, the problem names only
                // the source.
                sb.Append("  " + e.Id + ": " + (e.Source == null ? "(none)" : Describe(e.Source))
                    + " -> " + (e.Target == null ? "(none)" : Describe(e.Target)));
                if (e is ColouredEdge)
                {
                    ColouredEdge ce = (ColouredEdge)e;
                    // Coloured edges show their arc expression; weight and the inhibitor flag are
                    // printed only for other edges.
                    sb.Append(", expression " + ce.ArcExpression);
                    if (ce.HasError)
                        problems.Add("Error in the expression of edge " + e.Id);
                }
                else
                {
                    sb.Append(", weight " + e.Weight);
                    if (e.Inhibitor)
                        sb.Append(", inhibitor");
                }
                sb.AppendLine();
                if (e.Source == null || e.Target == null)
                    problems.Add("Edge " + e.Id + " has no " + (e.Source == null ? "source" : "target"));
            }

            // Subnets come after the whole parent section, depth-first, so each subnet's block
            // follows its parent's edges.
            foreach (PetriNet subnet in pn.Subnets)
                WriteNet(sb, subnet, ids, problems);
        }

        private static void CheckConnected(Node n, List<string> problems)
        {
            // A node counts as unconnected only when it has no input or output edges, is not a
            // ReferencePlace, and no VisualEdge of its own net ends at it as CoarseTransitionEnd;
            // reference places are never flagged.
            if (n.InputEdges.Count == 0 && n.OutputEdges.Count == 0 && !(n is ReferencePlace)
                && !n.ContainingNet.Elements.OfType<VisualEdge>().Any(e => e.CoarseTransitionEnd == n))
                problems.Add(Describe(n) + " has no edges");
        }

        private static string Describe(Element el)
        {
            Node n = el as Node;
            // Coarse transitions are tested before the general Node case, so the name comes from
            // the CoarseTransition's own Name member.
            if (n is CoarseTransition)
                return string.Format("{0} {1} [{2}]", el.GetType().Name, ((CoarseTransition)n).Name, el.Id);
            if (n != null)
                return string.Format("{0} {1} [{2}]", el.GetType().Name, n.Name, el.Id);
            // Elements that are not nodes are described by type name and id only.
            return string.Format("{0} [{1}]", el.GetType().Name, el.Id);
        }

        private static string Marking(MultiSet<ColouredDescartesToken> tokens)
        {
            // A null multiset and one that Parser prints as nothing both read as empty.
            string text = tokens == null ? "" : Parser.TokensToString(tokens);
            return text == "" ? "empty" : text;
        }

        private static string YesNo(bool value)
        {
            return value ? "yes" : "no";
        }
    }
}
