using System;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// RelationConstraint holds two subvalues: leftValue and rightValue
    /// and operator. It is the "atomic expression" of guard expressions,
    /// e.g. in the guard t1(x1) = x1+1 ^ p1:0 it will create a RelationConstraint
    /// with leftValue x1, oper = and rightValue x1+1 (an OperationResult (x1+1))
    /// </summary>
    [Serializable]
    public class RelationConstraint : Constraint
    {
        SingleValue leftValue;
        SingleValue rightValue;
        OperatorType oper;

        /// <summary>
        /// Reverses the operator.
        /// </summary>
        /// <param name="op">The op.</param>
        /// <returns></returns>
        public static OperatorType ReverseOperator (OperatorType op)
        {
            // Used when the two operands are swapped: a<b is the same as b>a. eq, neq and the rest
            // are symmetric and stay unchanged.
            switch (op)
            {
                case OperatorType.ge:
                    return OperatorType.le;
                case OperatorType.le:
                    return OperatorType.ge;
                case OperatorType.gt:
                    return OperatorType.lt;
                case OperatorType.lt:
                    return OperatorType.gt;
                default:
                    return op;
            }
        }

        /// <summary>
        /// Determines the type of the operator.
        /// </summary>
        /// <param name="opstr">The operator as string.</param>
        /// <returns>
        /// The type of the operator.
        /// </returns>
        public static OperatorType DetermineOperatorType (string opstr)
        {
            switch (opstr)
            {
                case ">":
                    return OperatorType.gt;
                case "<":
                    return OperatorType.lt;
                case "=":
                    return OperatorType.eq;
                case ">=":
                    return OperatorType.ge;
                case "<=":
                    return OperatorType.le;
                case "<>":
                    return OperatorType.neq;
                default:
                    return OperatorType.Unknown;
            }
        }

        /// <summary>
        /// Evaluates the relation between two values according to the given operator.
        /// </summary>
        /// <param name="leftValue">The left value.</param>
        /// <param name="oper">The operator.</param>
        /// <param name="rightValue">The right value.</param>
        /// <returns>The result of the evaluation of the relation.</returns>
        public static bool EvalRelation (int leftValue, OperatorType oper, int rightValue)
        {
            // TRUE and Unknown fall to the default and evaluate to false.
            bool result = false;
            switch (oper)
            {
                case OperatorType.eq:
                    result = (leftValue == rightValue);
                    break;
                case OperatorType.neq:
                    result = (leftValue != rightValue);
                    break;
                case OperatorType.lt:
                    result = (leftValue < rightValue);
                    break;
                case OperatorType.gt:
                    result = (leftValue > rightValue);
                    break;
                case OperatorType.le:
                    result = (leftValue <= rightValue);
                    break;
                case OperatorType.ge:
                    result = (leftValue >= rightValue);
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelationConstraint"/> class.
        /// </summary>
        /// <param name="leftValue">The left value.</param>
        /// <param name="oper">The operator.</param>
        /// <param name="rightValue">The right value.</param>
        public RelationConstraint (SingleValue leftValue, OperatorType oper, SingleValue rightValue)
        {
            this.leftValue = leftValue;
            this.oper = oper;
            this.rightValue = rightValue;
        }

        /// <summary>
        /// Gets the left value.
        /// </summary>
        /// <value>
        /// The left value.
        /// </value>
        public SingleValue LeftValue
        {
            get
            {
                return leftValue;
            }
        }

        /// <summary>
        /// Gets the right value.
        /// </summary>
        /// <value>
        /// The right value.
        /// </value>
        public SingleValue RightValue
        {
            get
            {
                return rightValue;
            }
        }

        /// <summary>
        /// Gets the operator.
        /// </summary>
        /// <value>
        /// The operator.
        /// </value>
        public OperatorType Operator
        {
            get
            {
                return oper;
            }
        }

        /// <summary>
        /// Evaluates this instance.
        /// </summary>
        /// <returns>True if the binding satisfies the constraint.</returns>
        public override Constraint.ConstraintSatisfaction Eval ()
        {
            if (constantSatisfactionSet)
            {
                return constantSatisfaction;
            }
            // While either operand is unbound the answer is Possible rather than false, so a
            // partial binding is not rejected too early.
            if (!leftValue.HasSet || !rightValue.HasSet)
            {
                return ConstraintSatisfaction.Possible;
            }

            // Only the int values are compared, so both operands must have int-convertible tokens.
            return BoolToSatisfaction (EvalRelation (leftValue.IntValue, oper, rightValue.IntValue));
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override Constraint Clone ()
        {
            // The clone shares the operand objects, so binding a variable affects both the
            // original and the clone.
            return new RelationConstraint (leftValue, oper, rightValue);
        }

        /// <summary>
        /// Accepts the specified visitor. See Visitor design pattern.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public override void Accept (IConstraintVisitor visitor)
        {
            visitor.Visit (this);
        }

        /// <summary>
        /// Represents the type of the two-valued operator used in this instance.
        /// </summary>
        public enum OperatorType
        {
            /// <summary>
            /// ">"
            /// </summary>
            gt,
            /// <summary>
            /// "&lt;"
            /// </summary>
            lt,
            /// <summary>
            /// "="
            /// </summary>
            eq,
            /// <summary>
            /// "&lt;&gt;"
            /// </summary>
            neq,
            /// <summary>
            /// "&lt;="
            /// </summary>
            le,
            /// <summary>
            /// "&gt;="
            /// </summary>
            ge,
            /// <summary>
            /// True = if an empty expression is given in the guard of a transition.
            /// </summary>
            TRUE,
            /// <summary>
            /// Uknown operator.
            /// </summary>
            Unknown
        }
    }
}
