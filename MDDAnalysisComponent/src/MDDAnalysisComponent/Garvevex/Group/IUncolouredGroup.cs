/*
 * A group over plain places, exposing those places and an uncoloured states descriptor in addition
 * to the IGroup members.
 */
using System.Collections.Generic;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

namespace MDDAnalysisComponent.Garvevex.Group
{
    public interface IUncolouredGroup : IGroup
    {
        UncolouredStatesDescriptor UncolouredStatesDescriptor { get;  }
        ICollection<Place> Places { get;  }
    }
}
