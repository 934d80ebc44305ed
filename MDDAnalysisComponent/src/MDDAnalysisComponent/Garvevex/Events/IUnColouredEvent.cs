/*
 * An event tied to a plain Petri net transition, on top of IEvent.
 */
using PetriNetBase;

namespace MDDAnalysisComponent.Garvevex.Events
{
    public interface IUnColouredEvent : IEvent
    {
        Transition Transition { get;  }
    }
}
