using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event group of an uncoloured event; its root collects the firings found by Confirm.
    /// </summary>
    public class UnColouredEventGroup : AbstractEventGroup
    {
        private UnColoured2KEvent pnEvent;

        public UnColouredEventGroup(UnColoured2KEvent pnEvent, MDD2KNode root, IList<int> affectedLevels)
            : base(root, affectedLevels)
        {
            this.pnEvent = pnEvent;
        }

        public UnColoured2KEvent PNEvent
        {
            get { return pnEvent; }
        }
    }
}
