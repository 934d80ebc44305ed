using System;

namespace PDN_CEGAR_plugin
{
    /// <summary>
    /// lp_solve failed in a way other than an infeasible system.
    /// </summary>
    public class LpSolveException : Exception
    {
        public LpSolveException(string msg) : base(msg)
        {
        }
    }
}
