#region using

using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using PetriNetBase;
using PetriNetBase.PNException;

#endregion

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    /// <summary>
    /// EDDBounded2KConsSaturationData with constrained (Neg) negative EDD component.
    /// </summary>
    /// <seealso cref="EDDBounded2KSaturationData"/>
    public class EDDBounded2KConsSaturationData : EDDBounded2KSaturationData
    {
        /// <summary>
        /// Gets or sets value indicating whether subtraction of negated constraint MDD from DD after bounded saturation.        
        /// </summary>      
        static bool USE_SUBTRACTION_BELOW_BOT = true;
        public static bool UseSubtractionBelowBot { get { return USE_SUBTRACTION_BELOW_BOT; } set { USE_SUBTRACTION_BELOW_BOT = value; } }

        /// <summary>
        /// Internal per-level cache of the constrained image computations.
        /// </summary>       
        private Dictionary<DisposableTuple<long, int, int>, EDDEdge>[] consfireCache;

        /// <summary>
        /// The levels descriptor of the last exported state space.
        /// </summary>
        private LevelsDescriptor<MDDNode, MDDFactory> lastStateSpaceLd;

        /// <summary>
        /// The last exported state space MDD.
        /// </summary>
        private MDD lastStateSpaceMDD;

        /// <summary>
        /// Gets the MDD2KGroups.
        /// </summary>     
        public MDD2KGroups Groups { get { return groups; } }

        /// <summary>
        /// Gets or sets the MDD implementing the negated constraint.
        /// </summary>                     
        public MDDNode NegatedConstraintRoot { get; set; }

        /// <summary>
        /// Constrained saturation test change
        /// </summary>
        private Dictionary<DisposableTuple<long, int>, EDDEdge> consSatCacheTest = new Dictionary<DisposableTuple<long, int>, EDDEdge>();

        /// <summary>
        /// Initializes a new instance of the EDDBounded2KConsSaturationData class.
        /// </summary>     
        /// <param name="pn">The Petri net.</param>
        /// <exception cref="PetriNetException">The Petri net should be able to create MDD2K combination.</exception>        
        public EDDBounded2KConsSaturationData(PetriNet pn)
            : base(pn)
        {           
        }

        /// <summary>
        /// Initializes data structures (invoked automatically).
        /// </summary>              
        internal override void Initialize()
        {
            base.Initialize();

            // There is one image cache per group, indexed by level number inside BoundedEDDImage.
            this.consfireCache = new Dictionary<DisposableTuple<long, int, int>, EDDEdge>[this.groups.GroupCount];
            for (int i = 0; i < this.groups.GroupCount; i++)
            {
                this.consfireCache[i] = new Dictionary<DisposableTuple<long, int, int>, EDDEdge>();
            }
        }

        /// <summary>
        /// Increments a statistic counter.
        /// </summary>        
        /// <param name="counter">The name of the counter.</param>
        private void IncrStatCounter(KnownCounters counter)
        {
        }

        /// <summary>
        /// Increments a statistic counter.
        /// </summary>        
        /// <param name="counter">The name of the counter.</param>
        private void IncrStatCounter(string counter)
        {
        }

        /// <summary>
        /// Performs state space generation with bounded saturation and constrained saturation, starting from the initial state or previous result of execution.
        /// </summary>       
        /// <exception cref="GeneralPetriException">An item is not one-bounded.</exception> 
        public override void BoundedEDDSaturation()
        {
            this.BoundedEDDSaturation(null);
        }

        /// <summary>
        /// Performs state space generation with bounded saturation starting from the given state.
        /// </summary>        
        /// <param name="initialState">State to start with the state space generation.</param>
        /// <exception cref="GeneralPetriException">An item is not one-bounded.</exception>
        public override void BoundedEDDSaturation(EDD initialState)
        {
            // initial
            if (!this.initialized)
            {
                this.Initialize();
            }

            // generate initial if needed
            if (initialState == null)
            {
                if (this.stateSpaceEDD.RootEdge.IsNull)
                {
                    this.CreateInitialState();
                }
            }
            else
            { // use initialState as the initial state
                // A given initial state replaces the current diagram, so any previous result is
                // discarded. Without a given state, an existing root is saturated further.
                this.CopyInitialState(initialState);
                this.stateSpaceEDD.MaintainNodes();
            }

            // clear caches
            this.stateSpaceEDD.ClearCaches();
            foreach (var c in this.consfireCache)
            {
                c.Clear();
            }

            this.ClearTruncateCache();
            consSatCacheTest.Clear();      

            // Saturation starts on the root with initialSaturation set, so every existing node is
            // rebuilt and saturated under NegatedConstraintRoot.
            this.stateSpaceEDD.RootEdge = this.BoundedEDDConsSaturate(this.stateSpaceEDD.RootEdge, this.NegatedConstraintRoot, true);
            this.generationFinished = true;
        }

        /// <summary>
        /// Method that returns the next level node.
        /// </summary>        
        /// <param name="node">The node.</param>
        /// <param name="idx">The index.</param>
        /// <returns>The next level node.</returns>
        private static MDDNode ChildrenIfNotNull(MDDNode node, int idx)
        {
            if (node == null)
            {
                return null;
            }

            return node[idx];
        }
        
        /// <summary>
        /// Bounded EDD saturation.        
        /// </summary>        
        /// <param name="edge">The edge.</param>
        /// <param name="negConstraint">The constrained state space MDD.</param>
        /// <param name="initialSaturation">This parameter indicates whether we start the operation with maintenance nodes.</param>               
        /// <returns>The saturated EDD.</returns>
        protected EDDEdge BoundedEDDConsSaturate(EDDEdge edge, MDDNode negConstraint, bool initialSaturation = false)
        {          
            this.IncrStatCounter("ConsSaturatate method call");
            if (edge.Node.LevelNumber == 0)
            {
                return edge;
            }

            var nodeToSat = edge.Node;
            if (nodeToSat.IsZeroNode)
            {
                return edge;
            }

            // than lookup in the table of previously calculated values
            using (var key = DisposableTuple<long, int>.GetInstance(edge.GetRepresentingLong(), MDDHelper.NodeIdIfNotZero(negConstraint)))
            {
                EDDEdge cachedResult;
                if (this.consSatCacheTest.TryGetValue(key, out cachedResult))
                {
                    this.IncrStatCounter("ConsSaturatate cache hit");
                    return cachedResult;
                }
                else
                {
                    this.IncrStatCounter("ConsSaturatate cache miss");
                }
            }         

            // ok node not in cache
            var levelNum = nodeToSat.LevelNumber;
            var loc_node = nodeToSat;

            // we want to make maintenance nodes when initialSaturation is on
            if (initialSaturation)
            {
                loc_node = nodeToSat.ContainerNative.NewNode();
                foreach (var childNdx in this.groups.GetAbstractGroup(levelNum).GloballyReachableStates)
                {
                    var edg = nodeToSat[childNdx];
                    if (edg.IsInfinityLabelled)
                    {
                        continue;
                    }

                    if (!nodeToSat[childNdx].Node.IsZeroNode)
                    {
                        loc_node[childNdx] = this.BoundedEDDConsSaturate(nodeToSat[childNdx], ChildrenIfNotNull(negConstraint, childNdx), true);
                    }
                }
            }

            // the mdd2k group for this level
            var group = this.groups.GetMDD2KGroup(levelNum);

            // we try to saturate local node until all events do not make any change
            // this means saturate event by event 
            var lastRunChanged = true;
            // Events are applied again until a full pass over all events of this level changes
            // nothing, because firing one event can enable another.
            while (lastRunChanged)
            {
                lastRunChanged = false;
                foreach (var evnt in group.Events)
                {
                    if (evnt.Root != null)
                    { // NOT INDEPENDENT
                        var ret = this.BoundedEDDSatFire(ref loc_node, evnt.Root, negConstraint);                        
                        lastRunChanged |= ret;
                    }
                }
            }            

            // call normalize - to be EVBDD consistent - allow lowering of labels to 0s
            // local_node is altered after normalize so we need to check in the node if it is unique            
            var constantValue = loc_node.Normalize();
            loc_node = loc_node.ContainerNative.CheckInKill(loc_node);

            // put it in the cache table
            this.consSatCacheTest.Add(DisposableTuple<long, int>.GetInstance(edge.GetRepresentingLong(), MDDHelper.NodeIdIfNotZero(negConstraint)), EDDEdge.GetInstance(loc_node, EDDEdge.AddLabels(constantValue, edge.Label)));
            this.IncrStatCounter("ConsSaturatate cache items");

            // return
            return EDDEdge.GetInstance(loc_node, EDDEdge.AddLabels(constantValue, edge.Label));
        }

        /// <summary>
        /// Changed SatFire function, to be able to handle negated constraint.
        /// </summary>        
        /// <param name="nodeToSat">Node on which to propagate the firing of the 2K node.</param>
        /// <param name="nextStateNode">The "2k node" representing firing of a low level transition.</param>
        /// <param name="negConstraint">Negated constraint (to be subtracted after operation).</param>
        /// <returns>True if node has changed in the process - false otherwise.</returns>
        protected bool BoundedEDDSatFire(ref EDDNode nodeToSat, MDD2KNode nextStateNode, MDDNode negConstraint)
        {                        
            this.IncrStatCounter("SatFire method call");           
            // The constraint must be aligned level by level with the node, because it is indexed
            // with the same child index j.
            if ((negConstraint != null) && nodeToSat.LevelNumber != negConstraint.LevelNumber)
            {
                throw new Exception("Constraint level error.");
            }
           
            var levelNum = nodeToSat.LevelNumber;
            if (levelNum < 1)
            {
                throw new Exception();
            }

            var group = this.groups.GetMDD2KGroup(levelNum);

            var lastRunChanged = true;

            var iteration = 0;
            while (lastRunChanged)
            {
                iteration++;
                lastRunChanged = false;

                // pair enumerator
                var ije = nextStateNode.GetAllPossibleTransitions(levelNum);
                foreach (var ij in ije)
                {
                    var i = ij.I;
                    var j = ij.J;

                    // boundness test
                    if (nodeToSat[i].Label >= this.Bound)
                    {
                        continue;
                    }

                    // FIRE
                    if (negConstraint != null && !negConstraint[j].IsZeroNode && negConstraint.LevelNumber == 1)
                    {
                        continue;
                    }

                    var nodeToImage = ChildrenIfNotNull(negConstraint, j);

                    var childImage = this.BoundedEDDImage(nodeToSat[i], nextStateNode.GetChildren(levelNum, i, j), nodeToImage);

                    // The image label is increased by 1 because the firing is one step beyond the
                    // source. The truncation is applied before the union with the existing child.
                    var truncData = this.Truncate(EDDEdge.GetInstance(childImage.Node, EDDEdge.AddLabels(childImage.Label, 1)));
                    var child = EDD.UnionMinLocal(nodeToSat[j], truncData);

                    // check if saturation at lower levels can't make change
                    // all states on lower levels are globally reachable --> no need for saturation
                    var shouldSat = !child.Equals(nodeToSat[j]);
                    if (shouldSat)
                    {
                        if (!group.GloballyReachableStates.Contains(j))
                        {
                            this.groups.Confirm(levelNum, j);
                        }

                        nodeToSat[j] = child;
                        lastRunChanged = true;
                    }
                }
            }

            // The first pass always runs, and the loop only repeats after a pass that changed a
            // child. A second iteration therefore means at least one child changed.
            return iteration > 1;
        }

        /// <summary>
        /// Edited version to have constrained image calculation.
        /// </summary>        
        /// <param name="edgeToSat">The edge to be imaged.</param>
        /// <param name="nextStateNode">The "2k node" representing firing of a low level transition.</param>
        /// <param name="negConstraint">The constrained MDD (NEG wrt. PetriNet) to be subtracted after operation.</param>
        /// <returns>The resulting edge.</returns>
        protected EDDEdge BoundedEDDImage(EDDEdge edgeToSat, MDD2KNode nextStateNode, MDDNode negConstraint)
        {               
            this.IncrStatCounter("Image method call");
            var levelNum = edgeToSat.Node.LevelNumber;
            var node = edgeToSat.Node;
            // edge case in recursive calls ?
            if (nextStateNode.LevelNumber == 0 && nextStateNode.IsZeroNode)
            {
                return EDDEdge.GetInstance(edgeToSat.Node.ContainerNative.ZeroNode);
            }

            if (node.LevelNumber == 0)
            {
                return edgeToSat;
            }

            using (var key = DisposableTuple<long, int, int>.GetInstance(edgeToSat.GetRepresentingLong(), nextStateNode.Id, MDDHelper.NodeIdIfNotZero(negConstraint)))
            {
                EDDEdge cachedResult;
                if (this.consfireCache[levelNum].TryGetValue(key, out cachedResult))
                {
                    EDDEdge imageCacheRet = EDDEdge.GetInstance(cachedResult.Node, EDDEdge.AddLabels(cachedResult.Label, edgeToSat.Label));
                    EDDBounded2KConsSaturationData.imageCacheHit++;
                    return (imageCacheRet);
                }

                EDDBounded2KConsSaturationData.imageCacheMiss++;
            }

            // When the relation has reached the terminal level, the remaining lower part is kept
            // as is, except for the states in the negated constraint, which are subtracted. This
            // result is cached before returning, so the general branch below never runs for it.
            if (USE_SUBTRACTION_BELOW_BOT && nextStateNode.LevelNumber == 0)
            {
                var edd = EDD.SubtractMDD(edgeToSat, negConstraint);
                this.IncrStatCounter("BoundedEDDImage.SubtractHit");
                // The cache stores the result with the incoming edge label subtracted, so a hit
                // can add back the label of whichever edge reaches the same node. For example, an
                // input label of 3 with a result label of 5 is stored as 2, and a later hit with
                // input label 4 returns 6.
                this.consfireCache[levelNum].Add(DisposableTuple<long, int, int>.GetInstance(edgeToSat.GetRepresentingLong(), nextStateNode.Id, MDDHelper.NodeIdIfNotZero(negConstraint)), EDDEdge.GetInstance(edd.Node, EDDEdge.AddLabels(edd.Label, -edgeToSat.Label)));

                return edd;
            }

            var group = this.groups.GetMDD2KGroup(levelNum);

            // new node setup
            var retNode = this.stateSpaceEDD.NewNode(levelNum);
            List<DisposableIJPair> nodeIndexesToProcess;
            // A non-zero terminal relation reached above level 0 acts as the identity on the
            // remaining levels, so every index i is paired with itself.
            if (nextStateNode.LevelNumber == 0 && node.LevelNumber > 0)
            {
                if (!nextStateNode.IsZeroNode)
                {
                    // list should be 0 to n
                    nodeIndexesToProcess = new List<DisposableIJPair>();
                    for (int i = 0; i < node.EdgeCount; i++)
                    {
                        nodeIndexesToProcess.Add(DisposableIJPair.GetInstance(i, i));
                    }
                }
                else
                {
                    return EDDEdge.GetInstance(this.stateSpaceEDD.LevelsDescriptor.TerminalZERO);
                }
            }
            else
            {
                nodeIndexesToProcess = nextStateNode.GetAllPossibleTransitions(levelNum).ToList();
            }

            // need to build lists that will go into retNode
            foreach (var ij in nodeIndexesToProcess)
            {
                var i = ij.I;
                var j = ij.J;

                // test for boundness
                if (node[i].Label > this.Bound)
                {
                    ij.Dispose();
                    continue;
                }

                // FIRE FIRE FIRE !!
                if (negConstraint != null && !negConstraint[j].IsZeroNode && negConstraint.LevelNumber == 1)
                {
                    ij.Dispose();
                    continue;
                }

                var childImage = this.BoundedEDDImage(node[i], nextStateNode.GetChildren(levelNum, i, j), ChildrenIfNotNull(negConstraint, j));
                var truncData = this.Truncate(childImage);
                var unionResult = EDD.UnionMinLocal(retNode[j], truncData);
                // If the union leaves retNode[j] unchanged, the firing added no new state or
                // smaller label, so j is neither confirmed as reachable nor rewritten.
                if (unionResult.Equals(retNode[j]))
                {
                    // if nothing changes we don't need to do anything anywhere
                    ij.Dispose();
                    continue;
                }

                // update global reachability
                if (!group.GloballyReachableStates.Contains(j))
                {
                    this.groups.Confirm(levelNum, j);
                }

                // update active States
                {
                    retNode[j] = unionResult;
                }

                // dispose current child image
                ij.Dispose();
            }

            // saturate the new node
            var sat = this.BoundedEDDConsSaturate(EDDEdge.GetInstance(retNode, edgeToSat.Label), negConstraint);

            // caching - do not use local variables because of caching
            // search result is in cache
            this.consfireCache[levelNum].Add(DisposableTuple<long, int, int>.GetInstance(edgeToSat.GetRepresentingLong(), nextStateNode.Id, MDDHelper.NodeIdIfNotZero(negConstraint)), EDDEdge.GetInstance(sat.Node, EDDEdge.AddLabels(sat.Label, -edgeToSat.Label)));

            // return the saturated node            
            var ret = EDDEdge.GetInstance(sat.Node, EDDEdge.AddLabels(sat.Label, 0));
            return ret;
        }

        /// <summary>
        /// Runs the model checking (on current - bounded state space.
        /// </summary>       
        /// <param name="expression">The expression.</param>
        /// <returns>True if expression is satisfied - otherwise false.</returns>
        public override bool RunCTLModelChecking(string expression)
        {
            // if the model checking will be performed in parallel, then the negated constraint will have to be changed
            // but that will have to be done in all implementations                        
            var stateSpace = this.ExportStateSpaceToMDD(this.lastStateSpaceLd, this.lastStateSpaceMDD);
            this.lastStateSpaceLd = stateSpace.LevelsDescriptor;
            this.lastStateSpaceMDD = stateSpace;
            IModelChecking modelChecker = null;
            if (this.isColoured)
            {
                modelChecker = new ColouredConsSatModelChecking(this.groups as MDD2KColouredGroups, stateSpace, this.petriNet);
            }
            else
            {
                modelChecker = new ConsSatModelChecking(this.groups, stateSpace, this.petriNet) { UseStateSpaceConstraintAlways = true };
            }           

            this.LastModelChecker = modelChecker;
            Expression exp = modelChecker.BuildCtlExpressionTree(expression);
            this.LastCTLExpression = exp;
            // Deep diagrams recurse once per level, so checking runs on a thread with a larger
            // stack, and the result comes back through lastResult.
            if (stateSpace.LevelsDescriptor.LevelCount > 5000)
            {
                MDDAnalysis.RunWithLargerStack(this.RunConstrainedModelCheckingThreadWorker, exp, "Model checking");                
                return this.lastResult;
            }

            return exp.CalculateBool();            
        }

        /// <summary>
        /// The model cheking thread method.
        /// </summary>
        /// <param name="root">The root of the CTL expression.</param>
        private void RunConstrainedModelCheckingThreadWorker(object root)
        {            
            var expression = root as Expression;
            this.lastResult = expression.CalculateBool();            
        }

        /// <summary>
        /// Runs the CTL model checking from GUI.
        /// </summary>        
        /// <exception cref="InvalidOperationException">The operation is not available if the owner window is not set.</exception>
        public override void RunCTLModelCheckingOnGUI()
        {
            if (this.ownerWindow == null)
            {
                throw new InvalidOperationException("Not enabled if owner window is not given.");
            }

            FormCTLExpression frm = new FormCTLExpression { PetriNet = this.petriNet };
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.DialogResult.OK;

            // The dialog reopens after each result until it is closed without OK. A
            // PetriNetException reopens it after showing the error, while any other exception ends
            // the loop.
            while (dr == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    dr = frm.ShowDialog(this.ownerWindow);
                    if (dr == System.Windows.Forms.DialogResult.OK)
                    {
                        DateTime time = MDDHelper.CreateRuntimeTimer();
                        bool res;
                        try
                        {
                            res = this.RunCTLModelChecking(frm.Expression);
                        }
                        catch (PetriNetException ex)
                        {
                            new PetriTool.InfoMessage.ExceptionMessage(ex).ShowDialog(this.ownerWindow);
                            continue;
                        }

                        TimeSpan ts = MDDHelper.EndRuntimeTimerTS(time);
                        string s = "CTL MODEL CHECKING using constrained bounded saturation\n" + "Expression: " + frm.Expression + "\nModel: " + this.petriNet.GetRootNet().Name + "\nResult: " + res + "\nRuntime: " + MDDHelper.ElapsedTimeToString(ts);
                        System.Windows.Forms.MessageBox.Show(s);
                    }
                }                
                catch (Exception ex)
                {                    
                    ConsoleColor c = Console.ForegroundColor;
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("ERROR OCCURED.");
                    Console.WriteLine(ex.Message);
                    Console.ForegroundColor = c;

                    System.Windows.Forms.MessageBox.Show("Error occured: " + ex.Message);
                    break;
                }
            }
        }

        /// <summary>
        /// Counters of image cache misses and hits.
        /// </summary>
        public static int imageCacheMiss = 0;
        public static int imageCacheHit = 0;        
    }
}
