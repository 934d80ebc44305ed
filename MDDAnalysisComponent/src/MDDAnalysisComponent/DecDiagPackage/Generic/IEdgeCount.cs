/*
 * Stores and reads one edge count per level, keyed by level number.
 */
namespace MDDAnalysisComponent.DecDiagPackage.Generic
{
    public interface IEdgeCount
    {
        void SetEdgeCount(int level, int edgeCount);

        int GetEdgeCount(int level);
    }
}
