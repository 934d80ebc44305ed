using MDDAnalysisComponent.Garvevex.Events;

namespace MDDAnalysisComponent.Garvevex
{
    /// <summary>
    /// Base of the events fired by saturation. Top and Bot are the highest and the lowest level the
    /// event affects. Events are compared by reference, so they serve as cache keys
    /// (EventNodePair, EDDNodeEventPair).
    /// </summary>
    public abstract class AbstractEvent : IEvent
    {
        public abstract int Top { get; }

        public abstract int Bot { get; }
    }
}
