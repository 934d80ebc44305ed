/*
 * Rewrites an expression so that inst(v) and acc(v) calls on one given variable become the integer
 * constant 0, and every other node shown here is returned as it was. The static helper builds a
 * fresh visitor for each call and returns the result of the walk.
 */
namespace StochasticAnalysisComponent.Controls
{
    using ZetaModelChecker.TemporalLogics.Arithmetic.ExpressionTree;
    using ZetaModelChecker.TemporalLogics.Arithmetic.Transformers;
    using ZetaModelChecker.TemporalLogics.Common.ExpressionTree;

    public class RemoveRewardFunctionsVisitor : VariableManipulatorVisitor
    {
        private readonly string variableName;

        public RemoveRewardFunctionsVisitor(string variableName)
        {
            this.variableName = variableName;
        }

        public override Expression Visit(VariableReference expression)
        {
            return expression;
        }

        public override Expression Visit(Function expression)
        {
            // Function names are compared ignoring case, while the variable name below must match
            // exactly, case included.
            if (expression.Name.ToLower() != "inst" && expression.Name.ToLower() != "acc")
            {
                return expression;
            }

            Expression para = expression.Parameters[0];

            // Only a plain variable argument is matched. With rewardVariable r, inst(r) becomes 0,
            // while inst(q) or acc over a compound argument is returned unchanged.
            if ((para is VariableReference) && para.Name == variableName)
            {
                return new ConstantIntegerValue(0);
            }

            return expression;
        }

        public static Expression RemoveRewardFunctions(Expression expression, string rewardVariable)
        {
            return expression.Accept(new RemoveRewardFunctionsVisitor(rewardVariable));
        }
    }
}
