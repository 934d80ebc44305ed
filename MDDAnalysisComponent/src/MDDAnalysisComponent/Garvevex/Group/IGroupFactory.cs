/*
 * Creates coloured or uncoloured groups for a given level from a set of places, passing along the
 * sibling group list and the parent collection; only the coloured variant also takes a saturation
 * factory.
 */
using System.Collections.Generic;
using PetriNetBase.CPN;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;

namespace MDDAnalysisComponent.Garvevex.Group
{
    public interface IGroupFactory
    {
        MDD2KColouredGroup CreateColouredGroup(
            int level,
            ICollection<ColouredPlace> places,
            IList<MDD2KColouredGroup> groups,
            MDD2KColouredGroups parent,
            IMDD2KColouredSaturationFactory factory);

        MDD2KUnColouredGroup CreateUnColouredGroup(
            int level,
            ICollection<PetriNetBase.Place> places,
            IList<MDD2KUnColouredGroup> groups,
            MDD2KUnColouredGroups parent);
    }
}
