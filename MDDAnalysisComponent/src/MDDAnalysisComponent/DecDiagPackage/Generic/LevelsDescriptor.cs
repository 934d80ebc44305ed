/*
 * Keeps the per-level edge counts shared by decision diagrams with the same level layout, creates
 * the terminal ZERO and ONE nodes in a level-0 container, and forwards level swaps to every
 * diagram registered with it. The constructor sizes the edge-count array to levelCount+1 and
 * builds the zero level before anything else can use the terminals. Diagrams join and leave
 * through RegisterDD and UnregisterDD, and SwapLevels reaches only the diagrams in the list at the
 * time of the call.
 */
using System;
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.DecDiagPackage.Generic
{
    public class LevelsDescriptor<NodeType, FactoryType> : IEdgeCount
        where NodeType : AbstractNode
        where FactoryType : IFactory, new()
    {
        #region Fields
        int levelCount;
        /// <summary>
        /// Indexed by level number, so index 0 belongs to the terminal level; the array has one
        /// slot more than the level count.
        /// </summary>
        int[] edgeCount;

        protected NodeType ONE;
        protected NodeType ZERO;

        protected LevelNodeContainer<NodeType, FactoryType> zeroLevelContainer;
        #endregion Fields

        #region Properties
        protected int K
        {
            get { return this.levelCount; }
            set { this.levelCount = value; }
        }

        public virtual int LevelCount
        {
            get { return this.K; }
            // Setting LevelCount replaces the array, so every edge count stored before is lost;
            // the zero level and the terminals are not rebuilt.
            set { this.levelCount = value; this.edgeCount = new int[this.levelCount + 1]; this.edgeCount.Initialize(); }
        }

        public virtual NodeType TerminalONE
        {
            get { return this.ONE; }
        }

        public virtual NodeType TerminalZERO
        {
            get { return this.ZERO; }
        }

        public virtual int TopLevelNumber
        {
            // Levels run from 0 to K-1; with LevelCount 4 the top level is 3, and level 0 holds
            // only the terminals.
            get { return this.K - 1; }
        }

        public virtual LevelNodeContainer<NodeType, FactoryType> ZeroLevelContainer
        {
            get { return this.zeroLevelContainer; }
        }

        protected List<DecisionDiagram<NodeType, FactoryType>> decDiags = new List<DecisionDiagram<NodeType, FactoryType>>();
        #endregion Properties

        Guid GUID = Guid.NewGuid();

        public LevelsDescriptor(int levelCount)
        {
            this.levelCount = levelCount;
            this.edgeCount = new int[levelCount + 1];
            this.edgeCount.Initialize();

            // CreateZeroLevel is virtual and runs from the base constructor, so an override runs
            // before the body of any derived constructor.
            this.CreateZeroLevel();
        }

        protected virtual void CreateZeroLevel()
        {
            FactoryType factory = new FactoryType();
            // With the as cast, a factory that returns another container type yields null, and the
            // Initialize call below then throws NullReferenceException.
            this.zeroLevelContainer = factory.CreateLevelNodeContainer() as LevelNodeContainer<NodeType, FactoryType>;
            this.zeroLevelContainer.Initialize(0, null, null);

            this.ZERO = factory.CreateNode() as NodeType;
            // ZERO is initialized with true and ONE with false in the same container; that flag is
            // the only difference between them here.
            this.ZERO.Initialize(this.zeroLevelContainer, true);

            this.ONE = factory.CreateNode() as NodeType;
            this.ONE.Initialize(this.zeroLevelContainer, false);

            // Checking both terminals in marks them as checked in, which the MDD2K union and
            // intersection require of every operand.
            this.zeroLevelContainer.CheckIn(this.ZERO);
            this.zeroLevelContainer.CheckIn(this.ONE);

            // Higher MDD2K containers copy ZeroNode from the container below them, so all levels
            // end up sharing this one ZERO.
            this.zeroLevelContainer.ZeroNode = this.ZERO;
        }

        #region LevelsDescriptor Members

        public virtual void SwapLevels(int lev)
        {
            foreach (DecisionDiagram<NodeType, FactoryType> mdd in this.decDiags)
            {
                mdd.SwapLevels(lev);
            }
        }

        public void RegisterDD(DecisionDiagram<NodeType, FactoryType> mdd)
        {
            this.decDiags.Add(mdd);
        }

        public void UnregisterDD(DecisionDiagram<NodeType, FactoryType> mdd)
        {
            this.decDiags.Remove(mdd);
        }

        #endregion LevelsDescriptor Members

        #region IEdgeCount Members

        public void ImportEdgeCounts(IEdgeCount source)
        {
            // Copies levels 1 through TopLevelNumber only; slot 0 and slot LevelCount keep their
            // values, and the source must answer for every level in that range.
            for (int n = 1; n <= this.TopLevelNumber; n++)
            {
                this.SetEdgeCount(n, source.GetEdgeCount(n));
            }
        }

        /// <summary>
        /// There is no range check: a level outside 0..LevelCount throws IndexOutOfRangeException.
        /// </summary>
        public virtual void SetEdgeCount(int level, int edgeCount)
        {
            this.edgeCount[level] = edgeCount;
        }

        public virtual int GetEdgeCount(int level)
        {
            return this.edgeCount[level];
        }

        #endregion IEdgeCount Members
    }
}
