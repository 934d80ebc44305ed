/*
 * Checks a Petri net against an LTL property's automaton by building their product state space
 * with constrained saturation over MDDs, where level 1 holds automaton state IDs and the higher
 * levels hold local states of the net's groups. Initialize builds the groups, events, level
 * descriptor and a predicate MDD whose NextNode decides which local states may be combined with
 * which automaton states. LtlModelChecking seeds the root from the initial marking, or from a
 * copied MDD, and calls LTLConsSaturate. That method saturates bottom-up by firing events through
 * LTLConsSatFire and LTLConsRelProd, then runs DetectCircles on each saturated node. When
 * DetectCircles finds accepting states on a cycle it sets finishedWithCounterExample, and the
 * recursive methods test that flag after each step and return early. Cache keys use node IDs, with
 * -1 standing for "no constraint" and a negated ID marking the reverse direction.
 */
using System;
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using LtlChecker.Automata;
using MDDAnalysisComponent.Garvevex.Group;
using PetriNetBase;
using LtlChecker.Expressions;
using System.Threading;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using Transition = LtlChecker.Automata.Transition;
using Node = LtlChecker.Expressions.Node;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    /// <summary>
    /// One instance holds one product state space; Initialize runs once, guarded by the initialized
    /// flag, and later checks reuse the groups, levels and events it built.
    /// </summary>
    public class GenericProductSaturation
    {
        /// <summary>
        /// Optional; every hook is null-checked, so leaving it null turns profiling off.
        /// </summary>
        public Profiler profiler;
        Automaton automaton;
        /// <summary>
        /// Reads true before any check has run, because the counterexample flag starts false.
        /// </summary>
        public bool VerificationPassed { get { return !finishedWithCounterExample; } }
        /// <summary>
        /// Automaton state IDs taken from the first acceptance set; CopyIfFinal matches them
        /// against edge indices at level 1.
        /// </summary>
        HashSet<int> acceptingStates;
        MDD2KGroups groups;
        protected LevelsDescriptor<MDDNode, MDDFactory> mddLd;
        protected MDD stateSpace;
        /// <summary>
        /// Its NextNode(constraint, index, level) gives the constraint node for the next level, and
        /// a zero result means that local state is pruned.
        /// </summary>
        public PredicateMDD2K PredicateConstraint { get; private set; }
        public MDDNode PredicateConstraintRoot { get { return PredicateConstraint.Mdd.Root; } }
        protected bool generationFinished;
        protected bool initialized;
        /// <summary>
        /// Read only by Initialize when it builds the groups, so it must be set before the first
        /// Run or LtlModelChecking call.
        /// </summary>
        protected LevelDecompositionMode levelDecomposition = LevelDecompositionMode.Unknown;

        public LevelDecompositionMode LevelDecompositionMode
        {
            get { return levelDecomposition; }
            set { levelDecomposition = value; }
        }

        /// <summary>
        /// After an early counterexample stop, the root holds a partly saturated set, and this
        /// counts that set.
        /// </summary>
        public long StateCount { get { return stateSpace.Root.SolutionCount; } }
        public MDD StateSpace { get { return stateSpace; } }

        protected PetriNet petriNet;
        /// <summary>
        /// Restricts the state space to paths whose level-1 index is an accepting automaton state;
        /// this is null when there are none, and AcceptingStateCount turns that into 0.
        /// </summary>
        public MDDNode AcceptingStates { get { return CopyIfFinal(StateSpace.Root); } }
        public long AcceptingStateCount
        {
            get
            {
                MDDNode acc = AcceptingStates;
                if (acc != null)
                {
                    return acc.SolutionCount;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Holds saturation and relational product results; it is cleared at the start of each
        /// LtlModelChecking call.
        /// </summary>
        private ConsSatMCCache consfireCache;
        /// <summary>
        /// Maps a source node ID to its accepting-only copy, storing null when the node has no
        /// accepting path so that a miss and "none" can be told apart.
        /// </summary>
        IDictionary<int, MDDNode> finalCache = new Dictionary<int, MDDNode>();
        /// <summary>
        /// Keyed by (constraint ID or -1, node ID, 2K node ID negated when reverse), matching the
        /// consfireCache key layout.
        /// </summary>
        Dictionary<Tuple<int, int, int>, MDDNode> singleStepCache = new Dictionary<Tuple<int, int, int>, MDDNode>();

        public MDD2KGroups Groups { get { return groups; } }
        bool finishedWithCounterExample;
        static int circledet, totalpasses;
        /// <summary>
        /// The filtered accepting set from the DetectCircles call that found a cycle.
        /// </summary>
        public MDDNode ResultAcceptingStatesInCircle { get; private set; }

        public GenericProductSaturation(PetriNet pn, Automaton automaton)
        {
            this.petriNet = pn;
            this.automaton = automaton;
        }

        /// <summary>
        /// Builds everything the saturation needs, and the order of steps matters: CreateGroups
        /// must run before the level descriptor can be sized by GroupCount, and the descriptor must
        /// be attached before the initial 2K-MDDs, the events and the predicate constraint are
        /// built.
        /// </summary>
        private void Initialize()
        {
            if (initialized) { throw new InvalidOperationException("The object is already initialized."); }

            petriNet.ResetNet();
            // The same list instance goes to both the LTL groups and PredicateMDD2K, so both work
            // from one set of predicate descriptors.
            List<Saturation.IPredicateStatesDescriptor> pre = new List<Saturation.IPredicateStatesDescriptor>();

            // Coloured nets compile each proposition against coloured places and use the coloured
            // group factory; other nets compile against plain places.
            if (petriNet.GetNetType().HasColouredNode)
            {
                foreach (AtomicProposition ap in automaton.Alphabet)
                {
                    ap.CompileColoured(petriNet.GetColouredPlaces());
                }
                MDD2KColouredGroups gr = MDD2KColouredDJSaturationFactory.GetSingletonInstance().CreateGroups();
                gr.Factory = MDD2KColouredDJSaturationFactory.GetSingletonInstance();
                this.groups = new Saturation.MDD2KLTLGroups<MDD2KColouredGroups, Coloured2KEvent>(gr, automaton, pre);
            }
            else
            {
                foreach (AtomicProposition ap in automaton.Alphabet)
                {
                    ap.Compile(petriNet.GetPlaces());
                }
                MDD2KUnColouredGroups gru = new MDD2KUnColouredGroups();
                this.groups = new Saturation.MDD2KLTLGroups<MDD2KUnColouredGroups, UnColoured2KEvent>(gru, automaton, pre);
            }

            groups.CreateGroups(petriNet, levelDecomposition);
            mddLd = new LevelsDescriptor<MDDNode, MDDFactory>(groups.GroupCount);
            groups.LevelDescriptor = mddLd;
            stateSpace = new MDD(mddLd);
            groups.InitialMDD2Ks(mddLd);
            groups.CreateEvents();
            PredicateConstraint = new PredicateMDD2K(automaton, pre, groups.Mdd2K);

            acceptingStates = new HashSet<int>();
            // Only the first acceptance set is read.
            foreach (State s in automaton.AcceptanceSets[0])
            {
                acceptingStates.Add(s.ID);
            }

            initialized = true;

            // Created after the flag is set; nothing between those two lines uses the cache.
            consfireCache = new ConsSatMCCache();
        }

        /// <summary>
        /// Runs the check on a dedicated thread with a 32 MiB stack (33554432 = 32 × 1024 × 1024
        /// bytes), because saturation recurses once per level and again per event firing. The
        /// caller blocks on Join and gets back wall-clock seconds, including thread start-up.
        /// </summary>
        public double Run()
        {
            if (!initialized)
            {
                Initialize();
            }
            stateSpace.ClearNodesWithoutKilling();
            DateTime before = DateTime.Now;
            Thread thread = new Thread(this.LtlModelChecking, 33554432);
            thread.Priority = ThreadPriority.AboveNormal;
            thread.Name = "LTL model checking";
            thread.SetApartmentState(ApartmentState.STA);
            Console.WriteLine("LTL checking started.");
            thread.Start();
            thread.Join();
            double timeElapsedInBox = (DateTime.Now - before).TotalSeconds;
            return timeElapsedInBox;
        }

        public void LtlModelChecking()
        {
            LtlModelChecking(null);
        }

        /// <summary>
        /// A null initialState seeds the root from the initial marking; otherwise the given MDD is
        /// copied node by node into a fresh MDD on this object's levels.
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
                stateSpace.MaintainNodes();
            }

            #region LTL Calling
            // Caches are keyed by node IDs, so they are emptied before each check, and the flag is
            // reset so a previous counterexample does not stop this run.
            stateSpace.ClearCaches();
            consfireCache.ClearCaches();
            finishedWithCounterExample = false;
            // The top-level call uses the predicate's root as the constraint and does not pass
            // accepting states, so circle detection starts from CopyIfFinal on each saturated
            // node.
            this.stateSpace.Root = LTLConsSaturate(stateSpace.Root, this.PredicateConstraintRoot);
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

            #endregion
        }

        /// <summary>
        /// Builds a single-path MDD: index 0 at every net level (2..TopGroupNumber), and at level 1
        /// an edge to ONE for each automaton state that can be entered first from the initial
        /// marking.
        /// </summary>
        protected void CreateInitialState()
        {
            stateSpace.ClearNodesWithoutKilling();
            MDDNode newState = stateSpace.LevelsDescriptor.TerminalONE;
            List<AtomicProposition> validProps = new List<AtomicProposition>();

            // Local state 0 of each group is treated as the initial one; it is confirmed as
            // globally reachable if it is not already, so later loops over GloballyReachableStates
            // include it.
            for (int i = 2; i <= groups.TopGroupNumber; i++)
            {
                if (!groups.GetAbstractGroup(i).GloballyReachableStates.Contains(0))
                {
                    groups.Confirm(i, 0);
                }
                // Collects every proposition that holds in local state 0 of each group; these
                // decide which first automaton states are allowed.
                validProps.AddRange((groups.GetAbstractGroup(i).StatesDescriptor as Saturation.IPredicateStatesDescriptor).GetValidPropositions(0));
            }
            MDDNode iNNode = stateSpace.NewNode(1);
            List<State> firstTransitionStates = new List<State>();
            // Level 1 gets the targets of the initial states' outgoing transitions, not the
            // initial states themselves.
            foreach (State s in automaton.InitialStates)
            {
                foreach (Transition t in s.Outgoing)
                {
                    firstTransitionStates.Add(t.Output);
                }
            }

            // A state is kept only if each positive literal is in validProps and each negated one
            // is not; expressions of any other kind are ignored. For example, with validProps {p},
            // a state labelled {p, ¬q} is kept, and one labelled {p, q} is dropped.
            foreach (State firstState in firstTransitionStates)
            {
                bool isFine = true;
                foreach (Node nd in firstState.Expressions)
                {
                    if (nd is AtomicProposition)
                    {
                        if (!validProps.Contains((AtomicProposition)nd))
                        {
                            isFine = false;
                        }
                    }
                    else if (nd is Negation)
                    {
                        if (validProps.Contains(((Negation)nd).Argument as AtomicProposition))
                        {
                            isFine = false;
                        }
                    }
                }
                if (isFine)
                {
                    iNNode[firstState.ID] = newState;
                }
            }

            // Checking in makes the node canonical before it becomes a child of the level-2 node.
            iNNode = iNNode.ContainerNative.CheckInKill(iNNode);
            newState = iNNode;
            // Chains the nodes upward, with edge 0 on each net level pointing at the node built
            // for the level below.
            for (int i = 2; i <= groups.TopGroupNumber; i++)
            {
                iNNode = stateSpace.NewNode(i);
                iNNode[0] = newState;
                iNNode = iNNode.ContainerNative.CheckInKill(iNNode);
                newState = iNNode;

                // Ensures that index 0 falls within the level's edge count, which CopyIfFinal uses
                // as a loop bound.
                if (groups.LevelDescriptor.GetEdgeCount(i) < 1)
                {
                    groups.LevelDescriptor.SetEdgeCount(i, 1);
                }
            }

            stateSpace.Root = newState;
        }

        /// <summary>
        /// Copies level by level from 1 upward, so each child's ID is already in copiedNodes when
        /// its parent is copied. A child that was not mapped throws KeyNotFoundException, and a
        /// repeated node ID throws on Add.
        /// </summary>
        protected void CopyInitialState(MDD initialState)
        {
            // Replaces the stateSpace field with an MDD that shares the same levels descriptor, so
            // nodes already held by the old MDD are not reused.
            stateSpace = new MDD(stateSpace.LevelsDescriptor);
            Dictionary<int, MDDNode> copiedNodes = new Dictionary<int, MDDNode>();
            copiedNodes.Add(initialState.LevelsDescriptor.TerminalONE.Id, stateSpace.LevelsDescriptor.TerminalONE);
            copiedNodes.Add(initialState.LevelsDescriptor.TerminalZERO.Id, stateSpace.LevelsDescriptor.TerminalZERO);

            for (int i = 1; i < stateSpace.LevelsDescriptor.LevelCount; i++)
            {
                foreach (MDDNode node in initialState.NodesOnLevel(i))
                {
                    if (node.IsZeroNode)
                    {
                        // Zero nodes are not rebuilt; they map to the target level's own zero
                        // node.
                        copiedNodes.Add(node.Id, stateSpace.GetContainer(i).ZeroNode);
                    }
                    else
                    {
                        MDDNode newNode = stateSpace.GetContainer(i).NewNode();
                        for (int j = 0; j < node.EdgeCount; j++)
                        {
                            newNode[j] = copiedNodes[node[j].Id];
                        }
                        newNode = newNode.ContainerNative.CheckIn(newNode);
                        copiedNodes.Add(node.Id, newNode);
                    }
                }
            }

            stateSpace.Root = copiedNodes[initialState.Root.Id];
        }

        /// <summary>
        /// Returns null for a null node, so optional constraint and accepting nodes can be passed
        /// down the recursion without checks at each call site.
        /// </summary>
        private static MDDNode ChildrenIfNotNull(MDDNode node, int idx, PredicateMDD2K predicate = null)
        {
            if (node == null) { return null; }
            return ChildrenIfNotNull(node, idx, node.LevelNumber, predicate);
        }

        /// <summary>
        /// With a predicate, the child comes from predicate.NextNode at the given level instead of
        /// plain indexing.
        /// </summary>
        private static MDDNode ChildrenIfNotNull(MDDNode node, int idx, int level, PredicateMDD2K predicate = null)
        {
            if (node == null) { return null; }
            if (predicate != null) { return predicate.NextNode(node, idx, level); }
            return node[idx];
        }

        #region LTL Model Checking methods

        /// <summary>
        /// Constrained saturation of one node: it first saturates the children, then fires each
        /// event of this level's group to a fixpoint, checks in and caches the result, and finally
        /// runs circle detection when that is enabled. Terminal nodes come back unchanged.
        /// </summary>
        protected MDDNode LTLConsSaturate(MDDNode node, MDDNode constraint, MDDNode accepting = null, bool reverse = false, bool enableCircleDetection = true)
        {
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
            // Negating the node ID keeps forward and reverse results apart under the same
            // constraint, and -1 stands for "no constraint".
            MDDNode returnValue = consfireCache.GetFromCacheCONSSAT(constraint == null ? -1 : constraint.Id, reverse ? -node.Id : node.Id);

            if (returnValue != null)
            {
                if (profiler != null)
                {
                    profiler.CacheHit(Caches.Saturate);
                }
                return returnValue;
            }
            else if (profiler != null)
            {
                profiler.CacheMiss(Caches.Saturate);
            }

            MDDNode ret = node;

            int lvl = ret.LevelNumber;

            MDD2KGroup group = groups.GetMDD2KGroup(lvl);
            MDDNode returnNode = node.ContainerNative.NewNode();

            // Only globally reachable local states are visited, because other indices cannot hold
            // non-zero children.
            foreach (int i in groups.GetAbstractGroup(lvl).GloballyReachableStates)
            {
                if (!ret[i].IsZeroNode)
                {
                    // `&&` binds tighter than `||`. Without a constraint, children are saturated
                    // only above level 1; with one, only where the predicate gives a non-zero
                    // constraint child. Other children are copied as they are.
                    if (constraint == null && returnNode.LevelNumber > 1 || (constraint != null && !PredicateConstraint.NextNode(constraint, i, lvl).IsZeroNode))
                    {
                        // Forward runs ask the predicate for the child constraint, while reverse
                        // runs index the constraint directly, because there the constraint is an
                        // ordinary state-set MDD.
                        returnNode[i] = LTLConsSaturate(ret[i], constraint == null ? null : (reverse ? ChildrenIfNotNull(constraint, i) : PredicateConstraint.NextNode(constraint, i, ret.LevelNumber)), ChildrenIfNotNull(accepting, i), reverse, enableCircleDetection);
                    }
                    else
                    {
                        returnNode[i] = ret[i];
                    }
                    // On a counterexample, the partial node is checked in and returned without
                    // being cached, so a partial result never serves a later lookup.
                    if (finishedWithCounterExample)
                    {
                        returnNode = returnNode.ContainerNative.CheckInKill(returnNode);
                        return returnNode;
                    }
                }
            }
            // Repeats a full pass over all events until no event adds states; LTLConsSatFire
            // reports whether its own loop changed anything.
            bool cont = true;
            while (cont)
            {
                cont = false;

                foreach (Abstract2KEvent f in group.Events)
                {
                    if (f.Root != null)
                    {
                        cont |= LTLConsSatFire(ref returnNode, f.Root, constraint, accepting, reverse, enableCircleDetection);
                        if (finishedWithCounterExample)
                        {
                            returnNode = returnNode.ContainerNative.CheckInKill(returnNode);
                            return returnNode;
                        }
                    }
                }
            }
            // The result is cached before circle detection, so a cache hit later skips detection
            // for that node.
            returnNode = returnNode.ContainerNative.CheckInKill(returnNode);
            consfireCache.PutInCacheCONSSAT(constraint == null ? -1 : constraint.Id, reverse ? -node.Id : node.Id, returnNode);

            // Runs after every saturated node, including those built inside deeper recursion, so a
            // cycle can be found before the root is complete.
            if (enableCircleDetection)
            {
                MDDNode acc2;
                if (DetectCircles(returnNode, constraint, null, out acc2))
                {
                    ResultAcceptingStatesInCircle = acc2;
                    finishedWithCounterExample = true;
                }
            }
            return returnNode;
        }

        /// <summary>
        /// Fires one event's 2K-MDD f on node in place, repeating until nothing changes. node must
        /// still be a new, unchecked-in node, because its edges are overwritten. Returns true only
        /// when the first pass changed something (iter &gt; 1), which tells the caller to run its
        /// event loop again.
        /// </summary>
        protected bool LTLConsSatFire(ref MDDNode node, MDD2KNode f, MDDNode constraint, MDDNode accepting, bool reverse = false, bool enableCircleDetection = true)
        {
            if (profiler != null)
            {
                profiler.MethodCall(Methods.SatFire);
            }
            int lvl = node.LevelNumber;
            if (lvl < 1)
            {
                throw new Exception();
            }
            MDD2KGroup group = groups.GetMDD2KGroup(lvl);

            bool cont = true;
            int iter = 0;
            while (cont)
            {
                iter++;
                cont = false;

                IEnumerable<DisposableIJPair> transitions = f.GetAllPossibleTransitions(lvl);
                foreach (DisposableIJPair pair in transitions)
                {
                    int src = pair.I;
                    int tgt = pair.J;
                    if (reverse)
                    {
                        src = pair.J;
                        tgt = pair.I;
                    }
                    if (constraint != null)
                    {
                        // A target local state that the constraint rules out is skipped before any
                        // product is computed.
                        if (reverse ? constraint[tgt].IsZeroNode : PredicateConstraint.NextNode(constraint, tgt, node.LevelNumber).IsZeroNode)
                        {
                            continue;
                        }
                    }

                    MDDNode result = LTLConsRelProd(node[src], f.GetChildren(lvl, pair.I, pair.J), reverse ? ChildrenIfNotNull(constraint, tgt) : ChildrenIfNotNull(constraint, tgt, node.LevelNumber, PredicateConstraint), ChildrenIfNotNull(accepting, src), reverse, enableCircleDetection);
                    // Nodes are canonical after check-in, so comparing references tells whether
                    // the union added states.
                    result = stateSpace.UnionNodeLocal(node[tgt], result);

                    if (result != node[tgt])
                    {
                        // A newly reached local state is registered with the groups, so saturation
                        // loops that iterate GloballyReachableStates visit it.
                        if (!group.GloballyReachableStates.Contains(tgt))
                        {
                            groups.Confirm(lvl, tgt);
                        }
                        node[tgt] = result;
                        cont = true;
                    }

                    if (finishedWithCounterExample)
                    {
                        return iter > 1;
                    }
                }
            }

            return iter > 1;
        }

        /// <summary>
        /// Applies 2K-MDD f to node under the constraint, then saturates the result. A zero f gives
        /// the lower level's zero node, the 2K ONE terminal gives node unchanged, and any other
        /// terminal throws.
        /// </summary>
        protected MDDNode LTLConsRelProd(MDDNode node, MDD2KNode f, MDDNode constraint, MDDNode accepting, bool reverse, bool enableCircleDetection)
        {
            if (profiler != null)
            {
                profiler.MethodCall(Methods.SatRecFire);
            }
            bool skipContainersCheck = false;
            int lvl = node.LevelNumber;
            // In forward runs at level 1, the transition part comes from the constraint: the
            // constraint must be a HybridMDDNode, and its Extra 2K node replaces f. The constraint
            // check in the loop is skipped in that case.
            if (lvl == 1 && !reverse && f != null && !f.IsZeroNode)
            {
                HybridMDDNode<MDD2KNode> hcstr = constraint as HybridMDDNode<MDD2KNode>;
                if (hcstr == null) { throw new Exception("First level node in constraint was not a hybrid node."); }
                f = hcstr.Extra;
                skipContainersCheck = true;
            }
            if (f.LevelNumber == 0)
            {
                if (f.IsZeroNode)
                {
                    return node.ContainerNative.LowerContainer.ZeroNode;
                }
                else if (object.ReferenceEquals(groups.Mdd2K.LevelsDescriptorNative.TerminalONE, f))
                {
                    return node;
                }
                else
                {
                    throw new Exception("Error with 2K-MDD terminal nodes.");
                }
            }
            if (node.LevelNumber == 0)
            {
                return node;
            }

            // Same key scheme as saturation, with the 2K node ID negated for reverse runs.
            MDDNode returnValue = consfireCache.GetFromCacheCONSRELPROD(constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id);
            if (returnValue != null)
            {
                if (profiler != null)
                {
                    profiler.CacheHit(Caches.SatRecFire);
                }
                return returnValue;
            }
            else
            {
                if (profiler != null)
                {
                    profiler.CacheMiss(Caches.SatRecFire);
                }
            }
            MDD2KGroup group = groups.GetMDD2KGroup(lvl);

            MDDNode result = stateSpace.NewNode(lvl);

            IEnumerable<DisposableIJPair> transitions = f.GetAllPossibleTransitions(lvl);
            foreach (DisposableIJPair pair in transitions)
            {
                int src = pair.I;
                int tgt = pair.J;
                if (reverse)
                {
                    src = pair.J;
                    tgt = pair.I;
                }
                // Throws if f gives a zero child for a listed transition pair.
                if (f.GetChildren(lvl, pair.I, pair.J).IsZeroNode) { throw new Exception("Ilyen csomópontot nem szabadna visszakapni."); }
                if (constraint != null && !skipContainersCheck)
                {
                    if (reverse ? constraint[tgt].IsZeroNode : PredicateConstraint.NextNode(constraint, tgt, node.LevelNumber).IsZeroNode)
                    {
                        continue;
                    }
                }
                MDDNode r = LTLConsRelProd(node[src], f.GetChildren(lvl, pair.I, pair.J), reverse ? ChildrenIfNotNull(constraint, tgt) : ChildrenIfNotNull(constraint, tgt, node.LevelNumber, PredicateConstraint), ChildrenIfNotNull(accepting, src), reverse, enableCircleDetection);
                r = stateSpace.UnionNodeLocal(result[tgt], r);

                if (r != result[tgt])
                {
                    if (!group.GloballyReachableStates.Contains(tgt))
                    {
                        groups.Confirm(lvl, tgt);
                    }
                    result[tgt] = r;
                }

                if (finishedWithCounterExample)
                {
                    result = result.ContainerNative.CheckInKill(result);
                    return result;
                }
            }
            // Checks in the raw product first; saturating it then adds every state reachable by
            // firing events at lower levels, and that saturated node is what gets cached.
            result = result.ContainerNative.CheckInKill(result);

            result = LTLConsSaturate(result, constraint, accepting, reverse, enableCircleDetection);
            consfireCache.PutInCacheCONSRELPROD(constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id, result);
            return result;
        }

        /// <summary>
        /// Pending means the set shrank but is not empty, NoCircle means the intersection came out
        /// empty, and Circle means the intersection is unchanged from the previous set.
        /// </summary>
        private enum DetectionState
        {
            Pending, NoCircle, Circle
        }

        /// <summary>
        /// Looks for accepting states that can reach themselves. The code keeps intersecting three
        /// sets: resultStates with states reachable from the accepting filter, target with one-step
        /// successors of resultStates, and filter with states reachable from target.
        /// </summary>
        private bool DetectCircles(MDDNode states, MDDNode constraint, MDDNode acceptingStates, out MDDNode acceptingStatesInCircle)
        {
            if (profiler != null)
            {
                profiler.MethodCall(Methods.DetectCircles);
                profiler.PhaseStarted(Phases.CircleDetection);
            }
            // With no events at this level, no transition can be fired here, so the answer is no
            // cycle.
            if (groups.GetMDD2KGroup(states.LevelNumber).Events.Count == 0)
            {
                acceptingStatesInCircle = null;
                if (profiler != null)
                {
                    profiler.PhaseEnded(Phases.CircleDetection);
                }
                return false;
            }
            MDDNode filter = GenerateFinalStates(states);
            if (filter == null || filter.SolutionCount == 0)
            {
                acceptingStatesInCircle = null;
                if (profiler != null)
                {
                    profiler.PhaseEnded(Phases.CircleDetection);
                }
                return false;
            }
            // target holds the successors of states, and resultStates holds the predecessors of
            // target that lie within states, because states serves as the constraint.
            MDDNode target = GenerateTargetStates(states, constraint);
            MDDNode resultStates = GenerateSourceStates(target, states);
            int passes = 0;
            DetectionState detectionState = DetectionState.Pending;

            // Any NoCircle stops the loop at once. A Circle stops it only once at least three
            // filter steps have run, and a Pending result keeps it going. For example, the
            // sequence Circle, Circle, Circle ends at pass 3 with a cycle, while Pending followed
            // by NoCircle ends at pass 2 with none.
            while ((detectionState == DetectionState.Pending) || (passes < 3 && detectionState != DetectionState.NoCircle))
            {
                detectionState = FilterWithReachableStates(ref resultStates, filter, constraint);
                ++passes;
                if ((detectionState != DetectionState.Pending) && ((passes >= 3) || (detectionState == DetectionState.NoCircle)))
                {
                    break;
                }

                detectionState = FilterSingleStep(ref target, resultStates, constraint);
                ++passes;
                if ((detectionState != DetectionState.Pending) && ((passes >= 3) || (detectionState == DetectionState.NoCircle)))
                {
                    break;
                }

                detectionState = FilterWithReachableStates(ref filter, target, constraint);
                ++passes;
                if ((detectionState != DetectionState.Pending) && ((passes >= 3) || (detectionState == DetectionState.NoCircle)))
                {
                    break;
                }
            }
            if (profiler != null)
            {
                profiler.CircleDetPasses(passes);
            }
            // On success, the reported accepting states are the narrowed filter, not the original
            // accepting set.
            if (detectionState == DetectionState.Circle)
            {
                acceptingStatesInCircle = filter;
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
        /// Turns "no accepting path" (null) into an empty new node, so callers can test
        /// SolutionCount.
        /// </summary>
        private MDDNode GenerateFinalStates(MDDNode states)
        {
            MDDNode result = CopyIfFinal(states);
            return result ?? (stateSpace.NewNode(states.LevelNumber) as MDDNode);
        }

        /// <summary>
        /// Returns a copy of source that keeps only paths whose level-1 edge index is in
        /// acceptingStates, or null when none remain. For example, a level-1 node with non-zero
        /// edges {0, 2} and accepting states {2} yields a node with a single edge 2 pointing to
        /// ONE.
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
            else
            {
                if (profiler != null)
                {
                    profiler.CacheMiss(Caches.FinalStates);
                }
            }
            MDDNode returnValue = stateSpace.NewNode(source.LevelNumber);
            LevelsDescriptor<MDDNode, MDDFactory> ld = stateSpace.LevelsDescriptor;
            if (source.LevelNumber == 1)
            {
                bool added = false;
                // The bound is the larger of the level's edge count and the node's own edge count,
                // so no edge is missed when the two differ; null or zero children are skipped.
                for (int ij = 0; ij < Math.Max(ld.GetEdgeCount(1), source.EdgeCount); ++ij)
                {
                    if (source[ij] != null && !source[ij].IsZeroNode && acceptingStates.Contains(ij))
                    {
                        added = true;
                        returnValue[ij] = ld.TerminalONE;
                    }
                }
                if (added)
                {
                    returnValue = stateSpace.CheckInKill(1, returnValue);
                }
                else
                {
                    returnValue = null;
                }
            }
            else
            {
                int lvl = source.LevelNumber;
                bool added = false;
                for (int ij = 0; ij < Math.Max(ld.GetEdgeCount(lvl), source.EdgeCount); ++ij)
                {
                    if (source[ij] != null && !source[ij].IsZeroNode)
                    {
                        MDDNode child = CopyIfFinal(source[ij]);
                        if (child != null)
                        {
                            added = true;
                            returnValue[ij] = child;
                        }
                    }
                }
                if (added)
                {
                    returnValue = stateSpace.CheckInKill(lvl, returnValue);
                }
                else
                {
                    returnValue = null;
                }
            }
            finalCache.Add(source.Id, returnValue);
            return returnValue;
        }

        /// <summary>
        /// Saturates forward from filter under the constraint, with circle detection switched off
        /// to avoid recursing into detection, and narrows target to the states reached.
        /// </summary>
        private DetectionState FilterWithReachableStates(ref MDDNode target, MDDNode filter, MDDNode constraint)
        {

            MDDNode reachableStates = LTLConsSaturate(filter, constraint, null, false, false);
            MDDNode intersect = StateSpace.IntersectNodeLocal(reachableStates, target);
            if (intersect.SolutionCount == 0)
            {
                //filter can't contribute to the goal
                target = intersect;
                return DetectionState.NoCircle;
            }
            if (intersect.Equals(target))
            {
                //no progress, but still viable
                target = intersect;
                return DetectionState.Circle;
            }
            target = intersect;
            return DetectionState.Pending;
        }

        /// <summary>
        /// Like FilterWithReachableStates, but it narrows target with the output of one
        /// GenerateTargetStates step instead of full saturation.
        /// </summary>
        private DetectionState FilterSingleStep(ref MDDNode target, MDDNode filter, MDDNode constraint)
        {
            MDDNode stepResult = GenerateTargetStates(filter, constraint);
            MDDNode intersect = StateSpace.IntersectNodeLocal(stepResult, target);
            if (intersect.SolutionCount == 0)
            {
                //filter can't contribute to the goal
                target = intersect;
                return DetectionState.NoCircle;
            }
            if (intersect.Equals(target))
            {
                //no progress still viable
                target = intersect;
                return DetectionState.Circle;
            }

            target = intersect;
            return DetectionState.Pending;
        }

        /// <summary>
        /// Fires each event of the top group once from states, forward, under the predicate
        /// constraint, and unions the results per target index. The top two levels take a single
        /// step, while the products below them go through LTLConsRelProd, which saturates its
        /// results.
        /// </summary>
        private MDDNode GenerateTargetStates(MDDNode states, MDDNode constraint)
        {
            int lvl = states.LevelNumber;
            MDD2KGroup group = groups.GetMDD2KGroup(lvl);
            MDDNode filter = states;
            MDDNode returnNode = stateSpace.NewNode(lvl);
            foreach (Abstract2KEvent f in group.Events)
            {
                if (f.Root != null)
                {
                    MDD2KNode nd = f.Root;
                    IEnumerable<DisposableIJPair> transitions = nd.GetAllPossibleTransitions(lvl);
                    foreach (DisposableIJPair pair in transitions)
                    {
                        int src = pair.I;
                        int tgt = pair.J;

                        if (constraint != null && (PredicateConstraint.NextNode(constraint, tgt, filter.LevelNumber).IsZeroNode))
                        {
                            continue;
                        }
                        MDDNode r = LTLSingleStep(filter[src], nd.GetChildren(lvl, pair.I, pair.J), ChildrenIfNotNull(constraint, tgt, filter.LevelNumber, PredicateConstraint), null, false, false);
                        returnNode[tgt] = stateSpace.UnionNodeLocal(returnNode[tgt], r);
                    }
                }
            }
            return StateSpace.CheckInKill(lvl, returnNode);
        }

        private MDDNode GenerateSourceStates(MDDNode states, MDDNode constraint)
        {
            int lvl = states.LevelNumber;
            MDD2KGroup group = groups.GetMDD2KGroup(lvl);
            MDDNode filter = states;
            MDDNode returnNode = stateSpace.NewNode(lvl);
            foreach (Abstract2KEvent f in group.Events)
            {
                if (f.Root != null)
                {
                    MDD2KNode nd = f.Root;
                    IEnumerable<DisposableIJPair> transitions = nd.GetAllPossibleTransitions(lvl);
                    foreach (DisposableIJPair pair in transitions)
                    {
                        int src = pair.J;
                        int tgt = pair.I;

                        if (constraint != null && constraint[tgt].IsZeroNode)
                        {
                            continue;
                        }
                        MDDNode r = LTLSingleStep(filter[src], nd.GetChildren(lvl, pair.I, pair.J), ChildrenIfNotNull(constraint, tgt), null, true, false);
                        returnNode[tgt] = stateSpace.UnionNodeLocal(returnNode[tgt], r);
                    }
                }
            }
            return StateSpace.CheckInKill(lvl, returnNode);
        }

        /// <summary>
        /// One relational-product step at this level without saturating the node it builds, though
        /// its children still come from LTLConsRelProd. Terminal handling matches LTLConsRelProd.
        /// </summary>
        protected MDDNode LTLSingleStep(MDDNode node, MDD2KNode f, MDDNode constraint, MDDNode accepting, bool reverse, bool enableCircleDetection)
        {

            if (profiler != null)
            {
                profiler.MethodCall(Methods.SatRecFire);
            }
            int lvl = node.LevelNumber;
            if (f.LevelNumber == 0)
            {
                if (f.IsZeroNode)
                {
                    return node.ContainerNative.LowerContainer.ZeroNode;
                }
                else if (object.ReferenceEquals(groups.Mdd2K.LevelsDescriptorNative.TerminalONE, f))
                {
                    return node;
                }
                else throw new Exception("Error with 2K-MDD terminal nodes.");
            }
            if (node.LevelNumber == 0)
            {
                return node;
            }

            MDDNode returnValue;
            // A stored entry counts as a hit only when it is non-null; results are never null, so
            // each key is added once.
            if (singleStepCache.TryGetValue(new Tuple<int, int, int>(constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id), out returnValue) && returnValue != null)
            {
                if (profiler != null)
                {
                    profiler.CacheHit(Caches.SingleStep);
                }
                return returnValue;
            }
            else
            {
                if (profiler != null)
                {
                    profiler.CacheMiss(Caches.SingleStep);
                }
            }
            MDD2KGroup group = groups.GetMDD2KGroup(lvl);

            MDDNode result = stateSpace.NewNode(lvl);

            IEnumerable<DisposableIJPair> transitions = f.GetAllPossibleTransitions(lvl);
            foreach (DisposableIJPair pair in transitions)
            {
                int src = pair.I;
                int tgt = pair.J;
                if (reverse)
                {
                    src = pair.J;
                    tgt = pair.I;
                }
                if (f.GetChildren(lvl, pair.I, pair.J).IsZeroNode) { throw new Exception("Ilyen csomópontot nem szabadna visszakapni."); }
                if (constraint != null)
                {
                    if (reverse ? constraint[tgt].IsZeroNode : PredicateConstraint.NextNode(constraint, tgt, node.LevelNumber).IsZeroNode)
                    {
                        continue;
                    }
                }
                MDDNode r = LTLConsRelProd(node[src], f.GetChildren(lvl, pair.I, pair.J), reverse ? ChildrenIfNotNull(constraint, tgt) : ChildrenIfNotNull(constraint, tgt, node.LevelNumber, PredicateConstraint), ChildrenIfNotNull(accepting, src), reverse, enableCircleDetection);
                r = stateSpace.UnionNodeLocal(result[tgt], r);

                if (r != result[tgt])
                {
                    if (!group.GloballyReachableStates.Contains(tgt))
                    {
                        groups.Confirm(lvl, tgt);
                    }
                    result[tgt] = r;
                }

                if (finishedWithCounterExample)
                {
                    result = result.ContainerNative.CheckInKill(result);
                    return result;
                }
            }
            result = result.ContainerNative.CheckInKill(result);
            singleStepCache.Add(new Tuple<int, int, int>(constraint == null ? -1 : constraint.Id, node.Id, reverse ? -f.Id : f.Id), result);
            return result;
        }
        #endregion
    }
}
