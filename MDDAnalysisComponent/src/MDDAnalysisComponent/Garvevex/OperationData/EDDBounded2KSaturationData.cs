using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Common;
using System.Diagnostics;
using System.Threading;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    /// <summary>
    /// Bounded SSG generation using 2K-MDD events. Important changes: input and output arguments of the methods (2K-)MDDs are
    /// interpret as EDDs, edge weights have not been introduced adhoc to unweighted (2K-)MDD nodes, we use weighted EDD nodes.
    /// </summary>
    public class EDDBounded2KSaturationData : EDDBoundedSaturationData
    {
        /// <summary>
        /// Is the Petri net coloured?
        /// </summary>
        protected bool isColoured;
        protected bool lastResult;
        /// <summary>
        /// Holder of local structure for 2K-MDDs.
        /// </summary>
        protected MDD2KGroups groups;

        /// <summary>
        /// Creates a new instance of EDDBounded2KSaturationData class using the given Petri net to build the 2K-MDD.
        /// </summary>
        /// <param name="pn">The Petri net to build the MDD for.</param>
        public EDDBounded2KSaturationData(PetriNet pn)
            : base(pn)
        {
            isColoured = petriNet.GetNetType().HasColouredNode;
        }

        public EDDBounded2KSaturationData(MDD2KGroups groups, LevelsDescriptor<EDDNode, EDDFactory> eddLD, bool isColoured, EDD stateSpace = null)
            : base(null)
        {
            this.isColoured = isColoured;
            // Marked as initialized so Run and the saturation do not call Initialize, which needs
            // a Petri net that this constructor does not have.
            this.initialized = true;
            this.groups = groups;

            this.eddLD = eddLD;
            if (stateSpace == null)
            {
                stateSpaceEDD = new EDD(eddLD);
            }
            else
            {
                stateSpaceEDD = stateSpace;
            }
            // The caches are indexed by level, so they can only be sized after the groups are
            // known.
            CacheInit();
        }

        /// <summary>
        /// Initializes the MDD structures and more.
        /// </summary>
        internal override void Initialize()
        {
            if (initialized)
            {
                throw new InvalidOperationException("The object is already initialized.");
            }
            petriNet.ResetNet();
            if (petriNet.GetNetType().HasColouredNode)
            {
                groups = new MDD2KColouredGroups(null);
            }
            else
            {
                groups = new MDD2KUnColouredGroups((IGroupFactory)null);
            }
            // Groups must exist before the level descriptor, since its level count is the group
            // count.
            groups.CreateGroups(petriNet, levelDecomposition, null);
            
            eddLD = new LevelsDescriptor<EDDNode, EDDFactory>(groups.GroupCount);
            groups.LevelDescriptor = eddLD;
            stateSpaceEDD = new EDD(eddLD);
            CacheInit();
            groups.InitialMDD2Ks(eddLD);

            // Events are created after the initial 2K-MDDs, since they are built on the level
            // descriptor set just above.
            groups.CreateEvents();
            initialized = true;
        }

        private void CacheInit()
        {
            truncateCache = new Dictionary<long, EDDEdge>[groups.GroupCount];
            for (int i = 0; i < groups.GroupCount; i++)
            {
                truncateCache[i] = new Dictionary<long, EDDEdge>();
            }
            this.fireCache = new Dictionary<DisposableTuple<int, int>, EDDEdge>[groups.GroupCount];
            for (int i = 0; i < groups.GroupCount; i++)
            {
                fireCache[i] = new Dictionary<DisposableTuple<int, int>, EDDEdge>();
            }
        }

        /// <summary>
        /// Runs the MDD generation algorithm using bounded semantics on the net of the given MDD2K_BSG object.
        /// Also runs MDD2K construction on the net to prepare the events. If the construction succeeds, it continues
        /// with MDD generation. Creates a thread with given stack size to run the saturation method.
        /// </summary>
        /// <returns>The elapsed time measuring the runtime of the method.</returns>
        public override long Run()
        {
            return Run(true);
        }

        public long Run(bool clearSSRoot)
        {
            if (!initialized)
            {
                Initialize();
            }
            if (clearSSRoot)
            {
                // Clearing the root makes the saturation start again from the initial state
                // instead of continuing from a previous result.
                stateSpaceEDD.Root = null;
            }
            Stopwatch watch = Stopwatch.StartNew();
            /// Runs the bounded EDD saturation.
            Thread thread = new Thread(BoundedEDDSaturation, 33554432);
            thread.Priority = ThreadPriority.AboveNormal;
            thread.Name = "Bounded SSG with EDDs";
            thread.SetApartmentState(ApartmentState.STA);

            Console.WriteLine("Bounded SSG started.");
            thread.Start();
            thread.Join();
            Console.WriteLine("Bounded SSG finished.");

            return watch.ElapsedMilliseconds;
        }

        protected override IGroups Groups
        {
            get
            {
                return groups;
            }
        }

        protected void CreateInitialState()
        {
            stateSpaceEDD.ClearNodesWithoutKilling();
            EDDNode pathNode = stateSpaceEDD.LevelsDescriptor.TerminalONE;

            // Built bottom-up so each new node can point to the one below it, ending with the
            // top-level node as root.
            for (int i = 1; i <= groups.TopGroupNumber; i++)
            {
                // Local state 0 is the initial marking of each group, and it must be registered as
                // reachable before any node uses it.
                if (!groups.GetAbstractGroup(i).GloballyReachableStates.Contains(0))
                {
                    groups.Confirm(i, 0);
                }

                EDDNode tmp = stateSpaceEDD.NewNode(i);
                // The initial state is a single path of zero-labelled edges through local state 0
                // on each level, i.e. distance zero.
                tmp[0] = EDDEdge.GetInstance(pathNode, 0);
                tmp.ContainerNative.CheckIn(tmp);
                pathNode = tmp;
            }
            stateSpaceEDD.Root = pathNode;
        }

        public static EDD ConvertMDDToEDD(MDD source, LevelsDescriptor<EDDNode, EDDFactory> eddLd = null)
        {
            if (eddLd == null)
            {
                eddLd = new LevelsDescriptor<EDDNode, EDDFactory>(source.LevelsDescriptor.LevelCount);
                eddLd.ImportEdgeCounts(source.LevelsDescriptor);
            }
            EDD result = new EDD(eddLd);
            Dictionary<int, EDDNode> nodeCollector = new Dictionary<int, EDDNode>();
            nodeCollector.Add(source.LevelsDescriptor.TerminalONE.Id, eddLd.TerminalONE);
            nodeCollector.Add(source.LevelsDescriptor.TerminalZERO.Id, eddLd.TerminalZERO);
            // Levels are visited from the bottom so that every child is already in nodeCollector
            // when its parent is converted.
            for (int i = 1; i < eddLd.LevelCount; i++)
            {
                // Zero nodes of each level are mapped to the zero node of the same level in the
                // result, so edges into them stay on the right level.
                nodeCollector.Add(source.GetContainer(i).ZeroNode.Id, result.GetContainer(i).ZeroNode);
                foreach (MDDNode node in source.GetContainer(i).Nodes)
                {
                    if (!node.IsZeroNode)
                    {
                        EDDNode tmp = result.GetContainer(i).NewNode();
                        for (int j = 0; j < node.EdgeCount; j++)
                        {
                            // MDDs carry no distances, so every converted edge gets label zero.
                            tmp[j] = EDDEdge.GetInstance(nodeCollector[node[j].Id], 0);
                        }
                        tmp = tmp.ContainerNative.CheckIn(tmp);
                        nodeCollector.Add(node.Id, tmp);
                    }
                }
            }
            result.Root = nodeCollector[source.Root.Id];
            return result;
        }

        protected void CopyInitialState(EDD initialState)
        {
            stateSpaceEDD = new EDD(stateSpaceEDD.LevelsDescriptor);
            Dictionary<int, EDDNode> nodeCollector = new Dictionary<int, EDDNode>();
            nodeCollector.Add(initialState.LevelsDescriptor.TerminalONE.Id, stateSpaceEDD.LevelsDescriptor.TerminalONE);
            nodeCollector.Add(initialState.LevelsDescriptor.TerminalZERO.Id, stateSpaceEDD.LevelsDescriptor.TerminalZERO);

            for (int i = 1; i < stateSpaceEDD.LevelsDescriptor.LevelCount; i++)
            {
                foreach (EDDNode node in initialState.NodesOnLevel(i))
                {
                    if (node.IsZeroNode)
                    {
                        nodeCollector.Add(node.Id, stateSpaceEDD.GetContainer(i).ZeroNode);
                        continue;
                    }
                    EDDNode tmp = stateSpaceEDD.GetContainer(i).NewNode();
                    for (int j = 0; j < node.EdgeCount; j++)
                    {
                        // Labels of the source are dropped: every copied edge gets distance zero.
                        tmp[j] = EDDEdge.GetInstance(nodeCollector[node[j].Node.Id], 0);
                    }
                    // CheckIn may return an existing equal node; that canonical node is the one
                    // recorded for the source node.
                    tmp = tmp.ContainerNative.CheckIn(tmp);
                    nodeCollector.Add(node.Id, tmp);
                }
            }

            stateSpaceEDD.Root = nodeCollector[initialState.Root.Id];
        }

        /// <summary>
        /// This is the bounded EDD static symbolic reachability algorithm using the MDD2Ks made by 2K-MDD constructor.
        /// The method is based on the (monolitic 2K-MDD) adaptivation of the local reachability algorihm.
        /// </summary>
        public virtual void BoundedEDDSaturation()
        {
            BoundedEDDSaturation(null);
        }

        public virtual void BoundedEDDSaturation(EDD initialState)
        {
            if (!initialized)
            {
                Initialize();
            }
            if (initialState == null)
            {
                if (stateSpaceEDD.Root == null)
                {
                    CreateInitialState();
                }
            }
            else
            {
                CopyInitialState(initialState);
            }
            stateSpaceEDD.ClearCaches();
            // Images cached by an earlier run were truncated under its bound.
            foreach (var cache in fireCache)
                cache.Clear();
            ClearTruncateCache();
            Dictionary<int, EDDNode> replacements = new Dictionary<int, EDDNode>();
            // Levels are processed bottom-up, so every child has already been saturated and
            // replaced before its parent is rebuilt from the replacement map.
            for (int i = 1; i <= groups.TopGroupNumber; i++)
            {
                List<EDDNode> tmpNodes = stateSpaceEDD.GetContainer(i).NodesToList();
                foreach (EDDNode node in tmpNodes)
                {
                    if (node.IsZeroNode)
                    {
                        continue;
                    }
                    EDDLevelNodeContainer cNative = node.ContainerNative;
                    // Checked-in nodes are shared through the unique table and must not be
                    // modified, so a local clone is saturated instead.
                    EDDNode safeNode = node.CloneLocal();
                    if (safeNode.IsCheckedIn)
                    {
                        throw new Exception("A checked in node must not be saturated.");
                    }
                    for (int j = 0; j < safeNode.EdgeCount; j++)
                    {
                        EDDNode tmpChild;
                        if (replacements.TryGetValue(safeNode[j].Node.Id, out tmpChild))
                        {
                            safeNode[j] = EDDEdge.GetInstance(tmpChild, safeNode[j].Label);
                        }
                    }
                    if (safeNode.IsCheckedIn)
                    {
                        throw new Exception("A checked in node must not be saturated.");
                    }
                    EDDNode newNode = BoundedEDDSaturate(safeNode);
                    EDDNode newNode2 = newNode.ContainerNative.CheckIn(newNode);

                    // Only nodes that actually changed are recorded, so parents above only
                    // re-point edges whose child differs.
                    if (newNode2 != node)
                        replacements.Add(node.Id, newNode2);
                }
            }
            // The root lies on the top level, so after the last level its replacement, if any, is
            // known.
            if (replacements.ContainsKey(stateSpaceEDD.Root.Id))
            {
                stateSpaceEDD.Root = replacements[stateSpaceEDD.Root.Id];
            }
            generationFinished = true;
        }

        /// <summary>
        /// To each event (MDD) in the group, fires all the possible transitions from the given state space,
        /// adds new states to it, based on this procedure while the first level's node modifies
        /// during the ExecuteEvent method calls.
        /// </summary>
        /// <param name="node">The state space node to saturate.</param>
        /// <returns>The saturated state space node.</returns>
        protected EDDNode BoundedEDDSaturate(EDDNode node)
        {
            //Divides and process the node based on the children's structure.
            int nodeLevel = node.LevelNumber;
            bool modified = true;
            MDD2KGroup group = groups.GetMDD2KGroup(nodeLevel);
            // Repeats over all events of the level until none of them changes the node, because
            // firing one event can enable new firings of another.
            while (modified)
            {
                modified = false;
                foreach (Abstract2KEvent ev in group.Events)
                    if (ev.Root != null)
                        modified |= BoundedEDDSatFire(ref node, ev.Root);
            }
            return node;
        }

        /// <summary>
        /// This method fires the transitions of the given kind in the given mdd, more precisely the possible new states
        /// are added to the stateSpaceContainer (the state space MDD).
        /// 'Bounded' means 'using bound semantics.'
        /// </summary>
        /// <param name="pnode">The node of the state space MDD representing the marking before the firing.</param>
        /// <param name="f">The node of the 2K-MDD representing the events.</param>
        /// <returns>true, if the node has been changed, false otherwise.</returns>
        protected bool BoundedEDDSatFire(ref EDDNode pnode, MDD2KNode f)
        {
            //precondition
            int selectedLevel = pnode.LevelNumber;
            if (selectedLevel < 1)
            {
                throw new Exception();
            }
            MDD2KGroup group = groups.GetMDD2KGroup(selectedLevel);
            // For each possible transition in the node we execute the event and add the possible new state to the node.
            bool repeat = true;
            int iterations = 0;
            while (repeat)
            {
                ++iterations;
                repeat = false;
                foreach (DisposableIJPair ij in f.GetAllPossibleTransitions(selectedLevel))
                {
                    int i = ij.I;
                    int j = ij.J;
                    // States already at or beyond the bound cannot be extended: firing from them
                    // would only produce distances above the bound.
                    if (pnode[i].Label >= Bound)
                        continue;
                    EDDEdge prod = BoundedEDDImage(pnode[i], f.GetChildren(selectedLevel, i, j));
                    if (prod.IsInfinityLabelled)
                    {
                        continue;
                    }
                    // The event step itself costs one, so the image label is raised by one before
                    // truncation; e.g. an image labelled 2 becomes 3 for the target state j.
                    EDDEdge trunc = Truncate(EDDEdge.GetInstance(prod.Node, EDDEdge.AddLabels(prod.Label, 1)));
                    // Union keeps the minimal distance per state, so pnode[j] only changes when a
                    // new state or a shorter distance is found; that change is what drives another
                    // pass.
                    EDDEdge newNode = EDD.UnionMinLocal(pnode[j], trunc);
                    if (!newNode.Equals(pnode[j]))
                    {
                        if (!group.GloballyReachableStates.Contains(j))
                        {
                            groups.Confirm(selectedLevel, j);
                        }
                        pnode[j] = newNode;
                        repeat = true;
                    }
                }
            }
            // The first pass always runs, so more than one iteration means at least one edge of
            // pnode was updated; a single pass means the node was already saturated for this
            // event.
            return iterations > 1;
        }

        Dictionary<DisposableTuple<int, int>, EDDEdge>[] fireCache;

        /// <summary>
        /// This method is the image identity cached image function.
        /// </summary>
        /// <param name="edge">State space edge.</param>
        /// <param name="f">Transition DD.</param>
        /// <returns></returns>
        protected EDDEdge BoundedEDDImage(EDDEdge edge, MDD2KNode f)
        {
            //Preconditions
            int selectedLevel = edge.Node.LevelNumber;
            EDDNode node = edge.Node;
            // A terminal transition node ends the recursion: the zero terminal yields an empty set
            // on the edge's level, the one terminal leaves the edge unchanged.
            if (f.LevelNumber == 0)
            {
                if (f.IsZeroNode)
                {
                    // The result replaces the edge, so it must belong to the level of the node
                    // this edge points to.
                    return EDDEdge.GetInstance(edge.Node.ContainerNative.ZeroNode);
                }
                else if (groups.Mdd2K.LevelsDescriptorNative.TerminalONE != f)
                {
                    throw new Exception("Error with 2K-MDD terminal nodes.");
                }
                return edge;
            }
            // A state-space terminal under a non-terminal event node is returned unchanged.
            if (edge.Node.LevelNumber == 0)
            {
                return edge;
            }

            EDDEdge result;
            using (DisposableTuple<int, int> key = DisposableTuple<int, int>.GetInstance(edge.Node.Id, f.Id))
            {
                // Cached results are stored normalised (with edge label zero), so the cache is
                // keyed only by node and event; the incoming edge label is added back on a hit,
                // e.g. cached 3 plus incoming 2 gives 5.
                if (fireCache[selectedLevel].TryGetValue(key, out result))
                {
                    // The extra label of the result must now be added.
                    EDDEdge ret = EDDEdge.GetInstance(result.Node, EDDEdge.AddLabels(result.Label, edge.Label));
                    return ret;
                }
            }

            MDD2KGroup localGroup = groups.GetMDD2KGroup(selectedLevel);

            EDDNode pathNode = stateSpaceEDD.NewNode(selectedLevel);

            foreach (DisposableIJPair ij in f.GetAllPossibleTransitions(selectedLevel))
            {
                int l = ij.I;
                int j = ij.J;
                // Here states above the bound are skipped, while equal to the bound are still
                // imaged, unlike the strict check in the fire loop.
                if (node[l].Label > Bound)
                {
                    continue;
                }
                EDDEdge tmp = BoundedEDDImage(node[l], f.GetChildren(selectedLevel, l, j));
                EDDEdge trunc = Truncate(tmp);
                EDDEdge newNode = EDD.UnionMinLocal(pathNode[j], trunc);
                if (!newNode.Equals(pathNode[j]))
                {
                    if (!localGroup.GloballyReachableStates.Contains(j))
                    {
                        groups.Confirm(selectedLevel, j);
                    }
                    pathNode[j] = newNode;
                }
            }

            //We have got the new set of tokens for each locally changed place, we can launch the saturation algorithm.
            pathNode = BoundedEDDSaturate(pathNode); // Saturated node.
            // Normalisation moves the smallest child label into the returned edge label, so
            // equal-shaped nodes with shifted distances share one checked-in node in the unique
            // table.
            int normalization = pathNode.Normalize();
            EDDNode retNode = pathNode.ContainerNative.CheckIn(pathNode);
            // When the unique table already holds an equal node, the freshly built one is a
            // duplicate and is released.
            if (retNode != pathNode)
                pathNode.Dispose();

            // Stored without the incoming edge label so the entry is reusable for any label
            // reaching the same node.
            fireCache[selectedLevel].Add(DisposableTuple<int, int>.GetInstance(edge.Node.Id, f.Id), EDDEdge.GetInstance(retNode, normalization));

            EDDEdge res = EDDEdge.GetInstance(retNode, EDDEdge.AddLabels(normalization, edge.Label));
            return res;
        }

        public override bool RunCTLModelChecking(string expression)
        {
            IModelChecking mc;
            MDD state0 = ExportStateSpaceToMDD();
            if (isColoured)
            {
                mc = new ColouredConsSatModelChecking(groups as MDD2KColouredGroups, state0, petriNet);
            }
            else
            {
                mc = new ConsSatModelChecking(groups, state0, petriNet) { UseStateSpaceConstraintAlways = true };
            }
            LastModelChecker = mc;
            CTLExpression.Expression exprRoot = mc.BuildCtlExpressionTree(expression);
            LastCTLExpression = exprRoot;
            bool res;
            // Checking deep diagrams recurses by level, so beyond 5000 levels it runs on a
            // larger-stack thread; the result comes back through lastResult.
            if (state0.LevelsDescriptor.LevelCount > 5000)
            {
                MDDAnalysis.RunWithLargerStack(RunConstrainedModelCheckingThreadWorker, exprRoot, "Model checking");
                res = this.lastResult;
            }
            else
            {
                res = exprRoot.CalculateBool();
            }
            return res;
        }

        private void RunConstrainedModelCheckingThreadWorker(object root)
        {
            CTLExpression.Expression exprRoot = root as CTLExpression.Expression;
            this.lastResult = exprRoot.CalculateBool();
        }

        public override void RunCTLModelCheckingOnGUI()
        {
            if (ownerWindow == null)
            {
                throw new InvalidOperationException("Not enabled if owner window is not given.");
            }
            FormCTLExpression form = new FormCTLExpression { PetriNet = this.petriNet };
            DialogResult res = DialogResult.OK;
            while (res == DialogResult.OK)
            {
                try
                {
                    res = form.ShowDialog(ownerWindow);
                    if (res == DialogResult.OK)
                    {
                        DateTime time = MDDHelper.CreateRuntimeTimer();
                        bool result;
                        try
                        {
                            result = RunCTLModelChecking(form.Expression);
                        }
                        catch (PetriNetBase.PNException.PetriNetException e)
                        {
                            new PetriTool.InfoMessage.ExceptionMessage(e).ShowDialog(ownerWindow);
                            // An invalid expression shows the error and reopens the dialog rather
                            // than ending the loop.
                            continue;
                        }
                        TimeSpan runTime = MDDHelper.EndRuntimeTimerTS(time);
                        string message = "CTL MODEL CHECKING using constrained bounded saturation\n" +
                            "Expression: " + form.Expression + "\n" +
                            "Model: " + petriNet.GetRootNet().Name + "\n" +
                            "Result: " + result.ToString() + "\n" +
                            "Runtime: " + MDDHelper.ElapsedTimeToString(runTime);
                        MessageBox.Show(message);
                    }
                }
                catch (Exception exc)
                {
                    ConsoleColor color = Console.ForegroundColor;
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("ERROR OCCURED.");
                    Console.WriteLine(exc.Message);
                    Console.ForegroundColor = color;
                    MessageBox.Show("Error occured: " + exc.Message);
                    // Any other failure ends the dialog loop after reporting it on the console and
                    // in a message box.
                    break;
                }
            }
        }
    }
}
