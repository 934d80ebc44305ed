/*
 * Presents an existing levels descriptor with its level 1 hidden, so code written for the
 * unwrapped level numbering can run beneath one extra level. Level 0 maps to itself and every
 * level k above it maps to k+1. The level count and top level number are one less than the wrapped
 * ones, while the terminals and the zero-level container are passed through unchanged.
 */
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation
{
    public class LtlLevelsDescriptor<NodeType, FactoryType> : LevelsDescriptor<NodeType, FactoryType>
        where NodeType : AbstractNode
        where FactoryType : IFactory, new()
    {
        private LevelsDescriptor<NodeType, FactoryType> levelsDescriptor;

        public LtlLevelsDescriptor(LevelsDescriptor<NodeType,FactoryType> levelsDescriptor) :
            base(levelsDescriptor.LevelCount - 1)
        {
            this.levelsDescriptor = levelsDescriptor;
        }

        public override int GetEdgeCount(int level)
        {
            // Example: level 0 reads level 0 of the wrapped descriptor and level 3 reads level 4,
            // so wrapped level 1 is never reachable through this view.
            return levelsDescriptor.GetEdgeCount(level == 0 ? 0 : level+1);
        }

        public override void SetEdgeCount(int level, int edgeCount)
        {
            levelsDescriptor.SetEdgeCount(level == 0 ? 0 : level + 1, edgeCount);
        }

        public override int LevelCount
        {
            get
            {
                return levelsDescriptor.LevelCount - 1;
            }
            set
            {
                levelsDescriptor.LevelCount = value + 1;
            }
        }

        public override int TopLevelNumber
        {
            get
            {
                return levelsDescriptor.TopLevelNumber - 1;
            }
        }

        public override NodeType TerminalONE
        {
            get
            {
                return levelsDescriptor.TerminalONE;
            }
        }

        public override NodeType TerminalZERO
        {
            get
            {
                return levelsDescriptor.TerminalZERO;
            }
        }

        public override LevelNodeContainer<NodeType, FactoryType> ZeroLevelContainer
        {
            get
            {
                return levelsDescriptor.ZeroLevelContainer;
            }
        }
    }
}
