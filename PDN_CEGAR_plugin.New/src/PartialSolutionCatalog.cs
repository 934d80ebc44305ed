using System.Collections.Generic;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// The partial solutions found so far, keyed by final marking and remainder. A partial
    /// solution counts as known when one with the same key and a solution vector greater than or
    /// equal to its own is stored: it reached the same state with the same firings left to do.
    /// </summary>
    public class PartialSolutionCatalog
    {
        private Dictionary<MarkingRemainderPair, List<Vector>> catalog = new Dictionary<MarkingRemainderPair, List<Vector>>();

        public bool Contains(PartialSolution ps)
        {
            List<Vector> solutions;
            if (!catalog.TryGetValue(new MarkingRemainderPair(ps.FinalMarking, ps.Remainder), out solutions))
                return false;
            Vector x = ps.StateEqSolution.Solution;
            foreach (Vector stored in solutions)
            {
                bool lessOrEqual = true;
                for (int t = 0; t < x.Length; t++)
                {
                    if (x[t] > stored[t])
                    {
                        lessOrEqual = false;
                        break;
                    }
                }
                if (lessOrEqual)
                    return true;
            }
            return false;
        }

        public void Add(PartialSolution ps)
        {
            // The remainder is copied, because callers change it for a while.
            var key = new MarkingRemainderPair(new Vector(ps.FinalMarking), new Vector(ps.Remainder));
            List<Vector> solutions;
            if (!catalog.TryGetValue(key, out solutions))
            {
                solutions = new List<Vector>();
                catalog.Add(key, solutions);
            }
            solutions.Add(ps.StateEqSolution.Solution);
        }
    }
}
