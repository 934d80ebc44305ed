/*
 * Records a DetectCircles call as a trace operation. The text line gives the states node's level
 * (-1 when null) and the string form of each node, or "null", and a Parameters child holds the
 * three nodes as MDDNodeData entries.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.Tracer.Entries.Saturation;

namespace MDDAnalysisComponent.Tracer.Entries.Ltl
{
    public class DetectCircles : Operation
    {
        public DetectCircles(MDDNode states, MDDNode constraint, MDDNode recurringStates, int capacity = 20)
            : base(capacity)
        {
            this.Name = "DetectCircles";
            this.Text = String.Format("DetectCircles on level {0}: States = {1}, Constraint = {2}, RecurringStates = {3}", states == null ? -1 : states.LevelNumber, states == null ? "null" : states.ToString(), constraint == null ? "null" : constraint.ToString(), recurringStates == null ? "null" : recurringStates.ToString());

            // Three entries stay well under this container's head limit of 10, so it never
            // overflows.
            ContainerEntry parameters = new ContainerEntry("Parameters", "Parameters of the detect circles call.", 20);
            parameters.Add(new MDDNodeData("States", states));
            parameters.Add(new MDDNodeData("Constraint", constraint));
            parameters.Add(new MDDNodeData("RecurringStates", recurringStates));
            this.Add(parameters);
        }
    }
}
