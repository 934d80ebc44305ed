/*
 * Enumerates six algorithm or package choices, ClassicSat through MDDPackage, valued 0 to 5.
 */
namespace MDDAnalysisComponent.Common
{
    public enum KnownAlgorithms
    {
        ClassicSat,
        CompactingSat,
        ClassicBoundedSat,
        BoundedConsSat,
        EDDPackage,
        MDDPackage
    }
}
