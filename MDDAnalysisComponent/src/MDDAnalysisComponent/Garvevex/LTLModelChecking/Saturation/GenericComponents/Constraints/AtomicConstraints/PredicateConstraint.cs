/*
 * Gives PredicateConstraint the settable integer ID that IAtomicConstraint requires.
 */
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation.GenericComponents.Constraints.AtomicConstraints
{
	public partial class PredicateConstraint : IAtomicConstraint
	{
		#region IAtomicConstraint Members

		public int ID { get; set; }

		#endregion
	}
}
