/*
 * Enumerates the two boolean connectives, Or (0) and And (1).
 */
namespace MDDAnalysisComponent.CTLExpression
{
    public enum BoolOperatorType
    {
        Or, 
        And
    }
}
