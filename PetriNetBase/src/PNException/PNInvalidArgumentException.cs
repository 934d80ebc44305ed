namespace PetriNetBase.PNException
{
    /// <summary>
    /// An argument given to the net model is not valid.
    /// </summary>
    public class PNInvalidArgumentException : PetriNetException
    {
        public PNInvalidArgumentException(int errorCode, string errorMsg)
            : base(errorCode, errorMsg)
        {
        }
    }
}
