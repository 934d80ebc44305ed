using System;
using System.Collections.Generic;
using PetriNetBase;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;
using MDDAnalysisComponent.Garvevex.Groups;

namespace MDDAnalysisComponent.Garvevex.StateDescriptor
{
    /// <summary>
    /// Provides a representation of the states of the set of coloured places.
    /// </summary>
    public class ColouredStatesDescriptor : AbstractStatesDescriptor<ColouredPlace>
    {
        /// <summary>
        /// The captured states, each holding a copy of the token multiset of every place of the
        /// set.
        /// </summary>
        protected List<MultiSet<ColouredDescartesToken>[]> states = new List<MultiSet<ColouredDescartesToken>[]>();

        /// <summary>
        /// Returned as is by GloballyReachableStates; nothing in this class adds to it.
        /// </summary>
        private HashSet<int> globallyReachable = new HashSet<int>();

        /// <summary>
        /// Creates a new descriptor for a given set of places.
        /// </summary>
        /// <param name="places"> The places of the descriptor. Cannot be null.</param>
        public ColouredStatesDescriptor(ICollection<ColouredPlace> places) : base(places)
        {

        }

        /// <summary>
        /// Returns the index of the stored state whose multisets equal the current tokens,
        /// capturing a new state when none matches. The search is linear in the number of stored
        /// states.
        /// </summary>
        public override int GetCurrentStateId()
        {
            for (int i = 0; i < states.Count; i++)
            {
                MultiSet<ColouredDescartesToken>[] state = states[i];

                bool noMatch = false;
                foreach (ColouredPlace pl in placeMap.Keys)
                {
                    if (!pl.Tokens.Equals(state[placeMap[pl]]))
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

        /// <summary>
        /// Appends a copy of the current marking and notifies listeners. The new state's id is its
        /// index, so ids stay dense and start at 0.
        /// </summary>
        protected virtual int CaptureCurrentState()
        {
            MultiSet<ColouredDescartesToken>[] state = new MultiSet<ColouredDescartesToken>[placeMap.Keys.Count];

            foreach (ColouredPlace pl in placeMap.Keys)
            {
                state[placeMap[pl]] = pl.Tokens.MakeCopy();
            }

            states.Add(state);
            NotifyAll();

            return (states.Count - 1);
        }

        /// <summary>
        /// Each place gets a copy of the stored multiset, so firing afterwards leaves the stored
        /// state as it was.
        /// </summary>
        public override void RestoreState(int stateId)
        {
            MultiSet<ColouredDescartesToken>[] state = states[stateId];

            foreach (ColouredPlace pl in placeMap.Keys)
            {
                pl.Tokens = state[placeMap[pl]].MakeCopy();
            }
        }

        /// <summary>
        /// Tests enablement using only the places of this set: some binding satisfies the guard
        /// (cut down to these places) and its tokens can be taken from these places. Arcs from
        /// places outside the set are not checked, but the variables they bind still take their
        /// values from those places' tokens.
        /// </summary>
        public override bool IsTransitionEnabled(TransitionNode transition)
        {
            ColouredTransition ctrans = transition as ColouredTransition;
            if (ctrans == null)
            {
                throw new ArgumentException("The given transition is not coloured.");
            }
            ctrans.ContainingNet.ColouredNetData.ResetAllVariables();
            ColouredTransition.PossibleBindingGenerator pbg = ctrans.CreatePossibleBindingGenerator();
            Constraint constraint = ctrans.GuardConstraint.Clone();
            constraint.Accept(new PlaceEliminatorConstraintVisitor(this.Places, null));
            while (pbg.NextBinding())
            {
                if (pbg.IsFullyDefined)
                {
                    pbg.SetBindendTokensToVariables();
                    if (constraint.Eval() == Constraint.ConstraintSatisfaction.Satisfied && MDD2KColouredGroups.TryToLockCurrentBinding(ctrans, this.Places))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        protected override void ClearStates()
        {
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

        /// <summary>
        /// Writes the globally reachable states with the tokens of every place to the console.
        /// </summary>
        internal void WriteGloballyStates()
        {
            foreach (int i in globallyReachable)
            {
                string t = "";
                foreach (ColouredPlace p in placeMap.Keys)
                {
                    t += p + "=" + Parser.TokensToString(states[i][placeMap[p]]) + " ";
                }
                System.Console.WriteLine("{0}:: {1}", i, t);
            }
            System.Console.WriteLine();
            System.Console.WriteLine();
        }

        /// <summary>
        /// The number of the given tokens on the place in the given state; with a null token, the
        /// number of all its tokens. Throws if the place is not part of this set.
        /// </summary>
        public int GetTokenCount(int stateID, ColouredPlace place, ColouredDescartesToken token)
        {
            MultiSet<ColouredDescartesToken> tokens = states[stateID][placeMap[place]];
            return token == null ? tokens.ElementCount : tokens[token];
        }
    }
}
