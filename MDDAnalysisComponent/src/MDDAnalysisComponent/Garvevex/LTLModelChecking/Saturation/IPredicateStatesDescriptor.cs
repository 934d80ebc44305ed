/*
 * Describes the atomic propositions of states: all possible propositions, the currently valid set,
 * the valid set for a given state id, and a printer.
 */
using System.Collections.Generic;
using LtlChecker.Expressions;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation
{
    public interface IPredicateStatesDescriptor
    {
        List<AtomicProposition> PossiblePropositions { get; }
        HashSet<AtomicProposition> ValidPropositions { get;  }
        HashSet<AtomicProposition> GetValidPropositions(int state);
        void PrintStates();
    }
}
