/*
 * Holds the MDD nodes of one level, keeps per-level result caches for union and difference, and
 * can swap this level with the one below it. CheckIn returns an existing equal node when there is
 * one, so callers must continue with the returned reference. NewNode and the generic NewNode
 * create nodes owned by this container; on any level other than 0 they need a lower container.
 * SwapWithLowerContainer builds two new containers, moves the zero node, rebuilds every non-zero
 * node through SwapDescriptor and then empties both old containers. ConsistencyCheck verifies
 * level numbers, ownership and that no two stored nodes are equal.
 */
using System;
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.Common;

namespace MDDAnalysisComponent.DecDiagPackage.MDDPackage
{
    public class MDDLevelNodeContainer : LevelNodeContainer<MDDNode, MDDFactory>
    {
        public MDDLevelNodeContainer(int levelNumber, MDDLevelNodeContainer lowerContainer, MDD parentDD)
        {
            Initialize(levelNumber, lowerContainer, parentDD);
        }
        public MDDLevelNodeContainer()
        {
        }
        /// <summary>
        /// un-boxed reference to decision diagram
        /// </summary>
        public MDD ParentDecDiagNative
        {
            // The cast throws InvalidCastException if the base diagram is not an MDD.
            get { return (MDD)ParentDecDiag; }
        }
        /// <summary>
        /// UNION cache
        /// </summary>
        protected Dictionary<SortedNodeNodePair, MDDNode> unionCache = new Dictionary<SortedNodeNodePair, MDDNode>();
        /// <summary>
        /// DIFFRENCE cache
        /// </summary>
        protected Dictionary<Tuple<int, int>, MDDNode> diffrenceCache = new Dictionary<Tuple<int, int>, MDDNode>();

