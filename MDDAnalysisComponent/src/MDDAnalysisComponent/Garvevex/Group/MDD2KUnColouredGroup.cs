/*
 * Ties one level of an ordinary Petri net to a 2K decision diagram group and sorts the net's
 * transitions by how they touch that level's places. The constructor stores the uncoloured states
 * descriptor, attaches itself and then scans each place. A connected transition goes into the
 * inside set when all its input and output places are in the group, and into the outside set
 * otherwise. Transitions returns the cached union of both sets, which is rebuilt after each scan.
 * Token counts per local state and place are read from the descriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using MDDAnalysisComponent.Common;

namespace MDDAnalysisComponent.Garvevex.Group
{
    public class MDD2KUnColouredGroup :MDD2KGroup, IUncolouredGroup
    {
        private UncolouredStatesDescriptor statesDescriptor;
        private List<UnColouredEventGroup> affectedEventGroups = new List<UnColouredEventGroup>();
        /// <summary>
        /// Hides the base field with a Transition-typed cache. Null means Transitions rebuilds the
        /// union on its next read.
        /// </summary>
        protected new HashSet<Transition> transitionsCache;
        private HashSet<Transition> insideTransitions = new HashSet<Transition>();
        private HashSet<Transition> outsideTransitions = new HashSet<Transition>();

        public MDD2KUnColouredGroup(int levelNumber, UncolouredStatesDescriptor statesDescriptor, MDD2KUnColouredGroups parent)
            : base(levelNumber, statesDescriptor, parent)
        {
            // Set before FindTransitions runs, since Places reads this field during the scan.
            this.statesDescriptor = statesDescriptor;
            statesDescriptor.Attach(this);
            FindTransitions();
        }

        public ICollection<Place> Places
        { get { return statesDescriptor.Places; } }

        /// <summary>
        /// Asks the descriptor for the token count of the place in local state stateID.
        /// </summary>
        public int GetTokenCount(int stateID, Place place)
        {
            return statesDescriptor.GetTokenCount(stateID,place);
        }

        protected override void FindTransitions()
        {
            foreach (Place p in Places)
            { FindTransitionsOf(p); }
            // Only the cache is reset here. The inside and outside sets keep what earlier scans
            // added.
            this.transitionsCache = null;
        }

        public UncolouredStatesDescriptor UncolouredStatesDescriptor
        { get { return statesDescriptor; } }

        private HashSet<Transition> InsideTransitions
        { get { return insideTransitions; } }

        private HashSet<Transition> OutsideTransitions
        { get { return outsideTransitions; } }

        /// <summary>
        /// Returns the same cached set on each read until the next scan resets it.
        /// </summary>
        public new HashSet<Transition> Transitions
        {
            get
            {
                if (transitionsCache == null)
                {
                    transitionsCache = new HashSet<Transition>();
                    transitionsCache.UnionWith(InsideTransitions);
                    transitionsCache.UnionWith(OutsideTransitions);
                }
                return this.transitionsCache;
            }
        }

        public void AddAffectedEventGroup(UnColouredEventGroup eventGroup)
        {
            this.affectedEventGroups.Add(eventGroup);
        }

        public void AddEvent(UnColoured2KEvent pnEvent)
        {
            // Always throws when called.
            throw new Exception("Do not use.");
        }

        /// <summary>
        /// The setter replaces the whole list, so groups added earlier through
        /// AddAffectedEventGroup are no longer referenced here.
        /// </summary>
        internal List<UnColouredEventGroup> AffectedEventGroups
        { get { return affectedEventGroups; } set { affectedEventGroups = value; } }

        /// <summary>
        /// Example: with group places {p1, p2}, a transition reading p1 and writing p2 goes inside,
        /// while one reading p1 and writing p3 goes outside. Both arc directions of p are scanned,
        /// and a transition met twice is kept only once.
        /// </summary>
        protected void FindTransitionsOf(Place p)
        {
            foreach (Edge e in p.OutputEdges)
            {
                if (e.Target is Transition)
                {
                    Transition t = e.Target as Transition;
                    bool allInside = true;
                    foreach (Edge e1 in t.InputEdges)
                    {
                        // One input place outside the group is enough to make the transition an
                        // outside one.
                        if (!Places.Contains(e1.Source as Place))
                        {
                            allInside = false;
                        }
                    }
                    foreach (Edge e2 in t.OutputEdges)
                    {
                        if (!Places.Contains(e2.Target as Place))
                        {
                            allInside = false;
                        }
                    }
                    if (allInside)
                    {
                        if (!insideTransitions.Contains(t))
                        {
                            insideTransitions.Add(t);
                        }
                    }
                    else
                    {
                        if (!outsideTransitions.Contains(t))
                        {
                            outsideTransitions.Add(t);
                        }
                    }
                }
            }
            foreach (Edge e in p.InputEdges)
            {
                if (e.Source is Transition)
                {
                    Transition t = e.Source as Transition;
                    bool allInside = true;
                    foreach (Edge e1 in t.InputEdges)
                    {
                        if (!Places.Contains(e1.Source as Place))
                        {
                            allInside = false;
                        }
                    }
                    foreach (Edge e2 in t.OutputEdges)
                    {
                        if (!Places.Contains(e2.Target as Place))
                        {
                            allInside = false;
                        }
                    }
                    if (allInside)
                    {
                        if (!insideTransitions.Contains(t))
                        {
                            insideTransitions.Add(t);
                        }
                    }
                    else
                    {
                        if (!outsideTransitions.Contains(t))
                        {
                            outsideTransitions.Add(t);
                        }
                    }
                }
            }
        }
    }
}
