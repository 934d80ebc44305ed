/*
 * Plain trace entry with freely settable name, text and GraphViz source; it has no children, and
 * Children returns null rather than an empty sequence.
 */
using System;
using System.Collections.Generic;

namespace MDDAnalysisComponent.Tracer.Entries
{
    public class Data : ITracerEntry
    {
        public Data()
        {
        }

        public virtual String Name { get; set; }
        public virtual String Text { get; set; }
        public virtual String GraphViz { get; set; }

        public virtual IEnumerable<ITracerEntry> Children
        {
            get { return null; }
        }
    }
}
