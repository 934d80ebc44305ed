/*
 * Computes a bounded state space of the Petri net as an edge-valued decision diagram using
 * saturation. Edge labels grow by one per firing, and only local states whose label stays within
 * Bound are expanded further. Initialize builds the Kronecker groups, level descriptor, EDD and
 * per-level truncate caches once. Run clears the node, fire and truncate caches and then runs
 * BoundedEDDSaturation on its own thread. That pass saturates one new node per level from the
 * bottom up: BoundedEDDSaturate fires events through BoundedEDDSatFire, which images lower levels
 * with the cached, recursive BoundedEDDImage. CTL checks may only follow a finished Run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.OperationData;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using System.IO;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    /// <summary>
    /// Kronecker-matrix variant of bounded EDD saturation. Next-state information comes from
    /// KMGroups, while Bound, truncation, the EDD and its caches come from the base class.
    /// </summary>
    public class EDDBoundedKMSaturationData: EDDBoundedSaturationData
    {
        #region Fields

        /// <summary>
        /// Level groups with their Kronecker matrices and events. Initialize creates them, and they
        /// serve every firing, reachability confirmation and model-checking run of this instance.
        /// </summary>
        private KMGroups kmGroups;
        #endregion Fields

        #region Constructors

        public EDDBoundedKMSaturationData(PetriNet pn)
            : base(pn)
        { }

        #endregion Constructors

        #region Methods

        internal override void Initialize()
        {
            // Initialization happens once per instance. Run calls it lazily on its first use, so
            // an explicit call after that throws.
            if (initialized)                throw new System.InvalidOperationException("The object is already initialized.");

            petriNet.ResetNet();

            // creating the kmGroups, where level decomposition and group creation takes place
            kmGroups = new KMGroups();
            // The decomposition held in levelDecomposition is read only here, on first
            // initialization, so it must be set before the first Run of this instance.
            kmGroups.CreateGroups(petriNet, levelDecomposition, null);
            // creating the EDD level descriptor
            eddLD = new LevelsDescriptor<EDDNode, EDDFactory>(kmGroups.GroupCount);
            
            // assigning the EDD level descriptor to the K-matrix manager object.
            kmGroups.LevelDescriptor = eddLD;

            // creating the EDD instance
            stateSpaceEDD = new EDD(eddLD);

            // reserving truncate cache
            truncateCache = new Dictionary<long, EDDEdge>[kmGroups.GroupCount];
            // One truncate dictionary per group, indexed 0 to GroupCount-1.
            for (int i = 0; i < kmGroups.GroupCount; i++)
            {
                truncateCache[i] = new Dictionary<long, EDDEdge>();
            }

            kmGroups.CreateEvents();

            initialized = true;
        }

        public override long Run()
        {
            if (!initialized)
                Initialize();

            // Every Run starts with empty node, fire and truncate caches. Cached images depend on
            // Bound, through the label tests, so results from a run with another bound must not be
            // reused.
            stateSpaceEDD.ClearNodesWithoutKilling(); 
            stateSpaceEDD.ClearCaches();
            kmGroups.ClearFireCaches();

            ClearTruncateCache();

            var stopwatch = Stopwatch.StartNew();

            // Saturation recurses across levels and events, so it runs on a dedicated thread with
            // a 32 MB stack. Join makes Run synchronous, and the returned milliseconds include
            // starting the thread.
            var thread = new Thread(BoundedEDDSaturation, 32 * 1024 * 1024) { Priority = ThreadPriority.AboveNormal, Name = "Bounded SSG with EDDs" }; 
            thread.SetApartmentState(ApartmentState.STA);

            System.Console.WriteLine("Bounded SSG started.");
            thread.Start();
            thread.Join();

            return stopwatch.ElapsedMilliseconds;
        }

        protected override IGroups Groups
        {
            get { return kmGroups; }
        }

        /// <summary>
        /// Builds the state space bottom-up, starting from the terminal ONE node. At each level k,
        /// a new node holds only local state 0, pointing with label 0 to the saturated node of
        /// level k-1. After saturation it is checked in; if an equal node already exists, the fresh
        /// one is disposed and the existing one is carried upward. The top node becomes Root, and
        /// generationFinished then allows model checking.
        /// </summary>
        protected void BoundedEDDSaturation()
        {
            EDDNode currentNode = stateSpaceEDD.LevelsDescriptor.TerminalONE;

            for (int k = 1; k <= kmGroups.TopGroupNumber; k++)
            {
                // securing seed is globally reachable at level: k
                if (!kmGroups.GetGroup(k).GloballyReachableStates.Contains(0)) kmGroups.Confirm(k, 0);

                EDDNode node = stateSpaceEDD.NewNode(k);
                node[0] = EDDEdge.GetInstance(currentNode, 0);

                BoundedEDDSaturate(node);
                EDDNode checkedNode = node.ContainerNative.CheckIn(node);
                if (!object.ReferenceEquals(checkedNode, node)) node.Dispose();
                currentNode = checkedNode;
            }
            // we are saturated, make the last node the root node
            stateSpaceEDD.Root = currentNode;
            generationFinished = true;
        }

        /// <summary>
        /// Repeats passes over the events of level k, firing only those whose Top is k, until a
        /// whole pass changes nothing. Firing one event can enable another at the same level, which
        /// is why a single pass is not enough. Events with a higher top are fired when the levels
        /// above are saturated.
        /// </summary>
        protected EDDNode BoundedEDDSaturate(EDDNode node)
        { 
            int k = node.LevelNumber;

            bool isChanged = true;
            while (isChanged)
            {
                isChanged = false;
                foreach (KMEvent α in kmGroups.GetEvents(k))
                    if (α.Top == k)
                        isChanged |= BoundedEDDSatFire(ref node, α);               
            }
            return node;
        }

        /// <summary>
        /// Applies e at the node's own level until no child j changes. For each pair (i, j), a
        /// child i whose label is still below Bound is imaged below this level. One is added to the
        /// label for this firing, the result is truncated, and it is merged into child j with
        /// UnionMinLocal. Example: with Bound 3, a child i labelled 2 reaches j with label 3 before
        /// truncation, while a child labelled 3 is not fired from.
        /// </summary>
        protected bool BoundedEDDSatFire(ref EDDNode pnode, KMEvent e)
        {
            int k = pnode.LevelNumber;
            // An event whose bottom lies above this level does not act here.
            if (k < e.Bot) return false;

            KMGroup group = kmGroups.GetGroup(k);
            bool isChanged = true;

            int iterations = 0;
            
            while (isChanged)
            {
                iterations++;
                isChanged = false;

                var pairList = group.GetAllTransitionsFromKM(e);

                foreach (IJPair pair in pairList)
                {
                    int i = pair.I, j = pair.J;
                    if (pnode[i].Label < Bound)
                    {
                        EDDEdge image = BoundedEDDImage(pnode[i], e);
                        EDDEdge timported = Truncate(EDDEdge.GetInstance(image.Node, EDDEdge.AddLabels(image.Label, 1)));

                        EDDEdge tunion = EDD.UnionMinLocal(pnode[j], timported);

                        if (!tunion.Equals(pnode[j]))
                        {
                            if (!group.GloballyReachableStates.Contains(j)) group.Confirm(j);
                            pnode[j] = tunion;
                            isChanged = true;
                        }
                    }
                }
            }

            // The loop always runs once more after the last change, so more than one iteration
            // means some child was updated.
            return iterations > 1;
        }

        /// <summary>
        /// Images edge under e from the edge's level downward; levels below e.Bot are returned
        /// unchanged. Results are cached per node and event together with the offset from
        /// Normalize, and the incoming label is added on a hit: a cached offset 1 and an edge label
        /// 4 give label 5. On a miss, each child i with label at most Bound is imaged recursively
        /// and merged into child j of a new node. That node is then saturated, normalized, checked
        /// in and cached. No one is added here, so the step of e is counted once, at its top level.
        /// </summary>
        protected EDDEdge BoundedEDDImage(EDDEdge edge, KMEvent e)
        {
            int k = edge.Node.LevelNumber;
            EDDNode pnode = edge.Node;

            if (k < e.Bot) return edge;

            EDDEdge cacheresult = edge.Node.ContainerNative.GetFromCacheFIRE(edge.Node, e);
            if (!cacheresult.IsNull)
            {
                EDDEdge result = EDDEdge.GetInstance(cacheresult.Node, EDDEdge.AddLabels(cacheresult.Label, edge.Label));
                return result;
            }

            KMGroup group = kmGroups.GetGroup(k);
            EDDNode ret = stateSpaceEDD.NewNode(k);

            var pairList = group.GetAllTransitionsFromKM(e);

            foreach (var pair in pairList)
            {
                int i = pair.I, j = pair.J;

                if (pnode[i].Label <= Bound)
                {
                    EDDEdge image = BoundedEDDImage(pnode[i], e);
                    EDDEdge timported = Truncate(image);
                    EDDEdge tunion = EDD.UnionMinLocal(ret[j], timported);

                    if (!tunion.Equals(ret[j]))
                    {
                        if (!group.GloballyReachableStates.Contains(j)) group.Confirm(j);
                        ret[j] = tunion;
                    }
                }
            }

            ret = BoundedEDDSaturate(ret);

            var offset = ret.Normalize();
            var checkednode = ret.ContainerNative.CheckIn(ret);
            if (!object.ReferenceEquals(ret, checkednode)) ret.Dispose();
            edge.Node.ContainerNative.PutInCacheFIRE(edge.Node, e, EDDEdge.GetInstance(checkednode, offset));
            return EDDEdge.GetInstance(checkednode, EDDEdge.AddLabels(offset, edge.Label));
        }

        /// <summary>
        /// Exports the finished EDD state space to an MDD and evaluates expr on it with the same
        /// groups and net, yielding one boolean for the whole formula.
        /// </summary>
        public override bool RunCTLModelChecking(string expr)
        {
            if (!generationFinished)
            {
                throw new System.InvalidOperationException("You have to explore the state space first.");
            }

            var mc = new MDDModelChecking(kmGroups, ExportStateSpaceToMDD(), petriNet);
            return mc.BuildCtlExpressionTree(expr).CalculateBool();
        }       
        #endregion Methods

        #region GUI color testing stuff

        /// <summary>
        /// Exports the state space once, then repeatedly asks for a CTL formula and shows its
        /// result together with the current bound. An empty or whitespace entry ends the loop.
        /// </summary>
        public override void RunCTLModelCheckingOnGUI()
        {
            if (!generationFinished)
            {
                throw new System.InvalidOperationException("You have to explore the state space first.");
            }

            var mc = new MDDModelChecking(kmGroups, ExportStateSpaceToMDD(), petriNet);
            while (true)
            {
                var expr = mc.GetCTLExpressionFromGUI();
                if (string.IsNullOrWhiteSpace(expr))
                {
                    break;
                }

                var result = mc.BuildCtlExpressionTree(expr).CalculateBool();
                System.Windows.Forms.MessageBox.Show(string.Format("Result of {0} is: {1} @ bound: {2}", expr, result, this.Bound));
            }
        }
        #endregion GUI color testing stuff

        /// <summary>
        /// Times bounded saturation plus model checking for each line of a semicolon-separated
        /// file. Each line needs seven fields: model path, leveling variant, CTL expression,
        /// expected boolean, truncation method, start bound and bound increment. Lines starting
        /// with # are skipped. The output file name replaces .csv with result.csv (runs.csv becomes
        /// runsresult.csv). Each processed line is written back there with the summed seconds
        /// appended.
        /// </summary>
        public static void BatchBoundedSaturationMeasurement(PetriTool.PDNAppDescriptor appDesc, string filename)
        {
            int lineCount = 0;
            string currentModelName = null;
            using (var resultStream = System.IO.File.CreateText(filename.Replace(".csv", "result.csv")))
            using (var reader = File.OpenText(filename))
            {
                while (!reader.EndOfStream)
                {
                    // Collects garbage left by the previous line before the next measurement
                    // starts.
                    GC.Collect();
                    // Counted before reading, including # lines, so error messages report the
                    // 1-based line of the input file.
                    lineCount++;

                    try
                    {
                        var line = reader.ReadLine();

                        if (line.StartsWith("#"))
                            continue;

                        Console.WriteLine(">>BATCH MEASUREMENT<<    current line: {0}", line);

                        var parts = line.Split(';');
                        var pnpath = parts[0];
                        var variant = parts[1];
                        var expression = parts[2];
                        var expectedResult = bool.Parse(parts[3]);
                        var method = parts[4];
                        var startInteger = int.Parse(parts[5]);
                        var increasingInteger = int.Parse(parts[6]);

                        // The model is reopened only when the path differs from the previous
                        // line's path. Consecutive lines on the same model therefore reuse the
                        // open net, and after an open the code waits five seconds before reading
                        // CurrentPetriNet.
                        if (pnpath != currentModelName)
                        {
                            if (appDesc.CurrentFormChild() != null)
                                appDesc.CurrentFormChild().Close();
                            appDesc.InvokeCommand(PetriTool.Commands.PnmOpen, Path.Combine(@"d:\darvasd\Dropbox\PetriDotNet_shared\models\", pnpath));
                            System.Threading.Thread.Sleep(5000);
                        }

                        currentModelName = pnpath;

                        var pn = appDesc.CurrentPetriNet;
                        var exe = new EDDBoundedKMSaturationData(pn);
                        // Any method text containing pprox selects approximate truncation; any
                        // other text selects exact truncation.
                        exe.SetTruncateMethod(method.Contains("pprox") ? EDDBoundedSaturationData.TruncateMethod.TruncateApprox : EDDBoundedSaturationData.TruncateMethod.TruncateExact);
                        switch (variant)
                        {
                            case "P-invariants":
                                exe.LevelDecompositionMode = LevelDecompositionMode.PInvariants;
                                break;
                            case "Smart heuristic":
                                exe.LevelDecompositionMode = LevelDecompositionMode.Heuristic;
                                break;
                            case "Manual":
                                exe.LevelDecompositionMode = LevelDecompositionMode.Manual;
                                break;
                            case "Every1":
                                exe.LevelDecompositionMode = LevelDecompositionMode.Every1;
                                break;
                            case "Every3":
                                exe.LevelDecompositionMode = LevelDecompositionMode.Every3;
                                break;
                            default:
                                // An unknown variant throws here; the catch below reports the line
                                // and ends the whole batch.
                                throw new NotImplementedException("Not implemented case.");
                        }

                        // Exploration milliseconds are scaled by 1e-3, so localresult sums seconds
                        // over every bound tried.
                        double localresult = 0;
                        GC.Collect();
                        int i = startInteger;
                        // The bound starts at startInteger and grows by increasingInteger until
                        // the check equals expectedResult. For example, start 2 and increment 3
                        // try bounds 2, 5, 8 and so on.
                        while (true)
                        {
                            exe.Bound = i;
                            var t1 = exe.Run() * 1e-3;
                            var watch1 = new Stopwatch();
                            watch1.Start();
                            var mcresult = exe.RunCTLModelChecking(expression);
                            watch1.Stop();
                            var t2 = watch1.ElapsedMilliseconds * 1e-3;                                    
                            localresult += t1 + t2;
                            if (mcresult == expectedResult)
                                break;
                            i += increasingInteger;
                        }

                        resultStream.WriteLine(line + ";" + localresult);
                    }
                    catch (Exception ex)
                    {
                        // A failure on any line stops the batch. Lines already written stay in the
                        // result file, because leaving the using blocks disposes the writer.
                        MessageBox.Show("Error at line " + lineCount + " " + ex.Message);
                        return;            
                    }
                }

                Console.WriteLine("BATCH MEASUREMENT FINISHED!");
                Hurray();
                MessageBox.Show("Finished!");
            }
        }

        /// <summary>
        /// Prints a celebratory ASCII picture to the console after a completed batch.
        /// </summary>
        private static void Hurray()
        {
        Console.WriteLine("                                 .''.                          ");
        Console.WriteLine("       .''.             *''*    :_\\/_:     .                 ");
        Console.WriteLine("      :_\\/_:   .    .:.*_\\/_*   : /\\ :  .'.:.'.                ");
        Console.WriteLine("  .''.: /\\ : _\\(/_  ':'* /\\ *  : '..'.  -=:o:=-                ");
        Console.WriteLine(" :_\\/_:'.:::. /)\\*''*  .|.* '.\\'/.'_\\(/_'.':'.'                ");
        Console.WriteLine(" : /\\ : :::::  '*_\\/_* | |  -= o =- /)\\    '  *                ");
        Console.WriteLine("  '..'  ':::'   * /\\ * |'|  .'/.\\'.  '._____                ");
        Console.WriteLine("      *        __*..* |  |     :      |.   |' .---\"|                ");
        Console.WriteLine("       _*   .-'   '-. |  |     .--'|  ||   | _|    |                ");
        Console.WriteLine("    .-'|  _.|  |    ||   '-__  |   |  |    ||      |                ");
        Console.WriteLine("    |' | |.    |    ||       | |   |  |    ||      |                ");
        Console.WriteLine(" ___|  '-'     '    \"       '-'   '-.'    '`      |____                ");
        Console.WriteLine("jgs~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~                ");

        }
    }
}
