using System;
using System.Collections.Generic;
using lpsolve55;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// Either an exact target marking (Reachability) or a list of target predicates (Coverability);
    /// the constructor used decides which, and the other target stays null.
    /// </summary>
    public class ReachabilityParams
    {
        public enum ProblemType { Reachability, Coverability };

        public ProblemType Type { get; private set; }
        public Vector InitialMarking { get; private set; }
        public Vector TargetMarking { get; private set; }
        public List<Predicate> TargetPredicates { get; private set; }
        public List<PredicateConstraint> TransitionConditions { get; private set; }
        public Vector OptimizedFunction { get; private set; }

        // optimization problems can be added through this constructor
        public ReachabilityParams(Vector initialMarking, Vector targetMarking,
            List<PredicateConstraint> transitionConditions, Vector optimizedFunction)
        {
            Type = ProblemType.Reachability;
            InitialMarking = initialMarking;
            TargetMarking = targetMarking;
            TargetPredicates = null;
            TransitionConditions = transitionConditions;
            OptimizedFunction = optimizedFunction == null ? null : optimizedFunction;
        }

        public ReachabilityParams(Vector initialMarking, List<Predicate> targetPredicates,
            List<PredicateConstraint> transitionConditions, Vector optimizedFunction)
        {
            Type = ProblemType.Coverability;
            InitialMarking = initialMarking;
            TargetPredicates = targetPredicates;
            TargetMarking = null;
            TransitionConditions = transitionConditions;
            OptimizedFunction = optimizedFunction == null ? null : optimizedFunction;
        }

        /// <summary>
        /// Turns the target into predicate constraints over the initial marking. Reachability gives
        /// one EQ constraint per place.
        /// </summary>
        public List<PredicateConstraint> GetConstraints(PetriNetMatrix netMatrix)
        {
            var predicateConstraints = new List<PredicateConstraint>();

            if (Type == ProblemType.Reachability)
            {
                for (int i = 0; i < TargetMarking.Length; i++)
                {
                    int[] indices = new int[TargetMarking.Length];
                    for (int j = 0; j < indices.Length; j++)
                    {
                        if (j == i)
                        {
                            indices[j] = 1;
                        }
                        else
                        {
                            indices[j] = 0;
                        }
                    }
                    var pred = new Predicate(indices, lpsolve.lpsolve_constr_types.EQ, TargetMarking[i], null);
                    predicateConstraints.Add(pred.ToConstraint(netMatrix, InitialMarking));
                }
            }
            if (Type == ProblemType.Coverability)
            {
                // add all predicates and a constraint m_0 >= 0
                foreach (Predicate pred in TargetPredicates)
                {
                    predicateConstraints.Add(pred.ToConstraint(netMatrix, InitialMarking));
                }

                // A coverability target does not fix every place, so each place also gets a
                // predicate m[i] >= 0 to keep the final marking non-negative.
                for (int i = 0; i < InitialMarking.Length; i++)
                {
                    int[] indices = new int[InitialMarking.Length];
                    for (int j = 0; j < indices.Length; j++)
                    {
                        if (j == i)
                        {
                            indices[j] = 1;
                        }
                        else
                        {
                            indices[j] = 0;
                        }
                    }
                    var pred = new Predicate(indices, lpsolve.lpsolve_constr_types.GE, 0, null);
                    predicateConstraints.Add(pred.ToConstraint(netMatrix, InitialMarking));
                }
            }
            return predicateConstraints;
        }
    }
}
