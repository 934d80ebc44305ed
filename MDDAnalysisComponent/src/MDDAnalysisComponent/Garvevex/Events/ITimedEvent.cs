/*
 * Timed event data: an MDD2K root, enable and disable MDD roots, a distribution and a timed flag;
 * ITimedEventGroup pairs one timed event with an enable root of its own.
 */
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.Events
{
    public interface ITimedEvent
    {
        MDD2KNode Root { get;  }
        MDDNode EnableRoot { get;  }
        MDDNode DisableRoot { get; }
        Distribution Distribution { get;  }
        bool IsTimed { get; }
    }

    public interface ITimedEventGroup
    {
        ITimedEvent TimedEvent { get; }
        MDDNode EnableRoot { get; }
    }
}
