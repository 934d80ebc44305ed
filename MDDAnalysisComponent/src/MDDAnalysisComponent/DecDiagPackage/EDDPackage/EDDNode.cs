using System;
using System.Collections.Generic;
using System.Linq;

using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.Generic;


namespace MDDAnalysisComponent.DecDiagPackage.EDDPackage
{
	/// <summary>
	/// Node of an edge-labelled decision diagram; each edge points one level down and carries a
	/// label, or is infinity-labelled. Instances are pooled, so fields must be reset before reuse.
	/// </summary>
	public class EDDNode : AbstractNode, ISolutionCount
	{
        public static long CtorCount = 0;
		


		private EDDNode()
		{
           CtorCount++; 
		}

        
		/// <summary>
		/// -1 means not yet computed; any real count is zero or more, so -1 is free as a marker.
		/// </summary>
		private long _solutionCount = -1; //used in EDD
		private long _maxDistance = -1; //precalculated in EDD

		
        

		/// <summary>
		/// The container of this node, which in EDD case is itself a LevelContainer.
		/// This can be used to query other nodes through the levelcontainer
		/// and also to load data files associated with this node.
		/// </summary>
		public override ILevelNodeContainer Container
		{
			get { return myContainer; }
		}




		/// <summary>
		/// Same as Container, only more specific, EDD type.
		/// </summary>
		public EDDLevelNodeContainer ContainerNative
		{
			get { return myContainer; }
		}
		

        public int EdgeCount
        {
            get
            {
                return edges.Count;
            }
        }

		internal void ResetSolutionCount()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Only for QC testing
		/// </summary>
		internal void ResetSolutionCountLocal()
		{
			_solutionCount = -1;
		}
    


		/// <summary>
		/// The number of solutions until this node (including this node) in the EDD.
		/// Once calculated, this resides in a member and in subsequent calls
		/// it is enough to return that member.
		/// </summary>
		public long SolutionCount
		{
			get
			{
				// Computed lazily and cached; a change to the edges does not clear this cache.
				if (_solutionCount == -1)
				{
					// Level 0 holds only terminals: the container's ZeroNode counts 0 solutions,
					// any other terminal counts 1.
					if (this.LevelNumber == 0)
					{
						if (this == myContainer.ZeroNode)
                            _solutionCount = 0;
                        else
                            _solutionCount = 1;
					}
					else
					{
						long solutionCountSum = 0;
						// Infinity-labelled edges add nothing. Example: children with counts 3 and
						// 2, plus one infinity edge, give 5.
						for (int i = 0; i < EdgeCount; i++)
                            solutionCountSum += edges[i].IsInfinityLabelled ? 0 : edges[i].Node.SolutionCount;
                        _solutionCount = solutionCountSum;
					}
				}
				return _solutionCount;
			}
		}

        /// <summary>
        /// Maximal distance with the passed labels.
        /// </summary>
        public long MaxDistance
        {
            get
            {
                if (_maxDistance == -1)
                {
                    // A terminal adds no distance.
                    if (this.LevelNumber == 0)
                        _maxDistance = 0;
                    else
                    {
                        // Stays -1 when every edge is infinity-labelled, so such a node caches -1
                        // and is recomputed on every read.
                        long dist = -1;
                        for (int i = 0; i < EdgeCount; i++)
                        {
                            EDDEdge currEdge = this[i];
                            if (!currEdge.IsInfinityLabelled)
                                if (dist == -1)
                                    dist = this[i].Node.MaxDistance + this[i].Label;
                                else
                                    dist = Math.Max(this[i].Node.MaxDistance + this[i].Label, dist);
                        }
                        _maxDistance = dist;
                    }

                }
                return _maxDistance;
            }
        }



