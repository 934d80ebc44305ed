/*
 * Extends MDD with operations whose behaviour depends on two level bounds: MinNonzero, Elapse and
 * ElimVan2 return levels at or below BaseLevelCount untouched, while GetMarkings and Inverse keep
 * the part at or below StateLevelCount and walk through the levels above it. MinNonzero and Elapse
 * work as a pair. MinNonzero finds the smallest non-zero edge index below each level's infiniteMap
 * boundary, and Elapse shifts those edges down by a given amount. The Union and Intersect
 * overrides accept operands on different levels. Each recursive operation memoizes by node Id in a
 * private dictionary that nothing in this class clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using System.Windows.Forms;
using MDDAnalysisComponent.Tracer;
using MDDAnalysisComponent.Tracer.Entries.Saturation;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;

namespace MDDAnalysisComponent.DecDiagPackage.TMDDPackage
{
    public class TMDD : MDD
    {
        public TMDD(LevelsDescriptor<MDDNode, MDDFactory> levelsDescriptor, int baseLevelCount, int stateLevelCount)
            : base(levelsDescriptor)
        {
            this.baseLevelCount = baseLevelCount;
            this.stateLevelCount = stateLevelCount;
            this.Root = null;

            // Assigns a static field through the type name, so the setting changes for every
            // MDDNode in the process, not only for this diagram.
            MDDNode.SZINTUGRAS_ENABLED = true;
        }

        private int baseLevelCount;
        public int BaseLevelCount { get { return baseLevelCount; } }

        private int stateLevelCount;
        public int StateLevelCount { get { return stateLevelCount; } }

        /// <summary>
        /// Memo of MinNonzero keyed by node Id. Nodes one level above the base return before the
        /// Add, so only higher nodes get stored.
        /// </summary>
        private Dictionary<int, int> minNonzeroCache = new Dictionary<int, int>();

        /// <summary>
        /// Returns the smallest edge index below infiniteMap[level] that leads to a non-zero child,
        /// taken over this node and all its non-zero descendants above the base levels, or
        /// int.MaxValue if there is none. Example: a node at level BaseLevelCount+2 with boundary
        /// 3, whose first non-zero edge is 2, starts with retVal 2. If the child on edge 2 has its
        /// first non-zero edge at 0, the result is 0.
        /// </summary>
        public int MinNonzero(MDDNode Ns)
        {
            if (minNonzeroCache.ContainsKey(Ns.Id))
            {
                return minNonzeroCache[Ns.Id];
            }

            int currentLevel = Ns.LevelNumber;
            int retVal = int.MaxValue;
            // Base levels yield int.MaxValue, which Math.Min in the parent then ignores.
            if (currentLevel <= this.BaseLevelCount)
            {
                return retVal;
            }

            for (int edge = 0; edge < Ns.EdgeCount && edge < this.infiniteMap[currentLevel]; edge++)
                if (!Ns[edge].IsZeroNode)
                {
                    retVal = edge;
                    break;
                }

            // The children here are base-level nodes and would only give int.MaxValue, so the
            // recursion is skipped.
            if (currentLevel - 1 == this.BaseLevelCount)
            {
                return retVal;
            }

            // Unlike the scan above, this loop also visits the boundary edge, because subtrees
            // under it still have finite edges of their own.
            for (int edge = 0; edge < Ns.EdgeCount; edge++)
                if (!Ns[edge].IsZeroNode)
                {
                    int temp = MinNonzero(Ns[edge]);
                    retVal = Math.Min(retVal, temp);
                }

            minNonzeroCache.Add(Ns.Id, retVal);
            return retVal;
        }

        /// <summary>
        /// Per-level edge index: indices below it are scanned by MinNonzero and shifted by Elapse,
        /// and the index itself is copied by Elapse unshifted. It is public and unset here, so it
        /// must be filled for every level above BaseLevelCount before either method runs.
        /// </summary>
        public Dictionary<int, int> infiniteMap;
        public Dictionary<int, ITimedEvent> reverseTransitionMap;

        /// <summary>
        /// Memo of Elapse keyed by node Id and shift amount together.
        /// </summary>
        private Dictionary<long, MDDNode> elapseCahce = new Dictionary<long, MDDNode>();
        /// <summary>
        /// Copies Ns so that every finite non-zero edge e moves to index e - b. The boundary edge
        /// keeps its index, and the same shift is applied at every level above the base. Example:
        /// boundary 3, non-zero edges 1, 2 and 3, and b = 1 give edges 0, 1 and 3. Every shifted
        /// index stays non-negative only when b is at most MinNonzero(Ns).
        /// </summary>
        public MDDNode Elapse(MDDNode Ns, int b)
        {
            // A zero shift would reproduce Ns, so Ns is returned without touching the cache.
            if (b == 0)
                return Ns;
  
            int currentLevel = Ns.LevelNumber;
            if (currentLevel <= this.BaseLevelCount)
            {
                return Ns;
            }

            // Id goes in the high 32 bits and b in the low 32, e.g. Id 5 and b 2 give
            // 0x0000000500000002.
            long key = (((long)Ns.Id) << 32) | b;
            if (elapseCahce.ContainsKey(key))
            {
                return elapseCahce[key];
            }

            MDDNode retVal = NewNode(currentLevel);
            int infEdge = infiniteMap[currentLevel];
            for (int edge = 0; edge < Ns.EdgeCount && edge < infEdge; edge++)
                if (!Ns[edge].IsZeroNode)
                {
                    retVal[edge - b] = Elapse(Ns[edge], b);
                }
            
            if (!Ns[infEdge].IsZeroNode)
                {
                    retVal[infEdge] = Elapse(Ns[infEdge], b);
                }

            // The cache stores the node returned by CheckInKill, not the unchecked one built
            // above.
            retVal = CheckInKill(currentLevel, retVal);

            elapseCahce.Add(key, retVal);

            return retVal;
        }

        private Dictionary<long, MDDNode> elimVanCache = new Dictionary<long, MDDNode>();
        /// <summary>
        /// Removes every path that takes edge 0 at any level above the base; the loop starts at 1,
        /// so edge 0 of the result stays unset. Example: a node with non-zero edges 0 and 2 yields
        /// a node with only edge 2, whose child is filtered the same way.
        /// </summary>
        public MDDNode ElimVan2(MDDNode Ns)
        {
            int currentLevel = Ns.LevelNumber;
            if (currentLevel <= this.BaseLevelCount)
            {
                return Ns;
            }

            long key = Ns.Id;
            if (elimVanCache.ContainsKey(key))
            {
                return elimVanCache[key];
            }

            MDDNode retVal = NewNode(currentLevel);

            for (int edge = 1; edge < Ns.EdgeCount; edge++)
                if (!Ns[edge].IsZeroNode)
                {
                    retVal[edge] = ElimVan2(Ns[edge]);
                }
        
            retVal = CheckInKill(currentLevel, retVal);

            elimVanCache.Add(key, retVal);

            return retVal;
        }

        private Dictionary<long, MDDNode> elimHackCache = new Dictionary<long, MDDNode>();

        /// <summary>
        /// Unions every node reachable from Ns at or below StateLevelCount, whatever upper-level
        /// path led to it, so the upper levels are projected away. If Ns is already at or below
        /// StateLevelCount, the result is the union of zero with Ns, i.e. Ns.
        /// </summary>
        public MDDNode GetMarkings(MDDNode Ns)
        {
            MDDNode temp = LevelsDescriptor.TerminalZERO;
            return RecGetMarkings(Ns, temp, new HashSet<MDDNode>());
        }

        private MDDNode RecGetMarkings(MDDNode Ns, MDDNode temp, HashSet<MDDNode> visited)
        {
            // Shared sub-nodes are walked and unioned only once per GetMarkings call, since the
            // set is created fresh for each call.
            if (visited.Contains(Ns))
            {
                return temp;
            }
            visited.Add(Ns);

            if (Ns.LevelNumber > this.StateLevelCount)
            {
                for (int edge = 0; edge < Ns.EdgeCount; edge++)
                    if (!Ns[edge].IsZeroNode)
                    {
                        temp = RecGetMarkings(Ns[edge], temp, visited);
                    }

                return temp;
            }
            else
            {
                return this.UnionNodeLocal(temp, Ns);
            }
        }

        /// <summary>
        /// After the swap, Np is the higher operand. A higher Np gets Nq unioned into each of its
        /// children, as if Nq ignored Np's level. Example: Np on level 3 and Nq on level 1 give a
        /// level-3 node whose edge i is Np[i] ∪ Nq. Both operands must be checked in, otherwise it
        /// throws.
        /// </summary>
        public override MDDNode UnionNodeLocal(MDDNode Np, MDDNode Nq)
        {
            if (!Np.IsCheckedIn || !Nq.IsCheckedIn)
                throw new Exception("Union on not checked nodes.");


            // A zero Np or identical operands need no traversal, and returning Nq covers both.
            if (Np.IsZeroNode || Np == Nq)
                return Nq;

            if (Nq.IsZeroNode)
                return Np;


            MDDNode temp;
            if (Nq.LevelNumber > Np.LevelNumber)
            {
                temp = Np;
                Np = Nq;
                Nq = temp;
            }

            if (Np == null)
            {
                return Nq;
            }

            if (Nq == null)
            {
                return Np;
            }


            int currentLevel = Np.LevelNumber;
            // Np is the higher operand, so both are on level 0 here; either being non-zero gives
            // TerminalONE.
            if (currentLevel == 0)
            {
                if (!Np.IsZeroNode || !Nq.IsZeroNode)
                    return LevelsDescriptor.TerminalONE;
                else
                    return LevelsDescriptor.TerminalZERO;
            }

            MDDNode retVal = GetFromCacheUNION(currentLevel, Np, Nq);
            if (retVal != null)
            {
                return retVal;
            }

            retVal = NewNode(currentLevel);
            if (Np.LevelNumber > Nq.LevelNumber)
            {
                for (int edge = 0; edge < Np.EdgeCount; edge++)
                {
                    retVal[edge] = UnionNodeLocal(Np[edge], Nq);
                }
            }
            else
            {
                // Same-level operands: running to the larger edge count covers every edge index
                // that either operand has.
                for (int edge = 0; edge < Math.Max(Np.EdgeCount, Nq.EdgeCount); edge++)
                {
                    retVal[edge] = UnionNodeLocal(Np[edge], Nq[edge]);
                }
            }
            retVal = CheckInKill(currentLevel, retVal);
            PutInCacheUNION(currentLevel, Np, Nq, retVal);
            return retVal;
        }

        /// <summary>
        /// Uses the same level handling as the union, with a higher Np intersecting each child with
        /// Nq. Results go into the cache that the caller supplies, keyed by both Ids, so how long
        /// the entries live is up to the caller.
        /// </summary>
        public override MDDNode IntersectNodeLocal(MDDNode Np, MDDNode Nq, Dictionary<SortedIdIdPair, MDDNode> cache)
        {
            MDDNode temp;
            if (Nq.LevelNumber > Np.LevelNumber)
            {
                temp = Np;
                Np = Nq;
                Nq = temp;
            }

            int currentLevel = Np.LevelNumber;
            if (currentLevel == 0)
            {
                // Terminals are compared with TerminalZERO by reference; any other pair of
                // terminals gives TerminalONE.
                if (Np != LevelsDescriptor.TerminalZERO && Nq != LevelsDescriptor.TerminalZERO)
                    return LevelsDescriptor.TerminalONE;
                else
                    return LevelsDescriptor.TerminalZERO;
            }

            // If either operand is its container's zero node, the whole result is that zero node.
            if (Np == Np.ContainerNative.ZeroNode)
                return Np;

            if (Nq == Nq.ContainerNative.ZeroNode)
                return Nq;

            MDDNode retVal;
            if (cache.TryGetValue(new SortedIdIdPair(Np.Id, Nq.Id), out retVal))
            {
                return retVal;
            }

            retVal = NewNode(currentLevel);
            if (Np.LevelNumber > Nq.LevelNumber)
            {
                for (int edge = 0; edge < Np.EdgeCount; edge++)
                {
                    retVal[edge] = IntersectNodeLocal(Np[edge], Nq, cache);
                }
            }
            else
            {
                for (int edge = 0; edge < Math.Max(Np.EdgeCount, Nq.EdgeCount); edge++)
                {
                    retVal[edge] = IntersectNodeLocal(Np[edge], Nq[edge], cache);
                }
            }

            retVal = CheckInKill(currentLevel, retVal);
            cache.Add(new SortedIdIdPair(Np.Id, Nq.Id), retVal);
            return retVal;
        }

        private Dictionary<long, MDDNode> inverseCache = new Dictionary<long, MDDNode>();
        /// <summary>
        /// GetMarkings first removes the levels above StateLevelCount, then Inverse2 complements
        /// what remains.
        /// </summary>
        public MDDNode Inverse(MDDNode Ns)
        {
            Ns = GetMarkings(Ns);
            return Inverse2(Ns);
        }

        /// <summary>
        /// A zero node becomes TerminalONE and a non-zero terminal becomes TerminalZERO, both
        /// before the cache lookup; other results are memoized by node Id.
        /// </summary>
        private MDDNode Inverse2(MDDNode Ns)
        {
            if (Ns.IsZeroNode)
                return LevelsDescriptor.TerminalONE;

            if (Ns.LevelNumber == 0)
                return LevelsDescriptor.TerminalZERO;

            long key = Ns.Id;
            if (inverseCache.ContainsKey(key))
            {
                return inverseCache[key];
            }

            MDDNode retVal;
            if (Ns.LevelNumber <= this.StateLevelCount)
            {
                retVal = NewNode(Ns.LevelNumber);
                // The bound comes from the level descriptor rather than Ns.EdgeCount and is
                // inclusive, so the complement covers the level's full value range and not only
                // the edges Ns was built with.
                for (int edge = 0; edge <= this.LevelsDescriptor.GetEdgeCount(Ns.LevelNumber); edge++)
                {
                    retVal[edge] = Inverse2(Ns[edge]);
                }
            }
            else
            {
                // Above StateLevelCount, no node is built on this level; the complements of the
                // non-zero children are unioned instead.
                retVal = this.levelsDescriptor.TerminalZERO;
                for (int edge = 0; edge < Ns.EdgeCount; edge++)
                {
                    if (!Ns[edge].IsZeroNode)
                        retVal = UnionNodeLocal(retVal, Inverse2(Ns[edge]));
                }
            }

            retVal = CheckInKill(retVal.LevelNumber, retVal);

            inverseCache.Add(key, retVal);

            return retVal;
        }
    }
}
