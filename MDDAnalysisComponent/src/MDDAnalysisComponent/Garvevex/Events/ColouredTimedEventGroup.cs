using System.Collections.Generic;
using PetriNetBase.CPN.Binding;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event group of a timed coloured event. Besides the relation (Root) it keeps EnableRoot: the
    /// local states of its levels (in the timed diagram, one level per group) from which the event
    /// can fire. Null until the first such state is found.
    /// </summary>
    public class ColouredTimedEventGroup : ColouredEventGroup, ITimedEventGroup
    {
        public ColouredTimedEventGroup(Coloured2KTimedEvent pnEvent, MDD2KNode root, IList<int> affectedLevels, HashSet<Variable> variables)
            : base(pnEvent, root, affectedLevels, variables)
        {
        }

        public MDDNode EnableRoot { get; set; }

        public ITimedEvent TimedEvent
        {
            get { return (Coloured2KTimedEvent)PNEvent; }
        }
    }
}