        /// <summary>
        /// Clones this node (to be in the newContainer, so this != retValue.Container == newContainer)
        /// cloneDictionary helps remember which node was already cloned in this function in this level.
        /// Reprsenst a (PartialFunction : EDDNode ->EDDNode) where the nodes in
        /// the domain are of the same level as this node and the nodes in the codomain
        /// are just lower than the nodes in the domain.
        /// </summary>
        /// <param name="newContainer"></param>
        /// <param name="cloneDictionary"></param>
        /// <returns></returns>
        public override AbstractNode Clone(ILevelNodeContainer newContainer, object cloneDictionary)
        {
            return CloneNative(newContainer as EDDLevelNodeContainer, cloneDictionary as Dictionary<int, EDDNode>);
        }

        /// <param name="newContainer"></param>
        /// <param name="cloneDictionary"></param>
        /// <returns></returns>
        public EDDNode CloneNative(EDDLevelNodeContainer newContainer, Dictionary<int, EDDNode> cloneDictionary)
		{

			// Shared children are cloned once per level; the dictionary maps the old Id to the
			// clone in the new container.
			if (cloneDictionary.ContainsKey(Id)) return cloneDictionary[Id];
            EDDNode retval = GetInstance(newContainer, isZeroNode);
			retval._solutionCount = this._solutionCount;
			// Level-1 children are terminals, so edges are copied as they are, without remapping.
			if (this.LevelNumber == 1)
			{
				for (int i = 0; i < this.edges.Count; i++)
				{
					retval[i] = this.edges[i];
				}
			}
			else
			{
				for (int i = 0; i < this.edges.Count; i++)
				{
					EDDEdge curNode = this.edges[i];
					if (curNode.IsInfinityLabelled)
					{
						// Infinity edges are rebuilt to point at the new lower container's
						// ZeroNode.
						retval[i] = EDDEdge.GetInstance(newContainer.LowerContainer.ZeroNode);
					}
					else
					{
						// The child must already be in cloneDictionary, so lower levels have to be
						// cloned first.
						retval[i] = EDDEdge.GetInstance(cloneDictionary[this.edges[i].Node.Id], this.edges[i].Label);
					}
				}
			}

			// The clone gets a fresh id and no references; it is not checked in, and its hash is
			// rebuilt on first use.
			retval.edgesModifiedSinceHash = true;
            retval.id = MDDHelper.GetNextNodeID(MDDHelper.NodeType.EDD);
            retval.references = 0;
			return retval;
		}

		
		/// <summary>
		/// Clones this node into its own container.
		/// </summary>
		/// <returns></returns>
		public EDDNode CloneLocal()
		{
            // Edges are shared with the original, so the clone is equal to it but has a separate
            // id.
            EDDNode retval = GetInstance(ContainerNative, isZeroNode);
			retval._solutionCount = this._solutionCount;

			for (int i = 0; i < this.edges.Count; i++)
			{
                retval[i] = this.edges[i];
			}

            retval.id = MDDHelper.GetNextNodeID(MDDHelper.NodeType.EDD);
            retval.references = 0;
            return retval;
        }

        private bool edgesModifiedSinceHash = true;
        private int hash = -1;

        public override void Initialize(ILevelNodeContainer myContainer, bool isZeroNode)
        {
            // A checked-in node is in its container's hash table, so rebuilding it there would
            // corrupt that table.
            if (IsCheckedIn) throw new Exception("Initialize on checked in EDD node.");
            this.myContainer = (EDDLevelNodeContainer)myContainer;
            this.isZeroNode = isZeroNode;
            this.id = MDDHelper.GetNextNodeID(MDDHelper.NodeType.EDD);
            this.CheckedOut();
            // Each initialization takes a new pooled edge list; PushInstance disposes the previous
            // one.
            edges = DisposableList<EDDEdge>.GetInstance(4);
        }




        private static Stack<EDDNode> oldInsts = new Stack<EDDNode>();
        public static int StackMaxSize { get; set; }
        static EDDNode()
        {
            StackMaxSize = 500;
        }

        private EDDLevelNodeContainer myContainer;
        DisposableList<EDDEdge> edges;

        

