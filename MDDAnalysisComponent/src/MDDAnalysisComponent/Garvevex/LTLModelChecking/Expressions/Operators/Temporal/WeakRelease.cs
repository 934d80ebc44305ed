using System.Collections.Generic;
using LtlChecker.Expressions;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Expressions.Operators.Temporal
{
    /// <summary>
    /// Strong release, written "M", the dual of weak until: the right argument holds up to and
    /// including a point where the left one holds, and that point must come. It is never reported
    /// as being in negation normal form, so it is always rewritten through Until.
    /// </summary>
    public class WeakRelease : BinaryOperator
    {
        public WeakRelease(Node firstArgument, Node secondArgument) :
            base(firstArgument, secondArgument)
        {
        }

        /// <summary>
        /// Binds like Release (7).
        /// </summary>
        public override int Precedence { get { return 7; } }

        public override bool IsInNegationNormalForm { get { return false; } }

        // RightArgument U (LeftArgument & RightArgument)
        public override Node ToNegationNormalForm()
        {
            // The right argument node is referenced twice, not copied. The whole Until is then
            // converted.
            return new Until(RightArgument, new And(LeftArgument, RightArgument)).ToNegationNormalForm();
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

        public override string Symbol { get { return "M"; } }

        public override bool IsCommutative { get { return false; } }

        public override bool IsFuture { get { return true; } }

        public override bool IsPureFuture
        {
            get { return LeftArgument.IsPureFuture && RightArgument.IsPureFuture; }
        }

        public override bool IsPurePast { get { return false; } }

        public override bool IsBasic { get { return false; } }

        /// <summary>
        /// a M b = (a &amp; b) | (b &amp; X(a M b)): both hold now, or the right argument holds now
        /// and the strong release is passed on to the next step.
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
