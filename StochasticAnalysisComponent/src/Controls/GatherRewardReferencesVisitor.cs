/*
 * Walks an arithmetic expression tree and records which names appear as the first argument of
 * functions called inst or acc, keeping one set for each. Binary operators and negation visit both
 * or their single operand, so the search reaches every level of plain arithmetic, while constants
 * and bare variable references end the walk. The int result is always 0 and carries no meaning, so
 * callers read the two sets after Accept returns.
 */
namespace StochasticAnalysisComponent.Controls
{
    using System.Collections.Generic;
    using ZetaModelChecker.TemporalLogics.Arithmetic.ExpressionTree;
    using ZetaModelChecker.TemporalLogics.Arithmetic.Transformers;
    using ZetaModelChecker.TemporalLogics.Common.ExpressionTree;

    public class GatherRewardReferencesVisitor : ErrorBaseArithmeticVisitor<int>
    {
        public GatherRewardReferencesVisitor()
        {
            this.InstantaneousReferences = new HashSet<string>();
            this.AccumulatedReferences = new HashSet<string>();
        }

        /// <summary>
        /// Both sets are created once in the constructor and never cleared, so reusing one visitor
        /// on several expressions gathers the names from all of them, and repeated names are kept
        /// once.
        /// </summary>
        public HashSet<string> InstantaneousReferences { get; private set; }
        public HashSet<string> AccumulatedReferences { get; private set; }

        /// <summary>
        /// A bare variable is not a reward reference, so only variables wrapped in inst or acc are
        /// counted.
        /// </summary>
        public override int Visit(VariableReference expression)
        {
            return 0;
        }

        public override int Visit(Add expression)
        {
            ((BinaryOperator)expression).LeftOperand.Accept(this);
            ((BinaryOperator)expression).RightOperand.Accept(this);
            return 0;
        }

        public override int Visit(Subtract expression)
        {
            ((BinaryOperator)expression).LeftOperand.Accept(this);
            ((BinaryOperator)expression).RightOperand.Accept(this);
            return 0;
        }

        public override int Visit(Multiply expression)
        {
            ((BinaryOperator)expression).LeftOperand.Accept(this);
            ((BinaryOperator)expression).RightOperand.Accept(this);
            return 0;
        }

        public override int Visit(Divide expression)
        {
            ((BinaryOperator)expression).LeftOperand.Accept(this);
            ((BinaryOperator)expression).RightOperand.Accept(this);
            return 0;
        }

        public override int Visit(IntegerDivide expression)
        {
            ((BinaryOperator)expression).LeftOperand.Accept(this);
            ((BinaryOperator)expression).RightOperand.Accept(this);
            return 0;
        }

        public override int Visit(Power expression)
        {
            ((BinaryOperator)expression).LeftOperand.Accept(this);
            ((BinaryOperator)expression).RightOperand.Accept(this);
            return 0;
        }

        public override int Visit(Function expression)
        {
            // The name match ignores case, so INST(x) counts as well. For inst(x) + acc(y) * 2 the
            // walk leaves InstantaneousReferences = {x} and AccumulatedReferences = {y}.
            if ((((Expression)expression).Name.ToLower() == "inst"))
            {
                // Only the Name of the first parameter is taken and the parameters are not
                // visited, so a function nested inside the arguments is not inspected. Other
                // function names add nothing.
                this.InstantaneousReferences.Add(expression.Parameters[0].Name);
            }

            if ((((Expression)expression).Name.ToLower() == "acc"))
            {
                this.AccumulatedReferences.Add(expression.Parameters[0].Name);
            }
            return 0;
        }

        public override int Visit(ConstantIntegerValue expression)
        {
            return 0;
        }

        public override int Visit(ConstantDoubleValue expression)
        {
            return 0;
        }

        public override int Visit(ConstantEulersNumber expression)
        {
            return 0;
        }

        /// <summary>
        /// Negation passes the walk through, so references under it are collected like any others.
        /// </summary>
        public override int Visit(Negate expression)
        {
            ((UnaryOperator)expression).Operand.Accept(this);
            return 0;
        }
    }
}
