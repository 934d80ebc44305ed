using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.Garvevex.Events;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    /// <summary>
    /// Represents the internal parameters and intermediary data structures of the algorithm.
    /// </summary>
    public abstract class ShortestPathGenerationData
    {
        private const bool OUTPUT_ENABLED = false;

        /// <summary>
        /// Returns the distance of a state from the initial state; the returned value is compared
        /// against lastStateDistance - 1 to pick each backward step.
        /// </summary>
        public delegate int DeltaFunctionDelegate(int[] stateArray, int lastStateDistance);

        // Input:
        protected EDD stateSpaceEDD;

        public EDD StateSpaceEDD
        {
            get { return stateSpaceEDD; }
            set { stateSpaceEDD = value; }
        }

        /// <summary>
        /// Set in FindShortestUncolouredEFTrace before DeltaLocal is used; until then it is
        /// EDDEdge.Null.
        /// </summary>
        private EDDEdge stateSpaceRoot = EDDEdge.Null;
        protected DeltaFunctionDelegate deltaFunction;

        public DeltaFunctionDelegate DeltaFunction
        {
            get { return deltaFunction; }
            set { deltaFunction = value; }
        }

        public ShortestPathGenerationData()
        {
            deltaFunction = DeltaLocal;
        }

        /// <summary>
        /// This function is for debugging purposes: it walks down the EDD along the path of maximal distance.
        /// </summary>
        /// <param name="stateSpaceEDD">The EDD to be evaluated</param>
        public static void debug_FindMaxPath(EDD stateSpaceEDD)
        {
            long throughput = stateSpaceEDD.Root.MaxDistance;
            EDDNode currentEDDNode = stateSpaceEDD.Root;

            int dist = 0;
            // At each level this takes the first finite edge, or a later finite edge whose subtree
            // maximum plus the distance walked so far equals the root maximum.
            for (int i = currentEDDNode.LevelNumber; i > 0; i--)
            {
                int i_min = -1;

                for (int j = 0; j < currentEDDNode.EdgeCount; j++)
                {
                    EDDEdge edge = currentEDDNode[j];
                    if (!edge.IsInfinityLabelled)
                    {
                        if (i_min == -1)
                        {
                            i_min = j;
                        }
                        else if (currentEDDNode[j].Node.MaxDistance + dist + currentEDDNode[j].Label ==
                            throughput)
                        {
                            i_min = j;
                        }
                    }
                }

                dist += currentEDDNode[i_min].Label;
                currentEDDNode = currentEDDNode[i_min].Node;
            }
        }

        /// <summary>
        /// Implements the delta function locally, evaluating the state, given by a value tuple, against stateSpaceRoot.
        /// </summary>
        /// <param name="stateArray">The state to be tested</param>
        /// <param name="lastStateDistance">The last state distance, pruning above this level is optional.</param>
        /// <returns>The distance of the state when it is contained by the state space, infinity represented by int.MaxValue - 10.</returns>
        protected int DeltaLocal(int[] stateArray, int lastStateDistance)
        {
            return Delta(stateArray, stateSpaceRoot);
        }

        /// <summary>
        /// Calculates the absolute distance of a state appearing on a state space identified via its root, from the initial marking state.
        /// </summary>
        /// <param name="stateArray">The internal state integer array representation.</param>
        /// <param name="stateSpaceRoot">The reference to the root state where to terminate seeking.</param>
        /// <returns>The distance length from the initial state or int.MaxValue - 10 representing infinity.</returns>
        public static int Delta(int[] stateArray, EDDEdge stateSpaceRoot)
        {
            // int.MaxValue - 10 stands for infinity, leaving some headroom so that adding a few
            // small labels does not overflow.
            if (stateSpaceRoot.IsInfinityLabelled) return int.MaxValue - 10;

            int dist = 0;
            EDDEdge edge = stateSpaceRoot;
            while (edge.Node.LevelNumber > 0)
            {
                if (edge.IsInfinityLabelled)
                {
                    // this state is not in the state space
                    return int.MaxValue - 10;
                }
                dist += edge.Label;
                // The state array is indexed by level number, so index 0 is not used when walking
                // the levels.
                edge = edge.Node[stateArray[edge.Node.LevelNumber]];
            }

            // last edge may be infinity-marked
            dist += edge.Label;

            return dist;
        }

        protected IUnColouredEvent[] FindShortestUncolouredEFTrace(EDD edd, EDDEdge endState)
        {
            int theRootDangEdgeWeight = edd.DanglingEdgeWeight;
            EDDNode theRootEDDNode = edd.Root;

            // Find the product with X and with {s}

            int stateValue = endState.Label;
            EDDNode stateNode = endState.Node;

            // Intersects the state space with the target set; the resulting root label is the
            // shortest distance d to a target state.
            EDDEdge tx = EDD.IntersectMaxLocal(
                                               EDDEdge.GetInstance(theRootEDDNode, theRootDangEdgeWeight),
                                               EDDEdge.GetInstance(stateNode, stateValue)
                                              );

            int d = tx.Label;
            // The EDD root is replaced by the intersection while unused nodes are collected, then
            // put back; the old root gets an extra reference so that MaintainNodes does not
            // reclaim it while it is still needed as the delta reference.
            edd.DanglingEdgeWeight = tx.Label;
            edd.Root = tx.Node;
            theRootEDDNode.IncRef();
            edd.MaintainNodes();
            edd.Root = theRootEDDNode;
            edd.DanglingEdgeWeight = theRootDangEdgeWeight;

            if (tx.IsInfinityLabelled)
            { // check
                throw new Exception("X does not contain reachable states.");
            }

            Console.WriteLine("A keresett állapot megtalálva, {0} távolságra", d);

            // Create an integer matrix with dimensions d x n
            int topLevelNumber = edd.LevelsDescriptor.TopLevelNumber;

            // Row k holds the state at distance k, indexed by level from 1 to topLevelNumber.
            int[,] mx = new int[d + 1, topLevelNumber + 1];

            // Backwards step to determine shortest path
            EDDNode nd = tx.Node;
            for (int i = topLevelNumber; i > 0; i--)
            {
                for (int j = 0; j < nd.EdgeCount; j++)
                {
                    EDDEdge edge = nd[j];
                    // Descends along 0-labelled edges to find a concrete target state at distance
                    // d and write it to row d.
                    if (edge.Label == 0)
                    {
                        nd = nd[j].Node;
                        mx[d, i] = j;
                        break;
                    }
                }

            }

            int k = d;
            IUnColouredEvent[] actions = new IUnColouredEvent[d];
            // Distances from here on are measured in the original state space, not in the
            // intersection.
            stateSpaceRoot = EDDEdge.GetInstance(theRootEDDNode, theRootDangEdgeWeight);

            // Each round looks for an event whose predecessor state sits at distance exactly k-1,
            // so after d rounds the path reaches the initial state.
            while (k > 0)
            {
                int k_old = k;

                // Go backwards of each possible event
                foreach (IUnColouredEvent actEv in this.Events)
                {
                    int[] previousState = StepBackUncoloured(actEv, mx, k);
                    if (previousState != null)
                    {
                        int lastStateDistance = k;
                        int d2 = DeltaFunction(previousState, lastStateDistance);
                        if (d2 == k - 1)
                        {
                            k--;
                            for (int i = 0; i < previousState.Length; i++)
                            {
                                mx[k, i] = previousState[i];
                            }
                            actions[k] = actEv;
                            break;
                        }
                    }
                }

                // If no event reduced the distance, the trace cannot be rebuilt and an exception
                // is thrown.
                if (k != k_old - 1)
                {
                    throw new Exception("Nem sikerült a stepback.");
                }
            }

            for (int i = 0; i <= d; i++)
            {
                List<int> act = new List<int>();
                for (int j = 1; j <= topLevelNumber; j++)
                {
                    act.Add(mx[i, j]);
                }
            }

            // Releases the extra reference taken on the original root.
            theRootEDDNode.DecRef(); // remove dereference of X

            return actions;
        }

        /// <summary>
        /// Creates an initial EDD (Set with one element).
        /// </summary>
        /// <param name="eddLevelsDescriptor">LevelsDescriptor of the EDD.</param>
        /// <param name="checkin">For checking in the node using the factory.</param>
        /// <returns>Returns an EDD of set that contains a singleton set with an array containing all zeroes.</returns>
        protected static EDD CreateInitialStateEDD(LevelsDescriptor<EDDNode, EDDFactory> eddLevelsDescriptor, bool checkin)
        {
            // Create initial state edd (set with one tuple that is <0,0,...,0>)
            EDD retv = new EDD(eddLevelsDescriptor);
            EDDNode lastSon = eddLevelsDescriptor.TerminalONE;
            // Builds a chain with one node per level, each with a single edge labelled 0 at index
            // 0, so the set holds only the all-zero tuple.
            for (int i = 1; i < eddLevelsDescriptor.LevelCount; i++)
            {
                EDDNode son = EDDNode.GetInstance((EDDLevelNodeContainer)retv.GetContainer(i), false);
                son[0] = EDDEdge.GetInstance(lastSon, 0);

                if (checkin)
                    son = retv.GetContainer(i).CheckIn(son);

                lastSon = son;
            }

            retv.Root = lastSon;
            return retv;
        }

        /// <summary>
        /// Calcualtes the reverse step of an event on a reverseable state.
        /// </summary>
        /// <param name="e">the uncoloured event</param>
        /// <param name="j">the state matrix</param>
        /// <param name="nu">the index of the now processed state in j</param>
        /// <returns>The state in j before the event occured with the event, or null if impossible.</returns>
        protected abstract int[] StepBackUncoloured(IUnColouredEvent e, int[,] j, int nu);


        /// <summary>
        /// Should evaluate to the set of possible events in CPN or Transition Rate Net models.
        /// </summary>
        protected abstract IEnumerable<AbstractEvent> Events { get; }

        private class EDDNodeRefEqComp : IEqualityComparer<EDDNode>
        {
            public bool Equals(EDDNode x, EDDNode y)
            {
                // Nodes are compared by Id while hashing uses GetHashCode, so the two must agree
                // for nodes with equal Id.
                return x.Id == y.Id;
            }

            public int GetHashCode(EDDNode obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
