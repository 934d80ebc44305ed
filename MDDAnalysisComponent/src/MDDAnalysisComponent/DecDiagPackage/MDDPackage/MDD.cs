using System;
using System.Collections.Generic;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.DecDiagPackage.MDDPackage
{
    /// <summary>
    /// Multi-valued decision diagram of a state set: level n holds the local state of group n, a
    /// path to the terminal one is a state. The set operations work on nodes of this diagram
    /// (the "Local" methods) or on whole diagrams sharing one levels descriptor. The complement,
    /// which needs the groups, is in MDD.Inverse.cs.
    /// </summary>
    public partial class MDD : DecisionDiagram<MDDNode, MDDFactory>
    {
        public MDD(LevelsDescriptor<MDDNode, MDDFactory> levelsDescriptor)
            : base(levelsDescriptor)
        {
        }

        public MDD()
            : base()
        {
        }

        public override MDDNode NewNode(int level)
        {
            return nodeStorage[level].NewNode();
        }

        public MDDLevelNodeContainer GetContainerNative(int p)
        {
            return (MDDLevelNodeContainer)nodeStorage[p];
        }

        #region Caches

        public override void ClearCaches()
        {
            foreach (LevelNodeContainer<MDDNode, MDDFactory> container in this.nodeStorage)
            {
                MDDLevelNodeContainer mddContainer = (MDDLevelNodeContainer)container;
                mddContainer.ClearCacheUNION();
                mddContainer.ClearCacheDIFFRENCE();
            }
        }

        public MDDNode GetFromCacheUNION(int level, MDDNode node1, MDDNode node2)
        {
            return GetContainerNative(level).GetFromCacheUNION(node1, node2);
        }

        public void PutInCacheUNION(int level, MDDNode node1, MDDNode node2, MDDNode result)
        {
            GetContainerNative(level).PutInCacheUNION(node1, node2, result);
        }

        #endregion Caches

        public override bool CheckContainerConsistency()
        {
            for (int i = 1; i < nodeStorage.Length; i++)
            {
                if (!GetContainerNative(i).ConsistencyCheck(i))
                    return false;
            }
            return true;
        }

        #region Set operations on whole diagrams

        /// <summary>
        /// This := this ∪ Q. Q's nodes are copied into this diagram first, as the local union
        /// works on the containers of this diagram.
        /// </summary>
        public virtual void Union(MDD Q)
        {
            if (Q == null || this.Root == null || Q.Root == null)
                throw new ArgumentNullException();

            MDDNode newRoot = Q.CopyTo(this);

            this.Root = UnionNodeLocal(this.Root, newRoot);
        }

        /// <summary>
        /// This := this ∩ Q.
        /// </summary>
        public virtual void Intersect(MDD Q)
        {
            if (Q == null || this.Root == null || Q.Root == null || Q.Root.LevelNumber != this.Root.LevelNumber)
                throw new ArgumentNullException();

            MDDNode newRoot = Q.CopyTo(this);

            this.Root = IntersectNodeLocal(this.Root, newRoot);
        }

        public MDD CloneMDD()
        {
            return (MDD)Clone();
        }

        /// <summary>
        /// Clears the cached state counts of all nodes.
        /// </summary>
        public void ResetSolutionCounts()
        {
            for (int i = 1; i < this.nodeStorage.Length; i++)
            {
                foreach (MDDNode node in this.nodeStorage[i].Nodes)
                {
                    node.ResetSolutionCountLocal();
                }
            }
        }

        /// <summary>
        /// Swaps level j with level j - 1 in the node containers (the upper nodes keep their
        /// identity, so the root stays valid).
        /// </summary>
        public override void SwapLevels(int j)
        {
            if (j < 2 || j > levelsDescriptor.TopLevelNumber)
                throw new ArgumentOutOfRangeException("j");

            MDDLevelNodeContainer newUpper, newLower;
            GetContainerNative(j).SwapWithLowerContainer(out newUpper, out newLower);
            nodeStorage[j] = newUpper;
            nodeStorage[j - 1] = newLower;
            if (j < levelsDescriptor.TopLevelNumber)
                nodeStorage[j + 1].ResetLowerContainer(newUpper);
            ClearCaches();
        }

        #endregion

        #region Local operations

        /// <summary>
        /// Union of two checked-in nodes of this diagram on the same level.
        /// </summary>
        public virtual MDDNode UnionNodeLocal(MDDNode Np, MDDNode Nq)
        {
            if (!Np.IsCheckedIn || !Nq.IsCheckedIn)
                throw new Exception("Union on not checked nodes.");

            if (Np.IsZeroNode || Np == Nq)
                return Nq;
            if (Nq.IsZeroNode)
                return Np;

            int currentLevel = Np.LevelNumber;
            if (currentLevel != Nq.LevelNumber)
                throw new ArgumentException("The nodes must be on the same level.");
            // Two non-zero terminals are both the terminal one.
            if (currentLevel == 0)
                return levelsDescriptor.TerminalONE;

            MDDNode retVal = GetFromCacheUNION(currentLevel, Np, Nq);
            if (retVal != null)
                return retVal;

            retVal = NewNode(currentLevel);
            for (int edge = 0; edge < Math.Max(Np.EdgeCount, Nq.EdgeCount); edge++)
            {
                retVal[edge] = UnionNodeLocal(Np[edge], Nq[edge]);
            }
            retVal = CheckInKill(currentLevel, retVal);
            PutInCacheUNION(currentLevel, Np, Nq, retVal);
            return retVal;
        }

        public MDDNode IntersectNodeLocal(MDDNode Np, MDDNode Nq)
        {
            return IntersectNodeLocal(Np, Nq, new Dictionary<SortedIdIdPair, MDDNode>());
        }

        /// <summary>
        /// Intersection of two checked-in nodes of this diagram on the same level; the cache is
        /// keyed on the unordered pair of ids.
        /// </summary>
        public virtual MDDNode IntersectNodeLocal(MDDNode Np, MDDNode Nq, Dictionary<SortedIdIdPair, MDDNode> cache)
        {
            if (!Np.IsCheckedIn || !Nq.IsCheckedIn)
                throw new Exception("Intersection on not checked nodes.");

            if (Np.IsZeroNode || Np == Nq)
                return Np;
            if (Nq.IsZeroNode)
                return Nq;

            int currentLevel = Np.LevelNumber;
            if (currentLevel != Nq.LevelNumber)
                throw new ArgumentException("The nodes must be on the same level.");
            if (currentLevel == 0)
                return levelsDescriptor.TerminalONE;

            MDDNode retVal;
            if (cache.TryGetValue(new SortedIdIdPair(Np.Id, Nq.Id), out retVal))
                return retVal;

            retVal = NewNode(currentLevel);
            for (int edge = 0; edge < Math.Min(Np.EdgeCount, Nq.EdgeCount); edge++)
            {
                retVal[edge] = IntersectNodeLocal(Np[edge], Nq[edge], cache);
            }
            retVal = CheckInKill(currentLevel, retVal);
            cache.Add(new SortedIdIdPair(Np.Id, Nq.Id), retVal);
            return retVal;
        }

        /// <summary>
        /// Np \ Nq for checked-in nodes of this diagram. When the levels differ (level jumps),
        /// the higher node is expanded over its edges, as TMDD's union does.
        /// </summary>
        public MDDNode DiffrenceNodeLocal(MDDNode Np, MDDNode Nq)
        {
            if (!Np.IsCheckedIn || !Nq.IsCheckedIn)
                throw new Exception("Difference on not checked nodes.");

            if (Np.IsZeroNode || Np == Nq)
                return ZeroNode(Np.LevelNumber);
            if (Nq.IsZeroNode)
                return Np;

            int currentLevel = Math.Max(Np.LevelNumber, Nq.LevelNumber);
            // Both are the terminal one here.
            if (currentLevel == 0)
                return levelsDescriptor.TerminalZERO;

            MDDLevelNodeContainer container = GetContainerNative(currentLevel);
            MDDNode retVal = container.GetFromCacheDIFFRENCE(Np, Nq);
            if (retVal != null)
                return retVal;

            retVal = NewNode(currentLevel);
            if (Np.LevelNumber > Nq.LevelNumber)
            {
                for (int edge = 0; edge < Np.EdgeCount; edge++)
                    retVal[edge] = DiffrenceNodeLocal(Np[edge], Nq);
            }
            else if (Np.LevelNumber < Nq.LevelNumber)
            {
                for (int edge = 0; edge < Nq.EdgeCount; edge++)
                    retVal[edge] = DiffrenceNodeLocal(Np, Nq[edge]);
            }
            else
            {
                for (int edge = 0; edge < Np.EdgeCount; edge++)
                    retVal[edge] = DiffrenceNodeLocal(Np[edge], Nq[edge]);
            }
            retVal = CheckInKill(currentLevel, retVal);
            container.PutInCacheDIFFRENCE(Np, Nq, retVal);
            return retVal;
        }

        #endregion
    }
}
