/*
 * Models the weak previous operator, printed as WP, a basic node that Earlier's expansion wraps
 * around the Earlier node to defer its obligation to the prior step.
 */
using System;
using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    public class PreviousDual : UnaryOperator
    {
        public PreviousDual(Node argument) : base(argument)
        { }

        public override string Symbol
        {
            get { return "WP"; }
        }

        public override int Precedence
        {
            get { return 7; }
        }

        public override bool IsInNegationNormalForm
        {
            get { return Argument.IsInNegationNormalForm; }
        }

        /// <summary>
        /// Converts the argument and returns this same instance, so every reference to this node
        /// sees the change.
        /// </summary>
        public override Node ToNegationNormalForm()
        {
            Argument = Argument.ToNegationNormalForm();
            return this;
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
            get { return true; }
        }

        /// <summary>
        /// Reading this always throws InvalidOperationException, as for the other basic nodes, so
        /// expansion has to stop at a WP node.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            get { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Only the argument is reduced; WP is never collapsed or removed.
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
    }
}
