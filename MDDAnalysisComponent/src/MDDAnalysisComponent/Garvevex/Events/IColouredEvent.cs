/*
 * An event tied to a coloured transition, on top of IEvent's Top and Bot.
 */
using PetriNetBase.CPN;

namespace MDDAnalysisComponent.Garvevex.Events
{ 
    public interface IColouredEvent : IEvent
    {
        ColouredTransition ColouredTransition { get;  }
    }
}
