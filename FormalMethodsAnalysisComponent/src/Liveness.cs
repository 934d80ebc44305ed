/*
 * Rates how live each transition of a Petri net is from a list of reachability graph nodes. A
 * transition counts as enabled in a node when the node's nextState holds it as a key. Ratings
 * collect in the liveness field: CalculateLiveness seeds every transition with 0 and then raises
 * it to 1 or 4. A recursive Tarjan strongly-connected-component search shares the stack, index,
 * lowlink and counter fields. It writes each component it finds to the console as the transitions
 * that led into its nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FormalMethodsAnalysisComponent
{
    class Liveness
    {
        /// <summary>
        /// Result map kept as a field and filled with Add, so a second call on the same instance
        /// with the same transitions throws ArgumentException.
        /// </summary>
        Dictionary<PetriNetBase.Transition, int> liveness = new Dictionary<PetriNetBase.Transition, int>();
        /// <summary>
        /// Returns 4 for a transition enabled in every node, 1 if enabled in some but not all
        /// nodes, and 0 otherwise. Every node is checked before a transition is rated.
        /// </summary>
        public Dictionary<PetriNetBase.Transition, int> CalculateLiveness(PetriNetBase.PetriNet pn, 
            List<ReachabilityGraphNode> nodesList)
        {
            foreach (PetriNetBase.Transition transition in pn.GetTransitions())
            {
                // The seed of 0 is what a transition keeps when no node enables it, because the
                // second loop only ever writes 1 or 4.
                liveness.Add(transition, 0);
            }
            foreach (PetriNetBase.Transition transition in pn.GetTransitions())
            {
                bool enabledInEveryNode = true;
                bool enabledInSomeNode = false;
                // Checks every node before the transition is rated.
                foreach (ReachabilityGraphNode node in nodesList)
                {
                    // CaptureState fills nextState's keys with the transitions enabled at that
                    // marking, so key presence is the enabled test.
                    if (!node.nextState.ContainsKey(transition))
                    {
                        enabledInEveryNode = false;
                    }
                    else
                    {
                        enabledInSomeNode = true;
                    }
                }
                // With an empty node list, enabledInEveryNode stays true and every transition is rated 4.
                if (enabledInEveryNode == true)
                {
                    liveness[transition] = 4;
                }
                else if (enabledInSomeNode == true)
                {
                    // Example: with three nodes and the transition enabled in two,
                    // enabledInEveryNode is false and enabledInSomeNode is true, so it is rated 1.
                    liveness[transition] = 1;
                }
            }
            return liveness;
        }
        /// <summary>
        /// Nodes visited but not yet assigned to an emitted component, in visiting order.
        /// </summary>
        private Stack<ReachabilityGraphNode> Snode = new Stack<ReachabilityGraphNode>();
        /// <summary>
        /// The transition by which each node on Snode was entered, pushed in step with Snode so
        /// that pops pair up.
        /// </summary>
        private Stack<PetriNetBase.Transition> Strans = new Stack<PetriNetBase.Transition>();
        /// <summary>
        /// Discovery number of each visited node; presence in this map marks a node as visited.
        /// </summary>
        Dictionary<ReachabilityGraphNode, int> index = new Dictionary<ReachabilityGraphNode, int>();
        /// <summary>
        /// Smallest discovery number reachable from the node through its subtree and back edges
        /// into nodes still on Snode.
        /// </summary>
        Dictionary<ReachabilityGraphNode, int> lowlink = new Dictionary<ReachabilityGraphNode, int>();

        /// <summary>
        /// Next discovery number; it is never reset, so numbers keep rising across searches on the
        /// same instance.
        /// </summary>
        int counter;
        
        

        /// <summary>
        /// lastTrans may be null for a starting node, and the null check when printing then skips
        /// its name.
        /// </summary>
        void Tarjan(ReachabilityGraphNode v, PetriNetBase.Transition lastTrans)
        {
            index.Add(v, counter);
            lowlink.Add(v, counter);
            counter++;
            Snode.Push(v);
            Strans.Push(lastTrans);
            foreach (var pair in v.nextState)
            {
                PetriNetBase.Transition trans  = pair.Key;
                ReachabilityGraphNode node = pair.Value;
                if(!index.ContainsKey(node))
                {
                    Tarjan(node, trans);
                    // An unvisited successor is searched first, so its final lowlink can lower
                    // v's.
                    lowlink[v] = Math.Min(lowlink[v], lowlink[node]);
                }
                else if (Snode.Contains(node))
                {
                    // A visited successor still on Snode belongs to the current component, so its
                    // discovery number bounds v's lowlink.
                    lowlink[v] = Math.Min(lowlink[v], index[node]);
                }
            }
            // IF v is head of maximal strongly connected component
            if(lowlink[v] == index[v])
            {
                ReachabilityGraphNode w;
                PetriNetBase.Transition t;
                // Output the strong component found containing v
                do
                {
                    // Pops down to and including v; every popped node prints "#" followed by the
                    // name of the transition that reached it.
                    w = Snode.Pop();
                    Console.Write("#");
                    if (Strans.Count > 0)
                    {
                        t =Strans.Pop();
                        if (t != null)
                        { 
                            Console.Write(t.Name);
                        }
                    }
                }while(w != v);
                Console.WriteLine(".");
            }
        }
    
    
    
    
    
    }
}
