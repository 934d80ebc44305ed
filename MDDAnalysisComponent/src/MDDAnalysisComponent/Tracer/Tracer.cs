using System;
using System.Collections.Generic;
using MDDAnalysisComponent.Tracer.Entries;
using MDDAnalysisComponent.Tracer.Entries.Saturation;

namespace MDDAnalysisComponent.Tracer
{
    /// <summary>
    /// Collects a trace tree of an algorithm run. Data goes into the innermost open operation (the
    /// root when none is open); an operation stays open from StartOperation to EndOperation.
    /// </summary>
    public class Tracer
    {
        private ContainerEntry root;
        private Stack<ContainerEntry> open = new Stack<ContainerEntry>();

        public Tracer(String name)
        {
            root = new ContainerEntry(name, "Trace of " + name);
            open.Push(root);
        }

        public ContainerEntry Root
        {
            get { return root; }
        }

        public void AddData(ITracerEntry entry)
        {
            open.Peek().Add(entry);
        }

        /// <summary>
        /// Adds the operation to the current one and opens it.
        /// </summary>
        public void StartOperation(Operation operation)
        {
            open.Peek().Add(operation);
            open.Push(operation);
        }

        /// <summary>
        /// Closes the innermost operation with a Return entry holding the cause and the result.
        /// The root is never closed.
        /// </summary>
        public void EndOperation(String cause, Data result)
        {
            open.Peek().Add(new Return(cause, result));
            if (open.Count > 1)
                open.Pop();
        }
    }
}
