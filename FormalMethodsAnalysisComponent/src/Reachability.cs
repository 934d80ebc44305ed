/*
 * Builds the state space of a Petri net by restoring a stored marking onto the live net, firing
 * one enabled transition and capturing the result as a new ReachabilityGraphNode. The net's token
 * counts are shared mutable state, so every firing is preceded by RestoreState.
 * CreateReachabilityGraph merges equal markings into a graph. CreateCoverabilityGraph grows a
 * tree, stops at repeated or dead markings, and replaces growing place counts with ω. Both share a
 * place-to-index map over places without a parent reference, which fixes the order of every token
 * vector. SaveReachabilityGraph writes the graph as Graphviz DOT, and ReachabilityAnalysis answers
 * one reachability question through a model checker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using PetriNetBase;
using MDDAnalysisComponent;

namespace FormalMethodsAnalysisComponent
{   
    public class Reachability
    {
        public static void ReachabilityAnalysis(MDDKMAnalysisResult analysisResult)
        {
            if (analysisResult == null || analysisResult.PetriNet == null)
                return;


            // The user enters the target state in this dialog; any result other than OK cancels
            // the check.
            FormSelectState formSelectState = new FormSelectState();
            if (formSelectState.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The entered state is wrapped in the CTL formula EF(...), which holds when some path
            // eventually reaches that state; one of two messages reports the outcome.
            bool hasState = analysisResult.ModelCheck("EF(" + formSelectState.Result + ")");
            MessageBox.Show(hasState == true
                ? "A megadott állapot elérhető."
                : "A megadott állapot nem elérhető.");
        }


        public delegate void ProgressReporter(int stateCount);

        /// <summary>
        /// Creates reachability graph of a given Petri Net.
        /// </summary>
        /// <param name="pn">Petri Net to generate the reachability graph for.</param>
        /// <param name="nodesList">List of nodes of the reachability graph.</param>
        /// <param name="placeIDs">Reference for the internal indexing of the vector of tokens.</param>
        /// <param name="progressReporter">Progress reporter.</param>
        /// <returns>Root node of the state-space</returns>
        public static ReachabilityGraphNode CreateReachabilityGraph(PetriNet pn, ProgressReporter progressReporter, out List<ReachabilityGraphNode> nodesList, out Dictionary<Place, int> placeIDs)
        {
            // Only places without a parent reference get an index, numbered 0, 1, 2… in GetPlaces
            // order. The same loop resets their tokens to the initial marking, so the root
            // captures M0.
            placeIDs = new Dictionary<Place, int>();

            int cnt = 0;                
            foreach (Place p in pn.GetPlaces())
            {
                if (!p.HasParentReference())
                {
                    placeIDs.Add(p, cnt++);
                    p.TokenCount = p.InitialTokenCount;
                }
            }

            ReachabilityGraphNode root = CaptureState(pn, placeIDs);

            // Used as a set: lookup goes through ReachabilityGraphNode's token-based Equals and
            // GetHashCode, and the value is the first stored instance for that marking.
            Dictionary<ReachabilityGraphNode, ReachabilityGraphNode> nodes = new Dictionary<ReachabilityGraphNode, ReachabilityGraphNode>();
            List<ReachabilityGraphNode> incompleteNodes = new List<ReachabilityGraphNode>();

            nodes.Add(root, root);
            incompleteNodes.Add(root);
            // The loop has no node limit and ends only when a pass adds no new marking.
            while (incompleteNodes.Count > 0)
            {
                // Progress is reported only when the node count is a multiple of 15 at the top of
                // a pass, so a count can be reported repeatedly or skipped.
                if (progressReporter != null && nodes.Count % 15 == 0)
                    progressReporter(nodes.Count);
                // Taking from the front and appending at the end makes the exploration
                // breadth-first.
                ReachabilityGraphNode inode = incompleteNodes.First();
                incompleteNodes.Remove(inode);
                // The keys are copied because inode.nextState is written inside the firing loop,
                // and writing while enumerating its Keys can throw.
                List<Transition> enabledTransitions = new List<Transition>();
                foreach (Transition t in inode.nextState.Keys)
                {
                    enabledTransitions.Add(t);
                }
                foreach (Transition t in enabledTransitions)
                {
                    // Each earlier firing changed the net's tokens, so the marking of inode is
                    // restored before every transition fires.
                    RestoreState(inode, pn, placeIDs);
                    t.Fire();
                    ReachabilityGraphNode m1 = CaptureState(pn, placeIDs);
                    if (nodes.ContainsKey(m1))
                    {
                        // An equal marking already exists, so the edge points at the stored
                        // instance and no duplicate node is created.
                        m1 = nodes[m1];
                    }
                    else
                    {
                        nodes.Add(m1, m1);
                        incompleteNodes.Add(m1);
                    }

                    inode.nextState[t] = m1;
                }
            }
            nodesList = new List<ReachabilityGraphNode>();
            foreach (ReachabilityGraphNode node in nodes.Keys)
            {
                nodesList.Add(node);
            }
            if (progressReporter != null)
                progressReporter(nodes.Count);

            return root;
        }


        /// <summary>
        /// Builds a node from the net's current tokens: the vector is indexed by placeIDs, and
        /// nextState gets one null-valued entry per transition enabled now. A null entry marks a
        /// successor that is not yet computed.
        /// </summary>
        static ReachabilityGraphNode CaptureState(PetriNet pn, Dictionary<Place, int> placeIDs)
        {
            ReachabilityGraphNode node = new ReachabilityGraphNode();
            node.tokens = new int[placeIDs.Count];

            foreach (KeyValuePair<Place, int> p in placeIDs)
            {
                if (!p.Key.HasParentReference())
                {
                    node.tokens[p.Value] = p.Key.TokenCount;
                }
            }
            foreach (Transition transition in pn.GetEnabledTransitions())
            {
                node.nextState.Add(transition, null);
            }
            return node;
        }
 
        /// <summary>
        /// Token values at or above this threshold are treated as ω by IsInfinity, ToString and the
        /// covering logic.
        /// </summary>
        public const int constInfinite = 1073741822;
        /// <summary>
        /// Node limit for CreateCoverabilityGraph.
        /// </summary>
        private const long MAX_NODES = 30000L;
        private const bool VERBOSE_OUTPUT = false;
        static void RestoreState(ReachabilityGraphNode node, PetriNet pn, Dictionary<Place, int> placeIDs)
        {
            foreach (KeyValuePair<Place, int> p in placeIDs)
            {
                if (!p.Key.HasParentReference())
                {
                    // An ω place is loaded with 100000 tokens above the threshold, so firing can
                    // remove some and the count still reads as ω. Example: firing that takes 2
                    // tokens leaves constInfinite + 99998, which CaptureState records and
                    // IsInfinity still reports as ω.
                    if (node.tokens[p.Value] >= constInfinite)
                        p.Key.TokenCount = constInfinite + 100000;
                    else
                        p.Key.TokenCount = node.tokens[p.Value];
                }   
            }
        }

        public static void SaveReachabilityGraph(string filename, 
            List<ReachabilityGraphNode> nodesList, Dictionary<Place, int> placeIDs)
        {
            string header = "";
            if (placeIDs!= null)
            {
                header = "Format: (";
                // Places are arranged by their index so the DOT label lists names in the same
                // order as each node's token vector.
                Place[] p = new Place[placeIDs.Count];
                foreach (var pair in placeIDs)
                {
                    p[pair.Value] = pair.Key;
                }
                for (int i = 0; i < p.Length; i++)
                {
                    header += p[i].Name;
                    if (i != p.Length - 1)
                        header += ", ";
                }
                header += ")";
            }
            TextWriter tw = new StreamWriter(filename);
            // Opens a Graphviz digraph, laid out top-down, with the place order as its label; "{{"
            // is the escaped form of a literal brace in the format string.
            tw.WriteLine("digraph mygraph {{" +
				"\nrankdir=TD;" +
				"\nlabel=\"{0}\"\n", header);

            tw.WriteLine("node [shape = ellipse];");


            foreach (ReachabilityGraphNode node in nodesList)
            {
                // The node label is its marking written as "(a,b,…)" with ω substituted for
                // infinite counts.
                string label = node.ToString("(", ")", ",", true);
                string nodeName = node.Id;
                tw.WriteLine("{0} [ label = \"{1}\"];", nodeName, label);
                foreach (KeyValuePair<Transition, ReachabilityGraphNode> pair in node.nextState)
                {
                    
                    // Only computed successors become edges, each labelled with the transition
                    // name.
                    if (pair.Value != null)
                        tw.WriteLine("{0} -> {1} [ label = \"{2}\" ];", nodeName, pair.Value == null ? "XXX" : pair.Value.Id, pair.Key.Name);
                }
            }
            tw.WriteLine("}");
            tw.Close();

        }

        /// <summary>
        /// Diagnostic output
        /// </summary>
        /// <param name="format">
        /// Format string for the information to write to the output.
        /// </param>
        /// <param name="args">
        /// Arguments to be inserted to the format string before writing to the output.
        /// </param>
        static void DiagnosticOutput(string format, params object[] args)
        {
            //nop;
        }

        /// <summary>
        /// This overload and the params version do nothing, so every DiagnosticOutput call has no
        /// effect at runtime.
        /// </summary>
        private static void DiagnosticOutput(string format)
        {
            //nop;
        }



        public static ReachabilityGraphNode CreateCoverabilityGraph(PetriNet pn, out List<ReachabilityGraphNode> nodesList, out Dictionary<Place, int> placeIDs)
        {
            placeIDs = new Dictionary<Place, int>();
            steps = 0;

            int cnt = 0;                
            foreach (Place p in pn.GetPlaces())
            {
                if (!p.HasParentReference())
                {
                    placeIDs.Add(p, cnt++);
                    p.TokenCount = p.InitialTokenCount;
                }
            }
            ReachabilityGraphNode root = CaptureState(pn, placeIDs);
            // A List rather than a dictionary: equal markings stay separate instances, which keeps
            // the result a tree.
            List<ReachabilityGraphNode> nodes = new List<ReachabilityGraphNode>();
            List<ReachabilityGraphNode> incompleteNodes = new List<ReachabilityGraphNode>();
                
            nodes.Add(root);
            incompleteNodes.Add(root);
                
            Stack<ReachabilityGraphNode> pathToNode = new Stack<ReachabilityGraphNode>();

            while (incompleteNodes.Count > 0)
            {
                int c = incompleteNodes.Count;
                var node = incompleteNodes.First();
                incompleteNodes.Remove(node);
                    
                // Guards that exactly one entry left the work list.
                if (c != incompleteNodes.Count + 1) throw new Exception("Error occurred while removing a node from the list of nodes to be processed in coverability tree generation.");

                DiagnosticOutput("Selecting next M from the incomplete nodes: {0}", node.ToString());
                // The path runs from node up to root and includes node itself, so a count above
                // one means an ancestor has an equal marking, with ω counted equal to ω. Such a
                // node is left as a leaf.
                var path = FindPathInTree(root, node, nodes);
                if (path.Count(x => x.Equals(node)) > 1)
                {
                    DiagnosticOutput("  {0} node was already present on the path from root. Marked as old state, goto MAIN.", node.ToString());
                }
                else
                {
                    var enabledTransitions = EnabledTransitionsInNode(node, pn, placeIDs);
                    // A node with no enabled transitions stays a leaf with an empty nextState.
                    if (enabledTransitions.Count == 0)
                    {
                        DiagnosticOutput("  The set of enabled transitions in node {0} is empty. Marked as dead state, goto MAIN.", node.ToString());
                    }
                    else
                    {
                        foreach (var transition in enabledTransitions)
                        {
                            DiagnosticOutput("   For the enabled transition {0}...", transition.Name);
                            RestoreState(node, pn, placeIDs);
                            transition.Fire();
                            ReachabilityGraphNode m1 = CaptureState(pn, placeIDs);

                            DiagnosticOutput("      M' = {0}", m1.ToString());
                            DiagnosticOutput("      Finding covered state in the path from root...");

                            // FindCoveringState may overwrite m1's tokens with ω before m1 is
                            // stored, so the stored node already carries the ω marking.
                            bool found = FindCoveringState(m1, path) ;

                            DiagnosticOutput("      Covered state found: {0}.", found);


                            // Every successor is stored and queued whether or not it covered an
                            // ancestor; repeats are cut later by the path check.
                            nodes.Add(m1);

                            if (found)
                            {
                                DiagnosticOutput("      M' covers a M'' on the path. The marking of the covered places are replaced by ω: {0}", m1);
                                incompleteNodes.Add(m1);
                            }
                            else
                            {
                                DiagnosticOutput("      M' does not cover any M'' on the path. It is kept as {0} and added to the list of nodes to be checked.", m1);
                                incompleteNodes.Add(m1);
                            }

                            DiagnosticOutput("      Adding M->M' edge labelled with {0}.", transition.Name);
                            node.nextState[transition] = m1;
                        }

                        // The limit is checked only after a node is fully expanded, so the count
                        // can exceed MAX_NODES by that node's successors. On abort the caller gets
                        // null and an empty list.
                        if (nodes.Count > MAX_NODES)
                        {
                            Console.WriteLine("Reachability tree generation ABORTED due to the excessive amount of nodes.");
                            nodesList = new List<ReachabilityGraphNode>();
                            return null;
                        }
                    }
                }
            }
            nodesList = new List<ReachabilityGraphNode>();
            foreach (ReachabilityGraphNode node in nodes)
            {
                nodesList.Add(node);
            }

            return root;
        }

        /// <summary>
        /// Loads the node's marking into the net and collects the enabled transitions; items that
        /// are not Transition instances are dropped.
        /// </summary>
        private static List<Transition> EnabledTransitionsInNode(ReachabilityGraphNode node, PetriNet pn, Dictionary<Place, int> placeIDs)
        {
            RestoreState(node, pn, placeIDs);
            var transitions = new List<Transition>();

            foreach (var transition in pn.GetEnabledTransitions())
            {
                if (transition is Transition)
                    transitions.Add((Transition)transition);
            }
            return transitions;
        }

        /// <summary>
        /// Finds the path in the incomplete tree from node to root.
        /// </summary>
        private static IList<ReachabilityGraphNode> FindPathInTree(ReachabilityGraphNode root, ReachabilityGraphNode node, IEnumerable<ReachabilityGraphNode> nodes)
        {
            // Climbs from node to root. Each step scans every node for the first one that has the
            // current end as a nextState value, using reference equality. Distinct instances with
            // equal markings are therefore never confused.
            List<ReachabilityGraphNode> path = new List<ReachabilityGraphNode>();
            path.Add(node);
            while (path.Last() != root)
            {
                bool found = false;
                foreach (var item in nodes)
                {
                    foreach (var next in item.nextState.Values)
                    {
                        if (next == path.Last() && !found)
                        {
                            path.Add(item);
                            found = true;
                        }
                        if (found)
                            break;
                    }
                    if (found)
                        break;
                }
                // When no parent is found the result is null rather than a partial path.
                if (!found)
                {
                    Console.WriteLine("ERROR: path not found to root");
                    return null;
                }
            }
            return path;
        }


        /// <summary>
        /// Determines whether newNode covers one of the elements in the list of the nodes,
        /// and if so, replaces its strictly greater markings by ω.
        /// </summary>
        static bool FindCoveringState(ReachabilityGraphNode newNode, IEnumerable<ReachabilityGraphNode> nodes)
        {
            // isSpecialCase: some place of newNode is strictly greater. isSubtree: no place is
            // smaller, apart from two ω values that differ.
            bool isSpecialCase;
            bool isSubtree;
                
            foreach (ReachabilityGraphNode node in nodes)
            {
                isSpecialCase = false;
                isSubtree = true;

                for (int i = 0; i < node.tokens.Length; ++i)
                {
                    if (
                        (ReachabilityGraphNode.IsInfinity(newNode.tokens[i]) && !ReachabilityGraphNode.IsInfinity(node.tokens[i])) || 
                        (newNode.tokens[i] > node.tokens[i]))
                    {
                        isSpecialCase = true;
                    } 
                    if (newNode.tokens[i] < node.tokens[i])
                    {
                        // Two ω values can differ numerically, for example after RestoreState's
                        // offset and a firing, so that case does not break covering.
                        if (!(ReachabilityGraphNode.IsInfinity(newNode.tokens[i]) && ReachabilityGraphNode.IsInfinity(node.tokens[i])) )
                        {
                            isSubtree = false;
                            break;
                        }
                    }

                }
                // Example: an ancestor (1,0) and newNode (1,2) give no smaller place and one
                // greater, so newNode becomes (1,ω). Against (1,0), newNode (0,2) is not covering
                // because its first place is smaller.
                if (isSpecialCase)
                    if (isSubtree)
                    {
                        for (int i = 0; i < node.tokens.Length; ++i)
                        {
                            if (newNode.tokens[i] > node.tokens[i])
                            {
                                newNode.tokens[i] = constInfinite;
                            }
                        }
                            
                        // Stops at the first covered node on the path, starting from the parent.
                        return true;
                    }
            }
            return false;
        }
        private static long steps;
    }

}
