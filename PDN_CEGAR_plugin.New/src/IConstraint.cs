namespace PDN_CEGAR_plugin
{
    /// <summary>
    /// A row for lp_solve over the transition firing counts: GetLpSolveArray is 1-based (slot 0
    /// unused), compared by LpSolveConstrType against RightHand.
    /// </summary>
    public interface IConstraint
    {
        double[] GetLpSolveArray();
        lpsolve55.lpsolve.lpsolve_constr_types LpSolveConstrType { get; }
        int RightHand { get; }
    }
}
