namespace LtlChecker.Automata
{
    using System;
    using System.Collections.Generic;
    using LtlChecker.Expressions;

    /// <summary>
    /// Provides useful extension methods. 
    /// </summary>
    public static class Extensions
    {
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }

        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer)
        {
            return new HashSet<T>(source, comparer);
        }
    }

    /// <summary>
    /// Represents a state of an automaton.
    /// </summary>
    public class State
    {
        /// <summary>
        /// Used for generating unique identifiers for states.
        /// </summary>
        private static int _idCounter = 0;
        private readonly List<Transition> _incoming = new List<Transition>();
        private readonly List<Transition> _outgoing = new List<Transition>();
        private readonly List<Node> _expressions = new List<Node>();
        /// <summary>
        /// Holds state membership in a GA, or the acceptance set itself in a TGBA.
        /// </summary>
        private readonly List<int> _acceptanceSets = new List<int>(); // in which acceptance sets is the state (in GA) or the actual acceptance set (in TGBA).
        private string _name;
        private int _id;
        /// <summary>
        /// Index, Lowlink and InStack are scratch fields for a strongly connected component search;
        /// -1 marks a state not yet visited.
        /// </summary>
        private int _index = -1;
        private int _lowlink = -1;
        private bool _inStack = false;

        /// <summary>
        /// Changes the next ID for every state afterwards; IDs assigned earlier are left as they
        /// are.
        /// </summary>
        public static void ResetIDs(int target = 0)
        {
            _idCounter = target;
        }

        /// <summary>
        /// Reassign a unique identifier to this state.
        /// </summary>
        /// <remarks>
        /// Used to allow the TGBA to generate valid names for just-expanded states.
        /// This also means that any reference to old Ids are now outdated and MUST NOT be used anymore.
        /// </remarks>
        public void RegenerateId()
        {
            _id = _idCounter++;
        }

        public string Name
        {
            get { return _name; }
        }

        public int ID
        {
            get { return _id; }
        }

        public List<Transition> Incoming
        {
            get { return _incoming; }
        }

        public List<Transition> Outgoing
        {
            get { return _outgoing; }
        }

        public List<Node> Expressions
        {
            get { return _expressions; }
        }

        public List<int> AcceptanceSets
        {
            get { return _acceptanceSets; }
        }

        internal int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        internal int Lowlink
        {
            get { return _lowlink; }
            set { _lowlink = value; }
        }

        internal bool InStack
        {
            get { return _inStack; }
            set { _inStack = value; }
        }

        /// <summary>
        /// Creates a new state with the given name for the given expressions.
        /// It automatically generates a unique identifier.
        /// </summary>
        /// <param name="name">The name of the state.</param>
        /// <param name="exp">The expressions that should be applicable in this state.</param>
        public State(string name, IEnumerable<Node> exp)
        {
            _name = name;
            _id = _idCounter++;

            foreach (Node e in exp) {
                // Only literals other than True are kept, so True adds nothing to the state label.
                if (e is AtomicProposition && !(e is True) || e is Negation)
                {
                    _expressions.Add(e);
                }
            }
        }

        // Transform the node into a format readable by GraphViz (DOT)
        public string ToDOT()
        {
            // A state in at least one acceptance set is drawn as a double circle.
            return this._name + " [shape=" + (AcceptanceSets.Count > 0 ? "doublecircle" : "circle") +
                   ",label=\"" + this._id + "\"];" + Environment.NewLine;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (var expression in Expressions)
            {
                hash = hash * 47 + expression.GetHashCode();
            }
            // ID is part of the hash, so states with equal expressions still hash differently.
            // Equals is not overridden, so equality stays by reference.
            hash = hash * 47 + ID.GetHashCode();

            return hash;
        }
    }

    /// <summary>
    /// Represents a transition between two nodes of an automaton.
    /// </summary>
    public class Transition
    {
        private readonly State _input;
        private readonly List<Node> _edgeExpressions = new List<Node>();
        private State _output;

        public List<Node> EdgeExpressions
        {
            get { return _edgeExpressions; }
        }

        public State Input
        {
            get { return _input; }
        }

        /// <summary>
        /// Setting Output registers this transition in the new state's Incoming but does not remove
        /// it from the previous one.
        /// </summary>
        public State Output
        {
            get { return _output; }
            internal set
            {
                _output = value;
                if (_output != null)
                    _output.Incoming.Add(this);
            }
        }

        public Transition(List<Node> edgeExpressions, State input, State output)
        {
            foreach (Node e in edgeExpressions)
            {
                // The same literal filter as State applies, so True never shows on edge labels.
                if (e is AtomicProposition && !(e is True) || e is Negation)
                {
                    _edgeExpressions.Add(e);
                }
            }
            _input = input;
            _output = output;
            _input.Outgoing.Add(this);
            _output.Incoming.Add(this);
        }

        private string EdgeExpressionsToString()
        {
            if (_edgeExpressions.Count == 0)
                return "";

            string label = _edgeExpressions[0].ToString();
            for (int i = 1; i < _edgeExpressions.Count; ++i)
            {
                // Literals are joined with "*" for a conjunction label, e.g. "a*!b".
                label += "*" + _edgeExpressions[i].ToString();
            }

            return label;
        }

        // Transform the node into a format readable by GraphViz (DOT)
        public string ToDOT()
        {
            return this._input.Name + " -> " +
                   this._output.Name +
                   " [" +
                   "label=\"" + EdgeExpressionsToString().Replace("\"", "\\\"") +
                   "\"];" + Environment.NewLine;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 79 + Input.GetHashCode();
            hash = hash * 79 + Output.GetHashCode();
            foreach (var expression in EdgeExpressions)
            {
                // XOR makes the hash independent of the order of edge expressions.
                hash ^= expression.GetHashCode();
            }
            return hash;
        }

        public override string ToString()
        {
            return "" + Input.ID + "--{" + EdgeExpressionsToString() + "}-->" + Output.ID;
        }
    }
}
