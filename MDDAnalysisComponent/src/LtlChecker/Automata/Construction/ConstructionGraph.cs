/*
 * Expands a linear temporal logic formula in negation normal form into a graph of ConstructionNode
 * objects. Each step takes a pending formula from New, moves it into Old, and then keeps, splits
 * or discards the node according to the formula's operator. A node with nothing pending is merged
 * into an existing node with equal Old and Next sets. Otherwise it is added to the result and
 * followed by a successor whose pending formulas are its Next set. The recursive and the
 * stack-based Expand follow the same rules and branch order, and Edge checks obligations between
 * two Atom values for GraphViz output.
 */
namespace LtlChecker.Automata.Construction
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using LtlChecker.Automata.Construction.ConstructionGraph;
    using LtlChecker.Expressions;

    internal class ConstructionNode
    {
        private readonly List<ConstructionNode> _incoming = new List<ConstructionNode>();
        private readonly string _name;

        private readonly List<ConstructionNode> _outgoing = new List<ConstructionNode>();

        /// <summary>
        /// Old holds formulas already taken from New for this node, New those still to be
        /// processed, and Next those the successor node must satisfy; Previous is filled only by
        /// the six-list constructor.
        /// </summary>
        private readonly List<Node> _old = new List<Node>();
        private readonly List<Node> _new = new List<Node>();
        private readonly List<Node> _next = new List<Node>();
        private readonly List<Node> _previous = new List<Node>();

        #region Id

        /// <summary>
        /// Shared by every instance and incremented only by the list constructors, giving names s0,
        /// s1 and so on in creation order; the parameterless constructor always uses the name init.
        /// </summary>
        private static long ID = 0;
        #endregion

        public List<ConstructionNode> Incoming
        {
            get { return _incoming; }
        }

        public List<ConstructionNode> Outgoing
        {
            get { return _outgoing; }
        }

        public List<Node> Old
        {
            get { return _old; }
        }

        public List<Node> New
        {
            get { return _new; }
        }

        public List<Node> Next
        {
            get { return _next; }
        }

        public List<Node> Previous
        {
            get { return _previous; }
        }

        public string Name
        {
            get { return _name; }
        }

        public override string ToString()
        {
            return _name;
        }

        public ConstructionNode() { _name = "init"; }

        /// <summary>
        /// Copies each given list so the new node can be expanded without changing the lists of the
        /// node it came from; Outgoing and Previous start empty.
        /// </summary>
        public ConstructionNode(List<ConstructionNode> Incoming, List<Node> Old, List<Node> New, List<Node> Next)
        {
            this._name = "s" + ID++;
            _incoming = new List<ConstructionNode>(Incoming);
            _new = new List<Node>(New);
            _old = new List<Node>(Old);
            _next = new List<Node>(Next);
        }

        public ConstructionNode(List<ConstructionNode> Incoming, List<ConstructionNode> Outgoing, List<Node> Old, List<Node> New, List<Node> Next, List<Node> Previous)
        {
            this._name = "s" + ID++;
            _incoming = new List<ConstructionNode>(Incoming);
            _new = new List<Node>(New);
            _old = new List<Node>(Old);
            _next = new List<Node>(Next);
            _previous = new List<Node>(Previous);
            _outgoing = new List<ConstructionNode>(Outgoing);
        }

        /// <summary>
        /// Expands this node depth first, adding completed nodes to nodes and returning that same
        /// list; recursive calls share the list, so their return values are not needed. A node that
        /// ends in a contradiction is never added.
        /// </summary>
        public List<ConstructionNode> Expand(List<ConstructionNode> nodes)
        {
            if (New.Count == 0)
            {
                foreach (ConstructionNode n in nodes)
                {
                    // Two nodes count as the same state when both their processed formulas and
                    // their obligations for the next step match; the incoming links of this node
                    // are then moved onto the existing one and this node is dropped.
                    if (n.Old.ContentEquals(Old) && n.Next.ContentEquals(Next))
                    {
                        n.Incoming.AddRange(Incoming); // v1->new, n.to=this -> v1->n
                        return nodes;
                    }
                }
                nodes.Add(this);
                // Starts the successor: its Incoming is this node, its pending formulas are this
                // node's Next, and its Old and Next start empty; the merge check above ends this
                // chain once a state repeats.
                new ConstructionNode(new List<ConstructionNode> { this }, new List<Node>(), Next, new List<Node>()).Expand(nodes);
            }
            else
            {
                Node n = New[0];
                New.RemoveAt(0);
                // A formula already in Old has been handled, so it is dropped and expansion
                // continues with the rest of New.
                if (Old.Contains(n))
                    Expand(nodes);
                else
                {
                    Old.Add(n);
                    if (n is AtomicProposition || n is Negation)
                    {
                        // Drops the whole branch if the literal is False or its negation,
                        // normalised by ToNegationNormalForm, is already in Old.
                        if (n is False || Old.Contains((new Negation(n)).ToNegationNormalForm())) { return nodes; }
                        Expand(nodes);
                    }
                    else if (n is Until)
                    {
                        Until u = n as Until;
                        List<Node> newNew1 = new List<Node>(New);
                        newNew1.Add(u.LeftArgument);
                        List<Node> newNew2 = new List<Node>(New);
                        newNew2.Add(u.RightArgument);
                        List<Node> nextPlus = new List<Node>(Next);
                        nextPlus.Add(u);
                        // p U q splits into a branch that needs p now and keeps p U q for the next
                        // step, and a branch that needs q now; the first is expanded before the
                        // second. For New = [p U q] this yields nodes with Old {p U q, p} and Next
                        // {p U q}, and with Old {p U q, q} and empty Next.
                        new ConstructionNode(Incoming, Old, newNew2, Next).Expand(new ConstructionNode(Incoming, Old, newNew1, nextPlus).Expand(nodes));
                    }
                    else if (n is Release)
                    {
                        Release r = n as Release;
                        List<Node> newNew1 = new List<Node>(New);
                        newNew1.Add(r.LeftArgument);
                        newNew1.Add(r.RightArgument);
                        List<Node> newNew2 = new List<Node>(New);
                        newNew2.Add(r.RightArgument);
                        List<Node> nextPlus = new List<Node>(Next);
                        nextPlus.Add(r);
                        // Release needs its right argument in both branches: one also takes the
                        // left argument now, the other keeps the release formula for the next
                        // step.
                        new ConstructionNode(Incoming, Old, newNew2, nextPlus).Expand(new ConstructionNode(Incoming, Old, newNew1, Next).Expand(nodes));
                    }
                    else if (n is Or)
                    {
                        Or o = n as Or;
                        List<Node> newNew1 = new List<Node>(New);
                        newNew1.Add(o.LeftArgument);
                        List<Node> newNew2 = new List<Node>(New);
                        newNew2.Add(o.RightArgument);
                        // Each disjunct gets its own branch, and the left one is expanded first.
                        new ConstructionNode(Incoming, Old, newNew2, Next).Expand(new ConstructionNode(Incoming, Old, newNew1, Next).Expand(nodes));
                    }
                    else if (n is And)
                    {
                        And a = n as And;
                        // Both conjuncts stay in this node, appended after any formulas already
                        // pending.
                        New.Add(a.LeftArgument);
                        New.Add(a.RightArgument);
                        Expand(nodes);
                    }
                    else if (n is Next)
                    {
                        Next no = n as Next;
                        // The argument becomes an obligation for the successor rather than for
                        // this node.
                        Next.Add(no.Argument);
                        Expand(nodes);
                    }
                    else { throw new SyntaxErrorException("Specification must be in negational normal form to be transformable into an automaton."); }
                }
            }
            return nodes;
        }

        /// <summary>
        /// Performs the same expansion as the instance Expand with an explicit stack instead of
        /// recursion, so expansion depth does not grow the call stack. A node being processed is
        /// mutated and pushed back; pushing the right branch before the left makes the left one pop
        /// first, matching the recursive order.
        /// </summary>
        internal static List<ConstructionNode> Expand(ConstructionNode node)
        {
            List<ConstructionNode> nodes = new List<ConstructionNode>();
            Stack<ConstructionNode> stack = new Stack<ConstructionNode>();
            stack.Push(node);

            while (stack.Count != 0)
            {
                ConstructionNode currentNode = stack.Pop();

                if (currentNode.New.Count == 0)
                {
                    bool foundNode = false;
                    foreach (ConstructionNode n in nodes)
                    {
                        // Same merge rule as the recursive version: equal Old and Next means the
                        // same state, and only the incoming links are kept.
                        if (n.Old.ContentEquals(currentNode.Old) && n.Next.ContentEquals(currentNode.Next))
                        {
                            n.Incoming.AddRange(currentNode.Incoming); // v1->new, n.to=currentNode -> v1->n
                            foundNode = true;
                            break;
                        }
                    }

                    if (!foundNode)
                    {
                        nodes.Add(currentNode);
                        // Queued after the node is recorded, so the successor's Incoming already
                        // refers to a node in the result.
                        stack.Push(new ConstructionNode(new List<ConstructionNode> { currentNode }, new List<Node>(), currentNode.Next, new List<Node>()));
                    }
                }
                else
                {
                    Node n = currentNode.New[0];
                    currentNode.New.RemoveAt(0);

                    // A formula already in Old is skipped by re-queuing the node with the rest of
                    // New.
                    if (currentNode.Old.Contains(n))
                    {
                        stack.Push(currentNode);
                    }
                    else
                    {
                        currentNode.Old.Add(n);
                        if (n is AtomicProposition || n is Negation)
                        {
                            // If neither check fails the node is re-queued; otherwise it is simply
                            // not pushed, which discards the branch.
                            if (!(n is False) && !currentNode.Old.Contains(new Negation(n).ToNegationNormalForm()))
                            {
                                stack.Push(currentNode);
                            }
                        }
                        else if (n is Until)
                        {
                            Until u = n as Until;

                            List<Node> newNew1 = new List<Node>(currentNode.New);
                            newNew1.Add(u.LeftArgument);
                            List<Node> newNew2 = new List<Node>(currentNode.New);
                            newNew2.Add(u.RightArgument);

                            List<Node> nextPlus = new List<Node>(currentNode.Next);
                            nextPlus.Add(u);

                            // Pushed first so the branch with the left argument and the carried
                            // Until is popped and finished before this one.
                            stack.Push(new ConstructionNode(currentNode.Incoming, currentNode.Old, newNew2, currentNode.Next));
                            stack.Push(new ConstructionNode(currentNode.Incoming, currentNode.Old, newNew1, nextPlus));
                        }
                        else if (n is Release)
                        {
                            Release r = n as Release;

                            List<Node> newNew1 = new List<Node>(currentNode.New);
                            newNew1.Add(r.LeftArgument);
                            newNew1.Add(r.RightArgument);
                            List<Node> newNew2 = new List<Node>(currentNode.New);
                            newNew2.Add(r.RightArgument);

                            List<Node> nextPlus = new List<Node>(currentNode.Next);
                            nextPlus.Add(r);

                            // The branch that carries the release formula to the next step is
                            // pushed first and so is handled second.
                            stack.Push(new ConstructionNode(currentNode.Incoming, currentNode.Old, newNew2, nextPlus));
                            stack.Push(new ConstructionNode(currentNode.Incoming, currentNode.Old, newNew1, currentNode.Next));
                        }
                        else if (n is Or)
                        {
                            Or o = n as Or;

                            List<Node> newNew1 = new List<Node>(currentNode.New);
                            newNew1.Add(o.LeftArgument);
                            List<Node> newNew2 = new List<Node>(currentNode.New);
                            newNew2.Add(o.RightArgument);

                            stack.Push(new ConstructionNode(currentNode.Incoming, currentNode.Old, newNew2, currentNode.Next));
                            stack.Push(new ConstructionNode(currentNode.Incoming, currentNode.Old, newNew1, currentNode.Next));
                        }
                        else if (n is And)
                        {
                            And a = n as And;

                            // The node itself is re-queued with both conjuncts appended to New.
                            currentNode.New.Add(a.LeftArgument);
                            currentNode.New.Add(a.RightArgument);

                            stack.Push(currentNode);
                        }
                        else if (n is Next)
                        {
                            Next no = n as Next;

                            currentNode.Next.Add(no.Argument);

                            stack.Push(currentNode);
                        }
                        else
                        {
                            // Any formula type not handled above ends the whole expansion with
                            // this exception, which includes the formula's text.
                            throw new SyntaxErrorException("Specification must be in negational normal form to be transformable into an automaton (" + n.ToString() + ").");
                        }
                    }
                }
            }

            return nodes;
        }
    }
}

