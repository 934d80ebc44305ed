/*
 * Stores the nodes of one MDD2K level, hashing them so that equal nodes are kept once, and runs
 * recursive union and intersection on node pairs whose higher operand lives here, memoizing
 * results per pair of node Ids. Each node's preset edge count comes from StatesCount, which reads
 * the MDD2KLevelsDescriptor at state level (L+1)/2, so the descriptor must be set before nodes are
 * made above level 0. Every recursive result is checked into its own level's container through
 * CheckInKill, and the caches stay filled until MDD2K clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.Common;

namespace MDDAnalysisComponent.DecDiagPackage.MDD2KPackage
{
    public class MDD2KLevelNodeContainer : LevelNodeContainer<MDD2KNode, MDD2KFactory>
    {
        /// <summary>
        /// Must be set, through Initialize or the LevelsDescriptor property, before StatesCount or
        /// NewNode runs on a level above 0.
        /// </summary>
        MDD2KLevelsDescriptor levelsDescriptor;

        /// <summary>
        /// Keyed by the Ids of both operands; an entry lives until ClearUnionCache or
        /// ClearIntersectionCache runs.
        /// </summary>
        protected Dictionary<SortedIdIdPair, MDD2KNode> unionCache = new Dictionary<SortedIdIdPair, MDD2KNode>();
        protected Dictionary<SortedIdIdPair, MDD2KNode> intersectionCache = new Dictionary<SortedIdIdPair, MDD2KNode>();

        public MDD2KLevelNodeContainer(int levelNumber, MDD2KLevelNodeContainer lowerContainer, MDD2KLevelsDescriptor levelsDescriptor, MDD2K parentDD)
            : base()
        {
            this.Initialize(levelNumber, lowerContainer, levelsDescriptor, parentDD);
        }

        public MDD2KLevelNodeContainer()
            : base()
        { }

        public int StatesCount
        {
            get {
                    // Levels 1 and 2 map to state level 1, and levels 3 and 4 to state level 2,
                    // because (L+1)/2 rounds down: (3+1)/2 = 2 and (4+1)/2 = 2. Level 0 and levels
                    // at or above LevelCount get no preset edges.
                    if (this.LevelNumber == 0)
                        return 0;

                if (this.LevelNumber >= this.levelsDescriptor.LevelCount)
                    return 0;

                return this.levelsDescriptor.GetEdgeCount((this.LevelNumber + 1) / 2);
            }
        }

        public MDD2K ParentDecDiagNative
        {
            get { return (MDD2K)this.ParentDecDiag; }
        }

        public MDD2KLevelsDescriptor LevelsDescriptor
        {
            get { return this.levelsDescriptor; }
            set { this.levelsDescriptor = value; }
        }

        public override MDD2KNode CheckIn(MDD2KNode Nu)
        {
            MDD2KNode val;
            // An equal node that is already stored wins, and Nu is not added, so callers must
            // continue with the returned node.
            if (this.nodes.TryGetValue(Nu, out val))
            {
                return val;
            }
            else
            {
                this.AddNode(Nu);
                return Nu;
            }
        }

        internal override void MakeInitialNodes()
        {
            // Each level reuses the zero node of the level below, so all levels share one ZERO;
            // LowerContainer must be set first.
            this.zeroNode = this.LowerContainer.ZeroNode;
        }

        public override MDD2KNode NewNode()
        {
            // The new node is not checked in. Edges 0..StatesCount-1 point to the lower zero node,
            // so any edge left unset reads as empty.
            MDD2KNode retNode = MDD2KNode.GetInstance(this, false);

            if (this.LowerContainer != null)
            {
                for (int n = 0; n < this.StatesCount; n++)
                {
                    retNode[n] = this.LowerContainer.ZeroNode;
                }
            }
            else
            {
                // Only level 0 may lack a lower container.
                if (this.LevelNumber != 0)
                    throw new Exception("LowerLevel");
            }

            return retNode;
        }

        /// <summary>
        /// Node factory method: not supported for MDD2K nodes.
        /// </summary>
        public override MDD2KNode NewNode<T>(T extra)
        {
            throw new NotSupportedException();
        }

        public MDD2KNode UnionNodeLocal(MDD2KNode p, MDD2KNode q)
        {
            MDD2KNode res = this.DoUnionNodeLocal(p, q);
            return res;
        }

        /// <summary>
        /// Union operation implemented as UnionNodes but operation applied only on the current container.
        /// First node must have same or higher LevelNumber as the second one.
        /// This MDD2KLevelNodeContainer object belongs to the first node, and to the all its successors.
        /// </summary>
        /// <param name="p">First node to operate on.</param>
        /// <param name="q">Second node to operate on.</param>
        /// <returns>The result, union of two nodes.</returns>
        private MDD2KNode DoUnionNodeLocal(MDD2KNode p, MDD2KNode q)
        {
            if (!p.IsCheckedIn || !q.IsCheckedIn)
            {
                throw new Exception("Union on not checked nodes.");
            }

            // Zero is the identity of union, and equal operands need no work; both cases return
            // before any cache lookup.
            if (p.IsZeroNode || p == q) // ako je jedan od argumenata 0, vracam drugi argument
            {
                return q;
            }
            else if (q.IsZeroNode)
            {
                return p;
            }

            MDD2KNode tmp;

            // Make sure that first node has higher LevelNumber.
            if (q.LevelNumber > p.LevelNumber)
            {
                tmp = p;
                p = q;
                q = tmp;
            }

            // The lookup happens after the swap, so the higher node is always the first part of
            // the key.
            MDD2KNode res = this.GetFromUnionCache(p, q);
            if (res != null)
            {
                return res;
            }

            // The result node lives in p's container, the higher level.
            MDD2KNode ret = MDD2KNode.GetInstance(p.ContainerNative, false);
            // p is higher than q: each child of p is copied, and q is merged either into the child
            // itself or, when the child is exactly one level below p, into that child's own edge
            // n. Example: p at level 4 with p[2] at level 3 gives ret[2] as a copy of p[2] whose
            // edge 2 is p[2][2] united with q.
            if (p.LevelNumber > q.LevelNumber) // ako je p one-step greater, moram granu od p da spojim sa q
            {
                for (int n = 0; n < p.EdgeCount; n++)
                {
                    ret[n] = p[n].MakeCopyOf();

                    if (!p[n].IsZeroNode)
                    {
                        if (p.LevelNumber - p[n].LevelNumber == 1)
                            ret[n][n] = this.DoUnionNodeLocal(p[n][n], q);
                        else
                            ret[n] = this.DoUnionNodeLocal(p[n], q);
                    }
                    else
                    {
                        // No need to union this Node
                        ret[n] = q;
                    }

                    // CheckInKill stores the node in its own level's container, and the node it
                    // returns replaces the copy.
                    ret[n] = ret[n].ContainerNative.CheckInKill(ret[n]);
                }
            }
            else // u suprotnom moram Union za svaku granu
            {
                // At the same level, edges are combined one by one, choosing by whether each child
                // is exactly one level below its parent; when only one side's child is, a copy of
                // it gets the other child merged into its edge n.
                for (int n = 0; n < Math.Max(p.EdgeCount, q.EdgeCount); n++)
                {
                    if (p.LevelNumber - p[n].LevelNumber == 1 && q.LevelNumber - q[n].LevelNumber == 1)
                    {
                        ret[n] = p[n].ContainerNative.NewNode();

                        // The fresh node from p[n]'s container takes the union of both children's
                        // edges, up to the largest of their edge counts and states counts.
                        for (int ii = 0; ii < Math.Max(Math.Max(p.ContainerNative.StatesCount, p[n].EdgeCount), Math.Max(q.ContainerNative.StatesCount, q[n].EdgeCount)); ii++)
                            ret[n][ii] = this.DoUnionNodeLocal(p[n][ii], q[n][ii]);
                    }
                    else if (p.LevelNumber - p[n].LevelNumber == 1 && !(q.LevelNumber - q[n].LevelNumber == 1))
                    {
                        ret[n] = p[n].MakeCopyOf();
                        ret[n][n] = this.DoUnionNodeLocal(ret[n][n], q[n]);
                    }
                    else if (!(p.LevelNumber - p[n].LevelNumber == 1) && q.LevelNumber - q[n].LevelNumber == 1)
                    {
                        ret[n] = q[n].MakeCopyOf();
                        ret[n][n] = this.DoUnionNodeLocal(ret[n][n], p[n]);
                    }
                    else
                    {
                        ret[n] = this.DoUnionNodeLocal(p[n], q[n]);
                    }
                    ret[n] = ret[n].ContainerNative.CheckInKill(ret[n]);
                }
            }

            ret = ret.ContainerNative.CheckInKill(ret);

            // Cached under the swapped pair, which matches the lookup above.
            this.PutInUnionCache(p, q, ret);

            return ret;
        }

        public MDD2KNode IntersectNodeLocal(MDD2KNode p, MDD2KNode q)
        {
            MDD2KNode res = this.DoIntersectNodeLocal(p, q);
            return res;
        }

        /// <summary>
        /// Intersect operation implemented as IntersectNodes but operation applied only on the current container.
        /// First node must have same or higher LevelNumber as the second one.
        /// This MDD2KLevelNodeContainer object belongs to the first node, and to the all its successors.
        /// </summary>
        /// <param name="p">First node to operate on.</param>
        /// <param name="q">Second node to operate on.</param>
        /// <returns>The result, intersection of two nodes.</returns>
        private MDD2KNode DoIntersectNodeLocal(MDD2KNode p, MDD2KNode q)
        {
            if (!p.IsCheckedIn || !q.IsCheckedIn)
            {
                throw new Exception("Intersection on not checked nodes.");
            }

            // ZERO absorbs, a non-zero level-0 node (ONE) is the identity, and equal operands
            // return themselves; none of these cases touches the cache.
            if (p.IsZeroNode)
            {
                return p;
            }
            else if (q.IsZeroNode)
            {
                return q;
            }

            if ((p.LevelNumber == 0 && !p.IsZeroNode) || (p == q))
            {
                return q;
            }
            else if (q.LevelNumber == 0 && !q.IsZeroNode)
            {
                return p;
            }

            MDD2KNode tmp;

            // Make sure that first node has higher LevelNumber.
            if (q.LevelNumber > p.LevelNumber)
            {
                tmp = p;
                p = q;
                q = tmp;
            }

            MDD2KNode res = this.GetFromIntersectionCache(p, q);
            if (res != null)
            {
                return res;
            }

            MDD2KNode ret = MDD2KNode.GetInstance(p.ContainerNative, false);
            // The number of edges visited is the larger of p's edge count and its level's states
            // count.
            int minEdgeCount = Math.Max(p.EdgeCount, p.ContainerNative.StatesCount);

            // When p is higher, q is intersected whole with each child of p; at equal levels the
            // children are paired edge by edge.
            if (p.LevelNumber > q.LevelNumber)
            {
                for (int n = 0; n < minEdgeCount; n++)
                {
                    ret[n] = this.DoIntersectNodeLocal(p[n], q);
                }
            }
            else
            {
                for (int n = 0; n < minEdgeCount; n++)
                {
                    ret[n] = this.DoIntersectNodeLocal(p[n], q[n]);
                }
            }

            ret = ret.ContainerNative.CheckInKill(ret);

            if (res == null)
            {
                this.PutInIntersectionCache(p, q, ret);
            }

            if (res != null && !res.Equals(ret))
                throw new Exception("Wrong value from cache.");

            return ret;
        }

        #region Caches

        internal void PutInUnionCache(MDD2KNode node1, MDD2KNode node2, MDD2KNode result)
        {
            // Dictionary.Add throws on an existing key; the callers put a result only after a
            // lookup for that pair missed.
            this.unionCache.Add(new SortedIdIdPair(node1.Id, node2.Id), result);
        }

        internal MDD2KNode GetFromUnionCache(MDD2KNode node1, MDD2KNode node2)
        {
            SortedIdIdPair par = new SortedIdIdPair(node1.Id, node2.Id);
            MDD2KNode res;

            if (this.unionCache.TryGetValue(par, out res))
                return res;
            else
                return null;
        }

        internal void PutInIntersectionCache(MDD2KNode node1, MDD2KNode node2, MDD2KNode result)
        {
            this.intersectionCache.Add(new SortedIdIdPair(node1.Id, node2.Id), result);
        }

        internal MDD2KNode GetFromIntersectionCache(MDD2KNode node1, MDD2KNode node2)
        {
            SortedIdIdPair par = new SortedIdIdPair(node1.Id, node2.Id);
            MDD2KNode res;

            if (this.intersectionCache.TryGetValue(par, out res))
                return res;
            else
                return null;
        }

        internal void ClearUnionCache()
        {
            this.unionCache.Clear();
        }

        internal void ClearIntersectionCache()
        {
            this.intersectionCache.Clear();
        }

        #endregion Caches

        /// <summary>
        /// Sets the descriptor and then runs the base three-argument Initialize; InsertLevel and
        /// CreateZeroLevel call the base overload directly, and InsertLevel sets the descriptor
        /// through the property.
        /// </summary>
        public void Initialize(int levelNumber, MDD2KLevelNodeContainer lowerContainer, MDD2KLevelsDescriptor levelsDescriptor, MDD2K parentDD)
        {
            this.levelsDescriptor = levelsDescriptor;
            this.Initialize(levelNumber, lowerContainer, parentDD);
        }
    }
}
