/*
 * Replaces the current coloured net with a place/transition net. Each coloured place becomes one
 * plain place per colour in its full domain, keyed in placespawns by its place–colour pair. Each
 * coloured transition becomes one plain transition per fully defined binding whose guard is
 * satisfied, and it is linked to the place copies that its arc values name. All places are built
 * before any transition, because the transition pass finds their copies in that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase.CPN;
using PetriTool;
using PetriNetBase;
using PetriNetBase.CPN.Binding;
using static PetriNetBase.CPN.Binding.Constraint;
using System.Drawing;

namespace CPNAnalysisComponent.Unfolding
{
    public class CPNUnfolding
    {
        PDNAppDescriptor appDescriptor;

        public CPNUnfolding(PDNAppDescriptor appDescriptor)
        {
            this.appDescriptor = appDescriptor;
        }


        const int OFS = 5;
        public void CreateUnfoldedNet(object sender, EventArgs e)
        {
            var pn = appDescriptor.CurrentPetriNet;
            // The coloured net is captured before the clear and the target is read again
            // afterwards, so the loops read from pn and add nodes only to urn.
            appDescriptor.InvokeCommand(Commands.ClearNet);
            var urn = appDescriptor.CurrentPetriNet;

            //fine unfolding of places
            var placespawns = new Dictionary<UnfoldingHelper.CPlaceTokenPair, Place>();
            foreach (var place in pn.GetColouredPlaces())
            {
                place.Reset();
                int i = 0;
                foreach (var token in place.TokenType.GetFullDomain())
                {
                    // Copies fan out diagonally so they don't stack. For example, the third colour
                    // (i = 2) lands at X+10, Y-10.
                    var newPlace = urn.AddPlace(new Point(place.Coordinate.X + i * OFS, place.Coordinate.Y - i * OFS));
                    // Square brackets in the colour's value string become braces in the new
                    // place's name.
                    newPlace.Name = string.Format("{0}--{1}", place.Name, token.ValueString.Replace("[", "{").Replace("]", "}"));
                    // Each copy starts with as many tokens as that colour has in the coloured
                    // place's initial marking.
                    newPlace.InitialTokenCount = place.InitialTokens[token];
                    // Dictionary.Add throws on a repeated key, so the full domain has to yield
                    // each colour once.
                    placespawns.Add(new UnfoldingHelper.CPlaceTokenPair(place, token), newPlace);
                    i++;
                }
            }

            //unfold transitions
            foreach (var tr in pn.GetColouredTransitions())
            {
                // f counts only the transitions actually created, so horizontal offsets step per
                // accepted binding and not per candidate.
                var f = 0;
                tr.Reset();
                //New a binding generator for each coloured transition
                var pbg = CreatePBG(tr);
                while (pbg.NextBinding())
                {
                    //Get all bindings
                    if (pbg.IsFullyDefined)
                    {
                        // The guard reads variable values, so the tokens must be bound to the
                        // variables before Eval. Otherwise the guard would judge the previous
                        // candidate.
                        pbg.SetBindendTokensToVariables();
                        // Only Satisfied bindings produce a transition; every other result drops
                        // the candidate.
                        if (tr.GuardConstraint.Eval() == ConstraintSatisfaction.Satisfied)
                        {
                            var binding = pbg.CreateGlobalBindingFromCurrent();
                            var newTransition = urn.AddTransition(
                                new Point(
                                    tr.Coordinate.X + f * OFS,
                                    tr.Coordinate.Y),
                                tr.Orientation);
                            newTransition.Name = Node.RepairNodeName(string.Format("{0}_where_{1}", tr.Name, binding.VariableValueString));
                            f++;

                            //create connections to places
                            foreach (var ie in tr.InputEdges)
                            {
                                // Arcs that aren't coloured, or whose source isn't a coloured
                                // place, are skipped and add no arcs.
                                var red = ie as ColouredEdge;
                                var rip = ie.RealSource as ColouredPlace;
                                if (red != null && rip != null)
                                {
                                    // Arc values are read while the current binding is still set
                                    // on the variables, so they match this transition copy.
                                    foreach (var tok in red.ArcExpressionValues)
                                    {
                                        // Lookup throws if the arc value is outside the place's
                                        // full domain. One unit arc is added per value, so a
                                        // repeated colour gives parallel arcs whose weights add up.
                                        var place = placespawns[new UnfoldingHelper.CPlaceTokenPair(rip, tok.Token)];
                                        urn.AddEdge(place, newTransition, null);
                                    }
                                }
                            }
                            // Mirrors the input pass. Each output arc value adds one arc to the
                            // matching place copy, and a value outside the domain throws in the
                            // same way.
                            foreach (var oe in tr.OutputEdges)
                            {
                                var red = oe as ColouredEdge;
                                var rip = oe.RealTarget as ColouredPlace;
                                if (red != null && rip != null)
                                {
                                    foreach (var tok in red.ArcExpressionValues)
                                    {
                                        var place = placespawns[new UnfoldingHelper.CPlaceTokenPair(rip, tok.Token)];
                                        urn.AddEdge(newTransition, place, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create a possible binding generator for a coloured transition.
        /// </summary>
        /// <param name="ct">A coloured transition instance.</param>
        /// <returns>A possible binding generator instance.</returns>
        private ColouredTransition.PossibleBindingGenerator CreatePBG(ColouredTransition ct)
        {
            var pbg = new ColouredTransition.PossibleBindingGenerator();
            foreach (MultiValue mut in ct.ConnectedMultiValues)
            {
                for (int i = 0; i < mut.TokenType.Dimension; i++)
                {
                    SingleValue sv = mut[i];
                    // Constants have a fixed value, so only the other single values get a domain
                    // to enumerate. For a tuple such as (x, 3), only x is added, with dimension
                    // 0's full domain.
                    if (!(sv is ConstantValue))
                    {
                        pbg.AddValueDomain(sv, mut.TokenType[i].GetFullDomain().ToList());
                    }
                }
            }
            return pbg;
        }

    }

    public class UnfoldingHelper
    {
        /// <summary>
        /// Keys placespawns. A pair rebuilt from an arc value finds the entry made during place
        /// unfolding only if both the place and the token compare equal.
        /// </summary>
        public struct CPlaceTokenPair
        {
            private ColouredPlace place;
            private ColouredDescartesToken token;
            public ColouredPlace Place {  get { return place;  } }
            public ColouredDescartesToken Token { get { return token; } }

            public CPlaceTokenPair(ColouredPlace place, ColouredDescartesToken token)
            {
                this.place = place;
                this.token = token;
            }

            public override bool Equals(object obj)
            {
                CPlaceTokenPair pt = (CPlaceTokenPair)obj;
                return pt.Place.Equals(Place) && pt.Token.Equals(Token);
            }

            public override int GetHashCode()
            {
                // Hashes the same two fields that Equals compares, which keeps equal keys in the
                // same bucket.
                return place.GetHashCode() * 31 + token.GetHashCode();
            }

            public override string ToString()
            {
                return string.Format("({0},{1})", place.Name, token.ValueString);
            }
        }
    }
}
