using System;
using System.Collections.Generic;
using System.Linq;
using lpsolve55;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// Derives increment constraints for a partial solution whose remaining transitions cannot
    /// fire. Source SCCs of the disabled transitions and the places blocking them each yield a
    /// constraint. The constraint demands that more tokens arrive, or for inhibitor arcs that
    /// tokens leave.
    /// </summary>
    class IncrementBuilder
    {
        #region private fields

        /// <summary>
        ///  initial marking
        /// </summary>
        private Vector m_init;

        /// <summary>
        ///  maximum possible markings
        /// </summary>
        private Vector m_max;

        private PetriNetMatrix netMatrix;

        #endregion


        #region constructor / initialization

        /// <summary>
        /// m_max may be left null; only ExceedsMaximumByPInvariants reads it, where a negative
        /// entry means undefined.
        /// </summary>
        public IncrementBuilder(PetriNetMatrix netMatrix, Vector m_init, Vector m_max = null)
        {
            this.m_init = m_init;
            this.netMatrix = netMatrix;
            this.m_max = m_max;
        }

        #endregion


        #region high level methods

        /// <summary>
        /// Returns null when some tuple yields no constraint and nothing else can help, which means
        /// this branch gives no increment. badGuessOccured is set when a tuple's token count might
        /// be too large because an earlier intermediate marking held more tokens (or fewer, for
        /// inhibitors) than m1.
        /// </summary>
        public ConstrList GetIncrementConstraints(PartialSolution ps, out bool badGuessOccured)
        {
            badGuessOccured = false;
            ConstrList list = new ConstrList();
            // compute the last marking from full sigma' sequence
            Vector m1 = netMatrix.FireSequence(m_init, ps.Sequence);
            // compute max and min marking
            // the minimum / maximum serve only for evaluating bad guesses
            Vector max = new Vector(m_init);
            // max and min start at m_init, so both bounds always include the initial marking.
            Vector min = new Vector(m_init);

            // Without subtree omission the bounds come from replaying the fired sequence step by
            // step. With it they are estimated from the fired counts (solution minus remainder)
            // times the positive and negative matrix entries separately.
            if (!Config.UseSubtreeOmission)
            {
                Vector monoM = new Vector(m_init);
                for (int i = 0; i < ps.Sequence.Length; i++)
                {
                    monoM = netMatrix.FireTransition(monoM, ps.Sequence[i]);
                    for (int j = 0; j < netMatrix.PlaceCount; j++)
                    {
                        max[j] = Math.Max(max[j], monoM[j]);
                    }
                    for (int j = 0; j < netMatrix.PlaceCount; j++)
                    {
                        min[j] = Math.Min(min[j], monoM[j]);
                    }
                }
            }
            else
            {
                for (int p = 0; p < netMatrix.PlaceCount; p++)
                {
                    for (int t = 0; t < netMatrix.TransitionCount; t++)
                    {
                        // A positive matrix entry means the transition adds tokens to p, so it can
                        // only raise the maximum. Negative entries can only lower the minimum.
                        if (netMatrix[p, t] > 0) // <=> PRE
                        {
                            max[p] += netMatrix[p, t] * (ps.StateEqSolution.Solution[t] - ps.Remainder[t]);
                        }
                        else if (netMatrix[p, t] < 0)
                        {
                            min[p] += netMatrix[p, t] * (ps.StateEqSolution.Solution[t] - ps.Remainder[t]);
                        }
                    }
                }
            }


            // normal tuples

            List<STXtuple> normalTuples = GetTuples(ps, m1);
            // inhibitor tuples are searched only if there are some
            List<STXtuple> inhibitorTuples = null;
            if (netMatrix.HasInhibitor)
            {
                inhibitorTuples = GetInhibitorTuples(ps, m1);
            }

            ConsoleHandler.Instance.WriteLine("\t" + normalTuples.Count + " normal tuples found:", 4);

            // _k exists only to number tuples in the log output.
            int _k = 1;
            foreach (STXtuple tuple in normalTuples)
            {
                // for each source tuple generate increment constraint
                ConsoleHandler.Instance.WriteLine("\t\tTuple" + _k++ + ": " + tuple, 4);

                // compute the number of tokens needed
                int nTokensNeeded = NumberOfTokensNeeded(tuple, m1);
                ConsoleHandler.Instance.WriteLine(String.Format("\t\t\t{0} tokens needed", nTokensNeeded), 4);

                // create constraint for this tuple
                IncrementConstraint incrConstraint = CalculateIncrementConstraint(tuple, nTokensNeeded, ps);

                // The state equation doesn't need to hold after such an increment,
                // because of the relaxation of the tokens count on some places due to ignored transition's preconditions.
                // But in theory, if I have a bad increment and state equation doesn't hold, then I should omit it.
                if (Config.CheckStateEquBeforeIncrement)
                {
                    // The test asks whether the state equation still admits the tuple's current
                    // total plus nTokensNeeded. For example, places holding 1 and 2 tokens with 3
                    // needed give sum 6, tested as GE.
                    int sum = 0;
                    foreach (int s in tuple.S)
                    {
                        sum += m1[s];
                    }
                    sum += nTokensNeeded;
                    if (!LpSolveTool.StateEqationTest(netMatrix, m_init, tuple.S, sum, lpsolve.lpsolve_constr_types.GE))
                    {
                        ConsoleHandler.Instance.WriteLine("\t\t\tState equation doesn't hold!", 4);
                        incrConstraint = null;
                    }
                }


                if (incrConstraint != null)
                {
                    ConsoleHandler.Instance.WriteLine("\t\t\t" + incrConstraint, 4);
                }

                // check for bad guesses; if they are possible, compute other constraints suited for bad guess cases
                IncrementConstraint badConstraint = null;
                bool badGuessPossible = false;
                foreach (int s in tuple.S)
                {
                    // If some place in the tuple held more tokens earlier than in m1, firing in
                    // another order might have enabled the transition, so the computed count may
                    // be an overestimate.
                    if (m1[s] < max[s])
                    {
                        badGuessPossible = true;
                        break;
                    }
                }
                if (badGuessPossible)
                {
                    badGuessOccured = true;
                    ConsoleHandler.Instance.WriteLine("\t\t\tBad guess could occur!", 4);
                }
                // The conservative constraint asks for just one extra token. When nTokensNeeded is
                // already 1 the normal constraint is the same, so it is not computed twice.
                if (badGuessPossible && nTokensNeeded != 1)
                {
                    badGuessOccured = true;
                    ConsoleHandler.Instance.WriteLine("\t\t\tFinding conservative constraints:", 4);
                    badConstraint = CalculateIncrementConstraint(tuple, 1, ps);
                    if (badConstraint != null)
                    {
                        ConsoleHandler.Instance.WriteLine("\t\t\t" + badConstraint, 4);
                    }
                }

                // add incr. constraint into the constraint set, if any is found for this tuple
                if (incrConstraint == null && badConstraint == null)
                {
                    ConsoleHandler.Instance.WriteLine("\t\t\tNo increment constraint can be added to this tuple...", 4);
                    // inhibitor tuples may still provide constraints
                    if (netMatrix.HasInhibitor && inhibitorTuples.Count != 0)
                    {
                        // inhibitorTuples is non-null here, because the HasInhibitor test above
                        // both guarded its creation and is checked first.
                        continue;
                    }
                    return null;
                }
                else
                {
                    if (badConstraint != null)
                    {
                        list.Add(badConstraint);
                    }
                    if (incrConstraint != null)
                    {
                        list.Add(incrConstraint);
                    }
                }
            }


            // inhibitor tuples
            if (netMatrix.HasInhibitor)
            {
                ConsoleHandler.Instance.WriteLine("\t" + inhibitorTuples.Count + " inhibitor tuples found:", 4);

                _k = 1;
                foreach (STXtuple tuple in inhibitorTuples)
                {
                    // for each source tuple generate increment constraint
                    ConsoleHandler.Instance.WriteLine("\t\tTuple" + _k++ + ": " + tuple, 4);

                    // For inhibitor tuples the count is tokens that must be removed, and the
                    // state-equation check below uses LE with sum minus that count.
                    int nTokensNeeded = NumberOfTokensToRemove(tuple, m1);
                    ConsoleHandler.Instance.WriteLine(String.Format("\t\t\t{0} tokens to be removed", nTokensNeeded), 4);

                    // create constraint for this tuple
                    IncrementConstraint incrConstraint = CalculateInhibitorIncrementConstraint(tuple, nTokensNeeded, ps);

                    // for an explanation see above, the same for inhibitor tuples as for normal tuples
                    if (Config.CheckStateEquBeforeIncrement)
                    {
                        int sum = 0;
                        foreach (int s in tuple.S)
                        {
                            sum += m1[s];
                        }
                        sum -= nTokensNeeded;
                        if (!LpSolveTool.StateEqationTest(netMatrix, m_init, tuple.S, sum, lpsolve.lpsolve_constr_types.LE))
                        {
                            ConsoleHandler.Instance.WriteLine("\t\t\tState equation doesn't hold!", 4);
                            incrConstraint = null;
                        }
                    }


                    if (incrConstraint != null)
                    {
                        ConsoleHandler.Instance.WriteLine("\t\t\t" + incrConstraint, 4);
                    }

                    // check for bad guesses; if they are possible, compute other constraints suited for bad guess cases
                    IncrementConstraint badConstraint = null;

                    bool badGuessPossible = false;
                    foreach (int s in tuple.S)
                    {
                        // Mirrors the normal case: a lower earlier token count means a different
                        // order might have cleared the inhibitor with fewer removals.
                        if (m1[s] > min[s])
                        {
                            badGuessPossible = true;
                            break;
                        }
                    }
                    if (badGuessPossible)
                    {
                        badGuessOccured = true;
                    }
                    if (badGuessPossible && nTokensNeeded != 1)
                    {
                        ConsoleHandler.Instance.WriteLine("\t\t\tBad guess could occur! Finding conservative constraints:", 4);
                        badConstraint = CalculateInhibitorIncrementConstraint(tuple, 1, ps);
                        if (badConstraint != null)
                        {
                            ConsoleHandler.Instance.WriteLine("\t\t\t" + badConstraint, 4);
                        }
                    }

                    // add incr. constraint into the constraint set, if any is found for this tuple
                    if (incrConstraint == null && badConstraint == null)
                    {
                        ConsoleHandler.Instance.WriteLine("\t\t\tNo increment constraint can be added to this tuple...", 4);
                        // Unlike normal tuples, an inhibitor tuple with no constraint always
                        // aborts.
                        return null;
                    }
                    else
                    {
                        if (badConstraint != null)
                        {
                            list.Add(badConstraint);
                        }
                        if (incrConstraint != null)
                        {
                            list.Add(incrConstraint);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Builds a graph where each blocking place points to the disabled transitions it starves,
        /// and each disabled transition points to the blocking places it would feed. Source SCCs
        /// are the blocking groups that no other stuck transition could unblock.
        /// </summary>
        private List<STXtuple> GetTuples(PartialSolution ps, Vector m1)
        {
            // build auxiliary graph
            Graph g = new Graph();
            // add transitions which are currently disabled
            for (int i = 0; i < ps.Remainder.Length; i++)
            {
                // OriginalRemainder takes precedence when present; only transitions still due to
                // fire count as stuck.
                if ((ps.OriginalRemainder == null ? ps.Remainder[i] > 0 : ps.OriginalRemainder[i] > 0) && netMatrix.IsDisabledByArc(m1, i))
                {
                    g.Transitions.Add(i, new GraphNode(i));
                }
            }
            // if all occurring transitions are enabled in second marking, return empty list
            if (g.Transitions.Count == 0)
            {
                return new List<STXtuple>();
            }
            // add places that prevent the transitions to fire
            for (int i = 0; i < netMatrix.PlaceCount; i++)
            {
                foreach (var pair in g.Transitions)
                {
                    // A place is blocking when the transition's input weight exceeds its tokens in
                    // m1. The break stops a place being added twice, which the dictionary would
                    // reject.
                    if (netMatrix.GetPT(i, pair.Key) > m1[i])
                    {
                        g.Places.Add(i, new GraphNode(i));
                        break;
                    }
                }
            }
            // add edges from the places to the transitions which do not fire
            foreach (var placePair in g.Places)
            {
                foreach (var transitionPair in g.Transitions)
                {
                    if (netMatrix.GetPT(placePair.Key, transitionPair.Key) > m1[placePair.Key])
                    {
                        placePair.Value.NextNodes.Add(transitionPair.Key, transitionPair.Value);
                    }
                }
            }
            // add edges from the transitions (to-be-enabled transitions) to the places
            foreach (var transitionPair in g.Transitions)
            {
                foreach (var placePair in g.Places)
                {
                    if (netMatrix[placePair.Key, transitionPair.Key] > 0)
                    {
                        transitionPair.Value.NextNodes.Add(placePair.Key, placePair.Value);
                    }
                }
            }
            return g.GetSourceSCCs();
        }

        /// <summary>
        /// Same construction for inhibitor arcs: a place blocks when it has an inhibitor arc to the
        /// transition and is non-empty. A transition points to places it consumes from, since
        /// firing it could empty them.
        /// </summary>
        private List<STXtuple> GetInhibitorTuples(PartialSolution ps, Vector m1)
        {
            // build auxiliary graph
            Graph g = new Graph();
            // add transitions which are currently disabled
            for (int i = 0; i < ps.Remainder.Length; i++)
            {
                if ((ps.OriginalRemainder == null ? ps.Remainder[i] > 0 : ps.OriginalRemainder[i] > 0) && netMatrix.IsDisabledByInhibitor(m1, i))
                {
                    g.Transitions.Add(i, new GraphNode(i));
                }
            }
            // if all occurring transitions are enabled in second marking, return empty list
            if (g.Transitions.Count == 0)
            {
                return new List<STXtuple>();
            }
            // add places that prevent the transitions to fire
            for (int i = 0; i < netMatrix.PlaceCount; i++)
            {
                foreach (var pair in g.Transitions)
                {
                    if (netMatrix.GetInhibitor(i, pair.Key) && m1[i] > 0)
                    {
                        g.Places.Add(i, new GraphNode(i));
                        break;
                    }
                }
            }
            // add edges from the places to the transitions, which do not fire
            foreach (var placePair in g.Places)
            {
                foreach (var transitionPair in g.Transitions)
                {
                    if (netMatrix.GetInhibitor(placePair.Key, transitionPair.Key))
                    {
                        placePair.Value.NextNodes.Add(transitionPair.Key, transitionPair.Value);
                    }
                }
            }
            // add edges from the transitions (to-be-enabled transitions) to the places
            // the edge corresponds to the incidence matrix - there'll be an edge from transition to
            // place with negative incidence matrix value (in fact, edge from transition to place
            // corresponds to arc from place to transition - I do not use form with incidence matrix
            // because it cannot expression inhibitors
            foreach (var transitionPair in g.Transitions)
            {
                foreach (var placePair in g.Places)
                {
                    if (netMatrix[placePair.Key, transitionPair.Key] < 0)
                    {
                        transitionPair.Value.NextNodes.Add(placePair.Key, placePair.Value);
                    }
                }
            }
            return g.GetSourceSCCs();
        }

        #endregion


        #region low level methods

        // for each input place compute difference of transition's PRE and input place tokens count in m1, decay zeros, then find minimum
        private int NumberOfTokensNeeded(STXtuple tuple, Vector marking)
        {
            // With transitions in the tuple, the cost is the cheapest transition's total deficit
            // over the tuple's places. For example, input weights 3 and 1 against markings 1 and 2
            // give 2 + 0 = 2.
            if (tuple.T.Count != 0)
            {
                // source place sink tuple
                int minima = int.MaxValue;
                int sum;
                foreach (int t in tuple.T)
                {
                    sum = 0;
                    foreach (int s in tuple.S)
                    {
                        sum += Math.Max(netMatrix.GetPT(s, t) - marking[s], 0);
                    }
                    if (sum < minima)
                    {
                        minima = sum;
                    }
                }
                return minima;

            }
            else
            {
                // mark the only place in tuple
                int p = 0;
                foreach (int place in tuple.S)
                {
                    p = place;
                }

                // transition -> tokens
                var sorter = new SortedList<int, HashSet<int>>();
                int tokens;
                foreach (int t in tuple.X)
                {
                    tokens = netMatrix.GetTP(p, t);
                    if (!sorter.ContainsKey(tokens))
                    {
                        sorter.Add(tokens, new HashSet<int>());
                    }
                    sorter[tokens].Add(t);
                }

                // now solve the problem
                int answer = 0;
                int out_answer = 0;
                // This walks the groups of output weight from largest to smallest. The carry from
                // each group is its input demand minus what it returns. Only positive carries add
                // to the answer. The result is how many tokens the place needs beyond m1.
                for (int i = sorter.Count - 1; i >= 0; i--)
                {
                    int tokens2 = sorter.Keys[i];
                    out_answer -= tokens2 * (sorter[tokens2].Count - 1);
                    foreach (int t in sorter[tokens2])
                    {
                        out_answer += netMatrix.GetPT(p, t);
                    }
                    if (out_answer > 0)
                    {
                        answer += out_answer;
                    }
                    out_answer = -tokens2;
                }
                return answer - marking[p];
            }
        }

        private int NumberOfTokensToRemove(STXtuple tuple, Vector marking)
        {
            // The cost is the smallest number of tokens any transition's inhibitor places hold,
            // since all of them must be emptied for that transition.
            if (tuple.T.Count != 0)
            {
                // source place sink tuple

                int minima = int.MaxValue;
                int sum;
                foreach (int t in tuple.T)
                {
                    sum = 0;
                    foreach (int s in tuple.S)
                    {
                        if (netMatrix.GetInhibitor(s, t))
                        {
                            sum += marking[s];
                        }
                    }
                    if (sum < minima)
                    {
                        minima = sum;
                    }
                }
                return minima;
            }
            else
            {
                // mark the only place in tuple
                int p = 0;
                foreach (int place in tuple.S)
                {
                    p = place;
                }
                return marking[p];
            }
        }

        #endregion


        // computes increment constraint from tuple by the following rules:
        // all transitions that have already fired and add tokens to the tuple's places get a coefficient in the constraint
        // in this function we compute only constraint for given set of transitions (given by constraints vector), final constraint will be a sum of previous constraints with this new one
        public IncrementConstraint CalculateIncrementConstraint(STXtuple tuple, int n, PartialSolution ps)
        {
            // for each transition, find the number of tokens needed
            int[] constraints = new int[netMatrix.TransitionCount];
            // init constraint vector
            for (int i = 0; i < constraints.Length; i++)
            {
                constraints[i] = 0;
            }

            // all transitions that take part in solution (x >= ps.StateEqSolution.Solution[i], so there are zeros on all other places) and haven't already fire
            var normalSts = new HashSet<int>();

            // find normal ST tuples
            for (int i = 0; i < netMatrix.TransitionCount; i++)
            {
                // Remainder 0 means every planned firing of this transition has already happened.
                if (ps.Remainder[i] == 0)
                {
                    int sum = 0;
                    foreach (int s in tuple.S)
                    {
                        sum += netMatrix[s, i];
                    }
                    if (sum > 0)
                    {
                        normalSts.Add(i);
                    }
                }
            }

            // no source transitions exist
            if (normalSts.Count == 0)
            {
                return null;
            }

            // now, solve conservative constraint
            int constSum = n;
            foreach (int s in normalSts)
            {
                // create constraints for all normal ST tuples
                // all normal ST transitions get a new constraint such as lpsolve_constr_types.GE k
                int right_sum = 0;
                foreach (int i in tuple.S)
                {
                    right_sum += netMatrix[i, s];
                }

                constraints[s] = right_sum;

                int left_sum = 0;
                foreach (int si in tuple.S)
                {
                    // Solution minus Remainder is the count already fired; for example, a net +2
                    // on the tuple with 3 firings adds 6.
                    left_sum += netMatrix[si, s] * (ps.StateEqSolution.Solution[s] - ps.Remainder[s]);
                }
                constSum += left_sum;
            }

            return new IncrementConstraint(constraints, constSum);
        }

        /// <summary>
        /// The inhibitor mirror of CalculateIncrementConstraint: it uses transitions with a
        /// negative net effect on the tuple, with signs flipped so the coefficients count tokens
        /// removed.
        /// </summary>
        private IncrementConstraint CalculateInhibitorIncrementConstraint(STXtuple tuple, int n, PartialSolution ps)
        {
            // for each transition, find the number of tokens needed
            int[] constraints = new int[netMatrix.TransitionCount];
            // init constraint vector
            for (int i = 0; i < constraints.Length; i++)
            {
                constraints[i] = 0;
            }

            // all transitions that take part in solution (x >= ps.StateEqSolution.Solution[i], so there are zeros on all other places) and haven't already fire
            var normalSts = new HashSet<int>();
            // find normal "ST tuples" (from inhibitor view)
            for (int i = 0; i < netMatrix.TransitionCount; i++)
            {
                if (ps.Remainder[i] == 0)
                {
                    int sum = 0;
                    foreach (int s in tuple.S)
                    {
                        sum += netMatrix[s, i];
                    }
                    if (sum < 0)
                    {
                        normalSts.Add(i);
                    }
                }
            }

            // no source transitions exist
            if (normalSts.Count == 0)
            {
                return null;
            }

            // now, solve conservative constraint
            int constSum = n;
            foreach (int s in normalSts)
            {
                // create constraints for all normal ST tuples
                // all normal ST transitions get a new constraint such as lpsolve_constr_types.LE k
                int right_sum = 0;
                foreach (int i in tuple.S)
                {
                    right_sum += -netMatrix[i, s];
                }

                constraints[s] = right_sum;

                int left_sum = 0;
                foreach (int si in tuple.S)
                {
                    left_sum += -netMatrix[si, s] * (ps.StateEqSolution.Solution[s] - ps.Remainder[s]);
                }
                constSum += left_sum;
            }

            return new IncrementConstraint(constraints, constSum);
        }

        /// <summary>
        /// The check is true when the tuple's tokens plus n exceed the sum of the place maxima. It
        /// is false as soon as any maximum is negative (undefined), and it needs m_max to be
        /// non-null.
        /// </summary>
        private bool ExceedsMaximumByPInvariants(STXtuple tuple, int n, Vector m1)
        {
            int st = 0;
            int max = 0;

            foreach (int p in tuple.S)
            {
                st += m1[p];
                if (m_max[p] < 0) // undefined
                {
                    return false;
                }
                max += m_max[p];
            }

            st += n;

            if (st > max)
            {
                return true;
            }

            return false;
        }
    }
}
