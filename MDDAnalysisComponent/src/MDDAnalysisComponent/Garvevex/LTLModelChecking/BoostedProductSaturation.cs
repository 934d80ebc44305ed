/*
 * Decides whether a Petri net satisfies an LTL automaton by saturating, in one MDD, the product of
 * the net's reachable markings and the automaton's states. Level 1 of the MDD holds the automaton
 * state ID, and the higher levels hold local states of place groups. Initialize must run once
 * first: it compiles the automaton's atomic propositions against the net and builds the groups,
 * per-level events and the predicate constraint. Run then executes LtlModelChecking on a
 * large-stack worker thread, where LTLConsSaturate, LTLConsSatFire and LTLConsRelProd call one
 * another recursively to reach a fixpoint for each node and collect recurring states. After each
 * newly saturated node, DetectCircles looks for an accepting cycle by SCC search and alternating
 * reachability filters. The recursive methods share the memo caches, the counterexample flag and
 * the progress window's Skip flag, so a found cycle or an abort unwinds them early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using PetriNetBase;
using System.Windows.Forms;
using LtlChecker.Automata;
using MDDAnalysisComponent.Tracer.Entries;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.Tracer.Entries.Saturation;
using MDDAnalysisComponent.Tracer.Entries.Ltl;
using LtlChecker.Expressions;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.Events;
using System.Diagnostics;
using SaturationEntries = MDDAnalysisComponent.Tracer.Entries.Saturation;
using LtlEntries = MDDAnalysisComponent.Tracer.Entries.Ltl;
using Transition = LtlChecker.Automata.Transition;
using Node = LtlChecker.Expressions.Node;



namespace MDDAnalysisComponent.Garvevex.LTLModelChecking{
    /// <summary>
    /// Each instance owns one state-space MDD, its caches and the counterexample flag. A run's
    /// results stay readable through StateSpace, AcceptingStates and ResultAcceptingStatesInCircle
    /// after LtlModelChecking returns.
    /// </summary>
    public class BoostedProductSaturation : IProductSaturation{
        /// <summary>
        /// Passed to groups.CreateGroups during Initialize, which runs only once, so changing it
        /// after initialization does not rebuild the levels.
        /// </summary>
        protected LevelDecompositionMode levelDecomposition = LevelDecompositionMode.Unknown;
        /// <summary>
        /// Selects how DetectCircles picks candidate cycles. Values above 0 run the SCC search of
        /// GetTransitionCircles, which throws for values above 1. Zero or below treats every edge
        /// index of the node as one candidate set.
        /// </summary>
        private int k = 1;
        /// <summary>
        /// Maps a source node Id to its accepting-only copy from CopyIfFinal. A stored null means
        /// the subtree has no accepting state, which is why lookups test ContainsKey rather than
        /// the value.
        /// </summary>
        IDictionary<int, MDDNode> finalCache = new Dictionary<int, MDDNode>();
        /// <summary>
        /// Memoizes LTLSingleStep by (constraint Id or -1, node Id, transition Id negated for
        /// backward steps). The level is not part of the key, and a cached null is treated as a
        /// miss.
        /// </summary>
        private Dictionary<Tuple<int, int, int>, MDDNode> singleStepCache = new Dictionary<Tuple<int, int, int>, MDDNode>();
        private bool reRunTest;
        /// <summary>
        /// Written by the worker thread's catch block and read by Run after Join. The volatile
        /// modifier marks it as shared between the two threads.
        /// </summary>
        private volatile Exception exception;
        /// <summary>
        /// Each use of it in this class is guarded by a null check, so leaving it null turns
        /// profiling off.
        /// </summary>
        public Profiler profiler; //Not property so it can be set through the profiler control.
        public Tracer.Tracer tracer; //Not property so it can be set through the profiler control.
        /// <summary>
        /// Optional UI window. When it is set, Initialize is marshalled onto the window's thread
        /// through Invoke and progress is reported per level. Its Skip flag also makes the
        /// saturation steps stop and return what they have built so far.
        /// </summary>
        private SaturationProgress progressWindow;
        /// <summary>
        /// Set once DetectCircles reports an accepting cycle. The saturation, firing,
        /// relational-product and single-step loops test it after each edge and return their
        /// partially built nodes without caching them, so the whole recursion unwinds.
        /// </summary>
        private bool finishedWithCounterExample;
        protected List<List<PlaceNode>> leveling;
        /// <summary>
        /// Handed to the groups before CreateGroups and read back afterwards. A leveling set
        /// through the property is therefore used, and the leveling the groups settle on becomes
        /// visible to callers.
        /// </summary>
        private static int circledet;
        private static int totalpasses;
        

        #region Properties

        public Profiler Profiler {
            get { return profiler; }
            set { profiler = value; }
        }
        public Tracer.Tracer Tracer {
            get { return tracer; }
            set { tracer = value; }
        }

        

        public int K{ 
            get { return k; }
            set { k = value; }
        }

        private bool filterBenchmarkMode ;
        public bool FilterBenchmarkMode{
            get { return filterBenchmarkMode; }
            set { filterBenchmarkMode = value;}
        }

        private bool ssg = false;
        public bool SSG{
            get { return ssg; }
            set { ssg = value; }
        }
        /// <summary>
        /// This only negates the counterexample flag, so it also reads true before any run and
        /// after an aborted one.
        /// </summary>
        public bool VerificationPassed{
            get { return !finishedWithCounterExample; }
        }

        /// <summary>
        /// Built at the end of Initialize from the automaton, the shared proposition list and the
        /// groups' 2K-MDD. Before that it is null, and reading PredicateConstraintRoot throws a
        /// NullReferenceException.
        /// </summary>
        public PredicateMDD2K PredicateConstraint {get; private set;}
        public MDDNode PredicateConstraintRoot{ get { return PredicateConstraint.Mdd.Root; } }

        public LevelDecompositionMode LevelDecompositionMode{
            get { return levelDecomposition; }
            set { levelDecomposition = value; }
        }

        /// <summary>
        /// Counts the root's paths, which include the automaton state on level 1, so this is the
        /// number of product states rather than the number of markings.
        /// </summary>
        public long StateCount{
            get { return stateSpace.Root.SolutionCount; }
        }

        private LevelConsSatCache consfireCache;
        protected LevelsDescriptor<MDDNode, MDDFactory> mddLd;
        protected MDD stateSpace;
        protected bool generationFinished;
        protected bool initialized;
        protected PetriNet petriNet;
        public MDD StateSpace{
            get { return stateSpace; }
        }
        /// <summary>
        /// Projects the current root onto states whose automaton component is accepting. The result
        /// is null when no such state exists, and it is memoized in finalCache under the root's Id.
        /// </summary>
        public MDDNode AcceptingStates{
            get { return CopyIfFinal(StateSpace.Root); }
        }
        /// <summary>
        /// A null projection means there is no accepting product state, which is reported as 0.
        /// </summary>
        public long AcceptingStateCount{
            get { 
                MDDNode nodeRoot = AcceptingStates;
                if (nodeRoot == null)
                    return 0;
                else
                    return nodeRoot.SolutionCount;
            }
        }
        public MDD2KGroups Groups{ //Test only
            get { return groups; }
        }
        public List<List<PlaceNode>> Leveling {
            get { return leveling; }
            set { leveling = value; }
        }
        #endregion

        /// <summary>
        /// Leaves the progress window null, so Initialize and the check run on the calling threads,
        /// with no UI marshalling and no Skip abort.
        /// </summary>
        public BoostedProductSaturation(PetriNet pn, Automaton automaton,bool reRunTest)
        {
            petriNet = pn;
            this.automaton = automaton;
            this.progressWindow = null;
            this.reRunTest = reRunTest;
        }
        /// <summary>
        /// With a window, Initialize is later invoked on the window's thread and Skip can abort the
        /// run. Here reRunTest keeps its default false.
        /// </summary>
        public BoostedProductSaturation(PetriNet pn, Automaton automaton, SaturationProgress progressWindow = null)
        {
            petriNet = pn;
            this.automaton = automaton;
            this.progressWindow = progressWindow;
        }
        //This method was split up to allow the saturation algorithm to be run without modifying
        //the state spaxe, to allow successive runs.
        private void Initialize(){
            // Initialization is one-shot. Run and LtlModelChecking test the initialized flag
            // before calling it, so repeated runs reuse the groups, events and level descriptor.
            if(initialized)
                throw new InvalidOperationException("The object is already initialized.");

            // The net is reset before the propositions are compiled against its places.
            petriNet.ResetNet();

            // The same list instance is given to the LTL groups and later to PredicateMDD2K. The
            // predicate constraint therefore sees the list's contents as they are after the groups
            // have been created.
            List<IPredicateStatesDescriptor> statesList = new List<IPredicateStatesDescriptor>();

            // Coloured nets compile propositions against coloured places and build their groups
            // through the coloured factory singleton, which is also set as the groups' factory.
            // Other nets use plain places and uncoloured groups.
            if(petriNet.GetNetType().HasColouredNode){
                foreach (AtomicProposition p in automaton.Alphabet)
                    p.CompileColoured(petriNet.GetColouredPlaces());
                MDD2KColouredGroups groupsBoost = MDDAnalysisComponent.Garvevex.OperationData.Factory.MDD2KColouredDJSaturationFactory.GetSingletonInstance().CreateGroups();

                groupsBoost.Factory = MDDAnalysisComponent.Garvevex.OperationData.Factory.MDD2KColouredDJSaturationFactory.GetSingletonInstance();
                groups = new MDD2KLTLGroups<MDD2KColouredGroups, Coloured2KEvent>(groupsBoost, automaton, statesList);
            }
            else{
                foreach (AtomicProposition p in automaton.Alphabet)
                    p.Compile(petriNet.GetPlaces());
                groups = new MDD2KLTLGroups<MDD2KUnColouredGroups, UnColoured2KEvent>(new MDD2KUnColouredGroups(), automaton, statesList);
            }
            // CreateGroups may replace the leveling, so it is copied back afterwards.
            groups.Leveling = leveling;
            groups.CreateGroups(petriNet, levelDecomposition);
            leveling = groups.Leveling;
            // There is one MDD level per group. The same descriptor is shared by the groups and by
            // stateSpace, so both index levels the same way.
            mddLd = new LevelsDescriptor<MDDNode, MDDFactory>(groups.GroupCount);
            groups.LevelDescriptor = mddLd;
            stateSpace = new MDD(mddLd);
            // These calls follow the descriptor assignment. PredicateMDD2K below reads
            // groups.Mdd2K, so it has to come after them.
            groups.InitialMDD2Ks(mddLd);
            groups.CreateEvents();
            PredicateConstraint = new PredicateMDD2K(automaton, statesList, groups.Mdd2K);
            // Only the first acceptance set is used. Its state IDs are the level-1 edge indices
            // that CopyIfFinal treats as accepting.
            acceptingStates = new HashSet<int>();
            foreach(State s in automaton.AcceptanceSets[0])
                acceptingStates.Add(s.ID);
            initialized = true;
            // Sized by the group count. This cache holds the saturation and relational-product
            // memo tables per level.
            consfireCache = new LevelConsSatCache(groups.GroupCount);
        }
        private Automaton automaton;
        private HashSet<int> acceptingStates;
        private MDD2KGroups groups;
        /// <summary>
        /// Generates the state space.
        /// </summary>
        public TimeSpan Run()
        {
            // Cleared so that a failure from an earlier run is not rethrown.
            exception = null;
            // Invoke runs Initialize synchronously on the window's thread, so initialization is
            // complete before the worker thread starts.
            if(!initialized){
                if(progressWindow == null)
                    Initialize();
                else{
                    progressWindow.Invoke(new MethodInvoker(() => Initialize()));
                }
            }

            // Drops the nodes held from a previous run without killing them. LtlModelChecking
            // rebuilds the root afterwards.
            stateSpace.ClearNodesWithoutKilling();
            DateTime started = DateTime.Now;
        
            // 0x2000000 bytes is a 32 MiB maximum stack. This gives room for the deep mutual
            // recursion of saturation, relational product and circle detection across all levels.
            Thread t = new Thread(LtlModelChecking,0x2000000);
            t.Priority = ThreadPriority.AboveNormal;
            t.Name = "LTL model checking";
            t.SetApartmentState(ApartmentState.STA);
            
            Console.WriteLine("LTL checking started.");
            t.Start();
            // Join makes Run blocking, so the returned time covers the whole check, including both
            // saturation passes.
            t.Join();
            // The worker stores its exception instead of letting it escape the thread. It is
            // rethrown here, as the inner exception, on the caller's thread.
            if(exception != null)
                throw new Exception("An exception occured running the algorithm.", exception);

            return DateTime.Now - started;
        }

        /// <summary>
        /// Parameterless entry point used as the worker thread's start method. It builds the
        /// initial state from the automaton.
        /// </summary>
        public void LtlModelChecking(){
            LtlModelChecking(null);
        }

        /// <summary>
        /// When initialState is given, it is copied level by level into a fresh MDD on this
        /// instance's descriptor, instead of the initial state being built from the automaton's
        /// initial transitions.
        /// </summary>
        public void LtlModelChecking(MDD initialState){
            try{
                if(!initialized){
                    if(progressWindow == null)
                        Initialize();
                    else{
                        progressWindow.Invoke(new MethodInvoker(() => Initialize()));
                    }
                }
                // The job is sized by the group count, and each saturated level reports back
                // through UpdateJob.
                if(progressWindow != null)
                    progressWindow.InitJob(groups.GroupCount);
                if(initialState == null)
                    CreateInitialState();
                else{
                    CopyInitialState(initialState);
                    stateSpace.MaintainNodes();
                } 
                if(tracer != null){
                    tracer.AddData(new MDDNodeData("Predicate constraint", PredicateConstraint.Mdd.Root));
                    tracer.AddData(new MDDNodeData("Initial state", StateSpace.Root));
                }
                // Both memo tables are emptied so that no entry from an earlier run is returned
                // during this one.
                stateSpace.ClearCaches();
                consfireCache.ClearCaches();
                Stopwatch watch = new Stopwatch();
                watch.Start();
                // First pass: forward saturation constrained by the predicate MDD, with circle
                // detection on. The timing is printed in seconds, so 2500 ms shows as 2.5s.
                stateSpace.Root = LTLConsSaturate(stateSpace.Root, PredicateConstraintRoot, false, true);
                watch.Stop();
                Console.WriteLine("First run: {0}s", watch.ElapsedMilliseconds / 1000.0);
                // The root is rebuilt from the initial state, so the second pass starts over
                // instead of continuing from the first pass's result.
                CreateInitialState();
                // The level is the Top of the event at the middle index; with 7 events that is
                // element 3. Only that level's relational-product cache and the whole saturation
                // cache are cleared, so the second pass reuses the relational products of all
                // other levels.
                int topGroup = groups.Events.ElementAt(groups.Events.Count / 2).Top;
                Console.WriteLine("Clearing cache on level {0}", topGroup);

                consfireCache.ClearCacheBOOSTEDCONSRELPROD(topGroup);
                consfireCache.ClearCacheCONSSAT();
                watch.Restart();
                stateSpace.Root = LTLConsSaturate(stateSpace.Root, PredicateConstraintRoot, false, true);
                watch.Stop();

                Console.WriteLine("Second run: {0}s", watch.ElapsedMilliseconds / 1000.0);
                // Set once both passes have returned, including when they stopped early because of
                // a counterexample or an abort.
                generationFinished = true;
                if(profiler != null)
                    profiler.Stop();
                if(tracer != null){
                    tracer.AddData(new Data(){
                        Name = "Result", 
                        Text = finishedWithCounterExample ? "Verification failed." : "Verification successful."
                    });
                    // ResultAcceptingStatesInCircle stays null when no cycle was found.
                    tracer.AddData(new MDDNodeData(
                        "Counterexample",
                        ResultAcceptingStatesInCircle
                    ));
                }
                // An abort takes precedence over the verdict, because the counterexample flag may
                // be unset only because the search stopped.
                if(progressWindow != null && progressWindow.Skip)
                    Console.WriteLine("Verification aborted.");
                else if(finishedWithCounterExample)
                    Console.WriteLine("Verification failed. The accepting states in the counter example are saved in 'counterexamples.png'.");
                else
                    Console.WriteLine("Verification is successful. The model satisfies the specification!");
            }
            catch(Exception e){
                // Storing the exception keeps it from escaping the worker thread as an unhandled
                // exception, which would end the process. Run rethrows it instead.
                this.exception = e;
            }
            // Profiling data from an aborted or failed run is flagged as invalid.
            if(profiler != null && ((progressWindow != null && progressWindow.Skip) || exception != null))
                profiler.Invalid = true;
        }

        protected void CreateInitialState(){
            // The chain built below replaces the root, so the previous nodes are released first
            // without being killed.
            stateSpace.ClearNodesWithoutKilling();
            // s holds the child for the next level up, starting from the one-terminal.
            MDDNode s = stateSpace.LevelsDescriptor.TerminalONE;
            List<AtomicProposition> oktars = new List<AtomicProposition>();
            // Levels 2 to TopGroupNumber are net groups, and local state 0 is used as each group's
            // initial local state. It is confirmed as reachable if the group has not seen it yet.
            for(int i = 2; i<= groups.TopGroupNumber; i++){
                if(!groups.GetAbstractGroup(i).GloballyReachableStates.Contains(0))
                    groups.Confirm(i,0);
                // Collects the propositions that hold in local state 0 of the groups, that is, the
                // propositions true in the initial marking.
                oktars.AddRange(((IPredicateStatesDescriptor)groups.GetAbstractGroup(i).StatesDescriptor).GetValidPropositions(0));
            }
            // Level 1 holds the automaton component, and its edge index is an automaton state ID.
            MDDNode t = stateSpace.NewNode(1);
            List<Transition> q = new List<Transition>();

            // Every outgoing transition of every initial automaton state is a candidate first
            // step.
            foreach(LtlChecker.Automata.State initState in automaton.InitialStates)
            {
                foreach(Transition transition in initState.Outgoing)
                    q.Add(transition);
            }
          // A transition is kept when each positive atomic proposition on it is in oktars and each
          // negated one is not; other expression kinds do not block it. For example, with p true
          // initially, an edge labelled p into state 4 sets t[4], while an edge labelled not p is
          // dropped.
          foreach(Transition z in q)
          {
            bool add = true;
            foreach(Node n in z.EdgeExpressions)
            {
                if(n is AtomicProposition)
                {
                    
                    if(!oktars.Contains((AtomicProposition)n))
                        add = false;
                }
                else if(n is LtlChecker.Expressions.Negation)
                {
                   
                    if(oktars.Contains((AtomicProposition)((LtlChecker.Expressions.Negation)n).Argument))
                        add = false;
                }
            }
            // The transition's target state becomes an initial automaton component pointing to the
            // one-terminal. Kept transitions that share a target set the same edge.
            if(add)
                t[z.Output.ID] = s;
          }
          
            // The checked-in node replaces the working node and becomes the child for the level
            // above.
            t = t.ContainerNative.CheckInKill(t);
            s = t;
            // Stacks one node per group level whose only edge is 0. The root is therefore a single
            // path of initial local states over the automaton node.
            for(int i = 2; i <=groups.TopGroupNumber; i++){
                t = stateSpace.NewNode(i);
                t[0] = s;
                t = t.ContainerNative.CheckInKill(t);
                s = t;
                // Ensures the level reports at least one edge, so that loops bounded by
                // GetEdgeCount, as in CopyIfFinal, reach edge 0.
                if (this.groups.LevelDescriptor.GetEdgeCount(i) < 1)
                {
                    this.groups.LevelDescriptor.SetEdgeCount(i, 1);
                }
            }
            stateSpace.Root = s;
        }
        protected void CopyInitialState(MDD initialState){
            // Replaces stateSpace with a fresh MDD on the same descriptor, so earlier nodes are no
            // longer reachable from it.
            stateSpace = new MDD(stateSpace.LevelsDescriptor);
            // Maps node Ids of the source MDD to their copies. The two terminals are seeded first
            // so that the lowest level can resolve its children.
            var translation = new Dictionary<int, MDDNode>();
            translation.Add(initialState.LevelsDescriptor.TerminalONE.Id, stateSpace.LevelsDescriptor.TerminalONE);
            translation.Add(initialState.LevelsDescriptor.TerminalZERO.Id, stateSpace.LevelsDescriptor.TerminalZERO);

            // Levels are copied bottom-up, so each child Id is already in the map when its parent
            // is copied. A missing Id would throw KeyNotFoundException.
            for(int i = 1; i < stateSpace.LevelsDescriptor.LevelCount; i++){
                foreach(MDDNode oldNode in initialState.NodesOnLevel(i)){
                    // Zero nodes are not copied; they are mapped to this level's shared zero node.
                    if(oldNode.IsZeroNode)
                        translation.Add(oldNode.Id, stateSpace.GetContainer(i).ZeroNode);
                    else{
                        MDDNode newNode = stateSpace.GetContainer(i).NewNode();
                        for(int k = 0; k < oldNode.EdgeCount; k++){
                            newNode[k] = translation[oldNode[k].Id];
                        }
                        // The map records the checked-in node, so parents copied later point at
                        // checked-in children.
                        newNode = newNode.ContainerNative.CheckIn(newNode);
                        translation.Add(oldNode.Id, newNode);
                    }
                }
            }
            // The root is translated like any other node, so it must lie on one of the copied
            // levels.
            stateSpace.Root = translation[initialState.Root.Id];
        }
        #region Saturation
        /// <summary>
        /// Null-propagating child lookup: a missing constraint stays null. With a predicate, the
        /// child comes from predicate.NextNode, which is how forward steps descend the predicate
        /// MDD. Without one it is the plain edge, which is how backward steps descend.
        /// </summary>
        private static MDDNode ChildrenIfNotNull(MDDNode node, int idx, PredicateMDD2K predicate = null){
            if(node == null) 
                return null;
            else
                return ChildrenIfNotNull(node, idx, node.LevelNumber, predicate);
        }
        /// <summary>
        /// This overload takes the level explicitly for NextNode. Callers pass the level of the
        /// state node, not the level of the constraint.
        /// </summary>
        private static MDDNode ChildrenIfNotNull(MDDNode node, int idx, int level, PredicateMDD2K predicate = null){
            if(node == null) 
                return null;
            if(predicate != null)
                return predicate.NextNode(node, idx, level);
            else
                return node[idx];
        }
        /// <summary>
        /// Saturates node under constraint. First, every nonzero child on a globally reachable
        /// local state is saturated recursively. Then every event of this level is fired through
        /// LTLConsSatFire until a whole pass adds nothing. The recurring states reported by the
        /// firings are gathered in sv and handed to DetectCircles together with the saturated node.
        /// Setting reverse makes constraint children plain edges and swaps the transition
        /// direction. Turning enableCircleDetection off skips DetectCircles, which
        /// FilterWithReachableStates relies on.
        /// </summary>
        protected MDDNode LTLConsSaturate(MDDNode node, MDDNode constraint, bool reverse = false, bool enableCircleDetection = true){
            if(profiler != null){
                profiler.PhaseStarted(Phases.StateDiscovery);
                profiler.MethodCall(Methods.Saturate);
            }
            if(tracer != null){
                tracer.StartOperation(new SaturationEntries.Saturate(node, constraint, reverse, enableCircleDetection));
            }
            if(node.LevelNumber == 0){
                if(tracer != null)
                    tracer.EndOperation("Level number of Node was 0.", new MDDNodeData("Result", node));
                return node;
            }
            // A terminal constraint is only valid together with a terminal node, which has already
            // returned above.
            if(constraint != null && constraint.LevelNumber == 0)
                throw new InvalidOperationException("ConsSaturate is not valid on terminal level.");
            // The key is the level, the constraint Id (or -1 for none), and the node Id, negated
            // for backward saturation. Forward and backward results for node 12 are therefore
            // stored under 12 and -12.
            MDDNode retVal = consfireCache.GetFromCacheCONSSAT(node.LevelNumber,constraint == null?-1 : constraint.Id, (reverse? -node.Id : node.Id));
            if(retVal != null){                
                if(profiler != null)
                  profiler.CacheHit(Caches.Saturate);
                if(tracer != null)
                    tracer.EndOperation("Cache hit.", new MDDNodeData("Cache result", retVal));
                if(progressWindow != null)
                    progressWindow.UpdateJob(node.LevelNumber);
                return retVal;
            }
            if(profiler != null)
                profiler.CacheMiss(Caches.Saturate);
            
            MDDNode sNode = node;           
            int currentGroup = sNode.LevelNumber;
            MDD2KGroup group = groups.GetMDD2KGroup(currentGroup);


            // Working copy built in the node's container. It is checked in only when returned.
            MDDNode temporary = node.ContainerNative.NewNode();

            
            // Only local states already confirmed reachable for this group are visited. Local
            // states discovered by firing are confirmed there.
            foreach(int i in groups.GetAbstractGroup(currentGroup).GloballyReachableStates){
                if(!sNode[i].IsZeroNode){
                    // A child is saturated when a constraint exists and its forward successor at i
                    // is nonzero, or when there is no constraint and the level is above 1.
                    // Otherwise it is copied unchanged; on level 1 the children are terminals,
                    // which saturation would return as they are.
                    if((constraint == null && temporary.LevelNumber > 1) 
                        || (constraint != null && !PredicateConstraint.NextNode(constraint, i, currentGroup).IsZeroNode)){
                        temporary[i] = LTLConsSaturate(
                            sNode[i],
                            constraint == null?null:(reverse?ChildrenIfNotNull(constraint,i):PredicateConstraint.NextNode(constraint, i, sNode.LevelNumber)),
                            reverse,
                            enableCircleDetection
                        );
                        if(tracer != null)
                            tracer.AddData(new MDDNodeData("State space after saturating " + i + ". edge" , temporary));
                    }
                    else{
                        temporary[i] = sNode[i];
                        if(tracer != null)
                            tracer.AddData(new MDDNodeData("State space after keeping " + i + ". edge" , temporary));
                    }
                    // A cycle found below stops the work. The partial node is checked in and
                    // returned without being cached.
                    if(finishedWithCounterExample){
                        temporary = temporary.ContainerNative.CheckInKill(temporary);
                        if(tracer != null)
                            tracer.EndOperation("Found circle in lower levels.", new MDDNodeData("Result", temporary));
                        if(progressWindow != null)
                            progressWindow.UpdateJob(currentGroup);
                        return temporary;
                    }                    
                    // An abort returns the partial node in the same way, also without caching.
                    if(progressWindow != null && progressWindow.Skip) {
                        temporary = temporary.ContainerNative.CheckInKill(temporary);
                        if(tracer != null)
                            tracer.EndOperation("Job aborted.", new MDDNodeData("Result", temporary));
                        if(progressWindow != null)
                            progressWindow.UpdateJob(currentGroup);
                        return temporary;
                    }
                }
            }                        
            // Collects, per local state of this level, the recurring states reported by the
            // firings.
            MDDNode sv = node.ContainerNative.NewNode();
            bool ischange = true;

            // Fixpoint loop. Each pass fires every event that has a transition MDD, and ischange
            // is ORed with each firing, so a single change triggers another full pass.
            while(ischange == true){
                    ischange = false;
                    foreach(Abstract2KEvent currentEvent in group.Events){
                        if(tracer != null)
                            tracer.AddData(new EventNode("Processing event...", currentEvent));
                        if(currentEvent.Root != null){
                            ischange = ischange | LTLConsSatFire(ref temporary, currentEvent.Root, constraint, ref sv, reverse, enableCircleDetection);
                            if(tracer != null)
                                tracer.AddData(new MDDNodeData("State space after SatFire", temporary));
                            if(finishedWithCounterExample){
                                temporary = temporary.ContainerNative.CheckInKill(temporary);
                                if(tracer != null)
                                    tracer.EndOperation("Found circle in lower levels.", new MDDNodeData("Result", temporary));
                                if(progressWindow != null)
                                    progressWindow.UpdateJob(currentGroup);
                                return temporary;
                            }
                            if(progressWindow != null && progressWindow.Skip) {
                                temporary = temporary.ContainerNative.CheckInKill(temporary);
                                if(tracer != null)
                                    tracer.EndOperation("Job aborted.", new MDDNodeData("Result", temporary));
                                if(progressWindow != null)
                                    progressWindow.UpdateJob(currentGroup);
                                return temporary;
                            }
                        }
                    }
            }
            // Both the node and the recurring set are checked in before caching and circle
            // detection.
            temporary = temporary.ContainerNative.CheckInKill(temporary);
            sv = sv.ContainerNative.CheckInKill(sv);            
            // The result is cached before circle detection, so a later hit for the same key
            // returns it without running DetectCircles again.
            consfireCache.PutInCacheCONSSAT(node.LevelNumber,constraint == null? -1 : constraint.Id,(reverse? -node.Id : node.Id),temporary);
       
            MDDNode circleStates;
            // A cycle found here sets the flag that makes all enclosing calls return early.
            if(enableCircleDetection && DetectCircles(temporary, constraint, sv, out circleStates)){
                ResultAcceptingStatesInCircle = circleStates;
                finishedWithCounterExample = true;
            }
            if(tracer != null)
                tracer.EndOperation("Normal return.", new MDDNodeData("Result", temporary));
            if(progressWindow != null)
                progressWindow.UpdateJob(currentGroup);
            return temporary;
        }

        /// <summary>
        /// Accepting states of the cycle found by detection; null until one is found.
        /// </summary>
        public MDDNode ResultAcceptingStatesInCircle{ get; private set; }
        /// <summary>
        /// Seeds the union constraint with the states already present under edge i, or with null
        /// when there are none. This lets LTLConsRelProd tell whether the targets it reaches are
        /// new.
        /// </summary>
        private MDDNode NullOrLowerNode(MDDNode node, int i){
            if(node == null || node.IsZeroNode)
                return null;
            return node[i];
        }
        /// <summary>
        /// Local function of SAT.
        /// </summary>
        /// <returns>Whether the state space changed or not.</returns>
        protected bool LTLConsSatFire(ref MDDNode node, MDD2KNode f, MDDNode constraint, ref MDDNode recurringStates, bool reverse = false, bool enableCircleDetection = true){
            if(profiler != null)
                profiler.MethodCall(Methods.SatFire);
            if(tracer != null){
                tracer.StartOperation(new SaturationEntries.SatFire(node, f, constraint, recurringStates, reverse, enableCircleDetection));
            }
            // node is an unchecked working node owned by LTLConsSaturate and is updated in place
            // through ref, as is recurringStates. Level 0 is rejected.
            int lvl = node.LevelNumber;
            if(lvl < 1) throw new Exception();
            MDD2KGroup group = groups.GetMDD2KGroup(lvl);
            bool isChanged = true;
            int changes = 0;
            // Repeats all (I, J) pairs of f at this level until a pass changes nothing, so states
            // added under J can fire as sources in the next pass. changes counts every update and
            // decides the return value.
            while (isChanged)
            {
                isChanged = false;
                foreach (var cord in f.GetAllPossibleTransitions(lvl))
                {
                    int i = cord.I, j = cord.J;
                    // Backward firing swaps the pair, so i is always the source edge read from
                    // node and j the edge written.
                    if(reverse){
                        i = cord.J;
                        j = cord.I;
                    }
                    // Targets excluded by the constraint are skipped. Forward firing tests the
                    // predicate successor; backward firing tests the plain constraint edge.
                    if(constraint != null){
                        if((reverse? constraint[j].IsZeroNode : PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode))
                            continue;
                    }
                    
                    // The states already under j act as the union constraint. When LTLConsRelProd
                    // leaves it non-null, every state produced was already present, so only the
                    // recurring states are recorded.
                    MDDNode constraintLower = NullOrLowerNode(node, j);
                    MDDNode lowerRecurring;
                    MDDNode newNode = LTLConsRelProd(
                        node[i], 
                        f.GetChildren(lvl, cord.I, cord.J), 
                        reverse?
                            ChildrenIfNotNull(constraint, j): 
                            ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint), 
                        ref constraintLower,
                        out lowerRecurring,
                        reverse,
                        enableCircleDetection
                    );
                    // Recurring states are accumulated per target j whether or not anything new
                    // was added.
                    recurringStates[j] = stateSpace.UnionNodeLocal(recurringStates[j], lowerRecurring);
                    
                    // The image is merged only when the union constraint came back null. Change is
                    // detected by reference comparison, so a union that returns node[j] counts as
                    // no change.
                    if(constraintLower == null){
                        newNode = stateSpace.UnionNodeLocal(node[j], newNode);
                        if(newNode != node[j])
                        {
                            // A newly reached local state is confirmed with the groups before it
                            // is stored.
                            if(!group.GloballyReachableStates.Contains(j))
                                groups.Confirm(lvl,j);
                            node[j] = newNode;
                            isChanged = true;
                            changes++;
                        }
                    }
                                        
                    if(tracer != null) tracer.AddData(new MDDNodeData("State space after SatRecFire", node));
                    
                    // Returns whether anything has changed so far, even when stopping early.
                    if(finishedWithCounterExample){                    
                        if(tracer != null)
                            tracer.EndOperation("Found circle in lower levels.", new Data(){Name = "Result", Text = changes > 0 ? "State space changed." : "State space unchanged."});
                        return changes>0;
                    }                    
                    if(progressWindow != null && progressWindow.Skip) {
                        if(tracer != null)
                            tracer.EndOperation("Job aborted.", new Data(){Name = "Result", Text = changes > 0 ? "State space changed." : "State space unchanged."});
                        return changes > 0;
                    }
                }

            }
            if(tracer != null) tracer.EndOperation("Normal return.", new Data(){Name = "Result", Text = changes > 0 ? "State space changed." : "State space unchanged."});
            return changes > 0;
        }
        /// <summary>
        /// Calculates the result of the RELPROD between a node and a 2K-MDD.
        /// </summary>
        /// <param name="node">An MDD on the lower level.</param>
        /// <param name="f">A transition MDD.</param>
        /// <returns>The result of the relational product.</returns>
        protected MDDNode LTLConsRelProd(MDDNode node, MDD2KNode f, MDDNode constraint,ref MDDNode unionConstraint, out MDDNode recurringStates, bool reverse, bool enableCircleDetection){
            if(profiler != null)
                profiler.MethodCall(Methods.SatRecFire);
            if(tracer != null){
                tracer.StartOperation(new SaturationEntries.SatRecFire(node, f, constraint, unionConstraint, reverse, enableCircleDetection));
            }
            //OPTIMIZATION: Last level reading
            bool isActiveConstraint = false;
            // On level 1 in forward mode, the event's transition is replaced by the automaton
            // transition MDD carried as Extra in the predicate node, and isActiveConstraint turns
            // off constraint pruning for this level. A constraint that is not a hybrid node
            // throws.
            int currentLevel = node.LevelNumber;
            if(currentLevel == 1 && !reverse && f!=null && !f.IsZeroNode)
            {
                var node2KMDD = constraint as HybridMDDNode<MDD2KNode>;
                if(node2KMDD == null) throw new Exception("First level node in constraint was not a hybrid node.");
                f = node2KMDD.Extra;
                isActiveConstraint = true;
                if(tracer != null) 
                    tracer.AddData(new MDD2KNodeData("Transition constraint activated", f));
            }
            //Terminal node reached            
            if(f.LevelNumber == 0)
            {

                //If transition false, invalid step.
                if(f.IsZeroNode)
                {
                    // A zero transition means no step. The lower container's zero node is
                    // returned, and unionConstraint stays as it was passed in.
                    recurringStates = node.ContainerNative.LowerContainer.ZeroNode; //Should never be used.
                    if(tracer != null){
                        tracer.AddData(new MDDNodeData("Recurring states assigned", recurringStates));
                        tracer.EndOperation("Transition is zero-node on level 0.", new MDDNodeData("Result", node.ContainerNative.LowerContainer.ZeroNode));
                    }
                    return node.ContainerNative.LowerContainer.ZeroNode;
                }
                
                //Check integrity
                if(groups.Mdd2K.LevelsDescriptorNative.TerminalONE != f)
                    throw new Exception("Error with 2K-MDD terminal nodes.");
                // A zero union constraint means nothing is present under this target, so it
                // becomes null and the caller merges. A non-zero one means states already exist
                // there, so node is reported as recurring and the caller skips the merge.
                if(unionConstraint!=null && unionConstraint.IsZeroNode)
                    unionConstraint = null;
                    
                //Valid step
                if(unionConstraint != null && !unionConstraint.IsZeroNode)
                    recurringStates = node;
                else
                    recurringStates = stateSpace.ZeroNode(0);
                
                if(tracer != null) {
                    tracer.AddData(new MDDNodeData("Union constraint assigned", unionConstraint));
                    tracer.AddData(new MDDNodeData("Recurring states assigned", recurringStates));
                    tracer.EndOperation("Transition is one-node on level 0.", new MDDNodeData("Result", node));
                }
                // A one transition leaves the remaining levels unchanged, so node itself is the
                // image.
                return node;
                
            }

            //Cashe
            MDDNode cachedUnionCss;
            MDDNode cachedRecurring;
            // Keyed by level, constraint, node, transition (negated for backward) and union
            // constraint Id. A hit also restores the union constraint and the recurring states
            // stored with the result.
            MDDNode retVal = consfireCache.GetFromCacheBOOSTEDCONSRELPROD(
                node.LevelNumber,
                constraint==null? -1 : constraint.Id,
                node.Id, 
                reverse ? -f.Id : f.Id,
                unionConstraint == null? -1 : unionConstraint.Id,
                out cachedUnionCss,
                out cachedRecurring
            );
            if(retVal != null){
                if(profiler != null)
                    profiler.CacheHit(Caches.SatRecFire);
                unionConstraint = cachedUnionCss;
                recurringStates = cachedRecurring;
                if(tracer != null) {
                    tracer.AddData(new MDDNodeData("Union constraint assigned", unionConstraint));
                    tracer.AddData(new MDDNodeData("Recurring states assigned", recurringStates));
                    tracer.EndOperation("Cache hit.", new MDDNodeData("Result", retVal));
                }
                return retVal;
            }
            if(profiler != null)
                profiler.CacheMiss(Caches.SatRecFire);
            MDD2KGroup group = groups.GetMDD2KGroup(currentLevel);
            MDDNode newNode = stateSpace.NewNode(currentLevel);
            // Recurring states are built per target edge j at this level, alongside newNode.
            recurringStates = stateSpace.NewNode(currentLevel);
            

            
            bool isCHA = false;
            foreach (var cord in f.GetAllPossibleTransitions(currentLevel))
            {
                int i = cord.I, j = cord.J;
                if(reverse){
                    i = cord.J;
                    j = cord.I;
                }
                // Transition pairs with a zero child are not expected from the iterator; such a
                // pair throws.
                if(f.GetChildren(currentLevel, cord.I, cord.J).IsZeroNode)
                    throw new Exception("Ilyen csomópontot nem szabadna visszakapni.");
                    
                // When the automaton MDD has been substituted on level 1, constraint pruning is
                // skipped.
                if(constraint != null && !isActiveConstraint){
                    if((reverse? constraint[j].IsZeroNode :PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode))
                        continue;
                }
                // Each target's union constraint is the matching child of the one passed in, so
                // presence is checked path by path.
                MDDNode constraintLower = NullOrLowerNode(unionConstraint, j);
                MDDNode lowerRecurring;
                
                MDDNode relprod = LTLConsRelProd(
                    node[i], 
                    f.GetChildren(currentLevel, cord.I, cord.J), 
                    reverse?
                        ChildrenIfNotNull(constraint, j): 
                        ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint), 
                    ref constraintLower,
                    out lowerRecurring,
                    reverse,
                    enableCircleDetection
                );
                recurringStates[j] = stateSpace.UnionNodeLocal(recurringStates[j], lowerRecurring);
                
                // isCHA records whether any target received new states.
                if(constraintLower == null){
                    relprod = stateSpace.UnionNodeLocal(newNode[j], relprod);
                    if(relprod != newNode[j])
                    {
                        if(!group.GloballyReachableStates.Contains(j))
                            groups.Confirm(currentLevel,j);
                        newNode[j] = relprod;
                        isCHA = true;
                    }
                }

                
                if(tracer != null) tracer.AddData(new MDDNodeData("State space after SatRecFire", newNode));
                
                // Early exits check in both nodes and return without caching, leaving the union
                // constraint as updated so far.
                if(finishedWithCounterExample){
                    newNode = newNode.ContainerNative.CheckInKill(newNode);
                     recurringStates = recurringStates.ContainerNative.CheckInKill(recurringStates);
                    if(tracer != null) {
                        tracer.AddData(new MDDNodeData("Recurring states assigned", recurringStates));
                        tracer.EndOperation("Found circle in lower levels.", new MDDNodeData("Result", newNode));
                    }
                    return newNode;
                }
                if(progressWindow != null && progressWindow.Skip) {
                    newNode = newNode.ContainerNative.CheckInKill(newNode);
                    recurringStates = recurringStates.ContainerNative.CheckInKill(recurringStates);
                    if(tracer != null) 
                        tracer.EndOperation("Job aborted.", new MDDNodeData("Result", newNode));
                    return newNode;
                }
            }
            newNode = newNode.ContainerNative.CheckInKill(newNode);
            recurringStates = recurringStates.ContainerNative.CheckInKill(recurringStates);
            if(tracer != null) 
                tracer.AddData(new MDDNodeData("Recurring states assigned", recurringStates));
            
            // New states may enable further events at this level, so a changed image is saturated
            // before it is cached and returned.
            if(isCHA)
                newNode = LTLConsSaturate(newNode, constraint, reverse, enableCircleDetection);
            // When new states appeared, the cached union constraint is null, matching the null
            // handed back to the caller below.
            consfireCache.PutInCacheBOOSTEDCONSRELPROD(
                node.LevelNumber,
                constraint==null? -1 : constraint.Id, 
                node.Id, 
                reverse ? -f.Id : f.Id, 
                unionConstraint == null? -1 : unionConstraint.Id,
                newNode, 
                isCHA? null : unionConstraint, 
                recurringStates
            );
            // Null tells the caller that the image contains new states and must be merged.
            if(isCHA)
            {
                unionConstraint = null;
                if(tracer != null) 
                    tracer.AddData(new MDDNodeData("Union constraint assigned", unionConstraint));
            }
            if(tracer != null) 
                tracer.EndOperation(
                    (finishedWithCounterExample ? "Found circle in lower levels." : "Normal return."), 
                    new MDDNodeData("Result", newNode)
                );
            return newNode;
        }

        #endregion
        
        #region Circle detection
        ///<summary>
        ///Detects circles in the state space.
        ///</summary>
        private bool DetectCircles(MDDNode states, MDDNode constraint, MDDNode recurringStates, out MDDNode acceptingStatesInCircle){
            // Benchmark mode evaluates every early-exit condition instead of stopping at the
            // first, so that the profiler sees both optimization flags.
            if(filterBenchmarkMode)
                return DetectCirclesBenchmark(states, constraint, recurringStates, out acceptingStatesInCircle);
            if(tracer != null) 
                tracer.StartOperation(new LtlEntries.DetectCircles(states, constraint, recurringStates));
            if(profiler != null){
                profiler.MethodCall(Methods.DetectCircles);
                profiler.PhaseStarted(Phases.CircleDetection);
            }
            // Early exits, in order: no states, no recurring states collected during firing, no
            // events on this level, and no accepting states below.
            if(states == null || states.IsEmpty){
                acceptingStatesInCircle = null;
                if(profiler != null)
                    profiler.PhaseEnded(Phases.CircleDetection);
                if(tracer != null) 
                    tracer.EndOperation(
                        "States was empty or null.", 
                        new Data(){Name = "Result", Text = "False, no circle found."}
                    );
                return false;
            }
            // The profiler records which shortcut ended detection: (true, false) here, and (false,
            // true) for an empty list of SCCs.
            if(recurringStates == null || recurringStates.IsEmpty){ 
                acceptingStatesInCircle = null;
                if(profiler != null){
                    profiler.RegisterOptimizations(true, false);
                    profiler.PhaseEnded(Phases.CircleDetection);
                }
                if(tracer != null) 
                    tracer.EndOperation(
                        "Recurring states was empty or null.", 
                        new Data(){Name = "Result", Text = "False, no circle found."}
                    );
                return false;
            }
            if(groups.GetMDD2KGroup(states.LevelNumber).Events.Count == 0){ 
                acceptingStatesInCircle = null;
                if(profiler != null)
                    profiler.PhaseEnded(Phases.CircleDetection);
                if(tracer != null) 
                    tracer.EndOperation(
                        "Event list was empty or null.", 
                        new Data(){Name = "Result", Text = "False, no circle found."}
                    );
                return false;
            }
            
            // Accepting-only projection of the saturated node. It serves as the starting accepting
            // set of every candidate.
            MDDNode final = GenerateFinalStates(states);
            if(tracer != null) tracer.AddData(new MDDNodeData("Accepting states", final));
            if(final == null || final.IsEmpty){ 
                acceptingStatesInCircle = null;
                if(profiler != null)
                    profiler.PhaseEnded(Phases.CircleDetection);
                if(tracer != null) 
                    tracer.EndOperation(
                        "Final states was empty or null.", 
                        new Data(){Name = "Result", Text = "False, no circle found."}
                    );
                return false;
            }
            List<IntSet> potentialCircles;
            // With K above 0, the candidates are SCCs of this level's local transition graph that
            // contain a reachable accepting local state. If there are none, no cycle is reported
            // at this level.
            if(K > 0){
                potentialCircles = GetTransitionCircles(states, constraint, true);
                if(potentialCircles.Count == 0){ 
                    acceptingStatesInCircle = null;
                    if(profiler != null){
                        profiler.RegisterOptimizations(false, true);
                        profiler.PhaseEnded(Phases.CircleDetection);
                    }
                    if(tracer != null) tracer.EndOperation("There were no potential circles.", new Data(){Name = "Result", Text = "False, no circle found."});
                    return false;
                }
            }
            else{
                // Otherwise a single candidate holds every edge index of the node, for example 0
                // to 4 for a node with five edges, so transitions are not limited by SCC.
                potentialCircles = new List<IntSet>();
                IntSet circle = IntSet.GetInstance();
                for(int i = 0; i < states.EdgeCount; i++)
                    circle.Add(i);
                potentialCircles.Add(circle);
            }
            MDDNode[] finalStates = new MDDNode[potentialCircles.Count];
            MDDNode[] sourceStates = new MDDNode[potentialCircles.Count];
            MDDNode[] targetStates = new MDDNode[potentialCircles.Count];
            for(int i = 0; i < potentialCircles.Count; i++){
                finalStates[i] = final;
                // Source states are one backward step from the recurring states, kept inside the
                // saturated states by passing those as the constraint. Targets are one forward
                // step from the sources under the predicate constraint. Both are restricted to the
                // candidate's local states.
                sourceStates[i] = GenerateSourceStates(recurringStates, states, potentialCircles[i]);
                targetStates[i] = GenerateTargetStates(sourceStates[i], constraint, potentialCircles[i]);
                // An abort returns no cycle immediately.
                if(progressWindow != null && progressWindow.Skip){
                    acceptingStatesInCircle = null;
                    return false;
                }
            }
            // Returns the current accepting set of the candidate that reported a cycle, or null.
            acceptingStatesInCircle = CalculateFixedPoint(constraint, potentialCircles, finalStates, sourceStates, targetStates);
            // Candidate sets come from IntSet.GetInstance and are handed back with Dispose.
            for(int i = 0; i < potentialCircles.Count; i++)
                potentialCircles[i].Dispose();
            if(tracer != null) tracer.EndOperation("Normal return.", new Data(){Name = "Result", Text = acceptingStatesInCircle != null ? "True, found a circle" : "False, no circle found."});
            return acceptingStatesInCircle != null;
        }
        /// <summary>
        /// Same procedure as DetectCircles, but the projection and the SCCs are always computed.
        /// This lets the profiler register both shortcut flags whenever states, events and
        /// accepting states exist. Skip is not checked here.
        /// </summary>
        private bool DetectCirclesBenchmark(MDDNode states, MDDNode constraint, MDDNode recurringStates, out MDDNode acceptingStatesInCircle){
            if(tracer != null) tracer.StartOperation(new LtlEntries.DetectCircles(states, constraint, recurringStates));
            if(profiler != null){
                profiler.MethodCall(Methods.DetectCircles);
                profiler.PhaseStarted(Phases.CircleDetection);
            }
            bool noStates, noRecurring, noEvents, noAccepting, noK;
            noStates = noRecurring = noEvents = noAccepting = noK = false;
            if(states == null || states.IsEmpty )                                   noStates    = true;
            if(recurringStates == null || recurringStates.IsEmpty)                  noRecurring = true;
            if(groups.GetMDD2KGroup(states.LevelNumber).Events.Count == 0)          noEvents    = true;
            MDDNode final = GenerateFinalStates(states);
            if(tracer != null) tracer.AddData(new MDDNodeData("Accepting states", final));
            if(final == null || final.IsEmpty)                                      noAccepting = true;
            List<IntSet> potentialCircles;
            if(K > 0){
                potentialCircles = GetTransitionCircles(states, constraint, true);
                if(potentialCircles.Count == 0)                                     noK         = true;
            }
            else{
                potentialCircles = new List<IntSet>();
                IntSet circle = IntSet.GetInstance();
                for(int i = 0; i < states.EdgeCount; i++)
                    circle.Add(i);
                potentialCircles.Add(circle);
            }
            if(!noStates && !noEvents && !noAccepting && profiler != null)
                profiler.RegisterOptimizations(noRecurring, noK);
            if(noStates || noRecurring || noEvents || noAccepting || noK){
                acceptingStatesInCircle = null;
                if(profiler != null)
                    profiler.PhaseEnded(Phases.CircleDetection);
                if(tracer != null) 
                    tracer.EndOperation(
                        "States, recurring states, event list, accepting states or potential circles was empty or null.", 
                        new Data(){Name = "Result", Text = "False, no circle found."}
                    );
                return false;
            }
            MDDNode[] finalStates = new MDDNode[potentialCircles.Count];
            MDDNode[] sourceStates = new MDDNode[potentialCircles.Count];
            MDDNode[] targetStates = new MDDNode[potentialCircles.Count];
            for(int i = 0; i < potentialCircles.Count; i++){
                finalStates[i] = final;
                sourceStates[i] = GenerateSourceStates(recurringStates, states, potentialCircles[i]);
                targetStates[i] = GenerateTargetStates(sourceStates[i], constraint, potentialCircles[i]);
            }
            acceptingStatesInCircle = CalculateFixedPoint(constraint, potentialCircles, finalStates, sourceStates, targetStates);
            for(int i = 0; i < potentialCircles.Count; i++)
                potentialCircles[i].Dispose();
            if(tracer != null) tracer.EndOperation("Normal return.", new Data(){Name = "Result", Text = acceptingStatesInCircle != null ? "True, found a circle" : "False, no circle found."});
            return acceptingStatesInCircle != null;
        }
        /// <summary>
        /// Alternately shrinks three sets per candidate: sources to those reachable from its
        /// accepting states, targets to one step from the sources, and accepting states to those
        /// reachable from the targets. Each filter intersects, so the sets only shrink. An empty
        /// result retires the candidate, and an unchanged result reports a cycle. The loop ends
        /// when every candidate is retired, or when a cycle was reported after at least three
        /// filter passes.
        /// </summary>
        private MDDNode CalculateFixedPoint(MDDNode constraint, List<IntSet> potentialCircles, MDDNode[] finalStates, MDDNode[] sourceStates, MDDNode[] targetStates){
            int iterations = 0;
            DetectionState filterResult = DetectionState.Pending;
            //Actually a boolean vector.
            bool[] finished = new bool[potentialCircles.Count];
            int finishedCount = 0;
            
            // Index of the candidate that last reported a cycle; its accepting set is the one
            // returned.
            int circuitIndex = -1;
            // Example: if pass 2 reports a cycle, iterations is 2, so pass 3 still runs. If pass 3
            // also reports one, iterations becomes 3 and the loop stops with that candidate.
            while(!(filterResult == DetectionState.NoCircle || (filterResult == DetectionState.Circle && iterations >= 3))){
                //targetStates = src < target
                
                for(int i = 0; i < potentialCircles.Count; i++){
                    if(!finished[i]){
                        // Pass 1: sources reachable from the accepting states.
                        DetectionState currentFilterResult = FilterWithReachableStates(ref sourceStates[i], finalStates[i], constraint);
                        if(currentFilterResult == DetectionState.NoCircle){
                            finished[i] = true;
                            finishedCount++;
                            if(finishedCount == potentialCircles.Count)
                                filterResult = DetectionState.NoCircle;
                        }
                        else if(currentFilterResult == DetectionState.Circle){
                            filterResult = DetectionState.Circle;
                            circuitIndex = i;
                            if(iterations >= 3)
                                break;
                        }
                    }
                }
                iterations++;
                // Between passes the result is reset to Pending, so a cycle reported by an earlier
                // pass does not end the loop on its own.
                if(filterResult == DetectionState.NoCircle || (filterResult == DetectionState.Circle && iterations >= 3))
                    break;
                filterResult = DetectionState.Pending;
                //SRC < src
                for(int i = 0; i < potentialCircles.Count; i++){
                    if(!finished[i]){
                        // Pass 2: targets reachable in one step from the remaining sources, within
                        // the candidate.
                        DetectionState currentFilterResult = FilterSingleStep(ref targetStates[i], sourceStates[i], constraint, potentialCircles[i]);
                        if(currentFilterResult == DetectionState.NoCircle){
                            finished[i] = true;
                            finishedCount++;
                            if(finishedCount == potentialCircles.Count)
                                filterResult = DetectionState.NoCircle;
                        }
                        else if(currentFilterResult == DetectionState.Circle){
                            filterResult = DetectionState.Circle;
                            circuitIndex = i;
                            if(iterations >= 3)
                                break;
                        }
                    }
                }
                iterations++;
                if(filterResult == DetectionState.NoCircle || (filterResult == DetectionState.Circle && iterations >= 3))
                    break;
                filterResult = DetectionState.Pending;
                //Sink < src
                for(int i = 0; i < potentialCircles.Count; i++){
                    if(!finished[i]){
                        // Pass 3: accepting states reachable from the remaining targets.
                        DetectionState currentFilterResult = FilterWithReachableStates(ref finalStates[i], targetStates[i], constraint);
                        if(currentFilterResult == DetectionState.NoCircle){
                            finished[i] = true;
                            finishedCount++;
                            if(finishedCount == potentialCircles.Count)
                                filterResult = DetectionState.NoCircle;
                        }
                        else if(currentFilterResult == DetectionState.Circle){
                            filterResult = DetectionState.Circle;
                            circuitIndex = i;
                            if(iterations >= 3)
                                break;
                        }
                    }
                }
                iterations++;
                if(filterResult == DetectionState.NoCircle || (filterResult == DetectionState.Circle && iterations >= 3))
                    break;
            }
            if(profiler != null)
                profiler.CircleDetPasses(iterations);
            // A cycle returns that candidate's current accepting set. The source and target sets
            // are only traced.
            if(filterResult == DetectionState.Circle){
                if(profiler != null)
                    profiler.PhaseEnded(Phases.CircleDetection);
                if(tracer != null){
                    tracer.AddData(new MDDNodeData("Accepting state in circle", finalStates[circuitIndex]));
                    tracer.AddData(new MDDNodeData("Source states in circle", sourceStates[circuitIndex]));
                    tracer.AddData(new MDDNodeData("Target states in circle", targetStates[circuitIndex]));
                }
                return finalStates[circuitIndex];

            }
            if(profiler != null)
                profiler.PhaseEnded(Phases.CircleDetection);
            // No candidate stabilized before all of them were retired.
            return null;
        }
        ///<summary>
        ///Filters a state space with final states.
        ///</summary>
        private MDDNode GenerateFinalStates(MDDNode states){
            // Thin wrapper over CopyIfFinal, so it shares that method's cache.
            MDDNode retVal = CopyIfFinal(states);
            return retVal;
        }
        
        /// <summary>
        /// Recursively keeps only the paths whose level-1 edge is an accepting automaton state, and
        /// returns null rather than a zero node when none remains. For example, a level-1 node with
        /// edges 0 and 2 to the one-terminal and accepting set {2} becomes a node with only edge 2.
        /// </summary>
        private MDDNode CopyIfFinal(MDDNode source){
            if(finalCache.ContainsKey(source.Id)){
                if(profiler != null)
                    profiler.CacheHit(Caches.FinalStates);
                return finalCache[source.Id];
            }
            if(profiler != null)
                profiler.CacheMiss(Caches.FinalStates);
            MDDNode node = stateSpace.NewNode(source.LevelNumber);
            LevelsDescriptor<MDDNode, MDDFactory> ld = stateSpace.LevelsDescriptor;
            if(source.LevelNumber == 1){
                bool found = false;
                // The bound is the larger of the level's edge count and the node's, and each edge
                // is checked for null before use.
                for(int i = 0; i < Math.Max(ld.GetEdgeCount(1), source.EdgeCount); i++){
                    if(source[i] != null && !source[i].IsZeroNode && acceptingStates.Contains(i)){
                        found = true;
                        node[i] = ld.TerminalONE;
                    }
                }
                // Only non-empty results are checked in. Otherwise the working node is dropped and
                // null is returned.
                if(found)
                    node = stateSpace.CheckInKill(1,node);
                else
                    node = null;
            }
            else{
                int levelNumber = source.LevelNumber;
                bool found = false;
                for(int i = 0; i < Math.Max(ld.GetEdgeCount(levelNumber), source.EdgeCount); i++){
                    if(source[i] != null && !source[i].IsZeroNode){
                        MDDNode newNode = CopyIfFinal(source[i]);
                        if(newNode != null){
                            found = true;
                            node[i] = newNode;
                        }
                    }
                }
                if(found)
                    node = stateSpace.CheckInKill(levelNumber, node);
                else
                    node = null;
            }
            // Nulls are cached too. The ContainsKey test at the top keeps Add from seeing an Id
            // twice.
            finalCache.Add(source.Id, node);
            return node;
        }
        /// <summary>
        /// Filters the <code>target</code> array with the <code>filter</code>
        /// using the <code>constraint</code> for saturation.
        /// WARNING: This method should only be used with final states!
        //          without final states will do analysis as usual and not give
        //          correct answer for <code>testIfCycle</code> couple methods.
        /// </summary>
        /// <returns>Whether to continue the algorithm.</returns>
        private DetectionState FilterWithReachableStates(ref MDDNode target, MDDNode filter, MDDNode constraint){
            if(tracer != null)
                tracer.StartOperation(new LtlEntries.FilterReachable(target, filter, constraint));
            
            // Saturates forward from filter without circle detection, so this check cannot recurse
            // into DetectCircles or set the counterexample flag.
            MDDNode currentNode = LTLConsSaturate(filter, constraint, false, false);
            // Classification of the result: empty means no cycle for this candidate, equal to
            // target means the set is stable, and anything else means it shrank. For example, 5
            // targets of which 3 are reachable give Pending and leave 3.
            MDDNode intersection = StateSpace.IntersectNodeLocal(currentNode, target);
            if(tracer != null) 
                tracer.AddData(new MDDNodeData("Filtered target", intersection));

            DetectionState retVal;

            if(intersection.IsEmpty)
                retVal = DetectionState.NoCircle;
            else if(intersection.Equals(target))
                retVal = DetectionState.Circle;
            else
                retVal = DetectionState.Pending;
            
            // target is replaced even when unchanged, so callers always hold the filtered set.
            target = intersection;
            if(tracer != null) tracer.EndOperation("Normal return.", new LtlEntries.DetectionStateData(retVal));
            return retVal;
        }

        private DetectionState FilterSingleStep(ref MDDNode target, MDDNode filter, MDDNode constraint, IntSet sccConstraint){
            if(tracer != null) 
                tracer.StartOperation(new LtlEntries.FilterSingleStep(target, filter, constraint, sccConstraint));
            // Same classification as FilterWithReachableStates, but with one step inside the
            // candidate instead of full saturation.
            MDDNode steps = GenerateTargetStates(filter, constraint, sccConstraint);
            MDDNode intersection = StateSpace.IntersectNodeLocal(steps, target);
            if(tracer != null) tracer.AddData(new MDDNodeData("Filtered target", intersection));

            DetectionState retVal;

            if(intersection.IsEmpty)
                retVal = DetectionState.NoCircle;
            else if(intersection.Equals(target))
                retVal = DetectionState.Circle;
            else
                retVal = DetectionState.Pending;
            
            target = intersection;
            if(tracer != null) tracer.EndOperation("Normal return.", new LtlEntries.DetectionStateData(retVal));
            return retVal;
        }

        private MDDNode GenerateTargetStates(MDDNode states, MDDNode constraint, IntSet sccConstraint){
            if(tracer != null) 
                tracer.StartOperation(new LtlEntries.GenerateTargetStates(states, constraint, sccConstraint));
            int currentLevel = states.LevelNumber;
            MDD2KGroup group = groups.GetMDD2KGroup(currentLevel);
            MDDNode cpy = states;
            MDDNode newStates = stateSpace.NewNode(currentLevel);
            foreach(Abstract2KEvent currentEvent in group.Events){
                if(tracer != null) 
                    tracer.AddData(new EventNode("Processing event...", currentEvent));
                if(currentEvent.Root != null)
                {
                    MDD2KNode current2Kmdd = currentEvent.Root;
                    foreach (var cord in current2Kmdd.GetAllPossibleTransitions(currentLevel))
                    {
                        int i = cord.I, j = cord.J;
                        if(!sccConstraint.Contains(i) || !sccConstraint.Contains(j))
                            continue;
                        if(constraint != null && PredicateConstraint.NextNode(constraint, j, cpy.LevelNumber).IsZeroNode)
                            continue;
                        MDDNode newNode = LTLSingleStep(
                            cpy[i], 
                            current2Kmdd.GetChildren(currentLevel, cord.I, cord.J),
                            ChildrenIfNotNull(constraint, j, cpy.LevelNumber, PredicateConstraint),
                            false
                        );
                        newStates[j] = stateSpace.UnionNodeLocal(newStates[j], newNode); 
                        if(tracer != null) tracer.AddData(new MDDNodeData("State space after SingleStep", newStates));
                    }
                }
            }
            newStates = StateSpace.CheckInKill(currentLevel, newStates);
            if(tracer != null) tracer.EndOperation("Normal return.", new MDDNodeData("Result", newStates));
            return newStates;
        }
        private MDDNode GenerateSourceStates(MDDNode states, MDDNode constraint, IntSet sccConstraint){
            if(tracer != null) tracer.StartOperation(new LtlEntries.GenerateSourceStates(states, constraint, sccConstraint));
            int currentLevel = states.LevelNumber;
            MDD2KGroup group = groups.GetMDD2KGroup(currentLevel);
            MDDNode cpy = states;
            MDDNode newStates = stateSpace.NewNode(currentLevel);
            foreach(Abstract2KEvent currentEvent in group.Events){
                if(tracer != null) tracer.AddData(new EventNode("Processing event...", currentEvent));
                if(currentEvent.Root != null)
                {
                    MDD2KNode current2Kmdd = currentEvent.Root;
                    foreach (var cord in current2Kmdd.GetAllPossibleTransitions(currentLevel))
                    {
                        int i = cord.J, j = cord.I;
                        if(!sccConstraint.Contains(i) || !sccConstraint.Contains(j))
                            continue;
                        if(constraint != null && constraint[j].IsZeroNode)
                            continue;
                        MDDNode newNode = LTLSingleStep(
                            cpy[i], 
                            current2Kmdd.GetChildren(currentLevel, cord.I, cord.J),
                            ChildrenIfNotNull(constraint, j),
                            true
                        );
                        newStates[j] = stateSpace.UnionNodeLocal(newStates[j], newNode); 
                        if(tracer != null) tracer.AddData(new MDDNodeData("State space after SingleStep", newStates));
                    }
                }
            }
            newStates = StateSpace.CheckInKill(currentLevel, newStates);
            if(tracer != null) tracer.EndOperation("Normal return.", new MDDNodeData("Result", newStates));
            return newStates;
        }


        /// <summary>
        /// Applies transition f once, without saturation or recurring-state bookkeeping, to build
        /// source and target sets. It mirrors the level-1 substitution, pruning and per-target
        /// union of LTLConsRelProd, but memoizes in singleStepCache.
        /// </summary>
        protected MDDNode LTLSingleStep(MDDNode node, MDD2KNode f, MDDNode constraint, bool reverse){
            if(tracer != null) 
                tracer.StartOperation(new LtlEntries.SingleStep(node, f, constraint, reverse));
            if(profiler != null)
                profiler.MethodCall(Methods.SatRecFire);
            bool isActiveConstraint = false;
            int currentLevel = node.LevelNumber;
            if(currentLevel == 1 && !reverse && f!=null && !f.IsZeroNode){
                var node2KMDD = constraint as HybridMDDNode<MDD2KNode>;
                if(node2KMDD == null) throw new Exception("First level node in constraint was not a hybrid node.");
                f = node2KMDD.Extra;
                isActiveConstraint = true;
                if(tracer != null) 
                    tracer.AddData(new MDD2KNodeData("Transition constraint activated", f));
            }
            //Terminal node reached            
            if(f.LevelNumber == 0){
                //If transition false, invalid step.
                if(f.IsZeroNode){
                    if(tracer != null)
                        tracer.EndOperation("Transition is zero-node on level 0.", new MDDNodeData("Result", node.ContainerNative.LowerContainer.ZeroNode));
                    return node.ContainerNative.LowerContainer.ZeroNode;
                }                
                //Check integrity
                if(groups.Mdd2K.LevelsDescriptorNative.TerminalONE != f)
                    throw new Exception("Error with 2K-MDD terminal nodes.");                    
                //Valid step
                if(tracer != null)
                    tracer.EndOperation("Transition is one-node on level 0.", new MDDNodeData("Result", node));
                return node;
            }
            //Level number not 0 anymore, but node is already 0, invalid.
            
            if(currentLevel == 0)
                return node;
            //Cashe
            MDDNode currentCache;
            // A stored null is ignored and the result is recomputed.
            if(singleStepCache.TryGetValue(
                new Tuple<int, int, int>(
                    constraint==null? -1 : constraint.Id,
                    node.Id, 
                    reverse ? -f.Id : f.Id
                ), 
                out currentCache)
                && currentCache != null
            ){
                if(profiler != null)
                    profiler.CacheHit(Caches.SingleStep);
                if(tracer != null) tracer.EndOperation("Cache hit.", new MDDNodeData("Result", currentCache));
                return currentCache;
            }
            if(profiler != null)
                profiler.CacheMiss(Caches.SingleStep);
            MDD2KGroup group = groups.GetMDD2KGroup(currentLevel);
            MDDNode newNode = stateSpace.NewNode(currentLevel);

            foreach (var cord in f.GetAllPossibleTransitions(currentLevel)){
                int i = cord.I, j = cord.J;
                if(reverse){
                    i = cord.J;
                    j = cord.I;
                }
                if(f.GetChildren(currentLevel, cord.I, cord.J).IsZeroNode)
                    throw new Exception("Ilyen csomópontot nem szabadna visszakapni.");                    
                if(constraint != null && !isActiveConstraint){
                    if((reverse? constraint[j].IsZeroNode : PredicateConstraint.NextNode(constraint, j, node.LevelNumber).IsZeroNode))
                        continue;
                }                
                MDDNode step = LTLSingleStep(
                    node[i], 
                    f.GetChildren(currentLevel, cord.I, cord.J), 
                    reverse ? ChildrenIfNotNull(constraint, j): ChildrenIfNotNull(constraint, j, node.LevelNumber, PredicateConstraint), 
                    reverse
                );
                // Union per target. A changed entry confirms a newly reached local state, as in
                // the relational product.
                step = stateSpace.UnionNodeLocal(newNode[j], step);
                if(step != newNode[j])
                {
                    if(!group.GloballyReachableStates.Contains(j))
                        groups.Confirm(currentLevel, j);
                    newNode[j] = step;
                }
                if(tracer != null) 
                    tracer.AddData(new MDDNodeData("State space after SingleStep", newNode));
                
                // Early exits check in the partial node and skip the cache.
                if(finishedWithCounterExample){
                    newNode = newNode.ContainerNative.CheckInKill(newNode);
                    return newNode;
                }
                if(progressWindow != null && progressWindow.Skip){
                    newNode = newNode.ContainerNative.CheckInKill(newNode);
                    return newNode;
                }
            }
            newNode = newNode.ContainerNative.CheckInKill(newNode);
            // Only complete results are cached.
            singleStepCache.Add(new Tuple<int, int, int>(constraint == null? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id),newNode);
            if(tracer != null) 
                tracer.EndOperation("Normal return.", new MDDNodeData("Result", newNode));
            return newNode;
        }

        #endregion

        #region Explicit conversion
        /// <summary>
        /// Dictionary keys must not share the fragment array, because the recursion keeps
        /// overwriting it.
        /// </summary>
        private T[] CloneArray<T>(T[] array){
            T[] dup = new T[array.Length];
            array.CopyTo(dup, 0);
            return dup;
        }
        /// <summary>
        /// Compares by content so that encoded paths can be looked up. Lengths are assumed equal,
        /// since every key here has length k.
        /// </summary>
        private class IntArrayComparer : IEqualityComparer<int[]>{
            public bool Equals(int[] x, int[] y){
                for(int i = 0; i < x.Length; i++)
                    if(x[i] != y[i])
                        return false;
                return true;
            }
            /// <summary>
            /// The hash is result * 31 XOR each element, with the multiplication applied first. For
            /// {1, 2} it gives (0*31)^1 = 1, then (1*31)^2 = 29.
            /// </summary>
            public int GetHashCode(int[] obj){
                int result = 0;
                for(int i = 0; i < obj.Length; i++)
                    result = result * 31 ^ obj[i];
                return result;
            }
        }
        /// <summary>
        /// Builds an explicit graph over the distinct paths of the top k levels. Each path gets a
        /// number and is marked accepting if an accepting product state lies below it, and
        /// transitions link paths that an event connects. Every encoded state is marked reachable,
        /// and the path count is returned.
        /// </summary>
        private int CreateExplicitAbstraction(MDDNode states, MDDNode constraint, int k, out bool[] reachable, out bool[] accepting, out IntSet[] transitions, bool acceptingOnly = false){
            int size = CalculateExplicitSize(states, k);
            reachable = new bool[size];
            accepting = new bool[size];
            transitions = new IntSet[size];
           
            var translation = new Dictionary<int[], int>(new IntArrayComparer());
            int n = 0;
            // Numbers the paths depth-first in edge order, starting at 0.
            EncodeAbstractStates(states, translation, accepting, ref n, new int[k], k);
            n = 0;
            for(;n < size; n++)
                transitions[n] = IntSet.GetInstance();
            EncodeTransitions(states, constraint, translation, transitions, new int[k], new int[k], k);
            n = 0;
            for(; n < size; n++)
                reachable[n] = true;
            return size;
        }
        /// <summary>
        /// Walks the top k levels with identical from and to prefixes. At each level it first
        /// recurses, so steps taken lower down keep this prefix. It then adds the steps that start
        /// here, using this level's events, or on level 1 the automaton MDD in the hybrid
        /// constraint.
        /// </summary>
        private void EncodeTransitions(MDDNode states, MDDNode constraint, Dictionary<int[], int> encoding, IntSet[] transitions, int[] from, int[] to, int k){
            if(k == 0 || states.LevelNumber == 0)
                return;
            for(int i = 0; i < states.EdgeCount; i++){
                if(states[i] != null && !states[i].IsZeroNode){
                    // Position from.Length - k is this level's slot. With k = 2, the top level
                    // writes slot 0 and the next level slot 1.
                    from[from.Length - k] = i;
                    to[to.Length - k] = i;
                    MDDNode newConstraint = constraint == null? 
                        null : 
                        PredicateConstraint.NextNode(constraint, i, states.LevelNumber);
                    EncodeTransitions(states[i], newConstraint, encoding, transitions, from, to, k - 1);
                }
            }
            if(states.LevelNumber == 1){
                var f = (constraint as HybridMDDNode<MDD2KNode>).Extra;
                foreach(DisposableIJPair cord in f.GetAllPossibleTransitions(states.LevelNumber)){
                    if(states[cord.I] != null && !states[cord.I].IsZeroNode){
                        from[from.Length - k] = cord.I;
                        to[to.Length - k] = cord.J;
                        MDDNode newConstraint = constraint == null? 
                            null : 
                            PredicateConstraint.NextNode(constraint, cord.J, states.LevelNumber);
                        if(newConstraint == null || !newConstraint.IsZeroNode)
                            EncodeTransition(f.GetChildren(states.LevelNumber, cord.I, cord.J), states[cord.I], newConstraint, encoding, transitions, from, to, k - 1);
                    }
                }
            }
            else{
                foreach(Abstract2KEvent e in groups.GetMDD2KGroup(states.LevelNumber).Events){
                    var f = e.Root;
                    foreach(DisposableIJPair cord in f.GetAllPossibleTransitions(states.LevelNumber)){
                        if(states[cord.I] != null && !states[cord.I].IsZeroNode){
                            from[from.Length - k] = cord.I;
                            to[to.Length - k] = cord.J;
                            MDDNode newConstraint = constraint == null? 
                                null : 
                                PredicateConstraint.NextNode(constraint, cord.J, states.LevelNumber);
                            if(newConstraint == null || !newConstraint.IsZeroNode)
                                EncodeTransition(f.GetChildren(states.LevelNumber, cord.I, cord.J), states[cord.I], newConstraint, encoding, transitions, from, to, k - 1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Follows one transition MDD down the remaining levels, writing source and target slots.
        /// When the depth is used up, an edge is added only if both paths were encoded, so steps
        /// that lead outside the encoded paths are dropped.
        /// </summary>
        private void EncodeTransition(MDD2KNode transition, MDDNode states, MDDNode constraint, Dictionary<int[], int> encoding, IntSet[] transitions, int[] from, int[] to, int k){
            if(k == 0 || states.LevelNumber == 0){
                if(encoding.ContainsKey(from) && encoding.ContainsKey(to))
                    transitions[encoding[from]].Add(encoding[to]);
                return;
            }
            if(states.LevelNumber == 1)
                transition = (constraint as HybridMDDNode<MDD2KNode>).Extra;
            foreach(DisposableIJPair cord in transition.GetAllPossibleTransitions(states.LevelNumber)){
                if(states[cord.I] != null && !states[cord.I].IsZeroNode){
                    from[from.Length - k] = cord.I;
                    to[to.Length - k] = cord.J;
                    MDDNode newConstraint = constraint == null? 
                        null : 
                        PredicateConstraint.NextNode(constraint, cord.J, states.LevelNumber);
                    if(newConstraint == null || !newConstraint.IsZeroNode)
                        EncodeTransition(transition.GetChildren(states.LevelNumber, cord.I, cord.J), states[cord.I], newConstraint, encoding, transitions, from, to, k - 1);
                }
            }
        }
        private void EncodeAbstractStates(MDDNode states, Dictionary<int[], int> encoding, bool[] accepting, ref int i, int[] stateFragments, int k){
            if(k == 0 || states.LevelNumber == 0){
                // The fragment array is cloned because the recursion keeps overwriting it.
                encoding.Add(CloneArray<int>(stateFragments), i);
                var final = CopyIfFinal(states);
                if(final != null && !final.IsEmpty)
                    accepting[i] = true;
                i++;
                return;
            }
            for(int n = 0; n < states.EdgeCount; n++){
                if(states[n] != null && !states[n].IsZeroNode){
                    stateFragments[stateFragments.Length - k] = n;
                    EncodeAbstractStates(states[n], encoding, accepting, ref i, stateFragments, k - 1);
                }
            }
        }
        /// <summary>
        /// Counts nonzero paths of length depth, counting a terminal reached early as one path. A
        /// node with two nonzero children, each having three nonzero children, gives 6 for depth 2.
        /// </summary>
        private int CalculateExplicitSize(MDDNode states, int depth){
            if(depth == 0 || states.LevelNumber == 0)
                return 1;
            int result = 0;
            for(int i = 0; i < states.EdgeCount; i++)
                if(states[i] != null && !states[i].IsZeroNode)
                    result += CalculateExplicitSize(states[i], depth - 1);
            return result;
        }
        
        /// <summary>
        /// Builds the local graph of this level alone. Vertex i is local state i, and every (I, J)
        /// pair of any event's transition MDD adds an edge; lower levels and the constraint are
        /// ignored. A vertex is reachable when the node has a nonzero child there, and accepting
        /// when that child has accepting states.
        /// </summary>
        private List<IntSet> GetTransitionCircles(MDDNode states, MDDNode constraint, bool acceptingOnly = false){
            // Only depth 1 is handled; a K of 2 or more throws.
            if(K > 1)
                throw new NotSupportedException("This feature is currently not supported.");
            bool[] reachable;
            bool[] accepting;
            IntSet[] transitions;
            int stateCount;
            int currentLevel = states.LevelNumber;
            MDD2KGroup group = groups.GetMDD2KGroup(currentLevel);
            // Indices from transition pairs must stay below the group's StatesCount.
            stateCount = group.StatesCount;
            transitions = new IntSet[stateCount];
            for(int i = 0; i < stateCount; i++)
                transitions[i] = IntSet.GetInstance();
            foreach(Abstract2KEvent e in group.Events){
                MDD2KNode current2Kmdd = e.Root;
                if(current2Kmdd == null)
                    continue;
                foreach (var cord in current2Kmdd.GetAllPossibleTransitions(currentLevel))
                    transitions[cord.I].Add(cord.J);
            }
            reachable = new bool[stateCount];
            accepting = new bool[stateCount];
            for(int i = 0; i < stateCount; i++){
                if(states[i] != null && !states[i].IsZeroNode){
                    reachable[i] = true;
                    var final = CopyIfFinal(states[i]);
                    if(final != null && !final.IsEmpty)
                        accepting[i] = true;
                }
                else{
                    reachable[i] = false;
                    accepting[i] = false;
                }
            }
            return FindCircles(stateCount, reachable, transitions, accepting);
        }
        /// <summary>
        /// Tarjan's SCC search, started from every reachable vertex not yet visited. Without an
        /// accepting array, all vertices count as accepting.
        /// </summary>
        private List<IntSet> FindCircles(int n, bool[] reachable, IntSet[] transitions, bool[] accepting = null){
            int index;
            if(accepting == null){
                accepting = new bool[n];
                for(index = 0; index < n; index++)
                    accepting[index] = true;
            }
            int[] idx = new int[n];
            int[] lowlink = new int[n];
            for(index = 0; index < n; index++){
                idx[index] = -1;
                lowlink[index] = -1;
            }
            int ctr = 0;
            Stack<int> s = new Stack<int>();
            List<IntSet> SCCs = new List<IntSet>();
            for(int v = 0; v < n; v++)
                if(reachable[v] && idx[v] < 0)
                    strongConnect(v, ref ctr, idx, lowlink, s, SCCs, n, reachable, transitions, accepting);
            if(tracer != null) tracer.AddData(new LtlEntries.LocalCircles(n, reachable, transitions, accepting, SCCs));
            return SCCs;
        }
        /// <summary>
        /// Recursive Tarjan step. Index and lowlink start at the shared counter. Unvisited
        /// reachable successors are explored first and lower lowlink by their own lowlink, while
        /// successors still on the stack lower it by their index. Unreachable successors are
        /// ignored, and S.Contains scans the stack linearly.
        /// </summary>
        private void strongConnect(int v, ref int idx, int[] index, int[] lowlink, Stack<int> S, List<IntSet> SCCs, int n, bool[] reachable, IntSet[] transitions, bool[] accepting){
            index[v] = idx;
            lowlink[v] = idx;
            idx++;
            S.Push(v);
            foreach(int w in transitions[v]){
                if(reachable[w]){
                    if(index[w] < 0){
                        strongConnect(w, ref idx, index, lowlink, S, SCCs, n, reachable, transitions, accepting);
                        lowlink[v] = Math.Min(lowlink[v], lowlink[w]);
                    }
                    else if(S.Contains(w))
                        lowlink[v] = Math.Min(lowlink[v], index[w]);
                }
            }
            // v is the root of an SCC, so popping down to v collects the whole component.
            if(lowlink[v] == index[v]){
                IntSet SCC = IntSet.GetInstance();
                {
                    bool strong = false;
                    int w;
                    do{
                        w = S.Pop();
                        SCC.Add(w);
                        if(accepting[w])
                            strong = true;
                    }
                    while(v != w);
                    // A component is kept only if it has an accepting member and a real cycle,
                    // meaning more than one vertex or a self-loop. With edges 0 to 1, 1 to 0 and 2
                    // to 2 and accepting set {1}, {0, 1} is kept and {2} is disposed.
                    if(strong && (SCC.Count > 1 || transitions[v].Contains(v)))
                        SCCs.Add(SCC);
                    else
                        SCC.Dispose();
                }
            }
        }
        #endregion


        private void da(){
            Initialize();
        }

    }
}
