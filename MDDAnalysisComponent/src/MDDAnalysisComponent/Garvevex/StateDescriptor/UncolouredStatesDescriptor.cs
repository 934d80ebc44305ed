/*
 * Records local states of a set of uncoloured places as arrays of token counts, one slot per place
 * at the index placeMap gives it, and numbers them by their position in the list.
 * GetCurrentStateId looks for the live marking among the stored arrays and captures it as a new
 * state when none matches. RestoreState writes a stored array back into the places.
 * IsTransitionEnabled judges a transition using only arcs that touch this set, after mapping
 * reference places to their parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase;
using MDDAnalysisComponent.Common;


namespace MDDAnalysisComponent.Garvevex.StateDescriptor
{
    /// <summary>
    /// Provides a representation of the states of the set of uncoloured places.
    /// </summary>
    public class UncolouredStatesDescriptor : AbstractStatesDescriptor<Place>
    {
        /// <summary>
        /// The captured states, each holding the token count of every place of the set.
        /// </summary>
        protected List<int[]> states = new List<int[]>();

        private HashSet<int> globallyReachable = new HashSet<int>();

        /// <summary>
        /// Creates a new descriptor for a given set of places.
        /// </summary>
        /// <param name="places"> The places of the descriptor. Cannot be null.</param>
        public UncolouredStatesDescriptor(ICollection<Place> places) : base(places)
        {
            
        }

        /// <summary>
        /// This is a linear search: a state matches only when every place's live token count equals
        /// its stored slot. The first stored match wins, and an unseen marking is appended with the
        /// next id.
        /// </summary>
        public override int GetCurrentStateId()
        {
            for (int i = 0; i < states.Count; i++)
            {
                int[] state = states[i];

                // compare 
                bool noMatch = false;
                foreach (Place pl in placeMap.Keys)
                {
                    if (pl.TokenCount != state[placeMap[pl]])
                    {
                        noMatch = true;
                        break;
                    }
                }

                if (!noMatch)
                {
                    return i;
                }
            }

            return CaptureCurrentState();
        }

        protected virtual int CaptureCurrentState()
        {
            int[] state = new int[placeMap.Keys.Count];

            foreach (Place pl in placeMap.Keys)
            {
                state[placeMap[pl]] = pl.TokenCount;
            }

            states.Add(state);
            NotifyAll();

            // Ids are list positions, so the first capture returns 0 and ids stay valid until
            // ClearStates.
            return (states.Count - 1);
        }

        public override void RestoreState(int stateId)
        {
            int[] state = states[stateId];

            foreach (Place pl in placeMap.Keys)
            {
                pl.TokenCount = state[placeMap[pl]];
            }
        }

        public override bool IsTransitionEnabled(TransitionNode transition)
        {
            #region If one of the inhibitors is satisfied return false

            // An inhibitor arc disables the transition when its place lies in this set and holds
            // at least the arc weight; for example, weight 1 blocks on any token.
            foreach (var edge in transition.InputEdges)
            {
                if (edge is VisualEdge)
                    continue;

                if (edge.Inhibitor)
                {
                    // A reference place is replaced by its parent, so arcs drawn from a reference
                    // count against the parent's tokens.
                    var inhibitorPlace = edge.Source as Place;

                    if (inhibitorPlace.HasParentReference())
                    {
                        inhibitorPlace = inhibitorPlace.ReferenceParent as Place;
                    }

                    if (inhibitorPlace.TokenCount >= edge.Weight &&
                        this.Places.Contains(inhibitorPlace))
                    {
                        return false;
                    }
                }
            }

            #endregion

            #region Check to see if all of the incoming arcs are satisfied.

            // For all incoming arcs make sure there are enough tokens to satisfy it,
            Dictionary<Place, int> positiveEdgeCount = new Dictionary<Place, int>();

            foreach (var edge in transition.InputEdges)
            {
                // Take care of the visual edge, and inhibitor edges
                if (edge is VisualEdge || edge.Inhibitor)
                    continue;

                var place = edge.Source as Place;

                if (place.HasParentReference())
                {
                    place = place.ReferenceParent as Place;
                }

                // Arcs from places outside this set are ignored, so the answer depends only on
                // this descriptor's places.
                if (this.Places.Contains(place))
                {
                    if (place.TokenCount < edge.Weight)
                        return false;

                    // Save the result for use in the output edges
                    if (positiveEdgeCount.ContainsKey(place))
                    {
                        positiveEdgeCount[place] += edge.Weight;
                    }
                    else
                    {
                        positiveEdgeCount.Add(place, edge.Weight);
                    }
                }
            }

            // Per-place sums catch several arcs from one place: weights 1 and 2 each pass on a
            // place with 2 tokens, but their total of 3 does not.
            foreach (var pair in positiveEdgeCount)
            {
                if (pair.Key.TokenCount < pair.Value)
                    return false;
            }

            #endregion

            #region Check to see that we do not exceed the capacity of places

            // Output weights are summed per place in the same way, so the capacity test sees the
            // total that firing adds.
            Dictionary<Place, int> outputEdgeCount = new Dictionary<Place, int>();

            foreach (var edge in transition.OutputEdges)
            {
                // Take care of the visual edge, or edge that is not a member of the set
                if (edge is VisualEdge || edge.Inhibitor /* impossible but still */)
                    continue;


                var place = edge.Target as Place;

                if (place.HasParentReference())
                {
                    place = place.ReferenceParent as Place;
                }

                if (this.Places.Contains(place))
                {
                    if (outputEdgeCount.ContainsKey(place))
                    {
                        // Adds this arc's weight to the running total for the place.
                        int temp = 0;
                        outputEdgeCount.TryGetValue(place, out temp);
                        outputEdgeCount.Remove(place);
                        outputEdgeCount.Add(place, temp + edge.Weight);
                    }
                    else
                    {
                        outputEdgeCount.Add(place, edge.Weight);
                    }
                }
            }


            foreach (var pair in outputEdgeCount)
            {
                if (!pair.Key.Capacity.IsUnlimited)
                {
                    // see the weight of the negative edge count
                    int negativeValue = 0;

                    positiveEdgeCount.TryGetValue(pair.Key,out negativeValue);

                    // Capacity is checked on the marking after firing. With 2 tokens, input weight
                    // 1, output weight 2 and capacity 3, the result is 2+2-1=3, which is allowed;
                    // an output weight of 3 would give 4 and disable the transition.
                    if(pair.Key.TokenCount + pair.Value - negativeValue > pair.Key.Capacity.Value)
                        return false;
                }
            }

            #endregion


            return true;
        }

        protected override void ClearStates()
        {
            // Only the stored arrays are cleared; ids restart at 0 with the next capture.
            states.Clear();
        }

        public override ICollection<int> GloballyReachableStates
        {
            get
            {
                return globallyReachable;
            }
        }

        public override int StatesCount
        {
            get
            {
                return states.Count;
            }
        }

        internal void WriteStates()
        {
            for (int i = 0; i < states.Count; i++)
            {
                System.Console.WriteLine("{0}:: {1}", i, MDDHelper.StateWriter(states[i], placeMap));
            }
            System.Console.WriteLine();
            System.Console.WriteLine();
        }

        internal string StatePnString(int stateId)
        {
            return MDDHelper.StateWriter(states[stateId], placeMap);
        }

        internal void WriteStates(System.IO.TextWriter twriter)
        {
            for (int i = 0; i < states.Count; i++)
			{
                twriter.WriteLine("  state ID {0}: {1}", i, MDDHelper.StateWriter(states[i], placeMap));
            }

            twriter.WriteLine();
            twriter.WriteLine();
		}

        public int GetTokenCount(int stateID, Place place)
        {
            // The id must belong to a captured state and the place must be one of this set's
            // places.
            return states[stateID][placeMap[place]];
        }
    }
}
