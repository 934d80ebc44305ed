/*
 * Maintains a multi-level decision diagram as one node container per level. Level 0 is the
 * zero-level container shared through the levels descriptor, and levels 1 and up are built by the
 * factory, each linked to the one below it. The diagram registers with the descriptor when it is
 * created or cloned and unregisters when disposed, so level swaps reach every live diagram. Nodes
 * are made canonical through CheckInKill, and MaintainNodes sweeps out nodes whose reference count
 * is zero and then clears caches. Clone and CopyTo rebuild nodes level by level, using a
 * dictionary keyed by original node Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.DecDiagPackage.Generic
{
    public abstract class DecisionDiagram<NodeType, FactoryType> : IDisposable, ISwap
        where NodeType : AbstractNode
        where FactoryType : IFactory, new()
    {
        /// <summary>
        /// Static fields of a generic class are separate for each closed generic type, so these
        /// counts are kept per NodeType/FactoryType pair; constructors and Dispose increment them.
        /// </summary>
        static int ctorCount = 0;
        static int destructedCount = 0;
        static int disposeCount = 0;
        /// <summary>
        /// Per-instance identifier exposed through the Guid property; it is fresh for each object,
        /// clones included.
        /// </summary>
        Guid GuID = Guid.NewGuid();

        #region AbstractMethodInterface

        /// <summary>
        /// Clear all caches.
        /// Caches are not to be cleared during the execution of certain methods.
        /// Thus, ClearCaches is ecplicitly called after complet execution of these methods.
        /// Do not forget any of the caches during application design.
        /// Do no forget to separate the BDD kernel methods from executive methods.
        /// </summary>
        public abstract void ClearCaches();

        /// <summary>
        /// Swaps level j with level j - 1 (ISwap); LevelsDescriptor.SwapLevels calls it on every
        /// registered diagram.
        /// </summary>
        public abstract void SwapLevels(int j);
        #endregion AbstractMethodInterface

        /// <summary>
        /// Shared with every diagram that uses the same level layout; it supplies LevelCount,
        /// TopLevelNumber and the zero-level container.
        /// </summary>
        protected LevelsDescriptor<NodeType, FactoryType> levelsDescriptor = null;
        /// <summary>
        /// Indexed by level number; index 0 is the shared zero-level container, which Dispose and
        /// ClearNodesWithoutKilling skip, while indices 1 and up belong to this diagram.
        /// </summary>
        protected LevelNodeContainer<NodeType, FactoryType>[] nodeStorage;
        NodeType root;

        #region Constructors 

        public DecisionDiagram(LevelsDescriptor<NodeType, FactoryType> levelsDescriptor)
        {
            this.levelsDescriptor = levelsDescriptor;
            // Registration lets LevelsDescriptor.SwapLevels call SwapLevels on this diagram as
            // well.
            levelsDescriptor.RegisterDD(this);

            nodeStorage = new LevelNodeContainer<NodeType, FactoryType>[levelsDescriptor.LevelCount];
            nodeStorage[0] = levelsDescriptor.ZeroLevelContainer;
            // Ascending order matters, because Initialize receives the container of level i - 1,
            // which must already exist; MakeInitialNodes runs only after Initialize.
            for (int i = 1; i < levelsDescriptor.LevelCount; i++)
            {
                nodeStorage[i] = (LevelNodeContainer<NodeType, FactoryType>)(new FactoryType()).CreateLevelNodeContainer();
                nodeStorage[i].Initialize(i, nodeStorage[i - 1], this);
                nodeStorage[i].MakeInitialNodes();
            }
            ctorCount++;
        }

        /// <summary>
        /// Leaves levelsDescriptor, nodeStorage and root unset, so they must be assigned before the
        /// diagram is used, as Clone does for the diagram it gets from the factory.
        /// </summary>
        protected DecisionDiagram()
        {
            ctorCount++;
        }

        ~DecisionDiagram()
        {
        }
        #endregion Constructors

        #region Public Properties

        public virtual Guid Guid
        {
            get { return GuID; }
        }

        public virtual bool IsEmpty
        {
            get
            {
                // An unset root is an error here rather than counting as empty; the diagram is
                // empty only when the root is a zero node.
                if (Root == null) throw new NullReferenceException("Missing root.");
                NodeType r = Root;
                if (r.IsZeroNode) return true;
                return false;
            }
        }

        public virtual bool IsNotEmpty
        {
            get { return !IsEmpty; }
        }

        public LevelsDescriptor<NodeType, FactoryType> LevelsDescriptor
        {
            get { return levelsDescriptor; }
        }

        public virtual NodeType Root
        {
            get { return root; }
            set
            {
                // Once a root is set, a replacement must stay on the same level; assigning null is
                // always allowed, which ClearNodesWithoutKilling relies on.
                if (root != null && value != null && value.LevelNumber != root.LevelNumber) throw new Exception("Az több mint gyanús, hogy a root csomópontnak megváltozik a szintje.");
                if (value != null && levelsDescriptor != null && levelsDescriptor.TopLevelNumber != value.LevelNumber) throw new Exception("DD Root on wrong level!");
                root = value;
            }
        }

        /// <summary>
        /// Includes the shared level-0 container, so zero-level nodes are counted as well.
        /// </summary>
        public virtual int TotalNodeCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < nodeStorage.Length; i++)
                {
                    count += nodeStorage[i].NodeCount;
                }

                return count;
            }
        }

        #endregion Public Properties

        public virtual bool CheckContainerConsistency()
        {
            return false;
        }

        /// <summary>
        /// CheckIn returns the node already stored in that level if it is equal, otherwise Nu
        /// itself. When an existing node wins and Nu has no references, Nu is disposed, so callers
        /// must use only the returned node from then on.
        /// </summary>
        public virtual NodeType CheckInKill(int _level, NodeType Nu)
        {
            NodeType tmp = (nodeStorage[_level] as LevelNodeContainer<NodeType, FactoryType>).CheckIn(Nu);
            if (tmp != Nu && Nu.References == 0) Nu.Dispose();
            return tmp;
        }

        #region Cloning and Copying
        /// <summary>
        /// alpha maps original node Id to the new node; containers are cloned from level 1 upward
        /// so that each level's clone can resolve its children from the clone of the level below.
        /// </summary>
        public virtual DecisionDiagram<NodeType,FactoryType> Clone()
        {
            Dictionary<int, NodeType> alpha = new Dictionary<int, NodeType>();

            DecisionDiagram<NodeType, FactoryType> clonedDD = (DecisionDiagram<NodeType, FactoryType>)(new FactoryType()).CreateDecisionDiagram();
            clonedDD.levelsDescriptor = levelsDescriptor;
            clonedDD.levelsDescriptor.RegisterDD(clonedDD);

            clonedDD.nodeStorage = new LevelNodeContainer<NodeType, FactoryType>[levelsDescriptor.LevelCount];
            clonedDD.nodeStorage[0] = levelsDescriptor.ZeroLevelContainer;
            for (int i = 1; i < levelsDescriptor.LevelCount; i++)
            {
                clonedDD.nodeStorage[i] = nodeStorage[i].Clone(clonedDD.nodeStorage[i - 1], alpha);
            }

            // An unset original root leaves the clone without a root and triggers the exception on
            // the next line.
            if (Root != null) clonedDD.Root = alpha[Root.Id];
            if (clonedDD.Root == null) throw new Exception("Root not found @ MDDiagram.Clone");
            return clonedDD;
        }

        /// <summary>
        /// Copies levels 1 and up into destMDD's existing containers and returns the destination
        /// node that corresponds to this root; destMDD.Root is not assigned here, and a null root
        /// throws at the final lookup.
        /// </summary>
        public virtual NodeType CopyTo(DecisionDiagram<NodeType,FactoryType> destMDD)
        {
            Dictionary<int, NodeType> alpha = new Dictionary<int, NodeType>();

            for (int i = 1; i < levelsDescriptor.LevelCount; i++)
            {
                nodeStorage[i].CopyTo(destMDD.nodeStorage[i], alpha);
            }

            // The destination's contents have changed, so cached results held there must be
            // cleared.
            destMDD.ClearCaches();
            return alpha[root.Id];
        }
        #endregion Cloning and Copying

        #region IDisposable Members

        /// <summary>
        /// Only levels 1 and up are disposed because level 0 is shared. nodeStorage is nulled last,
        /// so ClearCaches still runs with it in place; after that, any member that reads
        /// nodeStorage fails.
        /// </summary>
        public virtual void Dispose()
        {
            levelsDescriptor.UnregisterDD(this);
            for (int i = 1; i < nodeStorage.Length; i++)
            {
                nodeStorage[i].Dispose();
            }
            ClearCaches();
            nodeStorage = null;
            disposeCount++;
        }
        #endregion DisposableMembers

        public override bool Equals(object obj)
        {
            DecisionDiagram<NodeType, FactoryType> anotherDD = obj as DecisionDiagram<NodeType, FactoryType>;

            // Throws instead of returning false when obj is not a diagram of the same type or
            // either root is unset; otherwise equality means equal roots.
            if (Root == null || anotherDD == null || anotherDD.Root == null) throw new ArgumentNullException("DecisionDiagram.Equals");

            return Root.Equals(anotherDD.Root);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region Node Access Services

        public virtual LevelNodeContainer<NodeType, FactoryType> GetContainer(int p)
        {
            return nodeStorage[p];
        }

        /// <summary>
        /// Delete nodes from the mdd, which are not referenced not from any node of upper levels,
        /// and not from any intermediate storage (in the way Reference Counters count), except 
        /// if the deleted node would be the Root node.
        /// The deleted node's reference counter is not to be modified by the logic implemented here.
        /// </summary>
        public virtual void MaintainNodes()
        {
            // Nodes are collected first and removed afterwards, because removing entries from the
            // Nodes collection while enumerating it is not allowed.
            List<NodeType> cacheList = new List<NodeType>();

            if (root != null)
            {
                // On the top level the root and the zero node are kept even with no references;
                // every other unreferenced top node is removed and disposed.
                foreach (NodeType topNode in nodeStorage[levelsDescriptor.TopLevelNumber].Nodes)
                {
                    if (topNode != root &&
                        topNode != (topNode.Container as LevelNodeContainer<NodeType, FactoryType>).ZeroNode &&
                        topNode.References == 0)
                        cacheList.Add(topNode);
                }

                foreach (NodeType node in cacheList)
                {
                    if (!(node.Container as LevelNodeContainer<NodeType, FactoryType>).RemoveNode(node))
                        throw new Exception("Unable to delete.");
                    node.Dispose();
                }
                cacheList.Clear();
            }

            // The remaining levels are scanned from LevelCount - 2 down to 1; here only zero nodes
            // are exempt, and a failed removal throws.
            for (int i = levelsDescriptor.LevelCount - 2; i > 0; i--)
            {
                // ha valamiért mégis a levelsDescriptor,leveln levő Nodes kollekció tartalmazza a ZERO node-ot, akkor nem törlődik az MDD-ből
                foreach (NodeType node in nodeStorage[i].Nodes)
                {
                    if ((node.References == 0) && (node != (node.Container as LevelNodeContainer<NodeType, FactoryType>).ZeroNode)) { cacheList.Add(node); }
                }
                foreach (NodeType node in cacheList)
                {
                    if (!(node.Container as LevelNodeContainer<NodeType, FactoryType>).RemoveNode(node)) { throw new Exception("Unable to delete node in MaintainNodes()."); }
                    node.Dispose();
                }
                cacheList.Clear();
            }
            ClearCaches();
        }


        /// <summary>
        /// Elengedi az MDD csomópontjait anélkül, hogy azok felszabadulnának.
        /// A Root kivételével, azt eltünteti. 
        /// </summary>
        public virtual void ClearNodesWithoutKilling()
        {
            // Level 0 is shared with other diagrams, so only this diagram's own levels release
            // their nodes.
            foreach (LevelNodeContainer<NodeType, FactoryType> lnc in nodeStorage)
            {
                if (lnc.LevelNumber > 0)
                {
                    lnc.ClearNodesWithoutKilling();
                }
            }
            Root = null;
        }

        public virtual NodeType ZeroNode(int _level)
        {
            return nodeStorage[_level].ZeroNode;
        }

        /// <summary>
        /// Returns the nodes stored on the given level.
        /// </summary>
        /// <param name="_level"></param>
        /// <returns></returns>
        internal virtual Dictionary<NodeType, NodeType>.KeyCollection NodesOnLevel(int _level)
        {
            // Returns the live key collection of the container, not a copy.
            return nodeStorage[_level].Nodes;
        }
        #endregion Node Access Services

        /// <summary>
        /// Implemented by each concrete diagram to create an empty node for the given level.
        /// </summary>
        public abstract NodeType NewNode(int level);
    }
}
