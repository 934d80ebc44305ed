using System;
using System.Collections.Generic;
using System.Linq;

using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.DecDiagPackage.MDDPackage
{
    /// <summary>
    /// Node of a multi-valued decision diagram; edge i leads to the node of the local state i one
    /// level down. Every level has its own zero node, and a node whose edges all lead to zero nodes
    /// equals it, so check-in turns an empty node into the zero node. Instances are pooled, so
    /// fields must be reset before reuse.
    /// </summary>
    public class MDDNode : AbstractNode, ISolutionCount
    {
        public static long CtorCount = 0;

        /// <summary>
        /// "Szintugrás" (level jump): when set, an edge may lead to any lower level, not only to
        /// the next one. TMDD sets it; the flag is process-wide.
        /// </summary>
        public static bool SZINTUGRAS_ENABLED = false;

        protected MDDNode()
        {
            CtorCount++;
        }

        /// <summary>
        /// -1 means not yet computed; any real count is zero or more.
        /// </summary>
        private long _solutionCount = -1;

        private MDDLevelNodeContainer myContainer;
        DisposableList<MDDNode> edges;

        private bool edgesModifiedSinceHash = true;
        private int hash = -1;

        /// <summary>
        /// The container of this node.
        /// </summary>
        public override ILevelNodeContainer Container
        {
            get { return myContainer; }
        }

        /// <summary>
        /// Same as Container, only more specific, MDD type.
        /// </summary>
        public MDDLevelNodeContainer ContainerNative
        {
            get { return myContainer; }
        }

        public int EdgeCount
        {
            get { return edges.Count; }
        }

        /// <summary>
        /// The number of states (paths to the terminal one) below this node. Computed lazily and
        /// cached; MDD.ResetSolutionCounts clears the cache.
        /// </summary>
        public long SolutionCount
        {
            get
            {
                if (_solutionCount == -1)
                {
                    // Level 0 holds only terminals: the zero terminal counts 0, the one terminal 1.
                    if (this.LevelNumber == 0)
                    {
                        _solutionCount = isZeroNode ? 0 : 1;
                    }
                    else
                    {
                        long solutionCountSum = 0;
                        for (int i = 0; i < EdgeCount; i++)
                            solutionCountSum += edges[i].SolutionCount;
                        _solutionCount = solutionCountSum;
                    }
                }
                return _solutionCount;
            }
        }

        internal void ResetSolutionCountLocal()
        {
            _solutionCount = -1;
        }

        /// <summary>
        /// DOT text of the sub-diagram below this node.
        /// </summary>
        public string GraphVizRepresentation
        {
            get { return MDDHelper.MDDWriter(this); }
        }

        #region Pooling

        private static Stack<MDDNode> oldInsts = new Stack<MDDNode>();
        public static int StackMaxSize { get; set; }
        static MDDNode()
        {
            StackMaxSize = 500;
        }

        /// <summary>
        /// Reuses a pooled instance when one is available; the caller must call Initialize before
        /// use.
        /// </summary>
        public static MDDNode GetInstance()
        {
            MDDNode retval;
            if (oldInsts.Count == 0)
                retval = new MDDNode();
            else
                retval = oldInsts.Pop();
            return retval;
        }

        public static MDDNode GetInstance(MDDLevelNodeContainer myContainer, bool isZeroNode)
        {
            MDDNode retval = GetInstance();
            retval.Init(myContainer, isZeroNode, true);
            return retval;
        }

        private static void PushInstance(MDDNode instance)
        {
            // Hybrid nodes are not pooled: their extra data would come back in a plain node.
            if (instance.GetType() != typeof(MDDNode))
                return;
            if (oldInsts.Count > StackMaxSize)
                return;
            instance.CheckedOut();//just to be sure
            instance.myContainer = null;
            instance.isZeroNode = false;
            instance.hash = -1;
            instance.edgesModifiedSinceHash = true;
            instance.references = 0;
            instance._solutionCount = -1;
            if (instance.edges != null) instance.edges.Dispose();
            instance.edges = null;
            oldInsts.Push(instance);
        }

        #endregion

        #region Initialization

        public override void Initialize(ILevelNodeContainer myContainer, bool isZeroNode)
        {
            Init((MDDLevelNodeContainer)myContainer, isZeroNode, true);
        }

        /// <summary>
        /// Puts the node into the given container without edges. With newId a fresh id is taken
        /// and the reference count is cleared; otherwise both are kept.
        /// </summary>
        internal void Init(MDDLevelNodeContainer myContainer, bool isZeroNode, bool newId)
        {
            // A checked-in node is in its container's hash table, so rebuilding it there would
            // corrupt that table.
            if (IsCheckedIn) throw new Exception("Initialize on checked in MDD node.");
            this.myContainer = myContainer;
            this.isZeroNode = isZeroNode;
            if (newId)
            {
                this.id = MDDHelper.GetNextNodeID(MDDHelper.NodeType.MDD);
                this.references = 0;
            }
            this._solutionCount = -1;
            this.hash = -1;
            this.edgesModifiedSinceHash = true;
            if (edges == null)
                edges = DisposableList<MDDNode>.GetInstance(4);
            else
                edges.Clear();
        }

        /// <summary>
        /// Moves a node to another container (level swapping): the node loses its edges and is
        /// checked out, but keeps its id and the references of its parents.
        /// </summary>
        internal void ResetKeepIDAndRef(MDDLevelNodeContainer newContainer, bool isZeroNode)
        {
            CheckedOut();
            Init(newContainer, isZeroNode, false);
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Clones this node into newContainer. cloneDictionary maps the ids of the lower level's
        /// nodes to their clones, so lower levels have to be cloned first; terminals are shared.
        /// </summary>
        public override AbstractNode Clone(ILevelNodeContainer newContainer, object cloneDictionary)
        {
            return CloneNative(newContainer as MDDLevelNodeContainer, cloneDictionary as Dictionary<int, MDDNode>);
        }

        public MDDNode CloneNative(MDDLevelNodeContainer newContainer, Dictionary<int, MDDNode> cloneDictionary)
        {
            if (cloneDictionary.ContainsKey(Id)) return cloneDictionary[Id];
            MDDNode retval = GetInstance(newContainer, isZeroNode);
            retval._solutionCount = this._solutionCount;
            for (int i = 0; i < this.edges.Count; i++)
            {
                MDDNode child = this.edges[i];
                retval[i] = child.LevelNumber == 0 ? child : cloneDictionary[child.Id];
            }
            return retval;
        }

        /// <summary>
        /// Copies the sub-diagram below this node into the containers of targetMDD (which must
        /// share this node's levels descriptor) and returns the checked-in copy. Terminals are
        /// shared, zero nodes map to the target's zero nodes.
        /// </summary>
        public MDDNode CloneSubGraph(MDD targetMDD)
        {
            return CloneSubGraph(targetMDD, new Dictionary<int, MDDNode>());
        }

        private MDDNode CloneSubGraph(MDD targetMDD, Dictionary<int, MDDNode> cloned)
        {
            if (LevelNumber == 0)
                return this;
            if (isZeroNode)
                return targetMDD.ZeroNode(LevelNumber);
            // A node already stored in the target needs no copy.
            if (myContainer == targetMDD.GetContainerNative(LevelNumber))
                return this;

            MDDNode retval;
            if (cloned.TryGetValue(Id, out retval))
                return retval;

            retval = targetMDD.NewNode(LevelNumber);
            for (int i = 0; i < edges.Count; i++)
            {
                retval[i] = edges[i].CloneSubGraph(targetMDD, cloned);
            }
            retval = targetMDD.CheckInKill(LevelNumber, retval);
            cloned.Add(Id, retval);
            return retval;
        }

        #endregion

        public override void Dispose()
        {
            // A node still referenced, or the container's ZeroNode, must never go back to the
            // pool.
            if (this.References != 0) throw new InvalidOperationException("Kill on node with >=1 references.");
            if (this == ContainerNative.ZeroNode)
                throw new InvalidOperationException("Kill on ZeroNode");
            CheckedOut();
            PushInstance(this);
        }

        #region Equality

        /// <summary>
        /// Inside one container children are canonical, so comparing the child references is
        /// enough; across containers the children are compared structurally. Reading past
        /// EdgeCount gives the lower zero node, so a node with all-zero edges equals the zero
        /// node. Terminals are equal only by reference.
        /// </summary>
        public override bool Equals(object obj)
        {
            MDDNode otherNode = obj as MDDNode;
            if (otherNode == null)
                return false;
            if (this == otherNode) return true;
            // A plain node never equals a hybrid one, so lookups in either direction agree.
            if (otherNode.GetType() != this.GetType()) return false;
            if (LevelNumber == 0) return false;
            if (otherNode.LevelNumber != this.LevelNumber) return false;

            if (Container == otherNode.Container)
            {
                for (int i = 0; i < System.Math.Max(EdgeCount, otherNode.EdgeCount); i++)
                    if (this[i] != otherNode[i]) return false;
                return true;
            }

            return CachedEquals(otherNode, new Dictionary<SortedIdIdPair, bool>());
        }

        bool CachedEquals(MDDNode otherNode, Dictionary<SortedIdIdPair, bool> equalsCache)
        {
            if (this == otherNode) return true;
            if (LevelNumber == 0 || otherNode.LevelNumber != this.LevelNumber) return false;

            SortedIdIdPair currentPair = new SortedIdIdPair(Id, otherNode.Id);
            bool cachedResult;
            if (equalsCache.TryGetValue(currentPair, out cachedResult))
                return cachedResult;

            bool result = true;
            for (int i = 0; i < System.Math.Max(EdgeCount, otherNode.EdgeCount); i++)
                if (!this[i].CachedEquals(otherNode[i], equalsCache))
                {
                    result = false;
                    break;
                }
            equalsCache.Add(currentPair, result);
            return result;
        }

        public override int GetHashCode()
        {
            // The hash is recomputed lazily after any edge change.
            if (hash == -1 || edgesModifiedSinceHash) MakeNewHash();
            return hash;
        }

        private void MakeNewHash()
        {
            // Edges to zero nodes add nothing, so a node equal to the zero node hashes like it.
            hash = 0;
            for (int i = 0; i < edges.Count; i++)
            {
                if (edges[i].IsZeroNode)
                    continue;
                hash = hash * 31 + i;
                hash = hash * 31 + edges[i].Id;
            }
            edgesModifiedSinceHash = false;
        }

        #endregion

        public override string ToString()
        {
            return Id.ToString();
        }

        /// <summary>
        /// Child for local state idx. Reading past EdgeCount gives the lower zero node (null on
        /// level 0). Edges may only be set while the node is checked out.
        /// </summary>
        public MDDNode this[int idx]
        {
            get
            {
                if (idx < edges.Count)
                    return edges[idx];
                if (LevelNumber == 0)
                    return null;
                return myContainer.LowerContainer.ZeroNode;
            }
            set
            {
                if (this.IsCheckedIn) throw new InvalidOperationException("edge set on checked node");
                if (value == null) throw new ArgumentNullException("value");
                if (value.LevelNumber != LevelNumber - 1 && !(SZINTUGRAS_ENABLED && value.LevelNumber < LevelNumber))
                {
                    throw new InvalidOperationException("MDD szintugrás vagy szinten belüli él.");
                }

                if (idx < edges.Count)
                {
                    edges[idx] = value;
                }
                else
                {
                    // Any gap up to idx is filled with zero nodes, so the list never has holes.
                    for (int i = edges.Count; i < idx; i++)
                        edges.Add(myContainer.LowerContainer.ZeroNode);
                    edges.Add(value);
                }
                edgesModifiedSinceHash = true;
            }
        }

        /// <summary>
        /// Empty: the zero node, or a node whose children are all empty.
        /// </summary>
        protected override void SetProperties()
        {
            isEmpty = isZeroNode || (LevelNumber > 0 && edges.All(child => child.IsZeroNode || (child.IsCheckedIn && child.isEmpty)));
        }

        /// <summary>
        /// Each edge holds one reference to its child; SetChildReferences and UnsetChildReferences
        /// must stay paired.
        /// </summary>
        protected override void SetChildReferences()
        {
            for (int i = 0; i < edges.Count; i++)
                edges[i].IncRef();
        }

        protected override void UnsetChildReferences()
        {
            for (int i = 0; i < edges.Count; i++)
                edges[i].DecRef();
        }
    }
}
