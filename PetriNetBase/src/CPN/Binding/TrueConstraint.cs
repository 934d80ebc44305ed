using System;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// Represents a constraint that is always satisfied.
    /// </summary>
    [Serializable]
    public class TrueConstraint : Constraint
    {
        /// <summary>
        /// Evaluates this instance.
        /// </summary>
        /// <returns></returns>
        public override Constraint.ConstraintSatisfaction Eval ()
        {
            // The constant satisfaction flags are ignored; the result is always Satisfied.
            return ConstraintSatisfaction.Satisfied;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override Constraint Clone ()
        {
            return new TrueConstraint ();
        }

        /// <summary>
        /// Accepts the specified visitor. See Visitor design pattern.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public override void Accept (IConstraintVisitor visitor)
        {
            visitor.Visit (this);
        }

    }
}
