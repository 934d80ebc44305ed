/*
 * Extends the uncoloured states descriptor so each captured local state also stores the set of
 * atomic propositions that hold in it. Only propositions whose subject is one of the descriptor's
 * places are kept as possible. Each of these is evaluated against the current marking whenever a
 * state is captured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using PetriNetBase;
using LtlChecker.Expressions;
using MDDAnalysisComponent.Garvevex.Group;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation
{
    public class UnColouredPredicateStatesDescriptor : UncolouredStatesDescriptor, IPredicateStatesDescriptor       
    {
        private List<HashSet<AtomicProposition>> propositions = new List<HashSet<AtomicProposition>>();
        private List<AtomicProposition> possiblePropositions = new List<AtomicProposition>();

        public UnColouredPredicateStatesDescriptor(
            ICollection<Place> places, 
            IEnumerable<AtomicProposition> APs)
            :base(places)
        {
            foreach (AtomicProposition ap in APs)
            {
                if (places.Contains(ap.Subject))
                {
                    possiblePropositions.Add(ap);
                }
            }

            // Get the current state valid propositions
            propositions.Add(new HashSet<AtomicProposition>());
            // This seeds entry 0 from the marking present at construction.
            foreach (AtomicProposition ap in this.PossiblePropositions)
            {
                if (ap.Evaluate())
                {
                    propositions[0].Add(ap);
                }
            }
        }

        protected override void ClearStates()
        {
            base.ClearStates();
            propositions.Clear();
        }

        protected override int CaptureCurrentState()
        {
            int capturedStateID = base.CaptureCurrentState();

            propositions.Add(new HashSet<AtomicProposition>());
            foreach (AtomicProposition ap in this.PossiblePropositions)
            {
                if (ap.Evaluate())
                {
                    // The set filled is the one at capturedStateID, not the one just appended.
                    // While the constructor's seed entry remains, the list runs one entry ahead of
                    // states; after ClearStates it matches states one to one.
                    propositions[capturedStateID].Add(ap);
                }
            }

            return capturedStateID;
        }

        public List<AtomicProposition> PossiblePropositions
        {
            get 
            {
                return possiblePropositions;
            }
        }

        public HashSet<AtomicProposition> ValidPropositions
        {
            get
            {
                // Reading this can capture a new state, and so add a proposition set, when the
                // current marking has not been seen before.
                return propositions[GetCurrentStateId()];
            }
        }

        public HashSet<AtomicProposition> GetValidPropositions(int state)
        {
            return propositions[state];
        }



        public void PrintStates()
        {
            foreach (int state in GloballyReachableStates)
            {
                int[] stateValues = states[state];

                // Prints only the first place and its first token count.
                Console.WriteLine("State {0} of place {1} has {2} tokens.", state, Places.First().Id, stateValues.First());
            }
            
        }
    }
}
