using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration
{
    /// <summary>
    /// A requirement the generated test path has to satisfy: a single state expression, or an
    /// ordered or unordered composition of requirements.
    /// </summary>
    public abstract class TestRequirement
    {
        /// <summary>
        /// The states the path should reach next to get on with the requirement.
        /// </summary>
        public abstract MDD GetNextReqStates();

        /// <summary>
        /// Marks the requirement (or its parts) satisfied if the state reached in the given
        /// iteration satisfies it.
        /// </summary>
        public abstract void TrySatisfy(SymbolicState state, int iteration);

        public abstract bool IsSatisfied { get; }

        /// <summary>
        /// Adds the single requirements satisfied in the given iteration.
        /// </summary>
        public abstract void SatisfiedRequirements(int iteration, ref ICollection<SingleTestRequirement> requirements);

        public abstract string InternalStringRepresentation { get; }
    }
}
