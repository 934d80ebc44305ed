using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation.GenericComponents.Constraints
{
    /// <summary>
    /// Encapsulate the necessary components on top of the 
    /// classic Constraint components.
    /// </summary>
    public interface IAtomicConstraint : ISaturationConstraint
    {
        /// <summary>
        /// Gets the child of a node.
        /// </summary>
        /// <param name="constraintNode">The top node.</param>
        /// <param name="levelNumber">The level number.</param>
        /// <param name="state">The current state.</param>
        /// <returns>A node which is the reachable 
        /// constraint node.</returns>
        MDDNode GetChild(MDDNode constraintNode, int levelNumber, int state);

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        int ID { get; set; }
    }
}
