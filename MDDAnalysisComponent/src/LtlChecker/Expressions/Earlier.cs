using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    /// <summary>
    /// Past-time operator "earlier"; it has no normal form of its own and is always rewritten
    /// through Begins.
    /// </summary>
    class Earlier : UnaryOperator
    {
        public Earlier(Node argument) : base(argument)
        { }

        public override string Symbol
        {
            get { return "E"; }
        }

        public override int Precedence
        {
            get { return 7; }
        }

        public override bool IsInNegationNormalForm
        {
            get { return false; }
        }

        /// <summary>
        /// Rewrites to Begins with a False left operand, then normalizes that result, so the
        /// returned node is never an Earlier.
        /// </summary>
        public override Node ToNegationNormalForm()
        {
            return new Begins(new False(), Argument).ToNegationNormalForm();
        }

        public override bool IsFuture
        {
            get { return false; }
        }

        public override bool IsPureFuture
        {
            get { return false; }
        }

        /// <summary>
        /// Purely past exactly when the argument is.
        /// </summary>
        public override bool IsPurePast
        {
            get { return Argument.IsPurePast; }
        }

        public override bool IsBasic
        {
            get { return false; }
        }

        /// <summary>
        /// Nothing to fold at this level; only the argument is reduced.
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
        /// E a = a &amp; WP(E a): the argument holds now and held at every step before (weak
        /// previous, so the first step needs no predecessor).
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            get
            {
                List<List<Expression>> result = new List<List<Expression>>();
                result.Add(new List<Expression> { new Expression(Argument), new Expression(new PreviousDual(this)) });
                return result;
            }
        }
    }
}
