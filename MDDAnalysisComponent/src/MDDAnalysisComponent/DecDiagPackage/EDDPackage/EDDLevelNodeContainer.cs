using System;
using System.Collections.Generic;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.Garvevex;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.DecDiagPackage.EDDPackage
{
	/// <summary>
	/// Level node container for Edge Values Decision Diagram level nodes (EDDNodes).
	/// </summary>
	public class EDDLevelNodeContainer : LevelNodeContainer<EDDNode, EDDFactory>
	{
		/// <summary>
		/// Cast accessor to the type of the parent decision diagram represenation.
		/// </summary>
		public EDD ParentDecDiagNative
		{
			get { return (EDD)ParentDecDiag; }
		}

		public static int eddCheckinCount, eddCheckinAlreadyExists;

		/// <summary>
		/// Check in the given node in the respective node container.
		/// If node is replaced i.e. a node with equal identity already exists in node container,
		/// the given node is Disposed.
		/// </summary>
		/// <param name="Nu"></param>
		/// <returns></returns>
		public override EDDNode CheckIn(EDDNode Nu)
		{
			// The exception here is constructed but not thrown, so only the level check below
			// rejects a node.
			if ((Nu.Container as object) != (this as object))
				new InvalidOperationException("Hibás helyre történő checkin!");
			if (Nu.LevelNumber != LevelNumber)
				throw new ArgumentException();


			// Level 0 is kept out of the hit/miss statistics counters.
			if (LevelNumber == 0)
			{
				if (this.nodes.ContainsKey(Nu))
				{
					return nodes[Nu];
				}
				else
				{
					AddNode(Nu);
					return Nu;
				}
			}
			// Process-wide counters shared by all containers; the ratio eddCheckinAlreadyExists /
			// eddCheckinCount gives the uniqueness hit rate.
			eddCheckinCount++;
			EDDNode retval;
			// Equality and hash are defined by the node type, so a structurally equal stored node
			// is returned in place of Nu.
			if (nodes.TryGetValue(Nu, out retval))
			{
				eddCheckinAlreadyExists++;
				return retval;
			}
			AddNode(Nu);
			return Nu;
		}

		/// <summary>
		/// Clear cache of FIRE queries.
		/// </summary>
		public void ClearCacheFIRE()
		{
			fireCache.Clear();
		}

		/// <summary>
		/// Clear cache of UNION queries.
		/// </summary>
		public void ClearCacheUNION()
		{
			unionCache.Clear();
		}

		/// <summary>
		/// Clear cache of INTERSECT queries.
		/// </summary>
		public void ClearCacheINTERSECT()
		{
			intersectCache.Clear();
		}

		/// <summary>
		/// Clear cache of SUBTRACT queries.
		/// </summary>
		public void ClearCacheSUBTRACT()
		{
			subtractCache.Clear();
		}

		/// <summary>
		/// Look for FIRE caching of node.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="ev"></param>
		/// <returns></returns>
		public EDDEdge GetFromCacheFIRE(EDDNode node, AbstractEvent ev)
		{
			EDDEdge result;
			// A miss is reported as EDDEdge.Null, so callers test IsNull instead of using a bool.
			if (!fireCache.TryGetValue(new EDDNodeEventPair(node, ev), out result))
				result = EDDEdge.Null;
			return result;
		}

		/// <summary>
		/// Look for UNION caching of node.
		/// </summary>
		/// <param name="node1"></param>
		/// <param name="node2"></param>
		/// <param name="label"></param>
		/// <returns></returns>
		public EDDEdge GetFromCacheUNION(EDDNode node1, EDDNode node2, int label)
		{
			EDDEdge result;
			if (!unionCache.TryGetValue(new EDDNodeNodeLabelTriple(node1, node2, label), out result))
				result = EDDEdge.Null;
			return result;
		}

		/// <summary>
		/// Look for INTERSECT caching of node.
		/// </summary>
		/// <param name="node1"></param>
		/// <param name="node2"></param>
		/// <param name="label"></param>
		/// <returns></returns>
		public EDDEdge GetFromCacheINTERSECT(EDDNode node1, EDDNode node2, int label)
		{
			EDDEdge result;
			if (!intersectCache.TryGetValue(new EDDNodeNodeLabelTriple(node1, node2, label), out result))
				result = EDDEdge.Null;
			return result;
		}

		/// <summary>
		/// Look for SUBTRACT caching of node.
		/// </summary>
		/// <param name="edge"></param>
		/// <param name="node"></param>
		/// <returns></returns>
		public EDDEdge GetFromCacheSUBTRACT(EDDEdge edge, MDDNode node)
		{
			EDDEdge result;
			// Keyed by ids and label, not node references, so a reused id after disposal would hit
			// a stale entry unless the cache is cleared.
			Tuple<int, int, int> key = new Tuple<int, int, int>(edge.Node.Id, edge.Label, node.Id);
			if (!subtractCache.TryGetValue(key, out result))
				result = EDDEdge.Null;
			return result;
		}

		/// <summary>
		/// Put a uniquely identifiable pair and it's result edge to caching.
		/// </summary>
		/// <param name="edge"></param>
		/// <param name="node"></param>
		/// <param name="result"></param>
		public void PutInCacheSUBTRACT(EDDEdge edge, MDDNode node, EDDEdge result)
		{
			Tuple<int, int, int> key = new Tuple<int, int, int>(edge.Node.Id, edge.Label, node.Id);
			// Unlike the other Put methods this one has no existence check, so a duplicate key
			// throws.
			subtractCache.Add(key, result);
		}

		/// <summary>Put a pair to FIRE caching</summary>
		/// <param name="node"></param>
		/// <param name="ev"></param>
		/// <param name="edge"></param>
		public void PutInCacheFIRE(EDDNode node, AbstractEvent ev, EDDEdge edge)
		{
			EDDNodeEventPair key = new EDDNodeEventPair(node, ev);
			// First result wins; later puts for the same key are ignored.
			if (fireCache.ContainsKey(key))
				return;
			fireCache.Add(key, edge);
		}


		/// <summary>Put a pair to UNION caching with a label</summary>
		/// <param name="node1"></param>
		/// <param name="node2"></param>
		/// <param name="label"></param>
		/// <param name="edge"></param>
		public void PutInCacheUNION(EDDNode node1, EDDNode node2, int label, EDDEdge edge)
		{
			EDDNodeNodeLabelTriple key = new EDDNodeNodeLabelTriple(node1, node2, label);
			if (unionCache.ContainsKey(key))
				return;
			// Checked only after the duplicate test, so a repeated key with an unchecked node
			// returns silently.
			if (!edge.Node.IsCheckedIn)
				throw new ArgumentException("Union cache accepts checked in nodes only.");
			unionCache.Add(key, edge);
		}


		/// <summary>Put a pair to INTERSECT caching with a label</summary>
		/// <param name="node1"></param>
		/// <param name="node2"></param>
		/// <param name="label"></param>
		/// <param name="edge"></param>
		public void PutInCacheINTERSECT(EDDNode node1, EDDNode node2, int label, EDDEdge edge)
		{
			EDDNodeNodeLabelTriple key = new EDDNodeNodeLabelTriple(node1, node2, label);
			if (intersectCache.ContainsKey(key))
				return;
			intersectCache.Add(key, edge);
		}


		#region Cache containers
		Dictionary<EDDNodeEventPair, EDDEdge> fireCache = new Dictionary<EDDNodeEventPair, EDDEdge>();
		Dictionary<EDDNodeNodeLabelTriple, EDDEdge> unionCache = new Dictionary<EDDNodeNodeLabelTriple, EDDEdge>();
		Dictionary<EDDNodeNodeLabelTriple, EDDEdge> intersectCache = new Dictionary<EDDNodeNodeLabelTriple, EDDEdge>();
		Dictionary<Tuple<int, int, int>, EDDEdge> subtractCache = new Dictionary<Tuple<int, int, int>, EDDEdge>();
		#endregion

		/// <summary>
		/// Create the initial nodes (zero/terminal) for the given node container.
		/// </summary>
		internal override void MakeInitialNodes()
		{
			// Must be called once per level; a second call throws.
			if (zeroNode != null)
				throw new Exception("Multiple zero node on the same level.");
			else
			{
				zeroNode = EDDNode.GetInstance(this, true);
				AddNode(zeroNode);
			}
		}

		/// <summary>
		/// Node factory method: creates a new, empty node of required type and adds to container. Do not check in.
		/// Node creation is a two-staged process
		/// </summary>
		/// <returns></returns>
		public override EDDNode NewNode()
		{
			EDDNode n = EDDNode.GetInstance(this, false);
			// A node is created even when this check then throws.
			if (LowerContainer == null && LevelNumber != 0)
				throw new Exception("LowerLevel");
			return n;
		}

		/// <summary>
		/// Node factory method: not supported for EDD nodes.
		/// </summary>
		/// <typeparam name="T">Constructor extra parameter type</typeparam>
		/// <param name="extra">Constructor extra parameter</param>
		/// <returns>The created<seealso cref="EDDNode"/></returns>
		public override EDDNode NewNode<T>(T extra)
		{
			throw new NotSupportedException();
		}

	}
}
