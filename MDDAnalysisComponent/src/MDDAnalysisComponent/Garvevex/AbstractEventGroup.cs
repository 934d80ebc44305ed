using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.Garvevex
{
    /// <summary>
    /// A part of an event's relation over some of its levels. Root holds the (from, to) local
    /// state pairs found so far on the affected levels, 2L over 2L-1 for each affected level L.
    /// </summary>
    public abstract class AbstractEventGroup
    {
        private MDD2KNode root;
        private IList<int> affectedLevels;

        public AbstractEventGroup(MDD2KNode root, IList<int> affectedLevels)
        {
            this.root = root;
            this.affectedLevels = affectedLevels;
        }

        public virtual MDD2KNode Root
        {
            get { return root; }
            set { root = value; }
        }

        /// <summary>
        /// Affected levels in increasing order.
        /// </summary>
        public IList<int> AffectedLevels
        {
            get { return affectedLevels; }
        }

        public bool AffectLevel(int levelNumber)
        {
            return affectedLevels.Contains(levelNumber);
        }
    }
}
