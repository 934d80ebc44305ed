/*
 * Decision diagram in which state level n of an ordinary MDD sits at level 2n, with the odd level
 * below it holding the second half of the pair. Nodes are created and hashed by per-level
 * MDD2KLevelNodeContainer objects, which need the MDD2KLevelsDescriptor to know their edge counts.
 * Union and Intersect first copy the other diagram into this one and then hand both roots to the
 * container of the higher node, whose results stay memoized until ClearCaches. ConvertFromMDD maps
 * an MDD onto the even levels, and ConvertToEnabledRelation builds an MDD back bottom-up, folding
 * the odd-level choices of each pair into a union.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.DecDiagPackage.MDD2KPackage
{
    public class MDD2K : DecisionDiagram<MDD2KNode, MDD2KFactory>
    {
        public MDD2K(MDD2KLevelsDescriptor levelsDescriptor) : base(levelsDescriptor)  
        {
            // Levels 1 through LevelCount-1 get the descriptor, because StatesCount and NewNode
            // read it; level 0 is skipped.
            for (int n = 1; n < levelsDescriptor.LevelCount; n++)
            {
                ((MDD2KLevelNodeContainer)this.nodeStorage[n]).LevelsDescriptor = levelsDescriptor;
            }
        }

        public MDD2K()
            : base()
        { }

        MDD2KLevelNodeContainer GetNodeStorage(int idx)
        {
            return (MDD2KLevelNodeContainer)this.nodeStorage[idx];
        }

        /// <summary>
        /// The container presets every edge of the new node to the zero node of the level below.
        /// </summary>
        public override MDD2KNode NewNode(int level)
        {
            return this.nodeStorage[level].NewNode();
        }

        /// <summary>
        /// MDD2K levels cannot be swapped: a state level is a pair of levels here, and the
        /// MDD2K containers have no swap operation.
        /// </summary>
        public override void SwapLevels(int j)
        {
            throw new NotSupportedException();
        }

        public MDD2KLevelsDescriptor LevelsDescriptorNative
        {
            get { return (MDD2KLevelsDescriptor)this.levelsDescriptor; }
        }

        #region Caches

        public override void ClearCaches()
        {
            ClearUnionCaches();
            ClearIntersectionCaches();
        }

        /// <summary>
        /// Clears union caches in all container nodes, deletes all previous results.
        /// </summary>
        public virtual void ClearUnionCaches()
        {
            MDD2KLevelNodeContainer mddContainer;
            foreach (LevelNodeContainer<MDD2KNode, MDD2KFactory> container in this.nodeStorage)
            {
                mddContainer = (MDD2KLevelNodeContainer)container;
                mddContainer.ClearUnionCache();
            }
        }

        /// <summary>
        /// Clears intersection caches in all container nodes, deletes all previous results.
        /// </summary>
        public virtual void ClearIntersectionCaches()
        {
            MDD2KLevelNodeContainer mddContainer;
            foreach (LevelNodeContainer<MDD2KNode, MDD2KFactory> container in this.nodeStorage)
            {
                mddContainer = (MDD2KLevelNodeContainer)container;
                mddContainer.ClearIntersectionCache();
            }
        }

        #endregion Caches

        #region DecisionDiagram Members

        public virtual void Union(MDD2K Q)
        {
            if (Q == null || this.Root == null || Q.Root == null)
                throw new ArgumentNullException();

            // Q's nodes are copied into this diagram first, so both roots live in this diagram's
            // containers before they are combined.
            MDD2KNode newRoot = Q.CopyTo(this);

            this.Root = this.UnionNodeLocal(this.Root, newRoot);
        }

        public virtual void Intersect(MDD2K Q)
        {
            if (Q == null || this.Root == null || Q.Root == null || Q.Root.LevelNumber != this.Root.LevelNumber)
                throw new ArgumentNullException();

            MDD2KNode newRoot = Q.CopyTo(this);

            // Both roots are at the same level here, so the root's own container can run the
            // intersection without choosing the higher node.
            this.Root = this.Root.ContainerNative.IntersectNodeLocal(this.Root, newRoot);
        }

        #endregion DecisionDiagram Members

        public virtual MDD2KNode UnionNodeLocal(MDD2KNode p, MDD2KNode q)
        {
            if (!p.IsCheckedIn || !q.IsCheckedIn)
            {
                throw new Exception("Union on not checked nodes.");
            }

            MDD2KNode res = null;

            // The container of the higher node does the work and receives that node first, as its
            // union requires; for p at level 4 and q at level 2, container 4 runs
            // UnionNodeLocal(p, q). On a tie, p goes first.
            if (p.LevelNumber >= q.LevelNumber)
            {
                res = this.GetContainerNative(p.LevelNumber).UnionNodeLocal(p, q);
            }
            else
            {
                res = this.GetContainerNative(q.LevelNumber).UnionNodeLocal(q, p);
            }
            return res;
        }

        public virtual MDD2KNode IntersectNodeLocal(MDD2KNode p, MDD2KNode q)
        {
            if (!p.IsCheckedIn || !q.IsCheckedIn)
            {
                throw new Exception("Intersection on not checked nodes.");
            }

            MDD2KNode res = null;

            // Same dispatch as the union: the higher node's container runs the intersection and
            // gets that node as its first argument.
            if (p.LevelNumber >= q.LevelNumber)
            {
                res = this.GetContainerNative(p.LevelNumber).IntersectNodeLocal(p, q);
            }
            else
            {
                res = this.GetContainerNative(q.LevelNumber).IntersectNodeLocal(q, p);
            }

            return res;
        }

        internal virtual MDD2KLevelNodeContainer GetContainerNative(int p)
        {
            return (MDD2KLevelNodeContainer)this.nodeStorage[p];
        }

        public virtual void DeleteRoot(MDD2KNode root)
        {
            // Only a root in the top container may be deleted; a node from any other level throws
            // ArgumentException.
            if (this.nodeStorage.Last() == root.Container)
                root.Kill(true);
            else
                throw new ArgumentException();
        }

        public virtual int InsertLevel()
        {
            //extend nodeStorage
            int count = this.nodeStorage.Length + 1;
            // Grows the storage by one slot: with containers for levels 0..4, the new array has
            // six slots and level 5 is added on top.
            LevelNodeContainer<MDD2KNode, MDD2KFactory>[] tempLevelNodeStorage = new LevelNodeContainer<MDD2KNode, MDD2KFactory>[count];
            for (int n = 0; n < this.nodeStorage.Length; n++)
            {
                tempLevelNodeStorage[n] = this.nodeStorage[n];
            }

            tempLevelNodeStorage[count - 1] = new MDD2KFactory().CreateLevelNodeContainer() as LevelNodeContainer<MDD2KNode, MDD2KFactory>;
            // The new container sits above the old top container and belongs to this diagram;
            // MakeInitialNodes then takes its zero node from that lower container, so Initialize
            // must run first.
            tempLevelNodeStorage[count - 1].Initialize(count - 1, tempLevelNodeStorage[count - 1 - 1], this);
            tempLevelNodeStorage[count - 1].MakeInitialNodes();
            (tempLevelNodeStorage[count - 1] as MDD2KLevelNodeContainer).LevelsDescriptor = (MDD2KLevelsDescriptor)this.levelsDescriptor;

            // The descriptor's LevelCount is not changed, so while the new level number is at or
            // above it, StatesCount is 0 and NewNode presets no edges there.
            this.nodeStorage = tempLevelNodeStorage; 
            // Returns the new level number, which is also the index of the new top container.
            return count - 1;
        }

        /// <summary>
        /// Recursive copy of an MDD subgraph: an MDD node at level k becomes a node at level 2k.
        /// The dic map memoizes finished nodes, so an MDD node shared by several parents is
        /// converted once and stays shared in the result.
        /// </summary>
        public virtual MDD2KNode ConvertFromMDD(MDDNode node, Dictionary<MDDNode, MDD2KNode> dic)
        {
            #region Contains node
            if (dic.ContainsKey(node))
                return dic[node];
            #endregion Contains node

            #region Zero node
            // Zero is tested before level 0, so a zero node maps to TerminalZERO and any other
            // level-0 node maps to TerminalONE.
            if (node.IsZeroNode)
                return this.LevelsDescriptor.TerminalZERO;
            #endregion Zero node

            #region One node
            if(node.LevelNumber == 0 && !node.IsZeroNode)
                return this.LevelsDescriptor.TerminalONE;
            #endregion One node

            // Example: an MDD node at level 3 becomes a level-6 node, and its level-2 children
            // land at level 4, so these edges skip level 5.
            var ret = this.NewNode(node.LevelNumber * 2);

            for (int n = 0; n < node.EdgeCount; n++)
            {
                // Null edges keep the lower zero node that NewNode preset.
                if (node[n] != null)
                    ret[n] = this.ConvertFromMDD(node[n], dic);
            }

            // CheckIn may return an equal node that is already stored; that stored node is the one
            // recorded and returned.
            ret = ret.ContainerNative.CheckIn(ret);
            dic.Add(node, ret);
            return ret;
        }        
        
        /// <summary>
        /// Builds an MDD over lDescriptor from the even levels of mdd2k, bottom-up, so every child
        /// is in nodesDic before its parents. lDescriptor's top level must be half of mdd2k's top
        /// level: a top of 3 requires an mdd2k top of 6.
        /// </summary>
        internal static MDD ConvertToEnabledRelation(MDD2K mdd2k, MDD2KNode mdd2Kroot, LevelsDescriptor<MDDNode, MDDFactory> lDescriptor)
        {
            if (lDescriptor.TopLevelNumber * 2 != mdd2k.LevelsDescriptor.TopLevelNumber)
                throw new ArgumentException();

            MDD ret = new MDD(lDescriptor);
                        
            Dictionary<MDD2KNode, MDDNode> nodesDic = new Dictionary<MDD2KNode,MDDNode>();
            // The terminals are mapped up front so that level-0 targets resolve in the dictionary
            // lookups below.
            nodesDic.Add(mdd2k.LevelsDescriptor.TerminalONE, ret.LevelsDescriptor.TerminalONE);
            nodesDic.Add(mdd2k.LevelsDescriptor.TerminalZERO, ret.LevelsDescriptor.TerminalZERO);

            // previousNodes[n] is the level-n node whose every edge leads to previousNodes[n-1],
            // ending at ONE; it accepts any value on each of the levels 1..n.
            MDDNode[] previousNodes = new MDDNode[lDescriptor.LevelCount];
            previousNodes[0] = lDescriptor.TerminalONE;

            for (int n = 1; n <= ret.LevelsDescriptor.TopLevelNumber; n++)
            {
                previousNodes[n] = ret.NewNode(n);
                
                for (int ii = 0; ii < lDescriptor.GetEdgeCount(n); ii++)
                    previousNodes[n][ii] = previousNodes[n - 1];

                previousNodes[n] = previousNodes[n].ContainerNative.CheckIn(previousNodes[n]);

                // Each node on level 2n becomes one level-n node. Its edge ii is the union of all
                // non-zero targets of the odd-level child nd[ii], each lifted to level n-1.
                foreach(MDD2KNode nd in mdd2k.NodesOnLevel(n * 2))
                {
                    MDDNode retND = ret.NewNode(n);

                    for (int ii = 0; ii < nd.EdgeCount; ii++)
                    {
                        MDDNode res = ret.ZeroNode(n - 1);

                        MDD2KNode aux = nd[ii];

                        for (int kk = 0; kk < aux.EdgeCount; kk++)
                        {
                            // A ONE target covers every lower value, so the edge becomes
                            // previousNodes[n-1] and the remaining targets are skipped.
                            if (aux[kk] == mdd2k.LevelsDescriptor.TerminalONE)
                            {
                                res = previousNodes[n - 1];
                                break;
                            }
                            if (aux[kk].IsZeroNode)
                            {
                                continue;
                            }

                            // Targets must be even-level nodes converted earlier, or the lookup
                            // throws KeyNotFoundException. Example with n = 3: res starts as the
                            // level-2 zero; a target mapped to X at level 1 is lifted to level 2
                            // and united in, and then a target mapped to Y at level 2 is united as
                            // it is.
                            res = ret.UnionNodeLocal(res, _OnLevel(res.LevelNumber, ret, nodesDic[aux[kk]]));
                        }

                        // Level-0 results are terminals, which are already checked in.
                        if(res.LevelNumber > 0 && !res.IsCheckedIn)
                            res = res.ContainerNative.CheckIn(res);

                        retND[ii] = res;
                    }

                    retND = retND.ContainerNative.CheckIn(retND);

                    // Guards that the node read from level 2n produced a level-n node.
                    if (nd.LevelNumber != retND.LevelNumber * 2)
                        throw new Exception();

                    nodesDic.Add(nd, retND);
                }
            }

            // A root below the top even level is lifted, so ret.Root always sits at the top level.
            if (mdd2Kroot.LevelNumber == ret.LevelsDescriptor.TopLevelNumber * 2)
                ret.Root = nodesDic[mdd2Kroot];
            else
                ret.Root = _OnLevel(ret.LevelsDescriptor.TopLevelNumber, ret, nodesDic[mdd2Kroot]);

            return ret;
        }

        /// <summary>
        /// Raises mddNode to the given level by stacking nodes whose every edge points to the node
        /// below, each checked in so repeated lifts share nodes. A node at level 1 raised to level
        /// 3 gets a level-2 wrapper and then a level-3 wrapper. A target level at or below the
        /// node's own level returns the node unchanged.
        /// </summary>
        private static MDDNode _OnLevel(int level, MDD ret, MDDNode mddNode)
        {
            if (level == mddNode.LevelNumber)
                return mddNode;

            MDDNode oldNode = mddNode;

            for (int n = mddNode.LevelNumber + 1; n <= level; n++)
            {
                MDDNode newNode = ret.NewNode(n);

                for (int ii = 0; ii < ret.LevelsDescriptor.GetEdgeCount(n); ii++)
                    newNode[ii] = oldNode;

                newNode = newNode.ContainerNative.CheckIn(newNode);
                oldNode = newNode;
            }                                    
            return oldNode;
        }

    }
}
