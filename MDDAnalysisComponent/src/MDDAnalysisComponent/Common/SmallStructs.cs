using System;
using MDDAnalysisComponent.Garvevex;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// Simple struct/tuple for representing an event-node pair as a hashset element. 
    /// </summary>
    public struct EventNodePair
    {
        private AbstractEvent _event;
        private MDDNode _node;

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        /// <param name="_event">The event.</param>
        /// <param name="_node">The node.</param>
        public EventNodePair(AbstractEvent _event, MDDNode _node)
        {
            this._event = _event;
            this._node = _node;
        }

        #region accessors
        /// <summary>
        /// Gets the MDD node.
        /// </summary>
        /// <value>The MDD node.</value>
        public MDDNode Node
        {
            get { return _node; }
        }

        /// <summary>
        /// Gets the event.
        /// </summary>
        /// <value>The event.</value>
        public AbstractEvent Event
        {
            get { return _event; }
        }
        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // Equality is by reference on both members. obj must be an EventNodePair, or the cast
            // throws.
            bool rv = (object)_event == (object)((EventNodePair)obj)._event && (object)_node == (object)((EventNodePair)obj)._node;
            return rv;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Throws if either member is null.
            return _node.GetHashCode() + 37 * _event.GetHashCode();
        }
    }

    /// <summary>
    /// Simple struct/tuple for representing an sorted node-node pair as a hashset element.
    /// Sorted means that the "lower id node is the first whatever you set as node1 glyph"
    /// This results in the fact, that NodeNodePair(n1,n2) == NodeNodePair(n2,n1)
    /// </summary>
    public struct SortedNodeNodePair
    {
        private MDDNode _node1;
        private MDDNode _node2;

        /// <summary>
        /// Sorting constructor.
        /// </summary>
        /// <param name="_node1">The node 1.</param>
        /// <param name="_node2">The node 2.</param>
        public SortedNodeNodePair(MDDNode _node1, MDDNode _node2)
        {
            // Ordering by Id makes (a,b) and (b,a) equal. With equal ids the arguments are
            // swapped, which only matters for two distinct nodes that share an id.
            if (_node1.Id < _node2.Id)
            {
                this._node1=_node1;
                this._node2=_node2;
            }
            else
            {
                this._node1=_node2;
                this._node2=_node1;
            }
        }

        #region Properties

        private MDDNode Node1
        {
            get { return _node1; }
        }

        private MDDNode Node2
        {
            get { return _node2; }
        }
        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            SortedNodeNodePair t = (SortedNodeNodePair)obj;
            return (object)_node1 == (object)t._node1 && (object)_node2 == (object)t._node2;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The product is symmetric, and with both ids at or above 100 it stays away from zero.
            // Large ids overflow silently, which only affects hash distribution.
            return _node1.Id * _node2.Id;
        }
    }

    /// <summary>
    /// Simple struct/tuple for representing an sorted id-id pair as a hashset element.
    /// Sorted means that the "lower id node is the first whatever you set as node1 glyph"
    /// This results in the fact, that NodeNodePair(n1,n2) == NodeNodePair(n2,n1)
    /// </summary>
    public struct SortedIdIdPair
    {
        private int _id1;
        private int _id2;

        /// <summary>
        /// Sorting constructor.
        /// </summary>
        /// <param name="_id1">The ID 1.</param>
        /// <param name="_id2">The ID 2.</param>
        public SortedIdIdPair(int _id1, int _id2)
        {
            // Stores the smaller id first, so (7,3) and (3,7) are equal and hash alike.
            if (_id1 < _id2)
            {
                this._id1 = _id1;
                this._id2 = _id2;
            }
            else
            {
                this._id1 = _id2;
                this._id2 = _id1;
            }
        }

        #region Properties

        private int Id1
        {
            get { return _id1; }
        }

        private int Id2
        {
            get { return _id2; }
        }
        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            SortedIdIdPair t = (SortedIdIdPair)obj;
            return _id1 == t._id1 && _id2 == t._id2;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Any pair containing 0 hashes to 0.
            return _id1 * _id2;
        }
    }
}
