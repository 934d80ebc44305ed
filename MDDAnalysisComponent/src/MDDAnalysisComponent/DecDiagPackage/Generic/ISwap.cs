/*
 * Exposes a single level-swap operation taking one level index j.
 */
namespace MDDAnalysisComponent.DecDiagPackage.Generic
{
    public interface ISwap
    {
        void SwapLevels(int j);        
    }
}
