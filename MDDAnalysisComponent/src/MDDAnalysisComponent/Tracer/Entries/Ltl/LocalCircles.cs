/*
 * Draws the local component graph as GraphViz DOT source. It writes one edge line per transition
 * between two reachable states, coloured by any SCC holding both ends. It then writes one line per
 * SCC member, giving it that SCC's colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LtlChecker.Automata;
using MDDAnalysisComponent.Common;

namespace MDDAnalysisComponent.Tracer.Entries.Ltl
{
    public class LocalCircles : Data
    {
        private static string[] colours = new string[] { "red", "blue", "green", "purple", "yellow", "orange", "brown" };

        public LocalCircles(int n, bool[] reachable, IntSet[] transitions, bool[] accepting, List<IntSet> SCCs)
        {
            string dot = "digraph S {" + Environment.NewLine;

            for (int i = 0; i < n; i++)
            {
                if(!reachable[i])
                    continue;
                foreach (int trans in transitions[i])
                {
                    if(!reachable[trans])
                        continue;
                    dot += i + " -> " + trans;
                    // If several SCCs contain both ends, each appends its own color attribute to
                    // the same edge line.
                    for (int j = 0; j < SCCs.Count; j++)
                        if (SCCs[j].Contains(i) && SCCs[j].Contains(trans))
                        {
                            // Colours repeat every seven SCCs, so SCC 8 gets index 1, "blue".
                            dot += " [color=" + colours[j % colours.Length] + "]";
                        }
                    dot += Environment.NewLine;
                }
            }

            // Node lines are written for every SCC member, whether or not it is marked reachable.
            for (int i = 0; i < SCCs.Count; i++)
                foreach (int stat in SCCs[i])
                {
                    dot += stat + " [color=" + colours[i % colours.Length] + "]" + Environment.NewLine;
                }
            
            dot += "}";

            this.Name = "Local circles";
            this.Text = "Local component graph with accepting SCCs.";
            this.GraphViz = dot;
        }
    }
}
