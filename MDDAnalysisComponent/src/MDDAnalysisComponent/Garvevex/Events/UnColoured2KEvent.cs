using PetriNetBase;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event of an uncoloured transition: its relation is the intersection of its event groups'.
    /// </summary>
    public class UnColoured2KEvent : Abstract2KEvent, IUnColouredEvent
    {
        private Transition transition;

        public UnColoured2KEvent(Transition transition)
        {
            this.transition = transition;
        }

        public Transition Transition
        {
            get { return transition; }
        }
    }
}
