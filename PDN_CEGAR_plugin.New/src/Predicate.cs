/*
 * Holds a linear predicate over places (coefficients arr, a comparison type and a right-hand
 * side), prints it, and rewrites it over transition firing counts for the LP solver. ToConstraint
 * substitutes the state equation m = m0 + W·x, so A·m compared with b becomes (A·W)·x compared
 * with b − A·m0. The result is returned as a PredicateConstraint labelled with the net's
 * transition names.
 */
using System;
using System.Linq;
using System.Text;
using PetriNetBase;

using lpsolve_constr_types = lpsolve55.lpsolve.lpsolve_constr_types;

namespace PDN_CEGAR_plugin.New {
    public class Predicate {
        private int[] arr;
        private lpsolve_constr_types type;
        private int rhs;
        private string[] labels;

        public Predicate (int[] arr, lpsolve_constr_types type, int rhs, string[] labels = null) {
            this.arr = arr;
            this.type = type;
            this.rhs = rhs;
            this.labels = labels;
        }

        /// <summary>
        /// Prints the nonzero terms joined by "+", leaving out a coefficient of 1 and naming places
        /// by labels[i] or p[i]. For example, arr {2,0,1}, LE, rhs 5 and no labels give
        /// "2*p[0]+p[2] &lt;= 5". A negative coefficient after another term prints as "+-3*", and
        /// an all-zero arr leaves the left side empty. labels needs at least arr.Length entries.
        /// </summary>
        public string ToString (string[] labels) {
            StringBuilder str = new StringBuilder ("");
            bool first = true;
            for (int i = 0; i < arr.Length; ++i) {
                if (arr[i] != 0) {
                    if (first) {
                        first = false;
                    } else {
                        str.Append ("+");
                    }
                    if (arr[i] != 1) {
                        str.Append (arr[i] + "*");
                    }
                    if (labels != null) {
                        str.Append (labels[i]);
                    } else {
                        str.Append (string.Format ("p[{0}]", i));
                    }
                }
            }
            switch (type) {
                case lpsolve_constr_types.LE:
                    str.Append (" <= ");
                    break;
                case lpsolve_constr_types.EQ:
                    str.Append (" = ");
                    break;
                case lpsolve_constr_types.GE:
                    str.Append (" >= ");
                    break;
                default:
                    str.Append (" ??? ");
                    break;
            }
            str.Append (rhs);
            return str.ToString ();
        }

        public override string ToString () {
            return ToString (this.labels);
        }

        /// <summary>
        /// Worked example: arr {1,0}, m0 {2,1}, rhs 5 and W row 0 = {1,-1} give new_rhs = 2 and
        /// new_arr = {1,-1}, that is, t[0] − t[1] compared with 3. arr must not be longer than the
        /// place count that m0 and matrix cover.
        /// </summary>
        public PredicateConstraint ToConstraint (PetriNetMatrix matrix, Vector m0) {
            // calculate right hand side for constraint
            int new_rhs = 0;
            // b - Ap * m0 = b - (Ap^T * m0^T) = b - (<r, m0>)
            for (int i = 0; i < arr.Length; ++i) {
                new_rhs += m0[i] * arr[i];
            }

            // calculate left hand coefficients for constraint (multiply by matrix W)
            int[] new_arr = new int[matrix.TransitionCount];
            // initialize with zeros
            for (int i = 0; i < new_arr.Length; ++i) {
                new_arr[i] = 0;
            }
            // A_p * W
            for (int p = 0; p < arr.Length; ++p) {
                for (int t = 0; t < matrix.TransitionCount; ++t) {
                    new_arr[t] += arr[p] * matrix[p, t];
                }
            }

            return new PredicateConstraint (new_arr, type, rhs - new_rhs, matrix.TransitionNames);
        }

        public int this[int index] {
            get { return arr[index]; }
        }

        public int RHS {
            get { return rhs; }
        }

        public string Type {
            get { return type.ToString (); }
        }
    }

}
