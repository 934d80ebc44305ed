using System;
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.DecDiagPackage.EDDPackage
{
    /// <summary>
    /// Creates the components of an Edge-valued Decision Diagram (EDD) for the generic decision
    /// diagram code: the diagram, its level node containers, its levels descriptor and its nodes.
    /// </summary>
    public class EDDFactory : IFactory
    {
        #region IFactory Members

        public object CreateDecisionDiagram()
        {
            return new EDD();
        }

        /// <summary>
        /// Every member returns object, so callers must cast to the EDD type they expect.
        /// </summary>
        public object CreateLevelNodeContainer()
        {
            return new EDDLevelNodeContainer();
        }

        public object CreateLevelsDescriptor(int levelCount)
        {
            return new LevelsDescriptor<EDDNode, EDDFactory>(levelCount);
        }

        public object CreateNode()
        {
            return EDDNode.GetInstance();
        }

        #endregion
    }
}
