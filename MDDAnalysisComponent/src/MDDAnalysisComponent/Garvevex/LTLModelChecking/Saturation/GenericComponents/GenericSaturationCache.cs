/*
 * Declares GenericSaturationCache as an internal class without members.
 */
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation.GenericComponents
{
	class GenericSaturationCache
	{
	}
}
