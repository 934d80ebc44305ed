/*
 * Negates an inner guard constraint in three-valued logic. Satisfied and Impossible swap, and
 * Possible stays Possible, so a partial binding is not decided too early. Clone copies the inner
 * constraint through its own Clone. Accept visits this node before its operand.
 */
using System;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// The '!' of a guard: swaps satisfied and impossible, an open operand stays open.
    /// </summary>
    [Serializable]
    public class NegationConstraint : Constraint
    {
        private Constraint constraint;

        public NegationConstraint(Constraint constraint)
        {
            this.constraint = constraint;
        }

        public override ConstraintSatisfaction Eval()
        {
            // A value fixed by SetConstantSatisfactionValue wins, and the operand is then not
            // evaluated at all.
            if (constantSatisfactionSet)
                return constantSatisfaction;
            switch (constraint.Eval())
            {
                case ConstraintSatisfaction.Satisfied:
                    return ConstraintSatisfaction.Impossible;
                case ConstraintSatisfaction.Impossible:
                    return ConstraintSatisfaction.Satisfied;
                // Only Possible reaches this branch.
                default:
                    return ConstraintSatisfaction.Possible;
            }
        }

        public override Constraint Clone()
        {
            return new NegationConstraint(constraint.Clone());
        }

        public override void Accept(IConstraintVisitor visitor)
        {
            visitor.Visit(this);
            constraint.Accept(visitor);
        }
    }
}
