using System;
using System.Collections.Generic;
using System.Linq;

using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.Garvevex.Group;

namespace MDDAnalysisComponent.DecDiagPackage.MDD2KPackage
{
    /// <summary>
    /// Node of a relation diagram (MDD2K). State level lvl is split in two: level 2·lvl selects
    /// the local state before the step (from), level 2·lvl-1 the one after it (to). An edge may
    /// skip levels: a skipped state level (or a from node whose child is not exactly one level
    /// down) is read as identity, i.e. the local state does not change. Every level shares the
    /// terminal zero as its zero node.
    /// </summary>
    public class MDD2KNode : AbstractNode
    {
        public static long CtorCount = 0;

        private MDD2KNode()
        {
            CtorCount++;
        }

        private MDD2KLevelNodeContainer myContainer;
        private List<MDD2KNode> edges = new List<MDD2KNode>();

        private bool edgesModifiedSinceHash = true;
        private int hash = -1;

        public override ILevelNodeContainer Container
        {
            get { return myContainer; }
        }

        /// <summary>
        /// Same as Container, only more specific, MDD2K type.
        /// </summary>
        public MDD2KLevelNodeContainer ContainerNative
        {
            get { return myContainer; }
        }

        public int EdgeCount
        {
            get { return edges.Count; }
        }

        /// <summary>
        /// DOT text of the sub-diagram below this node.
        /// </summary>
        public string GraphVizRepresentation
        {
            get { return MDDHelper.MDD2KWriter(this); }
        }

        #region Creation

        /// <summary>
        /// New node; the caller must call Initialize before use.
        /// </summary>
        public static MDD2KNode GetInstance()
        {
            return new MDD2KNode();
        }

        public static MDD2KNode GetInstance(MDD2KLevelNodeContainer myContainer, bool isZeroNode)
        {
            MDD2KNode retval = GetInstance();
            retval.Initialize(myContainer, isZeroNode);
            return retval;
        }

        public override void Initialize(ILevelNodeContainer myContainer, bool isZeroNode)
        {
            if (IsCheckedIn) throw new Exception("Initialize on checked in MDD2K node.");
            this.myContainer = (MDD2KLevelNodeContainer)myContainer;
            this.isZeroNode = isZeroNode;
            this.id = MDDHelper.GetNextNodeID(MDDHelper.NodeType.MDD2K);
            this.references = 0;
            this.edges.Clear();
            this.edgesModifiedSinceHash = true;
        }

        /// <summary>
        /// A copy with the same edges in the same container, not checked in, with its own id.
        /// </summary>
        public MDD2KNode MakeCopyOf()
        {
            MDD2KNode copy = GetInstance(myContainer, isZeroNode);
            copy.edges.AddRange(edges);
            return copy;
        }

        /// <summary>
        /// Clones this node into newContainer. cloneDictionary maps the ids of lower nodes to their
        /// clones, so lower levels have to be cloned first; terminals are shared.
        /// </summary>
        public override AbstractNode Clone(ILevelNodeContainer newContainer, object cloneDictionary)
        {
            Dictionary<int, MDD2KNode> dictionary = cloneDictionary as Dictionary<int, MDD2KNode>;
            if (dictionary.ContainsKey(Id)) return dictionary[Id];
            MDD2KNode retval = GetInstance(newContainer as MDD2KLevelNodeContainer, isZeroNode);
            for (int i = 0; i < edges.Count; i++)
            {
                MDD2KNode child = edges[i];
                retval.edges.Add(child.LevelNumber == 0 ? child : dictionary[child.Id]);
            }
            return retval;
        }

        #endregion

        #region Disposal

        public override void Dispose()
        {
            if (this.References != 0) throw new InvalidOperationException("Kill on node with >=1 references.");
            if (this == ContainerNative.ZeroNode)
                throw new InvalidOperationException("Kill on ZeroNode");
            CheckedOut();
            edges.Clear();
        }

