/*
 * Represents logical conjunction in an LTL formula tree, written with the symbol "*". Most
 * properties are computed by combining the same property of both children. The two rewriting
 * methods first rewrite the children and store them back into this node before examining the node
 * itself. ReduceOperators merges pairs of Until or Release children that share an operand, so it
 * relies on the children already being reduced.
 */
using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    public class And : BinaryOperator
    {
        public And(Node firstArgument, Node secondArgument) :
            base(firstArgument, secondArgument)
        {
        }

        public override int Precedence { get { return 6; } }

        public override bool IsInNegationNormalForm
        {
            get
            {
                return LeftArgument.IsInNegationNormalForm &&
                       RightArgument.IsInNegationNormalForm;
            }
        }

        public override Node ToNegationNormalForm()
        {
            // Conjunction is already allowed in negation normal form, so only the children are
            // rewritten; this node is mutated and returned rather than copied.
            LeftArgument = LeftArgument.ToNegationNormalForm();
            RightArgument = RightArgument.ToNegationNormalForm();
            return this;
        }

        public override Node ReduceOperators()
        {
            LeftArgument = LeftArgument.ReduceOperators();
            RightArgument = RightArgument.ReduceOperators();
            // Example: (a U c) & (b U c) becomes (a & b) U c, and the new Until is reduced again
            // so the fresh inner And gets the same treatment.
            if (LeftArgument is Until && RightArgument is Until)
            {
                Until leftUntilArgument = (Until)LeftArgument;
                Until rightUntilArgument = (Until)RightArgument;
                if (leftUntilArgument.RightArgument.
                    Equals(rightUntilArgument.RightArgument))
                {
                    return new Until(new And(leftUntilArgument.LeftArgument,
                        rightUntilArgument.LeftArgument),
                        leftUntilArgument.RightArgument).ReduceOperators();
                }
            }
            // Example: (a R b) & (a R c) becomes a R (b & c); unlike the Until case, the result is
            // returned without another reduction pass.
            if (LeftArgument is Release && RightArgument is Release)
            {
                Release leftReleaseArgument = (Release)LeftArgument;
                Release rightReleaseArgument = (Release)RightArgument;
                if (leftReleaseArgument.LeftArgument.
                    Equals(rightReleaseArgument.LeftArgument))
                {
                    return new Release(leftReleaseArgument.LeftArgument,
                        new And(leftReleaseArgument.RightArgument,
                            rightReleaseArgument.RightArgument));
                }
            }
            // When neither pattern matches, including when the shared operands are not equal by
            // Equals, the node stays as it is but keeps its reduced children.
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

        public override string Symbol { get { return "*"; } }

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

        public override List<List<Expression>> Preconditions
        {
            get
            {
                // Builds a single inner list holding both arguments, so the result offers one
                // alternative made of both conjuncts together.
                List<List<Expression>> result = new List<List<Expression>>();
                List<Expression> resultAndArguments = new List<Expression>();
                resultAndArguments.Add(new Expression(LeftArgument));
                resultAndArguments.Add(new Expression(RightArgument));
                result.Add(resultAndArguments);
                return result;
            }
        }
    }
}
