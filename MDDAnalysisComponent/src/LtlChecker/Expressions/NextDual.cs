/*
 * Models the weak next operator, printed as WX, a basic node that conversion to negation normal
 * form and operator reduction keep in place, changing only its argument.
 */
using System;
using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    public class NextDual : UnaryOperator
    {
        public NextDual(Node argument) : base(argument)
        { }

        public override string Symbol
        {
            get { return "WX"; }
        }

        public override int Precedence
        {
            get { return 7; }
        }

        /// <summary>
        /// True exactly when the argument is already in negation normal form, since WX itself needs
        /// no rewriting.
        /// </summary>
        public override bool IsInNegationNormalForm
        {
            get { return Argument.IsInNegationNormalForm; }
        }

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

        /// <summary>
        /// Both purity flags pass straight through from the argument, as for Next.
        /// </summary>
        public override bool IsPureEventuality
        {
            get { return Argument.IsPureEventuality; }
        }

        public override bool IsPureUniversality
        {
            get { return Argument.IsPureUniversality; }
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
        /// Like the other basic nodes it cannot be expanded; reading this always throws
        /// InvalidOperationException.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            get { throw new InvalidOperationException(); }
        }
    }
}