        /// <summary>
        /// Reuses a pooled instance when one is available; the caller must call Initialize before
        /// use.
        /// </summary>
        public static EDDNode GetInstance()
        {
            EDDNode retval;
            if (oldInsts.Count == 0)
                retval = new EDDNode();
            else
                retval = oldInsts.Pop();
            return retval;
        }

        public static EDDNode GetInstance(EDDLevelNodeContainer myContainer, bool isZeroNode)
        {
            EDDNode retval = GetInstance();
            retval.Initialize(myContainer, isZeroNode);
            return retval;
        }
        private static void PushInstance(EDDNode instance)
        {
            // Past StackMaxSize the instance is dropped rather than pooled. The check uses ">", so
            // the pool can hold StackMaxSize + 1 nodes.
            if (oldInsts.Count > StackMaxSize)
                return;
            instance.CheckedOut();//just to be sure
            instance.myContainer = null;
            instance.isZeroNode = false;
            instance.hash = -1;
            instance.edgesModifiedSinceHash = true;
            instance.references = 0;
            instance._solutionCount = -1;
            instance._maxDistance = -1;
            if (instance.edges != null) instance.edges.Dispose();
            instance.edges = null;
            oldInsts.Push(instance);
        }

        
        public override void Dispose()
        {
            // A node still referenced, or the container's ZeroNode, must never go back to the
            // pool.
            if (this.References != 0) throw new InvalidOperationException("Kill on node with >=1 references.");
            if ((this == ContainerNative.ZeroNode))
                throw new InvalidOperationException("Kill on ZeroNode");
            CheckedOut();
            edges.Clear();
            PushInstance(this);
        }

        /// <summary>
        /// This compares two nodes which are in the same ILevelNodeContainer.
        /// This should be called on non disposed node objects.
        /// EDD evaluates equality very simply, because it assumes that
        /// children nodes are also in the same levelnodecontainer, so their
        /// references are enough to evaluate equality
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            EDDNode otherNode = obj as EDDNode;
            if (otherNode == null)
            {
                if (obj != null)
                    throw new Exception("Fatal EDDNode.Equals error");
                else
                    return false;
            }
            // Terminals are equal only by reference.
            if (this == otherNode) return true;
            if (LevelNumber == 0)
                return (this == otherNode);
            if (otherNode.LevelNumber != this.LevelNumber) return false;

            bool sameContainer = Container == otherNode.Container;
            // Inside one container, children are canonical, so comparing the edges is enough.
            // Reading past EdgeCount returns a ZeroNode edge, so lists of different lengths still
            // compare correctly.
            if (sameContainer)
            {
                for (int i = 0; i < System.Math.Max(EdgeCount, otherNode.EdgeCount); i++)
                    if (!(this[i].Equals(otherNode[i]))) return false;
                return true;
            }

            // Across containers, children are compared structurally; the cache is keyed by the
            // unordered id pair to avoid repeating shared sub-diagrams.
            Dictionary<SortedIdIdPair, bool> equalsCache =
                new Dictionary<SortedIdIdPair, bool>();

            for (int i = 0; i < System.Math.Max(EdgeCount, otherNode.EdgeCount); i++)
                if (this[i].Label != otherNode[i].Label || !this[i].Node.CachedEquals(otherNode[i].Node, equalsCache))
                    return false;
            return true;

        }

        bool CachedEquals(EDDNode otherNode, Dictionary<SortedIdIdPair, bool> equalsCache)
        {
            if (this == otherNode) return true;
            if (otherNode == null) return false;
            // Both nodes must be on the same level; a mismatch here is a caller error, not
            // inequality.
            if (otherNode.LevelNumber != this.LevelNumber) throw new ArgumentException();
            if (LevelNumber == 0)
                return (this == otherNode);

            SortedIdIdPair currentPair = new SortedIdIdPair(Id, otherNode.Id);

            

            bool cachedResult;
            if (equalsCache.TryGetValue(currentPair, out cachedResult)) 
                return cachedResult;

            for (int i = 0; i < System.Math.Max(EdgeCount, otherNode.EdgeCount); i++)
                if (this[i].Label != otherNode[i].Label || !this[i].Node.CachedEquals(otherNode[i].Node, equalsCache))
                {
                    equalsCache.Add(currentPair, false);
                    return false;
                }
            equalsCache.Add(currentPair, true);
            return true;
        }

        