        #region check-in
        /// <summary>
        /// enlist the node in this container
        /// </summary>
        /// <param name="Nu"></param>
        /// <returns></returns>
        public override MDDNode CheckIn(MDDNode Nu)
        {
            // Level 0 skips the lookup for an equal node, so the passed node is always added and
            // returned.
            if (LevelNumber == 0) // bottom levels shouldn't obey the principes of node checkins and removals
            {
                AddNode(Nu);
                return Nu;
            }

            MDDNode examinedNode;

            // The lookup goes through the node's equality. When an equal node is already stored,
            // Nu is dropped and the stored node is returned.
            if (nodes.TryGetValue(Nu, out examinedNode))
            {
                return examinedNode;
            }
            AddNode(Nu);
            return Nu;
        }
        #endregion
        #region core
        /// <summary>
        /// makes the zero node of the MDD
        /// </summary>
        internal override void MakeInitialNodes()
        {
            // A second call on the same container throws. SwapWithLowerContainer calls this only
            // on the freshly built lower container.
            if (zeroNode != null) throw new Exception("Multiple zero node on the same level.");
            zeroNode = MDDNode.GetInstance(this, true);
            AddNode(zeroNode);
        }
        #endregion
        #region cache
        #region UNION
        internal void PutInCacheUNION(MDDNode node1, MDDNode node2, MDDNode result)
        {
            // Dictionary.Add throws if the pair is already cached, so callers look it up with
            // GetFromCacheUNION first.
            unionCache.Add(new SortedNodeNodePair(node1, node2), result);
        }
        internal MDDNode GetFromCacheUNION(MDDNode node1, MDDNode node2)
        {
            SortedNodeNodePair key = new SortedNodeNodePair(node1, node2);
            MDDNode result;
            if (unionCache.TryGetValue(key, out result))
            {                
                return result;
            }            
            // A null result means a cache miss; the caller then computes the union and stores it.
            return null;
        }
        internal void ClearCacheUNION()
        {
            unionCache.Clear();
        }
        #endregion
        #region DIFFRENCE
        internal void PutInCacheDIFFRENCE(MDDNode node1, MDDNode node2, MDDNode result)
        {
            // Difference is not symmetric, so the key keeps the order of the ids.
            diffrenceCache.Add(new Tuple<int, int>(node1.Id, node2.Id), result);
        }
        internal MDDNode GetFromCacheDIFFRENCE(MDDNode node1, MDDNode node2)
        {
            // The key keeps argument order, so ids (3, 7) and (7, 3) are separate entries.
            Tuple<int, int> key = new Tuple<int, int>(node1.Id, node2.Id);
            MDDNode result;
            if (diffrenceCache.TryGetValue(key, out result))
            {
                return result;
            }
            return null;
        }
        internal void ClearCacheDIFFRENCE()
        {
            diffrenceCache.Clear();
        }
        #endregion
        #endregion
        #region override
        public override MDDNode NewNode()
        {
            MDDNode N = MDDNode.GetInstance(this, false);
            // The node is created before the check, and the check throws for a non-bottom level
            // that has no lower container.
            if (LowerContainer == null && LevelNumber != 0) throw new Exception("LowerLevel");
            return N;
        }
        public override MDDNode NewNode<T>(T extra)
        {
            // Builds a HybridMDDNode carrying the extra value and applies the same lower-container
            // rule as NewNode.
            MDDNode N = HybridMDDNode<T>.GetInstance(this, false, extra);
            if (LowerContainer == null && LevelNumber != 0) throw new Exception("LowerLevel");
            return N;
        }
        #endregion
        #region swapping
        /// <summary>
        /// inspired by D. E. Knuth: The Art of Computer Programming, Volume 4, Fascicle 1
        /// </summary>
        /// <param name="newUpper"></param>
        /// <param name="newLower"></param>
        internal void SwapWithLowerContainer(out MDDLevelNodeContainer newUpper, out MDDLevelNodeContainer newLower)
        {
            // This assumes a lower container exists and is an MDDLevelNodeContainer.
            MDDLevelNodeContainer currentLower = (MDDLevelNodeContainer)LowerContainer;

            // Each new container keeps the level number of the old one at the same position.
            // newUpper points down to newLower, and newLower points to the old lower's own lower
            // container.
            newLower = new MDDLevelNodeContainer(currentLower.LevelNumber, (MDDLevelNodeContainer)currentLower.LowerContainer, currentLower.ParentDecDiagNative);
            newUpper = new MDDLevelNodeContainer(LevelNumber, newLower, ParentDecDiagNative);

            newLower.MakeInitialNodes();

            // keep bottom node level
            newUpper.zeroNode = zeroNode;
            // The existing zero node object is reused in newUpper. Its edges are then pointed at
            // newLower's new zero node.
            newUpper.zeroNode.ResetKeepIDAndRef(newUpper, true);
            for (int i = 0; i < newUpper.zeroNode.EdgeCount; i++)
            {
                newUpper.zeroNode[i] = newLower.ZeroNode; // necessity of the trasformation
            }
            newUpper.AddNode(newUpper.zeroNode);

            // The descriptors capture each node's grandchildren before any edge is overwritten,
            // because MakeNodes resets the roots and relinks them.
            List<SwapDescriptor> swappedNodes = new List<SwapDescriptor>();
            // remap old individual nodes
            foreach (MDDNode Ni in this.Nodes)
            {
                if (!Ni.IsZeroNode)
                {
                    swappedNodes.Add(new SwapDescriptor(Ni));
                }
            }
            // ZeroRef is called on every node of the level beneath both swapped levels before the
            // rebuilt lower nodes are linked to them.
            foreach (MDDNode Lj in newLower.LowerContainer.Nodes)
            {
                Lj.ZeroRef();
            }

            foreach (var node in swappedNodes)
            {
                node.MakeNodes(newUpper, newLower);
            }

            // Both old containers end up empty; only the containers returned through the out
            // parameters hold the nodes.
            nodes.Clear();
            ((MDDLevelNodeContainer)lowerContainer).nodes.Clear();
        }

