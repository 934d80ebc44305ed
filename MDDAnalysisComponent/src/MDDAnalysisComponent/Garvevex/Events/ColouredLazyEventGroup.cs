using System.Collections.Generic;
using PetriNetBase.CPN.Binding;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event group of lazy saturation: EnableRoot holds the combinations of local states that
    /// enable the event (even levels only), null until the first one is found.
    /// </summary>
    public class ColouredLazyEventGroup : ColouredEventGroup
    {
        public ColouredLazyEventGroup(Coloured2KEvent pnEvent, MDD2KNode root, IList<int> affectedLevels, HashSet<Variable> variables)
            : base(pnEvent, root, affectedLevels, variables)
        {
        }

        public MDD2KNode EnableRoot { get; set; }
    }
}
