using System;
using System.Collections.Generic;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// A binary operator of a guard ('&amp;' or '|') over its operands.
    /// </summary>
    [Serializable]
    public abstract class BooleanConstraint : Constraint
    {
        protected List<Constraint> constraints = new List<Constraint>();

        public void AddConstraint(Constraint constraint)
        {
            constraints.Add(constraint);
        }

        /// <summary>
        /// Visits the operands after the operator itself.
        /// </summary>
        protected void AcceptOperands(IConstraintVisitor visitor)
        {
            foreach (Constraint c in constraints)
                c.Accept(visitor);
        }

        /// <summary>
        /// 'decisive' as soon as an operand gives it, possible if an operand is still open, else
        /// 'otherwise'.
        /// </summary>
        protected ConstraintSatisfaction EvalOperands(ConstraintSatisfaction decisive, ConstraintSatisfaction otherwise)
        {
            if (constantSatisfactionSet)
                return constantSatisfaction;
            ConstraintSatisfaction result = otherwise;
            foreach (Constraint c in constraints)
            {
                ConstraintSatisfaction s = c.Eval();
                if (s == decisive)
                    return s;
                if (s == ConstraintSatisfaction.Possible)
                    result = s;
            }
            return result;
        }

        protected T CloneOperands<T>(T clone) where T : BooleanConstraint
        {
            foreach (Constraint c in constraints)
                clone.AddConstraint(c.Clone());
            return clone;
        }
    }

    /// <summary>
    /// Conjunction: impossible if any operand is, possible if any is still open.
    /// </summary>
    [Serializable]
    public class ANDConstraint : BooleanConstraint
    {
        public override ConstraintSatisfaction Eval()
        {
            return EvalOperands(ConstraintSatisfaction.Impossible, ConstraintSatisfaction.Satisfied);
        }

        public override Constraint Clone()
        {
            return CloneOperands(new ANDConstraint());
        }

        public override void Accept(IConstraintVisitor visitor)
        {
            visitor.Visit(this);
            AcceptOperands(visitor);
        }
    }

    /// <summary>
    /// Disjunction: satisfied if any operand is, possible if any is still open.
    /// </summary>
    [Serializable]
    public class ORConstraint : BooleanConstraint
    {
        public override ConstraintSatisfaction Eval()
        {
            return EvalOperands(ConstraintSatisfaction.Satisfied, ConstraintSatisfaction.Impossible);
        }

        public override Constraint Clone()
        {
            return CloneOperands(new ORConstraint());
        }

        public override void Accept(IConstraintVisitor visitor)
        {
            visitor.Visit(this);
            AcceptOperands(visitor);
        }
    }
}
