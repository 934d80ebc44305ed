/*
 * Finds a shortest sequence of uncoloured events from the initial state to a given set of states,
 * using an edge-valued decision diagram whose labels add up to distances. FindShortestEFPath
 * builds the initial-state diagram and lets BuildDistance compute the distances of all reachable
 * states by saturation, through Saturate, RecursiveFire, LocalsToExplore and GetJItem.
 * FindShortestEFTrace then intersects the result with the end states and walks backwards: StepBack
 * undoes one event, and Delta checks that the distance drops by exactly one. Each event's local
 * moves per level come from its Kronecker matrix in kmGroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath;

using PetriNetBase.CPN.Binding;
using PetriTool.InfoMessage;

// ReSharper disable InconsistentNaming

namespace MDDAnalysisComponent.Garvevex.OperationData {
    public class ShortestPathKMGenerationData : ShortestPathGenerationData {
        private readonly KMGroups kmGroups;

        public ShortestPathKMGenerationData(KMGroups kmGroups) {
            this.kmGroups = kmGroups;
        }

        /// <summary>
        /// Keresünk egy utat a kezdőállapotból a megadott állapotba.
        /// </summary>
        public IUnColouredEvent[] FindShortestEFPath(
            MDD endStateMDD, string endStateStr = "", IWin32Window ownerWindow = null
            ){
            // Any exception is shown in an info message and turned into a null return. An empty or
            // zero end-state diagram is reported as unreachable.
            try {
                if (endStateMDD.Root == null || endStateMDD.Root.IsZeroNode) {
                    InfoMessageHelper.ShowInfoMessage("The given state is not reachable.");
                    return null;
                }
                var levelsDescriptor = new LevelsDescriptor<EDDNode, EDDFactory>(this.kmGroups.GroupCount);
                // stateSpaceEDD is used inside Saturate, so it has to be set before BuildDistance
                // runs.
                stateSpaceEDD = CreateInitialStateEDD(levelsDescriptor, false);

                //korlátos állapottérfelderítés
                stateSpaceEDD.Root = BuildDistance(stateSpaceEDD.Root);
                Console.WriteLine("A korlátos állapottérfelderítés megtörtént.");
                Console.WriteLine("Az állapottér átmérője: {0}", stateSpaceEDD.Root.MaxDistance);
                
                debug_FindMaxPath(stateSpaceEDD);

                // The end-state diagram is copied into the state space's node store so the two can
                // be intersected.
                endStateMDD.MaintainNodes();
               
                var stateEDD = new EDD(levelsDescriptor, endStateMDD);
                EDDNode edd = stateEDD.CopyTo(stateSpaceEDD);
                Console.WriteLine("Kezdődik a trace generálása...");
                IUnColouredEvent[] result = FindShortestEFTrace(stateSpaceEDD, EDDEdge.GetInstance(edd, 0));
                Console.WriteLine("A trace generálása befejeződött.");
                EDDHelper.ShowInMboxTrace(result);
                // The trace window needs the net of the first event's transition, so it opens only
                // for a non-empty trace.
                if(result.Length > 0) {
                    var form = new FormTraceShow(endStateStr, result, ((PetriNetBase.Element)result[0].Transition).ContainingNet, ownerWindow);
                    form.Show(ownerWindow);
                }
                return result;
            } catch (Exception e) {
                InfoMessageHelper.ShowInfoMessage("Error happened during EDDOperations.FindShortestEFPath: " + e.Message);
                return null;
            }
        }

        #region Rekurzív distancekalkuláció
        /// <summary>
        /// Distance mátrixokat generál tároláshoz.
        /// </summary>
        private EDDNode BuildDistance(EDDNode p) {
            // Children are saturated before their parent, so a node is saturated only after every
            // node below it. Infinity-labelled edges reach no states and are skipped.
            int actNu = p.LevelNumber;

            if(actNu > 0) {
                for (int i = 0; i < this.kmGroups.GetGroup(p.LevelNumber).StatesCount; i++) {
                    EDDEdge q = p[i];
                    if(!q.IsInfinityLabelled) {
                        p[i] = EDDEdge.GetInstance(BuildDistance(p[i].Node), p[i].Label);
                    }
                }
            }
            p = Saturate(stateSpaceEDD, p);
            return p;
        }
        #endregion Rekurzív distancekalkuláció

        #region Saturation algoritmushoz visszavezetett metódusok
        /// <summary>
        /// Applies each event of this node's level until nothing changes. A firing adds one step,
        /// so the edge found below is offered as label + 1 to target jItem through UnionMinLocal: a
        /// result labelled 4 is offered as 5. The outer loop repeats because a change made by one
        /// event can enable another.
        /// </summary>
        private EDDNode Saturate(EDD edd, EDDNode p, bool enabledToCheckIn = true) {
            int actNu = p.LevelNumber;
            bool changed;

            do {
                changed = false;
                foreach (KMEvent e in this.kmGroups.GetEvents(actNu)) {
                    ICollection<int> toExplore = this.LocalsToExplore(edd, e, p);
                    while (toExplore.Count > 0) {
                        int ii = toExplore.ElementAt(0);
                        // toExplore works as a worklist. An improved target is re-added only if
                        // the same event can fire from it, so chains of moves inside one level are
                        // followed.
                        toExplore.Remove(ii);
                        EDDEdge node = RecursiveFire(edd, e, p[ii]);
                        if(node.IsInfinityLabelled)
                            continue;

                        int jItem = GetJItem(p.LevelNumber, e, ii);


                        if(jItem == -1)
                            continue;

                        var res = EDD.UnionMinLocal(EDDEdge.GetInstance(node.Node, node.Label + 1), p[jItem]);
                        if(!res.Equals(p[jItem])) {
                            p[jItem] = res;
                            changed = true;
                            if(GetJItem(p.LevelNumber, e, jItem) != -1) {
                                toExplore.Add(jItem);
                            }
                        }
                    }
                }
            } while(changed);


            // RecursiveFire passes false because it normalizes the node and checks it in itself.
            if(enabledToCheckIn)
                p = edd.CheckInKill(p.LevelNumber, p);

            return p;
        }

        /// <summary>
        /// Returns the local states from which e is tried, skipping those with infinity-labelled
        /// children. An identity matrix admits every globally reachable local state. When there is
        /// neither a matrix nor an identity, the set is empty and e does nothing here. Transposed
        /// uses the matrix's from-states instead of its to-states.
        /// </summary>
        private ICollection<int> LocalsToExplore(EDD edd, KMEvent e, EDDNode p, Transposed transposedKroenecker = Transposed.No) {
            KMGroup actualLevel = this.kmGroups.GetGroup(p.LevelNumber);
            var hashSet = new HashSet<int>();
            KroeneckerMatrix kroeneckerMatrix = actualLevel.GetKroeneckerMatrix(e);
            
            if (actualLevel.IsKroeneckerMatrixIdentity(e)) {
                foreach(int i in actualLevel.GloballyReachableStates) {
                    EDDEdge child = p[i];
                    if(!child.IsInfinityLabelled) {
                        hashSet.Add(i);
                    }
                }
            } else if(kroeneckerMatrix != null) {
                if(transposedKroenecker == Transposed.No) {
                    foreach(var i in kroeneckerMatrix.GetPossibleToStates()) {
                        var child = p[i];
                        if(!child.IsInfinityLabelled) {
                            hashSet.Add(i);
                        }
                    }
                } else {
                    foreach(var i in kroeneckerMatrix.GetPossibleFromStates()) {
                        if (!p[i].IsInfinityLabelled) {
                            hashSet.Add(i);
                        }
                    }
                }
            }

            return hashSet;
        }

        /// <summary>
        /// Levels below e.Bot are untouched by e, so q is returned unchanged there.
        /// </summary>
        private EDDEdge RecursiveFire(EDD edd, KMEvent e, EDDEdge q) {
            int actNu = q.Node.LevelNumber;

            if(actNu < e.Bot) {
                return q;
            }

            // Cached results exclude q's own label, which is added back on each hit. This lets one
            // entry serve edges that reach the same node with different labels.
            var cacheEntry = q.Node.ContainerNative.GetFromCacheFIRE(q.Node, e);
            if(!cacheEntry.IsNull) {
                var toReturn = EDDEdge.GetInstance(cacheEntry.Node, EDDEdge.AddLabels(cacheEntry.Label, q.Label));
                return toReturn;
            }

            // Unlike Saturate, this adds no +1, so each firing is counted once, at the level where
            // Saturate called RecursiveFire.
            var r = edd.NewNode(actNu);

            bool changed = false;

            foreach(int ii in this.LocalsToExplore(edd, e, q.Node)) {
                EDDEdge node = RecursiveFire(edd, e, q.Node[ii]);
                if(node.IsInfinityLabelled)
                    continue;

                int jItem = this.GetJItem(q.Node.LevelNumber, e, ii);
                if(jItem == -1)
                    continue;
                
                var res = EDD.UnionMinLocal(node, r[jItem]);
                if(!res.Equals(r[jItem])) {
                    r[jItem] = res;
                    changed = true;
                }
            }

            // Saturation runs only if some firing added an edge. Normalize then returns the offset
            // b taken from the node's edges, and the node is checked in before caching.
            if(changed) {
                r = Saturate(edd, r, enabledToCheckIn: false);
            }
            int b = r.Normalize();
            r = edd.CheckInKill(actNu, r);

            q.Node.ContainerNative.PutInCacheFIRE(q.Node, e, EDDEdge.GetInstance(r, b));

            // An infinity-labelled q gives the result with no offset. Otherwise the total label is
            // b plus q's label.
            if(q.IsInfinityLabelled)
                return EDDEdge.GetInstance(r);
            return EDDEdge.GetInstance(r, b + q.Label);
        }

        /// <summary>
        /// Maps local state ik through e's matrix: an identity leaves it unchanged, and otherwise
        /// GetFromItem is used, or GetToItem when transposed. -1 means no mapping, and callers skip
        /// it.
        /// </summary>
        private int GetJItem(int groupNumber, KMEvent e, int ik, Transposed transposedKroenecker = Transposed.No) {
            return GetJItem(this.kmGroups.GetGroup(groupNumber), e, ik, transposedKroenecker);
        }

        private static int GetJItem(KMGroup actualLevel, KMEvent e, int ik, Transposed transposedKroenecker = Transposed.No) {
            if(!actualLevel.IsKroeneckerMatrixIdentity(e)) {
                var kroeneckerMatrix = actualLevel.GetKroeneckerMatrix(e);
                if(transposedKroenecker == Transposed.No) {
                    return kroeneckerMatrix.GetFromItem(ik);
                }
                return kroeneckerMatrix.GetToItem(ik);
            }
            return ik;
        }
        #endregion Saturation algoritmushoz visszavezetett metódusok

        #region Trace készítéshez szükséges metódusok
        /// <summary>
        /// EDD labelingokkal növekedve visszafelé járja az MDD-ket, hogy eljusson a kezdőállapotba.
        /// endState az edd_X-beli endState edgeje kell legyen (mert annak labelingját adogatjuk előre
        /// à la távolságfüggvény).
        /// </summary>
        public IUnColouredEvent[] FindShortestEFTrace(EDD edd, EDDEdge endState) {
            int danglingEdgeWeight = edd.DanglingEdgeWeight;
            EDDNode root = edd.Root;

            int leftLabel = endState.Label;
            EDDNode rightNode = endState.Node;

            // The intersection's label c_label is the distance of the closest end state.
            EDDEdge intersection = EDD.IntersectMaxLocal(
                EDDEdge.GetInstance(root, danglingEdgeWeight),
                EDDEdge.GetInstance(rightNode, leftLabel)
                );
            int c_label = intersection.Label;

            edd.DanglingEdgeWeight = intersection.Label;
            edd.Root = intersection.Node;

            // The old root stays referenced because Delta measures predecessor distances against
            // it. The matching DecRef is at the end.
            root.IncRef();
            edd.MaintainNodes();

            if(intersection.IsInfinityLabelled)
                throw new Exception("X does not contain reachable states.");
            
            Console.WriteLine("A keresett állapot megtalálva, {0} távolságra", c_label);
            int K = edd.LevelsDescriptor.TopLevelNumber;
            int[,] J = new int[c_label + 1, K + 1];

            // Descends taking the first 0-labelled edge at each level, so the chosen concrete
            // state adds nothing to c_label. Its local indices go into row c_label of J, whose
            // rows are distances and whose columns are levels.
            EDDNode p = intersection.Node;
            for(int i = K; i > 0; i--) {
                for(int j = 0; j < p.EdgeCount; j++) {
                    var edge = p[j];
                    if(edge.Label == 0) {
                        p = p[j].Node;
                        J[c_label, i] = j;
                        break;
                    }
                }
            }

            // Each round accepts the first event whose backward step lands exactly one distance
            // lower, storing that state in the next lower row and the event at the same index.
            // With c_label 2, the first event found goes to actions[1] and the next to actions[0].
            // A round with no match throws.
            int actualConsideringStep = c_label;
            IUnColouredEvent[] actions = new IUnColouredEvent[c_label];
            while(actualConsideringStep > 0) {
                Console.WriteLine("Útkeresés visszafelé, {0} távolságban", actualConsideringStep);
                int oldActualConsideringStep = actualConsideringStep;
                foreach(KMEvent t in this.kmGroups.Events) {
                    int[] j = StepBack(t, J, actualConsideringStep);
                    if(j == null)
                        continue;
                    int newD = Delta(j, EDDEdge.GetInstance(root, danglingEdgeWeight));
                    if(newD != actualConsideringStep - 1)
                        continue;
                    actualConsideringStep--;
                    for(int i = 0; i < j.Length; i++) {
                        J[actualConsideringStep, i] = j[i];
                    }

                    actions[actualConsideringStep] = t;
                    break;
                }
                if(actualConsideringStep != oldActualConsideringStep - 1) {
                    throw new Exception("Nem sikerült a stepback.");
                }
            }
            root.DecRef();
            return actions;
        }

        /// <summary>
        /// Megadott Kroenecker alakú esemény visszafuttatásával visszalépünk.
        /// </summary>
        private int[] StepBack(KMEvent e, int[,] j, int lastNu) {
            // Index 0 is unused. Levels outside Bot..Top copy row lastNu, and the others map
            // backwards through the transposed matrix; any unmapped level gives null.
            var actualState = new int[this.kmGroups.GroupCount];
            for(int i = 1; i < actualState.Length; i++) {
                if(e.Bot > i || e.Top < i) {
                    actualState[i] = j[lastNu, i];
                } else {
                    int res = GetJItem(i, e, j[lastNu, i], Transposed.Yes);
                    if(res == -1)
                        return null;
                    actualState[i] = res;
                }
            }
            return actualState;
        }
        #endregion Trace készítéshez szükséges metódusok

        #region Abstract implementációk

        /// <summary>
        /// Supplies the KM events and their backward step to the base class.
        /// </summary>
        protected override IEnumerable<AbstractEvent> Events => this.kmGroups.Events;

        protected override int[] StepBackUncoloured(IUnColouredEvent e, int[,] j, int nu) {
            return StepBack(((KMEvent) e), j, nu);
        }

        #endregion
    }
}
