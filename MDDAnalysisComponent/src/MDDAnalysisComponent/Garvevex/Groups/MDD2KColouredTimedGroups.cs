/*
 * Extends the coloured 2K groups with the extra levels and event data used for timed reachability.
 * After the base creates its levels, one group is appended for each variable of each coloured
 * transition, then one for each timed transition whose distribution is not Fix. maxStateLevel and
 * maxVariableLevel record the last index before each of those bands. CreateEvents builds one timed
 * event per transition, fills transitionMap and infiniteMap, creates per-level event groups plus a
 * guard group holding every satisfying binding, and registers each event at its top level. Confirm
 * sends transition-level confirmations to ConfirmTransitionLevel and otherwise rebuilds untimed
 * events against the fixed-delay events' enabling set.
 */
using System;
using System.Collections.Generic;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.Events;
using PetriNetBase.CPN;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using System.Linq;
using MDDAnalysisComponent.Garvevex.Group;
using PetriNetBase.CPN.Binding;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.OperationData;
using static PetriNetBase.Distribution;
using MDDAnalysisComponent.DecDiagPackage.TMDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.Groups
{
    public class MDD2KColouredTimedGroups : MDD2KColouredGroups, ITimedGroups
    {
        /// <summary>
        /// Index of the last group created by the base layout; set by CreateVariableLevels before
        /// it appends variable groups.
        /// </summary>
        public int MaxStateLevel { get { return maxStateLevel; } }
        /// <summary>
        /// Index of the last variable group, set before transition groups are appended; Confirm
        /// uses it to tell transition levels from the rest.
        /// </summary>
        public int MaxVariableLevel { get { return maxVariableLevel; } }

        private int maxStateLevel;
        private int maxVariableLevel;

        public Dictionary<int, int> InfiniteMap { get { return infiniteMap; } }
        public Dictionary<int, ITimedEvent> ReverseTransitionMap { get { return reverseTransitionMap; } }
        public Dictionary<ITimedEvent, int> TransitionMap { get { return transitionMap; } }
        /// <summary>
        /// Builds a new set on each call by casting every entry of Events to ITimedEvent.
        /// </summary>
        public HashSet<ITimedEvent> TimedEvents
        {
            get
            {
                HashSet<ITimedEvent> events = new HashSet<ITimedEvent>();
                foreach (ITimedEvent e in Events)
                {
                    events.Add(e);
                }
                return events;
            }
        }

        public MDD2KColouredTimedGroups() : base(null)
        {
        }

        /// <summary>
        /// Each level-creation override appends variable levels and then transition levels after
        /// the base layout. The order matters because each step records groups.Count - 1 as its
        /// boundary before adding groups.
        /// </summary>
        internal override void CustomCreateLevels(PetriNetBase.PetriNet pn)
        {
            base.CustomCreateLevels(pn);

            CreateVariableLevels(pn);
            CreateTransitionLevels(pn);
        }

        internal override void CustomEveryNLevels(PetriNetBase.PetriNet pn, int n)
        {
            base.CustomEveryNLevels(pn, n);

            CreateVariableLevels(pn);
            CreateTransitionLevels(pn);
        }

        internal override void CreateLevels(PetriNet pn)
        {
            base.CreateLevels(pn);

            CreateVariableLevels(pn);
            CreateTransitionLevels(pn);
        }

        internal override void CreateLevelsHeuristic2(PetriNetBase.PetriNet pn)
        {
            base.CreateLevelsHeuristic2(pn);

            CreateVariableLevels(pn);
            CreateTransitionLevels(pn);
        }

        /// <summary>
        /// Appends one group per (transition, variable) pair, each linked down to the previous top
        /// group. variableMap2 stores the even 2K level 2*index, and infiniteMap stores one past
        /// the variable type's MaxValue. Example: a variable with MaxValue 3 placed at group 7 maps
        /// to level 14, with infiniteMap[7] = 4.
        /// </summary>
        private void CreateVariableLevels(PetriNet pn)
        {
            maxStateLevel = groups.Count - 1;
            foreach (ColouredTransition transition in pn.GetColouredTransitions())
            {
                // A set, so a variable appearing in several multi-values of one transition gets a
                // single level.
                HashSet<Variable> allVars = new HashSet<Variable>();
                foreach (MultiValue mv in transition.ConnectedMultiValues)
                {
                    for (int i = 0; i < mv.SingleValueCount; i++)
                    {
                        GetVariables(mv[i], allVars);
                    }
                }

                foreach (Variable v in allVars)
                {
                    HashSet<ColouredPlace> flushPlacesOfThisLevel = new HashSet<ColouredPlace>();
                    ColouredStatesDescriptor desc = new ColouredStatesDescriptor(flushPlacesOfThisLevel);
                    MDD2KColouredGroup varLevel = new MDD2KColouredGroup(groups.Count, desc, this);
                    varLevel.LowerGroupNative = groups.Last();
                    groups.Add(varLevel);
                    variableMap2.Add(new Tuple<ColouredTransition, Variable>(transition, v), (groups.Count - 1) * 2);
                    reverseVariableMap.Add((groups.Count - 1) * 2, v);
                    infiniteMap.Add(groups.Count - 1, v.Type.MaxValue+1);
                }
            }
        }

        /// <summary>
        /// Appends one group, with an empty place set, for each timed transition whose distribution
        /// is not Fix.
        /// </summary>
        private void CreateTransitionLevels(PetriNet pn)
        {
            maxVariableLevel = groups.Count - 1;
            foreach (ColouredTransition transition in pn.GetColouredTransitions())
            {
                if (transition.IsTimed && transition.Distrib.Type != DistributionType.Fix)
                {
                    HashSet<ColouredPlace> flushPlacesOfThisLevel = new HashSet<ColouredPlace>();
                    ColouredStatesDescriptor desc = new ColouredStatesDescriptor(flushPlacesOfThisLevel);
                    MDD2KColouredGroup transLevel = new MDD2KColouredGroup(groups.Count, desc, this);
                    transLevel.LowerGroupNative = groups.Last();
                    groups.Add(transLevel);
                }
            }
        }

        /// <summary>
        /// Returns the even 2K level assigned to this transition's variable. Non-variable values
        /// throw, and a pair never registered by CreateVariableLevels raises KeyNotFoundException.
        /// </summary>
        public int GetLevelOfVariable(SingleValue sG, Coloured2KEvent ev)
        {
            if (!(sG is Variable))
            {
                throw new Exception();
            }
            return variableMap2[new Tuple<ColouredTransition, Variable>(ev.ColouredTransition, sG as Variable)];
        }

        public override void CreateEvents()
        {
            // One event per transition, shared by every group containing it; AffectsLevel records
            // each such group index.
            Dictionary<ColouredTransition, Coloured2KTimedEvent> events = new Dictionary<ColouredTransition, Coloured2KTimedEvent>();
            Coloured2KTimedEvent singleEvent;
            for (int i = 1; i < GroupCount; i++)
            {
                MDD2KColouredGroup levelGroup = GetGroup(i);
                foreach (ColouredTransition transition in levelGroup.Transitions)
                {
                    if (events.ContainsKey(transition))
                    {
                        singleEvent = events[transition];
                    }
                    else
                    {
                        singleEvent = new Coloured2KTimedEvent(transition);
                        events.Add(transition, singleEvent);
                    }
                    singleEvent.AffectsLevel(i);
                }
            }
            // Transition levels are numbered upward from TimedReachabilityData.BaseLevelCount in
            // the order events are visited. MakeEventGroups2 and ConfirmTransitionLevel use these
            // numbers as group indices, so they are expected to coincide with the groups made by
            // CreateTransitionLevels.
            int cLevel = TimedReachabilityData.BaseLevelCount;
            int maxTop = 0;
            foreach (Coloured2KTimedEvent coloured2KEvent in events.Values)
            {
                if (coloured2KEvent.ColouredTransition.IsTimed && coloured2KEvent.ColouredTransition.Distrib.Type != DistributionType.Fix)
                {
                    cLevel++;
                    coloured2KEvent.AffectsLevel(cLevel);
                    transitionMap.Add(coloured2KEvent, cLevel);
                    reverseTransitionMap.Add(cLevel, coloured2KEvent);

                    // Per transition level, the edge index used on its odd level: parameter 2 plus
                    // one for exponential (parameter 5 gives 6), and 2 for immediate.
                    if(coloured2KEvent.ColouredTransition.Distrib.Type == DistributionType.Exponential)
                    {
                        infiniteMap.Add(cLevel, (int)coloured2KEvent.ColouredTransition.Distrib.GetParam(2) + 1);
                    }
                    else if (coloured2KEvent.ColouredTransition.Distrib.Type == DistributionType.Immediate)
                    {
                        infiniteMap.Add(cLevel, 2);
                    }
                    else
                    {
                        throw new Exception("Invalid distribution type");
                    }
                }
                // Timed events are handled first, so maxTop, the highest top among Fix-delay
                // events, is known before untimed events are processed.
                if(coloured2KEvent.ColouredTransition.IsTimed)
                {
                    if(coloured2KEvent.ColouredTransition.Distrib.Type == DistributionType.Fix)
                    {
                        maxTop = Math.Max(maxTop, coloured2KEvent.Top);
                    }
                    MakeEventGroups2(coloured2KEvent);
                    AddEvent(coloured2KEvent.Top, coloured2KEvent);
                }
            }
            foreach (Coloured2KTimedEvent coloured2KEvent in events.Values)
            {
                if (!coloured2KEvent.ColouredTransition.IsTimed)
                {
                    // An untimed event whose top lies below maxTop is also made to affect maxTop
                    // inside MakeEventGroups2, before AddEvent reads its Top.
                    if(coloured2KEvent.Top < maxTop)
                    {
                        MakeEventGroups2(coloured2KEvent, maxTop);
                    }
                    else
                    {
                        MakeEventGroups2(coloured2KEvent);
                    }
                    AddEvent(coloured2KEvent.Top, coloured2KEvent);
                }
            }
            MDD2KNode terminalZeroNode = Mdd2K.LevelsDescriptor.TerminalZERO;
            // Every registered event is initialised against TerminalZERO, built, and attached to
            // the group at the level where it was registered.
            for (int i = 1; i < GroupCount; i++)
            {
                HashSet<Abstract2KEvent> eventsOfAState = GetEvents(i);
                if (eventsOfAState.Count > 0)
                {
                    foreach (Abstract2KEvent singleEvent2 in eventsOfAState)
                    {
                        singleEvent2.Init(terminalZeroNode);
                        singleEvent2.Build(Mdd2K);
                        GetGroup(i).Events.Add(singleEvent2);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one event group per level that ConsiderAnEdge puts in costMap from the input and
        /// output arcs, each holding that level's variables. Then it records the variables' group
        /// indices, adds a variable-free group at the transition level for timed non-Fix events,
        /// and builds a guard group with no levels. A non-negative newLevel is added to the
        /// affected levels last.
        /// </summary>
        private void MakeEventGroups2(Coloured2KTimedEvent e, int newLevel = -1)
        {
            Dictionary<int, HashSet<Variable>> costMap = new Dictionary<int, HashSet<Variable>>();
            ColouredPlace cP;
            int v;
            foreach (ColouredEdge inputEdge in e.ColouredTransition.InputEdges)
            {
                cP = inputEdge.Source as ColouredPlace;
                v = levelOfPlaces[cP];
                ConsiderAnEdge(inputEdge, v, costMap);
            }

            ColouredPlace cP2;
            int v2;
            foreach (ColouredEdge outputEdge in e.ColouredTransition.OutputEdges)
            {
                cP2 = outputEdge.Target as ColouredPlace;
                v2 = levelOfPlaces[cP2];
                ConsiderAnEdge(outputEdge, v2, costMap);
            }

            MDD2KNode terminalZero = Mdd2K.LevelsDescriptor.TerminalZERO;
            HashSet<Variable> totalVariables = new HashSet<Variable>();
            foreach (int i in costMap.Keys)
            {
                List<int> lis = new List<int>();
                lis.Add(i);
                var eg = new ColouredTimedEventGroup(e, terminalZero, lis, costMap[i]);
                totalVariables.UnionWith(costMap[i]);
                GetGroup(i).AddAffectedEventGroup(eg);
                e.AddEventGroup(eg);
            }

            TurnVariablesIntoLevels(totalVariables, e.AffectedVariableLevels, e);

            if (e.ColouredTransition.IsTimed && e.ColouredTransition.Distrib.Type != DistributionType.Fix)
            {
                int transitionLevel = transitionMap[e];
                List<int> lis = new List<int>();
                lis.Add(transitionLevel);
                var eg = new ColouredTimedEventGroup(e, terminalZero, lis, new HashSet<Variable>());
                GetGroup(transitionLevel).AddAffectedEventGroup(eg);
                e.AddEventGroup(eg);
            }

            var guardEG = new ColouredTimedEventGroup(e, terminalZero, new List<int>(), new HashSet<Variable>());
            UpdateGuardEventGroup(guardEG);

            e.GuardEventGroup = guardEG;

            if (newLevel > -1)
            {
                e.AffectsLevel(newLevel);
            }
        }

        private void TurnVariablesIntoLevels(HashSet<Variable> vars, HashSet<int> levels, Coloured2KEvent e)
        {
            // Halves the even 2K level to get back the group index, so 14 becomes 7.
            foreach (Variable v in vars)
            {
                levels.Add(variableMap2[new Tuple<ColouredTransition, Variable>(e.ColouredTransition, v)]/2);
            }
        }

        /// <summary>
        /// Enumerates every binding of the transition's variables over their full domains and keeps
        /// those that satisfy a clone of the guard. For each kept binding it adds one path to Root
        /// in the 2K diagram and one path to EnableRoot in the TMDD.
        /// </summary>
        private void UpdateGuardEventGroup(ColouredTimedEventGroup guardEG)
        {
            ColouredTransition transition = guardEG.PNEvent.ColouredTransition;
            // Clears variable values left by earlier evaluations before binding starts.
            transition.ContainingNet.ColouredNetData.ResetAllVariables();
            HashSet<Variable> vars = new HashSet<Variable>();
            foreach (MultiValue mv in guardEG.PNEvent.ColouredTransition.ConnectedMultiValues)
            {
                for (int i = 0; i < mv.SingleValueCount; i++)
                {
                    GetVariables(mv[i], vars);
                }
            }
            ColouredTransition.PossibleBindingGenerator pbg = new ColouredTransition.PossibleBindingGenerator();
            foreach (Variable v in vars)
            {
                pbg.AddValueDomain(v, IEnumerableToList(v.Type.GetFullDomain()));
            }
            Constraint guardConstraint = transition.GuardConstraint.Clone();
            while (pbg.NextBinding())
            {
                if (pbg.IsFullyDefined)
                {
                    pbg.SetBindendTokensToVariables();
                    if (guardConstraint.Eval() == Constraint.ConstraintSatisfaction.Satisfied)
                    {
                        ValueTokenPair[] vTPA = pbg.CreateGlobalBindingFromCurrent().GetAllBinding();
                        // Sorted by 2K level, so paths are built from the lowest level upward.
                        // Each variable of a transition has its own level, so keys do not collide.
                        SortedDictionary<int, int> levelIndexMapping = new SortedDictionary<int, int>();
                        for (int i = 0; i < vTPA.Length; i++)
                        {
                            ValueTokenPair vTP = vTPA[i];
                            levelIndexMapping.Add(GetLevelOfVariable(vTP.Value, guardEG.PNEvent), i);
                        }

                        MDD2KNode t = mdd2K.LevelsDescriptor.TerminalONE;

                        MDD2KNode y;
                        // For each variable at even level L, a node at L-1 gets edge
                        // infiniteMap[L/2], then a node at L gets the bound token value. Example:
                        // L = 14, MaxValue 3 and token 2 give edge 4 at level 13 and edge 2 at
                        // level 14.
                        foreach (int level in levelIndexMapping.Keys)
                        {

                            y = mdd2K.NewNode(level - 1);
                            y[infiniteMap[level / 2]] = t;
                            t = y.ContainerNative.CheckInKill(y);

                            y = mdd2K.NewNode(level);
                            y[vTPA[levelIndexMapping[level]].TokenValue.Value] = t;
                            t = y.ContainerNative.CheckInKill(y);
                        }

                        guardEG.Root = mdd2K.UnionNodeLocal(guardEG.Root, t);

                        TMDD tmdd2K = TimedReachabilityData.tmdd;
                        MDDNode tt = tmdd2K.LevelsDescriptor.TerminalONE;

                        MDDNode yy;
                        // The same binding in the TMDD: one node per group index L/2, with the
                        // token value as its edge.
                        foreach (int level in levelIndexMapping.Keys)
                        {
                            yy = tmdd2K.NewNode(level / 2);
                            yy[vTPA[levelIndexMapping[level]].TokenValue.Value] = tt;
                            tt = yy.ContainerNative.CheckInKill(yy);
                        }

                        if (guardEG.EnableRoot == null)
                        {
                            guardEG.EnableRoot = tt;
                        }

                        guardEG.EnableRoot = tmdd2K.UnionNodeLocal(guardEG.EnableRoot, tt);
                    }
                }
            }
        }

        /// <summary>
        /// In a transition-level group, each affected event group whose Root is still the zero node
        /// gets a fixed path. That path has a node at 2m-1 with edge infiniteMap[m] under a node at
        /// 2m with edge 0. Its EnableRoot becomes the TMDD TerminalONE and its event is rebuilt.
        /// Groups that already hold states are left unchanged.
        /// </summary>
        private void ConfirmTransitionLevel(int levelNumber)
        {
            MDD2KColouredGroup levelGroup = groups[levelNumber];
            foreach (ColouredEventGroup eG in levelGroup.AffectedEventGroups)
            {
                ColouredTimedEventGroup guardEG = eG as ColouredTimedEventGroup;
                if (guardEG.Root.IsZeroNode)
                {
                    MDD2KNode currNode = mdd2K.LevelsDescriptor.TerminalONE;
                    int m = transitionMap[guardEG.TimedEvent];

                    MDD2KNode temp;
                    temp = mdd2K.NewNode(m * 2 - 1);
                    temp[infiniteMap[m]] = currNode;
                    currNode = temp.ContainerNative.CheckInKill(temp);

                    temp = mdd2K.NewNode(m * 2);
                    temp[0] = currNode;
                    currNode = temp.ContainerNative.CheckInKill(temp);
                    
                    eG.Root = currNode;
                    guardEG.EnableRoot = MDDAnalysisComponent.Garvevex.OperationData.TimedReachabilityData.tmdd.LevelsDescriptor.TerminalONE;

                    eG.PNEvent.Build(Mdd2K);
                }
            }
        }

        /// <summary>
        /// Levels above MaxVariableLevel are transition levels; all others go through base
        /// confirmation followed by priority rebuilding.
        /// </summary>
        public override void Confirm(int levelNumber, int state)
        {
            if (levelNumber > MaxVariableLevel)
            {
                ConfirmTransitionLevel(levelNumber);
            }
            else
            {
                base.Confirm(levelNumber, state);
                HandlePriority();
            }
        }

        /// <summary>
        /// Unions, starting from TerminalZERO, the EnableRoot of every timed Fix event registered
        /// at levels 1 to MaxVariableLevel. Each untimed event in those levels is then rebuilt with
        /// that union through BuildWithPriority, using the enabling sets as they stand after the
        /// confirmation.
        /// </summary>
        private void HandlePriority()
        {
            TMDD tmdd2K = TimedReachabilityData.tmdd;
            MDDNode prevdiagram = tmdd2K.LevelsDescriptor.TerminalZERO;
            for (int levelNumber = 1; levelNumber <= MaxVariableLevel; levelNumber++)
            {
                if (this.GetGroup(levelNumber).Events.Count > 0)
                {
                    for (int ctr = 0; ctr < this.GetGroup(levelNumber).Events.Count; ctr++)
                    {
                        Coloured2KTimedEvent coloured2KEvent = this.GetGroup(levelNumber).Events[ctr] as Coloured2KTimedEvent;
                        if (coloured2KEvent.isTimed &&
                            coloured2KEvent.ColouredTransition.Distrib.Type == DistributionType.Fix
                            )
                        {
                            prevdiagram = tmdd2K.UnionNodeLocal(prevdiagram, coloured2KEvent.EnableRoot);
                        }
                    }
                }
            }

            for (int levelNumber = 1; levelNumber <= MaxVariableLevel; levelNumber++)
            {
                if (this.GetGroup(levelNumber).Events.Count > 0)
                {
                    for (int ctr = 0; ctr < this.GetGroup(levelNumber).Events.Count; ctr++)
                    {
                        Coloured2KTimedEvent coloured2KEvent = this.GetGroup(levelNumber).Events[ctr] as Coloured2KTimedEvent;
                        if (!coloured2KEvent.ColouredTransition.IsTimed)
                        {
                            coloured2KEvent.BuildWithPriority(prevdiagram, Mdd2K);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records a found state twice. The first record is a 2K path unioned into Root: for each
        /// pair at group L, a node at 2L-1 keyed by that group's current state id and a node at 2L
        /// keyed by LocalStateID. The second is a TMDD path at level L, unioned into EnableRoot or
        /// seeding it. Example: pair (3, 5) with current id 2 gives edge 2 at level 5 and edge 5 at
        /// level 6.
        /// </summary>
        protected override void AddANewStateTo2KMDD(ColouredEventGroup eventGroup, IList<LevelStateIDPair> oldState, ValueTokenPair[] vTPA)
        {
            MDD2KNode t = mdd2K.LevelsDescriptor.TerminalONE;
            MDD2KNode temp;
            foreach (LevelStateIDPair pair in oldState)
            {
                temp = mdd2K.NewNode(pair.Level * 2 - 1);
                temp[GetAbstractGroup(pair.Level).GetCurrentStateId()] = t;
                t = temp.ContainerNative.CheckIn(temp);

                temp = mdd2K.NewNode(pair.Level * 2);
                temp[pair.LocalStateID] = t;
                t = temp.ContainerNative.CheckIn(temp);
            }

            eventGroup.Root = mdd2K.UnionNodeLocal(eventGroup.Root, t);

            ColouredTimedEventGroup coloured2KTimedEventGroup = eventGroup as ColouredTimedEventGroup;
            eventGroup = null;

            TMDD tmdd2K = TimedReachabilityData.tmdd;
            MDDNode cOutputState = tmdd2K.LevelsDescriptor.TerminalONE;
            MDDNode temp2;
            foreach (LevelStateIDPair pair in oldState)
            {
                temp2 = tmdd2K.NewNode(pair.Level);
                temp2[pair.LocalStateID] = cOutputState;
                cOutputState = temp2.ContainerNative.CheckInKill(temp2);
            }
            if (coloured2KTimedEventGroup.EnableRoot != null)
            {
                coloured2KTimedEventGroup.EnableRoot = tmdd2K.UnionNodeLocal(coloured2KTimedEventGroup.EnableRoot, cOutputState);
            }
            else
            {
                coloured2KTimedEventGroup.EnableRoot = cOutputState;
            }
        }

        /// <summary>
        /// Maps each timed non-Fix event to its transition level number; the next field is the
        /// inverse.
        /// </summary>
        public Dictionary<ITimedEvent, int> transitionMap = new Dictionary<ITimedEvent, int>();
        public Dictionary<int, ITimedEvent> reverseTransitionMap = new Dictionary<int, ITimedEvent>();
        /// <summary>
        /// Maps a group index to the edge index used on its odd level: variable MaxValue+1,
        /// exponential parameter 2 plus one, or 2 for immediate.
        /// </summary>
        public Dictionary<int, int> infiniteMap = new Dictionary<int, int>();
        /// <summary>
        /// Maps a (transition, variable) pair to the even 2K level, 2 * group index.
        /// </summary>
        protected Dictionary<Tuple<ColouredTransition, Variable>, int> variableMap2 = new Dictionary<Tuple<ColouredTransition, Variable>, int>();
        /// <summary>
        /// Maps an even 2K level back to its variable.
        /// </summary>
        public Dictionary<int, Variable> reverseVariableMap = new Dictionary<int, Variable>();
    }
}
