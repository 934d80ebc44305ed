/*
 * Records a GenerateSourceStates call: the SCC constraint is rendered as a set literal, and the
 * text line and a Parameters child both list the states, the constraint and that set.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Tracer.Entries.Saturation;

namespace MDDAnalysisComponent.Tracer.Entries.Ltl
{
    public class GenerateSourceStates : Operation
    {
        public GenerateSourceStates(MDDNode states, MDDNode constraint, IntSet sccConstraint, int capacity = 20)
            : base(capacity)
        {
            // Null or empty gives "{}". Otherwise the trailing ", " is trimmed before the brace,
            // e.g. members 2 and 7 give "{ 2, 7 }".
            string sccText = "{}";
            if (sccConstraint != null && sccConstraint.Count > 0)
            {
                sccText = "{ ";
                foreach (int member in sccConstraint)
                    sccText += member + ", ";
                sccText = sccText.Substring(0, sccText.Length - 2) + " }";
            }

            this.Name = "GenerateSourceStates";
            this.Text = String.Format("GenerateSourceStates on level {0}: States = {1}, Constraint = {2}, SCC-constraint = {3}", states == null ? -1 : states.LevelNumber, states == null ? "null" : states.ToString(), constraint == null ? "null" : constraint.ToString(), sccText);

            ContainerEntry parameters = new ContainerEntry("Parameters", "Parameters of the generate source states call.", 20);
            // States and constraint go in as MDDNodeData, so GraphViz can draw them; the set is
            // plain text.
            parameters.Add(new MDDNodeData("States", states));
            parameters.Add(new MDDNodeData("Constraint", constraint));
            parameters.Add(new Data() { Name = "SCC-constraint", Text = sccText });
            this.Add(parameters);
        }
    }
}
