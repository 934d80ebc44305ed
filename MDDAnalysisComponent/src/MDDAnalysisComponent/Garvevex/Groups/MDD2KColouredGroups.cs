/*
 * Builds and maintains the level structure of a coloured Petri net's decision diagram. Places are
 * split into groups, one per level, taken from a dialog, a stored leveling, a file or fixed-size
 * chunks; each group is created through the group factory, and its places are recorded in
 * levelOfPlaces. CreateEvents then makes one event per coloured transition, gives it one event
 * group spanning every level the transition touches, and builds it. As local states are confirmed,
 * Confirm combines each new state with the globally reachable states of the other affected levels,
 * restores that combined state in the net, fires each enabled binding and records the results.
 * Events whose event group changed are rebuilt, and slot 0 of groups is a null placeholder, so
 * real groups are numbered from 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PetriNetBase.CPN.Binding;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;
using PetriNetBase.CPN;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using System.Collections.Concurrent;

namespace MDDAnalysisComponent.Garvevex.Groups
{
    public class MDD2KColouredGroups : MDD2KGroups, IColouredGroups, IGroupFactory
    {
        /// <summary>
        /// Includes the null placeholder at index 0, so with three real groups this is 4.
        /// </summary>
        public override int GroupCount { get { return groups.Count; } }

        /// <summary>
        /// Because of the placeholder at index 0, the last real group has index Count - 1, which is
        /// also the number of real groups.
        /// </summary>
        public override int TopGroupNumber { get { return groups.Count - 1; } }

        /// <summary>
        /// Indexes the list directly, so level 0 returns the null placeholder and an index of
        /// GroupCount or more throws.
        /// </summary>
        public MDD2KColouredGroup GetGroup(int level)
        {
            return groups[level];
        }

        protected IList<MDD2KColouredGroup> groups = new List<MDD2KColouredGroup>();

        /// <summary>
        /// Maps each place to the index of the group that holds it. The level builders fill it with
        /// Add, so a place listed in two levels makes Add throw.
        /// </summary>
        protected Dictionary<ColouredPlace, int> levelOfPlaces = new Dictionary<ColouredPlace, int>();

        /// <summary>
        /// Caches the diagram level assigned to each variable, so each variable gets its levels
        /// inserted into the diagram only once.
        /// </summary>
        private Dictionary<Variable, int> variableMap = new Dictionary<Variable, int>();

        public MDD2KColouredGroups(IGroupFactory groupFactory = null)
        {
            // Reserves index 0 so that group numbers match level numbers, starting at 1.
            groups.Add(null);
            Factory = MDD2KColouredDJSaturationFactory.GetSingletonInstance();
            // Without a supplied factory this instance builds the groups itself through
            // CreateColouredGroup.
            GroupFactory = groupFactory ?? this;
        }

        /// <summary>
        /// Puts each listed level's group back into the given local state, where Item1 is the level
        /// and Item2 is the local state id. GroupConfirm uses this to set up the source state
        /// before firing, and again after each firing.
        /// </summary>
        protected void RestoreState(Tuple<int, int>[] localStatesOnLevels)
        {
            foreach (Tuple<int, int> item in localStatesOnLevels)
            {
                GetGroup(item.Item1).RestoreState(item.Item2);
            }
        }

        /// <summary>
        /// Only tests whether the binding's input tokens can be taken from the given places. It
        /// locks each token on coloured input edges whose source is among affectedPlaces, and stops
        /// at the first lock that fails. It then clears every lock it took before returning, so the
        /// places are left unlocked whatever the result. Non-coloured input edges and places
        /// outside affectedPlaces are not checked.
        /// </summary>
        public static bool TryToLockCurrentBinding(ColouredTransition ctransition, ICollection<ColouredPlace> affectedPlaces)
        {
            bool success = true;
            ICollection<ColouredPlace> lockedPlaces = new HashSet<ColouredPlace>();
            foreach (Edge edge in ctransition.InputEdges)
            {
                ColouredEdge cedge = edge as ColouredEdge;
                if (cedge != null)
                {
                    ColouredPlace cplace = cedge.RealSource as ColouredPlace;
                    // A coloured input edge whose real source is not a coloured place is treated
                    // as an error.
                    if (cplace == null) { throw new Exception(); }
                    if (affectedPlaces.Contains(cplace))
                    {
                        foreach (MultiValue mv in cedge.ArcExpressionValues)
                        {
                            // Once success is false, the short-circuit skips LockToken, so no
                            // further tokens are locked.
                            success = success && cplace.LockToken(mv.Token);
                            // The place is recorded even when this lock failed, so the cleanup
                            // below still clears any locks it took earlier.
                            lockedPlaces.Add(cplace);
                            if (!success)
                            {
                                break;
                            }
                        }
                    }
                    if (!success)
                    {
                        break;
                    }
                }
            }
            // Runs on both success and failure, so that locks taken for one binding do not carry
            // over to the next one.
            foreach (ColouredPlace cp in lockedPlaces)
            {
                cp.ClearTokenLocks();
            }
            return success;
        }

        public IColouredGroup GetColouredGroup(int groupNumber)
        {
            return groups[groupNumber];
        }

        public override MDD2KGroup GetMDD2KGroup(int groupNumber)
        {
            return groups[groupNumber];
        }

        /// <summary>
        /// Works in three passes. First it collects one event per transition across all real groups
        /// and marks every level the transition appears in. Then it gives each event a single event
        /// group and registers the event under its Top level. Last, it initialises and builds the
        /// events of each level and adds them to that level's group.
        /// </summary>
        public override void CreateEvents()
        {
            Dictionary<ColouredTransition, Coloured2KEvent> coloured2KEvents = new Dictionary<ColouredTransition, Coloured2KEvent>();

            // Starts at 1 to skip the null placeholder at index 0.
            for (int groupNumber = 1; groupNumber < GroupCount; groupNumber++)
            {
                MDD2KColouredGroup group = GetGroup(groupNumber);
                foreach (ColouredTransition ctrans in group.Transitions)
                {
                    Coloured2KEvent cevnt;
                    // A transition whose places span several groups shows up in each of them. The
                    // dictionary keeps one shared event, which then collects every level it
                    // affects.
                    if (coloured2KEvents.ContainsKey(ctrans))
                    {
                        cevnt = coloured2KEvents[ctrans];
                    }
                    else
                    {
                        cevnt = Factory.CreateEvent(ctrans);
                        coloured2KEvents.Add(ctrans, cevnt);
                    }
                    // For example, a transition seen in groups 2 and 5 ends up with affected
                    // levels 2 and 5.
                    cevnt.AffectsLevel(groupNumber);
                }
            }

            foreach (Coloured2KEvent cevent in coloured2KEvents.Values)
            {
                MakeEventGroups(cevent);
                this.AddEvent(cevent.Top, cevent);
            }

            MDD2KNode terminalONE = this.Mdd2K.LevelsDescriptor.TerminalZERO;

            for (int touple = 1; touple < GroupCount; touple++)
            {
                // Each event was added only under its Top level, so it is initialised and built
                // only once here.
                HashSet<Abstract2KEvent> events = GetEvents(touple);
                if (events.Count > 0)
                {
                    foreach (Abstract2KEvent item in events)
                    {
                        item.Init(terminalONE);
                        item.Build(this.Mdd2K);
                        GetGroup(touple).Events.Add(item);
                    }
                }
            }
        }


        private void MakeEventGroups(Coloured2KEvent e)
        {
            MakeOneEventGroup(e);
        }

        /// <summary>
        /// Creates one event group that covers all of the event's affected levels and registers it
        /// with the group of each of those levels. Confirm then reaches it from any of those
        /// levels.
        /// </summary>
        private void MakeOneEventGroup(Coloured2KEvent e)
        {
            MDD2KNode root = this.Mdd2K.LevelsDescriptor.TerminalZERO;
            ColouredEventGroup evntGroup = Factory.CreateEventGroup(e, root, e.AffectedLevels, null);
            foreach (int levelIndex in e.AffectedLevels)
            {
                GetGroup(levelIndex).AddAffectedEventGroup(evntGroup);
            }
            e.AddEventGroup(evntGroup);
        }


        /// <summary>
        /// On first use this inserts two diagram levels and stores the index returned by the second
        /// insert. The variable then owns that level and the one below it, which is why
        /// UpdateGuardEventGroup writes nodes at lvnum - 1 and lvnum.
        /// </summary>
        private int GetLevelOfVariable(Variable var)
        {
            if (!variableMap.ContainsKey(var))
            {
                mdd2K.InsertLevel();
                variableMap.Add(var, mdd2K.InsertLevel());
            }
            return variableMap[var];
        }

        /// <summary>
        /// Accepts only Variable instances and throws for any other single value, such as a
        /// constant or an operation result.
        /// </summary>
        public virtual int GetLevelOfVariable(SingleValue sG)
        {
            if (!(sG is Variable))
            {
                throw new Exception();
            }
            return GetLevelOfVariable(sG as Variable);
        }

        private void MakeMoreEventGroups(Coloured2KEvent e)
        {
            Dictionary<int, HashSet<Variable>> VariablesOfLevels = new Dictionary<int, HashSet<Variable>>();

            // Collects, per level, the variables on the arcs that touch that level's places, from
            // both input and output edges. Each level's set then becomes the variable set of a
            // one-level event group.
            foreach (ColouredEdge bwdEdge in e.ColouredTransition.InputEdges)
            {
                ColouredPlace cp = bwdEdge.Source as ColouredPlace;
                int levelNumber = this.levelOfPlaces[cp];
                ConsiderAnEdge(bwdEdge, levelNumber, VariablesOfLevels);
            }

            foreach (ColouredEdge fwdEdge in e.ColouredTransition.OutputEdges)
            {
                ColouredPlace cp = fwdEdge.Target as ColouredPlace;
                int levelNumber = this.levelOfPlaces[cp];
                ConsiderAnEdge(fwdEdge, levelNumber, VariablesOfLevels);
            }

            MDD2KNode rootONE = this.Mdd2K.LevelsDescriptor.TerminalZERO;

            foreach (int key in VariablesOfLevels.Keys)
            {
                List<int> levels = new List<int>() { key };
                ColouredEventGroup evntGroup = Factory.CreateEventGroup(e, rootONE, levels, VariablesOfLevels[key]);
                this.GetGroup(key).AddAffectedEventGroup(evntGroup);
                e.AddEventGroup(evntGroup);
            }

            // Creates the guard event group with no levels and no variables. Its diagram is filled
            // by UpdateGuardEventGroup.
            ColouredEventGroup eventGroup = Factory.CreateEventGroup(e, rootONE, new List<int>(), new HashSet<Variable>());
            UpdateGuardEventGroup(eventGroup);
            e.GuardEventGroup = eventGroup;
        }

        /// <summary>
        /// Encodes every satisfying assignment of the transition's guard as a path in the diagram.
        /// It takes the variables found on the transition's connected values, enumerates every
        /// combination of their full domains, and keeps the combinations for which the cloned guard
        /// evaluates to Satisfied. Each kept combination is built as a chain of nodes and unioned
        /// into the root.
        /// </summary>
        private void UpdateGuardEventGroup(ColouredEventGroup guardEG)
        {
            ColouredTransition ctrans = guardEG.PNEvent.ColouredTransition;
            // Clears values left in the net's variables, so that an incomplete binding does not
            // see stale tokens.
            ctrans.ContainingNet.ColouredNetData.ResetAllVariables();
            HashSet<Variable> guardVariableSet = new HashSet<Variable>();
            foreach (MultiValue mv in guardEG.PNEvent.ColouredTransition.ConnectedMultiValues)
            {
                for (int i = 0; i < mv.SingleValueCount; i++)
                {
                    GetVariables(mv[i], guardVariableSet);
                }
            }
            ColouredTransition.PossibleBindingGenerator pbg = new ColouredTransition.PossibleBindingGenerator();
            foreach (Variable varia in guardVariableSet)
            {
                pbg.AddValueDomain(varia, IEnumerableToList(varia.Type.GetFullDomain()));
            }
            Constraint constraint = ctrans.GuardConstraint.Clone();
            while (pbg.NextBinding())
            {
                if (pbg.IsFullyDefined)
                {
                    pbg.SetBindendTokensToVariables();
                    if (constraint.Eval() == Constraint.ConstraintSatisfaction.Satisfied)
                    {
                        ValueTokenPair[] vTPA = pbg.CreateGlobalBindingFromCurrent().GetAllBinding();
                        // Sorted by level, so the chain below is built bottom-up, starting from
                        // the lowest variable level.
                        SortedDictionary<int, int> levels = new SortedDictionary<int, int>();
                        for (int i = 0; i < vTPA.Length; i++)
                        {
                            ValueTokenPair vTP = vTPA[i];
                            levels.Add(GetLevelOfVariable(vTP.Value), i);
                        }
                        MDD2KNode addedOut = this.mdd2K.LevelsDescriptor.TerminalONE;
                        // For each variable, two nodes point to the child through an edge at the
                        // token's value: one at lvnum - 1 and one at lvnum. For example, with x
                        // bound to 2 on level 4, the chain gets a level 3 node with edge 2 to
                        // TerminalONE, then a level 4 node with edge 2 to that node.
                        foreach (int lvnum in levels.Keys)
                        {
                            MDD2KNode node = this.mdd2K.NewNode(lvnum - 1);
                            node[vTPA[levels[lvnum]].TokenValue.Value] = addedOut;
                            // The node returned by CheckInKill, not the freshly created one,
                            // becomes the child for the next level up.
                            addedOut = node.ContainerNative.CheckInKill(node);

                            node = this.mdd2K.NewNode(lvnum);
                            node[vTPA[levels[lvnum]].TokenValue.Value] = addedOut;
                            addedOut = node.ContainerNative.CheckInKill(node);
                        }
                        guardEG.Root = mdd2K.UnionNodeLocal(guardEG.Root, addedOut);
                    }
                }
            }
        }

        /// <summary>
        /// Copies a token sequence into a list, because the binding generator's AddValueDomain
        /// takes a list.
        /// </summary>
        public static List<ColouredSingleToken> IEnumerableToList(IEnumerable<ColouredSingleToken> e)
        {
            List<ColouredSingleToken> ans = new List<ColouredSingleToken>();
            foreach (ColouredSingleToken item in e)
            {
                ans.Add(item);
            }
            return ans;
        }

        /// <summary>
        /// Finds variables inside a value, looking through nested OperationResult wrappers via
        /// InsideValue. Values of any other kind add nothing.
        /// </summary>
        protected void GetVariables(SingleValue value, HashSet<Variable> variables)
        {
            if (value is Variable)
            {
                variables.Add(value as Variable);
                return;
            }
            if (value is OperationResult)
            {
                GetVariables((value as OperationResult).InsideValue, variables);
            }
        }

        /// <summary>
        /// Makes sure the level has a variable set, even when the edge has no variables, then adds
        /// the variables that appear directly in the arc's multi-values. Unlike GetVariables, it
        /// does not look inside operation results.
        /// </summary>
        protected void ConsiderAnEdge(ColouredEdge edge, int levelNumber, Dictionary<int, HashSet<Variable>> variablesOfLevel)
        {
            if (!variablesOfLevel.ContainsKey(levelNumber))
            {
                variablesOfLevel.Add(levelNumber, new HashSet<Variable>());
            }
            HashSet<Variable> set = variablesOfLevel[levelNumber];
            foreach (MultiValue mv in edge.ArcExpressionValues)
            {
                for (int i = 0; i < mv.SingleValueCount; i++)
                {
                    if (mv[i] is Variable)
                    {
                        Variable v = mv[i] as Variable;
                        set.Add(v);
                    }
                }
            }
        }

        /// <summary>
        /// Called when a local state on a level becomes reachable. Every event group touching that
        /// level is extended with the firings from the new state, and each event whose group root
        /// changed is rebuilt. The state is added to the globally reachable set only afterwards, so
        /// later confirmations on other levels combine with it.
        /// </summary>
        public override void Confirm(int levelNumber, int state)
        {
            MDD2KColouredGroup group = this.groups[levelNumber];
            foreach (ColouredEventGroup eventGroup in group.AffectedEventGroups)
            {
                bool changed = UpdateEventGroup(eventGroup, levelNumber, state);
                if (changed)
                {
                    eventGroup.PNEvent.Build(this.mdd2K);
                }
            }
            this.GetColouredGroup(levelNumber).GloballyReachableStates.Add(state);
        }

        
        /// <summary>
        /// Reports a change only when the root seen before the search differs, by ==, from the root
        /// afterwards. The root can change only through AddANewStateTo2KMDD during GroupConfirm.
        /// </summary>
        protected virtual bool UpdateEventGroup(ColouredEventGroup eventGroup, int k, int state)
        {
            MDD2KNode oldNode = eventGroup.Root;
            FindState(eventGroup, k, state, new LevelStateIDPair[eventGroup.AffectedLevels.Count], 0);
            return !(oldNode == eventGroup.Root);
        }

        /// <summary>
        /// Walks the event group's affected levels in order and fills one level/state pair per
        /// level. The confirmed level k is pinned to the new state, and every other level branches
        /// over its globally reachable states. This visits their cartesian product: with levels [1,
        /// 3], k = 3 and level 1 reachable {0, 2}, GroupConfirm gets (1,0),(3,s) and then
        /// (1,2),(3,s). A single array is overwritten across all branches.
        /// </summary>
        protected void FindState(ColouredEventGroup eventGroup, int k, int state, LevelStateIDPair[] stateTransitions, int j)
        {
            if (j < eventGroup.AffectedLevels.Count)
            {
                int curLevel = eventGroup.AffectedLevels[j];
                if (k == curLevel)
                {
                    stateTransitions[j] = new LevelStateIDPair(curLevel, state);
                    FindState(eventGroup, k, state, stateTransitions, j + 1);
                }
                else
                {
                    // If another affected level has no globally reachable states yet, this loop is
                    // empty and no combination reaches GroupConfirm.
                    foreach (int globalState in GetColouredGroup(curLevel).GloballyReachableStates)
                    {
                        stateTransitions[j] = new LevelStateIDPair(curLevel, globalState);
                        FindState(eventGroup, k, state, stateTransitions, j + 1);
                    }
                }
            }
            else
            {
                GroupConfirm(eventGroup, stateTransitions);
            }
        }




        private string debug_StateWriter(LevelStateIDPair[] stateTransitions)
        {
            StringBuilder strs = new StringBuilder();
            foreach (LevelStateIDPair pair in stateTransitions)
            {
                strs.AppendFormat("L{0}:{1},  ", pair.Level, pair.LocalStateID);
            }
            return strs.ToString();
        }

        /// <summary>
        /// Fires the transition from one combined source state and records every reachable target.
        /// The source is restored into the groups, the guard is cloned and adjusted to the affected
        /// places and the group's variables, and then each fully defined binding is tried. A
        /// binding that satisfies the guard and whose input tokens can be locked is fired, and the
        /// new state is added to the diagram.
        /// </summary>
        private void GroupConfirm(ColouredEventGroup eventGroup, LevelStateIDPair[] stateTransitions)
        {
            ColouredTransition ctrans = eventGroup.PNEvent.ColouredTransition;
            if (ctrans == null)
            {
                throw new ArgumentException("The given transition is not coloured.");
            }
            RestoreState(stateTransitions);
            ctrans.ContainingNet.ColouredNetData.ResetAllVariables();
            ColouredTransition.PossibleBindingGenerator pbg = ctrans.CreatePossibleBindingGenerator();
            Constraint constraint = ctrans.GuardConstraint.Clone();
            HashSet<ColouredPlace> colouredPlaces = new HashSet<ColouredPlace>();
            foreach (int levelNumber in eventGroup.AffectedLevels)
            {
                foreach (ColouredPlace placeInGroup in GetColouredGroup(levelNumber).Places)
                {
                    colouredPlaces.Add(placeInGroup);
                }
            }
            // Visits the cloned guard with the places of the affected levels and the group's
            // variables. The transition's own GuardConstraint is never modified.
            PlaceEliminatorConstraintVisitor pecv = new PlaceEliminatorConstraintVisitor(colouredPlaces, eventGroup.Variables);
            constraint.Accept(pecv);
            // A null variable set means that every variable of the binding generator stays.
            if (eventGroup.Variables != null)
            {
                List<SingleValue> varsNotEnded = new List<SingleValue>();
                foreach (SingleValue var in pbg.Values)
                {
                    if (var is Variable && !eventGroup.Variables.Contains(var))
                    {
                        varsNotEnded.Add(var);
                    }
                }
                // Removal happens in a second loop, so that pbg.Values is not changed while it is
                // being enumerated.
                foreach (SingleValue var in varsNotEnded)
                {
                    pbg.RemoveValueFromPBG(var);
                }
            }
            while (pbg.NextBinding())
            {
                if (pbg.IsFullyDefined)
                {
                    pbg.SetBindendTokensToVariables();
                    if (constraint.Eval() == Constraint.ConstraintSatisfaction.Satisfied)
                    {
                        bool ok = TryToLockCurrentBinding(ctrans, colouredPlaces);
                        if (ok)
                        {
                            GlobalBinding b = pbg.CreateGlobalBindingFromCurrent();
                            // Firing changes the marking of the affected places, so the groups now
                            // describe the target state.
                            ctrans.FireWithBinding(b);
                            AddANewStateTo2KMDD(eventGroup, stateTransitions, b.GetAllBinding());
                            // Puts the source state back, so the next binding fires from the same
                            // state and not from the state just reached.
                            RestoreState(stateTransitions);
                        }
                    }
                }
            }
        }







        protected virtual void AddANewStateTo2KMDD(ColouredEventGroup eventGroup, IList<LevelStateIDPair> oldState, ValueTokenPair[] vTPA)
        {
            // Read after the firing and before RestoreState, so the current state is the new one.
            base.AddANewStateTo2KMDD(eventGroup, oldState);
        }

        private void debug_OutTryingToFire(ColouredEventGroup eventGroup, LevelStateIDPair[] stateTransitions)
        {
            StringBuilder sb = new StringBuilder();
            foreach (LevelStateIDPair levelStatePair in stateTransitions)
            {
                sb.AppendFormat("on level {0}: {1},  ", levelStatePair.Level, levelStatePair.LocalStateID);
            }
            Console.WriteLine("GroupConfirm tries to fire with event {0} from the following state: {1}...",
                eventGroup.PNEvent.ColouredTransition.Name, sb.ToString());
        }

        private void debug_OutNewSymbolicTransition(ColouredEventGroup eventGroup, LevelStateIDPair[] stateTransitions)
        {
            StringBuilder sb = new StringBuilder();
            foreach (LevelStateIDPair levelStatePair in stateTransitions)
            {                
                sb.AppendFormat("on level {0}: {1}->{2},  ",
                    levelStatePair.Level, levelStatePair.LocalStateID, GetGroup(levelStatePair.Level).GetCurrentStateId());
            }
            Console.WriteLine("GroupConfirm found a new symbolic transition" +
                " with event {0}: {1}.", eventGroup.PNEvent.ColouredTransition.Name, sb.ToString());
        }

        /// <summary>
        /// Returns the same element as GetGroup, typed as the general group interface.
        /// </summary>
        public override IGroup GetAbstractGroup(int groupNumber)
        {
            return GetColouredGroup(groupNumber);
        }

        /// <summary>
        /// Goes through GroupFactory, so a factory passed to the constructor decides the group
        /// type. The new group is appended to the given list.
        /// </summary>
        public MDD2KColouredGroup CreateGroup(
            int level, ICollection<ColouredPlace> places,
            IList<MDD2KColouredGroup> groups)
        {
            return this.GroupFactory.CreateColouredGroup(level, places, groups, this, this.Factory);
        }

        /// <summary>
        /// Shows the level dialog with every coloured place that has no parent reference, and
        /// throws InvalidOperationException unless the user confirms. The chosen leveling is stored
        /// in leveling so that FromCode can rebuild the same groups later. Each chosen level
        /// becomes one group, numbered in order after the existing groups.
        /// </summary>
        internal override void CustomCreateLevels(PetriNet pn)
        {
            FormCustomLevels form = new FormCustomLevels();
            List<ColouredPlace> places = new List<ColouredPlace>();
            places = pn.GetColouredPlaces();
            places.RemoveAll(x => x.HasParentReference());

            List<PlaceNode> places1 = new List<PlaceNode>();
            foreach (ColouredPlace item in places)
            {
                places1.Add(item);
            }
            form.Places = places1;
            if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                throw new InvalidOperationException();
            }
            leveling = form.Result;
            foreach (List<PlaceNode> thelevel in form.Result)
            {
                HashSet<ColouredPlace> hashSet = new HashSet<ColouredPlace>();
                foreach (ColouredPlace p in thelevel)
                {
                    hashSet.Add(p);
                }
                CreateGroup(this.groups.Count, hashSet, this.groups);
                // CreateGroup appends the new group, so its index is Count - 1.
                int x = groups.Count - 1;
                foreach (ColouredPlace p in hashSet)
                {
                    levelOfPlaces.Add(p, x);
                }
            }
        }

        /// <summary>
        /// Rebuilds the groups from the leveling stored earlier, for example by CustomCreateLevels,
        /// without showing the dialog.
        /// </summary>
        internal override void FromCode(PetriNet pn)
        {
            foreach (List<PlaceNode> thelevel in leveling)
            {
                HashSet<ColouredPlace> hashSet = new HashSet<ColouredPlace>();
                foreach (ColouredPlace p in thelevel)
                {
                    hashSet.Add(p);
                }
                CreateGroup(this.groups.Count, hashSet, this.groups);
                int x = groups.Count - 1;
                foreach (ColouredPlace p in hashSet)
                {
                    levelOfPlaces.Add(p, x);
                }
            }
        }

        /// <summary>
        /// Reads one level per line, with place names separated by commas and trimmed, so "p1, p2"
        /// forms a group of places p1 and p2. Each name must match exactly one coloured place,
        /// otherwise ArgumentOutOfRangeException names the line. This reader does not skip places
        /// with a parent reference.
        /// </summary>
        internal override void CreateLevelsFromFile(PetriNet pn, string decompositionFilePath)
        {
            List<ColouredPlace> cplaces = pn.GetColouredPlaces();
            string[] lines = System.IO.File.ReadAllLines(decompositionFilePath);
            foreach (string line in lines)
            {
                string[] tokens = line.Split(',');
                HashSet<ColouredPlace> hashSet = new HashSet<ColouredPlace>();
                foreach (string pn1 in tokens)
                {
                    string placeName = pn1.Trim();
                    IEnumerable<ColouredPlace> matches = cplaces.Where(p => p.Name == placeName);
                    if (matches.Count() != 1)
                    {
                        throw new ArgumentOutOfRangeException(
                            "Error at the following line: " + line);
                    }
                    hashSet.Add(matches.First());
                }
                CreateGroup(this.groups.Count, hashSet, this.groups);
                int x = groups.Count - 1;
                foreach (ColouredPlace p in hashSet)
                {
                    levelOfPlaces.Add(p, x);
                }
            }
        }

        /// <summary>
        /// Splits the places without a parent reference into consecutive groups of n, keeping list
        /// order. With 5 places and n = 2, the groups hold 2, 2 and 1 places.
        /// </summary>
        internal override void CustomEveryNLevels(PetriNet pn, int n)
        {
            FormCustomLevels form = new FormCustomLevels();
            List<ColouredPlace> places = new List<ColouredPlace>();
            places = pn.GetColouredPlaces();
            places.RemoveAll(x => x.HasParentReference());

            while (places.Count > 0)
            {
                List<ColouredPlace> thelevel = new List<ColouredPlace>();
                for (int i = 0; i < n; i++)
                {
                    if (places.Count <= 0)
                    {
                        break;
                    }
                    thelevel.Add(places[0]);
                    places.RemoveAt(0);
                }
                HashSet<ColouredPlace> hashSet = new HashSet<ColouredPlace>();
                foreach (ColouredPlace p in thelevel)
                {
                    hashSet.Add(p);
                }
                MDD2KColouredGroup grp = CreateGroup(this.groups.Count, hashSet, this.groups);
                int x = groups.IndexOf(grp);
                foreach (ColouredPlace p in hashSet)
                {
                    levelOfPlaces.Add(p, x);
                }
            }
        }

        internal override void CreateLevels(PetriNet pn)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Shows the level dialog, then gives every token of each chosen place's full domain its
        /// own pseudo place, and puts each pseudo place in its own group. A place whose domain has
        /// three tokens therefore adds three levels. Cancelling throws InvalidOperationException.
        /// </summary>
        internal override void CreateLevelsHeuristic2(PetriNet pn)
        {
            FormCustomLevels form = new FormCustomLevels();
            List<ColouredPlace> places = new List<ColouredPlace>();
            places = pn.GetColouredPlaces();
            places.RemoveAll(x => x.HasParentReference());

            List<PlaceNode> places1 = new List<PlaceNode>();
            foreach (ColouredPlace item in places)
            {
                places1.Add(item);
            }
            form.Places = places1;
            if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                throw new InvalidOperationException();
            }
            foreach (List<PlaceNode> thelevel in form.Result)
            {
                HashSet<PseudoColouredPlace> hashSet = new HashSet<PseudoColouredPlace>();
                foreach (ColouredPlace p in thelevel)
                {
                    foreach (ColouredDescartesToken token in p.TokenType.GetFullDomain())
                    {
                        hashSet.Add(new PseudoColouredPlace(p, token));
                    }
                }
                foreach (PseudoColouredPlace p in hashSet)
                {
                    List<ColouredPlace> lp = new List<ColouredPlace>();
                    lp.Add(p);
                    MDD2KColouredGroup grp = CreateGroup(this.groups.Count, lp, this.groups);
                    int x = groups.IndexOf(grp);
                    levelOfPlaces.Add(p, x);
                }
            }
        }

        /// <summary>
        /// Uses the current list length as the new group's number and links it to the previous last
        /// group as its lower group. For the first real group, that previous group is the null
        /// placeholder. The group is appended before it is returned.
        /// </summary>
        public MDD2KColouredGroup CreateColouredGroup(
            int level, ICollection<ColouredPlace> places,
            IList<MDD2KColouredGroup> groups, MDD2KColouredGroups parent, IMDD2KColouredSaturationFactory factory)
        {
            ColouredStatesDescriptor descriptor = new ColouredStatesDescriptor(places);
            MDD2KColouredGroup group = factory.CreateGroup(groups.Count, descriptor, parent);
            group.LowerGroupNative = groups.Last();
            groups.Add(group);
            return group;
        }

        /// <summary>
        /// Only coloured groups can be built here, so this always throws.
        /// </summary>
        public MDD2KUnColouredGroup CreateUnColouredGroup(
            int level, ICollection<Place> places,
            IList<MDD2KUnColouredGroup> groups, MDD2KUnColouredGroups parent)
        {
            throw new NotSupportedException();
        }
    }
}
