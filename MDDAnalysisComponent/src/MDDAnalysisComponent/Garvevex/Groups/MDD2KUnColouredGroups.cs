using System;
using System.Collections.Generic;
using System.Linq;
using AdjacencyAnalysisModule;
using PetriNetBase;
using PetriNetBase.CPN;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

namespace MDDAnalysisComponent.Garvevex.Groups
{
    /// <summary>
    /// Groups of a P/T net, the uncoloured counterpart of MDD2KColouredGroups. Level 0 of the
    /// groups list is a null slot, so real groups are numbered from 1.
    /// </summary>
    public class MDD2KUnColouredGroups : MDD2KGroups, IUncolouredGroups, IGroupFactory
    {
        public override int GroupCount { get { return groups.Count; } }

        public override int TopGroupNumber { get { return groups.Count - 1; } }

        protected IList<MDD2KUnColouredGroup> groups = new List<MDD2KUnColouredGroup>();

        public MDD2KUnColouredGroups(IGroupFactory groupFactory = null)
        {
            groups.Add(null);
            // With no factory given, this object creates its own groups.
            GroupFactory = groupFactory ?? this;
        }

        public MDD2KUnColouredGroup GetGroup(int level)
        {
            return groups[level];
        }

        public IUncolouredGroup GetUncolouredGroup(int groupNumber)
        {
            return groups[groupNumber];
        }

        public override IGroup GetAbstractGroup(int groupNumber)
        {
            return groups[groupNumber];
        }

        public override MDD2KGroup GetMDD2KGroup(int groupNumber)
        {
            return groups[groupNumber];
        }

        /// <summary>
        /// Each pair is (group number, local state id).
        /// </summary>
        protected void RestoreState(IList<LevelStateIDPair> localStatesOnLevels)
        {
            foreach (LevelStateIDPair item in localStatesOnLevels)
            {
                GetGroup(item.Level).RestoreState(item.LocalStateID);
            }
        }

        /// <summary>
        /// One event per transition, affecting every group that holds one of its places, with one
        /// event group over all those levels; filed under its top level.
        /// </summary>
        public override void CreateEvents()
        {
            Dictionary<Transition, UnColoured2KEvent> unColoured2KEvents = new Dictionary<Transition, UnColoured2KEvent>();

            for (int groupNumber = 1; groupNumber < GroupCount; groupNumber++)
            {
                foreach (Transition trans in GetGroup(groupNumber).Transitions)
                {
                    UnColoured2KEvent evnt;
                    if (!unColoured2KEvents.TryGetValue(trans, out evnt))
                    {
                        evnt = new UnColoured2KEvent(trans);
                        unColoured2KEvents.Add(trans, evnt);
                    }
                    evnt.AffectsLevel(groupNumber);
                }
            }

            MDD2KNode terminalZERO = this.Mdd2K.LevelsDescriptor.TerminalZERO;
            foreach (UnColoured2KEvent evnt in unColoured2KEvents.Values)
            {
                UnColouredEventGroup evntGroup = new UnColouredEventGroup(evnt, terminalZERO, evnt.AffectedLevels);
                foreach (int levelIndex in evnt.AffectedLevels)
                {
                    GetGroup(levelIndex).AddAffectedEventGroup(evntGroup);
                }
                evnt.AddEventGroup(evntGroup);
                this.AddEvent(evnt.Top, evnt);
            }

            for (int level = 1; level < GroupCount; level++)
            {
                foreach (Abstract2KEvent item in GetEvents(level))
                {
                    item.Init(terminalZERO);
                    item.Build(this.Mdd2K);
                    GetGroup(level).Events.Add(item);
                }
            }
        }

        /// <summary>
        /// Every event group of the level learns the firings from the new local state; an event
        /// is rebuilt only when a group's relation grew.
        /// </summary>
        public override void Confirm(int levelNumber, int state)
        {
            MDD2KUnColouredGroup group = this.groups[levelNumber];
            foreach (UnColouredEventGroup eventGroup in group.AffectedEventGroups)
            {
                MDD2KNode oldNode = eventGroup.Root;
                FindState(eventGroup, levelNumber, state, new LevelStateIDPair[eventGroup.AffectedLevels.Count], 0);
                if (oldNode != eventGroup.Root)
                {
                    eventGroup.PNEvent.Build(this.mdd2K);
                }
            }
            group.GloballyReachableStates.Add(state);
        }

        /// <summary>
        /// Walks the combinations of local states over the affected levels: level k is fixed to
        /// the new state, every other level runs over its globally reachable states.
        /// </summary>
        private void FindState(UnColouredEventGroup eventGroup, int k, int state, LevelStateIDPair[] stateTransitions, int j)
        {
            if (j < eventGroup.AffectedLevels.Count)
            {
                int curLevel = eventGroup.AffectedLevels[j];
                if (k == curLevel)
                {
                    stateTransitions[j] = new LevelStateIDPair(curLevel, state);
                    FindState(eventGroup, k, state, stateTransitions, j + 1);
                }
                else
                {
                    foreach (int globalState in GetGroup(curLevel).GloballyReachableStates)
                    {
                        stateTransitions[j] = new LevelStateIDPair(curLevel, globalState);
                        FindState(eventGroup, k, state, stateTransitions, j + 1);
                    }
                }
            }
            else
            {
                GroupConfirm(eventGroup, stateTransitions);
            }
        }

        /// <summary>
        /// Fires the transition from one combination of local states when every affected level
        /// enables it, and records the step.
        /// </summary>
        private void GroupConfirm(UnColouredEventGroup eventGroup, LevelStateIDPair[] stateTransitions)
        {
            Transition trans = eventGroup.PNEvent.Transition;
            RestoreState(stateTransitions);
            foreach (LevelStateIDPair pair in stateTransitions)
            {
                if (!GetGroup(pair.Level).IsTransitionEnabled(trans))
                {
                    return;
                }
            }
            trans.Fire();
            AddANewStateTo2KMDD(eventGroup, stateTransitions);
            RestoreState(stateTransitions);
        }

