/*
 * Bookkeeping for timed events: the event set, an int-to-int infinite map, and two maps linking
 * events and integer ids in both directions.
 */
using System.Collections.Generic;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;

namespace MDDAnalysisComponent.Garvevex.Groups
{
    public interface ITimedGroups
    {
        HashSet<ITimedEvent> TimedEvents { get; }
        Dictionary<int, int> InfiniteMap { get; }
        Dictionary<int, ITimedEvent> ReverseTransitionMap { get; }
        Dictionary<ITimedEvent, int> TransitionMap { get;  }
    }
}
