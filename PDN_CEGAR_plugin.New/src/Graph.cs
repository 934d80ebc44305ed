/*
 * Finds the source strongly connected components of a bipartite graph of places and transitions,
 * with each kind keyed by its number in its own dictionary. GetSourceSCCs first builds a reversed
 * copy of the graph. Then, for each place not yet in a component, it intersects what a forward DFS
 * and a reverse DFS reach, which gives that place's component. A component is kept only if no edge
 * enters it from outside, and its X set gets the transitions outside it that its places lead to.
 * DFS needs every Visited flag to be false on entry, so GetSourceSCCs clears the flags after each
 * pair of searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDN_CEGAR_plugin.New
{
    class Graph
    {
        /// <summary>
        /// A number may appear both here and in Transitions; the two dictionaries keep places and
        /// transitions apart.
        /// </summary>
        public Dictionary<int, GraphNode> Places { get; set; }

        public Dictionary<int, GraphNode> Transitions { get; set; }

        public Graph() 
        {
            Places = new Dictionary<int, GraphNode>();
            Transitions = new Dictionary<int, GraphNode>();
        }

        public List<STXtuple> GetSourceSCCs()
        {
            List<STXtuple> sources = new List<STXtuple>();
            
            // create reversed graph
            Graph revgraph = new Graph();

            // The reversed graph gets fresh nodes, so its Visited and InSCC flags are separate
            // from this graph's. Every successor of a place must be a key in Transitions and every
            // successor of a transition a key in Places, or the indexers below throw.
            foreach (KeyValuePair<int, GraphNode> p in Places)
            {
                revgraph.Places.Add(p.Key, new GraphNode(p.Key));
            }
            foreach (KeyValuePair<int, GraphNode> t in Transitions)
            {
                revgraph.Transitions.Add(t.Key, new GraphNode(t.Key));
            }
            foreach (KeyValuePair<int, GraphNode> p in Places)
            {
                foreach (KeyValuePair<int, GraphNode> t in p.Value.NextNodes)
                {
                    // An edge p→t in this graph becomes t→p in the reversed graph.
                    revgraph.Transitions[t.Key].NextNodes.Add(p.Key, revgraph.Places[p.Key]);
                }
            }
            foreach (KeyValuePair<int, GraphNode> t in Transitions)
            {
                foreach (KeyValuePair<int, GraphNode> p in t.Value.NextNodes)
                {
                    revgraph.Places[p.Key].NextNodes.Add(t.Key, revgraph.Transitions[t.Key]);
                }
            }

            // find out sources of SCC
            foreach (KeyValuePair<int, GraphNode> pn in this.Places)
            {
                // A place already placed in an earlier component is skipped, because its component
                // was already found.
                if (!pn.Value.InSCC)
                {
                    STXtuple scc_source = new STXtuple();
                    STXtuple reachable = new STXtuple();
                    STXtuple rev_reachable = new STXtuple();

                    // Both searches start at this place, so their intersection is exactly its
                    // component. With p0→t0, t0→p0 and t0→p1, the forward search from p0 gives
                    // S={0,1}, T={0} and the reverse search gives S={0}, T={0}, so the component
                    // is S={0}, T={0}.
                    DFS(pn.Value, reachable);
                    revgraph.DFS(revgraph.Places[pn.Key], rev_reachable);

                    // is im SCC?
                    foreach (int p in reachable.S)
                    {
                        this.Places[p].Visited = false; // unset the visited flag
                        if (rev_reachable.S.Contains(p))
                        {
                            scc_source.S.Add(p);
                            this.Places[p].InSCC = true;
                            revgraph.Places[p].InSCC = true;
                        }
                    }
                    foreach (int t in reachable.T)
                    {
                        this.Transitions[t].Visited = false; // unset the visited flag
                        if (rev_reachable.T.Contains(t))
                        {
                            scc_source.T.Add(t);
                            this.Transitions[t].InSCC = true;
                            revgraph.Transitions[t].InSCC = true;
                        }
                    }

                    // unset visited flag in reversed graph
                    foreach (int p in rev_reachable.S)
                    {
                        revgraph.Places[p].Visited = false;
                    }
                    foreach (int t in rev_reachable.T)
                    {
                        revgraph.Transitions[t].Visited = false;
                    }
                    
                    // is it a source?
                    bool is_source = true;
                    // Source test: every predecessor of a component place (its successors in
                    // revgraph) must be a component transition, and below, every predecessor of a
                    // component transition must be a component place. In the example, p0's only
                    // predecessor is t0 and t0's only predecessor is p0, so the component is a
                    // source; the later component {p1} has t0 outside it as a predecessor, so it
                    // is not.
                    foreach (int p in scc_source.S)
                    {
                        foreach (KeyValuePair<int, GraphNode> t in revgraph.Places[p].NextNodes)
                        {
                            if (!scc_source.T.Contains(t.Key))
                            {
                                is_source = false;
                                break;
                            }
                        }
                        if (!is_source)
                        {
                            break;
                        }
                    }
                    if (is_source)
                    {
                        foreach (int t in scc_source.T)
                        {
                            foreach (KeyValuePair<int, GraphNode> p in revgraph.Transitions[t].NextNodes)
                            {
                                if (!scc_source.S.Contains(p.Key))
                                {
                                    is_source = false;
                                    break;
                                }
                            }
                            if (!is_source)
                            {
                                break;
                            }
                        }
                    }

                    if (is_source)
                    {
                        // X gets only those transitions fed by component places that lie outside
                        // the component; adding p0→t1 to the example gives X={1}.
                        foreach (int p in scc_source.S)
                        {
                            foreach (KeyValuePair<int, GraphNode> t in this.Places[p].NextNodes)
                            {
                                if (!scc_source.T.Contains(t.Key))
                                {
                                    scc_source.X.Add(t.Key);
                                }
                            }
                        }
                        sources.Add(scc_source);
                    }
                }
            }

            return sources;
        }

        private void DFS(GraphNode node, STXtuple tuple)
        {
            // The flag is set before recursing, so a cycle ends the search instead of looping.
            node.Visited = true;
            // Reference equality is needed because a transition may share its number with a place;
            // checking the key alone would file that transition under S.
            if (this.Places.ContainsKey(node.N) && this.Places[node.N] == node)
            {
                tuple.S.Add(node.N);
            }
            else
            {
                tuple.T.Add(node.N);
            }

            foreach (KeyValuePair<int, GraphNode> n in node.NextNodes)
            {
                if (!n.Value.Visited)
                {
                    DFS(n.Value, tuple);
                }
            }
        }
    }
}
