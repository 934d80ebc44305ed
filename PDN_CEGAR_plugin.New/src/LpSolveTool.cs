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
    /// Integer programs over the firing count vector x (one column per transition, x >= 0 and
    /// integer), solved with lp_solve.
    /// </summary>
    static class LpSolveTool
    {
        /// <summary>
        /// The solution of the state equation that minimizes objective (all ones when null) under
        /// preds and the extra constraints (may be null); null when there is none. The target
        /// predicates already hold the state equation.
        /// </summary>
        public static Vector Solve(PetriNetMatrix netMatrix, List<PredicateConstraint> preds, ConstrList extra, Vector objective)
        {
            lpsolve.Init("./add-in/lpsolve");
            int lp = lpsolve.make_lp(0, netMatrix.TransitionCount);
            if (lp == 0)
                throw new LpSolveException("LPsolve make error");
            try
            {
                double[] obj = new double[netMatrix.TransitionCount + 1];
                for (int t = 0; t < netMatrix.TransitionCount; t++)
                {
                    lpsolve.set_int(lp, t + 1, true);
                    obj[t + 1] = objective == null ? 1 : objective[t];
                }
                foreach (PredicateConstraint pred in preds)
                {
                    lpsolve.add_constraint(lp, pred.GetLpSolveArray(), pred.LpSolveConstrType, pred.RightHand);
                }
                if (extra != null)
                {
                    foreach (IConstraint constraint in extra)
                    {
                        lpsolve.add_constraint(lp, constraint.GetLpSolveArray(), constraint.LpSolveConstrType, constraint.RightHand);
                    }
                }
                lpsolve.set_obj_fn(lp, obj);
                lpsolve.set_minim(lp);
                lpsolve.lpsolve_return result = lpsolve.solve(lp);
                switch (result)
                {
                    case lpsolve.lpsolve_return.OPTIMAL:
                    case lpsolve.lpsolve_return.SUBOPTIMAL:
                        break;
                    case lpsolve.lpsolve_return.INFEASIBLE:
                        return null;
                    default:
                        throw new LpSolveException("Error solving LP, return: " + result);
                }

                double[] vars = new double[netMatrix.TransitionCount];
                lpsolve.get_variables(lp, vars);
                Vector x = new Vector(netMatrix.TransitionCount);
                for (int t = 0; t < vars.Length; t++)
                {
                    x[t] = (int)Math.Round(vars[t]);
                }
                return x;
            }
            finally
            {
                lpsolve.delete_lp(lp);
            }
        }

        /// <summary>
        /// Is there an x with m0 + W*x >= 0 whose token sum over places compares by type with sum?
        /// </summary>
        public static bool StateEqationTest(PetriNetMatrix netMatrix, Vector m0, HashSet<int> places, int sum, lpsolve.lpsolve_constr_types type)
        {
            int[] arr = new int[netMatrix.PlaceCount];
            foreach (int p in places)
            {
                arr[p] = 1;
            }
            List<PredicateConstraint> preds = MarkingBounds(netMatrix, m0, new Vector(netMatrix.PlaceCount));
            preds.Add(new Predicate(arr, type, sum).ToConstraint(netMatrix, m0));
            return Solve(netMatrix, preds, null, null) != null;
        }

        /// <summary>
        /// Is there an x with m0 + W*x >= pre? If not, a transition with input weights pre can
        /// never fire.
        /// </summary>
        public static bool TransitionUsabilityTest(PetriNetMatrix netMatrix, Vector m0, Vector pre)
        {
            return Solve(netMatrix, MarkingBounds(netMatrix, m0, pre), null, null) != null;
        }

        /// <summary>
        /// The place predicates m[p] >= bound[p] as constraints on x.
        /// </summary>
        private static List<PredicateConstraint> MarkingBounds(PetriNetMatrix netMatrix, Vector m0, Vector bound)
        {
            var preds = new List<PredicateConstraint>();
            for (int p = 0; p < netMatrix.PlaceCount; p++)
            {
                int[] arr = new int[netMatrix.PlaceCount];
                arr[p] = 1;
                preds.Add(new Predicate(arr, lpsolve.lpsolve_constr_types.GE, bound[p]).ToConstraint(netMatrix, m0));
            }
            return preds;
        }
    }
}
