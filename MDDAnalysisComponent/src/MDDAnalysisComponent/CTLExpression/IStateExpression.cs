using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.CTLExpression
{
    /// <summary>
    /// CalculateMDD yields the set of states satisfying the expression. ClearCaches drops results
    /// kept between calculations.
    /// </summary>
    public interface IStateExpression
    {
        string Id { get;  }

        /// <summary>
        /// Should be used only for verification purposes, preffered method is 
        /// CalculateMDD. It returns true if the Constrainted Placed are having
        /// tokens, they do no form a combination to false.
        /// </summary>
        /// <returns>True if the place is having enough tokens, False otherwise.</returns>
        bool CalculateBool();

        MDD CalculateMDD();

        void ClearCaches();
    }
}