        /// <summary>
        /// Records one upper node's two-level subtree as a matrix of grandchildren indexed [upper
        /// edge, lower edge], with zero grandchildren stored as null.
        /// </summary>
        class SwapDescriptor
        {
            MDDNode localRoot;
            MDDNode[,] adjMatrix;
            MDDLevelNodeContainer upperContainer;
            MDDLevelNodeContainer lowerContainer;
            int upperDimension;
            int lowerDimension;

            public SwapDescriptor(MDDNode localRoot)
            {
                upperDimension = localRoot.EdgeCount;
                // Children may have different edge counts, so the widest one sets the dimension.
                lowerDimension = 0;
                // Example: a root with 2 edges whose children have 3 and 2 edges gives
                // upperDimension 2 and lowerDimension 3.
                for (int i = 0; i < upperDimension; i++)
                    lowerDimension = Math.Max(lowerDimension, localRoot[i].EdgeCount);
                upperContainer = localRoot.ContainerNative;
                lowerContainer = localRoot[0].ContainerNative;

                // generate adjacency matrix of edges causing non-zero paths
                adjMatrix = new MDDNode[upperDimension, lowerDimension];
                this.localRoot = localRoot;
                for (int i = 0; i < upperDimension; i++)
                {
                    for (int j = 0; j < lowerDimension; j++)
                    {
                        MDDNode adjNode = localRoot[i][j];
                        if (adjNode.IsZeroNode) adjNode = null; // null ~ NULL
                        adjMatrix[i, j] = adjNode;
                    }
                }
            }

            /// <summary>
            /// Transposes the subtree. New lower node i gets edge j to adjMatrix[j, i], and the
            /// root's edge i goes to that node. So a path root -a-&gt; child -b-&gt; g becomes root
            /// -b-&gt; new node -a-&gt; g.
            /// </summary>
            public void MakeNodes(MDDLevelNodeContainer newUpperContainer, MDDLevelNodeContainer newLowerContainer)
            {
                // reset the root node of the swapped node
                localRoot.ResetKeepIDAndRef(newUpperContainer, false);

                for (int i = 0; i < lowerDimension; i++)
                {
                    MDDNode newLowerNode = MDDNode.GetInstance(newLowerContainer, false);
                    for (int j = 0; j < upperDimension; j++)
                    {
                        // Null matrix entries become the zero node of the level beneath newLower.
                        newLowerNode[j] = adjMatrix[j, i] ?? newLowerContainer.LowerContainer.ZeroNode;
                    }
                    // The node returned by CheckInKill is the one linked, so the root refers to
                    // whichever instance newLowerContainer keeps.
                    newLowerNode = newLowerContainer.CheckInKill(newLowerNode);
                    localRoot[i] = newLowerNode; // edge := lower-edge leading to [i] lower-node
                }

                // make absolute root of a the swapped node
                newUpperContainer.AddNode(localRoot);
            }
        }
        #endregion

        /// <summary>
        /// Each stored node must report the expected level, match its container's level and belong
        /// to this container. After that, the content check runs.
        /// </summary>
        internal bool ConsistencyCheck(int correctLevelNumber)
        {
            foreach (MDDNode node in nodes.Keys)
            {
                if (node.LevelNumber != correctLevelNumber) return false; // incorrectly saved level
                if (node.LevelNumber != node.ContainerNative.LevelNumber) return false; // node has different level number within
                if (node.Container != this) return false; // node belongs to another container
            }
            return CheckContentConsistency();
        }
        internal bool CheckContentConsistency()
        {
            // Pairwise scan, quadratic in the node count. It fails on a reference met twice or on
            // two distinct nodes that compare Equal, which CheckIn is meant to prevent.
            foreach (MDDNode Nu in nodes.Keys)
            {
                bool firstMatch = false;
                foreach (MDDNode Nv in nodes.Keys)
                {
                    if (Nu == Nv)
                    {
                        if (firstMatch) return false; // two times added the same node
                        firstMatch = true;
                    }
                    if (Nu != Nv && Nu.Equals(Nv)) return false;
                }
            }
            return true;
        }
    }
}
