using System.Collections.Generic;
using PetriNetBase;
using PetriNetBase.CPN;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.OperationData;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event of a coloured transition in timed reachability. Next to the relation it keeps, in the
    /// timed diagram (TimedReachabilityData.tmdd), the markings where it is enabled (EnableRoot:
    /// the intersection of its event groups' and its guard's enable diagrams) and where it is not
    /// (DisableRoot).
    /// </summary>
    public class Coloured2KTimedEvent : Coloured2KEvent, ITimedEvent
    {
        private HashSet<int> affectedVariableLevels = new HashSet<int>();

        private MDDNode enableRoot;

        public Coloured2KTimedEvent(ColouredTransition transition)
            : base(transition)
        {
        }

        /// <summary>
        /// The levels of the transition's variables.
        /// </summary>
        public HashSet<int> AffectedVariableLevels
        {
            get { return affectedVariableLevels; }
        }

        public override bool isTimed
        {
            get { return ColouredTransition.IsTimed; }
        }

        public bool IsTimed
        {
            get { return isTimed; }
        }

        public Distribution Distribution
        {
            get { return ColouredTransition.Distrib; }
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

            List<AbstractEventGroup> eventGroups = new List<AbstractEventGroup>(EventGroups);
            if (GuardEventGroup != null)
            {
                eventGroups.Add(GuardEventGroup);
            }
            enableRoot = EnableRootOf(eventGroups);
        }
    }
}
