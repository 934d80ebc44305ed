/*
 * Represents implication, shown as "=>", which negation normal form replaces by a disjunction. It
 * is the only one of these operators marked non-commutative, since swapping its arguments changes
 * its meaning. ReduceOperators, IsPureEventuality, IsPureUniversality and Preconditions throw
 * NotImplementedException, so an implication has to be rewritten by ToNegationNormalForm first.
 */
using System;
using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    public class Implication : BinaryOperator
    {
        public Implication(Node firstArgument, Node secondArgument) :
            base(firstArgument, secondArgument)
        {
        }

        public override int Precedence { get { return 2; } }

        public override bool IsInNegationNormalForm
        {
            // Always false regardless of the arguments, because the operator itself is removed in
            // normal form.
            get { return false; }
        }

        // (!LeftArgument) | RightArgument
        public override Node ToNegationNormalForm()
        {
            // Example: p => q becomes !p | q; the Or is normalized so the new Negation and q are
            // converted too.
            return new Or(new Negation(LeftArgument), RightArgument).ToNegationNormalForm();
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

        public override string Symbol { get { return "=>"; } }

        public override bool IsCommutative { get { return false; } }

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
            get
            {
                throw new NotImplementedException();
            }
        }
    }
}
