namespace PetriNetBase.PNException
{
    /// <summary>
    /// Error codes of the net model that are named in code; the texts are in Resources.ErrorCodes.
    /// </summary>
    public enum PNBaseErrorCode
    {
        PNPointerOutOfRange = 50
    }
}
