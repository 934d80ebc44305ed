using System;
using LtlChecker.Automata;

namespace MDDAnalysisComponent.Tracer.Entries.Saturation
{
    /// <summary>
    /// Trace entry whose GraphViz output is the DOT text of the automaton. A null expression is
    /// shown as "unknown".
    /// </summary>
    public class AutomatonData : Data
    {
        public AutomatonData(String name, string expression, Automaton automaton)
        {
            this.Name = name;
            this.Text = "Source temporal expression: " + (expression ?? "unknown");
            this.automaton = automaton;
        }

        private Automaton automaton;

        public override string GraphViz
        {
            get
            {
                if (this.automaton == null)
                {
                    return null;
                }
                return this.automaton.ToDOT();
            }
            set
            {
                // The rendering comes from the automaton, so it cannot be assigned.
                throw new InvalidOperationException();
            }
        }
    }
}
