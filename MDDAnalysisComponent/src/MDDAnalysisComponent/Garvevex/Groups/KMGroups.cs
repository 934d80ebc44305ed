using System.Collections.Generic;
using System.Linq;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

namespace MDDAnalysisComponent.Garvevex.Groups
{
    /// <summary>
    /// Cuts an uncoloured net into levels for the Kronecker-matrix saturation: one KMGroup per
    /// level, and one KMEvent per transition. Index 0 of the groups list is a null slot (the
    /// terminal level), so real groups are numbered from 1 and GroupCount counts that slot too.
    /// The Kronecker matrices grow through Confirm as saturation reaches new local states.
    /// </summary>
    public class KMGroups : IGroups, IUncolouredGroups
    {
        private List<KMGroup> groups = new List<KMGroup>();

        private HashSet<KMEvent> events = new HashSet<KMEvent>();

        /// <summary>
        /// Events by their top level; index 0 is the terminal level and stays empty.
        /// </summary>
        private List<HashSet<KMEvent>> eventsOfLevel = new List<HashSet<KMEvent>>();

        private IEdgeCount levelDescriptor;

        public KMGroups()
        {
            groups.Add(null);
        }

        public int GroupCount
        {
            get { return groups.Count; }
        }

        public int TopGroupNumber
        {
            get { return groups.Count - 1; }
        }

        public KMGroup GetGroup(int level)
        {
            return groups[level];
        }

        public IGroup GetAbstractGroup(int groupNumber)
        {
            return groups[groupNumber];
        }

        public IUncolouredGroup GetUncolouredGroup(int groupNumber)
        {
            return groups[groupNumber];
        }

        public HashSet<KMEvent> Events
        {
            get { return events; }
        }

        /// <summary>
        /// The events whose top level is the given level.
        /// </summary>
        public HashSet<KMEvent> GetEvents(int level)
        {
            return eventsOfLevel[level];
        }

        /// <summary>
        /// The level descriptor (of an MDD or an EDD) whose edge counts follow the local state
        /// counts of the groups. Setting it hands over the counts of the states found so far.
        /// </summary>
        public IEdgeCount LevelDescriptor
        {
            get { return levelDescriptor; }
            set
            {
                levelDescriptor = value;
                for (int level = 1; level < groups.Count; level++)
                {
                    groups[level].RefreshEdgeCounts();
                }
            }
        }

        /// <summary>
        /// Builds the groups from the current marking of the net, which becomes local state 0 of
        /// every level. Places with a parent reference are left out.
        /// </summary>
        public void CreateGroups(PetriNet pn, LevelDecompositionMode levelDecompositionMode, string decompositionFilePath)
        {
            // The decompositions are made as for the MDD2K groups of a P/T net.
            MDD2KUnColouredGroups leveled = new MDD2KUnColouredGroups();
            leveled.CreateGroups(pn, levelDecompositionMode, decompositionFilePath);
            CreateGroups(leveled);
        }

        /// <summary>
        /// One level per partition, the first partition is the lowest level (read as by the
        /// MDD2K groups of a P/T net).
        /// </summary>
        public void CreateLevelsFromArray(PetriNet pn, string[][] partitions)
        {
            MDD2KUnColouredGroups leveled = new MDD2KUnColouredGroups();
            leveled.CreateLevelsFromArray(pn, partitions);
            CreateGroups(leveled);
        }

        private void CreateGroups(MDD2KUnColouredGroups leveled)
        {
            foreach (List<PlaceNode> level in leveled.Leveling)
            {
                CreateGroup(level.Cast<Place>().ToList());
            }
        }

        private void CreateGroup(ICollection<Place> places)
        {
            UncolouredStatesDescriptor descriptor = new UncolouredStatesDescriptor(places);
            // The current marking is captured as local state 0 before the group attaches to the
            // descriptor; its count reaches the level descriptor when that is set.
            descriptor.GetCurrentStateId();
            groups.Add(new KMGroup(groups.Count, descriptor, this));
        }

        /// <summary>
        /// One event per transition that has a Kronecker matrix on some level, filed under its
        /// top level.
        /// </summary>
        public void CreateEvents()
        {
            events.Clear();
            eventsOfLevel.Clear();
            eventsOfLevel.Add(new HashSet<KMEvent>());

            Dictionary<Transition, int> bot = new Dictionary<Transition, int>();
            Dictionary<Transition, int> top = new Dictionary<Transition, int>();
            for (int level = 1; level < groups.Count; level++)
            {
                eventsOfLevel.Add(new HashSet<KMEvent>());
                foreach (Transition t in groups[level].Transitions)
                {
                    // Levels are walked upwards, so the first level met is the bottom.
                    if (!bot.ContainsKey(t))
                        bot.Add(t, level);
                    top[t] = level;
                }
            }

            foreach (Transition t in bot.Keys)
            {
                KMEvent e = new KMEvent(t, top[t], bot[t]);
                events.Add(e);
                eventsOfLevel[top[t]].Add(e);
            }
        }

        /// <summary>
        /// Local state i of the level becomes globally reachable; the events firing from it are
        /// entered into the level's Kronecker matrices.
        /// </summary>
        public void Confirm(int level, int i)
        {
            groups[level].Confirm(i);
        }

        public MDDNode GetFromCacheFire(int level, KMEvent α, MDDNode Nq)
        {
            return groups[level].GetFromCacheFire(α, Nq);
        }

        public void PutInCacheFIRE(int level, KMEvent α, MDDNode Nq, MDDNode Ns)
        {
            groups[level].PutInCacheFIRE(α, Nq, Ns);
        }

        public void ClearFireCaches()
        {
            for (int level = 1; level < groups.Count; level++)
            {
                groups[level].ClearCacheFIRE();
            }
        }

        /// <summary>
        /// Removes the Kronecker items of local states that never became globally reachable.
        /// </summary>
        public void DeleteUnconfirmedKroeneckerItems()
        {
            for (int level = 1; level < groups.Count; level++)
            {
                groups[level].test_DeleteUnconfirmedKroeneckerItems();
            }
        }
    }
}
