/*
 * A requirement that is always met: it has no target states (null), ignores every state, reports
 * no satisfied single requirements, and prints as TRUE.
 */
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration
{
    public class TrueTestRequirement : TestRequirement
    {
        public override MDD GetNextReqStates()
        {
            // Returning null means no target, the same signal composites use for a finished child.
            return null;
        }

        public override void TrySatisfy(SymbolicState state, int iteration)
        {
        }

        public override bool IsSatisfied
        {
            get { return true; }
        }

        public override void SatisfiedRequirements(int iteration, ref ICollection<SingleTestRequirement> requirements)
        {
            // Empty
        }

        public override string ToString()
        {
            return "TRUE";
        }

        public override string InternalStringRepresentation
        {
            get { return this.ToString(); }
        }
    }
}
