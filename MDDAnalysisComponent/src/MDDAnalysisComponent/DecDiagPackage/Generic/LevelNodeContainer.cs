using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.DecDiagPackage.Generic
{
	/// <summary>
	/// Represents a level of a multilevel decison diagram and contains nodes of that level.
	/// </summary>
	/// <typeparam name="NodeType">The unified type of nodes represented by a multilevel decision diagram.</typeparam>
	/// <typeparam name="FactoryType">Factory type of new level node container instances.</typeparam>
	public abstract class LevelNodeContainer<NodeType, FactoryType> : IDisposable, ILevelNodeContainer
		where NodeType : AbstractNode
		where FactoryType : IFactory, new()

	{
		#region Members

		/// <summary>The lower container or null if this is on level 0.</summary>
		protected LevelNodeContainer<NodeType, FactoryType> lowerContainer;

		/// <summary>
		/// Zero node of the node container. For lower levels, this must be shared among higher level nodes.
		/// </summary>
		protected NodeType zeroNode;

		/// <summary>
		/// Level number of this node container.
		/// </summary>
		int levelNumber;

		/// <summary>
		/// Reference to the multilevel decision diagram representation's parent.
		/// </summary>
		DecisionDiagram<NodeType, FactoryType> parentDD;

		/// <summary>
		/// Stored nodes. Identity is as the AbstractNode.GetHashCode().
		/// </summary>
		protected Dictionary<NodeType, NodeType> nodes = new Dictionary<NodeType, NodeType>();

		#endregion

		#region Ctor
		/// <summary>
		/// Initializes a new LevelNodeContainer instance for the specified lower Factory.Instance
		/// </summary>
		/// <param name="levelNumber"></param>
		/// <param name="lowerContainer"></param>
		/// <param name="parentDD"></param>
		public LevelNodeContainer(int levelNumber, LevelNodeContainer<NodeType, FactoryType> lowerContainer
			, DecisionDiagram<NodeType, FactoryType> parentDD)
		{
			Initialize(levelNumber, lowerContainer, parentDD);
		}


		public LevelNodeContainer()
		{

		}


		#endregion

		#region Properties, queries

		public abstract NodeType CheckIn(NodeType node);

		/// <summary>Level number of this node container.</summary>
		public int LevelNumber
		{
			// Set only through Initialize; it is 0 on a default-constructed container until
			// Initialize is called.
			get { return this.levelNumber; }
		}

		/// <summary>The lower container or null if this is on level 0.</summary>
		public LevelNodeContainer<NodeType, FactoryType> LowerContainer
		{
			get
			{
				// Checks that the chain of levels is contiguous, so level n must sit directly on
				// level n-1. Level 0 returns the field unchecked, which is expected to be null.
				if (LevelNumber > 0)
					if (lowerContainer.LevelNumber + 1 != LevelNumber)
						throw new Exception("Corrupted LevelNodeContainer structure.");
				return lowerContainer;
			}
		}

		/// <summary>Number of nodes in this level.</summary>
		public int NodeCount
		{
			get { return nodes.Count; }
		}

		/// <summary>The reference to the multilevel decision diagram representation's parent.</summary>
		public DecisionDiagram<NodeType, FactoryType> ParentDecDiag
		{
			get
			{
				// Level 0 refuses to expose the parent even though the field is set.
				if (LevelNumber == 0)
					throw new NotSupportedException();
				return parentDD;
			}
		}

		/// <summary>
		/// Zero node of the node container. For lower levels, this must be shared among higher level nodes.
		/// </summary>
		public NodeType ZeroNode
		{
			get { return zeroNode; }
			set
			{
				// Only level 0 may have its zero node replaced from outside; higher levels create
				// theirs in MakeInitialNodes.
				if (levelNumber != 0)
					throw new Exception("ZeroNode set is enabled on level 0 only.");
				zeroNode = value;
			}
		}
		#endregion

		/// <summary>Call Dispose of all nodes that are currently contained and clear node dictionary.</summary>
		public void Dispose()
		{
			// Zero nodes are skipped because they are shared. References are reset and child
			// references released before Dispose runs.
			foreach (NodeType entry in nodes.Keys)
				if (!entry.IsZeroNode)
				{
					entry.ZeroRef();
					entry.CheckedOut();
					entry.Dispose();
				}
			nodes.Clear();
			// After Dispose the container is unusable: any access to nodes throws
			// NullReferenceException.
			nodes = null;
		}

		#region Factory methods

		/// <summary>
		/// Node factory method: creates a new, empty node of required type and adds to container. Do not check in.
		/// Node creation is a two-staged process
		/// </summary>
		/// <returns></returns>
		public abstract NodeType NewNode();

		/// <summary>
		/// Node factory method: creates a new empty node with extra constructor parameter and adds to container. Do not check in.
		/// </summary>
		/// <typeparam name="T">Constructor extra parameter type</typeparam>
		/// <param name="extra">Constructor extra parameter</param>
		/// <returns>The created<seealso cref="AbstractNode"/></returns>
		public abstract NodeType NewNode<T>(T extra);

		/// <summary>
		/// Initialize the node container, setting its level number. Use once after default construction.
		/// </summary>
		/// <param name="levelNumber"></param>
		/// <param name="lowerContainer"></param>
		/// <param name="parentDD"></param>
		public void Initialize(int levelNumber, LevelNodeContainer<NodeType, FactoryType> lowerContainer
			, DecisionDiagram<NodeType, FactoryType> parentDD)
		{
			this.levelNumber = levelNumber;
			this.lowerContainer = lowerContainer;
			this.parentDD = parentDD;
		}

		/// <summary>
		/// Resets the lower container reference.
		/// </summary>
		/// <param name="lowerContainer"></param>
		public void ResetLowerContainer(LevelNodeContainer<NodeType, FactoryType> lowerContainer)
		{
			this.lowerContainer = lowerContainer;
		}
		#endregion

		/// <summary>
		/// Returns an equal stored node reference if exists.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool TryGetNode(NodeType key, out NodeType value)
		{
			return nodes.TryGetValue(key, out value);
		}

		/// <summary>
		/// Clones this node container performing cloning on all nodes.
		/// </summary>
		/// <returns></returns>
		internal LevelNodeContainer<NodeType, FactoryType> Clone(
			LevelNodeContainer<NodeType, FactoryType> lowerContainer, Dictionary<int, NodeType> cloneDictionary)
		{
			// For reference-type factories default is null, so a new factory is constructed.
			FactoryType factory =
				(default(FactoryType) != null) ? default(FactoryType) : new FactoryType();
			LevelNodeContainer<NodeType, FactoryType> newContainer =
				(LevelNodeContainer<NodeType, FactoryType>)factory.CreateLevelNodeContainer();
			newContainer.Initialize(levelNumber, lowerContainer, this.parentDD);
			// The zero node is cloned and registered first, so that clones of other nodes can
			// resolve their zero children through cloneDictionary.
			newContainer.zeroNode = (NodeType)zeroNode.Clone(newContainer, cloneDictionary);
			newContainer.AddNode(newContainer.zeroNode);
			cloneDictionary.Add(zeroNode.Id, newContainer.zeroNode);
			// Dictionary order is not level-sorted, so node clones rely on lower levels already
			// being present in cloneDictionary.
			foreach (NodeType node in nodes.Keys)
				if ((node as object) != (zeroNode as object))
				{
					NodeType newNode = (NodeType)node.Clone(newContainer, cloneDictionary);
					newContainer.AddNode(newNode);
					cloneDictionary.Add(node.Id, newNode);
				}
			return newContainer;
		}

		/// <summary>
		/// Copies the nodes of this container to the desired container with a given dictionary.
		/// ZeroNode is written with the same id.
		/// </summary>
		/// <param name="destContainer"></param>
		/// <param name="copyDictionary"></param>
		internal void CopyTo(LevelNodeContainer<NodeType, FactoryType> destContainer, Dictionary<int, NodeType> copyDictionary)
		{
			// The destination keeps its own zero node and does not clone it; ids map old zero to
			// new zero. Levels that share one zero node (MDD2K) map it once per level.
			copyDictionary[zeroNode.Id] = destContainer.ZeroNode;
			foreach (NodeType node in nodes.Keys)
				if ((node as object) != (zeroNode as object))
				{
					NodeType newNode = (NodeType)node.Clone(destContainer, copyDictionary);
					// Duplicates collapse into the existing equal node, and the discarded clone is
					// disposed if it is unreferenced.
					newNode = destContainer.CheckInKill(newNode);
					copyDictionary.Add(node.Id, newNode);
				}
		}

		/// <summary>
		/// Create the initial nodes (zero/terminal) for the given node container.
		/// </summary>
		internal virtual void MakeInitialNodes()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Get the nodes as a list.
		/// </summary>
		/// <returns></returns>
		internal List<NodeType> NodesToList()
		{
			return nodes.Keys.ToList();
		}

		/// <summary>Add a node to this container.</summary>
		internal void AddNode(NodeType node)
		{
			// Guards against adding a node created for another level; a duplicate key makes
			// Dictionary.Add throw.
			if (this.LevelNumber != node.Container.LevelNumber)
				throw new ArgumentException();
			nodes.Add(node, node);
			// Checking in sets child references on levels above 0, so each added node increments
			// its children.
			node.CheckedIn();
		}

		/// <summary>
		/// Remove the given node from this level node container. Called by AbstractNode.CheckedOut()
		/// which is called by AbstractNode.Dispose() .
		/// </summary>
		/// <param name="node"></param>
		internal bool RemoveNode(NodeType node)
		{
			// Removing a node that is not stored is treated as corruption and throws.
			bool result = nodes.Remove(node);
			if (!result)
				throw new Exception("Fail to remove node");
			if (node.LevelNumber == 0) Console.WriteLine("Terminal node {0} remove node invoked on LevelNodeContainer.", node.Id);
			node.CheckedOut();
			return result;
		}

		/// <summary>
		/// Clear all nodes but not by killing.
		/// </summary>
		public void ClearNodesWithoutKilling()
		{
			// Releases child references on every node, including the zero node, then re-adds the
			// zero node through CheckIn so the level is never left without it.
			foreach (NodeType nd in nodes.Keys)
			{
				nd.CheckedOut();
			}
			nodes.Clear();
			CheckIn(this.ZeroNode);
		}


		/// <summary>
		/// Check in the given node in the respective node container.
		/// If node is replaced i.e. a node with equal identity already exists in node container,
		/// the given node is Disposed.
		/// </summary>
		/// <param name="Nu"></param>
		/// <returns></returns>
		public NodeType CheckInKill(NodeType Nu)
		{
			// CheckIn returns the stored equal node when one exists; the new node is disposed only
			// if nothing references it yet.
			NodeType retval = CheckIn(Nu);
			if ((retval as object) != (Nu as object) && Nu.References == 0)
				(Nu as IDisposable).Dispose();
			return retval;
		}

		/// <summary>
		/// Nodes in the level node container accessor.
		/// </summary>
		public Dictionary<NodeType, NodeType>.KeyCollection Nodes
		{
			get
			{
				return this.nodes.Keys;
			}
		}
	}
}
