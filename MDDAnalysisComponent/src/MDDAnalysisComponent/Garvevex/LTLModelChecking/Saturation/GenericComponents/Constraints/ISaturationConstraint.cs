using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation.GenericComponents.Constraints
{
    /// <summary>
    /// Classic constraint.
    /// </summary>
    public interface ISaturationConstraint
    {
        /// <summary>
        /// Gets a value indicating whether the given
        /// state is allowed or not.
        /// </summary>
        /// <param name="constraintNode">The constraint node.</param>
        /// <param name="levelNumber">The level number.</param>
        /// <param name="state">The state.</param>
        /// <returns>Whether the state is allowed or not.</returns>
        bool IsAllowed(MDDNode constraintNode, int levelNumber, int state);
    }
}
