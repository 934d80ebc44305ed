/*
 * Checks an LTL property, given as an automaton with acceptance sets, against a Petri net by
 * building the product state space as a multi-valued decision diagram. Level 1 of the diagram
 * holds the automaton state and the higher levels hold local states of the net's groups.
 * Initialize compiles the propositions and builds the groups, the events and the predicate
 * constraint; CreateInitialState or CopyInitialState then seeds the root. LTLConsSaturate,
 * LTLConsSatFire and LTLConsRelProd recurse into each other in constrained saturation, sharing
 * consfireCache. After each saturated node, DetectCircles alternates reachability and single-step
 * filters over the accepting states, and a cycle it finds sets finishedWithCounterExample so that
 * every recursive step unwinds early. Run performs the whole check on a dedicated large-stack
 * thread and returns the elapsed seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using PetriNetBase;
using LtlChecker.Automata;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;
using LtlChecker.Expressions;
using Transition = LtlChecker.Automata.Transition;
using Node = LtlChecker.Expressions.Node;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    /// <summary>
    /// Holds the product state space, its caches and the verdict for one model-checking run. Setup
    /// happens once, on first use, and Initialize throws if it is asked to run again.
    /// </summary>
    public class MDDProduct2KConsSaturationWithCircleDetectionData
    {
        #region Fields

        /// <summary>
        /// Optional. When it is null, every profiling call in this class is skipped; otherwise it
        /// records method calls, cache hits and misses, and phase boundaries.
        /// </summary>
        public Profiler profiler;
        private Automaton automaton;
        /// <summary>
        /// IDs of the automaton states in the first acceptance set, filled by Initialize.
        /// CopyIfFinal keeps a level-1 edge only if its index is in this set, so level-1 edge
        /// indices are read as automaton state IDs.
        /// </summary>
        private HashSet<int> acceptingStates;
        /// <summary>
        /// Per-level groups of the net combined with the automaton; they supply each level's
        /// events, its reachable local states and the 2K-MDD relations.
        /// </summary>
        private MDD2KGroups groups;
        /// <summary>
        /// Level descriptor with one level per group, created in Initialize and shared by
        /// stateSpace and groups. CreateInitialState raises its edge counts to at least 1.
        /// </summary>
        protected DecDiagPackage.Generic.LevelsDescriptor<MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode, MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDFactory> mddLd;
        protected MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDD stateSpace;
        protected bool generationFinished, initialized;
        protected PetriNetBase.PetriNet petriNet;
        protected LevelDecompositionMode levelDecomposition = LevelDecompositionMode.Unknown;
        /// <summary>
        /// Memoizes LTLConsSaturate and LTLConsRelProd results, keyed by constraint ID (-1 when
        /// there is none) and node ID. The node or relation ID is negated for backward searches so
        /// that forward and backward results keep separate entries. It is cleared at the start of
        /// each LtlModelChecking.
        /// </summary>
        private ConsSatMCCache consfireCache;
        /// <summary>
        /// Memo for CopyIfFinal keyed by source node ID. A stored null means the node holds no
        /// accepting state, and ContainsKey, not the stored value, decides a hit.
        /// </summary>
        private IDictionary<int, DecDiagPackage.MDDPackage.MDDNode> finalCache = new Dictionary<int, DecDiagPackage.MDDPackage.MDDNode>();
        /// <summary>
        /// Memo for LTLSingleStep keyed by the triple (constraint ID or -1, node ID, relation ID
        /// negated when reverse).
        /// </summary>
        private Dictionary<Tuple<int, int, int>, MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode> singleStepCache = new Dictionary<Tuple<int, int, int>, MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode>();

        private int unionCount = 0;
        /// <summary>
        /// Set when DetectCircles reports a cycle. Recursive steps test it so they can return
        /// early, and VerificationPassed reports its negation.
        /// </summary>
        private bool finishedWithCounterExample = false;

        #region Hack area

        /// <summary>
        /// Place partition per level. It is handed to the groups before they are built and read
        /// back afterwards, so a caller-supplied leveling can be replaced by the one the groups end
        /// up with.
        /// </summary>
        protected List<List<PlaceNode>> leveling;
        private static int circledet;
        private static int totalpasses;

        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// True until a cycle through accepting states has been found, which includes the time
        /// before any run.
        /// </summary>
        public bool VerificationPassed
        {
            get { return !finishedWithCounterExample; }
        }

        public PredicateMDD2K PredicateConstraint { get; set; }
        /// <summary>
        /// Root of the predicate MDD used as the constraint for the top-level saturation. It
        /// dereferences PredicateConstraint, which Initialize assigns.
        /// </summary>
        public MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode PredicateConstraintRoot { 
            get {
                return this.PredicateConstraint.Mdd.Root;
            }
        }

        public LevelDecompositionMode LevelDecompositionMode
        {
            get
            {
                return this.levelDecomposition;
            }
            set
            {
                this.levelDecomposition = value;
            }
        }

        /// <summary>
        /// Number of solutions of the current root, i.e. the count of product states, each being a
        /// combination of local states and an automaton state.
        /// </summary>
        public long StateCount
        {
            get
            {
                return this.stateSpace.Root.SolutionCount;
            }
        }
        public MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDD StateSpace
        {
            get
            {
                return this.stateSpace;
            }
        }

        /// <summary>
        /// Restriction of the whole state space to the states whose automaton component is
        /// accepting, computed through CopyIfFinal. It is null when no state is accepting.
        /// </summary>
        public MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode AcceptingStates
        {
            get
            {
                return CopyIfFinal(this.StateSpace.Root);
            }
        }

        /// <summary>
        /// Returns zero when AcceptingStates is null, and its solution count otherwise.
        /// </summary>
        public long AcceptingStateCount
        {
            get
            {
                var node = this.AcceptingStates;
                if (node != null)
                    return node.SolutionCount;
                else
                    return 0;
            }
        }

        public MDD2KGroups Groups
        {
            get
            {
                return this.groups;
            }
        }

        public List<List<PlaceNode>> Leveling
        {
            get
            {
                return this.leveling;
            }
            set
            {
                this.leveling = value;
            }
        }

        /// <summary>
        /// Accepting states that survived DetectCircles' filtering when a cycle was reported. It is
        /// not assigned otherwise.
        /// </summary>
        public DecDiagPackage.MDDPackage.MDDNode ResultAcceptingStatesInCircle { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the net and the automaton. All setup is deferred to Initialize, which Run
        /// and LtlModelChecking trigger on first use.
        /// </summary>
        public MDDProduct2KConsSaturationWithCircleDetectionData(PetriNet pn, Automaton automaton)
        {
            this.petriNet = pn;
            this.automaton = automaton;
        }

        /// <summary>
        /// The order of steps matters. Propositions are compiled against the places before the
        /// groups are built, the level descriptor is sized by GroupCount after CreateGroups, and
        /// events and the predicate constraint are created after the initial 2K-MDDs.
        /// </summary>
        private void Initialize()
        {
            if (this.initialized)
                throw new InvalidOperationException("The object is already initialized.");

            this.petriNet.ResetNet();

            // The same list instance is passed to the LTL groups and to PredicateMDD2K, so both
            // see whatever entries end up in it.
            List<IPredicateStatesDescriptor> aps = new List<IPredicateStatesDescriptor>();

            // Coloured nets compile each proposition against the coloured places and take their
            // groups from the coloured saturation factory singleton. Other nets use plain places
            // and uncoloured groups.
            if (this.petriNet.GetNetType().HasColouredNode)
            {
                foreach (AtomicProposition ap in this.automaton.Alphabet)
                {
                    ap.CompileColoured(this.petriNet.GetColouredPlaces());
                }

                MDD2KColouredGroups g = MDD2KColouredDJSaturationFactory.GetSingletonInstance().CreateGroups();
                g.Factory = MDD2KColouredDJSaturationFactory.GetSingletonInstance();
                this.groups = new MDD2KLTLGroups<MDD2KColouredGroups, Coloured2KEvent>(g, this.automaton, aps);


            }
            else
            {
                foreach (AtomicProposition ap in this.automaton.Alphabet)
                {
                    ap.Compile(this.petriNet.GetPlaces());
                }

                this.groups = new MDD2KLTLGroups<MDD2KUnColouredGroups, UnColoured2KEvent>(new MDD2KUnColouredGroups((IGroupFactory)null), this.automaton, aps);
            }

            // Leveling is written before CreateGroups and read back after it, because the groups
            // may settle the leveling themselves.
            this.groups.Leveling = this.leveling;
            this.groups.CreateGroups(this.petriNet, this.levelDecomposition, null);
            leveling = this.groups.Leveling;
            // One MDD level per group. CreateInitialState puts the automaton state on level 1 and
            // local state 0 on levels 2 through TopGroupNumber.
            this.mddLd = new DecDiagPackage.Generic.LevelsDescriptor<MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode, MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDFactory>(groups.GroupCount);
            
            this.groups.LevelDescriptor = this.mddLd;
            this.stateSpace = new DecDiagPackage.MDDPackage.MDD(mddLd);
            this.groups.InitialMDD2Ks(mddLd);
            this.groups.CreateEvents();
            // Built after CreateEvents from the automaton, the shared proposition list and the
            // groups' 2K-MDD. Its root is the constraint passed to the top-level saturation.
            this.PredicateConstraint = new PredicateMDD2K(automaton, aps, this.groups.Mdd2K);
            acceptingStates = new HashSet<int>();
            // Only the first acceptance set is read, so acceptance here is single-set. Its state
            // IDs become the level-1 indices that mark accepting product states.
            foreach(State s in automaton.AcceptanceSets[0])
            {
                this.acceptingStates.Add(s.ID);
            }

            // The flag is set before the cache is created, and the guard at the top reads the
            // flag.
            this.initialized = true;
            this.consfireCache = new ConsSatMCCache();
        }

        #endregion

        #region Public interface of the class

        /// <summary>
        /// Computes the state space of the given Petri net maintaining a root variable in the stateSpace variable.
        /// </summary>
        public double Run()
        {
            // Initialization happens before the worker thread starts, so the worker's own
            // initialization check finds the object ready.
            if (!this.initialized)
                this.Initialize();
            this.stateSpace.ClearNodesWithoutKilling();

            DateTime start = DateTime.Now;
            // The large stack is needed because saturation, relational product and circle
            // detection recurse down the levels and also into each other.
            Thread thr = new Thread(new ThreadStart(this.LtlModelChecking), 0x2000000); // 32 MB
            thr.Priority = ThreadPriority.AboveNormal;
            thr.Name = "LTL model checking";
            thr.SetApartmentState(ApartmentState.STA);

            Console.WriteLine("LTL checking started.");
            thr.Start();
            // Join blocks until the check completes, so the measured time covers the whole run and
            // the results are ready when Run returns.
            thr.Join();

            // Elapsed wall-clock seconds, including thread start-up and initialization inside the
            // worker.
            double retVal = (DateTime.Now - start).TotalSeconds;
            return retVal;
        }

        /// <summary>
        /// Checks the LTL property against this state space.
        /// </summary>
        public void LtlModelChecking()
        {
            // Passing null makes the check build the initial product state from the net and the
            // automaton.
            LtlModelChecking(null);
        }

        public void LtlModelChecking(MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDD initialState)
        {
            if (!this.initialized)
                this.Initialize();

            // Without a supplied MDD, the initial product state is built here. Otherwise the given
            // diagram is copied into this object's store and its nodes are kept alive.
            if (initialState == null)
                this.CreateInitialState();
            else
            {
                CopyInitialState(initialState);
                stateSpace.MaintainNodes();
            }

            foreach (Abstract2KEvent e in this.groups.Events)
                continue;
            // Clearing the caches keeps results computed for an earlier root or constraint from
            // being reused in this run.
            this.stateSpace.ClearCaches();
            this.consfireCache.ClearCaches();

            // Starting computation with automaton product and self-loop closure
            this.stateSpace.Root = LTLConsSaturate(this.stateSpace.Root, this.PredicateConstraintRoot);

            // This flag is set even when saturation stopped early on a counterexample; in that
            // case the root holds only a partly explored space.
            this.generationFinished = true;

            if (profiler != null)
                profiler.Stop();

            // The verdict comes from finishedWithCounterExample, which DetectCircles sets during
            // saturation.
            if (finishedWithCounterExample)
            {
                Console.WriteLine("Verification failed. The accepting states in the counter example are saved in 'counterexamples.png'.");
            }
            else
                Console.WriteLine("Verification is successful. The model satisfies the specification!");
        }

        /// <summary>
        /// Creates a 2K-MDD decision diagram of a state space represented by the initial marking of the associated Petri net.
        /// </summary>
        protected void CreateInitialState()
        {
            // Existing nodes are cleared without being killed before the chain of initial nodes is
            // built.
            this.stateSpace.ClearNodesWithoutKilling();

            DecDiagPackage.MDDPackage.MDDNode one = this.stateSpace.LevelsDescriptor.TerminalONE;
            List<AtomicProposition> validPropositions = new List<AtomicProposition>();
            DecDiagPackage.MDDPackage.MDDNode lastNode;

            // For each group level, local state 0 is confirmed as reachable if needed, and the
            // propositions valid in it are gathered. validPropositions therefore describes the
            // combined local state 0 of every group.
            for (int i = 2; i <= this.groups.TopGroupNumber; i++)
            {
                if (!groups.GetAbstractGroup(i).GloballyReachableStates.Contains(0))
                    groups.Confirm(i, 0);
                validPropositions.AddRange(((IPredicateStatesDescriptor)groups.GetAbstractGroup(i).StatesDescriptor).GetValidPropositions(0));
            }

            MDDNode newNewNode = stateSpace.NewNode(1);
            // The automaton's initial states are not used directly; the targets of their outgoing
            // transitions are used instead. A target shared by two initial states appears twice,
            // which only sets the same edge twice.
            List<State> initialStates = new List<State>();
            foreach (State s in automaton.InitialStates)
                foreach (Transition transition in s.Outgoing)
                    initialStates.Add(transition.Output);

            foreach (State s in initialStates)
            {
                // A candidate is kept only if every positive proposition in its label holds and no
                // negated one does; expressions of other kinds do not affect the check. For
                // example, with validPropositions {p}, a label {p, not q} keeps the state, while
                // {p, q} drops it.
                bool stateIsInitial = true;
                foreach (Node expr in s.Expressions)
                {
                    if (expr is AtomicProposition)
                    {
                        if (!validPropositions.Contains((AtomicProposition)expr))
                            stateIsInitial = false;
                    }
                    else if (expr is Negation)
                    {
                        if (validPropositions.Contains((AtomicProposition)((Negation)expr).Argument))
                            stateIsInitial = false;
                    }
                }

                if (stateIsInitial)
                    newNewNode[s.ID] = one;
            }
            // CheckInKill returns the stored canonical node, which may be a different instance, so
            // its return value replaces the local variable.
            newNewNode = newNewNode.ContainerNative.CheckInKill(newNewNode);
            lastNode = newNewNode;

            // Each higher level gets a single edge at index 0 to the level below. The result is a
            // chain whose paths read 0 on every group level and an allowed automaton state s on
            // level 1.
            for (int i = 2; i <= this.groups.TopGroupNumber; i++)
            {
                newNewNode = this.stateSpace.NewNode(i);
                newNewNode[0] = lastNode;
                newNewNode = newNewNode.ContainerNative.CheckInKill(newNewNode);
                lastNode = newNewNode;

                // The edge count is raised to at least 1 so that index 0 lies within the level's
                // range.
                if (mddLd.GetEdgeCount(i) < 1)
                    mddLd.SetEdgeCount(i, 1);
            }

            this.stateSpace.Root = lastNode;
        }

        /// <summary>
        /// Copies the initial state by overwriting the current content of this->StateSpace.
        /// </summary>
        /// <param name="initialState">The initial MDD</param>
        protected void CopyInitialState(MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDD initialState)
        {
            // A fresh MDD on the same levels descriptor replaces the current one. Nodes are copied
            // level by level from the bottom up, so every child has been mapped before its parent
            // is copied.
            this.stateSpace = new DecDiagPackage.MDDPackage.MDD(this.stateSpace.LevelsDescriptor);
            Dictionary<int, DecDiagPackage.MDDPackage.MDDNode> oldToNewNodeDict = new Dictionary<int, DecDiagPackage.MDDPackage.MDDNode>();

            // Terminals are mapped first by ID. A child whose ID was never mapped would make the
            // dictionary lookup throw KeyNotFoundException, and a repeated ID would make Add
            // throw.
            oldToNewNodeDict.Add(initialState.LevelsDescriptor.TerminalONE.Id, this.stateSpace.LevelsDescriptor.TerminalONE);
            oldToNewNodeDict.Add(initialState.LevelsDescriptor.TerminalZERO.Id, this.stateSpace.LevelsDescriptor.TerminalZERO);

            for (int i = 1; i < this.stateSpace.LevelsDescriptor.LevelCount; i++)
            {
                foreach (var node in initialState.NodesOnLevel(i))
                {

                    // A zero node maps to this store's zero node of the same level instead of
                    // being copied.
                    if (node.IsZeroNode)
                    {
                        oldToNewNodeDict.Add(node.Id, this.stateSpace.GetContainer(i).ZeroNode);
                    }
                    else
                    {
                        MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode newNode = this.stateSpace.GetContainer(i).NewNode();
                        for (int j = 0; j < node.EdgeCount; j++)
                        {
                            newNode[j] = oldToNewNodeDict[node[j].Id];
                        }
                        // CheckIn returns the stored equivalent node, so two structurally equal
                        // source nodes map to one node here.
                        newNode = newNode.ContainerNative.CheckIn(newNode);
                        oldToNewNodeDict.Add(node.Id, newNode);
                    }
                }
            }

            // The root is looked up by ID, so it must lie on one of the copied levels.
            this.stateSpace.Root = oldToNewNodeDict[initialState.Root.Id];
        }

        /// <summary>
        /// A null-propagating child lookup: a null node yields null, and otherwise edge idx is
        /// followed on the node's own level.
        /// </summary>
        private static DecDiagPackage.MDDPackage.MDDNode ChildrenIfNotNull(DecDiagPackage.MDDPackage.MDDNode node, int idx, PredicateMDD2K predicate = null)
        {
            if (node == null)
                return null;
            else
                return ChildrenIfNotNull(node, idx, node.LevelNumber, predicate);
        }
        /// <summary>
        /// With a predicate, the child is found through PredicateMDD2K.NextNode at the given level
        /// instead of the plain edge. Forward searches pass the predicate, and backward searches
        /// use plain edges.
        /// </summary>
        private static DecDiagPackage.MDDPackage.MDDNode ChildrenIfNotNull(DecDiagPackage.MDDPackage.MDDNode node, int idx, int level, PredicateMDD2K predicate = null)
        {
            if (node == null) 
                return null;
            else
            {
                if (predicate != null)
                    return predicate.NextNode(node, idx, level);
                else
                    return node[idx];
            }
        }

        /// <summary>
        /// CONSsaturate - Computes all reachable states from initial state and stops if an accepting state in circle is found. 
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected DecDiagPackage.MDDPackage.MDDNode LTLConsSaturate(DecDiagPackage.MDDPackage.MDDNode node,
            DecDiagPackage.MDDPackage.MDDNode constraint, 
            DecDiagPackage.MDDPackage.MDDNode accepting = null, 
            bool reverse = false, bool enableCircleDetection = true)
        {
            // Every call, including cache hits and terminal returns, is counted as a Saturate call
            // and marks the state-discovery phase.
            if (profiler != null)
            {
                this.profiler.PhaseStarted(Phases.StateDiscovery);
                this.profiler.MethodCall(Methods.Saturate);
            }

            // Ha a csomópont terminális 1-es csomópont, akkor nincs más dolgunk mint visszatérni vele.
            if (node.LevelNumber == 0)
                return node;
            else if (constraint != null && constraint.LevelNumber == 0)    // Ha ide ér a végrehajtás úgy tekintjük hogy korlátozás nélkül kell kiszámolni.
                throw new InvalidOperationException("ConsSaturate is not valid on terminal level.");

            // Ha a cache-ben vagyunk megnéztük a korábbi eredményt és azzal térünk vissza.
            DecDiagPackage.MDDPackage.MDDNode cachedResult = consfireCache.GetFromCacheCONSSAT(
                constraint == null ? -1 : constraint.Id, 
                reverse ? -node.Id : node.Id);

            // A hit returns the stored node without rebuilding it, but circle detection still runs
            // on it.
            if (cachedResult != null) 
            {
                if (profiler != null)
                    this.profiler.CacheHit(Caches.Saturate);

                DecDiagPackage.MDDPackage.MDDNode hitCircle;
                // Detection runs on hits because the cache key ignores enableCircleDetection. An
                // entry stored by a detection-free closure in FilterWithReachableStates is
                // therefore still checked when the main search reaches it.
                if (enableCircleDetection && this.DetectCircles(cachedResult, constraint, null, out hitCircle))
                {
                    this.ResultAcceptingStatesInCircle = hitCircle;
                    this.finishedWithCounterExample = true;
                }

                return cachedResult;
            }
            else
            {
                if (profiler != null)
                    this.profiler.CacheMiss(Caches.Saturate);

                // The input node is left untouched, and a new node2 collects the saturated
                // children and then the results of the fired events.
                DecDiagPackage.MDDPackage.MDDNode resultNode = node;
                int actualLevel = resultNode.LevelNumber;

                MDD2KGroup g = groups.GetMDD2KGroup(actualLevel);

                DecDiagPackage.MDDPackage.MDDNode node2 = node.ContainerNative.NewNode();

                // Only local states already confirmed reachable for this level's group are
                // visited, and zero children are left unset in node2.
                foreach (int j in groups.GetAbstractGroup(actualLevel).GloballyReachableStates)
                {

                    // A child is saturated recursively when there is no constraint and the child
                    // lies above level 1, or when the constraint allows local state j; otherwise
                    // it is copied as is. Forward searches get the constraint child from
                    // PredicateConstraint.NextNode, and backward searches follow the constraint's
                    // plain edge.
                    if (!resultNode[j].IsZeroNode)
                    {
                        // Mivel node2 csak j-edik elemében különbözik node-tól ezért csak az j-dik elemét kell kiszámolni
                        if (constraint == null && node2.LevelNumber > 1 || (constraint != null && !this.PredicateConstraint.NextNode(constraint, j, actualLevel).IsZeroNode))
                            node2[j] = LTLConsSaturate(resultNode[j],
                                constraint == null ? null : (reverse ? ChildrenIfNotNull(constraint, j) : PredicateConstraint.NextNode(constraint, j, resultNode.LevelNumber)),
                                ChildrenIfNotNull(accepting, j), reverse, enableCircleDetection);
                        else
                            node2[j] = resultNode[j];

                        // Returning here, before the result is cached, keeps partly saturated
                        // nodes out of consfireCache.
                        if (finishedWithCounterExample)
                        {
                            node2 = node2.ContainerNative.CheckInKill(node2);
                            return node2;
                        }
                    }
                }

                // Events of this level are fired until a full pass changes nothing, so node2 ends
                // up closed under every event whose top level is this one.
                bool changed = true;
                while (changed)
                {
                    changed = false;

                    foreach (Abstract2KEvent e in g.Events)
                    {
                        if (e.Root != null)
                        {
                            changed |= LTLConsSatFire(ref node2, e.Root, constraint, accepting, reverse, enableCircleDetection);

                            if (finishedWithCounterExample)
                            {
                                node2 = node2.ContainerNative.CheckInKill(node2);
                                return node2;
                            }
                        }
                    }
                }

                // The node is checked in before caching so that the cache holds the canonical
                // node. The key uses the input node's ID, not node2's.
                node2 = node2.ContainerNative.CheckInKill(node2);

                // Put the calculated result in the cache for the later usage.
                consfireCache.PutInCacheCONSSAT(constraint == null ? -1 : constraint.Id,
                        reverse ? -node.Id : node.Id, node2);

                DecDiagPackage.MDDPackage.MDDNode tmp;
                // Detection runs on every newly saturated node, so a cycle can be found as soon as
                // any sub-diagram is closed, before the root is finished.
                if (enableCircleDetection && this.DetectCircles(node2, constraint, null, out tmp))
                {
                    this.ResultAcceptingStatesInCircle = tmp;
                    this.finishedWithCounterExample = true;
                }
                
                return node2;
            }
        }

        /// <summary>
        /// LTL model check version of SatFire. Fires given 2K transition to get new states from states described with an MDD.
        /// </summary>
        /// <returns></returns>
        protected bool LTLConsSatFire(ref MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode node,
            DecDiagPackage.MDD2KPackage.MDD2KNode f,
            DecDiagPackage.MDDPackage.MDDNode constraint,
            DecDiagPackage.MDDPackage.MDDNode accepting,
            bool reverse = false, bool enableCircleDetection = true)
        {
            if (profiler != null)
                this.profiler.MethodCall(Methods.SatFire);

            // Firing needs a non-terminal node, and the bare exception that follows rejects a
            // terminal one.
            int actualLevel = node.LevelNumber;

            // Megbízhatósági okokból laza ellenõrzés.
            if (actualLevel < 1)
                throw new Exception();

            MDD2KGroup g = groups.GetMDD2KGroup(actualLevel);

            // The loop repeats until a pass over all of f's pairs adds nothing, because a state
            // added at j may itself act as a source i for the same event.
            bool changed = true;
            int iteration = 0;

            while (changed)
            {
                iteration++;
                changed = false;

                // Pairs are (from, to) local states of f on this level. In reverse mode they are
                // swapped, so states flow from j back to i.
                foreach (var I_J in f.GetAllPossibleTransitions(actualLevel))
                {
                    int i = I_J.I;
                    int j = I_J.J;
                    if (reverse)
                    {
                        i = I_J.J;
                        j = I_J.I;
                    }

                    // Target j is skipped when the constraint forbids it: backward when its plain
                    // edge is zero, forward when the predicate's NextNode is zero.
                    if (constraint != null)
                    {
                        if (reverse && constraint[j].IsZeroNode
                            || !reverse && this.PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode)
                            continue;
                    }

                    // The sub-states under source i are pushed through f's child relation for this
                    // pair and constrained below this level. The accepting child is taken at i.
                    DecDiagPackage.MDDPackage.MDDNode tmp = LTLConsRelProd(node[i], f.GetChildren(actualLevel, i, j),
                        reverse ? ChildrenIfNotNull(constraint, j) : ChildrenIfNotNull(constraint, j, node.LevelNumber, this.PredicateConstraint),

                        ChildrenIfNotNull(accepting, i), reverse, enableCircleDetection);

                    // The union with the existing child determines progress, and reference
                    // inequality with the previous child counts as a change.
                    tmp = this.stateSpace.UnionNodeLocal(node[j], tmp);

                    if (tmp != node[j])
                    {
                        // Local state j is confirmed in the group the first time it is reached, as
                        // CreateInitialState does for state 0.
                        if (!g.GloballyReachableStates.Contains(j))
                            this.groups.Confirm(actualLevel, j);

                        node[j] = tmp;
                       
                        changed = true;
                    }
                    if (finishedWithCounterExample)
                        return iteration > 1;
                }
            }

            // iteration > 1 means the first pass changed the node. For example, if pass 1 adds a
            // state and pass 2 adds none, iteration is 2 and true is returned; a first pass
            // without change returns false, and so does an early counterexample return during the
            // first pass.
            return iteration > 1;
        }

        /// <summary>
        /// LTL model checking version of RelProd.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        protected MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode LTLConsRelProd(DecDiagPackage.MDDPackage.MDDNode node,
                                                                    DecDiagPackage.MDD2KPackage.MDD2KNode f,
                                                                    DecDiagPackage.MDDPackage.MDDNode constraint,
                                                                    DecDiagPackage.MDDPackage.MDDNode accepting,
                                                                    bool reverse, bool enableCircleDetection)
        {
            if (profiler != null)
                this.profiler.MethodCall(Methods.SatRecFire);

            // This flag is set when the level-1 relation is taken from the constraint. The
            // constraint check on targets is then skipped, because the relation already came from
            // it.
            bool terminalPassed = false;
            int actualLevel = node.LevelNumber;

            // Ha elértünk a 2K-MDD gyökeréhez akkor visszatérünk azzal a d(s,t) gráffal
            // ami megegyezik az s és t terminális csomópontokkal mind false false kivéve t-nél amely true.
            // Itt nem baj hogy ez nem hat vissza rajtunk. Viszont a fenti CONSSAT függvényben gondosan
            // figyelnünk kell azokra a modellekre ahol két terminális csomópont lesz.
            // Annak érdekében hogy egyszerûbb algoritmussal lehessen ellenõrizni.
            if (actualLevel == 1 && !reverse && f != null && !f.IsZeroNode)
            {
                // On level 1 in forward mode, the constraint node must be a hybrid node whose
                // Extra holds a 2K-MDD. That replaces f, so the automaton-level step follows the
                // relation carried by the constraint rather than the event's own relation.
                HybridMDDNode<DecDiagPackage.MDD2KPackage.MDD2KNode> node2 = constraint as HybridMDDNode<DecDiagPackage.MDD2KPackage.MDD2KNode>;
                if (node2 == null)
                    throw new Exception("First level node in constraint was not a hybrid node.");
                
                f = node2.Extra;
                terminalPassed = true;
            }

            
            // A terminal relation either blocks, giving the zero node of the container below
            // node's level, or passes node through unchanged. A non-zero terminal other than the
            // 2K-MDD terminal ONE is rejected.
            if (f.LevelNumber == 0)
            {
                if (f.IsZeroNode)
                    return node.ContainerNative.LowerContainer.ZeroNode;
                else
                {
                    if (!object.ReferenceEquals(this.groups.Mdd2K.LevelsDescriptorNative.TerminalONE, f))
                        throw new Exception("Error with 2K-MDD terminal nodes.");
                    return node;
                }
            }
            else if (node.LevelNumber == 0)
                return node;
            
            // The key holds the constraint ID (-1 if none), the node ID and f's ID, which is
            // negated for reverse. For example, constraint 12, node 40 and f 7 in backward mode
            // give (12, 40, -7).
            DecDiagPackage.MDDPackage.MDDNode cacheRes = consfireCache.GetFromCacheCONSRELPROD(constraint == null ? -1 : constraint.Id,
                node.Id, reverse ? -f.Id : f.Id);
            
            if (cacheRes != null)
            {
                if (profiler != null)
                    this.profiler.CacheHit(Caches.SatRecFire);
                return cacheRes;
            }
            else
            {
                if (profiler != null)
                    this.profiler.CacheMiss(Caches.SatRecFire);

                MDD2KGroup g = groups.GetMDD2KGroup(actualLevel);

                // The image on this level is collected in a fresh node, with one child per reached
                // target j.
                DecDiagPackage.MDDPackage.MDDNode localRes = this.stateSpace.NewNode(actualLevel);

                foreach (var I_J in f.GetAllPossibleTransitions(actualLevel))
                {
                    int i = I_J.I;
                    int j = I_J.J;
                    if (reverse)
                    {
                        i = I_J.J;
                        j = I_J.I;
                    }

                    // Dinamikusan hozzáadott átmenetek csak a stabil verzióba jelennek meg. 
                    // Ha ez egy dinamikus verziójú grupp akkor lehet szükség arra hogy ilyen átmenetek is megjelenjenek.
                    if (f.GetChildren(actualLevel, I_J.I, I_J.J).IsZeroNode)
                        throw new Exception("Ilyen csomópontot nem szabadna visszakapni.");

                    // terminalPassed is only ever set on level 1, so above that level the
                    // constraint still filters the targets.
                    if (constraint != null && !terminalPassed)
                    {
                        if (reverse && constraint[j].IsZeroNode
                            || !reverse && this.PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode)
                            continue;
                    }

                    DecDiagPackage.MDDPackage.MDDNode tmp = this.LTLConsRelProd(node[i],
                        f.GetChildren(actualLevel, I_J.I, I_J.J),
                        reverse ? ChildrenIfNotNull(constraint, j) : ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint),
                        ChildrenIfNotNull(accepting, i), reverse, enableCircleDetection);
                    // Images of different pairs that lead to the same target j are merged by
                    // union, and a change is detected by reference as in LTLConsSatFire.
                    tmp = this.stateSpace.UnionNodeLocal(localRes[j], tmp);

                    if (tmp != localRes[j])
                    {
                        if (!g.GloballyReachableStates.Contains(j))
                        {
                            this.groups.Confirm(actualLevel, j);
                        }

                        localRes[j] = tmp;
                    }
                    // Returning on a counterexample skips both the saturation and the caching of
                    // the partial image.
                    if(finishedWithCounterExample)
                    {
                        localRes = localRes.ContainerNative.CheckInKill(localRes);
                        return localRes;
                    }
                }
                localRes = localRes.ContainerNative.CheckInKill(localRes);
                // The image is saturated under the same constraint before caching, so each
                // relational product returns a set closed under the lower events. This is where
                // LTLConsRelProd and LTLConsSaturate recurse into each other.
                localRes = LTLConsSaturate(localRes, constraint, accepting, reverse, enableCircleDetection);

                consfireCache.PutInCacheCONSRELPROD(constraint == null ? -1 : constraint.Id,
                    node.Id, reverse ? -f.Id : f.Id, localRes);

                return localRes;
            }
        }

        /// <summary>
        /// Looks for a cycle through accepting states within states, all on one level. It returns
        /// true and the surviving accepting states when the filtering settles. It returns false
        /// with null when the level's group has no events, when no accepting state is present, or
        /// when a filter empties its set.
        /// </summary>
        private bool DetectCircles(DecDiagPackage.MDDPackage.MDDNode states, 
            DecDiagPackage.MDDPackage.MDDNode constraint, 
            DecDiagPackage.MDDPackage.MDDNode acceptingStates,
            out DecDiagPackage.MDDPackage.MDDNode acceptingStatesInCircle)
        {
            if (this.profiler != null)
            {
                this.profiler.MethodCall(Methods.DetectCircles);
                this.profiler.PhaseStarted(Phases.CircleDetection);
            }

            // if no 2k transition on this level it makes no sense to detect circles here
            if (this.groups.GetMDD2KGroup(states.LevelNumber).Events.Count == 0)
            {
                acceptingStatesInCircle = null;
                if (this.profiler != null)
                    this.profiler.PhaseEnded(Phases.CircleDetection);
                return false;
            }

            // GenerateFinalStates never returns null; an empty accepting subset is caught by the
            // solution count.
            DecDiagPackage.MDDPackage.MDDNode sFinalStates = this.GenerateFinalStates(states);

            // if no accepting state reached in states makes no sense to detect circles
            if (sFinalStates == null || sFinalStates.SolutionCount == 0)
            {
                acceptingStatesInCircle = null;
                if (this.profiler != null)
                    this.profiler.PhaseEnded(Phases.CircleDetection);
                return false;
            }

            // Targets are the one-step successors of states under this level's events. Sources are
            // the one-step predecessors of those targets, and states is passed as the constraint
            // so that the predecessors stay inside it.
            DecDiagPackage.MDDPackage.MDDNode sTargetStates = this.GenerateTargetStates(states, constraint);
            DecDiagPackage.MDDPackage.MDDNode sSourceStates = this.GenerateSourceStates(sTargetStates, states);

            // Counts the filter applications across all rounds; the profiler receives the total.
            int passes = 0;
            // Alternating filters
            DetectionState current = DetectionState.Pending;
            // Each round narrows three sets in turn: sources to those reachable from accepting
            // states, targets to the direct successors of the remaining sources, and accepting
            // states to those reachable from the remaining targets. The loop keeps going while a
            // filter returns Pending.
            while (current == DetectionState.Pending || ((passes < 3 && current != DetectionState.NoCircle)))
            {
                current = FilterWithReachableStates(ref sSourceStates, sFinalStates, constraint);
                passes++;
                // NoCircle stops the loop at once, while Circle is accepted only after at least
                // three passes, so that every set has been filtered once. For example, Circle at
                // pass 1 continues, Pending at pass 2 continues, and Circle at pass 3 breaks with
                // a cycle.
                if (current != DetectionState.Pending && (passes >= 3 || current == DetectionState.NoCircle))
                    break;

                current = FilterSingleStep(ref sTargetStates, sSourceStates, constraint);
                passes++;
                if (current != DetectionState.Pending && (passes >= 3 || current == DetectionState.NoCircle))
                    break;

                current = FilterWithReachableStates(ref sFinalStates, sTargetStates, constraint);
                passes++;
                if (current != DetectionState.Pending && (passes >= 3 || current == DetectionState.NoCircle))
                    break;
            }

            if (this.profiler != null)
                this.profiler.CircleDetPasses(passes);

            // Only the last filter's verdict decides, and the surviving accepting states are
            // returned as the witness.
            if (current == DetectionState.Circle)
            {
                acceptingStatesInCircle = sFinalStates;

                if (this.profiler != null)
                    this.profiler.PhaseEnded(Phases.CircleDetection);

                return true;
            }
            else
            {
                acceptingStatesInCircle = null;
                if (this.profiler != null)
                    this.profiler.PhaseEnded(Phases.CircleDetection);

                return false;
            }
        }

        /// <summary>
        /// The outcome of one filter pass: the set is now empty, unchanged, or smaller but not
        /// empty.
        /// </summary>
        private enum DetectionState
        {
            Pending,
            NoCircle,
            Circle
        }

        /// <summary>
        /// Wraps CopyIfFinal so callers always get a node, using a new empty node on the same level
        /// instead of null.
        /// </summary>
        private MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode GenerateFinalStates(
            MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode states)
        {
            MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode res = CopyIfFinal(states);
            if (res == null)
                return stateSpace.NewNode(states.LevelNumber);
            else
                return res;
        }

        /// <summary>
        /// Recursively copies source, keeping only the paths whose level-1 index is an accepting
        /// automaton state; it returns null if none remain, so parents drop that edge. For example,
        /// a level-1 node with non-zero edges 0, 2 and 5 and accepting IDs {2} yields a node with
        /// only edge 2 to ONE; with {7} it yields null.
        /// </summary>
        private MDDNode CopyIfFinal(MDDNode source)
        {
            if (this.finalCache.ContainsKey(source.Id))
            {
                if (this.profiler != null)
                    this.profiler.CacheHit(Caches.FinalStates);

                return finalCache[source.Id];
            }
            else
            {
                if (this.profiler != null)
                    this.profiler.CacheMiss(Caches.FinalStates);

                MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode result = stateSpace.NewNode(source.LevelNumber);

                var levelDesc = this.stateSpace.LevelsDescriptor;

                if (source.LevelNumber == 1)
                {
                    bool hasOne = false;
                    // Edges are scanned up to the larger of the level's declared count and the
                    // node's own count, and null or zero children are skipped.
                    for (int j = 0; j < Math.Max(levelDesc.GetEdgeCount(1), source.EdgeCount); j++)
                    {
                        if (source[j] != null && !source[j].IsZeroNode)
                        {
                            if (this.acceptingStates.Contains(j))
                            {
                                hasOne = true;
                                result[j] = levelDesc.TerminalONE;
                            }
                        }
                    }

                    if (hasOne)
                    {
                        result = stateSpace.CheckInKill(1, result);
                    }
                    else
                    {
                        result = null;
                    }
                }
                else
                {
                    int lev = source.LevelNumber;
                    bool hasOne = false;
                    for (int j = 0; j < Math.Max(levelDesc.GetEdgeCount(lev), source.EdgeCount); j++)
                    {
                        if (source[j] != null && !source[j].IsZeroNode)
                        {
                            // The memoized recursion keeps shared sub-diagrams from being
                            // processed more than once.
                            MDDNode tmp = CopyIfFinal(source[j]);
                            if (tmp != null)
                            {
                                hasOne = true;
                                result[j] = tmp;
                            }
                        }
                    }
                    if (hasOne)
                    {
                        result = stateSpace.CheckInKill(lev, result);
                    }
                    else
                        result = null;
                }

                // Null results are stored as well, so sub-diagrams without accepting states are
                // not scanned again.
                this.finalCache.Add(source.Id, result);

                return result;
            }
        }

        /// <summary>
        /// Narrows target to the states reachable from filter. filter is saturated under constraint
        /// with circle detection off, so the closure cannot start another DetectCircles, and the
        /// closure is then intersected with target.
        /// </summary>
        private DetectionState FilterWithReachableStates(ref MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode target,
                                                                                MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode filter,
                                                                                MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode constraint)
        {
            MDDNode closure = LTLConsSaturate(filter, constraint, null, false, false);
            MDDNode intersect = this.StateSpace.IntersectNodeLocal(closure, target);

            // target is replaced in every case. The verdict comes from whether the intersection is
            // empty or equal to the old target.
            if (intersect.SolutionCount == 0)
            {
                target = intersect;
                return DetectionState.NoCircle;
            }
            else if (intersect.Equals(target))
            {
                target = intersect;
                return DetectionState.Circle;
            }
            else
            {
                target = intersect;
                return DetectionState.Pending;
            }
        }

        /// <summary>
        /// The same narrowing with a single step instead of the full closure: target keeps only the
        /// direct successors of filter under this level's events.
        /// </summary>
        private DetectionState FilterSingleStep(ref MDDNode target, MDDNode filter, MDDNode constraint)
        {
            MDDNode step = GenerateTargetStates(filter, constraint);
            MDDNode intersect = this.StateSpace.IntersectNodeLocal(step, target);

            if (intersect.SolutionCount == 0)
            {
                target = intersect;
                return DetectionState.NoCircle;
            }
            else if (intersect.Equals(target))
            {
                target = intersect;
                return DetectionState.Circle;
            }
            else
            {
                target = intersect;
                return DetectionState.Pending;
            }
        }

        /// <summary>
        /// Forward image of states under one firing of each event rooted at states' level, with the
        /// predicate constraint deciding which targets j are allowed. The union over all events and
        /// pairs is checked in and returned.
        /// </summary>
        private DecDiagPackage.MDDPackage.MDDNode GenerateTargetStates(DecDiagPackage.MDDPackage.MDDNode states, DecDiagPackage.MDDPackage.MDDNode constraint)
        {
            DecDiagPackage.MDDPackage.MDDNode resultNode = states;
            int actLevel = resultNode.LevelNumber;

            MDD2KGroup g = groups.GetMDD2KGroup(actLevel);

            DecDiagPackage.MDDPackage.MDDNode node2 = this.stateSpace.NewNode(actLevel);

            foreach (Abstract2KEvent e in g.Events)
            {
                if (e.Root != null)
                {
                    DecDiagPackage.MDD2KPackage.MDD2KNode f = e.Root;
                    foreach (var I_J in f.GetAllPossibleTransitions(resultNode.LevelNumber))
                    {
                        int i = I_J.I;
                        int j = I_J.J;
                        if (constraint == null || !this.PredicateConstraint.NextNode(constraint, j, resultNode.LevelNumber).IsZeroNode)
                        {
                            // Sub-results come from LTLSingleStep with detection off. Below this
                            // level, that helper calls LTLConsRelProd, which saturates what it
                            // returns.
                            DecDiagPackage.MDDPackage.MDDNode tmp = LTLSingleStep(resultNode[i], f.GetChildren(actLevel, I_J.I, I_J.J), 
                                ChildrenIfNotNull(constraint, j, resultNode.LevelNumber, PredicateConstraint), 
                                null, false, false);

                            node2[j] = this.stateSpace.UnionNodeLocal(node2[j], tmp);
                        }
                    }
                }
            }
            return this.StateSpace.CheckInKill(actLevel, node2);
        }
        /// <summary>
        /// Backward image: pairs are read as (J, I), so the result holds predecessors. constraint
        /// here is a set of states read through plain edges; DetectCircles passes the examined
        /// states so that the predecessors stay inside them.
        /// </summary>
        private DecDiagPackage.MDDPackage.MDDNode GenerateSourceStates(DecDiagPackage.MDDPackage.MDDNode states, DecDiagPackage.MDDPackage.MDDNode constraint)
        {
            DecDiagPackage.MDDPackage.MDDNode resultNode = states;
            int actLevel = resultNode.LevelNumber;

            MDD2KGroup g = groups.GetMDD2KGroup(actLevel);

            DecDiagPackage.MDDPackage.MDDNode node2 = this.stateSpace.NewNode(actLevel);

            foreach (Abstract2KEvent e in g.Events)
            {
                if (e.Root != null)
                {
                    DecDiagPackage.MDD2KPackage.MDD2KNode f = e.Root;
                    foreach (var I_J in f.GetAllPossibleTransitions(resultNode.LevelNumber))
                    {
                        int i = I_J.J;
                        int j = I_J.I;
                        // Predecessor j is kept only when the constraint has a non-zero edge for
                        // it.
                        if (constraint == null || !constraint[j].IsZeroNode)
                        {
                            DecDiagPackage.MDDPackage.MDDNode tmp = LTLSingleStep(resultNode[i], f.GetChildren(actLevel, I_J.I, I_J.J),
                                ChildrenIfNotNull(constraint, j),
                                null, true, false);

                            node2[j] = this.stateSpace.UnionNodeLocal(node2[j], tmp);
                        }
                    }
                }
            }
            return this.StateSpace.CheckInKill(actLevel, node2);
        }

        /// <summary>
        /// LTL model checking version of RelProd.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        protected MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode LTLSingleStep(DecDiagPackage.MDDPackage.MDDNode node,
                                                                    DecDiagPackage.MDD2KPackage.MDD2KNode f,
                                                                    DecDiagPackage.MDDPackage.MDDNode constraint,
                                                                    DecDiagPackage.MDDPackage.MDDNode accepting,
                                                                    bool reverse, bool enableCircleDetection)
        {
            // Mirrors LTLConsRelProd at its top level but does not saturate its own result, and it
            // keeps its own cache.
            if (profiler != null)
                this.profiler.MethodCall(Methods.SatRecFire);

            // Ha elértünk a 2K-MDD gyökeréhez akkor visszatérünk azzal a d(s,t) gráffal
            // ami megegyezik az s és t terminális csomópontokkal mind false false kivéve t-nél amely true.
            // Itt nem baj hogy ez nem hat vissza rajtunk. Viszont a fenti CONSSAT függvényben gondosan
            // figyelnünk kell azokra a modellekre ahol két terminális csomópont lesz.
            // Annak érdekében hogy egyszerûbb algoritmussal lehessen ellenõrizni.
            int actalLevel = node.LevelNumber;
            if (f.LevelNumber == 0)
            {
                if (f.IsZeroNode)
                    return node.ContainerNative.LowerContainer.ZeroNode;
                else
                {
                    if (!object.ReferenceEquals(this.groups.Mdd2K.LevelsDescriptorNative.TerminalONE, f))
                        throw new Exception("Error with 2K-MDD terminal nodes.");
                    return node;
                }
            }
            else if (node.LevelNumber == 0)
                return node;

            DecDiagPackage.MDDPackage.MDDNode cacheRes;
            // Only a non-null stored entry counts as a hit.
            if (this.singleStepCache.TryGetValue(new Tuple<int,int,int>(constraint == null ? -1 : constraint.Id,
                node.Id, reverse ? -f.Id : f.Id), out cacheRes))
            {
                if (cacheRes != null)
                {
                    if (profiler != null)
                        this.profiler.CacheHit(Caches.SingleStep);
                    return cacheRes;
                }
            }

            if (profiler != null)
                this.profiler.CacheMiss(Caches.SingleStep);

            MDD2KGroup g = groups.GetMDD2KGroup(actalLevel);

            DecDiagPackage.MDDPackage.MDDNode localRes = this.stateSpace.NewNode(actalLevel);

            // Pairs are swapped in reverse mode, and the relation child is still looked up with
            // the unswapped pair.
            foreach (var I_J in f.GetAllPossibleTransitions(actalLevel))
            {
                int i = I_J.I;
                int j = I_J.J;
                if (reverse)
                {
                    i = I_J.J;
                    j = I_J.I;
                }

                // Dinamikusan hozzáadott átmenetek csak a stabil verzióba jelennek meg. 
                // Ha ez egy dinamikus verziójú grupp akkor lehet szükség arra hogy ilyen átmenetek is megjelenjenek.
                if (f.GetChildren(actalLevel, I_J.I, I_J.J).IsZeroNode)
                    throw new Exception("Ilyen csomópontot nem szabadna visszakapni.");

                if (constraint != null)
                {
                    if (reverse && constraint[j].IsZeroNode
                        || !reverse && this.PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode)
                        continue;
                }

                // Children below this level are computed by LTLConsRelProd, so only this level's
                // transition is a single step and the sub-results are saturated.
                DecDiagPackage.MDDPackage.MDDNode tmp = LTLConsRelProd(node[i],
                    f.GetChildren(actalLevel, I_J.I, I_J.J),
                    reverse ? ChildrenIfNotNull(constraint, j) : ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint),
                    ChildrenIfNotNull(accepting, i),
                    reverse, enableCircleDetection);
                tmp = this.stateSpace.UnionNodeLocal(localRes[j], tmp);

                if (tmp != localRes[j])
                {
                    if (!g.GloballyReachableStates.Contains(j))
                    {
                        this.groups.Confirm(actalLevel, j);
                    }
                    localRes[j] = tmp;
                }
                // An early return on a counterexample skips caching, so an incomplete image is
                // never stored.
                if (finishedWithCounterExample)
                {
                    localRes = localRes.ContainerNative.CheckInKill(localRes);
                    return localRes;
                }
            }
            localRes = localRes.ContainerNative.CheckInKill(localRes);

            // The key repeats the lookup triple, so later calls with the same constraint, node and
            // direction reuse this node.
            this.singleStepCache.Add(new Tuple<int, int, int>(constraint == null ? -1 : constraint.Id,
                node.Id, reverse ? -f.Id : f.Id), localRes);

            return localRes;
        }

        #endregion
    }
}
