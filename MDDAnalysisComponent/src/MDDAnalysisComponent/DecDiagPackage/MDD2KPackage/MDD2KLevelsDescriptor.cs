using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.DecDiagPackage.MDD2KPackage
{
    /// <summary>
    /// Levels descriptor of relation diagrams. Its edge counts are indexed by state level (the
    /// containers of levels 2k and 2k-1 both ask for state level k) and come from the wrapped
    /// state-level IEdgeCount, so they follow the groups' growing local state counts. Without one
    /// (the factory passes null) the descriptor's own edge counts are used.
    /// </summary>
    public class MDD2KLevelsDescriptor : LevelsDescriptor<MDD2KNode, MDD2KFactory>
    {
        IEdgeCount stateLevels;

        public MDD2KLevelsDescriptor(int levelCount, IEdgeCount stateLevels)
            : base(levelCount)
        {
            this.stateLevels = stateLevels;
        }

        /// <summary>
        /// Number of local states of the given state level.
        /// </summary>
        public override int GetEdgeCount(int level)
        {
            if (stateLevels == null)
                return base.GetEdgeCount(level);
            return stateLevels.GetEdgeCount(level);
        }

        /// <summary>
        /// The terminal container knows the descriptor too, so terminal nodes can tell the local
        /// state counts of the levels they skip.
        /// </summary>
        protected override void CreateZeroLevel()
        {
            base.CreateZeroLevel();
            ((MDD2KLevelNodeContainer)this.zeroLevelContainer).LevelsDescriptor = this;
        }
    }
}
