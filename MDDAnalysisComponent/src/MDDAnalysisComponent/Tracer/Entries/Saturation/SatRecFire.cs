/*
 * Builds the trace entry of one SatRecFire call the same way as SatFire, with UnionConstraint in
 * place of RecurringStates. It sets a one-line Text summary and adds a Parameters container as the
 * first child, ahead of whatever the Tracer adds once the operation is started.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.Tracer.Entries.Saturation
{
    /// <summary>
    /// Trace entry of the relational product of a node and an event, saturating the result.
    /// </summary>
    public class SatRecFire : Operation
    {
        public SatRecFire(MDDNode node, MDD2KNode f, MDDNode constraint, MDDNode unionConstraint, bool reverse, bool circleDetection, int capacity = 20)
            : base(capacity)
        {
            this.Name = "SatRecFire";
            // Each null argument prints as "null" and a null node gives level -1, so the summary
            // never needs a node to exist. Circle detection is left to the Parameters child.
            this.Text = String.Format("SatRecFire on level {0}: Node = {1}, Transitions (f) = {2}, Constraint = {3}, UnionConstraint = {4}, Reverse = {5}", node == null ? -1 : node.LevelNumber, node == null ? "null" : node.ToString(), f == null ? "null" : f.ToString(), constraint == null ? "null" : constraint.ToString(), unionConstraint == null ? "null" : unionConstraint.ToString(), reverse ? "true" : "false");

            ContainerEntry parameters = new ContainerEntry("Parameters", "Parameters of the sat rec fire call.", 20);
            parameters.Add(new MDDNodeData("Node", node));
            parameters.Add(new MDD2KNodeData("Transitions (f)", f));
            parameters.Add(new MDDNodeData("Constraint", constraint));
            parameters.Add(new MDDNodeData("UnionConstraint", unionConstraint));
            parameters.Add(ParameterTexts.Reverse(reverse));
            parameters.Add(ParameterTexts.CircleDetection(circleDetection));
            this.Add(parameters);
        }
    }
}
