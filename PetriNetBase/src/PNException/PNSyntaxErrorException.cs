namespace PetriNetBase.PNException
{
    /// <summary>
    /// A text (arc expression, guard, marking, CTL formula) could not be parsed.
    /// </summary>
    public class PNSyntaxErrorException : PetriNetException
    {
        public PNSyntaxErrorException(int errorCode, string errorMsg)
            : base(errorCode, errorMsg)
        {
        }
    }
}
