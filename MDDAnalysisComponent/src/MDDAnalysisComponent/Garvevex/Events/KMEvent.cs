using PetriNetBase;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event of the Kronecker-matrix saturation: one transition of the net. Its local effect on a
    /// level is the Kronecker matrix that the level's group keeps for the transition; Top and Bot
    /// are the highest and the lowest level whose group has such a matrix, every other level is
    /// identity.
    /// </summary>
    public class KMEvent : AbstractEvent, IUnColouredEvent
    {
        private Transition transition;
        private int top;
        private int bot;

        public KMEvent(Transition transition, int top, int bot)
        {
            this.transition = transition;
            this.top = top;
            this.bot = bot;
        }

        public override int Top
        {
            get { return top; }
        }

        public override int Bot
        {
            get { return bot; }
        }

        public Transition Transition
        {
            get { return transition; }
        }
    }
}
