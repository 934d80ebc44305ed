/*
 * Exposes a read-only 64-bit solution count to internal implementers only.
 */
namespace MDDAnalysisComponent.Common
{
    internal interface ISolutionCount
    {
        long SolutionCount { get; }
    }
}
