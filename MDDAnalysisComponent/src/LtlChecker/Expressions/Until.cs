using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    /// <summary>
    /// Strong until: the right argument holds at some point, and the left one holds at every point
    /// before it. It is kept in negation normal form, and each Until gives the automaton one
    /// acceptance set.
    /// </summary>
    public class Until : BinaryOperator
    {
        public Until(Node firstArgument, Node secondArgument) :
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
            // a U b holds exactly when b does if b is already a pure eventuality, so only the
            // right argument is kept.
            if (RightArgument.IsPureEventuality)
                return RightArgument;
            return this;
        }

        public override bool IsPureEventuality
        {
            get { return RightArgument.IsPureEventuality; }
        }

        public override bool IsPureUniversality
        {
            get { return LeftArgument.IsPureUniversality && RightArgument.IsPureUniversality; }
        }

        public override string Symbol { get { return "U"; } }

        public override bool IsCommutative { get { return false; } }

        public override bool IsFuture { get { return true; } }

        public override bool IsPureFuture
        {
            get { return LeftArgument.IsPureFuture && RightArgument.IsPureFuture; }
        }

        public override bool IsPurePast { get { return false; } }

        public override bool IsBasic { get { return false; } }

        /// <summary>
        /// a U b = b | (a &amp; X(a U b)): either the right argument holds now, or the left one holds
        /// now and the Until is passed on to the next step.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            get
            {
                List<List<Expression>> result = new List<List<Expression>>();
                result.Add(new List<Expression> { new Expression(RightArgument) });
                result.Add(new List<Expression> { new Expression(LeftArgument), new Expression(new Next(this)) });
                return result;
            }
        }
    }
}