        #region Level decomposition

        /// <summary>
        /// The places a level decomposition works on: those without a parent reference.
        /// </summary>
        private static List<Place> PlacesOf(PetriNet pn)
        {
            List<Place> places = pn.GetPlaces();
            places.RemoveAll(x => x.HasParentReference());
            return places;
        }

        internal override void CustomCreateLevels(PetriNet pn)
        {
            FormCustomLevels form = new FormCustomLevels();
            form.Places = PlacesOf(pn).Cast<PlaceNode>().ToList();
            if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                throw new InvalidOperationException();
            }
            leveling = form.Result;
            FromCode(pn);
        }

        /// <summary>
        /// One group per level of Leveling, lowest first.
        /// </summary>
        internal override void FromCode(PetriNet pn)
        {
            foreach (List<PlaceNode> thelevel in leveling)
            {
                CreateGroup(this.groups.Count, thelevel.Cast<Place>().ToList(), this.groups);
            }
        }

        /// <summary>
        /// Each file line is one level of comma-separated place names, lowest level first.
        /// </summary>
        internal override void CreateLevelsFromFile(PetriNet pn, string decompositionFilePath)
        {
            CreateLevelsFromArray(pn, System.IO.File.ReadAllLines(decompositionFilePath)
                .Select(line => line.Split(',')).ToArray());
        }

        /// <summary>
        /// One level per partition, the first partition is the lowest level. Each name must match
        /// exactly one place (names are trimmed).
        /// </summary>
        internal void CreateLevelsFromArray(PetriNet pn, string[][] partitions)
        {
            List<Place> places = PlacesOf(pn);
            leveling = new List<List<PlaceNode>>();
            foreach (string[] partition in partitions)
            {
                List<PlaceNode> thelevel = new List<PlaceNode>();
                foreach (string token in partition)
                {
                    string placeName = token.Trim();
                    List<Place> matches = places.FindAll(p => p.Name == placeName);
                    if (matches.Count != 1)
                    {
                        throw new ArgumentOutOfRangeException("Error at the following line: " + string.Join(",", partition));
                    }
                    thelevel.Add(matches[0]);
                }
                leveling.Add(thelevel);
            }
            FromCode(pn);
        }

        /// <summary>
        /// Places in net order, n per level; the last level holds the rest.
        /// </summary>
        internal override void CustomEveryNLevels(PetriNet pn, int n)
        {
            List<Place> places = PlacesOf(pn);
            leveling = new List<List<PlaceNode>>();
            for (int i = 0; i < places.Count; i += n)
            {
                leveling.Add(places.Skip(i).Take(n).Cast<PlaceNode>().ToList());
            }
            FromCode(pn);
        }

        /// <summary>
        /// P-invariant leveling: the places of each P-semiflow not yet placed form a level, in the
        /// order the adjacency analysis finds them; each place outside every semiflow gets a level
        /// of its own.
        /// </summary>
        internal override void CreateLevels(PetriNet pn)
        {
            AdjacencyAnalysis adjacencyAnalysis = new AdjacencyAnalysis();
            adjacencyAnalysis.Analyze(pn, null, false);
            List<HashSet<int>> invariants;
            adjacencyAnalysis.CalculateMartinezSilvaP(null, out invariants);
            HashSet<Place> placed = new HashSet<Place>();
            leveling = new List<List<PlaceNode>>();
            foreach (HashSet<int> invariant in invariants)
            {
                List<PlaceNode> thelevel = invariant.OrderBy(i => i).Select(i => adjacencyAnalysis.PlaceIDdict[i])
                    .Where(p => placed.Add(p)).Cast<PlaceNode>().ToList();
                if (thelevel.Count > 0)
                {
                    leveling.Add(thelevel);
                }
            }
            foreach (Place p in PlacesOf(pn).Where(p => !placed.Contains(p)))
            {
                leveling.Add(new List<PlaceNode>() { p });
            }
            FromCode(pn);
        }

        /// <summary>
        /// The coloured heuristic gives every (place, colour) pair a level of its own; a P/T place
        /// has one colour, so every place gets a level of its own.
        /// </summary>
        internal override void CreateLevelsHeuristic2(PetriNet pn)
        {
            CustomEveryNLevels(pn, 1);
        }

        #endregion

        public MDD2KUnColouredGroup CreateGroup(int level, ICollection<Place> places, IList<MDD2KUnColouredGroup> groups)
        {
            return this.GroupFactory.CreateUnColouredGroup(level, places, groups, this);
        }

        /// <summary>
        /// The new group gets the next free number; its lower group is the previous last entry
        /// (the null slot for the first group).
        /// </summary>
        public MDD2KUnColouredGroup CreateUnColouredGroup(
            int level, ICollection<Place> places,
            IList<MDD2KUnColouredGroup> groups, MDD2KUnColouredGroups parent)
        {
            UncolouredStatesDescriptor descriptor = new UncolouredStatesDescriptor(places);
            MDD2KUnColouredGroup group = new MDD2KUnColouredGroup(groups.Count, descriptor, parent);
            group.LowerGroupNative = groups.Last();
            groups.Add(group);
            return group;
        }

        public MDD2KColouredGroup CreateColouredGroup(
            int level, ICollection<ColouredPlace> places,
            IList<MDD2KColouredGroup> groups, MDD2KColouredGroups parent, IMDD2KColouredSaturationFactory factory)
        {
            throw new NotSupportedException();
        }
    }
}
