using System.Collections.Generic;
using LtlChecker.Expressions;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Expressions.Operators.Temporal
{
    /// <summary>
    /// Weak until, written "W": the left argument holds until the right one does, and the right
    /// one need never come. It is never reported as being in negation normal form, so it is always
    /// rewritten through Release.
    /// </summary>
    public class WeakUntil : BinaryOperator
    {
        public WeakUntil(Node firstArgument, Node secondArgument) :
            base(firstArgument, secondArgument)
        {
        }

        /// <summary>
        /// Binds like Until (7).
        /// </summary>
        public override int Precedence { get { return 7; } }

        public override bool IsInNegationNormalForm { get { return false; } }

        // RightArgument R (RightArgument | LeftArgument)
        public override Node ToNegationNormalForm()
        {
            // a | b must hold up to and including the first b, or for ever. The right argument
            // node is referenced twice, not copied. The whole Release is then converted.
            return new Release(RightArgument, new Or(RightArgument, LeftArgument)).ToNegationNormalForm();
        }

        public override Node ReduceOperators()
        {
            LeftArgument = LeftArgument.ReduceOperators();
            RightArgument = RightArgument.ReduceOperators();
            return this;
        }

        public override bool IsPureEventuality
        {
            get { return LeftArgument.IsPureEventuality && RightArgument.IsPureEventuality; }
        }

        public override bool IsPureUniversality
        {
            get { return LeftArgument.IsPureUniversality && RightArgument.IsPureUniversality; }
        }

        public override string Symbol { get { return "W"; } }

        public override bool IsCommutative { get { return false; } }

        public override bool IsFuture { get { return true; } }

        public override bool IsPureFuture
        {
            get { return LeftArgument.IsPureFuture && RightArgument.IsPureFuture; }
        }

        public override bool IsPurePast { get { return false; } }

        public override bool IsBasic { get { return false; } }

        /// <summary>
        /// a W b = b | (a &amp; X(a W b)): the right argument holds now, or the left one holds now
        /// and the weak until is passed on to the next step (with no acceptance condition).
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
