/*
 * Represents a lower-bound linear constraint on transition counts as an lp_solve row. Coefficients
 * sit at indices 1..n, index 0 stays zero, and the row is always of type GE against RightHand.
 */
using System;
using lpsolve55;

namespace PDN_CEGAR_plugin.New {
    public class IncrementConstraint : IConstraint {
        int rh;
        double[] lpArray;

        public double[] GetLpSolveArray() { return lpArray; }

        public lpsolve.lpsolve_constr_types LpSolveConstrType {
            get { return lpsolve.lpsolve_constr_types.GE; }
        }
        public int RightHand { get { return rh; } }

        /// <summary>
        /// Shifts each coefficient up one slot, so arr {2,0,1} with rh 3 becomes {0,2,0,1}.
        /// </summary>
        public IncrementConstraint(int[] arr, int rh) {
            lpArray = new double[arr.Length + 1];
            for (int i = 0; i < arr.Length; i++) {
                lpArray[i + 1] = arr[i];
            }
            this.rh = rh;
        }

        /// <summary>
        /// Builds a unit row requiring the 0-based transition, below tno, to fire at least rh
        /// times.
        /// </summary>
        public IncrementConstraint(int transition, int tno, int rh) {
            lpArray = new double[tno + 1];
            for (int j = 0; j < lpArray.Length; j++) {
                lpArray[j] = 0;
            }
            lpArray[transition + 1] = 1;
            this.rh = rh;
        }

        public override string ToString() {
            string s = "Increment constraint: ";
            bool first = true;
            // Skips slot 0 and prints only positive coefficients, so the example above reads
            // 2*t[0]+1*t[2] >= 3.
            for (int i = 1; i < lpArray.Length; i++) {
                if (lpArray[i] > 0) {
                    if (first) {
                        first = false;
                    } else {
                        s += "+";
                    }
                    s += String.Format("{0}*t[{1}]", lpArray[i], i - 1);
                }
            }
            s += " >= " + rh;
            return s;
        }
    }
}
