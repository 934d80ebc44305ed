/*
 * Models the past-time operator O over a Node tree. ToNegationNormalForm replaces it with a Since
 * that has True on the left, and Preconditions splits it into two alternatives, the second handing
 * the obligation to the previous step through Previous.
 */
using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    public class Once : UnaryOperator
    {
        public Once(Node argument) : base(argument)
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
            return new Since(new True(), Argument).ToNegationNormalForm();
        }

        public override string Symbol
        {
            get { return "O"; }
        }

        public override bool IsFuture
        {
            get { return false; }
        }

        public override bool IsPureFuture
        {
            get { return false; }
        }

        public override bool IsPurePast
        {
            get { return Argument.IsPurePast; }
        }

        public override bool IsBasic
        {
            get { return false; }
        }

        /// <summary>
        /// Only the argument is reduced; unlike Future, no nesting is collapsed, so O(O p) keeps
        /// both nodes.
        /// </summary>
        public override Node ReduceOperators()
        {
            Argument = Argument.ReduceOperators();
            return this;
        }

        /// <summary>
        /// A past formula looks back, not forward, so it is neither kind.
        /// </summary>
        public override bool IsPureEventuality
        {
            get { return false; }
        }

        public override bool IsPureUniversality
        {
            get { return false; }
        }

        /// <summary>
        /// O a = a | P(O a): the argument holds now, or the Once held at the previous step.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            // The outer list holds alternatives; the second puts this same Once node, not a copy,
            // under Previous rather than the PreviousDual that Earlier uses.
            get
            {
                List<List<Expression>> result = new List<List<Expression>>();
                result.Add(new List<Expression> { new Expression(Argument) });
                result.Add(new List<Expression> { new Expression(new Previous(this)) });
                return result;
            }
        }
    }
}
