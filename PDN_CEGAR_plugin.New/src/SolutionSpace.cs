using System.Collections.Generic;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// One level of the search space, where both lists are used as stacks.
    /// </summary>
    public class SolSpaceLevel
    {
        public List<StEqSolution> StateEqSolutions { get; private set; }
        public List<PartialSolution> PartialSolutions { get; private set; }


        public SolSpaceLevel()
        {
            StateEqSolutions = new List<StEqSolution>();
            PartialSolutions = new List<PartialSolution>();
        }

        /// <summary>
        /// Returns null when empty instead of throwing.
        /// </summary>
        public PartialSolution PopLatestPartialSolution()
        {
            if (PartialSolutions.Count == 0)
            {
                return null;
            }
            var popped = PartialSolutions[PartialSolutions.Count - 1];
            PartialSolutions.RemoveAt(PartialSolutions.Count - 1);
            return popped;
        }

        public StEqSolution PopLatestStEqSolution()
        {
            if (StateEqSolutions.Count == 0)
            {
                return null;
            }
            var popped = StateEqSolutions[StateEqSolutions.Count - 1];
            StateEqSolutions.RemoveAt(StateEqSolutions.Count - 1);
            return popped;
        }
    }

    /// <summary>
    /// A node in the tree of state-equation solutions. Parent links back to the solution it was
    /// refined from.
    /// </summary>
    public class StEqSolution
    {
        public ConstrList Constraints { get; private set; }
        public Vector Solution { get; private set; }
        public StEqSolution Parent { get; private set; }
        public List<PartialSolution> PartialSolutions { get; private set; }
        public bool FromIntermediate { get; private set; }
        /// <summary>
        /// The static counter is shared by all instances and is not thread-safe; GvId only labels
        /// nodes in output.
        /// </summary>
        private static int id = 0; // GV unique identifier
        public string GvId { get; private set; }

        public StEqSolution(ConstrList constraints, Vector solution, StEqSolution parent, bool fromIntermediate)
        {
            Constraints = constraints;
            Solution = solution;
            Parent = parent;
            PartialSolutions = new List<PartialSolution>();
            FromIntermediate = fromIntermediate;
            GvId = GvId = "SV_" + (id++);
        }
    }
}
