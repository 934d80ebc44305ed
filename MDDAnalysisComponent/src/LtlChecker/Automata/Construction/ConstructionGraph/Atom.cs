/*
 * Builds and tests atoms for an LTL construction graph, where an atom is a set of expressions
 * whose set contents decide equality and hashing. IncrementalCover adds a set of expressions to an
 * atom and splits it into one copy per precondition alternative, keeping only locally consistent
 * results. Next and Previous collect the arguments that neighbouring atoms are covered with.
 * FutureClones and PastClones are filled by ConstructionGraph so that edges can be copied onto
 * atoms derived from this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LtlChecker.Expressions;

namespace LtlChecker.Automata.Construction.ConstructionGraph
{
    internal class Atom
    {
        /// <summary>
        /// Equals and GetHashCode depend only on this set, so an atom's identity follows its
        /// contents.
        /// </summary>
        private HashSet<Expression> _expressions = new HashSet<Expression>();
        public HashSet<Expression> Expressions
        {
            get { return _expressions; }
            private set { }
        }

        /// <summary>
        /// Holds atoms made by covering this atom with a predecessor's Next set;
        /// ConstructionGraph.AddEdgeImproved copies each future-satisfactory edge leaving this atom
        /// onto them.
        /// </summary>
        private HashSet<Atom> _futureClones = new HashSet<Atom>();
        public HashSet<Atom> FutureClones
        {
            get { return _futureClones; }
            private set { }
        }

        /// <summary>
        /// Holds atoms made by covering this atom with a successor's Previous set; AddEdgeImproved
        /// copies each past-satisfactory edge entering this atom onto them.
        /// </summary>
        private HashSet<Atom> _pastClones = new HashSet<Atom>();

        public HashSet<Atom> PastClones
        {
            get { return _pastClones; }
            private set { }
        }

        /// <summary>
        /// Unwraps the argument of every Next and NextDual root into a new expression;
        /// ConstructionGraph covers this atom's successor with the result, so an atom holding
        /// Next(p) and NextDual(q) yields {p, q}.
        /// </summary>
        public HashSet<Expression> Next
        {
            get
            {
                HashSet<Expression> nextArguments = this.Expressions.Where<Expression>((Expression e) => e.Root is Next).Select<Expression, Expression>((Expression e) => new Expression(((Next) e.Root).Argument)).ToHashSet<Expression>();
                HashSet<Expression> nextDualArguments = this.Expressions.Where<Expression>((Expression e) => e.Root is NextDual).Select<Expression, Expression>((Expression e) => new Expression(((NextDual) e.Root).Argument)).ToHashSet<Expression>();
                return nextArguments.Union<Expression>((IEnumerable<Expression>) nextDualArguments).ToHashSet<Expression>();
            }
        }

        /// <summary>
        /// Mirror of Next: unwraps Previous and PreviousDual arguments, which ConstructionGraph
        /// uses to cover this atom's predecessor.
        /// </summary>
        public HashSet<Expression> Previous
        {
            get
            {
                HashSet<Expression> previousArguments = this.Expressions.Where<Expression>((Expression e) => e.Root is Previous).Select<Expression, Expression>((Expression e) => new Expression(((Previous) e.Root).Argument)).ToHashSet<Expression>();
                HashSet<Expression> previousDualArguments = this.Expressions.Where<Expression>((Expression e) => e.Root is PreviousDual).Select<Expression, Expression>((Expression e) => new Expression(((PreviousDual) e.Root).Argument)).ToHashSet<Expression>();
                return previousArguments.Union<Expression>((IEnumerable<Expression>) previousDualArguments).ToHashSet<Expression>();
            }
        }

        public void AddFutureClone(Atom cloneAtom)
        {
            if (this.FutureClones.Contains(cloneAtom))
                return;
            this.FutureClones.Add(cloneAtom);
        }

        public void AddPastClone(Atom cloneAtom)
        {
            if (this.PastClones.Contains(cloneAtom))
                return;
            this.PastClones.Add(cloneAtom);
        }

        public bool IsLocallyConsistent
        {
            get
            {
                // Rejects an atom that holds False, or that holds some expression together with
                // the negation-normal-form of that expression's negation.
                if (this.Expressions.Any<Expression>((Func<Expression, bool>) (e => e.Root is False || this.Expressions.Contains(new Expression(new Negation(e.Root).ToNegationNormalForm())))))
                    return false;
                // Initial atoms may not hold a Previous root; PreviousDual roots are not checked
                // here.
                return !this.Expressions.Any<Expression>((Func<Expression, bool>) (e => e.Root is Previous && this.IsInitial));
            }
        }

        /// <summary>
        /// IncrementalCover passes this flag to every atom it derives, and GetNodes links atoms
        /// that have it to Init.
        /// </summary>
        public bool IsInitial { get; set; }

        public Atom()
        {
        }

        /// <summary>
        /// Copies each element into this atom's own set, so later changes to the caller's set do
        /// not affect it.
        /// </summary>
        public Atom(HashSet<Expression> expressions)
        {
            this.Expressions = new HashSet<Expression>();
            foreach (Expression expression in expressions)
                this.Expressions.Add(expression);
        }

        public Atom(Expression expression)
        {
            this.Expressions = new HashSet<Expression>();
            this.Expressions.Add(expression);
        }

        public void AddExpression(Expression expression)
        {
            if (this.Expressions.Contains(expression))
                return;
            this.Expressions.Add(expression);
        }

        /// <summary>
        /// Returns every locally consistent extension of this atom by the expressions in increment.
        /// Expressions already present are ignored; the largest remaining one is taken, the rest
        /// are handled by recursion, and then the taken one is added to each result. For example,
        /// if increment is {a, b}, b is the largest and is not basic, and its preconditions are [c]
        /// and [d], the recursion runs on {a, c} and on {a, d}, and b is added to each atom that
        /// comes back.
        /// </summary>
        public HashSet<Atom> IncrementalCover(HashSet<Expression> increment)
        {
            HashSet<Expression> newExpressions = increment.Except<Expression>((IEnumerable<Expression>) this.Expressions).ToHashSet<Expression>();
            // Base case: nothing new to add, so this atom is its own only cover.
            if (!newExpressions.Any<Expression>())
                return new HashSet<Atom>() { this };
            // Picks an expression of maximum Size; on ties the first one in set enumeration order
            // wins.
            Expression expression = newExpressions.First<Expression>((Func<Expression, bool>) (e => e.Size() == newExpressions.Max<Expression>((Func<Expression, int>) (f => f.Size()))));
            HashSet<Atom> atomSet = new HashSet<Atom>();
            // A basic expression brings no preconditions; it is removed here and added back to
            // every result below.
            if (expression.IsBasic)
            {
                HashSet<Expression> reducedIncrement = new HashSet<Expression>(newExpressions);
                reducedIncrement.Remove(expression);
                atomSet = this.IncrementalCover(reducedIncrement);
            }
            else
            {
                // Each precondition list is one alternative, so each one gives its own set of
                // atoms and the sets are merged.
                foreach (List<Expression> preconditions in expression.Preconditions)
                {
                    HashSet<Expression> reducedIncrement = newExpressions.Union<Expression>((IEnumerable<Expression>) preconditions).ToHashSet<Expression>();
                    reducedIncrement.Remove(expression);
                    HashSet<Atom> other = this.IncrementalCover(reducedIncrement);
                    atomSet.UnionWith((IEnumerable<Atom>) other);
                }
            }
            HashSet<Atom> extendedAtoms = new HashSet<Atom>();
            foreach (Atom atom in atomSet)
            {
                // Works on a copy because the recursion can return this atom itself, which must
                // stay unchanged.
                Atom extendedAtom = new Atom(atom.Expressions);
                if (this.IsInitial)
                    extendedAtom.IsInitial = true;
                extendedAtom.AddExpression(expression);
                extendedAtoms.Add(extendedAtom);
            }
            // Atoms that break local consistency are dropped, so the result can be empty.
            return extendedAtoms.Where<Atom>((Func<Atom, bool>) (f => f.IsLocallyConsistent)).ToHashSet<Atom>();
        }

        public string ToDOT(int vertexNum)
        {
            return $"v{vertexNum} [shape=circle,label=\"{(object) this}\" color=\"{(this.IsInitial ? (object) "red" : (object) "black")}\"];{Environment.NewLine}";
        }

        /// <summary>
        /// XOR does not depend on enumeration order, which keeps hashing in line with set-based
        /// Equals; an empty atom hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;
            foreach (Expression expression in this.Expressions)
                hashCode ^= expression.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            string result = "";
            string separator = "";
            foreach (Expression expression in this.Expressions)
            {
                result += separator;
                result += expression.ToString();
                separator = "\n";
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            return obj is Atom && ((Atom) obj).Expressions.SetEquals((IEnumerable<Expression>) this.Expressions);
        }
    }
}
