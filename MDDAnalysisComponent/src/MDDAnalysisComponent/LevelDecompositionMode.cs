/*
 * Lists level decomposition choices; Manual is 0, and Unknown sits between Every3 and Every4.
 */
namespace MDDAnalysisComponent
{
    public enum LevelDecompositionMode
    {
        Manual = 0,
        PInvariants,
        Heuristic,
        Every1,
        Every3,
        Unknown,
        Every4,
        Every2,
        FromFile,
        FromCode
    }
}
