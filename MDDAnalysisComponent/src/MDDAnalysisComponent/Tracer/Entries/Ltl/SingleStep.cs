/*
 * Records a SingleStep call. The text line gives the node's level (-1 when null), the string forms
 * of the node, the transitions f and the constraint, and the reverse flag. A Parameters child
 * stores node and constraint as MDDNodeData and f as MDD2KNodeData.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Tracer.Entries.Saturation;

namespace MDDAnalysisComponent.Tracer.Entries.Ltl
{
    public class SingleStep : Operation
    {
        public SingleStep(MDDNode node, MDD2KNode f, MDDNode constraint, bool reverse, int capacity = 20)
            : base(capacity)
        {
            this.Name = "SingleStep";
            this.Text = String.Format("SingleStep on level {0}: Node = {1}, Transitions (f) = {2}, Constraint = {3}, Reverse = {4}", node == null ? -1 : node.LevelNumber, node == null ? "null" : node.ToString(), f == null ? "null" : f.ToString(), constraint == null ? "null" : constraint.ToString(), reverse ? "true": "false");

            ContainerEntry parameters = new ContainerEntry("Parameters", "Parameters of the single step call.", 20);
            parameters.Add(new MDDNodeData("Node", node));
            parameters.Add(new MDD2KNodeData("Transitions (f)", f));
            parameters.Add(new MDDNodeData("Constraint", constraint));
            // The flag becomes a sentence naming the direction of exploration instead of a bare
            // boolean.
            parameters.Add(new Data() { Name = "Reverse?", Text = reverse ? "True, the state space exploration will go backwards." : "False, the state space exploration will go forwards." });
            this.Add(parameters);
        }
    }
}
