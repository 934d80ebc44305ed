/*
 * Creates diagram, per-level container, levels descriptor and node objects, all returned untyped
 * as object.
 */
namespace MDDAnalysisComponent.DecDiagPackage.Generic
{
    public interface IFactory
    {
        object CreateDecisionDiagram();
        object CreateLevelNodeContainer();
        object CreateLevelsDescriptor(int levelCount);
        object CreateNode();
    }
}
