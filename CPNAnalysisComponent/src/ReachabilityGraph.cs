using System;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase.CPN;
using PetriNetBase;
using System.Windows.Forms;
using PetriNetBase.CPN.Binding;
using System.IO;

namespace CPNAnalysisComponent
{
    class CReachabilityGraph
    {
        private PetriNet petriNet;
        Dictionary<ColouredPlace, int> placeIDs;
        List<CReachabilityGraphNode> nodesList;
        CReachabilityGraphNode root;

        public CReachabilityGraph(PetriNet pn)
        {
            petriNet = pn;
        }

        public int NodeCount
        {
            get
            {
                return nodesList.Count;
            }
        }

        /// <summary>
        /// Breadth-first exploration: every state is restored into the live net, each enabled
        /// binding is fired, and the result is compared with known states. The net is left in the
        /// last fired state, not the initial one. A net with unbounded reachable states never ends.
        /// </summary>
        public CReachabilityGraphNode CreateReachabilityGraph()
        {
            // Reset first so the root state is the initial marking, not whatever the editor last
            // showed.
            petriNet.ResetNet();

            //prepare lookup table for coloured places without parent
            int i = 0;
            // Only places without a parent reference form the state vector; their index here is
            // their slot in every node's token array and in the saved format label.
            placeIDs = new Dictionary<ColouredPlace, int>();
            foreach (var cp in petriNet.GetColouredPlaces())
            {
                if (!cp.HasParentReference())
                {
                    placeIDs.Add(cp, i++);
                    cp.ResetTokens();
                }
            }

            // Keyed by token content, so a state reached twice maps to the first node object and
            // edges share it.
            var knownNodes = new Dictionary<CReachabilityGraphNode, CReachabilityGraphNode>();
            var toQueue = new List<CReachabilityGraphNode>();

            //create first node
            root = CaptureCurrentPNState();
            knownNodes.Add(root, root);
            toQueue.Add(root);

            do
            {
                //take node
                var node = toQueue.First();
                // Removing the first element of a List shifts the rest, so each dequeue costs time
                // linear in the queue length.
                toQueue.Remove(node);

                //fire transitions and enqueue their results
                var keys = new List<TransitionBindingPair>(); //doesn't allow modification iterating over keys
                foreach (var key in node.nextState.Keys)
                    keys.Add(key);

                foreach (var nextTransition in keys)
                {
                    //set net to the current state
                    RestoreState(node);

                    //fire chosen transition of the net
                    nextTransition.Transition.FireWithBinding(nextTransition.Binding);

                    //capture resulting state
                    CReachabilityGraphNode newNode = CaptureCurrentPNState();

                    //if already discoverd, set reference
                    if (knownNodes.ContainsKey(newNode))
                    {
                        // Swap the fresh duplicate for the stored node; the duplicate still
                        // consumed an id, so ids have gaps.
                        newNode = knownNodes[newNode];
                    }
                    else //enqueue for processing
                    {
                        // A node is added to the known set before it is processed, so each
                        // distinct state is expanded exactly once.
                        knownNodes.Add(newNode, newNode);
                        toQueue.Add(newNode);
                    }

                    //set edge
                    node.nextState[nextTransition] = newNode;
                }
                //until no more nodes are found
            } while (toQueue.Count>0);

            //convert dictionary to list
            nodesList = new List<CReachabilityGraphNode>();
            // Order follows dictionary enumeration, which decides the order nodes appear in the
            // saved file.
            foreach (var cn in knownNodes.Keys)
                nodesList.Add(cn);

            return root;
        }

