using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    /// <summary>
    /// Release, the dual of Until: the right argument holds up to and including the first point
    /// where the left one holds, or for ever if there is no such point. It is kept in negation
    /// normal form.
    /// </summary>
    public class Release : BinaryOperator
    {
        public Release(Node firstArgument, Node secondArgument) :
            base(firstArgument, secondArgument)
        {
        }

        /// <summary>
        /// Binds like the unary temporal operators (7), tighter than And (6).
        /// </summary>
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

        public override Node ReduceOperators()
        {
            LeftArgument = LeftArgument.ReduceOperators();
            RightArgument = RightArgument.ReduceOperators();
            // a R b holds exactly when b does if b is already a pure universality, so only the
            // right argument is kept.
            if (RightArgument.IsPureUniversality)
                return RightArgument;
            return this;
        }

        public override bool IsPureEventuality
        {
            get { return LeftArgument.IsPureEventuality && RightArgument.IsPureEventuality; }
        }

        public override bool IsPureUniversality
        {
            get { return RightArgument.IsPureUniversality; }
        }

        public override string Symbol { get { return "R"; } }

        public override bool IsCommutative { get { return false; } }

        public override bool IsFuture { get { return true; } }

        public override bool IsPureFuture
        {
            get { return LeftArgument.IsPureFuture && RightArgument.IsPureFuture; }
        }

        public override bool IsPurePast { get { return false; } }

        public override bool IsBasic { get { return false; } }

        /// <summary>
        /// a R b = (a &amp; b) | (b &amp; X(a R b)): both hold now, or the right argument holds now
        /// and the Release is passed on to the next step.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            get
            {
                List<List<Expression>> result = new List<List<Expression>>();
                result.Add(new List<Expression> { new Expression(LeftArgument), new Expression(RightArgument) });
                result.Add(new List<Expression> { new Expression(RightArgument), new Expression(new Next(this)) });
                return result;
            }
        }
    }
}
