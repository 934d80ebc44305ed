/*
 * Lists six unary temporal operator kinds, AF through EX, valued 0 to 5.
 */
namespace MDDAnalysisComponent.CTLExpression
{
    public enum TemporalType
    {
        AF,
        EF,
        AG,
        EG,
        AX,
        EX
    }
}
