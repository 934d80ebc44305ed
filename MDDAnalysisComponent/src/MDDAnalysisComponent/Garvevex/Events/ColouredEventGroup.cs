using System.Collections.Generic;
using PetriNetBase.CPN.Binding;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event group of a coloured event. Variables, when not null, are the only variables whose
    /// bindings the group enumerates. checkedIn holds the local states already worked into the
    /// relation (lazy saturation).
    /// </summary>
    public class ColouredEventGroup : AbstractEventGroup
    {
        private Coloured2KEvent pnEvent;
        private HashSet<Variable> variables;

        public HashSet<int> checkedIn = new HashSet<int>();

        public ColouredEventGroup(Coloured2KEvent pnEvent, MDD2KNode root, IList<int> affectedLevels, HashSet<Variable> variables)
            : base(root, affectedLevels)
        {
            this.pnEvent = pnEvent;
            this.variables = variables;
        }

        public Coloured2KEvent PNEvent
        {
            get { return pnEvent; }
        }

        public HashSet<Variable> Variables
        {
            get { return variables; }
        }
    }
}
