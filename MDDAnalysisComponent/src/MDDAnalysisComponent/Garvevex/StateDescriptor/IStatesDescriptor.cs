/*
 * Tracks a group's local states by integer id: reading and restoring the current state, checking
 * transition enabling, finishing place setup, and exposing the reachable states and their count.
 */
using System.Collections.Generic;
using PetriNetBase;

namespace MDDAnalysisComponent.Garvevex.StateDescriptor
{
    public interface IStatesDescriptor
    {
        int GetCurrentStateId();
        void RestoreState(int stateId);
        bool IsTransitionEnabled(TransitionNode transition);
        void FinishAddingPlaces();
        ICollection<int> GloballyReachableStates { get; }
        int StatesCount { get; }

    }
}
