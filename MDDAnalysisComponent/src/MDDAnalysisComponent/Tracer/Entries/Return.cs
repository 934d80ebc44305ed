/*
 * Trace container that closes an operation: its text carries the given cause and its single child
 * is the result entry, with the default capacity.
 */
using System;

namespace MDDAnalysisComponent.Tracer.Entries
{
    public class Return : ContainerEntry
    {
        public Return(String cause, Data result)
            : base()
        {
            this.Name = "Return";
            this.Text = "The operation ended with the following reason: " + cause;
            this.Add(result);
        }
    }
}
