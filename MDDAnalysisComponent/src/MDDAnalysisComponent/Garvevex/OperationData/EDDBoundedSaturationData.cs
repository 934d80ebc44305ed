/*
 * Holds the settings and shared helpers for bounded saturation of a Petri net's state space stored
 * as an EDD. It covers the label bound, a truncation strategy held in a delegate, the level
 * decomposition mode and a per-level truncation cache. Settings come from the constructor
 * defaults, from a dialog or from setters, and Run then builds stateSpaceEDD, which the reporting,
 * count and export members read. The exact truncations recurse down the levels of the EDD, memoise
 * results in truncateCache, and check new nodes into their level container so identical nodes are
 * shared. The export helpers rebuild an EDD bottom-up as an MDD with the edge labels dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using System.Windows.Forms;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public abstract class EDDBoundedSaturationData
    {
        /// <summary>
        /// TruncateApprox looks only at the label of the edge it is given. TruncateExact also walks
        /// the edge's descendants and removes every path whose summed label exceeds the bound.
        /// </summary>
        public enum TruncateMethod { TruncateApprox, TruncateExact };

        /// <summary>
        /// Signature shared by the truncation strategies, so the one in use can be swapped through
        /// Truncate.
        /// </summary>
        protected delegate EDDEdge TruncateDelegate(EDDEdge edge);

        protected LevelsDescriptor<EDDNode, EDDFactory> eddLD;

        protected EDD stateSpaceEDD;

        protected bool generationFinished = false;
        protected bool initialized = false;
        protected PetriNet petriNet;

        protected LevelDecompositionMode levelDecomposition = LevelDecompositionMode.Unknown;

        /// <summary>
        /// The defaults are no practical bound (int.MaxValue), approximate truncation and
        /// P-invariant leveling.
        /// </summary>
        public EDDBoundedSaturationData(PetriNet pn)
        {
            Bound = int.MaxValue;
            Truncate = TruncateApprox;
            levelDecomposition = LevelDecompositionMode.PInvariants;

            petriNet = pn;
        }

        /// <summary>
        /// One dictionary per level, indexed by node level number and keyed by GetRepresentingLong
        /// of the incoming edge. The key does not include the bound, so cached results are valid
        /// only for the bound they were computed with. The array must have an entry for every level
        /// that is visited before truncation or clearing runs.
        /// </summary>
        protected Dictionary<long, EDDEdge>[] truncateCache;

        public void ClearTruncateCache()
        {
            // Clears one dictionary per group, so truncateCache needs at least Groups.GroupCount
            // entries.
            for(int i = 0; i < Groups.GroupCount; ++i)
            {
                truncateCache[i].Clear();
            }
        }

        public bool LoadSettingsFromGUI(IWin32Window owner)
        {
            FormBSSGSettings settings = new FormBSSGSettings();
            // If the dialog is cancelled the method returns false and leaves every setting
            // unchanged.
            if (settings.ShowDialog(owner) == DialogResult.OK)
            {
                this.Bound = settings.Bound;
                // Any truncate method text containing "xact", such as "Exact", selects exact
                // truncation, and any other text falls back to approximate.
                if (settings.TruncateMethod.Contains("xact"))
                {
                    this.Truncate = TruncateExact;
                }
                else
                {
                    this.Truncate = TruncateApprox;
                }

                switch (settings.LevelingMethod)
                {
                    case "P-invariants":
                        levelDecomposition = LevelDecompositionMode.PInvariants;
                        break;
                    case "Smart heuristic":
                        levelDecomposition = LevelDecompositionMode.Heuristic;
                        break;
                    case "Manual":
                        levelDecomposition = LevelDecompositionMode.Manual;
                        break;
                    default:
                        // Bound and Truncate have already been assigned when an unknown leveling
                        // name throws here.
                        throw new NotImplementedException("Not implemented case in LoadSettingsFromGUI.");
                }

                return true;
            }
            return false;
        }

        public void RunAndDisplayResult()
        {
            // Run's return value is divided by 1000 and shown as seconds, so it is treated as
            // milliseconds.
            double milis = ((double)this.Run()) / 1000;
            MessageBox.Show
            (
                "Found global states: " + stateSpaceEDD.Root.SolutionCount + " @ bound: " + Bound + Environment.NewLine +
                "Time: " + milis + " s" + Environment.NewLine +
                "EDD nodes: " + stateSpaceEDD.TotalNodeCount + Environment.NewLine +
                "State space diameter (max path in SS): " + stateSpaceEDD.Root.MaxDistance
            );
            // Runs after the message box is closed and before the EDD is written under the name
            // "boundedEDD".
            this.stateSpaceEDD.MaintainNodes();
            EDDHelper.WriteEDDCiardoStyle("boundedEDD", stateSpaceEDD);
        }

        protected void WriteSettings()
        {
            Console.WriteLine("Used settings: ");
            Console.WriteLine("  bound: {0}", Bound);
            // Prints the name of the method behind the delegate, for example TruncateExact.
            Console.WriteLine("  truncate method: {0}", Truncate.Method.Name);
            Console.WriteLine("  level decomposition method: {0}", levelDecomposition.ToString());
        }

        public long StateCount
        {
            get
            {
                // stateSpaceEDD is only assigned outside this class, so reading this before Run
                // has produced it dereferences null.
                return this.stateSpaceEDD.Root.SolutionCount;
            }
        }

        public EDD StateSpaceEDD
        {
            get
            {
                return stateSpaceEDD;
            }
        }

        public IModelChecking LastModelChecker 
        {
            get;
            protected set;
        }

        public Expression LastCTLExpression
        {
            get;
            protected set;
        }

        public LevelDecompositionMode LevelDecompositionMode
        {
            get { return levelDecomposition; }
            set { levelDecomposition = value; }
        }

        // user editable parameters
        public int Bound
        {
            get;
            set;
        }

        protected abstract IGroups Groups
        {
            get;
        }

        protected TruncateDelegate Truncate;
    
        public void SetTruncateMethod(TruncateMethod tmethod)
        {
            switch (tmethod)
            {
                case TruncateMethod.TruncateApprox: Truncate = TruncateApprox;
                    return;
                case TruncateMethod.TruncateExact: Truncate = TruncateExact;
                    return;
            }
            // Reached only by a TruncateMethod value outside the two named members, for example
            // one cast from an integer.
            throw new NotImplementedException();
        }

        private EDDEdge TruncateApprox(EDDEdge edge)
        {
            // Example: with Bound 5 an edge labelled 7 becomes an edge to the level's zero node,
            // and an edge labelled 3 is returned unchanged even if deeper labels would push some
            // paths above 5.
            if (edge.Label > Bound && !edge.IsInfinityLabelled)
            {
                return EDDEdge.GetInstance(edge.Node.ContainerNative.ZeroNode);
            }
            return edge;
        }

        private EDDEdge TruncateExact(EDDEdge edge)
        {
            return TruncateExact(edge, Bound);
        }

        /// <summary>
        /// Performs exact truncation of edge (edge is changed to <= bound). Result is cached.
        /// </summary>
        /// <param name="edge">Must be a valid edge (i.e. in range)</param>
        /// <returns>Truncated edge</returns>
        internal EDDEdge TruncateExact(EDDEdge edge, int bound)
        {
            // An infinity-labelled edge is returned as it is. Its label is not compared with the
            // bound.
            if (edge.IsInfinityLabelled)
            {
                return edge;
            }
            if (edge.Label > bound)
            {
                return EDDEdge.GetInstance(edge.Node.ContainerNative.ZeroNode);
            }
            // A terminal-level edge whose label is within the bound needs no rebuilding.
            if (edge.Node.LevelNumber == 0)
            {
                return edge;
            }
            
            // A cache hit skips rebuilding a subgraph that has already been truncated for this
            // exact edge.
            if (truncateCache[edge.Node.LevelNumber].ContainsKey(edge.GetRepresentingLong()))
            {
                var edge_res = truncateCache[edge.Node.LevelNumber][edge.GetRepresentingLong()];
                return edge_res;
            }

            EDDNode newNode = edge.Node.ContainerNative.NewNode();

            var oldNode = edge.Node;
            // A node at this level has one child per local state of the level's group. Each child
            // label is relative, so the child's absolute label is the parent label plus its own.
            // The child is truncated at that absolute value, and the parent label is then
            // subtracted again so the new node stores relative labels. Example: bound 5, incoming
            // label 2, child labels 1 and 4 give absolute labels 3 and 6. The second child becomes
            // a zero edge and the first is stored again as relative 1.
            for (int i = 0; i < Groups.GetAbstractGroup(edge.Node.LevelNumber).StatesCount; ++i)
            {
                var tmpEdge = oldNode[i];
                var oldEdge = EDDEdge.GetInstance(tmpEdge.Node, EDDEdge.AddLabels(edge.Label,oldNode[i].Label));
                var newEdge = TruncateExact(oldEdge, bound);
                newNode[i] = EDDEdge.GetInstance(newEdge.Node, EDDEdge.AddLabels(newEdge.Label, -edge.Label));
            }
            // CheckIn returns the existing equal node if there is one. The fresh copy is then
            // disposed and the canonical node is used, which keeps each node unique per level.
            var checkedInNode = newNode.ContainerNative.CheckIn(newNode);
            if (!object.ReferenceEquals(newNode, checkedInNode))
            {
                newNode.Dispose();
            }

            // The result keeps the incoming label, so the relative labels stored in the new node
            // stay consistent with it.
            var new_res = EDDEdge.GetInstance(checkedInNode, edge.Label);
            truncateCache[edge.Node.LevelNumber].Add(edge.GetRepresentingLong(), new_res);

            return new_res;
        }

        private EDDEdge TruncateExactBoundEquality(EDDEdge edge)
        {
            // The cache is shared with TruncateExact, whose results differ for the same key, so it
            // is emptied before an equality truncation.
            this.ClearTruncateCache();
            return TruncateExactBoundEquality(edge, Bound);
        }

        internal EDDEdge TruncateExactBoundEquality(EDDEdge edge, int bound)
        {
            if (edge.IsInfinityLabelled)
            {
                return edge;
            }
            // Keeps only paths whose summed label reaches the terminal level exactly equal to the
            // bound. Example: with bound 4, a terminal edge reached with 4 is kept and one reached
            // with 3 becomes a zero edge.
            if (edge.Label > bound || (edge.Node.LevelNumber == 0 && edge.Label != bound))
            {
                return EDDEdge.GetInstance(edge.Node.ContainerNative.ZeroNode);
            }
            if (edge.Node.LevelNumber == 0)
            {
                return edge;
            }

            if (truncateCache[edge.Node.LevelNumber].ContainsKey(edge.GetRepresentingLong()))
            {
                var edge_res = truncateCache[edge.Node.LevelNumber][edge.GetRepresentingLong()];
                return edge_res;
            }

            EDDNode newNode = edge.Node.ContainerNative.NewNode();

            var oldNode = edge.Node;
            for (int i = 0; i < Groups.GetAbstractGroup(edge.Node.LevelNumber).StatesCount; ++i)
            {
                var tmpEdge = oldNode[i];
                var oldEdge = EDDEdge.GetInstance(tmpEdge.Node, EDDEdge.AddLabels(edge.Label, oldNode[i].Label));
                var newEdge = TruncateExactBoundEquality(oldEdge, bound);
                newNode[i] = EDDEdge.GetInstance(newEdge.Node, EDDEdge.AddLabels(newEdge.Label, -edge.Label));
            }
            var checkedInNode = newNode.ContainerNative.CheckIn(newNode);
            if (!object.ReferenceEquals(newNode, checkedInNode))
            {
                newNode.Dispose();
            }

            var new_res = EDDEdge.GetInstance(checkedInNode, edge.Label);
            truncateCache[edge.Node.LevelNumber].Add(edge.GetRepresentingLong(), new_res);

            return new_res;
        }

        /// <summary>
        /// Each EDD node becomes an MDD node whose child j is the already mapped node of EDD child
        /// j, with labels ignored. Only which states are reachable carries over, not the distances.
        /// An existing levels descriptor or target MDD can be supplied, otherwise new ones are
        /// created.
        /// </summary>
        protected MDD ExportStateSpaceToMDD(LevelsDescriptor<MDDNode, MDDFactory> existingLd = null, MDD existingMDD = null)
        {
            LevelsDescriptor<MDDNode, MDDFactory> ld;
            if (existingLd == null)
            {
                ld = new LevelsDescriptor<MDDNode, MDDFactory>(this.eddLD.LevelCount);
            }
            else
            {
                ld = existingLd;
            }
            ld.ImportEdgeCounts(this.eddLD);

            MDD res;
            if (existingMDD == null)
            {
                res = new MDD(ld);
            }
            else
            {
                res = existingMDD;
            }

            Dictionary<int, MDDNode> eddIDtoMDDnode = new Dictionary<int, MDDNode>();
            // Terminals are mapped first so that level 1 nodes can find their children.
            eddIDtoMDDnode.Add(eddLD.TerminalONE.Id, ld.TerminalONE);
            eddIDtoMDDnode.Add(eddLD.TerminalZERO.Id, ld.TerminalZERO);
            // Levels are processed upward from 1, so the children of any node at level i were
            // mapped while level i-1 was processed.
            for (int i = 1; i < this.Groups.GroupCount; ++i)
            {
                eddIDtoMDDnode.Add(stateSpaceEDD.GetContainer(i).ZeroNode.Id, res.GetContainer(i).ZeroNode);
                foreach (EDDNode n in stateSpaceEDD.GetContainer(i).Nodes)
                {
                    if (!n.IsZeroNode)
                    {
                        MDDNode mddNode = res.GetContainer(i).NewNode();
                        for (int j = 0; j < Groups.GetAbstractGroup(i).StatesCount; ++j)
                        {
                            mddNode[j] = eddIDtoMDDnode[n[j].Node.Id];
                        }

                        MDDNode reduced = mddNode.ContainerNative.CheckIn(mddNode);
                        eddIDtoMDDnode.Add(n.Id, reduced);

                        // Throws if checking in places the node at a different level than its EDD
                        // source, which would break the bottom-up mapping.
                        if(n.LevelNumber != reduced.LevelNumber)
                        {
                            throw new Exception();
                        }
                    }

                }
            }
            res.Root = eddIDtoMDDnode[this.stateSpaceEDD.Root.Id];
            return res;
        }

        /// <summary>
        /// Static variant for any EDD and any root inside it. It checks nodes in with CheckInKill
        /// and calls MaintainNodes on the result. The root must be a terminal or a node at levels 1
        /// to GroupCount-1 of that EDD, otherwise the dictionary lookup throws.
        /// </summary>
        internal static MDD ExportEDDToMDD(EDD edd, EDDNode root, IGroups groups, LevelsDescriptor<MDDNode, MDDFactory> existingLd = null, MDD targetMDD = null)
        {
            LevelsDescriptor<MDDNode, MDDFactory> ld;
            if (existingLd == null)
            {
                ld = new LevelsDescriptor<MDDNode, MDDFactory>(edd.LevelsDescriptor.LevelCount);
            }
            else
            {
                ld = existingLd;
            }
            ld.ImportEdgeCounts(edd.LevelsDescriptor);

            MDD res;
            if (targetMDD == null)
            {
                res = new MDD(ld);
            }
            else
            {
                res = targetMDD;
            }

            Dictionary<int, MDDNode> eddIDtoMDDnode = new Dictionary<int, MDDNode>();
            eddIDtoMDDnode.Add(edd.LevelsDescriptor.TerminalONE.Id, ld.TerminalONE);
            eddIDtoMDDnode.Add(edd.LevelsDescriptor.TerminalZERO.Id, ld.TerminalZERO);
            for (int i = 1; i < groups.GroupCount; ++i)
            {
                eddIDtoMDDnode.Add(edd.GetContainer(i).ZeroNode.Id, res.GetContainer(i).ZeroNode);
                foreach (EDDNode n in edd.GetContainer(i).Nodes)
                {
                    if (!n.IsZeroNode)
                    {
                        MDDNode mddNode = res.GetContainer(i).NewNode();
                        for (int j = 0; j < groups.GetAbstractGroup(i).StatesCount; ++j)
                        {
                            mddNode[j] = eddIDtoMDDnode[n[j].Node.Id];
                        }

                        MDDNode reduced = mddNode.ContainerNative.CheckInKill(mddNode);
                        eddIDtoMDDnode.Add(n.Id, reduced);
                    }

                }
            }
            res.Root = eddIDtoMDDnode[root.Id];
            res.MaintainNodes();
            return res;
        }

        public void DisableUIInteractions()
        {
            enabledUIInteractions = false;
        }

        /// <summary>
        /// The flag and owner window are set together so that dialogs have an owner while
        /// interactions are enabled.
        /// </summary>
        public void EnableUIInteractions(IWin32Window ownerWindow)
        {
            enabledUIInteractions = true;
            this.ownerWindow = ownerWindow;
        }

        protected bool enabledUIInteractions = false;
        protected IWin32Window ownerWindow;

        internal abstract void Initialize();
        /// <summary>
        /// Must set stateSpaceEDD, and it returns the elapsed time that RunAndDisplayResult
        /// reports.
        /// </summary>
        public abstract long Run();

        public abstract void RunCTLModelCheckingOnGUI();
        public abstract bool RunCTLModelChecking(string expr);
    }
}