        public override int GetHashCode()
        {
            // The hash is recomputed lazily after any edge change.
            if (hash == -1 || this.EdgesModifiedSinceHash) MakeNewHash();
            return hash;
        }

        private void MakeNewHash()
        {
            if (edges.Count == 0)
            {
                this.EdgesModifiedSinceHash = false;
                hash = 0;
                return;
            }
            hash = 0;
            for (int i = edges.Count - 1; i >= 0; i--)
            {
                var curr = edges[i];
                // Infinity edges add nothing but still multiply by 7, so their position affects
                // the hash. Overflow wraps, which is acceptable for a hash.
                if (!curr.IsInfinityLabelled)
                    hash += edges[i].Node.Id * 31 + edges[i].Label;
                
                hash *= 7;
            }
            this.EdgesModifiedSinceHash = false;
        }

        /// <summary>
        /// Should be protected, but the compiler gives wrong warning;
        /// Whoever changes the hash needs to reinsert the node into the levelnodecontainer's hashTable.
        /// </summary>
        private bool EdgesModifiedSinceHash
        {
            get
            {
                return this.edgesModifiedSinceHash;
            }
            set
            {
                this.edgesModifiedSinceHash = value;
                // A checked-in node sits in a hash bucket under its old hash, so it is removed,
                // rehashed and added back; only an entry that is this very instance is moved.
                if (value && IsCheckedIn)//ha bejon a hashelo iranyba, es a node ebben a hasht bucketben van, akkor kiugras van egybe
                {
                    CheckedOut();
                    EDDNode dummy; //and we need a dummy because out param is not supported
                    if (myContainer.TryGetNode(this, out dummy) && this == dummy)
                    {
                        myContainer.RemoveNode(this);
                        MakeNewHash();
                        myContainer.AddNode(this);
                    }
                    CheckedOut();
                }
            }
        }

        
        public override string ToString()
        {
            return Id.ToString();
        }

        public EDDEdge this[int idx]
        {
            get
            {

                if (idx < edges.Count)
                {
                    // Every stored edge must point exactly one level lower.
                    if (LevelNumber - 1 != edges[idx].Node.LevelNumber) throw new Exception();
                    return edges[idx];
                }
                else
                    if (LevelNumber == 0)
                        return EDDEdge.Null;
                    else
                        return EDDEdge.GetInstance(myContainer.LowerContainer.ZeroNode);
            }
            set
            {
                // Edges may only change while the node is checked out, and every child must
                // already be checked in.
                if (this.IsCheckedIn) throw new InvalidOperationException("edge set on checked node");

                if (!value.Node.IsCheckedIn)
                    throw new InvalidOperationException("The new child node must be checked in.");
                if (value.Node.LevelNumber != LevelNumber - 1)
                {
                    throw new InvalidOperationException("EDD szintugrás vagy szinten belüli él.");
                }


                if (idx < edges.Count)
                {
                    edges[idx] = value;
                }
                else
                {
                    // Any gap up to idx is filled with ZeroNode edges, so the list never has
                    // holes.
                    for (int i = edges.Count; i < idx; i++)
                        edges.Insert(i, EDDEdge.GetInstance(myContainer.LowerContainer.ZeroNode));
                    edges.Insert(idx, value);
                }

                this.EdgesModifiedSinceHash = true;

            }
        }



