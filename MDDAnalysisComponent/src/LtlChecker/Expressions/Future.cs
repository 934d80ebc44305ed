/*
 * Models the future-time eventuality operator F over a Node tree. ToNegationNormalForm removes it
 * in favour of an Until with True on the left, ReduceOperators strips redundant nesting, and
 * Preconditions splits it into two alternatives for step-by-step expansion.
 */
using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    public class Future : UnaryOperator
    {
        public Future(Node argument) : base(argument)
        { }

        public override int Precedence
        {
            get { return 7; }
        }

        public override bool IsInNegationNormalForm
        {
            get { return false; }
        }

        public override Node ToNegationNormalForm()
        {
            return new Until(new True(), Argument).ToNegationNormalForm();
        }

        /// <summary>
        /// Simplifies bottom-up: the argument is reduced first, then F(a U b) keeps only b. If what
        /// remains is a pure eventuality, the F is dropped; for example, when the argument reduces
        /// to an F node, whose IsPureEventuality is always true, that inner F is returned alone.
        /// </summary>
        public override Node ReduceOperators()
        {
            Argument = Argument.ReduceOperators();
            if (Argument is Until)
                Argument = ((Until)Argument).RightArgument;
            if (Argument.IsPureEventuality)
                return Argument;
            return this;
        }

        public override bool IsPureEventuality
        {
            get { return true; }
        }

        public override bool IsPureUniversality
        {
            get { return Argument.IsPureUniversality; }
        }

        public override string Symbol
        {
            get { return "F"; }
        }

        public override bool IsFuture
        {
            get { return true; }
        }

        public override bool IsPureFuture
        {
            get { return Argument.IsPureFuture; }
        }

        public override bool IsPurePast
        {
            get { return false; }
        }

        public override bool IsBasic
        {
            get { return false; }
        }

        /// <summary>
        /// F a = a | X(F a): the argument holds now, or the Future is passed on to the next step.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            // Each inner list is one alternative whose entries must all hold; the second reuses
            // this same node inside Next rather than a copy.
            get
            {
                List<List<Expression>> result = new List<List<Expression>>();
                result.Add(new List<Expression> { new Expression(Argument) });
                result.Add(new List<Expression> { new Expression(new Next(this)) });
                return result;
            }
        }
    }
}