        /// <summary>
        /// Removes this node from its container and disposes it. With recursive, the children left
        /// without references are killed too. Terminals are shared and never killed.
        /// </summary>
        public void Kill(bool recursive)
        {
            if (LevelNumber == 0 || IsZeroNode)
                return;

            if (this.References != 0) throw new InvalidOperationException("Kill on node with >=1 references.");
            List<MDD2KNode> children = recursive ? edges.Distinct().ToList() : null;
            if (IsCheckedIn)
                myContainer.RemoveNode(this);
            Dispose();

            if (recursive)
                foreach (MDD2KNode child in children)
                    if (child.LevelNumber > 0 && !child.IsZeroNode && child.IsCheckedIn && child.References == 0)
                        child.Kill(true);
        }

        #endregion

        #region Equality

        /// <summary>
        /// Inside one container children are canonical, so comparing the child references is
        /// enough; across containers the children are compared structurally. Reading past
        /// EdgeCount gives the zero node, so trailing zero edges do not matter. Terminals are equal
        /// only by reference.
        /// </summary>
        public override bool Equals(object obj)
        {
            MDD2KNode otherNode = obj as MDD2KNode;
            if (otherNode == null)
                return false;
            if (this == otherNode) return true;
            if (LevelNumber == 0) return false;
            if (otherNode.LevelNumber != this.LevelNumber) return false;

            if (Container == otherNode.Container)
            {
                for (int i = 0; i < Math.Max(EdgeCount, otherNode.EdgeCount); i++)
                    if (this[i] != otherNode[i]) return false;
                return true;
            }

            return CachedEquals(otherNode, new Dictionary<SortedIdIdPair, bool>());
        }

        bool CachedEquals(MDD2KNode otherNode, Dictionary<SortedIdIdPair, bool> equalsCache)
        {
            if (this == otherNode) return true;
            if (LevelNumber == 0 || otherNode.LevelNumber != this.LevelNumber) return false;

            SortedIdIdPair currentPair = new SortedIdIdPair(Id, otherNode.Id);
            bool cachedResult;
            if (equalsCache.TryGetValue(currentPair, out cachedResult))
                return cachedResult;

            bool result = true;
            for (int i = 0; i < Math.Max(EdgeCount, otherNode.EdgeCount); i++)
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
            if (hash == -1 || edgesModifiedSinceHash) MakeNewHash();
            return hash;
        }

