using System;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.TMDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.OperationData;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using static PetriNetBase.Distribution;

namespace MDDAnalysisComponent.Garvevex.Groups
{
    /// <summary>
    /// Timed variant of the P/T groups, the uncoloured twin of MDD2KColouredTimedGroups: above the
    /// place levels it puts one level per timed transition that is not deterministic (its clock).
    /// A P/T net has no variable levels, so MaxStateLevel is also the base level count.
    /// </summary>
    public class MDD2KUnColouredTimedGroups : MDD2KUnColouredGroups, ITimedGroups
    {
        public int MaxStateLevel { get { return maxStateLevel; } }

        private int maxStateLevel;

        private Dictionary<ITimedEvent, int> transitionMap = new Dictionary<ITimedEvent, int>();
        private Dictionary<int, ITimedEvent> reverseTransitionMap = new Dictionary<int, ITimedEvent>();
        private Dictionary<int, int> infiniteMap = new Dictionary<int, int>();

        public Dictionary<int, int> InfiniteMap { get { return infiniteMap; } }
        public Dictionary<int, ITimedEvent> ReverseTransitionMap { get { return reverseTransitionMap; } }
        public Dictionary<ITimedEvent, int> TransitionMap { get { return transitionMap; } }
        public HashSet<ITimedEvent> TimedEvents
        {
            get
            {
                HashSet<ITimedEvent> events = new HashSet<ITimedEvent>();
                foreach (ITimedEvent e in Events)
                {
                    events.Add(e);
                }
                return events;
            }
        }

        /// <summary>
        /// Every level decomposition ends in FromCode, so the clock levels always come after the
        /// place levels.
        /// </summary>
        internal override void FromCode(PetriNet pn)
        {
            base.FromCode(pn);
            CreateTransitionLevels(pn);
        }

        /// <summary>
        /// Only timed transitions that are not deterministic get a level; it has no places.
        /// </summary>
        private void CreateTransitionLevels(PetriNet pn)
        {
            maxStateLevel = groups.Count - 1;
            foreach (Transition transition in pn.GetTransitions())
            {
                if (transition.IsTimed && transition.Distrib.Type != DistributionType.Fix)
                {
                    UncolouredStatesDescriptor desc = new UncolouredStatesDescriptor(new HashSet<Place>());
                    MDD2KUnColouredGroup transLevel = new MDD2KUnColouredGroup(groups.Count, desc, this);
                    transLevel.LowerGroupNative = groups.Last();
                    groups.Add(transLevel);
                }
            }
        }

        /// <summary>
        /// One event per transition with one event group over its place levels; a timed event
        /// that is not deterministic gets its clock level and a group there. Untimed events below
        /// the highest deterministic event are raised to its top, so they can be built with the
        /// priority filter over its levels.
        /// </summary>
        public override void CreateEvents()
        {
            Dictionary<Transition, UnColoured2KTimedEvent> events = new Dictionary<Transition, UnColoured2KTimedEvent>();
            for (int i = 1; i <= MaxStateLevel; i++)
            {
                foreach (Transition transition in GetGroup(i).Transitions)
                {
                    UnColoured2KTimedEvent singleEvent;
                    if (!events.TryGetValue(transition, out singleEvent))
                    {
                        singleEvent = new UnColoured2KTimedEvent(transition);
                        events.Add(transition, singleEvent);
                    }
                    singleEvent.AffectsLevel(i);
                }
            }

            MDD2KNode terminalZero = Mdd2K.LevelsDescriptor.TerminalZERO;
            int cLevel = TimedReachabilityData.BaseLevelCount;
            int maxTop = 0;
            foreach (UnColoured2KTimedEvent e in events.Values)
            {
                MakeEventGroup(e, e.AffectedLevels.ToList(), terminalZero);
                if (e.IsTimed && e.Distribution.Type != DistributionType.Fix)
                {
                    cLevel++;
                    e.AffectsLevel(cLevel);
                    transitionMap.Add(e, cLevel);
                    reverseTransitionMap.Add(cLevel, e);

                    if (e.Distribution.Type == DistributionType.Exponential)
                    {
                        infiniteMap.Add(cLevel, (int)e.Distribution.GetParam(2) + 1);
                    }
                    else if (e.Distribution.Type == DistributionType.Immediate)
                    {
                        infiniteMap.Add(cLevel, 2);
                    }
                    else
                    {
                        throw new Exception("Invalid distribution type");
                    }
                    MakeEventGroup(e, new List<int>() { cLevel }, terminalZero);
                }
                if (e.IsTimed)
                {
                    if (e.Distribution.Type == DistributionType.Fix)
                    {
                        maxTop = Math.Max(maxTop, e.Top);
                    }
                    AddEvent(e.Top, e);
                }
            }
            foreach (UnColoured2KTimedEvent e in events.Values)
            {
                if (!e.IsTimed)
                {
                    if (e.Top < maxTop)
                    {
                        e.AffectsLevel(maxTop);
                    }
                    AddEvent(e.Top, e);
                }
            }

            for (int i = 1; i < GroupCount; i++)
            {
                foreach (Abstract2KEvent e in GetEvents(i))
                {
                    e.Init(terminalZero);
                    e.Build(Mdd2K);
                    GetGroup(i).Events.Add(e);
                }
            }
        }