        /// <summary>
        /// Subtracts the smallest finite label from all finite labels and returns it. Example:
        /// labels 3 and 5 become 0 and 2, and 3 is returned.
        /// </summary>
        public int Normalize()
        {
            int minval = -1;
            for (int i = 0; i < EdgeCount; i++)
            {
                EDDEdge curredd = this[i];
                if (!curredd.IsInfinityLabelled)
                    if ((minval == -1) || this[i].Label < minval)
                        minval = this[i].Label;
            }
            // Returns 0 when there are no finite edges or the smallest label is already 0; the
            // edges stay unchanged.
            if (minval == -1) return 0;//it is an unreachable or a 0 node
            if (minval == 0) return 0;//dont need to normalize
            for (int i = 0; i < EdgeCount; i++)
            {
                EDDEdge currEdge = this[i];
                if(!currEdge.IsInfinityLabelled)
                    this[i] = EDDEdge.GetInstance(currEdge.Node, currEdge.Label - minval);
            }
            return minval;
        }

        
        internal void CheckIfCheckedInSubTree()
        {
            if (!IsCheckedIn) throw new Exception("This node is not checked is.");
            if (LevelNumber > 0)
                for (int i = 0; i < edges.Count; i++)
                    this[i].Node.CheckIfCheckedInSubTree();
        }



        /// <summary>
        /// Each edge holds one reference to its child; SetChildReferences and UnsetChildReferences
        /// must stay paired.
        /// </summary>
        protected override void SetChildReferences()
        {
            for (int i = 0; i < edges.Count; i++)
                edges[i].Node.IncRef();
        }

        protected override void UnsetChildReferences()
        {
            for (int i = 0; i < edges.Count; i++)
                edges[i].Node.DecRef();
        }

    }


    /// <summary>
    /// This stuct is used for the cache of a Node.
    /// </summary>
    struct EDDNodeEventPair
    {
        int nodeid;
        MDDAnalysisComponent.Garvevex.AbstractEvent ev;

        public MDDAnalysisComponent.Garvevex.AbstractEvent Event
        {
            get { return ev; }
        }

        public EDDNodeEventPair(EDDNode node, MDDAnalysisComponent.Garvevex.AbstractEvent ev)
        {
            this.nodeid = node.Id;
            this.ev = ev;
        }

        public override bool Equals(object obj)
        {
            EDDNodeEventPair obj2 = (EDDNodeEventPair)obj;
            return obj2.nodeid.Equals(nodeid) && obj2.ev.Equals(ev);
        }

        public override int GetHashCode()
        {
            return nodeid * 31 + ev.GetHashCode();
        }

    }

    struct EDDNodeNodeLabelTriple
    {
        int node1;
        int node2;
        int label;

        public int Node1Id { get { return node1; } }
        public int Node2Id { get { return node2; } }
        public int Label { get { return label; } }

        public EDDNodeNodeLabelTriple(EDDNode node1, EDDNode node2, int label)
        {
            // Stores the ids in ascending order and negates the label when they were swapped, so
            // (a,b,l) and (b,a,-l) are equal.
            this.node1 = node1.Id < node2.Id ? node1.Id : node2.Id;
            this.node2 = node1.Id < node2.Id ? node2.Id : node1.Id;
            this.label = node1.Id < node2.Id ? label : -label;
        }

        public override bool Equals(object obj)
        {
            EDDNodeNodeLabelTriple otherTriple = (EDDNodeNodeLabelTriple)obj;
            return otherTriple.node1 == node1 &&
                otherTriple.node2 == node2 &&
                otherTriple.label.Equals(label);
        }

        /// <summary>
        /// a maszkolas NEM teljes
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return node1 * 31 + node2 * 391 + label.GetHashCode();
        }
    }

}

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// This class compares two Nodes considering their references and ids.
    /// </summary>
    class NodeReferenceEqualityComparer<NodeType> : IEqualityComparer<NodeType> where NodeType : AbstractNode
    {
        public bool Equals(NodeType x, NodeType y)
        {
            // Identity plus Id, so a pooled instance given a new id no longer matches entries
            // keyed under its old one.
            return x == y && x.Id == y.Id;
        }

        public int GetHashCode(NodeType obj)
        {
            return obj.GetHashCode();
        }
    }
}
