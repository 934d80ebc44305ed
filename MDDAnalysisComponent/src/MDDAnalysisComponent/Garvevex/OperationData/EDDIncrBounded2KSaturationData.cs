/*
 * Builds the reachable state space of a Petri net as an edge-valued decision diagram (EDD) by
 * bounded saturation: each firing of a 2K-MDD event relation adds one to an edge label, and states
 * whose label reaches Bound are not expanded further. Run makes sure the groups, level descriptor
 * and caches exist, then runs BoundedEDDSaturation on a worker thread. That method creates a
 * one-state initial diagram if there is no root yet, clears the caches and saturates the root.
 * BoundedEDDSaturate fires each event of a level until nothing changes, using BoundedEDDSatFire,
 * which gets images of lower levels from BoundedEDDImage, memoised per level in fireCache. Newly
 * reached local states are registered through groups.Confirm, and the finished state space can be
 * checked against CTL formulas, also from a dialog loop.
 */
namespace MDDAnalysisComponent.Garvevex.OperationData
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using MDDAnalysisComponent.Common;
    using MDDAnalysisComponent.CTLExpression;
    using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
    using MDDAnalysisComponent.DecDiagPackage.Generic;
    using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
    using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
    using PetriNetBase;
    using MDDAnalysisComponent.Garvevex.Group;
    using MDDAnalysisComponent.Garvevex.Groups;
    using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;

    /// <summary>
    /// Keeps one EDD (stateSpaceEDD) together with the grouped event relations; all saturation,
    /// image and caching methods read and write that shared diagram and the groups.
    /// </summary>
    public class EDDIncrBounded2KSaturationData : EDDBoundedSaturationData
    {
        /// <summary>
        /// Chooses the coloured or uncoloured model checker in RunCTLModelChecking; it is read from
        /// the net or passed in by the caller.
        /// </summary>
        protected bool isColoured;
        /// <summary>
        /// Carries the CTL result back from the larger-stack worker thread, whose delegate cannot
        /// return a value.
        /// </summary>
        protected bool lastResult;
        protected MDD2KGroups groups;
        /// <summary>
        /// One dictionary per group level, keyed by (EDD node id, 2K-MDD node id); the stored label
        /// is only the offset pulled out by Normalize, and the caller's incoming label is added on
        /// a hit.
        /// </summary>
        private Dictionary<Tuple<int, int>, EDDEdge>[] fireCache;
        private static int cntr;
        /// <summary>
        /// Keyed by GetRepresentingLong of the input edge; it is cleared at the start of every
        /// BoundedEDDSaturation, so entries hold only for one run.
        /// </summary>
        private Dictionary<long, EDDEdge> initialSaturateCache = new Dictionary<long, EDDEdge>();

        /// <summary>
        /// Leaves groups and caches unset; Initialize builds them later, called lazily from Run or
        /// BoundedEDDSaturation.
        /// </summary>
        public EDDIncrBounded2KSaturationData(PetriNet pn) : base(pn)
        {
            isColoured = petriNet.GetNetType().HasColouredNode;
        }

        /// <summary>
        /// Takes ready-made groups and level descriptor; because initialized is set here, a later
        /// call to Initialize would throw.
        /// </summary>
        public EDDIncrBounded2KSaturationData(MDD2KGroups groups, LevelsDescriptor<EDDNode, EDDFactory> eddLD, bool isColoured)
            : base(null)
        {
            this.isColoured = isColoured;
            this.initialized = true;
            this.groups = groups;
            this.eddLD = eddLD;
            this.stateSpaceEDD = new EDD(eddLD);
            this.CacheInit();
        }

        /// <summary>
        /// Order matters: eddLD must be sized from GroupCount before the EDD and caches are made,
        /// and InitialMDD2Ks and CreateEvents need that descriptor.
        /// </summary>
        internal override void Initialize()
        {
            if (initialized)
                throw new InvalidOperationException("The object is already initialized.");
            petriNet.ResetNet();

            if (petriNet.GetNetType().HasColouredNode)
                groups = new MDD2KColouredGroups(null);
            else
                groups = new MDD2KUnColouredGroups((IGroupFactory)null);
            groups.CreateGroups(petriNet, levelDecomposition, null);
            eddLD = new LevelsDescriptor<EDDNode, EDDFactory>(groups.GroupCount);
            groups.LevelDescriptor = eddLD;
            stateSpaceEDD = new EDD(eddLD);
            this.CacheInit();
            groups.InitialMDD2Ks(eddLD);
            // Creating events
            groups.CreateEvents();
            initialized = true;
        }

        /// <summary>
        /// Requires groups to be set, because each cache array gets one dictionary per group.
        /// </summary>
        private void CacheInit()
        {
            truncateCache = new Dictionary<long, EDDEdge>[groups.GroupCount];
            for (int i = 0; i < groups.GroupCount; i++)
                truncateCache[i] = new Dictionary<long, EDDEdge>();
            fireCache = new Dictionary<Tuple<int, int>, EDDEdge>[groups.GroupCount];
            for (int i = 0; i < groups.GroupCount; i++)
                fireCache[i] = new Dictionary<Tuple<int, int>, EDDEdge>();
        }

        /// <summary>
        /// The saturation recursion runs on a thread with a 32 MiB stack; Join blocks, so the
        /// returned milliseconds cover the whole generation.
        /// </summary>
        public override long Run()
        {
            if (!initialized)
                Initialize();
            Stopwatch stopwatch = Stopwatch.StartNew();
            Thread workerThread = new Thread(BoundedEDDSaturation, 32 * 1024 * 1024);
            workerThread.Priority = ThreadPriority.AboveNormal;
            workerThread.Name = "Bounded SSG with EDDs";
            workerThread.SetApartmentState(ApartmentState.STA);
            Console.WriteLine("Bounded SSG started.");
            workerThread.Start();
            workerThread.Join();
            return stopwatch.ElapsedMilliseconds;
        }

        protected override IGroups Groups
        {
            get
            {
                return groups;
            }
        }

        /// <summary>
        /// Builds a chain from level 1 up to TopGroupNumber, each node having only edge 0 with
        /// label 0, so the single initial state is local state 0 on every level at distance 0. For
        /// three levels: root at level 3, edge 0 to level 2, edge 0 to level 1, edge 0 to
        /// TerminalONE.
        /// </summary>
        protected void CreateInitialState()
        {
            this.stateSpaceEDD.ClearNodesWithoutKilling();
            EDDNode nextDescriptorNode = stateSpaceEDD.LevelsDescriptor.TerminalONE;
            for (int i = 1; i <= groups.TopGroupNumber; i++)
            {
                // 0-ás állapothossz mindegyik szinten itt lesz registrálva.
                if (!groups.GetAbstractGroup(i).GloballyReachableStates.Contains(0))
                    groups.Confirm(i, 0);

                EDDNode helpNode = stateSpaceEDD.NewNode(i);
                helpNode[0] = EDDEdge.GetInstance(nextDescriptorNode, 0);
                helpNode.ContainerNative.CheckIn(helpNode);
                nextDescriptorNode = helpNode;
            }

            stateSpaceEDD.Root = nextDescriptorNode;
        }

        /// <summary>
        /// Copies an MDD into an EDD bottom-up with all labels 0; idMap links source node ids to
        /// target nodes, so every child at level i-1 is already mapped when level i is copied.
        /// Without a descriptor, a new one is made with the source's level count and edge counts.
        /// </summary>
        public static EDD ConvertMDDToEDD(MDD source, LevelsDescriptor<EDDNode, EDDFactory> eddLd = null)
        {
            if (eddLd == null)
            {
                eddLd = new LevelsDescriptor<EDDNode, EDDFactory>(source.LevelsDescriptor.LevelCount);
                eddLd.ImportEdgeCounts(source.LevelsDescriptor);
            }
            EDD target = new EDD(eddLd);
            Dictionary<int, EDDNode> idMap = new Dictionary<int, EDDNode>();
            idMap.Add(source.LevelsDescriptor.TerminalONE.Id, eddLd.TerminalONE);
            idMap.Add(source.LevelsDescriptor.TerminalZERO.Id, eddLd.TerminalZERO);

            for (int i = 1; i < eddLd.LevelCount; i++)
            {
                idMap.Add(source.GetContainer(i).ZeroNode.Id, target.GetContainer(i).ZeroNode);
                foreach (MDDNode sNode in source.GetContainer(i).Nodes)
                {
                    if (!sNode.IsZeroNode)
                    {
                        EDDNode tNode = target.GetContainer(i).NewNode();
                        for (int j = 0; j < sNode.EdgeCount; j++)
                            tNode[j] = EDDEdge.GetInstance(idMap[sNode[j].Id], 0);
                        // CheckIn may return an existing equal node, so the map points to the
                        // returned node.
                        tNode = tNode.ContainerNative.CheckIn(tNode);
                        idMap.Add(sNode.Id, tNode);
                    }
                }
            }
            target.Root = idMap[source.Root.Id];
            return target;
        }

        /// <summary>
        /// When a root already exists, it is saturated again instead of restarting from the initial
        /// state; clearing every cache first keeps results of an earlier run from being reused.
        /// </summary>
        public virtual void BoundedEDDSaturation()
        {
            this.generationFinished = false;
            initialSaturateCache.Clear();
            if (!initialized)
                Initialize();
            if (stateSpaceEDD.RootEdge.IsNull)
            {
                CreateInitialState();
            }
            else
            {
                stateSpaceEDD.MaintainNodes();
            }
            stateSpaceEDD.ClearCaches();
            foreach (var cache in fireCache)
                cache.Clear();

            ClearTruncateCache();

            stateSpaceEDD.RootEdge = BoundedEDDSaturate(stateSpaceEDD.RootEdge, true);
            this.generationFinished = true;
        }

        /// <summary>
        /// In initial mode a fresh node is built from the globally reachable children, each
        /// saturated recursively and truncated (level 1 copies its children), then normalised,
        /// checked in and cached. In the other mode the events fire directly into edge.Node and the
        /// label is returned unchanged, as truncNum stays 0.
        /// </summary>
        protected EDDEdge BoundedEDDSaturate(EDDEdge edge, bool initialSaturation = false)
        {
            if (edge.IsNull)
                throw new ArgumentNullException("edge");

            if (edge.IsInfinityLabelled)
                return edge;

            // The terminal level has nothing to fire, so the edge is returned as it is.
            if (initialSaturation && edge.Node.LevelNumber == 0)
                return edge;

            if (initialSaturation && initialSaturateCache.ContainsKey(edge.GetRepresentingLong()))
                return initialSaturateCache[edge.GetRepresentingLong()];

            int level = edge.Node.LevelNumber;

            bool hasChanged = true;

            MDD2KGroup group = groups.GetMDD2KGroup(level);

            EDDNode newNode;

            if (initialSaturation)
            {
                newNode = edge.Node.ContainerNative.NewNode();
                if (newNode.LevelNumber > 1)
                {
                    EDDNode oldNode = edge.Node;
                    foreach (int i in groups.GetAbstractGroup(level).GloballyReachableStates)
                    {
                        EDDEdge child = oldNode[i];
                        // Children labelled infinity or pointing to the zero node are left unset
                        // in the new node.
                        if (!child.IsInfinityLabelled && !oldNode[i].Node.IsZeroNode)
                        {
                            EDDEdge saturated = BoundedEDDSaturate(oldNode[i], true);
                            newNode[i] = Truncate(saturated);
                        }
                    }
                }
                else if (newNode.LevelNumber == 1)
                {
                    foreach (int i in groups.GetAbstractGroup(level).GloballyReachableStates)
                        newNode[i] = edge.Node[i];
                }
            }
            else
            {
                newNode = edge.Node;
            }

            // A firing at this level can enable another event at the same level, so passes repeat
            // until a whole pass reports no change.
            while (hasChanged)
            {
                hasChanged = false;

                foreach (Abstract2KEvent evt in group.Events)
                {
                    if (evt.Root != null)
                    {
                        hasChanged |= BoundedEDDSatFire(ref newNode, evt.Root);
                    }
                }
            }

            int truncNum = 0;
            if (initialSaturation)
            {
                // Normalize returns the offset it took out of the node, added to the incoming
                // label: edge label 2 and truncNum 1 give label 3.
                truncNum = newNode.Normalize();
                newNode = newNode.ContainerNative.CheckIn(newNode);
                initialSaturateCache.Add(edge.GetRepresentingLong(), EDDEdge.GetInstance(newNode, EDDEdge.AddLabels(edge.Label, truncNum)));
            }
            return EDDEdge.GetInstance(newNode, EDDEdge.AddLabels(edge.Label, truncNum));
        }

        /// <summary>
        /// Repeats passes over all (i, j) pairs of the event's relation at this level until no
        /// pnode[j] changes; each pair unites pnode[j] with the truncated image of child i, one
        /// step further away. trueLabelChanges counts passes including the last unchanged one, so
        /// it exceeds 1 only if something changed: change then no change gives 2, true; no change
        /// at once gives 1, false.
        /// </summary>
        protected bool BoundedEDDSatFire(ref EDDNode pnode, MDD2KNode f)
        {
            int level = pnode.LevelNumber;
            if (level < 1)
                throw new Exception();
            MDD2KGroup group = groups.GetMDD2KGroup(level);

            bool trueLabelChange = true;
            // hány trueLabelChange a végén, amikor meg is történik a halmaz állapotbővülése
            int trueLabelChanges = 0;
            while (trueLabelChange)
            {
                trueLabelChanges++;
                trueLabelChange = false;
                foreach (DisposableIJPair lpijp in f.GetAllPossibleTransitions(level))
                {
                    int i = lpijp.I;
                    int j = lpijp.J;
                    // With Bound 5, a source whose label is 5 or more is not fired from.
                    if (pnode[i].Label >= Bound)
                        continue;
                    EDDEdge nimage = BoundedEDDImage(pnode[i], f.GetChildren(level, i, j));
                    // Adding 1 to the label stands for this one firing.
                    EDDEdge nimageTrunc = Truncate(EDDEdge.GetInstance(nimage.Node, EDDEdge.AddLabels(nimage.Label, 1)));
                    EDDEdge union = EDD.UnionMinLocal(pnode[j], nimageTrunc);
                    // if K(p,j) doesnt contain containment of old(K(p,j)) and new(K(p,j)) 
                    if (!union.Equals(pnode[j]))
                    {
                        // we havent added local states..
                        if (!group.GloballyReachableStates.Contains(j))
                            groups.Confirm(level, j);

                        pnode[j] = union;
                        trueLabelChange = true;
                    }
                }
            }
            return trueLabelChanges > 1;
        }

        /// <summary>
        /// Computes the image of an edge under relation node f, level by level. The new node
        /// collects, for each (i, j) pair, the truncated image of child i, is saturated in
        /// non-initial mode, normalised and checked in. The cache stores only the normalised
        /// offset, so the key can ignore edge.Label, which is added afterwards.
        /// </summary>
        protected EDDEdge BoundedEDDImage(EDDEdge edge, MDD2KNode f)
        {      
            // "l = l1 + l2, a szinttagállapot tranzíciós viszonyán kifejtve"
            int level = edge.Node.LevelNumber;

            EDDNode fnode = edge.Node;

            // A zero relation terminal yields the empty set (zero node), and TerminalONE is the
            // identity, so the edge comes back unchanged.
            if (f.LevelNumber == 0)
            {
                if (f.IsZeroNode)
                    return EDDEdge.GetInstance(edge.Node.ContainerNative.ZeroNode);
                if (ReferenceEquals(groups.Mdd2K.LevelsDescriptorNative.TerminalONE, f))
                    return edge;
                throw new Exception("Error with 2K-MDD terminal nodes.");
            }

            if(edge.Node.LevelNumber == 0)
                return edge;

                // cache applied here:
            EDDNode rstate;

            EDDEdge ce;

            if (fireCache[level].TryGetValue(Tuple.Create(edge.Node.Id, f.Id), out ce))
            {
                rstate = ce.Node;
                EDDEdge resultCE = EDDEdge.GetInstance(rstate, EDDEdge.AddLabels(ce.Label, edge.Label));
                return resultCE;
            }

            MDD2KGroup group = groups.GetMDD2KGroup(level);

            EDDNode result = stateSpaceEDD.NewNode(level);
            foreach (DisposableIJPair lpijp in f.GetAllPossibleTransitions(level))
            {
                int i = lpijp.I;
                int j = lpijp.J;

                // Sources whose label exceeds Bound are skipped; a label equal to Bound is still
                // followed here.
                if (fnode[i].Label > Bound)
                    continue;

                // No 1 is added below the firing level; BoundedEDDSatFire adds it once for the
                // whole firing.
                EDDEdge image = BoundedEDDImage(fnode[i], f.GetChildren(level, i, j));
                EDDEdge imageTrunc = Truncate(image);
                EDDEdge union = EDD.UnionMinLocal(result[j], imageTrunc);
                // if K(p,j) doesnt contain containment of old(K(p,j)) and new(K(p,j)) 
                if (!union.Equals(result[j]))
                {
                    // we havent added local states..
                    if (!group.GloballyReachableStates.Contains(j))
                        groups.Confirm(level, j);

                    result[j] = union;
                }
            }

            // Saturation in non-initial mode adds no label, so a positive label here is treated as
            // an error.
            EDDEdge rEdge = BoundedEDDSaturate(EDDEdge.GetInstance(result, 0), false);

            if (rEdge.Label > 0)
                throw new Exception("Váratlan eset, sedge.Label>0 !!!");

            result = rEdge.Node;
            int truncNum = result.Normalize();

            // If an equal node already exists, CheckIn returns it and the fresh node is disposed.
            EDDNode checkedIn = result.ContainerNative.CheckIn(result);
            if (!ReferenceEquals(checkedIn, result))
                result.Dispose();

            fireCache[level].Add(Tuple.Create(edge.Node.Id, f.Id), EDDEdge.GetInstance(checkedIn, truncNum));

            EDDEdge retEdge = EDDEdge.GetInstance(checkedIn, EDDEdge.AddLabels(truncNum, edge.Label));

            return retEdge;

        }
        
        /// <summary>
        /// Exports the state space to an MDD and evaluates the formula on it; with more than 5000
        /// levels the evaluation runs through RunWithLargerStack and the result comes back through
        /// lastResult.
        /// </summary>
        public override bool RunCTLModelChecking(string expression)
        {
            IModelChecking modelChecking;
            MDD stateMDD = ExportStateSpaceToMDD(null, null);

            if (isColoured)
                modelChecking = new ColouredConsSatModelChecking((object)groups as MDD2KColouredGroups, stateMDD, petriNet);
            else
                modelChecking = new ConsSatModelChecking(groups, stateMDD, petriNet) { UseStateSpaceConstraintAlways = true };
            CTLExpression.Expression root = modelChecking.BuildCtlExpressionTree(expression);
            if (stateMDD.LevelsDescriptor.LevelCount > 5000)
            {
                MDDAnalysis.RunWithLargerStack(this.RunConstrainedModelCheckingThreadWorker, root, "Model checking");
                return lastResult;
            }
            else
                return root.CalculateBool();
        }

        private void RunConstrainedModelCheckingThreadWorker(object root)
        {
            CTLExpression.Expression r = root as CTLExpression.Expression;
            lastResult = r.CalculateBool();
        }

        /// <summary>
        /// Shows the formula dialog again after each result until it is closed without OK. A
        /// PetriNetException shows a message and reopens the dialog; any other exception is logged
        /// in red, shown, and ends the loop.
        /// </summary>
        public override void RunCTLModelCheckingOnGUI()
        {
            if (ownerWindow == null)
                throw new InvalidOperationException("Not enabled if owner window is not given.");

            FormCTLExpression form = new FormCTLExpression() { PetriNet = petriNet };
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.OK;

            while (result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    result = form.ShowDialog(ownerWindow);
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        DateTime ts = Common.MDDHelper.CreateRuntimeTimer();
                        bool r;
                        try
                        {
                            r = this.RunCTLModelChecking(form.Expression);
                        }
                        catch (PetriNetBase.PNException.PetriNetException exc)
                        {
                            new PetriTool.InfoMessage.ExceptionMessage(exc).ShowDialog(ownerWindow);
                            continue;
                        }
                        var elapsed = Common.MDDHelper.EndRuntimeTimerTS(ts);
                        string msg = "CTL MODEL CHECKING using constrained bounded saturation\n" +
                            "Expression: " + form.Expression + "\nModel: " + petriNet.GetRootNet().Name
                            + "\nResult: " + (r) + "\nRuntime: " + Common.MDDHelper.ElapsedTimeToString(elapsed);

                        System.Windows.Forms.MessageBox.Show(msg);
                        
                        // For a true result whose last formula is a top-level EF or EG, the user
                        // is asked whether a shortest path or a lasso witness should be generated.
                        if (r)
                        {
                            CTLExpression.Temporal t = this.LastCTLExpression as CTLExpression.Temporal;
                            if (t != null && (t.Type == CTLExpression.TemporalType.EF) && ShortestPathGenerator.AskOnGui())
                                ShortestPathGenerator.Generate(this.LastModelChecker, t.StateExpr, this.StateSpaceEDD);
                            if (t != null && t.Type == CTLExpression.TemporalType.EG && DfsLassoWitnessGenerator.AskOnGui())
                                DfsLassoWitnessGenerator.Generate(this.LastModelChecker, t.LastCalculatedMDD, this.StateSpaceEDD);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The console colour is saved and restored, so the red error text does not
                    // change later output.
                    ConsoleColor tmp = Console.ForegroundColor;
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("ERROR OCCURED.");
                    Console.WriteLine(exc.Message);
                    Console.ForegroundColor = tmp;
                    System.Windows.Forms.MessageBox.Show("Error occured: " + exc.Message);
                    break;
                }
            }
        }
    }
}
