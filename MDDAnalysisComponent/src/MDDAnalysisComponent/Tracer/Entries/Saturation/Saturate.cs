/*
 * Builds the trace entry of one Saturate call, which takes only a node and a constraint. Also
 * holds ParameterTexts, which all three saturation entries use to turn their two flags into
 * readable Data children. As in the other entries, the Parameters container becomes the first
 * child.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Tracer.Entries.Saturation
{
    /// <summary>
    /// Trace entry of a saturation call on one node.
    /// </summary>
    public class Saturate : Operation
    {
        public Saturate(MDDNode node, MDDNode constraint, bool reverse, bool circleDetection, int capacity = 20)
            : base(capacity)
        {
            this.Name = "Saturate";
            // Unlike the SatFire and SatRecFire summaries, this one also shows the circle
            // detection flag; a null node gives level -1.
            this.Text = String.Format("Saturate on level {0}: Node = {1}, Constraint = {2}, Reverse = {3}, Circle detection = {4}", node == null ? -1 : node.LevelNumber, node == null ? "null" : node.ToString(), constraint == null ? "null" : constraint.ToString(), reverse ? "true" : "false", circleDetection ? "true" : "false");

            ContainerEntry parameters = new ContainerEntry("Parameters", "Parameters of the saturate call.", 20);
            parameters.Add(new MDDNodeData("Node", node));
            parameters.Add(new MDDNodeData("Constraint", constraint));
            parameters.Add(ParameterTexts.Reverse(reverse));
            parameters.Add(ParameterTexts.CircleDetection(circleDetection));
            this.Add(parameters);
        }
    }

    /// <summary>
    /// The flag parameters of the saturation entries, as readable text.
    /// </summary>
    internal static class ParameterTexts
    {
        /// <summary>
        /// Each call returns a new Data, so every entry gets its own child; the text spells out the
        /// search direction instead of a bare true or false.
        /// </summary>
        internal static Data Reverse(bool reverse)
        {
            return new Data() { Name = "Reverse?", Text = reverse ? "True, the state space exploration will go backwards." : "False, the state space exploration will go forwards." };
        }

        internal static Data CircleDetection(bool circleDetection)
        {
            return new Data() { Name = "Circle detection?", Text = circleDetection ? "True, circles are looked for on the lower levels." : "False, no circles are looked for." };
        }
    }
}
