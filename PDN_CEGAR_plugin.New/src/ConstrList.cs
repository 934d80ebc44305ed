using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// Ordered list of constraints. In RemoveRedundancy, the entry at index i is lp_solve row i+1.
    /// </summary>
    public class ConstrList : IEnumerable<IConstraint>
    {
        List<IConstraint> constraints;

        public ConstrList()
        {
            constraints = new List<IConstraint>();
        }

        public ConstrList(int capacity)
        {
            constraints = new List<IConstraint>(capacity);
        }

        /// <summary>
        /// Copies the list but not the constraints: both lists share the same constraint objects,
        /// and only adding or removing entries stays separate.
        /// </summary>
        public ConstrList(ConstrList other) 
        {
            constraints = new List<IConstraint>(other.Count);
            foreach (var constraint in other.constraints)
                constraints.Add(constraint);
        }

        public IConstraint this[int i]
        {
            get { return constraints[i]; }
            set { constraints[i] = value; }
        }

        public void Add(IConstraint constraint)
        {
            constraints.Add(constraint);
        }

        public int Count
        {
            get { return constraints.Count; }
        }

        public IEnumerator<IConstraint> GetEnumerator()
        {
            return constraints.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return constraints.GetEnumerator();
        }

        public ConstrList CreateCopy()
        {
            return new ConstrList(this);
        }

        /// <summary>
        /// Drops every JumpConstraint, then adds one IncrementConstraint per positive entry of the
        /// solution. Zero or negative entries add nothing. For example, solution [0,2,1] adds
        /// (1,3,2) and (2,3,1).
        /// </summary>
        public void TransformJumps(Vector solution)
        {
            var newConstraints = new List<IConstraint>();
            foreach (var constraint in constraints)
            {
                if (!(constraint is JumpConstraint))
                    newConstraints.Add(constraint);
            }

            for (int i = 0; i < solution.Length; i++)
            {
                if (solution[i] > 0)
                    newConstraints.Add(new IncrementConstraint(i, solution.Length, solution[i]));
            }

            this.constraints = newConstraints;
        }

        public int RemoveRedundancy()
        {
            if (this.Count == 0)
                return 0;
            int removed = 0;
            int size = Count;
            // lp_solve row arrays are 1-based with index 0 unused, so length minus one gives the
            // variable count. Every constraint is expected to have this same length.
            int varCount = this[0].GetLpSolveArray().Length - 1;

            // The native library is loaded from a path relative to the working directory.
            lpsolve55.lpsolve.Init("./add-in/lpsolve");
            int lp = lpsolve55.lpsolve.make_lp(0, varCount);
            if (lp == 0)
                throw new LpSolveException("LPsolve make error");

            foreach (var constraint in constraints)
            {
                lpsolve55.lpsolve.add_constraint(lp, constraint.GetLpSolveArray(), constraint.LpSolveConstrType, constraint.RightHand);
            }
            // Only feasibility matters here, so every variable gets weight 1.
            double[] obj_function = new double[varCount + 1];
            for (int i = 0; i <= varCount; i++)
            {
                obj_function[i] = 1;
            }

            lpsolve55.lpsolve.set_obj_fn(lp,obj_function);
            lpsolve55.lpsolve.set_minim(lp);

            lpsolve55.lpsolve.lpsolve_return result = lpsolve55.lpsolve.solve(lp);
            switch (result)
            {
                case lpsolve55.lpsolve.lpsolve_return.OPTIMAL:
                case lpsolve55.lpsolve.lpsolve_return.INFEASIBLE: //We already know this should be feasible, this might be for suboptimaly of found solution
                    // If the whole system is infeasible, nothing is removed and the list stays
                    // unchanged.
                    if (result == lpsolve55.lpsolve.lpsolve_return.INFEASIBLE)
                    {
                        lpsolve55.lpsolve.delete_lp(lp);
                        return 0;
                    }
                    // A constraint is redundant when the remaining rows together with its reversed
                    // inequality have no solution.
                    for (int i = 0; i < size; i++)
                    {
                        //flip the inequality direction
                        lpsolve55.lpsolve.set_constr_type(lp, i+1, lpsolve55.lpsolve.get_constr_type(lp, i+1) == lpsolve55.lpsolve.lpsolve_constr_types.LE ? lpsolve55.lpsolve.lpsolve_constr_types.GE : lpsolve55.lpsolve.lpsolve_constr_types.LE);
                        result = lpsolve55.lpsolve.solve(lp);
                        switch (result)
                        {
                            case lpsolve55.lpsolve.lpsolve_return.OPTIMAL:
                            case lpsolve55.lpsolve.lpsolve_return.INFEASIBLE:
                                break;
                            default: throw new LpSolveException("Error solving LP, return: " + result);

                        }
                        // Still feasible means the constraint cuts off points, so it is restored
                        // and kept.
                        if (result == lpsolve55.lpsolve.lpsolve_return.OPTIMAL) //reset as inequation and continue
                        {
                            lpsolve55.lpsolve.set_constr_type(lp, i+1, lpsolve55.lpsolve.get_constr_type(lp, i + 1) == lpsolve55.lpsolve.lpsolve_constr_types.LE ? lpsolve55.lpsolve.lpsolve_constr_types.GE : lpsolve55.lpsolve.lpsolve_constr_types.LE);
                            continue;
                        }
                        else
                        {
                            removed++;
                            // Deleting a row shifts the later rows down by one. Removing the same
                            // index from the list keeps list index i aligned with row i+1, and i--
                            // checks the entry that moved into this slot.
                            size--;
                            lpsolve55.lpsolve.del_constraint(lp, i + 1); //populated constraints begin at 1
                            this.constraints.RemoveAt(i);
                            i--; //recheck this index
                        }
                    }
                    lpsolve55.lpsolve.delete_lp(lp);
                    // Returns the number of constraints removed from this list.
                    return removed;
                default: throw new LpSolveException("Error solving LP, return: " + result);
            }

        }
    }


}
