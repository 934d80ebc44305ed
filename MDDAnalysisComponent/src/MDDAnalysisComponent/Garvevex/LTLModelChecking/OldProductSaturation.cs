/*
 * Checks a Petri net against an LTL automaton by building their product state space as a
 * multi-valued decision diagram and exploring it with constrained saturation. Run or
 * LtlModelChecking initializes the groups, events and predicate constraint once, seeds the initial
 * product states, then saturates the root under PredicateConstraintRoot. LTLConsSaturate saturates
 * children first, then fires each event of its level through LTLConsSatFire, which reaches lower
 * levels through LTLConsRelProd. After each node is saturated, DetectCircles searches it for
 * accepting states that lie on a cycle. A hit sets finishedWithCounterExample, which every
 * recursive loop checks so the whole recursion unwinds early.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;

using MDDAnalysisComponent.DecDiagPackage;
using LtlChecker.Automata;
using LtlChecker.Expressions;
using PetriNetBase;

using MDDAnalysisComponent;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;

using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;

using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.Garvevex.Events;
using Transition = LtlChecker.Automata.Transition;
using Node = LtlChecker.Expressions.Node;


namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    /// <summary>
    /// Saturation-based product-state generation and model checking 
    /// for a LTL-specification given as product model.
    /// </summary>
    public class OldProductSaturation
    {
        /// <summary>
        /// The profiler that measures the performance.
        /// </summary>
        public Profiler profiler;

        /// <summary>
        /// The specification model.
        /// </summary>
        LtlChecker.Automata.Automaton automaton;
        /// <summary>
        /// ids of accepting states in the specification model.
        /// </summary>
        HashSet<int> acceptingStates;

        /// <summary>
        /// The grouping of the model variables.
        /// </summary>
        MDD2KGroups groups;
        /// <summary>
        /// The level descriptor for the product state space, the process model and constraint MDDs.
        /// </summary>
        protected LevelsDescriptor<MDDNode,MDDFactory> mddLd;

        /// <summary>
        /// The pseudo-reachable states in the product space.
        /// </summary>
        protected MDD stateSpace;
        /// <summary>
        /// Flag for refreshing the profiler of the petri net component.
        /// </summary>
        protected bool generationFinished = false;
        /// <summary>
        /// Flag for the object is initialized or no.
        /// </summary>
        protected bool initialized = false;
        /// <summary>
        /// The petri net.
        /// </summary>
        protected PetriNetBase.PetriNet petriNet;

        /// <summary>
        /// Cache for constrained saturate operation.
        /// </summary>
        private ConsSatMCCache consfireCache;

        private int unionCount = 0;
        /// <summary>
        /// Set only when DetectCircles reports a cycle inside LTLConsSaturate; the saturation,
        /// fire, relational-product and single-step loops test it after each step and return
        /// partial results at once.
        /// </summary>
        private bool finishedWithCounterExample = false;

        private static int circledet;
        private static int totalpasses;

        /// <summary>
        /// True before any run and after a run that found no accepting cycle; false once a
        /// counterexample has been found.
        /// </summary>
        public bool VerificationPassed { get { return !finishedWithCounterExample; } }


        /// <summary>
        /// The MDD which represents the distance between
        /// every product states and accepting states in the APN.
        /// </summary>
        public PredicateMDD PredicateConstraint { get; set; }
        /// <summary>
        /// The root node of the APN distance MDD.
        /// </summary>
        public MDDNode PredicateConstraintRoot { get { return PredicateConstraint.Mdd.Root; } }

        /// <summary>
        /// Just as the name says.
        /// </summary>
        protected LevelDecompositionMode levelDecomposition = LevelDecompositionMode.Unknown;

        /// <summary>
        /// Read only by Initialize, which passes it to groups.CreateGroups, so it must be set
        /// before the first Run or LtlModelChecking call to affect the grouping.
        /// </summary>
        public LevelDecompositionMode LevelDecompositionMode
        {
            get { return levelDecomposition; }
            set { levelDecomposition = value; }
        }

        /// <summary>
        /// Memo for CopyIfFinal, keyed by state-space node id; it also stores null for nodes that
        /// reach no accepting state, which is why lookups use ContainsKey rather than a null test.
        /// </summary>
        private IDictionary<int, MDDNode> finalCache = new Dictionary<int, MDDNode>();

        /// <summary>
        /// For single-step saturation
        /// </summary>
        private Dictionary<Tuple<int, int, int>, MDDNode> singleStepCache = new Dictionary<Tuple<int, int, int>, MDDNode>();
        /// <summary>
        /// Product state number for reporting purposes.
        /// </summary>
        public long StateCount { get { return stateSpace.Root.SolutionCount; } }

        /// <summary>
        /// The product state space.
        /// </summary>
        public MDD StateSpace { get { return stateSpace; } }

        /// <summary>
        /// Restricts the current root to product states whose automaton component is an accepting
        /// state, or null when there are none.
        /// </summary>
        public MDDNode AcceptingStates { get { return CopyIfFinal(StateSpace.Root); } }

        /// <summary>
        /// The null check covers CopyIfFinal returning null when no accepting state is reachable.
        /// </summary>
        public long AcceptingStateCount { get { var acc = AcceptingStates; return acc != null ? acc.SolutionCount : 0L; } }

        public MDD2KGroups Groups { get { return groups; } }

        /// <summary>
        /// A leveling set before initialization is handed to the groups as their starting leveling;
        /// Initialize then replaces it with the leveling the groups actually used.
        /// </summary>
        public List<List<PlaceNode>> Leveling { get { return leveling; } set { leveling = value; } }
        /// <summary>
        /// The saved leveling of the model.
        /// </summary>
        protected List<List<PlaceNode>> leveling;

        /// <summary>
        /// Only stores the net and automaton; all setup is deferred to Initialize, triggered by the
        /// first Run or LtlModelChecking call.
        /// </summary>
        public OldProductSaturation(PetriNetBase.PetriNet pn, LtlChecker.Automata.Automaton automaton)
        {
            this.petriNet = pn;
            this.automaton = automaton;
        }

        /// <summary>
        /// Builds everything the checking needs, in an order where each step depends on the
        /// previous one: propositions are compiled against the net's places, the groups are
        /// created, the level descriptor is sized by the group count, then the state-space MDD, the
        /// 2K-MDDs, the events and finally the predicate constraint.
        /// </summary>
        private void Initialize()
        {
            if (initialized)
            {
                // Initialize may run only once per object; both public entry points test the flag
                // first.
                throw new InvalidOperationException("The object is already initialized.");
            }
            // The net is reset before the atomic propositions are compiled against its places.
            petriNet.ResetNet();
            foreach (AtomicProposition ap in automaton.Alphabet)
            {
                ap.Compile(petriNet.GetPlaces());
            }
            List<IPredicateStatesDescriptor> predStateDescriptors = new List<IPredicateStatesDescriptor>();
            // Coloured nets get coloured groups and events, other nets uncoloured ones; both are
            // wrapped in LTL groups that also hold the automaton.
            if (petriNet.GetNetType().HasColouredNode)
            {
                // szinezett esemenyek...
                groups = new MDD2KLTLGroups<MDD2KColouredGroups, Coloured2KEvent>(new MDD2KColouredGroups(null), automaton, predStateDescriptors);
            }
            else
            {
                // The same predStateDescriptors list instance is handed to the groups here and to
                // PredicateMDD later, so both work from one collection.
                groups = new MDD2KLTLGroups<MDD2KUnColouredGroups, UnColoured2KEvent>(new MDD2KUnColouredGroups((IGroupFactory)null), automaton, predStateDescriptors);
            }
            // The leveling makes a round trip: a preset leveling is passed in, and whatever
            // CreateGroups ends up with is saved back.
            groups.Leveling = leveling;
            groups.CreateGroups(petriNet, levelDecomposition, null);
            leveling = groups.Leveling;
            // One MDD level per group; the state-space MDD and the groups share this descriptor.
            mddLd = new LevelsDescriptor<MDDNode, MDDFactory>(groups.GroupCount);
            groups.LevelDescriptor = mddLd;
            stateSpace = new MDD(mddLd);
            groups.InitialMDD2Ks(mddLd);
            groups.CreateEvents();
            // Built after the groups have been created, from the automaton and the shared
            // descriptor list.
            PredicateConstraint = new PredicateMDD(automaton, predStateDescriptors);
            acceptingStates = new HashSet<int>();
            // Only the first acceptance set of the automaton is used; its state ids are what
            // CopyIfFinal tests at level 1.
            foreach (State state in automaton.AcceptanceSets[0])
            {
                acceptingStates.Add(state.ID);
            }
            initialized = true;
            consfireCache = new ConsSatMCCache();
        }

        /// <summary>
        /// Returns the elapsed wall-clock seconds, thread start and join included. The check runs
        /// on its own thread with a 32 MB stack so that the recursive saturation has more room than
        /// a default thread stack; Join blocks the caller, so Run is synchronous.
        /// </summary>
        public double Run()
        {
            if (!initialized)
            {
                Initialize();
            }
            // Clears nodes from any earlier run before the new check begins.
            stateSpace.ClearNodesWithoutKilling();
            DateTime start = DateTime.Now;
            // stack size 32MB
            Thread thread = new Thread(new ThreadStart(this.LtlModelChecking), 32 * 1024 * 1024);
            thread.Priority = ThreadPriority.AboveNormal;
            thread.Name = "LTL model checking";
            thread.SetApartmentState(ApartmentState.STA);
            Console.WriteLine("LTL checking started.");
            thread.Start();
            thread.Join();
            double time = (DateTime.Now - start).TotalSeconds;
            return time;
        }

        /// <summary>
        /// Thread entry point used by Run; a null initial state makes the check start from the
        /// automaton's initial states.
        /// </summary>
        public void LtlModelChecking()
        {
            LtlModelChecking(null);
        }

        /// <summary>
        /// Either builds the initial product states or copies a supplied MDD, then saturates the
        /// whole state space under the predicate constraint and prints the verdict.
        /// </summary>
        public void LtlModelChecking(MDD initialState)
        {
            if (!initialized)
            {
                Initialize();
            }
            if (initialState == null)
            {
                CreateInitialState();
            }
            else
            {
                CopyInitialState(initialState);
                // Needed only after CopyInitialState, which has replaced stateSpace with a fresh
                // MDD.
                stateSpace.MaintainNodes();
            }
            foreach (Abstract2KEvent e in groups.Events)
            {
            } 

            // Both cache sets are emptied before saturation so no results keyed by node ids from
            // an earlier state space are reused.
            stateSpace.ClearCaches();
            consfireCache.ClearCaches();
            // Circle detection runs inside this call and may set finishedWithCounterExample, so
            // the verdict below is only known after it returns.
            stateSpace.Root = LTLConsSaturate(stateSpace.Root, PredicateConstraintRoot);
            generationFinished = true;

            if (profiler != null)
            {
                profiler.Stop();
            }

            if (finishedWithCounterExample)
            {
                Console.WriteLine("Verification failed. The accepting states in the counter example are saved in 'counterexamples.png'.");
            }
            else
            {
                Console.WriteLine("Verification is successful. The model satisfies the specification!");
            }
        }

        /// <summary>
        /// Initializes the statespace with the initial states.
        /// </summary>
        protected void CreateInitialState()
        {
            // Builds a one-path MDD: level 1 holds the admissible automaton states, and every
            // group level from 2 up to TopGroupNumber has a single edge 0, the initial local state
            // of that group.
            stateSpace.ClearNodesWithoutKilling();
            MDDNode node = stateSpace.LevelsDescriptor.TerminalONE;
            List<AtomicProposition> initialPropositions = new List<AtomicProposition>();
            // Local state 0 of each group is confirmed reachable, and the propositions that hold
            // in it are collected to filter the automaton states below.
            for (int i = 2; i <= groups.TopGroupNumber; i++)
            {
                if (!groups.GetAbstractGroup(i).GloballyReachableStates.Contains(0))
                {
                    groups.Confirm(i, 0);
                }
                initialPropositions.AddRange(((IPredicateStatesDescriptor)groups.GetAbstractGroup(i).StatesDescriptor).GetValidPropositions(0));
            }
            MDDNode iniNad = stateSpace.NewNode(1);
            // joó azokra a statokra amelyekbol csak epszilonokkal lehet elretni
            // immáron tranziciok nelkül:) viszont kivalasztva a kezdoallapotok
            // legyenek, amelyek csak atomi prepozicokból állnak és teljesüléséhez nem 
            // kell halmazállapotokat léptetni
            List<State> iniStates = new List<State>();
            // The candidates are the targets of the outgoing transitions of the automaton's
            // initial states, not the initial states themselves.
            foreach (State iniState in automaton.InitialStates)
            {
                foreach(Transition s in iniState.Outgoing)
                {
                    iniStates.Add(s.Output);
                }
            }
            bool acc;
            // A candidate is kept when each atomic proposition in its expressions holds initially
            // and each negated one does not; other expression kinds are ignored. Example:
            // expressions {p, not q} keep the state when p is in initialPropositions and q is not.
            foreach (State s in iniStates)
            {
                acc = true;
                foreach (Node exp in s.Expressions)
                {
                    if (exp is AtomicProposition)
                    {
                        if (!initialPropositions.Contains((AtomicProposition)exp))
                        {
                            acc = false;
                        }
                    }
                    else if(exp is Negation)
                    {
                        if(initialPropositions.Contains((AtomicProposition)((Negation)exp).Argument))
                        {
                            acc = false;
                        }
                    }
                }
                if (acc)
                {
                    // The edge index at level 1 is the automaton state id, and the edge leads to
                    // TerminalONE.
                    iniNad[s.ID] = node;
                }
            }
            // CheckInKill returns the canonical node from the unique table, which may be a
            // different instance than the one built.
            iniNad = iniNad.ContainerNative.CheckInKill(iniNad);
            node = iniNad;
            // Each level gets a node whose only edge is 0, pointing at the node built one level
            // below.
            for (int i = 2; i <= groups.TopGroupNumber; i++)
            {
                iniNad = stateSpace.NewNode(i);
                iniNad[0] = node;
                iniNad = iniNad.ContainerNative.CheckInKill(iniNad);
                node = iniNad;
                // Makes sure index 0 is a valid edge at every group level.
                if (groups.LevelDescriptor.GetEdgeCount(i) < 1)
                {
                    groups.LevelDescriptor.SetEdgeCount(i, 1);
                }
            }
            stateSpace.Root = node;
        }

        /// <summary>
        /// Copies an initial state into stateSpace to effectively preserve memory. 
        /// Typically used when the checking should start from a deadlock node.
        /// </summary>
        /// <param name="initialState"></param>
        protected void CopyInitialState(MDD initialState)
        {
            // Rebuilds the given MDD node by node in a fresh MDD that shares the level descriptor;
            // the previous stateSpace object is replaced.
            stateSpace = new MDD(stateSpace.LevelsDescriptor);

            // Maps node ids of the source MDD to their rebuilt nodes; terminals are mapped first
            // so level-1 nodes can find their children.
            Dictionary<int, MDDNode> mapping = new Dictionary<int, MDDNode>();
            mapping.Add(initialState.LevelsDescriptor.TerminalONE.Id, stateSpace.LevelsDescriptor.TerminalONE);
            mapping.Add(initialState.LevelsDescriptor.TerminalZERO.Id, stateSpace.LevelsDescriptor.TerminalZERO);
            // Levels are walked bottom-up so every child is already in the mapping when its parent
            // is copied.
            for (int i = 1; i < stateSpace.LevelsDescriptor.LevelCount; i++)
            {
                foreach (var node in initialState.NodesOnLevel(i))
                {
                    if (node.IsZeroNode)
                    {
                        // Zero nodes map onto the level's own zero node instead of being copied.
                        mapping.Add(node.Id, stateSpace.GetContainer(i).ZeroNode);
                    }
                    else
                    {
                        var newNode = stateSpace.GetContainer(i).NewNode();
                        for (int j = 0; j < node.EdgeCount; j++)
                        {
                            newNode[j] = mapping[node[j].Id];
                        }
                        // Check-in makes the copy canonical, so identical source nodes map to the
                        // same new node.
                        newNode = newNode.ContainerNative.CheckIn(newNode);
                        mapping.Add(node.Id, newNode);
                    }
                }
            }
            stateSpace.Root = mapping[initialState.Root.Id];
        }

        /// <summary>
        /// Null-propagating child lookup that uses the node's own level; the overload below does
        /// the work.
        /// </summary>
        private static MDDNode ChildrenIfNotNull(MDDNode node, int idx, PredicateMDD predicate = null)
        {
            if (node == null)
                return null;
            return ChildrenIfNotNull(node, idx, node.LevelNumber, predicate);
        }

        /// <summary>
        /// With a predicate the next constraint node comes from predicate.NextNode at the given
        /// level; without one it is the plain child at idx. A null node stays null, which lets an
        /// absent constraint or accepting set pass down the recursion.
        /// </summary>
        private static MDDNode ChildrenIfNotNull(MDDNode node, int idx, int level, PredicateMDD predicate = null)
        {
            if (node == null)
                return null;
            if (predicate != null)
            {
                return predicate.NextNode(node, idx, level);
            }
            return node[idx];
        }

        /// <summary>
        /// LTL-MC Sat mérték szerint
        /// </summary>
        protected MDDNode LTLConsSaturate(
            MDDNode node, 
            MDDNode constraint, 
            MDDNode accepting = null,
            bool reverse = false, 
            bool enableCircleDetection = true)
        {
            // Saturates node under constraint: children of globally reachable local states are
            // saturated first, then every event of this level is fired until the node stops
            // changing. Terminals are returned unchanged, and results are cached by constraint and
            // node id.
            if (profiler != null)
            {
                profiler.PhaseStarted(Phases.StateDiscovery);
                profiler.MethodCall(Methods.Saturate);
            }
            if (node.LevelNumber == 0)
            {
                return node;
            }
            if (constraint != null && constraint.LevelNumber == 0)
            {
                throw new InvalidOperationException("ConsSaturate is not valid on terminal level.");
            }
            // The key uses -1 for a missing constraint and the negated node id for backward
            // saturation, so forward and reverse results never collide.
            MDDNode cached = consfireCache.GetFromCacheCONSSAT(constraint == null ? -1 : constraint.Id, reverse ? -node.Id : node.Id);
            if (cached != null)
            {
                if (profiler != null)
                {
                    profiler.CacheHit(Caches.Saturate);
                }
                return cached;
            }
            if (profiler != null)
            {
                profiler.CacheMiss(Caches.Saturate);
            }
            MDDNode prev = node;
            int level = node.LevelNumber;
            var levelDatas = groups.GetMDD2KGroup(level);
            var res = node.ContainerNative.NewNode();
            // Only local states already confirmed globally reachable for this group are visited;
            // states found later are added by the firing loop below.
            foreach (int i in groups.GetAbstractGroup(level).GloballyReachableStates)
            {
                if (!prev[i].IsZeroNode)
                {
                    // A child is saturated only when there is no constraint and it lies above the
                    // terminal level, or when the constraint still allows local state i; otherwise
                    // it is copied unchanged.
                    if ((constraint == null && res.LevelNumber > 1) || (constraint != null && !PredicateConstraint.NextNode(constraint, i, level).IsZeroNode))
                    {
                        // Backward saturation steps into the constraint by plain index, while
                        // forward saturation asks PredicateConstraint for the next constraint
                        // node.
                        res[i] = LTLConsSaturate(prev[i], constraint == null ? null : (reverse ? ChildrenIfNotNull(constraint, i) : PredicateConstraint.NextNode(constraint, i, prev.LevelNumber)), ChildrenIfNotNull(accepting, i), reverse, enableCircleDetection);
                    }
                    else
                    {
                        res[i] = prev[i];
                    }
                    // On a counterexample the partial node is checked in and returned without
                    // being cached.
                    if (finishedWithCounterExample)
                    {
                        res = res.ContainerNative.CheckInKill(res);
                        return res;
                    }
                }
            }
            // Firing one event can enable another event of the same level, so all events are fired
            // again until a full round changes nothing.
            bool changed = true;
            while (changed)
            {
                changed = false;
                foreach (Abstract2KEvent e in levelDatas.Events)
                {
                    if (e.Root != null)
                    {
                        // LTLConsSatFire updates res in place and returns true when it changed it.
                        changed |= LTLConsSatFire(ref res, e.Root, constraint, accepting, reverse, enableCircleDetection);
                        if (finishedWithCounterExample)
                        {
                            res = res.ContainerNative.CheckInKill(res);
                            return res;
                        }
                    }
                }
            }
            // The result is cached before circle detection runs, so a later cache hit returns it
            // without repeating the detection.
            res = res.ContainerNative.CheckInKill(res);
            consfireCache.PutInCacheCONSSAT(constraint == null ? -1 : constraint.Id, reverse ? -node.Id : node.Id, res);
            // Detection runs on every freshly saturated node when enabled; the saturation calls
            // made by the filters pass false to avoid nesting detection.
            if (enableCircleDetection)
            {
                MDDNode circlingAccepting;
                if (DetectCircles(res, constraint, null, out circlingAccepting))
                {
                    ResultAcceptingStatesInCircle = circlingAccepting;
                    finishedWithCounterExample = true;
                }
            }
            return res;
        }

        /// <summary>
        /// The accepting states left after the cycle filters, set together with
        /// finishedWithCounterExample.
        /// </summary>
        public MDDNode ResultAcceptingStatesInCircle { get; private set; }

        /// <summary>
        /// LTL-MC Sat mérték szerint, fel-le! ;)
        /// </summary>
        protected bool LTLConsSatFire(ref MDDNode node, MDD2KNode f, MDDNode constraint, 
            MDDNode accepting, bool reverse = false, bool enableCircleDetection = true)
        {
            // Fires event f on node in place: for each local pair (i, j) of f at this level
            // (swapped when reverse), the relational product of child i is unioned into child j.
            // Passes repeat until none changes the node, since a new child j can feed further
            // pairs. Returns true when some pass made a change.
            if (profiler != null)
            {
                profiler.MethodCall(Methods.SatFire);
            }
            int level = node.LevelNumber;
            if (level < 1)
            {
                throw new Exception();
            }
            var levelData = groups.GetMDD2KGroup(level);
            bool changed = true;
            // The first pass always runs and another runs only after a change, so cnt > 1 exactly
            // when a change was made; example: change in pass 1, none in pass 2 gives cnt = 2 and
            // true.
            int cnt = 0;
            while (changed)
            {
                cnt++;
                changed = false;
                // The pairs are fetched anew on each pass.
                IEnumerable<DisposableIJPair> transitions = f.GetAllPossibleTransitions(level);
                foreach (DisposableIJPair pair in transitions)
                {
                    int i = pair.I, j = pair.J;
                    if (reverse) { i = pair.J; j = pair.I; }
                    if (constraint != null)
                    {
                        // Targets the constraint rules out are skipped; reverse mode tests the
                        // plain child and forward mode asks PredicateConstraint.
                        if ((reverse ? constraint[j].IsZeroNode : PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode))
                        {
                            continue;
                        }
                    }
                    MDDNode temp = LTLConsRelProd(node[i],
                        f.GetChildren(level, pair.I, pair.J),
                        reverse ? ChildrenIfNotNull(constraint, j) : ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint),
                        ChildrenIfNotNull(accepting, i), reverse, enableCircleDetection);
                    // Canonical nodes make reference equality enough here: an unchanged union
                    // returns the same instance, and only a real change marks the pass as changed.
                    temp = stateSpace.UnionNodeLocal(node[j], temp);
                    if (!ReferenceEquals(temp, node[j]))
                    {
                        if (!levelData.GloballyReachableStates.Contains(j))
                        {
                            // A local state first reached here is confirmed for the group, so
                            // later saturation loops over GloballyReachableStates include it.
                            groups.Confirm(level, j);
                        }
                        node[j] = temp;
                        changed = true;
                    }
                    if (finishedWithCounterExample)
                    {
                        return cnt > 1;
                    }
                }
            }
            return cnt > 1;
        }

        /// <summary>
        /// LTL-MC-RelProd az SAT mérték szerint
        /// </summary>
        protected MDDNode LTLConsRelProd(MDDNode node, MDD2KNode f, 
                                    MDDNode constraint, 
                                    MDDNode accepting,
                                    bool reverse, 
                                    bool enableCircleDetection)
        {
            // Computes the image of node under relation f level by level, then saturates the image
            // at its own level before caching it. A zero f terminal yields the zero node of the
            // container below node, the one-terminal of the 2K-MDD means identity so node is
            // returned, and any other terminal throws.
            if (profiler != null)
            {
                profiler.MethodCall(Methods.SatRecFire);
            }
            if (f.LevelNumber == 0)
            {
                if (f.IsZeroNode)
                {
                    return node.ContainerNative.LowerContainer.ZeroNode;
                }
                if (ReferenceEquals(groups.Mdd2K.LevelsDescriptorNative.TerminalONE, f))
                {
                    return node;
                }
                throw new Exception("Error with 2K-MDD terminal nodes.");
            }
            if (node.LevelNumber == 0)
            {
                return node;
            }
            int level = node.LevelNumber;
            // Keyed by constraint id (-1 when absent), node id and f id, with the f id negated for
            // the reverse direction.
            MDDNode cached = consfireCache.GetFromCacheCONSRELPROD(constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id);
            if (cached != null)
            {
                if (profiler != null)
                {
                    profiler.CacheHit(Caches.SatRecFire);
                }
                return cached;
            }
            if (profiler != null)
            {
                profiler.CacheMiss(Caches.SatRecFire);
            }
            var levelData = groups.GetMDD2KGroup(level);
            // The image is gathered in a new node of the same level; each pair adds the product of
            // child i into slot j.
            var result = stateSpace.NewNode(level);

            IEnumerable<DisposableIJPair> transitions = f.GetAllPossibleTransitions(level);
            foreach (DisposableIJPair pair in transitions)
            {
                int i = pair.I, j = pair.J;
                if (reverse) { i = pair.J; j = pair.I; }
                // Pairs listed by GetAllPossibleTransitions must have a non-zero child; a zero one
                // throws.
                if (f.GetChildren(level, pair.I, pair.J).IsZeroNode)
                {
                    throw new Exception("Ilyen csomópontot nem szabadna visszakapni.");
                }
                if (constraint != null)
                {
                    // Same constraint test as in LTLConsSatFire: reverse mode uses the plain
                    // child, forward mode uses PredicateConstraint.
                    if ((reverse ? constraint[j].IsZeroNode : PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode))
                    {
                        continue;
                    }
                }
                
                MDDNode temp = LTLConsRelProd(node[i],
                    f.GetChildren(level, pair.I, pair.J),
                    reverse ? ChildrenIfNotNull(constraint, j) : ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint),
                    ChildrenIfNotNull(accepting, i), reverse, enableCircleDetection);                                   temp = stateSpace.UnionNodeLocal(result[j], temp);
                if (!ReferenceEquals(temp, result[j]))
                {
                    if (!levelData.GloballyReachableStates.Contains(j))
                    {
                        groups.Confirm(level, j);
                    }
                    result[j] = temp;
                }

                // Partial results after a counterexample are returned without caching.
                if (finishedWithCounterExample)
                {
                    result = result.ContainerNative.CheckInKill(result);
                    return result;
                }
            }
            result = result.ContainerNative.CheckInKill(result);
            // Saturating the image before caching means callers always receive a node closed under
            // this level's events.
            result = LTLConsSaturate(result, constraint, accepting, reverse, enableCircleDetection);
            consfireCache.PutInCacheCONSRELPROD(constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id, result);
            return result;
        }

        /// <summary>
        /// Decides whether the saturated node states contains accepting states on a cycle. It
        /// starts from the accepting subset, the one-step successors of states and the predecessors
        /// of those successors, then narrows them in rotation: sources reachable from the accepting
        /// set, targets one step from the sources, and accepting states reachable from the targets.
        /// An empty set ends with no cycle; a set that a filter leaves unchanged counts as a cycle.
        /// </summary>
        private bool DetectCircles(MDDNode states, MDDNode constraint, MDDNode acceptingStates, out MDDNode acceptingStatesInCircle)
        {
            if (profiler != null)
            {
                profiler.MethodCall(Methods.DetectCircles);
                profiler.PhaseStarted(Phases.CircleDetection);
            }
                // A level with no events cannot contribute a cycle at this node.
                if (groups.GetMDD2KGroup(states.LevelNumber).Events.Count == 0)
                {
                    acceptingStatesInCircle = null;
                    if (profiler != null)
                    {
                        profiler.PhaseEnded(Phases.CircleDetection);
                    }
                    return false;
                }
                // Without any accepting state there is nothing to test.
                var finalStates1 = GenerateFinalStates(states);

                if (finalStates1 == null || finalStates1.SolutionCount == 0L)
                {
                    acceptingStatesInCircle = null;
                    if (profiler != null)
                    {
                        profiler.PhaseEnded(Phases.CircleDetection);
                    }
                    return false;
                }
                var target = GenerateTargetStates(states, constraint);
                // states stands in the constraint position here, so predecessor local states are
                // limited to the indices where states has a non-zero child.
                var source = GenerateSourceStates(target, states);
                int pass = 0;
                DetectionState ret = DetectionState.Pending;
                // Runs while the last filter is Pending, or while fewer than three filters have
                // run and none found an empty set. Example: Pending at pass 1, Circle at pass 2,
                // Circle at pass 3 stops at pass 3 with a cycle; a Circle at pass 1 alone does not
                // stop the loop.
                while ((ret == DetectionState.Pending) || ((pass < 3 && ret != DetectionState.NoCircle)))
                {
                    ret = FilterWithReachableStates(ref source, finalStates1, constraint);
                    pass++;
                    // The same break test follows every filter: a NoCircle result stops at once,
                    // and a Circle result stops once at least three filters have run.
                    if ((ret != DetectionState.Pending) && (pass >= 3 || ret == DetectionState.NoCircle))
                    {
                        break;
                    }
                    ret = FilterSingleStep(ref target, source, constraint);
                    pass++;
                    if ((ret != DetectionState.Pending) && (pass >= 3 || ret == DetectionState.NoCircle))
                    {
                        break;
                    }
                    ret = FilterWithReachableStates(ref finalStates1, target, constraint);
                    pass++;
                    if ((ret != DetectionState.Pending) && (pass >= 3 || ret == DetectionState.NoCircle))
                    {
                        break;
                    }
                }
                if (profiler != null)
                {
                    profiler.CircleDetPasses(pass);
                }

                // Only the result of the last filter decides the verdict; the surviving accepting
                // states are handed back.
                if (ret == DetectionState.Circle)
                {
                    acceptingStatesInCircle = finalStates1;
                    if (profiler != null)
                    {
                        profiler.PhaseEnded(Phases.CircleDetection);
                    }
                    return true;
                }
                acceptingStatesInCircle = null;
                    if (profiler != null)
                    {
                        profiler.PhaseEnded(Phases.CircleDetection);
                    }
                    return false;
        }

        /// <summary>
        /// Unlike CopyIfFinal, never returns null: an empty node of the same level stands for "no
        /// accepting states".
        /// </summary>
        private MDDNode GenerateFinalStates(MDDNode states)
        {
            var ret = CopyIfFinal(states);
            if (ret == null)
            {
                return stateSpace.NewNode(states.LevelNumber);
            }
            return ret;
        }

        /// <summary>
        /// Restricts source to the paths whose level-1 edge index is an accepting automaton state
        /// id and returns null when none remains. Results, null included, are memoized by source id
        /// in finalCache.
        /// </summary>
        private MDDNode CopyIfFinal(MDDNode source)
        {
            if (finalCache.ContainsKey(source.Id))
            {
                if (profiler != null)
                {
                    profiler.CacheHit(Caches.FinalStates);
                }
                return finalCache[source.Id];
            }
            if (profiler != null)
            {
                profiler.CacheMiss(Caches.FinalStates);
            }
            var ret = stateSpace.NewNode(source.LevelNumber);
            var ld = stateSpace.LevelsDescriptor;
            if (source.LevelNumber == 1)
            {
                // lefedjuk a [0, edgeCount] tartományt
                bool any = false;
                // The loop runs to the larger of the level's edge count and the node's own edge
                // count; null edges are skipped. Example: non-zero edges 0 and 2 with
                // acceptingStates {2} give a node whose only edge is 2, leading to TerminalONE.
                for (int i = 0; i < Math.Max(ld.GetEdgeCount(1), source.EdgeCount); i++)
                {
                    if (source[i] != null && !source[i].IsZeroNode)
                    {
                        if (acceptingStates.Contains(i))
                        {
                            any = true;
                            ret[i] = ld.TerminalONE;
                        }
                    }
                }
                if (any)
                {
                    ret = stateSpace.CheckInKill(1, ret);
                }
                else
                {
                    ret = null;
                }
            }
            else
            {
                int level = source.LevelNumber;
                bool any = false;
                for (int i = 0; i < Math.Max(ld.GetEdgeCount(level), source.EdgeCount); i++)
                {
                    if (source[i] != null && !source[i].IsZeroNode)
                    {
                        // Above level 1 a child is kept only when its own restriction is non-null,
                        // so branches without accepting states are cut off.
                        var child = CopyIfFinal(source[i]);

                        if (child != null)
                        {
                            any = true;
                            ret[i] = child;
                        }
                    }
                }
                if (any)
                {
                    ret = stateSpace.CheckInKill(level, ret);
                }
                else
                {
                    ret = null;
                }
            }
            // Null results are stored as well, so repeat lookups avoid walking a node that reaches
            // no accepting state.
            finalCache.Add(source.Id, ret);
            return ret;
        }
        /// <summary>
        /// Outcome of one filter step: Pending means the set shrank, NoCircle that it became empty,
        /// Circle that it stayed the same.
        /// </summary>
        enum DetectionState
        {
            Pending, NoCircle, Circle
        };
        /// <summary>
        /// Keeps from target only the states reachable from filter: filter is saturated forward
        /// under the constraint with circle detection off, and the intersection replaces target by
        /// ref. Equality with the old target signals a fixpoint.
        /// </summary>
        private DetectionState FilterWithReachableStates(ref MDDNode target, MDDNode filter, MDDNode constraint)
        {
            var t = LTLConsSaturate(filter, constraint, enableCircleDetection: false);
            var res = StateSpace.IntersectNodeLocal(t, target);
            if (res.SolutionCount == 0L)
            {
                target = res;
                return DetectionState.NoCircle;
            }
            if (res.Equals(target))
            {
                target = res;
                return DetectionState.Circle;
            }
            target = res;
            return DetectionState.Pending;
        }
        /// <summary>
        /// Same update rule as FilterWithReachableStates, but it intersects target with the
        /// one-step successors of filter instead of its full reachable set.
        /// </summary>
        private DetectionState FilterSingleStep(ref MDDNode target, MDDNode filter, MDDNode constraint)
        {
            var t = GenerateTargetStates(filter, constraint);
            var res = StateSpace.IntersectNodeLocal(t, target);
            if (res.SolutionCount == 0L)
            {
                target = res;
                return DetectionState.NoCircle;
            }
            if (res.Equals(target))
            {
                target = res;
                return DetectionState.Circle;
            }
            target = res;
            return DetectionState.Pending;
        }
        /// <summary>
        /// Computes successors of states by firing each event of its level once: for every pair (i,
        /// j) whose target the constraint allows, LTLSingleStep maps child i and the result is
        /// unioned into slot j. Only this level takes a single step; the children go through
        /// LTLConsRelProd, which saturates its results.
        /// </summary>
        private MDDNode GenerateTargetStates(MDDNode states, MDDNode constraint)
        {
            int level = states.LevelNumber;
            var levelData = groups.GetMDD2KGroup(level);
            var ret = states;
            var res = stateSpace.NewNode(level);
            foreach (var ev in levelData.Events)
            {
                if (ev.Root != null)
                {
                    var t = ev.Root;
                    var pairs = t.GetAllPossibleTransitions(level);
                    foreach (var pair in pairs)
                    {
                        int i = pair.I;
                        int j = pair.J;
                        if (constraint == null || !PredicateConstraint.NextNode(constraint, j, ret.LevelNumber).IsZeroNode)
                        {
                            var temp = LTLSingleStep(ret[i],
                                t.GetChildren(level, pair.I, pair.J),
                                ChildrenIfNotNull(constraint, j, ret.LevelNumber, PredicateConstraint),
                                reverse: false, accepting: null, enableCircleDetection: false);
                            res[j] = stateSpace.UnionNodeLocal(res[j], temp);
                        }
                    }
                }
            }
            return StateSpace.CheckInKill(level, res);
        }
        /// <summary>
        /// Backward counterpart of GenerateTargetStates: for each pair (i, j) child j is mapped
        /// back through f with reverse set and unioned into slot i. The constraint here is tested
        /// and stepped by plain index at i.
        /// </summary>
        private MDDNode GenerateSourceStates(MDDNode states, MDDNode constraint)
        {
            int level = states.LevelNumber;
            var levelData = groups.GetMDD2KGroup(level);
            var ret = states;
            var res = stateSpace.NewNode(level);
            foreach (var ev in levelData.Events)
            {
                if (ev.Root != null)
                {
                    var t = ev.Root;
                    var pairs = t.GetAllPossibleTransitions(level);
                    foreach (var pair in pairs)
                    {
                        int i = pair.I;
                        int j = pair.J;
                        if (constraint == null || !constraint[i].IsZeroNode)
                        {
                            var temp = LTLSingleStep(ret[j],
                                t.GetChildren(level, pair.I, pair.J),
                                ChildrenIfNotNull(constraint, i), reverse: true, accepting: null, enableCircleDetection: false);
                            res[i] = stateSpace.UnionNodeLocal(res[i], temp);
                        }
                    }
                }
            }
            return StateSpace.CheckInKill(level, res);
        }

        /// <summary>
        /// Applies f once at this level without saturating the result, unlike LTLConsRelProd; lower
        /// levels still go through LTLConsRelProd. It has its own cache, keyed like the
        /// relational-product cache, and handles terminals the same way.
        /// </summary>
        protected MDDNode LTLSingleStep(MDDNode node, MDD2KNode f,
                                    MDDNode constraint,
                                    MDDNode accepting,
                                    bool reverse,
                                    bool enableCircleDetection)
        {
            if (profiler != null)
            {
                profiler.MethodCall(Methods.SatRecFire);
            }
            if (f.LevelNumber == 0)
            {
                if (f.IsZeroNode)
                {
                    return node.ContainerNative.LowerContainer.ZeroNode;
                }
                if (ReferenceEquals(groups.Mdd2K.LevelsDescriptorNative.TerminalONE, f))
                {
                    return node;
                }
                throw new Exception("Error with 2K-MDD terminal nodes.");
            }
            if (node.LevelNumber == 0)
            {
                return node;
            }
            int level = node.LevelNumber;
            MDDNode cached;
            // A hit needs both a stored entry and a non-null value; the key negates the f id in
            // the reverse direction.
            if (singleStepCache.TryGetValue(new Tuple<int, int, int>(constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id), out cached) && cached != null)
            {
                if (profiler != null)
                {
                    profiler.CacheHit(Caches.SingleStep);
                }
                return cached;
            }
            if (profiler != null)
            {
                profiler.CacheMiss(Caches.SingleStep);
            }
            var levelData = groups.GetMDD2KGroup(level);
            var result = stateSpace.NewNode(level);

            IEnumerable<DisposableIJPair> transitions = f.GetAllPossibleTransitions(level);
            foreach (DisposableIJPair pair in transitions)
            {
                int i = pair.I, j = pair.J;
                if (reverse) { i = pair.J; j = pair.I; }
                if (f.GetChildren(level, pair.I, pair.J).IsZeroNode)
                {
                    throw new Exception("Ilyen csomópontot nem szabadna visszakapni.");
                }
                if (constraint != null)
                {
                    if ((reverse ? constraint[j].IsZeroNode : PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode))
                    {
                        continue;
                    }
                }

                // Children go through LTLConsRelProd, so everything below this level is saturated,
                // as described above.
                MDDNode temp = LTLConsRelProd(node[i],
                    f.GetChildren(level, pair.I, pair.J),
                    reverse ? ChildrenIfNotNull(constraint, j) : ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint),
                    ChildrenIfNotNull(accepting, i), reverse, enableCircleDetection); temp = stateSpace.UnionNodeLocal(result[j], temp);
                if (!ReferenceEquals(temp, result[j]))
                {
                    if (!levelData.GloballyReachableStates.Contains(j))
                    {
                        groups.Confirm(level, j);
                    }
                    result[j] = temp;
                }

                // Early results after a counterexample skip the cache just as in LTLConsRelProd.
                if (finishedWithCounterExample)
                {
                    result = result.ContainerNative.CheckInKill(result);
                    return result;
                }
            }
            result = result.ContainerNative.CheckInKill(result);
            // Only complete results reach the cache.
            singleStepCache.Add(new Tuple<int, int, int>(constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id), result);
            return result;
        }
    }
}
