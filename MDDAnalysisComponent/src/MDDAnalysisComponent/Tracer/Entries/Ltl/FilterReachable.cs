/*
 * Records a FilterReachable call. The text line names the target's level (-1 when null) and the
 * string forms of target, filter and constraint, with "null" for missing ones, and a Parameters
 * child keeps the three nodes.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.Tracer.Entries.Saturation;

namespace MDDAnalysisComponent.Tracer.Entries.Ltl
{
    public class FilterReachable : Operation
    {
        public FilterReachable(MDDNode target, MDDNode filter, MDDNode constraint, int capacity = 20)
            : base(capacity)
        {
            this.Name = "FilterReachable";
            this.Text = String.Format("FilterReachable on level {0}: Target = {1}, Filter = {2}, Constraint = {3}", target == null ? -1 : target.LevelNumber, target == null ? "null" : target.ToString(), filter == null ? "null" : filter.ToString(), constraint == null ? "null" : constraint.ToString());

            // MDDNodeData checks in a copy of any node that is not yet checked in, so these
            // entries can still be drawn later.
            ContainerEntry parameters = new ContainerEntry("Parameters", "Parameters of the filter reachable call.", 20);
            parameters.Add(new MDDNodeData("Target", target));
            parameters.Add(new MDDNodeData("Filter", filter));
            parameters.Add(new MDDNodeData("Constraint", constraint));
            this.Add(parameters);
        }
    }
}
