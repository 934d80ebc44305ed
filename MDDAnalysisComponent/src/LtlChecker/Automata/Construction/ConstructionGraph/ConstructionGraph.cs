/*
 * Builds a graph of atoms for an LTL expression. CreateInitial starts from the covers of the
 * expression, each pointing to an empty future atom that has a self-loop. A correction loop then
 * takes an edge that is not satisfactory, covers its target with the source's Next set or its
 * source with the target's Previous set, rewires edges to the new atoms, and moves the old edge to
 * RemovedEdges. This repeats until every live edge is satisfactory. Either correction variant can
 * be chosen, and GetNodes turns the result into ConstructionNodes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using LtlChecker.Expressions;

namespace LtlChecker.Automata.Construction.ConstructionGraph
{
    internal class ConstructionGraph
    {
        private HashSet<Atom> _vertices = new HashSet<Atom>();
        public HashSet<Atom> Vertices
        {
            get { return _vertices; }
            private set { _vertices = value; }
        }

        private HashSet<Edge> _edges = new HashSet<Edge>();
        public HashSet<Edge> Edges
        {
            get { return _edges; }
            private set { _edges = value; }
        }

        private HashSet<Edge> _removedEdges = new HashSet<Edge>();
        public HashSet<Edge> RemovedEdges
        {
            get { return _removedEdges; }
            private set { _removedEdges = value; }
        }

        public HashSet<Edge> AllEdges
        {
            get { return this.Edges.Union<Edge>((IEnumerable<Edge>) this.RemovedEdges).ToHashSet<Edge>(); }
        }

        /// <summary>
        /// Empty atom with a self-loop that serves as the starting successor of every initial
        /// cover.
        /// </summary>
        private Atom _futureAtom = new Atom();
        public Atom FutureAtom
        {
            get { return _futureAtom; }
            private set { _futureAtom = value; }
        }

        /// <summary>
        /// Extra predecessor that GetNodes gives to the node of each initial atom.
        /// </summary>
        public ConstructionNode Init { get; set; }

        /// <summary>
        /// Always uses the improved correction and writes its elapsed milliseconds to the console.
        /// </summary>
        public ConstructionGraph(Expression expression, ConstructionNode init)
        {
            this.Init = init;
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            this.CreateInitial(expression);
            this.CorrectGraphImproved();
            stopwatch.Stop();
            Console.WriteLine("Elapsed time with improved algorithm: " + (object) stopwatch.ElapsedMilliseconds);
        }

        public ConstructionGraph(Expression expression, ConstructionNode init, bool withImprovedAlgorithm)
        {
            this.Init = init;
            this.CreateInitial(expression);
            if (withImprovedAlgorithm)
                this.CorrectGraphImproved();
            else
                this.CorrectGraph();
        }

        /// <summary>
        /// Resets all graph state first, so the graph holds only what this expression produces.
        /// </summary>
        private void CreateInitial(Expression expression)
        {
            this.FutureAtom = new Atom();
            this.Vertices = new HashSet<Atom>();
            this.Edges = new HashSet<Edge>();
            this.RemovedEdges = new HashSet<Edge>();
            this.Vertices.Add(this.FutureAtom);
            this.Edges.Add(new Edge(this.FutureAtom, this.FutureAtom));
            HashSet<Expression> increment = new HashSet<Expression>();
            increment.Add(expression);
            Atom initialAtom = new Atom();
            initialAtom.IsInitial = true;
            // The cover starts from an empty atom marked initial, so every resulting vertex is
            // initial.
            foreach (Atom atom in initialAtom.IncrementalCover(increment))
            {
                this.AddVertex(atom);
                Edge edge = new Edge(atom, this.FutureAtom);
                if (!this.Edges.Contains(edge))
                    this.Edges.Add(edge);
            }
        }

        /// <summary>
        /// Runs until no live edge is unsatisfactory; each pass adds replacement atoms and edges,
        /// then retires the chosen edge.
        /// </summary>
        private void CorrectGraph()
        {
            while (this.Edges.Any<Edge>((Func<Edge, bool>) (e => !e.isSatisfactory)))
            {
                Edge unsatEdge = this.Edges.First<Edge>((Func<Edge, bool>) (e => !e.isSatisfactory));
                if (!unsatEdge.isFutureSatisfactory)
                {
                    // Source's Next obligations are not met: the target is replaced by its covers
                    // under From.Next, and each cover takes over the target's outgoing edges.
                    foreach (Atom atom in unsatEdge.To.IncrementalCover(unsatEdge.From.Next))
                    {
                        this.AddVertex(atom);
                        this.AddEdge(new Edge(unsatEdge.From, atom));
                        // AllEdges also includes removed edges, so outgoing edges retired earlier
                        // are copied to the new atom too.
                        foreach (Edge edge in this.AllEdges.Where<Edge>((Func<Edge, bool>) (e => e.From.Equals((object) unsatEdge.To))))
                            this.AddEdge(new Edge(atom, edge.To));
                    }
                }
                else
                {
                    // Otherwise the Previous obligations fail: the source is replaced by its
                    // covers under To.Previous, and each cover takes over the source's incoming
                    // edges.
                    foreach (Atom atom in unsatEdge.From.IncrementalCover(unsatEdge.To.Previous))
                    {
                        this.AddVertex(atom);
                        this.AddEdge(new Edge(atom, unsatEdge.To));
                        foreach (Edge edge in this.AllEdges.Where<Edge>((Func<Edge, bool>) (e => e.To.Equals((object) unsatEdge.From))))
                            this.AddEdge(new Edge(edge.From, atom));
                    }
                }
                // The edge is retired only after its replacements exist.
                this.RemovedEdges.Add(unsatEdge);
                this.Edges.Remove(unsatEdge);
            }
        }

        private void AddVertex(Atom newAtom)
        {
            if (this.Vertices.Contains(newAtom))
                return;
            this.Vertices.Add(newAtom);
        }

        /// <summary>
        /// Works like CorrectGraph, but it records clones and copies only satisfactory edges.
        /// AddEdgeImproved then spreads later edges to the clones, instead of restoring removed
        /// edges.
        /// </summary>
        private void CorrectGraphImproved()
        {
            while (this.Edges.Any<Edge>((Func<Edge, bool>) (e => !e.isSatisfactory)))
            {
                Edge unsatEdge = this.Edges.First<Edge>((Func<Edge, bool>) (e => !e.isSatisfactory));
                if (!unsatEdge.isFutureSatisfactory)
                {
                    HashSet<Atom> hashSet = unsatEdge.To.IncrementalCover(unsatEdge.From.Next);
                    // An edge that also fails the past check is connected directly to the target's
                    // existing past clones.
                    if (!unsatEdge.isPastSatisfactory)
                    {
                        foreach (Atom toClone in unsatEdge.To.PastClones)
                            this.AddEdgeImproved(new Edge(unsatEdge.From, toClone));
                    }
                    foreach (Atom atom in hashSet)
                    {
                        this.AddVertex(atom);
                        unsatEdge.To.AddFutureClone(atom);
                        this.AddEdgeImproved(new Edge(unsatEdge.From, atom));
                        // Enumerates a snapshot, because AddEdgeImproved adds to Edges during the
                        // loop and would otherwise change the collection being enumerated.
                        foreach (Edge edge in new HashSet<Edge>((IEnumerable<Edge>) this.Edges.Where<Edge>((Func<Edge, bool>) (e => e.From.Equals((object) unsatEdge.To))).ToHashSet<Edge>()))
                        {
                            // Only future-satisfactory outgoing edges move to the clone; removed
                            // edges are not considered here.
                            if (edge.isFutureSatisfactory)
                                this.AddEdgeImproved(new Edge(atom, edge.To));
                        }
                    }
                }
                else
                {
                    HashSet<Atom> hashSet = unsatEdge.From.IncrementalCover(unsatEdge.To.Previous);
                    foreach (Atom atom in hashSet)
                    {
                        this.AddVertex(atom);
                        unsatEdge.From.AddPastClone(atom);
                        this.AddEdgeImproved(new Edge(atom, unsatEdge.To));
                        // ToHashSet snapshots the incoming edges for the same reason as in the
                        // future branch.
                        foreach (Edge edge in this.Edges.Where<Edge>((Func<Edge, bool>) (e => e.To.Equals((object) unsatEdge.From))).ToHashSet<Edge>())
                        {
                            if (edge.isPastSatisfactory)
                                this.AddEdgeImproved(new Edge(edge.From, atom));
                        }
                    }
                }
                this.RemovedEdges.Add(unsatEdge);
                this.Edges.Remove(unsatEdge);
            }
        }

        /// <summary>
        /// Adds the edge and recursively copies it onto the clones of its endpoints. The AllEdges
        /// check ends the recursion and keeps retired edges from coming back.
        /// </summary>
        private void AddEdgeImproved(Edge edge)
        {
            if (this.AllEdges.Contains(edge))
                return;
            this.Edges.Add(edge);
            if (edge.isFutureSatisfactory)
            {
                foreach (Atom atom in edge.From.FutureClones)
                    this.AddEdgeImproved(new Edge(atom, edge.To));
            }
            if (!edge.isPastSatisfactory)
                return;
            foreach (Atom atom in edge.To.PastClones)
                this.AddEdgeImproved(new Edge(edge.From, atom));
        }

        /// <summary>
        /// After adding a new edge, moves every removed edge that leaves its target or enters its
        /// source back into Edges.
        /// </summary>
        private void AddEdge(Edge edge)
        {
            if (this.AllEdges.Contains(edge))
                return;
            this.Edges.Add(edge);
            HashSet<Edge> outgoingRemoved = this.RemovedEdges.Where<Edge>((Func<Edge, bool>) (e => e.From.Equals((object) edge.To))).ToHashSet<Edge>();
            HashSet<Edge> incomingRemoved = this.RemovedEdges.Where<Edge>((Func<Edge, bool>) (e => e.To.Equals((object) edge.From))).ToHashSet<Edge>();
            foreach (Edge restoredEdge in outgoingRemoved)
            {
                this.Edges.Add(restoredEdge);
                this.RemovedEdges.Remove(restoredEdge);
            }
            foreach (Edge restoredEdge in incomingRemoved)
            {
                this.Edges.Add(restoredEdge);
                this.RemovedEdges.Remove(restoredEdge);
            }
        }

        /// <summary>
        /// Makes one ConstructionNode per vertex, FutureAtom included, each built with four empty
        /// lists. It then fills Incoming from the live edges and Init, and fills Old with the roots
        /// of the atom's expressions.
        /// </summary>
        public List<ConstructionNode> GetNodes()
        {
            Dictionary<Atom, ConstructionNode> dictionary = new Dictionary<Atom, ConstructionNode>();
            foreach (Atom key in this.Vertices)
            {
                ConstructionNode constructionNode = new ConstructionNode(new List<ConstructionNode>(), new List<Node>(), new List<Node>(), new List<Node>());
                dictionary.Add(key, constructionNode);
            }
            foreach (KeyValuePair<Atom, ConstructionNode> kvp in dictionary)
            {
                // Only live edges count; RemovedEdges contribute no predecessors.
                foreach (Edge edge in this.Edges.Where<Edge>((Func<Edge, bool>) (e => e.To.Equals((object) kvp.Key))))
                    kvp.Value.Incoming.Add(dictionary[edge.From]);
                if (kvp.Key.IsInitial)
                    kvp.Value.Incoming.Add(this.Init);
                kvp.Value.Old.AddRange(kvp.Key.Expressions.Select<Expression, Node>((Func<Expression, Node>) (e => e.Root)));
            }
            return new List<ConstructionNode>((IEnumerable<ConstructionNode>) dictionary.Values);
        }

        public string ToDOT()
        {
            string dot = "digraph S {" + Environment.NewLine;
            dot = dot + "states [shape=plaintext, fontsize=16, label=\"" + (object) this.Vertices.Count + " states\"];" + Environment.NewLine;
            dot = dot + "transitions [shape=plaintext, fontsize=16, label=\"" + (object) this.Edges.Count + " transitions\"];" + Environment.NewLine;
            Dictionary<Atom, string> vertexNames = new Dictionary<Atom, string>();
            int vertexNum = 0;
            foreach (Atom key in this.Vertices)
            {
                vertexNames.Add(key, "v" + (object) vertexNum);
                dot += key.ToDOT(vertexNum);
                ++vertexNum;
            }
            foreach (Edge edge in this.Edges)
                dot += edge.ToDOT(vertexNames, false);
            foreach (Edge edge in this.RemovedEdges)
                dot += edge.ToDOT(vertexNames, true);
            return dot + "}";
        }
    }
}
