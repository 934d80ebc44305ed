/*
 * Receives an edge count notification carrying a single integer value.
 */
namespace MDDAnalysisComponent.Garvevex.Group
{
    public interface IEdgeCountObserver
    {
        void SetEdgeCount(int edgeCount);
    }
}
