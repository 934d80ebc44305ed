/*
 * A tree node of trace output, with a name, text, GraphViz source and child entries.
 */
using System.Collections.Generic;

namespace MDDAnalysisComponent.Tracer
{
   public interface ITracerEntry
   {
       string Name { get; }
       string Text { get; }
       string GraphViz { get; }
       IEnumerable<ITracerEntry> Children { get;  }
   }
}
