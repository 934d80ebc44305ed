using System.Collections.Generic;
using System.Text;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// A partial solution (C, x, sigma, r): the state equation solution x under the constraints C,
    /// a firing sequence sigma whose firing counts stay within x, and the remainder r = x minus the
    /// counts of sigma. With r = 0 it is a full solution: sigma reaches the target.
    /// </summary>
    public class PartialSolution
    {
        private static int id = 0; // GV unique identifier

        public StEqSolution StateEqSolution { get; private set; }
        /// <summary>
        /// Transition indices in firing order.
        /// </summary>
        public Vector Sequence { get; private set; }
        public Vector FinalMarking { get; private set; }
        public Vector Remainder { get; private set; }
        /// <summary>
        /// For an intermediate partial solution the remainder of the one it was cut from, else null.
        /// </summary>
        public Vector OriginalRemainder { get; private set; }
        public bool IsIntermediate { get; private set; }
        public bool IsFiltered { get; private set; }
        public TinvChain DistantInvariants { get; set; }
        public string GvId { get; private set; }

        public PartialSolution(StEqSolution steqsol, Vector sequence, Vector finalMarking)
        {
            StateEqSolution = steqsol;
            Sequence = sequence;
            FinalMarking = finalMarking;
            Remainder = new Vector(steqsol.Solution);
            for (int i = 0; i < sequence.Length; i++)
            {
                --Remainder[sequence[i]];
            }
            OriginalRemainder = null;
            IsIntermediate = false;
            IsFiltered = false;
            DistantInvariants = new TinvChain();
            GvId = "PS_" + (id++);
        }

        public bool IsFullSolution
        {
            get
            {
                for (int t = 0; t < Remainder.Length; t++)
                {
                    if (Remainder[t] != 0)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// T-invariant filter. A partial solution stored on this one's state equation solution or an
        /// ancestor of it, whose solution vector is smaller by a T-invariant (W*d = 0, d >= 0, d != 0)
        /// and which ended in the same marking, makes this one superfluous: the constraints added
        /// since only made the solver add the invariant, and firing it led back to the same state.
        /// Repeating that would add the invariant again and again.
        /// Returns 0 when no such partial solution exists; 1 when the invariant was fired in full and
        /// the same transitions are still due (the invariant may help only when fired at an earlier
        /// point of the sequence, see GetIntermediateSolutions); 2 when part of the invariant is
        /// left in the remainder as well.
        /// </summary>
        public int CanBeFilteredByTinvariants(PetriNetMatrix netMatrix, out PartialSolution similar)
        {
            similar = null;
            for (StEqSolution sol = StateEqSolution; sol != null; sol = sol.Parent)
            {
                foreach (PartialSolution other in sol.PartialSolutions)
                {
                    if (other == this || !FinalMarking.Equals(other.FinalMarking))
                        continue;
                    if (!IsTinvariantDifference(StateEqSolution.Solution, other.StateEqSolution.Solution, netMatrix))
                        continue;
                    similar = other;
                    IsFiltered = true;
                    return Remainder.Equals(other.Remainder) ? 1 : 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// d = x - y is non-negative, not zero and a T-invariant.
        /// </summary>
        private static bool IsTinvariantDifference(Vector x, Vector y, PetriNetMatrix netMatrix)
        {
            bool nonZero = false;
            for (int t = 0; t < x.Length; t++)
            {
                if (x[t] < y[t])
                    return false;
                if (x[t] > y[t])
                    nonZero = true;
            }
            if (!nonZero)
                return false;
            for (int p = 0; p < netMatrix.PlaceCount; p++)
            {
                int sum = 0;
                for (int t = 0; t < x.Length; t++)
                {
                    sum += netMatrix[p, t] * (x[t] - y[t]);
                }
                if (sum != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Partial solutions cut at the intermediate markings of the sequence that are better for
        /// the transitions still due than the final one: a place they lack tokens on held more, or
        /// a place inhibiting them held fewer. Each keeps this one's remainder as
        /// OriginalRemainder, so increment constraints are built for the transitions stuck at the
        /// end, but at the earlier point. Those already in the catalog are skipped.
        /// </summary>
        public List<PartialSolution> GetIntermediateSolutions(PetriNetMatrix netMatrix, Vector m0, PartialSolutionCatalog catalog)
        {
            var lacking = new HashSet<int>();
            var inhibiting = new HashSet<int>();
            for (int t = 0; t < Remainder.Length; t++)
            {
                if (Remainder[t] <= 0)
                    continue;
                for (int p = 0; p < netMatrix.PlaceCount; p++)
                {
                    if (FinalMarking[p] < netMatrix.GetPT(p, t))
                        lacking.Add(p);
                    if (netMatrix.GetInhibitor(p, t))
                        inhibiting.Add(p);
                }
            }

            var intermediates = new List<PartialSolution>();
            var prefix = new List<int>();
            Vector m = new Vector(m0);
            for (int k = 0; k < Sequence.Length; k++)
            {
                bool better = false;
                foreach (int p in lacking)
                {
                    better |= m[p] > FinalMarking[p];
                }
                foreach (int p in inhibiting)
                {
                    better |= m[p] < FinalMarking[p];
                }
                if (better)
                {
                    PartialSolution ps = new PartialSolution(StateEqSolution, new Vector(prefix), m);
                    ps.IsIntermediate = true;
                    ps.OriginalRemainder = new Vector(Remainder);
                    if (!Config.StorePartialSolutions || !catalog.Contains(ps))
                    {
                        intermediates.Add(ps);
                        if (Config.StorePartialSolutions)
                        {
                            catalog.Add(ps);
                        }
                    }
                }
                prefix.Add(Sequence[k]);
                m = netMatrix.FireTransition(m, Sequence[k]);
            }
            return intermediates;
        }

        /// <summary>
        /// Transitions whose counts differ between the two solution vectors.
        /// </summary>
        public static HashSet<int> GetDifferenceTransitions(PartialSolution a, PartialSolution b, PetriNetMatrix netMatrix)
        {
            var diff = new HashSet<int>();
            for (int t = 0; t < netMatrix.TransitionCount; t++)
            {
                if (a.StateEqSolution.Solution[t] != b.StateEqSolution.Solution[t])
                    diff.Add(t);
            }
            return diff;
        }

        /// <summary>
        /// The input places of the transitions.
        /// </summary>
        public static HashSet<int> GetPlacesForTransitions(HashSet<int> transitions, PetriNetMatrix netMatrix)
        {
            var places = new HashSet<int>();
            foreach (int t in transitions)
            {
                for (int p = 0; p < netMatrix.PlaceCount; p++)
                {
                    if (netMatrix.GetPT(p, t) > 0)
                        places.Add(p);
                }
            }
            return places;
        }

        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            str.Append("x=" + StateEqSolution.Solution.ToString(true));
            str.Append(" sigma=[");
            for (int i = 0; i < Sequence.Length; i++)
            {
                str.Append((i > 0 ? " " : "") + "t" + Sequence[i]);
            }
            str.Append("] r=" + Remainder.ToString(true));
            str.Append(" m=" + FinalMarking);
            if (IsIntermediate)
                str.Append(" (intermediate)");
            return str.ToString();
        }
    }
}
