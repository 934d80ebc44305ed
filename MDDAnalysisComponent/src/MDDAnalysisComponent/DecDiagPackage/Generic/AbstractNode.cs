using System;
using System.Linq;

namespace MDDAnalysisComponent.DecDiagPackage.Generic
{
	/// <summary>
	/// Generic abstract Node class for DDs
	/// </summary>
	public abstract class AbstractNode : IDisposable
	{
		#region Members
		/// <summary>Flag set if this node is in master hash table</summary>
		protected bool checkedIn;
		/// <summary>unique ID (used for hashing)</summary>
		protected int id;
		/// <summary>True if this node is a zero node.</summary>
		protected bool isZeroNode;
		/// <summary>Refcount (how many brothers point to this node)</summary>
		protected int references;
		/// <summary>
		/// True if edge count is zero, its p 1, or all outgoing edges are false (2 if level is 0).
		/// </summary>
		protected bool isEmpty;
		#endregion

		#region Abstract, virtual functions
		/// <summary>Container accessor</summary>
		public abstract ILevelNodeContainer Container { get; }

		/// <summary>As defined in derived class.</summary>
		protected abstract void SetChildReferences();
		/// <summary>As defined in derived class.</summary>
		protected abstract void UnsetChildReferences();

		/// <summary>
		/// Clone this node (i.e. node without children) to another level node container.
		/// </summary>
		/// <param name="newContainer"></param>
		public abstract AbstractNode Clone(ILevelNodeContainer newContainer, object cloneDictionary);

		/// <summary>
		/// Derived types must define structural equality; the level dictionaries use these to merge
		/// equal nodes.
		/// </summary>
		public abstract override bool Equals(object obj);
		public abstract override int GetHashCode();

		public abstract void Initialize(ILevelNodeContainer myContainer, bool isZeroNode);

		public abstract void Dispose();
		#endregion
		
		#region Queries & properties

		public int Id
		{
			get { return id; }
		}

		/// <summary>
		/// Return the ID of this node if it is not a zero node, otherwise return 0 as all zero nodes are static zero nodes.
		/// It's important when iterating a DD, passing the zero node points to its stored static zero node object,
		/// this helps the dump algorithm.
		/// </summary>
		public int IdIfNotZeroNode
		{
			get { return this.isZeroNode ? 0 : this.id; }
		}

		/// <summary>True if this node is checked in in its master hash table</summary>
		public bool IsCheckedIn
		{
			get { return checkedIn; }
		}

		/// <summary>True if this node is a zero node and may not have any incoming edges.</summary>
		public bool IsZeroNode
		{
			get { return isZeroNode; }
		}

		/// <summary>Level number accessor</summary>
		public virtual int LevelNumber
		{
			get { return Container.LevelNumber; }
		}

		/// <summary>RefCount accessor. For zero nodes, int.MaxValue</summary>
		public int References
		{
			// Zero nodes report int.MaxValue so that a "References == 0" test never selects them
			// for disposal.
			get { return isZeroNode ? Int32.MaxValue : references; }
		}

		/// <summary>True if the set of all zero paths cost zero, i.e., this node represents a false value.</summary>
		public bool IsEmpty
		{
			get
			{
				// isEmpty is computed in SetProperties at check-in, so it is meaningless before
				// then.
				if (!IsCheckedIn)
					throw new Exception("Cannot tell if node is empty - it is not checked in.");
				return isEmpty;
			}
		}
		#endregion

		/// <summary>Called when this node is checked in in its node container's hashtable.</summary>
		public void CheckedIn()
		{
			if (Container == null)
				throw new ArgumentNullException("Node container is null.");
			// Child references are added only on the first check-in, so repeated CheckedIn calls
			// do not double-count; SetProperties still reruns each time.
			if (!checkedIn && LevelNumber > 0)
				SetChildReferences();
			SetProperties();
			checkedIn = true;
		}

		/// <summary>
		/// Setting isEmpty and isLeaf. May be overridden if more to update.
		/// </summary>
		protected virtual void SetProperties() { }

		/// <summary>Called when this node is checked out from its node container's hashtable.</summary>
		public void CheckedOut()
		{
			// Mirrors CheckedIn: only checked-in nodes above level 0 release their children, so
			// calling this twice is harmless.
			if (checkedIn && LevelNumber > 0)
				UnsetChildReferences();
			checkedIn = false;
		}

		/// <summary>Decrements reference count.</summary>
		public virtual void DecRef()
		{
			// No lower bound; the count can go negative.
			references--;
		}
		
		/// <summary>Increments reference count.</summary>
		public void IncRef()
		{
			references++;
		}

		/// <summary>Sets reference count to zero.</summary>
		public void ZeroRef()
		{
			references = 0;
		}
	}
}
