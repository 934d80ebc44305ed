/*
 * Builds Büchi automata over formula nodes and reshapes them. The LTL constructors turn an
 * expression in negated normal form into a generalized automaton with one acceptance set per Until
 * subformula. Parse reads PROMELA-style label, if/fi and goto text into an automaton with one
 * acceptance set. ToOrdinaryAutomaton and SynchronousProduct build new automata by exploring
 * reachable (state, counter) or (state, state) pairs with a stack. States and transitions are
 * shared objects reachable from the automaton's States and Transitions lists and from each state's
 * Incoming and Outgoing lists, so structural edits here update several lists together. Optimize
 * prunes, collapses and merges states in place through Tarjan SCC passes, which keep their
 * bookkeeping in each state's Index, Lowlink and InStack fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using LtlChecker.Automata.Construction;
using LtlChecker.Automata.Construction.ConstructionGraph;
using LtlChecker.Expressions;

namespace LtlChecker.Automata {
    /// <summary>
    /// A state's own AcceptanceSets lists the numbers of the sets it belongs to, while the
    /// automaton's AcceptanceSets lists each set's member states by position; the methods below
    /// edit both views together.
    /// </summary>
    public class Automaton {
        public List<State> States { get { return _states; } }
        public List<State> InitialStates { get { return _initialStates; } }
        public List<Transition> Transitions { get { return _transitions; } }
        /// <summary>
        /// Indexed by position. The LTL constructors create one list per Until subformula. Parse
        /// and ToOrdinaryAutomaton create exactly one, and SynchronousProduct creates two.
        /// </summary>
        public List<List<State>> AcceptanceSets { get { return _acceptanceSets; } }

        /// <summary>
        /// Atomic propositions of the formula, excluding True and False, with repeats dropped as
        /// judged by List.Contains.
        /// </summary>
        public List<AtomicProposition> Alphabet { get { return _alphabet; } }
        public List<Node> Propositions { get { return _propositions; } } //These are unique formula instances

        /// <summary>
        /// Set by the LTL constructors and by Parse; automata from ToOrdinaryAutomaton and
        /// SynchronousProduct leave it null.
        /// </summary>
        public Expression SourceExpression { get; set; }

        private readonly List<State> _states = new List<State>();
        private readonly List<State> _initialStates = new List<State>();
        private readonly List<Transition> _transitions = new List<Transition>();
        private readonly List<List<State>> _acceptanceSets = new List<List<State>>();

        private readonly List<AtomicProposition> _alphabet = new List<AtomicProposition>();
        private readonly List<Node> _propositions = new List<Node>();

        private Automaton() {}

        /// <summary>
        /// Delegates, so a string formula goes through the same normal-form conversion and
        /// construction as an Expression argument.
        /// </summary>
        public Automaton(string expression) : this(new Expression(expression)) {} //Makes an automaton from an LTL formula in string form

        /// <summary>
        /// Builds the automaton in four passes: gather Until nodes and atomic propositions, expand
        /// the formula into construction nodes, turn each node into a state with its acceptance
        /// memberships, then link states along each node's Incoming list. The initial state is a
        /// separate state with no expressions that stands for startNode.
        /// </summary>
        public Automaton(Expression expression) {
            this.SourceExpression = expression;

            //Make sure the expression is in negated normal form (to produce correct generalized Buchi automata)
            if (!expression.IsInNegatedNormalForm) {
                expression.ToNegatedNormalForm();
            }

            List<Until> untils = new List<Until>();
            // Each Until gets its own acceptance set at the same position, so untils[i] and
            // _acceptanceSets[i] correspond throughout this constructor.
            GetUntils(expression.Root, untils);

            foreach( Until until in untils ) {
                _acceptanceSets.Add(new List<State>());
            }

            GetAtomicPropositions(expression.Root, _alphabet);

            ConstructionNode startNode = new ConstructionNode();
            // The seed node's only predecessor is startNode and its pending list holds the whole
            // formula root. startNode is mapped to the initial state by hand below, so edges whose
            // Incoming entry is startNode can be resolved.
            List<ConstructionNode> nodes = ConstructionNode.Expand(new ConstructionNode(new List<ConstructionNode>() { startNode },
                                                                                        new List<ConstructionNode>(), 
                                                                                        new List<Node>(),
                                                                                        new List<Node>() { expression.Root },
                                                                                        new List<Node>(),
                                                                                        new List<Node>()));

            // Lets transitions be built only after every state exists, by looking up both ends of
            // each edge.
            Dictionary<ConstructionNode, State> mapping = new Dictionary<ConstructionNode, State>();



            State.ResetIDs();
            // The initial state is added before any expanded node, so it sits at index 0 of
            // States.
            State initialState = new State(startNode.Name, new List<Node>());
            _initialStates.Add(initialState);
            _states.Add(initialState);
            mapping.Add(startNode, initialState);

            foreach (ConstructionNode node in nodes ) {
                State newState = new State(node.Name, node.Old);
                _states.Add(newState);
                mapping.Add(node, newState);

                //Include the state in any acceptance set it fulfills
                for (int i = 0; i < untils.Count; i++ ) {
                    Until until = untils[i];
                    if (node.Old.Contains(until.RightArgument) || !node.Old.Contains(until)) {
                        _acceptanceSets[i].Add(newState);
                        newState.AcceptanceSets.Add(i + 1);
                    }
                }
            }

            // Each construction node contributes one transition per entry in its Incoming list,
            // labelled with that node's Old set, so an edge carries its target's formula set.
            // Every Incoming entry must be startNode or one of nodes, otherwise the mapping
            // indexer throws KeyNotFoundException.
            foreach (ConstructionNode node in nodes ) {
                foreach ( ConstructionNode incoming in node.Incoming ) {
                    var t = new Transition(node.Old, mapping[incoming], mapping[node]);
                    Transitions.Add(t);
                }
            }

            //If the empty word should be accepted, including the initial state in an acceptance set is necessary...

            for (int i = 0; i < _acceptanceSets.Count; i++ ) {
                // The initial state joins set i only when every successor it has is already a
                // member. With no outgoing transitions the flag stays true, so it joins every set.
                // This reads initialState.Outgoing, so it has to come after the transitions above
                // are created. The number recorded on the initial state is i itself.
                List<State> targetStates = _acceptanceSets[i];
                bool stateImplies = true;
                // v-> [p]
                //need all successors of initial state to be in acceptance set i as well
                foreach ( Transition transition in initialState.Outgoing) {
                    State target = transition.Output;
                    if (!targetStates.Contains(target)) {
                        stateImplies = false;
                    }
                }
                if (stateImplies) {
                    initialState.AcceptanceSets.Add(i);
                    targetStates.Add(initialState);
                }
            }
            
        }

        /// <summary>
        /// Same construction as the single-argument constructor, except that algorithmGeneration
        /// chooses how the construction nodes are produced. 0 uses ConstructionNode.Expand with the
        /// four-list seed node, 1 builds a ConstructionGraph with its flag set to false, and 2 or
        /// any other value builds a ConstructionGraph with its default flag. Everything after node
        /// generation is repeated unchanged.
        /// </summary>
        public Automaton(Expression expression, int algorithmGeneration) {
            this.SourceExpression = expression;

            //Make sure the expression is in negated normal form (to produce correct generalized Buchi automata)
            if (!expression.IsInNegatedNormalForm) {
                expression.ToNegatedNormalForm();
            }

            List<Until> untils = new List<Until>();
            GetUntils(expression.Root, untils);

            foreach (Until until in untils) {
                _acceptanceSets.Add(new List<State>());
            }

            GetAtomicPropositions(expression.Root, _alphabet);
            
            ConstructionNode startNode = new ConstructionNode();
            List<ConstructionNode> nodes;
            switch (algorithmGeneration) {
                case 0: nodes = ConstructionNode.Expand(new ConstructionNode(new List<ConstructionNode>() { startNode },
                                                                             new List<Node>(),
                                                                             new List<Node>() { expression.Root },
                                                                             new List<Node>()));
                    break;
                case 1: nodes = new ConstructionGraph(expression, startNode, false).GetNodes();
                    break;
                case 2: nodes = new ConstructionGraph(expression, startNode).GetNodes();
                    break;
                default: nodes = new ConstructionGraph(expression, startNode).GetNodes();
                    break;
            }

            Dictionary<ConstructionNode, State> mapping = new Dictionary<ConstructionNode, State>();

            State.ResetIDs();
            State initialState = new State(startNode.Name, new List<Node>());
            _initialStates.Add(initialState);
            _states.Add(initialState);
            mapping.Add(startNode, initialState);

            foreach (ConstructionNode node in nodes) {
                State newState = new State(node.Name, node.Old);
                _states.Add(newState);
                mapping.Add(node, newState);

                //Include the state in any acceptance set it fulfills
                for (int i = 0; i < untils.Count; i++) {
                    Until until = untils[i];
                    // Same Until rule as above, recording 1-based numbers on the state.
                    if (node.Old.Contains(until.RightArgument) || !node.Old.Contains(until)) {
                        _acceptanceSets[i].Add(newState);
                        newState.AcceptanceSets.Add(i + 1);
                    }
                }
            }

            foreach (ConstructionNode node in nodes) {
                foreach (ConstructionNode incoming in node.Incoming) {
                    var t = new Transition(node.Old, mapping[incoming], mapping[node]);
                    Transitions.Add(t);
                }
            }

            //If the empty word should be accepted, including the initial state in an acceptance set is necessary...

            for (int i = 0; i < _acceptanceSets.Count; i++) {
                // As above, the initial state joins set i only if all of its successors are
                // members, which holds vacuously when it has none.
                List<State> targetStates = _acceptanceSets[i];
                bool stateImplies = true;
                // v-> [p]
                //need all successors of initial state to be in acceptance set i as well
                foreach (Transition transition in initialState.Outgoing) {
                    State target = transition.Output;
                    if (!targetStates.Contains(target)) {
                        stateImplies = false;
                    }
                }
                if (stateImplies) {
                    initialState.AcceptanceSets.Add(i);
                    targetStates.Add(initialState);
                }
            }
        }

        /// <summary>
        /// Used by ToOrdinaryAutomaton, SynchronousProduct and Parse. It copies the alphabet into a
        /// new list and leaves the automaton with no acceptance sets, which each caller adds
        /// itself.
        /// </summary>
        private Automaton(List<AtomicProposition> expression) { _alphabet = new List<AtomicProposition>(expression); }



        /// <summary>
        /// Pre-order walk that appends each Until node, an outer Until before any nested inside it.
        /// Nodes are appended without a duplicate check, so each occurrence gets its own acceptance
        /// set.
        /// </summary>
        private void GetUntils(Node root, List<Until> ret) {
            if (root is Until) {
                ret.Add((Until)root);
            }

            if (root is BinaryOperator) {
                BinaryOperator bin = (BinaryOperator)root;
                GetUntils(bin.LeftArgument, ret);
                GetUntils(bin.RightArgument, ret);
            }

            if (root is UnaryOperator) {
                UnaryOperator un = (UnaryOperator)root;
                GetUntils(un.Argument, ret);
            }
        }

        /// <summary>
        /// Same walk as GetUntils, collecting atomic propositions other than True and False. The
        /// Contains test skips any proposition equal to one already collected, so the alphabet
        /// keeps first-seen order without repeats.
        /// </summary>
        private void GetAtomicPropositions(Node root, List<AtomicProposition> ret) {
            if (root is AtomicProposition && !(root is True) && !(root is False) && !ret.Contains((AtomicProposition)root)) {
                ret.Add((AtomicProposition)root);
            }

            if (root is BinaryOperator) {
                BinaryOperator bin = (BinaryOperator)root;
                GetAtomicPropositions(bin.LeftArgument, ret);
                GetAtomicPropositions(bin.RightArgument, ret);
            }

            if (root is UnaryOperator) {
                UnaryOperator un = (UnaryOperator)root;
                GetAtomicPropositions(un.Argument, ret);
            }
        }

        //Generates a DOT representation of the automaton, which can be viewed by several
        //different tools to achieve a graphical representation of the automaton.
        //Recommended viewers include GraphViz [http://www.graphviz.org/] (standalone application)
        //and http://www.webgraphviz.com/ (online viewer)
        public string ToDOT() {
            // Each initial state gets an unlabelled white companion node, named with the suffix
            // dummy, and an edge from it, which draws an arrow into the start state. The two
            // plaintext nodes show the state and transition counts.
            string representation = "digraph S {" + Environment.NewLine;
            representation += "states [shape=plaintext, fontsize=16, label=\"" + States.Count + " states\"];" + Environment.NewLine;
            representation += "transitions [shape=plaintext, fontsize=16, label=\"" + Transitions.Count + " transitions\"];" + Environment.NewLine;
            foreach (State state in InitialStates) {
                representation += state.Name + "dummy [color=white,label=\"\"];" + Environment.NewLine + state.Name + "dummy -> " + state.Name + Environment.NewLine;
            }
            foreach (State state in _states) {
                representation += state.ToDOT();
            }
            foreach (Transition trans in _transitions) {
                representation += trans.ToDOT();
            }
            representation += "}";
            return representation;
        }

        /// <summary>
        /// Rebuilds the whole DOT text on every read.
        /// </summary>
        public string GraphVizRepresentation { get { return ToDOT(); } }

        /// <summary>
        /// Degeneralizes into an automaton with one acceptance set by pairing each reachable
        /// original state with a counter from 0 to the number of original sets. The pair is encoded
        /// in the new state's name as &lt;name,counter&gt;, and mapping recovers it during
        /// exploration. Every initial state starts at counter 0.
        /// </summary>
        public Automaton ToOrdinaryAutomaton() {
            Automaton ordinaryAutomaton = new Automaton(this.Alphabet);
            ordinaryAutomaton.AcceptanceSets.Add(new List<State>());
            Dictionary<State, Tuple<State, int>> mapping = new Dictionary<State, Tuple<State, int>>();

            State.ResetIDs();
            foreach (State state in _initialStates) {
                State initState = new State("<" + state.Name + ",0>", state.Expressions);
                ordinaryAutomaton.InitialStates.Add(initState);
                mapping.Add(initState, new Tuple<State, int>(state, 0));
            }

            ExploreStateSpace(ordinaryAutomaton, mapping);
            return ordinaryAutomaton;
        }

        /// <summary>
        /// Depth-first exploration with an explicit stack. Each popped state's original counterpart
        /// supplies the outgoing edges, and every target is reached with an updated counter.
        /// Reaching a state in set k + 1 moves counter k up to k + 1. At k equal to the set count,
        /// the next step returns to 0, since no state holds a higher number. With two sets, 0
        /// becomes 1 on a state in set 1, 1 becomes 2 on a state in set 2, and 2 becomes 0 on the
        /// following step.
        /// </summary>
        private void ExploreStateSpace(Automaton aut, Dictionary<State, Tuple<State, int> > mapping) {
            Stack<State> unprocessedStates = new Stack<State>();
            foreach (State state in aut.InitialStates) {
                // Initial states enter States before exploration, so CheckIn finds them by name
                // when an edge leads back to one.
                aut.States.Add(state);
                unprocessedStates.Push(state);
            }

            while (unprocessedStates.Count != 0) {
                State cur = unprocessedStates.Pop();
                Tuple<State, int> curOrd = mapping[cur];
                foreach (Transition transition in curOrd.Item1.Outgoing) {
                    State target = transition.Output;
                    int counter = curOrd.Item2;
                    if (target.AcceptanceSets.Contains(curOrd.Item2 + 1)) {
                        counter = curOrd.Item2 + 1;
                    }
                    else if( curOrd.Item2 == _acceptanceSets.Count ) {
                        counter = 0;
                    }
                    Tuple<State, int> targetOrd = new Tuple<State, int>(target, counter);
                    State newState;
                    // CheckIn returns true only the first time a name appears, so each (state,
                    // counter) pair is pushed and checked for acceptance once. The transition
                    // below is added for both new and existing targets.
                    if (CheckIn(out newState, "<" + target.Name + "," + counter + ">", target.Expressions, aut)) {
                        mapping.Add(newState, targetOrd);
                        unprocessedStates.Push(newState);
                        // Only states created with the top counter are accepting: on the path into
                        // them, the run has passed through every original set in order.
                        if (counter == _acceptanceSets.Count ) {
                            aut.AcceptanceSets[0].Add(newState);
                            newState.AcceptanceSets.Add(0);
                        }
                    }

                    aut.Transitions.Add(new Transition(transition.EdgeExpressions, cur, newState));
                }
            }
        }

        /// <summary>
        /// Finds a state by exact name with a linear scan of aut.States. If none exists, it creates
        /// one with the given expressions, appends it and returns true; otherwise it returns the
        /// existing state and false. Names therefore act as the identity of explored pairs, and
        /// each lookup costs time proportional to the states found so far.
        /// </summary>
        private bool CheckIn(out State newState, string name, List<Node> expressions, Automaton aut ) {
            foreach(State state in aut.States ) {
                if (state.Name.Equals(name)) {
                    newState = state;
                    return false;
                }
            }
            newState = new State(name, expressions);
            aut.States.Add(newState);
            return true;
        }


        //Minimization based on Tarjans SCC algorithm
        //--------------

        public void Optimize(bool tableau = false) {

            // Dead states go first, so later passes only see states that can reach acceptance;
            // accepting balls are collapsed next. With tableau set, only trimming follows.
            // Otherwise, states that lead only to accepting states are marked accepting for a
            // while; Simplify's comparer includes acceptance numbers, so these marks let it merge
            // such states with accepting states of the same shape. TrimAcceptingStates then clears
            // the marks that remain.
            RemoveDeadStates();

            CollapseAcceptingBalls();

            if (tableau) {
                TrimAcceptingStates();
            }
            else {
                HashSet<State> artificialAcceptingStates = ExtendAcceptingStates();
                Simplify(artificialAcceptingStates);
                TrimAcceptingStates(artificialAcceptingStates);
            }

            // Each remaining state regenerates its id after the reset, in States order.
            State.ResetIDs();
            foreach (State state in States) {
                state.RegenerateId();
            }
        }

        /// <summary>
        /// Keeps a state only if an SCC holding an accepting state can be reached from it, that SCC
        /// included. Every other state is deleted along with each transition touching it. A single
        /// accepting state without a self-loop still counts, because realOnly is not set here.
        /// </summary>
        private void RemoveDeadStates() {
            // Tarjan treats Index -1 as unvisited, so values left by an earlier run must be
            // cleared first; each SCC pass below repeats this reset.
            foreach (State s in States) {
                s.Index = -1;
                s.Lowlink = -1;
                s.InStack = false;
            }

            
            List<List<State>> SCCs = TarjansSCCAlgorithm(acceptingOnly: true);
            ExpandSCCs(SCCs, false);

            HashSet<State> liveStates = new HashSet<State>();
            foreach (List<State> SCC in SCCs) {
                foreach (State s in SCC) {
                    liveStates.Add(s);
                }
            }

            // RemoveAt shifts later states left, so i steps back to visit the one that moved into
            // this slot. Acceptance sets need no update, because every accepting state lies in
            // some SCC reported above and is kept.
            for (int i = 0; i < States.Count; i++) {
                State current = States[i];
                if (!liveStates.Contains(current)) {
                    // A self-loop is taken out of the state's Outgoing here, so the Outgoing loop
                    // below no longer meets it.
                    foreach (Transition t in current.Incoming) {
                        t.Input.Outgoing.Remove(t);
                        _transitions.Remove(t);
                    }
                    foreach (Transition t in current.Outgoing) {
                        t.Output.Incoming.Remove(t);
                        _transitions.Remove(t);
                    }
                    _states.RemoveAt(i);
                        i--;
                }
            }
        }

        //Collapses balls, i.e. fully connected and fully accepting subsets of an automaton, into a single node
        private void CollapseAcceptingBalls() {

            foreach (State s in States) {
                s.Index = -1;
                s.Lowlink = -1;
                s.InStack = false;
            }

            // These SCCs use only edges whose label set equals their source state's expressions.
            // Each must contain an accepting state and be a real cycle: more than one state, or a
            // state with a self-loop.
            List<List<State>> SCCs = TarjansSCCAlgorithm(acceptingOnly: true, realOnly: true, sameLabel: true);

            //Take only accepting balls (success will be correct, not always failure)
            for (int i = 0; i < SCCs.Count; i++) {
                // A component counts as a ball only if no outgoing edge of any member, whatever
                // its label, leaves it. A run that enters it can then never exit. The check stops
                // at the first escaping edge.
                List<State> SCC = SCCs[i];
                bool valid = true;
                foreach (State s in SCC) {
                    foreach (Transition t in s.Outgoing) {
                        if (!SCC.Contains(t.Output)) {
                            valid = false;
                            break;
                        }
                    }
                    if (!valid) {
                        break;
                    }
                }
                if (valid) {
                    // ExpandBall first adds predecessors whose every edge enters the ball with the
                    // ball's label, so they collapse with it. The replacement state takes the
                    // first member's expressions and joins acceptance set 0. It is named ball plus
                    // the component's position, which keeps names distinct within one pass.
                    ExpandBall(SCC, SCC[0].Expressions);

                    State ball = new State("ball" + i, SCC.First().Expressions);
                    States.Add(ball);
                    AcceptanceSets[0].Add(ball);
                    ball.AcceptanceSets.Add(0);
                    bool initState = false;
                    // Incoming edges are retargeted to the ball, or dropped when an edge from the
                    // same source to the ball makes them redundant. Outgoing edges are dropped, so
                    // internal edges end up gone and the single ball self-loop stands in for them.
                    // If any member was initial, the ball becomes initial in its place.
                    foreach (State ballState in SCC) {
                        foreach (Transition t in ballState.Incoming) {
                            RedirectEdgeIfNotRedundant(t, ball);
                        }
                        foreach (Transition t in ballState.Outgoing) {
                            _transitions.Remove(t);
                        }
                        States.Remove(ballState);
                        if (AcceptanceSets[0].Contains(ballState)) {
                            AcceptanceSets[0].Remove(ballState);
                        }
                        if (_initialStates.Contains(ballState)) {
                            initState = true;
                            _initialStates.Remove(ballState);
                        }
                    }
                    if (initState) {
                        _initialStates.Add(ball);
                    }
                    _transitions.Add(new Transition(ball.Expressions, ball, ball));
                }
            }
        }

        //Marks non-accepting states whose successors are all accepting as (artificially) accepting
        //and returns the states marked this way
        private HashSet<State> ExtendAcceptingStates() {
            foreach (State s in States) {
                s.Index = -1;
                s.Lowlink = -1;
                s.InStack = false;
            }

            // Fixpoint over rounds. Each round gathers non-accepting states that have an edge into
            // set 0, keeps those whose every successor has some acceptance number, and marks them
            // as members of set 0. With a -> b -> c, where only c is accepting and each state has
            // that single edge, round one marks b, round two marks a, and round three finds
            // nothing and stops. A round that continues has marked at least one state, which can
            // never be a candidate again, so the loop ends.
            HashSet<State> newAcceptingStates = new HashSet<State>();
            HashSet<State> preds = new HashSet<State>();
            HashSet<State> candidates = new HashSet<State>();

            bool check = true;
            while (check) {
                check = false;
                preds.Clear();
                candidates.Clear();
                foreach (State state in _acceptanceSets[0]) {
                    foreach (Transition transition in state.Incoming) {
                        if (transition.Input.AcceptanceSets.Count == 0 && !preds.Contains(transition.Input)) {
                            preds.Add(transition.Input);
                        }
                    }
                }
                foreach (State state in preds) {
                    bool isCandidate = true;
                    foreach (Transition transition in state.Outgoing) {
                        State target = transition.Output;
                        if (target.AcceptanceSets.Count == 0) {
                            isCandidate = false;
                        }
                    }
                    if (isCandidate) {
                        candidates.Add(state);
                        check = true;
                    }
                }
                foreach (State state in candidates) {
                    _acceptanceSets[0].Add(state);
                    state.AcceptanceSets.Add(0);
                    newAcceptingStates.Add(state);
                }
            }
            return newAcceptingStates;
        }

        //Trim the set of accepting states to relevant ones
        public void TrimAcceptingStates(HashSet<State> artificialAcceptingStates = null) {
            foreach (State s in States) {
                s.Index = -1;
                s.Lowlink = -1;
                s.InStack = false;
            }

            // Acceptance only matters on cycles. An accepting component that is a single state
            // without a self-loop therefore loses all its acceptance numbers and its place in the
            // first set.
            List<List<State>> SCCs = TarjansSCCAlgorithm(acceptingOnly: true);

            foreach (List<State> SCC in SCCs) {
                if (SCC.Count == 1) {
                    bool addState = false;
                    foreach (Transition t in SCC.First().Outgoing) {
                        if (t.Output == SCC.First()) {
                            addState = true;
                        }
                    }
                    if (!addState) {
                        State state = SCC.First();
                        //State lies on no cycle, so its acceptance is irrelevant
                        state.AcceptanceSets.Clear();
                        AcceptanceSets.First().Remove(state);
                    }
                }
            }

            // Artificial marks are cleared last, skipping states that Simplify already removed.
            // Simplify drops from this set any artificial state that now stands in for a truly
            // accepting one, so that state keeps its mark.
            if (artificialAcceptingStates != null) {
                // Remove artificial accepting states
                foreach (State state in artificialAcceptingStates) {
                    if (_states.Contains(state)) {
                        state.AcceptanceSets.Clear();
                        if (_acceptanceSets[0].Contains(state)) {
                            _acceptanceSets[0].Remove(state);
                        }
                    } 
                }
            }
        }

        /// <summary>
        /// Merges states with equal acceptance numbers and equal outgoing edges, compared as target
        /// plus label set, and redirects edges from the removed state to the one kept. The
        /// dictionary's hash depends on a key's outgoing edges, so a registered state is
        /// unregistered before its edges change and then compared again. Merging one pair can make
        /// their predecessors equal, so merges cascade backwards.
        /// </summary>
        public void Simplify(HashSet<State> artificialAcceptingStates = null) {
            Dictionary<State, State> simplifier = new Dictionary<State, State>(new StateSimplifierComparer());

            Stack<State> statesToSimplify = new Stack<State>();
            // Pushed in reverse so that the first pops follow States order.
            for (int i = States.Count - 1; i >= 0; i--) {
                statesToSimplify.Push(States[i]);
            }

            while (statesToSimplify.Count > 0) {
                State current = statesToSimplify.Pop();

                // ContainsKey matches through the comparer, so this finds any registered state
                // equivalent to current. That can be current itself when it was pushed twice.
                if (simplifier.ContainsKey(current)) {
                    State equivalentState = simplifier[current];
                    if (!current.Equals(equivalentState)) {
                        // This state is redundant, it can be replaced by a similar state manually
                        States.Remove(current);
                        if (InitialStates.Contains(current)) {
                            InitialStates.Remove(current);
                        }
                        if (AcceptanceSets.Count > 0 && AcceptanceSets[0].Contains(current)) {
                            AcceptanceSets[0].Remove(current);
                        }
                        // If a truly accepting state, one with acceptance numbers that is not
                        // artificial, is merged into an artificial one, the survivor leaves the
                        // artificial set so TrimAcceptingStates keeps its acceptance.
                        if ( artificialAcceptingStates != null && current.AcceptanceSets.Count > 0 &&
                            !artificialAcceptingStates.Contains(current) && artificialAcceptingStates.Contains(equivalentState)) {
                            artificialAcceptingStates.Remove(equivalentState);
                        }
                        // Current's outgoing edges are removed from the automaton and from their
                        // targets' incoming lists.
                        foreach (Transition t in current.Outgoing) {
                            Transitions.Remove(t);
                            t.Output.Incoming.Remove(t);
                        }
                        // A predecessor registered as its own representative has a hash built from
                        // its old edges. It is unregistered, its edge is redirected or dropped as
                        // redundant, and it is pushed to be compared again. Any other predecessor
                        // is still waiting on the stack, so retargeting its edge is enough; it is
                        // compared with the new edge when popped.
                        foreach (Transition t in current.Incoming) {
                            if (simplifier.ContainsKey(t.Input) && simplifier[t.Input].Equals(t.Input)) {
                                simplifier.Remove(t.Input);
                                RedirectEdgeIfNotRedundant(t, equivalentState);
                                statesToSimplify.Push(t.Input);
                            }
                            else {
                                t.Output = equivalentState;
                            }
                        }
                    }
                }
                else {
                    simplifier.Add(current, current);
                }
            }
        }

        /// <summary>
        /// Each existing edge from the same source to target is compared by label set. A proper
        /// subset makes the new edge redundant: it is removed from the source and the automaton,
        /// and the method returns without retargeting. An equal or larger set makes the existing
        /// edge redundant: that edge is removed and the scan continues. New {p} against existing
        /// {p, q} drops the existing edge and retargets the new one; new {p, q} against existing
        /// {p} drops the new one.
        /// </summary>
        private void RedirectEdgeIfNotRedundant(Transition transition, State target) {
            State input = transition.Input;
            HashSet<Node> newEdgeExpressions = new HashSet<Node>(transition.EdgeExpressions);
            for (int i = 0; i < input.Outgoing.Count; i++) {
                Transition existingTransition = input.Outgoing[i];
                if (existingTransition.Output == target) {
                    HashSet<Node> existingEdgeExpressions = new HashSet<Node>(existingTransition.EdgeExpressions);
                    if (existingEdgeExpressions.IsProperSubsetOf(newEdgeExpressions)) {
                        // transition is redundant and can be removed
                        transition.Input.Outgoing.Remove(transition);
                        _transitions.Remove(transition);
                        return;
                    }
                    else if (existingEdgeExpressions.IsSupersetOf(newEdgeExpressions)) {
                        // existingTransition is redundant and can be removed
                        _transitions.Remove(existingTransition);
                        existingTransition.Input.Outgoing.Remove(existingTransition);
                        // Removal from input.Outgoing shifts later entries left, so i steps back
                        // to avoid skipping one.
                        i--;
                        target.Incoming.Remove(existingTransition);
                    }
                }
            }
            transition.Output = target;
        }

        //Expands the SCCs given by the algorithm to include all predecessor states,
        //which share the SCCs expression
        private void ExpandSCCs(List<List<State>> SCCs, bool emptyEdgesOnly = false) {
            foreach (List<State> scc in SCCs) {
                ExpandSCC(scc, emptyEdgesOnly);
            }
        }

        /// <summary>
        /// Grows scc in place with every state from which it can be reached, walking incoming edges
        /// backwards with a stack. With emptyEdgesOnly, only edges with an empty label are
        /// followed. Membership uses List.Contains, so each check scans the whole component.
        /// </summary>
        private void ExpandSCC(List<State> scc, bool emptyEdgesOnly = false ) {
            var stateStack = new Stack<State>();
            foreach (State s in scc) {
                stateStack.Push(s);
            }

            while (stateStack.Count > 0) {
                State current = stateStack.Pop();
                foreach (Transition trans in current.Incoming) {
                    if (emptyEdgesOnly && trans.EdgeExpressions.Count != 0) {
                        continue;
                    }
                    State pred = trans.Input;
                    if (!scc.Contains(pred)) {
                        scc.Add(pred);
                        stateStack.Push(pred);
                    }
                }
            }
        }

        //Only expand the balls
        private void ExpandBall(List<State> scc, List<Node> expression) {
            // Grows the ball backwards like ExpandSCC, but a predecessor joins only if it enters
            // the ball through an edge labelled exactly with expression and every one of its
            // outgoing edges also enters the ball with that label set. A state with two {p} edges
            // into a {p} ball joins it, but not if it also has a {q} edge or an edge leaving the
            // ball.
            var stateStack = new Stack<State>();
            foreach (State s in scc) {
                stateStack.Push(s);
            }

            while (stateStack.Count > 0) {
                State current = stateStack.Pop();
                foreach (Transition trans in current.Incoming) {
                    HashSet<Node> transExpr = new HashSet<Node>(trans.EdgeExpressions);
                    if (transExpr.SetEquals(expression)) {
                        State pred = trans.Input;
                        bool subSet = true;
                        foreach (Transition check in pred.Outgoing) {
                            if (!scc.Contains(check.Output)) {
                                subSet = false;
                                break;
                            }
                            else {
                                HashSet<Node> checkExpr = new HashSet<Node>(check.EdgeExpressions);
                                if (!checkExpr.SetEquals(expression)) {
                                    subSet = false;
                                    break;
                                }
                            }
                        }

                        if (subSet && !scc.Contains(pred)) {
                            scc.Add(pred);
                            stateStack.Push(pred);
                        }
                    }
                }
            }
        }

        //Algorithm to find all strongly connected components.
        private List<List<State>> TarjansSCCAlgorithm(bool emptyEdgesOnly = false, bool acceptingOnly = false, bool realOnly = false, bool sameLabel = false) {
            // Runs TarjanStrongConnect from each unvisited state. The index counter and stack
            // carry over between roots, and the filters pass down unchanged. Callers must reset
            // Index, Lowlink and InStack first.
            int index = 0;
            var stack = new Stack<State>();
            var SCCs = new List<List<State>>();
            foreach (State state in States) {
                if (state.Index == -1) {
                    TarjanStrongConnect(state,
                                        stack, 
                                        SCCs, 
                                        ref index, 
                                        emptyEdgesOnly, 
                                        acceptingOnly, 
                                        realOnly,
                                        sameLabel);
                }
            }
            return SCCs;
        }
        /// <summary>
        /// Each node takes the next index. Its lowlink drops to the smallest index reachable
        /// through tree edges or through edges to nodes still on the stack, and a node whose
        /// lowlink equals its index pops its component. emptyEdgesOnly and sameLabel hide edges, so
        /// they change which components form; acceptingOnly and realOnly only choose which finished
        /// components are reported. Recursion depth follows the longest search path.
        /// </summary>
        private void TarjanStrongConnect(State node,
                                         Stack<State> S, 
                                         List<List<State>> SCCs, 
                                         ref int index, 
                                         bool emptyEdgesOnly = false,
                                         bool acceptingOnly = false,
                                         bool realOnly = false,
                                         bool sameLabel = false) {
            node.Index = index;
            node.Lowlink = index;
            index++;
            S.Push(node);
            node.InStack = true;

            foreach (Transition t in node.Outgoing) {
                if (emptyEdgesOnly && t.EdgeExpressions.Count != 0) {
                    continue;
                }
                // Keeps only edges whose label set equals the source state's expressions, the
                // condition used to find balls.
                if (sameLabel && !new HashSet<Node>(t.EdgeExpressions).SetEquals(node.Expressions)) {
                    continue;
                }
                State target = t.Output;
                if (target.Index == -1) {
                    TarjanStrongConnect(target, S, SCCs, ref index, emptyEdgesOnly, acceptingOnly, realOnly, sameLabel);
                    node.Lowlink = Math.Min(node.Lowlink, target.Lowlink);
                }
                else if (target.InStack) {
                    node.Lowlink = Math.Min(node.Lowlink, target.Index);
                }
            }

            // Pops down to and including node, clearing each stack flag; addStates records whether
            // any member has an acceptance number.
            if (node.Lowlink == node.Index) {
                List<State> scc = new List<State>();
                bool addStates = false;
                do {
                    State other = S.Pop();
                    other.InStack = false;
                    scc.Add(other);
                    if (other.AcceptanceSets.Count > 0) addStates = true;
                }
                while (node != scc.Last() && S.Count > 0);
                // acceptingOnly drops components with no accepting member, and realOnly drops
                // single states without a self-loop. The self-loop test reads every outgoing edge,
                // including those the label filters skipped.
                if (!acceptingOnly || addStates) {
                    bool check = false;
                    if (scc.Count == 1) {
                        foreach (Transition t in scc.First().Outgoing) {
                            if (t.Output == scc.First()) check = true;
                        }
                    }
                    if (!realOnly || scc.Count > 1 || check) {
                        SCCs.Add(scc);
                    }
                }
            }
        }



        //Method for finding the product of two automata

        public Automaton SynchronousProduct(Automaton aut) {
            // Pairs every initial state here with every initial state of aut, names each pair
            // <a,b> and gives it the union of both expression lists. Set 0 tracks acceptance in
            // this automaton and set 1 acceptance in aut. Two initial states here and three in aut
            // give six initial product states.
            Automaton product = new Automaton(this.Alphabet);
            
            product.AcceptanceSets.Add(new List<State>());
            product.AcceptanceSets.Add(new List<State>());
            
            Dictionary<State, Tuple<State, State>> mapping = new Dictionary<State, Tuple<State, State>>();

            State.ResetIDs();
            foreach (State state in _initialStates) {
                foreach (State otherstate in aut.InitialStates) {
                    State initState = new State("<" + state.Name + "," + otherstate.Name + ">", state.Expressions.Union(otherstate.Expressions).Distinct().ToList());
                    product.InitialStates.Add(initState);
                    mapping.Add(initState, new Tuple<State, State>(state, otherstate));
                }
            }

            ExploreProductStateSpace(product, mapping);
            return product;
        }

        /// <summary>
        /// Explores reachable pairs depth-first. For each pair of outgoing edges, one from each
        /// component, the move is taken only if one label set contains the other: {p} and {p, q}
        /// combine into an edge labelled {p, q}, while {p} and {q} do not. A new pair joins set 0
        /// if its first target has any acceptance number and set 1 if its second does, so it can
        /// join both.
        /// </summary>
        private void ExploreProductStateSpace(Automaton aut, Dictionary<State, Tuple<State, State>> mapping) {
            Stack<State> unprocessedStates = new Stack<State>();
            foreach (State state in aut.InitialStates) {
                aut.States.Add(state);
                unprocessedStates.Push(state);
            }

            while (unprocessedStates.Count != 0) {
                State cur = unprocessedStates.Pop();
                Tuple<State, State> curOrd = mapping[cur];
                State curMember = curOrd.Item1;
                State curOtherMember = curOrd.Item2;
                foreach (Transition transition in curMember.Outgoing) {
                    State target = transition.Output;
                    List<Node> targetEdgeExpressions = transition.EdgeExpressions;
                    foreach (Transition otherTransition in curOtherMember.Outgoing) {
                        State otherTarget = otherTransition.Output;
                        List<Node> otherTargetEdgeExpressions = otherTransition.EdgeExpressions;
                        if (!targetEdgeExpressions.Except(otherTargetEdgeExpressions).Any() || !otherTargetEdgeExpressions.Except(targetEdgeExpressions).Any()) {
                            Tuple<State, State> targetOrd = new Tuple<State, State>(target, otherTarget);
                            State newState;
                            // As in ExploreStateSpace, a pair is created and pushed only on its
                            // first visit; later visits only add the edge.
                            if (CheckIn(out newState, "<" + target.Name + "," + otherTarget.Name + ">", target.Expressions.Union(otherTarget.Expressions).Distinct().ToList(), aut)) {
                                mapping.Add(newState, targetOrd);
                                unprocessedStates.Push(newState);
                                if (target.AcceptanceSets.Count != 0) {
                                    aut.AcceptanceSets[0].Add(newState);
                                    newState.AcceptanceSets.Add(0);
                                }
                                if (otherTarget.AcceptanceSets.Count != 0) {
                                    aut.AcceptanceSets[1].Add(newState);
                                    newState.AcceptanceSets.Add(1);
                                }
                            }
                            // The product edge takes the combined labels of both matching edges.
                            aut.Transitions.Add(new Transition(transition.EdgeExpressions.Union(otherTransition.EdgeExpressions).Distinct().ToList(), cur, newState));
                        }
                    }
                }
            }
        }

        // Static method that constructs an automaton by parsing a PROMELA file
        public static Automaton Parse(string path) {
            // Reads the file in two passes. The first line carries the formula inside a comment,
            // and the other lines are state labels, each followed by an if ... fi; block of
            // guarded goto lines or by skip. The second pass builds transitions once every label
            // is known, so a goto may point to a state defined further down.
            string[] lines = File.ReadAllLines(path);
            Automaton aut;
            Dictionary<string, State> mapping = new Dictionary<string, State>();
            Dictionary<string, List<string>> definitions = new Dictionary<string, List<string>>();

            try {
                string line = lines[0];
                line = line.Trim().Substring(line.IndexOf("/*") + 2, line.Length - 4 - line.IndexOf("/*")).Trim();
                Expression expr = new Expression(line);
                // The alphabet comes from the formula's APs, and the single acceptance set will
                // hold states whose names start with accept.
                aut = new Automaton(expr.APs);
                aut.SourceExpression = expr;
                aut._acceptanceSets.Add(new List<State>());

                string stateName = null;
                bool inState = false;
                State.ResetIDs();
                for (int i = 1; i < lines.Length; i++) {
                    line = lines[i].Trim();

                    // inState tracks an open if block: :: lines are legal only inside one, and
                    // label lines only outside one.
                    if (line == "if") {
                        if (stateName == null) {
                            throw new Exception("Missing state label!");
                        }
                        inState = true;
                    }
                    else if (line == "fi;") {
                        if (!inState) {
                            throw new Exception("Unmatched 'fi;' found.");
                        }
                        inState = false;
                    }
                    else if (line.StartsWith("::")) {
                        if (!inState) {
                            throw new Exception("Invalid transition expression: not in state.");
                        }
                        // The guard line loses its leading colons and spaces; the rest, such as
                        // (p) -> goto s1, is split in the second pass.
                        definitions[stateName].Add(line.Trim(new char[] { ':', ' ' }));
                    }
                    else if (line == "skip") {
                        if (stateName == null) {
                            throw new Exception("Missing state label!");
                        }
                        definitions[stateName].Add(line);
                    }
                    else if (!string.IsNullOrWhiteSpace(line) && line.Trim() != "}") {
                        if (inState) {
                            throw new Exception("Invalid state definition: states cannot be nested.");
                        }
                        string incomingStateName = line.Trim(new char[] { ' ', ':' });
                        State incomingState = new State(incomingStateName, new List<Node>());
                        aut._states.Add(incomingState);
                        mapping.Add(incomingStateName, incomingState);
                        definitions.Add(incomingStateName, new List<string>());
                        stateName = incomingStateName;
                    }
                }

                // skip becomes an unlabelled self-loop. A guarded line is split at -> and after
                // goto, and the guard is parsed against the formula and broken into DNF
                // conjunctions. Each conjunction becomes its own parallel edge to the target. A
                // goto to an unknown label fails the dictionary lookup.
                foreach (string from in mapping.Keys) {
                    State input = mapping[from];
                    foreach (string transition in definitions[from]) {
                        if (transition == "skip") {
                            var trans = new Transition(new List<Node>(), input, input);
                            aut._transitions.Add(trans);
                        }
                        else {
                            string expressionText = transition.Substring(0, transition.IndexOf("->")).Trim();
                            string targetStateName = transition.Substring(transition.IndexOf("goto") + 4).Trim();
                            State output = mapping[targetStateName];
                            Expression expressionTransition = new Expression(expressionText, expr);
                            foreach (List<Node> expressionList in PartitionDisjunctiveNormalForm(expressionTransition)) {
                                var trans = new Transition(expressionList, input, output);
                                aut._transitions.Add(trans);
                            }
                        }
                    }
                    // Acceptance and initial status come only from label text: names starting with
                    // accept join set 0, and names containing init become initial, so accept_init
                    // is both.
                    if (from.StartsWith("accept")) {
                        aut._acceptanceSets[0].Add(input);
                        input.AcceptanceSets.Add(0);
                    }
                    if (from.Contains("init")) {
                        aut._initialStates.Add(input);
                    }
                }
            } catch(Exception e) {
                // Any failure after the file is read, such as a missing first line, a bad
                // substring or a failed lookup, is rethrown with the path and the original
                // exception as inner exception.
                throw new Exception("Error parsing file: " + path, e);
            }

            return aut;
        }

        // Assumes that the node is a precondition and in disjunctive normal form, 
        // ie. P1 && P2 && !P3 || P4 || P5 && P6 where Pn are atomic propositions
        // and returns a list with the partitioned conjunctions {{P1, P2, !P3}, {P4}, {P5, P6}}
        private static List<List<Node>> PartitionDisjunctiveNormalForm(Expression expression) {
            // A lone literal, meaning an atomic proposition or its negation, yields one
            // single-element conjunction. Any other root shape, such as a negated conjunction,
            // throws.
            List<List<Node>> result = new List<List<Node>>();
            Node root = expression.Root;
            if (root is Negation && (root as Negation).Argument is AtomicProposition || root is AtomicProposition) {
                result.Add(new List<Node>() { root });
            }
            else if (root is Or) {
                CollectConjunctions(root as Or, result);
            }
            else if (root is And) {
                List<Node> propositions = new List<Node>();
                CollectPropositions(root as And, propositions);
                result.Add(propositions);
            }
            else {
                throw new Exception("Precondition " + expression + " is not in disjunctive normal form!");
            }
            
            return result;
        }

        /// <summary>
        /// Flattens a tree of Or nodes left to right, so (a &amp;&amp; b) || (c || !d) yields {a,
        /// b}, {c}, {!d}. Each side must be another Or, an And of literals, or a literal.
        /// </summary>
        private static void CollectConjunctions(Or node, List<List<Node>> conjunctions) {
            if (node.LeftArgument is Or) {
                CollectConjunctions(node.LeftArgument as Or, conjunctions);
            }
            else if (node.LeftArgument is And) {
                List<Node> propositions = new List<Node>();
                CollectPropositions(node.LeftArgument as And, propositions);
                conjunctions.Add(propositions);
            }
            else if (node.LeftArgument is AtomicProposition) {
                conjunctions.Add(new List<Node>() { node.LeftArgument });
            }
            else if (node.LeftArgument is Negation && (node.LeftArgument as Negation).Argument is AtomicProposition) {
                conjunctions.Add(new List<Node>() { node.LeftArgument });
            }
            else {
                throw new Exception("Precondition " + node.LeftArgument + " is not in disjunctive normal form!");
            }
            if (node.RightArgument is Or) {
                CollectConjunctions(node.RightArgument as Or, conjunctions);
            }
            else if (node.RightArgument is And) {
                List<Node> propositions = new List<Node>();
                CollectPropositions(node.RightArgument as And, propositions);
                conjunctions.Add(propositions);
            }
            else if (node.RightArgument is AtomicProposition) {
                conjunctions.Add(new List<Node>() { node.RightArgument });
            }
            else if (node.RightArgument is Negation && (node.RightArgument as Negation).Argument is AtomicProposition) {
                conjunctions.Add(new List<Node>() { node.RightArgument });
            }
            else {
                throw new Exception("Precondition " + node.RightArgument + " is not in disjunctive normal form!");
            }
        }

        /// <summary>
        /// Flattens And chains into literals in left-to-right order; an Or under an And is
        /// rejected, so a &amp;&amp; (b || c) throws.
        /// </summary>
        private static void CollectPropositions(And node, List<Node> propositions) {
            if (node.LeftArgument is And) {
                CollectPropositions(node.LeftArgument as And, propositions);
            }
            else if (node.LeftArgument is AtomicProposition) {
                propositions.Add(node.LeftArgument);
            }
            else if (node.LeftArgument is Negation && (node.LeftArgument as Negation).Argument is AtomicProposition) {
                propositions.Add(node.LeftArgument);
            }
            else {
                throw new Exception("Precondition " + node.LeftArgument + " is not in disjunctive normal form!");
            }
            if (node.RightArgument is And) {
                CollectPropositions(node.RightArgument as And, propositions);
            }
            else if (node.RightArgument is AtomicProposition) {
                propositions.Add(node.RightArgument);
            }
            else if (node.RightArgument is Negation && (node.RightArgument as Negation).Argument is AtomicProposition) {
                propositions.Add(node.RightArgument);
            }
            else {
                throw new Exception("Precondition " + node.RightArgument + " is not in disjunctive normal form!");
            }
        }

        //Compares states by their neighbours and accepting sets
        //Can use more efficient datastructures for larger automata, sets of sets might become too large
        private class StateSimplifierComparer : IEqualityComparer<State> {
            /// <summary>
            /// States match when their outgoing edges form equal sets under
            /// TransitionSimplifierComparer and their acceptance numbers form equal sets. Edge
            /// order is ignored, and incoming edges are not compared at all.
            /// </summary>
            public bool Equals(State x, State y) {

                // use HashSets for comparisons, let extensions handle the rest
                HashSet<Transition> outX = x.Outgoing.ToHashSet(new TransitionSimplifierComparer());
                HashSet<Transition> outY = y.Outgoing.ToHashSet(new TransitionSimplifierComparer());
                bool test = outX.SetEquals(outY) && x.AcceptanceSets.ToHashSet().SetEquals(y.AcceptanceSets.ToHashSet());

                return test;
            }

            /// <summary>
            /// XOR makes the result independent of list order. It uses only acceptance numbers and
            /// edge targets, which Equals also compares, and leaves labels out. Because it reads
            /// Outgoing, the value changes whenever a state's edges change.
            /// </summary>
            public int GetHashCode(State state) {
                int hash = 31;
                foreach (int i in state.AcceptanceSets) {
                    hash ^= 47 * i.GetHashCode();
                }
                foreach (Transition t in state.Outgoing) {
                    hash ^= 71 * t.Output.GetHashCode();
                }
                return hash;
            }
        }

        /// <summary>
        /// Edge equality used when comparing states' outgoing sets.
        /// </summary>
        private class TransitionSimplifierComparer : IEqualityComparer<Transition> {
            public bool Equals(Transition x, Transition y) {
                // Edges match when they reach the same state and carry the same label set,
                // regardless of source or label order, so the hash below uses only the target.
                if (x.Output.Equals(y.Output) &&
                    x.EdgeExpressions.ToHashSet().SetEquals(y.EdgeExpressions.ToHashSet())) {
                    return true;
                }
                return false;
            }

            public int GetHashCode(Transition obj) {
                return obj.Output.GetHashCode();
            }
        }
    }
}
