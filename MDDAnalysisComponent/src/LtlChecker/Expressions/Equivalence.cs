/*
 * Represents the biconditional, shown as "↔", which has no place in negation normal form and is
 * rewritten into conjunctions and a disjunction. ReduceOperators, IsPureEventuality,
 * IsPureUniversality and Preconditions throw NotImplementedException. An equivalence therefore has
 * to pass through ToNegationNormalForm before anything uses those members.
 */
using System;
using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    public class Equivalence : BinaryOperator
    {
        public Equivalence(Node firstArgument, Node secondArgument) :
            base(firstArgument, secondArgument)
        {
        }

        public override int Precedence { get { return 3; } }

        /// <summary>
        /// Always false, since only the rewritten form counts as normal form.
        /// </summary>
        public override bool IsInNegationNormalForm { get { return false; } }

        // (LeftArgument & RightArgument) | (!LeftArgument & !RightArgument)
        public override Node ToNegationNormalForm()
        {
            // Example: p ↔ q becomes (p & q) | (!p & !q), and the whole Or is then normalized so
            // its children are converted as well.
            return new Or(new And(LeftArgument, RightArgument), new And(new Negation(LeftArgument), new Negation(RightArgument))).ToNegationNormalForm();
        }

        public override Node ReduceOperators()
        {
            throw new NotImplementedException();
        }

        public override bool IsPureEventuality
        {
            get { throw new NotImplementedException(); }
        }

        public override bool IsPureUniversality
        {
            get { throw new NotImplementedException(); }
        }

        public override string Symbol { get { return "↔"; } }

        public override bool IsCommutative { get { return true; } }

        public override bool IsFuture { get { return true; } }

        public override bool IsPureFuture
        {
            get { return LeftArgument.IsPureFuture && RightArgument.IsPureFuture; }
        }

        public override bool IsPurePast
        {
            get { return LeftArgument.IsPurePast && RightArgument.IsPurePast; }
        }
        
        public override bool IsBasic { get { return false; } }

        public override List<List<Expression>> Preconditions
        {
            get { throw new NotImplementedException(); }
        }
    }
}
