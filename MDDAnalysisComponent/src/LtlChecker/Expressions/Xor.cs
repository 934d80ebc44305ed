using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    /// <summary>
    /// Exclusive or, written "^" or "xor". It is never reported as being in negation normal form,
    /// so it is always rewritten.
    /// </summary>
    public class Xor : BinaryOperator
    {
        public Xor(Node firstArgument, Node secondArgument) :
            base(firstArgument, secondArgument)
        {
        }

        /// <summary>
        /// Binds looser than And (6) but tighter than Or (4).
        /// </summary>
        public override int Precedence { get { return 5; } }

        public override bool IsInNegationNormalForm { get { return false; } }

        // (LeftArgument & !RightArgument) | (!LeftArgument & RightArgument)
        public override Node ToNegationNormalForm()
        {
            // Both branches reference the same argument nodes, not copies. The whole Or is then
            // converted, which carries the conversion into both sides.
            return new Or(new And(LeftArgument, new Negation(RightArgument)), new And(new Negation(LeftArgument), RightArgument)).ToNegationNormalForm();
        }

        public override Node ReduceOperators()
        {
            LeftArgument = LeftArgument.ReduceOperators();
            RightArgument = RightArgument.ReduceOperators();
            return this;
        }

        /// <summary>
        /// A negated eventuality is no eventuality, so neither class is kept through Xor.
        /// </summary>
        public override bool IsPureEventuality
        {
            get { return false; }
        }

        public override bool IsPureUniversality
        {
            get { return false; }
        }

        public override string Symbol { get { return "^"; } }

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
        /// Two alternatives: the left argument without the right one, or the right one without the
        /// left one.
        /// </summary>
        public override List<List<Expression>> Preconditions
        {
            get
            {
                List<List<Expression>> result = new List<List<Expression>>();
                result.Add(new List<Expression> { new Expression(LeftArgument), new Expression(new Negation(RightArgument)) });
                result.Add(new List<Expression> { new Expression(new Negation(LeftArgument)), new Expression(RightArgument) });
                return result;
            }
        }
    }
}