namespace LtlChecker.Automata.Construction.ConstructionGraph
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Links two Atom values and judges whether stepping from From to To honours the obligations
    /// each one records; equality and hashing depend only on the two endpoints.
    /// </summary>
    internal class Edge
    {
        private Atom _from;
        private Atom _to;

        public Atom From
        {
            get { return _from; }
            private set { _from = value; }
        }

        public Atom To
        {
            get { return _to; }
            private set { _to = value; }
        }

        public Edge(Atom from, Atom to)
        {
            this.From = from;
            this.To = to;
        }

        /// <summary>
        /// True if all obligations due now are fulfilled (i.e. at next time).
        /// </summary>
        public bool isFutureSatisfactory
        {
            get
            {
                // Every formula that From requires next must be among To's expressions; Except
                // compares using the formulas' own equality.
                bool result = !From.Next.Except(To.Expressions).Any();
                return result;
            }
        }

        /// <summary>
        /// True if all obligations that were required before are fulfilled.
        /// </summary>
        public bool isPastSatisfactory
        {
            get
            {
                // Mirror check: every formula that To requires of its predecessor must be among
                // From's expressions.
                bool result = !To.Previous.Except(From.Expressions).Any();
                return result;
            }
        }

        /// <summary>
        /// True if the edge is both future and past satisfactory.
        /// </summary>
        public bool isSatisfactory
        {
            get { return isFutureSatisfactory && isPastSatisfactory; }
        }

        #region DOT output
        // Transform the node into a format readable by GraphViz (DOT)
        public string ToDOT(Dictionary<Atom, string> traceMap, bool isRemoved)
        {
            // Both endpoints must be keys of traceMap. Colour priority: pink for removed edges,
            // then black if fully satisfactory, green if only the future check holds, and red
            // otherwise.
            return traceMap[this.From] + " -> " + traceMap[this.To] + " [" +
                   "label=\" \"" +
                   " color=\"" + (isRemoved ? "pink" : (isSatisfactory ? "black" : (isFutureSatisfactory ? "green" : "red"))) + "\"" +
                   "];" + Environment.NewLine;
        }
        #endregion

        #region Overrides

        public override int GetHashCode()
        {
            // XOR makes an edge and its reverse hash alike; Equals still tells them apart by
            // direction.
            return this.From.GetHashCode() ^ this.To.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is Edge ? ((Edge)obj).From.Equals(this.From) && ((Edge)obj).To.Equals(this.To) : false;
        }


        #endregion
    }
}
