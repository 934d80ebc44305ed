/*
 * Implements an edge-valued decision diagram whose edges carry integer weights, so each path from
 * the root to terminal ONE has a total weight. Union and intersection recurse level by level,
 * keeping the smaller or the larger weight per path. They memoise results in per-level caches
 * keyed by the node pair and the difference of the incoming labels. The weight of the edge into
 * the root is held apart in DanglingEdgeWeight, and RootEdge joins it with Root. One constructor
 * converts an MDD into an EDD with zero weights, and GetDistanceDistribution counts paths per
 * total weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.Common;

namespace MDDAnalysisComponent.DecDiagPackage.EDDPackage
{
    public class EDD : MDDAnalysisComponent.DecDiagPackage.Generic.DecisionDiagram<EDDNode, EDDFactory>
    {

        /// <summary>
        /// Weight on the edge that enters the root. It is not stored in any node, so RootEdge
        /// rebuilds the full edge from this value and Root.
        /// </summary>
        int danglingEdgeWeight;

        /// <summary>
        /// Hit and miss counters incremented by UnionMinLocal. Because they are static, they add up
        /// over all EDD instances.
        /// </summary>
        public static int unionCacheHit = 0, unionCacheMiss = 0;

        public EDD(MDDAnalysisComponent.DecDiagPackage.Generic.LevelsDescriptor<EDDNode, EDDFactory> lDescriptor, MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDD mdd)
            : base(lDescriptor)

        {
            this.levelsDescriptor = lDescriptor;

            // Maps MDD node ids to the EDD nodes built for them. It is seeded with terminal ONE
            // and filled from level 1 upward, so each child is mapped before its parent looks it
            // up.
            Dictionary<int, EDDNode> equivalenceClasses = new Dictionary<int, EDDNode>();

            equivalenceClasses.Add(mdd.LevelsDescriptor.TerminalONE.Id, lDescriptor.TerminalONE);

            for (int i = 1; i <= levelsDescriptor.TopLevelNumber; i++)
            {
                foreach (MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode node in mdd.GetContainer(i).Nodes)
                {
                    if (!node.IsZeroNode)
                    {
                        EDDNode rnode = EDDNode.GetInstance(GetContainer(i) as EDDLevelNodeContainer, false);
                        equivalenceClasses.Add(node.Id, rnode);
                        for (int j = 0; j < node.EdgeCount; j++)
                        {
                            // Edges to an MDD zero node go to the zero node of the level below.
                            // All other edges get weight 0, so every path the MDD accepts weighs 0
                            // here.
                            if (node[j].IsZeroNode)
                            {
                                rnode[j] = EDDEdge.GetInstance(GetContainer(i - 1).ZeroNode);
                            }
                            else
                            {
                                rnode[j] = EDDEdge.GetInstance(equivalenceClasses[node[j].Id], 0);
                            }
                        }
                        CheckInKill(i, rnode);
                    }
                }
            }
            try
            {
                // If the MDD root was never mapped, the lookup throws. Root is then set to null
                // before the descriptive exception is raised.
                this.Root = equivalenceClasses[mdd.Root.Id];
            }
            catch
            {
                this.Root = null;
                throw new Exception("No root has been found. Most likely the given expression is not reachable.");
            }
        }
        public EDD(MDDAnalysisComponent.DecDiagPackage.Generic.LevelsDescriptor<EDDNode, EDDFactory> levelsDescriptor)
            : base(levelsDescriptor)
        {
            this.levelsDescriptor = levelsDescriptor;
        }

        public EDD() { }

        public int DanglingEdgeWeight
        {
            get { return danglingEdgeWeight; }
            set { danglingEdgeWeight = value; }
        }
        /// <summary>
        /// Returns EDDEdge.Null when there is no root. Setting it stores the edge's node as Root
        /// and its label as DanglingEdgeWeight.
        /// </summary>
        public EDDEdge RootEdge
        {
            get
            {
                if (this.Root == null)
                {
                    return EDDEdge.Null;
                }
                return EDDEdge.GetInstance(this.Root, this.DanglingEdgeWeight);
            }
            set
            {
                this.Root = value.Node;
                this.DanglingEdgeWeight = value.Label;
            }
        }

        /// <summary>
        /// Checks, by reference, that every child of every node is among the nodes of the container
        /// one level down. The first missing child throws; otherwise the method returns true.
        /// </summary>
        public override bool CheckContainerConsistency()
        {
            NodeReferenceEqualityComparer<EDDNode> comparer = new NodeReferenceEqualityComparer<EDDNode>();
            for (int i = 0; i < this.LevelsDescriptor.LevelCount; i++)
            {
                foreach (EDDNode node in this.GetContainer(i).Nodes)
                {
                    for (int j = 0; j < node.EdgeCount; j++)
                    {
                        if (!node.ContainerNative.LowerContainer.Nodes.Contains(node[j].Node, comparer))
                        {
                            throw new Exception("EDD Inconsistency");
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Both edges must lead into the same container at the same level, otherwise
        /// ArgumentException is thrown. An infinity-labelled edge is neutral, so the other edge is
        /// returned. Otherwise the result carries the smaller label, and each child is lifted by
        /// its parent's excess over that minimum. For example, labels 3 and 5 give result label 3,
        /// with p's children unchanged and q's children plus 2.
        /// </summary>
        public static EDDEdge UnionMinLocal(EDDEdge p, EDDEdge q)
        {

            if (p.Node.LevelNumber != q.Node.LevelNumber)
            {
                throw new ArgumentException();
            }
            if (p.Node.Container != q.Node.Container)
            {
                throw new ArgumentException();
            }

            //if terminalzero
            if (p.IsInfinityLabelled)
            {
                return q;
            }

            if (q.IsInfinityLabelled)
            {
                return p;
            }

            int pl = p.Label;
            int ql = q.Label;

            // we compute the union with the minimum of the two weigths
            int label = Math.Min(pl, ql);

            // if it's a terminal node
            if (p.Node.LevelNumber == 0)
            {
                return EDDEdge.GetInstance(p.Node, label);
            }

            // The key uses pl - ql because the lifted child labels depend only on that difference.
            // A hit can therefore reuse the cached node and just attach the current minimum label.
            EDDEdge result = p.Node.ContainerNative.GetFromCacheUNION(p.Node, q.Node, pl - ql);
            if (!result.IsNull)
            {
                unionCacheHit++;
                return EDDEdge.GetInstance(result.Node, label);
            }
            unionCacheMiss++;
            EDDNode newNode = p.Node.ContainerNative.NewNode();
            for (int i = 0; i < Math.Max(p.Node.EdgeCount, q.Node.EdgeCount); i++)
            {
                EDDNode pipath = p.Node[i].Node;
                int pipathlabel = p.Node[i].IsInfinityLabelled ? int.MaxValue - 10 : (pl - label) + p.Node[i].Label;

                EDDNode qipath = q.Node[i].Node;
                int qipathlabel = q.Node[i].IsInfinityLabelled ? int.MaxValue - 10 : (ql - label) + q.Node[i].Label;

                newNode[i] = (UnionMinLocal(EDDEdge.GetInstance(pipath, pipathlabel), EDDEdge.GetInstance(qipath, qipathlabel)));
            }
            EDDNode returnNode = p.Node.ContainerNative.CheckInKill(newNode);
            EDDEdge returnEdge = EDDEdge.GetInstance(returnNode, label);
            p.Node.ContainerNative.PutInCacheUNION(p.Node, q.Node, pl - ql, returnEdge);
            
            return returnEdge;
        }

        /// <summary>
        /// Same shape as UnionMinLocal, but the larger label is kept. An infinity-labelled edge
        /// absorbs the other and is returned, and at level 0 the result is the terminal with the
        /// larger label. Children are lifted by their parent's excess over the smaller label;
        /// labels 3 and 5 give offset 3, with q's children plus 2.
        /// </summary>
        public static EDDEdge IntersectMaxLocal(EDDEdge p, EDDEdge q)
        {
            if (p.Node.LevelNumber != q.Node.LevelNumber)
            {
                throw new ArgumentException();
            }
            if (p.Node.Container != q.Node.Container)
            {
                throw new ArgumentException();
            }

            // if terminalzero
            if (p.IsInfinityLabelled)
            {
                return p;
            }

            if (q.IsInfinityLabelled)
            {
                return q;
            }

            int pl = p.Label;
            int ql = q.Label;

            // we compute the intersection with the maximum of the two weigths
            int label = Math.Max(pl, ql);
            int labelOffset = Math.Min(pl, ql);


            // if it's a terminal node
            if (p.Node.LevelNumber == 0)
            {
                return EDDEdge.GetInstance(p.Node, label);
            }
            // The cache holds the normalised edge without the offset, so a hit adds the current
            // smaller label back with AddLabels.
            EDDEdge result = p.Node.ContainerNative.GetFromCacheINTERSECT(p.Node, q.Node, pl - ql);
            if (!result.IsNull)
            {
                result = EDDEdge.GetInstance(result.Node, EDDEdge.AddLabels(result.Label, labelOffset));
                return result;
            }
            EDDNode newNode = p.Node.ContainerNative.NewNode();
            for (int i = 0; i < Math.Max(p.Node.EdgeCount, q.Node.EdgeCount); i++)
            {
                EDDNode pipath = p.Node[i].Node;
                int pipathlabel = p.Node[i].IsInfinityLabelled ? int.MaxValue - 10 : (pl - labelOffset) + p.Node[i].Label;

                EDDNode qipath = q.Node[i].Node;
                int qipathlabel = q.Node[i].IsInfinityLabelled ? int.MaxValue - 10 : (ql - labelOffset) + q.Node[i].Label;

                newNode[i] = (IntersectMaxLocal(EDDEdge.GetInstance(pipath, pipathlabel), EDDEdge.GetInstance(qipath, qipathlabel)));
            }
            // Normalize returns the weight factored out of the new node's edges. If CheckIn finds
            // an equal stored node, the fresh copy is disposed and the stored node is used; the
            // returned label is that weight plus the smaller incoming label.
            int additionalLable = newNode.Normalize();
            EDDNode returnNode = p.Node.ContainerNative.CheckIn(newNode);
            if (returnNode != newNode)
            {
                newNode.Dispose();
            }
            p.Node.ContainerNative.PutInCacheINTERSECT(p.Node, q.Node, pl - ql, EDDEdge.GetInstance(returnNode, additionalLable));
            return EDDEdge.GetInstance(returnNode, additionalLable + labelOffset);
        }

        /// <summary>
        /// Walks edge a and MDD node b down together. A null or zero b leaves a unchanged. A null
        /// edge or node in a throws ArgumentNullException, and differing levels throw
        /// ArgumentException. At level 0, an infinity-labelled a is kept; otherwise a becomes the
        /// one-argument GetInstance edge to the same terminal, the form the MDD constructor uses
        /// for edges to zero nodes.
        /// </summary>
        public static EDDEdge SubtractMDD(EDDEdge a, MDDAnalysisComponent.DecDiagPackage.MDDPackage.MDDNode b)
        {
            if (b == null)
            {
                return a;
            }
            if (a.IsNull || a.Node == null)
            {
                throw new ArgumentNullException();

            }

            if (a.Node.LevelNumber != b.LevelNumber)
            {
                throw new ArgumentException("The nodes must be on the same level.");
            }

            if (b.IsZeroNode)
            {
                return a;
            }
            if (b.LevelNumber == 0)
            {
                if (a.IsInfinityLabelled)
                {
                    return a;
                }

                return EDDEdge.GetInstance(a.Node);
            }

            // Unlike union and intersection, this cache is keyed by the whole edge a, label
            // included, together with node b.
            EDDEdge result = a.Node.ContainerNative.GetFromCacheSUBTRACT(a, b);
            if (!result.IsNull)
            {

                return result;
            }

            EDDNode newNode = a.Node.ContainerNative.NewNode();
            // Indexes b at a's edge positions, so b needs at least as many edges. Children under a
            // zero edge of b are copied unchanged.
            for (int i = 0; i < a.Node.EdgeCount; i++)
            {
                if (b[i].IsZeroNode)
                {
                    newNode[i] = a.Node[i];
                }
                else
                {
                    newNode[i] = (SubtractMDD(a.Node[i], b[i]));
                }
            }
            // The weight taken out by Normalize is added back onto a's label. The node is checked
            // in only when a's node was checked in.
            int add = newNode.Normalize();
            if (a.Node.IsCheckedIn)
            {
                newNode = newNode.ContainerNative.CheckInKill(newNode);
            }
            EDDEdge ret = EDDEdge.GetInstance(newNode, EDDEdge.AddLabels(a.Label, add));
            a.Node.ContainerNative.PutInCacheSUBTRACT(a, b, ret);
            return ret;
        }

        /// <summary>
        /// Empties all four operation caches of every level container. ClearFireCaches empties only
        /// the FIRE cache.
        /// </summary>
        public override void ClearCaches()
        {
            EDDLevelNodeContainer container;
            foreach (MDDAnalysisComponent.DecDiagPackage.Generic.LevelNodeContainer<EDDNode, EDDFactory> tmp in this.nodeStorage)
            {
                container = (EDDLevelNodeContainer)tmp;
                container.ClearCacheFIRE();
                container.ClearCacheUNION();
                container.ClearCacheSUBTRACT();
                container.ClearCacheINTERSECT();
            }
        }
        public void ClearFireCaches()
        {
            EDDLevelNodeContainer container;
            foreach (MDDAnalysisComponent.DecDiagPackage.Generic.LevelNodeContainer<EDDNode, EDDFactory> tmp in this.nodeStorage)
            {
                container = (EDDLevelNodeContainer)tmp;
                container.ClearCacheFIRE();

            }
        }

        internal void ResetSolutionCounts()
        {
            // Starts at level 1, so terminal nodes on level 0 keep their counts.
            for (int i = 1; i < this.nodeStorage.Length; i++)
            {
                foreach (EDDNode node in this.nodeStorage[i].Nodes)
                {
                    node.ResetSolutionCountLocal();
                }
            }
        }

        public override EDDNode NewNode(int level)
        {
            return nodeStorage[level].NewNode();
        }

        /// <summary>
        /// EDD levels cannot be swapped: the edge labels would have to be moved along with the
        /// nodes, which the EDD containers do not support.
        /// </summary>
        public override void SwapLevels(int j)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Counts how many paths from rootnode to terminal ONE there are for each total weight,
        /// excluding DanglingEdgeWeight. Terminal ONE starts as {0: 1}, and levels go upward so
        /// each child's table exists before its parents read it. Each finite, non-null edge shifts
        /// its child's table by the edge label and adds the counts. For example, edges weighted 2
        /// and 0 to a child with {0: 1, 1: 3} give {0: 1, 1: 3, 2: 1, 3: 3}.
        /// </summary>
        internal static Dictionary<int, long> GetDistanceDistribution(EDD edd, EDDNode rootnode)
        {
            Dictionary<EDDNode, Dictionary<int, long>> dict = new Dictionary<EDDNode, Dictionary<int, long>>();
            dict.Add(edd.LevelsDescriptor.TerminalONE, new Dictionary<int, long>());
            dict[edd.LevelsDescriptor.TerminalONE].Add(0, 1);
            for (int i = 1; i <= edd.LevelsDescriptor.TopLevelNumber; i++)
            {
                GetDistanceDistribution(dict, i, edd);
            }
            return (dict[rootnode]);
        }
        /// <summary>
        /// A node gets an entry only once one of its edges is finite and non-null. Reading a node
        /// without an entry, as a child or as rootnode, throws KeyNotFoundException.
        /// </summary>
        private static void GetDistanceDistribution(Dictionary<EDDNode, Dictionary<int, long>> dict, int level, EDD edd)
        {
            foreach (EDDNode node in edd.NodesOnLevel(level))
            {
                for (int i = 0; i < node.EdgeCount; i++)
                {
                    if (!node[i].IsInfinityLabelled && !node[i].IsNull)
                    {
                        if (!dict.ContainsKey(node))
                        {
                            Dictionary<int, long> newEntry = new Dictionary<int, long>();
                            foreach (KeyValuePair<int, long> item in dict[node[i].Node])
                            {
                                newEntry.Add(item.Key + node[i].Label, item.Value);
                            }
                            dict.Add(node, newEntry);
                        }
                        else
                        {
                            Dictionary<int, long> newEntry = dict[node];
                            foreach (KeyValuePair<int, long> item in dict[node[i].Node])
                            {
                                if (newEntry.ContainsKey(item.Key + node[i].Label))
                                {
                                    newEntry[item.Key + node[i].Label] += item.Value;
                                }
                                else
                                {
                                    newEntry.Add(item.Key + node[i].Label, item.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