        private void MakeEventGroup(UnColoured2KTimedEvent e, List<int> levels, MDD2KNode terminalZero)
        {
            UnColouredTimedEventGroup eventGroup = new UnColouredTimedEventGroup(e, terminalZero, levels);
            foreach (int level in levels)
            {
                GetGroup(level).AddAffectedEventGroup(eventGroup);
            }
            e.AddEventGroup(eventGroup);
        }

        /// <summary>
        /// Clock levels get their relation at once (the clock goes from 0 to its infinite value,
        /// the event is enabled whatever the clock); every other confirmation also rebuilds the
        /// priority filter.
        /// </summary>
        public override void Confirm(int levelNumber, int state)
        {
            if (levelNumber > MaxStateLevel)
            {
                ConfirmTransitionLevel(levelNumber);
            }
            else
            {
                base.Confirm(levelNumber, state);
                HandlePriority();
            }
        }

        private void ConfirmTransitionLevel(int levelNumber)
        {
            foreach (UnColouredTimedEventGroup eventGroup in GetGroup(levelNumber).AffectedEventGroups)
            {
                if (eventGroup.Root.IsZeroNode)
                {
                    MDD2KNode currNode = mdd2K.LevelsDescriptor.TerminalONE;
                    int m = transitionMap[eventGroup.TimedEvent];

                    MDD2KNode temp = mdd2K.NewNode(m * 2 - 1);
                    temp[infiniteMap[m]] = currNode;
                    currNode = temp.ContainerNative.CheckInKill(temp);

                    temp = mdd2K.NewNode(m * 2);
                    temp[0] = currNode;
                    currNode = temp.ContainerNative.CheckInKill(temp);

                    eventGroup.Root = currNode;
                    eventGroup.EnableRoot = TimedReachabilityData.tmdd.LevelsDescriptor.TerminalONE;

                    eventGroup.PNEvent.Build(Mdd2K);
                }
            }
        }

        /// <summary>
        /// Untimed events are rebuilt against the markings where a deterministic timed event is
        /// enabled, which gives the deterministic ones priority over them.
        /// </summary>
        private void HandlePriority()
        {
            TMDD tmdd2K = TimedReachabilityData.tmdd;
            MDDNode prevdiagram = tmdd2K.LevelsDescriptor.TerminalZERO;
            for (int levelNumber = 1; levelNumber <= MaxStateLevel; levelNumber++)
            {
                foreach (UnColoured2KTimedEvent e in GetGroup(levelNumber).Events)
                {
                    if (e.IsTimed && e.Distribution.Type == DistributionType.Fix)
                    {
                        prevdiagram = tmdd2K.UnionNodeLocal(prevdiagram, e.EnableRoot);
                    }
                }
            }

            for (int levelNumber = 1; levelNumber <= MaxStateLevel; levelNumber++)
            {
                foreach (UnColoured2KTimedEvent e in GetGroup(levelNumber).Events)
                {
                    if (!e.IsTimed)
                    {
                        e.BuildWithPriority(prevdiagram, Mdd2K);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the firing to the relation, and the old local states (lowest level first) to the
        /// group's enable diagram in the timed diagram.
        /// </summary>
        protected override void AddANewStateTo2KMDD(AbstractEventGroup eventGroup, IList<LevelStateIDPair> oldState)
        {
            base.AddANewStateTo2KMDD(eventGroup, oldState);

            UnColouredTimedEventGroup timedEventGroup = (UnColouredTimedEventGroup)eventGroup;
            TMDD tmdd2K = TimedReachabilityData.tmdd;
            MDDNode cOutputState = tmdd2K.LevelsDescriptor.TerminalONE;
            foreach (LevelStateIDPair pair in oldState)
            {
                MDDNode temp = tmdd2K.NewNode(pair.Level);
                temp[pair.LocalStateID] = cOutputState;
                cOutputState = temp.ContainerNative.CheckInKill(temp);
            }
            timedEventGroup.EnableRoot = timedEventGroup.EnableRoot == null
                ? cOutputState
                : tmdd2K.UnionNodeLocal(timedEventGroup.EnableRoot, cOutputState);
        }
    }
}
