/*
 * Encodes an automaton's transitions as an MDD2K diagram and hands its root to AbstractEventGroup.
 * For each automaton state, a fresh level-2 node gets an edge at the state's ID to a level-1 node
 * that holds the terminal ONE at the output ID of each outgoing transition. These per-state nodes
 * are unioned into one root, and the second constructor passes that root with the affected levels
 * list {0}.
 */
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation
{
    public class AutomatonEventGroup : AbstractEventGroup
    {
        public AutomatonEventGroup(MDD2KNode root, IList<int> affectedLevels) : base(root, affectedLevels) { }

        public AutomatonEventGroup(MDD2K mdd2k, LtlChecker.Automata.Automaton automaton)
            : base(AutomatonToTransitionMDD(mdd2k, automaton), new List<int>() { 0 })
        {

        }

        /// <summary>
        /// Returns null when the automaton has no states, since res is only set inside the loop.
        /// </summary>
        private static MDD2KNode AutomatonToTransitionMDD(MDD2K mdd2K, LtlChecker.Automata.Automaton automaton)
        {
            MDD2KNode res = null;
            // Each state gets its own level-2 node (a checked-in node takes no new edge), and the
            // per-state nodes are unioned.
            MDD2KNode cutNodeI, mapNodeI;

            foreach (LtlChecker.Automata.State s in automaton.States)
            {
                cutNodeI = mdd2K.GetContainerNative(2).NewNode();
                mapNodeI = mdd2K.GetContainerNative(1).NewNode();

                foreach (LtlChecker.Automata.Transition t in s.Outgoing)
                {
                    mapNodeI[t.Output.ID] = mdd2K.LevelsDescriptor.TerminalONE;
                }
                cutNodeI[s.ID] = mdd2K.CheckInKill(1, mapNodeI);
                // The first state's node becomes res directly; each later one is combined with the
                // nodes built so far through UnionNodeLocal.
                res = res == null ? mdd2K.CheckInKill(2, cutNodeI) : mdd2K.UnionNodeLocal(mdd2K.CheckInKill(2, cutNodeI), res);
            }
            return res;
        }
    }
}
