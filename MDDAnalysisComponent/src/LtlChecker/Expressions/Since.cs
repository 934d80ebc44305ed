using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    /// <summary>
    /// Past-time since, the past mirror of Until: the right argument held at some earlier or the
    /// current point, and the left one has held at every point after it.
    /// </summary>
    public class Since : BinaryOperator
    {
        public Since(Node firstArgument, Node secondArgument) :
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

        public override string Symbol { get { return "S"; } }

        public override bool IsCommutative { get { return false; } }

        public override bool IsFuture { get { return false; } }

        public override bool IsPureFuture { get { return false; } }

        public override bool IsPurePast
        {
            get { return LeftArgument.IsPurePast && RightArgument.IsPurePast; }
        }

        public override bool IsBasic { get { return false; } }

        /// <summary>
        /// a S b = b | (a &amp; P(a S b)): either the right argument holds now, or the left one
        /// holds now and the Since held at the previous step.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            get
            {
                List<List<Expression>> result = new List<List<Expression>>();
                result.Add(new List<Expression> { new Expression(RightArgument) });
                result.Add(new List<Expression> { new Expression(LeftArgument), new Expression(new Previous(this)) });
                return result;
            }
        }
    }
}
