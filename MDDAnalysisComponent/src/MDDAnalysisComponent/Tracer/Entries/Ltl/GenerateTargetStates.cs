/*
 * Records a GenerateTargetStates call: the SCC constraint is rendered as a set literal, and the
 * text line and a Parameters child both list the states, the constraint and that set.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Tracer.Entries.Saturation;

namespace MDDAnalysisComponent.Tracer.Entries.Ltl
{
    public class GenerateTargetStates : Operation
    {
        public GenerateTargetStates(MDDNode states, MDDNode constraint, IntSet sccConstraint, int capacity = 20)
            : base(capacity)
        {
            string sccC = "{}";
            // Null or empty gives "{}". Otherwise the trailing ", " is trimmed before the brace,
            // e.g. members 0 and 3 give "{ 0, 3 }".
            if(sccConstraint != null && sccConstraint.Count > 0)
            {
                sccC = "{ ";
                foreach (int i in sccConstraint)
                    sccC += i + ", ";
                sccC = sccC.Substring(0, sccC.Length - 2) + " }";
            }

            this.Name = "GenerateTargetStates";
            this.Text = String.Format("GenerateTargetStates on level {0}: States = {1}, Constraint = {2}, SCC-constraint = {3}", states == null ? -1 : states.LevelNumber, states == null ? "null" : states.ToString(), constraint == null ? "null" : constraint.ToString(), sccC);

            ContainerEntry parameters = new ContainerEntry("Parameters", "Parameters of the generate target states call.", 20);
            // States and constraint go in as MDDNodeData, so GraphViz can draw them; the set is
            // plain text.
            parameters.Add(new MDDNodeData("States", states));
            parameters.Add(new MDDNodeData("Constraint", constraint));
            parameters.Add(new Data() { Name = "SCC-constraint", Text = sccC });
            this.Add(parameters);
        }
    }
}
