/*
 * Holds a linear lower-bound constraint over transition counts in the row form lp_solve takes: a
 * coefficient array plus a right-hand side, always of type GE, so it reads sum of coefficient
 * times t[i] >= rh. The coefficient for transition i sits at array index i+1, and index 0 stays
 * zero.
 */
namespace PDN_CEGAR_plugin.Bfs
{
    public class IncrementConstraint : IConstraint
    {
        private int rh;
        private double[] lpArray;

        public double[] GetLpSolveArray()
        {
            return lpArray;
        }

        public lpsolve55.lpsolve.lpsolve_constr_types LpSolveConstrType
        {
            get
            { 
                return lpsolve55.lpsolve.lpsolve_constr_types.GE;
            }
        }

        public int RightHand
        {
            get 
            {
                return rh; 
            }
        }

        public IncrementConstraint(int[] arr, int rh)
        {
            // One extra slot keeps index 0 at zero and shifts each arr[i] to i+1; for example, arr
            // {1,0,2} with rh 3 gives {0,1,0,2}.
            lpArray = new double[arr.Length + 1];
            for (int i = 0; i < arr.Length; i++)
            {
                lpArray[i + 1] = arr[i];
            }
            this.rh = rh;
        }

        public IncrementConstraint(int transition, int tno, int rh)
        {
            lpArray = new double[tno + 1];
            for (int i = 0; i < lpArray.Length; i++)
            {
                lpArray[i] = 0;
            }

            // transition must be below tno, otherwise this write goes past the end of the array
            // and throws.
            lpArray[transition + 1] = 1;
            this.rh = rh;
        }

        public override string ToString()
        {
            string str = "INCR: ";
            bool first = true;
            for (int i = 1; i < lpArray.Length; i++)
            {
                // Only positive coefficients are printed; zero and negative entries are skipped.
                if (lpArray[i] > 0)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        str += "+";
                    }

                    // The earlier example prints "INCR: t[0]+2*t[2] >= 3".
                    if ((int)lpArray[i] != 1)
                    {
                        str += string.Format("{0}*t[{1}]", lpArray[i], i - 1);
                    }
                    else
                    {
                        str += string.Format("t[{0}]", i - 1);
                    }
                }
            }

            return str + " >= " + rh;
        }
    }
}
