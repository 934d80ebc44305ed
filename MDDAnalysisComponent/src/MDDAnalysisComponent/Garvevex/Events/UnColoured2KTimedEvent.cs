using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.OperationData;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event of an uncoloured transition in timed reachability, the uncoloured twin of
    /// Coloured2KTimedEvent: next to the relation it keeps, in the timed diagram
    /// (TimedReachabilityData.tmdd), the markings where it is enabled (EnableRoot: the intersection
    /// of its event groups' enable diagrams) and where it is not (DisableRoot).
    /// </summary>
    public class UnColoured2KTimedEvent : UnColoured2KEvent, ITimedEvent
    {
        private MDDNode enableRoot;

        public UnColoured2KTimedEvent(Transition transition)
            : base(transition)
        {
        }

        public override bool isTimed
        {
            get { return Transition.IsTimed; }
        }

        public bool IsTimed
        {
            get { return isTimed; }
        }

        public Distribution Distribution
        {
            get { return Transition.Distrib; }
        }

        public MDDNode EnableRoot
        {
            get { return enableRoot; }
        }

        /// <summary>
        /// The markings (over the state levels) where the event is not enabled.
        /// </summary>
        public MDDNode DisableRoot
        {
            get { return TimedReachabilityData.tmdd.Inverse(enableRoot); }
        }

        /// <summary>
        /// Rebuilds the relation and the enable diagram.
        /// </summary>
        public override void Build(MDD2K mdd2K)
        {
            base.Build(mdd2K);
            enableRoot = EnableRootOf(EventGroups);
        }
    }
}
