/*
 * Declares GenericTaskHandler as a public class without members.
 */
namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation.GenericComponents.Tasks
{
	public class GenericTaskHandler
	{
	}
}
