/*
 * Converts an editor Petri net into an IPetriNet for analysis by building places, then
 * transitions, then arcs. That order matters because each arc looks up its already created place
 * and transition by Id. Each transition must have an exponential distribution; any other
 * distribution, or none, aborts the mapping with NotSupportedException. Each transition also gets
 * one rate entry per sensitivity parameter of the root net, filled from the distribution's rate
 * combination string.
 */
using System;
using System.Globalization;
using System.Linq;
using PDN.Analysis.Common.PetriNet;
using Place = PDN.Analysis.Common.PetriNet.Place;

namespace StochasticAnalysisComponent.Elements
{
    public static class PetriNetMapper
    {
        public static IPetriNet MapPetriNet(PetriNetBase.PetriNet petriNet)
        {
            var result = new PetriNetImpl();

            // Create places
            foreach (var sourcePlace in petriNet.GetNonVisualPlaces())
            {
                result.CreatePlace(sourcePlace.Id, sourcePlace.HierarchicalName, sourcePlace.InitialTokenCount);
            }

            // Create transitions
            foreach (var transition in petriNet.GetTransitions())
            {
                var distribution = transition.Distrib?.Copy();

                // A transition with no distribution fails the same way as a non-exponential one,
                // so the whole net is rejected rather than partly mapped.
                if (distribution == null ||  distribution.Type != PetriNetBase.Distribution.DistributionType.Exponential)
                {
                    throw new NotSupportedException("Only exponentially distributed transition firing rates are supported.");
                }
                var t = result.CreateTransition(transition.Id, transition.HierarchicalName, distribution.GetParam(1), FiringSemantic.SingleServer, 1);

                // Every parameter of the root net starts at 0.0, so a parameter that the
                // combination string below does not name keeps a rate of zero.
                t.MutableSensitivityParameterRates = transition.ContainingNet.GetRootNet().SensitivityNetParameterCollection.ToDictionary(k => k.Name, v => 0.0);

                // The string is read as "name=value" pairs joined by ';', parsed with the
                // invariant culture. For example "a=0.5;b=2" sets a to 0.5 and b to 2.0. A piece
                // without exactly one '=', such as an empty trailing piece, is skipped. A name
                // that is not in the root collection is added as a new key.
                foreach (var pair in distribution.RateLinearCombination.Split(';'))
                {
                    var p = pair.Split('=');
                    if (p.GetLength(0) == 2)
                    {
                        t.MutableSensitivityParameterRates[p[0]] = double.Parse(p[1], NumberStyles.Any, CultureInfo.InvariantCulture);
                    }
                }
            }

            // Create edges
            foreach (var edge in petriNet.GetNonVisualEdges())
            {
                // An edge leaving a place becomes a place-to-transition arc, which carries the
                // inhibitor flag; any other edge becomes a transition-to-place arc. Single throws
                // unless exactly one mapped element has the edge's Id.
                if (edge.RealSource is PetriNetBase.Place)
                {
                    result.CreatePtArc(result.Places.Single(p => p.Id == edge.RealSource.Id) as Place, result.Transitions.Single(t => t.Id == edge.RealTarget.Id) as Transition, edge.Weight, edge.Inhibitor);
                }
                else
                {
                    result.CreateTpArc(result.Transitions.Single(t => t.Id == edge.RealSource.Id) as Transition, result.Places.Single(p => p.Id == edge.RealTarget.Id) as Place, edge.Weight);
                }
            }

            return result;
        }
    }
}
