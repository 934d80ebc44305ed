using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.TMDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.OperationData;

namespace MDDAnalysisComponent.Garvevex
{
    /// <summary>
    /// Event whose next-state relation is a 2K decision diagram. The relation is the intersection
    /// of the relations of its event groups; levels the event does not affect are skipped, which
    /// means identity. Top and Bot are the highest and lowest affected level.
    /// </summary>
    public abstract class Abstract2KEvent : AbstractEvent
    {
        /// <summary>
        /// The root of the next-state relation, on level 2 * Top (or lower while it is empty).
        /// </summary>
        protected MDD2KNode root;

        /// <summary>
        /// Affected levels in increasing order.
        /// </summary>
        private List<int> affectedLevels = new List<int>();

        private List<AbstractEventGroup> eventGroups = new List<AbstractEventGroup>();

        public Abstract2KEvent()
        {
        }

        public Abstract2KEvent(MDD2KNode nextStateRoot)
        {
            this.root = nextStateRoot;
        }

        /// <summary>
        /// Sets the relation before the first Build.
        /// </summary>
        public void Init(MDD2KNode nextStateRoot)
        {
            this.root = nextStateRoot;
        }

        public virtual MDD2KNode Root
        {
            get { return root; }
        }

        public List<int> AffectedLevels
        {
            get { return affectedLevels; }
        }

        public override int Top
        {
            get { return affectedLevels.Count == 0 ? 0 : affectedLevels[affectedLevels.Count - 1]; }
        }

        public override int Bot
        {
            get { return affectedLevels.Count == 0 ? 0 : affectedLevels[0]; }
        }

        public virtual bool isTimed
        {
            get { return false; }
        }

        /// <summary>
        /// Set when an LTL event wraps this one; the wrapper is fired instead.
        /// </summary>
        public virtual bool IsWrapped { get; set; }

        /// <summary>
        /// Marks a level as affected; a level given twice is kept once.
        /// </summary>
        public virtual void AffectsLevel(int levelNr)
        {
            int index = affectedLevels.BinarySearch(levelNr);
            if (index < 0)
            {
                affectedLevels.Insert(~index, levelNr);
            }
        }

        public virtual List<AbstractEventGroup> EventGroups
        {
            get { return eventGroups; }
        }

        public virtual void AddEventGroup(AbstractEventGroup eventGroup)
        {
            eventGroups.Add(eventGroup);
        }

        /// <summary>
        /// Rebuilds the relation as the intersection of the event groups' relations.
        /// </summary>
        public virtual void Build(MDD2K mdd2K)
        {
            MDD2KNode newRoot = null;
            foreach (AbstractEventGroup eventGroup in EventGroups)
            {
                newRoot = newRoot == null ? eventGroup.Root : mdd2K.IntersectNodeLocal(newRoot, eventGroup.Root);
            }
            SetRoot(newRoot ?? root);
        }

        /// <summary>
        /// Timed reachability: builds the event and then keeps only the firings from markings
        /// outside prevdiagram (where an event of priority is enabled).
        /// </summary>
        public void BuildWithPriority(MDDNode prevdiagram, MDD2K mdd2K)
        {
            Build(mdd2K);
            if (root != null)
            {
                MDDNode allowed = TimedReachabilityData.tmdd.Inverse(prevdiagram);
                SetRoot(mdd2K.IntersectNodeLocal(root, mdd2K.ConvertFromMDD(allowed, new Dictionary<MDDNode, MDD2KNode>())));
            }
        }

        /// <summary>
        /// Timed reachability: the markings where every one of the timed event groups is enabled.
        /// A group that has found no enabling state yet leaves the event disabled everywhere.
        /// </summary>
        protected static MDDNode EnableRootOf(IEnumerable<AbstractEventGroup> eventGroups)
        {
            TMDD tmdd = TimedReachabilityData.tmdd;
            MDDNode enabled = tmdd.LevelsDescriptor.TerminalONE;
            foreach (ITimedEventGroup eventGroup in eventGroups)
            {
                if (eventGroup.EnableRoot == null)
                {
                    return tmdd.LevelsDescriptor.TerminalZERO;
                }
                enabled = tmdd.IntersectNodeLocal(enabled, eventGroup.EnableRoot);
            }
            return enabled;
        }

        /// <summary>
        /// Replaces the relation; the new root is kept alive, the old one released.
        /// </summary>
        protected void SetRoot(MDD2KNode newRoot)
        {
            if (newRoot == root)
            { return; }
            if (root != null)
            { root.DecRef(); }
            root = newRoot;
            if (root != null)
            { root.IncRef(); }
        }
    }
}
