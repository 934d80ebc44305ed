/*
 * Finds a shortest trace to a goal set for uncoloured 2K groups. It builds the state-space EDD by
 * bounded saturation the first time it is needed and keeps it in stateSpaceEDD for later calls.
 * Each request rebuilds the goal MDD as an EDD over the same levels descriptor and copies it into
 * the state space. It then calls FindShortestUncolouredEFTrace, which is not defined in this
 * class, and that call can use StepBackUncoloured for single backward steps. The resulting events
 * are shown in a message box and, when there are any, in a FormTraceShow window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using System.Windows.Forms;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using PetriTool.InfoMessage;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public class ShortestPath2KUncolouredGenerationData : ShortestPathGenerationData
    {
        private const bool OUTPUT_ENABLED = false;
        
        private MDD2KUnColouredGroups groups;
        
        public ShortestPath2KUncolouredGenerationData(MDD2KUnColouredGroups groups)
        {
            this.groups = groups;
        }

        /// <summary>
        /// Returns null when the goal set is empty or when any exception is thrown. An exception is
        /// reported through InfoMessageHelper only if ownerWindow is non-null, and to the console
        /// otherwise.
        /// </summary>
        public IUnColouredEvent[] FindShortestEFPath(MDD endStateMDD, string endStateStr = "", IWin32Window ownerWindow = null)
        {
            try
            {
                if (endStateMDD.Root == null || endStateMDD.Root.IsZeroNode)
                {
                    InfoMessageHelper.ShowInfoMessage("The given state is not reachable.");
                    return null;
                }

                // Saturation runs only while stateSpaceEDD is null. A state space that already
                // exists is reused unchanged, with no option to run it again.
                if (stateSpaceEDD == null)
                {
                    LevelsDescriptor<EDDNode, EDDFactory> ld = new LevelsDescriptor<EDDNode,EDDFactory>(groups.GroupCount);
                    stateSpaceEDD = CreateInitialStateEDD(ld, true);
                    
                    EDDBounded2KSaturationData ssg = new EDDBounded2KSaturationData(groups, ld, false, null);
                    ssg.Run();
                    this.stateSpaceEDD = ssg.StateSpaceEDD;
                    Console.WriteLine("A korlátos állapottérfelderítés megtörtént.");
                    Console.WriteLine("Az állapottér átmérője: {0}", this.stateSpaceEDD.Root.MaxDistance);
                }

                // If the EDD containing the initial states and the MDD containing set of the goal states 
                // are not built over the same groups ordering, then the MDD has to be converted into a new EDD.
                endStateMDD.MaintainNodes();
                // The goal MDD is rebuilt on stateSpaceEDD's levels descriptor and copied into
                // that EDD, so both sets share one diagram. It is then passed on with edge weight
                // 0.
                EDD X_edd = (new EDD(stateSpaceEDD.LevelsDescriptor, endStateMDD));
                EDDNode X_edd_Node = X_edd.CopyTo(stateSpaceEDD);

                // The stopwatch starts after saturation, so the time it reports covers only trace
                // generation.
                Stopwatch sw1 = Stopwatch.StartNew();
                Console.WriteLine("Kezdődik a trace generálása... (sw1 timer indítása MOST)");

                IUnColouredEvent[] trace = FindShortestUncolouredEFTrace(stateSpaceEDD,
                        EDDEdge.GetInstance(X_edd_Node, 0));

                Console.WriteLine("A trace generálása befejeződött. (a tracegenerálás futásideje / sw1 timer: {0} ms)",
                    sw1.ElapsedMilliseconds);

                EDDHelper.ShowInMboxTrace(trace);
                // The first event's transition supplies the net for the trace window, so the
                // window is only opened when the trace has at least one event.
                if (trace.Length > 0)
                {
                    FormTraceShow traceForm = new FormTraceShow(endStateStr, trace, trace[0].Transition.ContainingNet, MDDAnalysis.OwnerWindow_disgusting_hack);
                    traceForm.Show(MDDAnalysis.OwnerWindow_disgusting_hack);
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
        /// Builds a predecessor state vector from row lastNu of j. Levels outside the event's [Bot,
        /// Top] keep their value from j. Inside that range, the first from-state reported by the
        /// event's diagram is used, and iter moves to the child for that pair. It returns null if
        /// any level has no from-state, and index 0 is never written. Example: with Bot 1 and Top 1
        /// over three groups, level 2 is copied and only level 1 is looked up.
        /// </summary>
        protected override int[] StepBackUncoloured(IUnColouredEvent e, int[,] j, int lastNu)
        {
            UnColoured2KEvent ev = e as UnColoured2KEvent;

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
        /// Returns the to-states of local state i at groupNumber in the event's diagram, or the
        /// from-states when Transposed is set. ev must be an UnColoured2KEvent, or the cast throws.
        /// </summary>
        IntSet GetJItem(int groupNumber, IUnColouredEvent ev, int i, Transposed transposed = Transposed.No)
        {
            MDD2KGroup currentGroup = groups.GetGroup(groupNumber);

            if (transposed == Transposed.No)
            {
                return ((UnColoured2KEvent)ev).Root.GetPossibleToStates(groupNumber, i);
            }
            else
            {
                return ((UnColoured2KEvent)ev).Root.GetPossibleFromStates(groupNumber, i);
            }
        }
    }
}
