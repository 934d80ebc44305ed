/*
 * Supplies the MDD2K diagram, level container, levels descriptor (with a null second argument) and
 * node to generic code that knows only IFactory; each result is returned as object, and callers
 * cast it.
 */
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.DecDiagPackage.MDD2KPackage
{
    public class MDD2KFactory : IFactory
    {
        #region IFactory Members

        public object CreateDecisionDiagram()
        {
            return new MDD2K();
        }

        public object CreateLevelNodeContainer()
        {
            return new MDD2KLevelNodeContainer();
        }

        public object CreateLevelsDescriptor(int levelCount)
        {
            return new MDD2KLevelsDescriptor(levelCount, null);
        }

        public object CreateNode()
        {
            return MDD2KNode.GetInstance();
        }

        #endregion IFactory Members
    }
}
