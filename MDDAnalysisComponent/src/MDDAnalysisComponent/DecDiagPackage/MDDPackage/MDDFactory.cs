using System;
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.DecDiagPackage.MDDPackage
{
    /// <summary>
    /// Defines the methods and properties that are required in an object, used to
    /// create instances of different compoenents of a decision diagram(e.g. Binary
    /// Decision Diagram(BDD), its different types), and belonging to a collection
    /// of decision diagrams. The instances are created using its different overloaded
    /// factory methods.
    /// </summary>
    public class MDDFactory : IFactory
    {
        #region IFactory Members

        /// <summary>
        /// Factory method to create a(n) Multi-valued Decision Diagram(MDD) in the form
        /// of 'Object' that implements 'IDecisionDiagram'
        /// </summary>
        /// <returns></returns>
        public object CreateDecisionDiagram()
        {
            return new MDD();
        }

        /// <summary>
        /// Every member returns object, so callers must cast to the MDD type they expect.
        /// </summary>
        public object CreateLevelNodeContainer()
        {
            return new MDDLevelNodeContainer();
        }

        /// <summary>
        /// The descriptor is typed to MDDNode and this factory, and levelCount is passed through as
        /// given.
        /// </summary>
        public object CreateLevelsDescriptor(int levelCount)
        {
            return new LevelsDescriptor<MDDNode, MDDFactory>(levelCount);
        }

        public object CreateNode()
        {
            return MDDNode.GetInstance();
        }

        #endregion
    }
}
