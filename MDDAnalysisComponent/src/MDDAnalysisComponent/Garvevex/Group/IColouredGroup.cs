/*
 * A group over coloured places, exposing those places and a coloured states descriptor alongside
 * the IGroup members.
 */
using System.Collections.Generic;
using PetriNetBase.CPN;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

namespace MDDAnalysisComponent.Garvevex.Group
{
    public interface IColouredGroup : IGroup
    {
        ColouredStatesDescriptor ColouredStatesDescriptor { get;  }
        ICollection<ColouredPlace> Places { get; }
    }
}
