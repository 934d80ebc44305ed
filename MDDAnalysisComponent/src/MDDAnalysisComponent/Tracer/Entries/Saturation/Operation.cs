namespace MDDAnalysisComponent.Tracer.Entries.Saturation
{
    /// <summary>
    /// Trace entry of an algorithm call: its parameters, the data added while it runs and its
    /// Return entry are its children.
    /// </summary>
    public class Operation : ContainerEntry
    {
        public Operation(int capacity = 20)
            : base(capacity)
        {
        }
    }
}
