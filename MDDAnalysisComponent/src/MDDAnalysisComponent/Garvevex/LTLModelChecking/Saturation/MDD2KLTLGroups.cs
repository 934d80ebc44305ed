/*
 * Builds the groups of an LTL product by placing an automaton group on top of an existing set of
 * groups. Group 1 is the automaton group, group n above it is inner group n-1, and group 0 returns
 * null. Registered as the inner groups' factory, it gives each group they create a predicate
 * states descriptor over the automaton's alphabet. InitialMDD2Ks and the LevelDescriptor setter
 * give the inner groups wrapped views so they keep their own level numbering, and CreateEvents
 * wraps each inner event with the automaton's event group.
 */
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;
using PetriNetBase;
using PetriNetBase.CPN;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation
{
    public class MDD2KLTLGroups<InnerGroups, InnerEvent> : MDD2KGroups, IGroupFactory
        where InnerGroups : MDD2KGroups
        where InnerEvent : Abstract2KEvent
    {
        private InnerGroups innerGroups;
        private AutomatonGroup automatonGroup;
        private AutomatonEventGroup automatonEventGroup;
        private global::LtlChecker.Automata.Automaton automaton;
        /// <summary>
        /// This is the same list object as the constructor's stateDescriptors argument; the factory
        /// methods below append to it, so the caller sees every descriptor they create.
        /// </summary>
        private List<IPredicateStatesDescriptor> predicateStateDescriptors;

        public MDD2KLTLGroups(InnerGroups innerGroups, global::LtlChecker.Automata.Automaton automaton,
            List<IPredicateStatesDescriptor> stateDescriptors)
        {
            predicateStateDescriptors = stateDescriptors;

            this.innerGroups = innerGroups;
            this.innerGroups.GroupFactory = this;

            this.automaton = automaton;
            // It is sized to the automaton's state count, which matches the edge count the
            // LevelDescriptor setter gives level 1.
            automatonGroup = new AutomatonGroup(0, new AutomatonStatesDescriptor(automaton.States.Count), this);
        }



        public override IGroup GetAbstractGroup(int groupNumber)
        {
            if (groupNumber == 0)
            {
                return null;
            }
            if (groupNumber == 1)
            {
                return automatonGroup;
            }
            // Example: group 4 here is inner group 3.
            return innerGroups.GetAbstractGroup(groupNumber - 1);
        }

        public override int GroupCount
        {
            get
            {
                return innerGroups.GroupCount + 1;
            }
        }

        public override int TopGroupNumber
        {
            get
            {
                return innerGroups.TopGroupNumber + 1;
            }
        }

        public override void CreateEvents()
        {
            automatonEventGroup = new AutomatonEventGroup(mdd2K, automaton);

            innerGroups.CreateEvents();


            #region Wrap innerDD events

            foreach (var ev in innerGroups.Events)
            {
                // The cast throws if an inner event is not an InnerEvent. Each wrapped event is
                // filed under its own Top level here, and the inner event is flagged as wrapped.
                var wrappedEvent = new LTL2KEvent<InnerEvent>((InnerEvent)ev, automatonEventGroup, Mdd2K);
                ev.IsWrapped = true;
                AddEvent(wrappedEvent.Top, wrappedEvent);
            }

            // After this, only the wrapped events are left to hand back to the inner groups.
            innerGroups.ClearEvents();

            #endregion

            #region Move The events down one level at the 2K level

            foreach (var ev in Events)
            {
                // The inner groups number levels one lower, so an event with Top 3 here is filed
                // under level 2 there.
                innerGroups.AddEvent(ev.Top - 1, ev);
            }

            #endregion

            #region Mutate groups to synchronise em with DD and out events lists

            // Each inner group i is given the events this object holds in events[i+1], the same
            // one-level offset as above, so the group lists hold the wrapped events only.
            for (int i = 1; i < innerGroups.GroupCount; i++)
            {
                var g = innerGroups.GetMDD2KGroup(i);
                g.Events.Clear();
                foreach (var ev in events[i + 1])
                {
                    g.Events.Add(ev);
                }
            }

            #endregion
        }

        public override List<List<PlaceNode>> Leveling
        {
            get
            {
                return innerGroups.Leveling;
            }
            set
            {
                innerGroups.Leveling = value;
            }
        }

        internal override void CustomCreateLevels(PetriNet pn)
        {
            innerGroups.CustomCreateLevels(pn);
        }

        internal override void FromCode(PetriNet pn)
        {
            innerGroups.FromCode(pn);
        }

        internal override void CustomEveryNLevels(PetriNet pn,int n)
        {
 	        innerGroups.CustomEveryNLevels(pn, n);
        }

        internal override void CreateLevels(PetriNet pn)
        {
            innerGroups.CreateLevels(pn);
        }

        internal override void CreateLevelsHeuristic2(PetriNet pn)
        {
 	        innerGroups.CreateLevelsHeuristic2(pn);
        }

        /// <summary>
        /// The product saturations give no path: the decomposition file then sits next to the
        /// model with a ".dcd" extension.
        /// </summary>
        internal override void CreateLevelsFromFile(PetriNet pn, string decompositionFilePath)
        {
            // A null path becomes the model's full file name plus the suffix, so a model file
            // net.pnml gives net.pnml.dcd; an explicit path is used as given.
            innerGroups.CreateLevelsFromFile(pn, decompositionFilePath ?? pn.FileName + ".dcd");
        }

        public override void Confirm(int levelNumber, int state)
        {
            // Levels 0 and 1 are not forwarded, since level 1 is the automaton level; higher
            // levels shift down by one for the inner groups.
            if (levelNumber > 1)
            {
                innerGroups.Confirm(levelNumber - 1, state);
            }
        }

        public override MDD2KGroup GetMDD2KGroup(int groupNumber)
        {
            if (groupNumber == 0)
            {
                return null;
            }
            if (groupNumber == 1)
            {
                return automatonGroup;
            }
            return innerGroups.GetMDD2KGroup(groupNumber - 1);
        }


        protected override void AddANewStateTo2KMDD(AbstractEventGroup eventGroup, IList<LevelStateIDPair> oldState)
        {
            base.AddANewStateTo2KMDD(eventGroup, oldState);
        }

        public override void InitialMDD2Ks(IEdgeCount levelsDescriptor)
        {
            // The base call runs first, and the inner groups then get a wrapper around the mdd2K
            // field it leaves behind.
            base.InitialMDD2Ks(levelsDescriptor);

            // Seulelment un seul DD constructeur pour l'instant
            innerGroups.Mdd2K = new Ltl2KMDDWrapper(mdd2K);
        }

        #region Computing Level Size

        public override IEdgeCount LevelDescriptor
        {
            get
            {
                return base.LevelDescriptor;
            }
            set
            {
                base.LevelDescriptor = value;
                // Level 1 gets one edge per automaton state before the inner groups receive a view
                // that hides that level. The cast throws unless the value is an MDDNode/MDDFactory
                // levels descriptor.
                value.SetEdgeCount(1,automaton.States.Count);
                innerGroups.LevelDescriptor = new LtlLevelsDescriptor<MDDNode, MDDFactory>((LevelsDescriptor<MDDNode,MDDFactory>)value);
            }
        }

        #endregion


        #region IGroupFactory

        public MDD2KColouredGroup CreateColouredGroup(
            int level, 
            ICollection<ColouredPlace> places, 
            IList<MDD2KColouredGroup> groups, 
            MDD2KColouredGroups parent, 
            IMDD2KColouredSaturationFactory factory)
        {
            // The descriptor is built from these places and the automaton's alphabet, and it is
            // appended to the shared list before the group exists.
            var statesDescriptor = 
                new ColouredPredicateStatesDescriptor(places,automaton.Alphabet);
                                
            predicateStateDescriptors.Add(statesDescriptor);

            #region Create the coloured group

            // The new group's number is the list's count before it is added, so groups stay
            // numbered by position.
            var group = 
                factory.CreateGroup(
                    groups.Count, 
                    statesDescriptor, 
                    parent);

            #endregion

            #region Add the new group to its groups

            // The lower group is the entry that was last before this one; only a null entry there
            // falls back to the automaton group.
            group.LowerGroupNative = (MDD2KGroup)groups.Last() ?? 
                                     (MDD2KGroup)automatonGroup;
            groups.Add(group);

            #endregion

            return group;
        }

        public MDD2KUnColouredGroup CreateUnColouredGroup(
            int level,
            ICollection<Place> places,
            IList<MDD2KUnColouredGroup> groups,
            MDD2KUnColouredGroups parent)
        {
            var statesDescriptor = 
                new UnColouredPredicateStatesDescriptor(places,automaton.Alphabet);

            predicateStateDescriptors.Add(statesDescriptor);


            #region Create the uncoloured group

            MDD2KUnColouredGroup group = new MDD2KUnColouredGroup(
                groups.Count, 
                statesDescriptor, 
                parent);

            #endregion

            #region Add the new group to its groups

            group.LowerGroupNative = (MDD2KGroup)groups.Last() ??
                                     (MDD2KGroup)automatonGroup;

            groups.Add(group);

            #endregion

            return group;
        }


        #endregion    
    }
}
