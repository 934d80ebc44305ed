/*
 * Records a FilterSingleStep call. The SCC constraint is rendered as a set literal, and both the
 * text line and a Parameters child list target, filter, constraint and that rendered set.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Tracer.Entries.Saturation;

namespace MDDAnalysisComponent.Tracer.Entries.Ltl
{
    public class FilterSingleStep : Operation
    {
        public FilterSingleStep(MDDNode target, MDDNode filter, MDDNode constraint, IntSet sccConstraint, int capacity = 20)
            : base(capacity)
        {
            // A null or empty set prints as "{}". Otherwise each member is followed by ", " and
            // the last separator is cut off before the closing brace, so members 1 and 4 give "{
            // 1, 4 }".
            string sccC = "{}";
            if (sccConstraint != null && sccConstraint.Count > 0)
            {
                sccC = "{ ";
                foreach (int i in sccConstraint)
                    sccC += i + ", ";
                sccC = sccC.Substring(0, sccC.Length - 2) + " }";
            }

            this.Name = "FilterSingleStep";
            this.Text = String.Format("FilterSingleStep on level {0}: Target = {1}, Filter = {2}, Constraint = {3}, SCC-constraint = {4}", target == null ? -1 : target.LevelNumber, target == null ? "null" : target.ToString(), filter == null ? "null" : filter.ToString(), constraint == null ? "null" : constraint.ToString(), sccC);

            ContainerEntry parameters = new ContainerEntry("Parameters", "Parameters of the filter single step call.", 20);
            parameters.Add(new MDDNodeData("Target", target));
            parameters.Add(new MDDNodeData("Filter", filter));
            parameters.Add(new MDDNodeData("Constraint", constraint));
            // The set goes in as plain Data with no drawing, unlike the three nodes.
            parameters.Add(new Data() { Name = "SCC-constraint", Text = sccC });
            this.Add(parameters);
        }
    }
}
