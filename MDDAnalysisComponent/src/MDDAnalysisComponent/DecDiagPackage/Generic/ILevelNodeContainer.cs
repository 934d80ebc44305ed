/*
 * Exposes the level number a node container belongs to.
 */
namespace MDDAnalysisComponent.DecDiagPackage.Generic
{
    public interface ILevelNodeContainer
    {
        int LevelNumber { get; }
    }   
}
