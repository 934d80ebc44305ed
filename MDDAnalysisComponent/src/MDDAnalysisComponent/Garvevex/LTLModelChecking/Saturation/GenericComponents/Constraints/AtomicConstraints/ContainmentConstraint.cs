/*
 * An atomic constraint that follows one node of a constraint diagram. GetChild steps to the node's
 * child at the given state, and IsAllowed accepts a state only when that child exists and is not
 * the zero node. A null constraint node gives null or false.
 */
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation.GenericComponents.Constraints.AtomicConstraints
{
    public class ContainmentConstraint : IAtomicConstraint
    {
        #region IAtomicConstraint Members

        /// <summary>
        /// levelNumber is not used; a null constraint node gives a null child instead of an
        /// exception.
        /// </summary>
        public MDDNode GetChild(MDDNode constraintNode, int levelNumber, int state)
        {
            return constraintNode == null ? null : constraintNode[state];
        }

        #endregion

        #region IConstraint Members

        public bool IsAllowed(MDDNode constraintNode, int levelNumber, int state)
        {
            return constraintNode != null && constraintNode[state] != null && !constraintNode[state].IsZeroNode;
        }

        #endregion

        /// <summary>
        /// The Mdd Variable this constaint uses.
        /// </summary>
        public int ID { get; set; }
    }
}
