/*
 * Finds a shortest trace from an initial state to a set of goal states for coloured 2K groups, and
 * pairs each fired event with a variable binding. FindShortestEFPath first makes sure
 * stateSpaceEDD exists by running bounded saturation over the groups; the EDD keeps a distance for
 * each reachable state. It then rebuilds the goal MDD as an EDD over the same levels descriptor
 * and passes both to FindShortestColouredEFTrace. That method intersects the two sets and picks
 * one goal state at the minimal distance. It then searches back to the initial state with
 * ColouredTraceFinder and asks VariableBindingSearcher for each step's binding. The state space
 * stays in stateSpaceEDD between calls, and so does the chosen goal state in lastSymbolicEndstate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using System.Windows.Forms;
using PetriNetBase.CPN;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using PetriNetBase.CPN.Binding;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using PetriTool.InfoMessage;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public class ShortestPath2KColouredGenerationData : ShortestPathGenerationData
    {
        private const bool OUTPUT_ENABLED = false;

        /// <summary>
        /// Goal state picked by the most recent FindShortestColouredEFTrace call; it stays null
        /// until that method reaches its descent.
        /// </summary>
        private SymbolicState lastSymbolicEndstate;
        internal SymbolicState LastSymbolicEndState
        {
            get
            {
                return lastSymbolicEndstate;
            }
        }

        private MDD2KColouredGroups groups;
        /// <summary>
        /// When true, every FindShortestEFPath call runs saturation again on the existing
        /// stateSpaceEDD instead of reusing it unchanged.
        /// </summary>
        private bool alwaysReRunSSG;
        public bool AlwaysReRunSSG {
            get { return alwaysReRunSSG; }
            set { alwaysReRunSSG = value; }
        }

        public ShortestPath2KColouredGenerationData(MDD2KColouredGroups groups)
        {
            this.groups = groups;
        }

        /// <summary>
        /// Returns null in three cases: when the goal set is empty (null root or zero node), when
        /// no trace is found, and when any exception is thrown. An exception is reported through
        /// InfoMessageHelper only if ownerWindow is non-null, and to the console otherwise.
        /// </summary>
        public Tuple<IColouredEvent, GlobalBinding>[] FindShortestEFPath(MDD endStateMDD, string endStateStr = "", IWin32Window ownerWindow = null, bool showOnGui = false)
        {
            try
            {
                if (endStateMDD.Root == null || endStateMDD.Root.IsZeroNode)
                {
                    InfoMessageHelper.ShowInfoMessage("The given state is not reachable.");
                    return null;
                }

                if (stateSpaceEDD == null || AlwaysReRunSSG)
                {
                    // A StateSpaceEDD set from outside, as ShortestPathGenerator does, is not
                    // replaced here; it becomes the starting point of saturation.
                    if (stateSpaceEDD == null)
                    {
                        LevelsDescriptor<EDDNode, EDDFactory> ld = new LevelsDescriptor<EDDNode, EDDFactory>(groups.GroupCount);
                        stateSpaceEDD = CreateInitialStateEDD(ld, true);
                    }

                    // The bound is set to int.MaxValue and the run uses clearSSRoot: false, so
                    // saturation extends the EDD passed in instead of starting from an empty root.
                    EDDBounded2KSaturationData ssg = new EDDBounded2KSaturationData(groups, stateSpaceEDD.LevelsDescriptor, true, stateSpaceEDD);
                    ssg.SetTruncateMethod(EDDBoundedSaturationData.TruncateMethod.TruncateApprox);
                    ssg.Bound = int.MaxValue;
                    ssg.LevelDecompositionMode = LevelDecompositionMode.Unknown;
                    ssg.Run(clearSSRoot: false);
                    this.stateSpaceEDD = ssg.StateSpaceEDD;

                    Console.WriteLine("A korlátos állapottérfelderítés megtörtént.");
                    Console.WriteLine("Az állapottér átmérője: {0}", this.stateSpaceEDD.Root.MaxDistance);
                }

                // If the EDD containing the initial states and the MDD containing set of the goal states 
                // are not built over the same groups ordering, then the MDD has to be converted into a new EDD.
                endStateMDD.MaintainNodes();
                // The goal MDD is rebuilt on stateSpaceEDD's levels descriptor and copied into
                // that EDD. This way both sides of the later intersection are nodes of the same
                // diagram.
                EDD X_edd = (new EDD(stateSpaceEDD.LevelsDescriptor, endStateMDD));
                EDDNode X_edd_Node = X_edd.CopyTo(stateSpaceEDD);

                Console.WriteLine("Kezdődik a trace generálása...");

                // The goal set enters with edge weight 0, so it adds no offset to the distances
                // taken from the state space.
                Tuple<IColouredEvent, GlobalBinding>[] trace = FindShortestColouredEFTrace(stateSpaceEDD, EDDEdge.GetInstance(X_edd_Node, 0) );

                Console.WriteLine("A trace generálása befejeződött.");

                if (showOnGui)
                {
                    EDDHelper.ShowInMboxTrace(trace, true);
                }

                return trace;
            }
            catch (Exception ex)
            {
                if (ownerWindow != null)
                {
                    InfoMessageHelper.ShowInfoMessage("Error happened during EDDOperations.FindShortestEFPath: "
                        + ex.Message);
                }
                else
                {
                    Console.WriteLine("Error happened during EDDOperations.FindShortestEFPath: "
                        + ex.Message);
                }

                return null;
            }
        }

        public static IColouredEvent[] DropTransitionBindings(Tuple<IColouredEvent, GlobalBinding>[] eventTrace)
        {
            IColouredEvent[] result = new IColouredEvent[eventTrace.Length];

            for (int i = 0; i < eventTrace.Length; i++)
            {
                result[i] = eventTrace[i].Item1;
            }

            return result;
        }

        /// <summary>
        /// Finds a closest goal state, fixes it as a single symbolic state, then traces back from
        /// it to the initial state. The EDD passed in holds the intersection only while unused nodes
        /// are collected; its root and dangling weight are then put back.
        /// </summary>
        protected Tuple<IColouredEvent, GlobalBinding>[] FindShortestColouredEFTrace(EDD edd, EDDEdge endState)
        {
            // The root and dangling weight are saved here because the root is swapped out below
            // and must be restored before anything else uses edd.
            int initialStateDist = edd.DanglingEdgeWeight;
            EDDNode initialstateEDN = edd.Root;
            int endstateDist = endState.Label;
            EDDNode endStateEDN = endState.Node;

            EDDEdge intersection = EDD.IntersectMaxLocal(EDDEdge.GetInstance(initialstateEDN, initialStateDist), 
                                                         EDDEdge.GetInstance(endStateEDN, endstateDist)
                                                        );
            int dist = intersection.Label;

            edd.DanglingEdgeWeight = intersection.Label;
            edd.Root = intersection.Node;

            // The extra reference keeps the original root alive while it is not the root during
            // MaintainNodes; the matching DecRef runs just before the result is returned.
            initialstateEDN.IncRef();
            edd.MaintainNodes();
            edd.Root = initialstateEDN;
            edd.DanglingEdgeWeight = initialStateDist;

            // An infinity-labelled intersection means no goal state has a finite distance. This
            // check comes after the root is restored, so edd is intact when the exception
            // propagates.
            if (intersection.IsInfinityLabelled)
            {
                throw new Exception("X does not contain reachable states.");
            }

            Console.WriteLine("A keresett állapot megtalálva, {0} távolságra", dist);

            // Going down from the top level to level 1, the first edge labelled 0 is followed and
            // its index is stored for that level. A path of zero-weight edges below the
            // intersection root leads to a state at exactly distance dist. Example: with three
            // levels, if the top node's edges are labelled [2,0,1], index 1 is taken for level 3,
            // and then the descent repeats in that child for levels 2 and 1.
            int minLevel = edd.LevelsDescriptor.TopLevelNumber;

            EDDEdge initialState = EDDEdge.GetInstance(initialstateEDN, initialStateDist);
            SymbolicState minDepthState = new SymbolicState(initialState);
            // This stores the same object that the loop below fills in, so LastSymbolicEndState
            // ends up holding the chosen goal state.
            this.lastSymbolicEndstate = minDepthState;

            EDDNode iter = intersection.Node;
            for (int i = minLevel; i > 0 ; i--)
            {
                for (int j = 0; j < iter.EdgeCount; j++)
                {
                    EDDEdge actEdge = iter[j];
                    if (actEdge.Label == 0)
                    {
                        iter = iter[j].Node;
                        minDepthState[i] = j;
                        break;
                    }
                }
            }

            Console.WriteLine("Útkeresés visszafelé, {0} távolságban", dist);

            // The search runs from the chosen goal state back toward initialState. A null result
            // means no trace was found, and the method returns null.
            ColouredTraceFinder ctf = new ColouredTraceFinder(groups, minDepthState, initialState);

            Tuple<SymbolicState, IColouredEvent>[] trace = ctf.FindOneTrace();

            if (trace == null)
            {
                return null;
            }

            Tuple<IColouredEvent, GlobalBinding>[] result = new Tuple<IColouredEvent, GlobalBinding>[dist];

            // Step i takes its binding from the state pair trace[i] to trace[i+1], except that the
            // last step handled uses minDepthState as its target. Example: with trace.Length 4, i
            // runs from 0 to 2; steps 0 and 1 use the next trace state, and step 2 uses
            // minDepthState.
            for (int i = 0; i < trace.Length - 1; i++)
            {
                GlobalBinding bindVector;

                if (i < trace.Length - 2)
                {
                    bindVector = VariableBindingSearcher.GetBinding(trace[i].Item1, trace[i + 1].Item1,
                                                                              ((ColouredTransition)trace[i].Item2.ColouredTransition),
                                                                              groups);
                }
                else
                {
                    bindVector = VariableBindingSearcher.GetBinding(trace[i].Item1, minDepthState,
                                                                              ((ColouredTransition)trace[i].Item2.ColouredTransition),
                                                                              groups);
                }


                result[i] = new Tuple<IColouredEvent, GlobalBinding>(trace[i].Item2, bindVector);
            }

            initialstateEDN.DecRef();
            return result;
        }

        /// <summary>
        /// Each event of the coloured groups is yielded one by one as an AbstractEvent.
        /// </summary>
        protected override IEnumerable<AbstractEvent> Events
        {
            get
            {
                foreach (AbstractEvent evnt in groups.Events)
                {
                    yield return evnt;
                }
            }
        }


        /// <summary>
        /// Builds a predecessor state vector for event e, starting from row lastNu of j, which
        /// holds one local state index per level. Levels outside [Bot, Top] keep their value from
        /// j. Inside that range, the first from-state is taken from the event's diagram, and iter
        /// moves to the child for that pair. It returns null as soon as a level has no from-state,
        /// and it never writes index 0. Example: with four groups and an event spanning levels 1 to
        /// 2, level 3 is copied, then levels 2 and 1 are looked up.
        /// </summary>
        protected int[] StepBackColoured(IColouredEvent e, int[,] j, int lastNu)
        {
            Coloured2KEvent ev = e as Coloured2KEvent;

            if (ev == null)
            {
                throw new ArgumentException();
            }

            int[] currentVector = new int[groups.GroupCount];

            MDD2KNode iter = ev.Root;

            for (int k = (currentVector.Length - 1); k >= 1; k--)
            {
                if (e.Bot > k || e.Top < k)
                {
                    currentVector[k] = j[lastNu, k];
                    continue;
                }

                IntSet jItems = iter.GetPossibleFromStates(k, j[lastNu, k]);

                if (jItems.Count == 0)
                {
                    return null;
                }
                else if (jItems.Count > 1)
                {
                    Console.WriteLine("Potential error in algorithm: jItems.Count>1.");
                }

                int i = jItems.First();
                if (iter.LevelNumber > 0)
                {
                    iter = iter.GetChildren(k, i, j[lastNu, k]);
                }

                currentVector[k] = i;
            }

            return currentVector;
        }
        /// <summary>
        /// Returns the to-states of local state i at groupNumber in the event's diagram; with
        /// Transposed set, it returns the from-states instead. ev must be a Coloured2KEvent, or the
        /// cast throws.
        /// </summary>
        IntSet GetJItem(int groupNumber, IColouredEvent ev, int i, Transposed transposed = Transposed.No)
        {
            MDD2KGroup currentGroup = groups.GetGroup(groupNumber);

            if (transposed == Transposed.No)
            {
                return ((Coloured2KEvent)ev).Root.GetPossibleToStates(groupNumber, i);
            }
            else
            {
                return ((Coloured2KEvent)ev).Root.GetPossibleFromStates(groupNumber, i);
            }
        }

        /// <summary>
        /// Uncoloured events are not supported for coloured groups; calling this throws
        /// NotImplementedException.
        /// </summary>
        protected override int[] StepBackUncoloured(IUnColouredEvent e, int[,] j, int nu)
        {
            throw new NotImplementedException();
        }
    }
}
