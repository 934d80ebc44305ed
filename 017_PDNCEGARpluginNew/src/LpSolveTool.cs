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
            int lp = MakeLp(netMatrix.TransitionCount);
            try
            {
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
                double[] obj = new double[netMatrix.TransitionCount + 1];
                for (int t = 0; t < netMatrix.TransitionCount; t++)
                {
                    obj[t + 1] = objective == null ? 1 : objective[t];
                }
                if (!SolveLp(lp, obj))
                    return null;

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
            int lp = MakeLp(netMatrix.TransitionCount);
            try
            {
                AddNonNegativeMarking(lp, netMatrix, m0);
                double[] row = new double[netMatrix.TransitionCount + 1];
                int rh = sum;
                foreach (int p in places)
                {
                    for (int t = 0; t < netMatrix.TransitionCount; t++)
                    {
                        row[t + 1] += netMatrix[p, t];
                    }
                    rh -= m0[p];
                }
                lpsolve.add_constraint(lp, row, type, rh);
                return SolveLp(lp, Ones(netMatrix.TransitionCount));
            }
            finally
            {
                lpsolve.delete_lp(lp);
            }
        }

        /// <summary>
        /// Is there an x with m0 + W*x >= pre? If not, a transition with input weights pre can
        /// never fire.
        /// </summary>
        public static bool TransitionUsabilityTest(PetriNetMatrix netMatrix, Vector m0, Vector pre)
        {
            int lp = MakeLp(netMatrix.TransitionCount);
            try
            {
                for (int p = 0; p < netMatrix.PlaceCount; p++)
                {
                    double[] row = new double[netMatrix.TransitionCount + 1];
                    for (int t = 0; t < netMatrix.TransitionCount; t++)
                    {
                        row[t + 1] = netMatrix[p, t];
                    }
                    lpsolve.add_constraint(lp, row, lpsolve.lpsolve_constr_types.GE, pre[p] - m0[p]);
                }
                return SolveLp(lp, Ones(netMatrix.TransitionCount));
            }
            finally
            {
                lpsolve.delete_lp(lp);
            }
        }

        private static int MakeLp(int columns)
        {
            lpsolve.Init("./add-in/lpsolve");
            int lp = lpsolve.make_lp(0, columns);
            if (lp == 0)
                throw new LpSolveException("LPsolve make error");
            lpsolve.set_verbose(lp, 1);
            for (int t = 1; t <= columns; t++)
            {
                lpsolve.set_int(lp, t, true);
            }
            return lp;
        }

        private static void AddNonNegativeMarking(int lp, PetriNetMatrix netMatrix, Vector m0)
        {
            for (int p = 0; p < netMatrix.PlaceCount; p++)
            {
                double[] row = new double[netMatrix.TransitionCount + 1];
                for (int t = 0; t < netMatrix.TransitionCount; t++)
                {
                    row[t + 1] = netMatrix[p, t];
                }
                lpsolve.add_constraint(lp, row, lpsolve.lpsolve_constr_types.GE, -m0[p]);
            }
        }

        private static double[] Ones(int columns)
        {
            double[] obj = new double[columns + 1];
            for (int t = 1; t <= columns; t++)
            {
                obj[t] = 1;
            }
            return obj;
        }

        /// <summary>
        /// Minimizes obj; true when a solution was found, false when the system is infeasible.
        /// </summary>
        private static bool SolveLp(int lp, double[] obj)
        {
            lpsolve.set_obj_fn(lp, obj);
            lpsolve.set_minim(lp);
            lpsolve.lpsolve_return result = lpsolve.solve(lp);
            switch (result)
            {
                case lpsolve.lpsolve_return.OPTIMAL:
                case lpsolve.lpsolve_return.SUBOPTIMAL:
                    return true;
                case lpsolve.lpsolve_return.INFEASIBLE:
                    return false;
                default:
                    throw new LpSolveException("Error solving LP, return: " + result);
            }
        }
    }
}