        /// <summary>
        /// True if any reachable state has no enabled binding; throws if called before
        /// CreateReachabilityGraph.
        /// </summary>
        public bool HasDeadlock
        {
            get
            {
                foreach (var node in nodesList)
                {
                    if (node.nextState.Count == 0)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Snapshot of the current marking plus every enabled transition-binding pair, each with a
        /// null target until fired.
        /// </summary>
        private CReachabilityGraphNode CaptureCurrentPNState()
        {
            var cn = new CReachabilityGraphNode();

            //find out about base coloured places and create their copies
            cn.tokens = new MultiSet<ColouredDescartesToken>[placeIDs.Count];
            foreach (var cp in placeIDs)
            {
                if (!cp.Key.HasParentReference()) //only those that have no "parent"
                {
                    // A copy is stored so later firings on the live net cannot change this
                    // snapshot.
                    cn.tokens[cp.Value] = cp.Key.Tokens.MakeCopy(); //tokens are immutable and deeply immutable, copy is enough
                }
                foreach (var t in cn.tokens[cp.Value].ElementsWithoutMultiplicity)
                {
                    var utf8 = t[0];
                }
            }

            //find out all transitions that can fire and set the structure
            List<GlobalBinding> bindings;
            foreach (var ct in petriNet.GetColouredTransitions())
            {
                bindings = ct.GetPossibleBindings(false);
                if (bindings.Count > 0)
                {
                    foreach (var t in bindings)
                    {
                        //set node and binding as the next node reached by this binding
                        //set next state as NULL because it's not known yet
                        cn.nextState.Add(new TransitionBindingPair { Transition = ct, Binding = t }, null);
                    }
                }
            }

            return cn;
        }

        private void RestoreState(CReachabilityGraphNode node)
        {
            foreach (var cp in placeIDs)
            {
                if (!cp.Key.HasParentReference()) //only those that have no "parent"
                {
                    // Copied again so firing from the restored state does not alter the stored
                    // node.
                    cp.Key.Tokens = node.tokens[cp.Value].MakeCopy(); //tokens are immutable and deeply immutable, copy is enough
                }
            }
        }

        /// <summary>
        /// Writes a GraphViz DOT file: the graph label lists place names in token-array order, the
        /// root is drawn as a rectangle and all others as ellipses. Place names and token strings
        /// are inserted into quoted labels as they are.
        /// </summary>
        public void SaveReachabilityGraph(string filename)
        {
            string fmt = "";
            if (placeIDs != null)
            {
                fmt = "Format: (";

                var placeOrder = new ColouredPlace[placeIDs.Count]; //order places
                foreach (var pp in placeIDs)
                    placeOrder[pp.Value] = pp.Key;

                for (int i = 0; i < placeOrder.Length; i++)
                {
                    fmt += placeOrder[i].Name;
                    if (i != placeOrder.Length - 1)
                        fmt += ", ";
                }
                fmt += ")";
            }

            TextWriter tw = new StreamWriter(filename);
            // Doubled braces are needed because the string passes through format substitution.
            tw.WriteLine("digraph mygraph {{\nrankdir=TD;\nlabel=\"{0}\"\n", //escape escape quote
                fmt
                );
            tw.WriteLine("node [shape = ellipse];");

            foreach (var node in nodesList)
            {
                //node definition
                var str = node.ToString("(", ")", ",", true);

                //highlight root node
                if (node == root)
                    tw.WriteLine("node [shape = rectangle];");

                tw.WriteLine("{0} [ label = \"{1}\"];", //escape escape quote
                    node.Id, str);

                //unhighlight root node
                if (node == root)
                    tw.WriteLine("node [shape = ellipse];");

                //node edges
                foreach (var aedge in node.nextState)
                    tw.WriteLine("{0} -> {1} [ label = \"{2}\" ];", //escape escape quote
                        node.Id, aedge.Value.Id, aedge.Key.ToString());
            }

            tw.WriteLine("}");
            tw.Close();
        }
    }

    /// <summary>
    /// Represents a CPN state.
    /// </summary>
    public class CReachabilityGraphNode
    {
        internal MultiSet<ColouredDescartesToken>[] tokens;
        internal Dictionary<TransitionBindingPair, CReachabilityGraphNode> nextState
            = new Dictionary<TransitionBindingPair, CReachabilityGraphNode>();

        /// <summary>
        /// Ids are process-wide and keep increasing across runs, starting at 100; they are only DOT
        /// node names.
        /// </summary>
        private static int nextId = 100;
        private int id = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="CReachabilityGraphNode"/> class.
        /// </summary>
        public CReachabilityGraphNode()
        {
            id = nextId++;
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public int Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>
        /// Hashcode
        /// </returns>
        public override int GetHashCode()
        {
            // Order-sensitive: each slot is added then multiplied by 19, so swapped markings hash
            // differently; overflow wraps silently, which is harmless for hashing.
            int sum = 0;
            for (int i = 0; i < tokens.Length; i++)
            {
                sum += tokens[i].GetHashCode();
                sum *= 19;
            }
            return sum;
        }

        /// <summary>
        /// Determines whether the specified object is equal with this object.
        /// </summary>
        /// <param name="obj">Object instance.</param>
        /// <returns>
        /// <c>true</c> if the specified object is equal with this object;
        /// otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality is only on markings, not on outgoing edges or id, which lets a freshly
            // captured node find its stored twin.
            var co = obj as CReachabilityGraphNode;
            if (co == null) return false;

            if (co.tokens.Length != this.tokens.Length)
                return false;

            for (int i = 0; i < this.tokens.Length; i++)
            {
                if (!co.tokens[i].Equals(this.tokens[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gets a value indicating whether all transitions connected to this node are evaluated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if completed; otherwise, <c>false</c>.
        /// </value>
        public bool Completed
        {
            get
            {
                foreach (var tr in nextState)
                {
                    if (tr.Value == null)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The replaceInfinite flag has no effect here.
        /// </summary>
        public string ToString(string startString, string endString, string separator, bool replaceInfinite)
        {
            var sb = new System.Text.StringBuilder(startString);
            for (int i = 0; i < tokens.Length; i++)
            {
                sb.Append(Parser.TokensToString(tokens[i]));
                if (i != tokens.Length - 1) sb.Append(separator);
            }
            sb.Append(endString);
            return sb.ToString();
        }
    }

    struct TransitionBindingPair
    {
        public ColouredTransition Transition { get; set; }
        public GlobalBinding Binding { get; set; }

        public override bool Equals(object obj)
        {
            // Casting with no type check means comparing with a non-pair object throws instead of
            // returning false.
            var real = (TransitionBindingPair)obj;
            return real.Transition.Equals(Transition) &&
                 real.Binding.Equals(Binding);
        }

        public override int GetHashCode()
        {
            return Transition.GetHashCode() * 17 + Binding.GetHashCode();
        }

        public override string ToString()
        {
            return Transition.Name + " with " + Binding.VariableValueString;
        }
    }
}
