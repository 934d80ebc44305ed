/*
 * Ties one level of a coloured Petri net to a 2K decision diagram group and sorts the net's
 * transitions by how they touch that level's places. The constructor stores the coloured states
 * descriptor, attaches itself to it and then scans each of the descriptor's places. A transition
 * connected to such a place goes into the inside set when all its input and output places belong
 * to the group, and into the outside set otherwise. Transitions serves the union of both sets,
 * which is built once and kept until FindTransitions runs again. Affected event groups are only
 * collected here, and other code reads them through AffectedEventGroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using PetriNetBase;
using MDDAnalysisComponent.Common;

namespace MDDAnalysisComponent.Garvevex.Group
{
    public class MDD2KColouredGroup : MDD2KGroup, IColouredGroup
    {
        private ColouredStatesDescriptor statesDescriptor;
        private List<ColouredEventGroup> affectedEventGroups = new List<ColouredEventGroup>();
        /// <summary>
        /// Declared with new, so this field is separate from the base class's own cache. Null means
        /// the next read of Transitions rebuilds the union.
        /// </summary>
        protected new HashSet<ColouredTransition> transitionsCache;
        private HashSet<ColouredTransition> insideTransitions = new HashSet<ColouredTransition>();
        private HashSet<ColouredTransition> outsideTransitions = new HashSet<ColouredTransition>();

        public MDD2KColouredGroup(int levelNumber, ColouredStatesDescriptor statesDescriptor, MDD2KColouredGroups parent)
            : base(levelNumber, statesDescriptor, parent)
        {
            // The field must be set before FindTransitions runs, because Places reads it during
            // the scan.
            this.statesDescriptor = statesDescriptor;
            statesDescriptor.Attach(this);
            FindTransitions();
            System.Console.WriteLine("Coloured group created:  [ level: {0}, places: {1}, (transitions: {2}) ]", levelNumber, String.Join(", ", Places), String.Join(", ", Transitions));
        }

        protected override void FindTransitions()
        {
            foreach (ColouredPlace p in this.statesDescriptor.Places)
            { FindTransitionsOf(p); }
            // Dropping the cache makes the next Transitions read rebuild the union. The inside and
            // outside sets are not cleared, so repeated scans only add to them.
            this.transitionsCache = null;
        }

        public ColouredStatesDescriptor ColouredStatesDescriptor { get { return statesDescriptor; } }

        public ICollection<ColouredPlace> Places
        { get { return statesDescriptor.Places; } }

        public void AddAffectedEventGroup(ColouredEventGroup eventGroup)
        {
            this.affectedEventGroups.Add(eventGroup);
        }

        public void AddEvent(Coloured2KEvent pnEvent)
        {
            // Always throws, so nothing reaches the base Events list through this method.
            throw new Exception("Do not use.");
        }

        internal List<ColouredEventGroup> AffectedEventGroups
        { get { return affectedEventGroups; } }

        /// <summary>
        /// Example: with group places {p1, p2}, a transition reading p1 and writing p2 goes inside,
        /// while one reading p1 and writing p3 goes outside.
        /// </summary>
        protected void FindTransitionsOf(ColouredPlace p)
        {
            // Transitions fed by p are checked here, and transitions feeding p are checked in the
            // second loop. A transition met from both sides is added only once, because the sets
            // ignore repeats.
            foreach (ColouredEdge e in p.OutputEdges)
            {
                if (e.Target is ColouredTransition)
                {
                    ColouredTransition t = e.Target as ColouredTransition;
                    bool allInside = true;
                    foreach (ColouredEdge e1 in t.InputEdges)
                    {
                        // One input place outside the group is enough to make the transition an
                        // outside one. The loop keeps going, but nothing sets the flag back to
                        // true.
                        if (!Places.Contains(e1.Source as ColouredPlace))
                        {
                            allInside = false;
                        }
                    }
                    foreach (ColouredEdge e2 in t.OutputEdges)
                    {
                        if (!Places.Contains(e2.Target as ColouredPlace))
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
            foreach (ColouredEdge e in p.InputEdges)
            {
                if (e.Source is ColouredTransition)
                {
                    ColouredTransition t = e.Source as ColouredTransition;
                    bool allInside = true;
                    foreach (ColouredEdge e1 in t.InputEdges)
                    {
                        if (!Places.Contains(e1.Source as ColouredPlace))
                        {
                            allInside = false;
                        }
                    }
                    foreach (ColouredEdge e2 in t.OutputEdges)
                    {
                        if (!Places.Contains(e2.Target as ColouredPlace))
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

        /// <summary>
        /// Hides the base Transitions with a coloured-typed set. It returns the same cached
        /// instance on each read until FindTransitions resets it.
        /// </summary>
        public new HashSet<ColouredTransition> Transitions
        {
            get
            {
                if (transitionsCache == null)
                {
                    transitionsCache = new HashSet<ColouredTransition>();
                    transitionsCache.UnionWith(insideTransitions);
                    transitionsCache.UnionWith(outsideTransitions);
                }
                return this.transitionsCache;
            }
        }

        public void WriteGloballyStates()
        {
            statesDescriptor.WriteGloballyStates();
        }
    }
}
