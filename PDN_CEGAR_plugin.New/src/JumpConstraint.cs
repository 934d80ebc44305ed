/*
 * Caps how often one transition may fire, as an lp_solve row with a one at slot transition+1,
 * zeros elsewhere including unused slot 0, and an LE bound of jumpValue.
 */
using lpsolve55;

namespace PDN_CEGAR_plugin.New {
    class JumpConstraint : IConstraint {

        int rh;
        double[] lpArray;
        /// <summary>
        /// Kept only so ToString can name the bounded transition.
        /// </summary>
        int tno;

        public double[] GetLpSolveArray() {
            return lpArray;
        }

        public lpsolve.lpsolve_constr_types LpSolveConstrType {
            get { return lpsolve.lpsolve_constr_types.LE; }
        }
        public int RightHand { get { return rh; } }

        public JumpConstraint(int transition, int transitionCount, int jumpValue) {
            this.rh = jumpValue;
            tno = transition;


            lpArray = new double[transitionCount + 1];

            for (int j = 0; j < lpArray.Length; j++) {
                lpArray[j] = 0;
            }
            lpArray[transition + 1] = 1;
        }

        public override string ToString() {
            return "Jump constraint: t[" + tno + "] <= " + rh;
        }
    }
}
