using System;
using System.Collections.Generic;
using System.Linq;

namespace PDN_CEGAR_plugin.Bfs
{
    /// <summary>
    /// Directed bipartite graph of a net. Places and transitions are numbered independently and can
    /// share keys, so they live in separate dictionaries.
    /// </summary>
    class Graph
    {
        /// <summary>
        /// Places in directed bipartite graph
        /// </summary>
        public Dictionary<int, GraphNode> Places { get; set; }

        /// <summary>
        /// Transitions in directed bipartite graph
        /// </summary>
        public Dictionary<int, GraphNode> Transitions { get; set; }

        public Graph()
        {
            Places = new Dictionary<int, GraphNode>();
            Transitions = new Dictionary<int, GraphNode>();
        }

        /// <summary>
        /// Returns each source SCC, meaning an SCC with no arc entering it from outside, together
        /// with its border transitions in X. SCCs are seeded only from places, so an SCC made only
        /// of transitions is never reported.
        /// </summary>
        public List<STXtuple> GetSourceSCCs()
        {
            List<STXtuple> ret = new List<STXtuple>();
            // The inverted copy uses separate node objects, so its Visited and InSCC flags are
            // independent of this graph's flags.
            Graph inversed = new Graph();

            //inversion of the graph
            foreach (var p in Places)
            {
                inversed.Places.Add(p.Key, new GraphNode(p.Key));
            }
            foreach (var t in Transitions)
            {
                inversed.Transitions.Add(t.Key, new GraphNode(t.Key));
            }
            foreach (var p in Places)
            {
                foreach (var nn in p.Value.NextNodes)
                {
                    inversed.Transitions[nn.Key].NextNodes.Add(p.Key, inversed.Places[p.Key]);
                }
            }
            foreach (var t in Transitions)
            {
                foreach (var nn in t.Value.NextNodes)
                {
                    inversed.Places[nn.Key].NextNodes.Add(t.Key, inversed.Transitions[t.Key]);
                }
            }

           
            foreach (var n in Places)
            {
                if (!n.Value.InSCC)
                {
                    STXtuple C = new STXtuple();
                    STXtuple Rn = new STXtuple();   //nodes reachable from n in original graph
                    STXtuple Bn = new STXtuple();   //nodes from which n is reachable in original graph
                    // The SCC of n is the intersection of the nodes reachable forward from n and
                    // the nodes reachable from n in the inverted graph.
                    DFS(n.Value, Rn);
                    inversed.DFS(inversed.Places[n.Key], Bn);

                    foreach (var rn in Rn.S)    //intersection of Bn and Rn, C is in fact the SCC containing n
                    {
                        // Visited is cleared for every node in Rn and not only for members of C.
                        // Otherwise a later DFS from another place would stop at nodes left marked
                        // here.
                        Places[rn].Visited = false; //visited flags are used when executing next DFS algorithm
                        if (Bn.S.Contains(rn))
                        {
                            C.S.Add(rn);
                            Places[rn].InSCC = true;    //no other SCC can contain these places or transitions,
                            inversed.Places[rn].InSCC = true;   //so they are marked to skip them in the first loop
                        }
                    }

                    foreach (var rn in Rn.T)    //for transitions
                    {
                        Transitions[rn].Visited = false; //visited flags are used when executing next DFS algorithm
                        if (Bn.T.Contains(rn))
                        {
                            C.T.Add(rn);
                            Transitions[rn].InSCC = true;    //no other SCC can contain these places or transitions,
                            inversed.Transitions[rn].InSCC = true;   //so they are marked to skip them in the first condition cycle
                        }
                    }

                    // Same clearing for the inverted graph. Both graphs must start every DFS with
                    // all flags false.
                    foreach (var bn in Bn.S)    //visited flags are used when executing next DFS algorithm
                    {
                        inversed.Places[bn].Visited = false;
                    }
                    foreach (var bn in Bn.T)    
                    {
                        inversed.Transitions[bn].Visited = false;
                    }


                    //now we have the SCC containg n: C
                    //the check that C is the source SCC can be done by the definition:
                    //"non-zero elements of C.S can be mapped only on the elements in C.T"
                    bool srcSCC = true;
                    // C is a source only if every predecessor of each of its nodes, read from the
                    // inverted graph, also lies in C.
                    foreach (var c in C.S)
                    {
                        foreach (var cn in inversed.Places[c].NextNodes)
                        {
                            if (!C.T.Contains(cn.Key))
                            {
                                srcSCC = false; //C.S is mapped to transition which is not in C.T
                                break;
                            }
                        }
                        if (!srcSCC) break;
                    }

                    //same for T
                    if (srcSCC)
                    {
                        foreach (var c in C.T)  
                        {
                            foreach (var cn in inversed.Transitions[c].NextNodes)
                            {
                                if (!C.S.Contains(cn.Key))
                                {
                                    srcSCC = false; 
                                    break;
                                }
                            }
                            if (!srcSCC) break;
                        }
                    }

                    if (srcSCC)
                    {
                        // X collects the transitions outside C that take input from places in C.
                        foreach (var c in C.S)  //C.X is the set of bordering transitions
                        {
                            foreach (var cn in Places[c].NextNodes)
                            {
                                if (!C.T.Contains(cn.Key))
                                {
                                    C.X.Add(cn.Key);
                                }
                            }
                        }
                        ret.Add(C); //C is the source SCC
                    }

                }
            }

            return ret;
        }

        

        /// <summary>
        /// Recursive DFS that sets Visited and never clears it, so the caller must reset the flags.
        /// Recursion depth grows with the longest path in the net.
        /// </summary>
        private void DFS(GraphNode node, STXtuple tuple)
        {
            node.Visited = true;
            // The identity check matters because a transition can share its index with a place.
            // Only a node that is the very object stored in Places counts as a place.
            if (Places.ContainsKey(node.N) && Places[node.N] == node)
                tuple.S.Add(node.N);    //node is a place
            else
                tuple.T.Add(node.N);    //node is a transition

            foreach (var nn in node.NextNodes)
            {
                if (!nn.Value.Visited)
                    DFS(nn.Value, tuple);
            }
        }
    }
}
