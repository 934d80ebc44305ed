/*
 * Stores a linear constraint over transition firing counts in the row layout lp_solve expects.
 * lpArray is one entry longer than the coefficients and index 0 stays 0, because lp_solve row
 * arrays are 1-based. The indexer, ToString and GetLpSolveArray all work on that layout: callers
 * index transitions from 0, and the shift by one is applied inside.
 */
using System;
using System.Linq;
using System.Text;
using PetriNetBase;

using lpsolve_constr_types = lpsolve55.lpsolve.lpsolve_constr_types;

namespace PDN_CEGAR_plugin.New {
    public class PredicateConstraint : IConstraint {
        private double[] lpArray;
        private lpsolve_constr_types type;
        private int rhs;
        private string[] labels;

        /// <summary>
        /// Returns the stored array itself rather than a copy, so any change a caller makes also
        /// changes this constraint.
        /// </summary>
        public double[] GetLpSolveArray () {
            return lpArray;
        }

        public lpsolve_constr_types LpSolveConstrType {
            get { return type; }
        }

        public string Type {
            get { return type.ToString (); }
        }

        public int RightHand {
            get { return rhs; }
        }

        public PredicateConstraint (int[] arr, lpsolve_constr_types type, int rhs, string[] labels = null) {
            // The shift leaves slot 0 at its default of 0; for example, arr {3,0,-1} becomes
            // {0,3,0,-1}.
            this.lpArray = new double[arr.Length + 1];
            for (int i = 0; i < arr.Length; ++i) {
                this.lpArray[i + 1] = arr[i];
            }
            this.rhs = rhs;
            this.type = type;
            this.labels = labels;
        }

        /// <summary>
        /// Uses the same format as Predicate.ToString, but the loop starts at 1 to skip the unused
        /// slot, and transitions are named labels[i - 1] or t[i - 1].
        /// </summary>
        public string ToString (string[] labels) {
            StringBuilder str = new StringBuilder ("");
            bool first = true;
            for (int i = 1; i < lpArray.Length; ++i) {
                if (lpArray[i] != 0) {
                    if (first) {
                        first = false;
                    } else {
                        str.Append ("+");
                    }
                    if (lpArray[i] != 1) {
                        str.Append (lpArray[i] + "*");
                    }
                    if (labels != null) {
                        str.Append (labels[i - 1]);
                    } else {
                        str.Append (string.Format ("t[{0}]", i - 1));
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

        public int this[int index] {
            // The cast cannot lose anything, because every stored value came from an int.
            get { return (int) lpArray[index + 1]; }
        }
    }

}
