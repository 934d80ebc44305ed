/*
 * A saturation constraint whose IsAllowed throws NotSupportedException for every input, so it can
 * never be evaluated.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation.GenericComponents.Constraints
{
    public class AndConstraint : ISaturationConstraint
    {
        public bool IsAllowed(MDDNode constraintNode, int levelNumber, int state)
        {
            throw new NotSupportedException();
        }
    }
}
