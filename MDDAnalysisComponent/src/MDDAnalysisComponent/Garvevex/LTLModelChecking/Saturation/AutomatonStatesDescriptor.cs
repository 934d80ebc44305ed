/*
 * Describes a fixed set of automaton states numbered 0 to stateCount minus one, with a single
 * current-state cursor. Every transition counts as enabled and every state as globally reachable,
 * while clearing the states throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation
{
    public class AutomatonStatesDescriptor : AbstractStatesDescriptor<PlaceNode>
    {
        /// <summary>
        /// currentState starts at 0 and changes only through RestoreState.
        /// </summary>
        private int currentState, stateCount;

        public AutomatonStatesDescriptor(int stateCount)
        {
            this.stateCount = stateCount;
        }

        public override int GetCurrentStateId()
        {
            return currentState;
        }

        /// <summary>
        /// Stores the given ID as it is; GetCurrentStateId returns it until the next call.
        /// </summary>
        public override void RestoreState(int stateId)
        {
            currentState = stateId;
        }

        public override bool IsTransitionEnabled(TransitionNode transition)
        {
            return true;
        }

        protected override void ClearStates()
        {
            throw new NotSupportedException();
        }

        public override ICollection<int> GloballyReachableStates
        {
            // Builds a new array on each read: stateCount 3 gives {0, 1, 2}, and 0 gives an empty
            // array.
            get { return Enumerable.Range(0, stateCount).ToArray(); }
        }

        public override int StatesCount
        {
            get { return this.stateCount; }
        }
    }
}
