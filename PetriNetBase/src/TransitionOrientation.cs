namespace PetriNetBase
{
    /// <summary>
    /// The painted orientation of a transition bar; written to PNML by its name.
    /// </summary>
    public enum TransitionOrientation
    {
        Vertical,
        Horizontal
    }
}
