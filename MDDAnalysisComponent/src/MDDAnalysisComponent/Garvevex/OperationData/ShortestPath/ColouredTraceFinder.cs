/*
 * Rebuilds one shortest trace backwards from a symbolic end state whose Distance gives its
 * distance from the start. FindOneTrace steps from the end state towards distance 0, asking
 * FindPreviousState for a predecessor each time. FindPreviousState tries every event of the groups
 * and keeps only predecessors exactly one step closer. FindAllPreviousStates lists the candidate
 * predecessors for one event by a depth-first walk over the levels of the event's diagram, using
 * an explicit stack instead of recursion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Groups;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath {
    public class ColouredTraceFinder {
        private readonly SymbolicState endState;
        private readonly MDD2KColouredGroups groups;
        private readonly EDDEdge stateSpaceRoot;

        public ColouredTraceFinder(MDD2KColouredGroups groups, SymbolicState endState, EDDEdge stateSpaceRoot) {
            this.groups = groups;
            this.endState = endState;
            this.stateSpaceRoot = stateSpaceRoot;
        }

        protected IEnumerable<AbstractEvent> Events {
            get {
                foreach(AbstractEvent e in this.groups.Events) {
                    yield return e;   
                }
            }
        }

        /// <summary>
        /// Slot d of the result holds the state at distance d and the event fired from it, and the
        /// last slot holds the end state with a null event. For an end state at distance 3 the
        /// array has 4 slots, filled from index 2 down to 0.
        /// </summary>
        public Tuple<SymbolicState, IColouredEvent>[] FindOneTrace() {
            // Distances within 10 of Int32.MaxValue count as unreachable, so null is returned.
            if(this.endState.Distance >= Int32.MaxValue - 10) {
                return null;
            }

            var stateTransitionPair = new Tuple<SymbolicState, IColouredEvent>[this.endState.Distance + 1];
            stateTransitionPair[this.endState.Distance] = new Tuple<SymbolicState, IColouredEvent>(this.endState, null);
            
            for (int i = this.endState.Distance - 1; i >= 0; i--) {
                var cur = stateTransitionPair[i + 1];
                var predecessors = this.FindPreviousState(cur.Item1);
                // Only the first suitable predecessor is used, and the next iteration continues
                // from it. If there is no predecessor, the walk cannot go on and an exception is
                // thrown.
                var pair = predecessors.FirstOrDefault();
                if (pair == null) {
                    throw new Exception();
                }
                stateTransitionPair[i] = pair;
            }

            return stateTransitionPair;
        }

        private IEnumerable<Tuple<SymbolicState, IColouredEvent>> FindPreviousState(SymbolicState @from) {
            foreach(IColouredEvent e in this.Events) {
                var states = FindPreviousState(@from, e);
                if (states != null) {
                    foreach (var state in states) {
                        yield return new Tuple<SymbolicState, IColouredEvent>(state, e);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only predecessors one step closer to the start, so the trace stays on a shortest
        /// path: from distance 5, only candidates at distance 4 pass.
        /// </summary>
        private IEnumerable<SymbolicState> FindPreviousState(SymbolicState @from, IColouredEvent e) {
            foreach(var state in FindAllPreviousStates(@from, e)) {
                if (state.Distance == from.Distance - 1) {
                    yield return state;
                }
            }
        }

        /// <summary>
        /// Lazily yields each assignment of local states that the event's diagram allows as a
        /// source of fromState. km counts down from the top level: km-- descends, km++ climbs back,
        /// and reaching 0 means every level is set.
        /// </summary>
        private IEnumerable<SymbolicState> FindAllPreviousStates(SymbolicState fromState, IColouredEvent e) {
            int km = this.groups.TopGroupNumber;
            var result = new SymbolicState(this.stateSpaceRoot);



            var coloured2KEvent = e as Coloured2KEvent;
            if(coloured2KEvent == null) {
                throw new ArgumentException();
            }
            MDD2KNode nsNode = coloured2KEvent.Root;

            var stack = new Stack<StackItem>();
            stack.Push(new StackItem { nsNode = nsNode, jItems = null, jItemIndex = -1, firstCall = true });
            while (stack.Count > 0) {
                // StackItem is a struct, so the popped value is a copy. Changes to firstCall or
                // jItemIndex persist only because the changed item is pushed back before
                // descending.
                StackItem sItem = stack.Pop();
                // The placeholder item pushed for level 0 is discarded. A clone is yielded so that
                // later writes to result cannot alter states already handed out.
                if(km == 0) {
                    yield return result.Clone();
                    km++;
                    continue;
                }

                // The event leaves levels outside Bot..Top unchanged, so the source keeps
                // fromState's value there. The first visit descends with the same diagram node,
                // and the second visit climbs back up.
                if(km > e.Top || km < e.Bot) {
                    result[km] = fromState[km];
                    if(sItem.firstCall) {
                        sItem.firstCall = false;
                        stack.Push(sItem);
                        stack.Push(new StackItem { nsNode = sItem.nsNode, jItems = null, jItemIndex = -1, firstCall = true });
                        km--;
                    } else {
                        km++;
                    }
                    continue;
                }

                if(sItem.jItems == null) {
                    sItem.jItems = sItem.nsNode.GetPossibleFromStates(km, fromState[km]).ToList();
                    sItem.jItemIndex = 0;
                } else {
                    sItem.jItemIndex++;
                }

                
                // When a level's candidates run out, it is marked -1 and control returns to the
                // level above, which tries its own next candidate.
                if(sItem.jItemIndex >= sItem.jItems.Count) {
                    result[km] = -1;
                    km++;
                    continue;
                }
            
                result[km] = sItem.jItems[sItem.jItemIndex];
                stack.Push(sItem);
                stack.Push(new StackItem {
                    nsNode = sItem.nsNode.GetChildren(km, result[km], fromState[km]),
                    jItems = null, jItemIndex = -1, firstCall = true
                });
                km--;
            }
        }

// ReSharper disable InconsistentNaming
        private struct StackItem {
            public MDD2KNode nsNode { get; set; }
            public List<int> jItems { get; set; }
            public int jItemIndex { get; set; }

            public bool firstCall { get; set; }
        }
    }
}
