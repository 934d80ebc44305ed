/*
 * Models the one-step next operator X, a basic node that is kept as is by negation normal form and
 * by operator reduction, which only rework its argument in place.
 */
using System;
using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    public class Next : UnaryOperator
    {
        public Next(Node argument) : base(argument)
        { }

        public override int Precedence
        {
            get { return 7; }
        }

        public override bool IsInNegationNormalForm
        {
            get { return Argument.IsInNegationNormalForm; }
        }

        /// <summary>
        /// Mutates this node and returns it, so any other holder of the same Next instance sees the
        /// converted argument.
        /// </summary>
        public override Node ToNegationNormalForm()
        {
            Argument = Argument.ToNegationNormalForm();
            return this;
        }

        public override Node ReduceOperators()
        {
            Argument = Argument.ReduceOperators();
            return this;
        }

        public override bool IsPureEventuality
        {
            get { return Argument.IsPureEventuality; }
        }

        public override bool IsPureUniversality
        {
            get { return Argument.IsPureUniversality; }
        }

        public override string Symbol
        {
            get { return "X"; }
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
            get { return true; }
        }

        /// <summary>
        /// Basic nodes have no expansion: reading this always throws InvalidOperationException,
        /// while Future and Globally create Next nodes in their own expansions.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            get { throw new InvalidOperationException(); }
        }
    }
}
