using System.Linq;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Contains the state space resulting from an analysis.
    /// </summary>
    public class AnalysisStateSpaceResult
    {
        private MDD stateSpace;

        public AnalysisStateSpaceResult(MDD stateSpace)
        {
            this.stateSpace = stateSpace;
        }

        public MDD StateSpace
        {
            get { return stateSpace; }
        }

        
        /// <summary>
        /// Returns the number of states. Can be billion*billion, which is too much for an int.
        /// </summary>
        /// <returns></returns>
        public long GetStateCount()
        {
            // Cached counts are cleared first, since cached values could be stale after the
            // diagram changed. The result is a long because state counts can exceed the int range.
            StateSpace.ResetSolutionCounts();
            return StateSpace.Root.SolutionCount;
        }
    }
}
