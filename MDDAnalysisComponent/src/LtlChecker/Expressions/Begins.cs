using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    /// <summary>
    /// Past-time dual of Since (as Release is of Until): the right argument has held at every
    /// point back to and including the last one where the left argument held, or back to the
    /// start if there is no such point.
    /// </summary>
    public class Begins : BinaryOperator
    {
        public Begins(Node firstArgument, Node secondArgument) :
            base(firstArgument, secondArgument)
        {
        }

        public override int Precedence { get { return 7; } }

        public override bool IsInNegationNormalForm
        {
            get
            {
                return LeftArgument.IsInNegationNormalForm &&
                       RightArgument.IsInNegationNormalForm;
            }
        }

        /// <summary>
        /// Normalizes both children in place and keeps this node; the tree is changed, not copied.
        /// </summary>
        public override Node ToNegationNormalForm()
        {
            LeftArgument = LeftArgument.ToNegationNormalForm();
            RightArgument = RightArgument.ToNegationNormalForm();
            return this;
        }

        /// <summary>
        /// Nothing to fold at this level; only the arguments are reduced.
        /// </summary>
        public override Node ReduceOperators()
        {
            LeftArgument = LeftArgument.ReduceOperators();
            RightArgument = RightArgument.ReduceOperators();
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

        public override string Symbol { get { return "B"; } }

        public override bool IsCommutative { get { return false; } }

        public override bool IsFuture { get { return false; } }

        public override bool IsPureFuture { get { return false; } }

        public override bool IsPurePast
        {
            get { return LeftArgument.IsPurePast && RightArgument.IsPurePast; }
        }

        public override bool IsBasic { get { return false; } }

        /// <summary>
        /// a B b = (a &amp; b) | (b &amp; WP(a B b)): both hold now, or the right argument holds now
        /// and the Begins held at the previous step, if there was one (weak previous).
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            get
            {
                List<List<Expression>> result = new List<List<Expression>>();
                result.Add(new List<Expression> { new Expression(LeftArgument), new Expression(RightArgument) });
                result.Add(new List<Expression> { new Expression(RightArgument), new Expression(new PreviousDual(this)) });
                return result;
            }
        }
    }
}
