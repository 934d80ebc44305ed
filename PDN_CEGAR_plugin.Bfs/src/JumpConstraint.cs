/*
 * Holds an upper bound on one transition count in the row form lp_solve takes: coefficient 1 at
 * index transition+1, zeros elsewhere, and type LE, so it reads t[transition] <= jumpValue.
 */
namespace PDN_CEGAR_plugin.Bfs
{
    class JumpConstraint : IConstraint
    {
        private int rh;
        private double[] lpArray;
        private int tno;

        public double[] GetLpSolveArray()
        {
            return lpArray;
        }

        public lpsolve55.lpsolve.lpsolve_constr_types LpSolveConstrType
        {
            get
            { 
                return lpsolve55.lpsolve.lpsolve_constr_types.LE;
            }
        }

        public int RightHand
        {
            get 
            {
                return rh; 
            }
        }



        public JumpConstraint(int transition, int transitionCount, int jumpValue)
        {
            this.rh = jumpValue;
            // tno stores the transition index, which only ToString reads.
            this.tno = transition;
            lpArray = new double[transitionCount + 1];
            for (int i = 0; i < lpArray.Length; i++)
            {
                lpArray[i] = 0;
            }

            // transition must be less than transitionCount, or this index throws.
            lpArray[transition + 1] = 1;
        }

        public override string ToString()
        {
            return string.Format("Jump constraint: t[{0}] <= {1}", tno, rh);
        }
    }
}
