namespace PetriNetBase.PNException
{
    /// <summary>
    /// A net element cannot be shown.
    /// </summary>
    public class PNGUIException : PetriNetException
    {
        public PNGUIException(int errorCode, string errorMsg)
            : base(errorCode, errorMsg)
        {
        }
    }
}
