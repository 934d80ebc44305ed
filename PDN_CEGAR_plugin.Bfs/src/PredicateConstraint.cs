using System;
using lpsolve55;


namespace PDN_CEGAR_plugin.Bfs
{
    /// <summary>
    /// This class represents a predicate constraint that is compatible with state equation
    /// </summary>
    public class PredicateConstraint : IConstraint
    {
        private double[] lpArray;
        private lpsolve.lpsolve_constr_types type;
        private int rhs;
        private string[] labels;

        public double[] GetLpSolveArray()
        {
            return lpArray;
        }

        public lpsolve.lpsolve_constr_types LpSolveConstrType { get { return type; } }

        public string Type
        {
            get { return type.ToString(); }
        }

        public int RightHand
        {
            get { return rhs; }
        }

        /// <summary>
        /// Creates a new PredicateConstraint
        /// </summary>
        /// <param name="arr">An array of coefficients</param>
        /// <param name="type">Type of the constraint: LE, EQ or GE</param>
        /// <param name="rhs">The right hand side of the constraint</param>
        /// <param name="labels">Labels for places or transitions</param>
        public PredicateConstraint(int[] arr, lpsolve.lpsolve_constr_types type, int rhs, string[] labels = null)
        {
            // lp_solve rows are 1-based, so slot 0 stays 0 and transition j goes to slot j+1. For
            // example, arr [3,0,1] becomes [0,3,0,1].
            lpArray = new double[arr.Length + 1];
            for (int i = 0; i < arr.Length; i++)
            {
                lpArray[i + 1] = arr[i];
            }

            this.rhs = rhs;
            this.type = type;
            this.labels = labels;
        }

        /// <summary>
        /// Converts the predicate to a readable form
        /// </summary>
        public string ToString(string[] labels)
        {
            string str = "";
            bool first = true;
            // Starts at 1 to skip the unused slot 0, so label i-1 belongs to slot i.
            for (int i = 1; i < lpArray.Length; i++)
            {
                if (lpArray[i] != 0)
                {
                    if (first)
                        first = false;
                    else
                        str += "+";
                    // Coefficients are stored as doubles, so they print in double form.
                    if (lpArray[i] != 1)
                        str += lpArray[i] + "*";
                    if (labels == null)
                        str += string.Format("t[{0}]", i - 1);
                    else
                        str += labels[i - 1];
                }
            }

            switch (type)
            {
                case lpsolve.lpsolve_constr_types.LE:
                    str += " <= ";
                    break;

                case lpsolve.lpsolve_constr_types.EQ:
                    str += " = ";
                    break;

                case lpsolve.lpsolve_constr_types.GE:
                    str += " >= ";
                    break;

                default:
                    str += " ??? ";
                    break;
            }

            str += rhs;

            return str;
        }

        public override string ToString()
        {
            return ToString(labels);
        }

        /// <summary>
        /// Returns one member of the constraint new predicate array
        /// </summary>
        public int this[int index]
        {
            // Shifts by one so that callers index by 0-based transition number, matching the
            // constructor's input.
            get { return (int)lpArray[index + 1]; }
        } 
    }
}
