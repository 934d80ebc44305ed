#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// Solution fields are filled only for Reachable. For that result fullSolution must be
    /// non-null, since it is dereferenced.
    /// </summary>
    public class ReachabilityResult
    {
        public enum ResultType { Reachable, NotReachable, FilteredSolutions, PossibleBadGuess, Stopped };

        public ResultType Result { get; private set; }
        public Vector InitialMarking { get; private set; }
        public Vector SolutionVector { get; private set; }
        public Vector FiringSequence { get; private set; }
        public Vector FinalMarking { get; private set; }

        public ReachabilityResult(ResultType result, Vector initialMarking, PartialSolution fullSolution = null)
        {
            Result = result;
            InitialMarking = initialMarking;
            SolutionVector = FiringSequence = FinalMarking = null;
            if (Result == ResultType.Reachable)
            {
                SolutionVector = fullSolution.StateEqSolution.Solution;
                FiringSequence = fullSolution.Sequence;
                FinalMarking = fullSolution.FinalMarking;
            }
        }
    }
}
