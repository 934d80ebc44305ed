/*
 * A two-valued Yes/No flag; note that Yes is 0 and No is 1.
 */
namespace MDDAnalysisComponent.Common
{
    public enum Transposed
    {
        Yes,
        No,
    }
}
