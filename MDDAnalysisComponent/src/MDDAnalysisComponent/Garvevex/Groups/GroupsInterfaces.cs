/*
 * Three lookup contracts for groups by number: an abstract count and accessor, a coloured accessor
 * and an uncoloured accessor, each kept as a separate interface.
 */
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using PetriNetBase.CPN;

namespace MDDAnalysisComponent.Garvevex.Groups
{
    public interface IGroups
    {
        int GroupCount { get;  }
        IGroup GetAbstractGroup(int groupNumber);
    }

    public interface IColouredGroups
    {
        IColouredGroup GetColouredGroup(int groupNumber);
    }

    public interface IUncolouredGroups
    {
        IUncolouredGroup GetUncolouredGroup(int groupNumber);
    }

}
