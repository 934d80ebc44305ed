/*
 * Models the future-time invariant operator G over a Node tree. ToNegationNormalForm rewrites it
 * as a Release with False on the left, ReduceOperators strips redundant nesting, and Preconditions
 * gives one alternative holding both the argument and the deferred G.
 */
using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    public class Globally : UnaryOperator
    {
        public Globally(Node argument) : base(argument)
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
            return new Release(new False(), Argument).ToNegationNormalForm();
        }

        /// <summary>
        /// Reduces the argument first, then G(a R b) keeps only b. If the result is already a pure
        /// universality it is returned bare; for example, when the argument reduces to a G node,
        /// whose IsPureUniversality is always true, the outer G is dropped.
        /// </summary>
        public override Node ReduceOperators()
        {
            Argument = Argument.ReduceOperators();
            if (Argument is Release)
                Argument = ((Release)Argument).RightArgument;
            if (Argument.IsPureUniversality)
                return Argument;
            return this;
        }

        public override bool IsPureEventuality
        {
            get { return Argument.IsPureEventuality; }
        }

        public override bool IsPureUniversality
        {
            get { return true; }
        }

        public override string Symbol
        {
            get { return "G"; }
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
        /// G a = a &amp; X(G a): the argument holds now and the Globally is passed on to the next step.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            // The single inner list is a conjunction; wrapping this very node in Next makes the
            // obligation repeat at every later step.
            get
            {
                List<List<Expression>> result = new List<List<Expression>>();
                result.Add(new List<Expression> { new Expression(Argument), new Expression(new Next(this)) });
                return result;
            }
        }
    }
}
