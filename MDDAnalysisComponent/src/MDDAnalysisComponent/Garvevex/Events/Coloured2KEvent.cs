using PetriNetBase.CPN;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event of a coloured transition: its relation is the intersection of its event groups' and,
    /// when there is one, of the guard event group's.
    /// </summary>
    public class Coloured2KEvent : Abstract2KEvent, IColouredEvent
    {
        private ColouredTransition colouredTransition;

        public Coloured2KEvent(ColouredTransition transition)
        {
            this.colouredTransition = transition;
        }

        public ColouredTransition ColouredTransition
        {
            get { return colouredTransition; }
        }

        /// <summary>
        /// The bindings that satisfy the guard, over the variables' levels.
        /// </summary>
        public ColouredEventGroup GuardEventGroup { get; set; }

        public override void Build(MDD2K mdd2K)
        {
            base.Build(mdd2K);
            if (GuardEventGroup != null && root != null)
            {
                SetRoot(mdd2K.IntersectNodeLocal(root, GuardEventGroup.Root));
            }
        }
    }
}
