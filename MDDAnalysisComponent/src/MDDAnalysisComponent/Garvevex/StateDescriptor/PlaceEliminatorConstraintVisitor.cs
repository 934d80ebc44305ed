/*
 * Marks constraints that mention removed places or variables as impossible. Presence constraints
 * on places outside placesToKeep get a constant Impossible value. So do relation constraints whose
 * left or right side is a variable outside variablesToKeep. Everything else is left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;

namespace MDDAnalysisComponent.Garvevex.StateDescriptor
{
    public class PlaceEliminatorConstraintVisitor : EmptyConstraintVisitor
    {
        private ICollection<ColouredPlace> placesToKeep;
        private ICollection<Variable> variablesToKeep;

        public PlaceEliminatorConstraintVisitor(
            ICollection<ColouredPlace> placesToKeep,
            ICollection<Variable> variablesToKeep)
        {
            this.placesToKeep = placesToKeep;
            this.variablesToKeep = variablesToKeep;
        }

        public override void Visit(PresenceConstraint constraint)
        {
            if (placesToKeep.Contains(constraint.Place) == false)
                constraint.SetConstantSatisfactionValue(Constraint.ConstraintSatisfaction.Impossible);
        }

        public override void Visit(RelationConstraint constraint)
        {
            // A null variable set turns off variable filtering, while places are still checked.
            if (variablesToKeep == null)
                return; 

            // Only variables are checked; a non-variable side that is missing from the set does
            // not make the constraint impossible.
            if (variablesToKeep.Contains<SingleValue>(constraint.LeftValue) == false && constraint.LeftValue is Variable)
            {
                constraint.SetConstantSatisfactionValue(Constraint.ConstraintSatisfaction.Impossible);
                // Returns after the first mark, so the right side is not examined.
                return;
            }

            if (variablesToKeep.Contains<SingleValue>(constraint.RightValue) == false && constraint.RightValue is Variable)
            {
                constraint.SetConstantSatisfactionValue(Constraint.ConstraintSatisfaction.Impossible);
                return;
            }
        }
    }
}
