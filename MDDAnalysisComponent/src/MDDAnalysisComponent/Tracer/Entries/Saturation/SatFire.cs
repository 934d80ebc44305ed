/*
 * Builds the trace entry of one SatFire call. The constructor sets a one-line Text summary and
 * adds a Parameters container, with one entry per argument, as the entry's first child. Anything
 * the Tracer adds after StartOperation, including the closing Return, comes after it.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.Tracer.Entries.Saturation
{
    /// <summary>
    /// Trace entry of firing one event on a node until it is saturated.
    /// </summary>
    public class SatFire : Operation
    {
        public SatFire(MDDNode node, MDD2KNode f, MDDNode constraint, MDDNode recurringStates, bool reverse, bool circleDetection, int capacity = 20)
            : base(capacity)
        {
            this.Name = "SatFire";
            // A null node shows as level -1 and the text "null". The circle detection flag is not
            // part of this summary and appears only in the Parameters child.
            this.Text = String.Format("SatFire on level {0}: Node = {1}, Transitions (f) = {2}, Constraint = {3}, RecurringStates = {4}, Reverse = {5}", node == null ? -1 : node.LevelNumber, node == null ? "null" : node.ToString(), f == null ? "null" : f.ToString(), constraint == null ? "null" : constraint.ToString(), recurringStates == null ? "null" : recurringStates.ToString(), reverse ? "true" : "false");

            ContainerEntry parameters = new ContainerEntry("Parameters", "Parameters of the sat fire call.", 20);
            parameters.Add(new MDDNodeData("Node", node));
            parameters.Add(new MDD2KNodeData("Transitions (f)", f));
            parameters.Add(new MDDNodeData("Constraint", constraint));
            parameters.Add(new MDDNodeData("RecurringStates", recurringStates));
            parameters.Add(ParameterTexts.Reverse(reverse));
            parameters.Add(ParameterTexts.CircleDetection(circleDetection));
            this.Add(parameters);
        }
    }
}
