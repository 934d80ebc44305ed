/*
 * Declares an empty internal class with only a default constructor.
 */
namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    internal class BatchData
    {
        public BatchData()
        {
        }
    }
}
