using System;
using lpsolve55;


namespace PDN_CEGAR_plugin.Bfs
{
    /// <summary>
    /// This class represents a predicate like p[0]+p[1]+2*p[2] <= 4
    /// </summary>
    public class Predicate
    {
        /// <summary>
        /// The array is kept as passed, so later changes by the caller alter this predicate.
        /// </summary>
        private int[] arr;
        private lpsolve.lpsolve_constr_types type;
        private int rhs;
        private string[] labels;

        /// <summary>
        /// Creates a new predicate
        /// </summary>
        /// <param name="arr">Array of coefficients e.g. [1,1,2,0,0,0] for the above example</param>
        /// <param name="type">Type of the predicate: LE, GE or EQ</param>
        /// <param name="rhs">Right hand side of the predicate, 4 in the example</param>
        /// <param name="labels">Labels for places or transitions</param>
        public Predicate(int[] arr, lpsolve.lpsolve_constr_types type, int rhs, string[] labels = null)
        {
            this.arr = arr;
            this.type = type;
            this.rhs = rhs;
            this.labels = labels;
        }

        /// <summary>
        /// Converts the predicate to a readable form
        /// </summary>
        public string ToString(string[] labels)
        {
            // Zero coefficients are skipped and a coefficient of 1 is printed without "1*". If
            // every coefficient is zero, only the relation and the right-hand side are printed.
            string str = "";
            bool first = true;
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] != 0)
                {
                    if (first)
                        first = false;
                    else
                        str += "+";
                    if (arr[i] != 1)
                        str += arr[i] + "*";
                    if (labels == null)
                        str += string.Format("p[{0}]", i);
                    else
                        str += labels[i];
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
        /// Creates a predicate constraint for the state equation (state array is reformed to transition array)
        /// </summary>
        /// <param name="matrix">Incidence matrix of the net</param>
        /// <param name="m0">Initial marking</param>
        /// <returns>New predicate constraint</returns>
        public PredicateConstraint ToConstraint(PetriNetMatrix matrix, Vector m0)
        {
            // The predicate is over a marking, and m = m0 + C·x, so a·m ≤ rhs becomes (a·C)·x ≤
            // rhs − a·m0. This loop computes a·m0. For example, a=[1,1], m0=[2,0] and rhs 4 give
            // incr 2 and a new right-hand side of 2.
            int incr = 0;
            for (int i = 0; i < arr.Length; i++)
            {
                incr += m0[i] * arr[i];
            }

            int[] stateArr = new int[matrix.TransitionCount];
            for (int i = 0; i < stateArr.Length; i++)
                stateArr[i] = 0;

            //x * predicate~
            for (int i = 0; i < arr.Length; i++)
                for (int j = 0; j < matrix.TransitionCount; j++)
                {
                    // The matrix is indexed [place, transition]. The arr length may not exceed the
                    // place count, because arr also indexes m0.
                    stateArr[j] += arr[i] * matrix[i,j];
                }

            // The constraint takes the transition names, because its variables are now firing
            // counts and not places.
            return new PredicateConstraint(stateArr, type, rhs - incr, matrix.TransitionNames);
        }

        /// <summary>
        /// Returns one member of the predicate array
        /// </summary>
        public int this[int index]
        {
            get { return arr[index]; }
        }

        public int RHS
        { get { return rhs; } }

        public string Type
        { get { return type.ToString(); } }
    }
}