        private void MakeNewHash()
        {
            // Edges to the zero node add nothing, so trailing zero edges do not change the hash.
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
        /// Child for local state idx; reading past EdgeCount gives the zero node. The child may sit
        /// on any lower level (skipped levels are identity) and need not be checked in yet, but
        /// edges may only be set while this node is checked out.
        /// </summary>
        public MDD2KNode this[int idx]
        {
            get
            {
                if (idx < edges.Count)
                    return edges[idx];
                return myContainer.ZeroNode;
            }
            set
            {
                if (this.IsCheckedIn) throw new InvalidOperationException("edge set on checked node");
                if (value == null) throw new ArgumentNullException("value");
                if (value.LevelNumber >= LevelNumber)
                    throw new InvalidOperationException("MDD2K él nem alacsonyabb szintre.");

                if (idx < edges.Count)
                {
                    edges[idx] = value;
                }
                else
                {
                    for (int i = edges.Count; i < idx; i++)
                        edges.Add(myContainer.ZeroNode);
                    edges.Add(value);
                }
                edgesModifiedSinceHash = true;
            }
        }

        #region Relation queries

        /// <summary>
        /// The part of the relation below state level lvl for the step from → to: the node on
        /// level 2·lvl-2 or lower, or the zero node when the step is not in the relation.
        /// </summary>
        public MDD2KNode GetChildren(int lvl, int from, int to)
        {
            int fromLevel = CheckQueryLevel(lvl);
            // This state level is skipped: identity.
            if (LevelNumber < fromLevel)
                return from == to ? this : myContainer.ZeroNode;

            MDD2KNode child = this[from];
            if (child.IsZeroNode)
                return child;
            if (child.LevelNumber == fromLevel - 1)
                return child[to];
            // The to level is skipped: identity.
            return from == to ? child : myContainer.ZeroNode;
        }

        /// <summary>
        /// All (from, to) local state pairs of state level lvl that lead to a non-empty relation
        /// below. A skipped level gives (s, s) for every local state s of the level.
        /// </summary>
        public IEnumerable<DisposableIJPair> GetAllPossibleTransitions(int lvl)
        {
            return CollectTransitions(lvl, null);
        }

        /// <summary>
        /// As GetAllPossibleTransitions, restricted to pairs whose both states are globally
        /// reachable local states of the group.
        /// </summary>
        public IEnumerable<DisposableIJPair> GetAllPossibleReachableTransitions(int lvl, IGroup group)
        {
            return CollectTransitions(lvl, group.GloballyReachableStates);
        }

        private List<DisposableIJPair> CollectTransitions(int lvl, ICollection<int> reachable)
        {
            int fromLevel = CheckQueryLevel(lvl);
            List<DisposableIJPair> result = new List<DisposableIJPair>();
            if (IsNothing(this))
                return result;

            if (LevelNumber < fromLevel)
            {
                if (reachable != null)
                {
                    foreach (int s in reachable)
                        result.Add(DisposableIJPair.GetInstance(s, s));
                }
                else
                {
                    int count = myContainer.LevelsDescriptor.GetEdgeCount(lvl);
                    for (int s = 0; s < count; s++)
                        result.Add(DisposableIJPair.GetInstance(s, s));
                }
                return result;
            }

            for (int i = 0; i < EdgeCount; i++)
            {
                MDD2KNode child = this[i];
                if (IsNothing(child) || (reachable != null && !reachable.Contains(i)))
                    continue;
                if (child.LevelNumber == fromLevel - 1)
                {
                    for (int j = 0; j < child.EdgeCount; j++)
                        if (!IsNothing(child[j]) && (reachable == null || reachable.Contains(j)))
                            result.Add(DisposableIJPair.GetInstance(i, j));
                }
                else
                {
                    result.Add(DisposableIJPair.GetInstance(i, i));
                }
            }
            return result;
        }

        /// <summary>
        /// Local states of state level lvl that the relation can step to from the given one.
        /// </summary>
        public IntSet GetPossibleToStates(int lvl, int from)
        {
            int fromLevel = CheckQueryLevel(lvl);
            IntSet result = IntSet.GetInstance();
            if (LevelNumber < fromLevel)
            {
                if (!IsNothing(this))
                    result.Add(from);
                return result;
            }

            MDD2KNode child = this[from];
            if (IsNothing(child))
                return result;
            if (child.LevelNumber == fromLevel - 1)
            {
                for (int j = 0; j < child.EdgeCount; j++)
                    if (!IsNothing(child[j]))
                        result.Add(j);
            }
            else
            {
                result.Add(from);
            }
            return result;
        }

        /// <summary>
        /// Local states of state level lvl from which the relation can step to the given one.
        /// </summary>
        public IntSet GetPossibleFromStates(int lvl, int to)
        {
            int fromLevel = CheckQueryLevel(lvl);
            IntSet result = IntSet.GetInstance();
            if (LevelNumber < fromLevel)
            {
                if (!IsNothing(this))
                    result.Add(to);
                return result;
            }

            for (int i = 0; i < EdgeCount; i++)
            {
                MDD2KNode child = this[i];
                if (IsNothing(child))
                    continue;
                if (child.LevelNumber == fromLevel - 1)
                {
                    if (!IsNothing(child[to]))
                        result.Add(i);
                }
                else if (i == to)
                {
                    result.Add(i);
                }
            }
            return result;
        }

        /// <summary>
        /// The from level of state level lvl; the node must not sit above it, nor on its to level.
        /// </summary>
        private int CheckQueryLevel(int lvl)
        {
            int fromLevel = lvl * 2;
            if (lvl < 1 || LevelNumber > fromLevel || LevelNumber == fromLevel - 1)
                throw new ArgumentException("The node is not a relation node of state level " + lvl + ".");
            return fromLevel;
        }

        /// <summary>
        /// True for the zero node and for checked-in nodes without any path to the terminal one.
        /// </summary>
        private static bool IsNothing(MDD2KNode node)
        {
            return node.IsZeroNode || (node.IsCheckedIn && node.isEmpty);
        }

        #endregion

        /// <summary>
        /// Empty: the zero node, or a node whose children are all empty.
        /// </summary>
        protected override void SetProperties()
        {
            isEmpty = isZeroNode || (LevelNumber > 0 && edges.All(IsNothing));
        }

        /// <summary>
        /// Each edge holds one reference to its child.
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
