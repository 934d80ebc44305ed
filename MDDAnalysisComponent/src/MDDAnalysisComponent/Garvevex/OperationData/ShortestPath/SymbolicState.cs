/*
 * A single global state, held as an array of local state indices with one slot per level, from 0
 * up to the top level of the given state-space root. ContainsState walks an MDD along these
 * indices to test membership, and Distance defers to ShortestPathGenerationData.Delta.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath
{
    public class SymbolicState
    {
        private EDDEdge stateSpaceRoot;
        private int[] localStates;

        public SymbolicState(EDDEdge stateSpaceRoot)
        {
            this.stateSpaceRoot = stateSpaceRoot;
            // Slot 0 is allocated too, so indices match level numbers directly; e.g. a top level
            // of 4 gives 5 slots.
            localStates = new int[stateSpaceRoot.Node.LevelNumber + 1];
        }

        public int TopLevelNumber
        {
            get { return stateSpaceRoot.Node.LevelNumber; }
        }

        public int this[int idx]
        {
            get { return localStates[idx]; }
            set { localStates[idx] = value; }
        }

        /// <summary>
        /// The clone shares the root but gets its own copy of the index array.
        /// </summary>
        public SymbolicState Clone()
        {
            return new SymbolicState(stateSpaceRoot)
                {
                    localStates = (int[]) localStates.Clone()
                };
        }

        /// <summary>
        /// This constructor requires exactly LevelNumber + 1 entries, matching what the other
        /// allocates. The array is stored, not copied.
        /// </summary>
        public SymbolicState(EDDEdge stateSpaceRoot, int[] localStates)
        {
            this.stateSpaceRoot = stateSpaceRoot;
            this.localStates = localStates;
            if (stateSpaceRoot.Node.LevelNumber + 1 != localStates.Length)
            {
                throw new ArgumentException();
            }
        }

        public int Distance
        {
            get { return ShortestPathGenerationData.Delta(localStates, stateSpaceRoot); }
        }

        internal static bool ContainsState(MDD mdd, SymbolicState symbolicState)
        {
            MDDNode node = mdd.Root;
            // Descends from the root, taking the child at this state's index on each level, until
            // level 0 is reached.
            while (node.LevelNumber > 0)
            {
                // A zero node above the bottom means the path is cut, so the state is outside the
                // set.
                if (node.IsZeroNode)
                    return false;
                node = node[symbolicState[node.LevelNumber]];
            }
            // At level 0, only the ONE terminal counts as membership.
            if (node == mdd.LevelsDescriptor.TerminalONE)
                return true;
            return false;
        }
    }
}
