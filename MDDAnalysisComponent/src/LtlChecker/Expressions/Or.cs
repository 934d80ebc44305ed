using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    /// <summary>
    /// Disjunction of two subformulas. Its precedence of 4 binds looser than And (6) and Xor (5),
    /// but tighter than Equivalence (3) and Implication (2).
    /// </summary>
    public class Or : BinaryOperator
    {
        public Or(Node firstArgument, Node secondArgument) :
            base(firstArgument, secondArgument)
        {
        }

        public override int Precedence { get { return 4; } }

        public override bool IsInNegationNormalForm
        {
            get
            {
                return LeftArgument.IsInNegationNormalForm &&
                       RightArgument.IsInNegationNormalForm;
            }
        }

        /// <summary>
        /// Replaces both children in place and returns this same instance, so any other holder of
        /// this node also sees the converted children.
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
            // (c U a) | (c U b) becomes c U (a | b) when both left arguments are equal.
            if (LeftArgument is Until && RightArgument is Until)
            {
                Until leftUntilArgument = (Until)LeftArgument;
                Until rightUntilArgument = (Until)RightArgument;
                if (leftUntilArgument.LeftArgument.
                    Equals(rightUntilArgument.LeftArgument))
                {
                    return new Until(leftUntilArgument.LeftArgument,
                        new Or(leftUntilArgument.RightArgument,
                            rightUntilArgument.RightArgument));
                }
            }
            // (a R c) | (b R c) becomes (a | b) R c when both right arguments are equal. The
            // merged Release is reduced again because the new inner Or may match a pattern itself.
            if (LeftArgument is Release && RightArgument is Release)
            {
                Release leftReleaseArgument = (Release)LeftArgument;
                Release rightReleaseArgument = (Release)RightArgument;
                if (leftReleaseArgument.RightArgument.
                    Equals(rightReleaseArgument.RightArgument))
                {
                    return new Release(new Or(leftReleaseArgument.LeftArgument,
                        rightReleaseArgument.LeftArgument),
                        leftReleaseArgument.RightArgument).ReduceOperators();
                }
            }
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

        public override string Symbol { get { return "+"; } }

        public override bool IsCommutative { get { return true; } }

        public override bool IsFuture { get { return true; } }

        public override bool IsPureFuture
        {
            get { return LeftArgument.IsPureFuture && RightArgument.IsPureFuture; }
        }

        public override bool IsPurePast
        {
            get { return LeftArgument.IsPurePast && RightArgument.IsPurePast; }
        }

        public override bool IsBasic { get { return false; } }

        /// <summary>
        /// Returns two inner lists, one argument each, so either argument alone satisfies the
        /// disjunction.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            get
            {
                List<List<Expression>> result = new List<List<Expression>>();
                result.Add(new List<Expression> { new Expression(LeftArgument) });
                result.Add(new List<Expression> { new Expression(RightArgument) });
                return result;
            }
        }
    }
}
