/*
 * A group's view of its local states: the count, the globally reachable state ids, the current
 * state id and a descriptor.
 */
using System.Collections.Generic;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

namespace MDDAnalysisComponent.Garvevex.Group
{
    public interface IGroup
    {
        ICollection<int> GloballyReachableStates { get; }
        int GetCurrentStateId();
        int StatesCount { get; }
        IStatesDescriptor StatesDescriptor { get;  }
    }
}
