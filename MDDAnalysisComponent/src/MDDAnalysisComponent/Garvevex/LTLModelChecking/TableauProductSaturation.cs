using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LtlChecker.Automata;
using LtlChecker.Expressions;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Tracer;
using MDDAnalysisComponent.Tracer.Entries;
using MDDAnalysisComponent.Tracer.Entries.Ltl;
using MDDAnalysisComponent.Tracer.Entries.Saturation;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;
using PetriNetBase;
using Transition = LtlChecker.Automata.Transition;
using Node = LtlChecker.Expressions.Node;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    public class TableauProductSaturation : IProductSaturation
    {
        #region properties
        
        /// <summary>
        /// Written by the worker thread when LtlModelChecking catches an exception, and read by Run
        /// after Join to rethrow it wrapped on the calling thread; volatile because two threads
        /// touch it.
        /// </summary>
        private volatile Exception exception = null;
        public Profiler profiler;
        public Tracer.Tracer tracer;
        /// <summary>
        /// Optional; when present, Initialize is marshalled onto its thread through Invoke,
        /// per-level progress is reported through InitJob and UpdateJob, and its Skip flag is
        /// polled by every recursive step to abort.
        /// </summary>
        private SaturationProgress progressWindow = null;
        private Automaton automaton;
        /// <summary>
        /// IDs of the automaton states in the first acceptance set; CopyIfFinal tests level-1 edge
        /// indices against it, since a level-1 edge index is an automaton state ID.
        /// </summary>
        private HashSet<int> acceptingStates;
        private MDD2KGroups groups;
        protected LevelsDescriptor<MDDNode, MDDFactory> mddLd;
        protected MDD stateSpace;
        protected bool generationFinished;
        protected bool initialized;
        protected PetriNet petriNet;
        /// <summary>
        /// Per-level caches for saturation and relational-product results, sized by group count in
        /// Initialize and cleared at the start of each LtlModelChecking run.
        /// </summary>
        private LevelConsSatCache consfireCache;
        /// <summary>
        /// Set by LTLConsSaturate once DetectCircles reports a cycle; after that every saturation,
        /// fire, product and single-step routine checks in its partial node and returns at once, so
        /// diagrams built afterwards are incomplete.
        /// </summary>
        private bool finishedWithCounterExample;
        /// <summary>
        /// When true, DetectCircles delegates to DetectCirclesBenchmark, which evaluates every
        /// emptiness test before deciding so the profiler can record which shortcuts would have
        /// applied.
        /// </summary>
        private bool filterBenchmarkMode=false;
        /// <summary>
        /// When true, LtlModelChecking saturates with circle detection switched off, so only the
        /// product state space is generated and no counterexample can be found.
        /// </summary>
        private bool ssg=false;
        protected LevelDecompositionMode levelDecomposition = LevelDecompositionMode.Unknown;
        /// <summary>
        /// Abstraction depth for circle detection: a value above 0 prunes candidates by local SCCs,
        /// 0 or less treats all local states of the level as one candidate, and
        /// GetTransitionCircles rejects values above 1.
        /// </summary>
        private int k = 1;
        private static int circledet;
        private static int totalpasses;

        public Profiler Profiler
        {
        get { return profiler; }
            set { profiler = value; }
        }

        public Tracer.Tracer Tracer
        {
            get { return tracer; }
            set { tracer = value; }
        }

        public int K
        {
            get { return k; }
            set { k = value; }
        }

        public bool FilterBenchmarkMode
        {
            get { return filterBenchmarkMode; }
            set { filterBenchmarkMode = value; }
        }

        public bool SSG
        {
            get { return ssg; }
            set { ssg = value; }
        }

        /// <summary>
        /// True until a cycle has been found; it is also true when no run has happened or when a
        /// run was aborted through Skip.
        /// </summary>
        public bool VerificationPassed
        {
            get { return !finishedWithCounterExample; }
        }

        /// <summary>
        /// Product constraint built from the automaton in Initialize; saturation and firing only
        /// keep local states whose NextNode step along this diagram is non-zero.
        /// </summary>
        public PredicateMDD PredicateConstraint { get; private set; }

        public MDDNode PredicateConstraintRoot
        {
            get { return PredicateConstraint.Mdd.Root; }
        }

        public LevelDecompositionMode LevelDecompositionMode
        {
            get { return levelDecomposition; }
            set { levelDecomposition = value; }
        }

        /// <summary>
        /// Number of paths to the terminal one in the current root; valid only after Initialize has
        /// created stateSpace.
        /// </summary>
        public long StateCount { get { return stateSpace.Root.SolutionCount; } }

        public MDD StateSpace { get { return stateSpace; } }

        /// <summary>
        /// Projection of the whole state space onto paths whose automaton state is accepting; null
        /// when no such path exists, and cached per root id through finalCache.
        /// </summary>
        public MDDNode AcceptingStates { get { return CopyIfFinal(StateSpace.Root); } }

        /// <summary>
        /// Evaluates AcceptingStates twice; the second call is answered from finalCache.
        /// </summary>
        public long AcceptingStateCount { get { return AcceptingStates == null ? 0 : AcceptingStates.SolutionCount; } }

        public MDD2KGroups Groups { get { return groups; } }

        public List<List<PlaceNode>> Leveling
        {
            get { return leveling; }
            set { leveling = value; }
        }

        /// <summary>
        /// Memo for CopyIfFinal keyed by source node id, including null entries for nodes with no
        /// accepting path; ids are only meaningful within this instance's state space.
        /// </summary>
        private IDictionary<int, MDDNode> finalCache = new Dictionary<int, MDDNode>();

        /// <summary>
        /// Memo for LTLSingleStep keyed by (constraint id or -1, node id, transition id negated for
        /// reverse), so forward and backward steps of the same transition never share an entry.
        /// </summary>
        private Dictionary<Tuple<int, int, int>, MDDNode> singleStepCache = new Dictionary<Tuple<int, int, int>, MDDNode>();

        /// <summary>
        /// May be preset through Leveling before the first run; Initialize hands it to the groups
        /// and stores back the leveling that CreateGroups produced.
        /// </summary>
        protected List<List<PlaceNode>> leveling;

        #endregion construcor

        /// <summary>
        /// Only stores its arguments; all diagram setup is deferred to Initialize, which runs on
        /// the first Run or LtlModelChecking call.
        /// </summary>
        public TableauProductSaturation(PetriNet pn, Automaton automaton, SaturationProgress progressWindow = null)
        {
            this.petriNet = pn;
            this.automaton = automaton;
            this.progressWindow = progressWindow;
        }

        #region Initialization

        /// <summary>
        /// Builds everything the run needs in a fixed order: compile the automaton's atomic
        /// propositions against the net's places, build the group structure, create a levels
        /// descriptor with one level per group, then initial 2K-MDDs, events, the predicate
        /// constraint and the caches. CreateGroups must run before the levels descriptor is made
        /// because GroupCount is only known afterwards.
        /// </summary>
        private void Initialize()
        {
            // Single-use guard; Run and LtlModelChecking check the initialized flag before
            // calling, while dg calls this directly.
            if (initialized) throw new InvalidOperationException("The object is already initialized.");

            petriNet.ResetNet();

            var states = new List<IPredicateStatesDescriptor>();

            // Coloured nets compile propositions against coloured places and use the coloured
            // group factory; otherwise uncoloured places and groups are used, but both paths wrap
            // the groups in MDD2KLTLGroups together with the automaton.
            if (petriNet.GetNetType().HasColouredNode)
            {
                foreach (AtomicProposition p in automaton.Alphabet)
                    p.CompileColoured(petriNet.GetColouredPlaces());
                // The singleton factory both creates the groups and is then assigned to them as
                // their Factory.
                MDD2KColouredGroups colouredGroups = MDD2KColouredDJSaturationFactory.GetSingletonInstance().CreateGroups();
                colouredGroups.Factory = MDD2KColouredDJSaturationFactory.GetSingletonInstance();
                groups = new MDD2KLTLGroups<MDD2KColouredGroups, Coloured2KEvent>(colouredGroups, automaton, states);
            }
            else
            {
                foreach (AtomicProposition p in automaton.Alphabet)
                    p.Compile(petriNet.GetPlaces());
                groups = new MDD2KLTLGroups<MDD2KUnColouredGroups, UnColoured2KEvent>(new MDD2KUnColouredGroups(null), automaton, states);
            }

            // Round trip: a preset leveling is passed in, and the leveling actually used by
            // CreateGroups is read back into the field.
            groups.Leveling = leveling;
            groups.CreateGroups(petriNet, levelDecomposition);
            leveling = groups.Leveling;
            // The levels descriptor is sized by group count and shared with the groups, the
            // state-space MDD and every node created later.
            mddLd = new LevelsDescriptor<MDDNode, MDDFactory>(groups.GroupCount);

            groups.LevelDescriptor = mddLd;

            stateSpace = new MDD(mddLd);
            groups.InitialMDD2Ks(mddLd); //kezdeti 2kmdd készítése
            groups.CreateEvents();

            // The same states list given to the LTL groups is given to the predicate constraint,
            // so both see the same state descriptors.
            PredicateConstraint = new PredicateMDD(automaton, states);
            
            acceptingStates = new HashSet<int>();
            // Only AcceptanceSets[0] is read; states that appear only in other acceptance sets are
            // not treated as accepting.
            foreach (State state in automaton.AcceptanceSets[0])
                acceptingStates.Add(state.ID);

            initialized = true;

            // Created after the flag is set; it is sized by group count, which is known only after
            // CreateGroups.
            consfireCache = new LevelConsSatCache(groups.GroupCount);
        }

        #endregion

        /// <summary>
        /// Returns the wall-clock time of the checking thread only, because the clock starts after
        /// any initialization; failures inside the thread come back as an exception wrapping the
        /// original.
        /// </summary>
        public TimeSpan Run()
        {
            // Cleared first so that an exception left over from an earlier run is not rethrown.
            exception = null;
            if (!initialized)
            {
                if (progressWindow == null)
                    Initialize();
                else
                    progressWindow.Invoke(new MethodInvoker(() => { Initialize(); }));
            }

            // Drops nodes left from a previous run before starting a new one, without killing
            // them.
            stateSpace.ClearNodesWithoutKilling();
            DateTime then = DateTime.Now;
            // The worker gets a 32 MiB stack (33554432 = 32 × 1024 × 1024) because saturation,
            // firing and relational product recurse into each other once per level and per newly
            // found state.
            Thread t1 = new Thread(LtlModelChecking, 33554432);
            t1.Priority = ThreadPriority.AboveNormal;
            t1.Name = "LTL model checking";
            // Single-threaded apartment so that the worker can use the progress window's Windows
            // Forms objects.
            t1.SetApartmentState(ApartmentState.STA);
            Console.WriteLine("LTL checking started.");
            t1.Start();
            // Blocks the caller until checking ends; the worker stores any exception instead of
            // throwing, so Join returns normally.
            t1.Join();
            if (exception != null)
                throw new Exception("An exception occured running the algorithm.", exception);
            return (DateTime.Now - then);
        }

        /// <summary>
        /// Running the algorithm
        /// </summary>
        public void LtlModelChecking()
        {
            // Null initial state makes the overload below build the initial product state from the
            // net's initial marking.
            LtlModelChecking(null);
        }

        /// <summary>
        /// Running the algorithm
        /// </summary>
        public void LtlModelChecking(MDD initialState)
        {
            // Exceptions are caught and stored in the exception field so that Run can rethrow them
            // on its own thread; a direct caller does not see them thrown.
            try
            {
                if (!initialized)
                {
                    if (progressWindow == null)
                        Initialize();
                    else
                        progressWindow.Invoke(new MethodInvoker(() => { Initialize(); }));
                }

                // Progress is reported per level, so the job size is the group count.
                if (progressWindow != null)
                    progressWindow.InitJob(groups.GroupCount);

                // A supplied initial state is copied into this instance's own state space, which
                // replaces stateSpace, before its nodes are maintained.
                if (initialState == null) CreateInitialState();
                else
                {
                    CopyInitialState(initialState);
                    stateSpace.MaintainNodes();
                }

                if (tracer != null)
                {
                    tracer.AddData(new MDDNodeData("Predicate constraint", PredicateConstraint.Mdd.Root));
                    tracer.AddData(new MDDNodeData("Initial state", StateSpace.Root));
                }

                // Both cache sets are cleared before saturation so that results keyed by node ids
                // from an earlier run are not reused.
                stateSpace.ClearCaches();
                consfireCache.ClearCaches();
                // Forward saturation of the whole product under the predicate constraint; circle
                // detection runs inside it unless SSG is set, and its result becomes the new root
                // even when it ends early on a cycle or an abort.
                stateSpace.Root = LTLConsSaturate(stateSpace.Root, PredicateConstraintRoot, false, !ssg);
                // Set even when saturation stopped early, so it only means the run returned.
                generationFinished = true;
                if (profiler != null)
                    profiler.Stop();
                if (tracer != null)
                {
                    tracer.AddData(new Data() {Name = "Result", Text = finishedWithCounterExample ? "Verification failed." : "Verification successful."});
                    tracer.AddData(new MDDNodeData("Counterexample", ResultAcceptingStatesInCircle));
                }
                if (progressWindow != null && progressWindow.Skip)
                    Console.WriteLine("Verification aborted.");
                else if (finishedWithCounterExample)
                    Console.WriteLine("Verification failed. The accepting states in the counter example are saved in 'counterexamples.png'.");
                else
                    Console.WriteLine("Verification is successful. The model satisfies the specification!");
            }
            catch (Exception e)
            {
                exception = e;
            }

            // A run that was aborted or failed marks the profiler's measurements as invalid.
            if (((progressWindow != null && progressWindow.Skip) || (exception != null)) && profiler != null)
                profiler.Invalid = true;
        }

        /// <summary>
        /// Création de l'état initial (en fait, la fonction de transition utilisée prend en entrée un MDD).
        /// </summary>
        protected void CreateInitialState() //initial markingtól saját initial markingot csinál
        {
            // Builds a single-path diagram for the initial product state: every net level sits in
            // its local state 0, and level 1 holds the automaton states compatible with the
            // propositions true at that marking. Levels 2 to TopGroupNumber are the net levels
            // here; local state 0 is confirmed as globally reachable if it is not already known.
            stateSpace.ClearNodesWithoutKilling();

            // Each level-1 edge that is kept points to the terminal one.
            MDDNode node = stateSpace.LevelsDescriptor.TerminalONE;
            
            List<AtomicProposition> literals = new List<AtomicProposition>();
            for (int i = 2; i <= groups.TopGroupNumber; i++)
            {
                if (!groups.GetAbstractGroup(i).GloballyReachableStates.Contains(0))
                    groups.Confirm(i, 0);

                // Collects the propositions valid in local state 0 of every net level; they decide
                // which automaton states the initial marking enables.
                literals.AddRange(((IPredicateStatesDescriptor)groups.GetAbstractGroup(i).StatesDescriptor).GetValidPropositions(0));
            }

            // Level-1 node whose edge index is an automaton state ID.
            MDDNode newNode = stateSpace.NewNode(1);
            List<Transition> initial = new List<Transition>();
            foreach (State state in automaton.InitialStates)
                foreach (Transition transition in state.Outgoing)
                    initial.Add(transition);

            // A successor of an initial automaton state is kept only if every positive proposition
            // on the transition label is among the collected literals and no negated proposition
            // is. For example, with targets 3 labelled p and 5 labelled not p, and p true at
            // marking 0, only edge 3 is set. A negation whose argument is not an atomic
            // proposition never excludes a target, since Contains then looks for null.
            foreach (Transition transition in initial)
            {
                bool include = true;
                foreach (Node nNode in transition.EdgeExpressions)
                {
                    if (nNode is AtomicProposition)
                        if (!literals.Contains(nNode as AtomicProposition))
                            include = false;
                    if (nNode is Negation && literals.Contains((nNode as Negation).Argument as AtomicProposition)) include = false;
                }
                if (include) newNode[transition.Output.ID] = node;
            }
            
            // Second pass with the same test, applied to the expressions attached to each
            // successor state itself; a state passing either pass gets its edge set.
            List<State> initialStates = new List<State>();
            foreach (State state in automaton.InitialStates)
                foreach (Transition transition in state.Outgoing)
                    initialStates.Add(transition.Output);

            foreach (State state in initialStates)
            {
                bool include = true;
                foreach (Node nNode in state.Expressions)
                {
                    if (nNode is AtomicProposition)
                        if (!literals.Contains(nNode as AtomicProposition))
                            include = false;
                    if (nNode is Negation && literals.Contains((nNode as Negation).Argument as AtomicProposition)) include = false;
                }
                if (include) newNode[state.ID] = node;
            }

            // Checking in returns the canonical node, which replaces the working node.
            newNode = newNode.ContainerNative.CheckInKill(newNode);
            node = newNode;

            // Stacks one node per net level with only edge 0 set, so the root describes exactly
            // one marking combined with the chosen automaton states.
            for (int i = 2; i <= groups.TopGroupNumber; i++)
            {
                newNode = stateSpace.NewNode(i);
                newNode[0] = node;
                newNode = newNode.ContainerNative.CheckInKill(newNode);
                node = newNode;

                // Ensures each net level's descriptor reports at least one edge, so that edge 0 is
                // inside the level's range.
                if (groups.LevelDescriptor.GetEdgeCount(i) < 1)
                    groups.LevelDescriptor.SetEdgeCount(i, 1);
            }

            stateSpace.Root = node;
        }

        /// <summary>
        /// Rebuilds a diagram from another levels descriptor inside a new MDD that uses this state
        /// space's descriptor. Levels are copied bottom-up from 1, so the children of every node
        /// are already mapped by the time it is copied; the terminals are mapped first.
        /// </summary>
        protected void CopyInitialState(MDD initialState)
        {
            // Replaces stateSpace, so nodes of the previous state space are no longer reachable
            // from it.
            stateSpace = new MDD(stateSpace.LevelsDescriptor);
            Dictionary<int, MDDNode> correspondingNodes = new Dictionary<int, MDDNode>();
            correspondingNodes.Add(initialState.LevelsDescriptor.TerminalONE.Id, stateSpace.LevelsDescriptor.TerminalONE);
            correspondingNodes.Add(initialState.LevelsDescriptor.TerminalZERO.Id, stateSpace.LevelsDescriptor.TerminalZERO);
            for (int i = 1; i < stateSpace.LevelsDescriptor.LevelCount; i++)
            {
                foreach (MDDNode node in initialState.NodesOnLevel(i))
                {
                    // Zero nodes map to the target level's zero node instead of being copied.
                    if (node.IsZeroNode)
                        correspondingNodes.Add(node.Id, stateSpace.GetContainer(i).ZeroNode);
                    else
                    {
                        MDDNode nNode = stateSpace.GetContainer(i).NewNode();
                        for (int j = 0; j < node.EdgeCount; j++)
                            nNode[j] = correspondingNodes[node[j].Id];
                        nNode = nNode.ContainerNative.CheckIn(nNode);
                        correspondingNodes.Add(node.Id, nNode);                        
                    }
                }
            }
            // The root is looked up through the same id map, so it must be one of the nodes
            // enumerated on its level or a terminal.
            stateSpace.Root = correspondingNodes[initialState.Root.Id];
        }

        #region LTL model checking

        /// <summary>
        /// Null-propagating child lookup that uses the node's own level; with a predicate it steps
        /// through PredicateMDD.NextNode, otherwise it reads the plain edge.
        /// </summary>
        private static MDDNode ChildrenIfNotNull(MDDNode node, int idx, PredicateMDD predicate = null)
        {
            if (node == null)
                return null;
            return ChildrenIfNotNull(node, idx, node.LevelNumber, predicate);
        }

        /// <summary>
        /// Variant with an explicit level for NextNode; forward steps on the constraint pass the
        /// predicate, and reverse steps pass none and read the plain edge.
        /// </summary>
        private static MDDNode ChildrenIfNotNull(MDDNode node, int idx, int level, PredicateMDD predicate = null)
        {
            if (node == null)
                return null;
            if (predicate != null)
                return predicate.NextNode(node, idx, level);
            return node[idx];
        }

        /// <summary>
        /// Saturates a node: it first saturates every reachable child recursively, then fires every
        /// event of this level until none adds a state, collecting recurring states along the way.
        /// It then checks the node in, caches it, and, if enabled, runs circle detection on the
        /// result. The reverse flag swaps the direction of every transition below. Early exits on a
        /// found cycle or abort return the partial node uncached.
        /// </summary>
        protected MDDNode LTLConsSaturate(MDDNode node, MDDNode constraint, bool reverse = false, bool enableCircleDetection = true)
        {
            if (profiler != null)
            {
                profiler.PhaseStarted(Phases.StateDiscovery);
                profiler.MethodCall(Methods.Saturate);
            }
            if (tracer != null)
                tracer.StartOperation(new Saturate(node, constraint, reverse, enableCircleDetection));
            // Terminal nodes have nothing to saturate.
            if (node.LevelNumber == 0)
            {
                if (tracer != null)
                    tracer.EndOperation("Level number of Node was 0.", new MDDNodeData("Result", node));
                return node;
            }
            // A non-terminal node paired with a terminal constraint is rejected, because the
            // constraint must descend level by level alongside the node.
            if (constraint != null && constraint.LevelNumber == 0)
                throw new InvalidOperationException("ConsSaturate is not valid on terminal level.");

            // The node id is negated for reverse saturation so that forward and backward results
            // for the same node occupy different entries; a missing constraint is keyed as -1. A
            // cache hit skips circle detection for that node.
            MDDNode cachedNode = consfireCache.GetFromCacheCONSSAT(node.LevelNumber, constraint == null ? -1 : constraint.Id, reverse ? -node.Id : node.Id);
            if (cachedNode != null)
            {
                if (profiler != null)
                    profiler.CacheHit(Caches.Saturate);
                if (tracer != null)
                    tracer.EndOperation("Cache hit.", new MDDNodeData("Cache result", cachedNode));
                if (progressWindow != null) progressWindow.UpdateJob(node.LevelNumber);
                return cachedNode;
            }
            if (profiler != null)
                profiler.CacheMiss(Caches.Saturate);

            // Only local states known to be globally reachable at this level are visited; zero
            // children are skipped.
            MDDNode loopNode = node;
            int level = loopNode.LevelNumber;
            MDD2KGroup group = groups.GetMDD2KGroup(level);

            MDDNode tmpNode = node.ContainerNative.NewNode();

            foreach (int reachableState in groups.GetAbstractGroup(level).GloballyReachableStates)
            {
                if (loopNode[reachableState].IsZeroNode)
                    continue;
                // Without a constraint, children on level 1 are copied as they are, because their
                // children are terminals; with a constraint, a child is saturated only when the
                // constraint allows that local state, otherwise it is copied.
                if ((constraint == null && tmpNode.LevelNumber > 1) ||
                    (constraint != null && !PredicateConstraint.NextNode(constraint, reachableState, level).IsZeroNode))
                {
                    // The constraint follows the same edge as the child: plain edge when reverse,
                    // otherwise PredicateConstraint.NextNode at this level.
                    tmpNode[reachableState] = LTLConsSaturate(loopNode[reachableState], constraint == null ? null : reverse ? ChildrenIfNotNull(constraint, reachableState) : PredicateConstraint.NextNode(constraint, reachableState, loopNode.LevelNumber), reverse, enableCircleDetection);
                    if (tracer != null)
                        tracer.AddData(new MDDNodeData("State space after saturating " + reachableState + ". edge", tmpNode));
                }
                else
                {
                    tmpNode[reachableState] = loopNode[reachableState];
                    if (tracer != null)
                        tracer.AddData(new MDDNodeData("State space after keeping " + reachableState + ". edge", tmpNode));
                }

                // A cycle found deeper ends this saturation at once; the partial node is checked
                // in but not cached.
                if (finishedWithCounterExample)
                {
                    tmpNode = tmpNode.ContainerNative.CheckInKill(tmpNode);
                    if (tracer != null)
                        tracer.EndOperation("Found circle in lower levels.", new MDDNodeData("Result", tmpNode));
                    if (progressWindow != null) progressWindow.UpdateJob(level);
                    return tmpNode;
                }

                if (progressWindow != null && progressWindow.Skip)
                {
                    tmpNode = tmpNode.ContainerNative.CheckInKill(tmpNode);
                    if (tracer != null)
                        tracer.EndOperation("Job aborted.", new MDDNodeData("Result", tmpNode));
                    if (progressWindow != null) progressWindow.UpdateJob(level);
                    return tmpNode;
                }
            }

            // Accumulates, per local state, the recurring states reported by every firing at this
            // level.
            MDDNode recurringStates = node.ContainerNative.NewNode();
            bool changed = true;

            // Events are fired in repeated rounds until a full round changes nothing, because one
            // event's new states can enable another event that was already fired.
            while (changed) {
                changed = false;
                foreach (Abstract2KEvent evt in group.Events)
                {
                    if (tracer != null)
                        tracer.AddData(new EventNode("Processing event...", evt));
                    if (evt.Root == null)
                        continue;
                    // LTLConsSatFire edits the unchecked working node in place and extends
                    // recurringStates; it reports whether any child changed.
                    changed |= LTLConsSatFire(ref tmpNode, evt.Root, constraint, ref recurringStates, reverse, enableCircleDetection);
                    if (tracer != null)
                        tracer.AddData(new MDDNodeData("State space after SatFire", tmpNode));
                    if (finishedWithCounterExample)
                    {
                        tmpNode = tmpNode.ContainerNative.CheckInKill(tmpNode);
                        if (tracer != null)
                            tracer.EndOperation("Found circle in lower levels.", new MDDNodeData("Result", tmpNode));
                        if (progressWindow != null) progressWindow.UpdateJob(level);
                        return tmpNode;
                    }
                    if (progressWindow != null && progressWindow.Skip)
                    {
                        tmpNode = tmpNode.ContainerNative.CheckInKill(tmpNode);
                        if (tracer != null)
                            tracer.EndOperation("Job aborted.", new MDDNodeData("Result", tmpNode));
                        if (progressWindow != null) progressWindow.UpdateJob(level);
                        return tmpNode;
                    }
                }
            }

            // Both working nodes are checked in only after the fixed point, since firing needs
            // them mutable.
            tmpNode = tmpNode.ContainerNative.CheckInKill(tmpNode);
            recurringStates = recurringStates.ContainerNative.CheckInKill(recurringStates);

            // The saturated node is cached before circle detection runs, so later hits for the
            // same key skip detection.
            consfireCache.PutInCacheCONSSAT(node.LevelNumber, constraint == null ? -1 : constraint.Id, reverse ? -node.Id : node.Id, tmpNode);
            
            MDDNode cex;
            // Circle detection is applied to each saturated node, so a cycle can be found at a low
            // level before the root is complete; the first hit stores the accepting states and
            // sets the stop flag.
            if (enableCircleDetection && DetectCircles(tmpNode, constraint, recurringStates,out cex))
            {
                ResultAcceptingStatesInCircle = cex;
                finishedWithCounterExample = true;
            }

            if (tracer != null)
                tracer.EndOperation("Normal return.", new MDDNodeData("Result", tmpNode));
            if (progressWindow != null) progressWindow.UpdateJob(level);
            return tmpNode;
        }

        public MDDNode ResultAcceptingStatesInCircle { get; private set; }

        /// <summary>
        /// Child lookup that yields null for a null or zero node; used to walk the union
        /// constraint, which becomes null once it leaves the existing state set.
        /// </summary>
        private MDDNode NullOrLowerNode(MDDNode node, int i)
        {
            if (node == null || node.IsZeroNode)
                return null;
            return node[i];
        }

        /// <summary>
        /// Fires one event at the node's level, repeating until the node stops changing. For each
        /// local transition i to j (swapped when reverse) allowed by the constraint, the lower part
        /// of the event is applied to child i through LTLConsRelProd, and the result is merged into
        /// child j. Returns true if any child was replaced. The node is passed by reference and
        /// must not be checked in yet.
        /// </summary>
        protected bool LTLConsSatFire(ref MDDNode node, MDD2KNode f, MDDNode constraint, ref MDDNode recurringStates, bool reverse = false, bool enableCircleDetection = true)
        {
            if (profiler != null)
                profiler.MethodCall(Methods.SatFire);
            if (tracer != null)
                tracer.StartOperation(new SatFire(node, f, constraint, recurringStates, reverse, enableCircleDetection));
            // Firing on a terminal node is treated as an error.
            int nodeLevel = node.LevelNumber;
            if (nodeLevel < 1)
                throw new Exception();
            MDD2KGroup group = groups.GetMDD2KGroup(nodeLevel);
            bool changed = true;
            int changedIndices = 0;

            while (changed)
            {
                changed = false;
                // The same transition list is revisited while any child changes, since a new child
                // j can be the source i of another transition of this event.
                foreach (var ext in f.GetAllPossibleTransitions(nodeLevel))
                {
                    int i = ext.I;
                    int j = ext.J;
                    if (reverse)
                    {
                        i = ext.J;
                        j = ext.I;
                    }
                    if (constraint != null)
                    {
                        // Reverse steps test the constraint's plain child, forward steps its
                        // NextNode; a target the constraint forbids is skipped.
                        if (reverse ? constraint[j].IsZeroNode : PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode)
                            continue;
                    }

                    // Starts the union constraint at the existing child j, so the product can tell
                    // whether each reached state was already in the state set.
                    MDDNode unionConstraintNode = NullOrLowerNode(node, j);
                    MDDNode recurringNode;
                    var tmpChildNode = LTLConsRelProd(node[i], f.GetChildren(nodeLevel, ext.I, ext.J),
                        reverse ? ChildrenIfNotNull(constraint, j) : ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint),
                        ref unionConstraintNode, out recurringNode, reverse, enableCircleDetection);
                    // Recurring states are indexed by target local state and unioned across
                    // transitions.
                    recurringStates[j] = stateSpace.UnionNodeLocal(recurringStates[j], recurringNode);
                    // LTLConsRelProd returns a null union constraint only when it reached some
                    // state that was not already present, so only then is the result merged.
                    if (unionConstraintNode == null)//First round of LTLConsRelProd
                    {
                        tmpChildNode = stateSpace.UnionNodeLocal(node[j], tmpChildNode);
                        // UnionNodeLocal returns the same reference when nothing was added, so a
                        // reference comparison detects a change. A new target is confirmed as
                        // globally reachable at this level before the child is stored.
                        if (!ReferenceEquals(tmpChildNode, node[j]))
                        {
                            if (!group.GloballyReachableStates.Contains(j))
                                groups.Confirm(nodeLevel, j);
                            node[j] = tmpChildNode;
                            changed = true;
                            changedIndices++;
                        }
                    }

                    if (tracer != null)
                        tracer.AddData(new MDDNodeData("State space after SatRecFire", node));

                    // On a cycle or abort the method returns without finishing the loop; the
                    // caller checks the same flags.
                    if (finishedWithCounterExample)
                    {
                        if (tracer != null)
                            tracer.EndOperation("Found circle in lower levels.", new Data() {Name = "Result", Text = changedIndices > 0 ? "State space changed." : "State space unchanged."});
                        return changedIndices > 0;
                    }
                    if (progressWindow != null && progressWindow.Skip)
                    {
                        if (tracer != null)
                            tracer.EndOperation("Job aborted.", new Data() {Name = "Result", Text = changedIndices > 0 ? "State space changed." : "State space unchanged."});
                        return changedIndices > 0;
                    }
                }
            }
            if (tracer != null)
                tracer.EndOperation("Normal return.", new Data() {Name = "Result", Text = changedIndices > 0 ? "State space changed." : "State space unchanged."});
            return changedIndices > 0;
        }

        /// <summary>
        /// Relational product of one node with one transition diagram, saturating its result when
        /// it contains new states. The union constraint walks the existing target states in step
        /// with the product; on return it is null if any reached state was new, and otherwise it is
        /// left as it came in. Recurring states collect the reached targets that already existed.
        /// </summary>
        protected MDDNode LTLConsRelProd(MDDNode node, MDD2KNode f, MDDNode constraint, 
            ref MDDNode unionConstraint, out MDDNode recurringStates, bool reverse, bool enableCircleDetection)
        {
            if (profiler != null)
                profiler.MethodCall(Methods.SatRecFire);
            if (tracer != null)
                tracer.StartOperation(new SatRecFire(node, f, constraint, unionConstraint, reverse, enableCircleDetection));
            int nodeLevel = node.LevelNumber;
            // At the transition's terminal level, a zero transition yields the zero node of the
            // lower level; otherwise the transition must be the 2K-MDD's terminal one.
            if (f.LevelNumber == 0)
            {
                if (f.IsZeroNode)
                {
                    recurringStates = node.ContainerNative.LowerContainer.ZeroNode;
                    if (tracer != null)
                    {
                        tracer.AddData(new MDDNodeData("Recurring states assigned", recurringStates));
                        tracer.EndOperation("Transition is zero-node on level 0.", new MDDNodeData("Result", node.ContainerNative.LowerContainer.ZeroNode));
                    }
                    return node.ContainerNative.LowerContainer.ZeroNode;
                }
                if (!ReferenceEquals(groups.Mdd2K.LevelsDescriptorNative.TerminalONE, f))
                    throw new Exception("Error with 2K-MDD terminal nodes.");
                // A zero union constraint counts as absent: the reached target was not in the
                // state set.
                if (unionConstraint != null && unionConstraint.IsZeroNode)
                    unionConstraint = null;
                // If the target path still exists in the union constraint, the reached state was
                // already present, so it is reported as recurring; otherwise the recurring result
                // is the terminal zero.
                if (unionConstraint != null && !unionConstraint.IsZeroNode) recurringStates = node;
                else recurringStates = stateSpace.ZeroNode(0);
                if (tracer != null)
                {
                    tracer.AddData(new MDDNodeData("Union constraint assigned", unionConstraint));
                    tracer.AddData(new MDDNodeData("Recurring states assigned", recurringStates));
                    tracer.EndOperation("Transition is one-node on level 0.", new MDDNodeData("Result", node));
                }
                return node;
            }

            MDDNode unionConstraintReply, recurringReply;
            // The key combines level, constraint id, node id, transition id (negated for reverse)
            // and union-constraint id; a hit restores the cached union constraint and recurring
            // states as well as the result.
            MDDNode cachedNode = consfireCache.GetFromCacheBOOSTEDCONSRELPROD(node.LevelNumber, constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id,
                unionConstraint == null ? -1 : unionConstraint.Id, out unionConstraintReply, out recurringReply);
            if (cachedNode != null)
            {
                if (profiler != null)
                    profiler.CacheHit(Caches.SatRecFire);
                unionConstraint = unionConstraintReply;
                recurringStates = recurringReply;
                if (tracer != null)
                {
                    tracer.AddData(new MDDNodeData("Union constraint assigned", unionConstraint));
                    tracer.AddData(new MDDNodeData("Recurring states assigned", recurringStates));
                    tracer.EndOperation("Cache hit.", new MDDNodeData("Result", cachedNode));
                }
                return cachedNode;
            }
            if (profiler != null)
                profiler.CacheMiss(Caches.SatRecFire);

            // nZ collects the product at this level and recurringStates collects its recurring
            // part, both as unchecked nodes.
            MDD2KGroup nGroup = groups.GetMDD2KGroup(nodeLevel);
            MDDNode nZ = stateSpace.NewNode(nodeLevel);
            recurringStates = stateSpace.NewNode(nodeLevel);
            
            // Set when any target child of nZ actually grew; it decides both saturation of the
            // result and whether the union constraint is cleared.
            bool recurrate = false;
            foreach (var ext in f.GetAllPossibleTransitions(nodeLevel))
            {
	            int i = ext.I;
                int j = ext.J;
                if (reverse)
                {
                    i = ext.J;
                    j = ext.I;
                }
                // The code treats a zero sub-diagram for an enumerated transition as an error.
                if (f.GetChildren(nodeLevel, ext.I, ext.J).IsZeroNode)
                    throw new Exception("Ilyen csomópontot nem szabadna visszakapni.");
                if (constraint != null)
                {
                    if (reverse ? constraint[j].IsZeroNode : PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode)
                        continue;
                }
                // The union constraint descends along target j; it becomes null where the existing
                // state set has no such child.
                MDDNode localUnionConstraint = NullOrLowerNode(unionConstraint, j);
                var recurNode = node[i];
                var tmpNode = LTLConsRelProd(recurNode, f.GetChildren(nodeLevel, ext.I, ext.J), reverse ? ChildrenIfNotNull(constraint, j) : ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint), ref localUnionConstraint, out recurringReply, reverse, enableCircleDetection);
                // Recurring replies from all transitions into the same target are unioned.
                recurringStates[j] = stateSpace.UnionNodeLocal(recurringStates[j], recurringReply);
                //unionConstraint reset by function call.
                if (localUnionConstraint == null)//First round of LTLConsRelProd
                {
                    // Merged only when the child reported a new state; a target whose states all
                    // existed already adds nothing.
                    tmpNode = stateSpace.UnionNodeLocal(nZ[j], tmpNode);
                    if (!ReferenceEquals(tmpNode, nZ[j]))
                    {
                        if (!nGroup.GloballyReachableStates.Contains(j))
                            groups.Confirm(nodeLevel, j);
                        nZ[j] = tmpNode;
                        recurrate = true;
                    }
                }
                if (tracer != null)
                    tracer.AddData(new MDDNodeData("State space after SatRecFire", nZ));
                // On a cycle or abort, both working nodes are checked in and returned uncached.
                if (finishedWithCounterExample)
                {
                    nZ = nZ.ContainerNative.CheckInKill(nZ);
                    recurringStates = recurringStates.ContainerNative.CheckInKill(recurringStates);
                    if (tracer != null)
                    {
                        tracer.AddData(new MDDNodeData("Recurring states assigned", recurringStates));
                        tracer.EndOperation("Found circle in lower levels.", new MDDNodeData("Result", nZ));
                    }
                        
                    return nZ;
                }                    
                if (progressWindow != null && progressWindow.Skip)
                {
                    nZ = nZ.ContainerNative.CheckInKill(nZ);
                    recurringStates = recurringStates.ContainerNative.CheckInKill(recurringStates);
                    if (tracer != null)
                        tracer.EndOperation("Job aborted.", new MDDNodeData("Result", nZ));
                    return nZ;
                }                    
            }

            nZ = nZ.ContainerNative.CheckInKill(nZ);
            recurringStates = recurringStates.ContainerNative.CheckInKill(recurringStates);
            if (tracer != null)
                tracer.AddData(new MDDNodeData("Recurring states assigned", recurringStates));
            // New states produced by the product may enable further events at this level, so the
            // result is saturated before it is cached or returned.
            if (recurrate)
                nZ = LTLConsSaturate(nZ, constraint, reverse, enableCircleDetection);
            // The cache stores null as the union-constraint reply when new states were found, so a
            // later hit reproduces the same signal to the caller.
            consfireCache.PutInCacheBOOSTEDCONSRELPROD(node.LevelNumber, constraint == null ? -1 : constraint.Id, 
                node.Id, reverse ? -f.Id : f.Id, unionConstraint == null ? -1 : unionConstraint.Id, nZ, recurrate ? null : unionConstraint,
                recurringStates);
            // A null union constraint tells the caller that this product added states.
            if (recurrate)
            {
                unionConstraint = null;
                if (tracer != null)
                    tracer.AddData(new MDDNodeData("Union constraint assigned", unionConstraint));
            }
            if (tracer != null)
                tracer.EndOperation(finishedWithCounterExample ? "Found circle in lower levels." : "Normal return.", new MDDNodeData("Result", nZ));
            return nZ;
        }

        /// <summary>
        /// Decides whether a saturated node contains an accepting cycle. It returns false early
        /// when the node, its recurring states, the level's events or its accepting states are
        /// empty. Otherwise candidate local-state sets are chosen, source states are computed as
        /// predecessors of the recurring states within the node, target states as one-step
        /// successors of those sources, and CalculateFixedPoint then shrinks the three sets. The
        /// accepting states of the cycle it confirms are returned through the out parameter.
        /// </summary>
        private bool DetectCircles(MDDNode states, MDDNode constraint, MDDNode recurringStates, out MDDNode acceptingStatesInCircle)
        {
            if (filterBenchmarkMode)
                return DetectCirclesBenchmark(states,constraint,recurringStates,out acceptingStatesInCircle);
            if (tracer != null)
                tracer.StartOperation(new DetectCircles(states, constraint, recurringStates));
            if (profiler != null)
            {
                profiler.MethodCall(Methods.DetectCircles);
                profiler.PhaseStarted(Phases.CircleDetection);
            }
            if (states == null || states.IsEmpty)
            {
                acceptingStatesInCircle = null;
                if (profiler != null)
                    profiler.PhaseEnded(Phases.CircleDetection);
                if (tracer != null)
                    tracer.EndOperation("States was empty or null.", new Data() { Name = "Result", Text = "False, no circle found." });
                return false;
            }            
            // Without recurring states no firing revisited an existing state, so no cycle can
            // close; the profiler records this shortcut.
            if (recurringStates == null || recurringStates.IsEmpty)
            {
                acceptingStatesInCircle = null;
                if (profiler != null)
                {
                    profiler.RegisterOptimizations(true, false);
                    profiler.PhaseEnded(Phases.CircleDetection);
                }
                if (tracer != null)
                    tracer.EndOperation("Recurring states was empty or null.", new Data() {Name = "Result", Text = "False, no circle found."});
                return false;
            }
            // A level with no events has no local transitions to form a cycle.
            if (groups.GetMDD2KGroup(states.LevelNumber).Events.Count == 0)
            {
                acceptingStatesInCircle = null;
                if (profiler != null)
                    profiler.PhaseEnded(Phases.CircleDetection);
                if (tracer != null)
                    tracer.EndOperation("Event list was empty or null.", new Data() { Name = "Result", Text = "False, no circle found." });
                return false;
            }

            MDDNode finalStates = GenerateFinalStates(states);
            if (tracer != null)
                tracer.AddData(new MDDNodeData("Accepting states", finalStates));
            if (finalStates == null || finalStates.IsEmpty)
            {
                acceptingStatesInCircle = null;
                if (profiler != null)
                    profiler.PhaseEnded(Phases.CircleDetection);
                if (tracer != null)
                    tracer.EndOperation("Final states was empty or null.", new Data() { Name = "Result", Text = "False, no circle found." });
                return false;
            }

            List<IntSet> potentialCircles;

            // With K above 0 only SCCs that contain an accepting local state and a cycle are
            // candidates, and having none ends the search; otherwise every edge index of the node
            // forms one candidate.
            if (K > 0)
            {
                potentialCircles = GetTransitionCircles(states, constraint, true);
                if (potentialCircles.Count == 0)
                {
                    acceptingStatesInCircle = null;
                    if (profiler != null)
                    {
                        profiler.RegisterOptimizations(false, true);
                        profiler.PhaseEnded(Phases.CircleDetection);
                    }
                    if (tracer != null)
                        tracer.EndOperation("There were no potential circles.", new Data() { Name = "Result", Text = "False, no circle found." });
                    return false;
                }
            } else
            {
                potentialCircles = new List<IntSet>();
                IntSet states_i = IntSet.GetInstance();
                for (int i = 0; i < states.EdgeCount; i++)
                    states_i.Add(i);
                potentialCircles.Add(states_i);
            }

            MDDNode[] resultingFinalStates = new MDDNode[potentialCircles.Count];
            MDDNode[] resultingTargetStates = new MDDNode[potentialCircles.Count];
            MDDNode[] resultingSourceStates = new MDDNode[potentialCircles.Count];
            for (int i = 0; i < potentialCircles.Count; i++)
            {
                resultingFinalStates[i] = finalStates;
                // The saturated node itself is passed as the constraint, so the source states are
                // predecessors of recurring states that also lie in the node's state set.
                resultingSourceStates[i] = GenerateSourceStates(recurringStates, states, potentialCircles[i]);
                resultingTargetStates[i] = GenerateTargetStates(resultingSourceStates[i], constraint, potentialCircles[i]);
                if (progressWindow != null && progressWindow.Skip)
                {
                    acceptingStatesInCircle = null;
                    return false;
                }
            }

            // Every candidate starts from the same accepting set; CalculateFixedPoint narrows its
            // own array copies.
            acceptingStatesInCircle = CalculateFixedPoint(constraint, potentialCircles, resultingFinalStates, resultingSourceStates, resultingTargetStates);
            
            // The candidate sets come from IntSet.GetInstance and are handed back through Dispose
            // after use.
            for (int i = 0; i < potentialCircles.Count; i++)
                potentialCircles[i].Dispose();

            if (tracer != null)
                tracer.EndOperation("Normal return.", new Data() { Name = "Result", Text = acceptingStatesInCircle != null ? "True, found a circle" : "False, no circle found." });
            return acceptingStatesInCircle != null;
        }

        /// <summary>
        /// Same algorithm as DetectCircles, but every emptiness condition is computed before the
        /// decision, so the profiler can record which shortcuts would have applied even when
        /// another condition fails.
        /// </summary>
        private bool DetectCirclesBenchmark(MDDNode states, MDDNode constraint, MDDNode recurringStates, out MDDNode acceptingStatesInCircle)
        {
            if (tracer != null)
                tracer.StartOperation(new DetectCircles(states, constraint, recurringStates));
            if (profiler != null)
            {
                profiler.MethodCall(Methods.DetectCircles);
                profiler.PhaseStarted(Phases.CircleDetection);
            }

            bool nullOrEmptyState = false;
            bool nullOrEmptyRecur = false;
            bool nullOrEmptyEvents = false;
            bool nullOrEmptyFinal = false;
            bool nullOrEmptyPotCircles = false;

            if (states == null || states.IsEmpty)
                nullOrEmptyState = true;
            if (recurringStates == null || recurringStates.IsEmpty)
                nullOrEmptyRecur = true;
            if (groups.GetMDD2KGroup(states.LevelNumber).Events.Count == 0)
                nullOrEmptyEvents = true;

            MDDNode finalStates = GenerateFinalStates(states);
            if (tracer != null)
                tracer.AddData(new MDDNodeData("Accepting states", finalStates));
            if (finalStates == null || finalStates.IsEmpty)
                nullOrEmptyFinal = true;

            List<IntSet> potentialCircles;

            if (K > 0)
            {
                potentialCircles = GetTransitionCircles(states, constraint, true);
                if (potentialCircles.Count == 0)
                    nullOrEmptyPotCircles = true;

            }
            else
            {
                potentialCircles = new List<IntSet>();
                IntSet states_i = IntSet.GetInstance();
                for (int i = 0; i < states.EdgeCount; i++)
                    states_i.Add(i);
                potentialCircles.Add(states_i);
            }

            // Shortcuts are recorded only when the basic inputs (states, events, accepting states)
            // are non-empty, matching where DetectCircles would reach them.
            if (!nullOrEmptyState && !nullOrEmptyEvents && !nullOrEmptyFinal && profiler != null) 
                profiler.RegisterOptimizations(nullOrEmptyRecur, nullOrEmptyPotCircles);

            if (nullOrEmptyState || nullOrEmptyRecur || nullOrEmptyEvents || nullOrEmptyFinal || nullOrEmptyPotCircles)
            {
                acceptingStatesInCircle = null;
                if (profiler != null)
                    profiler.PhaseEnded(Phases.CircleDetection);
                if (tracer != null)
                    tracer.EndOperation("States, recurring states, event list, accepting states or potential circles was empty or null.", new Data() { Name = "Result", Text = "False, no circle found." });
                return false;
            }

            MDDNode[] resultingFinalStates = new MDDNode[potentialCircles.Count];
            MDDNode[] resultingTargetStates = new MDDNode[potentialCircles.Count];
            MDDNode[] resultingSourceStates = new MDDNode[potentialCircles.Count];
            for (int i = 0; i < potentialCircles.Count; i++)
            {
                resultingFinalStates[i] = finalStates;
                resultingSourceStates[i] = GenerateSourceStates(recurringStates, states, potentialCircles[i]);
                resultingTargetStates[i] = GenerateTargetStates(resultingSourceStates[i], constraint, potentialCircles[i]);
            }

            acceptingStatesInCircle = CalculateFixedPoint(constraint, potentialCircles, resultingFinalStates, resultingSourceStates, resultingTargetStates);

            for (int i = 0; i < potentialCircles.Count; i++)
                potentialCircles[i].Dispose();

            if (tracer != null)
                tracer.EndOperation("Normal return.", new Data() { Name = "Result", Text = acceptingStatesInCircle != null ? "True, found a circle" : "False, no circle found." });
            return acceptingStatesInCircle != null;
        }


        /// <summary>
        /// Alternates three filters over every candidate that is still live: sources are reduced to
        /// those reachable from accepting states, targets to one-step successors of the sources
        /// within the candidate, and accepting states to those reachable from the targets. A filter
        /// returns NoCircle if its set becomes empty, Circle if the set is unchanged, and Pending
        /// otherwise.
        /// </summary>
        private MDDNode CalculateFixedPoint(MDDNode constraint, List<IntSet> potentialCircles, MDDNode[] finalStates, MDDNode[] sourceStates, MDDNode[] targetStates)
        {
            int iterations = 0;
            DetectionState result = DetectionState.Pending;
            // A candidate whose set becomes empty is exempted from further filtering; when every
            // candidate is exempted the result is NoCircle.
            bool[] exempted = new bool[potentialCircles.Count];
            int exemptions = 0;
            int cirIndex = -1;
            // A Circle only ends the loop once at least three filter steps have run, and the
            // result is reset before each step. For example: sources shrink (Pending), then
            // targets stay the same (Circle, but only 2 steps), then the accepting set stays the
            // same (Circle with 3 steps), and the accepting set is returned.
            while (result != DetectionState.NoCircle && (result != DetectionState.Circle || iterations < 3))
            {
                result = DetectionState.Pending;
                for (int i = 0; i < potentialCircles.Count; i++)
                {
                    if (!exempted[i])
                    {
                        // Step 1: saturate forward from the accepting states and keep only the
                        // sources inside that reachable set.
                        DetectionState findingResult = FilterWithReachableStates(ref sourceStates[i], finalStates[i], constraint);
                        if (findingResult == DetectionState.NoCircle)
                        {
                            exempted[i] = true;
                            exemptions++;
                            if (exemptions == potentialCircles.Count)
                                result = DetectionState.NoCircle;
                        }
                        else if (findingResult == DetectionState.Circle)
                        {
                            result = DetectionState.Circle;
                            cirIndex = i;
                            // Once three steps have passed, the first candidate that reports
                            // Circle ends the pass.
                            if (iterations >= 3)
                                break;
                        }
                    }
                }
                iterations++;
                if (result == DetectionState.NoCircle || (result == DetectionState.Circle && iterations >= 3))
                    break;

                // Step 2: keep only targets that are one step from the current sources inside the
                // candidate set.
                result = DetectionState.Pending;
                for (int i = 0; i < potentialCircles.Count; i++)
                {
                    if (!exempted[i])
                    {
                        DetectionState findingResult = FilterSingleStep(ref targetStates[i], sourceStates[i], constraint, potentialCircles[i]);
                        if (findingResult == DetectionState.NoCircle)
                        {
                            exempted[i] = true;
                            exemptions++;
                            if (exemptions == potentialCircles.Count)
                                result = DetectionState.NoCircle;
                        }
                        else if (findingResult == DetectionState.Circle)
                        {
                            result = DetectionState.Circle;
                            cirIndex = i;
                            if (iterations >= 3)
                                break;
                        }
                    }
                }
                iterations++;
                if (result == DetectionState.NoCircle || (result == DetectionState.Circle && iterations >= 3))
                    break;

                // Step 3: keep only accepting states reachable from the current targets.
                result = DetectionState.Pending;
                for (int i = 0; i < potentialCircles.Count; i++)
                {
                    if (!exempted[i])
                    {
                        DetectionState findingResult = FilterWithReachableStates(ref finalStates[i], targetStates[i], constraint);
                        if (findingResult == DetectionState.NoCircle)
                        {
                            exempted[i] = true;
                            exemptions++;
                            if (exemptions == potentialCircles.Count)
                                result = DetectionState.NoCircle;
                        }
                        else if (findingResult == DetectionState.Circle)
                        {
                            result = DetectionState.Circle;
                            cirIndex = i;
                            if (iterations >= 3)
                                break;
                        }
                    }
                }
                iterations++;
                if (result == DetectionState.NoCircle || (result == DetectionState.Circle && iterations >= 3))
                    break;
            }
            if (profiler != null)
                profiler.CircleDetPasses(iterations);
            // The accepting states of the last candidate that reported Circle are returned; null
            // means no cycle was confirmed.
            if (result == DetectionState.Circle)
            {
                if (profiler != null)
                    profiler.PhaseEnded(Phases.CircleDetection);
                if (tracer != null)
                {
                    tracer.AddData(new MDDNodeData("Accepting state in circle", finalStates[cirIndex]));
                    tracer.AddData(new MDDNodeData("Source states in circle", sourceStates[cirIndex]));
                    tracer.AddData(new MDDNodeData("Target states in circle", targetStates[cirIndex]));
                }
                return finalStates[cirIndex];
            }
            if (profiler != null)
                profiler.PhaseEnded(Phases.CircleDetection);
            return null;
        }

        /// <summary>
        /// The accepting-state projection used for circle detection; it shares finalCache with
        /// AcceptingStates.
        /// </summary>
        private MDDNode GenerateFinalStates(MDDNode states)
        {
            MDDNode ret = CopyIfFinal(states);
            return ret;
        }

        /// <summary>
        /// Recursively copies only the paths whose level-1 edge index is an accepting automaton
        /// state, returning null when none remain. For example, a level-1 node with non-zero edges
        /// 0, 2 and 4 and accepting set {2} yields a node whose only edge 2 points to the terminal
        /// one. Results, including null, are memoized per node id.
        /// </summary>
        private MDDNode CopyIfFinal(MDDNode source)
        {
            if (finalCache.ContainsKey(source.Id))
            {
                if (profiler != null)
                    profiler.CacheHit(Caches.FinalStates);
                return finalCache[source.Id];
            }
            if (profiler != null)
                profiler.CacheMiss(Caches.FinalStates);

            // The copy is built in the state-space MDD at the source's level and checked in only
            // if it keeps at least one edge.
            MDDNode target = stateSpace.NewNode(source.LevelNumber);
            LevelsDescriptor<MDDNode, MDDFactory> levels = stateSpace.LevelsDescriptor;
            if (source.LevelNumber == 1)
            {
                bool containsFinalNode = false;
                // The loop runs to the larger of the level's edge count and the node's own edge
                // count, with null and zero children skipped.
                for (int i = 0; i < Math.Max(levels.GetEdgeCount(1), source.EdgeCount); i++)
                {
                    if (source[i] != null && !source[i].IsZeroNode)
                        if (acceptingStates.Contains(i))
                        {
                            containsFinalNode = true;
                            target[i] = levels.TerminalONE;
                        }
                }
                if (containsFinalNode) { target = stateSpace.CheckInKill(1, target); }
                else target = null;
            }
            else
            {
                // Upper levels keep a child only when its own copy is non-null, so a path survives
                // only if it ends in an accepting automaton state.
                int l = source.LevelNumber;
                bool contains = false;
                for (int i = 0; i < Math.Max(levels.GetEdgeCount(l), source.EdgeCount); i++)
                {
                    if (source[i] != null && !source[i].IsZeroNode)
                    {
                        MDDNode cpy = CopyIfFinal(source[i]);
                        if (cpy != null)
                        {
                            contains = true;
                            target[i] = cpy;
                        }
                    }
                }
                if (contains) { target = stateSpace.CheckInKill(l, target); }
                else target = null;
            }

            // Stored after the recursion, so each distinct node is copied once per instance.
            finalCache.Add(source.Id, target);
            return target;
        }

        /// <summary>
        /// Narrows the target to states reachable from the filter set under the constraint, and
        /// reports whether the target vanished, stayed the same or shrank.
        /// </summary>
        private DetectionState FilterWithReachableStates(ref MDDNode target, MDDNode filter, MDDNode constraint)
        {
            if (tracer != null)
                tracer.StartOperation(new FilterReachable(target, filter, constraint));
            // Forward saturation without circle detection; it shares consfireCache with the main
            // search, so saturating the same node and constraint again is answered from the cache.
            MDDNode sat = LTLConsSaturate(filter, constraint, false, false);
            MDDNode result = StateSpace.IntersectNodeLocal(sat, target);
            if (tracer != null)
                tracer.AddData(new MDDNodeData("Filtered target", result));
            // An unchanged intersection means the target is already closed under this filter,
            // which the caller counts as a Circle vote.
            DetectionState state;
            if (result.IsEmpty)
                state = DetectionState.NoCircle;
            else if (result.Equals(target))
                state = DetectionState.Circle;
            else state = DetectionState.Pending;
            target = result;
            if (tracer != null)
                tracer.EndOperation("Normal return.", new DetectionStateData(state));
            return state;
        }

        /// <summary>
        /// Same verdict scheme as FilterWithReachableStates, but the filter is only one transition
        /// step inside the candidate set instead of full reachability.
        /// </summary>
        private DetectionState FilterSingleStep(ref MDDNode target, MDDNode filter, MDDNode constraint, IntSet sccConstraint)
        {
            if (tracer != null)
                tracer.StartOperation(new FilterSingleStep(target, filter, constraint, sccConstraint));
            // A single forward step from the filter states, restricted to local transitions that
            // stay inside the candidate set.
            MDDNode next = GenerateTargetStates(filter, constraint, sccConstraint);
            MDDNode result = StateSpace.IntersectNodeLocal(next, target);
            if (tracer != null)
                tracer.AddData(new MDDNodeData("Filtered target", result));
            DetectionState state;
            if (result.IsEmpty)
                state = DetectionState.NoCircle;
            else if (result.Equals(target))
                state = DetectionState.Circle;
            else state = DetectionState.Pending;
            target = result;
            if (tracer != null)
                tracer.EndOperation("Normal return.", new DetectionStateData(state));
            return state;

        }

        /// <summary>
        /// One-step forward image at the given level: for every event transition a to b with both
        /// ends in the candidate set and allowed by the constraint, child a is stepped through the
        /// event's lower part with LTLSingleStep and the result is unioned into child b. No
        /// saturation is applied.
        /// </summary>
        private MDDNode GenerateTargetStates(MDDNode states, MDDNode constraint, IntSet sccConstraint)
        {
            if (tracer != null)
                tracer.StartOperation(new GenerateTargetStates(states, constraint, sccConstraint));
            int nodeLevel = states.LevelNumber;
            MDD2KGroup group = groups.GetMDD2KGroup(nodeLevel);
            MDDNode loopNode = states;
            MDDNode tmpNode = stateSpace.NewNode(nodeLevel);
            
            foreach (Abstract2KEvent evt in group.Events)
            {
                if (tracer != null)
                    tracer.AddData(new EventNode("Processing event...", evt));
                if (evt.Root == null)
                    continue;
                var fRoot = evt.Root;
                var transitions = fRoot.GetAllPossibleTransitions(nodeLevel);
                foreach (var transition in transitions)
                {
                    int a = transition.I;
                    int b = transition.J;
                    //csak akkor fusson le, ha benne van a-ból kimenő élben és b-be bemenő élben a a scc-ben, szóval fix pontra működik
                    if (sccConstraint.Contains(a) && sccConstraint.Contains(b))
                    {
                        // Forward steps test the constraint through PredicateConstraint.NextNode
                        // at this level.
                        if (constraint == null || !PredicateConstraint.NextNode(constraint, b, loopNode.LevelNumber).IsZeroNode)
                        {
                            MDDNode tmpChildNode = LTLSingleStep(loopNode[a], fRoot.GetChildren(nodeLevel, transition.I, transition.J),
                                ChildrenIfNotNull(constraint, b, loopNode.LevelNumber, PredicateConstraint), false);
                            // Several transitions into the same b are merged, so the result is the
                            // union over all events.
                            tmpNode[b] = stateSpace.UnionNodeLocal(tmpNode[b], tmpChildNode);
                            if (tracer != null)
                                tracer.AddData(new MDDNodeData("State space after SingleStep", tmpNode));
                        }
                    }
                }
            }
            tmpNode = StateSpace.CheckInKill(nodeLevel, tmpNode);
            if (tracer != null)
                tracer.EndOperation("Normal return.", new MDDNodeData("Result", tmpNode));
            return tmpNode;
        }

        /// <summary>
        /// One-step backward image: for every transition a to b with both ends in the candidate
        /// set, child b is stepped backward through the event's lower part and unioned into child
        /// a. The constraint is read by plain edges, and DetectCircles passes the saturated node as
        /// the constraint, so results stay inside that state set.
        /// </summary>
        private MDDNode GenerateSourceStates(MDDNode states, MDDNode constraint, IntSet sccConstraint)
        {
            if (tracer != null)
                tracer.StartOperation(new GenerateSourceStates(states, constraint, sccConstraint));
            int nodeLevel = states.LevelNumber;
            MDD2KGroup group = groups.GetMDD2KGroup(nodeLevel);
            MDDNode loopNode = states;
            MDDNode tmpNode = stateSpace.NewNode(nodeLevel);
            
            foreach (Abstract2KEvent evt in group.Events)
            {
                if (tracer != null)
                    tracer.AddData(new EventNode("Processing event...", evt));
                if (evt.Root == null)
                    continue;
                var fRoot = evt.Root;
                var transitions = fRoot.GetAllPossibleTransitions(nodeLevel);
                foreach (var transition in transitions)
                {
                    int a = transition.I;
                    int b = transition.J;
                    if (sccConstraint.Contains(a) && sccConstraint.Contains(b))
                    {
                        // A source a is kept only if the constraint has a non-zero child at a.
                        if (constraint == null || !constraint[a].IsZeroNode)
                        {
                            MDDNode tmpChildNode = LTLSingleStep(loopNode[b], fRoot.GetChildren(nodeLevel, transition.I, transition.J), ChildrenIfNotNull(constraint, a), true);
                            tmpNode[a] = stateSpace.UnionNodeLocal(tmpNode[a], tmpChildNode);
                            if (tracer != null)
                                tracer.AddData(new MDDNodeData("State space after SingleStep", tmpNode));
                        }
                    }

                }
            }
            tmpNode = StateSpace.CheckInKill(nodeLevel, tmpNode);
            if (tracer != null)
                tracer.EndOperation("Normal return.", new MDDNodeData("Result", tmpNode));
            return tmpNode;
        }

        /// <summary>
        /// Relational product of one node with one transition diagram for exactly one step, without
        /// saturation; when reverse is set each transition is followed from its target to its
        /// source. Newly reached local states are still confirmed as globally reachable at their
        /// level.
        /// </summary>
        protected MDDNode LTLSingleStep(MDDNode node, MDD2KNode f, MDDNode constraint, bool reverse)
        {
            if (tracer != null)
                tracer.StartOperation(new SingleStep(node, f, constraint, reverse));
            if (profiler != null)
                profiler.MethodCall(Methods.SatRecFire);
            int nodeLevel = node.LevelNumber;
            // A terminal transition yields the node itself for the terminal one and the lower
            // level's zero node for the terminal zero.
            if (f.LevelNumber == 0)
            {
                if (f.IsZeroNode)
                {
                    if (tracer != null)
                        tracer.EndOperation("Transition is zero-node on level 0.", new MDDNodeData("Result", node.ContainerNative.LowerContainer.ZeroNode));
                    return node.ContainerNative.LowerContainer.ZeroNode;
                }
                if (!ReferenceEquals(groups.Mdd2K.LevelsDescriptorNative.TerminalONE, f))
                    throw new Exception("Error with 2K-MDD terminal nodes.");
                if (tracer != null)
                    tracer.EndOperation("Transition is one-node on level 0.", new MDDNodeData("Result", node));
                return node;
            }

            // A terminal node under a non-terminal transition is returned as it is.
            if (node.LevelNumber == 0)
                return node;
            
            MDDNode cachedNode;
            // A cached null entry is treated as a miss.
            if (singleStepCache.TryGetValue(new Tuple<int, int, int>(constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id), out cachedNode))
            {
                if (cachedNode != null)
                {
                    if (profiler != null)
                        profiler.CacheHit(Caches.SingleStep);
                    if (tracer != null)
                        tracer.EndOperation("Cache hit.", new MDDNodeData("Result", cachedNode));
                    return cachedNode;
                }
            }
            if (profiler != null)
                profiler.CacheMiss(Caches.SingleStep);

            MDD2KGroup nGroup = groups.GetMDD2KGroup(nodeLevel);
            MDDNode nZ = stateSpace.NewNode(nodeLevel);

            foreach (var ext in f.GetAllPossibleTransitions(nodeLevel))
            {
                int i = ext.I;
                int j = ext.J;
                // Reverse steps swap source and target, so the result is indexed by the
                // transition's source.
                if (reverse)
                {
                    i = ext.J;
                    j = ext.I;
                }
                if (f.GetChildren(nodeLevel, ext.I, ext.J).IsZeroNode)
                    throw new Exception("Ilyen csomópontot nem szabadna visszakapni.");
                if (constraint != null)
                {
                    if (reverse ? constraint[j].IsZeroNode : PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode)
                        continue;
                }
                var tmpNode = LTLSingleStep(node[i], f.GetChildren(nodeLevel, ext.I, ext.J), reverse ? ChildrenIfNotNull(constraint, j) : ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint), reverse);
                tmpNode = stateSpace.UnionNodeLocal(nZ[j], tmpNode);
                // UnionNodeLocal returns the same reference when nothing was added, so only real
                // growth confirms a new local state and replaces the child.
                if (!ReferenceEquals(tmpNode, nZ[j]))
                {
                    if (!nGroup.GloballyReachableStates.Contains(j))
                        groups.Confirm(nodeLevel, j);
                    nZ[j] = tmpNode;
                }
                if (tracer != null)
                    tracer.AddData(new MDDNodeData("State space after SingleStep", nZ));
                // Early exits return the partial node without caching it.
                if (finishedWithCounterExample)
                {
                    nZ = nZ.ContainerNative.CheckInKill(nZ);
                    return nZ;
                }
                if (progressWindow != null && progressWindow.Skip)
                {
                    nZ = nZ.ContainerNative.CheckInKill(nZ);
                    return nZ;
                }
            }

            // Results are cached only on normal completion.
            nZ = nZ.ContainerNative.CheckInKill(nZ);
            singleStepCache.Add(new Tuple<int, int, int>(constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id), nZ);

            if (tracer != null)
                tracer.EndOperation("Normal return.", new MDDNodeData("Result", nZ));
            return nZ;
        }

        #region Circle detection

        #region Local hypergraphs

        /// <summary>
        /// Copies the prefix buffer so that a dictionary key is not changed when the buffer is
        /// reused for the next prefix.
        /// </summary>
        private T[] CloneArray<T>(T[] array)
        {
            T[] clone = new T[array.Length];
            array.CopyTo(clone, 0);
            return clone;
        }

        /// <summary>
        /// Builds an explicit graph over the distinct length-k prefixes of the node's non-zero
        /// paths: each prefix gets an index in depth-first order, is accepting if some continuation
        /// reaches an accepting automaton state, and gets edges from the encoded transitions.
        /// Returns the number of prefixes.
        /// </summary>
        private int CreateExplicitAbstraction(MDDNode states, MDDNode constraint, int k, out bool[] reachable, out bool[] accepting, out IntSet[] transitions, bool acceptingOnly = false)
        {
            // The size must match the number of prefixes that EncodeAbstractStates enumerates,
            // because indices are handed out by a counter.
            int size = CalculateExplicitSize(states, k);
            reachable = new bool[size]; accepting = new bool[size]; transitions = new IntSet[size];

            // Keys are int arrays, so a content-based comparer is needed; the default comparer
            // would compare references.
            Dictionary<int[], int> encoding = new Dictionary<int[], int>(new IntArrayComparer());
            int i = 0;
            // Encodes prefixes in the same depth-first order that CalculateExplicitSize counts, so
            // the counter ends at size.
            EncodeAbstractStates(states, encoding, accepting, ref i, new int[k], k);
            i = 0;
            for (; i < size; i++)
                transitions[i] = IntSet.GetInstance();
            // The from and to buffers are separate because a transition may change a local state
            // at any of the k levels.
            EncodeTransitions(states, constraint, encoding, transitions, new int[k], new int[k], k);

            i = 0;
            // Every prefix is marked reachable, since each one comes from a path present in the
            // node.
            for (; i < size; i++)
                reachable[i] = true; //states localben mindenki elérhető lesz
            return size;
        }

        /// <summary>
        /// Compares arrays element by element; it assumes equal lengths, which holds here because
        /// every key is k long.
        /// </summary>
        private class IntArrayComparer : IEqualityComparer<int[]>
        {
            public bool Equals(int[] x, int[] y)
            {
                for (int i = 0; i < x.Length; i++)
                    if (x[i] != y[i]) return false;
                return true;
            }

            /// <summary>
            /// Folds elements left to right, multiplying by 31 and XOR-ing each element; for
            /// example [1, 2] gives 0×31 XOR 1 = 1, then 1×31 XOR 2 = 29.
            /// </summary>
            public int GetHashCode(int[] obj)
            {
                int val = 0;
                for (int i = 0; i < obj.Length; i++)
                    val = (val * 31) ^ obj[i];
                return val;
            }
        }

        private void EncodeTransitions(MDDNode states, MDDNode constraint, Dictionary<int[], int> encoding, IntSet[] transitions, int[] from, int[] to, int k)
        {
            // At depth k, or at the terminal level, the identity path alone records no edge.
            if (k == 0 || states.LevelNumber == 0)
                return;
            for (int i = 0; i < states.EdgeCount; i++)
            {
                if (states[i] != null && !states[i].IsZeroNode)
                {
                    // Both buffers get the same value, since this branch leaves the current level
                    // unchanged.
                    from[from.Length - k] = i;
                    to[to.Length - k] = i;
                    MDDNode newConstraint = constraint == null ? null : PredicateConstraint.NextNode(constraint, i, states.LevelNumber);
                    EncodeTransitions(states[i], newConstraint, encoding, transitions, from, to, k - 1);
                }
            }
            foreach (Abstract2KEvent evt in groups.GetMDD2KGroup(states.LevelNumber).Events)
            {
                var transitionNode = evt.Root;
                foreach (var transition in transitionNode.GetAllPossibleTransitions(states.LevelNumber))
                {
                    if (states[transition.I] != null && !states[transition.I].IsZeroNode)
                    {
                        from[from.Length - k] = transition.I;
                        to[to.Length - k] = transition.J;
                        MDDNode newConstraint = constraint == null ? null : PredicateConstraint.NextNode(constraint, transition.J, states.LevelNumber);
                        // A null constraint means unconstrained; a zero constraint child cuts off
                        // this target.
                        if (newConstraint == null || !newConstraint.IsZeroNode)
                            EncodeTransition(transitionNode.GetChildren(states.LevelNumber, transition.I, transition.J), states[transition.I], newConstraint, encoding, transitions, from, to, k - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Follows a transition's lower part down to depth k and adds an edge from the source
        /// prefix to the target prefix once both have been encoded. Prefixes that are not in the
        /// encoding are ignored.
        /// </summary>
        private void EncodeTransition(MDD2KNode transition, MDDNode states, MDDNode constraint, Dictionary<int[], int> encoding, IntSet[] transitions, int[] from, int[] to, int k)
        {
            // An edge is added only when both prefixes exist in the node; a target outside the
            // node is ignored.
            if (k == 0 || states.LevelNumber == 0)
            {
                if (encoding.ContainsKey(from) && encoding.ContainsKey(to))
                {
                    transitions[encoding[from]].Add(encoding[to]);
                }
                return;
            }
            // On level 1 the transition diagram is taken from the constraint node's Extra, which
            // requires the constraint to be a HybridMDDNode<MDD2KNode>.
            if (states.LevelNumber == 1)
            {
                transition = (constraint as HybridMDDNode<MDD2KNode>).Extra;
            }
            // Only transitions whose source child exists are followed, and the constraint steps
            // along the target index.
            foreach (var transitionBit in transition.GetAllPossibleTransitions(states.LevelNumber))
            {
                if (states[transitionBit.I] != null && !states[transitionBit.I].IsZeroNode)
                {
                    from[from.Length - k] = transitionBit.I;
                    to[to.Length - k] = transitionBit.J;
                    MDDNode newConstraint = constraint == null ? null : PredicateConstraint.NextNode(constraint, transitionBit.J, states.LevelNumber);
                    if (newConstraint == null || !newConstraint.IsZeroNode)
                        EncodeTransition(transition.GetChildren(states.LevelNumber, transitionBit.I, transitionBit.J), states[transitionBit.I], newConstraint, encoding, transitions, from, to, k - 1);
                }
            }
        }

        /// <summary>
        /// Assigns consecutive indices to the node's non-zero path prefixes of length k in
        /// depth-first order and marks those with an accepting continuation. The counter i is
        /// shared by reference across the recursion.
        /// </summary>
        private void EncodeAbstractStates(MDDNode states, Dictionary<int[], int> encoding, bool[] accepting, ref int i, int[] stateFragments, int k)
        {
            // Reached at depth k or at the terminal level; the sub-node here stands for every
            // continuation of the prefix.
            if (k == 0 || states.LevelNumber == 0)
            {
                // The prefix buffer is reused, so a copy is stored as the key.
                encoding.Add(CloneArray<int>(stateFragments), i);
                MDDNode mirror = CopyIfFinal(states);
                if (mirror != null)
                {
                    if (!mirror.IsEmpty)
                        accepting[i] = true;
                }

                ++i;
                return;
            }
            // Non-zero edges are visited in ascending order, the same order CalculateExplicitSize
            // uses.
            for (int j = 0; j < states.EdgeCount; j++)
            {
                if (states[j] != null && !states[j].IsZeroNode)
                {
                    stateFragments[stateFragments.Length - k] = j;
                    EncodeAbstractStates(states[j], encoding, accepting, ref i, stateFragments, k - 1);
                }
            }
        }

        /// <summary>
        /// Counts the non-zero path prefixes of length depth; a terminal or depth 0 counts as one.
        /// For example, a node with non-zero children 0 and 3 and depth 1 gives 2.
        /// </summary>
        private int CalculateExplicitSize(MDDNode states, int depth)
        {
            if (depth == 0 || states.LevelNumber == 0)
                return 1;
            int size = 0;
            for (int i = 0; i < states.EdgeCount; i++)
            {
                if (states[i] != null && !states[i].IsZeroNode)
                    size += CalculateExplicitSize(states[i], depth - 1);
            }
            return size;
        }

        #endregion

        private List<IntSet> GetTransitionCircles(MDDNode states, MDDNode constraint, bool acceptingOnly = false)
        {
            // Only depth 0 or 1 is handled here; larger K throws.
            if (K > 1)
                throw new NotSupportedException("This feature is currently not supported.");

            bool[] reachable, accepting;
            IntSet[] transitions;
            int size;

            int nodeLevel = states.LevelNumber;
            MDD2KGroup group = groups.GetMDD2KGroup(nodeLevel);

            // The graph has one vertex per local state known to the group, and edges are indexed
            // by local state number.
            size = group.StatesCount;
            transitions = new IntSet[size];
            for (int i = 0; i < size; i++)
                transitions[i] = IntSet.GetInstance();
            // Each IntSet was taken from the pool for this call.
            foreach (Abstract2KEvent evt in group.Events)
            {
                var transitionNode = evt.Root;
                foreach (var transition in transitionNode.GetAllPossibleTransitions(nodeLevel))
                {
                    transitions[transition.I].Add(transition.J);
                }
            }
            reachable = new bool[size];
            accepting = new bool[size];
            {
                {
                    // A local state is a vertex only if the node has a non-zero child for it;
                    // transitions into other states are ignored by strongConnect.
                    for (int i = 0; i < size; i++)
                    {
                        if (states[i] != null && !states[i].IsZeroNode)
                        {
                            reachable[i] = true; //itt is reachable
                            MDDNode mirror = CopyIfFinal(states[i]);
                            if (mirror != null && !mirror.IsEmpty)
                                accepting[i] = true;
                        }
                        else
                        {
                            reachable[i] = false;
                            accepting[i] = false;
                        }
                    }
                    // The accepting flags are passed so that only SCCs with an accepting state are
                    // kept.
                    return FindCircles(size, reachable, transitions, accepting);
                }
            }
        }

        #region TransitionCircles

        /// <summary>
        /// Tarjan's strongly connected components over the vertices marked reachable. When no
        /// accepting array is given, every vertex counts as accepting. Only components that contain
        /// an accepting vertex and a real cycle (more than one vertex, or a self-loop) are
        /// returned.
        /// </summary>
        private List<IntSet> FindCircles(int n, bool[] reachable, IntSet[] transitions, bool[] accepting = null)
        {
            if (accepting == null)
            {
                accepting = new bool[n];
                for (int i = 0; i < n; i++)
                    accepting[i] = true;
            }
            // An index of -1 marks a vertex not yet visited.
            int[] index = new int[n];
            int[] lowlink = new int[n];
            for (int i = 0; i < n; i++)
            {
                index[i] = -1;
                lowlink[i] = -1;
            }
            int idx = 0;

            Stack<int> S = new Stack<int>();
            List<IntSet> SCCs = new List<IntSet>();

            int v;
            // Each reachable unvisited vertex starts a depth-first search; one search can cover
            // several vertices.
            for (v = 0; v < n; v++)
            {
                if (reachable[v] && index[v] < 0)
                    strongConnect(v, ref idx, index, lowlink, S, SCCs, n, reachable, transitions, accepting);
            }

            if (tracer != null)
                tracer.AddData(new LocalCircles(n, reachable, transitions, accepting, SCCs));

            return SCCs;
        }

        /// <summary>
        /// Recursive Tarjan step: gives v the next index, pushes it on the stack, and lowers
        /// lowlink[v] through unvisited successors and through successors still on the stack. When
        /// lowlink[v] equals index[v], it pops the component rooted at v.
        /// </summary>
        private void strongConnect(int v, ref int idx, int[] index, int[] lowlink, Stack<int> S, List<IntSet> SCCs, int n, bool[] reachable, IntSet[] transitions, bool[] accepting)
        {
            index[v] = idx;
            lowlink[v] = idx;
            ++idx;
            S.Push(v);

            // Successors that are not reachable are skipped, so only vertices with a non-zero
            // child form components.
            foreach (int w in transitions[v])
            {
                if (!reachable[w]) continue;
                if (index[w] < 0)
                {
                    strongConnect(w, ref idx, index, lowlink, S, SCCs, n, reachable, transitions, accepting);
                    lowlink[v] = Math.Min(lowlink[v], lowlink[w]);
                }
                else if (S.Contains(w))
                {
                    lowlink[v] = Math.Min(lowlink[v], index[w]);
                }
            }

            // v is the root of a component; the vertices above it on the stack, and v itself, form
            // the component.
            if (lowlink[v] == index[v])
            {
                IntSet current = IntSet.GetInstance();
                bool anyAccepting = false;
                int popped;
                do
                {
                    popped = S.Pop();
                    current.Add(popped);
                    if (accepting[popped])
                        anyAccepting = true;
                }
                while (v != popped);
                if (anyAccepting)
                {
                    // A single vertex without a self-loop has no cycle, so it is discarded even if
                    // it is accepting; for example {0, 1} with 0 to 1, 1 to 0 and 1 accepting is
                    // kept. Discarded sets go back to the pool through Dispose.
                    if (current.Count > 1 || transitions[v].Contains(v))
                        SCCs.Add(current);
                    else
                        current.Dispose();
                }
                else
                    current.Dispose();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Calls Initialize directly, so it throws if the object is already initialized.
        /// </summary>
        private void dg()
        {
            Initialize();
        }
        #endregion

    }
}
