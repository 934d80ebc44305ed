using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event group of a timed uncoloured event (MDD2KUnColouredTimedGroups). Besides the relation
    /// (Root) it keeps EnableRoot: the local states of its levels (in the timed diagram, one level
    /// per group) from which the event can fire. Null until the first such state is found.
    /// </summary>
    public class UnColouredTimedEventGroup : UnColouredEventGroup, ITimedEventGroup
    {
        public UnColouredTimedEventGroup(UnColoured2KTimedEvent pnEvent, MDD2KNode root, IList<int> affectedLevels)
            : base(pnEvent, root, affectedLevels)
        {
        }

        public MDDNode EnableRoot { get; set; }

        public ITimedEvent TimedEvent
        {
            get { return (UnColoured2KTimedEvent)PNEvent; }
        }
    }
}
