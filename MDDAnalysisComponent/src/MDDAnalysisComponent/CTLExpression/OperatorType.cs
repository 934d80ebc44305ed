/*
 * Lists eight operator kinds, gt through TRUE and Unknown, valued 0 to 7.
 */
namespace MDDAnalysisComponent.CTLExpression
{
    public enum OperatorType
    {
        gt, lt, eq, neq, le, ge, TRUE, Unknown
    }
}
