/*
 * Base for groups that test a 2K decision diagram against an ordinary decision diagram node, where
 * group level L owns 2K levels 2L and 2L−1. IsEnabled walks both diagrams together and hands each
 * child pair to the lower group in the chain. It stores each answer under a long key combined from
 * both nodes. A second cache holds fire results, which callers read with GetFromCacheFire and
 * store with PutInCacheFIRE. Edge count changes arrive through the observer interface and are
 * passed on to the parent's level descriptor.
 */
using System.Runtime.CompilerServices;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using MDDAnalysisComponent.Common;
using System.Collections.Generic;
using PetriNetBase;

namespace MDDAnalysisComponent.Garvevex.Group
{
    public abstract class MDD2KGroup : GroupWithPlaces, IEdgeCountObserver
    {
        /// <summary>
        /// the parent
        /// </summary>
        protected MDD2KGroups parent;
        /// <summary>
        /// the list of events j
        /// </summary>
        List<Abstract2KEvent> events = new List<Abstract2KEvent>();
        /// <summary>
        /// MDDNode,long -> MDDNode
        /// </summary>
        protected Dictionary<long, MDDNode> fireCache = new Dictionary<long, MDDNode>();
        /// <summary>
        /// Maps the combined key of an MDD node and a 2K node to the cached IsEnabled answer for
        /// that pair.
        /// </summary>
        protected Dictionary<long, bool> isEnabledCache = new Dictionary<long, bool>();
        private HashSet<Transition> transitionsCache;

        public MDD2KGroup(int levelNumber, IStatesDescriptor statesDescriptor, MDD2KGroups parent)
            : base(levelNumber, statesDescriptor)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Next group down the chain. When it is null, this is the lowest group, and any non-zero
        /// 2K child counts as enabled.
        /// </summary>
        protected MDD2KGroup lowerGroupNative;

        /// <summary>
        /// The lower group Native.
        /// </summary>
        public MDD2KGroup LowerGroupNative
        {
            get
            {
                return lowerGroupNative;
            }
            set
            {
                // The setter keeps the typed field and the base LowerGroup pointing at the same
                // group.
                this.lowerGroupNative = value;
                this.LowerGroup = value;
            }
        }

        /// <summary>
        /// gets the events
        /// </summary>
        public List<Abstract2KEvent> Events
        {
            get
            {
                return events;
            }
        }

        /// <summary>
        /// Tests whether the state N and transition p are enabled are not.
        /// </summary>
        /// <param name="p">the transition</param>
        /// <param name="N">the state</param>
        /// <returns></returns>
        public bool IsEnabled(MDDNode p, MDD2KNode N)
        {
            // A null 2K node stands for no state, so nothing is enabled.
            if (N == null)
            { return false; }
            // A non-zero node at level 0 is the terminal one. The answer then depends only on
            // whether p is non-zero.
            if (N.LevelNumber == 0 && !N.IsZeroNode)
            { return !p.IsZeroNode; }
            if (N.IsZeroNode || p.IsZeroNode)
            { return false; }

            bool isEnabled = false;
            // The lookup comes after the terminal and zero checks, so those nodes never reach the
            // cache.
            if (this.isEnabledCache.TryGetValue(MDD2KGroup.CombineNodeAsKeys(p, N), out isEnabled))
            { return isEnabled; }

            isEnabled = false;
            // N lies below this group's two levels, meaning the diagram skips them. Each non-zero
            // child of p is therefore tested against the same N one group lower.
            if (N.LevelNumber < LevelNumber * 2)
            {
                for (int i = 0; i < p.EdgeCount; i++)
                {
                    if (!p[i].IsZeroNode && (lowerGroupNative == null || lowerGroupNative.IsEnabled(p[i], N)))
                    { isEnabled = true; break; }
                }
            }
            else
            {
                // N sits at level 2L, so its child i is taken and, when that child sits at 2L−1,
                // its own children are walked. Example: with LevelNumber 2 and N at level 4, an Ni
                // at level 3 has its children checked, while an Ni at level 2 is passed down
                // unchanged.
                for (int i = 0; i < p.EdgeCount; i++)
                {
                    if (!p[i].IsZeroNode)
                    {
                        MDD2KNode Ni = N[i];
                        for (int j = 0; j < Ni.EdgeCount; j++)
                        {
                            MDD2KNode NiTmp;
                            if (Ni.LevelNumber + 1 == N.LevelNumber)
                            {
                                NiTmp = Ni[j];
                            }
                            else
                            {
                                NiTmp = Ni;
                            }

                            if (!NiTmp.IsZeroNode)
                            {
                                if (lowerGroupNative == null)
                                {
                                    isEnabled = true;
                                    // This break leaves only the inner loop. The outer loop
                                    // continues, but the flag stays true.
                                    break;
                                }

                                if (lowerGroupNative.IsEnabled(p[i], NiTmp))
                                {
                                    isEnabled = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Dictionary.Add throws on a duplicate key. The TryGetValue miss above makes this the
            // first entry for p and N in this group.
            PutInIsEnabledCache(p, N, isEnabled);

            return isEnabled;
        }

        internal MDDNode GetFromCacheFire(MDDNode Nq, AbstractNode N)
        {
            MDDNode value;
            if (this.fireCache.TryGetValue(MDD2KGroup.CombineNodeAsKeys(Nq, N), out value))
            { return value; }
            return null;
        }


        internal void PutInCacheFIRE(MDDNode Nq, AbstractNode N, MDDNode Ns)
        {
            long key = MDD2KGroup.CombineNodeAsKeys(Nq, N);
            // Add throws if the key is already present, so callers check GetFromCacheFire first.
            fireCache.Add(key, Ns);
        }

        protected void PutInIsEnabledCache(MDDNode p, MDD2KNode N, bool a)
        {
            long key = MDD2KGroup.CombineNodeAsKeys(p, N);
            this.isEnabledCache.Add(key, a);
        }

        public static long CombineNodeAsKeys(MDDNode node1, AbstractNode node2)
        {
            // Both caches use this key, which packs the two nodes into one long through MDDHelper.
            return MDDHelper.CombineTwoIdToOneValue(node1, node2);
        }

        public void SetEdgeCount(int edgeCount)
        {
            // Observer callback: passes the new edge count for this group's level to the parent's
            // level descriptor.
            parent.LevelDescriptor.SetEdgeCount(this.LevelNumber, edgeCount);
        }

        #region CacheClear
        internal void ClearFireCache()
        {
            fireCache.Clear();
        }

        /// <summary>
        /// The lazy coloured group overrides this to clear its next-state cache as well.
        /// </summary>
        internal virtual void ClearEnabledCache()
        {
            this.isEnabledCache.Clear();
        }
        #endregion
    }
}
