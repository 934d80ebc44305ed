using System;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// A node of a guard expression tree. Eval tells whether the current (maybe partial) binding
    /// satisfies it.
    /// </summary>
    [Serializable]
    public abstract class Constraint
    {
        public enum ConstraintSatisfaction
        {
            /// <summary>
            /// True under the current binding.
            /// </summary>
            Satisfied,
            /// <summary>
            /// Not decided yet: some value is unbound.
            /// </summary>
            Possible,
            /// <summary>
            /// False under the current binding.
            /// </summary>
            Impossible
        }

        protected bool constantSatisfactionSet;
        protected ConstraintSatisfaction constantSatisfaction;

        /// <summary>
        /// Fixes the result of Eval, whatever the binding.
        /// </summary>
        public void SetConstantSatisfactionValue(ConstraintSatisfaction value)
        {
            constantSatisfaction = value;
            constantSatisfactionSet = true;
        }

        protected static ConstraintSatisfaction BoolToSatisfaction(bool value)
        {
            return value ? ConstraintSatisfaction.Satisfied : ConstraintSatisfaction.Impossible;
        }

        public abstract ConstraintSatisfaction Eval();

        public abstract Constraint Clone();

        public abstract void Accept(IConstraintVisitor visitor);
    }
}
