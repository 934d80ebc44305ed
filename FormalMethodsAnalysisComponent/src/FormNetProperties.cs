/*
 * Builds its controls in code, stacking headers, rows and links downward with the rowTop cursor,
 * so the client height follows from the rows added. The constructor switches to the root net, lays
 * out the form and fills pureness and subclass at once. The Shown event then runs the graph
 * analyses on the UI thread and enables the four state-space links only when the net proved
 * bounded. Every analysis, both the one at Shown and the one behind each link, runs between
 * SaveMarking and RestoreMarking, so the token counts the user sees survive it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using AdjacencyAnalysisModule;
using MDDAnalysisComponent;
using PetriNetBase;
using PetriTool;
using FormalMethodsAnalysisComponent.Properties;

namespace FormalMethodsAnalysisComponent
{
    /// <summary>
    /// A Petri-háló tulajdonságait mutató ablak. A strukturális tulajdonságok (tisztaság,
    /// hálóosztály) a létrehozáskor, a dinamikusak az ablak megjelenésekor számolódnak: a
    /// korlátosság a fedési gráfból, a többi korlátos hálón az elérhetőségi gráfból. A linkek a
    /// további analízisekhez vezetnek; az MDD-s állapottér csak az első ilyen kattintáskor készül el.
    /// </summary>
    public class FormNetProperties : Form
    {
        private PetriNet pn;
        private FormalMethodsAnalysis analysis;
        /// <summary>
        /// Stays null until something reads AnalysisResult; a null result is asked for again on the
        /// next read.
        /// </summary>
        private MDDKMAnalysisResult analysisResult;

        // top of the next row of the layout
        private int rowTop = 12;
        private ToolTip toolTip;
        private Button btnClose;
        private Label lblSubclassValue;
        private Label lblNumberOfStatesValue;
        private TrueFalseLabel tflPure;
        private TrueFalseLabel tflBounded;
        private TrueFalseLabel tflDeadlockFree;
        private TrueFalseLabel tflReversible;
        private TrueFalseLabel tflPersistent;
        private TrueFalseLabel tflBFair;
        private LinkLabel llbSaveReachabilityGraph;
        private LinkLabel llbWriteBounds;
        private LinkLabel llbCTLExpression;
        private LinkLabel llbFullCTLExpression;

        public FormNetProperties(PetriNet pn, PDNAppDescriptor appDescriptor, FormalMethodsAnalysis analysis)
        {
            // Everything below works on the root net, whichever subnet was passed.
            this.pn = pn.GetRootNet();
            this.analysis = analysis;
            InitializeComponent();
            // Runs after InitializeComponent because it writes into tflPure and lblSubclassValue.
            CalculateStructuralProperties();
        }

        /// <summary>
        /// The MDD analysis of the plug-in runs anew on every read, so it is read once and kept.
        /// </summary>
        private MDDKMAnalysisResult AnalysisResult
        {
            get
            {
                if (analysisResult == null)
                    analysisResult = analysis.AnalysisResult;
                return analysisResult;
            }
        }

        #region Layout

        /// <summary>
        /// Each Add helper places its control at rowTop and then advances it, so the call order is
        /// the top-to-bottom order on the form; the close button position and the client height
        /// come from the final rowTop.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.toolTip = new ToolTip();
            AddHeader(string.Format(Resources.lblTitle, pn.Name));
            AddHeader(Resources.lblStructuralProperties);
            tflPure = AddTrueFalseRow(Resources.lblPureness, Resources.lblPure, Resources.lblNotPure);
            lblSubclassValue = new Label { AutoSize = true };
            AddRow(Resources.lblSubclass, lblSubclassValue);

            AddHeader(Resources.lblDynamicProperties);
            tflBounded = AddTrueFalseRow(Resources.lblBoundedness, Resources.lblBounded, Resources.lblNotBounded);
            tflDeadlockFree = AddTrueFalseRow(Resources.lblDeadlockFreedom, Resources.lblDeadlockFree, Resources.lblNotDeadlockFree);
            tflReversible = AddTrueFalseRow(Resources.lblReversibility, Resources.lblReversible, Resources.lblNotReversible);
            toolTip.SetToolTip(tflReversible, Resources.defMegfordithatosag);
            tflPersistent = AddTrueFalseRow(Resources.lblPersistency, Resources.lblPersistent, Resources.lblNotPersistent);
            tflBFair = AddTrueFalseRow(Resources.lblBFairness, Resources.lblBFair, Resources.lblNotBFair);
            lblNumberOfStatesValue = new Label { AutoSize = true, Text = Resources.lblWaiting };
            AddRow(Resources.lblNumberOfStates, lblNumberOfStatesValue);

            rowTop += 12;
            AddLink("llbPInv", Resources.llbPInv, llbPInv_LinkClicked);
            AddLink("llbTInv", Resources.llbTInv, llbTInv_LinkClicked);
            AddLink("llbSaveAdjMatrix", Resources.llbSaveAdjMatrix, llbSaveAdjMatrix_LinkClicked);
            llbSaveReachabilityGraph = AddLink("llbSaveReachabilityGraph", Resources.llbSaveReachabilityGraph, llbSaveReachabilityGraph_LinkClicked);
            AddLink("llbSaveCoverabilityGraph", Resources.llbSaveCoverabilityGraph, llbSaveCoverabilityGraph_LinkClicked);
            llbWriteBounds = AddLink("llbWriteBounds", Resources.llbWriteBounds, llbWriteBounds_LinkClicked);
            llbCTLExpression = AddLink("llbCTLExpression", Resources.llbCTLExpression, llbCTLExpression_LinkClicked);
            llbFullCTLExpression = AddLink("llbFullCTLExpression", Resources.llbFullCTLExpression, llbFullCTLExpression_LinkClicked);
            // These need a finite state space; they are enabled once the net is found bounded.
            EnableStateSpaceLinks(false);

            this.btnClose = new Button { Text = "Bezárás", DialogResult = DialogResult.OK, Location = new Point(313, rowTop + 12), Size = new Size(75, 23) };
            this.AcceptButton = this.btnClose;
            this.ClientSize = new Size(400, rowTop + 47);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormNetProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Resources.titleNetProperties;
            this.Shown += (s, e) => CalculateDynamicProperties();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A header is drawn in bold, 8 pixels below the previous row, and takes 22 pixels; for
        /// example, the first header lands at 20 and moves rowTop to 42.
        /// </summary>
        private void AddHeader(string text)
        {
            rowTop += 8;
            Label header = new Label { Text = text, AutoSize = true, Location = new Point(12, rowTop) };
            header.Font = new Font(header.Font, FontStyle.Bold);
            Controls.Add(header);
            rowTop += 22;
        }

        /// <summary>
        /// Captions sit at x 20 and values at x 170 on the same line, 22 pixels per row.
        /// </summary>
        private void AddRow(string caption, Control value)
        {
            Controls.Add(new Label { Text = caption, AutoSize = true, Location = new Point(20, rowTop) });
            value.Location = new Point(170, rowTop);
            Controls.Add(value);
            rowTop += 22;
        }

        /// <summary>
        /// Starts with the waiting text until the dynamic analysis sets Value.
        /// </summary>
        private TrueFalseLabel AddTrueFalseRow(string caption, string positive, string negative)
        {
            TrueFalseLabel label = new TrueFalseLabel
            {
                PositiveString = positive,
                NegativeString = negative,
                UnknownString = Resources.strUnknown,
                AutoSize = true,
                Text = Resources.lblWaiting
            };
            AddRow(caption, label);
            return label;
        }

        private LinkLabel AddLink(string name, string text, LinkLabelLinkClickedEventHandler handler)
        {
            LinkLabel link = new LinkLabel { Name = name, Text = text, AutoSize = true, Location = new Point(20, rowTop) };
            // An error of the analysis behind a link is shown, not left to end the program; the
            // marking the analysis leaves in the net is put back.
            link.LinkClicked += (s, e) =>
            {
                Dictionary<Place, int> marking = SaveMarking();
                try
                {
                    handler(s, e);
                }
                catch (Exception ex)
                {
                    // Only the message is shown; the exception type and stack trace are dropped.
                    MessageBox.Show(string.Format(Resources.stringErrorOccurred, ex.Message));
                }
                finally
                {
                    RestoreMarking(marking);
                }
            };
            Controls.Add(link);
            rowTop += 22;
            return link;
        }

        /// <summary>
        /// These are the four links whose fields are kept. They start disabled, and only the end of
        /// a successful bounded analysis enables them.
        /// </summary>
        private void EnableStateSpaceLinks(bool enabled)
        {
            llbSaveReachabilityGraph.Enabled = enabled;
            llbWriteBounds.Enabled = enabled;
            llbCTLExpression.Enabled = enabled;
            llbFullCTLExpression.Enabled = enabled;
        }

        #endregion

        #region Structural properties

        /// <summary>
        /// Pureness and the net subclass from the arcs of the root net and its subnets; reference
        /// places count as their original place, inhibitor arcs carry no flow and are left out.
        /// </summary>
        private void CalculateStructuralProperties()
        {
            // pre[p] = •p, post[p] = p•, inputs[t] = •t
            Dictionary<Place, HashSet<Transition>> pre = new Dictionary<Place, HashSet<Transition>>();
            Dictionary<Place, HashSet<Transition>> post = new Dictionary<Place, HashSet<Transition>>();
            Dictionary<Transition, HashSet<Place>> inputs = new Dictionary<Transition, HashSet<Place>>();
            // Only places without a parent reference get entries; arcs reach them through
            // RealSource and RealTarget.
            foreach (Place p in pn.GetPlaces().Where(p => !p.HasParentReference()))
            {
                pre.Add(p, new HashSet<Transition>());
                post.Add(p, new HashSet<Transition>());
            }

            bool pure = true;
            bool ordinary = true;
            bool stateMachine = true;
            foreach (Transition t in pn.GetTransitions())
            {
                // Input places ignore inhibitor arcs, but every output edge counts; a place joined
                // by two arcs to the same transition appears once in the set.
                HashSet<Place> tIn = new HashSet<Place>(t.InputEdges.Where(e => !e.Inhibitor).Select(e => (Place)e.RealSource));
                HashSet<Place> tOut = new HashSet<Place>(t.OutputEdges.Select(e => (Place)e.RealTarget));
                inputs.Add(t, tIn);
                // One arc, input or output, with a weight above 1 makes the net non-ordinary; for
                // example, an output weight of 2 sends the subclass straight to the general
                // result.
                if (t.InputEdges.Where(e => !e.Inhibitor).Concat(t.OutputEdges).Any(e => e.Weight > 1))
                    ordinary = false;
                // A place that is both an input and an output of the same transition makes the net
                // impure.
                if (tIn.Overlaps(tOut))
                    pure = false;
                // For a state machine, every transition needs exactly one input place and one
                // output place, counted as distinct places.
                if (tIn.Count != 1 || tOut.Count != 1)
                    stateMachine = false;
                foreach (Place p in tIn)
                    post[p].Add(t);
                foreach (Place p in tOut)
                    pre[p].Add(t);
            }
            tflPure.Value = pure;

            // For a marked graph, every place needs exactly one input transition and exactly one
            // output transition.
            bool markedGraph = pre.Keys.All(p => pre[p].Count == 1 && post[p].Count == 1);
            // For free choice, a place with several output transitions must be the only input
            // place of each of them; for example, p feeding t1 and t2 passes only if neither t1
            // nor t2 has another input place.
            bool freeChoice = post.Keys.All(p => post[p].All(t => post[p].Count == 1 || inputs[t].Count == 1));
            bool extendedFreeChoice = true;
            bool asymmetricChoice = true;
            // All ordered pairs are compared, including a place with itself, which always passes.
            // Pairs with disjoint post-sets are skipped; overlapping post-sets must be equal for
            // extended free choice and nested for asymmetric choice.
            foreach (Place p1 in post.Keys)
                foreach (Place p2 in post.Keys)
                {
                    if (!post[p1].Overlaps(post[p2]))
                        continue;
                    // For example, p1• = {t1,t2} and p2• = {t2} overlap but differ, which breaks
                    // extended free choice but keeps asymmetric choice, since {t2} is a subset of
                    // {t1,t2}.
                    if (!post[p1].SetEquals(post[p2]))
                        extendedFreeChoice = false;
                    if (!post[p1].IsSubsetOf(post[p2]) && !post[p2].IsSubsetOf(post[p1]))
                        asymmetricChoice = false;
                }

            // the subclasses are defined for ordinary nets (every arc of weight 1)
            if (!ordinary)
                lblSubclassValue.Text = Resources.stringPN;
            else if (stateMachine && markedGraph)
                lblSubclassValue.Text = Resources.stringMGSM;
            else if (stateMachine)
                lblSubclassValue.Text = Resources.stringSM;
            else if (markedGraph)
                lblSubclassValue.Text = Resources.stringMG;
            else if (freeChoice)
                lblSubclassValue.Text = Resources.stringFC;
            else if (extendedFreeChoice)
                lblSubclassValue.Text = Resources.stringEFC;
            else if (asymmetricChoice)
                lblSubclassValue.Text = Resources.stringAC;
            else
                lblSubclassValue.Text = Resources.stringPN;
        }

        #endregion

        #region Dynamic properties

        /// <summary>
        /// Boundedness from the coverability graph (an ω anywhere: not bounded). On a bounded net
        /// the reachability graph gives the rest; on an unbounded one only a dead node of the
        /// coverability graph tells something (a deadlock). Both graphs start from the initial
        /// marking; the net's current marking is put back afterwards.
        /// </summary>
        private void CalculateDynamicProperties()
        {
            lblNumberOfStatesValue.Text = Resources.lblInProgress;
            // Repaints now so the in-progress text is visible before the analyses block the UI
            // thread.
            Refresh();
            Dictionary<Place, int> marking = SaveMarking();
            try
            {
                List<ReachabilityGraphNode> nodes;
                Dictionary<Place, int> placeIDs;
                // null: the tree grew over its node limit, nothing is known
                if (Reachability.CreateCoverabilityGraph(pn, out nodes, out placeIDs) == null)
                {
                    // Every property is set to null, the undecided value.
                    tflBounded.Value = tflDeadlockFree.Value = tflReversible.Value = tflPersistent.Value = tflBFair.Value = null;
                    lblNumberOfStatesValue.Text = Resources.strUnknown;
                    return;
                }
                if (nodes.Any(n => n.tokens.Any(ReachabilityGraphNode.IsInfinity)))
                {
                    tflBounded.Value = false;
                    // When no dead node exists, deadlock freedom is left undecided (null), not set
                    // to true.
                    tflDeadlockFree.Value = nodes.Any(n => n.nextState.Count == 0) ? false : (bool?)null;
                    tflReversible.Value = tflPersistent.Value = tflBFair.Value = null;
                    lblNumberOfStatesValue.Text = Resources.stringInfinity;
                    return;
                }
                // This is the largest token count of any place in any node; DefaultIfEmpty gives 0
                // for a net without places instead of throwing. A bound of 0 or 1 is labelled a
                // safe net; for example, a bound of 3 gives the n-bounded text with 3.
                int bound = nodes.Max(n => n.tokens.DefaultIfEmpty(0).Max());
                tflBounded.PositiveString = bound <= 1 ? Resources.strSafeNet : string.Format(Resources.lblNBounded, bound);
                tflBounded.Value = true;

                // The reachability graph is built from scratch and reports its growing state count
                // to the label; nodes and placeIDs are overwritten.
                ReachabilityGraphNode root = Reachability.CreateReachabilityGraph(pn, ReportStateCount, out nodes, out placeIDs);
                // The net is deadlock-free only if every reachable marking has at least one
                // successor.
                tflDeadlockFree.Value = nodes.All(n => n.nextState.Count > 0);
                tflReversible.Value = IsReversible(root, nodes);
                tflPersistent.Value = IsPersistent(nodes);
                tflBFair.Value = IsBFair(nodes);
                lblNumberOfStatesValue.Text = nodes.Count.ToString();
                // Reached only when every analysis above has finished, so an exception leaves the
                // state-space links disabled.
                EnableStateSpaceLinks(true);
            }
            catch (Exception ex)
            {
                // Errors are shown, not rethrown, so the dialog stays open with whatever labels
                // were already set.
                MessageBox.Show(string.Format(Resources.stringErrorOccurred, ex.Message));
            }
            finally
            {
                RestoreMarking(marking);
            }
        }

        /// <summary>
        /// The graph builders fire the net itself, starting from the initial marking.
        /// </summary>
        private Dictionary<Place, int> SaveMarking()
        {
            // Uses the same place filter as CalculateStructuralProperties, so reference places are
            // skipped.
            return pn.GetPlaces().Where(p => !p.HasParentReference()).ToDictionary(p => p, p => p.TokenCount);
        }

        private static void RestoreMarking(Dictionary<Place, int> marking)
        {
            foreach (KeyValuePair<Place, int> pair in marking)
                pair.Key.TokenCount = pair.Value;
        }

        private void ReportStateCount(int stateCount)
        {
            // Passed to CreateReachabilityGraph; Refresh repaints the label at once because the UI
            // thread is busy building the graph.
            lblNumberOfStatesValue.Text = Resources.lblInProgress + " " + stateCount;
            lblNumberOfStatesValue.Refresh();
        }

        /// <summary>
        /// Reversible: the initial marking is reachable from every reachable marking, i.e. the
        /// backward search from the root meets every node.
        /// </summary>
        private static bool IsReversible(ReachabilityGraphNode root, List<ReachabilityGraphNode> nodes)
        {
            // Reverse adjacency: each node lists the nodes that have an edge into it.
            Dictionary<ReachabilityGraphNode, List<ReachabilityGraphNode>> predecessors = nodes.ToDictionary(n => n, n => new List<ReachabilityGraphNode>());
            foreach (ReachabilityGraphNode node in nodes)
                foreach (ReachabilityGraphNode next in node.nextState.Values)
                    predecessors[next].Add(node);

            HashSet<ReachabilityGraphNode> reached = new HashSet<ReachabilityGraphNode> { root };
            Queue<ReachabilityGraphNode> queue = new Queue<ReachabilityGraphNode>(reached);
            while (queue.Count > 0)
                foreach (ReachabilityGraphNode node in predecessors[queue.Dequeue()])
                    if (reached.Add(node))
                        queue.Enqueue(node);
            // Every node reached backwards from root can return to the initial marking. For
            // example, a dead node other than root is never reached, so the net is not reversible.
            return reached.Count == nodes.Count;
        }

        /// <summary>
        /// Persistent: in no reachable marking does firing one enabled transition disable another.
        /// </summary>
        private static bool IsPersistent(List<ReachabilityGraphNode> nodes)
        {
            // For each marking and each pair of distinct enabled transitions, the successor
            // reached by firing one must still have an edge labelled with the other.
            foreach (ReachabilityGraphNode node in nodes)
                foreach (KeyValuePair<Transition, ReachabilityGraphNode> fired in node.nextState)
                    foreach (Transition other in node.nextState.Keys)
                        if (other != fired.Key && !fired.Value.nextState.ContainsKey(other))
                            return false;
            return true;
        }

        /// <summary>
        /// B-fair: no transition can fire unboundedly often while another never fires, i.e. for
        /// every transition t the reachability graph without the t edges has no cycle (checked by
        /// removing nodes without incoming edges until none is left).
        /// </summary>
        private bool IsBFair(List<ReachabilityGraphNode> nodes)
        {
            foreach (Transition t in pn.GetTransitions())
            {
                // In-degrees count only edges not labelled t, so the graph being checked is the
                // one with t's edges removed.
                Dictionary<ReachabilityGraphNode, int> indegree = nodes.ToDictionary(n => n, n => 0);
                foreach (ReachabilityGraphNode node in nodes)
                    foreach (KeyValuePair<Transition, ReachabilityGraphNode> pair in node.nextState)
                        if (pair.Key != t)
                            indegree[pair.Value]++;

                // This is Kahn's algorithm: nodes with no incoming edge are removed one at a time,
                // lowering the in-degrees of their successors.
                Queue<ReachabilityGraphNode> queue = new Queue<ReachabilityGraphNode>(nodes.Where(n => indegree[n] == 0));
                int removed = 0;
                while (queue.Count > 0)
                {
                    ReachabilityGraphNode node = queue.Dequeue();
                    removed++;
                    foreach (KeyValuePair<Transition, ReachabilityGraphNode> pair in node.nextState)
                        if (pair.Key != t && --indegree[pair.Value] == 0)
                            queue.Enqueue(pair.Value);
                }
                // Leftover nodes lie on or after a cycle that avoids t. For example, a self-loop
                // of another transition u lets u fire forever while t never fires, so the net is
                // not B-fair.
                if (removed < nodes.Count)
                    return false;
            }
            return true;
        }

        #endregion

        #region Links

        private void llbPInv_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AdjacencyAnalysis adjacencyAnalysis = new AdjacencyAnalysis();
            // Each link builds a fresh AdjacencyAnalysis over the root net, so nothing is shared
            // between clicks.
            adjacencyAnalysis.Analyze(pn, this, false);
            InfoForm infoForm = new InfoForm();
            // The result window is shown only when MartinezSilvaP returns true.
            if (adjacencyAnalysis.MartinezSilvaP(infoForm, null, this))
                infoForm.Show();
        }

        private void llbTInv_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AdjacencyAnalysis adjacencyAnalysis = new AdjacencyAnalysis();
            adjacencyAnalysis.Analyze(pn, this, false);
            InfoForm infoForm = new InfoForm();
            if (adjacencyAnalysis.MartinezSilvaT(infoForm, null, this))
                infoForm.Show();
        }

        private void llbSaveAdjMatrix_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AdjacencyAnalysis adjacencyAnalysis = new AdjacencyAnalysis();
            adjacencyAnalysis.Analyze(pn, this, false);
            adjacencyAnalysis.SaveAdjacencyMatrix();
        }

        private void llbSaveReachabilityGraph_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A null path saves nothing.
            string filename = PetriTool.Helper.GraphVizHelper.AskUserForDotPath("reachability.dot");
            if (filename != null)
                SaveReachabilityGraph(filename);
        }

        private void llbSaveCoverabilityGraph_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string filename = PetriTool.Helper.GraphVizHelper.AskUserForDotPath("coverability.dot");
            if (filename != null)
                SaveCoverabilityGraph(filename);
        }

        private void SaveReachabilityGraph(string filename)
        {
            List<ReachabilityGraphNode> nodes;
            Dictionary<Place, int> placeIDs;
            // The graph is built again at every save, without a progress callback.
            Reachability.CreateReachabilityGraph(pn, null, out nodes, out placeIDs);
            Reachability.SaveReachabilityGraph(filename, nodes, placeIDs);
        }

        private void SaveCoverabilityGraph(string filename)
        {
            List<ReachabilityGraphNode> nodes;
            Dictionary<Place, int> placeIDs;
            Reachability.CreateCoverabilityGraph(pn, out nodes, out placeIDs);
            // Written with the same writer as the reachability graph.
            Reachability.SaveReachabilityGraph(filename, nodes, placeIDs);
        }

        private void llbWriteBounds_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Reading AnalysisResult may start the MDD analysis; a null result shows nothing.
            if (AnalysisResult == null)
                return;
            StringBuilder sb = new StringBuilder();
            // One line per place from GetAllBounds, identified by the place's Name.
            foreach (KeyValuePair<Place, int> pair in AnalysisResult.GetAllBounds())
                sb.AppendLine(string.Format(Resources.stringTokenBoundsOfPlace, pair.Key.Name, pair.Value));
            MessageBox.Show(sb.ToString(), Resources.titleTokenBounds);
        }

        private void llbCTLExpression_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Reachability.ReachabilityAnalysis(AnalysisResult);
        }

        private void llbFullCTLExpression_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the model checker with this form as owner, only when a result exists.
            if (AnalysisResult != null)
                AnalysisResult.ModelCheckGUI(this);
        }

        #endregion
    }
}
