using System.Collections.Generic;

namespace MDDAnalysisComponent.CTLExpression
{
    /// <summary>
    /// An And or Or over any number of operands, made from a tree of binary BoolOperators: a
    /// chain like A | (B &amp; C) | D gives the operands A, B &amp; C and D.
    /// </summary>
    public class MultiBoolOperator
    {
        private BoolOperatorType type;
        private List<Expression> operands = new List<Expression>();

        private MultiBoolOperator(BoolOperatorType type)
        {
            this.type = type;
        }

        public IList<Expression> Operands
        {
            get { return operands; }
        }

        /// <summary>
        /// Nested operators of the root's type are flattened into the operand list; any other
        /// subexpression, including a BoolOperator of the other type, stays one operand.
        /// </summary>
        public static MultiBoolOperator ConvertFromBinaryBoolOperators(BoolOperator root)
        {
            MultiBoolOperator result = new MultiBoolOperator(root.OperatorType);
            result.Collect(root);
            return result;
        }

        private void Collect(Expression expr)
        {
            BoolOperator bo = expr as BoolOperator;
            if (bo != null && bo.OperatorType == type)
            {
                Collect(bo.Op1);
                Collect(bo.Op2);
            }
            else
            {
                operands.Add(expr);
            }
        }
    }
}
